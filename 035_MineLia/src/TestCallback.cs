/*
 * Receives test commands and passes the command name and parameters on to an action, if one is
 * set.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace MineLia {
    public class TestCallback {

        private IDesktopUtils desktopUtils;

        public Action<string, string[]> ExecuteTestCallAction { get; set; }

        public TestCallback(IDesktopUtils desktopUtils) {
            this.desktopUtils = desktopUtils;
        }

        public void ExecuteTestCall(string command, string[] parameters) {
            // Without an action the call is ignored.
            if (ExecuteTestCallAction != null) {
                ExecuteTestCallAction(command, parameters);
            }
        }

    }
}
