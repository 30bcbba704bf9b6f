/*
 * Two small fixed-size windows share one layout: the protected constructor puts a given text block
 * above an OK button and titles the window with the product's full name. The help window passes
 * the command line usage text in a monospaced font; the version window passes the version string.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxteTia
{
    /// <summary>
    /// Shows the command line options of the desktop (-h).
    /// </summary>
    public class ShowHelpWindow : Window
    {
        /// <summary>
        /// The column alignment in this text relies on the monospaced Consolas font that the
        /// parameterless constructor sets.
        /// </summary>
        private const string HelpText =
            "Usage: CsAssembly [mode] [options]\n\n" +
            "Modes:\n" +
            "  client                connect to a server (connect window or -connect)\n" +
            "  mphclient             connect to a server as a model client\n" +
            "  appclient             connect to an application server\n" +
            "  application <file>    run the application in the file\n" +
            "  test                  run the test suite\n" +
            "  (none)                start a local server\n\n" +
            "Options:\n" +
            "  -h, -help             show this help\n" +
            "  -v, -version          show the version\n" +
            "  -host <name>          server host\n" +
            "  -port <number>        server port\n" +
            "  -user <name>          user name\n" +
            "  -connect              connect at once, reading the password from the console\n" +
            "  -encryption           use an encrypted connection\n" +
            "  -passwd nostore       do not remember the password\n" +
            "  -3drend ogl|dx9|sw    3D renderer\n" +
            "  -open <file>          open a model\n" +
            "  -<name> <value>       set the property cs.<name>\n" +
            "  -D<name>=<value>      set the property <name>\n";

        public ShowHelpWindow()
            : this(new TextBlock { Text = HelpText, FontFamily = new System.Windows.Media.FontFamily("Consolas") })
        {
        }

        /// <summary>
        /// A window with the product's name as title, the text and an OK button (the version window too).
        /// </summary>
        protected ShowHelpWindow(TextBlock text)
        {
            // Both windows get their title from Version.GetFullName, so only the body text differs
            // between them.
            Title = Rennetor.Util.Version.GetFullName();
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // IsDefault and IsCancel together let both Enter and Escape trigger the button, whose
            // click closes the window.
            Button ok = new Button { Content = "OK", MinWidth = 75, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right };
            ok.Click += (s, e) => Close();
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            // This overwrites the bottom margin of the caller's text block, spacing it from the
            // button.
            text.Margin = new Thickness(0, 0, 0, 8);
            panel.Children.Add(text);
            panel.Children.Add(ok);
            Content = panel;
        }
    }

    /// <summary>
    /// Shows the name and version of the desktop (-v).
    /// </summary>
    public class ShowVersionWindow : ShowHelpWindow
    {
        /// <summary>
        /// Reuses the base layout; unlike the help text, the version string keeps the default font.
        /// </summary>
        public ShowVersionWindow()
            : base(new TextBlock { Text = Rennetor.Util.Version.GetVersionString() })
        {
        }
    }
}
