using System.Collections.Generic;

namespace Rennetor.NData
{
	/// <summary>
	/// Represents keyboard accelerators that override the default ones.
	/// </summary>	
	public class NOverrideKeyboardAccelerators {
		/// <summary>
		/// Constructor.
		/// </summary>
		public NOverrideKeyboardAccelerators() {
			OverrideKeystrokes = new List<string>();
			WorksWhenBlockedKeystrokes = new List<string>();
			DesktopTag = "";
			ViewTag = "";
		}

		/// <summary>
		/// Gets/sets override keystrokes
		/// </summary>
		public List<string> OverrideKeystrokes {
			get;
			set;
		}
		/// <summary>
		/// Gets/sets work when blocked keystrokes
		/// </summary>
		public List<string> WorksWhenBlockedKeystrokes {
			get;
			set;
		}
		/// <summary>
		/// Gets the desktop tag
		/// </summary>
		public string DesktopTag {
			get;
			set;
		}
		/// <summary>
		/// Gets/Sets the view tag for the blocking view
		/// </summary>
		public string ViewTag {
			get;
			set;
		}

	}
}
