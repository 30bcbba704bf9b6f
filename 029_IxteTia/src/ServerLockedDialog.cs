/*
 * A modal notice the user cannot close: OnClosing cancels every close until ForceClose has set its
 * flag. The caller fills the exposed HostName and UserName text blocks, which sit under a wrapping
 * message in a two-column grid.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Rennetor.Util;

namespace IxteTia
{
    /// <summary>
    /// Shown while another client holds the server: it names that client's host and user and stays
    /// open until the server is free again (ForceClose).
    /// </summary>
    public class ServerLockedDialog : Window
    {
        /// <summary>
        /// Set only by ForceClose; while it is false, every close attempt, including the title bar
        /// button, is cancelled.
        /// </summary>
        private bool forceClose;

        public ServerLockedDialog()
        {
            Title = FlLocale.getString("Server_is_locked", true);
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            HostName = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };
            UserName = new TextBlock { Margin = new Thickness(4, 2, 4, 2) };

            Grid grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Three auto-height rows: row 0 holds the message, rows 1 and 2 hold host and user.
            for (int i = 0; i < 3; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            TextBlock message = new TextBlock
            {
                Text = FlLocale.getString("The_server_is_busy_with_another_client_Waiting_for_it_to_finish"),
                Margin = new Thickness(4, 2, 4, 8),
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 400
            };
            Grid.SetColumnSpan(message, 2);
            grid.Children.Add(message);
            AddRow(grid, 1, FlLocale.getString("Host") + ":", HostName);
            AddRow(grid, 2, FlLocale.getString("User") + ":", UserName);
            Content = grid;
        }

        /// <summary>
        /// Puts the label in column 0 and the given value block in column 1 of the same row; the
        /// value block keeps its own margin.
        /// </summary>
        private static void AddRow(Grid grid, int row, string label, TextBlock value)
        {
            TextBlock labelBlock = new TextBlock { Text = label, Margin = new Thickness(4, 2, 4, 2) };
            Grid.SetRow(labelBlock, row);
            Grid.SetRow(value, row);
            Grid.SetColumn(value, 1);
            grid.Children.Add(labelBlock);
            grid.Children.Add(value);
        }

        public TextBlock HostName { get; private set; }

        public TextBlock UserName { get; private set; }

        public MainWindow MainWindow { get; set; }

        /// <summary>
        /// Closes the dialog once the server is no longer locked.
        /// </summary>
        public void ForceClose()
        {
            // The flag must be set before Close, because Close runs OnClosing, which would
            // otherwise cancel.
            forceClose = true;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!forceClose)
            {
                // Cancelling leaves the dialog open; only ForceClose gets past this check.
                e.Cancel = true;
            }
        }
    }
}
