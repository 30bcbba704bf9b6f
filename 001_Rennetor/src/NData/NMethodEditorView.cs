using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a code area view in a method editor.
	/// </summary>	
	public class NMethodEditorView {

		/// <summary>
		/// Gets/Sets the view tag.
		/// </summary>
		public string ViewTag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the code area tag.
		/// </summary>
		public string WidgetTag {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the text changes.
		/// </summary>
		public List<NMethodEditorTextChange> TextChanges {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets which line should be marked with the debug arrow.
		/// </summary>
		public int DebugStopLine {
			get;
			set;
		}

		public NMethodState MethodState {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NMethodEditorView () {
			TextChanges = new List<NMethodEditorTextChange>();
		}
	}
}
