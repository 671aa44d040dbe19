/*
 * Builds and shows a modal dialog that works like a two-button message box, with an icon, a text,
 * a "Don't ask me again" check box and either Yes/No or OK/Cancel buttons. Show constructs the
 * private form, runs it with ShowDialog and returns both the pressed button and the state of the
 * check box, so the caller can decide whether to ask again. The flags only decide which of the two
 * buttons carries the shield image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// A message box with a "Don't ask me again" check box.
    /// </summary>
    internal class SkippableMessageBox : Form
    {
        /// <summary>
        /// Show reads this after ShowDialog returns, while the form still exists inside its using
        /// block.
        /// </summary>
        private readonly CheckBox checkBox;

        private SkippableMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxFlags flags,
            MessageBoxIcon icon)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 140);

            var iconBox = new PictureBox { Location = new Point(12, 12), Size = new Size(32, 32), Image = GetIcon(icon) };
            var label = new Label { Location = new Point(56, 12), Size = new Size(312, 60), Text = text };
            checkBox = new CheckBox { Location = new Point(56, 76), Size = new Size(312, 20), Text = "&Don't ask me again" };
            Controls.AddRange(new Control[] { iconBox, label, checkBox });

            // YesNo gives Yes and No; any other MessageBoxButtons value, such as OKCancel,
            // YesNoCancel or OK, falls back to OK and Cancel.
            DialogResult[] results = buttons == MessageBoxButtons.YesNo
                ? new[] { DialogResult.Yes, DialogResult.No }
                : new[] { DialogResult.OK, DialogResult.Cancel };
            for (int i = 0; i < results.Length; i++)
            {
                // The text comes from the enum name, so the buttons read "Yes"/"No" or
                // "OK"/"Cancel" with the first letter as access key. Left edges are 206 + i * 87,
                // that is 206 and 293, so the second 75-pixel button ends at 368, inside the
                // 380-pixel client width.
                var button = new Button
                {
                    DialogResult = results[i],
                    Text = "&" + results[i],
                    Location = new Point(206 + i * 87, 106),
                    Size = new Size(75, 23)
                };
                // The shield tells that the button's action needs administrator rights.
                var shield = i == 0 ? MessageBoxFlags.Button1UacShield : MessageBoxFlags.Button2UacShield;
                // Shield flags apply by position: Button1UacShield to the first button (Yes or OK)
                // and Button2UacShield to the second (No or Cancel).
                if ((flags & shield) != 0)
                {
                    button.Image = new Icon(SystemIcons.Shield, 16, 16).ToBitmap();
                    button.ImageAlign = ContentAlignment.MiddleLeft;
                }
                Controls.Add(button);
                // The first button answers Enter and the second answers Escape.
                if (i == 0)
                {
                    AcceptButton = button;
                }
                else
                {
                    CancelButton = button;
                }
            }
        }

        /// <summary>
        /// Alias values of the enum (Hand, Stop, Exclamation, Asterisk) share the numbers of Error,
        /// Warning and Information, so they match these cases; None and any other value give no
        /// image.
        /// </summary>
        private static Image GetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Question:
                    return SystemIcons.Question.ToBitmap();
                case MessageBoxIcon.Error:
                    return SystemIcons.Error.ToBitmap();
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning.ToBitmap();
                case MessageBoxIcon.Information:
                    return SystemIcons.Information.ToBitmap();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shows the box; checkValue tells whether "Don't ask me again" was ticked.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxFlags flags,
            MessageBoxIcon icon, out bool checkValue)
        {
            using (var box = new SkippableMessageBox(text, caption, buttons, flags, icon))
            {
                DialogResult result = box.ShowDialog();
                // The tick is returned whichever button closed the dialog, Cancel included, so the
                // caller decides whether to honour it.
                checkValue = box.checkBox.Checked;
                return result;
            }
        }
    }
}
