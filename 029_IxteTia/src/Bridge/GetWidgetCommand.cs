/*
 * Asks for a widget identified by its path tag within a view; the command always reports itself as
 * non-blocking.
 */
namespace IxteTia.Bridge {
    public class GetWidgetCommand : MainWindowCommand {
        public GetWidgetCommand(MainWindow mainWindow, string pathTag, string viewTag)
            : base(mainWindow, CommandType.GETWIDGET) {
            AddParameter("PathTag", pathTag);
            AddParameter("ViewTag", viewTag);
        }

        public override bool IsBlocking() {
            return false;
        }
    }
}
