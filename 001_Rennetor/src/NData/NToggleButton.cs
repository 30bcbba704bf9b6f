/*
 * Toggle button: selectable button state plus an icon name.
 */
namespace Rennetor.NData {
    public class NToggleButton : NStateButton {
        public string Icon { get; set; }
    }
}
