/*
 * Tells the client that this desktop's model has been replaced.
 */
using Rennetor.Command;

namespace IxteTia.Bridge
{
    class ModelReplacedCommand : MainWindowCommand
    {
        public ModelReplacedCommand(MainWindow mainWindow) :
                base(mainWindow, CommandType.MODELREPLACED)
        { }
    }
}
