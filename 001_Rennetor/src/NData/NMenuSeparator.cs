/*
 * Menu separator with optional text, derived from the menu item type.
 */
namespace Rennetor.NData {
    public class NMenuSeparator : NMenuItem {
        public string Text { get; set; }
    }
}
