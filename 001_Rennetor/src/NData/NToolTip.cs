/*
 * Tooltip content: a title, a message and an image name.
 */
namespace Rennetor.NData {
    public class NToolTip {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Image { get; set; }
    }
}
