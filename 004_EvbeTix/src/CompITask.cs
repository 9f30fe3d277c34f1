/*
 * Builds and reads a composite input task that mixes AI, TI, DI and CI channels on a single shared
 * controller. Each Create method resolves a device number from the channel string and creates the
 * controller on first use. It then expands the string into channel names and adds one ChannelInfo
 * per name through AddCompositeChannel, which turns controller error codes into task error codes;
 * a fully successful batch ends with ProcessChannels. The read methods poll the controller until
 * the requested samples per channel are copied, the timeout passes or acquisition stops, and they
 * lay the output out channel after channel. Every Create method returns a nonzero code once the
 * task is started, so channels must be created first, and every method also leaves its result in
 * m_errorInfo.ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using static EvbeTix.GalsarenDaq;

namespace EvbeTix
{
    /// <summary>
    /// Composite input task: one controller in m_taskController holds channels of several resource
    /// types, and one read returns separate AI (AI plus TI), DI and CI arrays taken from the same
    /// scans.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompITask : IOTask
    {   
        /// <summary>
        /// Marks the task as composite input and applies defaults; no controller exists until the
        /// first channel is created.
        /// </summary>
        public CompITask()
            : base()
        {
            m_taskType = IOTaskType.CompositeInput;
            SetDefaultValues();
        }

        /// <summary>
        /// Releases the controller if one was ever created, and nulls the field so this finalizer
        /// cannot dispose it twice.
        /// </summary>
        ~CompITask()
        {
            if (m_taskController != null)
            {
                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        /// <summary>
        /// Defaults the sample clock to the onboard clock, so reads take the clocked paths (default
        /// samples per channel from m_samplePerChannel, Interval from the sample rate) until timing
        /// changes it.
        /// </summary>
        protected void SetDefaultValues()
        {
            m_clkSrc = ClockSource.OnboardClock;
        }

        /// <summary>
        /// Adds one AI channel per expanded name, each carrying the requested MinVal/MaxVal range;
        /// returns 0 or an error code that is also left in m_errorInfo.ErrorCode.
        /// </summary>
        public virtual int CreateAIChannels(string DevChanStr, AnalogMeasurementType MeasurementType, double MinVal, double MaxVal)
        {
            m_errorInfo.ErrorCode = 0;
            int devNum;
            // A device number that cannot be resolved fails before any controller is created.
            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out devNum);
            if (m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }
            // The controller is created only on the first channel call; later calls reuse it,
            // whatever device their string names, so all channel kinds share one controller.
            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = CreateIOController(devNum, IOTaskType.CompositeInput);
            }
            // The null check covers a failed CreateIOController; an unsupported device type gives
            // 10142.
            if (m_taskController != null && !IsDeviceSupported(m_taskController.DeviceType))
            {
                m_errorInfo.ErrorCode = 10142;
            }
            // These checks run in order and each overwrites the code, so a started task reports
            // 10014 even if an earlier step already failed.
            if (m_started)
            {
                m_errorInfo.ErrorCode = 10014;
            }
            if (m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }
            List<string> chans = new List<string>();
            List<string> split = new List<string>();
            // ExpandChannels fills chans with one name per channel; split is not read afterwards
            // in this method.
            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref split, ref chans);

            if (m_errorInfo.ErrorCode == 0)
            {
                ChannelInfo ai;
                foreach (string chan in chans)
                {
                    ai = new ChannelInfo();
                    ai.Type = GalsarenDaq.ResourceType.AiChannel;
                    ai.DeviceID = devNum;
                    ai.Channel = -1;
                    // The range is narrowed from double to float, so values needing more than
                    // float precision are rounded here.
                    ai.ExtendedAioInfo.RequestedLowerLimit = (float)MinVal;
                    ai.ExtendedAioInfo.RequestedUpperLimit = (float)MaxVal;
                    ai.Mask = 0;
                    ai.Valid = true;
                    ai.Name = chan;
                    ai.ControllerRef = m_taskController;
                    // The loop stops at the first name whose AddChannel leaves a nonzero
                    // controller ErrorCode; the translated code decides below whether
                    // ProcessChannels runs.
                    m_errorInfo.ErrorCode = AddCompositeChannel(ai);
                    if (m_taskController.ErrorCode != 0)
                    {
                        break;
                    }
                }
                if (m_errorInfo.ErrorCode == 0)
                {
                    this.m_taskController.ProcessChannels();
                    // ActiveChannels is replaced by the string of this call, not appended to.
                    m_channel.ActiveChannels = DevChanStr;
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Adds DI lines or ports; unlike the AI path there is no device-support check and no
        /// range, only the line grouping stored per channel.
        /// </summary>
        public int CreateDIChannels(string DevChanStr, LineGroupingType LineGrouping)
        {
            m_errorInfo.ErrorCode = 0;
            int devNum;
            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out devNum);
            if (m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }
            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = CreateIOController(devNum, IOTaskType.CompositeInput);
            }
            if (m_started)
            {
                m_errorInfo.ErrorCode = 10014;
            }
            if (m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }
            List<string> chans = new List<string>();
            List<string> split = new List<string>();
            // GroupCount is read once before the loop, so every channel created by this call
            // carries the same group number, which ConvertToPortArray later uses to pack lines
            // into one word.
            int groupNum = m_taskController.GroupCount;
            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref split, ref chans);
            if (m_errorInfo.ErrorCode == 0)
            {
                ChannelInfo di;
                string[] temp;
                foreach (string chan in chans)
                {
                    di = new ChannelInfo();
                    // A name with exactly one '/' (two parts, e.g. "a/b") becomes a single
                    // DiChannel; any other part count becomes a DiPort.
                    temp = chan.Split('/');
                    if (temp.Length == 2)
                    {
                        di.Type = GalsarenDaq.ResourceType.DiChannel;
                    }
                    else
                    {
                        di.Type = GalsarenDaq.ResourceType.DiPort;
                    }
                    di.DeviceID = devNum;
                    di.Channel = -1;
                    di.Mask = 0;
                    di.Valid = true;
                    // Digital values pass through unscaled.
                    di.Scale = 1;
                    di.Name = chan;
                    di.ExtendedDioInfo.BitGrouping = LineGrouping;
                    di.GroupNumber = groupNum;
                    di.ControllerRef = this.m_taskController;
                    m_errorInfo.ErrorCode = AddCompositeChannel(di);
                    if (m_taskController.ErrorCode != 0)
                    {
                        break;
                    }
                }
                // ActiveChannels is left unchanged by DI creation; only the AI, CI and TI paths
                // set it.
                if (m_errorInfo.ErrorCode == 0)
                {
                    this.m_taskController.ProcessChannels();
                }
            }
            
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Adds counter input channels, all with one measurement type; returns 0 or an error code,
        /// and rethrows any exception unchanged.
        /// </summary>
        public virtual int CreateCIChannels(string DevChanStr, CounterMeasurement CounterMeasurement)
        {
            try
            {
                m_errorInfo.ErrorCode = 0;
                int devNum;
                m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out devNum);
                if (m_errorInfo.ErrorCode != 0)
                {
                    return m_errorInfo.ErrorCode;
                }
                if (m_taskController == null)
                {
                    // A failed controller creation returns at once here, unlike the AI, DI and TI
                    // paths.
                    m_errorInfo.ErrorCode = CreateIOController(devNum, IOTaskType.CompositeInput);
                    if (m_errorInfo.ErrorCode != 0)
                    {
                        return m_errorInfo.ErrorCode;
                    }
                    // The 32-bit virtual counter size is set only when this call created the
                    // controller, so a controller first made by another channel kind keeps its own
                    // setting.
                    m_taskController.VirtualCounterSize = VirtualCounterSize.ThirtyTwoBits;
                }
                else
                {
                    // Every CI channel on the controller must share one measurement type: if any
                    // existing CI channel differs from the requested one, 10067 is set and nothing
                    // is added.
                    foreach (ChannelInfo info in m_taskController.ChannelInfoList)
                    {
                        if (info.Type == GalsarenDaq.ResourceType.CiChannel && info.ExtendedCiInfo.MeasurementType != CounterMeasurement)
                        {
                            m_errorInfo.ErrorCode = 10067;
                            break;
                        }
                    }
                }
                // The started check is skipped once 10067 is set, so the mismatch code is the one
                // reported.
                if (m_started && m_errorInfo.ErrorCode == 0)
                {
                    m_errorInfo.ErrorCode = 10014;
                }
                if (m_errorInfo.ErrorCode != 0)
                {
                    return m_errorInfo.ErrorCode;
                }
                List<string> chans = new List<string>();
                List<string> split = new List<string>();
                // As in the DI path, the group number is captured once for the whole batch.
                int groupNum = m_taskController.GroupCount;
                m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref split, ref chans);
                if (m_errorInfo.ErrorCode == 0)
                {
                    ChannelInfo ci;
                    foreach (string chan in chans)
                    {
                        ci = new ChannelInfo();
                        ci.Type = GalsarenDaq.ResourceType.CiChannel;
                        ci.DeviceID = devNum;
                        ci.Channel = -1;
                        ci.GroupNumber = groupNum;
                        ci.Valid = true;
                        ci.Name = chan;
                        ci.ControllerRef = m_taskController;
                        ci.ExtendedCiInfo.MeasurementType = CounterMeasurement;
                        m_errorInfo.ErrorCode = AddCompositeChannel(ci);
                        // Unlike the AI, DI and TI loops, this one stops on the translated task
                        // code rather than the controller's raw code.
                        if (m_errorInfo.ErrorCode != 0)
                        {
                            break;
                        }
                    }
                    if (m_errorInfo.ErrorCode == 0)
                    {
                        m_taskController.ProcessChannels();
                        m_channel.ActiveChannels = DevChanStr;
                    }
                }

                return m_errorInfo.ErrorCode;
            }
            catch (Exception)
            {
                // Any exception here is passed on to the caller.
                throw;
            }
        }

        /// <summary>
        /// Adds TI channels with no range or grouping arguments; when reading they are counted with
        /// the AI channels and land in the AI output arrays.
        /// </summary>
        public virtual int CreateTIChannels(string DevChanStr)
        {
            m_errorInfo.ErrorCode = 0;
            int devNum;
            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out devNum);
            if (m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }
            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = CreateIOController(devNum, IOTaskType.CompositeInput);
            }
            if (m_started)
            {
                m_errorInfo.ErrorCode = 10014;
            }
            if (m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }
            List<string> chans = new List<string>();
            List<string> split = new List<string>();
            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref split, ref chans);
            if (m_errorInfo.ErrorCode == 0)
            {
                ChannelInfo Ti;
                foreach (string chan in chans)
                {
                    Ti = new ChannelInfo();
                    Ti.Type = GalsarenDaq.ResourceType.TiChannel;
                    Ti.DeviceID = devNum;
                    Ti.Channel = -1;
                    Ti.Mask = 0;
                    Ti.Valid = true;
                    Ti.Name = chan;
                    Ti.ControllerRef = m_taskController;
                    m_errorInfo.ErrorCode = AddCompositeChannel(Ti);
                    if (m_taskController.ErrorCode != 0)
                    {
                        break;
                    }
                }
                if (m_errorInfo.ErrorCode == 0)
                {
                    this.m_taskController.ProcessChannels();
                    m_channel.ActiveChannels = DevChanStr;
                }
            }
            return m_errorInfo.ErrorCode;
        }


       /// <summary>
       /// Hands one channel to the controller and maps its resulting ErrorCode to a task error
       /// code, which is stored in m_errorInfo and returned.
       /// </summary>
       [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private int AddCompositeChannel(ChannelInfo channelInfo)
        {
            m_taskController.AddChannel(channelInfo);
            switch ((int)m_taskController.ErrorCode)
            {
                // Controller code 3002 maps to 10038 for a single DI line and to 10007 for every
                // other resource type.
                case 3002:
                    if (channelInfo.Type != GalsarenDaq.ResourceType.DiChannel)
                    {
                        m_errorInfo.ErrorCode = 10007;
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10038;
                    }
                    break;
                case 3006:
                    m_errorInfo.ErrorCode = 10002;
                    // For 3006 and 3007 the failing channel name is placed in StrErr[0] so the
                    // error can identify it.
                    m_errorInfo.ExtErrInfo.StrErr[0] = channelInfo.Name;
                    break;
                case 3007:
                    m_errorInfo.ErrorCode = 10025;
                    m_errorInfo.ExtErrInfo.StrErr[0] = channelInfo.Name;
                    break;
                default:
                    // Every other controller code, 0 included, goes through the common
                    // translation.
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                    break;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Rejects NoClock with 10125 before the base timing logic runs; every other clock source
        /// is passed through unchanged.
        /// </summary>
        public override int SetTiming(SampleMode SampMode, int SampPerChan, double SampClkRate, ClockSource SampClkSrc)
        {
            if (SampClkSrc == ClockSource.NoClock)
            {
                m_errorInfo.ErrorCode = 10125;
                return m_errorInfo.ErrorCode;
            }

            return base.SetTiming(SampMode, SampPerChan, SampClkRate, SampClkSrc);
        }

        /// <summary>
        /// Reads counters as uint values; it only forwards to the private uint overload of
        /// ReadNChanNSample.
        /// </summary>
        [CLSCompliant(false)]
        public int ReadNChanNSamp1D(int SamplesPerChannel, Double Timeout, out Double[] AIData, out int AIChanCount, out uint[] DIData,
                                out int DIChanCount, out uint[] CIData, out int CIChanCount,
                                out int SamplesPerChannelAcquired)
        {
            return ReadNChanNSample(SamplesPerChannel, Timeout, out AIData, out AIChanCount, out DIData, out DIChanCount,
                                out CIData, out CIChanCount, out SamplesPerChannelAcquired);
        }

        /// <summary>
        /// Same call with double counter data; the out type of CIData alone selects which private
        /// overload runs.
        /// </summary>
        [CLSCompliant(false)]
        public int ReadNChanNSamp1D(int SamplesPerChannel, Double Timeout, out Double[] AIData, out int AIChanCount, out uint[] DIData,
                                out int DIChanCount, out Double[] CIData, out int CIChanCount,
                                out int SamplesPerChannelAcquired)
        {
            return ReadNChanNSample(SamplesPerChannel, Timeout, out AIData, out AIChanCount, out DIData, out DIChanCount,
                                out CIData, out CIChanCount, out SamplesPerChannelAcquired);
        }

        /// <summary>
        /// Waveform read with uint counter data: performs the same read, then adds timing, channel
        /// names and DI port widths.
        /// </summary>
        [CLSCompliant(false)]
        public virtual int ReadNChanNSamp1DWfm(int SamplesPerChannel, double Timeout, out Decimal StartTime, out double Interval, out Double[] AIData,
                                out int AIChanCount, out string[] AIChanNames, out uint[] DIData,
                                out int DIChanCount, out int[] PortWidth, out uint[] CIData,
                                out int CIChanCount, out string[] CIChanNames,
                                out int SamplesPerChannelAcquired)
        {
            // Defaults are set first so that every out value is defined even when the read fails
            // early.
            StartTime = 0;
            Interval = 1;
            AIChanNames = null;
            CIChanNames = null;
            PortWidth = null;

            m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out AIData, out AIChanCount, out DIData,
                                out DIChanCount, out CIData, out CIChanCount, out SamplesPerChannelAcquired);

            // Names and timing are filled only if the read allocated at least one data array, so
            // an early failure leaves names null, StartTime 0 and Interval 1.
            if (AIData != null || DIData != null || CIData != null)
            {
                string[] AI_Names = GetChanNames(GalsarenDaq.ResourceType.AiChannel);
                CIChanNames = GetChanNames(GalsarenDaq.ResourceType.CiChannel);
                string[] TI_Names = GetChanNames(GalsarenDaq.ResourceType.TiChannel);
                // AIChanNames lists the AI names followed by the TI names, because AIData carries
                // both kinds of channel.
                AIChanNames = new string[AI_Names.Length + TI_Names.Length];

                int index = 0;
                for (int i = 0; i < AI_Names.Length; i++)
                {
                    AIChanNames[index++] = AI_Names[i];
                }
                for (int i = 0; i < TI_Names.Length; i++)
                {
                    AIChanNames[index++] = TI_Names[i];
                }

                // m_firstSampleTime is set by the first block read, or from SampleScanTime when
                // nothing was read.
                StartTime = m_firstSampleTime;

                if (m_clkSrc != ClockSource.NoClock)
                {
                    // Interval is the sample period in seconds, e.g. a 1000 Hz rate gives 0.001;
                    // without a clock there is no fixed period and 0 is reported.
                    Interval = 1 / m_sampleRate;
                }
                else
                {
                    Interval = 0;
                }
            }

            // PortWidth is built whenever a controller exists, even after a failed read; it has
            // DiChannelCount entries and receives one groupBitCount per group in group order.
            if (m_taskController != null)
            {
                PortWidth = new int[m_taskController.DiChannelCount];
                for (int i = 0; i < m_taskController.GroupInfoList.Count; i++)
                {                    
                    PortWidth[i] = m_taskController.GroupInfoList[i].groupBitCount;
                }
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Waveform read with double counter data; apart from the CIData type it follows the uint
        /// version step for step.
        /// </summary>
        [CLSCompliant(false)]
        public virtual int ReadNChanNSamp1DWfm(int SamplesPerChannel, double Timeout, out Decimal StartTime, out double Interval, out Double[] AIData,
                                out int AIChanCount, out string[] AIChanNames, out uint[] DIData,
                                out int DIChanCount, out int[] PortWidth, out Double[] CIData,
                                out int CIChanCount, out string[] CIChanNames,
                                out int SamplesPerChannelAcquired)
        {
            StartTime = 0;
            Interval = 1;
            AIChanNames = null;
            CIChanNames = null;
            PortWidth = null;


            // All validation and data movement happen in the double-counter ReadNChanNSample; this
            // method only decorates its result.
            m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out AIData, out AIChanCount, out DIData,
                                                         out DIChanCount, out CIData, out CIChanCount, out SamplesPerChannelAcquired);

            if (AIData != null || DIData != null || CIData != null)
            {
                string[] AI_Names = GetChanNames(GalsarenDaq.ResourceType.AiChannel);
                CIChanNames = GetChanNames(GalsarenDaq.ResourceType.CiChannel);
                string[] TI_Names = GetChanNames(GalsarenDaq.ResourceType.TiChannel);
                AIChanNames = new string[AI_Names.Length + TI_Names.Length];


                int index = 0;
                for (int i = 0; i < AI_Names.Length; i++)
                {
                    AIChanNames[index++] = AI_Names[i];
                }
                for (int i = 0; i < TI_Names.Length; i++)
                {
                    AIChanNames[index++] = TI_Names[i];
                }

                StartTime = m_firstSampleTime;

                if (m_clkSrc != ClockSource.NoClock)
                {
                    Interval = 1/ m_sampleRate;
                }
                else
                {
                    Interval = 0;
                }
            }
            // Port widths come from the group list, so they describe the DI words as packed by
            // ConvertToPortArray.
            if (m_taskController != null)
            {
                PortWidth = new int[m_taskController.DiChannelCount];
                for (int i = 0; i < m_taskController.GroupInfoList.Count; i++)
                {
                    PortWidth[i] = m_taskController.GroupInfoList[i].groupBitCount;
                }
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reads SamplesPerChannel scans (or a derived count) of every channel kind, polling the
        /// controller in blocks until the count, the timeout or a stop ends it; counter values are
        /// cast to uint. Returns the task code and the samples per channel actually copied.
        /// </summary>
        private int ReadNChanNSample(int SamplesPerChannel, Double Timeout, out Double[] AIData, out int AIChanCount, out uint[] DIData,
                                out int DIChanCount, out uint[] CIData, out int CIChanCount,
                                out int SamplesPerChannelAcquired)
        {
            bool StartReadOutOfDateRange = false;
            double[,] AIScanBlock;
            double[,] DIScanBlock;
            double[,] CIScanBlock;
            double[] DiData = null;
            uint[] IntDiData = null;
            uint availableSamples = 0;
            int SamplesPerChannelToRead = 0;
            int cnt = 0;
            int tempScanBlockSize = 0;
            bool TimeoutOccurred = false;
            int elapsedTime = 0;
            Int64 curTickCnt, startTickCnt;
            bool FirstScanReadDone = false;

            // Outputs are cleared before any check, so every early return leaves null arrays and
            // zero counts.
            AIData = null;
            DIData = null;
            CIData = null;
            AIChanCount = 0;
            DIChanCount = 0;
            CIChanCount = 0;
            SamplesPerChannelAcquired = 0;

            m_errorInfo.ErrorCode = 0;

            // 10031 when no controller or no channel exists, since there is nothing to read.
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // Each DI group is returned as one uint, so any group wider than 32 bits is refused
            // with 10037 before reading.
            m_taskController.UseBitValue = false;
            for (int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                if (m_taskController.GroupInfoList[i].groupPortWidth > 32)
                {
                    m_errorInfo.ErrorCode = 10037;
                    return m_errorInfo.ErrorCode;
                }
            }
                        

            // SamplesPerChannel below -1 gives 10027; 0 or more is taken as given; -1 means one
            // sample without a clock, otherwise the configured m_samplePerChannel.
            if (SamplesPerChannel < -1)
            {
                m_errorInfo.ErrorCode = 10027;
                return m_errorInfo.ErrorCode;
            }
            else if (SamplesPerChannel >= 0)
            {
                SamplesPerChannelToRead = SamplesPerChannel;
            }
            else
            {
                if (m_clkSrc == ClockSource.NoClock)
                {
                    SamplesPerChannelToRead = 1;
                }
                else
                {
                    SamplesPerChannelToRead = m_samplePerChannel;
                }
            }

            // Timeout is in seconds, from -1 to MAX_TIMEOUT: -1 never expires (only the Timeout >
            // 0 branch measures time), and 0 takes only what is available on the first pass.
            if (Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            /* Start or exit if task not started and no data avail */
            if (this.Read.AutoStart)
            {
                // With AutoStart the task is started here; on failure the code AutoStart left in
                // m_errorInfo is returned, not the status value.
                if (!m_started)
                {
                    int status = AutoStart();
                    if (status != 0)
                    {
                        return m_errorInfo.ErrorCode;
                    }
                }
            }
            else if ((!m_started) && (this.Read.AvailableSamplePerChannel == 0))
            {
                // Without AutoStart a task that is not started can still be read while data is
                // buffered; only an empty buffer gives 10130.
                return m_errorInfo.ErrorCode = 10130;
            }

            AIScanBlock = null;
            DIScanBlock = null;
            CIScanBlock = null;

            // The raw/scaled choice from the AI read settings is applied to the whole controller
            // before any block is fetched.
            if (this.Read.AI.RawData)
            {
                m_taskController.DataFormat = DataFormat.Raw;
            }
            else
            {
                m_taskController.DataFormat = DataFormat.Scaled;
            }

            DateTime StartTime = DateTime.Now;
            // The start time is kept as DateTime ticks, later compared in milliseconds for the
            // timeout.
            startTickCnt = StartTime.Ticks;

            if (m_sampleMode == SampleMode.FiniteSamples)
            {
                // Finite mode clamps the request to the scans not yet read, e.g. 1000 scans with
                // 900 read and 200 requested gives 100; when all are read the call returns 10004.
                if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
                {
                    if (((m_taskController.NumberOfScans) - m_taskController.CurrentReadPosition) < SamplesPerChannelToRead)
                        SamplesPerChannelToRead = (m_taskController.NumberOfScans) - m_taskController.CurrentReadPosition;
                }
                else
                {
                    m_errorInfo.ErrorCode = 10004;
                    return m_errorInfo.ErrorCode;
                }
            }

            tempScanBlockSize = SamplesPerChannelToRead;

            // Continuous mode caps one block at TotalCount / (2 * channel count), e.g. TotalCount
            // 8000 with 4 channels gives blocks of at most 1000, so a request of 5000 is copied in
            // several blocks.
            if ((m_sampleMode == SampleMode.ContinuousSamples) && (SamplesPerChannelToRead > (m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count))))
                tempScanBlockSize = m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count);

            if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
            {
                // Outputs are sized for the whole request while scan blocks hold one block; AI and
                // TI channels share the AI arrays.
                AIData = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount) * SamplesPerChannelToRead];
                AIScanBlock = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount), tempScanBlockSize];
                AIChanCount = m_taskController.AiChannelCount + m_taskController.TiChannelCount;
            }
            if (m_taskController.DiChannelCount > 0)
            {
                // DIData holds one packed word per group per sample, while DIScanBlock keeps one
                // row per digital channel and DiData holds one sample of those channels for
                // packing.
                DIData = new uint[m_taskController.GroupInfoList.Count * SamplesPerChannelToRead];
                DIScanBlock = new double[m_taskController.DiChannelCount, tempScanBlockSize];
                DiData = new double[m_taskController.DiChannelCount];
                DIChanCount = m_taskController.GroupInfoList.Count;
            }
            if (m_taskController.CiChannelCount > 0)
            {
                CIData = new uint[m_taskController.CiChannelCount * SamplesPerChannelToRead];
                CIScanBlock = new double[m_taskController.CiChannelCount, tempScanBlockSize];
                CIChanCount = m_taskController.CiChannelCount;
            }


            do
            {
                // Status is refreshed on each pass so available samples, errors and the running
                // state are current.
                m_taskController.UpdateStatus();

                availableSamples = this.Read.AvailableSamplePerChannel;
            
                if (m_taskController.ErrorCode != 0)
                {
                    // Controller code 28 becomes -10002 and the loop goes on with whatever data is
                    // available; any other controller error is translated and ends the loop.
                    if ((int)m_taskController.ErrorCode == 28)
                    {
                        m_errorInfo.ErrorCode = -10002;
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }
                }

                // Reading all available data (-1 in continuous mode, or finite mode with
                // ReadAllAvailableData), or a first pass under -10002 with fewer samples than
                // requested, resizes the request to the available count and reallocates the
                // outputs; scan blocks only ever grow.
                if (((SamplesPerChannel == -1) && ((m_sampleMode == SampleMode.ContinuousSamples) || (m_sampleMode == SampleMode.FiniteSamples &&
                    (this.Read.ReadAllAvailableData))))
                    || (m_errorInfo.ErrorCode == -10002 && cnt == 0 && (availableSamples < (SamplesPerChannelToRead - cnt))))
                {
                    SamplesPerChannelToRead = (int)availableSamples;
                    tempScanBlockSize = SamplesPerChannelToRead;
                    if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                    {
                        AIData = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount) * SamplesPerChannelToRead];
                        if (AIScanBlock.GetLength(1) < tempScanBlockSize)
                        {
                            AIScanBlock = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount), tempScanBlockSize];
                        }
                    }
                    if (m_taskController.DiChannelCount > 0)
                    {
                        DIData = new uint[m_taskController.GroupInfoList.Count * SamplesPerChannelToRead];
                        if (DIScanBlock.GetLength(1) < tempScanBlockSize)
                        {
                            DIScanBlock = new double[m_taskController.DiChannelCount, tempScanBlockSize];
                        }
                    }
                    if (m_taskController.CiChannelCount > 0)
                    {
                        CIData = new uint[m_taskController.CiChannelCount * SamplesPerChannelToRead];
                        if (CIScanBlock.GetLength(1) < tempScanBlockSize)
                        {
                            CIScanBlock = new double[m_taskController.CiChannelCount, tempScanBlockSize];
                        }
                    }
                }
                else if (availableSamples > (SamplesPerChannelToRead - cnt) || m_errorInfo.ErrorCode == -10002)
                {
                    availableSamples = Math.Min(availableSamples, (uint)(SamplesPerChannelToRead - cnt));
                    tempScanBlockSize = (int)availableSamples;

                    if (AIScanBlock != null && AIScanBlock.GetLength(1) < tempScanBlockSize)
                    {
                        AIScanBlock = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount), tempScanBlockSize];
                    }
                    if (DIScanBlock != null && DIScanBlock.GetLength(1) < tempScanBlockSize)
                    {
                        DIScanBlock = new double[m_taskController.DiChannelCount, tempScanBlockSize];
                    }
                    if (CIScanBlock != null && CIScanBlock.GetLength(1) < tempScanBlockSize)
                    {
                        CIScanBlock = new double[m_taskController.CiChannelCount, tempScanBlockSize];
                    }
                }

                // With Timeout 0 and a mismatch, the outputs are reallocated to the samples
                // available now and the timeout flag is set, so this pass is the last and the call
                // ends with 10003.
                if (Timeout == 0 && SamplesPerChannelToRead != availableSamples)
                {
                    if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                    {
                        AIData = new double[((m_taskController.AiChannelCount + m_taskController.TiChannelCount) * availableSamples)];
                    }
                    if (m_taskController.DiChannelCount > 0)
                    {
                        DIData = new uint[m_taskController.GroupInfoList.Count * availableSamples];
                    }
                    if (m_taskController.CiChannelCount > 0)
                    {
                        CIData = new uint[m_taskController.CiChannelCount * availableSamples];
                    }
                    SamplesPerChannelToRead = (int)availableSamples;
                    if (tempScanBlockSize > availableSamples)
                        tempScanBlockSize = (int)availableSamples;
                    TimeoutOccurred = true;
                }
            

                // A block is fetched only when a full block is available; otherwise this pass just
                // waits.
                if (availableSamples >= tempScanBlockSize)
                {
                    if (!FirstScanReadDone)
                    {
                        // Only the first block fetch also records the time of the first sample in
                        // m_firstSampleTime.
                        m_taskController.GetNextScanBlock(AIScanBlock, DIScanBlock, CIScanBlock, tempScanBlockSize, ref StartReadOutOfDateRange, ref m_firstSampleTime);
                        FirstScanReadDone = true;
                    }
                    else
                    {
                        m_taskController.GetNextScanBlock(AIScanBlock, DIScanBlock, CIScanBlock, tempScanBlockSize, ref StartReadOutOfDateRange);
                    }
            

                    // Each sample is written channel after channel: index = sample + cnt + channel
                    // * SamplesPerChannelToRead, e.g. with 100 samples per channel, channel 1
                    // sample 5 lands at 105.
                    for (int i = 0; i < tempScanBlockSize; i++)
                    {
                        if (m_taskController.DiChannelCount > 0)
                        {
                            for (int j = 0; j < m_taskController.DiChannelCount; j++)
                            {
                                DiData[j] = DIScanBlock[j, i];
                            }

                            // The digital channels of one sample are packed into one word per
                            // group before they are copied into DIData.
                            IntDiData = ConvertToPortArray(DiData);   
                        }

                        for (int j = 0; j < (m_taskController.AiChannelCount + m_taskController.TiChannelCount); j++)
                        {
                            AIData[i + cnt + (j * SamplesPerChannelToRead)] = AIScanBlock[j, i];
                        }

                        for (int j = 0; j < (m_taskController.GroupInfoList.Count); j++)
                        {
                            DIData[i + cnt + (j * SamplesPerChannelToRead)] = IntDiData[j];
                        }

                        for (int j = 0; j < m_taskController.CiChannelCount; j++)
                        {
                            CIData[i + cnt + (j * SamplesPerChannelToRead)] = (uint)CIScanBlock[j, i];
                        }
                    }

                    // cnt counts samples per channel copied so far and is the write offset for the
                    // next block.
                    cnt += tempScanBlockSize;

                    // If the fetch reports the read start as out of range and overwriting is off,
                    // 10017 is set, the arrays are passed through ShiftData with the count read so
                    // far, and the loop ends.
                    if (StartReadOutOfDateRange && !(Read.OverWrite))
                    {
                        m_errorInfo.ErrorCode = 10017;
                        if (cnt < SamplesPerChannelToRead)
                        {
                            if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                            {
                                AIData = ShiftData(AIData, (m_taskController.AiChannelCount + m_taskController.TiChannelCount), cnt);
                            }
                            if (m_taskController.DiChannelCount > 0)
                            {
                                DIData = ShiftData(DIData, (m_taskController.GroupInfoList.Count), cnt);
                            }
                            if (m_taskController.CiChannelCount > 0)
                            {
                                CIData = ShiftData(CIData, (m_taskController.CiChannelCount), cnt);
                            }
                        }
                        break;
                    }
                }

                if (Timeout > 0)
                {
                    curTickCnt = DateTime.Now.Ticks;
                    // DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds, compared
                    // with Timeout in seconds, e.g. Timeout 2.5 expires after 2500 ms.
                    elapsedTime = (int)((curTickCnt - startTickCnt) / 10000);
                    if (elapsedTime >= (Timeout * 1000))
                    {
                        TimeoutOccurred = true;
                        // On timeout the arrays go through ShiftData only if fewer samples than
                        // requested were copied; the flag ends the loop.
                        if (cnt < SamplesPerChannelToRead)
                        {
                            if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                            {
                                AIData = ShiftData(AIData, (m_taskController.AiChannelCount + m_taskController.TiChannelCount), cnt);
                            }
                            if (m_taskController.DiChannelCount > 0)
                            {
                                DIData = ShiftData(DIData, (m_taskController.GroupInfoList.Count), cnt);
                            }
                            if (m_taskController.CiChannelCount > 0)
                            {
                                CIData = ShiftData(CIData, (m_taskController.CiChannelCount), cnt);
                            }
                        }
                    }
                }
                // check to see if paused or stopped, exit loop
                if (m_taskController.Status != Status.Running && availableSamples == 0)
                {
                    if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                    {
                        AIData = ShiftData(AIData, (m_taskController.AiChannelCount + m_taskController.TiChannelCount), cnt);
                    }
                    if (m_taskController.DiChannelCount > 0)
                    {
                        DIData = ShiftData(DIData, (m_taskController.GroupInfoList.Count), cnt);
                    }
                    if (m_taskController.CiChannelCount > 0)
                    {
                        CIData = ShiftData(CIData, (m_taskController.CiChannelCount), cnt);
                    }
                    break;
                }
                // A 1 ms sleep between polls keeps the wait loop from spinning on the CPU.
                Thread.Sleep(1);
            } while ((cnt < SamplesPerChannelToRead) && (!TimeoutOccurred));

            // cnt is the samples per channel actually copied, which can be below the request after
            // a timeout, a stop or an out-of-range start.
            SamplesPerChannelAcquired = cnt;
            if (cnt == 0)
            {
                // When nothing was copied, the first sample time falls back to the controller's
                // scan time so the waveform StartTime still has a value.
                m_firstSampleTime = m_taskController.SampleScanTime;
            }

            // A timeout overrides any earlier code, including -10002 and 10017.
            if (TimeoutOccurred) m_errorInfo.ErrorCode = 10003;

            // A finite task that was started by a read is stopped once all of its scans have been
            // read.
            if (m_startedFromRead)
            {
                if (m_sampleMode == SampleMode.FiniteSamples)
                {
                    if (m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
                    {
                        Stop();
                    }
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Counterpart of the uint read in which CI values stay double instead of being cast to
        /// uint; validation, block sizing, polling and the channel-after-channel layout are the
        /// same.
        /// </summary>
        private int ReadNChanNSample(int SamplesPerChannel, Double Timeout, out Double[] AIData, out int AIChanCount, out uint[] DIData,
                                out int DIChanCount, out Double[] CIData, out int CIChanCount,
                                out int SamplesPerChannelAcquired)
        {
            bool StartReadOutOfDateRange = false;
            double[,] AIScanBlock;
            double[,] DIScanBlock;
            double[,] CIScanBlock;
            double[] DiData = null;
            uint[] IntDiData = null;
            uint availableSamples = 0;
            int SamplesPerChannelToRead = 0;
            int cnt = 0;
            int tempScanBlockSize = 0;
            bool TimeoutOccurred = false;
            int elapsedTime = 0;
            Int64 curTickCnt, startTickCnt;
            bool FirstScanReadDone = false;

            AIData = null;
            DIData = null;
            CIData = null;
            AIChanCount = 0;
            DIChanCount = 0;
            CIChanCount = 0;
            SamplesPerChannelAcquired = 0;

            m_errorInfo.ErrorCode = 0;

            // Same precondition: a controller with at least one channel, otherwise 10031.
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            m_taskController.UseBitValue = false;
            // The 32-bit group limit applies here too, because DI words are still uint.
            for (int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                if (m_taskController.GroupInfoList[i].groupPortWidth > 32)
                {
                    m_errorInfo.ErrorCode = 10037;
                    return m_errorInfo.ErrorCode;
                }
            }


            // -1 selects the default count, every negative value below it is refused.
            if (SamplesPerChannel < -1)
            {
                m_errorInfo.ErrorCode = 10027;
                return m_errorInfo.ErrorCode;
            }
            else if (SamplesPerChannel >= 0)
            {
                SamplesPerChannelToRead = SamplesPerChannel;
            }
            else
            {
                if (m_clkSrc == ClockSource.NoClock)
                {
                    SamplesPerChannelToRead = 1;
                }
                else
                {
                    SamplesPerChannelToRead = m_samplePerChannel;
                }
            }

            // Timeout range -1 to MAX_TIMEOUT, in seconds, as in the uint version.
            if (Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            /* Start or exit if task not started and no data avail */
            if (this.Read.AutoStart)
            {
                // AutoStart starts the task on first read; a failure returns the code stored by
                // AutoStart.
                if (!m_started)
                {
                    int status = AutoStart();
                    if (status != 0)
                    {
                        return m_errorInfo.ErrorCode;
                    }
                }
            }
            else if ((!m_started) && (this.Read.AvailableSamplePerChannel == 0))
            {
                // An idle task with an empty buffer has nothing to return, hence 10130.
                return m_errorInfo.ErrorCode = 10130;
            }

            AIScanBlock = null;
            DIScanBlock = null;
            CIScanBlock = null;

            // Raw or scaled format is chosen per call from the AI read settings.
            if (this.Read.AI.RawData)
            {
                m_taskController.DataFormat = DataFormat.Raw;
            }
            else
            {
                m_taskController.DataFormat = DataFormat.Scaled;
            }

            DateTime StartTime = DateTime.Now;
            startTickCnt = StartTime.Ticks;

            if (m_sampleMode == SampleMode.FiniteSamples)
            {
                // Finite reads never ask for more scans than remain; a fully read task returns
                // 10004.
                if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
                {
                    if (((m_taskController.NumberOfScans) - m_taskController.CurrentReadPosition) < SamplesPerChannelToRead)
                        SamplesPerChannelToRead = (m_taskController.NumberOfScans) - m_taskController.CurrentReadPosition;
                }
                else
                {
                    m_errorInfo.ErrorCode = 10004;
                    return m_errorInfo.ErrorCode;
                }
            }

            tempScanBlockSize = SamplesPerChannelToRead;

            // The continuous block cap depends on the total channel count of all kinds, not on the
            // CI count alone.
            if ((m_sampleMode == SampleMode.ContinuousSamples) && (SamplesPerChannelToRead > (m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count))))
                tempScanBlockSize = m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count);

            if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
            {
                AIData = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount) * SamplesPerChannelToRead];
                AIScanBlock = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount), tempScanBlockSize];
                AIChanCount = m_taskController.AiChannelCount + m_taskController.TiChannelCount;
            }
            if (m_taskController.DiChannelCount > 0)
            {
                DIData = new uint[m_taskController.GroupInfoList.Count * SamplesPerChannelToRead];
                DIScanBlock = new double[m_taskController.DiChannelCount, tempScanBlockSize];
                DiData = new double[m_taskController.DiChannelCount];
                DIChanCount = m_taskController.GroupInfoList.Count;
            }
            if (m_taskController.CiChannelCount > 0)
            {
                // Counter output and its scan block are both double here, so no conversion is
                // needed when copying.
                CIData = new double[m_taskController.CiChannelCount * SamplesPerChannelToRead];
                CIScanBlock = new double[m_taskController.CiChannelCount, tempScanBlockSize];
                CIChanCount = m_taskController.CiChannelCount;
            }



            do
            {
                m_taskController.UpdateStatus();

                availableSamples = this.Read.AvailableSamplePerChannel;

                // Code 28 is carried on as -10002, and any other controller error stops the read.
                if (m_taskController.ErrorCode != 0)
                {
                    if ((int)m_taskController.ErrorCode == 28)
                    {
                        m_errorInfo.ErrorCode = -10002;
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }
                }

                // Same resize rule as the uint read: the request follows the available count when
                // all available data is wanted, or on a short first pass under -10002.
                if (((SamplesPerChannel == -1) && ((m_sampleMode == SampleMode.ContinuousSamples) || (m_sampleMode == SampleMode.FiniteSamples &&
                    (this.Read.ReadAllAvailableData))))
                    || (m_errorInfo.ErrorCode == -10002 && cnt == 0 && (availableSamples < (SamplesPerChannelToRead - cnt))))
                {
                    SamplesPerChannelToRead = (int)availableSamples;
                    tempScanBlockSize = SamplesPerChannelToRead;
                    if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                    {
                        AIData = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount) * SamplesPerChannelToRead];
                        if (AIScanBlock.GetLength(1) < tempScanBlockSize)
                        {
                            AIScanBlock = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount), tempScanBlockSize];
                        }
                    }
                    if (m_taskController.DiChannelCount > 0)
                    {
                        DIData = new uint[m_taskController.GroupInfoList.Count * SamplesPerChannelToRead];
                        if (DIScanBlock.GetLength(1) < tempScanBlockSize)
                        {
                            DIScanBlock = new double[m_taskController.DiChannelCount, tempScanBlockSize];
                        }
                    }
                    if (m_taskController.CiChannelCount > 0)
                    {
                        CIData = new double[m_taskController.CiChannelCount * SamplesPerChannelToRead];
                        if (CIScanBlock.GetLength(1) < tempScanBlockSize)
                        {
                            CIScanBlock = new double[m_taskController.CiChannelCount, tempScanBlockSize];
                        }
                    }
                }
                else if (availableSamples > (SamplesPerChannelToRead - cnt) || m_errorInfo.ErrorCode == -10002)
                {
                    // The block never exceeds what is still missing from the request.
                    availableSamples = Math.Min(availableSamples, (uint)(SamplesPerChannelToRead - cnt));
                    tempScanBlockSize = (int)availableSamples;

                    if (AIScanBlock != null && AIScanBlock.GetLength(1) < tempScanBlockSize)
                    {
                        AIScanBlock = new double[(m_taskController.AiChannelCount + m_taskController.TiChannelCount), tempScanBlockSize];
                    }
                    if (DIScanBlock != null && DIScanBlock.GetLength(1) < tempScanBlockSize)
                    {
                        DIScanBlock = new double[m_taskController.DiChannelCount, tempScanBlockSize];
                    }
                    if (CIScanBlock != null && CIScanBlock.GetLength(1) < tempScanBlockSize)
                    {
                        CIScanBlock = new double[m_taskController.CiChannelCount, tempScanBlockSize];
                    }
                }

                // A zero timeout shrinks the request to the data present now and ends the call
                // after this pass with 10003.
                if (Timeout == 0 && SamplesPerChannelToRead != availableSamples)
                {
                    if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                    {
                        AIData = new double[((m_taskController.AiChannelCount + m_taskController.TiChannelCount) * availableSamples)];
                    }
                    if (m_taskController.DiChannelCount > 0)
                    {
                        DIData = new uint[m_taskController.GroupInfoList.Count * availableSamples];
                    }
                    if (m_taskController.CiChannelCount > 0)
                    {
                        CIData = new double[m_taskController.CiChannelCount * availableSamples];
                    }
                    SamplesPerChannelToRead = (int)availableSamples;
                    if (tempScanBlockSize > availableSamples)
                        tempScanBlockSize = (int)availableSamples;
                    TimeoutOccurred = true;
                }


                // No partial blocks are fetched; the loop waits until the full block size is
                // available.
                if (availableSamples >= tempScanBlockSize)
                {
                    if (!FirstScanReadDone)
                    {
                        // The first fetch records the first sample time that the waveform read
                        // reports as StartTime.
                        m_taskController.GetNextScanBlock(AIScanBlock, DIScanBlock, CIScanBlock, tempScanBlockSize, ref StartReadOutOfDateRange, ref m_firstSampleTime);
                        FirstScanReadDone = true;
                    }
                    else
                    {
                        m_taskController.GetNextScanBlock(AIScanBlock, DIScanBlock, CIScanBlock, tempScanBlockSize, ref StartReadOutOfDateRange);
                    }


                    for (int i = 0; i < tempScanBlockSize; i++)
                    {
                        if (m_taskController.DiChannelCount > 0)
                        {
                            for (int j = 0; j < m_taskController.DiChannelCount; j++)
                            {
                                DiData[j] = DIScanBlock[j, i];
                            }

                            IntDiData = ConvertToPortArray(DiData);
                        }

                        for (int j = 0; j < (m_taskController.AiChannelCount + m_taskController.TiChannelCount); j++)
                        {
                            AIData[i + cnt + (j * SamplesPerChannelToRead)] = AIScanBlock[j, i];
                        }

                        for (int j = 0; j < (m_taskController.GroupInfoList.Count); j++)
                        {
                            DIData[i + cnt + (j * SamplesPerChannelToRead)] = IntDiData[j];
                        }

                        for (int j = 0; j < m_taskController.CiChannelCount; j++)
                        {
                            // Counter values are copied unchanged, keeping any fractional part
                            // that the uint overload would drop.
                            CIData[i + cnt + (j * SamplesPerChannelToRead)] = CIScanBlock[j, i];
                        }
                    }

                    cnt += tempScanBlockSize;

                    // Out-of-range start without overwrite: 10017, arrays passed through ShiftData
                    // with the count so far, loop ends.
                    if (StartReadOutOfDateRange && !(Read.OverWrite))
                    {
                        m_errorInfo.ErrorCode = 10017;
                        if (cnt < SamplesPerChannelToRead)
                        {
                            if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                            {
                                AIData = ShiftData(AIData, (m_taskController.AiChannelCount + m_taskController.TiChannelCount), cnt);
                            }
                            if (m_taskController.DiChannelCount > 0)
                            {
                                DIData = ShiftData(DIData, (m_taskController.GroupInfoList.Count), cnt);
                            }
                            if (m_taskController.CiChannelCount > 0)
                            {
                                CIData = ShiftData(CIData, (m_taskController.CiChannelCount), cnt);
                            }
                        }
                        break;
                    }
                }

                if (Timeout > 0)
                {
                    curTickCnt = DateTime.Now.Ticks;
                    // Elapsed milliseconds from DateTime ticks, checked against Timeout * 1000.
                    elapsedTime = (int)((curTickCnt - startTickCnt) / 10000);
                    if (elapsedTime >= (Timeout * 1000))
                    {
                        TimeoutOccurred = true;
                        if (cnt < SamplesPerChannelToRead)
                        {
                            if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                            {
                                AIData = ShiftData(AIData, (m_taskController.AiChannelCount + m_taskController.TiChannelCount), cnt);
                            }
                            if (m_taskController.DiChannelCount > 0)
                            {
                                DIData = ShiftData(DIData, (m_taskController.GroupInfoList.Count), cnt);
                            }
                            if (m_taskController.CiChannelCount > 0)
                            {
                                CIData = ShiftData(CIData, (m_taskController.CiChannelCount), cnt);
                            }
                        }
                    }
                }
                // check to see if paused or stopped, exit loop
                if (m_taskController.Status != Status.Running && availableSamples == 0)
                {
                    if ((m_taskController.AiChannelCount + m_taskController.TiChannelCount) > 0)
                    {
                        AIData = ShiftData(AIData, (m_taskController.AiChannelCount + m_taskController.TiChannelCount), cnt);
                    }
                    if (m_taskController.DiChannelCount > 0)
                    {
                        DIData = ShiftData(DIData, (m_taskController.GroupInfoList.Count), cnt);
                    }
                    if (m_taskController.CiChannelCount > 0)
                    {
                        CIData = ShiftData(CIData, (m_taskController.CiChannelCount), cnt);
                    }
                    break;
                }
                Thread.Sleep(1);
            } while ((cnt < SamplesPerChannelToRead) && (!TimeoutOccurred));

            // Reports the copied count; the timeout code overrides other codes and a finite
            // read-started task is stopped once exhausted.
            SamplesPerChannelAcquired = cnt;
            if (cnt == 0)
            {
                m_firstSampleTime = m_taskController.SampleScanTime;
            }

            if (TimeoutOccurred) m_errorInfo.ErrorCode = 10003;

            if (m_startedFromRead)
            {
                if (m_sampleMode == SampleMode.FiniteSamples)
                {
                    if (m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
                    {
                        Stop();
                    }
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Packs one sample of the digital channels into one uint per group; Data holds the digital
        /// values in the order of the digital channels in ChannelInfoList.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal uint[] ConvertToPortArray(double[] Data)
        {
            uint tempData = 0;
            List<uint> result = new List<uint>();
            int indx = 0;
            // Only DI lines and ports take part; indx counts digital channels, so Data is indexed
            // separately from the full channel list.
            for (int i = 0; i < m_taskController.ChannelInfoList.Count; i++)
            {
                if (m_taskController.ChannelInfoList[i].Type == GalsarenDaq.ResourceType.DiChannel || m_taskController.ChannelInfoList[i].Type == GalsarenDaq.ResourceType.DiPort)
                {
                    // Digital channels of either line grouping are packed here, as the read
                    // returns one word per group.
                    // The line value is shifted to its bit position within the group word: a
                    // line's state (0 or 1) goes to its bit through its mask, and its port to the
                    // port's ShiftIndex. Lines of one group accumulate into tempData until the
                    // group changes or the last digital line is reached.
                    tempData |= Convert.ToUInt32(Data[indx]) * (m_taskController.ChannelInfoList[i].Type == GalsarenDaq.ResourceType.DiChannel ? (uint)m_taskController.ChannelInfoList[i].Mask : 1u) << m_taskController.ChannelInfoList[i].ExtendedDioInfo.ShiftIndex;
                    // A group word is closed at the last digital channel or when the next digital
                    // channel has another group number (-1 when none follows), e.g. three lines of
                    // one group with masks 1, 2, 4, values 1, 0, 1 and ShiftIndex 0 give 5.
                    if (indx == m_taskController.DiChannelCount - 1 || m_taskController.ChannelInfoList[i].GroupNumber != GetNextDigitalChanGroupNum(i + 1))
                    {
                        result.Add(tempData);
                        tempData = 0;
                    }
                    indx++;
                }
            }
            // The result has one entry per run of digital channels sharing a group number.
            return result.ToArray();
        }

        /// <summary>
        /// Returns the group number of the first DI line or port at or after index chan in
        /// ChannelInfoList, or -1 when none remains.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal int GetNextDigitalChanGroupNum(int chan)
        {
            for (int i = chan; i < m_taskController.ChannelInfoList.Count; i++)
            {
                if (m_taskController.ChannelInfoList[i].Type == GalsarenDaq.ResourceType.DiChannel || m_taskController.ChannelInfoList[i].Type == GalsarenDaq.ResourceType.DiPort)
                {
                    return m_taskController.ChannelInfoList[i].GroupNumber;
                }
            }
            return -1;
        }
    }
}
