/*
 * Requests a tooltip for the given position in the source code, without blocking the caller.
 */
namespace IxteTia.Bridge
{
    public class CodeTooltipCommand : MainWindowCommand
    {
        public CodeTooltipCommand(MainWindow mainWindow, string src, int pos) :
                base(mainWindow, CommandType.CODETOOLTIP)
        {
            AddParameter("SourceCode", src);
            AddParameter("Position", pos);
        }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
