// Stand-in for the PCC/PCLTA driver's part in OpenLDV: the driver names its card number i
// LON<i + 1 + NameIndex> after the name base in its parameters key (Settings > Options writes it;
// the real driver applies it at the next boot). Each card's definition under
// SOFTWARE\LonWorks\DeviceDrivers holds the card's number as "Card Index".
using System;
using Garmetec.OpenLDV.ControlPanel;
using Microsoft.Win32;

namespace Garmetec.OpenLDV
{
    public static partial class LdvInterface
    {
        private const string KEY_CARD_INDEX = "Card Index";

        /// <summary>
        /// Moves each card's definition to the name that the current name base gives it.
        /// </summary>
        private static void NameCards()
        {
            int nameIndex;
            using (RegistryKey parameters = Registry.LocalMachine.OpenSubKey(GeneralSettingsForm.LDVX_LONBASE_KEY))
            {
                nameIndex = parameters == null ? 0 : Convert.ToInt32(parameters.GetValue("NameIndex", 0));
            }

            using (RegistryKey devices = Registry.LocalMachine.OpenSubKey(DEVICES_REGISTRY_KEY))
            {
                foreach (string name in devices.GetSubKeyNames())
                {
                    object cardIndex;
                    using (RegistryKey key = devices.OpenSubKey(name))
                    {
                        cardIndex = key.GetValue(KEY_CARD_INDEX);
                    }

                    string cardName = cardIndex == null ? null : "LON" + (Convert.ToInt32(cardIndex) + 1 + nameIndex);
                    if (cardName != null && string.Compare(name, cardName, true) != 0
                        && !DevInterfaceDataConfig.DeviceKeyExists(cardName))
                    {
                        DevInterfaceDataConfig.RenameDeviceKey(name, cardName);
                    }
                }
            }
        }
    }
}
