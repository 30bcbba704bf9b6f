namespace Rennetor.FendaTix.AddIn.UserControls
{
    partial class ModelLibraryControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModelLibraryControl));
            this.modelPictureBox = new System.Windows.Forms.PictureBox();
            this.modelPdfButton = new System.Windows.Forms.Button();
            this.openButton = new System.Windows.Forms.Button();
            this.modelTreeView = new System.Windows.Forms.TreeView();
            this.modelLibraryToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonDynamicHelp = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.modelLibPathToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.userModelLibraryToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.removeSelectedToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.refreshToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.modelLibraryUpdateToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.modelDescriptionLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.modelPictureBox)).BeginInit();
            this.modelLibraryToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // modelPictureBox
            // 
            this.modelPictureBox.BackColor = System.Drawing.SystemColors.Control;
            this.modelPictureBox.Location = new System.Drawing.Point(18, 389);
            this.modelPictureBox.Name = "modelPictureBox";
            this.modelPictureBox.Size = new System.Drawing.Size(250, 210);
            this.modelPictureBox.TabIndex = 9;
            this.modelPictureBox.TabStop = false;
            // 
            // modelPdfButton
            // 
            this.modelPdfButton.Enabled = false;
            this.modelPdfButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modelPdfButton.Location = new System.Drawing.Point(144, 359);
            this.modelPdfButton.Name = "modelPdfButton";
            this.modelPdfButton.Size = new System.Drawing.Size(120, 23);
            this.modelPdfButton.TabIndex = 7;
            this.modelPdfButton.Text = "Model PDF";
            this.modelPdfButton.UseVisualStyleBackColor = true;
            this.modelPdfButton.Click += new System.EventHandler(this.modelPdfButton_Click);
            // 
            // openButton
            // 
            this.openButton.Enabled = false;
            this.openButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.openButton.Location = new System.Drawing.Point(18, 359);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(120, 23);
            this.openButton.TabIndex = 6;
            this.openButton.Text = "Open";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // modelTreeView
            // 
            this.modelTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.modelTreeView.HideSelection = false;
            this.modelTreeView.Location = new System.Drawing.Point(18, 37);
            this.modelTreeView.Name = "modelTreeView";
            this.modelTreeView.ShowLines = false;
            this.modelTreeView.ShowNodeToolTips = true;
            this.modelTreeView.Size = new System.Drawing.Size(413, 314);
            this.modelTreeView.TabIndex = 5;
            this.modelTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.modelTreeView_AfterSelect);
            // 
            // modelLibraryToolStrip
            // 
            this.modelLibraryToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonDynamicHelp,
            this.toolStripSeparator1,
            this.modelLibPathToolStripButton,
            this.userModelLibraryToolStripButton,
            this.removeSelectedToolStripButton,
            this.refreshToolStripButton,
            this.modelLibraryUpdateToolStripButton});
            this.modelLibraryToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.modelLibraryToolStrip.Location = new System.Drawing.Point(0, 0);
            this.modelLibraryToolStrip.Name = "modelLibraryToolStrip";
            this.modelLibraryToolStrip.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.modelLibraryToolStrip.Size = new System.Drawing.Size(453, 23);
            this.modelLibraryToolStrip.TabIndex = 10;
            this.modelLibraryToolStrip.Text = "toolStrip1";
            // 
            // toolStripButtonDynamicHelp
            // 
            this.toolStripButtonDynamicHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDynamicHelp.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDynamicHelp.Image")));
            this.toolStripButtonDynamicHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDynamicHelp.Name = "toolStripButtonDynamicHelp";
            this.toolStripButtonDynamicHelp.Size = new System.Drawing.Size(23, 20);
            this.toolStripButtonDynamicHelp.Text = "Dynamic Help (F1)";
            this.toolStripButtonDynamicHelp.Visible = false;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 23);
            this.toolStripSeparator1.Visible = false;
            // 
            // modelLibPathToolStripButton
            // 
            this.modelLibPathToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.modelLibPathToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("modelLibPathToolStripButton.Image")));
            this.modelLibPathToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.modelLibPathToolStripButton.Name = "modelLibPathToolStripButton";
            this.modelLibPathToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.modelLibPathToolStripButton.Text = "Set Model Library Root";
            this.modelLibPathToolStripButton.Click += new System.EventHandler(this.modelLibPathToolStripButton_Click);
            // 
            // userModelLibraryToolStripButton
            // 
            this.userModelLibraryToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.userModelLibraryToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("userModelLibraryToolStripButton.Image")));
            this.userModelLibraryToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.userModelLibraryToolStripButton.Name = "userModelLibraryToolStripButton";
            this.userModelLibraryToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.userModelLibraryToolStripButton.Text = "Add User Model Library";
            this.userModelLibraryToolStripButton.Click += new System.EventHandler(this.userModelLibraryToolStripButton_Click);
            // 
            // removeSelectedToolStripButton
            // 
            this.removeSelectedToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.removeSelectedToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("removeSelectedToolStripButton.Image")));
            this.removeSelectedToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.removeSelectedToolStripButton.Name = "removeSelectedToolStripButton";
            this.removeSelectedToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.removeSelectedToolStripButton.Text = "Remove Selected";
            this.removeSelectedToolStripButton.Click += new System.EventHandler(this.removeSelectedToolStripButton_Click);
            // 
            // refreshToolStripButton
            // 
            this.refreshToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("refreshToolStripButton.Image")));
            this.refreshToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshToolStripButton.Name = "refreshToolStripButton";
            this.refreshToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.refreshToolStripButton.Text = "Refresh";
            this.refreshToolStripButton.Click += new System.EventHandler(this.refreshToolStripButton_Click);
            // 
            // modelLibraryUpdateToolStripButton
            // 
            this.modelLibraryUpdateToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.modelLibraryUpdateToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("modelLibraryUpdateToolStripButton.Image")));
            this.modelLibraryUpdateToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.modelLibraryUpdateToolStripButton.Name = "modelLibraryUpdateToolStripButton";
            this.modelLibraryUpdateToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.modelLibraryUpdateToolStripButton.Text = "Model Library Update";
            // 
            // modelDescriptionLabel
            // 
            this.modelDescriptionLabel.Location = new System.Drawing.Point(15, 610);
            this.modelDescriptionLabel.Name = "modelDescriptionLabel";
            this.modelDescriptionLabel.Size = new System.Drawing.Size(253, 118);
            this.modelDescriptionLabel.TabIndex = 11;
            this.modelDescriptionLabel.Text = "dev";
            // 
            // ModelLibraryControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.modelDescriptionLabel);
            this.Controls.Add(this.modelLibraryToolStrip);
            this.Controls.Add(this.modelPictureBox);
            this.Controls.Add(this.modelPdfButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.modelTreeView);
            this.Name = "ModelLibraryControl";
            this.Size = new System.Drawing.Size(453, 792);
            ((System.ComponentModel.ISupportInitialize)(this.modelPictureBox)).EndInit();
            this.modelLibraryToolStrip.ResumeLayout(false);
            this.modelLibraryToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox modelPictureBox;
        private System.Windows.Forms.Button modelPdfButton;
        private System.Windows.Forms.Button openButton;
        private System.Windows.Forms.TreeView modelTreeView;
        private System.Windows.Forms.ToolStrip modelLibraryToolStrip;
        private System.Windows.Forms.ToolStripButton modelLibPathToolStripButton;
        private System.Windows.Forms.ToolStripButton refreshToolStripButton;
        private System.Windows.Forms.ToolStripButton removeSelectedToolStripButton;
        private System.Windows.Forms.ToolStripButton userModelLibraryToolStripButton;
        private System.Windows.Forms.ToolStripButton modelLibraryUpdateToolStripButton;
        private System.Windows.Forms.Label modelDescriptionLabel;
        private System.Windows.Forms.ToolStripButton toolStripButtonDynamicHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
