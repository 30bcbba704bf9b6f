using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for changes in the Form Editor grid
	/// </summary>
	public class FormEditorGridChangeCommand : MainWindowCommand {
		/// <param name="grid">The form editor grid</param>
		/// <param name="widgets">The widgets</param>
		/// <param name="horizontalMargin">The left and right margin</param>
		/// <param name="verticalMargin">The top and bottom margin</param>
		/// <param name="leavingGridMode">Whether we are leaving grid mode</param>
		/// <param name="resizedWidgetHorizontally">The widget that was resized horizontally if applicable</param>
		/// <param name="resizedWidgetVertically">The widget that was resized vertically if applicable</param>
		public FormEditorGridChangeCommand(MainWindow mainWindow, string viewID, Grid grid,
			List<IxteTia.FormEditor.FormEditorWidget> widgets, int horizontalMargin, int verticalMargin,
			bool leavingGridMode, bool addToUndo, string resizedWidgetHorizontally, string resizedWidgetVertically) :
			base(mainWindow, leavingGridMode
				? Rennetor.Command.BridgeCommand.CommandType.FORMEDITORLEAVEGRID
				: Rennetor.Command.BridgeCommand.CommandType.FORMEDITORGRIDCHANGE) {
			if (leavingGridMode) {
				// Don't worry about the contents of the params - we know we are going to ignore the command - but
				// catch exceptions in case any of the calls throw
				try {
					addParameters(viewID, grid, widgets, horizontalMargin, verticalMargin,
						leavingGridMode, addToUndo, resizedWidgetHorizontally, resizedWidgetVertically);
				}
				catch (Exception ex) {
					base.AddParameter("Error", ex.Message);
				}
			}
			else {
				addParameters(viewID, grid, widgets, horizontalMargin, verticalMargin,
					leavingGridMode, addToUndo, resizedWidgetHorizontally, resizedWidgetVertically);
			}
		}

		/// <summary>
		/// Add the params from the params above
		/// </summary>
		/// <param name="viewID"></param>
		/// <param name="grid"></param>
		/// <param name="widgets"></param>
		/// <param name="horizontalMargin"></param>
		/// <param name="verticalMargin"></param>
		/// <param name="leavingGridMode"></param>
		/// <param name="resizedWidgetHorizontally"></param>
		/// <param name="resizedWidgetVertically"></param>
		private void addParameters(string viewID, Grid grid, List<IxteTia.FormEditor.FormEditorWidget> widgets,
			int horizontalMargin, int verticalMargin, bool leavingGridMode, bool addToUndo,
			string resizedWidgetHorizontally, string resizedWidgetVertically) {
			List<string> entityPaths = new List<string>();
			List<int> xpos = new List<int>();
			List<int> ypos = new List<int>();
			List<int> widths = new List<int>();
			List<int> heights = new List<int>();
			List<string> hAligns = new List<string>();
			List<string> vAligns = new List<string>();
			List<int> rows = new List<int>();
			List<int> cols = new List<int>();
			List<int> rowSpans = new List<int>();
			List<int> colSpans = new List<int>();
			foreach (var widget in widgets) {
				FrameworkElement control = widget.Widget;
				Point point = control.TranslatePoint(new Point(0, 0), grid);
				entityPaths.Add(widget.EntityPath);
				// The xpos is relative to the margin
				int deltaX = horizontalMargin - (int)control.Margin.Left;
				int deltaY = verticalMargin - (int)control.Margin.Top;
				xpos.Add(Math.Max(horizontalMargin, ((int)Math.Floor(point.X) + deltaX)));
				ypos.Add(Math.Max(verticalMargin, ((int)Math.Floor(point.Y) + deltaY)));
				// If the alignment is stretch then we set the width and height manually. However, when we are
				// leaving grid mode then we do need to keep the width and height since we might get sizes incorrect
				// because of auto columns/rows still being shown
				widths.Add(control.HorizontalAlignment == HorizontalAlignment.Stretch && !leavingGridMode ? -1 : (int)control.ActualWidth);
				heights.Add(control.VerticalAlignment == VerticalAlignment.Stretch && !leavingGridMode ? -1 : (int)control.ActualHeight);
				hAligns.Add(control.HorizontalAlignment.ToString());
				vAligns.Add(control.VerticalAlignment.ToString());
				rows.Add(Grid.GetRow(control));
				cols.Add(Grid.GetColumn(control));
				rowSpans.Add(Grid.GetRowSpan(control));
				colSpans.Add(Grid.GetColumnSpan(control));
			}
			List<string> rowDefs = new List<string>();
			List<string> colDefs = new List<string>();
			List<int> fixedCols = new List<int>();
			List<int> fixedRows = new List<int>();
			foreach (var def in grid.RowDefinitions) {
				if (def.Height.IsAuto) {
					rowDefs.Add("none");
					fixedRows.Add(0);
				}
				else if (def.Height.IsStar) {
					rowDefs.Add("grow");
					fixedRows.Add(0);
				}
				else {
					rowDefs.Add("fixed");
					fixedRows.Add((int)def.Height.Value);
				}
			}
			foreach (var def in grid.ColumnDefinitions) {
				if (def.Width.IsAuto) {
					colDefs.Add("none");
					fixedCols.Add(0);
				}
				else if (def.Width.IsStar) {
					colDefs.Add("grow");
					fixedCols.Add(0);
				}
				else {
					colDefs.Add("fixed");
					fixedCols.Add((int)def.Width.Value);
				}
			}
			AddParameter("LeavingGrid", leavingGridMode);
			if (resizedWidgetHorizontally != null) {
				AddParameter("ResizedWidgetHorizontally", resizedWidgetHorizontally);
			}
			if (resizedWidgetVertically != null) {
				AddParameter("ResizedWidgetVertically", resizedWidgetVertically);
			}
			AddParameter("GridWidth", (int)grid.ActualWidth);
			AddParameter("GridHeight", (int)grid.ActualHeight);
			AddParameter("ViewContainer", viewID);
			AddParameter("EntityPaths", entityPaths.ToArray());
			AddParameter("Xpos", xpos.ToArray());
			AddParameter("Ypos", ypos.ToArray());
			AddParameter("Widths", widths.ToArray());
			AddParameter("Heights", heights.ToArray());
			AddParameter("HorizontalAlignments", hAligns.ToArray());
			AddParameter("VerticalAlignments", vAligns.ToArray());
			AddParameter("Rows", rows.ToArray());
			AddParameter("Columns", cols.ToArray());
			AddParameter("RowSpans", rowSpans.ToArray());
			AddParameter("ColumnSpans", colSpans.ToArray());
			AddParameter("RowDefinitions", rowDefs.ToArray());
			AddParameter("ColumnDefinitions", colDefs.ToArray());
			AddParameter("FixedColumns", fixedCols.ToArray());
			AddParameter("FixedRows", fixedRows.ToArray());
			AddParameter("HorizontalMargin", horizontalMargin);
			AddParameter("VerticalMargin", verticalMargin);
			AddParameter("AddToUndo", addToUndo);
		}

		/// <summary>
		/// Leaving grid mode is not blocking
		/// </summary>
		/// <returns></returns>
		public override bool IsBlocking() {
			return CommandName != Rennetor.Command.BridgeCommand.CommandType.FORMEDITORLEAVEGRID;
		}
	}
}
