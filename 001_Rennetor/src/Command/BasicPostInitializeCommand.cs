namespace Rennetor.Command
{
	/// <summary>
	/// Implements Command for the START commandName 
	/// </summary>
	public class BasicPostInitializeCommand : BridgeCommand
	{
		/// <summary>
		/// Instantiates PostInitCommand
		/// </summary>
		/// <param name="commandType"> the typeof connection to perform: initPost, initPostBasic</param>
		public BasicPostInitializeCommand(BridgeCommand.CommandType commandType) : base(commandType)
		{
		}
	}

}
