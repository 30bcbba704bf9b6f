using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Logging;
using Rennetor.NData;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Rennetor.CommunicationUtil
{
    /// <summary>
    /// Handles the server commands that every client serves: file transfers, run by the FileManager,
    /// and CAD operations, run by the CadOperation. Both send their replies with RunAndWait, so they
    /// run on a thread of their own and not on the thread that receives from the server.
    /// </summary>
    public class CommonCommandAnswerHandler : ICommandAnswerHandler
    {
        private readonly FileManager fileManager;
        private readonly CadOperation cadOperation;

        public CommonCommandAnswerHandler(FileManager fileManager, CadOperation cadOperation)
        {
            this.fileManager = fileManager;
            this.cadOperation = cadOperation;
        }

        public void HandleServerCommand(CommandAnswer data)
        {
            NFileTransfer fileTransfer = data.FileTransfer;
            if (fileTransfer != null && fileManager != null)
                RunInBackground(() => fileManager.HandleFileTransfer(fileTransfer));
            NCadOperation nCadOperation = data.CadOperation;
            if (nCadOperation != null && cadOperation != null)
                RunInBackground(() => cadOperation.HandleOperation(nCadOperation));
        }

        private static void RunInBackground(Action action)
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Logger.Log("Server command failed: " + e.Message);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void HandleConnection(CommandAnswer data)
        {
        }

        public void HandleEventData(BridgeCommand command, CommandAnswer data)
        {
        }

        public void HandleServerLocked(BridgeCommand command, NServerLockedInfo lockedInfo, bool runAndWait)
        {
        }

        public void HandleConflict(List<NConflict> conflicts)
        {
        }

        public void HandleLowPriorityError(BridgeCommand command, Exception exception)
        {
        }
    }
}
