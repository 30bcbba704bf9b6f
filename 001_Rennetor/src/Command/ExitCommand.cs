namespace Rennetor.Command
{
	/// <summary>
	/// Used to shut down the ServerApp when the last sesion closes unless asked to keep the server alive by the client / user.
	/// </summary>
	public class ExitCommand : BridgeCommand
	{
		public ExitCommand() : base(BridgeCommand.CommandType.EXIT)
		{
		}
	}
}
