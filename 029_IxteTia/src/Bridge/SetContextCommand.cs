/*
 * Sends the given model entity tags as the main window's context in a SETCONTEXT command.
 */
using Rennetor.NData;

namespace IxteTia.Bridge {
    public class SetContextCommand : MainWindowCommand {

        public SetContextCommand(MainWindow mainWindow, string[] modelEntityTags)
            : base(mainWindow, CommandType.SETCONTEXT) {
            this.AddParameter("ModelEntityTags", modelEntityTags);

        }

    }
}
