using System.Windows.Forms;

namespace Rennetor.CadInterface.TelvaDex {
	/// <summary>
	/// Check box cell of the tree grid: a node marked HideCheckBox (a group row) shows only its background.
	/// </summary>
	public class TreeDataGridViewCheckBoxCell : DataGridViewCheckBoxCell {
		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
			var node = OwningRow as TreeDataGridViewNode;
			if (node != null && node.HideCheckBox)
				paintParts &= ~DataGridViewPaintParts.ContentForeground;
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
		}
	}
}
