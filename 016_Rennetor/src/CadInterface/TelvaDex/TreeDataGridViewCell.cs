/*
 * Paints the tree structure of its row. It works out a glyph box from the row's node level, and
 * the base class paints the text either into an indented area or with left padding. Dotted lines
 * are then drawn for the node and for each ancestor, a grid-coloured line where the next row steps
 * back up, and an expand/collapse glyph for nodes with children. Glyphs come from the visual-style
 * renderers when those are available, otherwise from a hand-drawn box. Rows that are not tree
 * nodes paint as plain text cells.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Rennetor.CadInterface.TelvaDex
{
    /// <summary>
    /// Cell that draws the tree glyph and tree lines of a TreeDataGridView row.
    /// </summary>
    public class TreeDataGridViewCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Both stay null when visual styles are off. Paint checks only _OpenedSymbolRender to
        /// choose the fallback drawing.
        /// </summary>
        private VisualStyleRenderer _ClosedSymbolRender;
        private VisualStyleRenderer _OpenedSymbolRender;
        /// <summary>
        /// One dotted dark pen, used for every tree line this cell draws.
        /// </summary>
        private Pen linePen;
        /// <summary>
        /// Pixel constants: glyph offset, text padding in non-indent mode, glyph size, and indent
        /// per level.
        /// </summary>
        private int _OffsetX = 6;
        private int _OffsetY = 5;
        private int _CellTextPadding = 23;
        private int _GlyphSize = 10;
        private int _IndentOffsetX = 19;
        /// <summary>
        /// Recomputed on each paint, relative to the cell's top-left corner.
        /// </summary>
        private Rectangle _GlyphSymbolRelativeBounds;

        public TreeDataGridViewCell()
            : base()
        {
            linePen = new Pen(Color.FromArgb(64, 64, 64));
            linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

            if (System.Windows.Forms.Application.RenderWithVisualStyles)
            {
                _ClosedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
                _OpenedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
            }
        }

        /// <summary>
        /// Does the same setup as the parameterless constructor, plus an initial value.
        /// </summary>
        public TreeDataGridViewCell(string text)
            : base()
        {
            this.Value = text;
            linePen = new Pen(Color.FromArgb(64, 64, 64));
            linePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

            if (System.Windows.Forms.Application.RenderWithVisualStyles)
            {
                _ClosedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
                _OpenedSymbolRender = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
            }
        }

        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            TreeDataGridViewNode treeDataGridViewNode = OwningRow as TreeDataGridViewNode;

            // Rows that are not nodes get plain text painting and no tree decoration.
            if (treeDataGridViewNode == null)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            TreeDataGridView dataGridView = (TreeDataGridView)DataGridView;

            // Applies only when the grid turns this on. Rows with ConstantRowColor always get
            // colour 2. Leaf rows alternate by column, even indexes getting colour 1 and odd
            // indexes colour 2. Parent rows keep their style colour.
            if (dataGridView.AlternatingColumnBackColor)
            {
                if (treeDataGridViewNode != null)
                {
                    if (treeDataGridViewNode.ConstantRowColor)
                    {
                        cellStyle.BackColor = dataGridView.AlternatingBackColor2;
                    }
                    else if (treeDataGridViewNode.ChildNodes.Count == 0)
                    {
                        if (ColumnIndex % 2 == 0)
                        {
                            cellStyle.BackColor = dataGridView.AlternatingBackColor1;
                        }
                        else
                        {
                            cellStyle.BackColor = dataGridView.AlternatingBackColor2;
                        }
                    }
                }
            }

            int offsetX = 0;

            // Shifted by one. For example, with NodeLevel 0, nodeLevel is 1 and the 10×10 glyph
            // sits at cellBounds.X+6, cellBounds.Y+5.
            int nodeLevel = treeDataGridViewNode.NodeLevel + 1;
            Rectangle glyphSymbolBounds = new Rectangle(cellBounds.X + nodeLevel * _OffsetX, cellBounds.Y + _OffsetY, _GlyphSize, _GlyphSize);

            if (nodeLevel > 1)
            {
                // For example, nodeLevel 3 gives X = cellBounds.X + 2*19+6 = cellBounds.X+44.
                glyphSymbolBounds.X = cellBounds.X + (nodeLevel - 1) * _IndentOffsetX + _OffsetX;
            }

            _GlyphSymbolRelativeBounds = new Rectangle(glyphSymbolBounds.X - cellBounds.X, glyphSymbolBounds.Y - cellBounds.Y, glyphSymbolBounds.Width, glyphSymbolBounds.Height);

            // In indent mode, left padding is cleared and a strip nodeLevel×19 px wide is filled
            // with the grid background (38 px at level 2). The base class then paints the cell in
            // the remaining width.
            if (treeDataGridViewNode.TreeDataGridView.IndentRow)
            {
                Padding set = Style.Padding;
                set.Left = 0;
                Style.Padding = set;

                Rectangle tempUnpaintArea = new Rectangle(cellBounds.X, cellBounds.Y, (nodeLevel) * _IndentOffsetX, cellBounds.Height);
                using (SolidBrush backgroundBrush = new SolidBrush(DataGridView.BackgroundColor))
                {
                    graphics.FillRectangle(backgroundBrush, tempUnpaintArea);
                }

                Rectangle paintingArea = new Rectangle();

                paintingArea.X = cellBounds.X + ((nodeLevel) * _IndentOffsetX);
                paintingArea.Y = cellBounds.Y;
                paintingArea.Width = cellBounds.Width - ((nodeLevel) * _IndentOffsetX);
                paintingArea.Height = cellBounds.Height;

                base.Paint(graphics, clipBounds, paintingArea, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                // offsetX sets how far the line to the right of the glyph reaches: 4 px in indent
                // mode.
                offsetX = _OffsetX - 2;
            }
            else
            {
                // In non-indent mode, 23 px of left padding keeps the text clear of the glyph.
                // offsetX is taken from that padding minus the glyph's right edge.
                Padding set = Style.Padding;
                set.Left = _CellTextPadding;
                Style.Padding = set;

                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                offsetX = _CellTextPadding - _GlyphSymbolRelativeBounds.Right - 1;
            }

            #region Tree Lines
            if (((TreeDataGridView)DataGridView).ShowTreeLines)
            {
                // For a parent row, three lines: a stub right of the glyph; a line up from the
                // glyph unless IsFirstNode is true; and a line down unless the node is the last
                // child or its subtree ends on the grid's last row.
                if (treeDataGridViewNode.ChildNodes.Count > 0)
                {
                    // draw horizontal line
                    graphics.DrawLine(linePen, glyphSymbolBounds.Right, cellBounds.Top + (cellBounds.Height / 2) - 1, glyphSymbolBounds.Right + offsetX - 1, cellBounds.Top + (cellBounds.Height / 2) - 1);

                    // draw vertical line going up
                    if (treeDataGridViewNode.IsFirstNode() == false)
                    {
                        graphics.DrawLine(linePen, glyphSymbolBounds.X + (_GlyphSize / 2) - 1, cellBounds.Y, glyphSymbolBounds.X + (_GlyphSize / 2) - 1, glyphSymbolBounds.Y);
                    }

                    // if line is not lastChild or it is not last row draw vertical line going downwards
                    if (treeDataGridViewNode.IsLastChild() == false)
                    {
                        if (treeDataGridViewNode.LastChildInSubTree().Index != DataGridView.Rows.Count - 1)
                        {
                            graphics.DrawLine(linePen, glyphSymbolBounds.X + (_GlyphSize / 2) - 1, glyphSymbolBounds.Bottom - 1, glyphSymbolBounds.X + (_GlyphSize / 2) - 1, cellBounds.Bottom - 1);
                        }
                    }
                }
                else
                {
                    // draw vertical line
                    if (treeDataGridViewNode.IsLastChild() == false)
                    {
                        // For a leaf row, the vertical line sits at the middle of the node's
                        // indent step. For example, at nodeLevel 2 it sits at X+38-9 = X+29. It
                        // runs the full height unless this is the last child, where it stops
                        // halfway; the horizontal line then runs to X+38.
                        graphics.DrawLine(linePen, cellBounds.X + (nodeLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Y, cellBounds.X + (nodeLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Bottom);
                    }
                    else
                    {
                        graphics.DrawLine(linePen, cellBounds.X + (nodeLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Y, cellBounds.X + (nodeLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Y + cellBounds.Height / 2);
                    }

                    // draw horizontal line
                    graphics.DrawLine(linePen, cellBounds.X + (nodeLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Y + cellBounds.Height / 2, cellBounds.X + (nodeLevel * _IndentOffsetX), cellBounds.Y + cellBounds.Height / 2);
                }
            }

            // Walks up the ancestors. In each ancestor's column it draws a pass-through line when
            // that ancestor is not a last child and its subtree does not end on the last row.
            TreeDataGridViewNode parentNode = treeDataGridViewNode.ParentNode;

            while (parentNode != null)
            {
                int subParentLevel = parentNode.NodeLevel + 1;
                TreeDataGridViewNode lastChild = parentNode.LastChildInSubTree();

                if (lastChild != null)
                {
                    if ((lastChild.Index != DataGridView.Rows.Count - 1))
                    {
                        if (parentNode.IsLastChild() == false)
                        {
                            graphics.DrawLine(linePen, cellBounds.X + (subParentLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Y, cellBounds.X + (subParentLevel * _IndentOffsetX) - (_IndentOffsetX / 2), cellBounds.Bottom);
                        }
                    }
                }

                parentNode = parentNode.ParentNode;
            }

            // When the next row sits at a shallower level, a grid-coloured line is drawn under the
            // gap. For example, this row at nodeLevel 3 and the next at 1 gives a line from X+19
            // to X+57. The cast assumes the next row is a node.
            if (treeDataGridViewNode.Index != DataGridView.Rows.Count - 1)
            {
                TreeDataGridViewNode nextNode = (TreeDataGridViewNode)DataGridView.Rows[treeDataGridViewNode.Index + 1];
                int nextNodeLevel = nextNode.NodeLevel + 1;

                if (nodeLevel > nextNodeLevel)
                {
                    using (Pen gridPen = new Pen(DataGridView.GridColor))
                    {
                        graphics.DrawLine(gridPen, cellBounds.Left + nextNodeLevel * _IndentOffsetX, cellBounds.Bottom - 1, cellBounds.Left + nodeLevel * _IndentOffsetX, cellBounds.Bottom - 1);
                    }
                }
            }

            #endregion

            // Only nodes with children get a glyph: the themed opened or closed glyph, or
            // otherwise a hand-drawn box.
            if (treeDataGridViewNode.ChildNodes.Count > 0)
            {
                if (_OpenedSymbolRender != null)
                {
                    if (treeDataGridViewNode.IsExpanded)
                    {
                        _OpenedSymbolRender.DrawBackground(graphics, glyphSymbolBounds);
                    }
                    else
                    {
                        _ClosedSymbolRender.DrawBackground(graphics, glyphSymbolBounds);
                    }
                }
                else
                {
                    // Fallback glyph: a filled and bordered box slightly inside the 10 px area,
                    // with a horizontal bar at Y+4.
                    using (Pen myPen = new Pen(DataGridView.GridColor))
                    using (SolidBrush glyphBrush = new SolidBrush(DataGridView.BackColor))
                    {
                    graphics.FillRectangle(glyphBrush, glyphSymbolBounds.X + 1, glyphSymbolBounds.Y + 1, glyphSymbolBounds.Width - 3, glyphSymbolBounds.Height - 3);
                    graphics.DrawRectangle(myPen, glyphSymbolBounds.X, glyphSymbolBounds.Y, glyphSymbolBounds.Width - 2, glyphSymbolBounds.Height - 2);
                    myPen.Color = Color.Black;
                    graphics.DrawLine(myPen, glyphSymbolBounds.X + 2, glyphSymbolBounds.Y + 4, glyphSymbolBounds.X + glyphSymbolBounds.Width - 4, glyphSymbolBounds.Y + 4);

                    if (treeDataGridViewNode.IsExpanded == false)
                    {
                        // For collapsed nodes, a vertical bar at X+4 turns the minus into a plus.
                        graphics.DrawLine(myPen, glyphSymbolBounds.X + 4, glyphSymbolBounds.Y + 2, glyphSymbolBounds.X + 4, glyphSymbolBounds.Height + glyphSymbolBounds.Y - 4);
                    }
                    }
                }
            }
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
        }
    }
}
