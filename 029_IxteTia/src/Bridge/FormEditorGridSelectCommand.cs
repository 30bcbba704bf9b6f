namespace IxteTia.Bridge {
	/// <summary>
	/// BridgeCommand for changes in the Form Editor grid selections.
	/// </summary>
	public class FormEditorGridSelectCommand : MainWindowCommand {
		/// <summary>
		/// The select type: row or column
		/// </summary>
		public enum Select { ROW, COLUMN, ADDROW, ADDCOLUMN, REMOVEROW, REMOVECOLUMN, SETCELL, ADDCELL, REMOVECELL,
			ADDREMOVECELLS, CLEAR, CLEARROWCOL, CLEAR_KEEPCOL, CLEAR_KEEPROW, TABLE,
			RECORD_TABLE_WIDTH, RECORD_TABLE_HEIGHT, RECORD_ROW_HEIGHT, RECORD_COL_WIDTH, RECORD_MOVE_WIDGET,
			RECORD_WIDGET_WIDTH, RECORD_WIDGET_HEIGHT};
		public FormEditorGridSelectCommand(MainWindow mainWindow, string viewID, Select select, int nr) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORGRIDSELECT) {
			base.AddParameter("ViewContainer", viewID);
			base.AddParameter("Select", select.ToString());
			if (select != Select.CLEAR && select != Select.CLEARROWCOL && select != Select.TABLE) {
				base.AddParameter("Number", nr);
			}
		}
		/// <summary>
		/// For move op - select a cell
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="viewID"></param>
		/// <param name="row"></param>
		/// <param name="column"></param>
		public FormEditorGridSelectCommand(MainWindow mainWindow, string viewID, Select select, int row, int column) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORGRIDSELECT) {
			base.AddParameter("ViewContainer", viewID);
			base.AddParameter("Select", select.ToString());
			base.AddParameter("Row", row);
			base.AddParameter("Column", column);
		}
		/// <summary>
		/// Multi select - add/remove multiple cells
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="viewID"></param>
		/// <param name="cellsToSelect"></param>
		/// <param name="cellsToDeselect"></param>
		public FormEditorGridSelectCommand(MainWindow mainWindow, string viewID, int[][] cellsToSelect, int[][] cellsToDeselect) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORGRIDSELECT) {
			base.AddParameter("ViewContainer", viewID);
			base.AddParameter("Select", Select.ADDREMOVECELLS.ToString());
			base.AddParameter("SelectCells", cellsToSelect);
			base.AddParameter("DeselectCells", cellsToDeselect);
		}
		/// <summary>
		/// Resize
		/// </summary>
		/// <param name="mainWindow"></param>
		/// <param name="viewID"></param>
		/// <param name="entityPath"></param>
		/// <param name="size"></param>
		public FormEditorGridSelectCommand(MainWindow mainWindow, string viewID, string entityPath, int size, Select select) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORGRIDSELECT) {
			base.AddParameter("ViewContainer", viewID);
			base.AddParameter("Select", select.ToString());
			base.AddParameter("EntityPath", entityPath);
			base.AddParameter("Size", size);
		}
		public FormEditorGridSelectCommand(MainWindow mainWindow, string viewID, string entityPath,
				int row, int column) :
			base(mainWindow, Rennetor.Command.BridgeCommand.CommandType.FORMEDITORGRIDSELECT) {
			base.AddParameter("ViewContainer", viewID);
			base.AddParameter("Select", Select.RECORD_MOVE_WIDGET.ToString());
			base.AddParameter("EntityPath", entityPath);
			base.AddParameter("Row", row);
			base.AddParameter("Column", column);
		}
	}
}
