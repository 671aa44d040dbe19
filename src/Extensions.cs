using System.Net.Sockets;

namespace Garmetec.OpenLDV.ControlPanel
{
    ///<summary>
    /// System.Net.IPAddress extensions
    ///</summary>
    public static class Extensions
    {
        ///<summary>
        /// Returns the address as an integer in host order (h).
        ///</summary>
        ///<param name="ipAddress"></param>
        public static int HostAddressIPv4(
            this System.Net.IPAddress ipAddress)
        {
            // IPv6 addresses have 16 bytes and cannot fit in an int, so they are rejected up
            // front.
            if (ipAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new System.InvalidOperationException(
                    "The HostAddressIPv4 operation was performed on an IPAddress that does not represent an IPv4 address.");
            }

            //copy the bytes
            var b = ipAddress.GetAddressBytes();

            //return it; the bytes are in network order, so they are turned to host order
            return System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(b, 0));
        } //HostAddressIPv4


        ///<summary>
        /// Returns the address as an integer in network byte order (n).
        ///</summary>
        ///<param name="ipAddress"></param>
        public static int NetAddressIPv4(
            this System.Net.IPAddress ipAddress)
        {
            // On a little-endian machine this gives 0x0201A8C0 for 192.168.1.2: the address's bytes
            // as they stand in memory.
            return System.Net.IPAddress.HostToNetworkOrder(ipAddress.HostAddressIPv4());
        } //NetAddressIPv4
    } //Extensions
} //namespace
