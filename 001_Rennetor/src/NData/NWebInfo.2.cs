using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NWebInfo
	{
		public NWebInfo()
		{
			UriStrings = new List<string>();
		}

		public List<string> UriStrings { get; protected set; }
	}
}
