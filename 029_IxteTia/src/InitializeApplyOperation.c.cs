using Rennetor.Communication;
using Rennetor.NData;

namespace IxteTia
{
    /// <summary>
    /// The last step of connecting to a server: initializes the session of the connected command
    /// manager as a client of a separate server process. After a broken connection the disconnect
    /// information restores the licenses and the model; singleDesktop asks for one shared desktop window.
    /// </summary>
    public class InitializeApplyOperation : IConnectWindowApplyOperation
    {
        private readonly NDisconnectInfo disconnectInfo;
        private readonly bool? singleDesktop;

        public InitializeApplyOperation()
        {
        }

        public InitializeApplyOperation(NDisconnectInfo disconnectInfo, bool singleDesktop)
        {
            this.disconnectInfo = disconnectInfo;
            this.singleDesktop = singleDesktop;
        }

        public ApplyResult Apply(ConnectWindow connectWindow, IBridgeCommandManager mgr, string host, string port, bool encryption)
        {
            connectWindow.MainWindow.InitializeSession(disconnectInfo, null, false, singleDesktop);
            // Connected: nothing to restore; the connect window shown as a dialog closes with success.
            connectWindow.RestoreOnAbort = false;
            if (connectWindow.IsVisible)
                connectWindow.DialogResult = true;
            return ApplyResult.OK;
        }
    }
}
