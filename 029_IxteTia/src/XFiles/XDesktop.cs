/*
 * Reports the main view's width, height and maximized state by reading each value inside a
 * Player.Execute callback that writes into a local captured by the lambda; getDesktop returns the
 * instance itself.
 */
using System.Windows;
using Rennetor.Util;

namespace IxteTia.XFiles
{
    /// <summary>
    /// Defines the behaviour of the Desktop object  
    /// </summary>
    public class XDesktop : X
    {
        public XDesktop(MainWindow mainWindow)
            : base (mainWindow)
        {
        }

        public override XDesktop getDesktop()
        {
            return this;
        }

        public int getWidth()
        {
            // Stays 0 unless the callback has run by the return; the double from GetWidth is
            // truncated by the cast, so 800.7 becomes 800.
            int width = 0;
            Player.Execute(() =>
            {
                width = (int)MainWindow.MainView.GetWidth();
            });
            return width;
        }

        public int getHeight()
        {
            int height = 0;
            Player.Execute(() =>
            {
                height = (int)MainWindow.MainView.GetHeight();
            });
            return height;
        }

        public bool isMaximized()
        {
            bool maximized = false;
            Player.Execute(() =>
            {
                maximized = (MainWindow.MainView.GetWindowState() == WindowState.Maximized);
            });
            return maximized;
        }
    }
}
