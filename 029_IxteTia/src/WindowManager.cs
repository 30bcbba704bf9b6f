using System.Collections;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;

namespace IxteTia
{
    /**
     * This class manages the application windows.
     */
    public class WindowManager : IEnumerable<MainWindow>
    {
        // A hashmap over all application windows that are open.
        private Dictionary<string, MainWindow> windows = new Dictionary<string, MainWindow>();

        /**
         * The number of open windows.
         */
        public int Count
        {
            get { return this.windows.Count; }
        }

        public void AddWindow(MainWindow window)
        {
            windows.Add(window.Tag, window);
        }

        public void RemoveWindow(string tag)
        {
            windows.Remove(tag);
        }

        public bool HasWindow(string tag)
        {
            return windows.ContainsKey(tag);
        }

        public MainWindow GetWindow(string tag)
        {
            return windows[tag];
        }

        public void ReTag(string oldTag, string newTag, string xTag)
        {
            MainWindow window = windows[oldTag];
            windows.Remove(oldTag);
            window.Tag = newTag;
            window.XTag = xTag;
            windows.Add(newTag, window);
        }

        /**
         * Gets the actual top-most window.
         *
         * This might be a dialog belonging to a different control node.
         */
        public MainWindow GetTopMostWindow()
        {
            // Check if a "topmost" window is open. The "Topmost" concept means that
            // a window will be on top of every other window on the desktop. Which
            // of the topmost windows is currently selected is stored in an window
            // property instead of a stack or similiar because its position on top
            // is ensured at creation.
            foreach (MainWindow window in this.windows.Values)
            {
                if (window.MainView != null && window.MainView.IsTopmost())
                {
                    return window;
                }
            }

            // Check if a dialog window is open
            foreach (MainWindow window in this.windows.Values)
            {
                if (window.DialogViewManager != null && window.DialogViewManager.IsDialogViewShown())
                {
                    return window;
                }
            }

            // Check if a progress window is open
            foreach (MainWindow window in this.windows.Values)
            {
                if (window.ProgressWindow != null && window.ProgressWindow.IsActive)
                {
                    return window;
                }
            }

            if (this.windows.Count > 0)
            {
                foreach (MainWindow window in this.windows.Values)
                {
                    if (window.MainView != null && window.MainView.GetVisible())
                    {
                        return window;
                    }
                }
                return this.windows.Values.First();
            }
            return null;
        }

        /**
         * Gets a dispatcher associated with the UI thread.
         */
        public Dispatcher GetDispatcher()
        {
            if (this.windows.Count > 0)
            {
                return this.windows.Values.First().MainView.GetDispatcher();
            }
            else
            {
                return Dispatcher.CurrentDispatcher;
            }
        }

        public IEnumerator<MainWindow> GetEnumerator()
        {
            return this.windows.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.windows.Values.GetEnumerator();
        }
    }
}
