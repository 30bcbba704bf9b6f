using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents the top-level (editor area) perspective container.
	/// </summary>	
	public class NPerspectiveObjectEditorArea : NAbstractPerspectiveObjectGroup {
		/// <summary>
		/// Gets the singleton views. 
		/// </summary>
		public List<NPerspectiveObjectView> SingletonViews {
			get;
			private set;
		}

		/// <summary>
		/// Gets/Sets the editor view.
		/// </summary>
		public NPerspectiveObjectView EditorView {
			get;
			set;
		}
	
		/// <summary>
		/// Constructor.
		/// </summary>
		public NPerspectiveObjectEditorArea() {
			SingletonViews = new List<NPerspectiveObjectView>();
		}
	}
}
