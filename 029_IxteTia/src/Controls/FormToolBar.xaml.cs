using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// Interaction logic for FormToolBar.xaml
    /// </summary>
    public partial class FormToolBar : UserControl
    {
        public FormToolBar()
        {
            InitializeComponent();
        }
    }
}
