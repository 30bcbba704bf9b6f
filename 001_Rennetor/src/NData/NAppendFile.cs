namespace Rennetor.NData
{
	/// <summary>
	/// Represents a file to be appended on the client.
	/// </summary>	
	public class NAppendFile : NFileTransfer {
		/// <summary>
		/// Gets/Sets the path on the client.
		/// </summary>
		public string ClientPath {
			get;
			set;
		}
		
		/// <summary>
		/// Gets/Sets the new lines.
		/// </summary>
		public string[] NewLines {
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets whether new lines should be appended (or existing overwritten).
		/// </summary>
		public bool Append {
			get;
			set;
		}
	}
}
