using System.Windows;
using System.Windows.Controls;
using MineLia.Util;
using Rennetor.NData;
using IxteTia.Bridge;

namespace IxteTia.Controls
{
    /// <summary>
    /// Fills a widget's context menu from the server when it is about to open; an empty menu is not shown.
    /// </summary>
    public class ContextMenuHandler
    {
        protected readonly MainWindow mainWindow;
        protected readonly FrameworkElement control;

        public ContextMenuHandler(MainWindow mainWindow, FrameworkElement control)
        {
            this.mainWindow = mainWindow;
            this.control = control;
        }

        public void WidgetContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            FrameworkElement target = FindMenuTarget(e);
            WidgetPath path = control.Tag as WidgetPath;
            if (target == null || target.ContextMenu == null || path == null)
            {
                e.Handled = true;
                return;
            }
            CommandAnswer answer = mainWindow.CommandManager.RunAndWait(
                new GetContextMenuCommand(mainWindow, path.PathTag, null, path.ViewTag));
            bool show = answer != null && answer.Menu != null &&
                WidgetUtil.GetContextMenu(mainWindow, target.ContextMenu, answer.Menu, path.ViewTag);
            if (target != control)
            {
                target.ContextMenu.Visibility = Visibility.Visible;
                target.ContextMenu.IsOpen = show;
                e.Handled = true;
            }
            else if (!show)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The element whose context menu is shown.
        /// </summary>
        protected virtual FrameworkElement FindMenuTarget(ContextMenuEventArgs e)
        {
            return control;
        }
    }

    /// <summary>
    /// Fills the context menu of the item of type T the mouse is over (for example a tree item).
    /// </summary>
    public class ContextMenuHandlerWithSearch<T> : ContextMenuHandler where T : FrameworkElement
    {
        public ContextMenuHandlerWithSearch(MainWindow mainWindow, FrameworkElement control)
            : base(mainWindow, control)
        {
        }

        protected override FrameworkElement FindMenuTarget(ContextMenuEventArgs e)
        {
            return ControlsUtil.VisualUpwardSearch<T>(e.OriginalSource as DependencyObject) as T;
        }
    }
}
