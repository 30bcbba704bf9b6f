namespace Rennetor.NData
{
	/// <summary>
	/// Represents a file to be downloaded.
	/// </summary>	
	public class NOpenDocument : NFileTransfer {
		/// <summary>
		/// Gets/Sets the path on the client.
		/// </summary>
		public string ClientPath {
			get;
			set;
		}
	}
}
