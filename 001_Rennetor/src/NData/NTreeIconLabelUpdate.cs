/*
 * Update for one tree item, found by Tag: a new label, icon and tooltip.
 */
namespace Rennetor.NData {
    public class NTreeIconLabelUpdate {
        public string Tag { get; set; }
        public NTreeLabel Label { get; set; }
        public NIcon Icon { get; set; }
        public string ToolTip { get; set; }
    }
}
