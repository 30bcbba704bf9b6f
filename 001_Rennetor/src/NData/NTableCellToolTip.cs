/*
 * Assigns tooltip text to the cell at a Row and Column.
 */
namespace Rennetor.NData
{
	public class NTableCellToolTip
	{
		public int Row
		{ get; set; }
		
		public int Column
		{ get; set; }
		
		public string Text
		{ get; set; }
	}
}
