/*
 * Collects the changes to one table in one object. These are cell updates, added, removed and
 * moved rows and columns, choice data, headers, an optional full Content, and a Row and Column
 * pair.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{	
	public class NTableDelta	{		
		public static readonly int NOSELECT = -2;
		
		/// <summary>
		/// The lists start empty, but Content, RemovedRows and RemovedColumns are not set here and
		/// stay null until assigned, so reading them needs a null check.
		/// </summary>
		public NTableDelta()
		{
			CellUpdates = new List<NTableCellUpdate>();
			AddedRows = new List<NTableRowOrColumn>();
			AddedColumns = new List<NTableColumn>();
			AddedColumnData = new List<NTableRowOrColumn>();
			MovedColumns = new List<NTableColumn>();
			ChoiceData = new List<NTableChoiceColumn>();
			Headers = new List<NTableHeader>();
			// Both start at NOSELECT, -2, rather than 0.
			Row = NOSELECT;
			Column = NOSELECT;
		}

		public int Row { get; set; }
		
		public int Column { get; set; }
		
		public NTableContent Content { get; set; }

		public List<NTableCellUpdate> CellUpdates { get; protected set; }

		public List<NTableRowOrColumn> AddedRows { get; protected set; }

		public int [] RemovedRows { get; set; }

		public List<NTableColumn> AddedColumns { get; protected set; }

		public List<NTableRowOrColumn> AddedColumnData { get; protected set; }

		public List<NTableChoiceColumn> ChoiceData { get; protected set; }

		public int [] RemovedColumns { get; set; }

		public List<NTableColumn> MovedColumns { get; protected set; }

		public List<NTableHeader> Headers { get; protected set; }

	}
}
