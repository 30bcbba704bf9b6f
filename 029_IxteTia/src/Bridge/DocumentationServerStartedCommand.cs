/*
 * Reports that the documentation server started, with its host, port and an optional error
 * message, without blocking.
 */
using Rennetor.Command;

using Util = Rennetor.Util.SystemUtil;

namespace IxteTia.Bridge
{
    public class DocumentationServerStartedCommand : BridgeCommand
    {
        public DocumentationServerStartedCommand(string localIPAddress, string docPort, string errorMessage)
                : base(CommandType.DOCUMENTATIONSERVERSTARTED)
        {
            // The host is also stored as a system property, so it is set before the command is
            // ever sent.
            Rennetor.Util.SystemUtil.SetProperty("cs.solrhost", localIPAddress);
            AddParameter("ClientHost", localIPAddress);
            AddParameter("DocPort", docPort);
            if (errorMessage != null)
            {
                AddParameter("ErrorMessage", errorMessage);
            }
        }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
