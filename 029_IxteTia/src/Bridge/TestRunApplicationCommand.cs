/*
 * Starts a test run of the application, a command flagged as opening a new desktop.
 */
namespace IxteTia.Bridge
{
    public class TestRunApplicationCommand : MainWindowCommand
    {
        /// <summary>
        /// Always true, telling the command layer that a new desktop will open.
        /// </summary>
        public override bool WillOpenNewDesktop
        {
            get
            {
                return true;
            }
        }

        public TestRunApplicationCommand(MainWindow mainWindow) :
                base(mainWindow, CommandType.TESTRUNAPPLICATION)
        { }
    }
}
