/*
 * Slider data: the progress bar fields plus minimum and maximum values.
 */
namespace Rennetor.NData {
    public class NSlider : NProgressBar {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
    }
}
