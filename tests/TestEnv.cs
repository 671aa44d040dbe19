using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

// The tests share one registry folder and the main window's static lists.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// Test environment: a registry folder of its own seeded from stubs/registry, the last calls
    /// of the native stand-ins, and the handling of modal dialogs.
    /// </summary>
    internal static class TestEnv
    {
        private static string registryPath;

        /// <summary>
        /// Call first in every test class, before anything touches the registry. The program's
        /// domains of StartTests share the registry folder of the test domain.
        /// </summary>
        public static void Init()
        {
            if (registryPath != null)
                return;
            registryPath = Path.Combine(Path.GetTempPath(), "lwi-registry-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"), registryPath);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryPath);
            Application.Idle += OnIdle;
        }

        private static void CopyDirectory(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>A private field of obj (for example a form's menu item).</summary>
        public static T Field<T>(object obj, string name)
        {
            return (T) obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .GetValue(obj);
        }

        #region Native stand-ins

        [DllImport("LonworksInterfacesDiag.dll", EntryPoint = "StubLastCall")]
        private static extern IntPtr DiagLastCall();

        [DllImport("user32.dll", EntryPoint = "StubLastCall")]
        private static extern IntPtr User32LastCall();

        /// <summary>The last call that the diagnostics stand-in received, as it printed it.</summary>
        public static string LastDiagCall { get { return Marshal.PtrToStringAnsi(DiagLastCall()); } }

        /// <summary>The last call that the user32 stand-in received.</summary>
        public static string LastUser32Call { get { return Marshal.PtrToStringAnsi(User32LastCall()); } }

        #endregion

        #region Modal dialogs

        private static readonly Queue<Action<Form>> dialogHandlers = new Queue<Action<Form>>();
        private static readonly HashSet<Form> seen = new HashSet<Form>();

        /// <summary>Texts of the message boxes that were closed without a handler.</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// The next modal dialog that opens is given to handler, which must close it (for example
        /// by setting DialogResult or clicking a button). Message boxes without a handler are
        /// closed and their text is kept in Messages.
        /// </summary>
        public static void OnNextDialog<T>(Action<T> handler) where T : Form
        {
            dialogHandlers.Enqueue(form => handler((T) form));
        }

        private static void OnIdle(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Modal || !form.Visible || !seen.Add(form))
                    continue;
                if (dialogHandlers.Count > 0)
                {
                    dialogHandlers.Dequeue()(form);
                }
                else
                {
                    Messages.Add(MessageText(form));
                    form.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>The text of a message box (Mono's MessageBoxForm keeps it in a field).</summary>
        public static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field != null ? (string) field.GetValue(form) : form.Text;
        }

        #endregion
    }
}
