/*
 * Top-most tool window with no controls, no control box and no icon, centred on its parent with
 * the app-starting cursor; all it does is set up its layout.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Rennetor.InventorOneWindowAddIn.Forms
{
	public class Splash : Form
	{
        private IContainer components;

		public Splash()
		{
			InitializeComponent();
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
            this.SuspendLayout();
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(647, 398);
            this.ControlBox = false;
            this.Cursor = Cursors.AppStarting;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Splash";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.TopMost = true;
            this.ResumeLayout(false);
        }
	}
}
