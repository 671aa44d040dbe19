/*
 * Modal dialog in which the user picks one of three network interface types to add. Each type
 * button's Click handler stores the choice in selectedNI, and the designer gives all three buttons
 * an OK DialogResult, so the form closes with OK. The caller reads selectedNI only after
 * ShowDialog returns OK. The IP-852 button is disabled when App reports LNS missing, and both the
 * title-bar help button and F1 go to App.ShowHelp.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    public class AddInterfaceForm : Form
    {
        /// <summary>
        /// Written only by the three type-button Click handlers, so after a Cancel it keeps its
        /// default value and should not be read.
        /// </summary>
        internal AddInterfaceFormResult selectedNI;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnIp852;
        private System.Windows.Forms.Button btnLonScanner;
        private System.Windows.Forms.Button btnRni;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;

        public AddInterfaceForm()
        {
            InitializeComponent();

            // The IP-852 option needs LNS, as its label says, so the button stays visible but
            // cannot be clicked.
            if (App.IsLnsInstalled == false)
            {
                this.btnIp852.Enabled = false;
            }
        }
        private void NIWizard_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            App.ShowHelp(this.helpProvider, this);
            // Cancelling stops WinForms from switching into its context-help cursor mode after the
            // help topic has been shown.
            e.Cancel = true;
        }

        private void NIWizard_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            App.ShowHelp(this.helpProvider, this);
            // Marking the request handled keeps it from bubbling up to a parent control.
            hlpevent.Handled = true;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void btnIp852_Click(object sender, EventArgs e)
        {
            // Click runs before the form closes with the button's designer-set OK result, so the
            // choice is stored by the time ShowDialog returns.
            this.selectedNI = AddInterfaceFormResult.Ip852Selected;
            this.btnRni.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void btnLonScanner_Click(object sender, EventArgs e)
        {
            this.selectedNI = AddInterfaceFormResult.LonScannerSelected;
            this.btnRni.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void btnRni_Click(object sender, EventArgs e)
        {
            this.selectedNI = AddInterfaceFormResult.RniSelected;
            this.btnRni.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddInterfaceForm));
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnIp852 = new System.Windows.Forms.Button();
            this.btnLonScanner = new System.Windows.Forms.Button();
            this.btnRni = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(33, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(346, 45);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please select the type of network interface that you would like to add from the options below:";
            // 
            // groupBox1
            // 
            this.groupBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnIp852);
            this.groupBox1.Controls.Add(this.btnLonScanner);
            this.groupBox1.Controls.Add(this.btnRni);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(38, 63);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(340, 369);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Interface types";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(144, 287);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(186, 62);
            this.label4.TabIndex = 5;
            this.label4.Text = "Select IP-852 Interface if you would like to connect to your LonWorks network using an IP-852 router.  (Requires LNS)";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(148, 168);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(186, 71);
            this.label3.TabIndex = 4;
            this.label3.Text = "Select LonScanner Interface if you would like to use your i.LON device to monitor the activity on your LonWorks network.";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(144, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(186, 68);
            this.label2.TabIndex = 3;
            this.label2.Text = "Select RNI Interface if you have an i.LON device that you would like to use to control your LonWorks network.";
            // 
            // btnIp852
            // 
            this.btnIp852.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnIp852.BackgroundImage")));
            this.btnIp852.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnIp852.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnIp852.Location = new System.Drawing.Point(18, 270);
            this.btnIp852.Name = "btnIp852";
            this.btnIp852.Size = new System.Drawing.Size(99, 79);
            this.btnIp852.TabIndex = 2;
            this.btnIp852.Text = "IP-852 Interface";
            this.btnIp852.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnIp852.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnIp852.UseVisualStyleBackColor = true;
            this.btnIp852.Click += new System.EventHandler(this.btnIp852_Click);
            // 
            // btnLonScanner
            // 
            this.btnLonScanner.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnLonScanner.BackgroundImage")));
            this.btnLonScanner.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnLonScanner.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnLonScanner.Location = new System.Drawing.Point(18, 158);
            this.btnLonScanner.Name = "btnLonScanner";
            this.btnLonScanner.Size = new System.Drawing.Size(99, 79);
            this.btnLonScanner.TabIndex = 1;
            this.btnLonScanner.Text = "LonScanner Interface";
            this.btnLonScanner.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnLonScanner.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnLonScanner.UseVisualStyleBackColor = true;
            this.btnLonScanner.Click += new System.EventHandler(this.btnLonScanner_Click);
            // 
            // btnRni
            // 
            this.btnRni.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRni.BackgroundImage")));
            this.btnRni.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnRni.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnRni.Location = new System.Drawing.Point(18, 46);
            this.btnRni.Name = "btnRni";
            this.btnRni.Size = new System.Drawing.Size(99, 79);
            this.btnRni.TabIndex = 0;
            this.btnRni.Text = "RNI Interface";
            this.btnRni.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnRni.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnRni.UseVisualStyleBackColor = true;
            this.btnRni.Click += new System.EventHandler(this.btnRni_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(158, 452);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(95, 30);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // AddInterfaceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(418, 520);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.helpProvider.SetHelpKeyword(this, "Select_Interface_Type.htm");
            this.helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddInterfaceForm";
            this.helpProvider.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Interface Type";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.NIWizard_HelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NIWizard_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
