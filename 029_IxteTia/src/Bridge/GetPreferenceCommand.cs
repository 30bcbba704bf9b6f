/*
 * Requests the preference with the given name, without tying the request to a main window.
 */
namespace IxteTia.Bridge {
	public class GetPreferenceCommand : Rennetor.Command.BridgeCommand {
		public GetPreferenceCommand(string name) : base(CommandType.GETPREFERENCE) {
			AddParameter("Name", name);
		}
	}
}
