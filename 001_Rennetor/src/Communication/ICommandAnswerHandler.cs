/*
 * Callbacks for each kind of server reply: connection, event data, server commands, lock notices,
 * conflict lists and low-priority errors, with the command attached where given.
 */
namespace Rennetor.Communication
{
	using System;
	using System.Collections.Generic;
	using Rennetor.Command;
	using Rennetor.NData;

	public interface ICommandAnswerHandler
	{
		void HandleConnection(CommandAnswer data);
		void HandleEventData(BridgeCommand command, CommandAnswer data);
		void HandleServerCommand(CommandAnswer data);
		void HandleServerLocked(BridgeCommand command, NServerLockedInfo lockedInfo, bool runAndWait);
		void HandleConflict(List<NConflict> conflicts);
		void HandleLowPriorityError(BridgeCommand command, Exception exception);
	}
}
