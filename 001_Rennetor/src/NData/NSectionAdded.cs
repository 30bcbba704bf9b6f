/*
 * Pairs an NSection with ViewTag, ViewContainer and FormTag strings and a Tags list that the
 * constructor creates empty.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NSectionAdded
	{
		public NSectionAdded()
		{
			Tags = new List<string>();
		}

		public List<string> Tags { get; protected set; }

		public NSection Section
		{ get; set; }

		public string ViewTag
		{ get; set; }

		public string ViewContainer
		{ get; set; }
		
		public string FormTag
		{ get; set; }
		
	}
}
