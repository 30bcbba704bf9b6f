namespace IxteTia.Bridge {
    /// <summary>
    /// Asks the server to close the desktop window of the given view (the user closed one of several windows).
    /// </summary>
    public class CloseActionCommand : RunActionCommand {
        public CloseActionCommand(IxteTia.ControlsImpl.MainWindowView mainWindowView)
            : base(mainWindowView.mainWindow, "close", null, null, null, null, true, null, false) {
        }
    }
}
