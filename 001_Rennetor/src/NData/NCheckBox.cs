/*
 * Check box widget that adds nothing to the selectable button state it inherits.
 */
namespace Rennetor.NData {
    public class NCheckBox : NStateButton {
    }
}
