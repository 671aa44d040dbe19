/*
 * A fixed-size modal dialog with only OK and Cancel, each closing it with its own DialogResult;
 * Enter and Escape map to them through AcceptButton and CancelButton.
 */
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The configuration server dialog, which ConfigServerAddress_Click opens.
    /// </summary>
    internal class CfgSrvConfigForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        public CfgSrvConfigForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(40, 20);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(95, 30);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(150, 20);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(95, 30);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Cancel";
            // 
            // CfgSrvConfigForm
            // 
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(285, 70);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CfgSrvConfigForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Configuration Server";
            ResumeLayout(false);
        }
        #endregion
    }
}
