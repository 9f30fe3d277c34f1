/*
 * Error codes for controller validation and runtime failures, covering channels, scan rates,
 * triggers, counters, output buffers and device access. NoErrors is 0 and the real codes start at
 * 3000, each member without an explicit value taking one more than the member above it. Because
 * most codes are implicit, inserting or reordering a member renumbers every later code up to the
 * next explicit value, which changes any number already stored or compared. There are two explicit
 * anchors, 3000 and 3150, and codes 3143 to 3149 are unused.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum DaqControllerErrorCodes
    {
        NoErrors = 0,
        /// <summary>
        /// First real code, 3000; ChannelListIsEmpty below is 3001 and so on down the list.
        /// </summary>
        DeviceNotDetected = 3000,
        ChannelListIsEmpty,
        DuplicateChannel,
        GainQueueNotSupported,
        NonContiguousChannels,
        InconsistentGains,
        InvalidChannel,
        InvalidChannelForOperation,
        InvalidOperationForDevice,
        InvalidMeasurementTypeForDevice,
        MaxScanRateExceeded,
        MinScanRateExceeded,
        MinOutputSampleCountExceeded,
        DisimilarDeviceNumberSpecified,
        InvalidPortForWordXfer,
        InvalidTriggerType,
        /// <summary>
        /// 3016 and 3017: a lower threshold or bottom window set above its upper partner.
        /// </summary>
        LowerTriggerThresholdGreaterThanUpperTriggerThreshold,
        BottomTriggerWindowGreaterThanTopTriggerWindow,
        InvalidUpperAndLowerLimit,
        InvalidUpperLimit,
        InvalidLowerLimit,
        InvalidRangeType,
        WordXferNotSupported,
        InvalidSignalConnection,
        InvalidChannelForSpecifiedGrouping,
        InvalidGroupNumber,
        NonContiguousGroupNumbers,
        InvalidPretriggerCount,
        LowerLimitGreaterThanUpperLimit,
        PretriggerModeNotSupported,
        InvalidTriggerTypeForPretriggerMode,
        InvalidScanCountForPretriggerMode,
        InvalidValueForTriggerType,
        InvalidValueForTriggerEdge,
        InvalidValueForTriggerSlope,
        InvalidValueForTriggerDigitalLevel,
        InvalidValueForAnalogHWTriggerSense,
        InvalidValueForAnalogSWTriggerSense,
        InvalidValueForExtTTLTriggerSense,
        InvalidValueForDigitalPatternTriggerSense,
        InvalidValueForCounterChannelTriggerSense,
        InvalidValueForTriggerPosition,
        InvalidValueForTriggerHysteresis,
        InvalidValueForTriggerWhen,
        InvalidValueForTriggerChannel,
        TriggerChannelNotInChannelList,
        /// <summary>
        /// Twenty trigger-limit codes from 3046 to 3065: top window, bottom window, high threshold,
        /// low threshold and trigger level each get a too-high and a too-low code, first against
        /// the channel range and then against the external trigger range, starting at
        /// TopWindowGreaterThanExtTriggerUpperLimit (3056).
        /// </summary>
        TopWindowGreaterThanChannelUpperLimit,
        TopWindowLessThanChannelLowerLimit,
        BottomWindowGreaterThanChannelUpperLimit,
        BottomWindowLessThanChannelLowerLimit,
        HighThresholdGreaterThanChannelUpperLimit,
        HighThresholdLessThanChannelLowerLimit,
        LowThresholdGreaterThanChannelUpperLimit,
        LowThresholdLessThanChannelLowerLimit,
        TriggerLevelGreaterThanChannelUpperLimit,
        TriggerLevelLessThanChannelLowerLimit,
        TopWindowGreaterThanExtTriggerUpperLimit,
        TopWindowLessThanExtTriggerLowerLimit,
        BottomWindowGreaterThanExtTriggerUpperLimit,
        BottomWindowLessThanExtTriggerLowerLimit,
        HighThresholdGreaterThanExtTriggerUpperLimit,
        HighThresholdLessThanExtTriggerLowerLimit,
        LowThresholdGreaterThanExtTriggerUpperLimit,
        LowThresholdLessThanExtTriggerLowerLimit,
        TriggerLevelGreaterThanExtTriggerUpperLimit,
        TriggerLevelLessThanExtTriggerLowerLimit,
        /// <summary>
        /// Mostly invalid-value codes for single measurement, counter and rate-generation settings,
        /// running 3066 to 3091.
        /// </summary>
        InvalidValueForMeasurementType,
        InvalidValueForAiChannelMode,
        InvalidValueForCounterDebounceMode,
        InvalidValueForCounterDebounceTime,
        InvalidValueForCounterEdgeDetection,
        InvalidValueForCountDirection,
        InvalidValueForInitialCount,
        InvalidValueForBitCount,
        InvalidValueForPortWidth,
        InvalidValueForBitGrouping,
        InvalidValueForShiftIndex,
        InvalidValueForQuadratureDecodingType,
        InvalidValueForZIndexMode,
        InvalidValueForFrequencyUnits,
        InvalidValueForPeriodUnits,
        InvalidValueForEncoderUnits,
        InvalidGroupNumberForEncoderMode,
        InvalidValueForIdleState,
        InvalidValueForRateGenerationFrequency,
        InvalidValueForRateGenerationDutyCycle,
        InvalidValueForRateGenerationLowTime,
        InvalidValueForRateGenerationHighTime,
        InvalidValueForRateGenerationLowTicks,
        InvalidValueForRateGenerationHighTicks,
        /// <summary>
        /// 3090 and 3091 apply when high and low times or high and low ticks differ.
        /// </summary>
        RateGenerationHighTimeLowTimeNotEqual,
        RateGenerationHighTicksLowTicksNotEqual,
        /// <summary>
        /// Trigger support codes 3092 to 3097: controller-level first, then device-level, each for
        /// basic, gated and composite triggers.
        /// </summary>
        BasicTriggerNotSupportedByController,
        GatedTriggerNotSupportedByController,
        CompositeTriggerNotSupportedByController,
        BasicTriggerNotSupportedByDevice,
        GatedTriggerNotSupportedByDevice,
        CompositeTriggerNotSupportedByDevice,
        /// <summary>
        /// 3098 to 3101 concern output data and buffers; the next four, up to 3105, check encoder
        /// channel counts and numbers.
        /// </summary>
        DataUnderRunOccurred,
        AttemptToSetRegeneratePropertyWhileRunning,
        CantWriteMoreDataWhileIdle,
        OutputBufferIsNullOrEmpty,
        IncorrectChannelCountForBasicEncoderMode,
        IncorrectChannelCountForZIndexedEncoderMode,
        IncorrectChannelNumbersForBasicEncoderMode,
        IncorrectChannelNumbersForZIndexedEncoderMode,
        CounterMeasurementTimeIsTooSmall,
        DutyCycleNotSupportedByDevice,
        InvalidMeasurementTime,
        SingleIONotSupportedForSelectedCounterMode,
        TimerOutputFrequencyTooLow,
        NonStreamedIONotSupportedByDevice,
        NonStreamedIOScanCountTooLarge,
        AnalogAndDigitalSamplesNotEqual,
        OutputOperationStartedWithEmptyBuffer,
        OperationDidNotComplete,
        CounterRisingEdgeNotSupportedByDevice,
        CounterFallingEdgeNotSupportedByDevice,
        QuadratureDecodingNotSupportedByDevice,
        OutputValueOutOfRange,
        DuplicateItemsInControllerList,
        ULNotDetected,
        ConflictingItemsInControllerList,
        DataOverrun,
        PacerOverrideNotSupportedByController,
        HWPacerRequiredForEncoderMode,
        ChannelCountArrayDimensionMismatch,
        BlockIONotSupportedForNonBufferedAcquistion,
        InvalidValueForCounterTriggerLevel,
        InvalidValueForGatedDigitalTriggerSense,
        TimerBaseClockNotSpecified,
        InvalidValueForCounterClockSource,
        AttemptedToWritePastEndOfBuffer,
        InitialWriteSizeTooSmall,
        HWPacedInputAndOutputNotSupported,
        CannotModifyCounterRegistersWhileDeviceIsRunning,
        QueueRequiresContiguousChannels,
        FunctionNotSupported,
        MeasurementTypeNotSupportedWithTimingVI,
        CounterMeasurementTypesMustBeConsistentForScanOperations,
        /// <summary>
        /// 3140 to 3142 report device resources not found or the device held by another application
        /// or process; they are the last implicit codes before the jump.
        /// </summary>
        DeviceResourcesNotFound,
        DeviceInUseByAnotherApplication,
        DeviceInUseByAnotherProcess,

        /// <summary>
        /// Restarts at 3150; the pattern and mask codes are 3150 and 3151.
        /// </summary>
        InvalidValueForDigitalTriggerPattern = 3150,
        InvalidValueForDigitalTriggerPatternMask,

        /// <summary>
        /// 3152 and 3153: pulse width and timing mode units.
        /// </summary>
        InvalidValueForPulseWidthUnits,
        InvalidValueForTimingModeUnits,

        /// <summary>
        /// 3154 to 3157: encoder initial angle, encoder data format and timer output settings.
        /// </summary>
        NonZeroEncoderInitialAngleNotSupported,
        InvalidValueForEncoderDataFormat,
        InvalidValueForTimerOutputDelay,
        InvalidValueForTimerOutputOption,

        /// <summary>
        /// 3158, one more than the member above; it moves whenever a member is added between it and
        /// the 3150 anchor.
        /// </summary>
        LastError,
        
    }
}
