/*
 * Swaps a session from an old command manager to a new one in two phases. Apply makes the old
 * manager current, asks it to dispose and disconnect graphics, and returns OK at once. The actual
 * handover happens later, inside a graphics-disconnect handler.
 */
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Communication;
using IxteTia.Bridge;

namespace IxteTia
{
    public class CloseJavaApplyOperation : IConnectWindowApplyOperation
    {
        private IBridgeCommandManager oldCommandManager;
        private IConnectWindowApplyOperation initOperation;

        public CloseJavaApplyOperation(IBridgeCommandManager oldCommandManager, IConnectWindowApplyOperation initOperation)
        {
            this.oldCommandManager = oldCommandManager;
            this.initOperation = initOperation;
        }

        public ApplyResult Apply(ConnectWindow connectWindow, IBridgeCommandManager mgr, string host, string port, bool encryption)
        {
            connectWindow.MainWindow.CommandManager = oldCommandManager; // use old manager to close graphics

            // Subscribed before the disconnect command runs so the event it triggers is caught.
            // The handler exits and closes the old manager, switches the window to mgr, then runs
            // initOperation. Nothing here unsubscribes it.
            App.DesktopApplication.GraphicsDisconnectEventHandlers +=
                delegate
                {
                    oldCommandManager.RunAndWait(new ExitCommand());
                    oldCommandManager.Close();
                    App.DesktopApplication.FileManager.RemoveTemporaryFiles();
                    connectWindow.MainWindow.CommandManager = mgr; // use new manager to complete session
                    initOperation.Apply(connectWindow, mgr, host, port, encryption);
                };

            oldCommandManager.RunAndWait(new DisposeCommand());
            oldCommandManager.RunAndWait(new DisconnectGraphicsCommand());

            return ApplyResult.OK;
        }
    }
}
