/*
 * One node of a tree, holding its own Children list so items nest to any depth.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NTreeItem
	{
		public NTreeItem()
		{
			// The list starts empty, and its setter is protected, so outside code edits it in
			// place.
			Children = new List<NTreeItem>();
		}

		public string Tag
		{ get; set; }

		public NTreeLabel Label
		{ get; set; }

		public NIcon Icon
		{ get; set; }

		public string ToolTip
		{ get; set; }

		public bool Expanded
		{ get; set; }

		public List<NTreeItem> Children { get; protected set; }

		public bool Unloaded
		{ get; set; }

		public bool Removable
		{ get; set; }
	}
}
