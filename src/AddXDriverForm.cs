/*
 * Creates an RNI or LonScanner interface definition from an xDriver profile, a downlink key and an
 * address. The constructor maps the requested interface type to RNI_INTERFACE_PA for LonScanner
 * and to RNI_INTERFACE_L5 for any other type, loads the profile list and preselects a profile. OK
 * creates the definition first and sets its address afterwards.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Asks for the xDriver profile, the downlink key and the address of a new RNI or LonScanner
    /// interface. OK creates the definition X.&lt;profile&gt;.&lt;downlink key&gt; and hands it over
    /// in RniInfo; a refused entry is shown and the dialog stays open with nothing created.
    /// </summary>
    internal class AddXDriverForm : Form
    {
        private static readonly ResourceManager RM = LonWorksInterfaces.RM;

        private readonly RniInterfaceType interfaceType;

        private ComboBox cmbProfile;
        private TextBox txtDownlinkKey;
        private TextBox txtAddress;
        private Button btnOK;
        private Button btnCancel;

        public AddXDriverForm(DevInterfaceType type)
        {
            interfaceType = type == DevInterfaceType.LonScannerInterface
                ? RniInterfaceType.RNI_INTERFACE_PA
                : RniInterfaceType.RNI_INTERFACE_L5;
            InitializeComponent();
            Text = RM.GetString(type == DevInterfaceType.LonScannerInterface ? "RM_AddLonScannerNI" : "RM_AddRNIvice");

            string[] profiles = RniDataConfig.XDriverProfiles;
            cmbProfile.Items.AddRange(profiles);
            // Skipped on an empty list, because setting SelectedIndex to 0 on a combo box with no
            // items would throw.
            if (profiles.Length > 0)
            {
                // The match ignores case, and FindIndex returns -1 when no profile matches, which
                // Math.Max turns into 0; for example {"Alpha","default"} selects index 1 and
                // {"Alpha"} selects index 0.
                int index = Array.FindIndex(profiles, profile => string.Compare(profile, "Default", true) == 0);
                cmbProfile.SelectedIndex = Math.Max(index, 0);
            }
        }

        /// <summary>
        /// The new interface, after OK.
        /// </summary>
        public RniDevInterfaceInfo RniInfo { get; private set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            RniDataConfig rniData = null;
            try
            {
                // The profile text is used as shown and only the downlink key is trimmed; profile
                // "Default" with key " 12 " gives "X.Default.12".
                rniData = RniDataConfig.Create(
                    string.Format("X.{0}.{1}", cmbProfile.Text, txtDownlinkKey.Text.Trim()), interfaceType);
                // Set after Create, so a refused address leaves a definition that the catch
                // removes; if Create itself throws, rniData is still null and nothing is deleted.
                rniData.Address = txtAddress.Text;
                RniInfo = new RniDevInterfaceInfo(rniData);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // A definition whose address was refused is deleted again.
                if (rniData != null)
                {
                    rniData.DeleteMyDeviceKey();
                }
                App.ShowError(ex);
            }
        }

        /// <summary>
        /// Builds three rows 30 pixels apart, each with a label taken from the resource manager
        /// followed by a colon; the tab order 0 to 2 follows the rows, and the buttons are 3 and 4.
        /// </summary>
        private void InitializeComponent()
        {
            cmbProfile = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            txtDownlinkKey = new TextBox();
            txtAddress = new TextBox();
            btnOK = new Button { Text = "OK" };
            btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOK.Click += btnOK_Click;

            string[] labels = { "RNI_Profile", "RNI_DownlinkKey", "RNI_IPAddress" };
            Control[] fields = { cmbProfile, txtDownlinkKey, txtAddress };
            for (int i = 0; i < fields.Length; i++)
            {
                Controls.Add(new Label
                {
                    Text = RM.GetString(labels[i]) + ":",
                    Location = new Point(12, 15 + 30 * i),
                    Size = new Size(150, 20),
                });
                fields[i].Location = new Point(165, 12 + 30 * i);
                fields[i].Size = new Size(200, 21);
                fields[i].TabIndex = i;
                Controls.Add(fields[i]);
            }

            btnOK.SetBounds(209, 110, 75, 23);
            btnCancel.SetBounds(290, 110, 75, 23);
            btnOK.TabIndex = 3;
            btnCancel.TabIndex = 4;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(377, 145);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
