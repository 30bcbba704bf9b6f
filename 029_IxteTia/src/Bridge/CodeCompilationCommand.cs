/*
 * Sends a view's source code for compilation as a non-blocking command, so the user interface does
 * not wait for the result.
 */
namespace IxteTia.Bridge
{
    public class CodeCompilationCommand : MainWindowCommand
    {
        public CodeCompilationCommand(MainWindow mainWindow, string viewTag, string src) :
                base(mainWindow, CommandType.CODECOMPILATION)
        {
            AddParameter("ViewTag", viewTag);
            AddParameter("SourceCode", src);
        }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
