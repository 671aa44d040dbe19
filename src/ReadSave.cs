using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Garmetec.OpenLDV.ControlPanel
{
    /// <summary>
    /// Global PCC/PCLTA driver configuration.
    /// </summary>
    public class GenLonCfg
    {
        /// <summary>
        /// Number of the first LON&lt;n&gt; name less one, so 0 is LON1.
        /// </summary>
        public int NameIndex;
    }

    /// <summary>
    /// Reads the interface definitions under SOFTWARE\LonWorks\DeviceDrivers into the list of
    /// their kind, chosen by the definition's class ID.
    /// </summary>
    internal static class ReadSave
    {
        private const string DEVICES_REGISTRY_KEY = @"SOFTWARE\LonWorks\DeviceDrivers";
        private const string KEY_CLASSID = "ClassID";

        /// <summary>
        /// Refills each list in place, or creates it where null is passed. With usbOnly set only
        /// the USB and U60 definitions are read.
        /// </summary>
        public static bool GetDevices(ref List<RniDataConfig> rni, ref List<UltaDataConfig> ulta,
            ref List<Ip852DataConfig> ip852, ref List<PccPcltaDataConfig> pclta, ref List<U60DataConfig> u60,
            bool usbOnly)
        {
            Prepare(ref ulta, true);
            Prepare(ref u60, true);
            Prepare(ref rni, !usbOnly);
            Prepare(ref ip852, !usbOnly);
            Prepare(ref pclta, !usbOnly);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY))
            {
                if (key == null)
                {
                    return false;
                }

                foreach (string name in key.GetSubKeyNames())
                {
                    try
                    {
                        LdvDriverId classID;
                        using (RegistryKey deviceKey = key.OpenSubKey(name))
                        {
                            classID = (LdvDriverId) Convert.ToInt16(deviceKey.GetValue(KEY_CLASSID, 0));
                        }

                        switch (classID)
                        {
                            case LdvDriverId.LDV_DRIVERID_USBLTA:
                                ulta.Add(UltaDataConfig.Find(name));
                                break;
                            case LdvDriverId.LDV_DRIVERID_U60:
                                u60.Add(U60DataConfig.Find(name));
                                break;
                            case LdvDriverId.LDV_DRIVERID_ILON:
                                if (!usbOnly) rni.Add(RniDataConfig.Find(name));
                                break;
                            case LdvDriverId.LDV_DRIVERID_LWIP:
                                if (!usbOnly) ip852.Add(Ip852DataConfig.Find(name));
                                break;
                            case LdvDriverId.LDV_DRIVERID_PCC10:
                            case LdvDriverId.LDV_DRIVERID_PCLTA10:
                            case LdvDriverId.LDV_DRIVERID_PCLTA20:
                            case LdvDriverId.LDV_DRIVERID_PCLTA21:
                                if (!usbOnly) pclta.Add(PccPcltaDataConfig.Find(name));
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // One unreadable definition does not keep the others from being listed.
                        LdvLog.Trace(LdvLogType.Error, "Failed to read the \"{0}\" network interface: {1}", name,
                            ex.Message);
                    }
                }
            }

            return true;
        }

        private static void Prepare<T>(ref List<T> list, bool refill)
        {
            if (list == null)
            {
                list = new List<T>();
            }
            else if (refill)
            {
                list.Clear();
            }
        }

        /// <summary>
        /// Reads the PCC/PCLTA driver parameters; false when the driver is not installed.
        /// </summary>
        public static bool ReadPccPcltaGlobalData(ref GenLonCfg cfg)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(GeneralSettingsForm.LDVX_LONBASE_KEY))
            {
                if (key == null)
                {
                    return false;
                }

                cfg.NameIndex = Convert.ToInt32(key.GetValue("NameIndex", GeneralSettingsForm.DefaultNameIndex));
                return true;
            }
        }
    }
}
