/*
 * One entry in a drop-down cell: the text shown to the user and the value stored in the cell.
 */
namespace IxteTia.Controls
{
    public class TableCellChoiceModel
    {
        private TableModel tableModel;
        public string Description { get; private set; }
        public string Value { get; private set; }

        public TableCellChoiceModel(TableModel tableModel, string description, string value)
        {
            this.tableModel = tableModel;
            this.Description = description;
            this.Value = value;
        }
    }
}
