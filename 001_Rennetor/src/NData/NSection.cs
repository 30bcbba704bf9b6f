/*
 * Form section data with a tag, heading, toolbar and panel. Sections start collapsible and using a
 * shared group size, but not expanded.
 */
namespace Rennetor.NData {
    public class NSection {
        public string Tag { get; set; }
        public string Text { get; set; }
        public bool Expanded { get; set; }
        public bool Collapsible { get; set; }
        public NMenu ToolBar { get; set; }
        public NAbstractContainer Panel { get; set; }
        public bool UseSharedGroupSize { get; set; }

        public NSection() {
            Collapsible = true;
            UseSharedGroupSize = true;
        }
    }
}
