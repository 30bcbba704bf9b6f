/*
 * Shows the linked model files and lets the user pick one to open. Callers pass file infos to the
 * constructor or to AddModels. Only files that exist become list items, each keyed by its full
 * path and drawn with an icon shared by every file of the same extension. Selecting exactly one
 * item enables the open button. Its click stores that item's path in SelectedMphFile, and then the
 * button's OK dialog result closes the form. The Load handler replaces the designer placeholder
 * texts with localized ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Rennetor.FendaTix.AddIn;

namespace Rennetor.InventorOneWindowAddIn.Forms
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class OpenLinkedForm : Form
    {
        private IContainer components;
        private ListView linkedModelListView;
        private Button openButton;
        private Button cancelButton;
        private Label label1;

        /// <summary>
        /// Icon cache keyed by file extension, so all files ending in the same extension share one
        /// entry.
        /// </summary>
        private readonly ImageList m_imageList = new ImageList();
        public OpenLinkedForm()
        {
            InitializeComponent();
            // Set after InitializeComponent has created the list view, so the extension keys given
            // to items find their icons.
            linkedModelListView.SmallImageList = m_imageList;
        }

        public OpenLinkedForm(List<FileInfo> mphFiles)
        {
            InitializeComponent();
            linkedModelListView.SmallImageList = m_imageList;
            AddModels(mphFiles);           
        }
        
        private void ExctractIcon(FileInfo fileInfo)
        {
            if (!m_imageList.Images.ContainsKey(fileInfo.Extension))
            {
                // When no icon comes back, the stock Windows logo is used, so the extension still
                // gets an entry.
                var fileIcon = Icon.ExtractAssociatedIcon(fileInfo.FullName) ?? SystemIcons.WinLogo;
                m_imageList.Images.Add(fileInfo.Extension, fileIcon);
            }
        }

        public void AddModels(List<FileInfo> mphFiles)
        {
            try
            {
                linkedModelListView.BeginUpdate();
                foreach (var fileInfo in mphFiles)
                {
                    if (fileInfo.Exists)
                    {
                        if (!m_imageList.Images.ContainsKey(fileInfo.Extension))
                        {
                            ExctractIcon(fileInfo);
                        }
                        // The key and the text are both the full path, which is why
                        // SelectedItems[0].Name later yields the path; the extension is the image
                        // key.
                        linkedModelListView.Items.Add(fileInfo.FullName, fileInfo.FullName, fileInfo.Extension);
                    }
                }
                // Selecting the first item raises SelectedIndexChanged, which enables and focuses
                // the open button.
                if (linkedModelListView.Items.Count>0)
                {
                    // always 1 selected
                    linkedModelListView.Items[0].Selected=true;
                }
            }
            finally
            {

                // In finally, so painting resumes even when a file check or an icon lookup throws.
                linkedModelListView.EndUpdate();
            }
        }

         public void ClearModels()
         {
             linkedModelListView.Clear();
         }

        public string SelectedMphFile { get; private set; }

    	private void OpenLinkedForm_Load(object sender, EventArgs e)
        {
            cancelButton.Text = CsResources.LocalizeAndCapitalize("Cancel", false);
            openButton.Text = CsResources.LocalizeAndCapitalize("Open[file]", false);
            label1.Text = CsResources.Localize("Linked_RENNETOR_Multiphysics_files") + ":";
            Text = CsResources.LocalizeAndCapitalize("Open_linked", false);

        	using(var stream = ResourceHandler.GetEmbeddedResourceStream("open.png"))
        	{
                if (stream != null)
                {
                    using (var image = Image.FromStream(stream))
                    {
                        Icon = ResourceHandler.GetIconFromImage(image);
                    }
                }
        	}
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            if (linkedModelListView.SelectedItems.Count == 1)
            {
                // Runs before the OK result closes the dialog; if no single item is selected, the
                // property keeps its earlier value, which is null on a new form.
                SelectedMphFile = linkedModelListView.SelectedItems[0].Name;
            }
        }

        private void linkedModelListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((ListView) sender).SelectedItems.Count == 1)
            {
                openButton.Enabled = true;
                openButton.Focus();
            }
            else
            {
                openButton.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                m_imageList.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.linkedModelListView = new ListView();
            this.openButton = new Button();
            this.cancelButton = new Button();
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // linkedModelListView
            // 
            this.linkedModelListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.linkedModelListView.FullRowSelect = true;
            this.linkedModelListView.GridLines = true;
            this.linkedModelListView.Location = new Point(6, 26);
            this.linkedModelListView.MultiSelect = false;
            this.linkedModelListView.Name = "linkedModelListView";
            this.linkedModelListView.Size = new Size(571, 342);
            this.linkedModelListView.TabIndex = 0;
            this.linkedModelListView.UseCompatibleStateImageBehavior = false;
            this.linkedModelListView.View = View.List;
            this.linkedModelListView.SelectedIndexChanged += new EventHandler(this.linkedModelListView_SelectedIndexChanged);
            // 
            // openButton
            // 
            this.openButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.openButton.DialogResult = DialogResult.OK;
            this.openButton.Location = new Point(6, 380);
            this.openButton.Name = "openButton";
            this.openButton.Size = new Size(75, 23);
            this.openButton.TabIndex = 1;
            this.openButton.Text = "Dev Open";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new EventHandler(this.openButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(87, 380);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Dev Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(54, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "dev Label";
            // 
            // OpenLinkedForm
            // 
            this.AcceptButton = this.openButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(597, 423);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.linkedModelListView);
            this.Name = "OpenLinkedForm";
            this.Text = "Dev OpenLinkedForm";
            this.Load += new EventHandler(this.OpenLinkedForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
