/*
 * Dialog that gathers host, port, user and password, builds a WebSocket command manager, installs
 * it on the main window and drives a chain of apply operations against it. The constructor fills
 * the form from stored users and saved connection preferences. OkClick encrypts a changed password
 * and calls Connect, which opens a client and runs each operation in order, stopping on
 * SERVER_BUSY or CLOSEDIALOG. A SERVICECLIENT manager gets its own operation list, then either
 * opens a browser window or launches a configured application. On failure the main window gets a
 * null manager and the live connection is closed; on success credentials are saved or cleared
 * according to the Remember box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Communication.Util;
using Rennetor.CommunicationUtil;
using Rennetor.NData;
using Rennetor.Util;
using IxteTia.Bridge;
using IxteTia.Controls;
using IxteTia.XFiles;

namespace IxteTia
{
    public partial class ConnectWindow : Window
    {
        /// <summary>
        /// Persisted map from user to stored password value, plus a default username. It is read in
        /// the constructor and updated and saved after a successful Connect.
        /// </summary>
        private FileUserManager UserManager = new FileUserManager();

        /// <summary>
        /// Port shown when PortType is Default; saved preferences can override either value in the
        /// constructor.
        /// </summary>
        private string DefaultUnencryptedPort = "2036";
        private string DefaultEncryptedPort = "2037";

        /// <summary>
        /// The stored user and stored password value preselected in the form. OkClick compares the
        /// form against these to decide whether the password still needs encrypting, and Connect
        /// falls back to them when given neither a user nor a password.
        /// </summary>
        private string DefaultUser;
        private string DefaultPasswordHash;

        /// <summary>
        /// Blocks re-entry into OkClick while a connect is running. It is cleared only when OkClick
        /// catches an exception or an operation returns SERVER_BUSY.
        /// </summary>
        private bool isApplying;

        public MainWindow MainWindow { get; set; }

        public bool ExitOnCancel { get; set; }

        /// <summary>
        /// Run in order by Connect. CancelClick sets it to null, and Connect throws if it is null.
        /// </summary>
        public IConnectWindowApplyOperation[] ApplyOperations { private get; set; }

        /// <summary>
        /// When true and an abort command was supplied, closing the window runs that command on the
        /// current manager. The constructor sets it to true.
        /// </summary>
        public bool RestoreOnAbort { get; set; }

        /// <summary>
        /// Null when the parameterless constructor is used, in which case closing runs nothing.
        /// </summary>
        private AbortedConnectCommand abortConnectCommand;

        /// <summary>
        /// Default chain: connect and authenticate, then initialize.
        /// </summary>
        public ConnectWindow()
            : this(new IConnectWindowApplyOperation[] { new ConnectApplyOperation(),
                                                        new InitializeApplyOperation() },
                   null) { }

        public ConnectWindow(IConnectWindowApplyOperation[] applyOperations,
                             AbortedConnectCommand abortConnectCommand)
        {
            ApplyOperations = applyOperations;
            this.abortConnectCommand = abortConnectCommand;

            InitializeComponent();

            // Application clients get a different icon and show the Encryption checkbox.
            if (SystemUtil.IsApplicationClient())
            {
                Icon = WidgetUtil.GetImageSource("rennetor_server_32.png", 32);
                Encryption.Visibility = Visibility.Visible;
            }
            else
            {
                Icon = WidgetUtil.GetImageSource("rennetor_small.png");
            }

            Title = FlLocale.getString("Connect_to_server", true);
            ServerGroup.Header = FlLocale.getString("Server");
            ServerLabel.Content = FlLocale.getString("Server") + ":";
            PortLabel.Content = FlLocale.getString("Port") + ":";
            UserGroup.Header = FlLocale.getString("User");
            UsernameLabel.Content = FlLocale.getString("Username") + ":";
            PasswordLabel.Content = FlLocale.getString("Password") + ":";
            Remember.Content = FlLocale.getString("Remember_password");
            Encryption.Content = FlLocale.getString("Encryption");
            Ok.Content = FlLocale.getString("OK");
            Cancel.Content = FlLocale.getString("Cancel");

            // Item 0 is Default (a fixed port taken from the defaults) and item 1 is Manual (an
            // editable port); UpdatePortState relies on this order.
            var item = PortType.Items[0] as ComboBoxItem;
            item.Content = FlLocale.getString("Default");

            item = PortType.Items[1] as ComboBoxItem;
            item.Content = FlLocale.getString("Manual");

            // Selecting all text on focus lets the user replace a field by typing.
            Server.GotFocus += (s, e) => Server.SelectAll();
            Username.GotFocus += (s, e) => Username.SelectAll();
            Port.GotFocus += (s, e) => Port.SelectAll();
            Password.GotFocus += (s, e) => Password.SelectAll();

            DefaultUser = UserManager.DefaultUsername;
            DefaultPasswordHash = null;

            // With stored users, the saved default user is preferred; if it is null or not in the
            // map, the first entry in enumeration order is used instead. Example: a map holding a
            // and b with default c selects a and its stored value.
            if (UserManager.UserToPassword.Count > 0)
            {
                if (DefaultUser == null || !UserManager.UserToPassword.ContainsKey(DefaultUser))
                {
                    var firstUser = UserManager.UserToPassword.GetEnumerator();
                    firstUser.MoveNext();
                    DefaultUser = firstUser.Current.Key;
                    DefaultPasswordHash = firstUser.Current.Value;
                }
                else
                {
                    DefaultPasswordHash = UserManager.UserToPassword[DefaultUser];
                }

                // The password box receives the stored value itself, not the plain password.
                // OkClick recognises it by comparing it against DefaultPasswordHash and sends it
                // unchanged.
                Username.Text = DefaultUser;
                // type of Password is only string, so no need for explicit ToCharArray().
                Password.Password = DefaultPasswordHash;
            }

            string initialHost = "localhost";
            int initialPortType = 0;
            bool initialEncryption = false;
            // Preferences override the host, the port type (only when it is a valid item index)
            // and either default port. Without preferences the form shows localhost and Default.
            var prefs = ConnectionPreferences.GetConnectionPreferences();
            if (prefs.HostName != null)
            {
                initialHost = prefs.HostName;
            }
            if (prefs.PortType >= 0 && prefs.PortType < PortType.Items.Count)
            {
                initialPortType = prefs.PortType;
            }
            if (prefs.EncryptedPort != null)
            {
                DefaultEncryptedPort = prefs.EncryptedPort;
            }
            if (prefs.UnEncryptedPort != null)
            {
                DefaultUnencryptedPort = prefs.UnEncryptedPort;
            }
            initialEncryption = prefs.Encryption;

            Server.Text = initialHost;
            (PortType.Items[initialPortType] as ComboBoxItem).IsSelected = true;
            if (Encryption.IsChecked == true)
            {
                Port.Text = DefaultEncryptedPort;
            }
            else
            {
                Port.Text = DefaultUnencryptedPort;
            }
            Encryption.IsChecked = initialEncryption;

            // Runs after the encryption box holds its saved value. With Default selected, the port
            // text is reset to the matching default and locked.
            UpdatePortState();

            RestoreOnAbort = true;
        }

        /// <summary>
        /// The password is sent as stored only when both the user and the password still equal the
        /// preselected values; otherwise the typed text is encrypted first. Example: keeping the
        /// remembered user but retyping the password encrypts it again.
        /// </summary>
        void OkClick(object sender, RoutedEventArgs e)
        {
            if (isApplying)
            {
                return;
            }
            // Set before Connect. Connect itself clears it only on SERVER_BUSY, and the catch
            // below clears it when Connect throws.
            isApplying = true;

            try
            {
                string host = Server.Text;
                string port = Port.Text;
                string user = Username.Text;
                string passwordHash;
                if (string.Equals(user, DefaultUser) && string.Equals(Password.Password, DefaultPasswordHash))
                {
                    passwordHash = Password.Password;
                }
                else
                {
                    passwordHash = new string(SecurityUtil.Encrypt(Password.Password.ToCharArray()));
                }

                Connect(host, port, user, passwordHash, null);
            }
            catch (Exception ex)
            {
                // Re-enables OK after a failure so the user can retry, then rethrows.
                isApplying = false;
                throw ex;
            }
        }

        /// <summary>
        /// When a user is given without a password, the password is looked up in the stored map,
        /// and an unknown user throws. When both are null, the defaults are used, but only after
        /// the new manager is found to have no session token.
        /// </summary>
        public void Connect(string host, string port, string user, string passwordHash, string connectionString)
        {
            if (user != null && passwordHash == null && !UserManager.UserToPassword.TryGetValue(user, out passwordHash))
            {
                throw new CsException("Unknown user: " + user);
            }

            if (ApplyOperations == null)
            {
                throw new NullReferenceException("ApplyOperations must be set before opening the connect window.");
            }

            bool encryption = Encryption.IsChecked == true;

            // A new manager is created for each attempt and becomes the main window's manager
            // immediately, so the operations and server-busy hooks act on it.
            var manager = new WebSocketBridgeCommandManager(new ICommandAnswerHandler[] { new DesktopAnswerHandler(App.DesktopApplication),
                                                                                      new CommonCommandAnswerHandler(App.DesktopApplication.FileManager, this.MainWindow.CadOperation)},
                                                           new DesktopBlocker(App.DesktopApplication),
                                                           new DesktopCommunicationErrorHandler(this.MainWindow),
          "The_program_will_be_closed");

            this.MainWindow.CommandManager = manager;

            // Everything below runs only when the new manager has no session token; otherwise
            // Connect ends after installing the manager.
            if (manager.SessionToken.Length == 0)
            {
                if (user == null && passwordHash == null)
                {
                    user = DefaultUser;
                    passwordHash = DefaultPasswordHash;
                }

                // A local copy, so a SERVICECLIENT manager can get its own chain without replacing
                // the property, which the launch path below still uses.
                var applyOperations = ApplyOperations;
                try
                {
                    // The requested client type follows the main view: CAD view or single process.
                    if (MainWindow.MainView.IsCadWindowView())
                        manager.NewClient(host, port, encryption, ClientType.CLIENTTYPE_CAD, connectionString);
                    else
                        manager.NewClient(host, port, encryption, ClientType.CLIENTTYPE_SINGLEPROCESS, connectionString);

                    manager.Host = host;
                    manager.Port = port;
                    manager.Encryption = encryption;
                    manager.Username = user;
                    manager.PasswordHash = passwordHash;

                    // Checked after NewClient. A SERVICECLIENT manager gets only the connect and
                    // session-info operations, while an application client that ends up with any
                    // other type fails here.
                    if (manager.ClientType.Equals(ClientType.SERVICECLIENT))
                    {
                        applyOperations = new List<IConnectWindowApplyOperation> { new ConnectApplyOperation(),
                                                                               new SessionInfoOperation() }.ToArray();
                    }
                    else if (SystemUtil.IsApplicationClient()) {
                      CsException ex = new CsException("Failed_to_connect_to_server");
                      ex.AppendMessage("#Cannot connect RENNETOR Client to RENNETOR Multiphysics Server."); 
                      throw ex;
                    }

                    // Operations run in order. OK continues; SERVER_BUSY re-enables OK and leaves
                    // the dialog open; CLOSEDIALOG closes the dialog; any other value throws.
                    foreach (var applyOperation in applyOperations)
                    {
                        var result = applyOperation.Apply(this, manager, host, port, encryption);
                        switch (result)
                        {
                            case ApplyResult.OK:
                                break;
                            case ApplyResult.SERVER_BUSY:
                                isApplying = false;
                                return;
                            case ApplyResult.CLOSEDIALOG:
                                Close();
                                return;
                            default:
                                throw new Exception("Unknown apply result.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // By default the error propagates. It is kept from propagating only when
                    // IsSolvoVex holds and some parameter value carries the client-download-link
                    // prefix; in that case an update dialog is shown.
                    bool throwException = true;
                    if (ex is CsException && IsSolvoVex())
                    {
                        var csex = (CsException)ex;

                        string downloadClientLocation = "";
                        string downloadClientMessage = "";
                        string message = csex.Message;
                        string clientVersion = "";
                        string clientTitle = "";
                        string serverVersion = "";
                        string serverTitle = "";

                        // Parameter values are tagged by prefix: the text after the prefix is the
                        // payload and the pair's key is its title, and later pairs overwrite
                        // earlier ones. Example: value SERVER_DOWNLOAD_VERSIONx sets serverVersion
                        // to x and serverTitle to the key.
                        foreach (List<Tuple<string, string>> v2 in csex.ParameterPairs)
                        {
                            foreach (Tuple<string, string> pair in v2)
                            {
                                string key = pair.Item1;
                                string value = pair.Item2;
                                if (value != null && value.StartsWith("CLIENT_DOWNLOAD_VERSION"))
                                {
                                    clientVersion = value.Substring("CLIENT_DOWNLOAD_VERSION".Length);
                                    clientTitle = key;
                                }
                                else if (value != null && value.StartsWith("SERVER_DOWNLOAD_VERSION"))
                                {
                                    serverVersion = value.Substring("SERVER_DOWNLOAD_VERSION".Length);
                                    serverTitle = key;
                                }
                                else if (value != null && value.StartsWith("PROVIDE_CLIENT_DOWNLOAD_LINK"))
                                {
                                    downloadClientLocation = value.Substring("PROVIDE_CLIENT_DOWNLOAD_LINK".Length);
                                    downloadClientMessage = key;
                                    throwException = false;
                                }
                            }
                        }
                        if (!throwException)
                        {
                            new ClientUpdateDialog(message, downloadClientLocation, downloadClientMessage, clientVersion,
                                                   clientTitle, serverVersion, serverTitle).Show();
                        }
                    }

                    // Don't allow the client to do any further work on a command manager with no connection.
                    this.MainWindow.CommandManager = new NullBridgeCommandManager();
                    if (manager.IsConnected)
                    {
                        manager.Close();
                    }

                    if (throwException)
                    {
                        throw ex;
                    }
                }

                // An application client either lets the user pick in a browser window (when the
                // cs.applicationserver property is absent) or launches the named application. Any
                // other client is given an error pointing it at the server's URL.
                if (manager.ClientType.Equals(ClientType.SERVICECLIENT))
                {
                    if (SystemUtil.IsApplicationClient())
                    {
                        if (SystemUtil.GetProperty("cs.applicationserver") == null)
                        {
                            // The browser window takes over the same manager and the full
                            // operation list. This dialog closes with DialogResult true first, so
                            // OnClosed does not shut down the application when ExitOnCancel is
                            // set.
                            var browserWindow = new RennetorServerBrowserWindow(host, port, encryption, user,
                                                                              passwordHash, this, manager, MainWindow);
                            browserWindow.ApplyOperations = ApplyOperations;
                            DialogResult = true;
                            this.Close();
                            try
                            {
                                browserWindow.ShowDialog();
                            }
                            catch (Exception ex)
                            {
                                // Don't allow the client to do any further work on a command manager with no connection.
                                this.MainWindow.CommandManager = new NullBridgeCommandManager();
                                if (manager.IsConnected)
                                {
                                    manager.Close();
                                }

                                throw ex;
                            }
                        }
                        else
                        {
                            try
                            {
                                // appinfo has the form new=app|title. The title comes from the
                                // matching session-info node, else from the file name if the path
                                // exists, else undefined. Example: app d/b.exe with no node but an
                                // existing file gives new=d/b.exe|b.exe.
                                var app = SystemUtil.GetProperty("cs.applicationserver");
                                var appinfo = "new=" + app + "|";
                                if (getAppDataNode(manager, app) == null)
                                {
                                    if (!File.Exists(app))
                                    {
                                        appinfo += "undefined";
                                    }
                                    else
                                    {
                                        appinfo += Path.GetFileName(app);
                                    }
                                }
                                else
                                {
                                    appinfo += getAppDataNode(manager, app)["title"];
                                }
                                // A second NewClient on the same manager requests the application.
                                // Any answer other than failed is parsed as JSON, and its uris
                                // list re-initializes the desktop server connection before the
                                // full ApplyOperations chain runs.
                                string result = manager.NewClient(
                                  manager.Host,
                                  manager.Port,
                                  manager.Encryption,
                                  ClientType.SERVICECLIENT,
                                  appinfo
                                );
                                if (!"failed".Equals(result))
                                {
                                    var map = Rennetor.Communication.Util.JSONConverter.fromJSON(result);
                                    var api = (List<object>)map["uris"];
                                    // Copied element by element because the JSON list holds
                                    // objects; a non-string entry throws InvalidCastException.
                                    var uris = new string[api.Count];
                                    for (var i = 0; i < api.Count; i++)
                                    {
                                        uris[i] = (string)api[i];
                                    }
                                    manager.ReInitDesktopServerConnection(uris,
                                        MainWindow.MainView.IsCadWindowView() ? ClientType.CLIENTTYPE_CAD : ClientType.CLIENTTYPE_SINGLEPROCESS);

                                    foreach (var applyOperation in ApplyOperations)
                                    {
                                        var applyResult = applyOperation.Apply(this, manager, host, port, encryption);
                                        switch (applyResult)
                                        {
                                            case ApplyResult.OK:
                                                break;
                                            case ApplyResult.SERVER_BUSY:
                                                isApplying = false;
                                                return;
                                            case ApplyResult.CLOSEDIALOG:
                                                Close();
                                                return;
                                            default:
                                                throw new Exception("Unknown apply result.");
                                        }
                                    }
                                }
                                else
                                {
                                    CsException ex = new CsException(FlLocale.getString("Failed_to_launch_application"));
                                    ex.AddParameterPair("Application", app);
                                    throw ex;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Don't allow the client to do any further work on a command manager with no connection.
                                this.MainWindow.CommandManager = new NullBridgeCommandManager();
                                if (manager.IsConnected)
                                {
                                    manager.Close();
                                }

                                throw ex;
                            }
                        }
                    }
                    else
                    {
                        // Don't allow the client to do any further work on a command manager with no connection.
                        this.MainWindow.CommandManager = new NullBridgeCommandManager();
                        if (manager.IsConnected)
                        {
                            manager.Close();
                        }

                        // The message carries an http URL built from the host and port.
                        CsException ex = new CsException("Failed_to_connect_to_server");
                        string message = FlLocale.getString(
            "The_server_at_the_host_is_a_RENNETOR_Server_RENNETOR_Multiphysics_can_only_connect_to_RENNETOR_Multiphysics_Servers_Use_RENNETOR_Client_or_a_web_browser_to_connect_to_the_RENNETOR_Server");
                        // The localized text stores line breaks as backslash followed by n; these
                        // are turned into real newlines.
                        message = message.Replace("\\n", "\n");
                        ex.AppendMessage("#" + message);
                        ex.MessageUrl = "http://" + host + ":" + port + "/";
                        ex.MessageUrlText = "#" + ex.MessageUrl;
                        throw ex;
                    }
                }

                // User has received a succesful login -> store data
                var storedUsers = UserManager.UserToPassword;
                // With Remember checked, the current user's entry is replaced (remove, then add)
                // and made the default. Unchecked, every stored user is wiped. The file is saved
                // either way.
                if (Remember.IsChecked == true)
                {
                    if (storedUsers.ContainsKey(user))
                    {
                        storedUsers.Remove(user);
                    }
                    storedUsers.Add(user, passwordHash);
                    UserManager.DefaultUsername = user;
                }
                else
                {
                    storedUsers.Clear();
                }
                UserManager.Save();
            }
        }

        /// <summary>
        /// Finds an application by id in the session's availableApplications tree, returning null
        /// when it is absent.
        /// </summary>
        private Dictionary<string, object> getAppDataNode(WebSocketBridgeCommandManager mgr, string key)
        {
            return getAppDataNode((Dictionary<string, object>)mgr.SessionInfo
                ["availableApplications"], key);
        }

        /// <summary>
        /// Depth-first search: a node matches on its id, and folders marked TRUE with children are
        /// searched child by child, with the first match winning. Each visited node must carry id,
        /// and each non-matching node must carry isfolder, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, object> getAppDataNode(Dictionary<string, object> apps, string key)
        {
            if (key.Equals((string)apps["id"]))
            {
                return apps;
            }
            if ("TRUE".Equals(apps["isfolder"]) && apps["children"] != null)
            {
                foreach (var k in ((Dictionary<string, object>)apps["children"]).Keys)
                {
                    var node = getAppDataNode((Dictionary<string, object>)((Dictionary<string, object>)apps["children"])[k],
                      key);
                    if (node != null)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True only when the current manager is not single-process and there is no java directory
        /// under the GetCsRoot directory.
        /// </summary>
        public bool IsSolvoVex()
        {
            if (XPlayer.MainWindow.CommandManager.SingleProcess)
            {
                return false;
            }
            if (Directory.Exists(SystemUtil.GetCsRoot() + Path.DirectorySeparatorChar + "java"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Nulling ApplyOperations makes any later Connect on this window throw.
        /// </summary>
        void CancelClick(object sender, RoutedEventArgs e)
        {
            ApplyOperations = null;
            Close();
        }

        /// <summary>
        /// Runs the abort command on the current manager when one was supplied and RestoreOnAbort
        /// is set. With ExitOnCancel, any close not marked DialogResult true ends the application.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (RestoreOnAbort && abortConnectCommand != null)
            {
                MainWindow.CommandManager.Run(abortConnectCommand);
            }

            if (ExitOnCancel)
            {
                if (DialogResult != true)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// This and ChangeEncryption recompute the port box whenever the port type or encryption
        /// changes.
        /// </summary>
        private void ChangePortType(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdatePortState();
        }

        private void ChangeEncryption(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdatePortState();
        }

        /// <summary>
        /// Default (index 0) locks the port box and fills it from the default that matches the
        /// encryption setting; Manual leaves the typed port alone and allows editing. Example:
        /// Default with Encryption checked shows DefaultEncryptedPort.
        /// </summary>
        private void UpdatePortState()
        {
            bool enabled;
            var pt = PortType.SelectedIndex;

            if (pt == 0)
            {
                Port.Text = Encryption.IsChecked == true ? DefaultEncryptedPort : DefaultUnencryptedPort;
                enabled = false;
            }
            else
            {
                enabled = true;
            }

            Port.IsEnabled = enabled;
        }
    }
}
