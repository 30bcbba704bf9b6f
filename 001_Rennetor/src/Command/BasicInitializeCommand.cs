namespace Rennetor.Command
{
	/// <summary>
	/// A command specific to ClientCommand's initialization routine. 
	/// Sends IncludeGUIEventsInAnswers boolean value and prefChange/value strings
	/// </summary>
	public class BasicInitializeCommand : BridgeCommand
	{
		public BasicInitializeCommand(CommandType commandType, bool includeGUIEventsInAnswers, string[] prefProps, string[] prefValues) : base(commandType)
		{
			AddParameter("IncludeGUIEventsInAnswers", includeGUIEventsInAnswers);
			AddParameter("PrefChangeProps", prefProps);
			AddParameter("PrefChangeValues", prefValues);
		}
	}

}
