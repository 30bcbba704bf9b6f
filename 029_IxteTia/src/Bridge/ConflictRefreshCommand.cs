/*
 * Asks the client to refresh conflict information for this desktop.
 */
namespace IxteTia.Bridge
{
    public class ConflictRefreshCommand : MainWindowCommand
    {
        public ConflictRefreshCommand(MainWindow mainWindow) :
                base(mainWindow, CommandType.CONFLICTREFRESH)
        { }
    }
}
