namespace Rennetor.NData
{
	/// <summary>
	/// Represents the Excel plugin for download to the client.
	/// </summary>	
    public class NHasExcel : NFileTransfer
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		public NHasExcel () {}
    }
}
