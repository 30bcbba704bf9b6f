// Stand-in for the Inventor API (COM interop, namespace Inventor): the application, its add-ins, documents list,
// transactions and events. Plain in-memory host: it holds what the add-ins set and raises events when asked.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public delegate void ApplicationEventsSink_OnDocumentEventHandler(_Document DocumentObject, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public class Application
    {
        public Application()
        {
            Documents = new Documents(this);
            ApplicationAddIns = new ApplicationAddIns(this);
            TransactionManager = new TransactionManager();
            UserInterfaceManager = new UserInterfaceManager();
            CommandManager = new CommandManager(this);
            ApplicationEvents = new ApplicationEvents();
            ActiveEnvironment = new Environment { InternalName = "PMxPartEnvironment" };
            LanguageCode = "en-US";
            StatusBarText = "";
        }

        public Documents Documents { get; private set; }
        public ApplicationAddIns ApplicationAddIns { get; private set; }
        public TransactionManager TransactionManager { get; private set; }
        public UserInterfaceManager UserInterfaceManager { get; private set; }
        public CommandManager CommandManager { get; private set; }
        public ApplicationEvents ApplicationEvents { get; private set; }
        public Environment ActiveEnvironment { get; set; }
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

    public class Environment
    {
        public string InternalName { get; set; }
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
            if (last != null && !last.Ended && !last.Aborted)
            {
                last.RecordUndo(action);
            }
        }

        public Transaction StartTransaction(_Document DocumentObject, string DisplayName)
        {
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
            for (int i = undo.Count - 1; i >= 0; i--)
            {
                undo[i]();
            }
            Aborted = true;
        }
    }

    public class UserInterfaceManager
    {
        public UserInterfaceManager() { Ribbons = new Ribbons(); }
        public bool UserInteractionDisabled { get; set; }
        public Ribbons Ribbons { get; private set; }
    }
}
