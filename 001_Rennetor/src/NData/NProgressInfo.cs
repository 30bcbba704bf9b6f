/*
 * Progress message data: target, cancel and stop controls, window title, message, work amount and
 * detail rows, plus fields for a progress view container. Only DetailLevels is created in the
 * constructor; the other arrays stay null until they are set.
 */
using System;
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NProgressInfo {
        public string Target { get; set; }
        public bool CancelVisible { get; set; }
        public bool CancelEnabled { get; set; }
        public string CancelIcon { get; set; }
        public string CancelTooltip { get; set; }
        public string ProgressTooltip { get; set; }
        public bool AttachVisible { get; set; }
        public string StopText { get; set; }
        public bool[] StopVisible { get; set; }
        public String WindowTitle { get; set; }
        public string Message { get; set; }
        public int Work { get; set; }
        public string[] DetailHeaders { get; set; }
        public List<string[]> DetailLevels { get; set; }
        public bool[] DetailLevelEnabled { get; set; }
        public string PWViewContainer { get; set; }
        public string PWPathTag { get; set; }
        public bool FullCloseUserProgress { get; set; }

        public NProgressInfo() {
            DetailLevels = new List<string[]>();
        }

        /// <summary>
        /// Parses Target as a ProgressTarget member name, ignoring case. A null or unknown Target
        /// makes Enum.Parse throw.
        /// </summary>
        public ProgressTarget ProgressTarget() {
            return (ProgressTarget) Enum.Parse(typeof(ProgressTarget), Target, true);
        }
    }
}
