using Rennetor.NData;
using IxteTia.Controls.Widget;

namespace IxteTia.Bridge {
    public class SetExpandedCommand : MainWindowCommand {

        public SetExpandedCommand(MainWindow mainWindow, string modelEntityTag, bool expanded)
            : base(mainWindow, CommandType.SET_EXPANDED) {
            AddParameter("ModelEntityTag", modelEntityTag);
            AddParameter("Expanded", expanded);
        }

    }
}
