using Rennetor.Command;

namespace IxteTia.Bridge
{
    public class CadAddinCommand : MainWindowCommand
    {
        public CadAddinCommand(MainWindow mainWindow, string command) :
                base(mainWindow, CommandType.CadAddin)
        {
            AddParameter("Command", command);
        }
    }

    class CadAddinResponseCommand : MainWindowCommand
    {
        public CadAddinResponseCommand(MainWindow mainWindow) :
                base(mainWindow, CommandType.CadAddinResponse)
        { }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
