/*
 * Defines the enumerations the control panel uses for driver kinds, feature bits, log categories,
 * levels and types, transceivers, message box options, device requests and PCC/PCLTA transceiver
 * settings. Every member has an explicit or positional numeric value, and those numbers are what
 * must line up with the native side. Members with Description attributes carry display text, and
 * three enums name EnumDescriptionConverter as their type converter. Nothing here holds state or
 * runs code.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;


namespace Garmetec.OpenLDV.ControlPanel
{
    // MUST be keep in sync with LdvDriverId found in "ldv_broker_defs.h"
    public enum LdvDriverId : short
    {
        /// <summary>
        /// The underlying type is short, so the negative DONT_CHANGE value fits alongside the
        /// positive ids.
        /// </summary>
        LDV_DRIVERID_UNKNOWN = 0,
        LDV_DRIVERID_ILON = 1,
        LDV_DRIVERID_ILON10 = 2,
        LDV_DRIVERID_ILON100 = 3,
        LDV_DRIVERID_ILON600 = 4,
        LDV_DRIVERID_LWIP = 5,
        LDV_DRIVERID_USBLTA = 6,
        LDV_DRIVERID_SLTA10 = 7,
        LDV_DRIVERID_PCC10 = 8,
        LDV_DRIVERID_PCLTA10 = 9,
        LDV_DRIVERID_PCLTA20 = 10,
        LDV_DRIVERID_PCLTA21 = 11,
        LDV_DRIVERID_TA = 12,
        LDV_DRIVERID_RNISIM = 13,
        LDV_DRIVERID_U60 = 14,

        /// <summary>
        /// Standard ids stay at or below 127; UNKNOWN at 0 is distinct from DONT_CHANGE at -1.
        /// </summary>
        LDV_DRIVERID_STD_MAX = 127,

        LDV_DRIVERID_DONT_CHANGE = -1,
    }

    // MUST be keep in sync with LdvFlags found in "Ldv.h"
    [Flags]
    public enum LdvFeatureFlags
    {
        /// <summary>
        /// Each member is a single bit, so they combine with |; for example, Wink | Reset gives 1 +
        /// 32 = 33, and a test needs (value &amp; flag) != 0.
        /// </summary>
        None = 0,
        Wink = 1 << 0,
        Test = 1 << 1,
        Cancel = 1 << 2,
        Comm = 1 << 3,
        ServicePin = 1 << 4,
        Reset = 1 << 5,
        Restart = 1 << 6,
        Remove = 1 << 7,
        /// <summary>
        /// Bit 8 does not fit in a byte, which is one reason the default int underlying type is
        /// kept.
        /// </summary>
        ProgressBar = 1 << 8,
    }

    /// <summary>
    /// Values run from 0 to 13 in declaration order, stored as ushort.
    /// </summary>
    enum LdvLogCat : ushort
    {
        OpenLdv = 0,
        Broker = 1,
        Manager = 2,
        Engine = 3,
        Driver = 4,
        Sco = 5,
        Extension = 6,
        Lookup = 7,
        Connector = 8,
        Wrapper = 9,
        Tcp = 10,
        Profile = 11,
        Usb = 12,
        ControlPanel = 13,
    }

    // MUST be keep in sync with LdvLogLevel found in "ldv_system.h"
    enum LdvLogLevel : byte
    {
        /// <summary>
        /// The levels occupy only the top two bits of the byte, so Low is 0xC0, the union of Medium
        /// (0x80) and High (0x40), and Unspec is 0.
        /// </summary>
        Low = 1 << 7 | 1 << 6,               // LDV_LOGLVL_LOW
        Medium = 1 << 7,                     // LDV_LOGLVL_MEDIUM
        High = 1 << 6,                       // LDV_LOGLVL_HIGH
        Unspec = 0                           // LDV_LOGLVL_UNSPEC   
    }

    // MUST be keep in sync with LdvLogType found in "ldv_system.h"
    enum LdvLogType
    {
        /// <summary>
        /// Only Generic is assigned, so later members count up by one each: Error is 1, Debug is 8
        /// and Timer is 9.
        /// </summary>
        Generic = 0,                         // LDV_LOGTYPE_GENERIC
        Error,                               // LDV_LOGTYPE_ERROR
        Warning,                             // LDV_LOGTYPE_WARNING
        Info,                                // LDV_LOGTYPE_INFO
        Event,                               // LDV_LOGTYPE_EVENT
        Data,                                // LDV_LOGTYPE_DATA
        Api,                                 // LDV_LOGTYPE_API
        Refcount,                            // LDV_LOGTYPE_REFCOUNT   
        Debug,                               // LDV_LOGTYPE_DEBUG      
        Timer,                               // LDV_LOGTYPE_TIMER      
    }

    // MUST be keep in sync with LdvTransceiverId found in "ldv_nd_defs.h"
    public enum LdvTransceiverId : byte
    {
        /// <summary>
        /// Values are not contiguous; 0x00 (UNSET) and 0xFF (UNKNOWN) are separate members, with
        /// their own descriptions.
        /// </summary>
        [Description("Unknown (0)")]
        LDV_TRANSCEIVERID_UNSET = 0x00,

        [Description("TP-78K")]
        LDV_TRANSCEIVERID_TP78K = 0x01,

        [Description("TP-1250")]
        LDV_TRANSCEIVERID_TP1250 = 0x03,

        [Description("FT-10")]
        LDV_TRANSCEIVERID_FT10 = 0x04,

        [Description("TP-485/39")]
        LDV_TRANSCEIVERID_TP485_39 = 0x05,

        [Description("PL-10")]
        LDV_TRANSCEIVERID_PL10 = 0x09,

        [Description("TP-485/625")]
        LDV_TRANSCEIVERID_TP485_625 = 0x0A,

        [Description("TP-485/1250")]
        LDV_TRANSCEIVERID_TP485_1250 = 0x0B,

        [Description("TP-485/78")]
        LDV_TRANSCEIVERID_TP485_78 = 0x0C,

        [Description("PL-20A")]
        LDV_TRANSCEIVERID_PL20A = 0x0F,

        [Description("PL-20C")]
        LDV_TRANSCEIVERID_PL20C = 0x10,

        [Description("PL-20N")]
        LDV_TRANSCEIVERID_PL20N = 0x11,

        [Description("PL-30")]
        LDV_TRANSCEIVERID_PL30 = 0x12,

        [Description("LAN")]
        LDV_TRANSCEIVERID_LAN = 0x19,

        [Description("WAN")]
        LDV_TRANSCEIVERID_WAN = 0x1A,

        [Description("Custom")]
        LDV_TRANSCEIVERID_CUSTOM = 0x1E,

        [Description("Unknown (255)")]
        LDV_TRANSCEIVERID_UNKNOWN = 0xFF,
    }

    /// <summary>
    /// Each bit picks one button to show a UAC shield, so both can be set together as 3.
    /// </summary>
    [Flags]
    enum MessageBoxFlags
    {
        None = 0,
        Button1UacShield = 1 << 0,
        Button2UacShield = 1 << 1,
    }

    public enum ND_REQUEST_ID
    {
        /// <summary>
        /// These values are sent as ints; only 0 and 1 are defined.
        /// </summary>
        [Description("Reload")]
        RELOAD = 0x00,                   // ND_REQUEST_RELOAD

        [Description("Hard Reset")]
        HARD_RESET = 0x01,                   // ND_REQUEST_HARD_RESET
    };

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PccPcltaTransceiverBitRate : byte
    {
        /// <summary>
        /// Values rise by 8 as the listed rate halves: 0x05, 0x0D, 0x15 and so on up to 0x3D.
        /// </summary>
        [Description("1250Kb")]
        BitRate_1250Kb = 0x05,

        [Description("625Kb")]
        BitRate_625Kb = 0x0D,

        [Description("312Kb")]
        BitRate_312Kb = 0x15,

        [Description("156Kb")]
        BitRate_156Kb = 0x1D,

        [Description("78Kb")]
        BitRate_78Kb = 0x25,

        [Description("39Kb")]
        BitRate_39Kb = 0x2D,

        [Description("19Kb")]
        BitRate_19Kb = 0x35,

        [Description("9Kb")]
        BitRate_9Kb = 0x3D,
    }

    public enum RniInterfaceType
    {
        /// <summary>
        /// Two interface kinds, numbered 0 and 1.
        /// </summary>
        RNI_INTERFACE_L5 = 0x00,
        RNI_INTERFACE_PA = 0x01,
    }


    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PccPcltaTransceiverId : byte
    {
        /// <summary>
        /// Browsable(false) keeps Unknown out of designer and property grid listings while still
        /// allowing the value.
        /// </summary>
        [Browsable(false)]
        [Description("Unknown")]
        Unknown = 0x00,

        /// <summary>
        /// Each value equals the matching LdvTransceiverId member (FT-10 is 0x04 in both), so
        /// casting between the two keeps the meaning; LAN, WAN and 0xFF have no counterpart here.
        /// </summary>
        [Description("FT-10")]
        FT10 = 0x04,

        [Description("TP-78K")]
        TP78K = 0x01,

        [Description("TP-1250")]
        TP1250 = 0x03,

        [Description("PL-10")]
        PL10 = 0x09,

        [Description("PL-20A")]
        PL20A = 0x0F,

        [Description("PL-20C")]
        PL20C = 0x10,

        [Description("PL-20N")]
        PL20N = 0x11,

        [Description("PL-30")]
        PL30 = 0x12,

        [Description("TP-485/39")]
        TP485_39 = 0x05,

        [Description("TP-485/78")]
        TP485_78 = 0x0c,

        [Description("TP-485/625")]
        TP485_625 = 0x0a,

        [Description("TP-485/1250")]
        TP485_1250 = 0x0b,

        [Description("Custom")]
        Custom = 0x1e
    }

    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum PccPcltaTransceiverType : byte
    {
        /// <summary>
        /// These three byte values are not sequential, so only exact matches map to a named member.
        /// </summary>
        [Description("Single Ended")]
        SingleEnded = 0x2E,

        [Description("Differential")]
        Differential = 0xAC,

        [Description("Special Purpose")]
        SpecialPurpose = 0x5E,
    }
}
