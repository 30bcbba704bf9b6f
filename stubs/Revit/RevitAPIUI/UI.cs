// Stand-in for the Revit user interface API (RevitAPIUI.dll): the UI application with its Idling
// and ViewActivated events, the controlled application an add-in starts with, the ribbon, external
// commands, dockable panes and the preview control. The host (a test or example) raises Idling with
// UIApplication.RaiseIdling() and ViewActivated by setting UIDocument.ActiveView, and clicks a button with PushButton.Click.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        /// <summary>Stand-in: the data the host hands a command it runs.</summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class AddInId
    {
        private readonly string name;
        public AddInId(Guid guid) : this(guid, string.Empty) { }
        /// <summary>Stand-in: the add-in's id and the name its manifest gives.</summary>
        public AddInId(Guid guid, string name) { this.name = name; }
        public string GetAddInName() => name;
    }

    public class UIDocument
    {
        private View activeView;
        /// <summary>Stand-in: the document as shown in the UI application.</summary>
        public UIDocument(UIApplication application, Document document) { Application = application; Document = document; }
        public UIApplication Application { get; }
        public Document Document { get; }

        /// <summary>Setting another view raises ViewActivated; the previous view is the one active in the session, of any document.</summary>
        public View ActiveView
        {
            get { return activeView; }
            set
            {
                var previous = Application.activeView;
                activeView = value;
                Application.activeView = value;
                if (previous != value) Application.OnViewActivated(new ViewActivatedEventArgs(previous, value));
            }
        }
    }

    public class UIApplication
    {
        internal readonly Dictionary<Guid, DockablePane> panes = new Dictionary<Guid, DockablePane>();
        internal readonly List<RibbonPanel> panels = new List<RibbonPanel>();
        internal readonly List<string> tabs = new List<string>();
        internal View activeView;

        public UIApplication(Application application) { Application = application; }
        public Application Application { get; }
        /// <summary>Set by the host when it shows a document.</summary>
        public UIDocument ActiveUIDocument { get; set; }
        public AddInId ActiveAddInId { get; set; } = new AddInId(Guid.Empty);

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        /// <summary>Stand-in: the host's idle moment; raises Idling with this application as sender.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());
        internal void OnViewActivated(ViewActivatedEventArgs e) => ViewActivated?.Invoke(this, e);

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            if (!panes.TryGetValue(id.Guid, out var pane)) throw new ArgumentException("The dockable pane is not registered.");
            return pane;
        }
    }

    /// <summary>What an external application sees at start-up: the session, its events, the ribbon and the dockable panes.</summary>
    public class UIControlledApplication
    {
        private readonly UIApplication uiApplication;
        public UIControlledApplication(UIApplication uiApplication) { this.uiApplication = uiApplication; }

        public ControlledApplication ControlledApplication => uiApplication.Application.ControlledApplication;
        public AddInId ActiveAddInId => uiApplication.ActiveAddInId;

        public event EventHandler<IdlingEventArgs> Idling { add { uiApplication.Idling += value; } remove { uiApplication.Idling -= value; } }
        public event EventHandler<ViewActivatedEventArgs> ViewActivated { add { uiApplication.ViewActivated += value; } remove { uiApplication.ViewActivated -= value; } }

        public void CreateRibbonTab(string tabName)
        {
            if (uiApplication.tabs.Contains(tabName)) throw new ArgumentException("A tab with this name exists already.");
            uiApplication.tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!uiApplication.tabs.Contains(tabName)) throw new ArgumentException("The tab does not exist.");
            var panel = new RibbonPanel(tabName, panelName);
            uiApplication.panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => uiApplication.panels.Where(p => p.TabName == tabName).ToList();

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            uiApplication.panes[id.Guid] = new DockablePane();
        }

        public DockablePane GetDockablePane(DockablePaneId id) => uiApplication.GetDockablePane(id);
    }

    public class RibbonItemData
    {
        internal RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
    }

    public class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text) : base(name) { Text = text; }
        // The host takes a WPF ImageSource; object here, so the ribbon code runs where WPF is missing (Mono).
        // The add-in assigns ImageUtils' dynamic result, which compiles against either type.
        public object Image { get; set; }
        public object LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data) { Name = data.Name; ItemText = data.Text; }
        public string Name { get; }
        public string ItemText { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) : base(data) { AssemblyName = data.AssemblyName; ClassName = data.ClassName; }
        public string AssemblyName { get; }
        public string ClassName { get; }

        /// <summary>Stand-in: a user's click; creates the command from the button's assembly and class name, as Revit does, and runs it.</summary>
        public Result Click(UIApplication application)
        {
            var command = (IExternalCommand)System.Reflection.Assembly.LoadFrom(AssemblyName).CreateInstance(ClassName);
            string message = string.Empty;
            return command.Execute(new ExternalCommandData(application), ref message, new ElementSet());
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string tabName, string name) { TabName = tabName; Name = name; }
        internal string TabName { get; }
        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (items.Any(i => i.Name == itemData.Name)) throw new ArgumentException("An item with this name exists already.");
            var item = itemData is PushButtonData p ? new PushButton(p) : new RibbonItem(itemData);
            items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid value) { Guid = value; }
        public Guid Guid { get; }
    }

    public enum DockPosition { Top = 56, Left, Right, Bottom, Floating, Tabbed }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePane
    {
        internal DockablePane() { }
        public void Show() { }
    }

    /// <summary>A control previewing a view of a document.</summary>
    public class PreviewControl : UserControl, IDisposable
    {
        public PreviewControl(Document document, ElementId viewId) { Document = document; ViewId = viewId; }
        internal Document Document { get; }
        public ElementId ViewId { get; set; }
        public void Dispose() { }
    }
}

namespace Autodesk.Revit.UI.DockablePanes
{
    public static class BuiltInDockablePanes
    {
        public static DockablePaneId ProjectBrowser { get; } = new DockablePaneId(new Guid("2c0b3a3e-7a5c-4b3f-9d2a-1f3c5e7b9d01"));
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
        public void SetRaiseWithoutDelay() { }
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs(View previous, View current) { PreviousActiveView = previous; CurrentActiveView = current; }
        public View PreviousActiveView { get; }
        public View CurrentActiveView { get; }
    }
}
