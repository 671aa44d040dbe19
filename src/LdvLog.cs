using System.Diagnostics;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Writes the panel's log lines, in the ControlPanel category, to System.Diagnostics.Trace.
    /// </summary>
    internal static class LdvLog
    {
        public static void Trace(LdvLogType type, string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", type, string.Format(format, args)),
                LdvLogCat.ControlPanel.ToString());
        }
    }
}
