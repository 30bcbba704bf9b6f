/*
 * Tree move record: a Parent string with old and new positions.
 */
namespace Rennetor.NData {
    public class NMovedTreeItem {
        public string Parent { get; set; }
        public int OldPosition { get; set; }
        public int NewPosition { get; set; }
    }
}
