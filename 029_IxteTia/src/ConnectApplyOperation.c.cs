/*
 * Runs a connect-then-authenticate handshake on a fresh manager and maps the server's replies to
 * an ApplyResult. The connect command runs first: a null answer or an expired license shows an
 * error and closes the dialog, and a LOCKED answer reports the server as busy. Otherwise an
 * authenticate command runs and its answer is judged the same way.
 */
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Communication;
using Rennetor.Util;
using IxteTia.Bridge;

namespace IxteTia
{
    public class ConnectApplyOperation : IConnectWindowApplyOperation
    {
        public ApplyResult Apply(ConnectWindow connectWindow, IBridgeCommandManager mgr, string host, string port, bool encryption)
        {
            // Shared by both commands. When the server reports busy, it detaches the window from
            // mgr and closes mgr if it is connected. The cast throws if mgr is not a
            // WebSocketBridgeCommandManager.
            var afterServerBusyHook = new ConnectCommand.AfterServerBusyHookDelegate(() =>
            {
                connectWindow.MainWindow.CommandManager = new NullBridgeCommandManager();
                if (((WebSocketBridgeCommandManager)(mgr)).IsConnected)
                {
                    mgr.Close();
                }
            });
            var command = new ConnectCommand
            {
                AfterServerBusyHookRunnable = afterServerBusyHook
            };
            CommandAnswer answer = mgr.RunAndWait(command);
            if (answer == null || answer.LicenseExpired != null)
            {
                if (answer == null)
                {
                    App.ShowErrorDialog(new CsException("Failed_to_connect_to_server"));
                }
                else if (answer.LicenseExpired != null)
                {
                    App.ShowErrorDialog(new CsException("The_license_has_expired"));
                }
                return ApplyResult.CLOSEDIALOG;
            }
            if (answer.ServerAnswer() == ServerAnswerType.LOCKED)
            {
                return ApplyResult.SERVER_BUSY;
            }
            // Credentials are read from the manager, so Username, PasswordHash and SessionToken
            // must already be set on it before this operation runs; Connect sets the first two.
            var authCmd = new AuthenticateCommand(mgr.Username, mgr.PasswordHash, mgr.SessionToken)
            {
                AfterServerBusyHookRunnable = afterServerBusyHook
            };
            answer = mgr.RunAndWait(authCmd);
            if (answer.LicenseExpired != null)
            {
                App.ShowErrorDialog(new CsException("The_license_has_expired"));
                return ApplyResult.CLOSEDIALOG;
            }
            if (answer.ServerAnswer() == ServerAnswerType.LOCKED)
            {
                return ApplyResult.SERVER_BUSY;
            }

            return ApplyResult.OK;
        }
    }
}
