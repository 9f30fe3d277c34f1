namespace EvbeTix
{
    using System.Reflection;

    // The code sets that the controllers and tasks name in their own words. Each member stands for
    // the code of ErrorCodes (task codes, with messages in ErrorInfo), DaqControllerErrorCodes
    // (controller codes, translated by IOTask.TranslateEvbeTixErrorCodes) or the driver that means
    // the same thing at the place where it is used. Members without such a code are the driver's
    // own codes; the driver returns them.

    /// <summary>
    /// The controller codes that AOTask and TITask compare a controller's ErrorCode with after
    /// AddChannel: a channel added twice, a channel of another type.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum ULStat
    {
        NOERRORS = (int)DaqControllerErrorCodes.NoErrors,
        DUPCHAN = (int)DaqControllerErrorCodes.DuplicateChannel,
        BADCHANTYPE = (int)DaqControllerErrorCodes.InvalidChannelForOperation
    }

    /// <summary>
    /// The codes of the encoder, count-edges and pulse property nodes (AngularEncoderAndCOChan.cs).
    /// BADCOUNTERTYPE, BADPROPERTY and BADPROPERTYVALUE are the codes that IOTask's
    /// Get/SetActiveChannelsProperty return; the BADPULSE codes are the task codes of the rate
    /// generation settings.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum ULErrors
    {
        NOERRORS = (int)ErrorCodes.NoError,
        BADCOUNTERTYPE = (int)ErrorCodes.InvalidProperty,
        BADPROPERTY = (int)ErrorCodes.DifferentPropertyValues,
        BADPROPERTYVALUE = (int)ErrorCodes.InvalidValueForProperty,
        BADPULSEFREQRANGE = (int)ErrorCodes.InvalidRateGenerationFrequency,
        BADPULSEDUTYCYCLE = (int)ErrorCodes.InvalidRateGenerationDutyCycle,
        BADPULSEINITIALDELAY = (int)ErrorCodes.InvalidValueForTimerOutputDelay,
        BADPULSEOPTIONS = (int)ErrorCodes.InvalidValueForTimerOutputOption
    }

    /// <summary>
    /// DITask's codes. DuplicatedChannel and ConflctBitGrouping are the controller codes that
    /// DiDaqController.AddChannel sets; the LV codes are task codes.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum EVBETIXErrorConstants
    {
        NoErrors = (int)ErrorCodes.NoError,
        DuplicatedChannel = (int)DaqControllerErrorCodes.DuplicateChannel,
        ConflctBitGrouping = (int)DaqControllerErrorCodes.InvalidChannelForSpecifiedGrouping,
        LVCreateChanUnsupDevice = (int)ErrorCodes.DeviceNotSupported,
        LVCreateChanCantAfterStarted = (int)ErrorCodes.TaskIsRunning,
        LVCreateChanDuplicatedChan = (int)ErrorCodes.DuplicateDioChannel,
        LVCreateChanConflctBitGrouping = (int)ErrorCodes.PortNotAllowed,
        LVReadBeforeCreateChan = (int)ErrorCodes.EmptyDaqController,
        LVReadBeforeStart = (int)ErrorCodes.TaskIsNotRunningOrNoAutoStart,
        LVReadDiffThanCreateChan = (int)ErrorCodes.MismatchRead,
        LVReadHasMoreSamples = (int)ErrorCodes.ReadWriteLineCountMismatch,
        LVReadSamplesPerChanOutOfRange = (int)ErrorCodes.InvalidSampleCountToRead,
        LVReadTimedOut = (int)ErrorCodes.ReadTimedout,
        LVReadU8isSmall = (int)ErrorCodes.InvalidReadPort8,
        LVReadU16isSmall = (int)ErrorCodes.InvalidReadPort16,
        LVReadU32isSmall = (int)ErrorCodes.InvalidReadPort32,
        LVInvalidTimeout = (int)ErrorCodes.InvalidTimeout,
        LVNoScansLeft = (int)ErrorCodes.FinalSampleAlreadyRead,
        LVRunOutOverWrite = (int)ErrorCodes.BufferOverRun,
        LVWordTransferRequireClock = (int)ErrorCodes.InvalidClkSrcWordXfer,
        LVInvalidForWordTransfer = (int)ErrorCodes.InvalidPortForWordXfer
    }

    /// <summary>
    /// The controller code of a measurement type that the device does not support, as
    /// AoDaqController.AddChannel sets it.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum CoreStatError
    {
        CORESTAT_BADMEASUREMENTTYPE = (int)DaqControllerErrorCodes.InvalidMeasurementTypeForDevice
    }

    [Obfuscation(Exclude = true)]
    internal enum UlStatus
    {
        ERR_NO_ERROR = (int)DaqControllerErrorCodes.NoErrors
    }

    /// <summary>
    /// TiDaqController's codes. Those of AddChannel are the controller codes that the other
    /// controllers set for the same checks (a channel added twice is BADPARAMETER); BADBOARDSTATUS,
    /// TOOFEW and BADCONFIGMEM are driver codes that the temperature reads return and the
    /// controller tolerates or retries.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum Errors
    {
        NOERRORS = (int)DaqControllerErrorCodes.NoErrors,
        NODEVICEFOUND = (int)DaqControllerErrorCodes.DeviceNotDetected,
        BADPARAMETER = (int)DaqControllerErrorCodes.DuplicateChannel,
        BADCHANNELTYPE = (int)DaqControllerErrorCodes.InvalidChannelForOperation,
        BADBOARDTYPE = (int)DaqControllerErrorCodes.InvalidOperationForDevice,
        BADDEVNUM = (int)DaqControllerErrorCodes.DisimilarDeviceNumberSpecified,
        NOTSUPPORTEDCALLFOROPTION = (int)DaqControllerErrorCodes.BlockIONotSupportedForNonBufferedAcquistion,
        // The driver code that AiDaqController.TOOFEW also names.
        TOOFEW = 28,
        BADBOARDSTATUS = 408,
        BADCONFIGMEM = 409
    }

    /// <summary>
    /// CompoDaqController's codes, the controller codes that AoDaqController sets for the same
    /// checks and that CompOTask tells apart.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum EvbeTix_DAQ_Errors
    {
        SUCCESS = (int)DaqControllerErrorCodes.NoErrors,
        ERROR_DeviceNotDetected = (int)DaqControllerErrorCodes.DeviceNotDetected,
        ERROR_NotAPacedScan = (int)DaqControllerErrorCodes.ChannelListIsEmpty,
        ERROR_ChannelAlreadyInList = (int)DaqControllerErrorCodes.DuplicateChannel,
        ERROR_BadChannelNumber = (int)DaqControllerErrorCodes.InvalidChannel,
        ERROR_BadChannelType = (int)DaqControllerErrorCodes.InvalidChannelForOperation,
        ERROR_OutScanNotSupported = (int)DaqControllerErrorCodes.InvalidOperationForDevice,
        ERROR_InvalidDevice = (int)DaqControllerErrorCodes.DisimilarDeviceNumberSpecified,
        ERROR_GroupsOutofOrder = (int)DaqControllerErrorCodes.NonContiguousGroupNumbers,
        ERROR_DataBlockSmallerThanRequired = (int)DaqControllerErrorCodes.ChannelCountArrayDimensionMismatch,
        kNOTHING_TO_RUN = (int)DaqControllerErrorCodes.OutputOperationStartedWithEmptyBuffer,
        ERROR_DeviceReturnedAnError1234 = (int)DaqControllerErrorCodes.OperationDidNotComplete,
        ERROR_GenerateDataBufferTooSmall = (int)DaqControllerErrorCodes.AttemptedToWritePastEndOfBuffer,
        ERROR_ScanDataLengthTooSmall = (int)DaqControllerErrorCodes.InitialWriteSizeTooSmall
    }

    /// <summary>
    /// The driver's code for a device that cannot run the output scan in burst mode.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum EvbeTix_Errors
    {
        kBURSTIO_NOTSUPPORTED = 410
    }

    internal static class Defines
    {
        internal const int SUCCESS = (int)DaqControllerErrorCodes.NoErrors;
    }

    /// <summary>
    /// OutputDaqController's codes: AOData_Overrange as AoDaqController sets it for a value out of
    /// the channel's range, overrun as the driver's status reports it.
    /// </summary>
    internal static class EvbeTixErrorInfo
    {
        [Obfuscation(Exclude = true)]
        internal enum ErrorCodeList
        {
            NoErrors = (int)DaqControllerErrorCodes.NoErrors,
            AOData_Overrange = (int)DaqControllerErrorCodes.OutputValueOutOfRange,
            overrun = (int)ULSpecialCaseErrorCodes.DataOverrun
        }
    }

    /// <summary>
    /// The code OutputDaqController keeps after an underrun, the driver's underrun code.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal enum ULDAQDIAG_FLAGS
    {
        ULDIAAG_SUCCESS = (int)DaqControllerErrorCodes.NoErrors,
        ULDIAAG_USB_WRITE_BUFFER_OVERFLOW = (int)ULSpecialCaseErrorCodes.DataUnderrun
    }
}

namespace ULStat
{
    /// <summary>
    /// The success code that CiDaqController compares a controller's ErrorCode with.
    /// </summary>
    internal static class ERRORCODE
    {
        internal const int NoErrors = (int)EvbeTix.DaqControllerErrorCodes.NoErrors;
    }
}
