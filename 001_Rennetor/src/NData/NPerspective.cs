using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents high-level information about the perspective..
	/// </summary>	
	public class NPerspective {
       	/// <summary>
    	 /// Gets/Sets the perspective ID.
    	 /// </summary>
		public string PerspectiveID {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the orientation.
		/// </summary>
		public string Orientation {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether new views can be created in the perspective.
		/// </summary>
		public bool Fixed {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether the perspective is the current one.
		/// </summary>
		public bool IsCurrent {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the perspective area groups.
		/// </summary>
		public List<NAbstractPerspectiveObjectGroup> Children {
			get;
			set;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NPerspective() {
			Children = new List<NAbstractPerspectiveObjectGroup>();
		}
	}
}
