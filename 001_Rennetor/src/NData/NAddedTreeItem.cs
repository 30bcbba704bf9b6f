/*
 * Adds a Parent string and an int Position to the fields of NTreeItem.
 */
namespace Rennetor.NData
{
	public class NAddedTreeItem : NTreeItem
	{
		public string Parent
		{ get; set; }

		public int Position
		{ get; set; }
	}
}
