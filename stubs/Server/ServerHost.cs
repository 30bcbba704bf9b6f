// Stands in for the server, which can't be had: a console program that listens on 127.0.0.1 for the clients'
// WebSocket connections at /webbridge/websocket, or, in the Java-bridge mode, connects to the two named pipes of
// a desktop process (started there by the JavaBridge stand-in). Each connection is a Session; the models live in
// one ModelStore.
//   Server.exe -port 2036 [-password secret]      WebSocket on ws://127.0.0.1:2036/webbridge/websocket
//   Server.exe -pipe NAME                         the pipes NAMEserver2client and NAMEclient2server
//   Server.exe -port 2036 -mode appserver         an application server: it opens as a service and starts a
//                                                 server on a free port for each client that asks for one
// With a password, AUTHENTICATE must carry its hash before API commands are answered.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Server
{
    public class ServerHost
    {
        private static readonly List<ServerHost> running = new List<ServerHost>();

        internal readonly ModelStore Store = new ModelStore();
        internal string Password;
        internal string Uri;
        internal bool AppServer;
        private WebSocketServer webSocketServer;
        private readonly List<Stream> pipes = new List<Stream>();

        public static void Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
                options[args[i].TrimStart('-')] = args[i + 1];
            string value;
            if (options.TryGetValue("pipe", out value))
                StartPipes(value);
            else
                StartWebSocket(int.Parse(options.TryGetValue("port", out value) ? value : "2036"), options.TryGetValue("password", out value) ? value : null,
                    options.TryGetValue("mode", out value) && value == "appserver");
            Console.WriteLine("Server stand-in at " + running[0].Uri);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on the port, or on a free one when it is 0.</summary>
        public static ServerHost StartWebSocket(int port, string password, bool appServer = false)
        {
            if (port == 0)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            ServerHost host = new ServerHost { Password = password, Uri = "ws://127.0.0.1:" + port + "/webbridge/websocket", AppServer = appServer };
            host.webSocketServer = new WebSocketServer(IPAddress.Loopback, port);
            host.webSocketServer.AddWebSocketService("/webbridge/websocket", () => new Connection(host));
            host.webSocketServer.Start();
            lock (running)
                running.Add(host);
            return host;
        }

        /// <summary>Connects to the pipes that a JavaBridgeCommandManager serves: it writes to NAMEserver2client and reads NAMEclient2server.</summary>
        public static void StartPipes(string pipeName)
        {
            ServerHost host = new ServerHost { Uri = "pipe:" + pipeName };
            NamedPipeClientStream toClient = new NamedPipeClientStream(".", pipeName + "server2client", PipeDirection.Out);
            NamedPipeClientStream fromClient = new NamedPipeClientStream(".", pipeName + "client2server", PipeDirection.In);
            host.pipes.Add(toClient);
            host.pipes.Add(fromClient);
            Session session = new Session(host, message =>
            {
                lock (toClient)
                {
                    toClient.Write(BitConverter.GetBytes(message.Length), 0, 4);
                    toClient.Write(message, 0, message.Length);
                    toClient.Flush();
                }
            });
            Thread reader = new Thread(() =>
            {
                try
                {
                    toClient.Connect(Timeout.Infinite);
                    fromClient.Connect(Timeout.Infinite);
                    BinaryReader input = new BinaryReader(fromClient);
                    while (true)
                        session.Receive(input.ReadBytes(input.ReadInt32()));
                }
                catch (Exception)
                {
                    // the pipes were closed
                }
            });
            reader.IsBackground = true;
            reader.Start();
            lock (running)
                running.Add(host);
        }

        /// <summary>Stops every server this process started.</summary>
        public static void Stop()
        {
            lock (running)
            {
                foreach (ServerHost host in running)
                {
                    if (host.webSocketServer != null)
                        host.webSocketServer.Stop();
                    host.pipes.ForEach(p => p.Dispose());
                }
                running.Clear();
            }
        }

        private class Connection : WebSocketBehavior
        {
            private readonly Session session;

            public Connection(ServerHost host)
            {
                session = new Session(host, Send);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                session.Receive(e.RawData);
            }
        }
    }
}
