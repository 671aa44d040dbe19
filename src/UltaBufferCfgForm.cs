/*
 * Edits ten byte-valued buffer counts and sizes, five for the application side and five for the
 * network side, and checks them against the interface's buffer rules. The caller sets the
 * properties before showing the dialog; Load copies them into the combos and validates once. After
 * that, each combo change writes its backing field and revalidates through CalcRequiredMemory. The
 * result drives the required-memory label, the warning icon and its tooltip, and whether OK is
 * enabled. The Defaults button either loads fixed values or, with Ctrl held, runs a repair and
 * closes the dialog with Retry.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    public partial class UltaBufferCfgForm : Form
    {
        /// <summary>
        /// Backing fields for the properties. The combo handlers overwrite them as soon as a
        /// selection changes, so they hold the current edit rather than only the caller's input,
        /// whether the dialog ends with OK or Cancel.
        /// </summary>
        private byte nAppInBufCount;
        private byte nAppInBufSize;
        private byte nAppOutBufCount;
        private byte nAppOutBufSize;
        private byte nAppPriOutBufCount;
        private byte nNetInBufCount;
        private byte nNetInBufSize;
        private byte nNetOutBufCount;
        private byte nNetOutBufSize;
        private byte nNetPriOutBufCount;
        /// <summary>
        /// Only displayed in lblBufferMemory; CalcRequiredMemory does not use it.
        /// </summary>
        private uint nOnChipBufRAM;
        /// <summary>
        /// Caption taken from the designer resources, so KeyUp can put it back after KeyDown
        /// relabels the button for the Ctrl action.
        /// </summary>
        private string strDefaults;

        /// <summary>
        /// Items are strings, so SelectedItem and Text come back as strings and are parsed with
        /// Convert.ToByte; the largest entry, 255, still fits a byte.
        /// </summary>
        private static readonly string[] bufferSizes = { "34", "42", "50", "66", "82", "114", "146", "210", "255" };
        private static readonly string[] bufferCounts = { "1", "2", "3", "5", "7", "11", "15", "23", "31", "47", "63", "95", "127", "191" };
        /// <summary>
        /// Same steps as bufferCounts, but with a leading "0", so a priority output queue can be
        /// set to none while other counts start at 1.
        /// </summary>
        private static readonly string[] bufferCountsPri = { "0", "1", "2", "3", "5", "7", "11", "15", "23", "31", "47", "63", "95", "127", "191" };
        /// <summary>
        /// Initializes a new instance of the <see cref="UltaBufferCfgForm"/> class.
        /// </summary>
        public UltaBufferCfgForm()
        {
            // Must run first, because every control used below is created here and
            // btnDefaults.Text is only set once resources are applied.
            InitializeComponent();
            strDefaults = btnDefaults.Text;
            // Lets the form's KeyDown and KeyUp see the Ctrl key even when a combo has focus.
            KeyPreview = true;

            // Populate the combo boxes.

            cmbAppInBufCount.Items.AddRange(bufferCounts);
            // The same static arrays fill several combos; each combo keeps its own item list and
            // selection.
            cmbAppOutBufCount.Items.AddRange(bufferCounts);
            cmbNetInBufCount.Items.AddRange(bufferCounts);
            cmbNetOutBufCount.Items.AddRange(bufferCounts);
            cmbAppPriOutBufCount.Items.AddRange(bufferCountsPri);
            cmbNetPriOutBufCount.Items.AddRange(bufferCountsPri);

            cmbAppInBufSize.Items.AddRange(bufferSizes);
            cmbAppOutBufSize.Items.AddRange(bufferSizes);
            cmbNetInBufSize.Items.AddRange(bufferSizes);
            cmbNetOutBufSize.Items.AddRange(bufferSizes);

        }

        /// <summary>
        /// Gets or sets the app in buf count.
        /// </summary>
        /// <value>The app in buf count.</value>
        public byte AppInBufCount
        {
            // Read by CalcRequiredMemory and btnOK_Click through the field, not through this
            // property.
            get { return nAppInBufCount; }
            set { nAppInBufCount = value; }
        }

        /// <summary>
        /// Gets or sets the app in buf size.
        /// </summary>
        /// <value>The app in buf size.</value>
        public byte AppInBufSize
        {
            get { return nAppInBufSize; }
            set { nAppInBufSize = value; }
        }

        /// <summary>
        /// Gets or sets the app out buf count.
        /// </summary>
        /// <value>The app out buf count.</value>
        public byte AppOutBufCount
        {
            get { return nAppOutBufCount; }
            set { nAppOutBufCount = value; }
        }

        /// <summary>
        /// Gets or sets the app out buf size.
        /// </summary>
        /// <value>The app out buf size.</value>
        public byte AppOutBufSize
        {
            get { return nAppOutBufSize; }
            set { nAppOutBufSize = value; }
        }

        /// <summary>
        /// Gets or sets the app pri out buf count.
        /// </summary>
        /// <value>The app pri out buf count.</value>
        public byte AppPriOutBufCount
        {
            get { return nAppPriOutBufCount; }
            set { nAppPriOutBufCount = value; }
        }

        /// <summary>
        /// Gets or sets the net in buf count.
        /// </summary>
        /// <value>The net in buf count.</value>
        public byte NetInBufCount
        {
            get { return nNetInBufCount; }
            set { nNetInBufCount = value; }
        }

        /// <summary>
        /// Gets or sets the net in buf size.
        /// </summary>
        /// <value>The net in buf size.</value>
        public byte NetInBufSize
        {
            get { return nNetInBufSize; }
            set { nNetInBufSize = value; }
        }

        /// <summary>
        /// Gets or sets the net out buf count.
        /// </summary>
        /// <value>The net out buf count.</value>
        public byte NetOutBufCount
        {
            get { return nNetOutBufCount; }
            set { nNetOutBufCount = value; }
        }

        /// <summary>
        /// Gets or sets the net out buf size.
        /// </summary>
        /// <value>The net out buf size.</value>
        public byte NetOutBufSize
        {
            get { return nNetOutBufSize; }
            set { nNetOutBufSize = value; }
        }

        /// <summary>
        /// Gets or sets the net pri out buf count.
        /// </summary>
        /// <value>The net pri out buf count.</value>
        public byte NetPriOutBufCount
        {
            // Like the other setters, this stores the value without checking it against
            // bufferCountsPri; Load and SetErrors deal with values that match no item.
            get { return nNetPriOutBufCount; }
            set { nNetPriOutBufCount = value; }
        }

        /// <summary>
        /// Gets or sets the on chip buf RAM.
        /// </summary>
        /// <value>The on chip buf RAM.</value>
        public uint OnChipBufRAM
        {
            get { return nOnChipBufRAM; }
            set { nOnChipBufRAM = value; }
        }

        /// <summary>
        /// Calcs the required memory.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "Garmetec.UltaBufferConfig")]
        private void CalcRequiredMemory()
        {
            // Builds the configuration fresh from the ten fields on each call, so the fields must
            // already hold the latest selections.
            var bufferConfig = BufferConfig.Create();

            bufferConfig.app.bufferCounts[BufferConfig.In] = nAppInBufCount;
            bufferConfig.app.bufferCounts[BufferConfig.Out] = nAppOutBufCount;
            bufferConfig.app.bufferCounts[BufferConfig.PriorityOut] = nAppPriOutBufCount;
            bufferConfig.net.bufferCounts[BufferConfig.In] = nNetInBufCount;
            bufferConfig.net.bufferCounts[BufferConfig.Out] = nNetOutBufCount;
            bufferConfig.net.bufferCounts[BufferConfig.PriorityOut] = nNetPriOutBufCount;

            bufferConfig.app.bufferSizes[BufferConfig.In] = nAppInBufSize;
            bufferConfig.app.bufferSizes[BufferConfig.Out] = nAppOutBufSize;
            // There is no combo for priority buffer size, so each side's priority-out size copies
            // that side's out size.
            bufferConfig.app.bufferSizes[BufferConfig.PriorityOut] = nAppOutBufSize;
            bufferConfig.net.bufferSizes[BufferConfig.In] = nNetInBufSize;
            bufferConfig.net.bufferSizes[BufferConfig.Out] = nNetOutBufSize;
            bufferConfig.net.bufferSizes[BufferConfig.PriorityOut] = nNetOutBufSize;

            ushort u16memoryRequired;
            // Returns a status code and, through the out parameter, the number of bytes the
            // configuration needs, which is shown next to the on-chip figure.
            LdvCode errorCode = UltaDevInterfaceInfo.ValidateUltaBufferConfig(ref bufferConfig, out u16memoryRequired);

            lblRequiredMemory.Text = u16memoryRequired.ToString();

            // The icon appears for any status other than LDV_OK, including the one warning that
            // still allows OK.
            pctBufOverflowWarning.Visible = (errorCode != LdvCode.LDV_OK);
            // OK stays usable for a clean result or LDV_WARNING_APP_BUFFER_SIZE_MISMATCH; every
            // other code disables it until a selection changes.
            btnOK.Enabled = (errorCode == LdvCode.LDV_OK) || (errorCode == LdvCode.LDV_WARNING_APP_BUFFER_SIZE_MISMATCH);

            string toolTipText = string.Empty;

            if (errorCode != LdvCode.LDV_OK)
            {
                // The description lookup can return null, so a fallback message with the enum name
                // follows.
                toolTipText = errorCode.ToDescription(false);

                if (toolTipText == null)
                {
                    toolTipText = string.Format("Invalid buffer configuration ({0})", errorCode);
                }
            }

            // When the status is LDV_OK, toolTipText is still empty here, which replaces any
            // earlier error text on the icon.
            errorToolTip.SetToolTip(pctBufOverflowWarning, toolTipText);

        }
        private void UltaBufferCfgForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            App.ShowHelp(helpProvider, this);
            // Cancelling stops the caption help button from entering its usual
            // click-for-context-help mode after the help has been shown.
            e.Cancel = true;
        }

        private void UltaBufferCfgForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            App.ShowHelp(helpProvider, this);
            // Marked handled so the request is not passed on to a parent control.
            hlpevent.Handled = true;
        }

        private void UltaBufferCfgForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Ctrl key itself changes the caption; btnDefaults_Click decides separately
            // from ModifierKeys at click time.
            if (e.KeyCode == Keys.ControlKey)
            {
                btnDefaults.Text = "Repair USB";
            }
        }

        private void UltaBufferCfgForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                // Releasing Ctrl restores the resource caption saved in the constructor.
                btnDefaults.Text = strDefaults;
            }
        }

        private void UltaBufferCfgForm_Load(object sender, EventArgs e)
        {
            // With DropDownList, setting Text selects the matching item. Each assignment can fire
            // a SelectedIndexChanged handler, which finds the parsed value equal to the field and
            // returns early, so no validation runs per combo. For example, a stored count of 3
            // selects index 2 of bufferCounts.
            cmbAppInBufCount.Text = nAppInBufCount.ToString();
            cmbAppInBufSize.Text = nAppInBufSize.ToString();
            cmbAppOutBufCount.Text = nAppOutBufCount.ToString();
            cmbAppOutBufSize.Text = nAppOutBufSize.ToString();
            cmbAppPriOutBufCount.Text = nAppPriOutBufCount.ToString();
            cmbNetInBufCount.Text = nNetInBufCount.ToString();
            cmbNetInBufSize.Text = nNetInBufSize.ToString();
            cmbNetOutBufCount.Text = nNetOutBufCount.ToString();
            cmbNetOutBufSize.Text = nNetOutBufSize.ToString();
            cmbNetPriOutBufCount.Text = nNetPriOutBufCount.ToString();

            // Only displayed; the validation does not read it.
            lblBufferMemory.Text = nOnChipBufRAM.ToString();

            // One explicit validation, because the handlers skipped it while the combos were being
            // filled.
            CalcRequiredMemory();
            // Runs after the combos are set, so any stored value that matches no list item, such
            // as a count of 4, leaves a combo at index -1 and gets flagged.
            SetErrors(this);

        }

        /// <summary>
        /// Sets the errors.
        /// </summary>
        /// <param name="parent">The parent.</param>
        private void SetErrors(Control parent)
        {
            // The combos sit inside the two group boxes, so non-combo controls are searched
            // recursively. Combos are not descended into. Errors are only set here;
            // SelectedIndexChanged clears them.
            foreach (Control control in parent.Controls)
            {
                var comboBox = control as ComboBox;
                if (comboBox != null)
                {
                    if (comboBox.SelectedIndex == -1)
                    {
                        errorProvider.SetError(comboBox, "Invalid buffer configuration selection!");
                    }
                }
                else
                {
                    SetErrors(control);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A combo left without a selection keeps its stored value, the one that was checked.
            nAppInBufCount = Convert.ToByte(cmbAppInBufCount.SelectedItem ?? nAppInBufCount);
            nAppInBufSize = Convert.ToByte(cmbAppInBufSize.SelectedItem ?? nAppInBufSize);
            nAppOutBufCount = Convert.ToByte(cmbAppOutBufCount.SelectedItem ?? nAppOutBufCount);
            nAppOutBufSize = Convert.ToByte(cmbAppOutBufSize.SelectedItem ?? nAppOutBufSize);
            nAppPriOutBufCount = Convert.ToByte(cmbAppPriOutBufCount.SelectedItem ?? nAppPriOutBufCount);
            nNetInBufCount = Convert.ToByte(cmbNetInBufCount.SelectedItem ?? nNetInBufCount);
            nNetInBufSize = Convert.ToByte(cmbNetInBufSize.SelectedItem ?? nNetInBufSize);
            nNetOutBufCount = Convert.ToByte(cmbNetOutBufCount.SelectedItem ?? nNetOutBufCount);
            nNetOutBufSize = Convert.ToByte(cmbNetOutBufSize.SelectedItem ?? nNetOutBufSize);
            nNetPriOutBufCount = Convert.ToByte(cmbNetPriOutBufCount.SelectedItem ?? nNetPriOutBufCount);
            // Setting DialogResult closes the modal dialog with OK, and the caller then reads the
            // properties.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shared tail of the ten combo handlers, reached only when a value actually changed.
        /// </summary>
        private void SelectedIndexChanged(ComboBox comboBox, EventArgs e)
        {
            if (comboBox.SelectedIndex != -1)
            {
                // Clears the mark SetErrors placed once the combo has a real selection.
                errorProvider.SetError(comboBox, null);
            }
            CalcRequiredMemory();
        }

        private void cmbAppInBufCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Text is one of the list strings here, so the parse stays within a byte.
            byte newValue = Convert.ToByte(cmbAppInBufCount.Text);
            // Returning early on an unchanged value keeps Load from validating ten times and keeps
            // the field as the single source for CalcRequiredMemory.
            if (nAppInBufCount == newValue)
            {
                return;
            }
            nAppInBufCount = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbAppInBufSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbAppInBufSize.Text);
            if (nAppInBufSize == newValue)
            {
                return;
            }
            nAppInBufSize = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbAppOutBufCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbAppOutBufCount.Text);
            if (nAppOutBufCount == newValue)
            {
                return;
            }
            nAppOutBufCount = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbAppOutBufSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbAppOutBufSize.Text);
            if (nAppOutBufSize == newValue)
            {
                return;
            }
            nAppOutBufSize = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbAppPriOutBufCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Uses bufferCountsPri, so "0" parses to 0 and goes through the same path as the other
            // counts.
            byte newValue = Convert.ToByte(cmbAppPriOutBufCount.Text);
            if (nAppPriOutBufCount == newValue)
            {
                return;
            }
            nAppPriOutBufCount = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbNetInBufCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbNetInBufCount.Text);
            if (nNetInBufCount == newValue)
            {
                return;
            }
            nNetInBufCount = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbNetInBufSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbNetInBufSize.Text);
            if (nNetInBufSize == newValue)
            {
                return;
            }
            nNetInBufSize = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbNetOutBufCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbNetOutBufCount.Text);
            if (nNetOutBufCount == newValue)
            {
                return;
            }
            nNetOutBufCount = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        /// <summary>
        /// The out size also feeds the network priority-out size in CalcRequiredMemory, so changing
        /// it affects two entries.
        /// </summary>
        private void cmbNetOutBufSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbNetOutBufSize.Text);
            if (nNetOutBufSize == newValue)
            {
                return;
            }
            nNetOutBufSize = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void cmbNetPriOutBufCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            byte newValue = Convert.ToByte(cmbNetPriOutBufCount.Text);
            if (nNetPriOutBufCount == newValue)
            {
                return;
            }
            nNetPriOutBufCount = newValue;
            SelectedIndexChanged(sender as ComboBox, e);
        }

        private void btnDefaults_Click(object sender, EventArgs e)
        {
            // Requires Ctrl alone; with Shift or Alt also held, the click loads defaults instead
            // of repairing.
            if (ModifierKeys == Keys.Control)
            {
                LdvCode error = UltaDevInterfaceInfo.RepairUltaBufferConfig();
                if (error != LdvCode.LDV_OK)
                {
                    // The format prints the code twice, as its enum name and as its number with
                    // the D format.
                    App.ShowError("Failed to repair USB network interface buffer configuration.\nError: {0} ({0:D})", error);
                }
                // The dialog closes with Retry whether or not the repair succeeded, so the caller
                // must handle the Retry result itself.
                DialogResult = DialogResult.Retry;
                Close();
            }
            else
            {
                // Fixed defaults. Each assignment that changes a value fires its handler, which
                // updates the field, clears that combo's error and revalidates.
                cmbAppInBufCount.Text = "3";
                cmbAppOutBufCount.Text = "3";
                cmbAppPriOutBufCount.Text = "1";
                cmbNetInBufCount.Text = "7";
                cmbNetOutBufCount.Text = "2";
                cmbNetPriOutBufCount.Text = "1";
                cmbAppInBufSize.Text = "66";
                cmbAppOutBufSize.Text = "66";
                cmbNetInBufSize.Text = "66";
                cmbNetOutBufSize.Text = "66";
                // Needed when every combo already held its default, because no handler then
                // revalidates and the icon and OK button would keep their old state.
                CalcRequiredMemory();
            }
        }
    }
}
