/*
 * Shows a small notice dialog saying that only selections holding entities of the same type can be
 * merged. The constructor builds the designer controls and then swaps their placeholder texts for
 * localized strings. On load, the form's icon is built from an embedded PNG if that resource is
 * present. The single button closes the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using LLutil;


namespace Rennetor.CadInterface
{
    namespace UserControls
    {
        public class InformationDialog : System.Windows.Forms.Form
        {
            /// <summary>
            /// Required designer variable.
            /// </summary>
            private System.ComponentModel.IContainer components = null;
            private System.Windows.Forms.Label informationLabel;
            private System.Windows.Forms.Button ok_Btn;

            [DllImport("user32.dll")]
            private static extern bool DestroyIcon(IntPtr hIcon);

            public InformationDialog()
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                // Runs after InitializeComponent because it writes into controls that the designer
                // method creates; it overwrites the designer placeholder texts.
                LocalizeComponent();
            }

            private void LocalizeComponent()
            {
                // The title and button text are localized and fully capitalized; the message below
                // is only localized.
                this.Text = LocalizationHelper.LocalizeAndCapitalizeAll("RENNETOR");
                ok_Btn.Text = LocalizationHelper.LocalizeAndCapitalizeAll("Ok");
                informationLabel.Text = LocalizationHelper.Localize("It_is_only_possible_to_merge_selections_that_contain_entities_of_the_same_type");
            }

            private void InformationDialog_Load(object sender, EventArgs e)
            {
                Bitmap logo = null;

                // If the resource name does not match an embedded resource, the stream is null and
                // the form keeps its default icon.
                using (Stream logoStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Rennetor.CadInterface.Images.rennetor_small.png"))
                {
                    if (logoStream != null)
                    {
                        logo = new Bitmap(logoStream);
                        // The icon is built from an HICON made from the bitmap, so the bitmap can
                        // be disposed right after this.
                        IntPtr hIcon = logo.GetHicon();
                        System.Drawing.Icon i = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
                        DestroyIcon(hIcon);
                        this.Icon = i;

                    }
                }
                // The logo is still non-null here only when the resource was found and decoded.
                if (logo != null)
                {
                    logo.Dispose();
                    logo = null;
                }
            }
            private void ok_btn_click(object sender, EventArgs e)
            {
                this.Close();
            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            #region Windows Form Designer generated code

            /// <summary>
            /// Required method for Designer support - do not modify
            /// the contents of this method with the code editor.
            /// </summary>
            private void InitializeComponent()
            {
                this.informationLabel = new System.Windows.Forms.Label();
                this.ok_Btn = new System.Windows.Forms.Button();
                this.SuspendLayout();
                // 
                // informationLabel
                // 
                this.informationLabel.AutoSize = true;
                this.informationLabel.Location = new System.Drawing.Point(12, 9);
                this.informationLabel.Name = "informationLabel";
                this.informationLabel.Size = new System.Drawing.Size(84, 13);
                this.informationLabel.TabIndex = 0;
                this.informationLabel.Text = "informationLabel";
                // 
                // ok_Btn
                // 
                this.ok_Btn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom);
                this.ok_Btn.Location = new System.Drawing.Point(150, 34);
                this.ok_Btn.MaximumSize = new System.Drawing.Size(75, 23);
                this.ok_Btn.MinimumSize = new System.Drawing.Size(75, 23);
                this.ok_Btn.Name = "ok_Btn";
                this.ok_Btn.Size = new System.Drawing.Size(75, 23);
                this.ok_Btn.TabIndex = 1;
                this.ok_Btn.Text = "OK";
                this.ok_Btn.UseVisualStyleBackColor = true;
                this.ok_Btn.Click += new System.EventHandler(this.ok_btn_click);
                // 
                // InformationDialog
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.AutoSize = true;
                this.ClientSize = new System.Drawing.Size(384, 69);
                this.Controls.Add(this.ok_Btn);
                this.Controls.Add(this.informationLabel);
                this.MaximizeBox = false;
                this.MaximumSize = new System.Drawing.Size(1000, 107);
                this.MinimizeBox = false;
                this.MinimumSize = new System.Drawing.Size(400, 107);
                this.Name = "InformationDialog";
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                this.Text = "InformationDialog";
                this.Load += new System.EventHandler(this.InformationDialog_Load);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            #endregion
        }
    }

}
