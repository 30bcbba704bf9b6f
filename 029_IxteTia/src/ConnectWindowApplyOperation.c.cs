using Rennetor.Communication;

namespace IxteTia
{
    /// <summary>
    /// What the connect window does next after one apply operation.
    /// </summary>
    public enum ApplyResult
    {
        OK,
        SERVER_BUSY,
        CLOSEDIALOG
    }

    /// <summary>
    /// One step the connect window applies, in order, to a freshly connected command manager.
    /// </summary>
    public interface IConnectWindowApplyOperation
    {
        ApplyResult Apply(ConnectWindow connectWindow, IBridgeCommandManager mgr, string host, string port, bool encryption);
    }
}
