/*
 * Wraps calls to a physics simulation server as static helpers, most of which forward a named
 * operation and an argument array to APIEngine.RunUtil and cast the result. The argument arrays
 * alternate a numeric code with each value. The connect overloads funnel into one private method:
 * it stores host, port and credentials on the engine's command manager, runs the handshake and
 * initialization commands in order, and tears the manager down if any step throws. Model helpers,
 * preference calls and kernel settings all assume a session that connect has already set up.
 */
namespace VelteLix.Util {
using VelteLix.Engine;
using Rennetor.Command;
using Rennetor.Communication;
using Rennetor.Util;
using System;
using System.Collections.Generic;

public sealed class ModelUtil {

  public static Model create(string tag) {
    return (Model) APIEngine.RunUtil("create", new Object[]{PrimitiveDataTypeSerializer.STRING, tag});
  }

  public static Model createUnique(string prefix) {
    return create(uniquetag(prefix));
  }

  public static void remove(string tag) {
    APIEngine.RunUtil("remove", new Object[]{PrimitiveDataTypeSerializer.STRING, tag});
  }

  public static void clear() {
    APIEngine.RunUtil("clear", new Object[]{});
  }

  public static string[] tags() {
    return (string[]) APIEngine.RunUtil("tags", new Object[]{});
  }

  /// <summary>
  /// Takes a snapshot of the existing tags and counts upward from 1 until prefix plus number is
  /// free. For example, with tags "part1" and "part2" and prefix "part", it returns "part3". With
  /// an empty prefix the candidates are "1", "2" and so on. The loop always ends because the
  /// snapshot set is finite.
  /// </summary>
  public static string uniquetag(string prefix) {
      ICollection<string> set = new HashSet<string>();
      foreach (string tag in tags()) {
        set.Add(tag);
      }
      int i = 1;
      while (true) {
        string tagCandidate = prefix + i;
        if (!set.Contains(tagCandidate))
          return tagCandidate;
        i++;
      }
  }

  public static string getEntityPath(PrimitiveModelEntity entity, string divider) {
    return (string) APIEngine.RunUtil("getEntityPath", new Object[]{PrimitiveDataTypeSerializer.PRIMITIVE_MODEL_ENTITY, entity, PrimitiveDataTypeSerializer.STRING, divider});
  }

  public static Model model(string tag) {
    return (Model) APIEngine.RunUtil("model", new Object[] {PrimitiveDataTypeSerializer.STRING, tag});
  }

  public static Model load(string tag, string filename) {
    return (Model) APIEngine.RunUtil("load", new Object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, filename});
  }
  public static Model loadProtected(string tag, string filename, string password) {
    return (Model) APIEngine.RunUtil("loadProtected",  new Object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, filename, PrimitiveDataTypeSerializer.STRING, password});
  }

  public static Model loadCopy(string tag, string filename) {
    return (Model) APIEngine.RunUtil("loadCopy", new Object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, filename});
  }

  public static Model loadRecovery(string tag, string foldername) {
    return (Model) APIEngine.RunUtil("loadRecovery", new Object[] {PrimitiveDataTypeSerializer.STRING, tag, PrimitiveDataTypeSerializer.STRING, foldername});
  }

  /// <summary>
  /// Reads the port from the stored connection preferences and falls back to 2036 when that text is
  /// not an integer. The host falls back to localhost only when no host name is stored.
  /// </summary>
  public static void connect() {
    String hostname = "localhost";
    ConnectionPreferences pref = ConnectionPreferences.GetConnectionPreferences();
    int port;
    if (!Int32.TryParse(pref.UnEncryptedPort, out port)) {
        port = Int32.Parse("2036");
    }
    if (pref.HostName != null) {
        hostname = pref.HostName;
    }

    connect(hostname, port);
  }

  /// <summary>
  /// Takes the first entry from the file-based user store. Its value goes on as an already hashed
  /// password, so it is not encrypted again. An empty store throws before any network call is made.
  /// </summary>
  public static void connect(String host, int port) {
    Rennetor.Util.FileUserManager fileUserManager = new Rennetor.Util.FileUserManager();
    if (fileUserManager.UserToPassword.Count == 0) {
        throw new CsException("No_user_name_and_password_could_be_obtained");
    }

    var usernameToPwd = fileUserManager.UserToPassword.GetEnumerator();
    usernameToPwd.MoveNext();
    var username = usernameToPwd.Current.Key;
    var pwd = usernameToPwd.Current.Value;
    connect(host, port, false, username, pwd, true);
  }

  public static void connect(String host, int port, String user, String passWord) {
    // The password is given in clear text, so the private overload encrypts it with SecurityUtil
    // before storing it.
    connect(host, port, false, user, passWord, /*pwd is not hashed*/false);
  }

  private static void connect(String host, int port, bool encryption, String user, String passWord, bool isPwdHashed) {
    // The returned flag is kept until the end, where a true value triggers the conflict
    // notification command.
    bool wasConnected = APIEngine.Connect(host, port.ToString(), encryption);

    var commandMgr = APIEngine.CommandManager as WebSocketBridgeCommandManager;
    commandMgr.Host = host;
    commandMgr.Port = port.ToString();
    commandMgr.Username = user;
    // The command manager always holds the hashed form. Authenticate commands read it from there
    // rather than from the argument.
    commandMgr.PasswordHash = isPwdHashed ? passWord : new string(SecurityUtil.Encrypt(passWord.ToCharArray()));
    try {
        // Only a Client-type manager runs this first handshake. It connects, authenticates,
        // handles the service answer and then asks for a new application server. It then switches
        // the connection to the URIs that server reports, so the second handshake below talks to
        // those URIs.
        if (ClientType.Client.Equals(commandMgr.ClientType)) {
            commandMgr.RunAndWait(new ConnectCommand());
            commandMgr.RunAndWait(new AuthenticateCommand(commandMgr.Username, commandMgr.PasswordHash, commandMgr.SessionToken));
            if (commandMgr != null) {commandMgr.handleServiceAnswer(commandMgr.RunAndWait(new ServiceCommand(null, new int[] { ServiceCommand.GET_SESSION_INFO })));}
            var strNewClient = commandMgr.NewClient(commandMgr.Host, commandMgr.Port, commandMgr.Encryption, ClientType.Client, "new=VELTELIX|VELTELIX Client");
            // NewClient signals failure with the literal string "failed" instead of throwing, so
            // it is checked before the reply is parsed as JSON.
            if ("failed".Equals(strNewClient)) {
                throw new Exception("Failed to start Application Server");
            }
            // The reply must be a JSON object whose "uris" entry is a list of strings. Any other
            // shape makes these casts throw, which the catch block then handles.
            var jsonNewClient = (Dictionary<string, Object>) Rennetor.Communication.Util.JSONConverter.fromJSON(strNewClient);
            var urisList  = (List<object>) jsonNewClient["uris"];
            var resultArray  = new string[urisList.Count];
            for (int i = 0; i < urisList.Count; i++)
            {
                resultArray[i] = (String) urisList[i];
            }
            commandMgr.ReInitDesktopServerConnection(resultArray, VelteLix.Engine.APIEngine.ClientType);
        }

        // Runs for every client type. The connect, authenticate, system properties, preferences,
        // initialize and post-initialize steps are sent in this order, each waiting for
        // completion. Initialize is sent with no preference files or tags.
        commandMgr.RunAndWait(new ConnectCommand());
        commandMgr.RunAndWait(new AuthenticateCommand(commandMgr.Username, commandMgr.PasswordHash, commandMgr.SessionToken));

        commandMgr.RunAndWait(new InitializeSystemPropertiesCommand());
        commandMgr.RunAndWait(new InitializePreferencesCommand());
        commandMgr.RunAndWait(new BasicInitializeCommand(BridgeCommand.CommandType.INITIALIZE, false /*postpone */, new string[] { }, new string[] { } /*prefFiles, prefTags*/));


        commandMgr.RunAndWait(new BasicPostInitializeCommand(BridgeCommand.CommandType.POSTINITIALIZE));
        if (wasConnected) {
            commandMgr.RunAndWait(new ConflictNotificationCommand(true));
        }
    } catch (Exception ex) {
        // Clears the engine's command manager and closes an open socket before rethrowing, so a
        // failed handshake leaves no connected manager behind.
        APIEngine.CommandManager = null;
        if (commandMgr.IsConnected)
            commandMgr.Close();
        throw ex;
    }
  }

  public static void disconnect() {
    APIEngine.DisConnect();
  }

  public static void closeWindows() {
    APIEngine.RunUtil("closeWindows", new Object[]{});
  }

  public static void closeWindow(string tag) {
    APIEngine.RunUtil("closeWindow", new Object[]{PrimitiveDataTypeSerializer.STRING, tag});
  }

  /// <summary>
  /// Returns the server's answer. When that answer is false, it also prints a localized notice to
  /// the console.
  /// </summary>
  public static bool showProgress(bool progress) {
    bool ret = (bool) APIEngine.RunUtil("showProgress", new Object[]{PrimitiveDataTypeSerializer.BOOLEAN, progress});
    if (!ret)
      Console.WriteLine(FlLocale.getString("Progress_bar_display_is_not_supported_on_Mac_OS_X"));
    return ret;
  }

  public static void showProgress(string fileName) {
    APIEngine.RunUtil("showProgress", new Object[]{PrimitiveDataTypeSerializer.STRING, fileName});
  }

  public static void setOpenGeometryKernel(string openKernel) {
    APIEngine.RunUtil("setOpenGeometryKernel", new Object[]{PrimitiveDataTypeSerializer.STRING, openKernel});
  }

  public static string getOpenGeometryKernel() {
    return (string) APIEngine.RunUtil("getOpenGeometryKernel", new Object[]{});
  }

  public static void setDefaultGeometryKernel(string defaultKernel) {
    APIEngine.RunUtil("setDefaultGeometryKernel", new Object[]{PrimitiveDataTypeSerializer.STRING, defaultKernel});
  }

  public static string getDefaultGeometryKernel() {
    return (string) APIEngine.RunUtil("getDefaultGeometryKernel", new Object[]{});
  }

  public static void setServerBusyHandler(ServerBusyHandler serverBusyHandler) {
    // Replaces any previously set handler on the engine. Only one busy handler is kept at a time.
    APIEngine.ServerBusyHandler = serverBusyHandler;
  }

  public static void setModelChangedHandler(ModelChangedHandler modelChangedHandler) {
    APIEngine.ModelChangedHandler = modelChangedHandler;
  }

  public static void initStandalone(bool guiSupport) {
      // Both standalone overloads always throw, so a session can only be opened through connect.
      throw new NotSupportedException("Stand-alone C# client is not supported.");
  }

  public static void initStandalone(bool guiSupport, string graphicsToolkit) {
      throw new NotSupportedException("Stand-alone C# client is not supported.");
  }

  public static void loadPreferences() {
  }

  public static void savePreferences() {
          APIEngine.SavePreferences();
  }

  public static string getPreference(string prefName) {
      return (string) APIEngine.RunUtil("getPreference", new Object[]{PrimitiveDataTypeSerializer.STRING, prefName});
  }

  public static void setPreference(string prefName, string value) {
      // Both name and value are sent as strings. Any conversion or validation happens on the
      // server side.
      APIEngine.RunUtil("setPreference", new Object[]{PrimitiveDataTypeSerializer.STRING, prefName, PrimitiveDataTypeSerializer.STRING, value});
  }

  public static string listPreferences() {
    return (string) APIEngine.RunUtil("listPreferences", new Object[]{});
  }

  public static void serverDisplay(string message) {
    APIEngine.RunUtil("serverDisplay", new Object[]{PrimitiveDataTypeSerializer.STRING, message});
  }

  /// <summary>
  /// Prints a message to the server log.
  /// </summary>
  public static void serverLog(string message) {
    APIEngine.RunUtil("serverLog", new Object[]{PrimitiveDataTypeSerializer.STRING, message});
  }
}

}
