 /*
  * Holds a table's full contents: rows of cell strings and editable flags as one array per entry,
  * plus foreground, tooltip and choice entries.
  */
 using System.Collections.Generic;

 namespace Rennetor.NData
{	
	public class NTableContent	{		
		/// <summary>
		/// Every list starts empty rather than null, and the setters are protected, so callers fill
		/// these lists in place.
		/// </summary>
		public NTableContent()
		{
			Data = new List<string[]>();
			Editable = new List<bool[]>();
			Foregrounds = new List<NTableCellForeground>();
			ToolTips = new List<NTableCellToolTip>();
			ChoiceData = new List<NTableChoiceColumn>();
		}

		public List<string[]> Data { get; protected set; }

		public List<bool[]> Editable { get; protected set; }

		public List<NTableCellForeground> Foregrounds { get; protected set; }

		public List<NTableCellToolTip> ToolTips { get; protected set; }

		public List<NTableChoiceColumn> ChoiceData { get; protected set; }
	}
}
