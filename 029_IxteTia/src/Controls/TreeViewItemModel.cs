using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using Rennetor.NData;

namespace IxteTia.Controls
{
    /// <summary>
    /// Something that holds tree items: the tree model itself or a tree item.
    /// </summary>
    public interface ITreeViewItemModelContainer
    {
        ObservableCollection<TreeViewItemModel> Children { get; }

        ITreeViewItemModelContainer Parent { get; }

        /// <summary>
        /// The index in the parent's children (0 for the tree model).
        /// </summary>
        int Position { get; }
    }

    /// <summary>
    /// One node of a server tree as the tree view shows it: tag, labels, icon, tool tip, children and
    /// the expanded and selected states. The tree model is told when the user changes those states.
    /// </summary>
    public class TreeViewItemModel : ITreeViewItemModelContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Tag of the placeholder child of a node whose children the server has not sent yet.
        /// </summary>
        public const string DUMMY = "DUMMY";

        private readonly AbstractMultiTreeViewModel tree;
        private bool isExpanded;
        private bool isSelected;
        private string mainLabel;
        private string identifierLabel;
        private string additionalLabel;
        private bool isEnabled = true;
        private ImageSource icon;
        private string toolTip;

        public event PropertyChangedEventHandler PropertyChanged;

        public TreeViewItemModel(AbstractMultiTreeViewModel tree, ITreeViewItemModelContainer parent, string tag)
        {
            this.tree = tree;
            Parent = parent;
            Tag = tag;
            Children = new ObservableCollection<TreeViewItemModel>();
        }

        public string Tag { get; private set; }

        public ITreeViewItemModelContainer Parent { get; internal set; }

        public ObservableCollection<TreeViewItemModel> Children { get; private set; }

        public int Position
        {
            get { return Parent == null ? 0 : Parent.Children.IndexOf(this); }
        }

        /// <summary>
        /// The positions from the root down to this node; orders nodes as the tree shows them.
        /// </summary>
        public int[] SortKey
        {
            get
            {
                List<int> key = new List<int>();
                ITreeViewItemModelContainer node = this;
                while (node is TreeViewItemModel)
                {
                    key.Insert(0, node.Position);
                    node = node.Parent;
                }
                return key.ToArray();
            }
        }

        public string MainLabel
        {
            get { return mainLabel; }
            set { mainLabel = value; Notify("MainLabel"); }
        }

        public string IdentifierLabel
        {
            get { return identifierLabel; }
            set { identifierLabel = value; Notify("IdentifierLabel"); }
        }

        public string AdditionalLabel
        {
            get { return additionalLabel; }
            set { additionalLabel = value; Notify("AdditionalLabel"); }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; Notify("IsEnabled"); }
        }

        public ImageSource Icon
        {
            get { return icon; }
            set { icon = value; Notify("Icon"); }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; Notify("ToolTip"); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    Notify("IsExpanded");
                    tree.OnExpandedChanged(this);
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    Notify("IsSelected");
                    tree.OnSelectedChanged(this);
                }
            }
        }

        /// <summary>
        /// Takes the label, icon and tool tip the server sent.
        /// </summary>
        internal void SetLabel(NTreeLabel label, NIcon nIcon, string nToolTip)
        {
            if (label != null)
            {
                MainLabel = label.MainText;
                IdentifierLabel = label.IdentifierText;
                AdditionalLabel = label.AdditionalText;
                IsEnabled = label.Enabled;
            }
            Icon = nIcon != null && nIcon.Name != null ? WidgetUtil.GetImageSource(nIcon) : null;
            ToolTip = nToolTip;
        }

        /// <summary>
        /// Sets the expanded state the server sent, without telling the server.
        /// </summary>
        internal void SetExpandedQuietly(bool expanded)
        {
            if (isExpanded != expanded)
            {
                isExpanded = expanded;
                Notify("IsExpanded");
            }
        }

        internal void SetSelectedQuietly(bool selected)
        {
            if (isSelected != selected)
            {
                isSelected = selected;
                Notify("IsSelected");
            }
        }

        private void Notify(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        public override string ToString()
        {
            return MainLabel;
        }
    }

    /// <summary>
    /// Orders tree nodes as the tree shows them (by their sort keys).
    /// </summary>
    public class SortKeyComparer : IComparer<int[]>
    {
        public static readonly SortKeyComparer Instance = new SortKeyComparer();

        public int Compare(int[] x, int[] y)
        {
            for (int i = 0; i < x.Length && i < y.Length; i++)
            {
                if (x[i] != y[i])
                {
                    return x[i].CompareTo(y[i]);
                }
            }
            return x.Length.CompareTo(y.Length);
        }
    }
}
