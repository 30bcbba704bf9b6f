/*
 * Returns to the client whether a clipboard image was saved as a temporary file, and its path,
 * without blocking.
 */
using Rennetor.Command;

namespace Rennetor.Command
{
    public class ClipboardImageResponseCommand : BridgeCommand
    {
        public ClipboardImageResponseCommand(bool tempImgSuccess, string imgPath) : base(CommandType.CLIPBOARDIMAGERESPONSE)
        {
            AddParameter("TempImgSuccess", tempImgSuccess);
            AddParameter("ImgPath", imgPath);
        }

        public override bool IsBlocking()
        {
            return false;
        }
    }
}
