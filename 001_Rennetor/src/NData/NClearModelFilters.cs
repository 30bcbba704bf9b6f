namespace Rennetor.NData
{
	/// <summary>
	/// Class for the clear all filters dialog.
	/// </summary>	
	public class NClearModelFilters : NFileTransfer {
	}
}
