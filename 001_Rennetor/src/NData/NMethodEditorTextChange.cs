namespace Rennetor.NData
{
	/// <summary>
	/// Represents a text change in a method editor.
	/// </summary>	
	public class NMethodEditorTextChange {
		/// <summary>
		/// Constructor.
		/// </summary>
		public NMethodEditorTextChange () {}

		/// <summary>
		/// Gets/Sets the text.
		/// </summary>
		public string Text {
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Gets/Sets the start position.
		/// </summary>
		public int StartPosition {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the end position.
		/// </summary>
		public int EndPosition {
			get;
			set;
		}

		private string text = "";
	}
}
