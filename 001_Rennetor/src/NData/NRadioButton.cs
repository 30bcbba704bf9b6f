/*
 * Radio button: the selectable button state plus an icon name.
 */
namespace Rennetor.NData {
    public class NRadioButton : NStateButton {
        public string Icon { get; set; }
    }
}
