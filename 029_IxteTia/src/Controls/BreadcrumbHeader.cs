/*
 * Builds a view's header out of standard WPF panels: a label stacked above a bar. The bar is split
 * into a left-docked strip for back/forth buttons and a strip of breadcrumbs that fills the rest.
 * The controls only lay out empty panels, and callers fill them through the exposed properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// The header of a view: a text, and a bar with back/forth buttons and the breadcrumbs of the
    /// panes the user went through.
    /// </summary>
    public class BreadcrumbHeader : UserControl
    {
        public BreadcrumbHeader()
        {
            Text = new Label();
            BreadcrumbBar = new BreadcrumbBar();
            StackPanel panel = new StackPanel();
            panel.Children.Add(Text);
            panel.Children.Add(BreadcrumbBar);
            Content = panel;
        }

        public Label Text { get; private set; }

        public BreadcrumbBar BreadcrumbBar { get; private set; }
    }

    public class BreadcrumbBar : UserControl
    {
        public BreadcrumbBar()
        {
            BackAndForths = new StackPanel { Orientation = Orientation.Horizontal };
            Breadcrumbs = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(BackAndForths, Dock.Left);
            panel.Children.Add(BackAndForths);
            // Added last, so with DockPanel's default LastChildFill the breadcrumbs take all the
            // width the back/forth strip leaves.
            panel.Children.Add(Breadcrumbs);
            Content = panel;
        }

        public StackPanel BackAndForths { get; private set; }

        public StackPanel Breadcrumbs { get; private set; }
    }
}
