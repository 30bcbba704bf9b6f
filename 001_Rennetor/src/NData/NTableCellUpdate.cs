/*
 * Describes an update to the cell at Row and Col, with an int Type and fields for value,
 * editability, foreground, tooltip and choice lists.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NTableCellUpdate
	{
		/// <summary>
		/// Distinct powers of two, so several kinds OR into one Type without clashing, e.g. VALUE |
		/// TOOLTIP = 9.
		/// </summary>
		public static readonly int VALUE = 1;
		public static readonly int EDITABLE = 2;
		public static readonly int FOREGROUND = 4;
		public static readonly int TOOLTIP = 8;
		public static readonly int CHOICES = 16;

		public NTableCellUpdate()
		{
			// Type starts as VALUE alone, and both lists start empty.
			Type = VALUE;
			Values = new List<string>();
			Descriptions = new List<string>();
		}
		
		public int Row { get; set; }
		
		public int Col { get; set; }

		public int Type { get; set; }
		
		public string Value { get; set; }

		public bool Editable { get; set; }

		public NColor Foreground { get; set; }

		public string ToolTip { get; set; }

		public List<string> Values { get; protected set; }

		public List<string> Descriptions { get; protected set; }
		
	}
}
