namespace IxteTia.Bridge {
    public class GetWidgetCommand : MainWindowCommand {
        public GetWidgetCommand(MainWindow mainWindow, string pathTag, string viewTag)
            : base(mainWindow, CommandType.GET_WIDGET) {
            AddParameter("PathTag", pathTag);
            AddParameter("ViewTag", viewTag);
        }

        public override bool IsBlocking() {
            return false;
        }
    }
}
