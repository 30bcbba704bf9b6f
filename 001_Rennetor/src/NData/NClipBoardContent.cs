/*
 * Clipboard text payload whose IsSet flag starts true on construction.
 */
namespace Rennetor.NData {
    public class NClipBoardContent {
        public bool IsSet { get; set; }
        public string ClipBoardContentString { get; set; }
        public NClipBoardContent() {
            IsSet = true;
        }
    }
}
