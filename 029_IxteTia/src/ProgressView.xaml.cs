/*
 * Shows a job's progress in a grid declared in XAML: a message line, five column headers, and ten
 * detail rows, each with five labels and a stop button. The same state is mirrored in the main
 * window's status bar. Init creates the cells lazily on the first Update or Clear, because it
 * needs the main window to look up the stop-button style. Update picks one of three modes from the
 * progress info: attached, active for the app, or cleared. Each stop button's Tag carries its row
 * index, which StopClick sends back as the level to stop.
 */
using System.Windows;
using System.Windows.Controls;
using MineLia.Controls;
using Rennetor.NData;
using IxteTia.Bridge;

namespace IxteTia
{
    public partial class ProgressView : UserControl
    {
        /// <summary>
        /// The XAML grid has 12 rows (message, headers, ten detail rows) and 6 columns; the sixth
        /// holds the stop buttons.
        /// </summary>
        private const int NDetailRows = 10;
        private const int NDetailColumns = 5;
        private readonly Label[] ColumnHeaders = new Label[NDetailColumns];
        private readonly Button[] StopButtons = new Button[NDetailRows];
        private readonly Label[,] ProgressLabels = new Label[NDetailRows, NDetailColumns];
        private MainWindow mainWindow;
        /// <summary>
        /// Guards Init so the controls are added to the grid only once, while mainWindow is
        /// replaced on every call.
        /// </summary>
        private bool initialized;

        public ProgressView()
        {
            InitializeComponent();
        }

        private void Init(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            if (!this.initialized)
            {
                this.initialized = true;
                int irow, icol;

                for (icol = 0; icol < NDetailColumns; icol++)
                {
                    // Headers go in grid row 1, below the message label in row 0.
                    irow = 1;
                    var label = ColumnHeaders[icol] = new Label();
                    label.Content = "";
                    label.FontWeight = FontWeights.Bold;
                    Grid.SetRow(label, irow);
                    Grid.SetColumn(label, icol);
                    DetailGrid.Children.Add(label);
                }

                // FindResource throws if the key is missing; a resource that is not a Style gives
                // a null style.
                Style style = mainWindow.MainView.FindResource("ProgressStopButton") as Style;
                for (irow = 0; irow < NDetailRows; irow++)
                {
                    // Detail row irow sits in grid row irow + 2, so row 0 is in grid row 2 and row
                    // 9 is in grid row 11, the last declared row.
                    int row = irow + 2;
                    for (icol = 0; icol < NDetailColumns; icol++)
                    {
                        var label = ProgressLabels[irow, icol] = new Label();
                        label.Content = "";
                        Grid.SetRow(label, row);
                        Grid.SetColumn(label, icol);
                        DetailGrid.Children.Add(label);
                    }

                    var button = StopButtons[irow] = new Button();
                    button.Content = "";
                    button.Style = style;
                    button.Visibility = Visibility.Collapsed;
                    // Stored as a string and parsed back into the level in StopClick.
                    button.Tag = irow.ToString();
                    button.Click += StopClick;
                    Grid.SetRow(button, row);
                    // Column index 5 is the sixth grid column, to the right of the five labels.
                    Grid.SetColumn(button, NDetailColumns);
                    DetailGrid.Children.Add(button);
                }
            }
        }

        private IStatusBar GetStatusBar()
        {
            return mainWindow.MainView.GetStatusBar();
        }

        public void Update(MainWindow mainWindow, NProgressInfo info)
        {
            Init(mainWindow);
            IStatusBar statusBar = GetStatusBar();
            // Attached mode clears the message and hides status-bar progress but still updates
            // cancel; the detail rows keep their last state.
            if (info.AttachVisible)//#Attach
            {
                message.Content = "";
                if (statusBar != null)
                {
                    statusBar.HideProgress(true);
                    statusBar.SetCancel(info.CancelVisible, info.CancelEnabled, info.CancelIcon, info.CancelTooltip,
                                        info.ProgressTooltip);
                }
            }
            else if (info.ProgressTarget() == ProgressTarget.PROGRESS_VIEW)//#Active
            {
                message.Content = info.Message;

                if (statusBar != null)
                {
                    statusBar.ShowProgress(info.Work);
                    statusBar.SetCancel(info.CancelVisible, info.CancelEnabled, info.CancelIcon, info.CancelTooltip,
                                        info.ProgressTooltip);
                    statusBar.ProgressMessage(info.Message);
                }

                // Indexing requires at least five DetailHeaders, at least ten DetailLevels of five
                // strings each, and ten entries in both DetailLevelEnabled and StopVisible;
                // shorter data throws.
                for (int j = 0; j < NDetailColumns; j++)
                {
                    ColumnHeaders[j].Content = info.DetailHeaders[j];
                }

                string[][] proglabels = info.DetailLevels.ToArray();
                for (int i = 0; i < NDetailRows; i++)
                {
                    for (int j = 0; j < NDetailColumns; j++)
                    {
                        // Each cell gets a new TextBlock on every update.
                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = proglabels[i][j];
                        ProgressLabels[i, j].Content = textBlock;
                        ProgressLabels[i, j].IsEnabled = info.DetailLevelEnabled[i];
                        ProgressLabels[i, j].Visibility = info.DetailLevelEnabled[i]
                                                              ? Visibility.Visible
                                                              : Visibility.Collapsed;
                    }

                    // Every row gets the same StopText.
                    StopButtons[i].SetValue(ContentProperty, info.StopText);
                    StopButtons[i].Visibility = info.StopVisible[i]
                                                    ? Visibility.Visible
                                                    : Visibility.Collapsed;
                    // Visibility comes from StopVisible but enabling from DetailLevelEnabled, so a
                    // stop button can show disabled.
                    StopButtons[i].IsEnabled = info.DetailLevelEnabled[i];
                }
            }
            else
                Clear(mainWindow);
        }

        /// <summary>
        /// Empties the headers and message but only collapses the detail labels and buttons,
        /// keeping their content; the status bar gets HideProgress(false), unlike the true passed
        /// in attached mode.
        /// </summary>
        public void Clear(MainWindow mainWindow)//#Clear
        {
            Init(mainWindow);
            message.Content = "";

            IStatusBar statusBar = GetStatusBar();
            if (statusBar != null)
                statusBar.HideProgress(false);

            for (int j = 0; j < NDetailColumns; j++)
                ColumnHeaders[j].Content = "";

            for (int i = 0; i < NDetailRows; i++)
            {
                for (int j = 0; j < NDetailColumns; j++)
                    ProgressLabels[i, j].Visibility = Visibility.Collapsed;

                StopButtons[i].Visibility = Visibility.Collapsed;
            }
        }

        private void StopClick(object sender, RoutedEventArgs e)
        {
            Button button = e.Source as Button;
            // The row index becomes the level, so the third row's button (Tag "2") sends level 2.
            int level = int.Parse((string)button.Tag);
            var command = new ProgressCommand(mainWindow, false, level, false);
            mainWindow.CommandManager.Run(command);
        }
    }
}
