namespace Rennetor.NData
{
	/// <summary>
	/// Provides grid layout for other widgets.
	/// </summary>	
	public class NContainer : NAbstractContainer {

		/// <summary>
		/// Gets/Sets the number of rows.
		/// </summary> 
		public int NRows {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the number of columns.
		/// </summary> 
		public int NColumns {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether columns grow (possibly in favor of fixed ones).
		/// </summary> 
		public bool[] GrowColumns {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets whether rows grow (possibly in favor of fixed ones).
		/// </summary> 
		public bool[] GrowRows {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NContainer() {
		}
	}
}
