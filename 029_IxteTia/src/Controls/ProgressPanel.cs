using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// The content of the progress view: a grid holding the progress view control.
    /// </summary>
    public class ProgressPanel : UserControl
    {
        public ProgressPanel()
        {
            ProgressView = new ProgressView { Name = "ProgressView" };
            MainPanel = new Grid();
            MainPanel.Children.Add(ProgressView);
            Content = MainPanel;
        }

        public Grid MainPanel { get; private set; }

        public ProgressView ProgressView { get; private set; }
    }
}
