/*
 * Connects a command channel to a server over a WebSocket and plugs the socket into the base
 * ChannelBasedCommandManager for sending and receiving. NewClient does one of two things. For
 * connection strings starting with "new" on an open service-client connection, it asks the server
 * to start a server and returns the last entry of the server list. Otherwise it opens a socket,
 * attaches the four event handlers and runs InitializeConnection. The socket event handlers share
 * state with the calling thread through connecting, closedByClient, reInitializing, connectError
 * and openEvent, and WaitUntilConnected waits up to 60 s on that event.
 * ReInitDesktopServerConnection switches servers by closing the socket, polling until the old
 * socket is closed, then opening a new one.
 */
using System;
using System.Net.Sockets;
using Rennetor.Util;
using SuperSocket.ClientEngine; 
using System.Threading;
using System.Collections.Generic;
using Rennetor.NData;
using Rennetor.Command;
using WebSocket4Net; 

namespace Rennetor.Communication
{
    using Version = Rennetor.Util.Version;

    public class WebSocketBridgeCommandManager : ChannelBasedCommandManager
    {
        /// <summary>
        /// Serializes SendMessage calls so that concurrent senders do not interleave writes on the
        /// socket.
        /// </summary>
        private readonly object syncLock = new object();
        /// <summary>
        /// Starts true so that WaitUntilConnected does not report a lost connection before any
        /// socket has opened; webSocket_Opened clears it.
        /// </summary>
        private bool closedByClient = true;  /** @c true if client closed the connection */
        private string connectError;  /** Error message if failed to connect on socket level. */
        private string lostConnectionErrorMsg;
        private bool connecting;  /** True while setting up the connection */
        /// <summary>
        /// Set by ReInitDesktopServerConnection and cleared by webSocket_Closed; while it is set,
        /// webSocket_Error ignores errors from the socket being replaced.
        /// </summary>
        private bool reInitializing;	// Used when switching to a new connection. The old connection will report webSocket.State = CLOSED before being reused.

        /// <summary>
        /// Manual-reset event. Opened sets it, and so does a Closed or Error during connecting. It
        /// stays set after a successful open, so later waits return at once. It is reset by a later
        /// close or by a reported connect error.
        /// </summary>
        private ManualResetEvent openEvent = new ManualResetEvent(false);

        /** The native socket, not null when there is a connection to the server */
        private WebSocket4Net.WebSocket webSocket;

        public bool IsConnected
        {
            get
            {
                // True only when a socket exists and reports Open; Connecting and Closing count as
                // not connected.
                return webSocket != null && webSocket.State == WebSocketState.Open;
            }
        }

        public WebSocketBridgeCommandManager(ICommandAnswerHandler[] answerHandlers, IClientBlocker clientBlocker, ICommunicationErrorHandler communicationErrorHandler)
            : this(answerHandlers, clientBlocker, communicationErrorHandler, null)
        {
        }

        public WebSocketBridgeCommandManager(ICommandAnswerHandler[] answerHandlers, IClientBlocker clientBlocker, ICommunicationErrorHandler communicationErrorHandler, string lostConnectionErrorMsg)
            : base(false, answerHandlers, clientBlocker, communicationErrorHandler)
        {
            this.lostConnectionErrorMsg = lostConnectionErrorMsg;
        }

        public string NewClient(string host, string port, bool encryption, ClientType clientType, string connectionstring)
        {
            string appURI = connectionstring != null ? connectionstring : (encryption ? "wss://" : "ws://") + host + ":" + port + "/webbridge/websocket";

            // A string starting with "new" is a request to start a server over the existing
            // service-client connection. If that connection is not open, the string falls through
            // to the WebSocket constructor below.
            if (appURI.StartsWith("new") && IsConnected && clientType.Equals(ClientType.SERVICECLIENT))
            {
                Dictionary<string, object> hsServiceMessage = new Dictionary<string, object>();

                hsServiceMessage.Add("version", Version.GetFullName());

                if (appURI.StartsWith("new="))
                {
                    // Example: "new=C:\apps\a.mph|demo run" yields the application id
                    // "C:\apps\a.mph", and the code below yields the description "demo run".
                    string newApplicationID = appURI.Replace("new=", "").Split('|')[0];

                    // An existing local .mphapp or .mph file is uploaded first, and the id
                    // recorded by the upload replaces the path.
                    if (System.IO.Path.GetExtension(newApplicationID).Equals(".mphapp") || System.IO.Path.GetExtension(newApplicationID).Equals(".mph"))
                    {
                        if (System.IO.File.Exists(newApplicationID))
                        {
                            uploadApplication(newApplicationID, "Temporary", false, null);

                            if (SessionInfo["uploadedApplicationId"] != "failed")
                            {
                                newApplicationID = (string)SessionInfo["uploadedApplicationId"];
                            }
                        }
                    }
                    hsServiceMessage.Add("applicationid", newApplicationID);
                }
                else
                {
                    // "new" without "=" sends an empty application id.
                    hsServiceMessage.Add("applicationid", "");
                }
                // Everything after the first '|' is the description; with no '|' the placeholder
                // "No_description" is sent.
                string description = appURI.IndexOf("|") > -1 ? appURI.Substring(appURI.IndexOf("|") + 1) : "No_description";
                hsServiceMessage.Add("description", description);
                hsServiceMessage.Add("username", Username);

                // After the answer is handled, "availableServers" is read from SessionInfo and its
                // last entry is returned as the server URI; an empty list makes the index -1 and
                // throws.
                CommandAnswer answer = RunAndWait(new ServiceCommand(hsServiceMessage, new int[] { ServiceCommand.START_RENNETOR_SERVER_COMMAND }));

                handleServiceAnswer(answer);

                List<string> serverInfo = (List<string>)SessionInfo["availableServers"];
                appURI = serverInfo[serverInfo.Count - 1];
                return appURI;
            }
            else
            {

                try
                {
                    webSocket = new WebSocket4Net.WebSocket(appURI);
                }
                catch (Exception exc)
                {
                    // Constructor failures, such as a malformed URI, are rewrapped as CsException
                    // with the original message after a '#'.
                    CsException exception = new CsException("Failed_to_connect_to_server");
                    exception.AppendMessage("#" + exc.Message);
                    throw exception;
                }

                // Handlers are attached before Open so that an early Opened, Closed or Error is
                // not missed.
                webSocket.Opened += new EventHandler(webSocket_Opened);
                webSocket.Closed += new EventHandler(webSocket_Closed);
                webSocket.DataReceived += new EventHandler<DataReceivedEventArgs>(webSocket_DataReceived);
                webSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(webSocket_Error);

                // Must be set before Open, because the Closed and Error handlers use it to choose
                // between signalling a connect failure through openEvent and treating the event as
                // a dropped session.
                connecting = true;
                webSocket.Open();

                ClientType = InitializeConnection(clientType);

                // Only service clients get the URI back; other client types get null.
                if (!ClientType.Equals(ClientType.SERVICECLIENT))
                {
                    return null;
                }
                else
                {
                    return appURI;
                }
            }
        }

        public string uploadApplication(string localfilepath, string remotepath, bool make_public, string[] sharewith)
        {
            // The result is reset to "failed" before each upload. It stays "failed" when not
            // connected, when the file is not found, or when the answer does not replace it.
            if (SessionInfo.ContainsKey("uploadedApplicationId"))
            {
                SessionInfo.Remove("uploadedApplicationId");
            }

            SessionInfo.Add("uploadedApplicationId", "failed");

            if (IsConnected == true)
            {
                Dictionary<string, object> hsServiceMessage = new Dictionary<string, object>();
                try
                {
                    System.IO.FileStream fs = new System.IO.FileStream(localfilepath, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    hsServiceMessage.Add("filestream", fs);
                    hsServiceMessage.Add("name", System.IO.Path.GetFileName(localfilepath));
                    hsServiceMessage.Add("path", remotepath);
                    // Owner field: "shared" when a non-empty share list is given, otherwise "all"
                    // for public uploads, otherwise the current user name.
                    hsServiceMessage.Add("user", (sharewith != null && sharewith.Length > 0 ? "shared" : (make_public ? "all" : Username)));
                    hsServiceMessage.Add("sharewith", sharewith);

                    CommandAnswer answer = RunAndWait(new ServiceCommand(hsServiceMessage, new int[] { ServiceCommand.FILE_UPLOAD_COMMAND }));

                    handleServiceAnswer(answer);
                }
                catch (System.IO.FileNotFoundException)
                {
                    
                }
            }

            return (string)SessionInfo["uploadedApplicationId"];
        }

        /// <summary>
        /// Sends a stop request for the server at uri through RunAndWait and passes the answer to
        /// handleServiceAnswer.
        /// </summary>
        public void SendShutDownCommand(string uri)
        {
            Dictionary<string, object> hsServiceMessage = new Dictionary<string, object>();

            hsServiceMessage.Add("uri", uri);
            hsServiceMessage.Add("version", Version.GetFullName());

            CommandAnswer answer = RunAndWait(new ServiceCommand(hsServiceMessage, new int[] { ServiceCommand.STOP_RENNETOR_SERVER_COMMAND }));

            handleServiceAnswer(answer);
        }

        /// <summary>
        /// Picks the first uri that either matches the current Host and Port or accepts a TCP
        /// connection; unreachable or failing entries are skipped without error.
        /// </summary>
        public void ReInitDesktopServerConnection(string[] uris, ClientType type)
        {
            string uri = null;

            if (uris != null && uris.Length > 0)
            {
                bool foundUri = false;

                for (int i = 0; i < uris.Length && !foundUri; i++)
                {
                    Uri crntUri = new Uri(uris[i]);
                    string host = crntUri.Host;
                    int port = crntUri.Port;
                    // A different endpoint is probed with a plain TCP connect, which is closed at
                    // once; the current endpoint is accepted without probing.
                    if (!host.Equals(Host) || !port.ToString().Equals(Port))
                    {
                        try
                        {
                            System.Net.Sockets.TcpClient tcpc = new System.Net.Sockets.TcpClient(host, port);
                            uri = uris[i];
                            foundUri = true;
                            tcpc.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        uri = uris[i];
                        foundUri = true;
                    }
                }
            }

            Uri proposed = uri == null || uri.Equals("") ? new Uri((Encryption ? "wss://" : "ws://") + Host + ":" + Port) : new Uri(uri);

            if (!proposed.Host.Equals(Host) || !proposed.Port.ToString().Equals(Port))
            {
                // Set before Close so errors from the closing socket are ignored; webSocket_Closed
                // clears it, and the loop below waits for both that and the Closed state.
                reInitializing = true;

                if (IsConnected == true)
                {
                    Close();

                    // Polls every 200 ms with no timeout.
                    while (reInitializing || !webSocket.State.Equals(WebSocketState.Closed))
                    {
                        Thread.Sleep(200);
                    }
                }

                try
                {
                    SessionToken = "";

                    webSocket = new WebSocket4Net.WebSocket(uri);

                    webSocket.Opened += new EventHandler(webSocket_Opened);
                    webSocket.Closed += new EventHandler(webSocket_Closed);
                    webSocket.DataReceived += new EventHandler<DataReceivedEventArgs>(webSocket_DataReceived);
                    webSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(webSocket_Error);

                    connecting = true;
                    webSocket.Open();
                    // Waits up to 60 s for Opened; a close or error while connecting makes it
                    // throw, and the catch below rewraps that.
                    WaitUntilConnected();

                    closedByClient = false;
                }
                catch (Exception exc)
                {
                    CsException exception = new CsException("Failed_to_connect_to_server");
                    exception.AppendMessage("#" + exc.Message);
                    throw exception;
                }
            }
            else
            {
                SessionToken = "";
            }

            // Host, Port and Encryption are updated only after InitializeConnection returns, so a
            // failure leaves the previous endpoint recorded.
            ClientType = InitializeConnection(type);
            this.Host = proposed.Host;
            this.Port = proposed.Port.ToString();
            this.Encryption = proposed.Scheme.Equals("wss");
        }

        /// <summary>
        /// This method is called when client wants to terminate a connection
        /// </summary>
        public override void Close()
        {
            // Marks the close as client-initiated so that WaitUntilConnected does not report a
            // lost connection afterwards.
            closedByClient = true;
            webSocket.Close();
        }

        /// <summary>
        /// This method is called when server wants to terminate a session
        /// </summary>
        protected override void ServerClose()
        {
            // Unlike Close, leaves closedByClient as it is, so a later WaitUntilConnected reports
            // the connection as lost.
            webSocket.Close();
        }

        protected override void WaitUntilConnected()
        {
            // Not connected and not closed by the client means the session dropped; this throws
            // with ExitOnClose set instead of waiting.
            if (!IsConnected && !closedByClient)
            {
                CsException exception = new CsException("Lost_connection_to_server");
                if (lostConnectionErrorMsg != null)
                {
                    exception.AppendMessage(lostConnectionErrorMsg);
                }
                exception.ExitOnClose = true;
                throw exception;
            }

            // On timeout a localized message is stored and then handled like any other connect
            // error.
            if (!openEvent.WaitOne(60000))
            {
                connectError = FlLocale.getString("Connection_timed_out");
            }

            // Any non-null error throws, including the empty string set by webSocket_Closed. The
            // event is reset and the error cleared first so the next attempt starts fresh.
            if (connectError != null)
            {
                openEvent.Reset();
                string err = connectError;
                connectError = null;
                CsException exception = new CsException("Failed_to_connect_to_server");
                exception.AppendMessage("#" + err);
                throw exception;
            }
        }

        protected override void SendMessage(byte[] bytes, int length)
        {
            lock (syncLock)
            {
                // Sends only the first length bytes of the buffer.
                webSocket.Send(bytes, 0, length);
            }
        }

        /// <summary>
        /// Called when a new message has come in over the connection.
        /// </summary>		
        private void webSocket_DataReceived(object sender, DataReceivedEventArgs e)
        {
            HandleReceivedMessage(e.Data);
        }

        /// <summary>
        /// Called when the connection is connected.
        /// </summary>		
        private void webSocket_Opened(object sender, EventArgs e)
        {
            // Both flags are cleared before signalling, so a thread woken by openEvent sees the
            // connected state.
            connecting = false;
            closedByClient = false;
            openEvent.Set();
        }

        /// <summary>
        /// Called when the connection has been closed.
        /// </summary>		
        private void webSocket_Closed(object sender, EventArgs e)
        {
            // A close while connecting is a failed connect. connectError is set to "", which is
            // non-null, so WaitUntilConnected throws.
            if (connecting)
            {
                connecting = false;
                connectError = "";
                openEvent.Set();
            }
            else
            {
                // After an established session closes, each pending command handler is marked
                // fatal and given HandleAnswer. The table is then emptied and reInitializing
                // cleared, which lets the wait loop in ReInitDesktopServerConnection finish.
                openEvent.Reset();
                foreach (CommandHandler commandHandler in outgoingCommandHandlers.Values)
                {
                    commandHandler.FatalError = true;
                    commandHandler.HandleAnswer();
                }
                outgoingCommandHandlers.Clear();
                reInitializing = false;
            }
        }

        /// <summary>
        /// Called when there is a connection error.
        /// </summary>
        private void webSocket_Error(object sender, ErrorEventArgs e)
        {
            // Errors are ignored while switching connections. During a connect the message is
            // stored for WaitUntilConnected; otherwise it goes to HandleChannelException.
            if (!reInitializing)
            {
                if (connecting)
                {
                    connecting = false;
                    connectError = e.Exception.Message;
                    openEvent.Set();
                }
                else
                {
                    HandleChannelException(e.Exception);
                }
            }
        }

        /// <summary>
        /// Always throws. A non-empty server message is added after '#', followed by a pointer to
        /// the server log.
        /// </summary>
        protected override void ThrowInitFailException(string initFailMsg)
        {
            CsException exception = new CsException("Fatal_error_when_starting_server");
            if (initFailMsg.Length > 0)
            {
                exception.AppendMessage("#" + initFailMsg);
            }
            exception.AppendMessage("For_details_see_the_log_file_in_COMSOLs_preferences_folder_on_the_server_computer");
            exception.ExitOnClose = true;
            throw exception;
        }

    }

}
