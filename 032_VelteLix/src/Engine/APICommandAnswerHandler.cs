using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.NData;
using Rennetor.Util;
using VelteLix.Util;
using System;
using System.Collections.Generic;
using System.Threading;

namespace VelteLix.Engine
{
	/// <summary>
	///   This class handles the server communication defiend in
	///   IRennetorConnection interface.</summary>
	internal class APICommandAnswerHandler : ICommandAnswerHandler
	{
		public IBridgeCommandManager CommandManager
		{ private get; set; }

		public ServerBusyHandler BusyHandler
		{
			private get;
			set;
		}

		public ModelChangedHandler ChangedHandler
		{
			private get;
			set;
		}

		public void HandleConnection(CommandAnswer answer)
		{
			// This happens when we get the Login/ClientInit Answer from the server
		}

		public void HandleEventData(BridgeCommand command, CommandAnswer data)
		{
			// NextGen doesn't use events to compute model properties
		}

		public void HandleServerCommand(CommandAnswer data)
		{
			if (data.SendResponse == "True") // ReSharper disable once StringLiteralTypo
				CommandManager.Run(new ResponseCommand()); // run without commandAnswer
			if (data.RefreshDueToConflicts != null)
				HandleModelChangeOnServer(data.RefreshDueToConflicts);
		}

		public void HandleModelChangeOnServer(string[] modelTags)
		{
			if (ChangedHandler != null)
				ChangedHandler.HandleModelChangeOnServer(new ModelChangeInfo(modelTags));
		}

		public void HandleConflict(List<NConflict> conflicts)
		{
			APIEngine.ClearConflicts(conflicts);
		}

		public void HandleServerLocked(BridgeCommand command,
			NServerLockedInfo lockedInfo, bool runAndWait)
		{
			if (BusyHandler == null)
				throwServerBusyException(lockedInfo);
		}

		public void HandleLowPriorityError(BridgeCommand command, Exception exception)
		{
			// do nothing
		}

		/// <summary>
		///   Waits for the server to be available and then returns. After the
		///   specified timeout, a busy exception is thrown.</summary>
		///
		/// <param name="lockedInfo">
		///   Information about who is using the server.</param>
		public void WaitForServer(NServerLockedInfo lockedInfo)
		{
			BusyHandler.PreWaitForServer(lockedInfo.HostName, lockedInfo.UserName);
			bool stillLocked = true;
			for (long i = 0; stillLocked && (i < BusyHandler.TimeOut);
				stillLocked = CommandManager.IsServerLocked())
			{
				// Sleep at most waiting time to avoid too frequent info requests
				long sleepTime = Math.Min(1000L, BusyHandler.TimeOut - i);
				Thread.Sleep((int)sleepTime);
				i += sleepTime;
			}
			BusyHandler.PostWaitForServer(stillLocked);
			if (stillLocked) // we might have exited because time-out occurred
				throwServerBusyException(lockedInfo);
		}

		/// <summary>
		///   Throws an exception telling that the server is busy.</summary>
		///
		/// <param name="lockedInfo">
		///   User and host name of the user of the server.</param>
		private void throwServerBusyException(NServerLockedInfo lockedInfo)
		{
			CsException busyException =
				new CsException("Server_is_in_use_by_another_client");
			busyException.AddParameterPair("Host_name", lockedInfo.HostName);
			busyException.AddParameterPair("Username", lockedInfo.UserName);
			throw busyException;
		}
	}
}
