/*
 * Starts each NWebInfo with an empty, non-null URI list that only the class and its subclasses can
 * replace.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public partial class NWebInfo
	{
		public NWebInfo()
		{
			UriStrings = new List<string>();
		}

		public List<string> UriStrings { get; protected set; }
	}
}
