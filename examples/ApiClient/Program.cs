// The host's part of the model API (032): connects to the server (the stand-in, stubs/Server) and calls the API.
// ModelUtil.connect refuses outside Excel, so the program shows that and then does what connect does behind that
// check: it hands APIEngine a WebSocketBridgeCommandManager that has run the handshake.
//   ApiClient.exe [host] [port] [user] [password]
using System;
using System.IO;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.CommunicationUtil;
using Rennetor.Util;
using VelteLix;
using VelteLix.Engine;
using VelteLix.Util;

namespace ApiClient
{
    /// <summary>
    /// Runs the model API end to end against a server. A first ModelUtil.connect attempt may fail
    /// with a CsException, which is printed and passed over. Connect then builds and handshakes a
    /// command manager, and Main installs it as APIEngine.CommandManager before any ModelUtil call.
    /// The model part creates Model1, sets its parameters and label, and saves it to the temp
    /// folder. It then removes Model1, loads the file back as Model2 and removes that, printing the
    /// tags after each step.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Arguments default by position only: giving a user means giving host and port too.
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            string port = args.Length > 1 ? args[1] : "2036";
            string user = args.Length > 2 ? args[2] : "user";
            string password = args.Length > 3 ? args[3] : "secret";

            try
            {
                // Only CsException is caught here; a non-numeric port makes int.Parse throw a
                // FormatException that ends the program.
                ModelUtil.connect(host, int.Parse(port), user, password);
            }
            catch (CsException e)
            {
                Console.WriteLine("ModelUtil.connect: " + e.Message);
            }

            APIEngine.CommandManager = Connect(host, port, user, password);

            Model model = ModelUtil.create("Model1");
            Console.WriteLine("created model " + model.tag());
            ModelParam param = model.param();
            param.set("width", "0.5[m]");
            param.descr("width", "Width of the block");
            // Height is set as a plain number and read back through evaluate, while width keeps
            // its unit string and is read through get.
            param.set("height", 2.5);
            Console.WriteLine("width = " + param.get("width") + " (" + param.descr("width") + ")");
            Console.WriteLine("height = " + param.evaluate("height"));
            model.label("Block");
            Console.WriteLine("label = " + model.label());
            Console.WriteLine("model tags: " + string.Join(", ", ModelUtil.tags()));

            string file = Path.Combine(Path.GetTempPath(), "Model1.mph");
            model.save(file);
            Console.WriteLine("saved to " + file + " (" + new FileInfo(file).Length + " bytes)");
            ModelUtil.remove("Model1");
            Console.WriteLine("model tags after remove: " + string.Join(", ", ModelUtil.tags()));
            // Model1 is removed before this call, so the label and parameters printed for Model2
            // can only come from the saved file.
            Model loaded = ModelUtil.load("Model2", file);
            Console.WriteLine("loaded " + loaded.tag() + ": label = " + loaded.label() + ", width = " + loaded.param().get("width")
                + ", height = " + loaded.param().evaluate("height"));
            ModelUtil.remove("Model2");
            Console.WriteLine("model tags after remove: " + string.Join(", ", ModelUtil.tags()));
            // The file is deleted only after the load has read it back.
            File.Delete(file);

            ModelUtil.disconnect();
            return 0;
        }

        /// <summary>What ModelUtil.connect does after APIEngine's check: connect, then the handshake.</summary>
        static WebSocketBridgeCommandManager Connect(string host, string port, string user, string password)
        {
            // fileManager and cadOperation are made before the command manager, because its answer
            // handler needs them. They receive the manager afterwards through their CommandManager
            // properties.
            FileManager fileManager = new FileManager();
            CadOperation cadOperation = new CadOperation(null);
            ErrorHandler handler = new ErrorHandler();
            WebSocketBridgeCommandManager commandManager = new WebSocketBridgeCommandManager(
                new ICommandAnswerHandler[] { new CommonCommandAnswerHandler(fileManager, cadOperation) }, handler, handler);
            fileManager.CommandManager = commandManager;
            cadOperation.CommandManager = commandManager;
            commandManager.NewClient(host, port, false, APIEngine.ClientType, null);
            commandManager.RunAndWait(new ConnectCommand());
            // SessionToken is read after ConnectCommand has run to completion, since RunAndWait
            // blocks until then.
            commandManager.RunAndWait(new AuthenticateCommand(user, new string(SecurityUtil.Encrypt(password.ToCharArray())), commandManager.SessionToken));
            commandManager.RunAndWait(new InitializeSystemPropertiesCommand());
            commandManager.RunAndWait(new InitializePreferencesCommand());
            commandManager.RunAndWait(new BasicInitializeCommand(BridgeCommand.CommandType.INITIALIZE, false, new string[] { }, new string[] { }));
            commandManager.RunAndWait(new BasicPostInitializeCommand(BridgeCommand.CommandType.POSTINITIALIZE));
            Console.WriteLine("connected to ws://" + host + ":" + port + "/webbridge/websocket as " + user);
            return commandManager;
        }

        class ErrorHandler : IClientBlocker, ICommunicationErrorHandler
        {
            /// <summary>
            /// License expiry throws, but a communication error is only printed and the run goes
            /// on.
            /// </summary>
            public void Block(BridgeCommand command, bool block) { }
            public void HandleLicenseExpired(string url) { throw new CsException("The_license_has_expired"); }
            public void HandleException(Exception ex) { Console.WriteLine("communication error: " + ex.Message); }
        }
    }
}
