/*
 * Base for menu entries, holding a tag, a ForceText flag and a target GUI type string.
 */
using Communication.NData;

namespace Rennetor.NData
{
	public class NMenuItem
	{
		public string Tag
		{ get; set; }

		public bool ForceText
		{ get; set; }

		public string TargetGuiTypeStr
		{ get; set; }


	    /// <summary>
	    /// The answer comes entirely from TargetGuiType.IsTargetGuiType applied to
	    /// TargetGuiTypeStr.
	    /// </summary>
	    public bool IsTargetGUI()
	    {
	        return TargetGuiType.IsTargetGuiType( TargetGuiTypeStr );
	    }
	}
}
