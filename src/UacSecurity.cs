using System.Security.Principal;

namespace Garmetec.OpenLDV.ControlPanel
{
    internal static class UacSecurity
    {
        /// <summary>
        /// True when the panel runs with administrator rights.
        /// </summary>
        public static bool IsAdmin
        {
            get
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
