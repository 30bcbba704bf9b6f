/*
 * Separator data with optional text, orientation flags and a size that starts at -1 until set.
 */
namespace Rennetor.NData {
    public class NDivider : NWidget {
        public string Text { get; set; }
        public bool IsVertical { get; set; }
        public bool ForceVerticalUserControl { get; set; }
        public int Size { get; set; }

        public NDivider() {
            Size = -1;
        }
    }
}
