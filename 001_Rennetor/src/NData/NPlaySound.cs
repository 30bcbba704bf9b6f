namespace Rennetor.NData
{
	/// <summary>
	/// Represents a file to be retrieved from the client and played.
	/// </summary>	
	public class NPlaySound : NFileTransfer {
		/// <summary>
		/// Gets/Sets the path on the client.
		/// </summary>
		public string ClientPath {
			get;
			set;
		}
	}
}
