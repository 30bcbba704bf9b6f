/*
 * Builds the command that reports an aborted connection, carrying the disconnect info's licenses,
 * blocked licenses and no-test licenses as three parameters.
 */
using Rennetor.Command;
using Rennetor.NData;

namespace IxteTia.Bridge
{
    public class AbortedConnectCommand : BridgeCommand
    {
        public AbortedConnectCommand(NDisconnectInfo disconnectInfo)
            : base(CommandType.ABORTEDCONNECT)
        {
            AddParameter("Licenses", disconnectInfo.Licenses);
            AddParameter("BlockedLicenses", disconnectInfo.BlockedLicenses);
            AddParameter("NoTestLicenses", disconnectInfo.NoTestLicenses);
        }
    }
}
