/*
 * A user control for configurations that can be built without data or bound to a given view model.
 */
using System.Windows;
using System.Windows.Controls;
using RENNETOR.LiveLink.Revit.WPF.ViewModels;

namespace RENNETOR.LiveLink.Revit.WPF
{
    /// <summary>
    /// Interaction logic for ConfigurationsView.xaml
    /// </summary>
    public partial class ConfigurationsView : UserControl
    {
        public ConfigurationsView()
        {
            InitializeComponent();
        }

        public ConfigurationsView(ConfigurationsViewModel configurationsViewModel)
        {
            InitializeComponent();
            // Lets markup that looks up this resource key find the view model.
            this.Resources["ConfigurationsModelDataSource"] = configurationsViewModel;
            // Clearing first makes the next assignment a real change even for the same instance,
            // so bindings refresh.
            ConfigurationsGrid.DataContext = null;
            ConfigurationsGrid.DataContext = configurationsViewModel;
        }
    }
}
