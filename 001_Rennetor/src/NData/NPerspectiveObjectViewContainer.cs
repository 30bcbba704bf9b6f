using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a stack of tabbed views.
	/// </summary>	
	public class NPerspectiveObjectViewContainer : NAbstractPerspectiveObjectGroup {

		/// <summary>
		/// Gets/Sets wheter the view is standalone.
		/// </summary>
		public bool IsStandalone {
			get;
			set;
		}

		/// <summary>
		/// Gets the perspective views.
		/// </summary>
		public List<NPerspectiveObjectView> Children {
			get;
			protected set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NPerspectiveObjectViewContainer() {
			Children = new List<NPerspectiveObjectView>();
		}
	}
}
