namespace IxteTia.Bridge {
    /// <summary>
    /// Class for XTC data commands (Translators)
    /// </summary>
    public class XTCDataCommand : XDataCommand {
        /// <param name="mainWindow">The current main window</param>
        public XTCDataCommand(MainWindow mainWindow) : base(mainWindow, CommandType.XTCDATA) { }

        /// <param name="mainWindow">The current main window</param>
        /// <param name="method">The method key</param>
        public XTCDataCommand(MainWindow mainWindow, string method)
            : base(mainWindow, CommandType.XTCDATA) {
            AddParameter("Method", method);
        }
    }
}
