/*
 * Tests the model API against a server that each test instance starts in its constructor and stops
 * in Dispose. The constructor points the cs.prefsdir property at a fresh temp folder, finds a free
 * loopback port and starts a WebSocket server there with the password "secret". Connect builds a
 * client command manager and stores it in APIEngine.CommandManager, where the static ModelUtil
 * calls pick it up. It then runs the connect, authenticate and initialize commands in order. xUnit
 * creates a new instance for each test, so every test gets its own server, folder and manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.CommunicationUtil;
using Rennetor.Util;
using Server;
using VelteLix;
using VelteLix.Engine;
using VelteLix.Util;
using Xunit;

// The model API (032) against the server stand-in, which each test starts on 127.0.0.1 and stops.
public class ApiTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "apitests" + Guid.NewGuid().ToString("N"));
    private readonly int port;

    public ApiTests()
    {
        Directory.CreateDirectory(dir);
        SystemUtil.SetProperty("cs.prefsdir", dir);
        // Binding to port 0 lets the OS pick a free port. The listener is stopped again so that
        // the server can bind that port itself.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        ServerHost.StartWebSocket(port, "secret");
    }

    public void Dispose()
    {
        // Clearing the static manager keeps one test's connection from leaking into the next.
        // ConnectIsRefusedOutsideExcel asserts that it is null.
        APIEngine.CommandManager = null;
        ServerHost.Stop();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The file manager and CAD operation are built before the command manager, because the answer
    /// handler needs them. They only get the manager afterwards, once it exists. The manager is
    /// made static before authenticating, so it stays installed even when authentication fails.
    /// </summary>
    private WebSocketBridgeCommandManager Connect(string password)
    {
        FileManager fileManager = new FileManager();
        CadOperation cadOperation = new CadOperation(null);
        Errors errors = new Errors();
        var commandManager = new WebSocketBridgeCommandManager(new ICommandAnswerHandler[] { new CommonCommandAnswerHandler(fileManager, cadOperation) }, errors, errors);
        fileManager.CommandManager = commandManager;
        cadOperation.CommandManager = commandManager;
        commandManager.NewClient("127.0.0.1", port.ToString(), false, APIEngine.ClientType, null);
        APIEngine.CommandManager = commandManager;
        commandManager.RunAndWait(new ConnectCommand());
        // Authenticate sends the session token that ConnectCommand obtained, so the connect step
        // must run first. The password goes out encrypted with SecurityUtil.Encrypt.
        commandManager.RunAndWait(new AuthenticateCommand("user", new string(SecurityUtil.Encrypt(password.ToCharArray())), commandManager.SessionToken));
        commandManager.RunAndWait(new InitializeSystemPropertiesCommand());
        commandManager.RunAndWait(new InitializePreferencesCommand());
        commandManager.RunAndWait(new BasicInitializeCommand(BridgeCommand.CommandType.INITIALIZE, false, new string[0], new string[0]));
        commandManager.RunAndWait(new BasicPostInitializeCommand(BridgeCommand.CommandType.POSTINITIALIZE));
        return commandManager;
    }

    [Fact]
    public void ConnectIsRefusedOutsideExcel()
    {
        // Failing here must leave no manager installed, unlike a failed Connect.
        var e = Assert.Throws<CsException>(() => ModelUtil.connect("127.0.0.1", port, "user", "secret"));
        Assert.Contains("Excel", e.Message);
        Assert.Null(APIEngine.CommandManager);
    }

    [Fact]
    public void ApiCallsRoundTripThroughTheServer()
    {
        Connect("secret");
        Model model = ModelUtil.create("Model1");
        // width is stored as the text "0.5[m]" and height as a number. get returns the stored
        // text, while evaluate must yield 2.5 for height and fails on width.
        model.param().set("width", "0.5[m]").set("height", 2.5);
        model.study().create("std1");
        model.study().create("std2").label("Second");

        Assert.IsType<ModelImpl>(model);
        Assert.Equal("0.5[m]", model.param().get("width"));
        Assert.Equal(2.5, model.param().evaluate("height"));
        Assert.Equal("Second", model.study("std2").label());
        // Studies are enumerated in creation order.
        Assert.Equal(new[] { "std1", "std2" }, model.study().Select(s => s.tag()).ToArray());
        Assert.Equal(new[] { "Model1" }, ModelUtil.tags());

        Assert.Contains("Unknown_tag", Assert.Throws<CsServerException>(() => model.study("std3")).Message);
        Assert.Contains("Cannot_convert", Assert.Throws<CsServerException>(() => model.param().evaluate("width")).Message);
        // After removal, the Model object still held by the test is stale, and any call on it
        // comes back from the server as an error.
        ModelUtil.remove("Model1");
        Assert.Empty(ModelUtil.tags());
        Assert.Contains("Object_no_longer_exists", Assert.Throws<CsServerException>(() => model.tag()).Message);
    }

    [Fact]
    public void ModelIsSavedToAndLoadedFromAClientFile()
    {
        Connect("secret");
        Model model = ModelUtil.create("Model1");
        model.param().set("width", "0.5[m]");
        string file = Path.Combine(dir, "model.mph");

        model.save(file);
        // The file saved from Model1 is loaded under a new tag, so both models then exist side by
        // side.
        Model loaded = ModelUtil.load("Model2", file);

        Assert.True(File.Exists(file));
        Assert.Equal("Model2", loaded.tag());
        Assert.Equal("0.5[m]", loaded.param().get("width"));
        Assert.Equal(new[] { "Model1", "Model2" }, ModelUtil.tags());
        Assert.Throws<CsServerException>(() => ModelUtil.load("Model3", Path.Combine(dir, "missing.mph")));
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        // Connect has already installed the manager when authentication fails. The following
        // create therefore reaches the server, which refuses it as not authorized.
        Assert.Contains("Wrong_username_or_password", Assert.Throws<CsServerException>(() => Connect("wrong")).Message);
        Assert.Contains("Not_authorized", Assert.Throws<CsServerException>(() => ModelUtil.create("Model1")).Message);
    }

    [Fact]
    public void JavaBridgeModeConnectsOverThePipes()
    {
        Errors errors = new Errors();
        // No answer handlers are given. ExitJava runs in finally, so the other side is shut down
        // even when an assertion fails.
        var commandManager = new JavaBridgeCommandManager(new ICommandAnswerHandler[0], errors, errors, false, false);
        try
        {
            Assert.NotNull(commandManager.RunAndWait(new ConnectCommand()).SessionToken);
            APIEngine.CommandManager = commandManager;
            Assert.Equal("Model1", ModelUtil.create("Model1").tag());
            // Any communication error reported during the exchange would land in this list.
            Assert.Empty(errors);
        }
        finally
        {
            BridgeCommandManager.ExitJava();
        }
    }

    [Fact]
    public void GeometryRunAsksTheClientsCadInterface()
    {
        // This path climbs from the test binary's folder to the 033 project's Debug output. The
        // library and its .config are copied in as llrevit.dll under
        // test/ext/plug-ins/revit/<arch> below the Cs root.
        string lib = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../033_BidirectionalServiceReference/bin/Debug/BidirectionalServiceReference.dll");
        string testRoot = Path.Combine(SystemUtil.GetCsRoot(), "test");
        string arch = Path.Combine(testRoot, "ext", "plug-ins", "revit", SystemUtil.GetArch());
        Directory.CreateDirectory(arch);
        try
        {
            // File.Copy does not overwrite, so this relies on the finally block removing the whole
            // test folder after each run.
            File.Copy(lib, Path.Combine(arch, "llrevit.dll"));
            File.Copy(lib + ".config", Path.Combine(arch, "llrevit.dll.config"));
            Connect("secret");
            GeomSequence geom = ModelUtil.create("Model1").geom().create("geom1", 3);
            GeomFeature cad = geom.create("cad1", "LiveLinkRevit");

            // The client's CAD interface library answers the query; the export needs the CAD program's add-in,
            // which does not run here, and its error comes back from run.
            Assert.Throws<CsServerException>(() => geom.run());
            Assert.Equal(3, cad.getInt("cadversion"));
        }
        finally
        {
            Directory.Delete(testRoot, true);
        }
    }

    /// <summary>
    /// Collects every exception the communication layer reports, so tests can assert on it. Add
    /// runs under a lock so that reports arriving concurrently cannot corrupt the list. Blocking
    /// and licence expiry are ignored.
    /// </summary>
    private class Errors : List<Exception>, IClientBlocker, ICommunicationErrorHandler
    {
        public void Block(BridgeCommand command, bool block) { }
        public void HandleLicenseExpired(string url) { }
        public void HandleException(Exception ex) { lock (this) Add(ex); }
    }
}
