/*
 * Holds a panel's Cards and CardTags lists, both created empty in the constructor, plus the tag of
 * its current card and packing options.
 */
using System.Collections.Generic;

namespace Rennetor.NData
{
	public class NCardPanel : NWidget
	{
		public NCardPanel()
		{
			Cards = new List<NWidget>();
			CardTags = new List<string>();
		}

		public List<NWidget> Cards { get; protected set; }

		public List<string> CardTags { get; protected set; }

		public string CurrentCardTag
		{ get; set; }

		public bool ForceSetCurrent
		{ get; set; }

		public int PackStyle
		{ get; set; }
	}
}
