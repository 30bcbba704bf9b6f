/*
 * Sends a tree widget change as a WIDGETTREECHANGE command, with the change type sent as its enum
 * name, for example "EXPANDALL". The single-value constructor wraps its value in a one-element
 * array and defers to the array constructor.
 */
using System;

using Rennetor.NData;

namespace IxteTia.Bridge {
    public class WidgetTreeChangeCommand : WidgetChangeCommand {
        public enum ChangeType {EXPAND, EXPANDALL, COLLAPSE, SELECT, DELETE_NODE};

        public WidgetTreeChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeType changeType, String value)
            : this(mainWindow, tag, viewTag, changeType, new string[] { value }) { }
        public WidgetTreeChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeType changeType, String[] value)
            : base(mainWindow, tag, viewTag, ChangeWidgetType.TREE, CommandType.WIDGETTREECHANGE, value) {
            AddParameter("ChangeType", changeType.ToString());
        }
        
    }
}
