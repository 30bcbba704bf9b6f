/*
 * Asks the client to go to the method found at the given position in the source code.
 */
namespace IxteTia.Bridge
{
    public class GoToMethodCommand : MainWindowCommand
    {
        public GoToMethodCommand(
                MainWindow mainWindow, string src, int pos) :
                base(mainWindow, CommandType.GOTOMETHOD)
        {
            AddParameter("SourceCode", src);
            AddParameter("Position", pos);
        }
    }
}
