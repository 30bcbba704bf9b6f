/*
 * Contract for turning client blocking on or off for a given bridge command.
 */
namespace Rennetor.Communication
{
    using Rennetor.Command;

	public interface IClientBlocker
	{
		void Block(BridgeCommand command, bool block);
	}
}
