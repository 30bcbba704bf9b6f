using System.Windows;
using IxteTia.Bridge;

namespace IxteTia.Controls
{
    /// <summary>
    /// Tells the server when the user expands or collapses a section of a form.
    /// </summary>
    public class SectionExpandEventHandler
    {
        private readonly string formTag;
        private readonly string sectionTag;
        private readonly MainWindow mainWindow;
        private readonly Section section;

        public SectionExpandEventHandler(string formTag, string sectionTag, MainWindow mainWindow, Section section)
        {
            this.formTag = formTag;
            this.sectionTag = sectionTag;
            this.mainWindow = mainWindow;
            this.section = section;
        }

        public void HandleExpanded(object sender, RoutedEventArgs e)
        {
            Send(true);
        }

        public void HandleCollapsed(object sender, RoutedEventArgs e)
        {
            Send(false);
        }

        private void Send(bool expanded)
        {
            WidgetPath path = section.Tag as WidgetPath;
            if (path == null || path.IsMute)
            {
                return;
            }
            mainWindow.CommandManager.Run(new WidgetSectionChangeCommand(mainWindow, formTag, path.ViewTag, sectionTag,
                expanded.ToString()));
        }
    }
}
