/*
 * Code-behind for a WPF window whose constructor only loads the window's XAML markup through
 * InitializeComponent.
 */
using System.Windows;

namespace RENNETOR.LiveLink.Revit.WPF
{
    /// <summary>
    /// Interaction logic for RennetorGuiWindow.xaml
    /// </summary>
    public partial class RennetorGuiWindow : Window
    {
        public RennetorGuiWindow()
        {
            InitializeComponent();
        }
    }
}
