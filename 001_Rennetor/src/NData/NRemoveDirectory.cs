namespace Rennetor.NData
{
	/// <summary>
	/// Represents a directory to be removed on the client.
	/// </summary>	
	public class NRemoveDirectory : NFileTransfer {
		/// <summary>
		/// Gets/Sets the path on the client.
		/// </summary>
		public string ClientPath {
			get;
			set;
		}
	}
}
