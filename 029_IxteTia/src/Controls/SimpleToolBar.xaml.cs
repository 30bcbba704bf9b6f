/*
 * Wraps a WrapPanel: Add places elements in order and Orientation reads and writes the panel's own
 * orientation, so the items wrap along that direction.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for SimpleToolBar.xaml
    /// </summary>
    public partial class SimpleToolBar : UserControl
    {
        public SimpleToolBar()
        {
            InitializeComponent();
        }

        public Orientation Orientation
        {
            get {return ToolBarPanel.Orientation;}
            set {ToolBarPanel.Orientation = value;}
        }

        public void Add(UIElement element)
        {
            ToolBarPanel.Children.Add(element);
        }
    }
}
