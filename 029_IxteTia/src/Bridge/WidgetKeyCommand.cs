/*
 * Reports a key press or release on a tagged widget, with the key as an integer code; the view tag
 * is sent under the name View. AddUpdateWidgetValue can attach a widget type name and a value to
 * the same command.
 */
namespace IxteTia.Bridge {
    public class WidgetKeyCommand : MainWindowCommand {

        public WidgetKeyCommand(MainWindow mainWindow, string tag, string viewTag, int key, bool pressed)
            : base(mainWindow, CommandType.WIDGETKEY) {
            AddParameter("Tag", tag);
            AddParameter("View", viewTag);
            AddParameter("Key", key);
            AddParameter("Pressed", pressed);
        }

        /// <summary>
        /// Pass along the result of a tables editor replacement.
        /// </summary>
        public void AddUpdateWidgetValue(Rennetor.NData.NWidgetChange.WidgetType widgetType, string value) {
            AddParameter("UpdateWidgetType", widgetType.ToString());
            AddParameter("UpdateWidgetValue", value);
        }
    }
}
