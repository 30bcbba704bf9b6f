/*
 * Holds the data for one added row or column: cell strings, editable flags, and per-cell
 * foregrounds, tooltips and choices.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NTableRowOrColumn
	{
		/// <summary>
		/// The lists start empty, but Editable is an array left null until assigned.
		/// </summary>
		public NTableRowOrColumn()
		{
			Data = new List<string>();
			Foregrounds = new List<NTableCellForeground>();
			ToolTips = new List<NTableCellToolTip>();
			Choices = new List<NTableColumnChoices>();
		}

		public List<string> Data { get; protected set; }

		public bool[] Editable { get; set; }

		public List<NTableCellForeground> Foregrounds { get; protected set; }

		public List<NTableCellToolTip> ToolTips { get; protected set; }

		public List<NTableColumnChoices> Choices { get; protected set; }
	}
}
