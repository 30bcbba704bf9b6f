/*
 * Change set for a tree: an optional whole tree and a clear flag, then lists of added, removed and
 * moved items, icon and label updates, and strings for expanded, collapsed, unloaded and
 * NoUnloaded entries. Every list starts empty and only its contents can change from outside, so a
 * consumer can walk each one without null checks. Tree stays null until set.
 */
using System.Collections.Generic;

namespace Rennetor.NData {
    public class NTreeDelta {
        public NTree Tree { get; set; }
        public bool ClearTree { get; set; }
        public List<NAddedTreeItem> Added { get; protected set; }
        public List<NRemovedTreeItem> Removed { get; protected set; }
        public List<NMovedTreeItem> Moved { get; protected set; }
        public List<NTreeIconLabelUpdate> IconLabel { get; protected set; }
        public List<string> Expanded { get; protected set; }
        public List<string> Collapsed { get; protected set; }
        public List<string> Unloaded { get; protected set; }
        public List<string> NoUnloaded { get; protected set; }

        public NTreeDelta() {
            Added = new List<NAddedTreeItem>();
            Removed = new List<NRemovedTreeItem>();
            Moved = new List<NMovedTreeItem>();
            IconLabel = new List<NTreeIconLabelUpdate>();
            Expanded = new List<string>();
            Collapsed = new List<string>();
            Unloaded = new List<string>();
            NoUnloaded = new List<string>();
        }
    }
}
