/*
 * Carries the row, column and new text of a changed cell; all three are set once in the
 * constructor.
 */
using System;

namespace IxteTia.Controls
{
    public class TableCellChangedEventArgs : EventArgs
    {
        public int Row { get; private set; }
        public int Column { get; private set; }
        public string NewValue { get; private set; }

        public TableCellChangedEventArgs(int row, int column, string newValue)
        {
            this.Row = row;
            this.Column = column;
            this.NewValue = newValue;
        }
    }
}
