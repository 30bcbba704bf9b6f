/*
 * Turns a perspective model tree of N-prefixed nodes into PerspectiveData objects, and later into
 * an AvalonDock layout for the main window. createPerspectiveDefinition first mirrors the tree
 * through reflection-based property copying. It then walks the source tree again to sort views
 * into the definition's temporary, non-temporary and sibling lookup tables; that walk reads from
 * the mirrored data, so the copy must exist first. CreatePerspective reads the stored definition's
 * data and builds nested panels, anchorable panes and a document pane, appending each to its
 * parent in child order. MakeViewsFloating, attached to the DockingManager's Loaded event, then
 * floats views whose default floating side is set.
 */
using System;
using Rennetor.Util;
using System.Collections.Generic;
using Rennetor.NData;
using MineLia.Controls;
using System.Linq;
using System.Windows;
using static MineLia.Controls.PerspectiveUtil;
using Xceed.Wpf.AvalonDock;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using System.Reflection;
using IxteTia.Help;

namespace IxteTia.ControlsImpl
{
    public class PerspectiveFactory
    {
        /// <summary>
        /// The data mirror is built inside the PerspectiveDefinition constructor call first,
        /// because findAllViews looks each view tag up in result.Data. Top-level children are
        /// walked with a null parent, so temporary views there without a persistent sibling get no
        /// editor relation.
        /// </summary>
        public static PerspectiveDefinition createPerspectiveDefinition (NPerspective nPerspective)
        {
            PerspectiveDefinition result = new PerspectiveDefinition(createPerspectiveData(nPerspective));

            foreach (NAbstractPerspectiveObjectGroup child in nPerspective.Children)
            {
                findAllViews(result, child, null);
            }

            return result;
        }

        /// <summary>
        /// Recursively classifies the views below one group. A view container registers each
        /// temporary view, tries to pair it with another persistent view in the same container, and
        /// otherwise collects it for placement relative to the editor. A group container recurses
        /// with itself as the parent, and any other group is handled as an editor area.
        /// Non-temporary tags must be unique across the whole perspective, or a CsException is
        /// thrown.
        /// </summary>
        private static void findAllViews(PerspectiveDefinition perspective, NAbstractPerspectiveObjectGroup group, NAbstractPerspectiveObjectGroup parent)
        {
            if (group is NPerspectiveObjectViewContainer) {
                List<String> temporaryViews = new List<string>();

                // OfType skips children of other types.
                foreach (NPerspectiveObjectView view in ((NPerspectiveObjectViewContainer)group).Children.OfType<NPerspectiveObjectView>())
                {
                    if (view.Temporary) {
                        // Every temporary view is registered here, whether or not a sibling is
                        // found below.
                        perspective.TemporaryViews.Add(view.ViewTag, (PerspectiveObjectView) perspective.Data.GetPerspectiveObject(view.ViewTag));
                        // find a non temporary sibling view
                        foreach (NPerspectiveObjectView sibling in ((NPerspectiveObjectViewContainer)group).Children) {
                            if((sibling != view) && sibling.Persistent) {
                                perspective.SiblingToTemporaryViews.Add(view.ViewTag, sibling.ViewTag);
                                break;
                            }
                        }
                        //the view didn't have a persistent sibling, just treat it like a standard temporary view
                        if(!perspective.SiblingToTemporaryViews.ContainsKey(view.ViewTag)){
                            temporaryViews.Add(view.ViewTag);
                        }
                    } else if (!perspective.AllNonTemporaryViews.ContainsKey(view.ViewTag)) {
                        perspective.AllNonTemporaryViews.Add(view.ViewTag, (PerspectiveObjectView) perspective.Data.GetPerspectiveObject(view.ViewTag));
                    } else {
                            throw new CsException("Duplicated view tag(" + view.ViewTag + ") in perspective is not allowed");
                    }
                }

                // Placement relative to the editor is worked out only when the immediate parent is
                // a group container. A view container directly under the perspective root leaves
                // these views without a relation entry.
                if (temporaryViews.Count > 0 && parent is NPerspectiveObjectGroupContainer) {
                    NPerspectiveObjectGroupContainer container = parent as NPerspectiveObjectGroupContainer;
                    Boolean editorIsFirst = false;
                    // Scans the parent's children in order: meeting an editor area first leaves
                    // editorIsFirst false, and meeting this container first sets it true. E.g.
                    // children [editorArea, this] give false and [this, editorArea] give true;
                    // with no editor area the result is also true once this container is reached.
                    foreach (NAbstractPerspectiveObjectGroup child in container.Children) {
                        if (child is NPerspectiveObjectEditorArea){
                            break;
                        }
                        else if (child == group) {
                            editorIsFirst = true;
                            break;
                        }
                    }
                    foreach (string viewTag in temporaryViews)
                    {
                        // All unpaired temporary views of this container map to the same shared
                        // list instance.
                        perspective.TemporaryViewToUnsiblingedViews.Add(viewTag, temporaryViews);
                        // The parent orientation is compared as the exact string HORIZONTAL; any
                        // other value takes the vertical branch.
                        Boolean horizontal = container.Orientation.Equals("HORIZONTAL");
                        // Horizontal parent: a container before the editor gives BELOW_EDITOR and
                        // one after it gives OVER_EDITOR. Otherwise, before gives RIGHT_OF_EDITOR
                        // and after gives LEFT_OF_EDITOR.
                        if (horizontal) {
                            if (editorIsFirst) {
                                perspective.TemporaryViewToRelationToEditor.Add(viewTag, PerspectiveDefinition.ViewToEditorPaneRelation.BELOW_EDITOR);
                            } else {
                                perspective.TemporaryViewToRelationToEditor.Add(viewTag, PerspectiveDefinition.ViewToEditorPaneRelation.OVER_EDITOR);
                            }
                        } else {
                            if (editorIsFirst) {
                                    perspective.TemporaryViewToRelationToEditor.Add(viewTag, PerspectiveDefinition.ViewToEditorPaneRelation.RIGHT_OF_EDITOR);
                            }
                            else
                            {
                                    perspective.TemporaryViewToRelationToEditor.Add(viewTag, PerspectiveDefinition.ViewToEditorPaneRelation.LEFT_OF_EDITOR);
                            }
                        }
                    }
                }
            } else if (group is NPerspectiveObjectGroupContainer) {
                // The current group is passed down as the parent, so view containers below it can
                // locate a sibling editor area.
                foreach (NAbstractPerspectiveObjectGroup child in ((NPerspectiveObjectGroupContainer)group).Children.OfType<NAbstractPerspectiveObjectGroup>())
                {
                    findAllViews(perspective, child, group);
                }
            } else {
                // Any group that is neither kind of container is treated as an editor area.
                NPerspectiveObjectEditorArea area = group as NPerspectiveObjectEditorArea;
                // Singleton views become non-temporary documents. Each one must be non-temporary
                // and carry a tag not used elsewhere in the perspective.
                foreach (NPerspectiveObjectView view in area.SingletonViews)
                {
                    if (!view.Temporary)
                    {
                        if (!perspective.AllNonTemporaryViews.ContainsKey(view.ViewTag))
                        {
                            perspective.AllNonTemporaryViews.Add(view.ViewTag, (PerspectiveObjectView)perspective.Data.GetPerspectiveObject(view.ViewTag));
                            perspective.NonTemporaryDocuments.Add(view.ViewTag);
                        }
                        else
                        {
                            throw new CsException("Duplicated view tag(" + view.ViewTag + ") in perspective is not allowed");
                        }
                    }
                    else
                    {
                        throw new Exception("A singleton view in an editor area may not be temporary.");
                    }
                }
                // The editor view is recorded as temporary and is paired with the editor area's
                // own ViewTag rather than with a sibling view.
                NPerspectiveObjectView editor = area.EditorView;
                perspective.SiblingToTemporaryViews.Add(editor.ViewTag, group.ViewTag);
                perspective.TemporaryViews.Add(editor.ViewTag, (PerspectiveObjectView) perspective.Data.GetPerspectiveObject(editor.ViewTag));
            }
        }

        /// <summary>
        /// Mirrors the root's scalar properties, then converts each top-level child by its runtime
        /// type. A child that is neither container kind is cast to an editor area, so an unknown
        /// type fails with InvalidCastException.
        /// </summary>
        private static PerspectiveData createPerspectiveData(NPerspective nPerspective)
        {
            var perspective = new PerspectiveData();
            copyProperties(nPerspective, perspective);
            foreach (NAbstractPerspectiveObjectGroup group in nPerspective.Children)
            {
                if (group is NPerspectiveObjectGroupContainer)
                {
                    perspective.Children.Add(createPerspectiveObjectGroupContainer((NPerspectiveObjectGroupContainer)group));
                }
                else if (group is NPerspectiveObjectViewContainer)
                {
                    perspective.Children.Add(createPerspectiveObjectViewContainer((NPerspectiveObjectViewContainer)group));
                }
                else
                {
                    perspective.Children.Add(createPerspectiveEditorArea((NPerspectiveObjectEditorArea)group));
                }
            }

            return perspective;
        }

        private static PerspectiveObjectView createPerspectiveObjectView(NPerspectiveObjectView nView)
        {
            var view = new PerspectiveObjectView();
            copyProperties(nView, view);
            return view;
        }

        /// <summary>
        /// Uses the same dispatch as createPerspectiveData, applied recursively, so the nesting
        /// depth of the output matches the input.
        /// </summary>
        private static PerspectiveObjectGroupContainer createPerspectiveObjectGroupContainer(NPerspectiveObjectGroupContainer nGroup)
        {
            var group = new PerspectiveObjectGroupContainer();
            copyProperties(nGroup, group);

            foreach (NAbstractPerspectiveObjectGroup child in nGroup.Children)
            {
                if (child is NPerspectiveObjectGroupContainer)
                {
                    group.Children.Add(createPerspectiveObjectGroupContainer((NPerspectiveObjectGroupContainer)child));
                }
                else if (child is NPerspectiveObjectViewContainer)
                {
                    group.Children.Add(createPerspectiveObjectViewContainer((NPerspectiveObjectViewContainer)child));
                }
                else
                {
                    group.Children.Add(createPerspectiveEditorArea((NPerspectiveObjectEditorArea)child));
                }
            }

            return group;
        }

        /// <summary>
        /// View containers hold only views, so each child is converted without type dispatch.
        /// </summary>
        private static PerspectiveObjectViewContainer createPerspectiveObjectViewContainer(NPerspectiveObjectViewContainer nGroup)
        {
            var group = new PerspectiveObjectViewContainer();
            copyProperties(nGroup, group);

            foreach (NPerspectiveObjectView child in nGroup.Children)
            {
                group.Children.Add(createPerspectiveObjectView(child));
            }

            return group;
        }

        /// <summary>
        /// copyProperties skips SingletonViews and EditorView, since one is a collection and the
        /// other an N-prefixed type, so they are converted here. The array keeps the source order.
        /// </summary>
        private static PerspectiveObjectEditorArea createPerspectiveEditorArea(NPerspectiveObjectEditorArea nArea)
        {
            var area = new PerspectiveObjectEditorArea();
            copyProperties(nArea, area);
            area.SingletonViews = new PerspectiveObjectView[nArea.SingletonViews.Count];
            for (int i = 0; i < area.SingletonViews.Length; i++)
            {
                area.SingletonViews[i] = createPerspectiveObjectView(nArea.SingletonViews[i]);
            }            
            area.EditorView = createPerspectiveObjectView(nArea.EditorView);
            return area;
        }

        /// <summary>
        /// Makes a shallow, name-matched copy of public properties from an N-model node to its
        /// counterpart. It skips properties whose type lives under System.Collections or whose type
        /// name starts with NPerspective, because the callers rebuild children and nested views
        /// themselves. Every other source property must exist on the target under the same name:
        /// GetProperty returns null otherwise, and the SetValue call then fails. Reference values
        /// are assigned, not cloned.
        /// </summary>
        private static void copyProperties(object from, object to)
        {
            PropertyInfo[] properties = from.GetType().GetProperties();
            foreach (PropertyInfo prop in properties)
            {
                Type type = prop.PropertyType;
                if (!type.FullName.StartsWith("System.Collections") && !type.Name.StartsWith("NPerspective"))
                {
                    to.GetType().GetProperty(prop.Name).SetValue(to, prop.GetValue(from,null),null);
                }
            }
        }
        /// <summary>
        /// Builds a fresh docking layout for one perspective type from the definition already held
        /// by mainView.PerspectiveHandler. afterDesktopReset decides whether editor-area singleton
        /// views are opened as documents. adjustFloatOnLoad defers floating to the DockingManager's
        /// Loaded event, when actual sizes are available. The finished layout is saved through
        /// result.Save().
        /// </summary>
        public static Perspective CreatePerspective (PerspectiveUtil.PerspectiveType type, MainWindowView mainView, HelpManager helpManager, bool adjustFloatOnLoad, bool afterDesktopReset)
        {
            Perspective result = new Perspective(type, mainView);
            PerspectiveData data = mainView.PerspectiveHandler.PerspectiveDefinition[type].Data;
            DockingManager dm = result.DockingManager;
            MakeViewsFloating vf = new MakeViewsFloating(mainView, data);
            if (adjustFloatOnLoad)
            {
                dm.Loaded += vf.makeViewsFloating;
            }
            LayoutPanel rootPanel = new LayoutPanel();
            // An orientation value that matches neither case leaves the panel's orientation
            // unchanged.
            switch (data.GetOrientation())
            {
                case PerspectiveData.LayoutOrientation.HORIZONTAL:
                    rootPanel.Orientation = Orientation.Horizontal;
                    break;
                case PerspectiveData.LayoutOrientation.VERTICAL:
                    rootPanel.Orientation = Orientation.Vertical;
                    break;
            }

            dm.Layout.RootPanel = rootPanel;
            // hasEditor is computed over the whole top level before any pane is built, because it
            // decides for every nested pane whether AbsoluteSize is honoured.
            Boolean hasEditor = false;
            foreach (AbstractPerspectiveObjectGroup child in data.Children)
            {
                hasEditor |= child.HasDocumentPane();
            }

            // Each top-level child is dispatched by its runtime type and appended to the root
            // panel in order.
            foreach (AbstractPerspectiveObjectGroup child in data.Children)
            {
                // create the main panels (basically the children of data)
                var container = child as PerspectiveObjectGroupContainer;
                if (container != null)
                {
                    CreateDesktopViews(mainView, rootPanel, data.GetOrientation(), container, hasEditor, afterDesktopReset);
                }

                var viewContainer = child as PerspectiveObjectViewContainer;
                if (viewContainer != null)
                {
                    CreateDesktopViews(mainView, rootPanel, data.GetOrientation(), viewContainer, hasEditor);
                }

                var editorArea = child as PerspectiveObjectEditorArea;
                if (editorArea != null)
                {
                    CreateEditorArea(mainView, rootPanel, data.GetOrientation(), editorArea, afterDesktopReset);
                }
            }
            result.Save();
            return result;
        }


        /// <summary>
        /// Adds a star-sized document pane, using RelativeSize as DockWidth in a horizontal parent
        /// or as DockHeight in a vertical one. E.g. RelativeSize 3 beside a sibling of 1 takes
        /// three quarters of the space. Singleton views are placed only after a desktop reset and
        /// only if ShowAtStartup is set; otherwise the pane starts empty.
        /// </summary>
        private static void CreateEditorArea(MainWindowView mainView, LayoutPanel layoutPanel, PerspectiveData.LayoutOrientation parentOrientation, PerspectiveObjectEditorArea frame, bool afterDesktopReset)
        {
            LayoutDocumentPane documentPane = new LayoutDocumentPane();

            var width = new GridLength(frame.RelativeSize, GridUnitType.Star);
            switch (parentOrientation)
            {
                case PerspectiveData.LayoutOrientation.HORIZONTAL:
                    documentPane.DockWidth = width;
                    break;
                case PerspectiveData.LayoutOrientation.VERTICAL:
                    documentPane.DockHeight = width;
                    break;
            }
            
            layoutPanel.Children.Add(documentPane);
            if (frame.SingletonViews != null)
            {
                if (afterDesktopReset)
                {
                    foreach (var view in frame.SingletonViews)
                    {
                        if (view.ShowAtStartup)
                        {
                            mainView.GetStoredView(view.ViewTag).AddDocumentToNewPane(documentPane);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the panel for a nested group container and recurses into it. A group with no
        /// document pane beneath it becomes a LayoutAnchorablePaneGroup, which in AvalonDock holds
        /// only anchorable panes. A group that contains the editor area becomes a LayoutPanel, so
        /// the document pane can sit inside it.
        /// </summary>
        private static void CreateDesktopViews(MainWindowView mainView, ILayoutOrientableGroup parentLoGroup,PerspectiveData.LayoutOrientation parentOrientation, PerspectiveObjectGroupContainer frame, Boolean hasEditor, Boolean afterDesktopReset)
        {
            ILayoutOrientableGroup containerPanel;
            if (!frame.HasDocumentPane())
            {
                containerPanel = new LayoutAnchorablePaneGroup();
            }
            else
            {
                containerPanel = new LayoutPanel();
            }

            GridLength width;
            // AbsoluteSize is used as a fixed pixel length only when the perspective has a
            // document pane somewhere and the size is positive. Otherwise RelativeSize gives a
            // star share; e.g. siblings of 2 and 1 split the space 2:1.
            if (hasEditor && frame.AbsoluteSize > 0)
            {
                width = new GridLength(frame.AbsoluteSize);
            }

            else
            {
                width = new GridLength(frame.RelativeSize, GridUnitType.Star);
            }
            // The size runs along the parent's axis: width in a horizontal parent, height in a
            // vertical one. Each branch casts to the concrete panel type chosen above.
            switch (parentOrientation)
            {
                case PerspectiveData.LayoutOrientation.HORIZONTAL:
                    if (containerPanel is LayoutPanel)
                    {
                        ((LayoutPanel)containerPanel).DockWidth = width;
                    }
                    else
                    {
                        ((LayoutAnchorablePaneGroup) containerPanel).DockWidth = width;
                    }
                    break;
                case PerspectiveData.LayoutOrientation.VERTICAL:
                    if (containerPanel is LayoutPanel)
                    {
                        ((LayoutPanel)containerPanel).DockHeight = width;
                    }
                    else
                    {
                        ((LayoutAnchorablePaneGroup) containerPanel).DockHeight = width;
                    }
                    break;
            }
            // The group's own orientation lays out its children and is passed to them as their
            // parent orientation.
            switch (frame.GetOrientation())
            {
                case PerspectiveData.LayoutOrientation.HORIZONTAL:
                    containerPanel.Orientation = Orientation.Horizontal;
                    break;
                case PerspectiveData.LayoutOrientation.VERTICAL:
                    containerPanel.Orientation = Orientation.Vertical;
                    break;
            }

            // Inserting at ChildrenCount appends, which keeps the definition's child order.
            parentLoGroup.InsertChildAt(parentLoGroup.ChildrenCount, containerPanel);

            foreach (AbstractPerspectiveObjectGroup child in frame.Children)
            {
                var container = child as PerspectiveObjectGroupContainer;
                if (container != null)
                {
                    CreateDesktopViews(mainView, containerPanel, frame.GetOrientation(), container, hasEditor, afterDesktopReset);
                }

                var viewContainer = child as PerspectiveObjectViewContainer;
                if (viewContainer != null)
                {
                    CreateDesktopViews(mainView, containerPanel, frame.GetOrientation(), viewContainer, hasEditor);
                }

                var editorArea = child as PerspectiveObjectEditorArea;
                if (editorArea != null)
                {
                    // The as-cast yields a LayoutPanel only when HasDocumentPane chose that type
                    // above; for an anchorable pane group it gives null.
                    CreateEditorArea(mainView, containerPanel as LayoutPanel, frame.GetOrientation(), editorArea, afterDesktopReset);
                }
            }
        }

        /// <summary>
        /// Handles a leaf view container: it builds one anchorable pane, sized as in the group
        /// case, and fills it with the container's non-temporary views. Temporary views get no slot
        /// here. No afterDesktopReset is needed because ShowAtStartup is handed to
        /// AddAnchorableToNewPane instead.
        /// </summary>
        private static void CreateDesktopViews(MainWindowView mainView, ILayoutOrientableGroup parentLoGroup, PerspectiveData.LayoutOrientation parentOrientation, PerspectiveObjectViewContainer frame, Boolean hasEditor)
        {
            LayoutAnchorablePane containerPanel = new LayoutAnchorablePane();

            GridLength width;
            if (hasEditor && frame.AbsoluteSize > 0)
            {
                width = new GridLength(frame.AbsoluteSize);
            }
            else
            {
                width = new GridLength(frame.RelativeSize, GridUnitType.Star);
            }
            switch (parentOrientation)
            {
                  case PerspectiveData.LayoutOrientation.HORIZONTAL:
                        containerPanel.DockWidth = width;
                        break;
                  case PerspectiveData.LayoutOrientation.VERTICAL:
                        containerPanel.DockHeight = width;
                        break;
            }
            parentLoGroup.InsertChildAt(parentLoGroup.ChildrenCount, containerPanel);

            foreach (PerspectiveObjectView child in frame.Children.OfType<PerspectiveObjectView>())
            {
                if (!child.Temporary)
                {
                    mainView.GetStoredView(child.ViewTag).AddAnchorableToNewPane(containerPanel, child.ShowAtStartup);
                }
            }
        }

    }

    /// <summary>
    /// An event-handler object that floats docked views whose DefaultFloating is set, sizing and
    /// placing them against the docking manager and its window. It keeps the main view to look up
    /// stored views, and the perspective data to find each view's container size.
    /// </summary>
    public class MakeViewsFloating
    {
        private MainWindowView mainView;
        private PerspectiveData perspective;
        /// <summary>
        /// Set after the first full pass, so a repeated call does nothing.
        /// </summary>
        private Boolean processed;

        public MakeViewsFloating(MainWindowView mainView, PerspectiveData perspective)
        {
            this.mainView = mainView;
            this.perspective = perspective;
        }

        /// <summary>
        /// Unsubscribes before anything else, so the handler runs once per subscription even if
        /// Loaded is raised again.
        /// </summary>
        internal void makeViewsFloating(object sender, RoutedEventArgs e)
        {
            DockingManager dm = sender as DockingManager;
            dm.Loaded -= makeViewsFloating;
            if (processed)
            {
                return;
            }
            // The anchorables are copied into an array first, because Float moves them out of
            // their panes and changes the layout tree being enumerated.
            var anchors = dm.Layout.Descendents().OfType<LayoutAnchorable>().ToArray();
            var window = mainView.ContainingWindow;
            foreach (LayoutAnchorable anchor in anchors)
            {
                DesktopView view = mainView.GetStoredView(anchor.ContentId);
                if (view.DefaultFloating != PerspectiveObjectView.Floating.NONE)
                {
                    AbstractPerspectiveObjectGroup group = perspective.GetContainerOfView(anchor.ContentId);
                    var floatingView = view.GetLayoutAnchorable();
                    // The containing group's AbsoluteSize gives the floating thickness, falling
                    // back to 300 when it is zero or negative.
                    double floatingSize = group.AbsoluteSize > 0 ? group.AbsoluteSize : 300;
                    switch (view.DefaultFloating)
                    {
                        case PerspectiveObjectView.Floating.LEFT:
                        case PerspectiveObjectView.Floating.RIGHT:
                            floatingView.FloatingWidth = floatingSize;
                            // Side floats span the manager's height less 60, with a minimum of
                            // 100; e.g. ActualHeight 800 gives 740, and ActualHeight 120 gives
                            // 100.
                            floatingView.FloatingHeight = Math.Max(100, dm.ActualHeight - 60);
                            // window.ActualHeight minus dm.ActualHeight is the window space above
                            // the manager. The window's Top is added unless the window is
                            // maximized, in which case 0 is used, and then 40 is subtracted. E.g.
                            // a window 900 high at Top 50 with a manager 800 high gives 900 - 800
                            // + 50 - 40 = 110.
                            floatingView.FloatingTop = window.ActualHeight - dm.ActualHeight + (window.WindowState == WindowState.Maximized ? 0 : window.Top) - 40;
                            if (view.DefaultFloating == PerspectiveObjectView.Floating.LEFT)
                            {
                                floatingView.FloatingLeft = window.WindowState == WindowState.Maximized ? 0 : window.Left;
                            }
                            else
                            {
                                // A right float ends at the manager's right edge: e.g. Left 100,
                                // manager width 1200 and size 300 give 1200 + 100 - 300 = 1000.
                                floatingView.FloatingLeft = dm.ActualWidth + (window.WindowState == WindowState.Maximized ? 0 : window.Left) - floatingSize;
                            }
                            break;
                        case PerspectiveObjectView.Floating.TOP:
                        case PerspectiveObjectView.Floating.BOTTOM:
                            floatingView.FloatingWidth = dm.ActualWidth;
                            floatingView.FloatingHeight = floatingSize;
                            floatingView.FloatingLeft = window.WindowState == WindowState.Maximized ? 0 : window.Left;
                            if (view.DefaultFloating == PerspectiveObjectView.Floating.TOP)
                            {
                                floatingView.FloatingTop = window.ActualHeight - dm.ActualHeight + (window.WindowState == WindowState.Maximized ? 0 : window.Top) - 40;
                            }
                            else
                            {
                                // A bottom float sits floatingSize plus 40 above the window's
                                // bottom edge: e.g. height 900, Top 50 and size 300 give 900 + 50
                                // - 300 - 40 = 610.
                                floatingView.FloatingTop = window.ActualHeight + (window.WindowState == WindowState.Maximized ? 0 : window.Top) - floatingSize - 40;
                            }
                            break;
                    }
                    // Clamps both coordinates to the primary screen. Min keeps the far edge on
                    // screen, and the outer Max pins the coordinate to 0 when the float is larger
                    // than the screen. E.g. a width of 300 on a 1920-wide screen caps Left at
                    // 1620.
                    floatingView.FloatingLeft = Math.Max(0, Math.Min(SystemParameters.PrimaryScreenWidth - floatingView.FloatingWidth, floatingView.FloatingLeft));
                    floatingView.FloatingTop = Math.Max(0, Math.Min(SystemParameters.PrimaryScreenHeight - floatingView.FloatingHeight, floatingView.FloatingTop));
                    floatingView.Float();
                    // The pane holding the floated anchorable is given the same floating
                    // rectangle; a parent of any other type is left as it is.
                    var losa = floatingView.Parent as LayoutAnchorablePane;
                    if (losa != null)
                    {
                        losa.FloatingTop = floatingView.FloatingTop;
                        losa.FloatingLeft = floatingView.FloatingLeft;
                        losa.FloatingHeight = floatingView.FloatingHeight;
                        losa.FloatingWidth = floatingView.FloatingWidth;
                    }
                }
            }
            processed = true;
        }
    }
}
