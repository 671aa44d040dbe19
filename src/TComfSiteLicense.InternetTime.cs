using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The time threads of GetTimeFromInternet: each asks one time server over SNTP (RFC 4330). The
/// servers are the appSettings TimeServer1..3 of the program's configuration, "host" or
/// "host:port" each.
/// </summary>
partial class TComfSiteLicense
{
    const int NtpPort = 123;
    const int NtpTimeout = 3000;
    const int NtpPacketSize = 48;
    static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    void TimeGetProc_1()
    {
        GetTimeFromServer("TimeServer1");
    }

    void TimeGetProc_2()
    {
        GetTimeFromServer("TimeServer2");
    }

    void TimeGetProc_3()
    {
        GetTimeFromServer("TimeServer3");
    }

    /// <summary>
    /// Sends one client request to the server named in the setting and stores the transmit time
    /// of a valid answer with SetInternetTime. A missing setting, a failure or a time-out stores
    /// nothing.
    /// </summary>
    void GetTimeFromServer(string settingName)
    {
        try
        {
            string server = ConfigurationManager.AppSettings[settingName];
            if (String.IsNullOrEmpty(server))
                return;

            string host = server;
            int port = NtpPort;
            int colon = server.LastIndexOf(':');
            if (colon >= 0)
            {
                host = server.Substring(0, colon);
                port = Int32.Parse(server.Substring(colon + 1));
            }

            // LI 0, version 4, mode 3 (client); the transmit time is echoed back as originate time.
            byte[] request = new byte[NtpPacketSize];
            request[0] = 0x23;
            WriteTimestamp(request, 40, DateTime.UtcNow);

            using (var client = new UdpClient())
            {
                client.Client.ReceiveTimeout = NtpTimeout;
                client.Connect(host, port);
                client.Send(request, request.Length);

                IPEndPoint remote = null;
                byte[] answer = client.Receive(ref remote);

                if (IsValidAnswer(answer, request))
                    SetInternetTime(ReadTimestamp(answer, 40));
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A server answer (mode 4) of version 3 or 4, synchronised (LI not 3, stratum 1 to 15), for
    /// this request (originate time = our transmit time) and with a transmit time.
    /// </summary>
    static bool IsValidAnswer(byte[] answer, byte[] request)
    {
        if (answer.Length < NtpPacketSize)
            return false;

        int leap = answer[0] >> 6;
        int version = (answer[0] >> 3) & 7;
        int mode = answer[0] & 7;
        int stratum = answer[1];
        if (leap == 3 || (version != 3 && version != 4) || mode != 4 || stratum < 1 || stratum > 15)
            return false;

        for (int i = 0; i < 8; i++)
        {
            if (answer[24 + i] != request[40 + i])
                return false;
        }

        return ReadSeconds(answer, 40) != 0 || ReadSeconds(answer, 44) != 0;
    }

    static uint ReadSeconds(byte[] packet, int offset)
    {
        return (uint)(packet[offset] << 24 | packet[offset + 1] << 16 | packet[offset + 2] << 8 | packet[offset + 3]);
    }

    /// <summary>
    /// 32 bits of seconds since 1900 and 32 bits of fraction; seconds below 2^31 belong to the era
    /// that starts in 2036.
    /// </summary>
    static DateTime ReadTimestamp(byte[] packet, int offset)
    {
        long seconds = ReadSeconds(packet, offset);
        if (seconds < 0x80000000L)
            seconds += 0x100000000L;
        long fraction = ReadSeconds(packet, offset + 4);

        return NtpEpoch.AddTicks(seconds * TimeSpan.TicksPerSecond + (fraction * TimeSpan.TicksPerSecond >> 32));
    }

    static void WriteTimestamp(byte[] packet, int offset, DateTime time)
    {
        long ticks = (time - NtpEpoch).Ticks;
        ulong value = ((ulong)(ticks / TimeSpan.TicksPerSecond) << 32) | (ulong)(((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond);

        for (int i = 0; i < 8; i++)
            packet[offset + i] = (byte)(value >> (56 - 8 * i));
    }
}
