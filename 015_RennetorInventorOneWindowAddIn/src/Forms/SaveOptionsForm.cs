/*
 * Dialog that edits four save preferences. The constructor copies the stored settings into the
 * checkboxes. The CheckedChanged handler keeps the path option usable only while the document-save
 * option is on. The OK button writes all four checkbox states back through
 * PreferenceHandler.UpdateSettings, and Cancel closes without writing. The Load handler swaps the
 * placeholder texts for localized ones and sets the window icon.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;
using Rennetor.InventorOneWindowAddIn.FileHandling;

namespace Rennetor.InventorOneWindowAddIn.Forms
{
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class SaveOptionsForm : Form
	{
        private IContainer components;
        private GroupBox mphFileGroupBox;
        private CheckBox saveFileInMphCheckBox;
        private GroupBox dialogGroupBox;
        private CheckBox showWhenSaveCheckBox;
        private GroupBox InventorDocGroupBox;
        private CheckBox saveLinkCheckBox;
        private CheckBox saveFileCheckBox;
        private Button cancelButton;
        private Button okButton;

    	public SaveOptionsForm()
		{
			InitializeComponent();
            UpdateCheckBoxes();
		}

        /// <summary>
        /// Checking saveFileCheckBox raises saveFileCheckBox_CheckedChanged, which enables
        /// saveLinkCheckBox before the link box is checked. On a fresh form a false SaveInvFile
        /// raises no change event, because the box is already unchecked, so the link box stays
        /// disabled as the designer left it.
        /// </summary>
        public void UpdateCheckBoxes()
        {
            try
            {
                if (Properties.Settings.Default.SaveInvFile)
                {
                    saveFileCheckBox.Checked = true;
                    if (Properties.Settings.Default.EmbedPathInInvFile)
                    {
                        saveLinkCheckBox.Checked = true;
                    }
                }
                else
                {
                    saveFileCheckBox.Checked = false;
                }
                if (Properties.Settings.Default.EmbedInvFileInMph)
                {
                    saveFileInMphCheckBox.Checked = true;
                }
                else
                {
                    saveFileInMphCheckBox.Checked = false;
                }
                // A false setting leaves this box as it is; here it is only ever turned on.
                if (Properties.Settings.Default.ShowSaveOptionsDialog)
                {
                    showWhenSaveCheckBox.Checked = true;
                }
            }
            catch (Exception ex)
            {
                // A failed settings read is logged, not rethrown, so the dialog still opens with
                // whichever boxes were set before the failure.
                LogHandler.LogException(ex);
            }
        }

        private void saveFileCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // only allow path save if file save, if not - set link save to false
            if(((CheckBox)sender).Checked)
            {
                saveLinkCheckBox.Enabled = true;
            }
            else
            {
                // Unchecking before disabling means that turning off the document save also turns
                // off the embedded path before okButton_Click reads it.
                saveLinkCheckBox.Checked = false;
                saveLinkCheckBox.Enabled = false;
            }
        }

        private void SaveOptionsForm_Load(object sender, EventArgs e)
        {
            mphFileGroupBox.Text = CsResources.LocalizeAndCapitalize("RENNETOR_Multiphysics_model_file", false);
            saveFileInMphCheckBox.Text = CsResources.Localize("Embed_Inventor_file");
            InventorDocGroupBox.Text = CsResources.LocalizeAndCapitalize("Inventor_file", false);
            saveLinkCheckBox.Text = CsResources.Localize("Embed_path_to_RENNETOR_Multiphysics_model_file");
            saveFileCheckBox.Text = CsResources.Localize("Save");
            okButton.Text = CsResources.LocalizeAndCapitalize("Ok", false);
            cancelButton.Text = CsResources.LocalizeAndCapitalize("Cancel", false);
            dialogGroupBox.Text = CsResources.LocalizeAndCapitalize("Save_options", false);
            showWhenSaveCheckBox.Text = CsResources.Localize("Show_when_saving");
			Text = CsResources.LocalizeAndCapitalize("Save_options", false);
    		// Falls back to the stock question icon when no icon comes back for the named image.
    		Icon icon = ResourceHandler.GetIconFromImageName("rennetor_medium.png");
    		Icon = icon ?? SystemIcons.Question;
    		ShowIcon = true;
        }

    	private void okButton_Click(object sender, EventArgs e)
        {
            // Runs before the OK result closes the form; the arguments go in this order: document
            // save, embedded path, embedding in the model file, show this dialog.
            PreferenceHandler.UpdateSettings(saveFileCheckBox.Checked,saveLinkCheckBox.Checked,saveFileInMphCheckBox.Checked,showWhenSaveCheckBox.Checked);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mphFileGroupBox = new GroupBox();
            this.saveFileInMphCheckBox = new CheckBox();
            this.dialogGroupBox = new GroupBox();
            this.showWhenSaveCheckBox = new CheckBox();
            this.InventorDocGroupBox = new GroupBox();
            this.saveLinkCheckBox = new CheckBox();
            this.saveFileCheckBox = new CheckBox();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.mphFileGroupBox.SuspendLayout();
            this.dialogGroupBox.SuspendLayout();
            this.InventorDocGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // mphFileGroupBox
            // 
            this.mphFileGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.mphFileGroupBox.Controls.Add(this.saveFileInMphCheckBox);
            this.mphFileGroupBox.Location = new Point(12, 89);
            this.mphFileGroupBox.Name = "mphFileGroupBox";
            this.mphFileGroupBox.Size = new Size(342, 46);
            this.mphFileGroupBox.TabIndex = 9;
            this.mphFileGroupBox.TabStop = false;
            this.mphFileGroupBox.Text = "Dev save file in mph";
            // 
            // saveFileInMphCheckBox
            // 
            this.saveFileInMphCheckBox.AutoSize = true;
            this.saveFileInMphCheckBox.Location = new Point(9, 19);
            this.saveFileInMphCheckBox.Name = "saveFileInMphCheckBox";
            this.saveFileInMphCheckBox.Size = new Size(132, 17);
            this.saveFileInMphCheckBox.TabIndex = 6;
            this.saveFileInMphCheckBox.Text = "Dev Embed file in mph";
            this.saveFileInMphCheckBox.UseVisualStyleBackColor = true;
            // 
            // dialogGroupBox
            // 
            this.dialogGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.dialogGroupBox.Controls.Add(this.showWhenSaveCheckBox);
            this.dialogGroupBox.Location = new Point(12, 141);
            this.dialogGroupBox.Name = "dialogGroupBox";
            this.dialogGroupBox.Size = new Size(342, 43);
            this.dialogGroupBox.TabIndex = 10;
            this.dialogGroupBox.TabStop = false;
            this.dialogGroupBox.Text = "Dev Show when saving";
            // 
            // showWhenSaveCheckBox
            // 
            this.showWhenSaveCheckBox.AutoSize = true;
            this.showWhenSaveCheckBox.Location = new Point(9, 19);
            this.showWhenSaveCheckBox.Name = "showWhenSaveCheckBox";
            this.showWhenSaveCheckBox.Size = new Size(139, 17);
            this.showWhenSaveCheckBox.TabIndex = 0;
            this.showWhenSaveCheckBox.Text = "Dev Show when saving";
            this.showWhenSaveCheckBox.UseVisualStyleBackColor = true;
            // 
            // InventorDocGroupBox
            // 
            this.InventorDocGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.InventorDocGroupBox.Controls.Add(this.saveLinkCheckBox);
            this.InventorDocGroupBox.Controls.Add(this.saveFileCheckBox);
            this.InventorDocGroupBox.Location = new Point(12, 12);
            this.InventorDocGroupBox.Name = "InventorDocGroupBox";
            this.InventorDocGroupBox.Size = new Size(342, 71);
            this.InventorDocGroupBox.TabIndex = 11;
            this.InventorDocGroupBox.TabStop = false;
            this.InventorDocGroupBox.Text = "Dev Inventor Document";
            // 
            // saveLinkCheckBox
            // 
            this.saveLinkCheckBox.AutoSize = true;
            this.saveLinkCheckBox.Enabled = false;
            this.saveLinkCheckBox.Location = new Point(9, 42);
            this.saveLinkCheckBox.Name = "saveLinkCheckBox";
            this.saveLinkCheckBox.Size = new Size(101, 17);
            this.saveLinkCheckBox.TabIndex = 7;
            this.saveLinkCheckBox.Text = "Dev Embed link";
            this.saveLinkCheckBox.UseVisualStyleBackColor = true;
            // 
            // saveFileCheckBox
            // 
            this.saveFileCheckBox.AutoSize = true;
            this.saveFileCheckBox.Location = new Point(9, 19);
            this.saveFileCheckBox.Name = "saveFileCheckBox";
            this.saveFileCheckBox.Size = new Size(74, 17);
            this.saveFileCheckBox.TabIndex = 6;
            this.saveFileCheckBox.Text = "Dev Save";
            this.saveFileCheckBox.UseVisualStyleBackColor = true;
            this.saveFileCheckBox.CheckedChanged += new EventHandler(this.saveFileCheckBox_CheckedChanged);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(81, 194);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(63, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Dev Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(12, 194);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(63, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "Dev Ok";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // SaveOptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AccessibleRole = AccessibleRole.Dialog;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(376, 236);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.InventorDocGroupBox);
            this.Controls.Add(this.dialogGroupBox);
            this.Controls.Add(this.mphFileGroupBox);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "SaveOptionsForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "SaveOptionsForm";
            this.TopMost = true;
            this.Load += new EventHandler(this.SaveOptionsForm_Load);
            this.mphFileGroupBox.ResumeLayout(false);
            this.mphFileGroupBox.PerformLayout();
            this.dialogGroupBox.ResumeLayout(false);
            this.dialogGroupBox.PerformLayout();
            this.InventorDocGroupBox.ResumeLayout(false);
            this.InventorDocGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
	}
}
