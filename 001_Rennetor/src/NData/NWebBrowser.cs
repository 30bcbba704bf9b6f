/*
 * Holds web browser widget settings: location, URL and page strings, cookie and callback function
 * lists created empty, a listener flag and a size.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NWebBrowser : NWidget
	{
		public NWebBrowser()
		{
			Cookie = new List<string>();
			CallbackFunctions = new List<string>();
			// Width and Height start at -1 rather than 0.
			Width = -1;
			Height = -1;
		}

		public string Location
		{ get; set; }

		public string UrlString
		{ get; set; }

		public string Page
		{ get; set; }

		public List<string> Cookie { get; protected set; }

		public List<string> CallbackFunctions { get; protected set; }

		public bool HasBrowserListener
		{ get; set; }

		public int Width
		{ get; set; }

		public int Height
		{ get; set; }

	    public bool AllowWpfAirspaceHack
	    {
            get; set; 
	    }


	}
}
