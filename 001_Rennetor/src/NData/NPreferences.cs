/*
 * Preference payloads: a keyed value change with a NewVal flag, and a string array to save.
 */
namespace Rennetor.NData {
	public partial class NPreferenceChange {
		public string Key {
			get;
			set;
		}
		public NPreferenceValue Value {
			get;
			set;
		}
		public bool NewVal {
			get;
			set;
		}
	}
    public class NSavePreferences {
        public string[] Prefs {
            get;
            set;
        }
    }
}
