namespace Rennetor.NData
{
	/// <summary>
	/// Represents an code folding area.
	/// </summary>	
	public class NCodeFoldingRange {
		/// <summary>
		/// Constructor.
		/// </summary>
		public NCodeFoldingRange() {}

		/// <summary>
		/// Gets/Sets the start position.
		/// </summary>
		public int Start {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the end position.
		/// </summary>
		public int End {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the type.
		/// </summary>
		public string Type {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the folding state.
		/// </summary>
		public bool DefaultFolded {
			get;
			set;
		}
	}
}
