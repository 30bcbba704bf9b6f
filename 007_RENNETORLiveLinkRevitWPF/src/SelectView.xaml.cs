/*
 * Hosts the view picker tree and copies each tree selection into the view model stored under the
 * resource key.
 */
namespace RENNETOR.LiveLink.Revit.WPF
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SelectView : UserControl
    {
        public SelectView()
        {
            InitializeComponent();
        }

        public SelectView(SelectViewModel selectViewModel)
        {
            InitializeComponent();
            Resources["SelectViewModelDataSource"] = selectViewModel;
            LayoutRoot.DataContext = null;
            LayoutRoot.DataContext = selectViewModel;
        }

        /// <summary>
        /// A selected ViewInfo becomes SelectedView; a category node or an empty selection sets it
        /// to null, so only a leaf view ever counts as chosen.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            
            SelectViewModel selectViewModel = Resources["SelectViewModelDataSource"] as SelectViewModel;
            var info = e.NewValue as ViewInfo;
            if (info != null)
            {
                if (selectViewModel != null) selectViewModel.SelectedView = info;
            }
            else if (selectViewModel != null) selectViewModel.SelectedView = null;
        }
    }
}
