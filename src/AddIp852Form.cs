/*
 * Collects a name, an address and a port for a new IP-852 interface, and creates it only after
 * every entry passes validation. OK runs ValidateEntries, which checks the trimmed name for
 * emptiness, length, characters and uniqueness, then passes the address and port to
 * Ip852DataConfig.ValidateAddress; the first failing check decides the error message. On success
 * Ip852DataConfig.Create makes the definition and Ip852Info wraps it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Modal dialog that creates an IP-852 interface definition from a name, an IPv4 address and a
    /// port. The caller reads Ip852Info after an OK result.
    /// </summary>
    internal class AddIp852Form : Form
    {
        private Label labelName;
        private Label labelAddress;
        private Label labelPort;
        private TextBox txtName;
        private TextBox txtAddress;
        private TextBox txtPort;
        private Button btnOK;
        private Button btnCancel;

        public AddIp852Form()
        {
            InitializeComponent();
            // The port box starts filled with the default IP-852 port, so the user can leave it
            // unchanged.
            txtPort.Text = Ip852DataConfig.DEFAULT_PORT.ToString();
        }

        /// <summary>
        /// The new interface; null until OK has created it.
        /// </summary>
        public Ip852DevInterfaceInfo Ip852Info { get; private set; }

        /// <summary>
        /// Checks the entries in the order they appear. The dialog stays open on an error, and
        /// nothing is created.
        /// </summary>
        private DevInterfaceDataConfig.ValidationMsgCode ValidateEntries(out string name, out ushort port)
        {
            name = txtName.Text.Trim();
            port = 0;
            if (name.Length == 0)
                return DevInterfaceDataConfig.ValidationMsgCode.EmptyNiName;
            // Uses >=, so a name must be shorter than NSS_MAX_INTERFACE_NAME_LEN; the text box's
            // MaxLength lets the user type exactly that many characters, and this check refuses
            // that case.
            if (name.Length >= DevInterfaceDataConfig.NSS_MAX_INTERFACE_NAME_LEN)
                return DevInterfaceDataConfig.ValidationMsgCode.NameTooLongError;
            if (DevInterfaceDataConfig.InvalidNameRegex.IsMatch(name))
                return DevInterfaceDataConfig.ValidationMsgCode.BadNINameError;
            // Uniqueness is checked only after the name is well formed.
            if (!DevInterfaceDataConfig.IsUniqueName(name))
                return DevInterfaceDataConfig.ValidationMsgCode.DuplicateNiName;

            int portValue;
            // An empty or non-numeric port becomes -1, so it still goes to ValidateAddress, which
            // decides the error code; for example "abc" is passed on as -1.
            if (!int.TryParse(txtPort.Text.Trim(), out portValue))
                portValue = -1;
            var code = Ip852DataConfig.ValidateAddress(txtAddress.Text.Trim(), portValue, null);
            if (code == DevInterfaceDataConfig.ValidationMsgCode.NoError)
                port = (ushort) portValue;
            return code;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string name;
            ushort port;
            var code = ValidateEntries(out name, out port);
            if (code != DevInterfaceDataConfig.ValidationMsgCode.NoError)
            {
                // The dialog stays open because DialogResult is not set on this path.
                App.ShowError(DevInterfaceDataConfig.GetMsgString(code, name));
                return;
            }

            try
            {
                // The address is trimmed again, as in ValidateEntries, so the value created is the
                // value that was checked.
                Ip852Info = new Ip852DevInterfaceInfo(Ip852DataConfig.Create(name, txtAddress.Text.Trim(), port));
            }
            catch (Exception ex)
            {
                // A definition refused after its key was made is deleted again.
                if (DevInterfaceDataConfig.DeviceKeyExists(name))
                {
                    DevInterfaceDataConfig.DeleteDeviceKey(name);
                }
                App.ShowError(ex);
                return;
            }
            // Every failure path returns before this line, so Ip852Info is set whenever the dialog
            // ends with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Enter triggers btnOK through AcceptButton and so runs the same validation; Escape and
        /// Cancel close with DialogResult.Cancel through btnCancel, and nothing is created.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.labelAddress = new Label();
            this.labelPort = new Label();
            this.txtName = new TextBox();
            this.txtAddress = new TextBox();
            this.txtPort = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // labels
            //
            this.labelName.Location = new Point(12, 15);
            this.labelName.Size = new Size(90, 20);
            this.labelName.Text = "&Name:";
            this.labelAddress.Location = new Point(12, 45);
            this.labelAddress.Size = new Size(90, 20);
            this.labelAddress.Text = "IP &Address:";
            this.labelPort.Location = new Point(12, 75);
            this.labelPort.Size = new Size(90, 20);
            this.labelPort.Text = "&Port:";
            //
            // txtName
            //
            this.txtName.Location = new Point(105, 12);
            this.txtName.Size = new Size(240, 20);
            this.txtName.MaxLength = DevInterfaceDataConfig.NSS_MAX_INTERFACE_NAME_LEN;
            this.txtName.TabIndex = 0;
            //
            // txtAddress
            //
            this.txtAddress.Location = new Point(105, 42);
            this.txtAddress.Size = new Size(240, 20);
            this.txtAddress.TabIndex = 1;
            //
            // txtPort
            //
            this.txtPort.Location = new Point(105, 72);
            this.txtPort.Size = new Size(80, 20);
            this.txtPort.TabIndex = 2;
            //
            // btnOK
            //
            this.btnOK.Location = new Point(189, 110);
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += this.btnOK_Click;
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(270, 110);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            //
            // AddIp852Form
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(357, 145);
            this.Controls.AddRange(new Control[] {
                this.labelName, this.txtName, this.labelAddress, this.txtAddress,
                this.labelPort, this.txtPort, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Add IP-852 Interface";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
