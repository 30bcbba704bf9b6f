/*
 * Couples the running Inventor application to a simulation desktop session. The constructor sets
 * up logging. NewModelSession builds the desktop handler, graphics handler, LiveLink automation
 * handler and SessionStartHandling on its first call and reuses them afterwards. The internal
 * methods are the calls that move geometry ids, toolbars, selection and redraws between the two
 * sides. Calls that touch controls are marshalled to the thread of OptionalViewsTabControl. The
 * static fields ImportFinalizedGeometry and M_CurrentScaleFactor carry state between the
 * geometry-transfer and selection paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling;
using Rennetor.FendaTix.AddIn.Test;
using Rennetor.InventorOneWindowAddIn.Common;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Rennetor.InventorOneWindowAddIn.Graphics;
using Rennetor.InventorOneWindowAddIn.Properties;
using Inventor;
using Application = Inventor.Application;
using CommandsHandler = Rennetor.InventorOneWindowAddIn.CommandsHandler;
using Environment = System.Environment;
using File = System.IO.File;

namespace Rennetor.InventorOneWindowAddIn
{
    internal partial class OneWindowAddin : AutomationInterface
    {

        #region Fields

        private const string m_clientId = "9d2689b8-6b41-4dca-8acb-cda3c83275b9";

        private Application m_inventorApplication;

        internal FileUIEvents m_FileUIEvents;
        public ApplicationEvents m_ApplicationEvents;
        private UserInterfaceEvents m_userInterfaceEvents;
        private CsResources m_csResources;


        internal RibbonHandler m_ribbonHandler;
        private EmbeddedControlsHandler m_embeddedControlsHandler;
        private Rennetor.InventorOneWindowAddIn.CommandsHandler m_commandsHandler;
        private SelectionHandler m_selectionHandler;
        private GraphicsHandler m_graphicsHandler;
        private InventorProgressHandler m_progressHandler;
        internal FileHandler m_fileHandler;

        private IxteTiaHandler m_ixteTiaHandler;

        private FendaTix.AddIn.UserControls.LogControl m_logControl;
        private bool m_csTestRun;
        private InventorTestRunner m_testRunner;
        /// <summary>
        /// Null until the first NewModelSession call. While it is null, the session handlers have
        /// not been built; once it is set, later calls skip construction.
        /// </summary>
        private SessionStartHandling sessionStartHandling;
        /// <summary>
        /// Intended for testing purposes only.
        /// </summary>
        private readonly string m_serverId;
        /// <summary>
        /// When true, TransferGeometryToCad imports the geometry file and then clears the flag, and
        /// IsGeomPresentInHost checks the id. While false, IsGeomPresentInHost returns true.
        /// </summary>
        internal static bool ImportFinalizedGeometry;
        /// <summary>
        /// Passed to AttachPickEvents. It starts at 100 and is recomputed by UpdateScaleFactor.
        /// </summary>
        static internal double M_CurrentScaleFactor = 100;

        #endregion

        /// <summary>
        /// Creates a new addin. If the <b>serverId</b> parameter is <c>null</c> the server ID will be set up by LiveLink.
        /// </summary>
        /// <param name="serverId">Intended for testing purposes only.</param>
        public OneWindowAddin(string serverId)
        {
            // Used only when NewModelSession creates the LiveLinkAutomationHandler.
            m_serverId = serverId;
            SetupLogHandler();
        }

        Addin m_addin = new Addin(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        ResourceUnpacker resourceUnpacker = new ResourceUnpacker(Addin.ProductName, CsPaths.CsSettingsFolder, false);
        LiveLinkAutomationHandler liveLinkAutomationHandler;

        /// <summary>
        /// Turns on debug logging, then looks next to the assembly for an ini file, choosing the
        /// debug or normal name with Addin.GetDebugRegistrySetting. If the file holds the owlogfile
        /// option, the path read from it is added as a log file. The finally block runs even after
        /// a failure: it adds the fixed temp log when that folder exists and always writes the
        /// setup line.
        /// </summary>
        private static void SetupLogHandler()
        {
            try
            {
                LogHandler.LogToDebug = true;
                string thisAssemblyLoc = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (thisAssemblyLoc != null)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(thisAssemblyLoc);
                    FileInfo[] iniFile = null;
                    iniFile = dirInfo.GetFiles(Addin.GetDebugRegistrySetting() ? "rennetoraddindebug.ini" : "rennetoraddin.ini");
                    if (iniFile.Length > 0)
                    {
                        string[] iniFileContent = File.ReadAllLines(iniFile[0].FullName);
                        if (iniFileContent.Any(l => l.StartsWith("-Dcs.owlogfile")))
                        {
                            // Takes the first line starting with the option and keeps the text
                            // between its first and second '='. For a line option=C:\logs\ow.log,
                            // the path is C:\logs\ow.log. Any exception here is caught below and
                            // only traced.
                            string logPath = (from l in iniFileContent where l.StartsWith("-Dcs.owlogfile") select l).FirstOrDefault().Split(new[] { '=' })[1];
                            // The log file is added only if its folder already exists; the file
                            // itself need not exist yet.
                            if (logPath != null && Directory.Exists(Path.GetDirectoryName(logPath)))
                            {
                                LogHandler.AddLogOutputFiles(new FileInfo(logPath));
                                LogHandler.LogToFiles = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
            finally
            {
                //If only directory exist we only have one log file that is used
                if (Directory.Exists(@"C:\RennetorTemp"))
                {
                    LogHandler.AddLogOutputFiles(new FileInfo(@"C:\RennetorTemp\InventorOneWindow.log"));
                    LogHandler.LogToFiles = true;
                }
                LogHandler.Log("LogHandler is setup (" + DateTime.Now.ToLocalTime() + "):");
            }
        }

        #region ApplicationEventHandling

        /// <summary>
        /// After the ready event it runs StartTest and reports the event handled. The before-timing
        /// is passed on unhandled.
        /// </summary>
        private void ApplicationEvents_OnReady(EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode)
        {
            if (BeforeOrAfter == EventTimingEnum.kAfter)
            {
                StartTest();
                HandlingCode = HandlingCodeEnum.kEventHandled;
            }
            else
            {
                HandlingCode = HandlingCodeEnum.kEventNotHandled;
            }
        }

        /// <summary>
        /// Sets up the test runner, then creates a part holding a solid sphere of radius 10 at the
        /// origin. It starts a session with an empty model and closes the part afterwards.
        /// </summary>
        private void StartTest()
        {
            CreateInventorTestRunner();

            //just create a new session with empty model loading, then 
            var selection = new NewModelSessionSelection(ModelLoadOption.NewModelFromCadDoc, "", "", "");

            // Add a new part document. 
            PartDocument part = (PartDocument) m_inventorApplication.Documents.Add(DocumentTypeEnum.kPartDocumentObject);

            // Create a solid sphere. 
            SurfaceBody surfaceBody = m_inventorApplication.TransientBRep.CreateSolidSphere(m_inventorApplication.TransientGeometry.CreatePoint(0, 0, 0), 10);

            // Add the surface body to the part. 
            part.ComponentDefinition.Features.NonParametricBaseFeatures.Add(surfaceBody);

            NewModelSession(selection);

            // Close(true) closes the part without saving it.
            part.Close(true);
        }



        #endregion

        /// <summary>
        /// Marks a test run and passes the flag to an existing SessionStartHandling; a later one
        /// receives it through its constructor. The runner is created only once and is registered
        /// with both this addin and TestCommandHandler.
        /// </summary>
        internal void CreateInventorTestRunner()
        {
            m_csTestRun = true;

            if (sessionStartHandling != null)
            {
                sessionStartHandling.m_csTestRun = true;
            }

            if (m_testRunner == null)
            {
                m_testRunner = new InventorTestRunner(m_inventorApplication, m_commandsHandler, m_embeddedControlsHandler);
            }

            InventorAddinTestRunner = m_testRunner;
            TestCommandHandler.CADTestRunner = m_testRunner;
        }

        internal InventorTestRunner InventorAddinTestRunner
        {
            get { return m_testRunner; }
            // The value must not be null, because the setter writes ParentInvAddin on it.
            set
            {
                m_testRunner = value;
                m_testRunner.ParentInvAddin = this;
            }
        }

        /// <summary>
        /// The first call builds everything in order: desktop handler, control handle, graphics
        /// handler on the UI thread, LiveLink automation, dockable windows, and last
        /// SessionStartHandling, which receives all of them. Later calls only forward the
        /// selection.
        /// </summary>
        private void NewModelSession(INewModelSessionSelection modelSessionSelection)
        {
            if (sessionStartHandling == null)
            {
                m_ixteTiaHandler = new IxteTiaHandler(m_inventorApplication) { EmbeddedControlsHandler = m_embeddedControlsHandler, SynchronizationControl = m_embeddedControlsHandler.OptionalViewsTabControl };

                // Control.Invoke needs a window handle, so the control is created first when it
                // has none.
                if (!m_embeddedControlsHandler.OptionalViewsTabControl.IsHandleCreated)
                {
                    m_embeddedControlsHandler.OptionalViewsTabControl.CreateControl();
                }

                // Invoke blocks until InitGraphicsHandler finishes on the control's thread, so
                // m_graphicsHandler is set before the next lines read it.
                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(new MethodInvoker(InitGraphicsHandler));
                // Removes leading 'v' characters from Addin.VersionName and inserts a dot after
                // the first character, so "v62" becomes "6.2".
                liveLinkAutomationHandler = new LiveLinkAutomationHandler(m_inventorApplication, Addin.VersionName.TrimStart('v').Insert(1, "."), m_serverId);
                m_graphicsHandler.LiveLinkAutomationHandler = liveLinkAutomationHandler;
                m_embeddedControlsHandler.CreateDockableWindows();
                sessionStartHandling = new SessionStartHandling(m_inventorApplication, m_ixteTiaHandler, m_fileHandler, m_csResources, m_graphicsHandler, m_ribbonHandler, m_progressHandler, m_commandsHandler, m_csTestRun, this);
            }

            sessionStartHandling.NewModelSession(modelSessionSelection);
        }

        #region Interface implementation



        internal void OpenModelLibraryModel(string mphModelFile)
        {
            FileHandler.OpenMphFile(mphModelFile, false, true);
        }

        internal string PromptForStorage(string args)
        {
            return "";
        }

        /// <summary>
        /// Only when ImportFinalizedGeometry is set does it load the geometry file into a temporary
        /// part and transfer it into the modeling document under geomId. It then closes the
        /// temporary part and clears the flag, so the next call only updates the id. In the analyze
        /// environment, the geometry is then hidden. The id is always recorded.
        /// </summary>
        internal void TransferGeometryToCad(string geomtryFile, string geomId)
        {
            if (ImportFinalizedGeometry)
            {
                object originalInventorPartDocument = FileHandler.CreatePartDocument(m_inventorApplication, geomtryFile);
                PartDocument ipart = originalInventorPartDocument as PartDocument;

                if (ipart == null) { LogHandler.Log("Failed to import geometry."); }
                else
                {
                    FileHandler.TransferGeometryToPartDocument(m_inventorApplication, ipart, m_fileHandler.ModelingDocument as PartDocument, geomId, true);
                    ipart.Close(true);
                }

                ImportFinalizedGeometry = false;
                if (m_ribbonHandler.IsAnalyzeEnvironmentActive())
                {
                    m_graphicsHandler.ChangeVisibiltyOfGeometry(false);
                }

            }
            UpdateGeomId(geomId);


        }

        /// <summary>
        /// long.Parse throws for non-numeric or out-of-range ids, and nothing here catches that.
        /// </summary>
        private void UpdateGeomId(string geomId)
        {
            m_selectionHandler.CurrentGeomId = long.Parse(geomId);
        }

        private string GetExternalResourceString(string[] args)
        {
            //Args[1] contains external resource id
            return args[1];
        }

        /// <summary>
        /// Every call stamps the last synchronization time. It returns true when no import is
        /// pending, or when a modeling document exists and the id matches. For example, with a
        /// pending import and CurrentGeomId 42, "42" gives true and "43" gives false. Any
        /// exception, such as an unparseable id, is logged and treated as present.
        /// </summary>
        internal bool IsGeomPresentInHost(string geomId)
        {
            try
            {
                SessionStartHandling.LastSynchronization = DateTime.Now;
                LogHandler.Log("SessionStartHandling.LastSynchronization updated to = " + SessionStartHandling.LastSynchronization.ToLongTimeString());
                if (ImportFinalizedGeometry == false)
                {
                    return true;
                }
                if (m_fileHandler.ModelingDocument != null && (m_selectionHandler != null && ((long.Parse(geomId) == m_selectionHandler.CurrentGeomId))))
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                LogHandler.LogException(e);
                return true;
            }

        }

        internal void UpdateToolbars(string toolbar)
        {
            ModelOperationContext modelOperationContext = Utils.ParseModelOperationContext(toolbar);

            if (m_ribbonHandler != null)
            {
                m_ribbonHandler.UpdateRibbon(modelOperationContext);
            }

        }

        /// <summary>
        /// Exceptions are swallowed, so a failed toggle leaves the button as it was and writes no
        /// log entry.
        /// </summary>
        internal void SetToggleState(string commandButton, bool state)
        {
            try
            {
                if (m_ribbonHandler != null)
                {
                    m_ribbonHandler.SetToggleState(commandButton, state);
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Only "addlistener", in any letter case, attaches pick events with the current scale
        /// factor; any other value detaches them. A null action throws inside the try and is
        /// ignored.
        /// </summary>
        internal void ChangeMouseListener(string mouseAction)
        {
            try
            {
                if (m_selectionHandler != null)
                {
                    if (mouseAction.ToLower().CompareTo("addlistener") == 0)
                    {
                        m_selectionHandler.AttachPickEvents(M_CurrentScaleFactor);
                    }
                    else
                    {
                        m_selectionHandler.DetachPickEvents();
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Highlighting must run on the control's UI thread. Calls from other threads are
        /// marshalled with a blocking Invoke, and calls already on that thread go straight through.
        /// </summary>
        internal void HighLightSelected(int type, int[] partIds, bool flag, int changedDomain, bool clearAll)
        {
            if (m_embeddedControlsHandler.OptionalViewsTabControl.InvokeRequired)
            {
                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(
                    new MethodInvoker(
                        delegate
                        {
                            m_selectionHandler.HighlightSelected(type, partIds, flag,
                                changedDomain, clearAll);
                        }));
            }
            else
            {
                m_selectionHandler.HighlightSelected(type, partIds, flag, changedDomain, clearAll);
            }
        }

        internal static void SetBlocked(bool blocked) { }

        internal void ChangeSelectionFilter(int selectionFilter)
        {
            if (m_embeddedControlsHandler.OptionalViewsTabControl.InvokeRequired)
            {
                m_embeddedControlsHandler.OptionalViewsTabControl.Invoke(
                    new MethodInvoker(
                        delegate { m_selectionHandler.ChangeSelectionFilter(selectionFilter); }));
            }
            else
            {
                m_selectionHandler.ChangeSelectionFilter(selectionFilter);
            }
        }

        /// <summary>
        /// Redraws only while the analyze environment is active and a graphics handler exists.
        /// </summary>
        internal void RedrawActiveView()
        {
            if (!m_ribbonHandler.IsAnalyzeEnvironmentActive()) return;
            if (m_graphicsHandler != null)
            {
                m_graphicsHandler.RedrawActiveView();
            }
        }

        internal static void SetRenderMode(int renderMode) { }

        #endregion

        /// <summary>
        /// Creates the graphics handler once and wires it to the file handler's callbacks, to the
        /// control used for invoking, and to the selection handler's reattach event, so
        /// m_selectionHandler must already be set. Every call, including later ones, resets the
        /// handler to the current modeling document and hands it to the selection handler.
        /// </summary>
        internal void InitGraphicsHandler()
        {
            if (m_graphicsHandler == null)
            {
                m_graphicsHandler = new GraphicsHandler(m_inventorApplication, m_clientId, m_csResources, m_selectionHandler);
                m_fileHandler.ChangeGeometryVisibilityAction = m_graphicsHandler.ChangeVisibiltyOfGeometry;
                // A lambda is used, so the file handler reads the render mode at the time of each
                // call.
                m_fileHandler.GetCurrentRenderModeAction = () => m_graphicsHandler.m_currentRenderMode;
                m_graphicsHandler.ControlForInvoking = m_embeddedControlsHandler.OptionalViewsTabControl;
                m_graphicsHandler.ReattachPostInteraction += m_selectionHandler.ReattachInteractionEvent;
            }
            m_graphicsHandler.ResetGraphicsHandler(new TargetModellingDocument(m_fileHandler));
            if (m_selectionHandler != null)
            {
                m_selectionHandler.GraphicsHandler = m_graphicsHandler;
            }
        }

        /// <summary>
        /// Parses the length unit value as an invariant-culture number and sets the factor to 100
        /// times it, so 2.54 gives 254. Unparseable text or any exception resets the factor to 100.
        /// </summary>
        public static void UpdateScaleFactor()
        {
            try
            {
                var lengthUnit = CsCommands.GetLengthUnitValue();
                var scaleToCm = 1.0;
                if (double.TryParse(lengthUnit, NumberStyles.Float, CultureInfo.InvariantCulture, out scaleToCm))
                {
                    M_CurrentScaleFactor = 100 * scaleToCm;
                }
                else
                {
                    M_CurrentScaleFactor = 100;
                }
            }
            catch (Exception)
            {
                M_CurrentScaleFactor = 100;
            }
        }



        public void ModelIsBeingExportedByLiveLink(bool preExport)
        {
            m_graphicsHandler.ChangeVisibiltyOfGeometry(preExport);
        }

        [Obsolete]
        private void ReadTextParasolid(string fullFileName)
        {
            //get text from file and collect the version numbers
            string textParasolid = File.ReadAllText(fullFileName);
            Regex versionRegEx = new Regex(@"RENNETOR[ \t\r\n\v\f](\d+)[ \t\r\n\v\f]([-]1|\d+)");
            var versionMatches = versionRegEx.Matches(textParasolid);
            List<string> versions = new List<string>();
            foreach (Match versionMatch in versionMatches)
            {
                versions.Add(versionMatch.Groups[1].Value);
            }
        }
    }
}
