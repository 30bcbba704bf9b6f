using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents a horizontal or vertical stack of views or view containers.
	/// </summary>	
	public class NPerspectiveObjectGroupContainer : NAbstractPerspectiveObjectGroup {

		/// <summary>
		/// Gets/Sets the orientation.
		/// </summary>
		public string Orientation {
			get;
			set;
		}

		/// <summary>
		/// Gets the perspective area groups.
		/// </summary>
		public List<NAbstractPerspectiveObjectGroup> Children {
			get;
			protected set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NPerspectiveObjectGroupContainer() {
			Children = new List<NAbstractPerspectiveObjectGroup>();
		}
	}
}
