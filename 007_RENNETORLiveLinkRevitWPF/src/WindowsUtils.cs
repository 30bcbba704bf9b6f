/*
 * Builds a new RennetorGuiWindow, sets its title from the argument and returns it typed as a plain
 * Window.
 */
using System.Windows;
using System.Windows.Interop;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class WindowsUtils
    {
        public static Window CreateRennetorGuiWindow(string title)
        {
            Window resultView = new RennetorGuiWindow();
            resultView.Title = title;
            return resultView;
        }
    }
}
