/*
 * Helpers that run WPF work on an element's own dispatcher thread. They call directly when already
 * on that thread and otherwise block on Dispatcher.Invoke. The ViewHandleContract overloads turn
 * an element into a native handle contract for add-in hosting. The popup helpers place a
 * CadDesktopView's grid in a new owned window and later close that window again.
 */
using MineLia;
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MainWindowInitializer
{
    public static class Extensions
    {
        /// <summary>
        /// Dispatcher.Invoke is synchronous, so on either path the caller waits until the action
        /// finishes and sees any exception it throws.
        /// </summary>
        public static void InvokeIfNecessary(this Grid grid, Action action)
        {
            if (grid.CheckAccess())
                action.Invoke();
            else grid.Dispatcher.Invoke(action);
        }

        public static INativeHandleContract ViewHandleContract(this Grid grid)
        {
            // The adapter is created on the grid's dispatcher thread, so the returned contract
            // comes from the thread that owns the grid.
            Func<INativeHandleContract> function = () => FrameworkElementAdapters.ViewToContractAdapter(grid);
            if (grid.CheckAccess())
            {
                return function.Invoke();
            }
            return grid.Dispatcher.Invoke(function);
        }

        public static INativeHandleContract ViewHandleContract(this Window window)
        {
            Func<INativeHandleContract> function = () => FrameworkElementAdapters.ViewToContractAdapter(window);
            if (window.CheckAccess())
            {
                return function.Invoke();
            }
            return window.Dispatcher.Invoke(function);
        }

        /// <summary>
        /// Sets the handler for the container controls frameworkElement using the same dispatcher as the frameworkElement.
        /// </summary>
        /// <param name="frameworkElement"></param>
        public static INativeHandleContract ViewHandleContract(this FrameworkElement frameworkElement)
        {
            // Use dispatcher to get contract for handler.
            Func<INativeHandleContract> function = () => FrameworkElementAdapters.ViewToContractAdapter(frameworkElement);
            if (frameworkElement.CheckAccess())
            {
                return function.Invoke();
            }
            return frameworkElement.Dispatcher.Invoke(function);
        }

        public static void ShowAsPopup(this CadDesktopView cadDesktopView, Window owner, CancelEventHandler OnClosing=null)
        {
            // Setting Visibility to Visible shows the window at once, non-modal and 700 wide by
            // 500 high, before its content is assigned.
            var popupWindow = new Window
            {
                Height = 500,
                Width = 700,
                Visibility = Visibility.Visible,
                Owner = owner
            };

            // IsPopup must be set before GetMainGrid, so the host is not sent ViewCreated and
            // later titles go to this window.
            cadDesktopView.IsPopup = true;
            popupWindow.Content = cadDesktopView.GetMainGrid();
            if (OnClosing != null)
            {
                popupWindow.Closing += OnClosing;
            }
        }

        public static void ClosePopupWindow(this CadDesktopView cadDesktopView)
        {
            if (cadDesktopView.IsPopup)
            {
                // Finds the window through the grid's direct parent; if the grid is no longer
                // directly inside a Window, nothing is closed.
                var window = cadDesktopView.GetMainGrid().Parent as Window;
                if(window!=null)
                    window.Close();
            }
        }
    }
}
