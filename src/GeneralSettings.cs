/*
 * A modal dialog that loads two integer device parameters from one registry subkey into a combo
 * box and a spin box, and writes both back when OK is clicked. The properties NameIndex and
 * L7Pages go to the registry on every get and set, through GetPCLTAParam and SetPCLTAParam. A
 * failed read falls back to a default, and a failed write reports the error through App.ShowError.
 * The skip-confirmation choice is not stored in the registry: it is kept in a public field for the
 * caller to read after the dialog closes. WaitCursor shows the wait cursor for the length of a
 * using block.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    public class GeneralSettingsForm : System.Windows.Forms.Form
    {
        public const int DefaultInitdFlag = 1;
        /// <summary>
        /// Returned by the properties when the subkey cannot be opened.
        /// </summary>
        public const int DefaultL7Pages = 6;
        public const int DefaultNameIndex = 0;

        /// <summary>
        /// Both parameters are read from and written to this subkey.
        /// </summary>
        public const string LDVX_LONBASE_KEY = @"System\CurrentControlSet\Services\pnplon\Parameters";

        public int nUplinkBuffering;
        public string strNumBase;
        /// <summary>
        /// Kept in step with the checkbox by chkSkipWarningonDelete_CheckedChanged. The
        /// constructor's assignment to Checked fires that handler only when it changes the value,
        /// and a false initial value matches the field's default anyway.
        /// </summary>
        public bool bSkipWarnOnDelete;

        /// <summary>
        /// Snapshots taken at construction. btnOK_Click compares origNameIndex with the saved value
        /// to decide whether to warn about a reboot.
        /// </summary>
        int origNameIndex;
        int origUplinkBuffering;

        #region WinForms Designer fields
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.CheckBox chkSkipWarningonDelete;
        private System.Windows.Forms.ComboBox cmbNumBase;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NumericUpDown spinUplinkBuffering;
        #endregion

        /// <summary>
        /// An index into cmbNumBase's nine items, so 0 selects the first. The constructor's
        /// assignment to SelectedIndex throws if the stored value is outside -1 to 8.
        /// </summary>
        int NameIndex
        {
            get
            {
                return GetPCLTAParam("NameIndex", DefaultNameIndex);
            }
            set
            {
                SetPCLTAParam("NameIndex", value);
            }
        }

        /// <summary>
        /// Shown in spinUplinkBuffering, whose range is 1 to 99. A stored value outside that range
        /// makes the constructor's assignment to Value throw.
        /// </summary>
        int L7Pages
        {
            get
            {
                return GetPCLTAParam("L7Pages",DefaultL7Pages);
            }
            set
            {
                SetPCLTAParam("L7Pages", value);
            }
        }


        // Return an integer value from the 
        // Windows registry. Default to defaultVal if we fail.
        int GetPCLTAParam(string strParam, int defaultVal)
        {
            // Starts at the default, so it is the result if Open fails.
            int retVal = defaultVal;

            // open the registry
            var rk = new RegistryKeyUtil();
            rk.SubKey = LDVX_LONBASE_KEY;
            if (rk.Open())
                retVal = rk.GetDWordValue(strParam, defaultVal);

            return retVal;
        }

        // Store an integer value in the Windows registry
        void SetPCLTAParam(string strParam, int val)
        {
            var rk = new RegistryKeyUtil();
            rk.SubKey = LDVX_LONBASE_KEY;

            // open the registry key for writing
            bool result = false;
            try
            {
                // An exception here is reported and nothing is written. If Open just returns
                // false, the write is skipped without any message.
                result = rk.Open(true);
            }
            catch (Exception ex)
            {
                App.ShowError("Error trying to open a registry key for writing.\n" + "Error: " + ex.Message);
                return;
            }

            if (result)
            {
                try
                {
                    rk.SetDWordValue(strParam, val);
                }
                catch (Exception ex)
                {
                    App.ShowError("Error trying to save a PCLTA parameter in the registry.\n" + "Error: " + ex.Message);
                }
            }
        }

        public GeneralSettingsForm(bool bSkipWarning)
        {
            InitializeComponent();

            // Each read of NameIndex opens the registry again.
            origNameIndex = NameIndex;
            cmbNumBase.SelectedIndex = NameIndex;

            origUplinkBuffering = L7Pages;
            spinUplinkBuffering.Value = L7Pages;

            chkSkipWarningonDelete.Checked = bSkipWarning;
        }

        private void UserPrefs_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            App.ShowHelp(helpProvider, this);
            // Cancelling stops the form from entering its own help mode after the custom help has
            // been shown.
            e.Cancel = true;
        }

        private void UserPrefs_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            App.ShowHelp(helpProvider, this);
            hlpevent.Handled = true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The setter writes first and the getter then re-reads the registry. If the write
            // failed, the old value comes back and no warning is shown. For example, if the
            // original is 0 and the user picks the third item, 2 is stored, and 0 != 2 shows the
            // reboot notice.
            NameIndex = cmbNumBase.SelectedIndex;
            if (origNameIndex != NameIndex)
                System.Windows.Forms.MessageBox.Show("The device name base configuration settings have changed.\nYou must re-boot your computer for these changes to take effect.", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

            // Written on every OK, whether or not it changed.
            L7Pages = (int)spinUplinkBuffering.Value;

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void chkSkipWarningonDelete_CheckedChanged(object sender, EventArgs e)
        {
            if (chkSkipWarningonDelete.Checked)
                bSkipWarnOnDelete = true;
            else
                bSkipWarnOnDelete = false;
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnCancel = new System.Windows.Forms.Button();
            btnOK = new System.Windows.Forms.Button();
            chkSkipWarningonDelete = new System.Windows.Forms.CheckBox();
            groupBox1 = new System.Windows.Forms.GroupBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            spinUplinkBuffering = new System.Windows.Forms.NumericUpDown();
            cmbNumBase = new System.Windows.Forms.ComboBox();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            helpProvider = new System.Windows.Forms.HelpProvider();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)spinUplinkBuffering).BeginInit();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(219, 272);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(95, 30);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(95, 272);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(95, 30);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // chkSkipWarningonDelete
            // 
            chkSkipWarningonDelete.AutoSize = true;
            chkSkipWarningonDelete.Location = new System.Drawing.Point(29, 38);
            chkSkipWarningonDelete.Name = "chkSkipWarningonDelete";
            chkSkipWarningonDelete.Size = new System.Drawing.Size(167, 17);
            chkSkipWarningonDelete.TabIndex = 0;
            chkSkipWarningonDelete.Text = "&Skip confirmation on removals";
            chkSkipWarningonDelete.UseVisualStyleBackColor = true;
            chkSkipWarningonDelete.CheckedChanged += new System.EventHandler(this.chkSkipWarningonDelete_CheckedChanged);
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(chkSkipWarningonDelete);
            groupBox1.Location = new System.Drawing.Point(21, 165);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(364, 85);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "General Preferences";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(spinUplinkBuffering);
            groupBox2.Controls.Add(cmbNumBase);
            groupBox2.Controls.Add(label4);
            groupBox2.Controls.Add(label3);
            groupBox2.Location = new System.Drawing.Point(21, 21);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(364, 122);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "PCC/PCLTA Device Options";
            // 
            // spinUplinkBuffering
            // 
            spinUplinkBuffering.Location = new System.Drawing.Point(209, 37);
            spinUplinkBuffering.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            spinUplinkBuffering.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            spinUplinkBuffering.Name = "spinUplinkBuffering";
            spinUplinkBuffering.Size = new System.Drawing.Size(120, 20);
            spinUplinkBuffering.TabIndex = 1;
            spinUplinkBuffering.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            // 
            // cmbNumBase
            // 
            cmbNumBase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbNumBase.FormattingEnabled = true;
            cmbNumBase.Items.AddRange(new object[] {
            "LON1",
            "LON2",
            "LON3",
            "LON4",
            "LON5",
            "LON6",
            "LON7",
            "LON8",
            "LON9"});
            cmbNumBase.Location = new System.Drawing.Point(209, 71);
            cmbNumBase.Name = "cmbNumBase";
            cmbNumBase.Size = new System.Drawing.Size(121, 21);
            cmbNumBase.TabIndex = 3;
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(26, 74);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(186, 16);
            label4.TabIndex = 2;
            label4.Text = "Starting Interface &Name:";
            // 
            // label3
            // 
            label3.Location = new System.Drawing.Point(26, 39);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(177, 16);
            label3.TabIndex = 0;
            label3.Text = "&Uplink Buffering:";
            // 
            // GeneralSettingsForm
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.ControlLightLight;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(409, 323);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            HelpButton = true;
            helpProvider.SetHelpKeyword(this, "General_Settings.htm");
            helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GeneralSettingsForm";
            helpProvider.SetShowHelp(this, true);
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "General Settings";
            HelpButtonClicked += new CancelEventHandler(UserPrefs_HelpButtonClicked);
            HelpRequested += new System.Windows.Forms.HelpEventHandler(UserPrefs_HelpRequested);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)spinUplinkBuffering).EndInit();
            ResumeLayout(false);
        }
        #endregion


    }

    /// <summary>
    /// Wrap code in a using block: the constructor saves the current cursor and shows the wait
    /// cursor, and Dispose puts the saved cursor back.
    /// </summary>
    class WaitCursor : IDisposable
    {
        private System.Windows.Forms.Cursor oldCursor;
        public WaitCursor()
        {
            oldCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }
        ~WaitCursor()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Clearing oldCursor makes later calls, including the one from the finalizer, do
            // nothing.
            if (oldCursor != null)
            {
                System.Windows.Forms.Cursor.Current = oldCursor;
                oldCursor = null;
            }
        }
    }
}
