using Rennetor.Command;
using System.IO;

namespace VelteLix.Engine
{
	/// <summary>
	///   Send this command to the server to call an API method on the given entity.</summary>
	internal class ApiMethodCommand : BridgeCommand
	{
		private readonly MemoryStream mem;

		/// <summary>
		///   Constructor</summary>
		///
		/// <param name="entity">
		///   The entity to call the method on</param>
		/// <param name="method">
		///   The name of the method to call on the given entity</param>
		/// <param name="args">
		///   Arguments for the method call</param>
		internal ApiMethodCommand(PrimitiveModelEntityImpl entity, string method, object[] args)
			: base(CommandType.APIMETHOD)
		{
			AddParameter("ModelID", entity.ModelID);
			AddParameter("ObjectID", entity.ObjectID);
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
			int len = remainingLen > blockSize ? blockSize : (int)remainingLen;
			byte[] bytes = new byte[len];
			mem.Read(bytes, 0, len);
			return bytes;
		}

		public override bool IsAPICommand() { return true; }
	}
}
