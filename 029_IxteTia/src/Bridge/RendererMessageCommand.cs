/*
 * Wraps a RendererMessage as a command with one attachment named Bytes, serialized once in the
 * constructor. Blocking messages use RENDERERMESSAGE and all others use
 * NON_BLOCKING_RENDERER_MESSAGE.
 */
using System.Collections.Concurrent;
using System.Windows;
using CsCustom;
using Rennetor.Util;


namespace IxteTia.Bridge {
	public class RendererMessageCommand : MainWindowCommand {
		private byte[] bytes;
		private bool isBlocking = false;

		public RendererMessageCommand(MainWindow mainWindow, RendererMessage msg) : base(mainWindow, msg.isBlocking() ? CommandType.RENDERERMESSAGE : CommandType.NON_BLOCKING_RENDERER_MESSAGE) {
			AddParameter("MessageType", msg.MessageType);
			AddAttachment("Bytes");
			isBlocking = msg.isBlocking();
			bytes = msg.Serialize(1000000);
			MessageMergeId = msg.getMessageMergeId();

		}

		/// <summary>
		/// Ignores name and blockSize. It returns the whole buffer on the first call and an empty
		/// array on later calls.
		/// </summary>
		public override byte[] GetAttachmentBlock(string name, int blockSize) {
			byte[] tmp = bytes;
			bytes = new byte[0];
			return tmp;
		}

		public override bool IsBlocking() {
			return isBlocking;
		}

	}
}
