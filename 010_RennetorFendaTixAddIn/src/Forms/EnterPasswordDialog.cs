/*
 * Modal dialog asking for the password of a protected model file. OK closes it with
 * DialogResult.OK and the typed text in Password; Cancel closes it with DialogResult.Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rennetor.FendaTix.AddIn.Forms
{
    public class EnterPasswordDialog : Form
    {
        private IContainer components;
        private Label passwordLabel;
        private TextBox passwordTextBox;
        private Button okButton;
        private Button cancelButton;

        public EnterPasswordDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read it after ShowDialog returns OK. It holds whatever was typed, possibly empty, and is
        /// not checked here.
        /// </summary>
        public string Password
        {
            get { return passwordTextBox.Text; }
        }

        private void EnterPasswordDialog_Load(object sender, EventArgs e)
        {
            // Load replaces the placeholder texts from InitializeComponent with localized ones
            // before the dialog is first shown.
            Text = CsResources.LocalizeAndCapitalize("Enter_password", false);
            passwordLabel.Text = CsResources.Localize("Password") + ":";
            okButton.Text = CsResources.LocalizeAndCapitalize("Ok", false);
            cancelButton.Text = CsResources.LocalizeAndCapitalize("Cancel", false);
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
        /// AcceptButton and CancelButton tie Enter and Esc to the two buttons. Each button's
        /// DialogResult closes the modal dialog with that result, and UseSystemPasswordChar masks
        /// the typed text.
        /// </summary>
        private void InitializeComponent()
        {
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // passwordLabel
            // 
            this.passwordLabel.AutoSize = true;
            this.passwordLabel.Location = new Point(12, 15);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.TabIndex = 0;
            this.passwordLabel.Text = "dev Password";
            // 
            // passwordTextBox
            // 
            this.passwordTextBox.Location = new Point(100, 12);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new Size(200, 20);
            this.passwordTextBox.TabIndex = 1;
            this.passwordTextBox.UseSystemPasswordChar = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(144, 45);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "Dev OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(225, 45);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Dev Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // EnterPasswordDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(312, 80);
            this.Controls.Add(this.passwordLabel);
            this.Controls.Add(this.passwordTextBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterPasswordDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.EnterPasswordDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
