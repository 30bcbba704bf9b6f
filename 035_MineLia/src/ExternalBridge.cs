/*
 * Connects the host window to the desktop side through an IDesktopUtils instance: most instance
 * methods send a named command with key and value string pairs, and some wait for a reply string.
 * Geometry, file, test and preference helpers are created lazily on first access and get the
 * IDesktopUtils held at that moment, so SetDesktopUtils must run first. The static part keeps the
 * main window view and the command line arguments for the whole process. Server and test commands
 * enter through HandleServerCommand and HandleTestCommand and are passed to the callback objects.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Interop;

using Rennetor.Util;

namespace MineLia {
    public class ExternalBridge {

        /// <summary>
        /// Held only between Init and PopMainWindowView.
        /// </summary>
        private static IMainWindowView mainWindowView;
        private static string[] commandLineArgs;

        private IDesktopUtils desktopUtils;

        public Action<string> UpdateToolBarContext { get; set; }

        /// <summary>
        /// If set before GeomCallback is first read, it receives the new callback object once so
        /// its handlers can be attached.
        /// </summary>
        public Action<GeomCallback> SetGeometryCallbacks;
        private GeomCommunicator geomCommunicator;
        public GeomCommunicator GeomCommunicator {
            get {
                if(geomCommunicator == null) {
                    // Built once; a later SetDesktopUtils does not reach an instance that already
                    // exists.
                    geomCommunicator = new GeomCommunicator(desktopUtils);
                }
                return geomCommunicator;
            }
        }

        private GeomCallback geomCallback;
        public GeomCallback GeomCallback {
            get {
                if(geomCallback == null) {
                    geomCallback = new GeomCallback(desktopUtils);
                    // Runs only when the callback is first created, so a hook assigned after the
                    // first access is never called.
                    if(SetGeometryCallbacks != null) {
                        SetGeometryCallbacks(geomCallback);
                    }
                }
                return geomCallback;
            }
        }

        private FileCallback fileCallback;
        public Action<FileCallback> SetFileCallbacks;
        public FileCallback FileCallback {
            get {
                if (fileCallback == null) {
                    fileCallback = new FileCallback(desktopUtils);
                    if(SetFileCallbacks != null) {
                        SetFileCallbacks(fileCallback);
                    }
                }
                return fileCallback;
            }
        }

        private TestCallback testCallback;
        public Action<TestCallback> SetTestCallbacks;
        public TestCallback TestCallback {
            get {
                if (testCallback == null) {
                    testCallback = new TestCallback(desktopUtils);
                    if (SetTestCallbacks != null) {
                        SetTestCallbacks(testCallback);
                    }
                }
                return testCallback;
            }
        }

        /// <summary>
        /// Builds a password from the user name and the Base64 form of 16 random bytes, runs it
        /// through SecurityUtil.Encrypt, stores it under that user name, overwriting any earlier
        /// entry, and saves the user file.
        /// </summary>
        public static void AddUser(string userName) {
            FileUserManager fileUserDB = new FileUserManager();
            byte[] randomBytes = new byte[16];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
                rng.GetBytes(randomBytes);
            }
            string pw = userName + Convert.ToBase64String(randomBytes);
            pw = new string(SecurityUtil.Encrypt(pw.ToCharArray()));
            fileUserDB.UserToPassword[userName] = pw;
            fileUserDB.Save();
        }

        private ExternalPreferenceHandler externalPreferenceHandler;
        public ExternalPreferenceHandler PreferenceHandler {
            get {
                if(externalPreferenceHandler == null) {
                    externalPreferenceHandler = new ExternalPreferenceHandler(desktopUtils);
                }
                return externalPreferenceHandler;
            }
        }

        /// <summary>
        /// Command names must match exactly; an unknown command does nothing. Numeric parameters go
        /// through long.Parse and throw on bad text, so ["file", "42"] for TransferGeometryToCad
        /// gives TransferGeometryToCad("file", 42).
        /// </summary>
        public void HandleServerCommand(string command, string[] parameters, int[][] intMatrix) {
            if(command.Equals("IsGeomPresentInHost")) {
                GeomCallback.IsGeomPresentInHost(long.Parse(parameters[0]), intMatrix);
            } else if (command.Equals("TransferGeometryToCad")) {
                GeomCallback.TransferGeometryToCad(parameters[0], long.Parse(parameters[1]));
            } else if (command.Equals("OpenModelLibraryModel")) {
                FileCallback.OpenModelLibraryModel(parameters[0]);
            } else if(command.Equals("SaveChanges")) { 
                FileCallback.SaveChanges();
            }
        }

        public void HandleTestCommand(string command, string[] parameters) {
            TestCallback.ExecuteTestCall(command, parameters);
        }


        /// <summary>
        /// Hands over the view once: a second call returns null until Init is called again.
        /// </summary>
        public static IMainWindowView PopMainWindowView() {
            IMainWindowView result = mainWindowView;
            mainWindowView = null;
            return result;
        }

        /// <summary>
        /// Reads the 3D log file path from the "cs.3dlogfile" property, empty by default, and
        /// throws if the 3D context cannot be started.
        /// </summary>
        public static void Start(IMainWindowView view, string port, string host) {
            string cad3dLogFile = SystemUtil.GetProperty("cs.3dlogfile", "");
            if (!Cadcontext.CadContext3D.initContext(cad3dLogFile)) {
                throw new Exception("Cannot initiate cad context");
            }
        }
        public static void Init(IMainWindowView mainWindow) {
            mainWindowView = mainWindow;
        }

        public void SetDesktopUtils(IDesktopUtils desktopUtils) {
            this.desktopUtils = desktopUtils;
        }

        public static string GetIconsRoot() {
            return SystemUtil.GetIconsRoot();
        }

        public static string[] GetCommandLineArgs() {
            return commandLineArgs;
        }

        public static void SetCommandLineArgs(string[] commandLineArgs) {
            ExternalBridge.commandLineArgs = commandLineArgs;
        }

        public void RunAction(string actionTag) {
            try {
                desktopUtils.RunAction(actionTag);
            } catch (Exception ) {
                /* ExecutionEngine can always be removed, and we dont want errors in that case */
            }
        }

        /// <summary>
        /// A null view is ignored rather than passed on.
        /// </summary>
        public void CloseDesktopView(IDesktopView desktopView, bool silent) {
            if (desktopView != null) {
                desktopUtils.CloseDesktopView(desktopView, silent);
            }
        }

        public void LeaveFullWindowMode() {
            desktopUtils.LeaveFullWindowMode();
        }

        public static string GetRennetorVersion() {
            return SystemUtil.GetFullVersionNumberString();
        }

        public void SetPreference(string preferenceName, string preferenceValue) {
            PreferenceHandler.SetPreference(preferenceName, preferenceValue);
        }

        public void SavePreferences() {
            PreferenceHandler.SavePreferences();
        }

        public string SetExternalSaveData(string clientSaveDirectory, string[] clientFullFilePaths) {
            // Returns the reply text without changing it.
            return desktopUtils.RunBridgeCommandAndWait("SetExternalSaveData", "SavePaths", clientFullFilePaths, "SaveDirectory", clientSaveDirectory);
        }

        public void ResetExternalSaveData() {
            desktopUtils.RunBridgeCommand("ResetExternalSaveData");
        }

        public bool GetStoredExternalFiles(string mphFilename, string storedFolderName, string destinationFolder) {
            // An empty reply means success; any other reply text gives false.
            return desktopUtils.RunBridgeCommandAndWait("GetStoredExternalFiles", 
                "MphFileName", mphFilename, "StoredFolderName", storedFolderName, 
                "DestinationFolder", destinationFolder).Length == 0;
        }

        public void ChangeViewState(string viewState) {
            desktopUtils.RunBridgeCommand("ChangeViewState", "ViewState", viewState);
        }

        public void ChangeCadRenderMode(string mode) {
            desktopUtils.RunBridgeCommand("ChangeCadRenderMode", "RenderMode", mode);
        }

        public void OpenModel(string fileName, string password) {
            desktopUtils.RunBridgeCommand("OpenModel", "FileName", fileName, "Password", password);
        }

        public string GetModelStatus() {
            return desktopUtils.RunBridgeCommandAndWait("GetModelStatus");
        }

        public void SaveModel(string fileName) {
            // Uses the waiting form of the command but discards its reply.
            desktopUtils.RunBridgeCommandAndWait("SaveModel", "FileName", fileName);
        }

        public bool GetDirty() {
            // Only the exact reply "true" counts; "True" or an empty reply give false.
            return desktopUtils.RunBridgeCommandAndWait("GetDirty").Equals("true");
        }

        public void SetDirty(bool dirty) {
            // The flag is sent as the text "true" or "false", the same form GetDirty expects back.
            desktopUtils.RunBridgeCommand("SetDirty", "Dirty", dirty ? "true" : "false");
        }

        public bool AcquireLock(string fileName) {
            return desktopUtils.AcquireLock(fileName);
        }

        public bool IsReadOnly(string fileName) {
            return desktopUtils.IsReadOnly(fileName);
        }

        public void CleanUpFileLock() {
            desktopUtils.CleanUpFileLock();
        }

        public void ToolBarContextChanged(string toolBar) {
            if (UpdateToolBarContext != null) {
                UpdateToolBarContext(toolBar);
            }
        }

        public void Cancel(bool blocking) {
            desktopUtils.Cancel(blocking);
        }

    }
}
