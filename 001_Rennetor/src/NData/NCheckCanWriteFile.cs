namespace Rennetor.NData
{
	/// <summary>
	/// Class for the check can write to file dialog.
	/// </summary>	
	public class NCheckCanWriteFile : NFileTransfer {
		/// <summary>
		/// Gets/Sets the file path.
		/// </summary>
		public string ClientPath {
			get;
			set;
		}
	}
}
