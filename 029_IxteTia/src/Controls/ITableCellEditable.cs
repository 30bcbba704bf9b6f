namespace IxteTia.Controls
{
    /// <summary>
    /// A table data context that decides which cells may be edited (row index, column display index).
    /// </summary>
    public interface ITableCellEditable
    {
        bool IsEditable(int row, int column);
    }
}
