/*
 * Code-behind for the settings grid: it binds the given view model, keeps rows in source order,
 * widens the first column once rows appear, and puts detail level cells into edit mode on the
 * first click. The widening happens on Loaded and again on the first collection change that finds
 * rows, after which that handler unsubscribes.
 */
using RENNETOR.LiveLink.Revit.Interfaces;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public partial class ConfigurationSettingsView : UserControl
    {
        /// <summary>
        /// True until the first collection change that finds rows has widened the first column.
        /// </summary>
        bool firstTimePopulated = true;
        public ConfigurationSettingsView()
        {
            InitializeComponent();
        }

        public ConfigurationSettingsView(ConfigurationSettingsViewModel configurationSettingsViewModel)
        {
            InitializeComponent();
            Resources["ConfigurationSettingsModelDataSource"] = configurationSettingsViewModel;
            LayoutRoot.DataContext = configurationSettingsViewModel;

            // Only an ICollectionView source is handled; any existing sort is cleared along with
            // the column sort arrows, so rows keep their source order.
            var collectionView = ElementsDataGrid.ItemsSource as ICollectionView;
            if (collectionView != null)
            {
                collectionView.CollectionChanged += collectionView_CollectionChanged;
                if (collectionView.SortDescriptions.Count > 0)
                {
                    collectionView.SortDescriptions.Clear();

                    foreach (var dataGridColumn in ElementsDataGrid.Columns)
                    {
                        dataGridColumn.SortDirection = null;
                    }
                }
            }
        }

        void collectionView_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ElementsDataGrid.Items.Count > 0 && firstTimePopulated)
            {
                // Adds 10 to the measured width, e.g. 42 becomes 52, then unsubscribes so this
                // happens only once.
                ElementsDataGrid.Columns[0].Width = ElementsDataGrid.Columns[0].ActualWidth + 10;
                firstTimePopulated = false;
                var collectionView = ElementsDataGrid.ItemsSource as ICollectionView;
                if (collectionView != null)
                    collectionView.CollectionChanged -= collectionView_CollectionChanged;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ElementsDataGrid.Columns[0].Width = ElementsDataGrid.Columns[0].ActualWidth + 10;
        }

        public void CancelEdit()
        {
            if (ElementsDataGrid != null)
            {
                ElementsDataGrid.CancelEdit();
            }
        }

        /// <summary>
        /// Lets one click open the detail level editor: cells already editing are skipped, the cell
        /// gets focus if needed, and BeginEdit receives the mouse event only when the cell content
        /// is a ComboBox.
        /// </summary>
        private void DetailLevelCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            if (cell == null || cell.IsEditing)
                return;
           
            if (!cell.IsFocused)
            {
                cell.Focus();
            }
            ComboBox cb = cell.Content as ComboBox;
            if (cb != null)
            {
                ElementsDataGrid.BeginEdit(e);
            }
        }

    }
}
