/*
 * A text cell for the tree column. It paints indentation, dotted connector lines and an
 * expand/collapse glyph in front of the text, and toggles its node when the glyph is left-clicked.
 * Paint works out the glyph rectangle and stores it relative to the cell, and OnMouseClick
 * hit-tests against that stored rectangle, so the glyph only reacts after the cell has been
 * painted. Visual-style renderers draw the glyph when available; otherwise a plus/minus box is
 * drawn by hand. Double clicks are passed to the grid's CellDoubleClicked.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Rennetor.CadInterface.TelvaDex {
	public class TreeDataGridViewCell : DataGridViewTextBoxCell {
		/// <summary>
		/// The base handler is not called; the grid decides whether to toggle.
		/// </summary>
		protected override void OnDoubleClick(DataGridViewCellEventArgs e) {
			var parentTable = DataGridView as TreeDataGridView;
			if (parentTable != null)
				parentTable.CellDoubleClicked(this);
		}


		public TreeDataGridViewCell() {
			// One dotted dark-gray pen per cell, used for every tree line this cell draws.
			linePen = new Pen(Color.FromArgb(64, 64, 64), 1.0f);
			linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			// Both renderers are created only when visual styles are active; otherwise they stay
			// null and Paint draws the box glyph instead.
			if (Application.RenderWithVisualStyles) {
				_ClosedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
				_OpenedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
			}
		}


		public TreeDataGridViewCell(string text) {
			Value = text;

			linePen = new Pen(Color.FromArgb(64, 64, 64), 1.0f);
			linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			if (Application.RenderWithVisualStyles) {
				_ClosedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
				_OpenedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
			}
		}

		#region Paint

		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts) {
			var node = (TreeDataGridViewNode)OwningRow;

			var treeDataGridView = (TreeDataGridView)DataGridView;
			// Only active in alternating mode. ConstantRowColor rows get color 2 in every column,
			// leaf rows alternate by column (column 0 gets color 1, column 1 gets color 2), and
			// rows with children keep their style. This changes the cellStyle passed in for this
			// paint.
			if (treeDataGridView.AlternatingColumnBackColor && node != null) {
				if (node.ConstantRowColor) {
					cellStyle.BackColor = treeDataGridView.AlternatingBackColor2;
				}
				else if (node.ChildNodes.Count == 0) {
					if (ColumnIndex%2 == 0)
						cellStyle.BackColor = treeDataGridView.AlternatingBackColor1;
					else
						cellStyle.BackColor = treeDataGridView.AlternatingBackColor2;
				}
			}

			if (node==null) {
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
			}
			else {
				int calculated_conn_line_left_distance = 0;
				// level starts with 0...
				int level = node.NodeLevel + 1;

				// ... assuming a horizontal gridline between rows...
				Rectangle drawBounds = new Rectangle(cellBounds.X + level * _OffsetX, cellBounds.Y + _OffsetY, _GlyphSize, _GlyphSize);

				// level is NodeLevel + 1. A root (level 1) puts the glyph at cell X + 6. A child
				// (level 2) puts it at X + 19 + 6 = X + 25, and a grandchild at X + 44. The glyph
				// is always 10x10 at Y + 5.
				if (level > 1)
					drawBounds.X = cellBounds.X + (level - 1) * _IndentOffsetX + _OffsetX;

				// Stored relative to the cell, because the Location in
				// DataGridViewCellMouseEventArgs is also relative to the cell's top-left corner.
				_GlyphSymbolRelativeBounds = new Rectangle(drawBounds.X - cellBounds.X, drawBounds.Y - cellBounds.Y, drawBounds.Width, drawBounds.Height);

				// With IndentRow, the text area shifts right by level * 19 and the strip before it
				// is filled with the grid background. Otherwise the whole cell is painted with a
				// fixed left padding of 23.
				if (node.TreeDataGridView.IndentRow) {
					var p = Style.Padding;
					p.Left = 0;
					Style.Padding = p;

					// color
					var backColor = DataGridView.Rows[RowIndex].Cells[0].Style.BackColor;

					// fill the indent with the background color...
					var fillRect1 = new Rectangle(cellBounds.X, cellBounds.Y, level * _IndentOffsetX, cellBounds.Height);
					using (var fillBrush = new SolidBrush(DataGridView.BackgroundColor))
						graphics.FillRectangle(fillBrush, fillRect1);

					// then the cell text...
					var fillRect2 = new Rectangle(cellBounds.X + level * _IndentOffsetX, cellBounds.Y, cellBounds.Width - level * _IndentOffsetX, cellBounds.Height);

	                base.Paint(graphics, clipBounds, fillRect2, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
					// In indent mode, the horizontal connector from the glyph is _OffsetX - 2 = 4
					// pixels long.
					calculated_conn_line_left_distance = _OffsetX - 2;
				}
				else {
					var p = Style.Padding;
					p.Left = _CellTextPadding;
					Style.Padding = p;

					// paint the whole cell...
					base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
					// Example: for a root node in a cell at X 0, drawBounds.Right is 16, so the
					// distance is 23 - 16 - 1 = 6.
					calculated_conn_line_left_distance = _CellTextPadding - drawBounds.Right - 1;
				}


				if (((TreeDataGridView)(DataGridView)).ShowTreeLines) {
					if (node.ChildNodes.Count > 0) {
						// Nodes with children get a horizontal stub at mid-height from the glyph's
						// right edge toward the text.
						graphics.DrawLine(linePen, drawBounds.Right, cellBounds.Top + cellBounds.Height / 2 - 1, drawBounds.Right + calculated_conn_line_left_distance - 1,
						    cellBounds.Top + cellBounds.Height / 2 - 1);

						// IsFirstNode checks grid row 0, not the first sibling, so only the very
						// first row skips the line above its glyph.
						if (!node.IsFirstNode()) {
							graphics.DrawLine(linePen, drawBounds.X + _GlyphSize / 2 - 1, cellBounds.Y, drawBounds.X + _GlyphSize / 2 - 1, drawBounds.Y);
						}

						// The line below the glyph is left out when the node is the last among its
						// siblings, or when its deepest last descendant is the grid's final row.
						// LastChildInSubTree is non-null here because the node has children.
						if (!node.IsLastChild()) {
							if (node.LastChildInSubTree().Index != DataGridView.Rows.Count - 1)
								graphics.DrawLine(linePen, drawBounds.X + _GlyphSize/2 - 1, drawBounds.Bottom - 1, drawBounds.X + _GlyphSize/2 - 1, cellBounds.Bottom - 1);
						}
					}
					else //has no child-nodes...
					{
						// draw an L-like line
						if (!node.IsLastChild()) {
							// Leaves draw at the middle of their indent column, cell X + level *
							// 19 - 9 (integer 19 / 2), which is X + 29 at level 2. The line runs
							// the full height unless this is the last child, where it stops at
							// mid-height to form an L.
							graphics.DrawLine(linePen, cellBounds.X + level * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Y, cellBounds.X + level * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Bottom);
						}
						else {
							graphics.DrawLine(linePen, cellBounds.X + level * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Y, cellBounds.X + level * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Y + cellBounds.Height / 2);
						}

						graphics.DrawLine(linePen, cellBounds.X + level * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Y + cellBounds.Height / 2, cellBounds.X + level * _IndentOffsetX, cellBounds.Y + cellBounds.Height / 2);
					}
				}

				// draw lines for every parent that is not a last child...
				var parent = node.ParentNode;
				// For each ancestor, a vertical continuation line is drawn at its column when it
				// is not a last child and its subtree does not end at the final grid row. This
				// links sibling ancestors that appear further down.
				while (parent != null) {
					int parentLevel = parent.NodeLevel + 1;

					var lastChild = parent.LastChildInSubTree();
					if (lastChild != null) {
						if (lastChild.Index != DataGridView.Rows.Count - 1 && !parent.IsLastChild()) {
							graphics.DrawLine(linePen, cellBounds.X + parentLevel * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Y, cellBounds.X + parentLevel * _IndentOffsetX - _IndentOffsetX / 2, cellBounds.Bottom);
						}
					}

					parent = parent.ParentNode;
				}

				// compare next node and this node level
				// draw a gridline if next node is more "on the left"...
				if (node.Index != DataGridView.Rows.Count - 1) {
					var nextNode = (TreeDataGridViewNode) DataGridView.Rows[node.Index + 1];
					int nextLevel = nextNode.NodeLevel + 1;

					if (level > nextLevel) {
						using (var gridPen = new Pen(DataGridView.GridColor))
						graphics.DrawLine(gridPen, cellBounds.Left + nextLevel * _IndentOffsetX, cellBounds.Bottom - 1, cellBounds.Left + level * _IndentOffsetX, cellBounds.Bottom - 1);
					}
				}


				// draw the expand/collapse indicator...
				if (node.ChildNodes.Count > 0) {
					// Both renderers are set together, so checking one covers both.
					if (_OpenedSymbolRender != null) {
						if (node.IsExpanded)
							_OpenedSymbolRender.DrawBackground(graphics, drawBounds);
						else
							_ClosedSymbolRender.DrawBackground(graphics, drawBounds);
					}
					else {
						// Fallback glyph for a size of 10: the box spans X..X + 8, the minus runs
						// at Y + 4 from X + 2 to X + 6, and a collapsed node adds a vertical bar
						// at X + 4 from Y + 2 to Y + 6 to make a plus.
						Pen p = new Pen(DataGridView.GridColor);
						// first fill the inside part...
						using (var glyphBrush = new SolidBrush(DataGridView.BackColor))
							graphics.FillRectangle(glyphBrush, drawBounds.X + 1, drawBounds.Y + 1, drawBounds.Width - 3, drawBounds.Height - 3);
						// the outer border line of the +- square
						graphics.DrawRectangle(p, drawBounds.X, drawBounds.Y, drawBounds.Width - 2, drawBounds.Height - 2);
						// change color of pen for the - or +
						p.Color = Color.Black;
						// for "+" and "-" on the glyph...
						graphics.DrawLine(p, drawBounds.X + 2, drawBounds.Y + 4, drawBounds.X + drawBounds.Width - 4, drawBounds.Y + 4);
						if (!node.IsExpanded) {
							graphics.DrawLine(p, drawBounds.X + 4, drawBounds.Y + 2, drawBounds.X + 4, drawBounds.Height + drawBounds.Y - 4);
						}
						p.Dispose();
					}
				}
			}
		}

		#endregion


		#region Mouse-Actions

		/// <summary>
		/// Only left clicks inside the glyph rectangle toggle the node; every other click goes to
		/// the base handler.
		/// </summary>
		protected override void OnMouseClick(DataGridViewCellMouseEventArgs e) {
			if (e.Button != MouseButtons.Left) {
				base.OnMouseClick(e);
				return;
			}

			// Before the first paint the rectangle is empty, so Contains is false and the click
			// falls through to the base handler.
			if (_GlyphSymbolRelativeBounds.Contains(e.Location)) {
				TreeDataGridViewNode node = (TreeDataGridViewNode)OwningRow;
				if (node != null) {
					// Layout is suspended while Expand or Collapse changes Visible on many rows at
					// once.
					DataGridView.SuspendLayout();
					if (node.IsExpanded)
						node.Collapse();
					else
						node.Expand();
					DataGridView.ResumeLayout();
				}
			}
			else {
				base.OnMouseClick(e);
			}
		}
		#endregion

		#region Private Members

		VisualStyleRenderer _ClosedSymbolRender;
		VisualStyleRenderer _OpenedSymbolRender;

		Pen linePen;

		Rectangle _GlyphSymbolRelativeBounds;

		/// <summary>
		/// Pixel layout constants: the glyph's X and Y offsets, the text padding in non-indent
		/// mode, the glyph size, and the indent per level.
		/// </summary>
		int _OffsetX = 6;
		int _OffsetY = 5;
		int _CellTextPadding = 23;
		int _GlyphSize = 10;
		int _IndentOffsetX = 19;

		#endregion
	}
}
