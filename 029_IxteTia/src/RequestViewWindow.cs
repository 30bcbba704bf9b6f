/*
 * Builds a modal text prompt in code: a wrapping question, a text box seeded with the default
 * answer, and OK and Cancel buttons. OK copies the box into Answer and sets DialogResult; Cancel,
 * through IsCancel, closes without touching Answer, so Answer stays null.
 */
using System.Windows;
using System.Windows.Controls;
using Rennetor.Util;

namespace IxteTia
{
    /// <summary>
    /// Asks the user for a text: the question, a field with the default answer, OK and Cancel.
    /// Answer is the text entered, or null when the dialog was cancelled.
    /// </summary>
    public class RequestViewWindow : Window
    {
        private readonly TextBox answerBox;

        public RequestViewWindow(Window owner, string title, string question, string defaultAnswer)
        {
            // WPF refuses an Owner that has never been shown, so a null or hidden owner falls back
            // to centering on the screen.
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            // A null default answer becomes an empty box.
            answerBox = new TextBox { Text = defaultAnswer ?? "", MinWidth = 300, Margin = new Thickness(0, 4, 0, 8) };
            Button ok = new Button { Content = FlLocale.getString("OK"), MinWidth = 75, Margin = new Thickness(0, 0, 6, 0), IsDefault = true };
            Button cancel = new Button { Content = FlLocale.getString("Cancel"), MinWidth = 75, IsCancel = true };
            ok.Click += (s, e) =>
            {
                // Answer is set before DialogResult, because setting DialogResult closes a window
                // opened with ShowDialog.
                Answer = answerBox.Text;
                DialogResult = true;
            };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = question, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            panel.Children.Add(answerBox);
            panel.Children.Add(buttons);
            Content = panel;

            // Selecting all on load lets the first keystroke replace the whole default answer.
            Loaded += (s, e) =>
            {
                answerBox.SelectAll();
                answerBox.Focus();
            };
        }

        public string Answer { get; private set; }
    }
}
