namespace Rennetor.NData
{
	/// <summary>
	/// Represents a new window to be opened.
	/// </summary>	
	public partial class NNewWindow {
		/// <summary>
		/// Constructor.
		/// </summary>
		public NNewWindow () {}

		/// <summary>
		/// Gets/Sets the window tag.
		/// </summary>
		public string WindowTag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether the existing model should be used.
		/// </summary>
		public bool ShareWithPrimary {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the x tag for the new model, if any.
		/// </summary>
		public string XTag {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the client side window tag.
		/// </summary>
		public string WindowClientTag {
			get;
			set;
		}
	}
}
