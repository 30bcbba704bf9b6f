/*
 * A parameterless command for the main window's desktop.
 */
namespace IxteTia.Bridge
{
    public class DesktopCommand : MainWindowCommand
    {
        public DesktopCommand(MainWindow mainWindow) :
                base(mainWindow, CommandType.DESKTOP)
        { }
    }
}
