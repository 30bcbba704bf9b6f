using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.CommunicationUtil;
using Rennetor.NData;
using Rennetor.Util;
using Server;
using Xunit;

// The desktop's connect path (ConnectWindow.Connect) without its windows: the command manager it builds, the
// client type it connects as and the commands of its apply operations (ConnectApplyOperation, then
// InitializeApplyOperation's session start), against the server stand-in on 127.0.0.1. The apply operations
// themselves take the connect window, a WPF type Mono can't load.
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
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        ServerHost.StartWebSocket(int.Parse(port), "secret");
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

        // InitializeApplyOperation's session (MainWindow.InitializeSession) starts with these.
        Assert.NotNull(manager.RunAndWait(new InitializeSystemPropertiesCommand()));
        Assert.NotNull(manager.RunAndWait(new InitializePreferencesCommand()));
        Assert.Empty(errors);
        manager.Close();
    }
}
