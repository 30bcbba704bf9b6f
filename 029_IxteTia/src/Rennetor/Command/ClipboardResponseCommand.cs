/*
 * Returns clipboard text to the client as a non-blocking command with a single Text parameter.
 */
using Rennetor.Command;

namespace Rennetor.Command
{
    public class ClipboardResponseCommand : BridgeCommand
    {
        public ClipboardResponseCommand(string text) : base(CommandType.CLIPBOARDRESPONSE)
        {
            AddParameter("Text", text);
        }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
