/*
 * Sets, reads and saves preferences by sending named commands through IDesktopUtils, while
 * listeners are registered with the local Preferences singleton instead of going through that
 * bridge.
 */
using System.Windows;
using System.Windows.Interop;

using Rennetor.Util;

namespace MineLia {
    public class ExternalPreferenceHandler {

        private IDesktopUtils desktopUtils;

        public ExternalPreferenceHandler(IDesktopUtils desktopUtils) {
            this.desktopUtils = desktopUtils;
        }

        public void SetPreference(string preferenceName, string preferenceValue) {
            desktopUtils.RunBridgeCommand("SetPreference", "PreferenceName", preferenceName, "PreferenceValue", preferenceValue);
        }

        public string GetPreference(string preferenceName) {
            // Waits for the reply and returns it as the preference value.
            return desktopUtils.RunBridgeCommandAndWait("GetPreference", "PreferenceName", preferenceName);
        }

        public void SavePreferences() {
            desktopUtils.RunBridgeCommand("SavePreferences");
        }

        public void AddPreferenceListener(string preferenceName, IPreferenceListener listener) {
            Preferences.GetInstance().AddPreferenceListener(preferenceName, listener);
        }

    }
}
