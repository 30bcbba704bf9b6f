/*
 * Leaves item context menus to the tree's AbstractMultiTreeViewModel. The view model's
 * OnContextMenuOpen result decides whether the opening event is handled.
 */
using System.Windows.Controls;
using MineLia.Util;

namespace IxteTia.Controls
{
	public partial class ModelTree
	{
		public ModelTree()
		{
			InitializeComponent();
		}

		private void MultiTreeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			var treeViewItem = ControlsUtil.VisualUpwardSearch<MultiTreeViewItem>(e.OriginalSource as System.Windows.DependencyObject) as MultiTreeViewItem;
			var viewModel = (treeViewItem?.ParentView.DataContext as AbstractMultiTreeViewModel);
			if (treeViewItem != null && viewModel != null)
				e.Handled = viewModel.OnContextMenuOpen(treeViewItem);
		}
	}
}
