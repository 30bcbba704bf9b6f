/*
 * Bit flags that combine with OR; for example, Alt | Shift is 6.
 */
namespace cscontext3d
{
    public enum ManagedKeyBoardModifier:int
    {
        ModifierWindows = (0x01 << 3),
        ModifierAlt = (0x01 << 2),
        ModifierShift = (0x01 << 1),
        ModifierControl = 0x01,
        ModifierNone = 0x00
    }
}
