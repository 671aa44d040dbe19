/*
 * Exercises the licence helpers: parsing a licence container file and listing its lines with
 * errors, counting added features, taking the time from an SNTP server, and reading tagged,
 * length-prefixed byte blocks. The time tests start a one-shot UDP responder on loopback before
 * calling GetTimeFromInternet. They then await it, so assertions made inside the responder task
 * also fail the test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Garmetec.OpenLDV.ControlPanel.Tests
{
    /// <summary>
    /// The licence classes: licence file, features, internet time, container reader.
    /// </summary>
    public class LicenceTests
    {
        // tests/app.config points TimeServer1 of the test process here.
        const int ResponderPort = 47123;
        /// <summary>
        /// NTP timestamps count seconds from this moment in UTC, so Respond subtracts it from the
        /// time it sends.
        /// </summary>
        static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public LicenceTests()
        {
            TestEnv.Init();
        }

        [Fact]
        public void LoadFromRefusesLicenceWithoutKeyAndGetlinesAddsErrors()
        {
            string file = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N") + ".lic");
            // A container with tag 0x30 and length 4 holds the text "<m>" and a zero byte; it has
            // no key, so LoadFrom is expected to give null.
            File.WriteAllBytes(file, new byte[] { 0x30, 4, (byte)'<', (byte)'m', (byte)'>', 0 });
            try
            {
                Assert.Null(new LicenseXml().LoadFrom(file));
            }
            finally
            {
                File.Delete(file);
            }

            var licence = new LicenseXml { RawString = "raw" };
            // With no errors, Getlines gives only the raw string; once an error exists, a blank
            // line follows, then the errors framed by the header and footer lines.
            Assert.Equal(new[] { "raw" }, licence.Getlines());
            licence.Errors.Add("missing license node");
            Assert.Equal(new[] { "raw", "", "**********   Errors   **********", "missing license node",
                "**********     end    **********" }, licence.Getlines());
        }

        [Fact]
        public void ContainsFeatureAfterAddFeature()
        {
            using (var licence = new TComfSiteLicense())
            {
                Assert.False(licence.ContainsFeature(7));
                // AddFeature returns a running count that grows on each call, even when the
                // feature is already present, as the second 7 giving 3 shows.
                Assert.Equal(1u, licence.AddFeature(7));
                Assert.Equal(2u, licence.AddFeature(9));
                Assert.Equal(3u, licence.AddFeature(7));
                Assert.True(licence.ContainsFeature(7) && licence.ContainsFeature(9));
                Assert.False(licence.ContainsFeature(8));
            }
        }

        [Fact]
        public async Task GetTimeFromInternetReturnsResponderTime()
        {
            // The 500 ms part checks that the fraction field is decoded, not only the seconds.
            var sent = new DateTime(2030, 1, 2, 3, 4, 5, 500, DateTimeKind.Utc);
            using (var responder = new UdpClient(new IPEndPoint(IPAddress.Loopback, ResponderPort)))
            {
                // The responder is started before the request so it is already waiting on the
                // socket.
                Task answered = Respond(responder, sent, 2);
                Assert.Equal(sent, new TComfSiteLicense().GetTimeFromInternet());
                await answered;
            }
        }

        [Fact]
        public async Task GetTimeFromInternetIsNullWithoutValidAnswer()
        {
            // Stratum 0 is an unsynchronised server (kiss-o'-death): its time is not taken.
            using (var responder = new UdpClient(new IPEndPoint(IPAddress.Loopback, ResponderPort)))
            {
                Task answered = Respond(responder, DateTime.UtcNow, 0);
                Assert.Null(new TComfSiteLicense().GetTimeFromInternet());
                await answered;
            }
            // With no responder on the port the request gets no answer, and the result is again
            // null.
            Assert.Null(new TComfSiteLicense().GetTimeFromInternet());
        }

        /// <summary>Answers one client request as an SNTP v4 server of the given stratum.</summary>
        static Task Respond(UdpClient responder, DateTime time, byte stratum)
        {
            // Bounds the wait so a client that never sends cannot hang the run; Receive then
            // throws and the awaited task fails.
            responder.Client.ReceiveTimeout = 10000;
            return Task.Run(() =>
            {
                IPEndPoint client = null;
                byte[] request = responder.Receive(ref client);
                // The low three bits of the first byte are the SNTP mode, and 3 means client.
                Assert.Equal(3, request[0] & 7);
                byte[] answer = new byte[48];
                // 0x24 sets leap indicator 0, version 4 and mode 4, a server reply.
                answer[0] = 0x24;
                answer[1] = stratum;
                // The request's transmit timestamp at bytes 40 to 47 is echoed as the originate
                // timestamp at bytes 24 to 31.
                Array.Copy(request, 40, answer, 24, 8);
                long ticks = (time - NtpEpoch).Ticks;
                // The high 32 bits hold whole seconds and the low 32 bits the fraction of a second
                // in units of 2^-32. For 500 ms, 5,000,000 ticks shifted left 32 and divided by
                // 10,000,000 give 0x80000000.
                ulong value = ((ulong)(ticks / TimeSpan.TicksPerSecond) << 32) | (ulong)(((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond);
                // Written big-endian into the transmit timestamp at bytes 40 to 47.
                for (int i = 0; i < 8; i++)
                    answer[40 + i] = (byte)(value >> (56 - 8 * i));
                responder.Send(answer, answer.Length, client);
            });
        }

        [Fact]
        public void ByteArrayReaderLengthForms()
        {
            // Tag 4 with short length 2 gives bytes 7 and 8; the trailing 9 is not read.
            Assert.Equal(new byte[] { 7, 8 }, new ByteArrayReader(new byte[] { 4, 2, 7, 8, 9 }).ReadContentBytes());

            byte[] container = new byte[304];
            // 130 is 0x82, so the length follows in two bytes, 1 and 44, which gives 256 + 44 =
            // 300.
            container[1] = 130;
            container[2] = 1;
            container[3] = 44;
            Assert.Equal(300, new ByteArrayReader(container).ReadContentBytes().Length);

            // A length byte of 128 gives empty content here.
            Assert.Empty(new ByteArrayReader(new byte[] { 4, 128, 7 }).ReadContentBytes());
            Assert.Equal(new byte[] { 7 }, new ByteArrayReader(new byte[] { 0, 4, 1, 7 }).ReadStringBytes());

            // A length larger than the bytes that follow throws instead of returning short
            // content, in both the short and the two-byte forms.
            Assert.Throws<IndexOutOfRangeException>(() => new ByteArrayReader(new byte[] { 4, 5, 7 }).ReadContentBytes());
            Assert.Throws<IndexOutOfRangeException>(() => new ByteArrayReader(new byte[] { 4, 130, 1, 44, 7 }).ReadContentBytes());
        }
    }
}
