using Rennetor.Command;

namespace IxteTia.Bridge {
    public class OpenModelCommand : MainWindowCommand {
        /// <param name="mainWindow">The current main window</param>
        /// <param name="filename">Open a new model</param>
        public OpenModelCommand(MainWindow mainWindow, string filename, bool afterConnect)
            : base(mainWindow, BridgeCommand.CommandType.OPENMODEL) {
            AddParameter("filename", filename);
            AddParameter("AfterConnect", afterConnect);
        }
    }
}
