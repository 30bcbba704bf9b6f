/*
 * Sets the back colour of a TreeDataGridView's text cells before base painting, but only when the
 * grid's AlternatingColumnBackColor is on and the row is a TreeDataGridViewNode; otherwise the
 * cell style passes through unchanged.
 */
using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex {
	/// <summary>
	/// Text cell of the columns after the first: paints with the grid's alternating column colours, like the tree cell.
	/// </summary>
	public class TreeDataGridViewCellBase : DataGridViewTextBoxCell {
		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
			var node = OwningRow as TreeDataGridViewNode;
			var treeDataGridView = DataGridView as TreeDataGridView;
			if (treeDataGridView != null && treeDataGridView.AlternatingColumnBackColor && node != null) {
				// A ConstantRowColor node takes colour 2 in every column; a leaf alternates by
				// column, column 0 colour 1 and column 1 colour 2; a node with children keeps its
				// style colour.
				if (node.ConstantRowColor)
					cellStyle.BackColor = treeDataGridView.AlternatingBackColor2;
				else if (node.ChildNodes.Count == 0)
					cellStyle.BackColor = ColumnIndex % 2 == 0 ? treeDataGridView.AlternatingBackColor1 : treeDataGridView.AlternatingBackColor2;
			}
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
		}
	}
}
