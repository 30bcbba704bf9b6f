using Rennetor.Logging;

namespace Rennetor.Util
{
public class ViewUtil
{
    public enum ShowViewOperation
	{			    
		/** Create the view */
		CREATE=0, 
		/** Create the view and show it, do not set focus */
		SHOW_NO_FOCUS,
		/** Create the view, show it and set focus */ 
		SHOW_FOCUS,
		/** Names the server and the desktops use */
		SHOW, NORMAL, STAY, GAIN, STACK, FLASH, DISPLAY, ActivateViewAndDock
	}
} // class ViewUtil
} // namespace Rennetor.Util
