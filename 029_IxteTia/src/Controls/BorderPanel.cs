/*
 * Builds framed panels for WPF: a titled frame, an untitled one and one whose title is a check
 * box. The titled kinds share Frame, which docks the title control on top and puts a bordered
 * ContentControl below it; their PanelContent and title properties only pass through to those
 * inner controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxteTia.Controls
{
    /// <summary>
    /// A titled frame around a panel: the title label above, the panel content inside the border.
    /// </summary>
    public class BorderPanel : UserControl
    {
        /// <summary>
        /// The content is stretched both ways, so the hosted panel fills the whole bordered area.
        /// </summary>
        private readonly ContentControl panelContent = new ContentControl
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Stretch
        };

        public BorderPanel()
        {
            // The label is created in the constructor and shown by LabelContent; replacing
            // BorderLabel is not possible from outside.
            BorderLabel = new Label { Padding = new Thickness(2, 0, 2, 2) };
            Content = Frame(BorderLabel, panelContent);
        }

        public Label BorderLabel { get; private set; }

        // The title on top, the content inside a one-pixel border below it.
        internal static DockPanel Frame(UIElement title, UIElement content)
        {
            DockPanel panel = new DockPanel();
            // Only the title is docked to the top. The border is added last, and a DockPanel by
            // default lets its last child fill the space left over, so the content takes
            // everything below the title.
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            panel.Children.Add(new Border
            {
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(4),
                Child = content
            });
            return panel;
        }

        public object LabelContent
        {
            get { return BorderLabel.Content; }
            set { BorderLabel.Content = value; }
        }

        public object PanelContent
        {
            get { return panelContent.Content; }
            set { panelContent.Content = value; }
        }
    }

    /// <summary>
    /// A frame without title around a panel.
    /// </summary>
    public class UntitledBorderPanel : UserControl
    {
        public UntitledBorderPanel()
        {
            // The border is created without a child; callers supply the content through
            // PanelBorder.Child.
            PanelBorder = new Border
            {
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(4)
            };
            Content = PanelBorder;
        }

        public Border PanelBorder { get; private set; }
    }

    /// <summary>
    /// A frame whose title is a check box, around a panel.
    /// </summary>
    public class CheckBorderPanel : UserControl
    {
        private readonly ContentControl panelContent = new ContentControl
        {
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Stretch
        };

        public CheckBorderPanel()
        {
            BorderCheckBox = new CheckBox { Margin = new Thickness(2, 0, 2, 2) };
            // The check box takes the label's place in the same frame layout, so both titled
            // panels look alike.
            Content = BorderPanel.Frame(BorderCheckBox, panelContent);
        }

        public CheckBox BorderCheckBox { get; private set; }

        public object CheckBoxContent
        {
            get { return BorderCheckBox.Content; }
            set { BorderCheckBox.Content = value; }
        }

        /// <summary>
        /// The value is nullable because a CheckBox can also be in an indeterminate state.
        /// </summary>
        public bool? IsCheckBoxChecked
        {
            get { return BorderCheckBox.IsChecked; }
            set { BorderCheckBox.IsChecked = value; }
        }

        public object PanelContent
        {
            get { return panelContent.Content; }
            set { panelContent.Content = value; }
        }
    }
}
