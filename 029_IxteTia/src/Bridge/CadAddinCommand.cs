/*
 * Commands for a CAD add-in: one carries a command string, the other is a response that does not
 * block.
 */
using Rennetor.Command;

namespace IxteTia.Bridge
{
    public class CadAddinCommand : MainWindowCommand
    {
        public CadAddinCommand(MainWindow mainWindow, string command) :
                base(mainWindow, CommandType.CADADDIN)
        {
            AddParameter("Command", command);
        }
    }

    class CadAddinResponseCommand : MainWindowCommand
    {
        public CadAddinResponseCommand(MainWindow mainWindow) :
                base(mainWindow, CommandType.CADADDINRESPONSE)
        { }

        /// <summary>
        /// Non-blocking, unlike the command above, which keeps the default behaviour.
        /// </summary>
        public override bool IsBlocking()
        {
            return false;
        }
    }
}
