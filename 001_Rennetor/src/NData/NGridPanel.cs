/*
 * Holds grid panel layout settings: size, scrolling, margin and spacing flags with defaults set in
 * the constructor. It also keeps lists of fixed column widths and row heights, which GetFixedWidth
 * and GetFixedHeight search by index.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NGridPanel : NContainer
	{
		public NGridPanel()
		{
			HorizontallyScrollable = false;
			VerticallyScrollable = false;
			DefaultMargins = true;
			HorizontalMargin = true;
			VerticalMargin = true;
			HorizontalSpacing = true;
			VerticalSpacing = true;
			// -1 is also what the fixed-size lookups return when nothing matches.
			Height = -1;
			Width = -1;
			// Each entry is read as a pair, index in element 0 and size in element 1; an entry
			// with fewer than two elements can throw IndexOutOfRangeException when a lookup
			// reaches it.
			FixedColumns = new List<int[]>();
			FixedRows = new List<int[]>();
		}

		public string Title
		{ get; set; }

		public string LayoutGroup
		{ get; set; }

		public int Height
		{ get; set; }

		public int Width
		{ get; set; }

		public bool HorizontallyScrollable
		{ get; set; }

		public bool VerticallyScrollable
		{ get; set; }

		public bool ShrinkBeforeShowingScrollbars
		{ get; set; }

		public bool DefaultMargins
		{ get; set; }

		public bool HorizontalMargin
		{ get; set; }

		public bool VerticalMargin
		{ get; set; }

		public bool HorizontalSpacing
		{ get; set; }

		public bool VerticalSpacing
		{ get; set; }

		public bool BigHorizontalSpacing
		{ get; set; }

		public bool BigVerticalSpacing
		{ get; set; }

		public List<int[]> FixedColumns { get; private set; }

		public List<int[]> FixedRows { get; private set; }

		public bool ExplicitGridSizing
		{ get; set; }
		
		/// <summary>
		/// Linear search that returns the first match, so a duplicate index shadows later entries;
		/// e.g. FixedColumns {[2,120]} gives 120 for column 2 and -1 for column 0.
		/// </summary>
		public int GetFixedWidth(int column)
		{
			foreach (int[] fix in FixedColumns)
			{
				if (fix[0] == column)
				{
					return fix[1];
				}
			}
			return -1;
		}

		/// <summary>
		/// The same search run over FixedRows.
		/// </summary>
		public int GetFixedHeight(int row)
		{
			foreach (int[] fix in FixedRows)
			{
				if (fix[0] == row)
				{
					return fix[1];
				}	
			}
			return -1;
		}
	}
}
