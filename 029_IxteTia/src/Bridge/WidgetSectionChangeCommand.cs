/*
 * Sends a section widget change carrying the new value and, as an extra parameter, the tag of the
 * section that changed.
 */
using Rennetor.NData;

namespace IxteTia.Bridge {
    public class WidgetSectionChangeCommand : WidgetChangeCommand {

        public WidgetSectionChangeCommand(MainWindow mainWindow, string tag, string viewTag, string sectionTag, string value)
            : base(mainWindow, tag, viewTag, ChangeWidgetType.SECTION, value) {
            AddParameter("SectionTag", sectionTag);
        }
    }
}
