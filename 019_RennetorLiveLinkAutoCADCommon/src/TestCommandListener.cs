/*
 * Holds one process-wide ITestAutomation reference and raises NewCommandInstance each time it is
 * assigned. The static constructor builds the single instance and the private constructor blocks
 * any other, so every caller reaches the same object through Instance.
 */
using System;
using System.ComponentModel.Composition;

using Rennetor.LiveLink.AutoCAD.Interfaces;

namespace Rennetor.LiveLink.AutoCAD.Common {
    /// <summary>
    /// Provides a reference to the TestCommands instance.
    /// </summary>
    [PartMetadata("RennetorVersion", "5.0")]
    public class TestCommandListener : ITestCommandListener {
        private static readonly ITestCommandListener _Instance;

        /// <summary>
        /// Stays null until something assigns Commands.
        /// </summary>
        private ITestAutomation _Commands;
        static TestCommandListener() {
            _Instance = new TestCommandListener();
        }

        private TestCommandListener() {
        }

        public ITestAutomation Commands {
            get {
                return _Commands;
            }
            // The event fires on every assignment, even when the same value or null is set again.
            set {
                _Commands = value;
                OnNewCommandInstance();
            }
        }

        public static ITestCommandListener Instance {
            get {
                return _Instance;
            }
        }

        public event EventHandler NewCommandInstance;

        private void OnNewCommandInstance() {
            // Checked so that assigning Commands with no subscribers does not throw.
            if (NewCommandInstance != null) {
                NewCommandInstance(this, EventArgs.Empty);
            }
        }
    }
}
