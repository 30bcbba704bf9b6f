/*
 * Text area data that adds a StyleContext text value.
 */
namespace Rennetor.NData {
    public class NStyledTextArea : NTextArea {
        public string StyleContext { get; set; }
    }
}
