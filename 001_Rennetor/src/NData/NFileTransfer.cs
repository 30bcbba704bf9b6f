namespace Rennetor.NData
{
	/// <summary>
	/// Superclass for all file transfer descriptions.
	/// </summary>	
	public abstract class NFileTransfer {
		/// <summary>
		/// Constructor.
		/// </summary>
		protected NFileTransfer() {
		}
		
		public virtual void StoreBinaryData(int ID, byte[] binaryData) {
		}
		
		public virtual NFileTransfer GetCopy() {
			return (NFileTransfer) MemberwiseClone();
		}
	}
}
