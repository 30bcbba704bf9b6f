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

        public InteractionEvents CreateInteractionEvents() { return new InteractionEvents(this); }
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
    }

    public class ButtonDefinition : ControlDefinition
    {
        public event ButtonDefinitionSink_OnExecuteEventHandler OnExecute;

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
        /// <summary>The host's ribbon of an environment ("Part", "Assembly", ...).</summary>
        public Ribbon this[string InternalName]
        {
            get
            {
                Ribbon ribbon = Items.FirstOrDefault(r => r.InternalName == InternalName);
                if (ribbon == null)
                {
                    ribbon = new Ribbon { InternalName = InternalName };
                    AddItem(ribbon);
                }
                return ribbon;
            }
        }
    }

    public class Ribbon
    {
        public Ribbon() { RibbonTabs = new RibbonTabs(); }
        public string InternalName { get; set; }
        public RibbonTabs RibbonTabs { get; private set; }
    }

    public class RibbonTabs : InventorCollection<RibbonTab>
    {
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

        public RibbonTab Add(string DisplayName, string InternalName, string ClientId, string TargetTabInternalName = "", bool InsertBeforeTargetTab = false, bool Contextual = false)
        {
            RibbonTab tab = new RibbonTab { DisplayName = DisplayName, InternalName = InternalName };
            AddItem(tab);
            return tab;
        }
    }

    public class RibbonTab
    {
        public RibbonTab() { RibbonPanels = new RibbonPanels(); }
        public string DisplayName { get; set; }
        public string InternalName { get; set; }
        public RibbonPanels RibbonPanels { get; private set; }
    }

    public class RibbonPanels : InventorCollection<RibbonPanel>
    {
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
            RibbonPanel panel = new RibbonPanel { DisplayName = DisplayName, InternalName = InternalName };
            AddItem(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        public RibbonPanel() { CommandControls = new CommandControls(); }
        public string DisplayName { get; set; }
        public string InternalName { get; set; }
        public CommandControls CommandControls { get; private set; }
    }

    public class CommandControls : InventorCollection<CommandControl>
    {
        public CommandControl AddButton(ButtonDefinition ButtonDefinition, bool UseLargeIcon = false)
        {
            CommandControl control = new CommandControl { ControlDefinition = ButtonDefinition };
            AddItem(control);
            return control;
        }
    }

    public class CommandControl
    {
        public ControlDefinition ControlDefinition { get; set; }
    }

    public class View { }

    public class InteractionEvents
    {
        readonly CommandManager manager;

        internal InteractionEvents(CommandManager manager)
        {
            this.manager = manager;
            SelectEvents = new SelectEvents();
        }

        public SelectEvents SelectEvents { get; private set; }
        public bool Running { get; private set; }
        public string StatusBarText { get; set; }

        public void Start()
        {
            Running = true;
            manager.RunningInteraction = this;
        }

        public void Stop()
        {
            Running = false;
            if (manager.RunningInteraction == this)
            {
                manager.RunningInteraction = null;
            }
        }
    }

    public class SelectEvents
    {
        readonly List<SelectionFilterEnum> filters = new List<SelectionFilterEnum>();

        public event SelectEventsSink_OnSelectEventHandler OnSelect;

        public bool SingleSelectEnabled { get; set; }

        public IList<SelectionFilterEnum> Filters { get { return filters; } }

        public void AddSelectionFilter(SelectionFilterEnum Filter) { filters.Add(Filter); }

        public void ClearSelectionFilter() { filters.Clear(); }

        /// <summary>The user picks entities in the graphics window: raises OnSelect with them.</summary>
        public void Select(params object[] entities)
        {
            if (OnSelect != null)
            {
                OnSelect(new ObjectsEnumerator(entities), SelectionDeviceEnum.kGraphicsWindowSelection, null, null, new View());
            }
        }
    }

    public class HighlightSet : InventorCollection<object>
    {
        public void AddItem(object Item) { base.AddItem(Item); }
        public void Clear() { Items.Clear(); }
    }
}
