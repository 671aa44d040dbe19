using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Entry point of the panel and the helpers shared by its windows: error boxes, help and the
    /// LNS installation.
    /// </summary>
    internal static class App
    {
        /// <summary>
        /// Held by the running panel, so that a second start finds it.
        /// </summary>
        public const string MutexName = "Garmetec.OpenLDV.ControlPanel.LonWorksInterfaces";

        public const string LNS_INSTALL_KEY = @"SOFTWARE\LonWorks\LNS";
        private const string KEY_LNS_VERSION = "Version";

        /// <summary>
        /// Broadcast by a second start so that the running panel raises its window.
        /// </summary>
        public static readonly int WM_SHOWME = User32.RegisterWindowMessage("WM_SHOWME_" + MutexName);

        [STAThread]
        public static void Main()
        {
            bool createdNew;
            using (var mutex = new Mutex(true, MutexName, out createdNew))
            {
                if (!createdNew)
                {
                    // Another panel is running: raise it and exit.
                    User32.PostMessage(User32.HWND_BROADCAST, WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new LonWorksInterfaces());
                mutex.ReleaseMutex();
            }
        }

        public static bool IsLnsInstalled
        {
            get { return LnsVersion != null; }
        }

        /// <summary>
        /// The installed LNS version, or null without LNS.
        /// </summary>
        public static string LnsVersion
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LNS_INSTALL_KEY))
                {
                    return key == null ? null : Convert.ToString(key.GetValue(KEY_LNS_VERSION, ""));
                }
            }
        }

        public static void ShowError(Exception ex)
        {
            ShowError("{0}", ex.Message);
        }

        public static void ShowError(string format, params object[] args)
        {
            string message = args.Length == 0 ? format : string.Format(format, args);
            LdvLog.Trace(LdvLogType.Error, "{0}", message);
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Opens the help file at the topic that helpProvider holds for owner.
        /// </summary>
        public static void ShowHelp(HelpProvider helpProvider, Control owner)
        {
            Help.ShowHelp(owner, LonWorksInterfaces.HelpFile, helpProvider.GetHelpNavigator(owner),
                helpProvider.GetHelpKeyword(owner));
        }
    }
}
