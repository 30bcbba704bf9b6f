/*
 * Logs in to a server inside an embedded browser and reacts to the links the server page navigates
 * to. The constructor sets a cookie and posts the user name and the HASHED:-prefixed password hash
 * to j_security_check. A later ws navigation reconnects this client over that socket, runs
 * ApplyOperations, and closes with DialogResult true once graphics initialization fires. An
 * applicationserver navigation starts a new instance of this program. Closing the window any other
 * way shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;


using Rennetor.Communication;
using System.Security.Cryptography.X509Certificates;
using IxteTia.Util;
using IxteTia.Controls;

using Rennetor.Util;

namespace IxteTia {
    /// <summary>
    /// Interaction logic for RennetorServerBrowserWindow.xaml
    /// when successfully connected DialogResult = true.
    /// If not success then DialogResult = false and Application.Current.Shutdown() is called from closEvent.
    /// </summary>
    public partial class RennetorServerBrowserWindow : Window {

        public IConnectWindowApplyOperation[] ApplyOperations { get; set; }

        public RennetorServerBrowserWindow(string host, string port, bool encryption, string user, string passwordHash,
            ConnectWindow cw, WebSocketBridgeCommandManager mgr, MainWindow MainWindow) {

            this.Icon = WidgetUtil.GetImageSource("rennetor_server_32.png", 32);
            String url = (encryption ? "https://" : "http://") + host + ":" + port;
            InitializeComponent();
            Browser.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler((s, e) => {
                if (e.Uri.Scheme.Equals("ws")) {
                    e.Cancel = true;
                    TunnelClientConnection(mgr, MainWindow, new string[] {e.Uri.ToString()});
                    DoApplyOperations(cw, mgr, host, port, encryption);
                    // The window closes only after graphics initialization reports in, and the
                    // true DialogResult keeps OnClosed from shutting the application down.
                    App.DesktopApplication.GraphicsInitEventHandlers += () => {
                        this.DialogResult = true;
                        this.Close();
                    };
                } else if (e.Uri.Scheme.Equals("applicationserver")) {
                    e.Cancel = true;
                    ProcessStartInfo inf = new ProcessStartInfo();
                    // The first module is the running executable; under the Visual Studio hosting
                    // process its name ends in .vshost.exe, which is stripped so the real program
                    // starts.
                    ProcessModule module = Process.GetCurrentProcess().Modules[0];
                    inf.FileName = module.FileName;
                    if (inf.FileName.EndsWith(".vshost.exe")) {
                        inf.FileName = inf.FileName.Replace(".vshost.exe", "");
                    }
                    inf.Arguments = inf.Arguments + " -host " + QuoteArgument(host);
                    inf.Arguments = inf.Arguments + " -port " + QuoteArgument(port);
                    if (encryption) {
                        inf.Arguments += " -encryption";
                    }
                    inf.Arguments = inf.Arguments + " -user " + QuoteArgument(user);
                    // IsChecked is nullable, so an unknown state negates to null and ?? turns it
                    // into true: nostore is added unless Remember is explicitly checked.
                    if (!cw.Remember.IsChecked ?? true) {
                        inf.Arguments += " -passwd nostore";
                    }
                    inf.Arguments = inf.Arguments + " -applicationserver " + QuoteArgument(e.Uri.AbsolutePath);
                    // send over current 3D rendering mode
                    string threeDRendMode = Rennetor.Util.SystemUtil.GetProperty("cs.3drend");
                    if (threeDRendMode != null) {
                        inf.Arguments = inf.Arguments + " -3drend " + QuoteArgument(threeDRendMode);
                    }

                    inf.Arguments += " -connect";
                    // The hash stays off the command line: stdin is redirected, which requires
                    // UseShellExecute to be false, and the hash is written as its first line.
                    inf.RedirectStandardInput = true;
                    
                    inf.UseShellExecute = false;
                    Process applicationServerProcess = Process.Start(inf);
                    StreamWriter passwordWriter = applicationServerProcess.StandardInput;
                    passwordWriter.WriteLine(passwordHash);

                }
            });
            
            BrowserUtil.setCookie(Browser, new List<string>(
                new string [] { "SOLVOVEX=true", url }));
            
            byte[] post = Encoding.UTF8.GetBytes(
                "j_username=" + WebUtility.UrlEncode(user) + 
                "&j_password=" + WebUtility.UrlEncode("HASHED:"+passwordHash));
            string headers = "Content-Type: application/x-www-form-urlencoded\n";
            
            Browser.Navigate(url+"/j_security_check", "", post, headers);
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line convention. Backslashes are copied as
        /// they are, unless they precede a quote; there they are doubled and one more escapes the
        /// quote, and trailing backslashes are doubled before the closing quote. For example, a"b
        /// becomes "a\"b", C:\dir\ becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value) {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? "") {
                if (ch == '\\') {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                sb.Append(ch);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            return sb.Append('"').ToString();
        }

        private void TunnelClientConnection(WebSocketBridgeCommandManager mgr, MainWindow MainWindow, string[] uri) {
            // Uses the CAD main client type when the main view is a CAD window view, and the
            // desktop type otherwise.
            mgr.ReInitDesktopServerConnection(uri
            , MainWindow.MainView.IsCadWindowView() ? 
                   Rennetor.Communication.ClientType.RENNETOR_CLIENT_CAD_MAIN : 
                   Rennetor.Communication.ClientType.RENNETOR_CLIENT_DESKTOP);   
        }

        void DoApplyOperations(ConnectWindow cw, WebSocketBridgeCommandManager mgr, string host,
           string port, bool encryption) {
            try {
                // OK moves on, SERVER_BUSY stops the rest without closing, and CLOSEDIALOG closes
                // the window. Any other value throws into the catch, which shows the error and
                // closes; a null ApplyOperations also ends there.
                foreach (IConnectWindowApplyOperation applyOperation in ApplyOperations) {
                    ApplyResult res = applyOperation.Apply(cw, mgr, host, port, encryption);
                    switch (res) {
                        case ApplyResult.OK:
                            continue;
                        case ApplyResult.SERVER_BUSY:
                            return;
                        case ApplyResult.CLOSEDIALOG:
                            this.Close();
                            return;
                        default:
                            throw new Exception("Unknown apply result.");
                    }
                }
            }
            catch (Exception e) {
                // Someting went very wrong.
                App.ShowErrorDialog(e);
                this.Close();
                return;
            }
        }

        protected override void OnClosed(EventArgs e) {
            base.OnClosed(e);
            // A DialogResult of null or false both make this true, so only a true result, set
            // after a successful connection, keeps the application running.
            if (!this.DialogResult ?? true){
                    Application.Current.Shutdown();
            }
        }

    }
}
