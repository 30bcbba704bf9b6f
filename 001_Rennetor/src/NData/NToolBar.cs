/*
 * Toolbar data with a tag, a menu and orientation text.
 */
using System;

namespace Rennetor.NData {
    public class NToolBar : NWidget {
        public enum ToolbarOrientation { Vertical, Horizontal };

        public string ToolbarTag { get; set; }
        public string Orientation { get; set; }
        public NMenu Menu { get; set; }

        public ToolbarOrientation getOrientation()
        {
        	// Exact, case-sensitive match on VERTICAL or HORIZONTAL only. Lowercase, null or any
        	// other text throws ArgumentException.
        	switch (Orientation) {
				case "VERTICAL": return ToolbarOrientation.Vertical;
				case "HORIZONTAL": return ToolbarOrientation.Horizontal;
			}
			throw new ArgumentException("Unknown orientation");
        }
    }
}
