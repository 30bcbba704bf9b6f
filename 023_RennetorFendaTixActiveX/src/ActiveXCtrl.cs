/*
 * A COM-visible Windows Forms user control that exposes repaint and resize settings as properties.
 * The constructor builds its layout through InitializeComponent, and Dispose sets the disposed
 * flag before it releases components.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Rennetor.FendaTix.ActiveX
{
    /// <summary>
    /// The Guid fixes the control's COM class identifier, so changing it breaks clients that use
    /// the old one.
    /// </summary>
    [Guid("3575D9F8-6C34-40AA-8F8D-CB3857A4AF8D")]
    [ComVisible(true)]
    public class ActiveXCtrl : UserControl
    {
        public const string ProgID = "Rennetor.FendaTix.ActiveX.ActiveXCtrl";

        public int FontSize
        {
            get { return _fontSize; }
        }

        /// <summary>
        /// Reads (0,0) until the backing field is assigned, because that field starts as a default
        /// Point.
        /// </summary>
        public System.Drawing.Point LastRepaintedSize => _lastRepaintedSize;

        /// <summary>
        /// Defaults to true, from the backing field's initializer.
        /// </summary>
        public bool ResizeActivexOnEvent
        {
            get => _resizeActivexOnEvent;
            set => _resizeActivexOnEvent = value;
        }

        public bool DelayRepaint
        {
            get => _delayRepaint;
            set => _delayRepaint = value;
        }

        public ActiveXCtrl()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Set first, so the flag is true whether or not disposing is true.
            _disposed = true;

            // The null check skips disposal when no component container was created.
            if (disposing && components != null)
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
            this.SuspendLayout();
            // 
            // ActiveXCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ActiveXCtrl";
            this.ResumeLayout(false);

        }
        #endregion

        private int _fontSize;
        private System.ComponentModel.IContainer components;
        private bool _disposed;
        private bool _resizeActivexOnEvent = true;
        private System.Drawing.Point _lastRepaintedSize = new System.Drawing.Point();
        private bool _delayRepaint = true;
    }
}
