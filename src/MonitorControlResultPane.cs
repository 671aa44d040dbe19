/*
 * Read-only, non-wrapping text pane that collects output text. Every AddText overload and
 * ReplaceText end in the three-argument AddText. That method drops the oldest lines when the new
 * text would exceed MaxLength, can prefix a timestamp, and then appends or pastes while holding a
 * Monitor lock on the text box. AddLine and Clear take the same lock, and every method here
 * swallows its own exceptions, so callers never see a failure.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Garmetec.OpenLDV.ControlPanel
{
    class MonitorControlResultPane : System.Windows.Forms.UserControl
    {
        private MyTextBox oText;

        private System.ComponentModel.IContainer components;

        public MonitorControlResultPane()
        {
            InitializeComponent();

            // The user cannot type here; ReplaceText lifts ReadOnly only for the duration of its
            // Undo call.
            oText.ReadOnly = true;
            oText.WordWrap = false;
            oText.ScrollBars = ScrollBars.Both;
            oText.BackColor = System.Drawing.SystemColors.Window;
        }

        /// <summary>
        /// Reverts the text box's most recent undoable edit and then pastes sText at the caret
        /// through the replace path, without a timestamp.
        /// </summary>
        public void ReplaceText(string sText)
        {
            oText.ReadOnly = false;
            if (oText.CanUndo)
            {
                oText.Undo();
            }
            oText.ReadOnly = true;
            AddText(sText, false, true);
        }

        public void AddText(string sText)
        {
            AddText(sText, false, false);
        }

        public void AddText(string sText, bool bDisplayDateTime)
        {
            AddText(sText, bDisplayDateTime, false);
        }

        // This function adds the given string to the output window
        // using overwriting as needed
        public void AddText(string sText, bool bDisplayDateTime, bool bReplace)
        {
            bool bOverflow = false;

            // The 22-character reserve is counted even when no timestamp is requested. Example:
            // with MaxLength 1000, 980 existing characters and a 10-character sText, 980 + 10 + 22
            // = 1012 > 1000, so trimming starts.
            if (oText.Text.Length + sText.Length + 22 > oText.MaxLength)
            {
                // Need some more space. 22 chars should be plenty, as the longest date and time string
                // would be something like: [9/10/2004, 17:40:22] , which is 22 characters.
                bOverflow = true;
            }

            try
            {
                if (bOverflow)
                {
                    // Each pass cuts the text up to and including the first CRLF. The loop ends
                    // once the text plus the reserve fits, or once no line break is left to cut
                    // at.
                    while (bOverflow)
                    {
                        // It's full.  Need to keep deleting lines until it fits.
                        string str = oText.Text;

                        int loc = str.IndexOf("\r\n");
                        if (loc != -1)
                        {
                            // Adding 2 skips the CRLF pair; for "a\r\nb\r\n", loc is 1 and the
                            // remaining text is "b\r\n".
                            str = str.Substring(loc + 2);
                            oText.Text = str;
                        }
                        else
                        {
                            bOverflow = false;
                        }
                        if (oText.Text.Length + sText.Length + 22 <= oText.MaxLength)
                        {
                            bOverflow = false;
                        }
                    }
                }
                if (bDisplayDateTime)
                {
                    // The D2 formats zero-pad the time, so 9:05:07 is written as "09:05:07" after
                    // the short date, followed by a trailing space.
                    string str = "[{0}, {1:D2}:{2:D2}:{3:D2}] ";

                    string s = System.DateTime.Now.Date.ToShortDateString();
                    s = String.Format(str,
                                        s,
                                        System.DateTime.Now.Hour,
                                        System.DateTime.Now.Minute,
                                        System.DateTime.Now.Second);
                    sText = s + sText;
                }

                bool LockTaken = false;
                try
                {
                    // The lock serializes this write with AddLine and Clear, which lock the same
                    // text box; the trimming above runs before the lock is taken.
                    Monitor.Enter(oText, ref LockTaken);
                    if (!bReplace)
                    {
                        oText.AppendText(sText);
                    }
                    else
                    {
                        // Paste inserts at the current caret or selection rather than at the end,
                        // which is what ReplaceText relies on.
                        oText.Paste(sText);
                    }
                }
                finally
                {
                    // Exit is called only when Enter really acquired the lock, because exiting an
                    // unowned monitor throws.
                    if (LockTaken)
                    {
                        Monitor.Exit(oText);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from trimming, formatting or writing ends here, so the call
                // returns normally even if the text was only partly updated.
                string sMessage = e.Message;
            }
        }

        public void AddLine(int nLines)
        {
            // Zero or negative counts leave the text unchanged.
            if (nLines < 1)
            {
                return;
            }

            try
            {
                for (int i = 0; i < nLines; i++)
                {
                    bool LockTaken = false;
                    try
                    {
                        // The lock is taken once per line break, so other writers can interleave
                        // between the breaks of a multi-line call.
                        Monitor.Enter(oText, ref LockTaken);
                        oText.AppendText("\r\n");
                    }
                    finally
                    {
                        if (LockTaken)
                        {
                            Monitor.Exit(oText);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
            }
        }

        public void Clear()
        {
            try
            {
                bool LockTaken = false;
                try
                {
                    Monitor.Enter(oText, ref LockTaken);
                    oText.Clear();
                }
                finally
                {
                    if (LockTaken)
                    {
                        Monitor.Exit(oText);
                    }

                }
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
            }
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitorControlResultPane));
            this.oText = new MyTextBox();
            this.SuspendLayout();
            // 
            // oText
            // 
            resources.ApplyResources(this.oText, "oText");
            this.oText.HideSelection = false;
            this.oText.Name = "oText";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.oText);
            this.Name = "MonitorControlResultPane";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
