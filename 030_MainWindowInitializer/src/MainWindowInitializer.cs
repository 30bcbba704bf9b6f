/*
 * Exposes a CAD main window to a host process through remoting: the host calls public methods
 * here, and most of them forward to the window's ExternalBridge. The constructor registers an
 * assembly resolver, then builds the host communicator, a callback handler and the window, and
 * gives the bridge four delegates. The bridge uses those delegates to ask this object to fill
 * geometry, file and test callback objects, and those callbacks forward to the host's
 * HostDesktopWrapper when a communicator exists. The window lives in a static field, so every
 * instance uses the one built by the last constructor, and nothing that touches it works before a
 * constructor has run. InitializeApp and MakeApplicationResourcesAvailable prepare the WPF
 * Application and its merged style dictionaries, and Close ends it by shutting down the
 * dispatcher.
 */
using System;
using System.Runtime;
using System.Runtime.Remoting;
using System.AddIn.Contract;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Reflection;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using MineLia;
using System.Windows.Threading;
using System.Diagnostics;
using Application = System.Windows.Application;

namespace MainWindowInitializer
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remote callers get a proxy and every call runs in this
    /// object's app domain.
    /// </summary>
    public class MainWindowInitializer : MarshalByRefObject, IMainWindowInitializer
    {
        /// <summary>
        /// Static, so the constructor of each new instance replaces the window that all instances
        /// forward to.
        /// </summary>
        private static CadMainWindow m_cadMainWindow;
        /// <summary>
        /// Stored by SetRenderPanel.
        /// </summary>
        private Panel m_renderPanel;
        /// <summary>
        /// Created in the constructor; the methods that forward to the host still check it for null
        /// first and do nothing, or return false, when it is missing.
        /// </summary>
        private HostDesktopCommunicator m_HostDesktopCommunicator;
        private CadCallbackHandler cadCallbackHandler;
        


        /// <summary>
        /// Folder that the assembly resolver searches as its last option; null turns that search
        /// off.
        /// </summary>
        private string m_additionalBinPath;
 

        public void RunAction(string actionTag)
        {
            try
            {
                // Dispatcher.Invoke runs the delegate on the UI thread and blocks until it ends,
                // so any exception it throws comes back to the remote caller.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        try
                        {

                            // This one tag opens the test runner on the window; every other tag
                            // goes to the bridge unchanged.
                            if (actionTag == "testviewaction")
                            {
                                m_cadMainWindow.ShowTestRunner();

                            }
                            else
                            m_cadMainWindow.ExternalBridge.RunAction(actionTag);

                        }
                        catch (Exception exception)
                        {
                            throw;

                        }

                    }));
            }
            catch (Exception exception)
            {
                throw;
            }
    }

        public string GetIconsRoot()
        {
            return ExternalBridge.GetIconsRoot();            
        }

        public string GetRennetorVersion()
        {
           return ExternalBridge.GetRennetorVersion();
        }

        private void UpdateToolbarContext(string toolbar)
        {
            if (m_HostDesktopCommunicator != null)
                m_HostDesktopCommunicator.HostDesktopWrapper.UpdateToolbarContext(toolbar);
        }

        public void CancelProgress()
        {
            m_cadMainWindow.ExternalBridge.Cancel(false);
        }

        public void HideFullWindowView()
        {
            m_cadMainWindow.HideFullWindowView();
        }

        public void ClearSelection()
        {
            m_cadMainWindow.ExternalBridge.GeomCommunicator.ClearSelection();
        }

        public void SetSelection(string pointEntities, string edgeEntities,
                                 string boundaryEntities, string domainEntities, bool doSelect,bool clearFirst)
        {
            m_cadMainWindow.ExternalBridge.GeomCommunicator.SetSelection(pointEntities, edgeEntities,
                                                                         boundaryEntities, domainEntities, doSelect,clearFirst);
        }

        public string SwSetSelection(string pointEntities, string edgeEntities,
                                 string boundaryEntities, string domainEntities)
        {
            return m_cadMainWindow.ExternalBridge.GeomCommunicator.SwSetSelection(pointEntities, edgeEntities,
                                                                         boundaryEntities, domainEntities);
        }

        /// <summary>
        /// Handed to the bridge as SetGeometryCallbacks in the constructor; the bridge calls it
        /// with its own callback object, which then points at the three host-forwarding methods
        /// below.
        /// </summary>
        public void SetGeometryCallbacks(GeomCallback geomCallback)
        {
            geomCallback.TransferGeometryToCadCallback = TransferGeometryToCad;
            geomCallback.IsGeomPresentInHostCallback = ShowGeometryInCad;
            geomCallback.StoreRealToVirtualMapCallback = StoreRealToVirtualMap;
        }

        /// <summary>
        /// Returns false when there is no communicator, so the bridge reads that as the geometry
        /// not being shown in the host.
        /// </summary>
        private bool ShowGeometryInCad(long geomId)
        {
            if (m_HostDesktopCommunicator != null)
                return m_HostDesktopCommunicator.HostDesktopWrapper.ShowGeometryInCad(geomId);
            return false;
        }

        public void TransferGeometryToCad(string cadFile, long geomId)
        {
            if (m_HostDesktopCommunicator != null)
                m_HostDesktopCommunicator.HostDesktopWrapper.TransferGeometryToCad(cadFile, geomId);
        }

        public void StoreRealToVirtualMap(int[][] realToVirtualMap)
        {
            if (m_HostDesktopCommunicator != null)
                   m_HostDesktopCommunicator.HostDesktopWrapper.StoreRealToVirtualMap(realToVirtualMap);
        }

        /// <summary>
        /// Any exception from the conversion turns into an empty string, so callers cannot tell a
        /// failure from an empty result.
        /// </summary>
        public string ConvertFinalizedGeometry(bool exportFinalized)
        {
            try
            {
                return m_cadMainWindow.ExternalBridge.GeomCommunicator.ConvertFinalizedGeometry(exportFinalized);
            }
            catch(Exception)
            {
                return String.Empty;
            }
        }
        
        /// <summary>
        /// Exceptions from the transfer are caught and dropped; the caller gets no signal either
        /// way.
        /// </summary>
        public void TransferGeom(bool triggerTransfer, int renderMode)
        {
            try
            {
                m_cadMainWindow.ExternalBridge.GeomCommunicator.TransferGeom(triggerTransfer, renderMode);
            }
            catch (Exception)
            {
                
            }
        }


        public bool RefreshCadParameters()
        {
            return m_cadMainWindow.ExternalBridge.GeomCommunicator.RefreshCadParameters();
        }

        public string[] GetUnitsInRennetor()
        {
            return m_cadMainWindow.ExternalBridge.GeomCommunicator.GetUnitsInRennetor();
        }

        public void SetPreference(string preferenceName, string preferenceValue)
        {
            m_cadMainWindow.ExternalBridge.SetPreference(preferenceName, preferenceValue);
        }

        public void SavePreferences()
        {
            m_cadMainWindow.ExternalBridge.SavePreferences();
        }

        /// <summary>
        /// Passed to the bridge as SetFileCallbacks; it points the bridge's library-open action at
        /// OpenModelLibraryModel.
        /// </summary>
        private void SetFileCallBacks(FileCallback fileCallback)
        {
            fileCallback.OpenModelLibraryModelAction = OpenModelLibraryModel;
        }

        public void ResetSaveData()
        {
            m_cadMainWindow.ExternalBridge.ResetExternalSaveData();
        }

        public void SetExternalSaveData(string clientSaveDirectory, string[] clientFullFilePaths)
        {
            m_cadMainWindow.ExternalBridge.SetExternalSaveData(clientSaveDirectory, clientFullFilePaths);
        }

        public bool GetStoredExternalFiles(string mphFilename, string storedFolderName, string destinationFolder)
        {
            return m_cadMainWindow.ExternalBridge.GetStoredExternalFiles(mphFilename,storedFolderName,destinationFolder);
        }

        public void OpenModel(string fileName, string password)
        {
            m_cadMainWindow.ExternalBridge.OpenModel(fileName, password);
        }

        /// <summary>
        /// The full-window view is hidden before the host is asked to open the model; the hide
        /// still runs when there is no communicator.
        /// </summary>
        public void OpenModelLibraryModel(string fileName)
        {
            m_cadMainWindow.HideFullWindowView();
            if (m_HostDesktopCommunicator != null)
                m_HostDesktopCommunicator.HostDesktopWrapper.OpenModelLibraryModel(fileName);
        }

        public void ExecuteTestCommand(string command, string[] parameters)
        {
            if (m_HostDesktopCommunicator != null)
                m_HostDesktopCommunicator.HostDesktopWrapper.ExecuteTestCommand(command, parameters);  
        }

        public void SaveModel(string fileName)
        {
            m_cadMainWindow.ExternalBridge.SaveModel(fileName);
        }

        /// <summary>
        /// True only when the bridge's status string equals the expected name exactly, with an
        /// ordinal and case-sensitive string comparison.
        /// </summary>
        public bool GetModelStatus(string expectedFileName)
        {
            return m_cadMainWindow.ExternalBridge.GetModelStatus() == expectedFileName;
        }

        public bool GetDirty()
        {
            return m_cadMainWindow.ExternalBridge.GetDirty();
        }

        public void SetDirty(bool dirty)
        {
            m_cadMainWindow.ExternalBridge.SetDirty(dirty);
        }

        public bool AcquireLock(string fileName)
        {
            return m_cadMainWindow.ExternalBridge.AcquireLock(fileName);
        }

        public bool IsReadOnly(string fileName)
        {
            return m_cadMainWindow.ExternalBridge.IsReadOnly(fileName);
        }

        public void CleanUpFileLock()
        {
            m_cadMainWindow.ExternalBridge.CleanUpFileLock();
        }

        public void ChangeMeshViewState(string viewState)
        {
            m_cadMainWindow.ExternalBridge.ChangeViewState(viewState);
        }
        public void ChangeCadRenderMode(string mode)
        {
            m_cadMainWindow.ExternalBridge.ChangeCadRenderMode(mode);
        }

        /// <summary>
        /// Passed to the bridge as SetTestCallbacks, so test calls raised by the bridge reach
        /// ExecuteTestCommand and from there the host.
        /// </summary>
        private void SetTestCallBacks(TestCallback testCallback)
        {
            testCallback.ExecuteTestCallAction = ExecuteTestCommand;
        }

        public void AddUser(string userName)
        {
            ExternalBridge.AddUser(userName);
        }

        /// <summary>
        /// Read by CurrentDomain_AssemblyResolve for each name it cannot place otherwise, so it
        /// must be set before such assemblies are requested.
        /// </summary>
        public string AdditionalBinPath
        {
            get { return m_additionalBinPath; }
            set
            { 
                m_additionalBinPath = value;
            }
        }
        
        /// <summary>
        /// Returning null gives the remoted object an infinite lease, so the remoting layer never
        /// disconnects it after a period of idleness.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public MainWindowInitializer()
        {
            //This seems to address app domain issues
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            // The callback handler and the window both take this communicator, so it has to exist
            // before either of them.
            m_HostDesktopCommunicator = new HostDesktopCommunicator();
            cadCallbackHandler = new CadCallbackHandler(m_HostDesktopCommunicator);

            // ExternalBridge.Init gets the window before the four delegates below are attached to
            // the window's bridge.
            m_cadMainWindow = new CadMainWindow(cadCallbackHandler, m_HostDesktopCommunicator);
            
            //initialize wrapper function set
            //tell the external bridge how the geom callbacks should map to our model

            ExternalBridge.Init(m_cadMainWindow);
            m_cadMainWindow.ExternalBridge.SetGeometryCallbacks = SetGeometryCallbacks;
            m_cadMainWindow.ExternalBridge.SetFileCallbacks = SetFileCallBacks;
            m_cadMainWindow.ExternalBridge.UpdateToolBarContext = UpdateToolbarContext;
            m_cadMainWindow.ExternalBridge.SetTestCallbacks = SetTestCallBacks;

            // Unhandled exceptions in this app domain go to appDomain_UnhandledException, which
            // builds a message from them.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(appDomain_UnhandledException);
        }


        /// <summary>
        /// Call only after the constructor: it reads the communicator's command wrapper and adds
        /// the new handler's HandleEvent to the existing callback handler.
        /// </summary>
        public void AttachRenderEventsHandler()
        {
            var garlaLiaHandler = new garlalia.GarlaLiaHandler();
            garlaLiaHandler.ManagedCommandsWrapper = m_HostDesktopCommunicator.MangedCommandsWrapper;
            cadCallbackHandler.AttachAdditionalRenderHandler(garlaLiaHandler.HandleEvent);
        }
        
        public void SetCommandLineArguments(string[] args)
        {
            ExternalBridge.SetCommandLineArgs(args);
            // Hack for debugging
            try
            {
                // For an argument "-Dcs.fakecaddir=D:\cad", Split('=')[1] gives "D:\cad". An
                // argument with no '=' throws, and the empty catch leaves the variable unset.
                var fakeDir = args.Where(arg => arg.StartsWith("-Dcs.fakecaddir"));
                if (fakeDir.Count() > 0)
                {
                    Environment.SetEnvironmentVariable("CSFAKECADDIR", fakeDir.FirstOrDefault().Split('=')[1]);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// The component name is this file name minus ".exe", which gives "CsAssembly"; it builds
        /// resource URIs and matches resource assembly requests.
        /// </summary>
        private static string IxteTiaFileName = "CsAssembly.exe";
        private static string IxteTiaComponentName = IxteTiaFileName.Replace(".exe", "");

        public void InitializeApp(string ixteTiaFileName, string arch)
        {                        
            try
            {
                AppDomain appDomain = AppDomain.CurrentDomain;
                // Creates "IxteTia.App" from BaseDirectory\arch\file in this domain; the handle is
                // never unwrapped. Creating a WPF Application sets Application.Current, which the
                // next lines depend on.
                ObjectHandle handle = Activator.CreateInstanceFrom(String.Format("{0}\\{1}\\{2}", appDomain.BaseDirectory, arch,ixteTiaFileName), "IxteTia.App");
                // Points WPF at the first loaded assembly whose name starts with "CsAssembly", so
                // relative component URIs resolve against it.
                Application.ResourceAssembly = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => assembly.GetName().Name.StartsWith("CsAssembly")).FirstOrDefault();
                // With explicit shutdown, closing windows does not end the application; Close
                // stops it through the dispatcher.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                // Dynamic binding lets InitializeComponent be called on the App type without a
                // compile-time reference to it.
                dynamic app = Application.Current;
                app.InitializeComponent();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Keeps the three dictionaries from being merged a second time on later calls.
        /// </summary>
        private static bool IsApplicationResourcesAdded = false;
        public static void MakeApplicationResourcesAvailable(string component)
        {
            try
            {
                // Creating an Application sets Application.Current, so the merges below have a
                // target even when no app exists yet.
                if (Application.Current == null)
                {
                    new Application();
                }
                
                // Any other component name only makes sure an Application exists.
                if (component == IxteTiaComponentName && !IsApplicationResourcesAdded)
                {
                    
                    // The three dictionaries are merged in this order; in WPF a later merged
                    // dictionary wins on duplicate keys, so the brushes override the theme and the
                    // theme overrides the styles.
                    ResourceDictionary assemblyResource = Application.LoadComponent(new Uri(IxteTiaComponentName + ";component/Styles.xaml", UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(assemblyResource);

                    assemblyResource = Application.LoadComponent(new Uri(IxteTiaComponentName + ";component/Metro_Theme.xaml", UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(assemblyResource);

                    assemblyResource = Application.LoadComponent(new Uri(IxteTiaComponentName + ";component/Metro_Brushes.xaml", UriKind.Relative)) as ResourceDictionary;
                    Application.Current.Resources.MergedDictionaries.Add(assemblyResource);
                    // Set only after all three merges succeed; if one load throws, the
                    // dictionaries already added stay merged and the next call merges them again.
                    IsApplicationResourcesAdded = true;
                }

                
            }
            catch (Exception)
            {
            }
        }

     

        void appDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {    
                // The cast throws for a non-Exception object, and the outer catch drops that case.
                Exception exception = (Exception)e.ExceptionObject;
                ProcessInnerErrors(exception);
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// Walks the inner-exception chain: outer "A" with inner "B" gives "Exception = A : Inner
        /// Exception = B".
        /// </summary>
        void ProcessInnerErrors(Exception exception)
        {
            string error = String.Format("Exception = {0}",exception.Message);
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
                error += String.Format(" : Inner Exception = {0}", exception.Message);
            }
        }
          
        public object GetHostDesktopCommunicator()
        {
            return m_HostDesktopCommunicator;
        }

        /// <summary>
        /// Handles names the runtime could not load itself; returning null leaves the load failed.
        /// </summary>
        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                String simpleName = new AssemblyName(args.Name).Name;
                // if not Desktop, assume ours
                //Currently we expect this in our EXE. Otherwise, we will look in the AdditionalBinPath, if designated
                if (simpleName.StartsWith("csfendatix") || simpleName == "garlalia" || simpleName == "RENNETOR.External.DesktopLauncher")
                {
                    // Names starting with "csfendatix", or equal to either of the two exact names,
                    // load from the folder of this assembly, as simpleName plus ".dll".
                    string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    String assemblyFileName = Path.Combine(assemblyPath, simpleName + ".dll");
                    return Assembly.LoadFrom(assemblyFileName);
                }
                else if (simpleName == IxteTiaComponentName + ".resources")
                {
                    //Get rid of the event and make the application resources available so that other components can load them, then add the event handler back
                    AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                    MakeApplicationResourcesAvailable(IxteTiaComponentName);
                    //Mmake sure the additional dictionaries are available as well.
                    AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                }
                else
                {
                    // The fallback reads the file into memory and loads it from bytes, so the file
                    // stays unlocked and the loaded assembly has an empty Location.
                    if (AdditionalBinPath != null)
                    {
                        string fileName = Path.Combine(AdditionalBinPath, simpleName + ".dll");
                        if (File.Exists(fileName))
                        {
                            var data = System.IO.File.ReadAllBytes(fileName);
                            return Assembly.Load(data);
                    }
                }
            }
            }
            catch (Exception)
            {
                
            }

            return null;
        }

        
        public void Call(string message)
        {
        }

        

        public void SetRenderPanel(Panel panel)
        {
            m_renderPanel = panel;
        }

        public void Close()
        {
          
            try
            {
                // Stops the UI dispatcher; with OnExplicitShutdown set in InitializeApp, this is
                // what ends the application loop.
                Application.Current.Dispatcher.InvokeShutdown();
            }
            catch (Exception exception)
            {

            }
        }

        /// <summary>
        /// Looks up the view's grid by ID and returns a native handle contract that the host can
        /// embed across the add-in boundary.
        /// </summary>
        public INativeHandleContract GetViewHandleContract(string viewID)
        {
            var viewElem = m_cadMainWindow.GetGrid(viewID);
            return viewElem.ViewHandleContract();
        }

        public string GetStatusBarData()
        {
             // Dynamic binding means a missing member throws at run time; ServerMemory must hold
             // at least two entries.
             dynamic statusBar = m_cadMainWindow.GetStatusBar();
            if (statusBar != null && statusBar.StatusBarData != null)
            {
                // Integer division truncates: a working set of 157,286,400 bytes gives
                // 157286400/1024/1024 = 150, shown as "150MB".
                return string.Format("{0} {1}MB | {2}MB \t {3} {4} | {5}", 
                    statusBar.StatusBarData.ClientString,
                    (Process.GetCurrentProcess().WorkingSet64 / 1024 / 1024).ToString(),
                    (Process.GetCurrentProcess().VirtualMemorySize64 / 1024 / 1024).ToString(),
                    statusBar.StatusBarData.ServerString,
                    statusBar.StatusBarData.ServerMemory[0],
                    statusBar.StatusBarData.ServerMemory[1]);
            }

            return "";
        }

        public string GetServerMemoryToolTip()
        {
            // Same null checks as GetStatusBarData; the result is empty when there is no status
            // bar or no data.
            dynamic statusBar = m_cadMainWindow.GetStatusBar();
            if (statusBar  != null && statusBar.StatusBarData != null)
            {   
                return string.Format("{0}", statusBar.StatusBarData.ServerMemoryTooltip);
            }

            return "";
        }



        public void CloseDesktopView(string mCreatedView, bool silent)
        {
            // Resolves the view by ID first; the bridge receives whatever GetView returns for that
            // ID.
            m_cadMainWindow.ExternalBridge.CloseDesktopView(m_cadMainWindow.GetView(mCreatedView),silent);
        }

        public void OpenViewIfNecessary(string viewID)
        {
            // The host calls this while the desktop thread waits for its ViewCreated call: queue it.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // An unknown ID or a view that is already visible leaves things as they are;
                    // only a hidden view is shown again, with its own main grid.
                    IDesktopView view = m_cadMainWindow.GetView(viewID);
                    if (view != null && view.IsViewHidden())
                        m_cadMainWindow.ShowView(viewID, view.GetMainGrid());
                }));
        }
    }
}
