/*
 * Defines the named integer constants the EvbeTix code uses for instrument error numbers and for
 * counter, port, trigger, sampling, timing and unit settings. It holds no logic or state: every
 * type here is an enum, so each member's meaning is its numeric value. Changing an explicit value,
 * or reordering members that get implicit values, changes what any cast to or from int yields.
 * Several enums have the same shape but are distinct types, so moving a value from one to another
 * needs an explicit cast.
 */
namespace EvbeTix
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal enum InstrumentErrorCodes
    {
        /// <summary>
        /// FirstInstrumentErrorCode and LastInstrumentErrorCode bound the real codes, which run
        /// 1201 through 1317 with no gaps, 117 in all. A strict test such as value &gt; First
        /// &amp;&amp; value &lt; Last tells whether an int is one of them.
        /// </summary>
        FirstInstrumentErrorCode = 1200,

        ActionInvalid = 1201,
        ActionExportDataInvalid = 1202,
        ActionPlaybackStartInvalid = 1203,
        ActionRunInvalid = 1204,
        ActionSaveDataInvalid = 1205,

        AlarmColorInvalid = 1206,
        AlarmConditionInvalid = 1207,
        AlarmGroupInvalid = 1208,
        AlarmLatencyInvalid = 1209,
        AlarmNameInvalid = 1210,
        AlarmNotificationInvalid = 1211,
        AlarmNumberInvalid = 1212,
        AlarmProximityInvalid = 1213,
        AlarmSourceInvalid = 1214,

        AuxConfigInvalid = 1215,
        AuxFilterInvalid = 1216,
        AuxSettingsInvalid = 1217,

        BorderStyleInvalid = 1218,

        ChannelColorInvalid = 1219,
        ChannelDestinationInvalid = 1220,
        ChannelGroupInvalid = 1221,
        ChannelNumberInvalid = 1222,
        ChannelNameInvalid = 1223,

        ColorInvalid = 1224,
        ColorSchemeInvalid = 1225,

        ConfigFileCorrupt = 1226,
        ConfigFileFormatInvalid = 1227,
        ConfigFileInvalid = 1228,
        ConfigFileRecallError = 1229,
        ConfigFileSaveError = 1230,
        ConfigFileVersionInvalid = 1231,
        ConfigFolderInvalid = 1232,
        ConfigIdInvalid = 1233,

        ContrastInvalid = 1234,
        CountStyleInvalid = 1235,

        DaqConfigInvalid = 1236,
        DaqFilterInvalid = 1237,
        DaqGeneratorInvalid = 1238,
        DaqSettingsInvalid = 1239,

        DataSourceInvalid = 1240,
        DelimiterInvalid = 1241,

        DeviceInitializationError = 1242,
        DeviceRefreshError = 1243,

        DMABufferTooSmall = 1244,
        DutyCycleInvalid = 1245,

        ExportDelimiterInvalid = 1246,
        ExportEngineInvalid = 1247,
        ExportFileFormatInvalid = 1248,
        ExportFolderInvalid = 1249,
        ExternalDataInvalid = 1250,

        FileFormatInvalid = 1251,
        FilterInvalid = 1252,
        FunctionInvalid = 1253,

        HistoryDataInvalid = 1254,
        HistoryFileInvalid = 1255,
        HistoryFolderInvalid = 1256,

        LaneGroupInvalid = 1257,
        LaneLabelInvalid = 1258,
        LaneNumberInvalid = 1259,
        LaneRangeInvalid = 1260,
        LaneRangeStyleInvalid = 1261,

        LogFileCorrupt = 1262,
        LogFileFormatInvalid = 1263,
        LogFileVersionInvalid = 1264,

        MarkerColorInvalid = 1265,
        MarkerGroupInvalid = 1266,
        MarkerNumberInvalid = 1267,
        MarkerOrientationInvalid = 1268,

        MathChannelColorInvalid = 1269,
        MathChannelInvalid = 1270,

        MemoryAllocationError = 1271,

        NoCustomExportModuleError = 1272,
        NoDataSpecified = 1273,
        NoDataToSaveError = 1274,
        NoExportDataError = 1275,

        NumberOfAlarmsInvalid = 1276,
        NumberOfChannelsInvalid = 1277,
        NumberOfLanesInvalid = 1278,

        PathInvalid = 1279,
        PatternAmplitudeInvalid = 1280,
        PatternDutyCycleInvalid = 1281,
        PatternGateRatioInvalid = 1282,
        PatternInvalid = 1283,
        PatternRateMultiplierInvalid = 1284,
        PatternTypeInvalid = 1285,

        PlaybackModeInvalid = 1286,
        PlaybackRateInvalid = 1287,
        PlotStyleInvalid = 1288,
        PrinterError = 1289,

        ProbeInvalid = 1290,
        PulseDutyCycleInvalid = 1291,
        PulseFrequencyInvalid = 1292,
        PulseInitialStateInvalid = 1293,
        PulseInvalid = 1294,

        SaveAnnotationError = 1295,
        ScaleInvalid = 1296,
        ScanRateInvalid = 1297,
        ScanStartTimeInvalid = 1298,
        ScanTimeoutInvalid = 1299,
        ScanTimespanInvalid = 1300,
        SelectionTimeInvalid = 1301,

        SnapshotFileFormatInvalid = 1302,
        SnapshotFolderInvalid = 1303,
        SnapshotImageNotAvailable = 1304,
        SnapshotSaveError = 1305,

        SweepEndFrequencyInvalid = 1306,
        SweepInvalid = 1307,
        SweepModeInvalid = 1308,
        SweepStartFrequencyInvalid = 1309,
        SweepTimeInvalid = 1310,

        TimebaseFrequencyInvalid = 1311,
        TimebaseInvalid = 1312,
        TimebaseScaleInvalid = 1313,

        TriggerCountInvalid = 1314,
        TriggerModeInvalid = 1315,
        TriggerSlopeInvalid = 1316,
        TriggerSourceInvalid = 1317,

        /// <summary>
        /// This sits one past the highest real code, so a new code inserted at 1318 means moving
        /// this bound to 1319.
        /// </summary>
        LastInstrumentErrorCode = 1318
    };

    [Obfuscation(Exclude = true)]
    public enum LineGroupingType
    {
        OneChannelForEachLine = 0,
        OneChannelForAllLines = 1
    };

    public enum MeasurementTickSizes
    {
        /// <summary>
        /// These take implicit values counting up by one, so CtrTick208Pt3ns is 1, CtrTick2083Pt3ns
        /// is 2 and CtrTick20833Pt3ns is 3.
        /// </summary>
        CtrTick20Pt83ns = 0,
        CtrTick208Pt3ns,
        CtrTick2083Pt3ns,
        CtrTick20833Pt3ns,

        /// <summary>
        /// This second group restarts at 10, so its members are 10 to 13, and values 4 to 9 name no
        /// member.
        /// </summary>
        CtrTick20ns = 10,
        CtrTick200ns,
        CtrTick2000ns,
        CtrTick20000ns
    };

    [Obfuscation(Exclude = true)]
    public enum OperationType
    {
        CreateChannel = 0,
        Read = 1,
        Write = 2
    };

    [Obfuscation(Exclude = true)]
    public enum OutputInitialState
    {
        Low = 0,
        High = 1
    };

    public enum PeriodGateFunction
    {
        /// <summary>
        /// PeriodGateFunction and PulseWidthGateFunction have identical members and values but are
        /// separate types.
        /// </summary>
        Disabled = 0,
        GateCounter = 1
    };

    [Obfuscation(Exclude = true)]
    public enum PeriodUnits
    {
        /// <summary>
        /// PeriodUnits, PulseWidthUnits and TimingModeUnits all map Seconds to 0 and Ticks to 1, so
        /// a cast between them keeps the meaning.
        /// </summary>
        Seconds = 0,
        Ticks = 1
    };

    [Obfuscation(Exclude = true)]
    public enum PortWidth
    {
        /// <summary>
        /// The numeric order does not follow width: FourBits is 3, after ThirtyTwoBits at 2.
        /// Comparing these values with &lt; or &gt; does not rank port sizes.
        /// </summary>
        EightBits = 0,
        SixteenBits = 1,
        ThirtyTwoBits = 2,
        FourBits = 3
    };

    [Obfuscation(Exclude = true)]
    public enum Position
    {
        GateAbove = 0,
        GateBelow = 1
    };

    public enum PulseWidthGateFunction
    {
        Disabled = 0,
        GateCounter = 1
    };

    public enum PulseWidthUnits
    {
        Seconds = 0,
        Ticks = 1
    };

    [Obfuscation(Exclude = true)]
    public enum QuadratureDecodingType
    {
        /// <summary>
        /// The values are positions, not the multipliers in the names: X4 is 2, so the value cannot
        /// be used directly as a decoding factor.
        /// </summary>
        X1 = 0,
        X2 = 1,
        X4 = 2
    }

    [Obfuscation(Exclude = true)]
    public enum RateGenerationType
    {
        Frequency = 0,
        Time = 1,
        Ticks = 2
    }

    public enum RegenerateType
    {
        Software = 0,
        Hardware = 1
    }

    public enum ResourceType
    {
        /// <summary>
        /// Members run 0 to 4 without gaps; the trailing comma after Tmr adds no member.
        /// </summary>
        Ai = 0,
        Ao = 1,
        Dio = 2,
        Ctr = 3,
        Tmr = 4,
    }

    [Obfuscation(Exclude = true)]
    public enum SampleMode
    {
        /// <summary>
        /// The Description text, with its space, is separate from the member name. It is only
        /// available by reading DescriptionAttribute through reflection; ToString still gives
        /// FiniteSamples.
        /// </summary>
        [System.ComponentModel.Description("Finite Samples")]
        FiniteSamples = 0,

        [System.ComponentModel.Description("Continuous Samples")]
        ContinuousSamples = 1
    };

    public enum SoftwarePacingMode
    {
        Buffered = 0,
        NonBuffered = 1
    };

    [Obfuscation(Exclude = true)]
    public enum TIUnits
    {
        /// <summary>
        /// Raw at 3 follows the three temperature scales.
        /// </summary>
        DegC = 0,
        DegF = 1,
        Kelvins = 2,
        Raw = 3
    };

    public enum TimingModeGatingMode
    {
      NonInverted = 0,
      Inverted = 1
    };

    public enum TimingModeUnits
    {
      Seconds = 0,
      Ticks = 1
    };

    [Obfuscation(Exclude = true)]
    internal enum TimingType
    {
        SampleClock = 0,
        Implicit = 1
    };

    [Obfuscation(Exclude = true)]
    public enum TriggerEdge
    {
        /// <summary>
        /// TriggerEdge and TriggerSlope share member names and values, so Rising is 0 in both, yet
        /// each needs a cast to become the other.
        /// </summary>
        Rising = 0,
        Falling = 1
    }

    [Obfuscation(Exclude = true)]
    public enum TriggerMode
    {
        Basic = 0,
        Gated = 1,
        Composite = 2
    };

    [Obfuscation(Exclude = true)]
    public enum TriggerSlope
    {
        Rising = 0,
        Falling = 1
    }

    [Obfuscation(Exclude = true)]
    public enum TriggerWhen
    {
        InsideWindow = 0,
        OutsideWindow = 1
    }

    [Obfuscation(Exclude = true)]
    internal enum ULAuxInConnections
    {
        /// <summary>
        /// Each value is a single bit, so connections combine with bitwise OR: AuxIn0 | AuxIn2 is
        /// 5. Without a Flags attribute, ToString on such a combination prints the number 5 rather
        /// than the names.
        /// </summary>
        AuxIn0 = 1,
        AuxIn1 = 2,
        AuxIn2 = 4,
        AuxIn3 = 8,
        AuxIn4 = 16,
        AuxIn5 = 32
    }

    [Obfuscation(Exclude = true)]
    internal enum ULDaqTriggerEvent
    {
        Start = 0,
        Stop = 1
    }

    [Obfuscation(Exclude = true)]
    internal enum ULDaqTriggerSense
    {
        RisingEdge = 0,
        FallingEdge = 1,
        AboveLevel = 2,
        BelowLevel = 3,
        EqualLevel = 4,
        NotEqualLevel = 5,
        HighLevel = 6,
        LowLevel = 7
    }

    [Obfuscation(Exclude = true)]
    internal enum ULDaqTriggerSource
    {
        TriggerImmediate = 0,
        TriggerExtTTL = 1,
        TriggerAnalogHW = 2,
        TriggerAnalogSW = 3,
        TriggerDigitalPattern = 4,
        TriggerCounter = 5,
        TriggerScanCount = 6
    }

    [Obfuscation(Exclude = true)]
    internal enum ULSpecialCaseErrorCodes
    {
        /// <summary>
        /// The values are neither contiguous nor sorted, since DataUnderrun at 78 is listed after
        /// 187. Only an exact match to one of these members identifies a special case.
        /// </summary>
        NoErrors = 0,  // No Errors

        DataOverrun = 29,  // too much data to fit into the DMA
        NoDmaMemory = 133,  // DMA not available
        OpenThermocouple = 145,  // open sensor
        NoRemoteAck = 186,
        InputTimeout = 187,
        DataUnderrun = 78,
        CmrExceeded = 1035  // CMR lost
    }

    [Obfuscation(Exclude = true)]
    internal enum ULTriggerTypes
    {
        /// <summary>
        /// With no explicit values these number 0 through 19 in listed order, so TriggerAbove is 0
        /// and TriggerPatternBelow is 19. Inserting or reordering a member shifts every value after
        /// it.
        /// </summary>
        TriggerAbove,
        TriggerBelow,
        GateNegativeHysteresis, // negative hysteresis, gate *out* between thresholds
        GatePositiveHysteresis, // positive hysteresis, gate *in* between thresholds
        GateAbove,
        GateBelow,
        GateInWindow,
        GateOutWindow,
        GateHigh,
        GateLow,
        TriggerHigh,
        TriggerLow,
        TriggerPositiveEdge,
        TriggerNegativeEdge,
        TriggerRising,
        TriggerFalling,
        TriggerPatternEqual,
        TriggerPatternNotEqual,
        TriggerPatternAbove,
        TriggerPatternBelow
    }

    [Obfuscation(Exclude = true)]
    public enum VirtualCounterSize
    {
      /// <summary>
      /// Each value equals the bit count in its name, so casting TwentyFourBits to int gives 24.
      /// </summary>
      SixteenBits = 16,
      TwentyFourBits = 24,
      ThirtyTwoBits = 32
    };

    [Obfuscation(Exclude = true)]
    public enum ZIndexMode
    {
        /// <summary>
        /// The three values are not consecutive, so code cannot step or index through this enum by
        /// adding one to a value.
        /// </summary>
        Disabled = 0,
        LatchCounter = 8,
        ResetCounter = 32
    }
}
