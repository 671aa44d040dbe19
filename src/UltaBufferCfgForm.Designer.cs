namespace Garmetec.OpenLDV.ControlPanel
{
    partial class UltaBufferCfgForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UltaBufferCfgForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbAppInBufSize = new System.Windows.Forms.ComboBox();
            this.cmbAppOutBufSize = new System.Windows.Forms.ComboBox();
            this.cmbAppPriOutBufCount = new System.Windows.Forms.ComboBox();
            this.cmbAppOutBufCount = new System.Windows.Forms.ComboBox();
            this.cmbAppInBufCount = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbNetInBufSize = new System.Windows.Forms.ComboBox();
            this.cmbNetOutBufSize = new System.Windows.Forms.ComboBox();
            this.cmbNetPriOutBufCount = new System.Windows.Forms.ComboBox();
            this.cmbNetOutBufCount = new System.Windows.Forms.ComboBox();
            this.cmbNetInBufCount = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.btnDefaults = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.lblBufferMemory = new System.Windows.Forms.Label();
            this.lblRequiredMemory = new System.Windows.Forms.Label();
            this.pctBufOverflowWarning = new System.Windows.Forms.PictureBox();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.errorToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctBufOverflowWarning)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.cmbAppInBufSize);
            this.groupBox1.Controls.Add(this.cmbAppOutBufSize);
            this.groupBox1.Controls.Add(this.cmbAppPriOutBufCount);
            this.groupBox1.Controls.Add(this.cmbAppOutBufCount);
            this.groupBox1.Controls.Add(this.cmbAppInBufCount);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cmbAppInBufSize
            // 
            this.cmbAppInBufSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbAppInBufSize, "cmbAppInBufSize");
            this.cmbAppInBufSize.Name = "cmbAppInBufSize";
            this.cmbAppInBufSize.SelectedIndexChanged += new System.EventHandler(this.cmbAppInBufSize_SelectedIndexChanged);
            // 
            // cmbAppOutBufSize
            // 
            this.cmbAppOutBufSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbAppOutBufSize, "cmbAppOutBufSize");
            this.cmbAppOutBufSize.Name = "cmbAppOutBufSize";
            this.cmbAppOutBufSize.SelectedIndexChanged += new System.EventHandler(this.cmbAppOutBufSize_SelectedIndexChanged);
            // 
            // cmbAppPriOutBufCount
            // 
            this.cmbAppPriOutBufCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbAppPriOutBufCount, "cmbAppPriOutBufCount");
            this.cmbAppPriOutBufCount.Name = "cmbAppPriOutBufCount";
            this.cmbAppPriOutBufCount.SelectedIndexChanged += new System.EventHandler(this.cmbAppPriOutBufCount_SelectedIndexChanged);
            // 
            // cmbAppOutBufCount
            // 
            this.cmbAppOutBufCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbAppOutBufCount, "cmbAppOutBufCount");
            this.cmbAppOutBufCount.Name = "cmbAppOutBufCount";
            this.cmbAppOutBufCount.SelectedIndexChanged += new System.EventHandler(this.cmbAppOutBufCount_SelectedIndexChanged);
            // 
            // cmbAppInBufCount
            // 
            this.cmbAppInBufCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbAppInBufCount, "cmbAppInBufCount");
            this.cmbAppInBufCount.Name = "cmbAppInBufCount";
            this.cmbAppInBufCount.SelectedIndexChanged += new System.EventHandler(this.cmbAppInBufCount_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.cmbNetInBufSize);
            this.groupBox2.Controls.Add(this.cmbNetOutBufSize);
            this.groupBox2.Controls.Add(this.cmbNetPriOutBufCount);
            this.groupBox2.Controls.Add(this.cmbNetOutBufCount);
            this.groupBox2.Controls.Add(this.cmbNetInBufCount);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.label10);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cmbNetInBufSize
            // 
            this.cmbNetInBufSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbNetInBufSize, "cmbNetInBufSize");
            this.cmbNetInBufSize.Name = "cmbNetInBufSize";
            this.cmbNetInBufSize.SelectedIndexChanged += new System.EventHandler(this.cmbNetInBufSize_SelectedIndexChanged);
            // 
            // cmbNetOutBufSize
            // 
            this.cmbNetOutBufSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbNetOutBufSize, "cmbNetOutBufSize");
            this.cmbNetOutBufSize.Name = "cmbNetOutBufSize";
            this.cmbNetOutBufSize.SelectedIndexChanged += new System.EventHandler(this.cmbNetOutBufSize_SelectedIndexChanged);
            // 
            // cmbNetPriOutBufCount
            // 
            this.cmbNetPriOutBufCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbNetPriOutBufCount, "cmbNetPriOutBufCount");
            this.cmbNetPriOutBufCount.Name = "cmbNetPriOutBufCount";
            this.cmbNetPriOutBufCount.SelectedIndexChanged += new System.EventHandler(this.cmbNetPriOutBufCount_SelectedIndexChanged);
            // 
            // cmbNetOutBufCount
            // 
            this.cmbNetOutBufCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbNetOutBufCount, "cmbNetOutBufCount");
            this.cmbNetOutBufCount.Name = "cmbNetOutBufCount";
            this.cmbNetOutBufCount.SelectedIndexChanged += new System.EventHandler(this.cmbNetOutBufCount_SelectedIndexChanged);
            // 
            // cmbNetInBufCount
            // 
            this.cmbNetInBufCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbNetInBufCount, "cmbNetInBufCount");
            this.cmbNetInBufCount.Name = "cmbNetInBufCount";
            this.cmbNetInBufCount.SelectedIndexChanged += new System.EventHandler(this.cmbNetInBufCount_SelectedIndexChanged);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // btnDefaults
            // 
            resources.ApplyResources(this.btnDefaults, "btnDefaults");
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.UseVisualStyleBackColor = true;
            this.btnDefaults.Click += new System.EventHandler(this.btnDefaults_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // lblBufferMemory
            // 
            resources.ApplyResources(this.lblBufferMemory, "lblBufferMemory");
            this.lblBufferMemory.Name = "lblBufferMemory";
            // 
            // lblRequiredMemory
            // 
            resources.ApplyResources(this.lblRequiredMemory, "lblRequiredMemory");
            this.lblRequiredMemory.Name = "lblRequiredMemory";
            // 
            // pctBufOverflowWarning
            // 
            resources.ApplyResources(this.pctBufOverflowWarning, "pctBufOverflowWarning");
            this.pctBufOverflowWarning.InitialImage = null;
            this.pctBufOverflowWarning.Name = "pctBufOverflowWarning";
            this.pctBufOverflowWarning.TabStop = false;
            this.errorToolTip.SetToolTip(this.pctBufOverflowWarning, resources.GetString("pctBufOverflowWarning.ToolTip"));
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // UltaBufferCfgForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pctBufOverflowWarning);
            this.Controls.Add(this.lblRequiredMemory);
            this.Controls.Add(this.lblBufferMemory);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnDefaults);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UltaBufferCfgForm";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.UltaBufferCfgForm_Load);
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.UltaBufferCfgForm_HelpButtonClicked);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.UltaBufferCfgForm_KeyUp);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.UltaBufferCfgForm_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UltaBufferCfgForm_KeyDown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctBufOverflowWarning)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnDefaults;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ComboBox cmbAppInBufCount;
        private System.Windows.Forms.ComboBox cmbAppInBufSize;
        private System.Windows.Forms.ComboBox cmbAppOutBufCount;
        private System.Windows.Forms.ComboBox cmbAppOutBufSize;
        private System.Windows.Forms.ComboBox cmbAppPriOutBufCount;
        private System.Windows.Forms.ComboBox cmbNetInBufCount;
        private System.Windows.Forms.ComboBox cmbNetInBufSize;
        private System.Windows.Forms.ComboBox cmbNetOutBufCount;
        private System.Windows.Forms.ComboBox cmbNetOutBufSize;
        private System.Windows.Forms.ComboBox cmbNetPriOutBufCount;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lblBufferMemory;
        private System.Windows.Forms.Label lblRequiredMemory;
        private System.Windows.Forms.PictureBox pctBufOverflowWarning;
        private System.Windows.Forms.ToolTip errorToolTip;
    }
}
