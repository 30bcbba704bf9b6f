namespace Rennetor.Command
{

	/// <summary>
	/// Command to set the conflict notification preference on the server. When requested, the server will optionally send back
	/// the user's preference.  If this is not requested, the value is ignored.
	/// </summary>
	public class ConflictNotificationCommand : BridgeCommand
	{
		/// <summary>
		/// The default constructor
		/// </summary>
		/// <param name="requesting"> whether the client is requesting the value of the flag or not </param>
		public ConflictNotificationCommand(bool requesting) : base(Command.BridgeCommand.CommandType.CONFLICTNOTREQUEST)
		{
			AddParameter("Requesting", requesting);
		}
	}

}
