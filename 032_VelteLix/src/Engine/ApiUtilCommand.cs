/*
 * Builds a bridge command for a util method call. The constructor records the method name and,
 * when arguments exist, serializes them into a buffer announced as an "Arguments" attachment with
 * its byte size, and GetAttachmentBlock hands that buffer out in chunks.
 */
using Rennetor.Command;
using System.IO;

namespace VelteLix.Engine
{
	/// <summary>
	///   Used for Util methods calls.</summary>
	internal class ApiUtilCommand : BridgeCommand
	{
		private readonly MemoryStream mem;

		internal ApiUtilCommand(string method, object[] args) : base(CommandType.APIUTILMETHOD)
		{
			AddParameter("Method", method);
			if (args.Length > 0)
			{
				AddAttachment("Arguments");
				byte[] bytes = PrimitiveDataTypeSerializer.Serialize(args);
				mem = new MemoryStream(bytes);
				AddParameter("ArgSize", bytes.Length);
			}
		}

		public override byte[] GetAttachmentBlock(string tag, int blockSize)
		{
			long remainingLen = mem.Length - mem.Position;
			// Each call reads the next chunk and advances the stream, so for 2500 bytes and
			// blockSize 1000, successive calls return 1000, 1000, 500, then empty arrays.
			int len = remainingLen > blockSize ? blockSize : (int)remainingLen;
			byte[] bytes = new byte[len];
			mem.Read(bytes, 0, len);
			return bytes;
		}

		public override bool IsAPICommand() { return true; }
	}
}
