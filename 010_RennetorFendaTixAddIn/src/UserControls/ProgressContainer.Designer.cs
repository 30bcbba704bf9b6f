namespace Rennetor.FendaTix.AddIn.UserControls
{
	partial class ProgressContainer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Rennetor.FendaTix.AddIn.UserControls.ProgressContainer));
            this.progressPanel = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.operationalCancelToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressPanel
            // 
            this.progressPanel.BackColor = System.Drawing.SystemColors.Window;
            this.progressPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressPanel.Location = new System.Drawing.Point(0, 0);
            this.progressPanel.Margin = new System.Windows.Forms.Padding(3, 3, 28, 3);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Padding = new System.Windows.Forms.Padding(0, 0, 25, 0);
            this.progressPanel.Size = new System.Drawing.Size(629, 496);
            this.progressPanel.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Window;
            this.toolStrip1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Right;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.operationalCancelToolStripButton});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
            this.toolStrip1.Location = new System.Drawing.Point(605, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStrip1.Size = new System.Drawing.Size(24, 496);
            this.toolStrip1.TabIndex = 2;
            // 
            // operationalCancelToolStripButton
            // 
            this.operationalCancelToolStripButton.BackColor = System.Drawing.Color.Transparent;
            this.operationalCancelToolStripButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.operationalCancelToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.operationalCancelToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("operationalCancelToolStripButton.Image")));
            this.operationalCancelToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.operationalCancelToolStripButton.Name = "operationalCancelToolStripButton";
            this.operationalCancelToolStripButton.Size = new System.Drawing.Size(23, 20);
            this.operationalCancelToolStripButton.Text = "toolStripButton1";
            this.operationalCancelToolStripButton.Click += new System.EventHandler(this.operationalCancelButton_Click);
            // 
            // ProgressContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.progressPanel);
            this.Name = "ProgressContainer";
            this.Size = new System.Drawing.Size(629, 496);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

		}

        #endregion

        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton operationalCancelToolStripButton;
    }
}
