namespace Rennetor.Command
{
	/// <summary>
	/// Implements ResponseCommand
	/// </summary>
	public class ResponseCommand : BridgeCommand
	{
		public ResponseCommand() : base(BridgeCommand.CommandType.RESPONSE)
		{
		}

		/// <summary>
		/// The client should not wait for a response after a response is sent, in this case </summary>
		public override bool IsBlocking()
		{
			return false;
		}
	}


}
