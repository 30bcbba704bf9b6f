/*
 * Tracks AutoCAD's document and session state for the live link and turns AutoCAD events into
 * state flags, log entries and two outward events. MEF fills the imports and then calls
 * OnImportsSatisfied, which builds the session and data bag, subscribes to application,
 * document-manager, editor and operation events, and sets a one-time initializing flag. The first
 * quiescent moment with a document open marks the session ready. After that, activation,
 * deactivation and destruction move the current-document flags and the editor quiescent handlers
 * from document to document. With test automation present, closing the last document opens a blank
 * one unless AutoCAD is quitting.
 */
namespace Rennetor.LiveLink.AutoCAD.Dwg
{
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Runtime;
    using Rennetor.LiveLink.AutoCAD.Common;
    using Rennetor.LiveLink.AutoCAD.Dwg;
    using Rennetor.LiveLink.AutoCAD.Enums;
    using Rennetor.LiveLink.AutoCAD.Interfaces;
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Windows.Forms;
    using Document = Autodesk.AutoCAD.ApplicationServices.Document;
    using DocumentCollection = Autodesk.AutoCAD.ApplicationServices.DocumentCollection;

    [PartMetadata("RennetorVersion", "5.0")]
    public class AutocadStateManager : IStateManager, IPartImportsSatisfiedNotification
    {
        #region // member variables

        /// <summary>
        /// Holds the last operation result; created in InitializeSession and recreated in
        /// LastOperationUpdated if it is null.
        /// </summary>
        private IDataBag _DataBag;
        /// <summary>
        /// Session flags shared by every handler; null until InitializeSession runs, so the
        /// properties that read it need OnImportsSatisfied to have run first.
        /// </summary>
        private ISessionState _Session;
        /// <summary>
        /// Written only by CheckTheme; true when COLORTHEME reads 0.
        /// </summary>
        private bool _IsDarkTheme;
        [Import]
        public IDwgOperations _DwgOperations;

        public IAutoCadCommands _Commands;
        /// <summary>
        /// Optional import that stays null when no test automation part is exported, which turns
        /// off the zero-document guard and the test command handlers.
        /// </summary>
        [Import(AllowDefault = true)]
        public ITestAutomation _TestCommands;
        /// <summary>
        /// True from OnImportsSatisfied until the first quiescent state seen with at least one open
        /// document.
        /// </summary>
        private bool _Intializing;
        [Import]
        private IResource _ErrorResources;
        /// <summary>
        /// Written directly in InitializeSession and OnDocumentBecameCurrent, which bypasses the
        /// DocumentCount setter and so leaves the session flags untouched.
        /// </summary>
        private uint _DocumentCount;

        #endregion // member variables

        private IOperationsLog _OperationsLog = OperationsLog.Instance;

        public AutocadStateManager()
        {
            _OperationsLog.AddToLog("StateManager constructor");
        }

        public bool StopZeroDocuments { get; set; }

        /// <summary>
        /// Both flags must hold; each is cleared when the current document is deactivated or about
        /// to be destroyed.
        /// </summary>
        public bool IsReadyForExecution
        {
            get { return (_Session.IsDocumentCurrent && _Session.IsDocumentActive) ? true : false; }
        }

        public string ActiveDocumentName { get { return _Session.CurrentDocumentName; } }

        public IDataBag DataBag { get { return _DataBag; } }

        public SynchronizationContext SyncContext { get { return _Session.AutocadSynchronizationContext; } }

        public uint DocumentCount
        {
            get { return _DocumentCount; }
            // Every assignment clears the document-current and document-active flags and records
            // whether zero documents are open, e.g. 0 sets the zero-document state and 3 clears
            // it.
            private set
            {
                if (value > 0)
                {
                    _DocumentCount = value;
                    SetNonZeroDocumentState();
                }
                if (value == 0)
                {
                    _DocumentCount = value;
                    SetZeroDocumentState();
                }
            }
        }

        private void InitializeSession()
        {
            // Creating a WinForms form installs a WindowsFormsSynchronizationContext on this
            // thread when none exists, so Current stays set even though the form is disposed at
            // once.
            if (SynchronizationContext.Current == null)
            {
                using (Form form = new Form())
                {
                }
            }

            // Captured once here; the same context goes to the session and to Active.SyncContext.
            SynchronizationContext context = SynchronizationContext.Current;

            string contextMessage = "sync context is null";
            if (context != null) { contextMessage = "sync context set correctly"; }
            _OperationsLog.AddToLog(contextMessage);

            _DataBag = new DataBag();
            _Session = new SessionState()
            {
                BeginQuit = false,
                IsRennetorBridgeOpen = false,
                AutocadSynchronizationContext = context
            };
            Active.SyncContext = context;
            StopZeroDocuments = false;
            // The zero-document guard is turned on at start only when the optional test automation
            // import is present.
            if (_TestCommands != null) { StopZeroDocuments = true; }
            // Written to the field, not the property, so the starting count does not reset the
            // session flags.
            _DocumentCount = (uint)Active.Documents.Count;
        }

        /// <summary>
        /// Subscribers live in private delegates behind explicit add and remove accessors; the
        /// raising code checks the delegate for null and skips raising when nobody listens.
        /// </summary>
        private EventHandler _LiveLinkProgramCloseEvent;

        public event EventHandler ExternalModelProgramClose
        {
            add
            {
                _LiveLinkProgramCloseEvent += value;
            }
            remove
            {
                _LiveLinkProgramCloseEvent -= value;
            }
        }

        private EventHandler _DocumentCurrentEvent;

        public event EventHandler DocumentCurrent
        {
            add
            {
                _DocumentCurrentEvent += value;
            }
            remove
            {
                _DocumentCurrentEvent -= value;
            }
        }

        private void RegisterEvents()
        {
            _OperationsLog.AddToLog("StateManager Registering Events");

            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit += OnExternalModelProgramClose;
            _DwgOperations.LastOperationUpdate += LastOperationUpdated;
            // The quiescent handlers go on the editor of the document active now, so an active
            // document must exist at this point; later they are moved per document by the
            // activation, deactivation and destruction handlers.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.EnteringQuiescentState += OnEnteringQuiescentState;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.LeavingQuiescentState += OnLeavingQuiescentState;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent += OnDocumentBecameCurrent;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed += OnDocumentDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += OnDocumentToBeDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated += OnDocumentToBeDeactivated;

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += OnSystemVariableChanged;
        }

        private void RegisterCommandEvents()
        {
            _OperationsLog.AddToLog("registering command events");
            // Without test automation nothing is attached, so the zero-document toggles and the
            // failure error handlers never run.
            if (_TestCommands != null)
            {
                _TestCommands.AllowZeroDocumentsCommand += OnAllowZeroDocumentsCommand;
                _TestCommands.StopZeroDocumentsCommand += OnStopZeroDocumentsCommand;
                _TestCommands.AutocadCommandsErrorCloseFailed += OnErrorCloseFailed;
                _TestCommands.AutocadCommandsErrorOpenFailed += OnErrorOpenFailed;
                _TestCommands.AutocadCommandsErrorQuitFailed += OnErrorQuitFailed;
            }
        }

        private void DeregisterCommandEvents()
        {
            if (_TestCommands != null)
            {
                _TestCommands.StopZeroDocumentsCommand -= OnStopZeroDocumentsCommand;
                _TestCommands.AllowZeroDocumentsCommand -= OnAllowZeroDocumentsCommand;
                _TestCommands.AutocadCommandsErrorCloseFailed -= OnErrorCloseFailed;
                _TestCommands.AutocadCommandsErrorOpenFailed -= OnErrorOpenFailed;
                _TestCommands.AutocadCommandsErrorQuitFailed -= OnErrorQuitFailed;
            }
        }

        private void OnSystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Name == "COLORTHEME" && e.Changed)
            {
                CheckTheme();
            }
        }

        public void CheckTheme()
        {
            // COLORTHEME comes back boxed as a short; 0 is taken as the dark theme and any other
            // value as light.
            _IsDarkTheme = ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COLORTHEME") == 0) ? true : false;
        }

        /// <summary>
        /// just notify subscribers so they initiate the procedure
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExternalModelProgramClose(object sender, EventArgs e)
        {
            // On AutoCAD with a major version above 19 the zero-document guard is turned off
            // first, so documents closed during the quit are not replaced by a blank one.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major > 19)
            {
                // disable zero document state
                StopZeroDocuments = false;
            }

            // The quit steps run only when someone has subscribed; with no subscribers BeginQuit
            // stays false and the partial menu stays loaded.
            if (_LiveLinkProgramCloseEvent != null)
            {
                // Set before subscribers run so that ApplicationContextAdd will not add a document
                // while quitting.
                _Session.BeginQuit = true;
                // Each new Constants instance rereads the configuration file.
                Constants constants = new Constants();
                if (constants.LoadPartialMenuFile)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(constants.PartialMenuFile);
                }
                // Logs are written to file before subscribers start their close work.
                _OperationsLog.WriteLogsToFile();
                _LiveLinkProgramCloseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// takes AutoCAD specific method call and converts it to external interface method call
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastOperationUpdated(object sender, EventArgs e)
        {
            // When the operations object reports no operation, the earlier LastOperation is kept
            // and logged again.
            if (_DataBag == null) { _DataBag = new DataBag(); }
            if (_DwgOperations.LastOperation != null)
            {
                _DataBag.LastOperation = _DwgOperations.LastOperation;
            }
            _OperationsLog.AddToLog("StateManager.LastOperationUpdated");
            OutputLastOperationMessage();
        }

        private void OutputLastOperationMessage()
        {
            // Empty text fields are skipped; the operation code is always logged.
            if (!string.IsNullOrEmpty( _DataBag.LastOperation.Operation) )
            { _OperationsLog.AddToLog("Operation: " + _DataBag.LastOperation.Operation); }

            if (!string.IsNullOrEmpty( _DataBag.LastOperation.LastError))
            { _OperationsLog.AddToLog("Last error: " + _DataBag.LastOperation.LastError); }
            
            if (!string.IsNullOrEmpty( _DataBag.LastOperation.LastWarning))
            { _OperationsLog.AddToLog("Last warning: " + _DataBag.LastOperation.LastWarning); }
            
            if (!string.IsNullOrEmpty(_DataBag.LastOperation.ErrorDescription))
            { _OperationsLog.AddToLog("Error description: " + _DataBag.LastOperation.ErrorDescription); }

            _OperationsLog.AddToLog("Operation success: " + _DataBag.LastOperation.OperationCode.ToString());
        }

        private void OnNewAutoCadCommandInstance(object sender, EventArgs e)
        {
            // Detaches the test command handlers first when _Commands is set, then attaches them
            // again.
            if (_Commands != null) { DeregisterCommandEvents(); }
            RegisterCommandEvents();
        }

        private void OnAllowZeroDocumentsCommand(object sender, EventArgs e)
        {
            // disable zero document state
            StopZeroDocuments = false;
        }

        private void OnErrorQuitFailed(object sender, EventArgs e)
        {
            // Each failure handler creates an OperationReturn if none exists, fills error text and
            // description from the error resources and marks it OperationError, without raising
            // LastOperationUpdate or logging.
            if (_DataBag.LastOperation == null) { _DataBag.LastOperation = new OperationReturn(); }
            _DataBag.LastOperation.LastError = _ErrorResources.GetResourceString("Error_quit_Failed");
            _DataBag.LastOperation.ErrorDescription = _ErrorResources.GetResourceString("Error_quit_Failed_Description");
            _DataBag.LastOperation.OperationCode = OperationCode.OperationError;
        }

        private void OnErrorCloseFailed(object sender, EventArgs e)
        {
            if (_DataBag.LastOperation == null) { _DataBag.LastOperation = new OperationReturn(); }
            _DataBag.LastOperation.LastError = _ErrorResources.GetResourceString("Error_close_Failed");
            _DataBag.LastOperation.ErrorDescription = _ErrorResources.GetResourceString("Error_close_Failed_Description");
            _DataBag.LastOperation.OperationCode = OperationCode.OperationError;
        }

        private void OnErrorOpenFailed(object sender, EventArgs e)
        {
            if (_DataBag.LastOperation == null) { _DataBag.LastOperation = new OperationReturn(); }
            _DataBag.LastOperation.LastError = _ErrorResources.GetResourceString("Error_openModel_Failed");
            _DataBag.LastOperation.ErrorDescription = _ErrorResources.GetResourceString("Error_openModel_Failed_Description");
            _DataBag.LastOperation.OperationCode = OperationCode.OperationError;
        }

        private void OnStopZeroDocumentsCommand(object sender, EventArgs e)
        {
            StopZeroDocuments = true;
        }

        /// <summary>
        /// responds to when a document is to be destroyed
        /// take this opportunity to mark document as not available
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            _OperationsLog.AddToLog(string.Format("OnDocumentToBeDestroyed, {0}", e.Document.Name));
            // Only removal of the current document clears IsDocumentCurrent, which makes
            // IsReadyForExecution false.
            if (_Session.CurrentDocumentName == e.Document.Name)
            {
                _Session.IsDocumentCurrent = false;
            }
            string docStateStateMessage = (_Session.IsDocumentCurrent) ? "OnDocumentToBeDestroyed, document ready" : "OnDocumentToBeDestroyed, document not ready";
            string autocadStateStateMessage = (_Session.IsQuiescent) ? " autocad is quiescent " : " autocad is not quiescent ";
            _OperationsLog.AddToLog(docStateStateMessage + autocadStateStateMessage + e.Document.Name);

            // Every tracked entry with that name is removed.
            _Session.Documents.RemoveAll(x => x.DocumentName == e.Document.Name);

            // Detaches from whichever document is active at this moment, pairing with the attach
            // in OnDocumentBecameCurrent.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.EnteringQuiescentState -= OnEnteringQuiescentState;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.LeavingQuiescentState -= OnLeavingQuiescentState;

            if (StopZeroDocuments)
            {
                DocumentCollection ad = (DocumentCollection)sender;
                // The collection still counts the closing document, so 1 means the last one is
                // going: closing one of two does nothing, closing the last schedules a new
                // document.
                if (ad.Count == 1)
                {
                    // The add is queued to run in application context rather than inside this
                    // document event.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.ExecuteInApplicationContext(ApplicationContextAdd, null);
                }
            }
        }

        private void ApplicationContextAdd(object data)
        {
            try
            {
                // Skipped once a quit has begun; any exception from Add is swallowed, so a failed
                // add leaves zero documents open.
                if (!_Session.BeginQuit)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add(string.Empty);
                }
            }
            catch
            { }
        }

        private void OnEnteringQuiescentState(object sender, EventArgs e)
        {
            _OperationsLog.AddToLog(string.Format("OnEnteringQuiescent {0}", e));
            _Session.IsQuiescent = true;
            // Runs once: the first quiescent state after initialization with a document open marks
            // the session ready and loads the partial menu if configured; with zero documents it
            // waits for a later quiescent state.
            if (_Intializing && Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count > 0)
            {
                _OperationsLog.AddToLog("ExternalModelService.OnEnteringQuiescentState, initializing, setting livelink ready for operations");
                _Session.IsDocumentCurrent = true;
                _Session.IsDocumentActive = true;
                _Intializing = false;
                Constants constants = new Constants();
                if (constants.LoadPartialMenuFile)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(constants.PartialMenuFile);
                }
            }

            string docStateStateMessage = (_Session.IsDocumentCurrent) ? "OnEnteringQuiescent, document ready" : "OnEnteringQuiescent, document not ready";
            string autocadStateStateMessage = (_Session.IsQuiescent) ? " autocad is quiescent " : " autocad is not quiescent ";
            _OperationsLog.AddToLog(docStateStateMessage + autocadStateStateMessage);
        }

        private void OnLeavingQuiescentState(object sender, EventArgs e)
        {
            _OperationsLog.AddToLog(string.Format("OnLeavingQuiescentState, {0}", e));
            // Only the quiescent flag changes; the rest is logging.
            _Session.IsQuiescent = false;
            string documentActiveState = (_Session.IsDocumentActive) ? "document active" : "document not active";
            string docStateStateMessage = (_Session.IsDocumentCurrent) ? "OnLeavingQuiescentState, document ready" : "OnLeavingQuiescentState, document not ready";
            string autocadStateStateMessage = (_Session.IsQuiescent) ? " autocad is quiescent " : " autocad is not quiescent ";
            _OperationsLog.AddToLog(docStateStateMessage + autocadStateStateMessage + documentActiveState);
        }

        private void OnDocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // Events without a document are ignored.
            if (e.Document != null)
            {
                _OperationsLog.AddToLog("OnDocumentBecameCurrent, " + e.Document.Name);
                _Session.IsDocumentCurrent = true;
                _Session.CurrentDocumentName = e.Document.Name;
                _Session.IsDocumentActive = true;
                // All entries are cleared before matching names are set, so only entries named
                // like the new current document stay current.
                _Session.Documents.ForEach(x => { x.IsCurrent = false; }); // clear previous state
                _Session.Documents.ForEach(x => { if (x.DocumentName == e.Document.Name) { x.IsCurrent = true; } });
                _DocumentCount = (uint)Active.Documents.Count;
                // Reattaches the editor quiescent handlers to the new active document, pairing
                // with the detach on deactivation and destruction.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.EnteringQuiescentState += OnEnteringQuiescentState;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.LeavingQuiescentState += OnLeavingQuiescentState;
                // Raised after the session is updated, so subscribers see the new name and flags.
                if (_DocumentCurrentEvent != null)
                {
                    _DocumentCurrentEvent(this, EventArgs.Empty);
                }
            }
        }

        private void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
        }

        private void OnDocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            _OperationsLog.AddToLog(string.Format("OnDocumentToBeDeactivated, {0}", e.Document.Name));

            // The session-wide active flag is cleared only for the current document, while
            // IsActive is cleared on every tracked entry with that name.
            if (_Session.CurrentDocumentName == e.Document.Name)
            {
                _Session.IsDocumentActive = false;
            }
            _Session.Documents.ForEach(x => { if (x.DocumentName == e.Document.Name) { x.IsActive = false; } });

            // Detached here so the handlers follow the active document; OnDocumentBecameCurrent
            // attaches them to the next one.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.EnteringQuiescentState -= OnEnteringQuiescentState;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.LeavingQuiescentState -= OnLeavingQuiescentState;
        }

        /// <summary>
        /// Mirrors RegisterEvents, removing the editor handlers from the document active now; test
        /// command handlers are not touched here.
        /// </summary>
        public void DeregisterEvents()
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit -= OnExternalModelProgramClose;
            _DwgOperations.LastOperationUpdate -= LastOperationUpdated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.EnteringQuiescentState -= OnEnteringQuiescentState;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.LeavingQuiescentState -= OnLeavingQuiescentState;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentBecameCurrent -= OnDocumentBecameCurrent;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentDestroyed -= OnDocumentDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed -= OnDocumentToBeDestroyed;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated -= OnDocumentToBeDeactivated;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged -= OnSystemVariableChanged;
        }

        /// <summary>
        /// Both states clear the active and current flags; they differ only in IsZeroDocumentState.
        /// </summary>
        private void SetNonZeroDocumentState()
        {
            _Session.IsDocumentActive = false;
            _Session.IsDocumentCurrent = false;
            _Session.IsZeroDocumentState = false;
        }

        private void SetZeroDocumentState()
        {
            _Session.IsDocumentActive = false;
            _Session.IsDocumentCurrent = false;
            _Session.IsZeroDocumentState = true;
        }

        /// <summary>
        /// Called by MEF once imports are set; the session must be built before handlers are
        /// registered, since the handlers read it.
        /// </summary>
        public void OnImportsSatisfied()
        {
            InitializeSession();
            RegisterEvents();
            RegisterCommandEvents();
            _Intializing = true;
            _OperationsLog.AddToLog("StateManager initialized");
        }
    }
}
