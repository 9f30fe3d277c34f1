using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvbeTix
{
    /// <summary>
    /// Container Data member of AIReader and DIReader class
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class Read
    {
        private MccDaqController m_daqController = null;
        /// <summary>
        /// Analog Input Reader
        /// </summary>
        private AIRead m_ai;
        /// <summary>
        /// Digital Input Reader
        /// </summary>
        private DIRead m_di;
        /// <summary>
        /// Data member of OverWrite property
        /// </summary>
        private bool m_overWrite;

        internal bool OverWrite
        {
            get { return m_overWrite; }
        }

        internal Read(MccDaqController daqController)
        {
            // A new reader starts with overwrite off, read-all off and auto-start on.
            this.m_daqController = daqController;
            m_ai = new AIRead(daqController);
            m_di = new DIRead(daqController);
            m_overWrite = false;
            m_readAllAvaiableData = false;
            m_autoStart = true;
        }

        /// <summary>
        /// Data member of AutoStart Auto property
        /// </summary>
        private bool m_autoStart;
        /// <summary>
        /// this property sets a flag to trigger a "Start" on the device 
        /// prior to a read being performed. Use this flag to use the 
        /// default triggering condition of the device.
        /// </summary>
        public bool AutoStart
        {
            get { return m_autoStart; }
            set { m_autoStart = value; }
        }

        /// <summary>
        /// Enable the driver to run FunctionController routine to update driver status.
        /// </summary>
        public bool AutoStatus
        {
            get 
            {
                // With no controller, this reports true and ignores any value set.
                if (m_daqController == null)
                    return true;
                return (m_daqController.AutoStatus);
            }
            set 
            {
                if (m_daqController != null)
                    m_daqController.AutoStatus = value; 
            }
        }
        [CLSCompliant(false)]
        public uint CurrentReadPosition
        {
            get 
            {
                if (m_daqController.CurrentReadPosition >= 0)
                    return (uint)m_daqController.CurrentReadPosition;
                // A negative position is taken as its unsigned bit pattern. The int is promoted to
                // long, so -1 + 4294967295 + 1 gives 4294967295.
                return (uint)(m_daqController.CurrentReadPosition + uint.MaxValue + 1);
            }
        }
        [CLSCompliant(false)]
        public uint AvailableSamplePerChannel
        {
            get
            {
                uint result = 0;
                // Status is refreshed first, so the count reflects the driver's latest scan count.
                m_daqController.UpdateStatus();
                // Stop-by-caller still counts as valid status here, so samples left after a stop
                // can be read out. Any other error reports 0 available.
                if (m_daqController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.NoError ||
                    m_daqController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.StopByCallerError)
                {
                    int aSCPC = m_daqController.ScanCount;
                    if (m_daqController.ScanCount >= m_daqController.CurrentReadPosition)
                        result = (uint)(aSCPC - m_daqController.CurrentReadPosition);
                    else
                        result = (uint)(aSCPC - int.MinValue + int.MaxValue - m_daqController.CurrentReadPosition + 1);
                }
                return result;
            }
        }
        [CLSCompliant(false)]
        public uint TotalSamplePerChannelAcquired
        {
            get
            {
                uint result = 0;
                m_daqController.UpdateStatus();
                if (m_daqController.ScanCount >= 0)
                    result = (uint)(m_daqController.ScanCount);
                else
                    result = (uint)(m_daqController.ScanCount + int.MaxValue + 1);
                return result;
            }
        }

        /// <summary>
        /// Data member of ReadAllAvailableData property
        /// </summary>
        private bool m_readAllAvaiableData;
        /// <summary>
        /// property to read the flag whether to read all available data regardless the specified number of samples
        /// When this property set to true. The value specified in samples per channel input 
        /// parameter is ignored and the method reads all available samples into array.
        /// 
        /// Defaults to false.
        /// </summary>
        public bool ReadAllAvailableData
        {
            get { return m_readAllAvaiableData; }
            set { m_readAllAvaiableData = value; }
        }

        /// <summary>
        /// Analog Input Reader
        /// </summary>
        public AIRead AI
        {
            get { return m_ai; }
        }
        /// <summary>
        /// Digital Input Reader
        /// </summary>
        public DIRead DI
        {
            get { return m_di; }
        }

    }

    /// <summary>
    /// Container Data member of Analog Input Reader 
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AIRead 
    {
        private MccDaqController m_daqController = null;

        internal AIRead(MccDaqController daqController)
        {
            this.m_daqController = daqController;
            m_rawData = false;
        }

        /// <summary>
        /// Data member of RawData property
        /// </summary>
        private bool m_rawData;
        /// <summary>
        /// property flag to determine whether to return raw or scaled data from the device.
        /// </summary>
        [CLSCompliant(false)]
        public bool RawData
        {
            get { return m_rawData; }
            set { m_rawData = value; }
        }
    }

    /// <summary>
    /// Container Data member of Digital Input Reader 
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DIRead 
    {
        private MccDaqController m_daqController = null;

        internal DIRead(MccDaqController daqController)
        {
            this.m_daqController = daqController;
        }

        /// <summary>
        /// property number of booleans per channel int type index indirectly start at 0
        /// </summary>
        [CLSCompliant(false)]
        public uint NumberOfBooleansPerChannel
        {
            get
            {
                uint max = 0;
                for (int i = 0; i < m_daqController.GroupInfoList.Count; i++)
                {
                    // A channel covering all lines counts its group's bit count, and any other
                    // grouping counts 1. The result is the largest of these over all groups, or 0
                    // when there are none.
                    max = (uint)Math.Max((m_daqController.GroupInfoList[i].bitGrouping ==
                        (LineGroupingType)Enum.ToObject(typeof(LineGroupingType),
                        (int)LineGroupingType.OneChannelForAllLines) ?
                        m_daqController.GroupInfoList[i].groupBitCount : 1), max);
                }
                return max;
            }
        }
    }

    #region Read function of AITask
    /// <summary>
    /// Class extends AITask with Analog Specific Function
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AITask : IOTask
    {
        /// <summary>
        /// Code set while reading when the acquisition was stopped by the caller
        /// </summary>
        private const int StoppedByCallerWarning = -10002;
        /// <summary>
        /// Code returned when a finite acquisition has no samples left to read
        /// </summary>
        private const int NoSamplesLeftToRead = 10004;

        #region internal constructor and destructor
        /// <summary>
        /// Constructor method of AITask
        /// initial default value
        /// </summary>
        public AITask()
        {
            m_taskType = IOTaskType.AnalogInput;
            SetDefaultValues();
        }

        /// <summary>
        /// Destructor method of AITask
        /// releases the task controller
        /// </summary>
        ~AITask()
        {
            // Finalization releases the controller if the task still holds one.
            if (m_taskController != null)
            {
                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        protected void SetDefaultValues()
        {
        }
        #endregion
        #region Channel configuration functions
        /// <summary>
        ///  Creates channel(s) to measure voltage or current and adds the channel(s) to this task.
        ///  The task controller is created for the device on the first call.
        ///  Each channel of the expanded channel string is added in order.
        /// </summary>
        /// <param name="DevChanStr">The name(s) of the physical channel(s) to use to create virtual channels.</param>
        /// <param name="MeasurementType">AnalogMeasurementType:Specifies the measurement method for the channel(s)</param>
        /// <param name="MinVal">double:Specifies the minimum value you expect to measure.</param>
        /// <param name="MaxVal">double:Specifies the maximum value you expect to measure.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        /// Valid values for the MeasurementType parameter are:
        /// Voltage:Samples the Voltage measurement function to acquire an analog voltage signal.
        /// Current:Samples the Current measurement function to acquire an analog current signal.
        public virtual int CreateChannels(string DevChanStr, AnalogMeasurementType MeasurementType,
            double MinVal, double MaxVal)
        {
            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoError;
            IOTaskType taskType = IOTaskType.AnalogInput;
            List<string> channelList = new List<string>();
            List<string> unvalidOverallChannels = new List<string>();

            int deviceNumber = 0;

            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out deviceNumber);
            if (m_errorInfo.ErrorCode != (int)EvbeTix.ErrorInfo.ErrorCode.NoError) return m_errorInfo.ErrorCode;

            // The controller is created only on the first call; later calls add channels to the
            // same device controller.
            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = CreateIOController(deviceNumber, taskType);
            }

            // Each later check overwrites the error code, so when several fail, the last failing
            // check is the one returned.
            if (m_taskController != null && IsDeviceSupported(m_taskController.DeviceType) == false)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.CombinationInfoNotSpecified;
            }

            if (m_started)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.OperationNotAllowedBecauseTaskStarted;
            }

            if (m_errorInfo.ErrorCode != (int)EvbeTix.ErrorInfo.ErrorCode.NoError)
            {
                return m_errorInfo.ErrorCode;
            }

            // Channels are added in expansion order and the loop stops at the first one the
            // controller rejects. Channels are processed and ActiveChannels is updated only when
            // every channel was added.
            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref unvalidOverallChannels, ref channelList);
            if (m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoError)
            {
                // Add channels to the channel list
                foreach (string name in channelList)
                {
                    GalsarenDaq.ChannelInfo newChan = new GalsarenDaq.ChannelInfo();
                    newChan.Type = GalsarenDaq.ResourceType.AiChannel;
                    newChan.DeviceID = deviceNumber;
                    newChan.Channel = -1;       // set the channel value now, but don't validate it.
                    newChan.ExtendedAioInfo.MeasurementType = MeasurementType;
                    newChan.ExtendedAioInfo.RequestedLowerLimit = (float)MinVal;
                    newChan.ExtendedAioInfo.RequestedUpperLimit = (float)MaxVal;
                    newChan.Mask = 0;
                    newChan.Valid = true;       //set the validity to true so that the task will get set properly
                    newChan.Name = name;
                    newChan.ControllerRef = m_taskController;
                    m_taskController.AddChannel(newChan);

                    switch (m_taskController.ErrorCode)
                    {
                        case (int)MccDaq.ErrorInfo.ErrorCode.ConfigCntChActivityDisabled:
                            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.InvalidChannelNameOrNumber;
                            m_errorInfo.ExtErrInfo.StrErr[0] = newChan.Name;
                            break;
                        case (int)MccDaq.ErrorInfo.ErrorCode.ConfigChMappingInconsistent:
                            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.ChannelNotAvailableInThisTask;
                            m_errorInfo.ExtErrInfo.StrErr[0] = newChan.Name;
                            break;
                        case (int)MccDaq.ErrorInfo.ErrorCode.ConfigCntChNotOutputOnly:
                            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.MeasModeOfChannelNotSupportedByMeasType;
                            m_errorInfo.ExtErrInfo.StrErr[0] = newChan.Name;
                            m_errorInfo.ExtErrInfo.StrErr[1] = MeasurementType.ToString();
                            // The third argument names the other measurement type, the one the
                            // channel does support.
                            if (MeasurementType == AnalogMeasurementType.Current)
                                m_errorInfo.ExtErrInfo.StrErr[2] = "Voltage";
                            else
                                m_errorInfo.ExtErrInfo.StrErr[2] = "Current";
                            break;
                        case (int)MccDaq.ErrorInfo.ErrorCode.BadDeviceIDError:
                            // Since this driver doesn't have a ControlDevice function, this error is not applicable.
                            // Using an error code that seems appropriate although not ideal because the control device field is not applicable.
                            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.DAQSystemDoesNotContainSpecifiedChannel;
                            m_errorInfo.ExtErrInfo.StrErr[0] = string.Empty;
                            break;
                        default:
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                    }
                    // The loop stops on any controller error, including ones that the default
                    // branch translates.
                    if (m_taskController.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.NoError)
                    {
                        break;
                    }
                }
                if (m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoError)
                {
                    m_taskController.ProcessChannels(); ;
                    m_channel.ActiveChannels = DevChanStr;
                }
            }

            return m_errorInfo.ErrorCode;
        }
        #endregion
        #region Read functions

        /* ############################ begin of Single 64-bit Float in array read methods ################################### */
        /// <summary>
        /// Reads a single sample of 64-bit float of single channel task and stores it in a double type varaibale.
        /// Call this function to read a single sample of physical channel measurements from a task that contains 
        /// only one virtual channel.
        /// </summary>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="Data">Contains the value this function reads from the physical channel.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public int Read1Chan1SampF64(double Timeout, out double Data)
        {
            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoError;
            Data = 0.0;
            double[] aiDataArray = null;
            m_errorInfo.ErrorCode = Read1ChanNSamp1DF64(1, Timeout, out aiDataArray);
            // Data stays 0.0 when the read returns no samples.
            if (aiDataArray != null && aiDataArray.GetLength(0) > 0) Data = aiDataArray[0];
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads multiple floating-point samples from a task that contains a single analog input channel. 
        /// Call this function to read multiple samples from a task that contains one virtual channel. 
        /// </summary>
        /// <param name="SamplesPerChannel">The number of samples, per channel, to read. -1 reads the configured 
        /// number of samples per channel, or one sample when no clock is configured.</param>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="Data">Contains the array to which this function reads samples from the task.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public virtual int Read1ChanNSamp1DF64(int SamplesPerChannel, double Timeout, out double[] Data)
        {
            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoError;
            Data = null;
            // With no controller or no channels yet, this returns the "must be started" code.
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.TaskMustBeStartedBeforeInvokingFunction;
                return m_errorInfo.ErrorCode;
            }
            // This call is only for single-channel tasks; more channels are refused before
            // reading.
            if (m_taskController.ChannelInfoList.Count > 1)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.SampsPerChanReadSingleNotEqualToOne;
                return m_errorInfo.ErrorCode;
            }
            m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out Data);
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads a single floating-point sample from a task that contains one or more analog input channels and 
        /// stores it in a one-dimensional array. 
        /// Call this function to read one sample across a set of virtual channels.
        /// </summary>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="Data">Contains the array this function returns the samples to, one per channel. </param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public virtual int ReadNChan1Samp1DF64(double Timeout, out double[] Data)
        {
            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoError;
            Data = null;
            m_errorInfo.ErrorCode = ReadNChanNSample(1, Timeout, out Data);
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads multiple floating-point samples from a task that contains one or more analog input channels 
        /// and stores the data in a one-dimensional array, grouped by channel. 
        /// </summary>
        /// <param name="SamplesPerChannel">The number of samples, per channel, to read. -1 reads the configured 
        /// number of samples per channel, or one sample when no clock is configured.</param>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="Data">Contains the array to which this function reads samples from across multiple channels in the task. </param>
        /// <param name="NumberOfChannels">The number of channels returned in Data.</param>
        /// <param name="SamplesPerChannelAcquired">The number of samples acquired for each channel.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public virtual int ReadNChanNSamp1DF64(int SamplesPerChannel, double Timeout, out double[] Data, out int NumberOfChannels,
            out int SamplesPerChannelAcquired)
        {
            NumberOfChannels = 0;
            SamplesPerChannelAcquired = 0;
            m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out Data);
            // Data is grouped by channel, so its length divided by the channel count gives samples
            // per channel. For example, 3 channels and 300 values give 100.
            if (Data != null)
            {
                NumberOfChannels = m_taskController.ChannelInfoList.Count;
                SamplesPerChannelAcquired = Data.Length / NumberOfChannels;
            }
            return m_errorInfo.ErrorCode;
        }
        /* ############################ end of Single 64-bit Float in array read methods ################################### */

        /* ############################ begin of Single 64-bit Float in waveform read methods ################################### */
        /// <summary>
        /// Reads a single sample of floating point data of single channel task together with its timing information. 
        /// </summary>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="StartTime">The time of the first sample of the acquisition.</param>
        /// <param name="Interval">The time between samples; 0 when no clock is configured.</param>
        /// <param name="Data">Contains the value this function reads from the physical channel.</param>
        /// <param name="ChanName">ChanName returns the name of the channel that the value parameter is for.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public int Read1Chan1SampWfm(double Timeout, out decimal StartTime, out double Interval, out double Data, out string ChanName)
        {
            StartTime = 0m;
            Interval = 1.0;
            ChanName = null;
            Data = 0.0;
            m_errorInfo.ErrorCode = Read1Chan1SampF64(Timeout, out Data);
            // The name and timing are filled in even when the read failed.
            ChanName = GetChanNames()[0];
            StartTime = m_firstSampleTime;
            // Interval is the reciprocal of the rate, so 1000 samples per second gives 0.001.
            // Without a clock it is 0.
            if (m_clkSrc != ClockSource.NoClock)
                Interval = 1.0 / m_sampleRate;
            else
                Interval = 0.0;
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads multiple floating-point samples from a task that contains a single analog input channel 
        /// together with their timing information. 
        /// </summary>
        /// <param name="SamplesPerChannel">The number of samples, per channel, to read. -1 reads the configured 
        /// number of samples per channel, or one sample when no clock is configured.</param>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="StartTime">The time of the first sample of the acquisition.</param>
        /// <param name="Interval">The time between samples; 0 when no clock is configured.</param>
        /// <param name="Data">Contains the array to which this function reads samples from the task.</param>
        /// <param name="ChanName">ChanName returns the name of the channel that the data is for.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public virtual int Read1ChanNSampWfm(int SamplesPerChannel, double Timeout, out decimal StartTime, out double Interval, out double[] Data, out string ChanName)
        {
            StartTime = 0m;
            Interval = 1.0;
            ChanName = null;
            Data = null;
            m_errorInfo.ErrorCode = Read1ChanNSamp1DF64(SamplesPerChannel, Timeout, out Data);
            // The first channel name is taken even if the read failed.
            ChanName = GetChanNames()[0];
            StartTime = m_firstSampleTime;
            if (m_clkSrc != ClockSource.NoClock)
                Interval = 1.0 / m_sampleRate;
            else
                Interval = 0.0;
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads a single floating-point sample from a task that contains one or more analog input channels 
        /// together with its timing information. 
        /// </summary>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="StartTime">The time of the first sample of the acquisition.</param>
        /// <param name="Interval">The time between samples; 0 when no clock is configured.</param>
        /// <param name="Data">Contains the array this function returns the samples to, one per channel. </param>
        /// <param name="ChanNames">ChanNames returns the names of the channels of the task.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public virtual int ReadNChan1Samp1DWfm(double Timeout, out decimal StartTime, out double Interval, out double[] Data, out string[] ChanNames)
        {
            StartTime = 0m;
            Interval = 1.0;
            ChanNames = null;
            Data = null;
            m_errorInfo.ErrorCode = ReadNChan1Samp1DF64(Timeout, out Data);
            ChanNames = GetChanNames();
            StartTime = m_firstSampleTime;
            if (m_clkSrc != ClockSource.NoClock)
                Interval = 1.0 / m_sampleRate;
            else
                Interval = 0.0;
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads multiple floating-point samples from a task that contains one or more analog input channels 
        /// together with their timing information. 
        /// </summary>
        /// <param name="SamplesPerChannel">The number of samples, per channel, to read. -1 reads the configured 
        /// number of samples per channel, or one sample when no clock is configured.</param>
        /// <param name="Timeout">The amount of time, in seconds, to wait for the function to read the sample(s). 
        /// To specify an infinite wait, pass -1.</param>
        /// <param name="StartTime">The time of the first sample of the acquisition.</param>
        /// <param name="Interval">The time between samples; 0 when no clock is configured.</param>
        /// <param name="Data">Contains the array to which this function reads samples from across multiple channels in the task. </param>
        /// <param name="NumberOfChannels">NumberOfChannels is the number of channels returned in Data.</param>
        /// <param name="SamplesPerChannelAcquired">SamplesPerChannelAcquired will be the actual number of samples acquired this request for each channel. It is
        /// not equal to SamplesPerChannel if the number of available samples is less than SamplesPerChannel. </param>
        /// <param name="ChanNames">ChanNames returns the names of the channels of the task.</param>
        /// <returns>Int32:EvbeTixLV Error Code</returns>
        public virtual int ReadNChanNSamp1DWfm(int SamplesPerChannel, double Timeout, out decimal StartTime, out double Interval,
            out double[] Data, out int NumberOfChannels, out int SamplesPerChannelAcquired, out string[] ChanNames)
        {
            StartTime = 0m;
            Interval = 1.0;
            ChanNames = null;
            Data = null;
            m_errorInfo.ErrorCode = ReadNChanNSamp1DF64(SamplesPerChannel, Timeout, out Data, out NumberOfChannels, out SamplesPerChannelAcquired);
            ChanNames = GetChanNames();
            StartTime = m_firstSampleTime;
            if (m_clkSrc != ClockSource.NoClock)
                Interval = 1.0 / m_sampleRate;
            else
                Interval = 0.0;
            return m_errorInfo.ErrorCode;
        }
        /* ############################ end of Single 64-bit Float in waveform read methods ################################### */
        #endregion
        #region internal functions
        private int ReadNChanNSample(int samplesPerChannel, double timeout, out double[] data)
        {
            bool isOverwrite = false;
            float[] values;
            float[,] aiDataPool;
            uint aSPC = 0;
            int aISPC = 0;
            int offset = 0;
            int allocateCount = 0;
            bool isTimeout = false;
            // The timeout is in seconds; the loops compare it in milliseconds.
            double curTimeout = timeout * 1000.0;
            int runTime = 0;
            long startTime, curTime;
            bool setStartTime = false;
            data = null;

            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoError;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.TaskMustBeStartedBeforeInvokingFunction;
                return m_errorInfo.ErrorCode;
            }
            // -1 means the configured samples per channel, or one sample when there is no clock.
            // Anything below -1 is rejected.
            if (samplesPerChannel >= 0)
            {
                aISPC = samplesPerChannel;
            }
            else
                if (samplesPerChannel == -1)
                {
                    if (m_clkSrc == ClockSource.NoClock)
                        aISPC = 1;
                    else
                        aISPC = m_samplePerChannel;
                }
                else
                {
                    m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.OnlyPositiveOrAutoValAreAvailableOnSampsPerChanRead;
                    return m_errorInfo.ErrorCode;
                }

            // Values from -1 up to MAX_TIMEOUT pass, and only a positive timeout is ever timed.
            if (timeout < -1.0 || timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.TimeoutValueInvalid;
                return m_errorInfo.ErrorCode;
            }
            // Sized for the full request up front. The hardware-timed path may reallocate it after
            // clamping.
            data = new double[m_taskController.ChannelInfoList.Count * aISPC];
            values = new float[m_taskController.ChannelInfoList.Count];
            // Configure task controller with data format
            if (Read.AI.RawData)
            {
                m_taskController.DataFormat = DataFormat.Raw;
            }
            else
            {
                m_taskController.DataFormat = DataFormat.Scaled;
            }

            double timeoutLeft;
            int remainReadCount;
            int iCh;

            startTime = System.DateTime.Now.Ticks;
            if (m_clkSrc == ClockSource.NoClock)
            {
                // SingleIO
                timeoutLeft = curTimeout;
                for (remainReadCount = 0; remainReadCount < aISPC; remainReadCount++)
                {
                    // Only the first sample captures the acquisition start time into
                    // m_firstSampleTime.
                    if (!setStartTime)
                    {
                        m_taskController.SingleIO(values, timeoutLeft, out isTimeout, ref m_firstSampleTime);
                        setStartTime = true;
                    }
                    else
                        m_taskController.SingleIO(values, timeoutLeft, out isTimeout);

                    // Out-of-range and clipped samples keep their translated code but are still
                    // stored, and reading continues. A later clean sample does not clear that
                    // code. Any other error stops the loop.
                    if (m_taskController.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.NoError &&
                        m_taskController.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.OutOfRangeSampleValue &&
                        m_taskController.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.ClippedToMaxValue)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }
                    else if (m_taskController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.OutOfRangeSampleValue ||
                        m_taskController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.ClippedToMaxValue)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                    }

                    // On a driver timeout, ShiftData is given the number of samples already
                    // stored, which leaves out this unfinished sample.
                    if (isTimeout)
                    {
                        data = ShiftData(data, m_taskController.ChannelInfoList.Count, remainReadCount);
                        break;
                    }

                    for (iCh = 0; iCh < m_taskController.ChannelInfoList.Count; iCh++)
                        data[remainReadCount + iCh * aISPC] = values[iCh];

                    // check timeout
                    if (timeout > 0)
                    {
                        curTime = System.DateTime.Now.Ticks;
                        runTime = (int)((curTime - startTime) / TimeSpan.TicksPerMillisecond);
                        timeoutLeft = curTimeout - runTime;
                        if (runTime >= curTimeout && remainReadCount != (aISPC - 1))
                        {
                            isTimeout = true;
                            data = ShiftData(data, m_taskController.ChannelInfoList.Count, remainReadCount);
                            break;
                        }
                    }
                }
            }
            else
            {
                // AI controller is a bit more complicated.
                // Hardware timing is allowed on an error get error 10130
                if (this.Read.AutoStart)
                {
                    if (!m_started)
                    {
                        // On a failed auto-start the read returns the current error code.
                        if (AutoStart() != 0)
                            return m_errorInfo.ErrorCode;
                    }
                }
                else
                {
                    // Without auto-start, a read is refused on a stopped task unless samples are
                    // still waiting in the buffer.
                    if (!m_started && Read.AvailableSamplePerChannel == 0)
                        return m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.OperationNotAllowedBecauseTaskNotStarted;
                }

                //If sample mode is finite, we need to read as many samples as possible (or less if the user asked for less)
                //from currentreadposition (or less if user asked for less) to the end of the acquisition.  Why to the 
                //end of the acquisition?  Because one or more channels may be active.
                if (m_sampleMode == SampleMode.FiniteSamples)
                {
                    if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
                    {
                        if ((m_taskController.NumberOfScans - m_taskController.CurrentReadPosition) < aISPC)
                        {
                            aISPC = (m_taskController.NumberOfScans - m_taskController.CurrentReadPosition);
                        }
                        data = new double[m_taskController.ChannelInfoList.Count * aISPC];
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = NoSamplesLeftToRead;
                        data = null;
                        return m_errorInfo.ErrorCode;
                    }
                }

                // Block size starts as the full request and is cut below for continuous sampling.
                allocateCount = aISPC;


                // DT9844 driver returns error if blocksize is greater than 16384
                if (m_sampleMode == SampleMode.ContinuousSamples && aISPC > (m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count)))
                    allocateCount = m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count);


                aiDataPool = new float[m_taskController.ChannelInfoList.Count, allocateCount];

                // Get all data
                do
                {
                    m_taskController.UpdateStatus();
                    aSPC = Read.AvailableSamplePerChannel;


                    // Workaround for DT Boards:
                    //DT boards have an internal buffer of 16376. The driver reads out data to the PC at a higher rate than
                    //the HW. This prevents overrun. If a sweep of a single freq. at a high rate is performed the HW won't
                    //collect more than what the buffer can hold (16376). When DT boards stops collecting data and the driver
                    //detects a stop reason, the driver checks the behabior once again and if aSPC >0 asks for a block size
                    //when it can retrieve only aSPC samples.
                    //Workaround: don't stop on the stop-by-caller error here but remember it and read what is left.
                    if (m_taskController.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.NoError)
                    {
                        if (m_taskController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.StopByCallerError)
                        {
                            m_errorInfo.ErrorCode = StoppedByCallerWarning;
                        }
                        else
                        {
                            //Call ConvertErrorCode to perform any translation.
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                        }
                    }


                    //User requests to read as many samples as possible.
                    if ((samplesPerChannel == -1 &&
                        ((m_sampleMode == SampleMode.ContinuousSamples) || (m_sampleMode == SampleMode.FiniteSamples && this.Read.ReadAllAvailableData)))
                         || (m_errorInfo.ErrorCode == StoppedByCallerWarning && aSPC < (aISPC - offset)))
                    {

                        //DT9834 overwrites the buffer and returns an error code on GetStatus.  This check allows us
                        //to assume an error which indicates that we've run out of data.
                        int newISPC = offset + (int)aSPC;
                        double[] kept = new double[m_taskController.ChannelInfoList.Count * newISPC];
                        for (int c = 0; c < m_taskController.ChannelInfoList.Count; c++)
                            for (int i = 0; i < offset; i++)
                                kept[i + c * newISPC] = data[i + c * aISPC];
                        aISPC = newISPC;
                        allocateCount = (int)aSPC;
                        if(aiDataPool.GetLength(1) < allocateCount){
                            aiDataPool = new float[m_taskController.ChannelInfoList.Count, allocateCount];
                        }
                        data = kept;
                    }
                    else if (aSPC >= (aISPC - offset))
                    {
                        // Caps the block at what is still needed, so the last block never
                        // overshoots the end of Data.
                        aSPC = (uint)(aISPC - offset);
                        allocateCount = (int)aSPC;
                        if (aiDataPool.GetLength(1) < allocateCount)
                        {
                            aiDataPool = new float[m_taskController.ChannelInfoList.Count, allocateCount];
                        }
                    }

                    // With a zero timeout the read never waits. If the count on hand differs from
                    // the request, Data is resized to it and the read is flagged as timed out.
                    if (timeout == 0 && aISPC != aSPC)
                    {
                        aISPC = (int)aSPC;
                        allocateCount = aISPC;
                        if (aiDataPool.GetLength(1) < allocateCount)
                        {
                            aiDataPool = new float[m_taskController.ChannelInfoList.Count, allocateCount];
                        }
                        data = new double[m_taskController.ChannelInfoList.Count * aSPC];
                        isTimeout = true;
                    }

                    // A block is fetched only once a whole block is buffered. Otherwise the loop
                    // sleeps 1 ms and polls again.
                    if (aSPC >= allocateCount)
                    {
                        if (!setStartTime)
                        {
                            m_taskController.GetNextScanBlock(aiDataPool, allocateCount, ref isOverwrite, ref m_firstSampleTime);
                            setStartTime = true;
                        }
                        else
                            m_taskController.GetNextScanBlock(aiDataPool, allocateCount, ref isOverwrite);

                        // shift from aiDataBuffer[channel,index] to data[channel*samplesPerChannel+index]
                        for (int index = 0; index < allocateCount; index++)
                            for (int channelCount = 0; channelCount < m_taskController.ChannelInfoList.Count; channelCount++)
                            {
                                // Data is laid out grouped by channel, not interleaved: sample i
                                // of channel c sits at i + c * aISPC. With 2 channels and 4
                                // samples, sample 2 of channel 1 lands at index 6. Offset places
                                // each block after the samples already copied.
                                data[index + offset + channelCount * aISPC] = aiDataPool[channelCount, index];
                            }
                        offset += allocateCount;
                        // OverWrite is only ever false in Read, so any driver overwrite ends the
                        // read with the overwritten error. When Data is not yet full, ShiftData
                        // gets the count actually copied.
                        if (isOverwrite && !this.Read.OverWrite)
                        {
                            m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.OperationNotAllowedBecauseDriverWasOverwritten;
                            if (offset >= aISPC)
                                break;
                            data = ShiftData(data, m_taskController.ChannelInfoList.Count, offset);
                            break;
                        }
                    }

                    // check timeout
                    if (timeout > 0)
                    {
                        curTime = System.DateTime.Now.Ticks;
                        runTime = (int)((curTime - startTime) / TimeSpan.TicksPerMillisecond);
                        if (runTime >= (timeout * 1000.0))
                        {
                            isTimeout = true;
                            if (offset < aISPC)
                                data = ShiftData(data, m_taskController.ChannelInfoList.Count, offset);
                        }
                    }

                    // Task is done. with partial data available
                    if (m_taskController.Status != GalsarenDaq.Status.Running && aSPC == 0)
                    {
                        data = ShiftData(data, m_taskController.ChannelInfoList.Count, offset);
                        break;
                    }
                    System.Threading.Thread.Sleep(1);
                } while ((offset < aISPC) && isTimeout == false);
                // No block was read, so the start time is taken from the controller's scan time
                // instead.
                if (offset == 0)
                {
                    m_firstSampleTime = m_taskController.SampleScanTime;
                }
            }
            // Timeout happened        
            if (isTimeout == true)
            {
                m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.TimeoutReadingData;
            }
            //if we were auto-started, reset task for finite sampling.
            if (m_startedFromRead && m_sampleMode == SampleMode.FiniteSamples && m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
            {
                Stop();
            }
            return m_errorInfo.ErrorCode;
        }
        #endregion
    }
    #endregion
}
