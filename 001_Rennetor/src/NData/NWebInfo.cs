/*
 * Partial class holding web display settings: tab-header and status-bar visibility flags, plus
 * color, screen position, size and title.
 */
namespace Rennetor.NData
{
    public partial class NWebInfo
    {
	    public bool ShowTabHeader {
	        get;
	        set;
	    }
        
        public bool ShowStatusBar {
            get;
            set;
        }
        
        public string Color {
	        get;
	        set;
	    }
        
        /// <summary>
        /// Position and size are strings rather than numbers, so readers must parse them and allow
        /// for null.
        /// </summary>
        public string XLocationOnScreen {
            get;
            set;
        }
        
        public string YLocationOnScreen {
            get;
            set;
        }
        
        public string Width {
            get;
            set;
        }
        
        public string Height {
            get;
            set;
        }
        
        public string Title {
            get;
            set;
        }
    }
}
