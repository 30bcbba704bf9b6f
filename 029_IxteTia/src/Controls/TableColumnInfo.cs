/*
 * Holds a table column's cell kind, fixed at construction, and the icon names given to checkbox
 * cells in that column.
 */
namespace IxteTia.Controls
{
    public class TableColumnInfo
    {
        public TableColumnInfo(TableModel.ColumnType columnType, string checkedIcon, string uncheckedIcon)
        {
            ColumnType = columnType;
            CheckedIcon = checkedIcon;
            UncheckedIcon = uncheckedIcon;
        }

        public TableModel.ColumnType ColumnType { get; private set; }
        public string CheckedIcon { get; set; }
        public string UncheckedIcon { get; set; }
    }
}
