/*
 * Runs the Inventor side of starting and loading a model session. PreStartRennetor picks the
 * modeling document, ends leftover server processes, wires callback delegates and a dispatcher
 * exception handler. PostStartRennetor re-enables user input and marks the session as started.
 * PreLoadModel, PostModelLoaded, SetupCadDocument and PostNewModelSession then bind the loaded
 * model to an Inventor document; once PostModelLoaded sets CancelLoading, the last two return at
 * once. The Inventor event handlers stamp LastGeometryChange when the modeling document's geometry
 * changes, and comparing that stamp or LastModelSessionStarted with LastSynchronization decides
 * whether geometry is transferred again.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Inventor;
using Rennetor.FendaTix.AddIn.DesktopHostHandling.SessionStartHandling;
using Rennetor.InventorOneWindowAddIn.FileHandling;
using Rennetor.InventorOneWindowAddIn.Graphics;
using Rennetor.FendaTix.AddIn;
using Rennetor.FendaTix.AddIn.DesktopHostHandling;
using System.Windows.Threading;
using System.Diagnostics;
using System.Management;
using System.IO;
using Rennetor.InventorOneWindowAddIn.Common;

namespace Rennetor.InventorOneWindowAddIn
{
    #region SessionStartHandling

    internal partial class SessionStartHandling : ICadSessionStartHandling
    {
        #region Events

        /// <summary>
        /// These timestamps are static, so every instance shares them. They start at
        /// DateTime.MinValue, so comparisons such as LastGeometryChange &gt; LastSynchronization
        /// stay false until one of them is written. The event handlers in this class write
        /// LastGeometryChange.
        /// </summary>
        internal static DateTime LastGeometryChange { get; set; }
        internal static DateTime LastMappingUpdate { get; set; }
        internal static DateTime LastModelSessionStarted { get; set; }
        internal static DateTime LastSynchronization { get; set; }

        #endregion

        #region Variables

        ModelSessionStarter modelSessionStarter;

        private bool? firstTime = null;
        protected bool IsRennetorStarted { get; set; }
        protected bool IsStartingNewModelSession { get; set; }
        /// <summary>
        /// Set by PostModelLoaded when the model status check fails or a given password is
        /// rejected. While it is true, PostNewModelSession and SetupCadDocument return without
        /// doing anything.
        /// </summary>
        protected bool CancelLoading { get; set; }

        readonly Inventor.Application m_inventorApplication;
        readonly IxteTiaHandler m_ixteTiaHandler;
        readonly FileHandler m_fileHandler;
        readonly CsResources m_csResources;
        readonly RibbonHandler m_ribbonHandler;
        readonly OneWindowAddin m_oneWindowAddin;
        readonly InventorProgressHandler m_progressHandler;
        readonly CommandsHandler m_commandsHandler;
        readonly GraphicsHandler m_graphicsHandler;
        internal bool m_csTestRun = false;

        StartRennetorConfiguration startRennetorConfiguration;
        /// <summary>
        /// Set by the before-phase of a component deletion in the modeling document and read in the
        /// after-phase. It is cleared after every after-phase and on abort.
        /// </summary>
        bool isReferencedAssemblyComponentDeleted;
        /// <summary>
        /// Pairs the before and after phases of an occurrence change in the modeling document, the
        /// same way isReferencedAssemblyComponentDeleted pairs deletions.
        /// </summary>
        bool occurrenceChangeShouldTriggerSynchronization;

        #endregion Variables

        #region Constructor

        /// <summary>
        /// Stores the collaborators exactly as given and validates none of them. Later code
        /// null-checks only m_ribbonHandler and m_graphicsHandler, and only at some call sites.
        /// </summary>
        public SessionStartHandling(Inventor.Application mInventorApplication,
            IxteTiaHandler mIxteTiaHandler,
            FileHandler mFileHandler,
            CsResources mCsResources,
            GraphicsHandler mGraphicsHandler,
            RibbonHandler mRibbonHandler,
            InventorProgressHandler mProgressHandler,
            CommandsHandler mCommandsHandler,
            bool mCsTestRun,
            OneWindowAddin mOneWindowAddin)
        {
            m_inventorApplication = mInventorApplication;
            m_graphicsHandler = mGraphicsHandler;
            m_oneWindowAddin = mOneWindowAddin;
            m_csTestRun = mCsTestRun;

            m_commandsHandler = mCommandsHandler;
            m_progressHandler = mProgressHandler;

            m_ribbonHandler = mRibbonHandler;
            m_csResources = mCsResources;
            m_fileHandler = mFileHandler;
            m_ixteTiaHandler = mIxteTiaHandler;
        }

        #endregion Constructor

        #region Public Methods

        #region StartRennetor

        /// <summary>
        /// Chooses which Inventor document becomes the modeling document, then prepares the process
        /// for a session. Loading from the active CAD document takes ActiveDocument. Any other
        /// option asks the file handler for a document that matches the model-file load, and a null
        /// result keeps the previous one. SetupRennetorDoc at the end of the try block sets
        /// ModelingDocument to the active document again.
        /// </summary>
        public void PreStartRennetor(INewModelSessionSelection modelSessionSelection)
        {
            if (modelSessionSelection.LoadOption == ModelLoadOption.NewModelFromCadDoc) // Empty model
            {
                m_fileHandler.ModelingDocument = m_inventorApplication.ActiveDocument;
            }
            else
            {
                if (modelSessionSelection.LoadOption == ModelLoadOption.NewModelFromCadDoc) // Existing part or assembly
                {
                    m_fileHandler.ModelingDocument = m_inventorApplication.ActiveDocument;
                }
                else
                {
                    // The 'as' cast gives null when the selection is not a
                    // NewModelSessionSelection.
                    Document doc = m_fileHandler.GetInventorDocForMphLoad(modelSessionSelection as NewModelSessionSelection);
                    if (doc != null)
                        m_fileHandler.ModelingDocument = doc;
                }

                // Publishes the optional model file path as a process environment variable. A null
                // or empty path removes the variable instead of setting it.
                System.Environment.SetEnvironmentVariable("-Dcs.open", modelSessionSelection.OptionalMphFilePath);
            }

            try
            {
                // Leftover server processes are ended before the cache folder and callbacks are
                // set up for the new session.
                KillRennetorServers();

                // Ensures a Cache subfolder exists under the extraction folder.
                // Directory.CreateDirectory would also do nothing if the folder already exists.
                if (!Directory.Exists(Path.Combine(m_csResources.ExtractFolder, "Cache")))
                    Directory.CreateDirectory(Path.Combine(m_csResources.ExtractFolder, "Cache"));

                // Must run before the session starts so the callback slots point at this add-in's
                // methods.
                AttachBridgeDelegates(m_oneWindowAddin);
                // Removing before adding keeps repeated PreStartRennetor calls from registering
                // the handler twice. Removing a handler that was never added does nothing. The
                // dispatcher used is the one for the calling thread.
                Dispatcher.CurrentDispatcher.UnhandledException -= CurrentDispatcher_UnhandledException;
                Dispatcher.CurrentDispatcher.UnhandledException += CurrentDispatcher_UnhandledException;

                // Cleared here and set back to true in PostStartRennetor.
                EmbeddedControlsHandler.IsRennetorStarted = false;

                SetupRennetorDoc();
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the steps after the failing one in the
                // try block are skipped and the caller sees no error.
                LogHandler.LogException(ex);
            }
        }

        #region Bridge Delegates

        /// <summary>
        /// Fills the static callback slots of CsCallbackCommands with methods of the given add-in
        /// instance. Because the slots are static, the last instance attached wins.
        /// DettachBridgeDelegates clears them all again through reflection.
        /// </summary>
        internal static void AttachBridgeDelegates(OneWindowAddin oneWindowAddin)
        {
            CsCallbackCommands.SetRenderModeAction = OneWindowAddin.SetRenderMode;

            CsCallbackCommands.RepaintAction = oneWindowAddin.RedrawActiveView;

            CsCallbackCommands.ChangeSelectionFilterAction = oneWindowAddin.ChangeSelectionFilter;
            CsCallbackCommands.SetBlocked = OneWindowAddin.SetBlocked;

            CsCallbackCommands.HighlightSelectedAction = oneWindowAddin.HighLightSelected;
            CsCallbackCommands.UpdateToolGroup = oneWindowAddin.UpdateToolbars;

            CsCallbackCommands.ChangeMouseListenerAction = oneWindowAddin.ChangeMouseListener;
            CsCallbackCommands.SetToggleState = oneWindowAddin.SetToggleState;

            CsCallbackCommands.ShowGeometryInCad = oneWindowAddin.IsGeomPresentInHost;
            CsCallbackCommands.TransferGeometryToCad = oneWindowAddin.TransferGeometryToCad;

            CsCallbackCommands.OpenModelLibrary = oneWindowAddin.OpenModelLibraryModel;

            CsCallbackCommands.PromptForStorage = oneWindowAddin.PromptForStorage;
        }

        #endregion

        #region PostStartRennetor

        /// <summary>
        /// Ends the start sequence by re-enabling user interaction in Inventor and raising the
        /// started flags held here, in the commands handler and in EmbeddedControlsHandler.
        /// </summary>
        public void PostStartRennetor(INewModelSessionSelection modelSessionSelection)
        {
            try
            {
                m_inventorApplication.UserInterfaceManager.UserInteractionDisabled = false;

                IsRennetorStarted = true;
                m_commandsHandler.IsRennetorStarted = true;
                EmbeddedControlsHandler.IsRennetorStarted = true;
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
            finally
            {
                // The finally block runs even when the try block fails. The ribbon switch, the
                // progress message and the view click therefore still happen after an exception.
                if (m_ribbonHandler != null)
                {
                    m_ribbonHandler.ActivateAnalyzeEnvironment();
                }

                m_progressHandler.UpdateProgressLogMessage("RENNETOR is started");

                // A synthetic click at the centre of the active view.
                TriggerClickonGraphicsView();

                firstTime = !firstTime.HasValue;
            }
        }
        #endregion PostStartRennetor
        #endregion

        #region StartNewAnalysis
        /// <summary>
        /// Clicks the centre of the active view. Integer division floors the half size; for example
        /// Left 10 and Width 801 give x = 10 + 400 = 410.
        /// </summary>
        private void TriggerClickonGraphicsView()
        {
            int x = m_inventorApplication.ActiveView.Left + (m_inventorApplication.ActiveView.Width / 2);
            int y = m_inventorApplication.ActiveView.Top + (m_inventorApplication.ActiveView.Height / 2);
            Utils.ClickInView(m_inventorApplication.ActiveView, x, y);
        }

        /// <summary>
        /// Shows a message box and re-enables user interaction that a load had disabled.
        /// </summary>
        public void OnCancelLoadModel()
        {
            System.Windows.Forms.MessageBox.Show("Load is cancelled");
            m_inventorApplication.UserInterfaceManager.UserInteractionDisabled = false;
        }

        public void PostStartNewAnalysis()
        {
            CsCommands.TransferGeom(true);
        }

        /// <summary>
        /// The old document's change handlers are detached and its graphics cleared before
        /// ModelingDocument switches to the active document. This keeps handlers from watching a
        /// document that is no longer the modeling document. The graphics handler is then
        /// initialised for the new document.
        /// </summary>
        public void PreStartNewAnalysis()
        {
            TriggerClickonGraphicsView();

            if (m_fileHandler.ModelingDocument != null)
            {
                DetachEventHandlersForGeometryChangeMonitoring();
                m_graphicsHandler.ClearAll();
            }

            m_fileHandler.ModelingDocument = m_inventorApplication.ActiveDocument;
            m_oneWindowAddin.InitGraphicsHandler();
            m_inventorApplication.UserInterfaceManager.ShowStatusBar = true;
        }
        #endregion

        #region PostNewModelSession
        /// <summary>
        /// Prepares for a model load. It re-enables user input and detaches the previous document's
        /// handlers and graphics. It then picks the new modeling document the same way
        /// PreStartRennetor does, keeping the old one if the file handler returns null.
        /// </summary>
        public void PreLoadModel(INewModelSessionSelection modelSessionSelection){
            m_inventorApplication.UserInterfaceManager.UserInteractionDisabled = false;
            if (m_fileHandler.ModelingDocument != null)
            {
                DetachEventHandlersForGeometryChangeMonitoring();
                m_graphicsHandler.ClearAll();
            }

            if (modelSessionSelection.LoadOption == ModelLoadOption.NewModelFromCadDoc)
            {
                // Modeling to do on existing part/assembly
                m_fileHandler.ModelingDocument = m_inventorApplication.ActiveDocument;
            }
            else
            {
                Document doc = m_fileHandler.GetInventorDocForMphLoad(modelSessionSelection as NewModelSessionSelection);
                if (doc != null)
                {
                    m_fileHandler.ModelingDocument = doc;
                }
            }

            m_oneWindowAddin.InitGraphicsHandler();
        }

        /// <summary>
        /// Takes one of three paths. The first covers loading a model file with no Inventor file
        /// path, which binds the model to the open Inventor document. The second applies when a
        /// session started after the last synchronization and transfers geometry again. Otherwise
        /// it only makes sure the analyze environment is active and the scale factor is current.
        /// </summary>
        public void PostNewModelSession(INewModelSessionSelection modelSessionSelection)
        {
            if (CancelLoading) return;

            // The direct cast throws when LoadOption is Mph and the selection is not a
            // NewModelSessionSelection. A null OptionalInventorFilePath would also throw here.
            bool userLoadingInOpenInventorDoc = modelSessionSelection.LoadOption == ModelLoadOption.Mph &&
                ((NewModelSessionSelection)modelSessionSelection).OptionalInventorFilePath.Length == 0;

            // When opening an mph AND no inventor file is specified we need to connect
            // to active inventor part/assembly
            if (userLoadingInOpenInventorDoc)
            {
                // Handlers stay detached while the model geometry is converted into the modeling
                // document, and are attached again only after the conversion.
                DetachEventHandlersForGeometryChangeMonitoring();

                // If the model builder is already enabled, the binding runs now. Otherwise the
                // same steps are stored in ModelInitialized, which sets itself to null so it runs
                // at most once.
                if (m_ixteTiaHandler.ModelBuilderEnabled)
                {
                    OneWindowAddin.UpdateScaleFactor();
                    if (m_graphicsHandler != null)
                        m_graphicsHandler.SetScaleFactor(OneWindowAddin.M_CurrentScaleFactor);

                    m_fileHandler.ConvertMphGeometryToRennetorModelDoc();
                    AttachEventHandlersForGeometryChangeMonitoring();
                    m_ribbonHandler.ActivateAnalyzeEnvironment();
                    if (m_graphicsHandler != null)
                        m_graphicsHandler.ChangeVisibiltyOfGeometry(false);
                    m_inventorApplication.ActiveView.Update();
                }
                else
                {
                    m_ixteTiaHandler.ModelInitialized = () =>
                    {
                        OneWindowAddin.UpdateScaleFactor();
                        if (m_graphicsHandler != null)
                            m_graphicsHandler.SetScaleFactor(OneWindowAddin.M_CurrentScaleFactor);

                        m_fileHandler.ConvertMphGeometryToRennetorModelDoc();
                        AttachEventHandlersForGeometryChangeMonitoring();
                        m_ixteTiaHandler.ModelInitialized = null;
                        m_ribbonHandler.ActivateAnalyzeEnvironment();
                        if (m_graphicsHandler != null)
                            m_graphicsHandler.ChangeVisibiltyOfGeometry(false);
                        m_inventorApplication.ActiveView.Update();
                    };
                }
            }
            else if (LastModelSessionStarted > LastSynchronization)
            {
                // Runs once, when the model reports it is initialised. It activates the analyze
                // environment and refreshes the scale factor after the geometry transfer started
                // just below.
                m_ixteTiaHandler.ModelInitialized = () => // When there is a change in the Inventor File
                {
                    m_ribbonHandler.ActivateAnalyzeEnvironment();
                    m_ixteTiaHandler.ModelInitialized = null;

                    OneWindowAddin.UpdateScaleFactor();
                    if (m_graphicsHandler != null)
                        m_graphicsHandler.SetScaleFactor(OneWindowAddin.M_CurrentScaleFactor);
                };

                CsCommands.TransferGeom(true);
            }
            else
            {
                // The environment is activated only if it is not already active.
                if (!m_ribbonHandler.IsAnalyzeEnvironmentActive())
                {
                    m_ribbonHandler.ActivateAnalyzeEnvironment();
                }

                OneWindowAddin.UpdateScaleFactor();
                if (m_graphicsHandler != null)
                    m_graphicsHandler.SetScaleFactor(OneWindowAddin.M_CurrentScaleFactor);
            }
        }

        #endregion PostNewModelSession

        #region PostLoadModel (connecting?)

        /// <summary>
        /// Checks the loaded model and cancels the load if needed. A false status sets
        /// CancelLoading. An exception sets CancelLoading, with a wrong-password message, only when
        /// a non-blank password was supplied. With no password the exception is swallowed and
        /// loading carries on.
        /// </summary>
        public void PostModelLoaded(INewModelSessionSelection modelSessionSelection)
        {
            m_oneWindowAddin.InitGraphicsHandler();
            try
            {
                bool status = CsCommands.GetModelStatus.Invoke(modelSessionSelection.OptionalMphFilePath);
                if (!status)
                {
                    CancelLoading = true;
                }
            }
            catch // unable to decrypt
            {
                if (!string.IsNullOrWhiteSpace(modelSessionSelection.OptionalMphPassword))
                {
                    System.Windows.Forms.MessageBox.Show(CsResources.LocalizeError("Wrong_password"));
                    CancelLoading = true;
                }
            }

            // A model file loaded without an Inventor file starts with the dirty flag cleared.
            if (modelSessionSelection.LoadOption == ModelLoadOption.Mph &&
                ((NewModelSessionSelection)modelSessionSelection).OptionalInventorFilePath.Length == 0)
            {
                CsCommands.SetDirty.Invoke(false);
            }

            if (WindowsHandling.DialogsNeedToBeHandledInDefaultDomain)
            {
                WindowsHandling.CloseAllDialogs();
            }
        }
        #endregion PostLoadModel

        #region PostNewModelSession
        /// <summary>
        /// Hands the model file path to the file handler, with null turned into an empty string,
        /// then starts watching for geometry changes.
        /// </summary>
        public void SetupCadDocument(INewModelSessionSelection modelSessionSelection)
        {
            if (CancelLoading) return;

            m_fileHandler.SetNewModel(modelSessionSelection.OptionalMphFilePath ?? "");

            AttachEventHandlersForGeometryChangeMonitoring();
        }
        #endregion

        /// <summary>
        /// Kill all RENNETOR Multiphysics servers from LiveLink for Inventor
        /// </summary>
        internal static void KillRennetorServers()
        {
            try
            {
                // Only processes with this exact name are considered. For each one, WMI is asked
                // for the Win32_Process entry with the same id.
                var processes = Process.GetProcessesByName("comsolmphserver");

                foreach (var process in processes)
                {
                    // Only kill servers launched from LiveLink for Inventor
                    bool launchedFromLiveLink = false;
                    try
                    {
                        // A failing query for one process is swallowed, and that process is left
                        // running while the loop goes on to the next.
                        using (var processIdQuery = new ManagementObjectSearcher("Select * from Win32_Process where ProcessID = " + process.Id))
                        using (var processIdQueryCollection = processIdQuery.Get())
                        {

                        foreach (ManagementObject processDetails in processIdQueryCollection)
                        {
                            var properties = processDetails.Properties;

                            // CommandLine can be null, for example when it cannot be read. Such
                            // processes are not killed. Only command lines that contain the marker
                            // string count as a match.
                            if (properties["CommandLine"].Value != null)
                            {
                                if (properties["CommandLine"].Value.ToString().Contains("-Dcs.gui=llinv"))
                                {
                                    launchedFromLiveLink = true;
                                }
                            }
                        }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (launchedFromLiveLink)
                    {
                        // An exception thrown by Kill reaches the outer catch, which ends the loop
                        // for any remaining processes.
                        process.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion Public Methods

        #region Private Methods

        private void SetupRennetorDoc()
        {
            m_fileHandler.ModelingDocument = m_inventorApplication.ActiveDocument;
        }

        /// <summary>
        /// Logs the exception and marks it handled, so the dispatcher keeps running instead of
        /// ending the thread's message loop.
        /// </summary>
        static void CurrentDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Trace.WriteLine("In CurrentDispatcher_UnhandledException");
           
            LogHandler.LogException(e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// Sets every property that Type.GetProperties returns on CsCallbackCommands to null, using
        /// a null target as static properties require. An exception stops the loop, leaving the
        /// remaining properties set, and is logged.
        /// </summary>
        internal static void DettachBridgeDelegates()
        {
            try
            {
                PropertyInfo[] properties = typeof(CsCallbackCommands).GetProperties();
                foreach (PropertyInfo propertyInfo in properties)
                {
                    propertyInfo.SetValue(null, null, null);
                }
            }
            catch (Exception ex)
            {
                LogHandler.LogException(ex);
            }
        }
        #endregion Private Methods

        /// <summary>
        /// Stamps LastGeometryChange when a component occurrence is deleted from the modeling
        /// document. The before-phase records that an occurrence of that document is being deleted,
        /// and the matching after-phase turns that into the timestamp. Deletions of other entities,
        /// or in other documents, do not set the flag.
        /// </summary>
        private void AssemblyEvents_OnDelete(_Document DocumentObject, object Entity, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode)
        {
            HandlingCode = HandlingCodeEnum.kEventNotHandled;

            if (BeforeOrAfter == EventTimingEnum.kBefore)
            {
                if (Entity is ComponentOccurrence)
                {
                    if (DocumentObject.Equals(m_fileHandler.ModelingDocument))
                    {
                        isReferencedAssemblyComponentDeleted = true;
                    }
                }
            }

            if (BeforeOrAfter == EventTimingEnum.kAfter)
            {
                if (DocumentObject.Equals(m_fileHandler.ModelingDocument))
                {
                    if (BeforeOrAfter == EventTimingEnum.kAfter)
                    {
                        if (isReferencedAssemblyComponentDeleted)
                        {
                            LastGeometryChange = DateTime.Now;
                        }
                    }
                }
                // Cleared after every after-phase, even for other documents, so a stale flag
                // cannot carry over to a later deletion.
                isReferencedAssemblyComponentDeleted = false;
            }

            if (BeforeOrAfter == EventTimingEnum.kAbort)
            {
                isReferencedAssemblyComponentDeleted = false;
            }
        }

        /// <summary>
        /// Reacts to changes in any document, not just the modeling document. It stamps
        /// LastGeometryChange when a shape edit, reference change or update-with-references
        /// finishes in a document that the modeling document references. Changes made while the
        /// graphics handler is updating geometry visibility are ignored.
        /// </summary>
        private void ApplicationEvents_OnDocumentChange(_Document DocumentObject, EventTimingEnum BeforeOrAfter, CommandTypesEnum ReasonsForChange, NameValueMap Context, out HandlingCodeEnum HandlingCode)
        {
            HandlingCode = HandlingCodeEnum.kEventNotHandled;

            if (BeforeOrAfter == EventTimingEnum.kAfter)
            {
                if (!m_graphicsHandler.IsUpdatingGeometryVisibility)
                {
                    // Each test masks one flag out of the combined reasons. For example, reasons
                    // with both the shape-edit bit and an unrelated bit still pass the first test.
                    if (((ReasonsForChange & CommandTypesEnum.kShapeEditCmdType) == CommandTypesEnum.kShapeEditCmdType) ||
                        ((ReasonsForChange & CommandTypesEnum.kReferencesChangeCmdType) == CommandTypesEnum.kReferencesChangeCmdType) ||
                        ((ReasonsForChange & CommandTypesEnum.kUpdateWithReferencesCmdType) == CommandTypesEnum.kUpdateWithReferencesCmdType))
                    {
                        bool match = false;
                        // Looks through the documents that reference the changed document. The
                        // loop does not stop early; one match is enough.
                        foreach (Document document in (((Document)DocumentObject).ReferencingDocuments))
                        {
                            if (m_fileHandler.ModelingDocument.Equals(document))
                            {
                                match = true;
                            }
                        }
                        if (match)
                        {
                            LastGeometryChange = DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adding an occurrence to the modeling document counts as a geometry change once the add
        /// has finished.
        /// </summary>
        private void AssemblyEvents_OnNewOccurrence(_AssemblyDocument DocumentObject, ComponentOccurrence Occurrence, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode)
        {
            HandlingCode = HandlingCodeEnum.kEventNotHandled;
            if (DocumentObject.Equals(m_fileHandler.ModelingDocument))
            {
                if (BeforeOrAfter == EventTimingEnum.kAfter)
                {
                    LastGeometryChange = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Document-level change handler for the modeling document. It uses the same reason mask as
        /// ApplicationEvents_OnDocumentChange but has no document to compare.
        /// </summary>
        public void RennetorModelDocDocumentEvents_OnChange(CommandTypesEnum ReasonsForChange, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode)
        {
            if (!m_graphicsHandler.IsUpdatingGeometryVisibility)
            {
                if (((ReasonsForChange & CommandTypesEnum.kShapeEditCmdType) == CommandTypesEnum.kShapeEditCmdType) ||
                    ((ReasonsForChange & CommandTypesEnum.kReferencesChangeCmdType) == CommandTypesEnum.kReferencesChangeCmdType) ||
                    ((ReasonsForChange & CommandTypesEnum.kUpdateWithReferencesCmdType) == CommandTypesEnum.kUpdateWithReferencesCmdType))
                {
                    if (BeforeOrAfter == EventTimingEnum.kAfter)
                    {
                        LastGeometryChange = DateTime.Now;
                    }
                }
            }

            HandlingCode = HandlingCodeEnum.kEventNotHandled;
        }

        /// <summary>
        /// Counts a change to an occurrence of the modeling document only if its before-phase was
        /// seen, and ignores changes made while geometry visibility is being updated.
        /// </summary>
        private void AssemblyEvents_OnOccurrenceChange(_AssemblyDocument documentobject, ComponentOccurrence occurrence, EventTimingEnum beforeorafter, NameValueMap context, out HandlingCodeEnum handlingcode)
        {
            handlingcode = HandlingCodeEnum.kEventNotHandled;

            if (!m_graphicsHandler.IsUpdatingGeometryVisibility)
            {
                if (documentobject.Equals(m_fileHandler.ModelingDocument))
                {
                    if (beforeorafter == EventTimingEnum.kBefore)
                    {
                        occurrenceChangeShouldTriggerSynchronization = true;
                    }
                    if (beforeorafter == EventTimingEnum.kAfter)
                    {
                        if (occurrenceChangeShouldTriggerSynchronization)
                        {
                            LastGeometryChange = DateTime.Now;
                        }
                        occurrenceChangeShouldTriggerSynchronization = false;
                    }
                }
            }
            // Abort resets the pending flag whatever the document or visibility state, so an
            // aborted change cannot trigger a later timestamp.
            if (beforeorafter == EventTimingEnum.kAbort)
            {
                occurrenceChangeShouldTriggerSynchronization = false;
            }
        }

        /// <summary>
        /// Keeps the ribbon and graphics in step with the analyze environment. Before activation it
        /// switches both to Analyze, and after termination back to Other. After activation it may
        /// start a geometry transfer.
        /// </summary>
        internal void UserInterfaceEvents_OnEnvironmentChange(Inventor.Environment Environment, EnvironmentStateEnum EnvironmentState, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode)
        {
            HandlingCode = HandlingCodeEnum.kEventNotHandled;
            if (Environment.InternalName.Equals(RibbonHandler.RennetorMultiphysicsAnalyzeEnvironmentInternalName))
            {
                if ((EnvironmentState == EnvironmentStateEnum.kActivateEnvironmentState) && (BeforeOrAfter == EventTimingEnum.kBefore))
                {
                    if (m_ribbonHandler != null)
                    {
                        m_ribbonHandler.UpdateGuiEnvironment(CurrentEnvironment.Analyze);
                    }
                    if (m_graphicsHandler != null)
                    {
                        m_graphicsHandler.SetEnvironment(CurrentEnvironment.Analyze);
                    }
                }

                if ((EnvironmentState == EnvironmentStateEnum.kActivateEnvironmentState) && (BeforeOrAfter == EventTimingEnum.kAfter))
                {
                    // Changed selections or a geometry change newer than the last synchronization
                    // both call for a transfer. The selection change is acknowledged even if no
                    // transfer follows.
                    bool match = false;
                    if (m_graphicsHandler.LiveLinkAutomationHandler != null)
                    {
                        if (m_graphicsHandler.LiveLinkAutomationHandler.IsSelectionsChanged())
                        {
                            match = true;
                            m_graphicsHandler.LiveLinkAutomationHandler.SelectionChangedReceived();
                        }
                    }
                    // For example, a geometry change at 10:05 after a synchronization at 10:00
                    // sets match.
                    if (LastGeometryChange > LastSynchronization)
                    {
                        match = true; ;
                    }

                    if (match)
                    {
                        // A transfer also requires the model builder to be enabled and at least
                        // one hidden body to be recorded.
                        if (m_ixteTiaHandler.ModelBuilderEnabled)
                        {
                            if (m_graphicsHandler.OneWindowHiddenBodies != null)
                            {
                                if (m_graphicsHandler.OneWindowHiddenBodies.Count > 0)
                                {
                                    CsCommands.TransferGeom(true);
                                }
                            }
                        }
                    }
                }


                if ((EnvironmentState == EnvironmentStateEnum.kTerminateEnvironmentState) && (BeforeOrAfter == EventTimingEnum.kAfter))
                {
                    if (m_ribbonHandler != null)
                    {
                        m_ribbonHandler.UpdateGuiEnvironment(CurrentEnvironment.Other);
                    }
                    if (m_graphicsHandler != null)
                    {
                        m_graphicsHandler.SetEnvironment(CurrentEnvironment.Other);
                    }
                }
            }

            // After the part, assembly or analyze environment is activated or suspended, the part
            // and assembly ribbons are refreshed.
            if ((Environment.InternalName.CompareTo(RibbonHandler.PartEnvironmentInternalName) == 0) ||
                (Environment.InternalName.CompareTo(RibbonHandler.AssemblyEnvironmentInternalName) == 0) ||
                (Environment.InternalName.CompareTo(RibbonHandler.RennetorMultiphysicsAnalyzeEnvironmentInternalName) == 0))
            {
                if ((EnvironmentState == EnvironmentStateEnum.kActivateEnvironmentState) ||
                    (EnvironmentState == EnvironmentStateEnum.kSuspendEnvironmentState))
                {
                    if (BeforeOrAfter == EventTimingEnum.kAfter)
                    {
                        if (m_ribbonHandler != null)
                        {
                            m_ribbonHandler.UpdatePartAndAssemblyRibbons();
                        }
                    }
                }
            }
        }
    }

    #endregion SessionStartHandling
}
