namespace EvbeTix
{
    /// <summary>
    /// Public error codes. Most are fixed explicitly and have gaps, so the values never follow from
    /// member order, except in the runs noted below.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ErrorCodes
    {
        NoError = 0, // No error occurred during execution of last function that ran.
        BoardNotDetected = 10001, // The board with the specified BoardNum was not detected.
        InvalidChannel = 10002, // The specified channel is invalid for the specified DAS board or channel type.
        ReadTimedout = 10003, // A timeout occurred reading from the specified DAS board.
        FinalSampleAlreadyRead = 10004, // A final sample was already read from the specified DAS board.
        MultipleDevice = 10005,
        IncompatibleTask = 10006,
        DuplicateChannel = 10007, // The same multiple channel is specified at least twice.
        GainQueueNotSupported = 10008, // A gain queue is specified for a DAS board that doesn't support queues.
        ChannelQueueNotSupported = 10009, // A channel queue is specified for a DAS board that doesn't support queues.
        InvalidTaskController = 10010, // An invalid value is set in the task controller property.
        InvalidMinRate = 10011,
        InvalidMaxRate = 10012,
        InvalidAggregateRate = 10013,
        TaskIsRunning = 10014,
        NoPacer = 10015,
        BufferOverRun = 10017, // A buffer over run occurred on the specified DAS board.
        InvalidRead = 10018,
        ReadWfmNotSupported = 10019, // Read waveform is not supported by the specified DAS board.
        MismatchRead = 10020,
        EmptyIOTask = 10021,
        InvalidDeviceIdentifier = 10022, // Either the deviceName or one of the deviceNames is invalid.
        NoChannel = 10023, // No active channels are configured for a scan operation.
        InvalidChannelSyntax = 10024, // The device name and/or channel numbers are invalid.
        InvalidChannelType = 10025, // The wrong type of port or channel is specified for the measurement type.
        InvalidSampleCount = 10026,
        InvalidSampleCountToRead = 10027,
        InvalidMinValue = 10028, // The minValue is out of range for the physical measurement.
        InvalidMaxValue = 10029, // The maxValue is out of range for the physical measurement.
        InvalidMinAndMaxValue = 10030, // The minValue is greater than the maxValue.
        EmptyDaqController = 10031,
        InvalidTimeout = 10032,
        PortNotAllowed = 10033,
        ReadWriteLineCountMismatch = 10034,
        InvalidReadPort8 = 10035, // Invalid port specified to read 8 bits.
        InvalidReadPort16 = 10036, // Invalid port specified to read 16 bits.
        InvalidReadPort32 = 10037, // Invalid port specified to read 32 bits.
        DuplicateDioChannel = 10038, // The same channel is specified more than once.
        MultiplePortsNoSupported = 10039, // Only one port can be specified.
        InvalidPortForWordXfer = 10042, // Invalid port for word transfer.
        InvalidClkSrcWordXfer = 10043,
        IgnoreBufferOverrunNotSupported = 10044,
        WaitForDoneTimedout = 10046, // WaitForDone timed out.
        InvalidTriggerType = 10047,
        LowerLimitGreaterThanUpperLimit = 10048,
        InvalidProperty = 10049,
        InvalidValueForProperty = 10050,
        ChannelNotInTask = 10051,
        DifferentPropertyValues = 10052,
        InvalidWrite = 10053, // An invalid type of write was performed.
        WriteChanCountMismatch = 10054, // The number of output channels doesn't equal the number of output buffers.
        FinalSampleAlreadyWritten = 10056, // The final sample has already been written using this handle.
        AttemptToSetPropertyWhileRunning = 10057, // A property is being set while the task is running.
        BufferUnderrun = 10058, // Not enough data was present in the buffer to complete the operation.
        WriteTimeout = 10059, // A timeout occurred writing to a board.
        InvalidInterval = 10060,
        InvalidSampleCountForFiniteMode = 10061,
        InvalidInputMeasurementType = 10062,
        InvalidOutputMeasurementType = 10063,
        InvalidWritePort8 = 10064, // Invalid port specified to write 8 bits.
        InvalidWritePort16 = 10065, // Invalid port specified to write 16 bits.
        InvalidWritePort32 = 10066, // Invalid port specified to write 32 bits.
        IncompatibleCounterInputType = 10067,
        IncompatibleCounterOutputType = 10068,
        InvalidTimingType = 10069,
        MultipleCreateChannel = 10070,
        InvalidMeasurementTime = 10071,
        MeasurementTimeTooSmall = 10072,
        InvalidClkSrcForChanType = 10073,
        InvalidChannelSelectionForBasicEncoderMode = 10074,
        HardwareResourceAlreadyInUse = 10075,
        FiniteModeNotSupported = 10076,
        WriteAOChanCountMismatch = 10078,
        WriteDOChanCountMismatch = 10079,
        WriteAOAndDOChanCountMismatch = 10080,
        TriggerLevelGreaterThanChannelUpperLimit = 10081,
        TriggerLevelLessThanChannelLowerLimit = 10082,
        /// <summary>
        /// Implicit member: 10083. The member after it is 10084.
        /// </summary>
        TriggerLevelGreaterThanExtTriggerUpperLimit,
        TriggerLevelLessThanExtTriggerLowerLimit,
        HighThresholdGreaterThanChannelUpperLimit = 10085,
        HighThresholdLessThanChannelLowerLimit = 10086,
        /// <summary>
        /// Implicit members 10087 and 10088. Each threshold and window block uses the pattern
        /// channel upper, channel lower, ext upper, ext lower.
        /// </summary>
        HighThresholdGreaterThanExtTriggerUpperLimit,
        HighThresholdLessThanExtTriggerLowerLimit,
        LowThresholdGreaterThanChannelUpperLimit = 10089,
        LowThresholdLessThanChannelLowerLimit = 10090,
        /// <summary>
        /// Implicit members 10091 and 10092.
        /// </summary>
        LowThresholdGreaterThanExtTriggerUpperLimit,
        LowThresholdLessThanExtTriggerLowerLimit,
        TopWindowGreaterThanChannelUpperLimit = 10093,
        TopWindowLessThanChannelLowerLimit = 10094,
        /// <summary>
        /// Implicit members 10095 and 10096.
        /// </summary>
        TopWindowGreaterThanExtTriggerUpperLimit,
        TopWindowLessThanExtTriggerLowerLimit,
        BottomWindowGreaterThanChannelUpperLimit = 10097,
        BottomWindowLessThanChannelLowerLimit = 10098,
        /// <summary>
        /// Implicit members 10099 and 10100. This block ends just before the explicit 10101.
        /// </summary>
        BottomWindowGreaterThanExtTriggerUpperLimit,
        BottomWindowLessThanExtTriggerLowerLimit,
        LowerTriggerThresholdGreaterThanUpperTriggerThreshold = 10101,
        BottomTriggerWindowGreaterThanTopTriggerWindow = 10102,
        InvalidPretriggerCount = 10103,
        PretriggerModeNotSupported = 10104,
        InvalidTriggerTypeForPretriggerMode = 10105,
        InvalidScanCountForPretriggerMode = 10106,
        InvalidValueForTriggerType = 10107,
        InvalidValueForTriggerEdge = 10108,
        InvalidValueForTriggerSlope = 10109,
        InvalidValueForTriggerDigitalLevel = 10110,
        InvalidValueForAnalogHWTriggerSense = 10111,
        InvalidValueForAnalogSWTriggerSense = 10112,
        InvalidValueForExtTTLTriggerSense = 10113,
        InvalidValueForDigitalPatternTriggerSense = 10114,
        InvalidValueForCounterChannelTriggerSense = 10115,
        InvalidValueForTriggerPosition = 10116,
        InvalidValueForTriggerHysteresis = 10117,
        InvalidValueForTriggerWhen = 10118,
        BasicTriggerNotSupportedByController = 10119,
        GatedTriggerNotSupportedByController = 10120,
        CompositeTriggerNotSupportedByController = 10121,
        BasicTriggerNotSupportedByDevice = 10122,
        GatedTriggerNotSupportedByDevice = 10123,
        CompositeTriggerNotSupportedByDevice = 10124,
        NoClockModeNotSupported = 10125,
        InvalidTriggerChannel = 10126,
        TriggerChannelNotInTask = 10127,
        OutputBufferIsEmpty = 10128, // Output buffer is null or empty.
        MinOutputSampleCountExceeded = 10129,
        TaskIsNotRunningOrNoAutoStart = 10130,
        AutoStartNeededForNoClock = 10131, // AutoStart needed for clockSource = NoClock.
        CantWriteMoreDataWhileIdle = 10132,
        InvalidOperationForDevice = 10133,
        HWPacerRequiredForEncoderMode = 10134,
        OutputValueOutOfRange = 10135,
        TrialPeriodExpired = 10136, // The trial period has expired.
        HighTicksLowTicksNotEqual = 10137,
        HighTimeLowTimeNotEqual = 10138,
        TimerBaseClockNotSpecified = 10139,
        ULNotDetected = 10140, // The UL library could not be found.
        TimingNotSet = 10141,
        DeviceNotSupported = 10142, // The current device is not supported by the operation.
        OnBoardClockCannotBeUsed = 10143,
        InvalidRateGenerationFrequency = 10144, // The rateGeneration.frequency value is not valid for the device.
        AttemptedToWritePastEndOfBuffer = 10145, // Attempted to write past the end of the buffer.
        ExternalClockNotSupportedByDevice = 10146,
        QueueRequiresContiguousChannels = 10147,
        MeasurementTypeNotSupportedWithTimingVI = 10148,
        DeviceResourcesCouldNotBeAccessed = 10149, // The driver could not access device resources.

        InvalidValueForDigitalTriggerPattern = 10150,
        /// <summary>
        /// Implicit member 10151, which sits directly before the explicit 10152.
        /// </summary>
        InvalidValueForDigitalTriggerPatternMask,
        QuadratureDecodingNotSupportedByDevice = 10152,
        ChannelsMustBeSelectedInAscendingOrder = 10153,

        NonZeroEncoderInitialAngleNotSupported = 10154,
        /// <summary>
        /// Implicit members 10155 to 10157, matching the DaqControllerErrorCodes values 3155 to
        /// 3157.
        /// </summary>
        InvalidValueForEncoderDataFormat,
        InvalidValueForTimerOutputDelay,
        InvalidValueForTimerOutputOption,

        /// <summary>
        /// Implicit member 10158. Adding a member above it changes this value.
        /// </summary>
        InvalidRateGenerationDutyCycle,

        /// <summary>
        /// The 20000 series is a separate range for task read and write checks.
        /// </summary>
        InvalidReadForTask = 20001,
        InvalidWriteForTask = 20002,
        InvalidWfmSampleCountToWrite = 20003,
        WfmSampleCountNotEqual = 20004,
        InitialWriteSizeTooSmall = 20005,
        TooFewOutputSamples = 20006,
        /// <summary>
        /// These codes are negative, so a check written as "code &gt; 0" does not catch them.
        /// </summary>
        OperationDidNotComplete = -10000,
        TemperatureOutOfRange = -10001,
        TooFewPretrigSamples = -10002,
        CommonModeVoltageExceeded = -10003,
    }
}
