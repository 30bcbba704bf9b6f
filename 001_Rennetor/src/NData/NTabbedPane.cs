/*
 * Holds a tabbed pane's tabs in a list created empty, the Selected string, a Preload flag, and
 * Width and Height that start at -1.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NTabbedPane : NWidget
	{
		public NTabbedPane()
		{
			Tabs = new List<NTab>();
			Width = -1;
			Height = -1;
		}

		public string Selected
		{ get; set; }

		public bool Preload
		{ get; set; }

		public List<NTab> Tabs { get; protected set; }

		public int Width
		{ get; set; }

		public int Height
		{ get; set; }
	}
}
