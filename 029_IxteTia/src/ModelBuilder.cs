/*
 * Keeps a multi-select tree view in step with the back end's model and turns user actions on it
 * into back-end commands. ApplyChanges rebuilds or patches the tree from an incoming window
 * message and restores the selection. Expand and selection changes are sent straight on as
 * commands. Opening a context menu stores the clicked item and issues a run-and-wait request;
 * ResponseAction fills and opens that item's menu from the answer, then clears the stored item.
 */
using System.Windows;
using System.Windows.Controls;
using IxteTia.Bridge;
using IxteTia.Controls;
using IxteTia.Controls.DragDrop;

namespace IxteTia
{
    public class ModelBuilder : AbstractMultiTreeViewModel, Rennetor.Communication.IRunAndWaitResponder
    {
        public string ModelTag { get; private set; }

        /// <summary>
        /// Holds a value only between OnContextMenuOpen and the matching ResponseAction, which
        /// clears it whatever happens.
        /// </summary>
        private MultiTreeViewItem contextMenuTreeViewItem;

        public ModelBuilder(MainWindow mainWindow, MultiTreeView treeView)
            : base(mainWindow, treeView)
        {
            treeView.DragDropHandler = new DragDropHandler(mainWindow);
        }

        public void ApplyChanges(Rennetor.NData.NMainWindow data)
        {
            // Mute is reset in the finally block, so an exception in Rebuild or Update cannot
            // leave it set.
            Mute = true;
            try
            {
                if (data.Tree != null)
                {
                    this.ModelTag = data.ModelTag;
                    Rebuild(data.Tree.Children);
                }

                // Deltas run after any rebuild, so they patch the new tree. TreeDelta is read
                // without a null check and must be at least an empty collection.
                foreach (Rennetor.NData.NTreeDelta delta in data.TreeDelta)
                    Update(delta);

                if (data.TreeContext != null)
                    SetSelection(data.TreeContext.Selection, true);
            }
            finally
            {
                Mute = false;
            }
        }

        protected override void HandleExpandChange(Controls.TreeViewItemModel item)
        {
            // Only a collapse calls TriggerFocusLost; both cases send the item's Tag and new
            // state.
            if (!item.IsExpanded)
                mainWindow.TriggerFocusLost();

            mainWindow.CommandManager.Run(new SetExpandedCommand(mainWindow,
                    item.Tag, item.IsExpanded));
        }

        protected override void HandleSelectionChange(string[] newSelection)
        {
            mainWindow.CommandManager.Run(new SetContextCommand(mainWindow, newSelection));
        }

        public override bool OnContextMenuOpen(IxteTia.Controls.MultiTreeViewItem treeViewItem)
        {
            this.contextMenuTreeViewItem = treeViewItem;
            var getContextMenu = new GetContextMenuCommand(mainWindow, GetSelectionObjects());
            mainWindow.CommandManager.RunAndWait(getContextMenu, this);
            // Returns straight after the request; the menu itself is filled later in
            // ResponseAction.
            return true;
        }

        public void ResponseAction(Rennetor.NData.CommandAnswer answer)
        {
            try
            {
                var cm = contextMenuTreeViewItem;
                if (answer.Menu != null && cm != null)
                {
                    bool show = WidgetUtil.GetContextMenu(mainWindow, cm.ContextMenu, answer.Menu, null);
                    cm.ContextMenu.Visibility = Visibility.Visible;
                    // IsOpen follows GetContextMenu's result, so a false return leaves the menu
                    // visible but closed.
                    cm.ContextMenu.IsOpen = show;
                }
            }
            finally
            {
                this.contextMenuTreeViewItem = null;
            }
        }
    }
}
