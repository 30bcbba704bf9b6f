// Stand-in for the Inventor API (COM interop, namespace Inventor): user interface environments (the part and
// assembly environments and the ones add-ins add), each document's environment manager, dockable windows, and the
// user interface, assembly, document and file events. Switching a document's environment raises the environment
// events in the host's order and honours a handler that cancels the switch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public delegate void UserInterfaceEventsSink_OnEnvironmentChangeEventHandler(Environment Environment, EnvironmentStateEnum EnvironmentState, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void AssemblyEventsSink_OnDeleteEventHandler(_Document DocumentObject, object Entity, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void AssemblyEventsSink_OnOccurrenceEventHandler(_AssemblyDocument DocumentObject, ComponentOccurrence Occurrence, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public delegate void DocumentEventsSink_OnChangeEventHandler(CommandTypesEnum ReasonsForChange, EventTimingEnum BeforeOrAfter, NameValueMap Context, out HandlingCodeEnum HandlingCode);

    public class Environment
    {
        internal Environment(string displayName, string internalName, string ribbonName)
        {
            DisplayName = displayName;
            InternalName = internalName;
            RibbonName = ribbonName;
            DisabledCommandList = new ObjectCollection();
            InheritAllRibbonTabs = true;
        }

        internal string RibbonName { get; set; }
        internal Ribbons Ribbons { get; set; }
        internal Func<Document> ActiveDocument { get; set; }

        public string DisplayName { get; set; }
        public string InternalName { get; set; }
        public object StandardIcon { get; set; }
        public object LargeIcon { get; set; }
        public bool InheritAllRibbonTabs { get; set; }
        public string[] AdditionalVisibleRibbonTabs { get; set; }
        public string DefaultRibbonTab { get; set; }

        /// <summary>Commands disabled while this environment is active.</summary>
        public ObjectCollection DisabledCommandList { get; private set; }

        /// <summary>The ribbon shown in the environment: its own, or that of the active document's kind.</summary>
        public Ribbon Ribbon
        {
            get
            {
                string name = RibbonName;
                if (name == null)
                {
                    Document document = ActiveDocument();
                    name = document != null && document.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject ? "Assembly" : "Part";
                }
                return Ribbons[name];
            }
        }
    }

    public class EnvironmentList : InventorCollection<Environment>
    {
        public void Add(Environment Environment)
        {
            if (!Items.Contains(Environment))
            {
                AddItem(Environment);
            }
        }
    }

    public class Environments : InventorCollection<Environment>
    {
        readonly Application application;
        readonly Ribbons ribbons;

        internal Environments(Application application, Ribbons ribbons)
        {
            this.application = application;
            this.ribbons = ribbons;
        }

        public Environment this[string InternalName]
        {
            get
            {
                Environment environment = Items.FirstOrDefault(e => e.InternalName == InternalName);
                if (environment == null)
                {
                    throw new ArgumentException("No environment named " + InternalName);
                }
                return environment;
            }
        }

        internal void AddBase(string displayName, string internalName, string ribbonName)
        {
            AddItem(new Environment(displayName, internalName, ribbonName) { Ribbons = ribbons });
        }

        /// <summary>Adds an environment and the button that enters it: clicking the button makes it the active
        /// document's environment.</summary>
        public Environment Add(string DisplayName, string InternalName, object ClientId = null, object StandardIcon = null, object LargeIcon = null)
        {
            Environment environment = new Environment(DisplayName, InternalName, null)
            {
                StandardIcon = StandardIcon, LargeIcon = LargeIcon,
                Ribbons = ribbons,
                ActiveDocument = () => application.Documents.Active,
            };
            AddItem(environment);
            ButtonDefinition button = application.CommandManager.ControlDefinitions.AddButtonDefinition(DisplayName, InternalName, CommandTypesEnum.kNonShapeEditCmdType, ClientId);
            button.OnExecute += context =>
            {
                Document document = application.Documents.Active;
                if (document != null)
                {
                    document.EnvironmentManager.SetCurrentEnvironment(environment);
                }
            };
            return environment;
        }
    }

    /// <summary>The environments of a document: its base one and the one it is in.</summary>
    public class EnvironmentManager
    {
        readonly Document document;

        internal EnvironmentManager(Document document, Environment baseEnvironment)
        {
            this.document = document;
            BaseEnvironment = baseEnvironment;
            Current = baseEnvironment;
        }

        public Environment BaseEnvironment { get; private set; }
        internal Environment Current { get; private set; }

        public void GetCurrentEnvironment(out Environment Environment, out string EditObjectId)
        {
            Environment = Current;
            EditObjectId = "";
        }

        /// <summary>Switches the document's environment as the host does: the new one is activating (a handler may
        /// cancel the switch), the old one is suspended (the base one) or terminated, and the new one is activated (or
        /// resumed, the base one).</summary>
        public void SetCurrentEnvironment(Environment Environment, string EditObjectId = "")
        {
            if (Environment == Current)
            {
                return;
            }
            UserInterfaceEvents events = document.Application.UserInterfaceManager.UserInterfaceEvents;
            if (events.Raise(Environment, EnvironmentStateEnum.kActivatingEnvironmentState, EventTimingEnum.kBefore) == HandlingCodeEnum.kEventCanceled)
            {
                return;
            }
            Environment old = Current;
            EnvironmentStateEnum leaving = old == BaseEnvironment ? EnvironmentStateEnum.kSuspendEnvironmentState : EnvironmentStateEnum.kTerminateEnvironmentState;
            EnvironmentStateEnum entering = Environment == BaseEnvironment ? EnvironmentStateEnum.kResumeEnvironmentState : EnvironmentStateEnum.kActivateEnvironmentState;
            events.Raise(old, leaving, EventTimingEnum.kBefore);
            events.Raise(Environment, entering, EventTimingEnum.kBefore);
            Current = Environment;
            events.Raise(old, leaving, EventTimingEnum.kAfter);
            events.Raise(Environment, entering, EventTimingEnum.kAfter);
        }
    }

    public class UserInterfaceEvents
    {
        public event UserInterfaceEventsSink_OnEnvironmentChangeEventHandler OnEnvironmentChange;

        /// <summary>Raises the event for each handler in turn and gives the first cancel, if any.</summary>
        internal HandlingCodeEnum Raise(Environment environment, EnvironmentStateEnum state, EventTimingEnum timing)
        {
            HandlingCodeEnum result = HandlingCodeEnum.kEventNotHandled;
            if (OnEnvironmentChange != null)
            {
                foreach (UserInterfaceEventsSink_OnEnvironmentChangeEventHandler handler in OnEnvironmentChange.GetInvocationList())
                {
                    HandlingCodeEnum code;
                    handler(environment, state, timing, new NameValueMap(), out code);
                    if (code == HandlingCodeEnum.kEventCanceled)
                    {
                        result = code;
                    }
                }
            }
            return result;
        }
    }

    public class AssemblyEvents
    {
        public event AssemblyEventsSink_OnDeleteEventHandler OnDelete;
        public event AssemblyEventsSink_OnOccurrenceEventHandler OnNewOccurrence;
        public event AssemblyEventsSink_OnOccurrenceEventHandler OnOccurrenceChange;
    }

    public class DocumentEvents
    {
        public event DocumentEventsSink_OnChangeEventHandler OnChange;
    }

    public class DockableWindows : InventorCollection<DockableWindow>
    {
        public DockableWindow this[string InternalName]
        {
            get
            {
                DockableWindow window = Items.FirstOrDefault(w => w.InternalName == InternalName);
                if (window == null)
                {
                    throw new ArgumentException("No dockable window named " + InternalName);
                }
                return window;
            }
        }

        /// <summary>Adds a window, or gives the one of that name added before.</summary>
        public DockableWindow Add(string ClientId, string InternalName, string Title)
        {
            DockableWindow window = Items.FirstOrDefault(w => w.InternalName == InternalName);
            if (window == null)
            {
                window = new DockableWindow { InternalName = InternalName };
                AddItem(window);
            }
            window.Title = Title;
            return window;
        }
    }

    /// <summary>A window docked in Inventor's frame that hosts the add-in's controls by their window handles.</summary>
    public class DockableWindow
    {

        public string InternalName { get; internal set; }
        public string Title { get; set; }
        public bool ShowTitleBar { get; set; }
        public bool Visible { get; set; }
        public bool IsCustomized { get; set; }
        public int Width { get; set; }
        public DockingStateEnum DockingState { get; set; }
        public int MinimumHeight { get; private set; }
        public int MinimumWidth { get; private set; }

        /// <summary>The stand-in has no windows: the handle is 0.</summary>
        public int HWND { get { return 0; } }

        /// <summary>The stand-in hosts no windows: there is no control object.</summary>
        public object Control { get { return null; } }

        /// <summary>Places a control in the window by its handle; the stand-in shows and keeps nothing.</summary>
        public void AddChild(IntPtr HWND) { }

        public void SetMinimumSize(int Height, int Width)
        {
            MinimumHeight = Height;
            MinimumWidth = Width;
        }
    }

    /// <summary>A pane of Inventor's browser.</summary>
    public class BrowserPane
    {
    }
}
