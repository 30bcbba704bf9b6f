// Stand-in for the Inventor API (COM interop, namespace Inventor): command definitions, the ribbon, and the
// interaction that lets a user pick entities. Clicking a button or picking is done by the host's part through
// ButtonDefinition.Execute and SelectEvents.Select.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Inventor
{
    public delegate void ButtonDefinitionSink_OnExecuteEventHandler(NameValueMap Context);

    public delegate void SelectEventsSink_OnSelectEventHandler(ObjectsEnumerator JustSelectedEntities, SelectionDeviceEnum SelectionDevice, Point ModelPosition, Point2d ViewPosition, View View);

    public delegate void SelectEventsSink_OnUnSelectEventHandler(ObjectsEnumerator UnSelectedEntities, SelectionDeviceEnum SelectionDevice, Point ModelPosition, Point2d ViewPosition, View View);

    public delegate void SelectEventsSink_OnPreSelectEventHandler(ref object PreSelectEntity, out bool DoHighlight, ref ObjectCollection MorePreSelectEntities, SelectionDeviceEnum SelectionDevice, Point ModelPosition, Point2d ViewPosition, View View);

    public delegate void InteractionEventsSink_OnTerminateEventHandler();

    public delegate void MouseEventsSink_OnMouseClickEventHandler(MouseButtonEnum Button, ShiftStateEnum ShiftKeys, Point ModelPosition, Point2d ViewPosition, View View);

    public delegate void MouseEventsSink_OnMouseMoveEventHandler(MouseButtonEnum Button, ShiftStateEnum ShiftKeys, Point ModelPosition, Point2d ViewPosition, View View);

    public class CommandManager
    {
        readonly Application application;

        internal CommandManager(Application application)
        {
            this.application = application;
            ControlDefinitions = new ControlDefinitions();
        }

        public ControlDefinitions ControlDefinitions { get; private set; }

        /// <summary>The interaction started last and not stopped, or null.</summary>
        public InteractionEvents RunningInteraction { get; internal set; }

        public InteractionEvents CreateInteractionEvents() { return new InteractionEvents(this, application); }

        /// <summary>Ends the command running, such as a running interaction.</summary>
        public void StopActiveCommand()
        {
            if (RunningInteraction != null)
            {
                RunningInteraction.Stop();
            }
        }
    }

    public class ControlDefinitions : InventorCollection<ControlDefinition>
    {
        public ControlDefinition this[string InternalName]
        {
            get
            {
                ControlDefinition definition = Items.FirstOrDefault(d => d.InternalName == InternalName);
                if (definition == null)
                {
                    throw new ArgumentException("No control definition named " + InternalName);
                }
                return definition;
            }
        }

        /// <summary>
        /// Classification and ButtonDisplay are taken but not stored, so the stub never uses them;
        /// in Inventor, ButtonDisplay decides whether the button shows its text beside the icon.
        /// </summary>
        public ButtonDefinition AddButtonDefinition(string DisplayName, string InternalName, CommandTypesEnum Classification, object ClientId = null,
            string DescriptionText = "", string ToolTipText = "", object StandardIcon = null, object LargeIcon = null,
            ButtonDisplayEnum ButtonDisplay = ButtonDisplayEnum.kDisplayTextInLearningMode)
        {
            if (Items.Any(d => d.InternalName == InternalName))
            {
                throw new ArgumentException("Control definition name already used: " + InternalName);
            }
            ButtonDefinition definition = new ButtonDefinition
            {
                DisplayName = DisplayName, InternalName = InternalName, ClientId = ClientId as string,
                DescriptionText = DescriptionText, ToolTipText = ToolTipText, StandardIcon = StandardIcon, LargeIcon = LargeIcon,
            };
            AddItem(definition);
            return definition;
        }
    }

    public class ControlDefinition
    {
        public ControlDefinition() { Enabled = true; }

        public string DisplayName { get; set; }
        public string InternalName { get; set; }
        public string ClientId { get; set; }
        public string DescriptionText { get; set; }
        public string ToolTipText { get; set; }
        public object StandardIcon { get; set; }
        public object LargeIcon { get; set; }
        public bool Enabled { get; set; }
        public virtual ControlDefinitionTypeEnum DefinitionType { get { return ControlDefinitionTypeEnum.kButtonDefinitionType; } }

        /// <summary>Runs the command as a click on its control does.</summary>
        public virtual void Execute2(bool Synchronous) { }
    }

    public class ButtonDefinition : ControlDefinition
    {
        public event ButtonDefinitionSink_OnExecuteEventHandler OnExecute;

        /// <summary>Whether the button is shown pressed (a toggle button).</summary>
        public bool Pressed { get; set; }

        public override void Execute2(bool Synchronous) { Execute(); }

        /// <summary>Runs the command as a click on the button does; a disabled button does nothing.</summary>
        public void Execute()
        {
            if (Enabled && OnExecute != null)
            {
                OnExecute(new NameValueMap());
            }
        }
    }

    public class Ribbons : InventorCollection<Ribbon>
    {
        readonly Application application;

        internal Ribbons(Application application) { this.application = application; }

        /// <summary>The host's ribbon of an environment ("Part", "Assembly", ...).</summary>
        public Ribbon this[string InternalName]
        {
            get
            {
                Ribbon ribbon = Items.FirstOrDefault(r => r.InternalName == InternalName);
                if (ribbon == null)
                {
                    ribbon = new Ribbon(application) { InternalName = InternalName };
                    AddItem(ribbon);
                }
                return ribbon;
            }
        }
    }

    public class Ribbon
    {
        readonly Application application;

        internal Ribbon(Application application)
        {
            this.application = application;
            RibbonTabs = new RibbonTabs(this);
        }

        public string InternalName { get; set; }
        public RibbonTabs RibbonTabs { get; private set; }

        /// <summary>The ribbon shown: the one of the active document's kind.</summary>
        public bool Active
        {
            get
            {
                Document document = application.Documents.Active;
                return document != null && InternalName == (document.DocumentType == DocumentTypeEnum.kAssemblyDocumentObject ? "Assembly" : "Part");
            }
        }
    }

    public class RibbonTabs : InventorCollection<RibbonTab>
    {
        readonly Ribbon ribbon;

        internal RibbonTabs(Ribbon ribbon) { this.ribbon = ribbon; }

        /// <summary>A tab by internal name; the host's own tabs (such as "id_TabTools") are there from the start.</summary>
        public RibbonTab this[string InternalName]
        {
            get
            {
                RibbonTab tab = Items.FirstOrDefault(t => t.InternalName == InternalName);
                if (tab == null)
                {
                    if (!InternalName.StartsWith("id_"))
                    {
                        throw new ArgumentException("No ribbon tab named " + InternalName);
                    }
                    tab = Add(InternalName, InternalName, null);
                }
                return tab;
            }
        }

        /// <summary>
        /// TargetTabInternalName and InsertBeforeTargetTab are ignored, and the new tab is always
        /// added last; in Inventor, the tab is placed next to the named target tab.
        /// </summary>
        public RibbonTab Add(string DisplayName, string InternalName, string ClientId, string TargetTabInternalName = "", bool InsertBeforeTargetTab = false, bool Contextual = false)
        {
            if (Items.Any(t => t.InternalName == InternalName))
            {
                throw new ArgumentException("Ribbon tab name already used: " + InternalName);
            }
            RibbonTab tab = new RibbonTab(ribbon) { DisplayName = DisplayName, InternalName = InternalName };
            AddItem(tab);
            return tab;
        }
    }

    public class RibbonTab
    {
        internal RibbonTab(Ribbon parent)
        {
            Parent = parent;
            RibbonPanels = new RibbonPanels(this);
            Visible = true;
        }

        public string DisplayName { get; set; }
        public string InternalName { get; set; }
        public RibbonPanels RibbonPanels { get; private set; }
        public Ribbon Parent { get; private set; }
        public bool Visible { get; set; }

        /// <summary>The tab selected in its ribbon; selecting one clears the others.</summary>
        public bool Active
        {
            get { return active; }
            set
            {
                if (value)
                {
                    foreach (RibbonTab tab in Parent.RibbonTabs)
                    {
                        tab.active = false;
                    }
                }
                active = value;
            }
        }

        bool active;

        public bool ContainsRibbonPanel(string InternalName) { return RibbonPanels.Items.Any(p => p.InternalName == InternalName); }
    }

    public class RibbonPanels : InventorCollection<RibbonPanel>
    {
        readonly RibbonTab tab;

        internal RibbonPanels(RibbonTab tab) { this.tab = tab; }

        public RibbonPanel this[string InternalName]
        {
            get
            {
                RibbonPanel panel = Items.FirstOrDefault(p => p.InternalName == InternalName);
                if (panel == null)
                {
                    throw new ArgumentException("No ribbon panel named " + InternalName);
                }
                return panel;
            }
        }

        public RibbonPanel Add(string DisplayName, string InternalName, string ClientId, string TargetPanelInternalName = "", bool InsertBeforeTargetPanel = false)
        {
            if (Items.Any(p => p.InternalName == InternalName))
            {
                throw new ArgumentException("Ribbon panel name already used: " + InternalName);
            }
            RibbonPanel panel = new RibbonPanel(tab) { DisplayName = DisplayName, InternalName = InternalName };
            int target = Items.FindIndex(p => p.InternalName == TargetPanelInternalName);
            if (target >= 0)
            {
                Items.Insert(InsertBeforeTargetPanel ? target : target + 1, panel);
            }
            else
            {
                AddItem(panel);
            }
            return panel;
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(RibbonTab parent)
        {
            Parent = parent;
            CommandControls = new CommandControls();
            SlideoutControls = new CommandControls();
            Visible = true;
        }

        public string DisplayName { get; set; }
        public string InternalName { get; set; }
        public CommandControls CommandControls { get; private set; }

        /// <summary>The controls shown when the panel is slid out.</summary>
        public CommandControls SlideoutControls { get; private set; }
        public RibbonTab Parent { get; private set; }
        public bool Visible { get; set; }
    }

    public class CommandControls : InventorCollection<CommandControl>
    {
        /// <summary>The control of that internal name; throws when there is none.</summary>
        public CommandControl this[string InternalName]
        {
            get
            {
                CommandControl control = Items.FirstOrDefault(c => c.InternalName == InternalName);
                if (control == null)
                {
                    throw new ArgumentException("No command control named " + InternalName);
                }
                return control;
            }
        }

        CommandControl Add(CommandControlTypeEnum type, ControlDefinition definition, ObjectCollection members, bool useLargeIcon)
        {
            CommandControl control = new CommandControl
            {
                ControlType = type, ControlDefinition = definition, UseLargeIcon = useLargeIcon,
                ChildControls = new ObjectsEnumerator(members == null ? Enumerable.Empty<object>() : members.Items),
            };
            AddItem(control);
            return control;
        }

        public CommandControl AddButton(ButtonDefinition ButtonDefinition, bool UseLargeIcon = false)
        {
            return Add(CommandControlTypeEnum.kButtonControl, ButtonDefinition, null, UseLargeIcon);
        }

        /// <summary>A split button showing the given button with the others in its drop-down.</summary>
        public CommandControl AddSplitButton(ButtonDefinition DisplayedButtonDefinition, ObjectCollection ButtonDefinitions, bool UseLargeIcon = false)
        {
            return Add(CommandControlTypeEnum.kSplitButtonControl, DisplayedButtonDefinition, ButtonDefinitions, UseLargeIcon);
        }

        /// <summary>A split button showing the member used last, the first one to begin with.</summary>
        public CommandControl AddSplitButtonMRU(ObjectCollection ButtonDefinitions, bool UseLargeIcon = false)
        {
            return Add(CommandControlTypeEnum.kSplitButtonMRUControl, ButtonDefinitions.Count > 0 ? (ControlDefinition)ButtonDefinitions[1] : null, ButtonDefinitions, UseLargeIcon);
        }

        public CommandControl AddTogglePopup(ButtonDefinition DisplayedButtonDefinition, ObjectCollection ButtonDefinitions, bool UseLargeIcon = false)
        {
            return Add(CommandControlTypeEnum.kTogglePopupControl, DisplayedButtonDefinition, ButtonDefinitions, UseLargeIcon);
        }

        public CommandControl AddSeparator()
        {
            return Add(CommandControlTypeEnum.kSeparatorControl, null, null, false);
        }
    }

    public class CommandControl
    {
        public ControlDefinition ControlDefinition { get; set; }
        public CommandControlTypeEnum ControlType { get; set; }
        public bool UseLargeIcon { get; set; }

        /// <summary>The buttons of a split button or pop-up.</summary>
        public ObjectsEnumerator ChildControls { get; set; }

        public string InternalName { get { return ControlDefinition == null ? "" : ControlDefinition.InternalName; } }
    }

    /// <summary>The help menu's controls.</summary>
    public class HelpControls : InventorCollection<CommandControl>
    {
        /// <summary>The control of that internal name; throws when there is none.</summary>
        public CommandControl this[string InternalName]
        {
            get
            {
                CommandControl control = Items.FirstOrDefault(c => c.InternalName == InternalName);
                if (control == null)
                {
                    throw new ArgumentException("No help control named " + InternalName);
                }
                return control;
            }
        }

        public CommandControl AddPopup(ButtonDefinition DisplayedButtonDefinition, ObjectCollection ButtonDefinitions)
        {
            CommandControl control = new CommandControl
            {
                ControlType = CommandControlTypeEnum.kPopupControl, ControlDefinition = DisplayedButtonDefinition,
                ChildControls = new ObjectsEnumerator(ButtonDefinitions.Items),
            };
            AddItem(control);
            return control;
        }
    }

    public class InteractionEvents
    {
        readonly CommandManager manager;

        internal InteractionEvents(CommandManager manager, Application application)
        {
            this.manager = manager;
            SelectEvents = new SelectEvents();
            MouseEvents = new MouseEvents();
            InteractionGraphics = new InteractionGraphics();
            TargetDocument = application.Documents.Active;
        }

        public event InteractionEventsSink_OnTerminateEventHandler OnTerminate;

        public SelectEvents SelectEvents { get; private set; }
        public MouseEvents MouseEvents { get; private set; }
        public InteractionGraphics InteractionGraphics { get; private set; }
        public Document TargetDocument { get; private set; }
        public bool Running { get; private set; }
        public string StatusBarText { get; set; }

        /// <summary>Starts the interaction; the one running before, if any, is terminated.</summary>
        public void Start()
        {
            if (manager.RunningInteraction != null && manager.RunningInteraction != this)
            {
                manager.RunningInteraction.Stop();
            }
            Running = true;
            manager.RunningInteraction = this;
        }

        public void Stop()
        {
            bool wasRunning = Running;
            Running = false;
            if (manager.RunningInteraction == this)
            {
                manager.RunningInteraction = null;
            }
            if (wasRunning && OnTerminate != null)
            {
                OnTerminate();
            }
        }
    }

    public class MouseEvents
    {
        public event MouseEventsSink_OnMouseClickEventHandler OnMouseClick;
        public event MouseEventsSink_OnMouseMoveEventHandler OnMouseMove;
    }

    public class SelectEvents
    {
        readonly List<SelectionFilterEnum> filters = new List<SelectionFilterEnum>();
        readonly List<SelectionFilterEnum> windowFilters = new List<SelectionFilterEnum>();
        readonly ObjectCollection selected = new ObjectCollection();

        public event SelectEventsSink_OnSelectEventHandler OnSelect;
        public event SelectEventsSink_OnUnSelectEventHandler OnUnSelect;
        public event SelectEventsSink_OnPreSelectEventHandler OnPreSelect;

        public bool WindowSelectEnabled { get; set; }

        public void AddSelectionFilter(SelectionFilterEnum Filter) { filters.Add(Filter); }

        public void AddWindowSelectionFilter(SelectionFilterEnum Filter) { windowFilters.Add(Filter); }

        public void ClearSelectionFilter() { filters.Clear(); }

        public void AddToSelectedEntities(object Entity)
        {
            if (!selected.Items.Contains(Entity))
            {
                selected.Add(Entity);
            }
        }

        public void RemoveFromSelectedEntities(object Entity) { selected.Items.Remove(Entity); }

        public void ResetSelections() { selected.Clear(); }

        /// <summary>The user picks entities in the graphics window: each is pre-selected (highlighted) and joins the
        /// selection, then OnSelect is raised with them.</summary>
        public void Select(params object[] entities)
        {
            // Neither the added selection filters nor the window-select settings are checked, so
            // every object passed in is selected; in Inventor, only entities that match an added
            // filter can be picked.
            foreach (object entity in entities)
            {
                if (OnPreSelect != null)
                {
                    object preSelect = entity;
                    bool doHighlight;
                    ObjectCollection more = null;
                    // ModelPosition and ViewPosition are passed as null here, while Inventor gives
                    // the handler the cursor's model and view positions.
                    OnPreSelect(ref preSelect, out doHighlight, ref more, SelectionDeviceEnum.kGraphicsWindowDevice, null, null, new View(null));
                }
                // The entity joins the selection whatever the handler returns: DoHighlight, a
                // replaced PreSelectEntity and MorePreSelectEntities are all ignored, whereas in
                // Inventor setting DoHighlight to false keeps the entity from being picked.
                AddToSelectedEntities(entity);
            }
            if (OnSelect != null)
            {
                OnSelect(new ObjectsEnumerator(entities), SelectionDeviceEnum.kGraphicsWindowDevice, null, null, new View(null));
            }
        }
    }

    public class HighlightSet : InventorCollection<object>
    {
        public Color Color { get; set; }
        public void AddItem(object Item) { base.AddItem(Item); }
        public void Remove(object Item) { Items.Remove(Item); }
        public void Clear() { Items.Clear(); }
    }
}
