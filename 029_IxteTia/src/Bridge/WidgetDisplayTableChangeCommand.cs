/*
 * Table-widget changes sent as WIDGETDISPLAYTABLECHANGE, with blocking held in a field that
 * IsBlocking returns.
 */
using System.Collections.Generic;

namespace IxteTia.Bridge {
	internal class WidgetDisplayTableChangeCommand : WidgetChangeCommand {
		public bool isBlocking = false;
		
		public enum ChangeType {
			SELECT,
			CLICKED_COLUMN_HEADER
		};

		/// <summary>
		/// Row selection: Value is a one-element array holding value, and rows is sent as an int
		/// array, so rows must not be null.
		/// </summary>
		public WidgetDisplayTableChangeCommand(MainWindow mainWindow, string tag, string viewTag, ChangeType changeType, List<int> rows, string value, bool isBlocking)
			: 
			base(mainWindow, tag, viewTag, WidgetChangeCommand.ChangeWidgetType.TABLE, CommandType.WIDGETDISPLAYTABLECHANGE, new string[] { value })
		{
			this.isBlocking = isBlocking;

			AddParameter("ChangeType", changeType.ToString());
			AddParameter("Rows", rows.ToArray());
		}

		/// <summary>
		/// A header click always blocks; Value is a one-element array holding null.
		/// </summary>
		public WidgetDisplayTableChangeCommand(MainWindow mainWindow, string tag, string viewTag, int columnIndex)
			: 
			base(mainWindow, tag, viewTag, WidgetChangeCommand.ChangeWidgetType.TABLE, CommandType.WIDGETDISPLAYTABLECHANGE, new string[1])
		{
			isBlocking = true;
			
			AddParameter("ChangeType", ChangeType.CLICKED_COLUMN_HEADER.ToString());
			AddParameter("ColumnIndex", columnIndex);
		}

		public override bool IsBlocking() {
			return isBlocking;
		}
	}
}
