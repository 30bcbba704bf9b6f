/*
 * Puts a panel that fills the control beside a toolstrip docked on the right, which holds a cancel
 * button that starts hidden. SetCancel shows or hides the button and sets its tooltip and icon,
 * along with a tooltip on the panel. Clicking the button calls CsCommands.CancelProgress when it
 * is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Rennetor.FendaTix.AddIn.UserControls
{
    public partial class ProgressContainer : UserControl
    {
        public Panel ProgressPanel
		{
			get { return progressPanel; }
		}

		public ToolStripButton OperationalCancelButton
		{
			get { return operationalCancelToolStripButton; } // Operational Cancel
		}

        public static Action CancelProgress { get; set; }
		private readonly ToolTip m_progressToolTip = new ToolTip();

		public ProgressContainer()
		{
			// Initialize the user control.
			InitializeComponent();

			// Remove the cancel controls.
			OperationalCancelButton.Visible = false;
		}

		/// <summary>
		/// A null tooltip leaves the current text unchanged. The icon is used only when
		/// CsResources.ImageList has a matching key; otherwise the button keeps its designer image.
		/// </summary>
		public void SetCancel(bool visible, bool enabled, string icon, string cancelTooltip, string progressTooltip) {
			OperationalCancelButton.Visible = visible;
			OperationalCancelButton.Enabled = enabled;

			if (progressTooltip != null)
			{
				m_progressToolTip.SetToolTip(progressPanel, progressTooltip);
			}

			if (cancelTooltip != null)
			{
				OperationalCancelButton.ToolTipText = cancelTooltip;
			}

            if (CsResources.ImageList != null && CsResources.ImageList.Images.ContainsKey(icon))
			{
                OperationalCancelButton.Image = CsResources.ImageList.Images[icon];
			}
		}

		private void operationalCancelButton_Click(object sender, EventArgs e)
		{
			if (CsCommands.CancelProgress !=null)
			    CsCommands.CancelProgress();
		}
		
		private void cancelPictureBox_Click(object sender, EventArgs e)
		{
		    if (CsCommands.CancelProgress != null)
		        CsCommands.CancelProgress();
		}

        
    }
}
