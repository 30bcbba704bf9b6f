/*
 * An NMenu linked to one NAction, plus a ForceSwitcher flag.
 */
namespace Rennetor.NData
{
    public class NMenuWithAction : NMenu
    {
        public NAction Action { get; set; }

        public bool ForceSwitcher { get; set; }
    }
}
