/*
 * A menu item container with its own Text and an Icon held as a string.
 */
namespace Rennetor.NData
{
	public class NMenuSection : NMenuItemContainer
    {
        public string Text
        { get; set; }

        public string Icon
        { get; set; }
       
    }
}
