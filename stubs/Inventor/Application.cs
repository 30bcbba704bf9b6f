// Stand-in for the Inventor API (COM interop, namespace Inventor): the application, its add-ins, documents list,
// transactions and events. Plain in-memory host: it holds what the add-ins set and raises events when asked.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public delegate void ApplicationEventsSink_OnDocumentEventHandler(_Document DocumentObject, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void ApplicationEventsSink_OnReadyEventHandler(EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void ApplicationEventsSink_OnInitializeDocumentEventHandler(_Document DocumentObject, string FullDocumentName, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void ApplicationEventsSink_OnDocumentChangeEventHandler(_Document DocumentObject, EventTimingEnum BeforeOrAfter, CommandTypesEnum ReasonsForChange, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void ApplicationEventsSink_OnActivateViewEventHandler(View ViewObject, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
            ApplicationAddIns = new ApplicationAddIns(this);
            TransactionManager = new TransactionManager();
            UserInterfaceManager = new UserInterfaceManager(this);
            CommandManager = new CommandManager(this);
            ApplicationEvents = new ApplicationEvents();
            AssemblyEvents = new AssemblyEvents();
            FileUIEvents = new FileUIEvents(this);
            TransientGeometry = new TransientGeometry();
            TransientObjects = new TransientObjects();
            TransientBRep = new TransientBRep();
            // LanguageCode and the window bounds are fixed starting values that only change when
            // set. Inventor reports its installed language and the actual position and size of its
            // main window.
            LanguageCode = "en-US";
            StatusBarText = "";
            Left = 0;
            Top = 0;
            Width = 1280;
            Height = 1024;
        }

        public Documents Documents { get; private set; }
        public ApplicationAddIns ApplicationAddIns { get; private set; }
        public TransactionManager TransactionManager { get; private set; }
        public UserInterfaceManager UserInterfaceManager { get; private set; }
        public CommandManager CommandManager { get; private set; }
        public ApplicationEvents ApplicationEvents { get; private set; }
        public AssemblyEvents AssemblyEvents { get; private set; }
        public FileUIEvents FileUIEvents { get; private set; }
        public TransientGeometry TransientGeometry { get; private set; }
        public TransientObjects TransientObjects { get; private set; }
        public TransientBRep TransientBRep { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>The stand-in has no main window: its handle is 0.</summary>
        public int MainFrameHWND { get { return 0; } }

        /// <summary>The environment of the active document, or the part environment when no document is open.</summary>
        public Environment ActiveEnvironment
        {
            get
            {
                Document document = Documents.Active;
                return document != null ? document.EnvironmentManager.Current : UserInterfaceManager.Environments[UserInterfaceManager.PartEnvironmentName];
            }
        }

        /// <summary>The view of the active document, or null when no document is open.</summary>
        public View ActiveView { get { return Documents.Active == null ? null : Documents.Active.Views[1]; } }

        /// <summary>The host's part: answers the file dialogs the add-ins show, with the file the user chooses or
        /// null when the user cancels.</summary>
        public Func<FileDialog, string> FileDialogUser { get; set; }

        public void CreateFileDialog(out FileDialog Dialog) { Dialog = new FileDialog(this); }

        public ProgressBar CreateProgressBar(bool DisplayInStatusBar, int NumberOfSteps, string Title, bool AllowCancel = false, int HWND = 0)
        {
            // DisplayInStatusBar, AllowCancel and HWND are ignored, and nothing is shown. Inventor
            // displays the bar, either in the status bar or in a dialog as requested.
            return new ProgressBar { Title = Title, NumberOfSteps = NumberOfSteps, Message = "" };
        }
        public string LanguageCode { get; set; }
        public string StatusBarText { get; set; }
        public bool SilentOperation { get; set; }
        public bool HasQuit { get; private set; }

        /// <summary>The document that was opened or activated last, or null when none is open.</summary>
        public _Document ActiveDocument { get { return Documents.Active; } }

        public void Quit()
        {
            Documents.CloseAll(false);
            foreach (ApplicationAddIn addIn in ApplicationAddIns.Items.Where(a => a.Activated))
            {
                addIn.Deactivate();
            }
            HasQuit = true;
        }
    }

    public class ApplicationEvents
    {
        public event ApplicationEventsSink_OnDocumentEventHandler OnOpenDocument;
        public event ApplicationEventsSink_OnDocumentEventHandler OnSaveDocument;
        public event ApplicationEventsSink_OnDocumentEventHandler OnActivateDocument;
        public event ApplicationEventsSink_OnDocumentEventHandler OnCloseDocument;
        public event ApplicationEventsSink_OnReadyEventHandler OnReady;
        public event ApplicationEventsSink_OnInitializeDocumentEventHandler OnInitializeDocument;
        public event ApplicationEventsSink_OnDocumentChangeEventHandler OnDocumentChange;
        public event ApplicationEventsSink_OnActivateViewEventHandler OnActivateView;

        internal void RaiseInitializeDocument(_Document document)
        {
            HandlingCodeEnum code;
            if (OnInitializeDocument != null) OnInitializeDocument(document, document.FullDocumentName, EventTimingEnum.kAfter, new NameValueMap(), out code);
        }

        internal void RaiseActivateView(View view)
        {
            HandlingCodeEnum code;
            if (OnActivateView != null) OnActivateView(view, EventTimingEnum.kAfter, new NameValueMap(), out code);
        }

        /// <summary>Raises a document event for each handler in turn and gives the first cancel, if any.</summary>
        internal HandlingCodeEnum RaiseCancelable(string name, _Document document, EventTimingEnum timing, NameValueMap context)
        {
            ApplicationEventsSink_OnDocumentEventHandler handler =
                name == "Open" ? OnOpenDocument : name == "Save" ? OnSaveDocument : name == "Activate" ? OnActivateDocument : OnCloseDocument;
            HandlingCodeEnum result = HandlingCodeEnum.kEventNotHandled;
            if (handler != null)
            {
                foreach (ApplicationEventsSink_OnDocumentEventHandler one in handler.GetInvocationList())
                {
                    HandlingCodeEnum code;
                    one(document, timing, context, out code);
                    if (code == HandlingCodeEnum.kEventCanceled)
                    {
                        result = code;
                    }
                }
            }
            return result;
        }

        internal void Raise(string name, _Document document, EventTimingEnum timing)
        {
            ApplicationEventsSink_OnDocumentEventHandler handler =
                name == "Open" ? OnOpenDocument : name == "Save" ? OnSaveDocument : name == "Activate" ? OnActivateDocument : OnCloseDocument;
            if (handler != null)
            {
                HandlingCodeEnum code;
                handler(document, timing, new NameValueMap(), out code);
            }
        }
    }

    public interface ApplicationAddInServer
    {
        void Activate(ApplicationAddInSite AddInSiteObject, bool FirstTime);
        void Deactivate();
        void ExecuteCommand(int CommandID);
        object Automation { get; }
    }

    public class ApplicationAddInSite
    {
        public ApplicationAddInSite(Application application) { Application = application; }
        public Application Application { get; private set; }
    }

    public class ApplicationAddIns : InventorCollection<ApplicationAddIn>
    {
        readonly Application application;

        internal ApplicationAddIns(Application application) { this.application = application; }

        /// <summary>Registers an add-in server as the host does from its .addin manifest.</summary>
        public ApplicationAddIn Add(ApplicationAddInServer server, string displayName, string clientId, string location)
        {
            ApplicationAddIn addIn = new ApplicationAddIn(application, server) { DisplayName = displayName, ClientId = clientId, Location = location, LoadAutomatically = true };
            AddItem(addIn);
            return addIn;
        }

        public ApplicationAddIn get_ItemById(string clientId)
        {
            return Items.First(a => string.Equals(a.ClientId, clientId, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class ApplicationAddIn
    {
        readonly Application application;
        readonly ApplicationAddInServer server;

        internal ApplicationAddIn(Application application, ApplicationAddInServer server)
        {
            this.application = application;
            this.server = server;
        }

        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string Location { get; set; }
        public bool LoadAutomatically { get; set; }
        public bool Activated { get; private set; }

        public object Automation { get { return Activated ? server.Automation : null; } }

        public void Activate()
        {
            // FirstTime is always true here. Inventor passes true only on the add-in's first load,
            // so that the add-in sets up its user interface once.
            server.Activate(new ApplicationAddInSite(application), true);
            Activated = true;
        }

        public void Deactivate()
        {
            server.Deactivate();
            Activated = false;
        }
    }

    public class TransactionManager
    {
        readonly List<Transaction> transactions = new List<Transaction>();

        /// <summary>Transactions started so far, in order; each records whether it was ended or aborted.</summary>
        public IList<Transaction> Transactions { get { return transactions; } }

        public Transaction _StartUnidentifiedTransaction()
        {
            Transaction transaction = new Transaction("");
            transactions.Add(transaction);
            return transaction;
        }

        internal void RecordUndo(Action action)
        {
            Transaction last = transactions.LastOrDefault();
            // Only the most recently started transaction is checked. A change made after it has
            // ended or been aborted is recorded nowhere, even while an older transaction is still
            // open. In Inventor, that change would fall into the open outer transaction.
            if (last != null && !last.Ended && !last.Aborted)
            {
                last.RecordUndo(action);
            }
        }

        /// <summary>A transaction over all documents; the stand-in keeps it like any other.</summary>
        public Transaction StartGlobalTransaction(_Document DocumentObject, string DisplayName) { return StartTransaction(DocumentObject, DisplayName); }

        public Transaction StartTransaction(_Document DocumentObject, string DisplayName)
        {
            // DocumentObject is ignored, and the transaction is only appended to the list. In
            // Inventor, a transaction groups the document's changes into one undo step.
            Transaction transaction = new Transaction(DisplayName);
            transactions.Add(transaction);
            return transaction;
        }
    }

    public class Transaction
    {
        readonly List<Action> undo = new List<Action>();

        internal Transaction(string displayName) { DisplayName = displayName; }

        public string DisplayName { get; private set; }
        public bool Ended { get; private set; }
        public bool Aborted { get; private set; }

        internal void RecordUndo(Action action) { undo.Add(action); }

        public void End() { Ended = true; }

        /// <summary>Aborting restores the parameter expressions changed while the transaction was open.</summary>
        public void Abort()
        {
            // Only actions recorded through RecordUndo are rolled back, newest first. For example,
            // a parameter changed 10 to 20 and then 20 to 30 is set back to 20 and then to 10.
            // Inventor's Abort undoes every change made within the transaction.
            for (int i = undo.Count - 1; i >= 0; i--)
            {
                undo[i]();
            }
            Aborted = true;
        }
    }

    public class UserInterfaceManager
    {
        internal const string PartEnvironmentName = "PMxPartEnvironment";
        internal const string AssemblyEnvironmentName = "AMxAssemblyEnvironment";

        readonly Application application;

        internal UserInterfaceManager(Application application)
        {
            this.application = application;
            Ribbons = new Ribbons(application);
            UserInterfaceEvents = new UserInterfaceEvents();
            Environments = new Environments(application, Ribbons);
            // Only the part and assembly environments are set up here. Inventor also provides
            // drawing, presentation and other environments.
            Environments.AddBase("Part", PartEnvironmentName, "Part");
            Environments.AddBase("Assembly", AssemblyEnvironmentName, "Assembly");
            ParallelEnvironments = new EnvironmentList();
            DockableWindows = new DockableWindows();
            HelpControls = new HelpControls();
            ShowBrowser = true;
            ShowStatusBar = true;
        }

        public bool UserInteractionDisabled { get; set; }
        public Ribbons Ribbons { get; private set; }
        public UserInterfaceEvents UserInterfaceEvents { get; private set; }
        public Environments Environments { get; private set; }
        public EnvironmentList ParallelEnvironments { get; private set; }
        public DockableWindows DockableWindows { get; private set; }
        public HelpControls HelpControls { get; private set; }
        public bool ShowBrowser { get; set; }
        public bool ShowStatusBar { get; set; }
        public Environment ActiveEnvironment { get { return application.ActiveEnvironment; } }
    }
}
