/*
 * Asks which Inventor document the geometry of an opened model file belongs to: the document the
 * model refers to (when it has one), one of the documents open in Inventor, another file chosen by
 * browsing, or no file. HideNoFileOption removes the last choice. OK stores the chosen path in
 * SelectedInventorFile, an empty string for no file. The Load handler localizes the texts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;

namespace Rennetor.InventorOneWindowAddIn.Forms
{
    public class OpenFromMphDialog : Form
    {
        private IContainer components;
        private Label questionLabel;
        private RadioButton referencedFileRadioButton;
        private RadioButton openDocumentRadioButton;
        private ComboBox openDocumentsComboBox;
        private RadioButton otherFileRadioButton;
        private TextBox otherFileTextBox;
        private Button browseButton;
        private RadioButton noFileRadioButton;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Never null after construction: a null argument becomes an empty string, and an empty
        /// value disables the referenced-file choice and gets a generic caption in Load.
        /// </summary>
        private readonly string m_referencedInventorFile;
        private readonly IMphFile m_mphFile;

        public OpenFromMphDialog(string referencedInventorFile, string tempDir, string[] openInventorDocuments, IMphFile mphFile)
        {
            InitializeComponent();
            m_referencedInventorFile = referencedInventorFile ?? "";
            m_mphFile = mphFile;
            SelectedInventorFile = "";

            referencedFileRadioButton.Enabled = m_referencedInventorFile.Length > 0;
            // Empty entries are skipped; a null array throws at the foreach, and a null element
            // throws at the Length check.
            foreach (string document in openInventorDocuments)
            {
                if (document.Length > 0)
                {
                    openDocumentsComboBox.Items.Add(document);
                }
            }
            // The combo box is a drop-down list, so preselecting index 0 gives it a SelectedItem
            // whenever the open-document choice is enabled.
            openDocumentRadioButton.Enabled = openDocumentsComboBox.Items.Count > 0;
            if (openDocumentsComboBox.Items.Count > 0)
            {
                openDocumentsComboBox.SelectedIndex = 0;
            }

            // Default choice, in order: the referenced file, the first open document, then
            // browsing; the no-file option is never preselected. All four radio buttons sit
            // directly on the form, so checking one clears the others.
            if (referencedFileRadioButton.Enabled)
            {
                referencedFileRadioButton.Checked = true;
            }
            else if (openDocumentRadioButton.Enabled)
            {
                openDocumentRadioButton.Checked = true;
            }
            else
            {
                otherFileRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// The Inventor file chosen when the dialog was closed with OK; empty for no file.
        /// </summary>
        public string SelectedInventorFile { get; private set; }

        /// <summary>
        /// Call before showing the dialog. If the hidden option was checked, the browse choice
        /// takes over, so the checked state does not stay on a control the user cannot see.
        /// </summary>
        public void HideNoFileOption()
        {
            noFileRadioButton.Visible = false;
            if (noFileRadioButton.Checked)
            {
                otherFileRadioButton.Checked = true;
            }
        }

        private void OpenFromMphDialog_Load(object sender, EventArgs e)
        {
            Text = CsResources.LocalizeAndCapitalize("Open", false);
            questionLabel.Text = CsResources.Localize("Inventor_file");
            // The referenced-file option shows the path itself; without one it shows the generic
            // caption and stays disabled.
            referencedFileRadioButton.Text = m_referencedInventorFile.Length > 0 ? m_referencedInventorFile : CsResources.Localize("Inventor_file");
            openDocumentRadioButton.Text = CsResources.Localize("Open[file]");
            otherFileRadioButton.Text = CsResources.Localize("Browse");
            noFileRadioButton.Text = CsResources.Localize("None");
            okButton.Text = CsResources.LocalizeAndCapitalize("Ok", false);
            cancelButton.Text = CsResources.LocalizeAndCapitalize("Cancel", false);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var fileDialog = new OpenFileDialog())
            {
                fileDialog.Filter = "Inventor (*.ipt;*.iam)|*.ipt;*.iam";
                // The browser starts in the model file's folder when its path is known, and
                // otherwise in the dialog's default folder.
                if (m_mphFile != null && m_mphFile.FilePath != null)
                {
                    fileDialog.InitialDirectory = Path.GetDirectoryName(m_mphFile.FilePath);
                }
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    otherFileTextBox.Text = fileDialog.FileName;
                    // Picking a file also selects the browse choice, so OK returns it without a
                    // further click.
                    otherFileRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Runs before the dialog closes, because OK's DialogResult ends the modal loop only after
        /// Click returns. The browse text is returned as typed, with no existence or extension
        /// check, so an empty text gives the same result as no file.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (referencedFileRadioButton.Checked)
            {
                SelectedInventorFile = m_referencedInventorFile;
            }
            else if (openDocumentRadioButton.Checked && openDocumentsComboBox.SelectedItem != null)
            {
                SelectedInventorFile = (string)openDocumentsComboBox.SelectedItem;
            }
            else if (otherFileRadioButton.Checked)
            {
                SelectedInventorFile = otherFileTextBox.Text;
            }
            else
            {
                SelectedInventorFile = "";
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
        /// Designer layout: the captions set here are placeholders that Load overwrites, and
        /// AcceptButton and CancelButton map Enter and Escape to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.questionLabel = new Label();
            this.referencedFileRadioButton = new RadioButton();
            this.openDocumentRadioButton = new RadioButton();
            this.openDocumentsComboBox = new ComboBox();
            this.otherFileRadioButton = new RadioButton();
            this.otherFileTextBox = new TextBox();
            this.browseButton = new Button();
            this.noFileRadioButton = new RadioButton();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // questionLabel
            // 
            this.questionLabel.AutoSize = true;
            this.questionLabel.Location = new Point(12, 9);
            this.questionLabel.Name = "questionLabel";
            this.questionLabel.TabIndex = 0;
            this.questionLabel.Text = "dev Label";
            // 
            // referencedFileRadioButton
            // 
            this.referencedFileRadioButton.Location = new Point(15, 30);
            this.referencedFileRadioButton.Name = "referencedFileRadioButton";
            this.referencedFileRadioButton.Size = new Size(440, 20);
            this.referencedFileRadioButton.TabIndex = 1;
            this.referencedFileRadioButton.Text = "Dev referenced";
            // 
            // openDocumentRadioButton
            // 
            this.openDocumentRadioButton.Location = new Point(15, 56);
            this.openDocumentRadioButton.Name = "openDocumentRadioButton";
            this.openDocumentRadioButton.Size = new Size(120, 20);
            this.openDocumentRadioButton.TabIndex = 2;
            this.openDocumentRadioButton.Text = "Dev open";
            // 
            // openDocumentsComboBox
            // 
            this.openDocumentsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.openDocumentsComboBox.Location = new Point(141, 55);
            this.openDocumentsComboBox.Name = "openDocumentsComboBox";
            this.openDocumentsComboBox.Size = new Size(314, 21);
            this.openDocumentsComboBox.TabIndex = 3;
            // 
            // otherFileRadioButton
            // 
            this.otherFileRadioButton.Location = new Point(15, 82);
            this.otherFileRadioButton.Name = "otherFileRadioButton";
            this.otherFileRadioButton.Size = new Size(120, 20);
            this.otherFileRadioButton.TabIndex = 4;
            this.otherFileRadioButton.Text = "Dev other";
            // 
            // otherFileTextBox
            // 
            this.otherFileTextBox.Location = new Point(141, 82);
            this.otherFileTextBox.Name = "otherFileTextBox";
            this.otherFileTextBox.Size = new Size(233, 20);
            this.otherFileTextBox.TabIndex = 5;
            // 
            // browseButton
            // 
            this.browseButton.Location = new Point(380, 80);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new Size(75, 23);
            this.browseButton.TabIndex = 6;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // noFileRadioButton
            // 
            this.noFileRadioButton.Location = new Point(15, 108);
            this.noFileRadioButton.Name = "noFileRadioButton";
            this.noFileRadioButton.Size = new Size(440, 20);
            this.noFileRadioButton.TabIndex = 7;
            this.noFileRadioButton.Text = "Dev none";
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(299, 140);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "Dev OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(380, 140);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Dev Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // OpenFromMphDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(467, 175);
            this.Controls.Add(this.questionLabel);
            this.Controls.Add(this.referencedFileRadioButton);
            this.Controls.Add(this.openDocumentRadioButton);
            this.Controls.Add(this.openDocumentsComboBox);
            this.Controls.Add(this.otherFileRadioButton);
            this.Controls.Add(this.otherFileTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.noFileRadioButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenFromMphDialog";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(this.OpenFromMphDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
