using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IxteTia.Controls
{
    /// <summary>
    /// A button of a view's tool bar: an icon and/or a text, acting as a push, toggle or radio button,
    /// as an arrow button with a menu, or as a menu button. OpenMenu is raised when the button's menu
    /// is to be filled: on a click of a menu button, when the context menu of an arrow button opens.
    /// </summary>
    public class ToolBarButton : ToggleButton
    {
        public enum Type
        {
            Push,
            Toggle,
            Radio,
            Arrow,
            Menu
        }

        private readonly Image image = new Image { Width = 16, Height = 16, Visibility = Visibility.Collapsed };
        private readonly TextBlock text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Visibility = Visibility.Collapsed };

        public event PropertyChangedEventHandler OpenMenu;

        public ToolBarButton()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(image);
            panel.Children.Add(text);
            Content = panel;
            ButtonType = Type.Push;
            ContextMenuOpening += (s, e) =>
            {
                if (ButtonType == Type.Arrow)
                {
                    RaiseOpenMenu();
                }
            };
        }

        public Type ButtonType { get; set; }

        public ImageSource Icon
        {
            get { return image.Source; }
            set
            {
                image.Source = value;
                image.Visibility = value == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string Text
        {
            get { return text.Text; }
            set
            {
                text.Text = value;
                text.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        protected override void OnToggle()
        {
            switch (ButtonType)
            {
                case Type.Toggle:
                    base.OnToggle();
                    break;
                case Type.Radio:
                    IsChecked = true;
                    break;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (ButtonType == Type.Menu)
            {
                RaiseOpenMenu();
            }
        }

        private void RaiseOpenMenu()
        {
            PropertyChangedEventHandler handler = OpenMenu;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("OpenMenu"));
            }
        }
    }
}
