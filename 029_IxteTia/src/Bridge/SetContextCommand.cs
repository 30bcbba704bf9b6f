using Rennetor.NData;
using IxteTia.Controls.Model.Menu;

namespace IxteTia.Bridge {
    public class SetContextCommand : MainWindowCommand {

        public SetContextCommand(MainWindow mainWindow, string[] modelEntityTags)
            : base(mainWindow, CommandType.SET_CONTEXT) {
            this.AddParameter("ModelEntityTags", modelEntityTags);

        }

    }
}
