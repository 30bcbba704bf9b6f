/*
 * Assigns an NColor to the cell at a Row and Column.
 */
namespace Rennetor.NData
{
	public class NTableCellForeground
	{
		public int Row
		{ get; set; }

		public int Column
		{ get; set; }
		
		public NColor Color
		{ get; set; }
	}
}
