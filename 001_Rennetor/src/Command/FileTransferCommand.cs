namespace Rennetor.Command
{
	/// <summary>
	/// Implements Command for the filetransferCommand command name 
	/// </summary>
	public class FileTransferCommand : BridgeCommand
	{
		public FileTransferCommand() : base(CommandType.FILETRANSFER)
		{
		}
		/// <summary>
		/// The data to send back and forth through the FileTransferCommand as an attachment </summary>
		public  byte[] Data {set;get;} // data that we want to send back and forth

		/// <summary>
		/// FileTransferCommand should not wait for response. </summary>
		/// <returns> false, saying that it does not block. </returns>
		public override bool IsBlocking()
		{
			return false;
		}

		/// <summary>
		/// Provides the attachment - copies the data, clears it as soon as sent (no resend), and returns the Data variable. </summary>
		/// <param name="name"> The name of the attachment - not important for FileTransferCommand.  </param>
		/// <param name="blockSize"> The block size - not important for FileTransferCommand, copies it all at once. </param>
		/// <returns> The data in the Data variable. </returns>
		public override byte[] GetAttachmentBlock(string name, int blockSize)
		{
			byte[] copy = Data;
			Data = new byte[0];
			return copy;
		}
	}

}
