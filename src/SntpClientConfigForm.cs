/*
 * Lets the user edit the ordered list of time servers, which is stored as a multi-string value
 * under a key in the local machine registry. The constructor fills the text box from that value,
 * one server a line. OK trims and checks each line, then rewrites the whole value and closes with
 * DialogResult.OK. Cancel closes without touching the registry, and Supported lets callers check
 * that the key exists before they offer the form.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Edits the time servers of the SNTP client, one host name or IP address a line, in the
    /// order the client tries them. They live in the client's registry key.
    /// </summary>
    internal class SntpClientConfigForm : System.Windows.Forms.Form
    {
        public const string SNTP_CLIENT_KEY = @"SOFTWARE\LonWorks\SntpClient";
        public const string SERVERS_VALUE = "Servers";

        #region WinForms Designer fields
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtServers;
        #endregion

        /// <summary>
        /// True when the SNTP client is installed, that is when its registry key exists.
        /// </summary>
        public static bool Supported
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SNTP_CLIENT_KEY))
                {
                    return key != null;
                }
            }
        }

        public SntpClientConfigForm()
        {
            InitializeComponent();

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SNTP_CLIENT_KEY))
            {
                // A missing key, a missing value or a value that is not a multi-string all leave
                // the text box empty.
                var servers = key == null ? null : key.GetValue(SERVERS_VALUE) as string[];
                if (servers != null)
                    txtServers.Lines = servers;
            }
        }

        /// <summary>
        /// The rules of an RNI address (DevInterfaceDataConfig.ValidateHostEntry): an IPv4 or IPv6
        /// address, a DNS host name or a NetBIOS name. No name is looked up here.
        /// </summary>
        private static bool IsValidServer(string server)
        {
            IPAddress address;
            // TryParse accepts both IPv4 and IPv6 literals; only text that is not an address is
            // matched against the two name patterns.
            return IPAddress.TryParse(server, out address)
                || DevInterfaceDataConfig.ValidDnsHostNameRegex.IsMatch(server)
                || DevInterfaceDataConfig.ValidNetBiosHostNameRegex.IsMatch(server);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Blank lines are dropped; an invalid server keeps the dialog open and stores nothing.
            var servers = new List<string>();
            foreach (string line in txtServers.Lines)
            {
                string server = line.Trim();
                // A line of only spaces trims to empty and is skipped the same way.
                if (server.Length == 0)
                    continue;
                if (!IsValidServer(server))
                {
                    // Checking stops at the first bad line, so later bad lines are reported one at
                    // a time on the next OK.
                    App.ShowError("The time server \"{0}\" is not a valid host name or IP address.", server);
                    // Focus goes back to the list so the user can correct it; nothing has been
                    // written yet, because the registry is only touched after every line has
                    // passed.
                    txtServers.Focus();
                    return;
                }
                servers.Add(server);
            }

            try
            {
                // CreateSubKey opens the key or creates it when it is absent. An empty list still
                // writes an empty multi-string rather than removing the value.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SNTP_CLIENT_KEY))
                {
                    key.SetValue(SERVERS_VALUE, servers.ToArray(), RegistryValueKind.MultiString);
                }
            }
            catch (Exception ex)
            {
                // Any failure to open or write the key, such as lacking write access to the local
                // machine hive, is shown and keeps the dialog open.
                App.ShowError("Error trying to save the time servers in the registry.\n" + "Error: " + ex.Message);
                return;
            }

            // OK is only reported after the value has been written, so a caller that sees OK can
            // rely on the registry holding the new list.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// AcceptsReturn makes Enter add a new line in the server list instead of pressing the OK
        /// AcceptButton; Escape still triggers Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            txtServers = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(18, 15);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(330, 30);
            label1.TabIndex = 0;
            label1.Text = "&Time servers, one host name or IP address a line (the first is tried first):";
            // 
            // txtServers
            // 
            txtServers.AcceptsReturn = true;
            txtServers.Location = new System.Drawing.Point(21, 50);
            txtServers.Multiline = true;
            txtServers.Name = "txtServers";
            txtServers.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtServers.Size = new System.Drawing.Size(327, 110);
            txtServers.TabIndex = 1;
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(90, 178);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(95, 30);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(200, 178);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(95, 30);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // SntpClientConfigForm
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(370, 225);
            Controls.Add(label1);
            Controls.Add(txtServers);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SntpClientConfigForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "SNTP Client";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
