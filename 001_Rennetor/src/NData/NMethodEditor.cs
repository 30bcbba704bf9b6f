using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a method editor.
	/// </summary>	
	public class NMethodEditor {

		/// <summary>
		/// Gets/Sets whether brackets are automatically completed.
		/// </summary>
		public bool AutocompleteBrackets {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether breakpoints are enabled.
		/// </summary>
		public bool BreakpointsEnabled {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether code folding is enabled.
		/// </summary>
		public bool CodeFoldingEnabled {
			get;
			set;
		}

		/// <summary>
		/// Gets the changed code areas.
		/// </summary>
		public List<NMethodEditorView> CodeAreas {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NMethodEditor () {
			CodeAreas = new List<NMethodEditorView>();
		}
	}
}
