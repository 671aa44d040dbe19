/*
 * Declares the user32.dll calls and structures used to register for device-interface notifications
 * and to post registered window messages. The structures are marshalled as they are laid out, so
 * their field order and types must match the Win32 layout.
 */
using System;
using System.Runtime.InteropServices;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// The user32.dll functions and structures that the panel calls.
    /// </summary>
    internal static class User32
    {
        /// <summary>
        /// A message posted to this handle goes to every top-level window.
        /// </summary>
        public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_HDR
        {
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEV_BROADCAST_DEVICEINTERFACE
        {
            /// <summary>
            /// This is computed once; because dbcc_name is a single char, it covers the header plus
            /// the first character of the name.
            /// </summary>
            public static readonly int Size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE));

            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public char dbcc_name;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error tell why a registration returned
        /// IntPtr.Zero.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterDeviceNotificationW", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterDeviceNotification(IntPtr handle);

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessageW", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string message);

        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
