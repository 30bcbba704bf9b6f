namespace IxteTia.Bridge
{
    public class GoToMethodCommand : MainWindowCommand
    {
        public GoToMethodCommand(
                MainWindow mainWindow, string src, int pos) :
                base(mainWindow, CommandType.GoToMethod)
        {
            AddParameter("SourceCode", src);
            AddParameter("Position", pos);
        }
    }
}
