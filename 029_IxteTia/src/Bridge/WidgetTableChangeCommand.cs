/*
 * Sends a table widget change as a WIDGETTABLECHANGE command, with the change type sent as its
 * enum name. A cell is addressed either by row and column numbers or, for NAMEDDATA, by a row name
 * together with NameColIndex and the column.
 */
namespace IxteTia.Bridge {
    public class WidgetTableChangeCommand : WidgetChangeCommand {
        public enum ChangeType { BOOLDATA, CLICKED_COLUMN_HEADER, DATA, NAMEDDATA, SELECT};

        /// <summary>
        /// The single value is wrapped in a one-element array for the base class.
        /// </summary>
        public WidgetTableChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeType changeType, int row, int column, string value)
            : base(mainWindow, tag, viewTag, ChangeWidgetType.TABLE, CommandType.WIDGETTABLECHANGE, new string[] { value }) {
            AddParameter("ChangeType", changeType.ToString());
            AddParameter("Row", row);
            AddParameter("Column", column);
        }
        public WidgetTableChangeCommand(MainWindow mainWindow, string tag, string viewTag, string rowName, int nameColIndex, int column, string value)
            : base(mainWindow, tag, viewTag, ChangeWidgetType.TABLE, CommandType.WIDGETTABLECHANGE, new string[] { value }) {
            AddParameter("ChangeType", ChangeType.NAMEDDATA.ToString());
            AddParameter("RowName", rowName);
            AddParameter("NameColIndex", nameColIndex);
            AddParameter("Column", column);
        }

        /// <summary>
        /// A column header click carries no value, so the base class gets a one-element array whose
        /// only entry is null.
        /// </summary>
        public WidgetTableChangeCommand(MainWindow mainWindow, string tag, string viewTag, int column)
            : base(mainWindow, tag, viewTag, ChangeWidgetType.TABLE, CommandType.WIDGETTABLECHANGE, new string[1]) {
            AddParameter("ChangeType", ChangeType.CLICKED_COLUMN_HEADER.ToString());
            AddParameter("Column", column);
        }
    }
}
