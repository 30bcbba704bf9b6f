/*
 * Ribbon description made up of NMenu tabs and three display flags.
 */
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NRibbon {
        public List<NMenu> Tabs {
            get;
            set;
        }
        public bool ShowHelpButton {
            get;
            set;
        }
        public bool ShowStandardMenus {
            get;
            set;
        }
        public bool ForceNewRibbon {
            get;
            set;
        }
        
        /// <summary>
        /// Tabs starts as an empty list, but its setter is public, so callers may still replace it,
        /// even with null.
        /// </summary>
        public NRibbon() {
            Tabs = new List<NMenu>();
        }
    }
}
