using IxteTia.Controls.Widget.Section;
using Rennetor.NData;
using IxteTia.Controls.Widget;

namespace IxteTia.Bridge {
    public class WidgetSectionChangeCommand : WidgetChangeCommand {

        public WidgetSectionChangeCommand(MainWindow mainWindow, string tag, string viewTag, string sectionTag, string value)
            : base(mainWindow, tag, viewTag, ChangeWidgetType.SECTION, value) {
            AddParameter("SectionTag", sectionTag);
        }
    }
}
