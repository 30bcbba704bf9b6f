namespace Rennetor.NData
{
	/// <summary>
	/// Superclass for all perspective description classes.
	/// </summary>	
	public abstract class NPerspectiveObject {
        	/// <summary>
			/// Gets/Sets the view tag.
			/// </summary>
		public string ViewTag {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected NPerspectiveObject() {
		}
	}
}
