using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.IO;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Class to select a file path from an optional FilePath object.
    /// </summary>
    ///
    internal class PccPcltaFileNameEditor : FileNameEditor, IDisposable
    {
        ///
        /// <summary>
        /// Open file dialog title.
        /// </summary>
        ///
        private const string NI_TITLE = "Select the Network Interface Image";
        ///
        /// <summary>
        /// Open file dialog file name filter.
        /// </summary>
        ///
        private const string NI_FILTER = "Network Interface Image files (*.NBI)|*.NBI|All files (*.*)|*.*";
        ///
        /// <summary>
        /// Open file dialog object.
        /// </summary>
        ///
        private OpenFileDialog openFileDialog = null;
        ///
        /// <summary>
        /// Destructor.
        /// </summary>
        ///
        ~PccPcltaFileNameEditor()
        {
            Dispose(false);
        }
        ///
        /// <summary>
        /// Dispose method.  Releases the OpenFileDialog resources.
        /// </summary>
        /// <remarks>
        /// Implementation of the IDisposable interface, following recommended
        /// "Dispose pattern": http://msdn.microsoft.com/en-us/library/b1yfkh5e(vs.90).aspx
        /// </remarks>
        ///
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ///
        /// <summary>
        /// Release managed member references.
        /// </summary>
        /// <param name="disposing">
        /// True to release managed references, false otherwise.
        /// </param>
        /// <remarks>
        /// Virtual method called from both the destructor and Dispose pattern.
        /// </remarks>
        ///
        protected virtual void Dispose(bool disposing)
        {
            // There is nothing to release if the dialog was never opened.
            if (this.openFileDialog == null)
            {
                return;
            }
            // A finalizer call does nothing here, because the dialog is a managed object with its
            // own cleanup.
            if (disposing)
            {
                this.openFileDialog.Dispose();
                this.openFileDialog = null;
            }
        }
        ///
        /// <summary>
        /// Launch the OpenFileDialog used to select a path name.
        /// </summary>
        /// <param name="context">
        /// Context for the attribute that uses this editor.
        /// </param>
        /// <param name="provider">
        /// Editor service provider.
        /// </param>
        /// <param name="value">
        /// Attribute value being edited.
        /// </param>
        /// <returns>
        /// Edited attribute value.
        /// </returns>
        ///
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ((context == null) || (provider == null) || (context.Instance == null))
            {
                return base.EditValue(provider, value);
            }
            OpenFileDialog ofd = this.OpenFileDialog;
            // A FilePath is unwrapped to its path. Any value that is neither a FilePath nor a
            // string gives null, so the dialog opens without a starting folder.
            string strInitialPath = value is FilePath ? (value as FilePath).Path : value as string;
            if (!string.IsNullOrEmpty(strInitialPath))
            {
                // A bare file name has an empty directory, so the dialog falls back to its own
                // default folder.
                ofd.InitialDirectory = Path.GetDirectoryName(strInitialPath);
                ofd.FileName = Path.GetFileName(strInitialPath);
            }
            // On cancel, the original value object is returned unchanged.
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                strInitialPath = ofd.FileName;
                // The result keeps the caller's type. A FilePath comes back as a new FilePath, and
                // anything else, including null, comes back as a string.
                if (value is FilePath)
                {
                    value = new FilePath(strInitialPath);
                }
                else
                {
                    value = strInitialPath;
                }
            }
            return value;
        }
        ///
        /// <summary>
        /// Set up the OpenFileDialog.
        /// </summary>
        /// <param name="openFileDialog">
        /// Reference to the OpenFileDialog.
        /// </param>
        /// <remarks>
        /// Called when the OpenFileDialog is created.  See the .NET documentation for more
        /// information on what can be done here.  For example, the Multiselect property
        /// can be set to allow multiple files to be selected and the Filter property can 
        /// be set to filter what files are shown.
        /// </remarks>
        ///
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            // The base settings are applied first so that the title and filter set here replace
            // them.
            base.InitializeDialog(openFileDialog);
            openFileDialog.Title = NI_TITLE;
            openFileDialog.Filter = NI_FILTER;
        }
        ///
        /// <summary>
        /// Return a reference to the OpenFileDialog.
        /// </summary>
        /// <remarks>
        /// Creates it and calls InitializeDialog if needed.
        /// </remarks>
        ///
        private OpenFileDialog OpenFileDialog
        {
            get
            {
                // The dialog is created only once and then reused. If the value is empty, the
                // folder and file name from the previous pick stay in place.
                if (this.openFileDialog == null)
                {
                    this.openFileDialog = new OpenFileDialog();
                    this.InitializeDialog(this.openFileDialog);
                }
                return this.openFileDialog;
            }
        }
    }
}
