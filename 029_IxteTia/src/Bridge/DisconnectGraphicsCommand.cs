/*
 * Defines a parameterless bridge command of type DISCONNECTGRAPHICS.
 */
namespace IxteTia.Bridge {
	public class DisconnectGraphicsCommand : Rennetor.Command.BridgeCommand {
		public DisconnectGraphicsCommand() : base(Rennetor.Command.BridgeCommand.CommandType.DISCONNECTGRAPHICS) { }
	}
}
