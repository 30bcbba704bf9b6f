namespace Rennetor.Command
{
	/// <summary>
	/// This command is used to dismiss the conflicts window from the server for a given model ID
	/// </summary>
	public class ClearConflictsCommand : BridgeCommand
	{
		/// <summary>
		/// Instantiates the command using the ModelID
		/// </summary>
		/// <param name="modelID"> The ID of the model for which the conflicts window will be dismissed </param>
		public ClearConflictsCommand(int modelID) : base(BridgeCommand.CommandType.CLEARCONFLICTS)
		{
			AddParameter("ModelID", modelID);
		}
	}

}
