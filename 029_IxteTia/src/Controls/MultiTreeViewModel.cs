/*
 * Fills a MultiTreeView from NTree snapshots and deltas, with Mute set to true and reset in
 * finally blocks. Unless the tree is client-only, it reports node deletes, expands and collapses,
 * and selection changes by running a WidgetTreeChangeCommand. Each command is addressed with the
 * WidgetPath stored in the view's Tag.
 */
using System.Windows;
using System.Windows.Input;
using Rennetor.NData;
using Rennetor.Util;
using Rennetor.Command;
using IxteTia;
using IxteTia.Bridge;

namespace IxteTia.Controls {
    public class MultiTreeViewModel : AbstractMultiTreeViewModel {
        /// <summary>
        /// Reads the client-only flag from the view once, at construction.
        /// </summary>
        public MultiTreeViewModel(MainWindow mainWindow, MultiTreeView treeView)
            :
            base(mainWindow, treeView) {
                clientOnlyTree = treeView.ClientOnlyTree;
        }
        /// <summary>
        /// Rebuilds from the tree's children, then applies the snapshot's selection under Mute; an
        /// empty selection is not applied.
        /// </summary>
        public void BuildTree(NTree nTree) {
            Rebuild(nTree.Children);
            Mute = true;
            try {
                if (nTree.Selection.Count > 0) {
                    SetSelection(nTree.Selection, true);
                }
            } finally {
                Mute = false;
            }
        }
        /// <summary>
        /// A delta that carries a whole tree is rebuilt through BuildTree. Any other delta,
        /// including a null one, goes to Update.
        /// </summary>
        public void ApplyChanges(NTreeDelta treeDelta) {
            Mute = true;
            try {
                if (treeDelta != null && treeDelta.Tree != null) {
                    BuildTree(treeDelta.Tree);
                } else {
                    Update(treeDelta);
                }
            } finally {
                Mute = false;
            }
        }
        /// <summary>
        /// Whether the tree is a pure client tree not bound to the server.
        /// </summary>
        bool clientOnlyTree = false;
        /// <summary>
        /// A client-only tree sends no delete command.
        /// </summary>
        public void DeleteNode(TreeViewItemModel item) {
            if (!clientOnlyTree) {
                WidgetPath widgetPath = (WidgetPath)treeView.Tag;
                mainWindow.CommandManager.Run(new WidgetTreeChangeCommand(mainWindow, widgetPath.PathTag,
                    widgetPath.ViewTag, WidgetTreeChangeCommand.ChangeType.DELETE_NODE, item.Tag));
            }
        }

        /// <summary>
        /// Sends EXPAND or COLLAPSE depending on the item's current IsExpanded value.
        /// </summary>
        protected override void HandleExpandChange(TreeViewItemModel item) {
            if (!clientOnlyTree) {
                WidgetPath widgetPath = (WidgetPath)treeView.Tag;
                if (item.IsExpanded) {
                    mainWindow.CommandManager.Run(new WidgetTreeChangeCommand(mainWindow, widgetPath.PathTag,
                        widgetPath.ViewTag, WidgetTreeChangeCommand.ChangeType.EXPAND, item.Tag));
                } else {
                    mainWindow.CommandManager.Run(new WidgetTreeChangeCommand(mainWindow, widgetPath.PathTag,
                        widgetPath.ViewTag, WidgetTreeChangeCommand.ChangeType.COLLAPSE, item.Tag));
                }
            }
        }
        /// <summary>
        /// The whole new selection array goes out as one SELECT command.
        /// </summary>
        protected override void HandleSelectionChange(string[] newSelection) {
            if (!clientOnlyTree) {
                WidgetPath widgetPath = (WidgetPath)treeView.Tag;
                mainWindow.CommandManager.Run(new WidgetTreeChangeCommand(mainWindow, widgetPath.PathTag,
                    widgetPath.ViewTag, WidgetTreeChangeCommand.ChangeType.SELECT, newSelection));
            }
        }
    }
}
