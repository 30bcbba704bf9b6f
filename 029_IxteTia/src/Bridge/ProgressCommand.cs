/*
 * Sends a PROGRESS command carrying a cancel flag and a stop level, and the caller decides whether
 * it blocks; for example, IxteTiaUtils.Cancel sends canceled true with stop level -1.
 */
using Rennetor.Command;

namespace IxteTia.Bridge {
    public class ProgressCommand : MainWindowCommand {
        private bool blocking;

        public ProgressCommand(MainWindow mainWindow, bool canceled, int stopLevel, bool blocking)
            : base(mainWindow, CommandType.PROGRESS) {
            this.blocking = blocking;
            AddParameter("Canceled", canceled);
            AddParameter("StopLevel", stopLevel);
        }

        public override bool IsBlocking() {
            return blocking;
        }
    }
}
