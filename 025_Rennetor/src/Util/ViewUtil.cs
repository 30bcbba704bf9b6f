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
		SHOW_FOCUS
	}
} // class ViewUtil
} // namespace Rennetor.Util
