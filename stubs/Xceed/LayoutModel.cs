// Stand-in for the layout model of Xceed AvalonDock 2.x (Xceed.Wpf.AvalonDock.Layout): a tree of
// panels, pane groups, panes and contents kept in memory. Each element knows its parent and its root;
// the root knows its docking manager, its floating windows and its hidden anchorables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
        ILayoutRoot Root { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
        int ChildrenCount { get; }
        void RemoveChild(ILayoutElement element);
    }

    public interface ILayoutGroup : ILayoutContainer
    {
        int IndexOfChild(ILayoutElement element);
        void InsertChildAt(int index, ILayoutElement element);
    }

    public interface ILayoutOrientableGroup : ILayoutGroup
    {
        Orientation Orientation { get; set; }
    }

    public interface ILayoutPanelElement : ILayoutElement { }

    public interface ILayoutPane : ILayoutPanelElement, ILayoutGroup { }

    public interface ILayoutDocumentPane : ILayoutPane { }

    public interface ILayoutRoot
    {
        DockingManager Manager { get; }
    }

    public abstract class LayoutElement : DependencyObject, ILayoutElement
    {
        private ILayoutContainer parent;

        public ILayoutContainer Parent
        {
            get { return parent; }
        }

        internal void SetParent(ILayoutContainer value)
        {
            parent = value;
        }

        /// <summary>Puts the element into the container: an element lives in one container, so it leaves the old one first.</summary>
        internal void MoveTo(ILayoutContainer container)
        {
            if (parent != null && parent != container)
                parent.RemoveChild(this);
            parent = container;
        }

        /// <summary>Sets the parent of the elements added to or removed from a container's collection.</summary>
        internal static void Adopt(ILayoutContainer container, IList collection, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (LayoutElement element in e.OldItems.OfType<LayoutElement>())
                {
                    if (element.Parent == container && !collection.Contains(element))
                        element.SetParent(null);
                }
            }
            if (e.NewItems != null)
            {
                foreach (LayoutElement element in e.NewItems.OfType<LayoutElement>())
                    element.MoveTo(container);
            }
        }

        public ILayoutRoot Root
        {
            get
            {
                ILayoutElement element = this;
                while (element != null)
                {
                    if (element is ILayoutRoot)
                        return (ILayoutRoot)element;
                    element = element.Parent;
                }
                return null;
            }
        }
    }

    /// <summary>A group whose children are kept in an observable collection that sets their parent.</summary>
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutGroup where T : class, ILayoutElement
    {
        private readonly ObservableCollection<T> children = new ObservableCollection<T>();

        protected LayoutGroup()
        {
            children.CollectionChanged += (s, e) =>
            {
                Adopt(this, children, e);
                OnChildrenChanged();
            };
        }

        public ObservableCollection<T> Children
        {
            get { return children; }
        }

        IEnumerable<ILayoutElement> ILayoutContainer.Children
        {
            get { return children.Cast<ILayoutElement>(); }
        }

        public int ChildrenCount
        {
            get { return children.Count; }
        }

        public int IndexOfChild(ILayoutElement element)
        {
            return children.IndexOf(element as T);
        }

        public void InsertChildAt(int index, ILayoutElement element)
        {
            children.Insert(index, (T)element);
        }

        public void RemoveChild(ILayoutElement element)
        {
            children.Remove(element as T);
        }

        protected virtual void OnChildrenChanged()
        {
        }
    }

    public interface ILayoutPositionableElement : ILayoutElement
    {
        GridLength DockWidth { get; set; }
        GridLength DockHeight { get; set; }
    }

    public abstract class LayoutPositionableGroup<T> : LayoutGroup<T>, ILayoutPositionableElement where T : class, ILayoutElement
    {
        public GridLength DockWidth { get; set; } = new GridLength(1.0, GridUnitType.Star);
        public GridLength DockHeight { get; set; } = new GridLength(1.0, GridUnitType.Star);
        public double FloatingWidth { get; set; }
        public double FloatingHeight { get; set; }
        public double FloatingLeft { get; set; }
        public double FloatingTop { get; set; }
    }

    public class LayoutPanel : LayoutPositionableGroup<ILayoutPanelElement>, ILayoutPanelElement, ILayoutOrientableGroup
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutAnchorablePaneGroup : LayoutPositionableGroup<LayoutAnchorablePane>, ILayoutPanelElement, ILayoutOrientableGroup
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutDocumentPaneGroup : LayoutPositionableGroup<ILayoutDocumentPane>, ILayoutPanelElement, ILayoutOrientableGroup
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutAnchorablePane : LayoutPositionableGroup<LayoutAnchorable>, ILayoutPane
    {
        private LayoutAnchorable selected;

        /// <summary>The selected anchorable: the last one selected that is still in the pane, else the first.</summary>
        public LayoutContent SelectedContent
        {
            get { return selected != null && Children.Contains(selected) ? selected : Children.FirstOrDefault(); }
        }

        internal void Select(LayoutAnchorable anchorable)
        {
            selected = anchorable;
        }

        protected override void OnChildrenChanged()
        {
            if (selected != null && !Children.Contains(selected))
                selected = null;
        }
    }

    public class LayoutDocumentPane : LayoutPositionableGroup<LayoutContent>, ILayoutDocumentPane
    {
        private LayoutContent selected;

        public LayoutContent SelectedContent
        {
            get { return selected != null && Children.Contains(selected) ? selected : Children.FirstOrDefault(); }
        }

        internal void Select(LayoutContent content)
        {
            selected = content;
        }
    }

    /// <summary>
    /// In this stub a floating window is a plain group that takes any layout element, and Float
    /// puts a new pane into it. AvalonDock's floating windows are typed: an anchorable floating
    /// window holds a LayoutAnchorablePaneGroup as its RootPanel, and a document floating window
    /// holds its single LayoutDocument directly as RootDocument.
    /// </summary>
    public abstract class LayoutFloatingWindow : LayoutGroup<ILayoutElement>
    {
    }

    public class LayoutAnchorableFloatingWindow : LayoutFloatingWindow
    {
    }

    public class LayoutDocumentFloatingWindow : LayoutFloatingWindow
    {
    }

    /// <summary>A view placed in the layout: its id, title, icon and content, and its active/selected state.</summary>
    public abstract class LayoutContent : LayoutElement
    {
        private bool isActive;
        private bool isSelected;

        public string ContentId { get; set; }
        public string Title { get; set; }
        public ImageSource IconSource { get; set; }
        public object Content { get; set; }
        public bool CanClose { get; set; } = true;
        public bool CanFloat { get; set; } = true;
        public double FloatingWidth { get; set; }
        public double FloatingHeight { get; set; }
        public double FloatingLeft { get; set; }
        public double FloatingTop { get; set; }

        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Closed;
        public event EventHandler IsActiveChanged;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (value)
                {
                    if (Parent is LayoutDocumentPane)
                        ((LayoutDocumentPane)Parent).Select(this);
                    else if (Parent is LayoutAnchorablePane && this is LayoutAnchorable)
                        ((LayoutAnchorablePane)Parent).Select((LayoutAnchorable)this);
                }
            }
        }

        /// <summary>Only one content of a layout is active: activating this one deactivates the others.</summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive == value)
                    return;
                if (value)
                {
                    LayoutRoot root = Root as LayoutRoot;
                    if (root != null)
                    {
                        foreach (LayoutContent other in root.Descendents().OfType<LayoutContent>().ToArray())
                        {
                            if (other != this)
                                other.IsActive = false;
                        }
                    }
                    IsSelected = true;
                    if (this is LayoutDocument && root != null)
                        root.LastFocusedDocument = (LayoutDocument)this;
                }
                isActive = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsFloating
        {
            get
            {
                ILayoutElement element = Parent;
                while (element != null)
                {
                    if (element is LayoutFloatingWindow)
                        return true;
                    element = element.Parent;
                }
                return false;
            }
        }

        /// <summary>Where the content was docked before it floated or was hidden.</summary>
        internal ILayoutGroup PreviousContainer { get; set; }
        internal int PreviousContainerIndex { get; set; }

        internal void RememberContainer()
        {
            ILayoutGroup group = Parent as ILayoutGroup;
            if (group != null)
            {
                PreviousContainer = group;
                PreviousContainerIndex = group.IndexOfChild(this);
            }
        }

        public void Close()
        {
            CancelEventArgs args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (args.Cancel)
                return;
            if (Parent != null)
                Parent.RemoveChild(this);
            IsActive = false;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Puts the content into a floating window of its own.</summary>
        public void Float()
        {
            LayoutRoot root = Root as LayoutRoot;
            if (root == null || IsFloating)
                return;
            RememberContainer();
            bool anchorable = this is LayoutAnchorable;
            ILayoutGroup pane = anchorable ? (ILayoutGroup)new LayoutAnchorablePane() : new LayoutDocumentPane();
            LayoutFloatingWindow window = anchorable ? (LayoutFloatingWindow)new LayoutAnchorableFloatingWindow() : new LayoutDocumentFloatingWindow();
            window.Children.Add(pane);
            root.FloatingWindows.Add(window);
            pane.InsertChildAt(0, this);
        }

        /// <summary>Puts a floating content back where it was docked; throws when that place is gone.</summary>
        public void Dock()
        {
            if (!IsFloating)
                return;
            LayoutRoot root = Root as LayoutRoot;
            ILayoutGroup target = PreviousContainer;
            if (target == null || target.Root == null || target.Root != root)
                throw new InvalidOperationException("The content has no place to dock to.");
            target.InsertChildAt(Math.Min(PreviousContainerIndex, target.ChildrenCount), this);
            root.RemoveEmptyFloatingWindows();
        }
    }

    public class LayoutDocument : LayoutContent
    {
        /// <summary>Whether this is the document that was active last.</summary>
        public bool IsLastFocusedDocument
        {
            get { LayoutRoot root = Root as LayoutRoot; return root != null && root.LastFocusedDocument == this; }
        }
    }

    /// <summary>A tool view: can be hidden (kept in the root's Hidden list) and auto-hidden.</summary>
    public class LayoutAnchorable : LayoutContent
    {
        public bool CanHide { get; set; } = true;
        public bool CanAutoHide { get; set; } = true;
        public bool IsAutoHidden { get; private set; }

        public event EventHandler<CancelEventArgs> Hiding;

        public bool IsHidden
        {
            get { return Parent is LayoutRoot; }
        }

        public bool IsVisible
        {
            get { return Parent != null && !IsHidden; }
        }

        public void Hide()
        {
            Hide(true);
        }

        public void Hide(bool cancelable)
        {
            if (IsHidden)
                return;
            if (cancelable)
            {
                CancelEventArgs args = new CancelEventArgs();
                Hiding?.Invoke(this, args);
                if (args.Cancel)
                    return;
            }
            LayoutRoot root = Root as LayoutRoot;
            if (root == null)
                return;
            RememberContainer();
            IsActive = false;
            root.Hidden.Add(this);
            root.RemoveEmptyFloatingWindows();
        }

        public void Show()
        {
            if (!IsHidden)
                return;
            LayoutRoot root = (LayoutRoot)Parent;
            ILayoutGroup target = PreviousContainer;
            if (target != null && target.Root == root)
            {
                target.InsertChildAt(Math.Min(PreviousContainerIndex, target.ChildrenCount), this);
            }
            else
            {
                LayoutAnchorablePane pane = root.Descendents().OfType<LayoutAnchorablePane>().FirstOrDefault();
                if (pane == null)
                {
                    pane = new LayoutAnchorablePane();
                    root.RootPanel.Children.Add(pane);
                }
                pane.Children.Add(this);
            }
        }

        /// <summary>
        /// This stub only flips IsAutoHidden, and the anchorable stays where it is in the tree.
        /// AvalonDock moves the anchorable's pane into an anchor group on one side of the
        /// LayoutRoot, or back into the layout, which this stub's root does not have.
        /// </summary>
        public void ToggleAutoHide()
        {
            IsAutoHidden = !IsAutoHidden;
        }
    }

    /// <summary>The root of a layout: the root panel, the floating windows and the hidden anchorables.</summary>
    public class LayoutRoot : LayoutElement, ILayoutRoot, ILayoutContainer
    {
        private LayoutPanel rootPanel;

        public LayoutRoot()
        {
            Hidden.CollectionChanged += (s, e) => Adopt(this, Hidden, e);
            FloatingWindows.CollectionChanged += (s, e) => Adopt(this, FloatingWindows, e);
            RootPanel = new LayoutPanel();
        }

        public DockingManager Manager { get; internal set; }

        internal LayoutDocument LastFocusedDocument { get; set; }

        public LayoutPanel RootPanel
        {
            get { return rootPanel; }
            set
            {
                if (rootPanel != null && rootPanel.Parent == this)
                    rootPanel.SetParent(null);
                rootPanel = value;
                if (rootPanel != null)
                    rootPanel.MoveTo(this);
            }
        }

        public ObservableCollection<LayoutFloatingWindow> FloatingWindows { get; } = new ObservableCollection<LayoutFloatingWindow>();

        public ObservableCollection<LayoutAnchorable> Hidden { get; } = new ObservableCollection<LayoutAnchorable>();

        public IEnumerable<ILayoutElement> Children
        {
            get
            {
                if (rootPanel != null)
                    yield return rootPanel;
                foreach (LayoutFloatingWindow window in FloatingWindows)
                    yield return window;
                foreach (LayoutAnchorable anchorable in Hidden)
                    yield return anchorable;
            }
        }

        public int ChildrenCount
        {
            get { return Children.Count(); }
        }

        public void RemoveChild(ILayoutElement element)
        {
            if (element == rootPanel)
                RootPanel = null;
            else if (element is LayoutFloatingWindow)
                FloatingWindows.Remove((LayoutFloatingWindow)element);
            else if (element is LayoutAnchorable)
                Hidden.Remove((LayoutAnchorable)element);
        }

        internal void RemoveEmptyFloatingWindows()
        {
            foreach (LayoutFloatingWindow window in FloatingWindows.ToArray())
            {
                if (!window.Descendents().OfType<LayoutContent>().Any())
                    FloatingWindows.Remove(window);
            }
        }
    }

    public static class LayoutExtensions
    {
        /// <summary>All elements below the given one, depth first.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            ILayoutContainer container = element as ILayoutContainer;
            if (container == null)
                yield break;
            foreach (ILayoutElement child in container.Children.ToArray())
            {
                yield return child;
                foreach (ILayoutElement grandChild in child.Descendents())
                    yield return grandChild;
            }
        }
    }
}
