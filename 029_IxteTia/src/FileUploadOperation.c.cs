/*
 * Uploads one local file through a service command, but only when the manager is a SERVICECLIENT;
 * any other manager closes the dialog. The constructor builds the command parameters. Apply swaps
 * the local path for an open read stream, fills in the owner, runs the command and passes a
 * successful answer to the manager.
 */
using System.Collections.Generic;
using System.IO;
using Rennetor.Command;
using Rennetor.NData;
using Rennetor.Communication;
using IxteTia.Bridge;

namespace IxteTia
{
    public class FileUploadOperation : IConnectWindowApplyOperation
    {
      private Dictionary<string, object> cmdparams;
      public FileUploadOperation(string localfilepath, string remotepath, bool make_public, string[] sharewith)
      {
        cmdparams = new Dictionary<string, object>();
        cmdparams.Add("localpath", localfilepath);
        cmdparams.Add("name", Path.GetFileName(localfilepath));
        cmdparams.Add("path", remotepath);
        // Naming anyone to share with makes the owner shared. Otherwise public gives all, and
        // neither leaves null, which Apply replaces with the manager's username.
        cmdparams.Add("user", sharewith != null && sharewith.Length>0 ?"shared" : make_public ? "all" : null);
        cmdparams.Add("sharewith", sharewith);
      }
      public ApplyResult Apply(ConnectWindow connectWindow, IBridgeCommandManager mgr, string host, string port, bool encryption)
      {
        CommandAnswer answer = null;
        if (((ChannelBasedCommandManager)mgr).ClientType.Equals(ClientType.SERVICECLIENT)) {
          try {
            FileStream file = new FileStream((string)cmdparams["localpath"], FileMode.Open, FileAccess.Read);
            cmdparams.Remove("localpath");
            cmdparams.Add("filestream", file);
            if (cmdparams["user"] == null)
              cmdparams["user"] = ((ChannelBasedCommandManager)mgr).Username;
            answer = mgr.RunAndWait(new ServiceCommand(cmdparams, new int[] { 110 }));

          } catch (FileNotFoundException) {
          }
          // A missing local file leaves answer null, so it ends here with CLOSEDIALOG, the same as
          // an error answer.
          if (answer == null || answer.Exception != null) {
            return ApplyResult.CLOSEDIALOG;
          }
          if (answer.ServiceAnswer.Equals(ServiceAnswerType.FAILURE))
          {
            return ApplyResult.CLOSEDIALOG;
          }
          if (mgr is ChannelBasedCommandManager) {
            ((ChannelBasedCommandManager)mgr).handleServiceAnswer(answer);
          }
          return ApplyResult.OK;
        }
        return ApplyResult.CLOSEDIALOG;
      }
    }
}
