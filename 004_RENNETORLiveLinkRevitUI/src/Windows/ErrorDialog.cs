/*
 * The add-in's message box for errors and notices: the message, an OK button and, when asked, an
 * icon in the notification area whose balloon shows the notification text (or the message) and
 * brings the dialog to the front when clicked. The icon is removed when the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RENNETOR.LiveLink.Revit.Interfaces;

namespace RENNETOR.LiveLink.Revit.UI.Windows
{
    public class ErrorDialog : Form
    {
        private readonly string message;
        private NotifyIcon notifyIcon;

        /// <summary>
        /// Shows an icon in the notification area while the dialog is open.
        /// </summary>
        public bool DisplayNotifyIcon { get; set; }

        /// <summary>
        /// The balloon text of the notification icon; the message when not set.
        /// </summary>
        public string ExplicitNotificationText { get; set; }

        public ErrorDialog(string message, ILocalization localization)
        {
            this.message = message;
            Text = "RENNETOR";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var messageLabel = new Label
            {
                Text = message,
                AutoSize = true,
                MaximumSize = new Size(400, 0),
                Dock = DockStyle.Fill
            };
            var okButton = new Button
            {
                Text = localization != null ? localization.Localize("OK") : "OK",
                DialogResult = DialogResult.OK,
                Anchor = AnchorStyles.Right
            };
            var layout = new TableLayoutPanel { ColumnCount = 1, RowCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            layout.Controls.Add(messageLabel, 0, 0);
            layout.Controls.Add(okButton, 0, 1);
            Controls.Add(layout);
            AcceptButton = okButton;
            CancelButton = okButton;
        }

        protected override void OnShown(EventArgs e)
        {
            if (DisplayNotifyIcon)
            {
                notifyIcon = new NotifyIcon
                {
                    Icon = SystemIcons.Information,
                    Text = Text.Length > 63 ? Text.Substring(0, 63) : Text,
                    BalloonTipTitle = Text,
                    BalloonTipText = ExplicitNotificationText ?? message,
                    Visible = true
                };
                notifyIcon.Click += (sender, args) => Activate();
                notifyIcon.BalloonTipClicked += (sender, args) => Activate();
                notifyIcon.ShowBalloonTip(10000);
            }
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
            base.OnFormClosed(e);
        }
    }
}
