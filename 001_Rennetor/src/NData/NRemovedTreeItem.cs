/*
 * Tree removal record: a Parent string and the removed item's position.
 */
namespace Rennetor.NData {
    public class NRemovedTreeItem {
        public string Parent { get; set; }
        public int Position { get; set; }
    }
}
