/*
 * Turns numeric error codes into user-facing message text for a data-acquisition task layer, and
 * gathers the integer constants that tasks and controllers use as error, trigger and unit codes.
 * One lazily created ErrorInfo holds a dictionary from code to message, filled once by its
 * constructor, and an ExtendedErrorInfo whose StrErr strings carry per-error details. GetErrMsg
 * first folds a few driver codes onto table codes, then looks the code up, and falls back to
 * CbwApi's own text when the table has no entry. GetExtendedErrMsg builds an optional detail
 * suffix from the task's controller limits and the StrErr strings, so whatever it reads from
 * StrErr must be filled before it is called. The nested static classes hold constants, nearly all
 * taken from enums defined elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvbeTix
{
    /// <summary>
    /// The only instance comes from Instance(); the constructor is protected, so other code can't
    /// create one directly except through a subclass.
    /// </summary>
    internal class ErrorInfo
    {
        /// <summary>
        /// Created on the first Instance() call and then kept, so the message table is built only
        /// once per program run.
        /// </summary>
        private static ErrorInfo  m_instance = null;
        /// <summary>
        /// Maps each known code to its message. Keys include the 10000 range, a few negative codes
        /// and a 20000-range block, and insertion order carries no meaning because lookups go by
        /// key.
        /// </summary>
        private Dictionary<int,string> m_errInfo;
        /// <summary>
        /// Detail strings read by GetExtendedErrMsg through ExtErrInfo; since ErrorInfo is used as
        /// one shared instance, every caller works with this same holder.
        /// </summary>
        private ExtendedErrorInfo m_extErrInfo;

        /// <summary>
        /// The dictionary must exist before FillErrMsgs runs, because FillErrMsgs adds straight
        /// into it; swapping these steps would throw a NullReferenceException on the first Add.
        /// </summary>
        protected ErrorInfo()
        {
            m_errInfo = new Dictionary<int,string>();
            m_extErrInfo = new ExtendedErrorInfo();
            // Dictionary.Add throws ArgumentException on a repeated key, so a code added twice in
            // FillErrMsgs would make construction fail; m_instance would then stay null and every
            // later Instance() call would try again and fail the same way.
            FillErrMsgs();
        }

        /// <summary>
        /// Builds the single instance on first use and returns that same instance afterwards; a
        /// call that returns always returns a non-null instance.
        /// </summary>
        public static ErrorInfo Instance()
        {
            // This null check is what limits construction to once; nothing in this class resets
            // m_instance after it is set.
            if (m_instance == null)
            {
                m_instance = new ErrorInfo() ;
            }
            return m_instance;
        }


        /// <summary>
        /// Read-only access to the detail holder. It has no setter, and the field is assigned only
        /// in the constructor, so no caller can swap the holder out.
        /// </summary>
        public ExtendedErrorInfo  ExtErrInfo
        {
            get
            {
                return m_extErrInfo;
            }
        }

        /// <summary>
        /// Loads every built-in message into m_errInfo and is called only from the constructor.
        /// Codes are added in no numeric order, and each must appear once because Add rejects
        /// repeats. Most messages use a blank line, two newlines, to separate the statement of the
        /// problem from advice on what to do.
        /// </summary>
        private void FillErrMsgs()
        {
            // Code 0 has its own entry, so a lookup for no error returns text from the table
            // instead of falling back to the driver.
            m_errInfo.Add(0,"No Error");

            
            // Multi-line messages are joined from several literals only to spread the text over
            // source lines; the result is one string per code. This entry is also what GetErrMsg
            // shows for driver codes 1 and 5, which it remaps to 10001.
            m_errInfo.Add(10001 ,"Measurements: Device cannot be accessed.  Possible causes:" +
                                                                     "\n\nDevice is no longer present in the system." +
                                                                     "\nDevice is not powered." +
                                                                     "\nDevice is powered, but was temporarily without power."  +
                                                                     "\nDevice is removed from InstaCal." +
                                                                     "\nDevice is damaged." +
                                                                     "\n\nEnsure the device is properly connected and powered.  Turn the computer off and on again. Make sure device is detected by InstaCal");
            m_errInfo.Add(10002 ,"Measurements: Channel specified does not exist on this device.\n\nRefer to the documentation for channels available on this device.");
            
            m_errInfo.Add(10003 ,"Measurements: Some or all of the samples requested have not yet been acquired." +
                                                                     "\n\nTo wait for the samples to become available use a longer read timeout or read later in your program. To make the samples available sooner, increase the sample rate. If your task uses a start trigger,  make sure that your start trigger is configured correctly. It is also possible that you configured the task for external timing, and no clock was supplied. If this is the case, supply an external clock.");
            m_errInfo.Add(10004 ,"Measurements: Attempted to read a sample beyond the final sample acquired. The acquisition has stopped, new samples will never be available.");
            // Adding 10006 before 10005 does not matter: Dictionary lookup does not depend on
            // insertion order.
            m_errInfo.Add(10006 ,"Measurements: Task cannot contain a channel with the specified channel type, because the task already contains channels with a different channel type." +
                                                                     "\n\nCreate one task for each channel type.");
            m_errInfo.Add(10005 ,"Measurements: One task cannot contain multiple independent devices." +
                                                                     "\n\nCreate one task for each independent device.");
            m_errInfo.Add(10007 ,"Measurements: Specified channel cannot be added to the task, because a channel with the same name is already in the task.");
            m_errInfo.Add(10008 ,"Measurements: Specified channel cannot be added to the task, because gain queue is not supported for the specified device.\n\n Allchannels must have the same minimum and maximum values");
            m_errInfo.Add(10009 ,"Measurements: Specified channel cannot be added to the task, because channel queue is not supported for the specified device.\n\nAll channels must be contiguous.");
            m_errInfo.Add(10010 ,"Measurements: Value passed to the Task In control is an empty task.\n\nThe value must refer to a valid task.");
            m_errInfo.Add(10014 ,"Measurements: Specified operation cannot be performed while the task is running.");
            m_errInfo.Add(10011 ,"Measurements: Sample rate is less than the minimum sample rate for the specified device.");
            m_errInfo.Add(10012 ,"Measurements: Sample rate exceeds the maximum sample rate for the specified device.");
            // Not every message starts with the Measurements prefix; 10013 and 10015, for example,
            // lack it, and callers get the text exactly as stored.
            m_errInfo.Add(10013 ,"Sample rate exceeds the maximum sample rate for the number of channels specified.\n\nReduce the sample rate or the number of channels.");
            m_errInfo.Add(10015 ,"Paced operation is not supported for the specified task.\n\nUse No Clock mode.");
            // 10017 is also the text for driver code 29, through the remapping in GetErrMsg.
            m_errInfo.Add(10017 ,"Measurements: Samples in the buffer were overwritten before they were read. " +
                                                                     "\n\nReading the data more frequently, or specifying a fixed number of samples to read instead of reading all available samples might correct the problem.");
            m_errInfo.Add(10018 ,"Measurements: Read cannot be performed because this version of Read only returns data from a single channel, and there are multiple channels in the task.\n\nUse the multichannel version of Read.");
            m_errInfo.Add(10019 ,"Measurements: Read cannot be performed because this version of Read returns wavefrom data, and wavefrom data is only supported for the paced input operations.\n\nUse the non-waveform version of Read.");
            m_errInfo.Add(10020 ,"Measurements: Read cannot be performed because this version of Read does not match the type of channels in the task.\n\nUse the version of Read that corresponds to the channel type.");
            m_errInfo.Add(10021 ,"Measurements: The Task In control is an empty task.");
            m_errInfo.Add(10022 ,"Measurements: Device identifier is invalid.");
            m_errInfo.Add(10023 ,"Measurements: Channel not specified.");
            m_errInfo.Add(10024 ,"Measurements: Syntax for a range of objects in the input string is invalid.\n\nFor ranges of channels, specify a number immediately before and after every colon(:) in the input string. Or, if a name is specified after the colon, it must be identical to the name specified immediately before the colon. Colons are not allowed within the names of the individual channels.");
            m_errInfo.Add(10025 ,"Measurements: I/O type of the channel does not match the I/O type required for the channel you are creating.");
            m_errInfo.Add(10026 ,"Measurements: Invalid sample count per channel specified.");
            m_errInfo.Add(10027 ,"Measurements: Number of samples to read must be -1 or greater.");
            m_errInfo.Add(10028 ,"Measurements: Invalid minimum value for the specified device.");
            m_errInfo.Add(10029 ,"Measurements: Invalid maximum value for the specified device.");
            m_errInfo.Add(10030 ,"Measurements: Invalid minimum and maximum values for the specified device.");
            m_errInfo.Add(10031 ,"Measurements: No channel is created for the Task In object.");
            m_errInfo.Add(10032 ,"Measurements: Specified timeout value is not supported." +
                                                                        "\nSupported timeout values are 0 (try or check once and return), positive numbers up to 4294967, and -1 (try or check until success or error).");
            m_errInfo.Add(10033 ,"Measurements: Requested creation of a separate channel for each line is not possible when a digital port is specified.");
            m_errInfo.Add(10034 ,"Measurements: Specified read or write operation failed, because the number of lines in the data for a channel does not match the number of lines in the channel." +
                                                                        "\n\nIf you are using the Digital Waveform datatype, make sure the number of lines in the digital waveform matches the number of lines in the channel. If you are using boolean data, make sure the array dimension for lines in the data matches the number of lines in the channel.");
            m_errInfo.Add(10035 ,"Measurements: Specified digital channel contains more lines than supported by the 8-bit version of Port Read.\n\nUse a version of Port Read that supports wider digital ports.");
            m_errInfo.Add(10036 ,"Measurements: Specified digital channel contains more lines than supported by the 16-bit version of Port Read.\n\nUse a version of Port Read that supports wider digital ports.");
            m_errInfo.Add(10037 ,"Measurements: Specified digital channel contains more lines than supported by the 32-bit version of Port Read.");
            m_errInfo.Add(10038 ,"Measurements: Terminal cannot appear multiple times within a single digital input or output task.");
            m_errInfo.Add(10039 ,"Measurements: Specified digital channel contains more than one digital port." +
                                                                        "\n\nMultiple digital ports is not supported for paced digital input or output task.");
            m_errInfo.Add(10042 ,"Measurements: Individual lines or multiple ports not supported for Word Transfer mode." +
                                                                        "\n\nOnly one port must be specified in Word Transfer mode.");
            m_errInfo.Add(10043 ,"Measurements: Specified clock source not supported for Word Transfer mode.");
            m_errInfo.Add(10044 ,"Measurements: Read cannot be performed because this version of Read returns waveform data, and waveform data is not supported when buffer overrun is ignored.\n\nUse the non-waveform version of Read");
            // Negative keys sit in the same dictionary as positive ones. GetErrMsg maps driver
            // codes 73 and 145 onto -10001, so those codes display this thermocouple text.
            m_errInfo.Add(-10001 ,"Measurements: A thermocouple input channel returned an invalid temperature.\n\nThis usually indicates an open connection in the thermocouple or its connection to the mux board.");
            m_errInfo.Add(10046 ,"Measurements: Wait Until Done did not indicate that the task was done within the specified timeout." +
                                                                        "\n\nIncrease the timeout, check the program, and make sure connections for external timing and triggering are in place.");
            m_errInfo.Add(10047 ,"Measurements: Selected trigger type is not supported for the specified device.");
            m_errInfo.Add(10048 ,"Measurements: Minimum is greater than or equal to the maximum.");
            m_errInfo.Add(10049 ,"Measurements: Specified property is not supported by the device or is not applicable to the task.");
            m_errInfo.Add(10050 ,"Measurements: Specified property can not be set to the specified value.");
            m_errInfo.Add(10051 ,"Measurements: Specified channel is not in the task.");
            m_errInfo.Add(10052 ,"Measurements: Attempt to get property failed, because you specified multiple channels, and the property has different values for different channels.\n\nGet this property one channel at a time.");
            m_errInfo.Add(10053 ,"Measurements: Write cannot be performed because this version of Write only writes data from a single channel, and there are multiple channels in the task.\n\nUse the multichannel version of Write.");
            m_errInfo.Add(10054 ,"Measurements: Write cannot be performed, because the number of channels in the data does not match the number of channels in the task.\n\nWhen writing, supply data for all channels in the task. Alternatively, modify the task to contain the same number of channels as the data written.");
            m_errInfo.Add(10056 ,"Measurements: Attempted to write a sample beyond the final sample generated. The generation has stopped, therefore the sample specified by the combination of position and offset will never be available." +
                                                                        "\n\nSpecify a position and offset which selects a sample up to, but not beyond, the final sample generated. The final sample generated can be determined by querying the total samples generated after a generation has stopped.");
            // 10058 is also the text for driver code 78, through the remapping in GetErrMsg.
            m_errInfo.Add(10058 ,"Measurements: The generation has stopped to prevent the regeneration of old samples. Your application was unable to write samples to the background buffer fast enough to prevent old samples from being regenerated." +
                                                                        "\n\nTo avoid this error, you can do any of the following:" +
                                                                        "\n1. Increase the number of samples you write each time you invoke a write operation." +
                                                                        "\n2. Write samples more often." +
                                                                        "\n3. Reduce the sample rate." +
                                                                        "\n4. Reduce the number of applications your computer is executing concurrently."+
                                                                        "\n\nIn addition, if you do not need to write every sample that is generated, you can configure the regeneration mode to allow regeneration.");
            m_errInfo.Add(10059 ,"Measurements: Some or all of the samples to write could not be written to the buffer yet. More space will free up as samples currently in the buffer are generated.\n\nTo wait for more space to become available, use a longer write timeout. To make the space available sooner, increase the sample rate.");
            m_errInfo.Add(10060 ,"Measurements: You have specified an invalid value for dt in the waveform cluster. The value for dt must be greater than zero.");
            m_errInfo.Add(10057 ,"Measurements: Specified property cannot be set while the task is running.\n\nSet the property prior to starting the task, or stop the task prior to setting the property.");
            m_errInfo.Add(10061 ,"Measurements: Specified sample count per channel is invalid for finite sample mode.\n\n Specify a value greater than zero.");
            m_errInfo.Add(10062 ,"Measurements: Selected physical channel does not support the input type required by the virtual channel you are creating.\n\nCreate a channel of an input type that is supported by the physical channel, or select a physical channel that supports the input type.");
            m_errInfo.Add(10063 ,"Measurements: Selected physical channel does not support the output type required by the virtual channel you are creating.\n\nCreate a channel of an output type that is supported by the physical channel, or select a physical channel that supports the output type.");
            m_errInfo.Add(10064 ,"Measurements: Specified digital channel contains more lines than supported by the 8-bit version of Port Write.\n\nUse a version of Port Write that supports wider digital ports.");
            m_errInfo.Add(10065 ,"Measurements: Specified digital channel contains more lines than supported by the 16-bit version of Port Write.\n\nUse a version of Port Write that supports wider digital ports.");
            m_errInfo.Add(10066 ,"Measurements: Specified digital channel contains more lines than supported by the 32-bit version of Port Write.");
            m_errInfo.Add(10067 ,"Measurements: Task cannot contain a channel with the specified counter input type, because the task already contains channels with a different counter input type.\n\nCreate one task for each counter input type.");
            m_errInfo.Add(10068 ,"Measurements: Task cannot contain a channel with the specified counter output type, because the task already contains channels with a different counter output type.\n\nCreate one task for each counter output type.");
            m_errInfo.Add(10069 ,"Measurements: Invalid timing type specified for the specified task.\n\nChange the Sample Timing Type.");
            m_errInfo.Add(10070 ,"Measurements: There cannot be multiple Create Channels VI in the same task for the specified device.\n\nUse one Create Channels VI for all the channels.");
            m_errInfo.Add(10071 ,"Measurements: Specified measurement time is invalid.");
            m_errInfo.Add(10072 ,"Measurements: Specified measurement time is too small. \n\n Increase the measurement time.");
            m_errInfo.Add(10073 ,"Measurements: Specified clock source not supported for the specified channel type."); 
            m_errInfo.Add(10074 ,"Measurements: Invalid channel selection for encoder mode.");
            m_errInfo.Add(10075 ,"Measurements: Hardware resources already in use.\n\nUse Stop or Clear VI's to release hardware resources before starting a new task.");
            m_errInfo.Add(10076 ,"Measurements: Finite sample mode not supported for the specified device.");
            // The sign is part of the key, so -10002 is a separate entry from any positive code.
            m_errInfo.Add(-10002  ,"Measurements: Fewer than the requested number of pre-trigger samples was collected, because trigger occured too early.");
            m_errInfo.Add(10081 ,"Measurements: Specified trigger level is greater than the channel's upper limit.");
            m_errInfo.Add(10082 ,"Measurements: Specified trigger level is less than the channel's lower limit.");
            m_errInfo.Add(10083 ,"Measurements: Specified trigger level is greater than the external trigger's upper limit.");
            m_errInfo.Add(10084 ,"Measurements: Specified trigger level is less than the external trigger's lower limit.");
            m_errInfo.Add(10085 ,"Measurements: Specified high threshold is greater than the channel's upper limit.");
            m_errInfo.Add(10086 ,"Measurements: Specified low threshold is less than the channel's lower limit.");
            m_errInfo.Add(10087 ,"Measurements: Specified low threshold is less than the external trigger's upper limit.");
            m_errInfo.Add(10088 ,"Measurements: Specified high threshold is greater than the external trigger's lower limit.");
            m_errInfo.Add(10089 ,"Measurements: Specified low threshold is greater than the channel's upper limit.");
            m_errInfo.Add(10090 ,"Measurements: Specified low threshold is less than the channel's lower limit.");
            m_errInfo.Add(10091 ,"Measurements: Specified low threshold is less than the external trigger's upper limit.");
            m_errInfo.Add(10092 ,"Measurements: Specified low threshold is greater than the external trigger's lower limit.");
            m_errInfo.Add(10093 ,"Measurements: Specified top window is greater than the channel's upper limit.");
            m_errInfo.Add(10094 ,"Measurements: Specified top window is less than the channel's lower limit.");
            m_errInfo.Add(10095 ,"Measurements: Specified top window is less than the external trigger's upper limit.");
            m_errInfo.Add(10096 ,"Measurements: Specified top window is greater than the external trigger's lower limit.");
            m_errInfo.Add(10097 ,"Measurements: Specified bottom window is greater than the channel's upper limit.");
            m_errInfo.Add(10098 ,"Measurements: Specified bottom window is less than the channel's lower limit.");
            m_errInfo.Add(10099 ,"Measurements: Specified bottom window is less than the external trigger's upper limit.");
            m_errInfo.Add(10100 ,"Measurements: Specified bottom window is greater than the external trigger's lower limit.");
            m_errInfo.Add(10125 ,"No Clock mode is not supported for the specified task.");
            m_errInfo.Add(10078 ,"Measurements: Write cannot be performed, because the number of analog output channels in the data does not match the number of analog output channels in the task.\n\nWhen writing, supply data for all analog output channels in the task. Alternatively, modify the task to contain the same number of analog output channels as the data written.");
            m_errInfo.Add(10079 ,"Measurements: Write cannot be performed, because the number of digital output channels in the data does not match the number of digital output channels in the task.\n\nWhen writing, supply data for all digital output channels in the task. Alternatively, modify the task to contain the same number of digital output channels as the data written.");
            m_errInfo.Add(10080 ,"Measurements: Write cannot be performed, because the number of analog output channels in the data does not match the number of digital output channels in the data.");
            m_errInfo.Add(10138 ,"Measurements:  The specified high time does not equal the specified low time.\n\nThe selected device only supports pulse generation with a 50% duty cycle.\n\nChange the time values so that they are equal.");
            m_errInfo.Add(10137,"Measurements:  The specified high ticks does not equal the specified low ticks.\n\nThe selected device only supports pulse generation with a 50% duty cycle.\n\nChange the tick values so that they are equal.");
            m_errInfo.Add(10101 ,"Measurements: Specified low threshold value is greater than high threshold value.");
            m_errInfo.Add(10102 ,"Measurements: Specified bottom window value is greater than top window value.");
            m_errInfo.Add(10103 ,"Measurements: Pretrigger count must be greater than 0.");
            m_errInfo.Add(10104 ,"Measurements: Specified device does not support pre-trigger mode.\n\nThe pre-trigger count must be set to 0.");
            m_errInfo.Add(10105 ,"Measurements: Pre-trigger mode is not supported for the specified trigger type.");
            m_errInfo.Add(10106 ,"Measurements: Continuous samples mode cannot be used with pre-trigger mode.");
            m_errInfo.Add(10107 ,"Measurements: Specified value for the trigger type is invalid.");
            m_errInfo.Add(10108 ,"Measurements: Specified value for the trigger edge is invalid.");
            m_errInfo.Add(10109 ,"Measurements: Specified value for the trigger slope is invalid.");
            m_errInfo.Add(10110 ,"Measurements: Specified value for the trigger digital level is invalid.");
            m_errInfo.Add(10111 ,"Measurements: Specified value for the analog hardware trigger sensitivity is invalid.");
            m_errInfo.Add(10112 ,"Measurements: Specified value for the analog software trigger sensitivity is invalid.");
            m_errInfo.Add(10113 ,"Measurements: Specified value for the external TTL trigger sensitivity is invalid.");
            m_errInfo.Add(10114 ,"Measurements: Specified value for the digital pattern trigger sensitivity is invalid.");
            m_errInfo.Add(10115 ,"Measurements: Specified value for the counter channel trigger sensitivity is invalid.");
            m_errInfo.Add(10116 ,"Measurements: Specified value for the trigger position is invalid.");
            m_errInfo.Add(10117 ,"Measurements: Specified value for the trigger hysteresis is invalid.");
            m_errInfo.Add(10118 ,"Measurements: Specified value for \"trigger/when\" is invalid.");
            m_errInfo.Add(10119 ,"Measurements: Basic trigger is not supported by the task.");
            m_errInfo.Add(10120 ,"Measurements: Gated trigger is not supported by the task.");
            m_errInfo.Add(10121 ,"Measurements: Composite trigger is not supported by the task.");
            m_errInfo.Add(10122 ,"Measurements: Basic trigger is not supported by the specified device.");
            m_errInfo.Add(10123 ,"Measurements: Gated trigger is not supported by the specified device.");
            m_errInfo.Add(10124 ,"Measurements: Composite trigger is not supported by the specified device.");
            m_errInfo.Add(10126 ,"Measurements: Specified Trigger channel is invalid.");
            m_errInfo.Add(10127 ,"Measurements: Specified Trigger channel does not exist in task.\n\n The trigger channel must be added to the task.");
            m_errInfo.Add(10128 ,"Measurements: Output buffer is empty.");
            m_errInfo.Add(10129 ,"Measurements: Output sample count must be greater than the minimum output sample count");
            m_errInfo.Add(10130 ,"Measurements: Read cannot be performed when the Auto Start property is false and the task is not running.\n\nStart the task before reading, or set Auto Start to true.");
            m_errInfo.Add(10131 ,"Measurements: Write cannot be performed when the auto start input to the Write VI is false and NoClock was specified for the clock source.\n\nSet auto start to true, or specify the clock source to be other than NoClock.");
            m_errInfo.Add(10132 ,"Measurements: Write failed, because a previous Write automatically configured the output buffer size. The buffer size is equal to the original number of samples written per channel, so no more data can be written prior to starting the task.\n\nStart the generation before the second Write, or set Auto Start to true in all occurrences of Write.");
            m_errInfo.Add(10133,
                                                                "Measurements: Specified operation is not supported for this device.");
            // A few entries lack the Measurements prefix and refer to the product or its
            // supporting library; they are looked up exactly like the others.
            m_errInfo.Add(10136,
                                                                "Your EvbeTix for LabVIEW trial period has expired.");
            m_errInfo.Add(10140, "The Universal Library was not detected.\n\nMake sure you have installed InstaCal and Universal Library before using EvbeTix for LabVIEW.");
            // The 20000-range codes form a separate block. 20001 and 20002 carry Read and Write
            // mismatch texts under their own keys, and a lookup returns only the text stored for
            // the exact key asked for.
            m_errInfo.Add(20001, "Measurements: Read cannot be performed because this version of Read does not match the type of channels in the task.\n\nUse the version of Read that corresponds to the channel type.");
            m_errInfo.Add(20002, "Measurements: Write cannot be performed because this version of Write does not match the type of channels in the task.\n\nUse the version of Write that corresponds to the channel type.");
            m_errInfo.Add(20003, "Measurements: Multiple samples cannot be written using a single sample write.\n\nEnsure the waveform contains only a single sample.");
            m_errInfo.Add(20004, "Measurements: Number of samples to write must be the same for every channel.");
            m_errInfo.Add(10134, "The specified device requires on-board or external clock for encoder mode.");
            m_errInfo.Add(10141, "Measuremets: An attempt has been made to configure a trigger without configuring the appropriate sample clock.");
            m_errInfo.Add(10135, "Measurements: Attempted writing analog data that is too large or too small.");
            m_errInfo.Add(10143, "On board clock cannot be used with the specified channel.");
            m_errInfo.Add(10142, "Measurements: Specified device is not supported.");
            m_errInfo.Add(10139, "Measurements: An external clock frequency was not specified.\n\nThe specified counter output requires an external clock.\n\nSet the rate of the Sample Clock Timing VI.");
            m_errInfo.Add(10144, "Measurements: The frequency specified for rate generation is invalid.");
            m_errInfo.Add(10145, "Measurements: An attempt was made to write past the end of the buffer.");
            m_errInfo.Add(10146, "Measurements: External clock source is not supported by the specified device.");
            // 20005 and 20006 hold the same text, and GetExtendedErrMsg also gives both the same
            // buffer-size detail.
            m_errInfo.Add(20005, "Measurements: The initial output buffer size is too small for continuous generation.");
            m_errInfo.Add(20006, "Measurements: The initial output buffer size is too small for continuous generation.");
            m_errInfo.Add(10147, "Measurements: Specified channel cannot be added to the task, because channel queue requires contiguous channels for the specified device.\n\nAll channels must be contiguous.");
            m_errInfo.Add(10148, "Measurements: The specified measurement type is not supported with the Sample Clock VI");
            m_errInfo.Add(10149, "Not all of the device resources could be accessed by UL for NI LabVIEW.");
            m_errInfo.Add(10150, "Measurements: Specified value for the digital pattern is invalid.");
            m_errInfo.Add(10151, "Measurements: Specified value for the digital pattern mask is invalid.");
            m_errInfo.Add(10152, "Measurements: Specified device does not support quadrature encoders.");
            m_errInfo.Add(10153, "Measurements: Channels must be selected in ascending order.");
            m_errInfo.Add(10154, "Measurements: Device does not support a non-zero initial angle for encoders.");
            m_errInfo.Add(10155, "Measurements: An invalide encoder data format was specified.");
            m_errInfo.Add(10156, "Measurements: An invalid rate generation delay was specified.");
            m_errInfo.Add(10157, "Measurements: An invalid rate generation option was specified.");
            m_errInfo.Add(10158, "Measurements: The duty cycle specified for rate generation is invalid.");
            // -10000 and -10003 are added last but are found by key like every other entry.
            m_errInfo.Add(-10000, "Measurements: Finite acquisition or generation has been stopped before the requested number of samples were acquired or generated.");
            m_errInfo.Add(-10003, "Measurements: Common mode voltage exceeded.");
        }

        /// <summary>
        /// Returns the message for errCode in three steps: a handful of driver codes are folded
        /// onto table codes, the table is consulted, and only on a miss is the driver asked for its
        /// text. The folding happens only here; GetExtendedErrMsg switches on whatever code it is
        /// given.
        /// </summary>
        public string GetErrMsg(int errCode)
        {
            // Worked example: errCode 5 becomes 10001 and returns the device-access text, 145
            // becomes -10001 and returns the thermocouple text, 78 becomes 10058, and 29 becomes
            // 10017. Any other value, including 0 and negative codes, passes through unchanged.
            if (errCode == 1 || errCode == 5)
                errCode = 10001;
            else if (errCode == 73 || errCode == 145)
                errCode = -10001;
            else if (errCode == 78)
                errCode = 10058;
            else if (errCode == 29)
                errCode = 10017;

            string msg;
            // TryGetValue avoids the KeyNotFoundException that the indexer would throw for a code
            // the table lacks; on a miss msg is left null until the fallback assigns it.
            if (!m_errInfo.TryGetValue(errCode, out msg))
            {
                // A 256-character string of null characters is the starting value for the ref
                // argument; CbwApi.Instance.GetErrMsg receives it by reference and can assign the
                // driver's text to it.
                string tempMsg = new string('\0',256);
                CbwApi.Instance.GetErrMsg(errCode, ref tempMsg);

                // Ensures the fallback text ends with a period. For example, a result ending in
                // "range" becomes "range.", and an empty result becomes a single period.
                if (tempMsg.EndsWith(".") == false)
                    tempMsg += ".";
                // ToString on a string returns that same string. The fallback text is not stored
                // in m_errInfo, so a later call for the same code asks the driver again.
                msg = tempMsg.ToString();
            }
            return msg ;
        }

        /// <summary>
        /// Builds an optional detail suffix for errCode from the task's controller and from the
        /// StrErr strings of ExtErrInfo. It returns an empty string when task is null or the code
        /// has no case. Most suffixes begin with two newlines, so placed after the GetErrMsg text
        /// they form a separate paragraph, and they put their labels in bold markers. Each StrErr
        /// entry that a case reads must have been set for that error before this call.
        /// </summary>
        public string GetExtendedErrMsg(IOTask task, int errCode)
        {
            // Starting from an empty string means that a null task, or a code without a case,
            // yields an empty suffix instead of null.
            string extMsg = "";

            // Guards every case against a null task. With no task, even codes whose suffix needs
            // no task data, such as 10024 or 10149, return nothing.
            if (task != null)
            {
                // Set and used only by the 10135 case, to hold the channel whose data went out of
                // range.
                GalsarenDaq.ChannelInfo chanInfo;

                // Matches on the code exactly as passed in. For example, a driver code of 5 finds
                // no case here, even though GetErrMsg shows the 10001 text for it.
                switch (errCode)
                {
                    case 10012:
                        // The maximum rate is cast to int because the D format accepts only
                        // integral values, which truncates: a rate of 1000.7 shows as 1000Hz.
                        // InvariantCulture keeps the digits free of locale-specific formatting.
                        extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Maximum Sample Rate: </B> {0:D}Hz", (int)task.Controller.MaxScanRate);
                        break;
                    case 10143:
                        // Suggests a rate cap taken from the same maximum scan rate, again
                        // truncated to a whole number of Hz.
                        extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture ,"Try using <B> No Clock </B> as the <B> Clock Source </B> and setting the rate to {0:D}Hz or less", (int)task.Controller.MaxScanRate);
                        break;
                   case 10013:
                        // Reports the task's channel count from ChannelInfoList next to the rate
                        // limit, because 10013 is about the rate allowed for that many channels.
                        string strTemp = "\n\n";
                        extMsg = strTemp + string.Format(CultureInfo.InvariantCulture ,"<B>Number of Channels: </B> {0:D}", task.Controller.ChannelInfoList.Count);
                        // Math.Max keeps the shown maximum at 1 or more, so a maximum below 1
                        // prints as 1Hz instead of 0Hz.
                        extMsg = extMsg + string.Format(CultureInfo.InvariantCulture ,"\n<B>Maximum Valid Sample Rate: </B> {0:D}Hz", (int)Math.Max(1,task.Controller.MaxScanRate));
                        break;
                    case 10011 :
                        // Rates below 1Hz are printed with three decimals because the integer
                        // branch would truncate them to 0. For example, 0.25 prints as 0.250Hz,
                        // while 12.9 takes the else branch and prints as 12Hz.
                        if (task.Controller.MinScanRate < 1)
                            extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Minimum Sample Rate: </B> {0:F03}Hz", task.Controller.MinScanRate) ;
                        else
                            extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Minimum Sample Rate: </B> {0:D}Hz", (int)task.Controller.MinScanRate);
                        
                        break;
                    case 10024  :
                        // Expects StrErr[0] to hold the offending input string for this error.
                        extMsg = "\n\n<B>Invalid String: </B>" + ExtErrInfo.StrErr[0];
                        break;
                    case 10002 :
                    case 10025 :
                        // 10002 and 10025 share this suffix, which expects the channel name in
                        // StrErr[0].
                        extMsg = "\n\n<B>Channel Name: </B>" + ExtErrInfo.StrErr[0];
                        break;
                    case 10028 :
                        // The lower bound comes from MaxLowerLimit with three decimals, so -10
                        // prints as -10.000.
                        extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Minimum Value must be greater than or equal: </B> {0:F03}", task.Controller.MaxLowerLimit);
                        break;
                    case 10029  :
                        // The upper bound comes from MaxUpperLimit and is formatted the same way.
                        extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Maximum Value must be less than or equal: </B> {0:F03}", task.Controller.MaxUpperLimit);
                        break;
                    case 10030  :
                        string strTemp2 = "\n\n";
                        // 10030 shows both bounds, lower first, each with three decimals, using
                        // the same controller fields as the single-bound cases.
                        extMsg = strTemp2 + string.Format(CultureInfo.InvariantCulture ,"<B>Minimum Value must be greater than or equal: </B> {0:F03}", task.Controller.MaxLowerLimit);
                        extMsg = extMsg + string.Format(CultureInfo.InvariantCulture ,"<B>\nMaximum Value must be less than or equal: </B> {0:F03}", task.Controller.MaxUpperLimit);
                        break;
                    case 10034  :
                        // Expects two StrErr entries: index 0 the channel's line count and index 1
                        // the data's line count.
                        extMsg = "\n\n<B>Number of Lines in Channel: </B>" + ExtErrInfo.StrErr[0] +
                                    "<B>\nNumber of Lines in Data: </B>" + ExtErrInfo.StrErr[1];
                        break;
                    case 10052 :
                    case 10049  :
                        // 10052 and 10049 both name the property held in StrErr[0].
                        extMsg = "\n\n<B>Property: </B>" + ExtErrInfo.StrErr[0];
                        break;
                    case 10051 :
                        // Uses the same label as the 10002 case, for a channel that is not in the
                        // task.
                        extMsg = "\n\n<B>Channel Name: </B>" + ExtErrInfo.StrErr[0];
                        break;
                    case 10054 :
                    case 10078 :
                    case 10079 :
                        string strTemp3 = "\n\n";
                        // 10054, 10078 and 10079 share one layout: StrErr[0] is the task's channel
                        // count and StrErr[1] the data's, each on its own line.
                        string strTemp4 = string.Format(CultureInfo.InvariantCulture ,"<B>Number of Channels in Task: </B> {0:D}", ExtErrInfo.StrErr[0]);
                        extMsg = strTemp3 + strTemp4 + "\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Number of Channels in Data: </B> {0:D}", ExtErrInfo.StrErr[1]);
                        break;
                    case 10080  :
                        string strTemp5 = "\n\n";
                        // For 10080, StrErr[0] is the analog output channel count in the data and
                        // StrErr[1] the digital output channel count.
                        string strTemp6 = string.Format(CultureInfo.InvariantCulture ,"<B>Number of Channels in Analog Output Data: </B> {0:D}", ExtErrInfo.StrErr[0]);
                        extMsg = strTemp5 + strTemp6 + "\n" + string.Format(CultureInfo.InvariantCulture ,"<B>Number of Channels in Digital Output Data: </B> {0:D}", ExtErrInfo.StrErr[1]);
                        break;
                    case 10047  :
                        // When the controller's FunctionType is Co the suffix is left empty; for
                        // any other function type it lists the valid trigger types that the task
                        // reports through GetValidTriggerTypesStr.
                        if (task.Controller.FunctionType == GalsarenDaq.FunctionType.Co)
                        {
                            extMsg = string.Empty ;
                           
                        }
                        else
                        {
                            extMsg = "\n\n Supported trigger types:\n" + task.GetValidTriggerTypesStr() ;
                        }
                        break;
                    case 10050  :
                        // StrErr[0] and StrErr[1] are joined with no separator, so any spacing
                        // between the property name and the value must come from the strings
                        // themselves.
                        extMsg = "\n\n <B>Property: </B>" + ExtErrInfo.StrErr[0] + ExtErrInfo.StrErr[1]  ;
                        break;
                    case 10057  :
                        // 10057 names only the property held in StrErr[0].
                        extMsg = "\n\n <B>Property: </B>" + ExtErrInfo.StrErr[0] ;
                        break;
                    case 10062  :
                        // 10062 expects three StrErr entries: the channel name, the requested
                        // type, and the types that can be chosen instead.
                        extMsg = "\n\n<B>Channel Name: </B>" + ExtErrInfo.StrErr[0] +
                                    "\n<B>You Have Requested: </B>" + ExtErrInfo.StrErr[1] +
                                    "\n<B>You Can Select: </B>" + ExtErrInfo.StrErr[2];
                        break;
                    case 10063 :
                        // Same three-entry layout as 10062, used for output types.
                        extMsg = "\n\n<B>Channel Name: </B>" + ExtErrInfo.StrErr[0] +
                                    "\n<B>You Have Requested: </B>" + ExtErrInfo.StrErr[1] +
                                    "\n<B>You Can Select: </B>" + ExtErrInfo.StrErr[2];
                        break;
                    case 10072:
                        // StrErr[0] holds the minimum measurement time as text and is shown
                        // without further formatting.
                        extMsg = "\n\n<B>Minimum Measurement Time: </B>" + ExtErrInfo.StrErr[0];
                        break;

                    case 10074:
                        // StrErr[0] lists the channel selections allowed for encoder mode.
                        extMsg = "\n\n<B>Valid Channel Selections: </B>" + ExtErrInfo.StrErr[0];
                        break;
                    case 10144:
                        // The minimum frequency is printed with six decimals, so 0.0005 shows as
                        // 0.000500Hz, while the maximum is truncated to a whole number: 5000.9
                        // shows as 5000Hz.
                        extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture, "<B>Minimum Output Frequency: </B> {0:0.000000}Hz", task.Controller.MinScanRate);
                        extMsg = extMsg + "\n" + string.Format(CultureInfo.InvariantCulture, "<B>Maximum Output Frequency: </B> {0:D}Hz", (int)task.Controller.MaxScanRate);
                        break;
                    case 10085  :
                    case 10086  :
                    case 10087 :
                    case 10088  :
                    case 10089 :
                    case 10090 :
                    case 10091  :
                    case 10092 :
                    case 10093  :
                    case 10094  :
                    case 10095 :
                    case 10096 :
                    case 10097 :
                    case 10098 :
                    case 10099 :
                    case 10100:
                    case 10081:
                    case 10082:
                    case 10083:
                    case 10084:
                        // All twenty threshold, window and trigger-level codes share this suffix.
                        // StrErr[0] comes first with no label, followed by the requested trigger
                        // level and the lower and upper trigger limits from the controller. These
                        // values are joined by string concatenation, not formatted through
                        // InvariantCulture as in the cases above.
                        extMsg = "\n\n" + ExtErrInfo.StrErr[0] +
                                    "<B>You have requested: </B>" + task.Controller.RequestedTriggerLevel +
                                    "<B>\nValid Values Begin with: </B>" + task.Controller.LowerTriggerLimit +
                                    "<B>\nValid Values End with: </B>" + task.Controller.UpperTriggerLimit;
                        break;
                    case 10129 :
                        // Shows the controller's minimum output sample count.
                        extMsg = "\n\n<B>Minimum Output Sample Count: </B>"  + task.Controller.MinOutputSampleCount;
                        break;
                    case 10149:
                        // Fixed advice that needs no task data; like every case, it is still
                        // returned only when task is non-null.
                        extMsg = "\n\nMake sure the device is not being accessed by another application.";
                        break;
                    case 10135 :
                                // OverRangeChannel is used as an index into ChannelInfoList, so it
                                // must be a valid position in that list when 10135 is reported.
                                // The suffix shows the data value beside the requested range
                                // limits of that channel and ends with a newline.
                                chanInfo = task.Controller.ChannelInfoList[task.Controller.OverRangeChannel];
                                extMsg = "\n\n<B>Data:</B> " + task.Controller.OverRangeData + 
                                    "\n<B>Specified range minimum:</B> " + chanInfo.ExtendedAioInfo.RequestedLowerLimit +
                                    "\n<B>specified range maximum:</B> " + chanInfo.ExtendedAioInfo.RequestedUpperLimit + "\n";
                                break;
                    case 10158:
                        // Duty-cycle bounds use the plain {0} format with InvariantCulture, so a
                        // fractional value keeps its digits and uses a period as the decimal
                        // separator.
                        extMsg = "\n\n" + string.Format(CultureInfo.InvariantCulture, "<B>Minimum duty cycle: </B> {0}", task.Controller.MinDutyCycle);
                        extMsg = extMsg + "\n" + string.Format(CultureInfo.InvariantCulture, "<B>Maximum duty cycle: </B> {0}", task.Controller.MaxDutyCycle);
                        break;
                    case 10152:
                        // Unlike the other cases, this suffix starts without the blank line and
                        // puts the whole sentence, including the controller's DeviceName, in bold.
                        extMsg = "<B>The device (" + task.Controller.DeviceName + ") does not support quadrature encoders</B>";
                        break;
                    case 10156:
                        // Shows the controller's maximum timer output delay, followed by a
                        // trailing newline.
                        extMsg = "\n\n<B>Maximum rate generation delay:</B> " + task.Controller.MaxTimerOutputDelay + "\n";
                        break;
                    case 10157:
                        // Names the two accepted options by joining the string forms of
                        // GalsarenDaq.Options.ExtTrigger and GalsarenDaq.Options.Retrigger.
                        extMsg = "\n\n<B>Valid rate generation Options:</B> " + GalsarenDaq.Options.ExtTrigger + " and " + GalsarenDaq.Options.Retrigger + "\n";
                        break;
                    case 20005:
                        // StrErr[0] is the current output buffer size and StrErr[1] the minimum
                        // initial size; 20006 below builds the identical text.
                        extMsg = "\n\n" + string.Format("<B>Current output buffer size: </B>{0}", ExtErrInfo.StrErr[0]);
                        extMsg += "\n" + string.Format("<B>Minimum initial output buffer size: </B>{0}", ExtErrInfo.StrErr[1]);
                        break;
                    case 20006:
                        extMsg = "\n\n" + string.Format("<B>Current output buffer size: </B>{0}", ExtErrInfo.StrErr[0]);
                        extMsg += "\n" + string.Format("<B>Minimum initial output buffer size: </B>{0}", ExtErrInfo.StrErr[1]);
                        break;

                }
            }
            // Returns the built suffix, or the empty string set at the top when nothing matched.
            return extMsg;
        }

        /// <summary>
        /// The codes that tasks and controllers set by name. A task hands its code to the caller,
        /// so those names stand for the task codes of ErrorCodes, whose messages FillErrMsgs holds.
        /// A controller's code is translated by IOTask.TranslateEvbeTixErrorCodes, so those names
        /// stand for DaqControllerErrorCodes, the 2000-range codes or the driver's own codes.
        /// </summary>
        internal static class ErrorCode
        {
            /// <summary>
            /// NoError and NoErrors both equal ErrorCodes.NoError, so comparing against either
            /// gives the same result.
            /// </summary>
            internal const int NoError = (int)ErrorCodes.NoError;
            internal const int NoErrors = (int)ErrorCodes.NoError;

            // Task codes.
            internal const int AlreadyStarted = (int)ErrorCodes.TaskIsRunning;
            /// <summary>
            /// AlreadyStarted, TaskIsStarted and OperationNotAllowedBecauseTaskStarted all equal
            /// ErrorCodes.TaskIsRunning, so a switch over these constants can use only one of them
            /// as a case label, since duplicate case values do not compile.
            /// </summary>
            internal const int TaskIsStarted = (int)ErrorCodes.TaskIsRunning;
            internal const int OperationNotAllowedBecauseTaskStarted = (int)ErrorCodes.TaskIsRunning;
            /// <summary>
            /// Each constant here takes its value from the ErrorCodes member on its right; the
            /// message a caller sees follows that member, whatever the constant's own name
            /// suggests.
            /// </summary>
            internal const int DeviceNotSupported = (int)ErrorCodes.DeviceNotSupported;
            internal const int CombinationInfoNotSpecified = (int)ErrorCodes.DeviceNotSupported;
            internal const int DuplicateChannels = (int)ErrorCodes.DuplicateChannel;
            internal const int ChannelTypeMismatch = (int)ErrorCodes.InvalidChannelType;
            internal const int ChannelNotAvailableInThisTask = (int)ErrorCodes.InvalidChannelType;
            internal const int DaqCounterChansExceed = (int)ErrorCodes.InvalidChannelType;
            internal const int DaqCounterChanNumber = (int)ErrorCodes.InvalidChannel;
            internal const int InvalidChannelNameOrNumber = (int)ErrorCodes.InvalidChannel;
            internal const int DAQSystemDoesNotContainSpecifiedChannel = (int)ErrorCodes.InvalidChannel;
            internal const int BadAnalogMeasurementType = (int)ErrorCodes.InvalidOutputMeasurementType;
            internal const int MeasModeOfChannelNotSupportedByMeasType = (int)ErrorCodes.InvalidInputMeasurementType;
            internal const int ChannelMeasurementTypeInvalid = (int)ErrorCodes.IncompatibleCounterInputType;
            internal const int NoChanAdded = (int)ErrorCodes.EmptyDaqController;
            internal const int NoChannelsPresent = (int)ErrorCodes.EmptyDaqController;
            internal const int NoData = (int)ErrorCodes.OutputBufferIsEmpty;
            internal const int DataSizeMismatch = (int)ErrorCodes.WriteChanCountMismatch;
            internal const int BadTimeout = (int)ErrorCodes.InvalidTimeout;
            internal const int TimeoutValueInvalid = (int)ErrorCodes.InvalidTimeout;
            internal const int CanNotSetTiming = (int)ErrorCodes.AutoStartNeededForNoClock;
            internal const int SampPerChanInvalid = (int)ErrorCodes.InvalidSampleCountForFiniteMode;
            /// <summary>
            /// When picking a constant, go by the ErrorCodes member it equals. BufferOverrun and
            /// DataOverwritten, for example, equal different members.
            /// </summary>
            internal const int BufferOverrun = (int)ErrorCodes.BufferUnderrun;
            internal const int InspficientWriteBufferData = (int)ErrorCodes.InitialWriteSizeTooSmall;
            internal const int TimeOut = (int)ErrorCodes.WriteTimeout;
            internal const int TimeoutError = (int)ErrorCodes.ReadTimedout;
            internal const int TimeoutReadingData = (int)ErrorCodes.ReadTimedout;
            internal const int UnsupportedTiming = (int)ErrorCodes.MeasurementTypeNotSupportedWithTimingVI;
            internal const int InvalidTimingInfo = (int)ErrorCodes.HWPacerRequiredForEncoderMode;
            internal const int ImplicitTimingNotSupported = (int)ErrorCodes.InvalidTimingType;
            internal const int NumPerTrigger = (int)ErrorCodes.InvalidSampleCount;
            internal const int NumberOfChannelsInvalid = (int)ErrorCodes.InvalidRead;
            internal const int SampsPerChanReadSingleNotEqualToOne = (int)ErrorCodes.InvalidRead;
            internal const int DaqCounterInternalMeasurement = (int)ErrorCodes.MeasurementTimeTooSmall;
            internal const int NumberOfSamples = (int)ErrorCodes.InvalidSampleCountToRead;
            internal const int OnlyPositiveOrAutoValAreAvailableOnSampsPerChanRead = (int)ErrorCodes.InvalidSampleCountToRead;
            internal const int ScanNotStarted = (int)ErrorCodes.TaskIsNotRunningOrNoAutoStart;
            internal const int OperationNotAllowedBecauseTaskNotStarted = (int)ErrorCodes.TaskIsNotRunningOrNoAutoStart;
            internal const int TaskMustBeStartedBeforeInvokingFunction = (int)ErrorCodes.TaskIsNotRunningOrNoAutoStart;
            internal const int ScanIsFinished = (int)ErrorCodes.FinalSampleAlreadyRead;
            internal const int DataOverwritten = (int)ErrorCodes.BufferOverRun;
            internal const int OperationNotAllowedBecauseDriverWasOverwritten = (int)ErrorCodes.BufferOverRun;
            // These two pass the driver's code on, with the driver's message.
            internal const int SampleTriggerNotReceived = (int)MccDaq.ErrorInfo.ErrorCode.SampleTriggerNotReceived;
            internal const int ScanRateNotSupported = (int)MccDaq.ErrorInfo.ErrorCode.ScanRateNotSupported;

            // Controller codes, the same that the other controllers set by number.
            internal const int NotDaqDevice = (int)DaqControllerErrorCodes.DeviceNotDetected;
            /// <summary>
            /// NotDaqDevice, BadConfigMemory and DiscoveredDeviceNotInUse all equal
            /// DeviceNotDetected, so once a controller sets one of them, nothing can tell which
            /// name was used.
            /// </summary>
            internal const int BadConfigMemory = (int)DaqControllerErrorCodes.DeviceNotDetected;
            internal const int DiscoveredDeviceNotInUse = (int)DaqControllerErrorCodes.DeviceNotDetected;
            /// <summary>
            /// BadChannel, AlreadyInList and ChannelInUse all fold into
            /// DaqControllerErrorCodes.DuplicateChannel.
            /// </summary>
            internal const int BadChannel = (int)DaqControllerErrorCodes.DuplicateChannel;
            internal const int AlreadyInList = (int)DaqControllerErrorCodes.DuplicateChannel;
            internal const int ChannelInUse = (int)DaqControllerErrorCodes.DuplicateChannel;
            internal const int BadAChan = (int)DaqControllerErrorCodes.NonContiguousChannels;
            internal const int BadDataRange = (int)DaqControllerErrorCodes.InconsistentGains;
            /// <summary>
            /// BoardIsNotAnalog, IncorrectResourceType and ItemNotSupportedInThisRelease all equal
            /// InvalidChannelForOperation, the same value as
            /// EvbeTixErrorCode.S_deActiveChanUnAvail.
            /// </summary>
            internal const int BoardIsNotAnalog = (int)DaqControllerErrorCodes.InvalidChannelForOperation;
            internal const int IncorrectResourceType = (int)DaqControllerErrorCodes.InvalidChannelForOperation;
            internal const int ItemNotSupportedInThisRelease = (int)DaqControllerErrorCodes.InvalidChannelForOperation;
            internal const int FunctionNotSupported = (int)DaqControllerErrorCodes.InvalidOperationForDevice;
            internal const int NotSupported = (int)DaqControllerErrorCodes.InvalidMeasurementTypeForDevice;
            internal const int RateTooFast = (int)DaqControllerErrorCodes.MaxScanRateExceeded;
            internal const int BadDevNum = (int)DaqControllerErrorCodes.DisimilarDeviceNumberSpecified;
            internal const int InvalidDevice = (int)DaqControllerErrorCodes.DisimilarDeviceNumberSpecified;
            internal const int NotValidForDevice = (int)DaqControllerErrorCodes.DisimilarDeviceNumberSpecified;
            internal const int BadTriggerChan = (int)DaqControllerErrorCodes.InvalidTriggerType;
            internal const int InvalidTriggerMode = (int)DaqControllerErrorCodes.InvalidTriggerType;
            internal const int NotPortConfPermitted = (int)DaqControllerErrorCodes.InvalidChannelForSpecifiedGrouping;
            internal const int WrongGroupMemberCountOrPos = (int)DaqControllerErrorCodes.InvalidGroupNumber;
            internal const int GroupNumberNotSequential = (int)DaqControllerErrorCodes.NonContiguousGroupNumbers;
            internal const int NoContAInPretrig = (int)DaqControllerErrorCodes.InvalidScanCountForPretriggerMode;
            internal const int BadChanType = (int)DaqControllerErrorCodes.InvalidValueForTriggerChannel;
            internal const int ChannelInTrigRange = (int)DaqControllerErrorCodes.TriggerChannelNotInChannelList;
            internal const int StopIsCurrentlyPending = (int)DaqControllerErrorCodes.CantWriteMoreDataWhileIdle;
            internal const int OutputBufferNotReady = (int)DaqControllerErrorCodes.OutputOperationStartedWithEmptyBuffer;
            internal const int APITimedOut = (int)DaqControllerErrorCodes.OperationDidNotComplete;
            internal const int ChannelCountMismatch = (int)DaqControllerErrorCodes.ChannelCountArrayDimensionMismatch;
            internal const int TooFewResources = (int)DaqControllerErrorCodes.BlockIONotSupportedForNonBufferedAcquistion;
            internal const int InitialBufferNotSufficentForSpeed = (int)DaqControllerErrorCodes.InitialWriteSizeTooSmall;
            internal const int ChannelsNotContiguous = (int)DaqControllerErrorCodes.QueueRequiresContiguousChannels;
            /// <summary>
            /// ScanRunning and UnAllocatedMemory come from DaqConfigErrorCodes rather than
            /// DaqControllerErrorCodes, and HARDWARECONFLICT from InstrumentErrorCodes. All three
            /// are still plain ints in this class, so callers compare them without regard to which
            /// enum they came from.
            /// </summary>
            internal const int ScanRunning = (int)DaqConfigErrorCodes.HardwareResourceAlreadyInUse;
            internal const int UnAllocatedMemory = (int)DaqConfigErrorCodes.HardwareResourceAlreadyInUse;
            internal const int HARDWARECONFLICT = (int)InstrumentErrorCodes.NoDataSpecified;

            // The driver's codes.
            internal const int Overrun = (int)ULSpecialCaseErrorCodes.DataOverrun;
            /// <summary>
            /// DaqAborted and AnalogRegenMemTooSmall take the driver's own enum values, while
            /// Overrun above comes from ULSpecialCaseErrorCodes.
            /// </summary>
            internal const int DaqAborted = (int)MccDaq.ErrorInfo.ErrorCode.StopByCallerError;
            internal const int AnalogRegenMemTooSmall = (int)MccDaq.ErrorInfo.ErrorCode.BadUlBufferSize;
            /// <summary>
            /// The seven codes 401 through 407 are written as literal numbers rather than taken
            /// from an enum, so any code compared against them depends on these exact values
            /// staying as written.
            /// </summary>
            internal const int UnsupportedAiAmpGain = 401;
            internal const int UnsupportedChanTypeSetting = 402;
            internal const int BadChannelCount = 403;
            internal const int OptionNotSupported = 404;
            internal const int NotHardwarePacedPeriod = 405;
            internal const int TooSmall = 406;
            internal const int BadBlockSize = 407;
        }

        /// <summary>
        /// The codes of the counter property nodes (PulseWidth, TimingMode). They are the codes
        /// that IOTask's Get/SetActiveChannelsProperty return: a property that does not apply to
        /// the channels, one whose channels differ, one that refuses the value.
        /// </summary>
        internal static class FunctionError
        {
            internal const int NOERRORS = (int)ErrorCodes.NoError;
            /// <summary>
            /// MEASUREMENT_TYPE_MISMATCH equals ErrorCodes.InvalidProperty, the code that
            /// GetExtendedErrMsg handles as 10049-style property details when its value matches
            /// that case.
            /// </summary>
            internal const int MEASUREMENT_TYPE_MISMATCH = (int)ErrorCodes.InvalidProperty;
            /// <summary>
            /// MIXED_PROPERTY_VALUES_IN_ACTIVE_CHANS equals DifferentPropertyValues, the code for
            /// channels whose property values disagree.
            /// </summary>
            internal const int MIXED_PROPERTY_VALUES_IN_ACTIVE_CHANS = (int)ErrorCodes.DifferentPropertyValues;
            /// <summary>
            /// PARAMETER_READ_ONLY equals InvalidValueForProperty, so it is reported as a refused
            /// value rather than under a separate read-only code.
            /// </summary>
            internal const int PARAMETER_READ_ONLY = (int)ErrorCodes.InvalidValueForProperty;
        }

        /// <summary>
        /// Temperature scales, numbered as the driver's temperature units.
        /// </summary>
        internal static class TemperatureScale
        {
            /// <summary>
            /// Because the values come from TemperatureInputUnits, a scale stored as one of these
            /// ints can be cast back to that enum with no lookup table; changing one here changes
            /// the unit value that reaches the driver.
            /// </summary>
            internal const int CELSIUS = (int)GalsarenDaq.TemperatureInputUnits.DegC;
            internal const int FAHRENHEIT = (int)GalsarenDaq.TemperatureInputUnits.DegF;
            internal const int KELVIN = (int)GalsarenDaq.TemperatureInputUnits.Kelvins;
        }

        /// <summary>
        /// The trigger types that AiDaqController hands to the driver's SetTrigger.
        /// </summary>
        internal static class Action
        {
            /// <summary>
            /// Each name equals the ULTriggerTypes member on its right, and several pairs differ in
            /// wording: TrigRising is TriggerPositiveEdge, while TrigAboveAmp is TriggerRising.
            /// Match on the member, not the name.
            /// </summary>
            internal const int TrigAbove = (int)ULTriggerTypes.TriggerAbove;
            internal const int TrigBelow = (int)ULTriggerTypes.TriggerBelow;
            internal const int TrigGateNeg = (int)ULTriggerTypes.GateNegativeHysteresis;
            internal const int TrigGatePos = (int)ULTriggerTypes.GatePositiveHysteresis;
            internal const int GateAbove = (int)ULTriggerTypes.GateAbove;
            internal const int GateBelow = (int)ULTriggerTypes.GateBelow;
            /// <summary>
            /// TrigWinIn and TrigWinOut equal the gate window members, GateInWindow and
            /// GateOutWindow.
            /// </summary>
            internal const int TrigWinIn = (int)ULTriggerTypes.GateInWindow;
            internal const int TrigWinOut = (int)ULTriggerTypes.GateOutWindow;
            internal const int GateHigh = (int)ULTriggerTypes.GateHigh;
            internal const int GateLow = (int)ULTriggerTypes.GateLow;
            /// <summary>
            /// TrigHigh and TrigLow are the level triggers, and they are separate from GateHigh and
            /// GateLow just above.
            /// </summary>
            internal const int TrigHigh = (int)ULTriggerTypes.TriggerHigh;
            internal const int TrigLow = (int)ULTriggerTypes.TriggerLow;
            internal const int TrigRising = (int)ULTriggerTypes.TriggerPositiveEdge;
            internal const int TrigFalling = (int)ULTriggerTypes.TriggerNegativeEdge;
            internal const int TrigAboveAmp = (int)ULTriggerTypes.TriggerRising;
            internal const int TrigBelowAmp = (int)ULTriggerTypes.TriggerFalling;
        }

        /// <summary>
        /// The controller codes that COTask tells apart after AddChannel, as CITask does.
        /// </summary>
        internal static class EvbeTixErrorCode
        {
            /// <summary>
            /// NoError here comes from DaqControllerErrorCodes.NoErrors, a different enum from
            /// ErrorCode.NoError, so compare a code with the constant from the class that matches
            /// where the code came from.
            /// </summary>
            internal const int NoError = (int)DaqControllerErrorCodes.NoErrors;
            /// <summary>
            /// CounterChannelsExceedMaximum is the controller's InvalidChannel code.
            /// </summary>
            internal const int CounterChannelsExceedMaximum = (int)DaqControllerErrorCodes.InvalidChannel;
            /// <summary>
            /// S_deActiveChanUnAvail equals the same InvalidChannelForOperation value as
            /// ErrorCode.BoardIsNotAnalog and its two companions, so matching on it cannot tell
            /// those causes apart.
            /// </summary>
            internal const int S_deActiveChanUnAvail = (int)DaqControllerErrorCodes.InvalidChannelForOperation;
        }
    }
}
