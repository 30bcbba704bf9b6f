/*
 * Sends a SETEXPANDED command that marks one model entity, named by its tag, as expanded or
 * collapsed.
 */
using Rennetor.NData;

namespace IxteTia.Bridge {
    public class SetExpandedCommand : MainWindowCommand {

        public SetExpandedCommand(MainWindow mainWindow, string modelEntityTag, bool expanded)
            : base(mainWindow, CommandType.SETEXPANDED) {
            AddParameter("ModelEntityTag", modelEntityTag);
            AddParameter("Expanded", expanded);
        }

    }
}
