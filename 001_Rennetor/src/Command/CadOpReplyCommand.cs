namespace Rennetor.Command
{
	/// <summary>
	/// Implements Command for replying to a CAD operation
	/// </summary>
	public class CadOpReplyCommand : BridgeCommand
	{
		public CadOpReplyCommand() : base(CommandType.CADOPERATIONREPLY)
		{
		}

		/// <summary>
		/// The reply does not wait for a response </summary>
		public override bool IsBlocking()
		{
			return false;
		}
	}

}
