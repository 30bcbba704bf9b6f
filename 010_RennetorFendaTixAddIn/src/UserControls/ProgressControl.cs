/*
 * Windows Forms view of the running progress: a description line, one row per progress level
 * with its labels (by column) and a stop button, and a cancel button. Updates arrive from the
 * progress events on any thread and are queued; they are applied on the control's own thread in
 * the order they came. Texts of the buttons are localized through the dictionary or function
 * given to the constructor, falling back to the key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Rennetor.FendaTix.AddIn.UserControls
{
    /// <summary>
    /// Updates reach the controls only through the queue and ApplyUpdates on the control thread;
    /// rows and label columns are created the first time an update names them, and
    /// StartNewProgress, EndProgress and CloseProgress reset or hide the view.
    /// </summary>
    public class ProgressControl : UserControl
    {
        /// <summary>
        /// An immutable update message; each factory sets only the fields its type reads, so the
        /// rest keep their defaults (Row and Column 0, Text null, Visible false) and ApplyUpdates
        /// ignores them.
        /// </summary>
        public class UpdateInformation
        {
            public enum UpdateType
            {
                Description,
                Label,
                StopButtonVisibility,
                CancelButtonVisibility
            }

            public UpdateType Type { get; private set; }
            public int Row { get; private set; }
            public int Column { get; private set; }
            public string Text { get; private set; }
            public bool Visible { get; private set; }

            public static UpdateInformation CreateDescriptionUpdate(string description)
            {
                return new UpdateInformation { Type = UpdateType.Description, Text = description };
            }

            public static UpdateInformation CreateLabelUpdate(int row, int column, string label)
            {
                return new UpdateInformation { Type = UpdateType.Label, Row = row, Column = column, Text = label };
            }

            public static UpdateInformation CreateStopButtonVisibiltyUpdate(int row, bool visible)
            {
                return new UpdateInformation { Type = UpdateType.StopButtonVisibility, Row = row, Visible = visible };
            }

            public static UpdateInformation CreateCancelButtonVisibilityUpdate(bool visible)
            {
                return new UpdateInformation { Type = UpdateType.CancelButtonVisibility, Visible = visible };
            }
        }

        /// <summary>
        /// One row's controls: the stop button is added to the panel first, so the labels follow
        /// it, and Labels[i] is the label for column i.
        /// </summary>
        private class ProgressRow
        {
            public FlowLayoutPanel Panel;
            public Button StopButton;
            public List<Label> Labels = new List<Label>();
        }

        /// <summary>
        /// The handler's return value decides whether the clicked stop button is disabled; with
        /// several subscribers only the last one's result counts, as with any multicast delegate.
        /// </summary>
        public delegate bool StopButtonClickedHandler(int row);
        public event StopButtonClickedHandler StopButtonClicked;

        private readonly Func<string, string> m_localize;
        /// <summary>
        /// Filled from any thread and drained only by ApplyUpdates, which applies items in the
        /// order they were enqueued.
        /// </summary>
        private readonly ConcurrentQueue<UpdateInformation> m_updates = new ConcurrentQueue<UpdateInformation>();
        /// <summary>
        /// The position in this list is the row number that updates refer to.
        /// </summary>
        private readonly List<ProgressRow> m_rows = new List<ProgressRow>();
        private readonly Label m_descriptionLabel;
        private readonly FlowLayoutPanel m_rowsPanel;

        public Button CancelButton { get; private set; }

        /// <summary>
        /// A null dictionary or a missing key yields the key itself, so Localize("Stop") shows
        /// "Stop" when no translation is given.
        /// </summary>
        public ProgressControl(Dictionary<string, string> localizationDictionary)
            : this(key => localizationDictionary != null && localizationDictionary.ContainsKey(key) ? localizationDictionary[key] : key)
        {
        }

        public ProgressControl(Func<string, string> localizeFunc)
        {
            m_localize = localizeFunc;

            m_descriptionLabel = new Label { Dock = DockStyle.Top, AutoSize = true, Text = "" };
            m_rowsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            CancelButton = new Button { Dock = DockStyle.Bottom, Text = Localize("Cancel") };

            // The fill panel is added first so that, being docked last, it takes only the space
            // left by the top label and the bottom cancel button.
            Controls.Add(m_rowsPanel);
            Controls.Add(m_descriptionLabel);
            Controls.Add(CancelButton);
        }

        /// <summary>
        /// A null function, or one that throws, still gives a usable text: the key itself.
        /// </summary>
        private string Localize(string key)
        {
            try
            {
                return m_localize != null ? m_localize(key) : key;
            }
            catch (Exception)
            {
                return key;
            }
        }

        /// <summary>
        /// Posted actions run in the order they were posted, so updates enqueued before this call
        /// are applied before the rows are cleared.
        /// </summary>
        public void StartNewProgress()
        {
            RunOnControlThread(() =>
            {
                ClearRows();
                m_descriptionLabel.Text = "";
                m_descriptionLabel.Visible = true;
                m_rowsPanel.Visible = true;
                CancelButton.Visible = true;
            });
        }

        /// <summary>
        /// Every enqueue posts a drain; a drain that finds the queue already emptied by an earlier
        /// one does nothing.
        /// </summary>
        public void EnqueueUpdateInformation(UpdateInformation updateInformation)
        {
            m_updates.Enqueue(updateInformation);
            RunOnControlThread(ApplyUpdates);
        }

        /// <summary>
        /// Pending updates are applied rather than dropped, and then HideProgress clears the rows
        /// and the description.
        /// </summary>
        public void EndProgress()
        {
            RunOnControlThread(() =>
            {
                ApplyUpdates();
                HideProgress();
            });
        }

        /// <summary>
        /// Pending updates are dropped on the calling thread; drains posted earlier then find an
        /// empty queue and change nothing.
        /// </summary>
        public void CloseProgress()
        {
            UpdateInformation dropped;
            while (m_updates.TryDequeue(out dropped))
            {
            }
            RunOnControlThread(HideProgress);
        }

        /// <summary>
        /// Touches the controls directly without marshaling; EndProgress and CloseProgress reach it
        /// through RunOnControlThread.
        /// </summary>
        public void HideProgress()
        {
            ClearRows();
            m_descriptionLabel.Text = "";
            m_descriptionLabel.Visible = false;
            m_rowsPanel.Visible = false;
            CancelButton.Visible = false;
        }

        /// <summary>
        /// BeginInvoke needs a created handle, so before the handle exists the action runs inline
        /// on the caller's thread; otherwise BeginInvoke returns at once and the posted actions run
        /// in posting order.
        /// </summary>
        private void RunOnControlThread(Action action)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void ApplyUpdates()
        {
            UpdateInformation update;
            // Items enqueued while this loop runs are applied in the same pass.
            while (m_updates.TryDequeue(out update))
            {
                switch (update.Type)
                {
                    case UpdateInformation.UpdateType.Description:
                        m_descriptionLabel.Text = update.Text;
                        break;
                    case UpdateInformation.UpdateType.Label:
                        // GetRow creates every missing row up to the requested one: an update for
                        // row 2 when none exist adds rows 0, 1 and 2.
                        ProgressRow row = GetRow(update.Row);
                        // Missing columns are padded with empty labels: column 3 on a row holding
                        // one label adds labels 1, 2 and 3; a negative column skips the loop and
                        // the indexer below throws.
                        while (row.Labels.Count <= update.Column)
                        {
                            Label label = new Label { AutoSize = true, Text = "" };
                            row.Labels.Add(label);
                            row.Panel.Controls.Add(label);
                        }
                        row.Labels[update.Column].Text = update.Text;
                        break;
                    case UpdateInformation.UpdateType.StopButtonVisibility:
                        // This also creates the row if needed, so a row can appear holding only
                        // its stop button.
                        GetRow(update.Row).StopButton.Visible = update.Visible;
                        break;
                    case UpdateInformation.UpdateType.CancelButtonVisibility:
                        CancelButton.Visible = update.Visible;
                        break;
                }
            }
        }

        private ProgressRow GetRow(int index)
        {
            while (m_rows.Count <= index)
            {
                // Declared inside the loop, so each click handler keeps its own row number rather
                // than the final count.
                int rowIndex = m_rows.Count;
                ProgressRow row = new ProgressRow
                {
                    Panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false },
                    StopButton = new Button { Text = Localize("Stop"), Visible = false, AutoSize = true }
                };
                row.StopButton.Click += (sender, e) =>
                {
                    if (StopButtonClicked != null && StopButtonClicked(rowIndex))
                    {
                        // The button stays disabled for the life of the row; rows rebuilt after
                        // ClearRows get new, enabled buttons.
                        row.StopButton.Enabled = false;
                    }
                };
                row.Panel.Controls.Add(row.StopButton);
                m_rows.Add(row);
                m_rowsPanel.Controls.Add(row.Panel);
            }
            // A negative index leaves the loop untouched and makes this indexer throw.
            return m_rows[index];
        }

        private void ClearRows()
        {
            // Both are cleared together so that the row numbers in m_rows match the panels shown;
            // the next update rebuilds rows from 0.
            m_rows.Clear();
            m_rowsPanel.Controls.Clear();
        }
    }
}
