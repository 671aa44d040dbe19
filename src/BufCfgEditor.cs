/*
 * Edits a USB interface's buffer configuration from the property grid through a modal dialog.
 * EditValue copies the current configuration and the device's on-chip buffer memory into the form.
 * It shows the form through the grid's editor service when one exists. On OK it writes a
 * configuration built by FromForm back through the properties. A Retry result rereads the device
 * data and opens a fresh dialog, and this loops until the dialog ends with any other result.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The property grid editor of a USB interface's buffer entries: the buffer configuration
    /// dialog, filled from the device. OK writes the configuration to the device; Retry (the
    /// dialog's repair) reads the repaired configuration and shows the dialog again.
    /// </summary>
    internal class BufCfgEditor : UITypeEditor
    {
        /// <summary>
        /// The editor whose dialog is open, or null.
        /// </summary>
        public static BufCfgEditor CurrentEditor { get; private set; }

        /// <summary>
        /// Raised when the dialog has closed.
        /// </summary>
        public event EventHandler EditorClosed;

        /// <summary>
        /// The interface whose buffer configuration is being edited.
        /// </summary>
        public UltaDevInterfaceInfo Device { get; private set; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The Modal style makes the grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var properties = context != null ? context.Instance as UltaProperties : null;
            // For any instance that is not an UltaProperties, the value is returned untouched, no
            // dialog opens and CurrentEditor is not set.
            if (properties == null)
            {
                return value;
            }

            var editorService = provider != null
                ? provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService
                : null;
            Device = properties.UltaDevInfo;
            // Static, so other code can find the open editor while the dialog runs; the finally
            // resets it even if the dialog or a write throws.
            CurrentEditor = this;
            try
            {
                DialogResult result;
                do
                {
                    // A new form is created on each pass and disposed at the end of that pass.
                    using (var form = new UltaBufferCfgForm())
                    {
                        // Read anew on each pass, not once before the loop.
                        BufferConfig buffers = properties.BufferConfiguration;
                        form.AppInBufCount = buffers.app.bufferCounts[BufferConfig.In];
                        form.AppInBufSize = buffers.app.bufferSizes[BufferConfig.In];
                        form.AppOutBufCount = buffers.app.bufferCounts[BufferConfig.Out];
                        form.AppOutBufSize = buffers.app.bufferSizes[BufferConfig.Out];
                        // The priority output queue has only a count in the form; its size comes
                        // from the output size in FromForm.
                        form.AppPriOutBufCount = buffers.app.bufferCounts[BufferConfig.PriorityOut];
                        form.NetInBufCount = buffers.net.bufferCounts[BufferConfig.In];
                        form.NetInBufSize = buffers.net.bufferSizes[BufferConfig.In];
                        form.NetOutBufCount = buffers.net.bufferCounts[BufferConfig.Out];
                        form.NetOutBufSize = buffers.net.bufferSizes[BufferConfig.Out];
                        form.NetPriOutBufCount = buffers.net.bufferCounts[BufferConfig.PriorityOut];
                        form.OnChipBufRAM = Device.UltaData.BufferMemory;

                        result = editorService != null ? editorService.ShowDialog(form) : form.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            // Only OK writes; Cancel or any other result besides Retry leaves the
                            // configuration unchanged.
                            properties.BufferConfiguration = FromForm(form);
                        }
                        else if (result == DialogResult.Retry)
                        {
                            // Retry writes nothing; it rereads the device data, and the loop then
                            // reopens the dialog.
                            Device.UltaData.ReadData();
                        }
                    }
                } while (result == DialogResult.Retry);
            }
            finally
            {
                CurrentEditor = null;
                // Copied to a local before the null check, so a handler removed after the check
                // cannot cause a null call.
                EventHandler handler = EditorClosed;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            // The original value is returned; the edit reaches the device through
            // properties.BufferConfiguration, not through the return value.
            return value;
        }

        private static BufferConfig FromForm(UltaBufferCfgForm form)
        {
            // Create gives fresh arrays, so the result shares none of them with the configuration
            // read for the form.
            BufferConfig buffers = BufferConfig.Create();
            buffers.app.bufferCounts[BufferConfig.In] = form.AppInBufCount;
            buffers.app.bufferCounts[BufferConfig.Out] = form.AppOutBufCount;
            buffers.app.bufferCounts[BufferConfig.PriorityOut] = form.AppPriOutBufCount;
            buffers.net.bufferCounts[BufferConfig.In] = form.NetInBufCount;
            buffers.net.bufferCounts[BufferConfig.Out] = form.NetOutBufCount;
            buffers.net.bufferCounts[BufferConfig.PriorityOut] = form.NetPriOutBufCount;
            // The priority queue has no size of its own: it takes the output size.
            buffers.app.bufferSizes[BufferConfig.In] = form.AppInBufSize;
            // The chained assignment gives output and priority output the same size; a form output
            // size of 66 sets both index 1 and index 2 to 66.
            buffers.app.bufferSizes[BufferConfig.Out] = buffers.app.bufferSizes[BufferConfig.PriorityOut] = form.AppOutBufSize;
            buffers.net.bufferSizes[BufferConfig.In] = form.NetInBufSize;
            buffers.net.bufferSizes[BufferConfig.Out] = buffers.net.bufferSizes[BufferConfig.PriorityOut] = form.NetOutBufSize;
            return buffers;
        }
    }
}
