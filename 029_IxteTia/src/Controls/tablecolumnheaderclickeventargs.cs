/*
 * Event data holding the index of a clicked column header, fixed at construction.
 */
using System;

namespace IxteTia.Controls
{
	public class TableColumnHeaderClickEventArgs : EventArgs
	{
		public int Column { get; private set; }

		public TableColumnHeaderClickEventArgs(int column)
		{
			Column = column;
		}
	}
}
