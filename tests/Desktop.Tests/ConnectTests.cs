using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Communication.Util;
using Rennetor.CommunicationUtil;
using Rennetor.NData;
using Rennetor.Util;
using Server;
using Xunit;

// The desktop's connect path (ConnectWindow.Connect) without its windows: the command manager it builds, the
// client type it connects as and the commands of its apply operations (ConnectApplyOperation, then
// InitializeApplyOperation's session start), against the server stand-in on 127.0.0.1; and the application
// client's way to a server through an application server. The apply operations themselves take the connect
// window, a WPF type Mono can't load.
public class ConnectTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "connecttests" + Guid.NewGuid().ToString("N"));
    private readonly string port;

    private class Errors : List<Exception>, IClientBlocker, ICommunicationErrorHandler
    {
        public void Block(BridgeCommand command, bool block) { }
        public void HandleLicenseExpired(string url) { }
        public void HandleException(Exception ex) { lock (this) Add(ex); }
    }

    public ConnectTests()
    {
        Directory.CreateDirectory(dir);
        SystemUtil.SetProperty("cs.prefsdir", dir);
        port = FreePort();
        ServerHost.StartWebSocket(int.Parse(port), "secret");
    }

    private static string FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string free = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        return free;
    }

    public void Dispose()
    {
        ServerHost.Stop();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void DesktopConnectsAuthenticatesAndInitializesItsSession()
    {
        Errors errors = new Errors();
        var manager = new WebSocketBridgeCommandManager(new ICommandAnswerHandler[] { new CommonCommandAnswerHandler(new FileManager(), new CadOperation(null)) },
                                                        errors, errors, "The_program_will_be_closed");
        manager.NewClient("127.0.0.1", port, false, ClientType.CLIENTTYPE_SINGLEPROCESS, null);
        manager.Username = "user";
        manager.PasswordHash = new string(SecurityUtil.Encrypt("secret".ToCharArray()));
        // A single-process server: the connect window goes on with its own apply operations.
        Assert.Equal(ClientType.CLIENTTYPE_SINGLEPROCESS, manager.ClientType);

        CommandAnswer answer = manager.RunAndWait(new ConnectCommand());
        Assert.Null(answer.LicenseExpired);
        Assert.NotEqual(ServerAnswerType.LOCKED, answer.ServerAnswer());
        Assert.NotEmpty(manager.SessionToken);
        answer = manager.RunAndWait(new AuthenticateCommand(manager.Username, manager.PasswordHash, manager.SessionToken));
        Assert.NotEqual(ServerAnswerType.LOCKED, answer.ServerAnswer());
        Assert.False(manager.IsServerLocked());

        // InitializeApplyOperation's session (MainWindow.InitializeSession) starts with these; the rest of it, up to
        // the main window, runs once an answer reports the graphics up (InitializeGraphicsCommand, CONNECTED_AND_ACTIVE).
        Assert.NotNull(manager.RunAndWait(new InitializeSystemPropertiesCommand()));
        Assert.NotNull(manager.RunAndWait(new InitializePreferencesCommand()));
        answer = manager.RunAndWait(new BridgeCommand(BridgeCommand.CommandType.INITIALIZE_GRAPHICS).AddParameter("Step", 0));
        Assert.Equal("True", answer.GraphicsInitFinished);
        Assert.Empty(errors);
        manager.Close();
    }

    [Fact]
    public void ApplicationClientGetsAServerFromTheApplicationServerAndConnectsToIt()
    {
        // The launcher's desktop (an application client) with -applicationserver: ConnectWindow.Connect.
        string appPort = FreePort();
        ServerHost.StartWebSocket(int.Parse(appPort), "secret", true);
        Errors errors = new Errors();
        var manager = new WebSocketBridgeCommandManager(new ICommandAnswerHandler[] { new CommonCommandAnswerHandler(new FileManager(), new CadOperation(null)) },
                                                        errors, errors, "The_program_will_be_closed");
        manager.NewClient("127.0.0.1", appPort, false, ClientType.CLIENTTYPE_SINGLEPROCESS, null);
        manager.Host = "127.0.0.1";
        manager.Port = appPort;
        manager.Username = "user";
        manager.PasswordHash = new string(SecurityUtil.Encrypt("secret".ToCharArray()));
        Assert.Equal(ClientType.SERVICECLIENT, manager.ClientType);

        // ConnectApplyOperation, SessionInfoOperation
        manager.RunAndWait(new ConnectCommand());
        Assert.NotEqual(ServerAnswerType.LOCKED, manager.RunAndWait(new AuthenticateCommand(manager.Username, manager.PasswordHash, manager.SessionToken)).ServerAnswer());
        manager.handleServiceAnswer(manager.RunAndWait(new ServiceCommand(null, new[] { ServiceCommand.GET_SESSION_INFO })));
        Assert.IsType<Dictionary<string, object>>(manager.SessionInfo["availableApplications"]);

        // A server for the application (operation 40), then the desktop connects to it and goes on with its own apply operations.
        string result = manager.NewClient(manager.Host, manager.Port, manager.Encryption, ClientType.SERVICECLIENT, "new=app1|undefined");
        var uris = (List<object>)JSONConverter.fromJSON(result)["uris"];
        manager.ReInitDesktopServerConnection(uris.Cast<string>().ToArray(), ClientType.CLIENTTYPE_SINGLEPROCESS);
        Assert.Equal(ClientType.CLIENTTYPE_SINGLEPROCESS, manager.ClientType);
        Assert.NotEqual(appPort, manager.Port);
        Assert.Null(manager.RunAndWait(new ConnectCommand()).LicenseExpired);
        Assert.NotEmpty(manager.SessionToken);
        Assert.NotEqual(ServerAnswerType.LOCKED, manager.RunAndWait(new AuthenticateCommand(manager.Username, manager.PasswordHash, manager.SessionToken)).ServerAnswer());
        Assert.Empty(errors);
        manager.Close();
    }
}
