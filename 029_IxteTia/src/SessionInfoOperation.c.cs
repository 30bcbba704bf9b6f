/*
 * Runs a parameterless service command and lets a channel-based manager consume any JSON answer.
 * It then maps the reply: an expired license closes the dialog, LOCKED reports the server busy,
 * and anything else is OK.
 */
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Communication;
using IxteTia.Bridge;

namespace IxteTia
{
    public class SessionInfoOperation : IConnectWindowApplyOperation
    {
        public ApplyResult Apply(ConnectWindow connectWindow, IBridgeCommandManager mgr, string host, string port, bool encryption)
        {
          var afterServerBusyHook = new ConnectCommand.AfterServerBusyHookDelegate(() =>
          {
            connectWindow.MainWindow.CommandManager = new NullBridgeCommandManager();
            if (((WebSocketBridgeCommandManager)(mgr)).IsConnected) {
              mgr.Close();
            }
          });
          var command = new ServiceCommand(null, new int[]{80});
          CommandAnswer answer = mgr.RunAndWait(command);
          // The JSON answer is handed over before the license and lock checks, so the manager
          // receives it even when the result is not OK.
          if (answer.Jsonmap != null && mgr is ChannelBasedCommandManager)
          {
            ((ChannelBasedCommandManager)mgr).handleServiceAnswer(answer);
          }
          if (answer.LicenseExpired != null)
          {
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
