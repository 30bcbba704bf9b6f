namespace Rennetor.Command
{
	/// <summary>
	/// Implements Command that saves preferences
	/// </summary>
	public class SavePreferencesCommand : BridgeCommand
	{
		public SavePreferencesCommand() : base(CommandType.SAVEPREFERENCES)
		{
		}
	}

}
