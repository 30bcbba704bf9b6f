namespace Rennetor.NData
{
	/// <summary>
	/// Represents a request for the user home directory on the client.
	/// </summary>	
	public class NGetClientUserHomeDirectory : NFileTransfer {
		public NGetClientUserHomeDirectory() {
		}
	}
}
