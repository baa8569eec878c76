/*
 * A fixed-size wait dialog, centered on screen, with no control box and no taskbar button. Its
 * only control is a label that fills the form and asks the user to wait while processing runs. The
 * form has no logic of its own.
 */
using System.Windows.Forms;

namespace MeishiOPDBExport
{
    public class frmWait : Form
    {
        public frmWait()
        {
            InitializeComponent();
        }

        #region Windows フォーム デザイナー
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblWait;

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
            this.lblWait = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblWait
            // 
            this.lblWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblWait.Name = "lblWait";
            this.lblWait.TabIndex = 0;
            this.lblWait.Text = "処理中です。しばらくお待ちください。";
            this.lblWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmWait
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 90);
            this.ControlBox = false;
            this.Controls.Add(this.lblWait);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmWait";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "処理中";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
