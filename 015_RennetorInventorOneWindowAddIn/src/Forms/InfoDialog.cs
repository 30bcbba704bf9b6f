/*
 * Small modal message box of the add-in: a message, an optional icon to its left and an OK button.
 * Callers set Message, and optionally Caption, ShowIcon and messageIcon, before ShowDialog. The
 * Load handler localizes the button and, when no caption was given, the title.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;

namespace Rennetor.InventorOneWindowAddIn.Forms
{
    public class InfoDialog : Form
    {
        private IContainer components;
        private PictureBox iconPictureBox;
        private Label messageLabel;
        private Button okButton;

        public InfoDialog()
        {
            InitializeComponent();
            // Hides the form's title bar icon; the picture box beside the message is controlled by
            // messageIcon instead.
            ShowIcon = false;
        }

        public string Message
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value; }
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Image shown beside the message; without one the message takes the whole width.
        /// </summary>
        public Image messageIcon
        {
            get { return iconPictureBox.Image; }
            set
            {
                iconPictureBox.Image = value;
                // Visibility follows the image, so the Load handler knows whether to widen the
                // label.
                iconPictureBox.Visible = value != null;
            }
        }

        private void InfoDialog_Load(object sender, EventArgs e)
        {
            okButton.Text = CsResources.LocalizeAndCapitalize("Ok", false);
            // A caption set before showing is kept; only an empty title gets the localized
            // default.
            if (Text.Length == 0)
            {
                Text = CsResources.LocalizeAndCapitalize("RENNETOR", false);
            }
            if (!iconPictureBox.Visible)
            {
                // Without an icon the label moves to x 12 and grows by 32 + 6 = 38 pixels, from
                // 322 to 360 wide, ending at 372 like the OK button.
                messageLabel.Left = iconPictureBox.Left;
                messageLabel.Width += iconPictureBox.Width + 6;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OK button is both AcceptButton and CancelButton, so Enter and Escape both close with
        /// OK; Load replaces its placeholder text.
        /// </summary>
        private void InitializeComponent()
        {
            this.iconPictureBox = new PictureBox();
            this.messageLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Location = new Point(12, 12);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new Size(32, 32);
            this.iconPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.iconPictureBox.TabIndex = 0;
            this.iconPictureBox.TabStop = false;
            this.iconPictureBox.Visible = false;
            // 
            // messageLabel
            // 
            this.messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.messageLabel.Location = new Point(50, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(322, 70);
            this.messageLabel.TabIndex = 1;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(297, 90);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "Dev OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // InfoDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(384, 125);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.iconPictureBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.InfoDialog_Load);
            this.ResumeLayout(false);
        }
    }
}
