/*
 * Builds the DISPOSE command with a ResetModel flag, true by default, and writes the model info
 * map file when LibraryManager reports it needs refreshing.
 */
using Rennetor.CommunicationUtil;
using Rennetor.Util;

namespace Rennetor.Command
{
	/// <summary>
	/// Implements Command for the DISPOSE commandName 
	/// </summary>
	public class DisposeCommand : BridgeCommand
	{
		public DisposeCommand() : this(true)
		{
		}
		public DisposeCommand(bool resetModelOnServer) : base(CommandType.DISPOSE)
		{
			AddParameter("ResetModel", resetModelOnServer);
			UpdateModelInfoFile();
		}

		private static void UpdateModelInfoFile()
		{
			if(LibraryManager.GetRefreshModelInfoMapFile())
			{
				LibraryManager.WriteModelInfoMapFile();
				// Clearing the flag makes later DisposeCommands skip the write until it is set
				// again.
				LibraryManager.ResetRefreshModelInfoMapFile();
			}
		}
	}


}
