/*
 * Hosts the preferences panel; the constructor that takes a view model puts it in place of the
 * instance the XAML creates.
 */
namespace RENNETOR.LiveLink.Revit.WPF
{
    using System.Windows.Controls;

    public partial class PreferencesView : UserControl
    {
        public PreferencesView()
        {
            InitializeComponent();
        }

        public PreferencesView(PreferencesViewModel preferenceViewModel)
        {
            InitializeComponent();
            Resources["PreferencesViewModelDataSource"] = preferenceViewModel;
            LayoutRoot.DataContext = null;
            LayoutRoot.DataContext = preferenceViewModel;
        }
    }
}
