/*
 * Builds a hardware identifier from WMI queries for the processor ID and the serial number of
 * physical drive 0. The two values are joined, SHA-1 hashed as ASCII and written as upper-case
 * hex. The disk query yields an empty string on failure and null when no drive matches, while the
 * processor query lets exceptions propagate.
 */
using System;
using System.Linq;
using System.Text;

using System.Management;
using System.Security.Cryptography;

class PcIdGenerator
{
    public string GetPhysicalDisk0SerialNumber()
    {
        string serialNumber = null;

        try
        {
            var searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_DiskDrive WHERE DeviceID = '\\\\.\\PHYSICALDRIVE0'");

            foreach (var mbo in searcher.Get())
            {
                // If several objects match, the last one's serial wins.
                serialNumber = (string)mbo["SerialNumber"];
            }
        }
        catch (Exception)
        {
            serialNumber = "";
        }

        return serialNumber;
    }

    byte[] GetEncryptedBytes(string raw)
    {
        // ASCII encoding turns any non-ASCII character into '?' before hashing.
        var asciiRaw = Encoding.ASCII.GetBytes(raw);
        SHA1CryptoServiceProvider algorithm = new SHA1CryptoServiceProvider();

        return algorithm.ComputeHash(asciiRaw);
    }

    string GetPcIdInHexical(string processorId, string ssn)
    {
        // A null part concatenates as empty text.
        var raw = processorId + ssn;

        byte[] encrypted = GetEncryptedBytes(raw);

        var writer = new StringBuilder();

        // "X2" gives two upper-case digits per byte, so the 20-byte hash becomes 40 characters.
        foreach (var b in encrypted)
            writer.Append(b.ToString("X2"));

        return writer.ToString();
    }

    string GetProcessorId()
    {
        string processorId = null;
        var getCpuId = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor");

        foreach (var mbo in getCpuId.Get())
        {
            // On machines with several processors, the last one's ID is kept.
            processorId = (string)mbo["ProcessorId"];
        }

        return processorId;
    }
}
