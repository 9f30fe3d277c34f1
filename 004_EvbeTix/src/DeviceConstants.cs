namespace EvbeTix
{
    using System.Reflection;

    // Device, channel-type and configuration numbers that the controllers name. Where the files
    // already use a number for the same thing, the member takes it; the others are numbers of the
    // driver and device-info libraries, which use the same ones.

    /// <summary>
    /// Port widths in bits, as CompiDaqController sets them from the same resource masks.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum EvbeTix_ChannelPortMask
    {
        PORT_WIDTH_EXPANSION_QUAD = 4,
        PORT_WIDTH_EXPANSION = 8,
        PORT_WIDTH_STANDARD = 16
    }

    /// <summary>
    /// The board configuration item of the output prime count, the one AoDaqController sets.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum EvbeTix_AnalogOutScanConfigItem
    {
        TransferSize = 277
    }

    /// <summary>
    /// The first argument of the driver's GetConfig/SetConfig; the files pass 2 for board items.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum InfoType
    {
        BoardInfo = 2
    }

    /// <summary>
    /// Channel types of the driver's DaqOutScan and DaqInScan. Every entry of a scan list is one
    /// 16-bit sample of the scan.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum ChannelType
    {
        Analog = 0,
        Digital8 = 1,
        Digital16 = 2
    }

    [Obfuscation(Exclude = true)]
    internal enum AnalogInputMode
    {
        Single = ChannelType.Analog,
        Differential = 3,
        SingleRTDEx = 4,
        RTD = 5,
        ThermistorEx = 6
    }

    [Obfuscation(Exclude = true)]
    internal enum ScanDigitalInputMode
    {
        Byte = ChannelType.Digital8,
        Word = ChannelType.Digital16,
        Nibble = 7
    }

    /// <summary>
    /// Counter entries: Counter16 a 16-bit counter, Counter the low and CounterHiWord the high
    /// word of a 32-bit counter, Priority and PriorityCounterHiWord the same read first in the
    /// scan, Quad a quadrature counter.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum ScanCounterInputMode
    {
        Counter16 = 8,
        Counter = 9,
        CounterHiWord = 10,
        Priority = 11,
        PriorityCounterHiWord = 12,
        Quad = 13
    }

    /// <summary>
    /// The largest raw count of the 24-bit and 18-bit boards, as AiDaqController tests
    /// functionInfo.maxCount to allocate 64- and 32-bit buffers.
    /// </summary>
    internal static class ProductSettings
    {
        internal const int MaxCount24bitBoards = 16777215;
        internal const int MaxCount18bitBoards = 262143;
    }

    /// <summary>
    /// Device types. USB3101 and USB3102 are the types that CompiDaqController names. No file
    /// gives the others' numbers: they are placeholders, apart from those and from the simulated
    /// devices' types, so no device here matches them.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum DaqDeviceId
    {
        USB3101 = 317,
        USB3102 = 318,
        USB3104 = 903,
        USB_1208HS_4AO = 904,
        USB_1208LS_V2 = 905
    }

    [Obfuscation(Exclude = true)]
    internal enum DaqDeviceType
    {
        USB1608G = 901,
        USB1608GV2 = 902
    }

    internal static class BoardInfo
    {
        internal const int BOARD_TYPE_USB_1604HS_2A = 906;

        /// <summary>
        /// Board configuration items, beside the ones the files number themselves (209 trigger
        /// source, 272 serial number, 277 output prime count).
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum ConfigItem
        {
            BIAIDEFTEMPSCALE = 210
        }

        /// <summary>
        /// The mask of a trigger-range resource that tells an analog trigger range from others.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum DiscriminatorMask
        {
            Analog = 1
        }
    }

    /// <summary>
    /// Device types of the boards that AiDaqController treats apart.
    /// </summary>
    internal static class MccBoard
    {
        internal static class Ec1608gendef
        {
            internal const int BoardType = 907;
        }

        internal static class PmdMiniDigIoinProductId
        {
            internal const int BoardType = 908;
        }

        internal static class Usb2001gendef
        {
            internal const int BoardType = 909;
        }

        internal static class Usb7204gendef
        {
            internal const int BoardType = 910;
        }
    }
}
