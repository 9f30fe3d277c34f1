using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvbeTix
{
    /// <summary>
    /// This class provides for the configuration and I/O operations of the hardware device for digital input.
    /// The method calling sequence of digital input is as follows:
    /// 1. Constructor
    /// 2. CreateChannels (Create Channels)
    /// 3. ConfigClock (If the device has an internal clock)
    /// 4. ConfigTrigger   
    /// 5. Start
    /// 6. Stop   
    /// 7. Dispose (This is explicit resouce released, Another is Deconstructor which is implicit released by .net CLR)
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DITask : IOTask
    {
        /// <summary>
        /// The constructor starts and sets all of the default values for the DITask object.
        /// </summary>
        public DITask()
            : base()
        {
            m_taskType = IOTaskType.DigitalInput;
            // Set All Default Values
            SetDefaultValues();
        }

        /// <summary>
        /// Releases the UL resource and memory associated with the DITask object.
        /// </summary>
        ~DITask()
        {
            // The finalizer disposes the controller too, so a task that is never disposed still
            // releases it. It is set to null so that disposal is not repeated.
            if (m_taskController != null)
            {
                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        /// <summary>
        /// This function Sets all the default values every time when a instance is created.
        /// </summary>
        protected void SetDefaultValues()
        {
        }

        /// <summary>
        /// This function creates input channels to the DITask object.
        /// </summary>
        /// <param name="DevChanStr">The physical channel numbers to use to create channels.</param>
        /// <param name="LineGrouping">The action to perform, with regards to line grouping if  physical channel is port.</param>
        /// <returns></returns>
        public int CreateChannels(string DevChanStr, LineGroupingType LineGrouping)
        {
            m_errorInfo.ErrorCode = 0;
            int devNum;

            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out devNum);
            if (m_errorInfo.ErrorCode != 0) 
                return m_errorInfo.ErrorCode;

            // The controller is created on the first call only. Later calls add channels to the
            // same device and controller.
            if (m_taskController == null)           // in case no channel has been created yet
                m_errorInfo.ErrorCode = CreateIOController(devNum, IOTaskType.DigitalInput);

            // These checks run in order and each can overwrite the code before it. The last
            // failing check decides the error returned.
            if ((m_taskController != null) && !IsDeviceSupported(m_taskController.DeviceType))
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVCreateChanUnsupDevice;

            if (m_started)
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVCreateChanCantAfterStarted;

            if (m_errorInfo.ErrorCode != 0) 
                return m_errorInfo.ErrorCode;

            List<string> chanNameCollection = new List<string>();
            List<string> chanDescrCollection = new List<string>();

            // All channels from this call share the next group number. As a result, each call
            // forms one group.
            int groupNumber = m_taskController.GroupCount;

            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref chanDescrCollection, ref chanNameCollection);
            if (m_errorInfo.ErrorCode == 0)
            {
                EvbeTix.GalsarenDaq.ChannelInfo chanInfo;
                string[] DioBit;
                foreach (string chanName in chanNameCollection)
                {
                    chanInfo = new EvbeTix.GalsarenDaq.ChannelInfo();

                    // A name with one '/' (two parts) is taken as a single line; anything else is
                    // treated as a port.
                    DioBit = chanName.Split('/');
                    if (DioBit.Length == 2)
                    {
                        chanInfo.Type = EvbeTix.GalsarenDaq.ResourceType.DiChannel;
                    }
                    else
                    {
                        chanInfo.Type = EvbeTix.GalsarenDaq.ResourceType.DiPort;
                    }
                    
                    chanInfo.DeviceID = devNum;
                    chanInfo.Channel = -1;
                    chanInfo.Mask = 0;
                    chanInfo.Valid = true;
                    chanInfo.Scale = 1;
                    chanInfo.Name = chanName;
                    chanInfo.ExtendedDioInfo.BitGrouping = LineGrouping;
                    chanInfo.GroupNumber = groupNumber;
                    chanInfo.ControllerRef = m_taskController;

                    m_taskController.AddChannel(chanInfo);
                    
                    // Duplicate and conflicting-grouping errors carry the offending name in
                    // StrErr[0]. The loop stops at the first channel the controller rejects.
                    switch (m_taskController.ErrorCode)
                    {
                        case (int)EVBETIXErrorConstants.DuplicatedChannel:
                            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVCreateChanDuplicatedChan;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chanName;
                            break;
                        case (int)EVBETIXErrorConstants.ConflctBitGrouping:
                            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVCreateChanConflctBitGrouping;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chanName;
                            break;
                        default:
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                    }
                    if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors) 
                        break;
                }
                // Channels are processed and the DIO method resolved only when every channel was
                // added, so a failed call leaves them unprocessed.
                if (m_errorInfo.ErrorCode == 0)
                {
                    m_taskController.ProcessChannels();
                    m_taskController.ResolveDIOMethod();
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function prepares (allocates resources) for I/O operations and starts the task.
        /// Once Start has been called, each I/O operation will begin as soon as its trigger occurs.
        /// This method must be called after all of the task's operating parameters (Clock and Trigger
        /// configuration) have been configured.
        /// </summary>
        /// <returns></returns>
        public override int Start()
        {
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            if (m_taskController == null)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            if (m_timing.DI.WordTransfer)       // if transfer word by word then we need to do some more checking
            {
                if (m_clkSrc == ClockSource.NoClock)
                    return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVWordTransferRequireClock;
                // Word transfer needs a clock and a single multi-bit, all-lines channel. Several
                // channels, a one-bit channel or an each-line grouping is refused before the base
                // start.
                if (m_taskController.ChannelInfoList.Count > 1 || m_taskController.ChannelInfoList[0].ExtendedDioInfo.BitCount == 1
                    || m_taskController.GroupInfoList[0].bitGrouping == LineGroupingType.OneChannelForEachLine)
                    return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVInvalidForWordTransfer;
            }
            base.Start();

            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read 1 Sample on 1 Bit based on a boolean value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int Read1Chan1Samp1BitBool(double Timeout, out bool Data)
        {
            Data = false;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            // A single-bit read needs exactly one one-bit channel. Several groups or an each-line
            // grouping is a mismatch. A single multi-bit group reports how many samples it holds,
            // via StrErr[0] and [1].
            if (m_taskController.ChannelInfoList.Count > 1 || m_taskController.ChannelInfoList[0].ExtendedDioInfo.BitCount > 1)
            {
                if (m_taskController.GroupCount > 1 || m_taskController.GroupInfoList[0].bitGrouping == LineGroupingType.OneChannelForEachLine)
                    m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadDiffThanCreateChan;
                else
                {
                    m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadHasMoreSamples;
                    m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.GroupInfoList[0].groupBitCount.ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = "1";
                }
                return m_errorInfo.ErrorCode;
            }
            bool[,] tmpData;
            m_errorInfo.ErrorCode = ReadNChan1SampNBit2DBool(Timeout, out tmpData);
            // GetUpperBound(1) is -1 for a zero-width array, so an empty result leaves Data at
            // false.
            if (tmpData != null && tmpData.GetUpperBound(1) >= 0)
                Data = tmpData[0, 0];
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read 1 Sample on N Bits based on a bolean value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int Read1Chan1SampNBit1DBool(double Timeout, out bool[] Data)
        {
            Data = null;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            // Accepts one group that is either all-lines or a single line. The bits come from row
            // 0 of the 2D read.
            if (m_taskController.GroupCount > 1 || (m_taskController.GroupInfoList[0].bitGrouping == LineGroupingType.OneChannelForEachLine
                && m_taskController.GroupInfoList[0].groupBitCount > 1))
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadDiffThanCreateChan;
                return m_errorInfo.ErrorCode;
            }
            bool[,] tmpData;
            m_errorInfo.ErrorCode = ReadNChan1SampNBit2DBool(Timeout, out tmpData);
            if (tmpData != null && tmpData.GetUpperBound(1) >= 0)
            {
                Data = new bool[tmpData.GetUpperBound(1) + 1];
                for (int i = 0; i <= tmpData.GetUpperBound(1); ++i)
                    Data[i] = tmpData[0, i];
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample on 1 Bit based on a bolean value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int ReadNChan1Samp1Bit1DBool(double Timeout, out bool[] Data)
        {
            Data = null;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            // Any all-lines group wider than one bit would give several values per channel, so the
            // read is refused with LVReadHasMoreSamples.
            for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
            {
                if ((m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines) 
                    && (m_taskController.GroupInfoList[i].groupBitCount > 1))
                {
                    m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadHasMoreSamples;
                    m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.GroupInfoList[i].groupBitCount.ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = "1";
                    return m_errorInfo.ErrorCode;
                }
            }
            bool[,] tmpData;
            m_errorInfo.ErrorCode = ReadNChan1SampNBit2DBool(Timeout, out tmpData);
            if (tmpData != null && tmpData.GetUpperBound(1) >= 0)
            {
                // Column 0 of each row is taken, giving one boolean per channel.
                Data = new bool[tmpData.GetUpperBound(0) + 1];
                for (int i = 0; i <= tmpData.GetUpperBound(0); ++i)
                    Data[i] = tmpData[i, 0];
            }
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample N Bits based on a bolean value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int ReadNChan1SampNBit2DBool(double Timeout, out bool[,] Data)
        {
            // Reads one sample from every channel as booleans: one row per output channel, and as
            // many columns as the widest all-lines group.
            bool OverRun = false;
            uint[] tmpData;
            int SamplesPerChannel = 1, retCount = 0;
            uint availScanCount = 0;
            bool timedOut = false;
            int TimedOut = 0;
            double timeoutTime = Timeout * 1000;//Convert into miliiseconds
            Data = null;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;

            long startTicks, currentTicks;
            int boolCount = 0;
            int maxBoolCount = 0;

            // boolCount is the row count, where an each-line group gives one row per line.
            // maxBoolCount is the widest all-lines group. Each-line rows use column 0 only.
            for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
            {
                boolCount += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ? m_taskController.GroupInfoList[i].channelRefCount : 1;
                maxBoolCount = Math.Max(m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ? m_taskController.GroupInfoList[i].groupBitCount : 1, maxBoolCount);
            }
                        
            byte[] bitArray;
            int index = 0;

            Data = new bool[boolCount, maxBoolCount];
            
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            m_taskController.UseBitValue = true;

            if ((Timeout < -1.0) || (Timeout > MAX_TIMEOUT))
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVInvalidTimeout;

            tmpData = new uint[m_taskController.ChannelInfoList.Count];

            if (m_clkSrc == ClockSource.NoClock)
            {
                m_taskController.SingleIO(tmpData, timeoutTime, out timedOut, ref m_firstSampleTime);

                if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors)
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                else
                {
                    for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
                    {
                        bitArray = ConvertToBitArray(tmpData, i);
                        for (int j = 0; j < bitArray.Length; ++j)
                        {
                            // All-lines groups fill one row across its columns. Each-line groups
                            // move to a new row for every bit after the first. The ++index after
                            // each group moves past the last row used.
                            if (m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines)
                                Data[index, j] = Convert.ToBoolean(bitArray[j]);
                            else
                            {
                                if (j != 0)
                                    ++index;
                                Data[index, 0] = Convert.ToBoolean(bitArray[j]);
                            }
                        }
                        ++index;
                    }
                }
            }
            else
            {
                int autoStart;
                if (this.Read.AutoStart)
                {
                    if (!m_started)
                    {
                        autoStart = AutoStart();
                        if (autoStart != 0)
                            return m_errorInfo.ErrorCode;
                    }
                }
                else if (!m_started)
                {
                    if (this.Read.AvailableSamplePerChannel == 0)
                    {
                        return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeStart;
                    }
                }
                if (m_sampleMode == SampleMode.FiniteSamples)
                    if (m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
                    {
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVNoScansLeft;
                        return m_errorInfo.ErrorCode;
                    }
           
                DateTime startTime = DateTime.Now;
                startTicks = startTime.Ticks;

                // Clocked single-sample read: poll until one scan is available, then unpack it as
                // in the unclocked path.
                while (!OverRun)
                {
                    m_taskController.UpdateStatus();
                    if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }
                    availScanCount = this.Read.AvailableSamplePerChannel;

                    if (availScanCount >= (uint)SamplesPerChannel)
                    {
                        m_taskController.GetNextScanData(tmpData, ref OverRun, ref m_firstSampleTime);

                        for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
                        {
                            bitArray = ConvertToBitArray(tmpData, i);
                            for (int j = 0; j < bitArray.Length; ++j)
                            {
                                if (m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines)
                                    Data[index, j] = Convert.ToBoolean(bitArray[j]);
                                else
                                {
                                    if (j != 0)
                                        ++index;
                                    Data[index, 0] = Convert.ToBoolean(bitArray[j]);
                                }
                            }
                            ++index;
                        }
                        retCount = SamplesPerChannel;
                    }
                    if (OverRun && !this.Read.OverWrite)
                    {
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVRunOutOverWrite;
                        break;
                    }
                    // Timeout 0 returns right after the first poll if no scan was read. -1 skips
                    // the elapsed-time check, so the loop waits until data arrives or the device
                    // stops.
                    if ((Timeout == 0.0) && (retCount != SamplesPerChannel))
                    {
                        timedOut = true;
                    }
                    else if (Timeout >= 0.0)
                    {
                        currentTicks = DateTime.Now.Ticks;
                        TimedOut = (int)((currentTicks - startTicks) / 10000);
                        if (TimedOut >= timeoutTime)
                        {
                            timedOut = true;
                           
                        }
                    }

                    if ((m_taskController.Status != EvbeTix.GalsarenDaq.Status.Running) && (availScanCount == 0))
                    {
                        break;
                    }
                    // Sleep(0) yields the thread without a fixed delay between polls.
                    System.Threading.Thread.Sleep(0);
                    if ((retCount >= SamplesPerChannel) || timedOut) break;
                };
            }

            if (timedOut) 
            {   
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadTimedOut;
            }
            if (m_startedFromRead && m_sampleMode == SampleMode.FiniteSamples && m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
                Stop();

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read 1 Sample on 1 DigitalU8 Port based on a Byte value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int Read1Chan1SampU8Port(double Timeout, out byte Data)
        {
            Data = 0;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            byte[] tmpData = null;
            m_errorInfo.ErrorCode = Read1ChanNSampU8Port(1, Timeout, out tmpData);
            if (tmpData != null && tmpData.Length > 0)
                Data = tmpData[0];
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample on 1 DigitalU8 Port based on a Byte value.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int Read1ChanNSampU8Port(int SamplesPerChannel, double Timeout, out byte[] Data)
        {
            const int PortSize = 8;
            Data = null;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1 || m_taskController.GroupInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            // A single-channel port read accepts one group. An each-line grouping is allowed only
            // when it has exactly one channel.
            if (m_taskController.GroupCount > 1 || (m_taskController.ChannelInfoList[0].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForEachLine
                && m_taskController.ChannelInfoList.Count > 1))
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadDiffThanCreateChan;
                return m_errorInfo.ErrorCode;
            }
            uint[] tmpData = null;
            m_errorInfo.ErrorCode = ReadNChanNSample(PortSize, SamplesPerChannel, Timeout, out tmpData);
            if (tmpData != null)
            {
                Data = new byte[tmpData.Length];
                for (int i = 0; i < tmpData.Length; ++i)
                    Data[i] = (byte)tmpData[i];
            }
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample on 1 Channel U8 Port based on a Byte value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int ReadNChan1Samp1DU8Port(double Timeout, out byte[] Data)
        {
            const int PortSize = 8;
            Data = null;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            uint[] tmpData = null;
            m_errorInfo.ErrorCode = ReadNChanNSample(PortSize, 1, Timeout, out tmpData);
            if (tmpData != null)
            {
                Data = new byte[tmpData.Length];
                for (int i = 0; i < tmpData.Length; ++i)
                    Data[i] = (byte)tmpData[i];
            }
            return m_errorInfo.ErrorCode;
        }

         /// <summary>
        /// This function Read N Sample on N U8 Port based on a Byte value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <param name="NumberOfChannels">
        /// The number of data channels actually read.
        /// </param>
        /// <param name="SamplesPerChannelAcquired">
        /// The number of samples per channel actually read.
        /// </param>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public virtual int ReadNChanNSamp1DU8Port(int SamplesPerChannel, double Timeout, out byte[] Data, out int NumberOfChannels, out int SamplesPerChannelAcquired)
        {
            SamplesPerChannelAcquired = 0;
            NumberOfChannels = 0;
            const int PortSize = 8;
            uint[] tmpData = null;
            Data = null;

            m_errorInfo.ErrorCode = ReadNChanNSample(PortSize, SamplesPerChannel, Timeout, out tmpData);
            if (tmpData != null)
            {
                Data = new byte[tmpData.Length];
                for (int i = 0; i < tmpData.Length; ++i)
                    Data[i] = (byte)tmpData[i];
                for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
                    NumberOfChannels += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ? 1 : m_taskController.GroupInfoList[i].channelRefCount;
                // Divides the flat channel-major array by the channel count. For example, 12
                // values over 3 channels gives 4 samples each. Zero channels would throw.
                SamplesPerChannelAcquired = Data.Length / NumberOfChannels;
            }
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read 1 Sample on 1 Channel U16 Port based on a ushort value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public int Read1Chan1SampU16Port(double Timeout, out ushort Data)
        {
            Data = 0;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            ushort[] tmpData = null;
            m_errorInfo.ErrorCode = Read1ChanNSampU16Port(1, Timeout, out tmpData);
            if (tmpData != null && tmpData.Length > 0)
                Data = tmpData[0];
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample N Channel U16 Port based on a ushort value.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public int Read1ChanNSampU16Port(int SamplesPerChannel, double Timeout, out ushort[] Data)
        {
            const int PortSize = 16;
            Data = null;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1 || m_taskController.GroupInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            if (m_taskController.GroupCount > 1 || (m_taskController.ChannelInfoList[0].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForEachLine
                && m_taskController.ChannelInfoList.Count > 1))
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadDiffThanCreateChan;
                return m_errorInfo.ErrorCode;
            }
            uint[] tmpData = null;
            m_errorInfo.ErrorCode = ReadNChanNSample(PortSize, SamplesPerChannel, Timeout, out tmpData);
            if (tmpData != null)
            {
                Data = new ushort[tmpData.Length];
                for (int i = 0; i < tmpData.Length; ++i)
                    Data[i] = (ushort)tmpData[i];
            }
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample on 1 Channel U16 Port based on a ushort value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public int ReadNChan1Samp1DU16Port(double Timeout, out ushort[] Data)
        {
            const int PortSize = 16;
            Data = null;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            uint[] tmpData = null;
            m_errorInfo.ErrorCode = ReadNChanNSample((int)PortSize, 1, Timeout, out tmpData);
            if (tmpData != null)
            {
                Data = new ushort[tmpData.Length];
                for (int i = 0; i < tmpData.Length; ++i)
                    Data[i] = (ushort)tmpData[i];
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample on N U16 Port based on a ushort value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <param name="NumberOfChannels">
        /// The number of data channels actually read.
        /// </param>
        /// <param name="SamplesPerChannelAcquired">
        /// The number of samples per channel actually read.
        /// </param>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public virtual int ReadNChanNSamp1DU16Port(int SamplesPerChannel, double Timeout, out ushort[] Data, out int NumberOfChannels, out int SamplesPerChannelAcquired)
        {
            SamplesPerChannelAcquired = 0;
            NumberOfChannels = 0;
            const int PortSize = 16;
            uint[] tmpData = null;
            Data = null;
            m_errorInfo.ErrorCode = ReadNChanNSample(PortSize, SamplesPerChannel, Timeout, out tmpData);
            if (tmpData != null)
            {
                Data = new ushort[tmpData.Length];
                for (int i = 0; i < tmpData.Length; ++i)
                    Data[i] = (ushort)tmpData[i];
                for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
                    NumberOfChannels += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ? 1 : m_taskController.GroupInfoList[i].channelRefCount;
                SamplesPerChannelAcquired = Data.Length / NumberOfChannels;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read 1 Sample on 1 Channel U32 Port based on a uint value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public int Read1Chan1SampU32Port(double Timeout, out uint Data)
        {
            Data = 0;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            uint[] tmpData = null;
            m_errorInfo.ErrorCode = Read1ChanNSampU32Port(1, Timeout, out tmpData);
            if (tmpData != null && tmpData.Length > 0)
                Data = tmpData[0];
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample on 1 Channel U32 Port based on a uint value.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public int Read1ChanNSampU32Port(int SamplesPerChannel, double Timeout, out uint[] Data)
        {
            const int PortSize = 32;
            Data = null;
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1 || m_taskController.GroupInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;
            if (m_taskController.GroupCount > 1 || (m_taskController.ChannelInfoList[0].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForEachLine
                && m_taskController.ChannelInfoList.Count > 1))
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadDiffThanCreateChan;
                return m_errorInfo.ErrorCode;
            }
            m_errorInfo.ErrorCode = ReadNChanNSample(PortSize, SamplesPerChannel, Timeout, out Data);
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample on 1 Channel U32 Port based on a uint value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public int ReadNChan1Samp1DU32Port(double Timeout, out uint[] Data)
        {
            Data = null;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;
            m_errorInfo.ErrorCode = ReadNChanNSample(32, 1, Timeout, out Data);
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample on N U32 Port based on a uint value.
        /// </summary>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Stores the data returned from the Read.
        /// </param>
        /// <param name="NumberOfChannels">
        /// The number of data channels actually read.
        /// </param>
        /// <param name="SamplesPerChannelAcquired">
        /// The number of samples per channel actually read.
        /// </param>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [CLSCompliant(false)]
        public virtual int ReadNChanNSamp1DU32Port(int SamplesPerChannel, double Timeout, out uint[] Data, out int NumberOfChannels, out int SamplesPerChannelAcquired)
        {
            SamplesPerChannelAcquired = 0;
            NumberOfChannels = 0;
            m_errorInfo.ErrorCode = ReadNChanNSample(32, SamplesPerChannel, Timeout, out Data);
            if (Data != null)
            {
                for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
                    NumberOfChannels += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ? 1 : m_taskController.GroupInfoList[i].channelRefCount;
                SamplesPerChannelAcquired = Data.Length / NumberOfChannels;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample on 1 Channel Digital Waveform as a 2 Dimensional byte array.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="StartTime">
        /// Returns the time the first sample was acquired.
        /// </param>
        /// <param name="Interval">
        /// Returns the difference of time between two samples acquired.
        /// </param>
        /// <param name="Data">
        /// Returns the data as a 1 Dimensional array.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int Read1ChanNSampDigWfm(int SamplesPerChannel, double Timeout, out decimal StartTime, out double Interval, out byte[,] Data)
        {
            StartTime = new decimal(0);
            Interval = 1.0;
            List<byte[,]> tmpData = null;
            Data = null;
            // Only one group is accepted, either all-lines or a single line. The controller is not
            // null-checked before this is read.
            if (m_taskController.GroupCount > 1 || (m_taskController.GroupInfoList[0].bitGrouping == LineGroupingType.OneChannelForEachLine
                && m_taskController.GroupInfoList[0].groupBitCount > 1))
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadDiffThanCreateChan;
                return m_errorInfo.ErrorCode;
            }

            m_errorInfo.ErrorCode = Read1DDigWfm(SamplesPerChannel, Timeout, out tmpData);
            if ((tmpData != null) && (tmpData.Count != 0))
                Data = tmpData[0];
            // Interval is the sample clock period, for example 0.001 s at 1000 Hz, and 0 when
            // there is no clock.
            StartTime = m_firstSampleTime;
            if (m_clkSrc != ClockSource.NoClock)
                Interval = 1.0/m_sampleRate;
            else
                Interval = 0;
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample N Channel Digital Waveform as a 2 Dimensional byte array.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="StartTime">
        /// Returns the time the first sample was acquired.
        /// </param>
        /// <param name="Interval">
        /// Returns the difference of time between two samples acquired.
        /// </param>
        /// <param name="WfmDataList">
        /// DigWfmDataList contains a Datalist as a List of 2 Dimensional byte arrays
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        public int ReadNChanNSamp1DDigWfm(int SamplesPerChannel, double Timeout, out decimal StartTime, out double Interval, out DigWfmDataList WfmDataList)
        {
            WfmDataList = new DigWfmDataList();
            List<byte[,]> tmpData;
            m_errorInfo.ErrorCode = ReadNChanNSamp1DDigWfm(SamplesPerChannel, Timeout, out StartTime, out Interval, out tmpData);
            WfmDataList.SetDataList(tmpData);

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This function Read N Sample N Channel Digital Waveform as a List of 2 Dimensional byte arrays.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="StartTime">
        /// Returns the time the first sample was acquired.
        /// </param>
        /// <param name="Interval">
        /// Returns the difference of time between two samples acquired.
        /// </param>
        /// <param name="DataList">
        /// Returns the data as a 1 Dimensional array.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        private int ReadNChanNSamp1DDigWfm(int SamplesPerChannel, double Timeout, out decimal StartTime, out double Interval, out List<byte[,]> DataList)
        {
            StartTime = new decimal(0);
            Interval = 1.0;
            DataList = null;
            m_errorInfo.ErrorCode = Read1DDigWfm(SamplesPerChannel, Timeout, out DataList);
            StartTime = m_firstSampleTime;
            if (m_clkSrc != ClockSource.NoClock)
                Interval = 1.0 / m_sampleRate;
            else
                Interval = 0;
            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function Read N Sample N Channel Digital Waveform as a List of 2 Dimensional byte arrays.
        /// </summary>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="DataList">
        /// Returns the data as a 1 Dimensional array.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private int Read1DDigWfm(int SamplesPerChannel, double Timeout, out List<byte[,]> DataList)
        {
            // Waveform read: returns one byte[samples, bits] per output channel, with the same
            // timing, AutoStart and finite-mode rules as ReadNChanNSample.
            bool OverRun = false;
            uint[] tmpData;
            uint[,] data;
            uint availScanCount = 0;
            int loop = 0;
            bool timedOut = false;
            double timeoutTime = Timeout * 1000;//Convert into miliiseconds
            int TimedOut = 0;
            long currentTicks, startTicks;
            bool initTime = false;

            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;

            DataList = new List<byte[,]>();

            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;

            m_taskController.UseBitValue = true;

            int SamplesPerScanRead = SamplesPerChannel;
            if ((SamplesPerChannel >= 0))
            {
                SamplesPerScanRead = SamplesPerChannel;
            }
            else if (SamplesPerChannel == -1)
            {
                if (m_clkSrc == ClockSource.NoClock)
                    SamplesPerScanRead = 1;
                else
                    SamplesPerScanRead = (int)m_samplePerChannel;
            }
            else
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadSamplesPerChanOutOfRange;
            if ((Timeout < -1.0) || (Timeout > MAX_TIMEOUT))
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVInvalidTimeout;

            // One array per channel. An each-line group adds one array per line, each one bit
            // wide; an all-lines group adds a single array with groupBitCount columns.
            int chanCount = 0, bitCount = 0;
            for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
            {
                chanCount = m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ?
                    m_taskController.GroupInfoList[i].channelRefCount : 1;
                bitCount = m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ?
                    m_taskController.GroupInfoList[i].groupBitCount : 1;
                
                for (int j = 0; j < chanCount; ++j)
                    DataList.Add(new byte[SamplesPerScanRead, bitCount]);
            }

            byte[] bitArray;
            tmpData = new uint[m_taskController.ChannelInfoList.Count];

            DateTime startTime = DateTime.Now;
            startTicks = startTime.Ticks;

            if (m_clkSrc == ClockSource.NoClock)
            {
                double curTO = timeoutTime;
                int index = 0;
                for (int i = 0; i < SamplesPerScanRead; ++i)
                {
                    if (!initTime)
                    {
                        m_taskController.SingleIO(tmpData, curTO, out timedOut, ref m_firstSampleTime);
                        initTime = true;
                    }
                    else
                        m_taskController.SingleIO(tmpData, curTO, out timedOut);
                    if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }
                    if (timedOut == true)
                    {
                        // On a timeout every waveform is truncated to the i samples completed.
                        for (int j = 0; j < DataList.Count; ++j)
                            DataList[j] = ReDim(DataList[j], i, DataList[j].GetUpperBound(1) + 1);
                        break;
                    }

                    index = 0;
                    for (int j = 0; j < m_taskController.GroupInfoList.Count; ++j)
                    {
                        bitArray = ConvertToBitArray(tmpData, j);
                        for (int k = 0; k < bitArray.Length; ++k)
                        {
                            // Bits are stored reversed, so column 0 holds the highest line. For
                            // example, a 4-bit group's bit 0 lands in column 3.
                            if (m_taskController.GroupInfoList[j].bitGrouping == LineGroupingType.OneChannelForAllLines)
                                DataList[index][i, bitArray.Length - k - 1] = bitArray[k];
                            else
                            {
                                if (k != 0)
                                    ++index;
                                DataList[index][i, 0] = bitArray[k];
                            }
                        }
                        ++index;
                    }
                    if (Timeout > 0)
                    {
                        DateTime currentTime = DateTime.Now;
                        currentTicks = currentTime.Ticks;

                        TimedOut = (int)((currentTicks - startTicks) / 10000);
                        curTO = timeoutTime - TimedOut;
                        if ((TimedOut >= timeoutTime) && (i != SamplesPerScanRead - 1)) //only give a timeout if there is at least one more sample yet to be read
                        {
                            timedOut = true;
                            for (int j = 0; j < DataList.Count; ++j)
                                DataList[j] = ReDim(DataList[j], i, DataList[j].GetUpperBound(1) + 1);
                            break;
                        }
                    }
                }
            }
            else
            {
                int autoStart;
                if (this.Read.AutoStart)
                {
                    if (!m_started)
                    {
                        autoStart = AutoStart();
                        if (autoStart != 0)
                            return m_errorInfo.ErrorCode;
                    }
                }
                else if (!m_started)
                {
                    if (this.Read.AvailableSamplePerChannel == 0)
                    {
                        return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeStart;
                    }
                }
                if (m_sampleMode == SampleMode.FiniteSamples)
                {
                    if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
                    {
                        if (m_taskController.NumberOfScans - m_taskController.CurrentReadPosition < SamplesPerScanRead)
                        {
                            SamplesPerScanRead = m_taskController.NumberOfScans - m_taskController.CurrentReadPosition;
                            for (int i = 0; i < DataList.Count; ++i)
                                DataList[i] = ReDim(DataList[i], SamplesPerScanRead, DataList[i].GetUpperBound(1) + 1);
                        }
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVNoScansLeft;
                        DataList.Clear();
                        return m_errorInfo.ErrorCode;
                    }
                }
                int internalBufferSize = SamplesPerScanRead;
                // Same block cap as the port read: half the controller buffer per channel code in
                // continuous mode.
                if (m_sampleMode == SampleMode.ContinuousSamples && SamplesPerScanRead > m_taskController.TotalCount / (2 * m_taskController.ChannelCodeList.Count))
                    internalBufferSize = m_taskController.TotalCount / (2 * m_taskController.ChannelCodeList.Count);
                data = new uint[m_taskController.ChannelInfoList.Count, internalBufferSize];
                int index = 0;

                do
                {
                    m_taskController.UpdateStatus();
                    if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }

                    // AvailableSamplePerChannel is actually AvailableScanCount
                    availScanCount = this.Read.AvailableSamplePerChannel;

                    if ((SamplesPerChannel == -1) && ((m_sampleMode == SampleMode.ContinuousSamples) || ((m_sampleMode == SampleMode.FiniteSamples) && (this.Read.ReadAllAvailableData))))
                    {
                        SamplesPerScanRead = (int)availScanCount;
                        for (int i = 0; i < DataList.Count; ++i)
                            DataList[i] = ReDim(DataList[i], SamplesPerScanRead, DataList[i].GetUpperBound(1) + 1);
                    }
                    else
                    {
                        if (availScanCount > (SamplesPerScanRead - loop))
                        {
                            availScanCount = (uint)(SamplesPerScanRead - loop);    //  Read all Remaining Samples left
                            if (internalBufferSize > (int)availScanCount)
                                internalBufferSize = (int)availScanCount;
                        }
                    }
                    // With a zero timeout the waveforms are truncated to what is available now,
                    // and the read ends as timed out.
                    if ((Timeout == 0) && (SamplesPerScanRead != availScanCount))        // if timeout in if Timeout=0 to not read async
                    {
                        for (int i = 0; i < DataList.Count; ++i)
                            DataList[i] = ReDim(DataList[i], (int)availScanCount, DataList[i].GetUpperBound(1) + 1);
                        timedOut = true; // changed to timed out
                    }

                    if (availScanCount >= internalBufferSize)
                    {
                        if (!initTime)
                        {
                            m_taskController.GetNextScanBlock(data, internalBufferSize, ref OverRun, ref m_firstSampleTime);
                            initTime = true;
                        }
                        else
                            m_taskController.GetNextScanBlock(data, internalBufferSize, ref OverRun);
                        
                        for (int i = 0; i < internalBufferSize; ++i)
                        {
                            for (int j = 0; j < m_taskController.ChannelInfoList.Count; ++j)
                                tmpData[j] = data[j, i];
                            index = 0;
                            for (int j = 0; j < m_taskController.GroupInfoList.Count; ++j)
                            {
                                bitArray = ConvertToBitArray(tmpData, j);
                                for (int k = 0; k < bitArray.Length; ++k)
                                {
                                    if (m_taskController.GroupInfoList[j].bitGrouping == LineGroupingType.OneChannelForAllLines)
                                        DataList[index][i + loop, bitArray.Length - k - 1] = bitArray[k];
                                    else
                                    {
                                        if (k != 0)
                                            ++index;
                                        DataList[index][i + loop, 0] = bitArray[k];
                                    }
                                }
                                ++index;
                            }
                        }
                        loop += internalBufferSize;
                        if (OverRun && !this.Read.OverWrite)
                        {
                            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVRunOutOverWrite;
                            for (int j = 0; j < DataList.Count; ++j)
                                DataList[j] = ReDim(DataList[j], loop, DataList[j].GetUpperBound(1) + 1); // issue495
                            break;
                        }
                    }

                    if (Timeout > 0)
                    {
                        currentTicks = DateTime.Now.Ticks;

                        TimedOut = (int)((currentTicks - startTicks) / 10000);

                        // On a timeout each waveform is cut to the loop samples already copied.
                        if (TimedOut >= Timeout * 1000)
                        {
                            timedOut = true;
                            for (int i = 0; i < DataList.Count; ++i)
                                DataList[i] = ReDim(DataList[i], loop, DataList[i].GetUpperBound(1) + 1); // issue495
                        }
                    }

                    if ((m_taskController.Status != EvbeTix.GalsarenDaq.Status.Running) && (availScanCount == 0))
                    {
                        for (int i = 0; i < DataList.Count; ++i)
                            DataList[i] = ReDim(DataList[i], loop, DataList[i].GetUpperBound(1) + 1); // issue485
                        break;
                    }

                    System.Threading.Thread.Sleep(1);
                } while ((loop < SamplesPerScanRead) && !timedOut);
                // If no block was read, the start time falls back to the controller's scan time,
                // so the timestamp is still set.
                if (loop == 0)
                    m_firstSampleTime = m_taskController.SampleScanTime;
            }

            if (timedOut)
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadTimedOut;
            }

            if (m_startedFromRead && m_sampleMode == SampleMode.FiniteSamples && m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
                Stop();

            return m_errorInfo.ErrorCode;
        }
        
        /// <summary>
        /// This function converts uint's with corrected byte alignment
        /// </summary>
        /// <param name="Data">
        /// Contains uint values
        /// </param>
        /// <param name="GroupNum">
        /// contains Group Number
        /// </param>
        /// <returns>
        /// Returns uint array.
        /// </returns>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private byte[] ConvertToBitArray(uint[] Data, int GroupNum)
        {
            // Collects the bits of every channel in the given group, in channel order. A
            // single-line channel contributes its value as one byte. A multi-line channel
            // contributes BitCount bytes, LSB first; for example, 0b101 with 3 bits gives 1, 0, 1.
            List<byte> tmpData = new List<byte>();
            for (int i = 0; i < m_taskController.ChannelInfoList.Count; ++i)
            {
                if (m_taskController.ChannelInfoList[i].GroupNumber == GroupNum)
                {
                    int bitCount = m_taskController.ChannelInfoList[i].ExtendedDioInfo.BitCount;
                    if (bitCount == 1)
                        tmpData.Add((byte)Data[i]);
                    else
                        for (int j = 0; j < bitCount; ++j)
                            tmpData.Add((byte)((Data[i] >> j) & 0x01));
                }
            }
            return tmpData.ToArray();
        }

        /// <summary>
        /// This function converts uint's with corrected byte alignment
        /// </summary>
        /// <param name="Data">
        /// Contains uint values
        /// </param>
        /// <returns>
        /// Returns uint array.
        /// </returns>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal uint[] ConvertToPortArray(uint[] Data)
        {
            // Lines of one OneChannelForAllLines group are ORed into a single value at each line's
            // ShiftIndex. The value is emitted when the next channel belongs to another group or
            // the list ends. This relies on channels of one group being adjacent in
            // ChannelInfoList.
            uint tmpVar = 0;
            List<uint> tmpData = new List<uint>();
            for (int i = 0; i < m_taskController.ChannelInfoList.Count; ++i)
            {
                if (m_taskController.ChannelInfoList[i].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                {
                    tmpVar |= Convert.ToUInt32(Data[i]) << (int)m_taskController.ChannelInfoList[i].ExtendedDioInfo.ShiftIndex;
                    if ((i == m_taskController.ChannelInfoList.Count - 1) || (m_taskController.ChannelInfoList[i].GroupNumber != m_taskController.ChannelInfoList[i+1].GroupNumber))
                    {
                        tmpData.Add(tmpVar);
                        tmpVar = 0;
                    }
                }
                else
                    tmpData.Add(Convert.ToUInt32(Data[i]));
            }
            return tmpData.ToArray();
        }

        /// <summary>
        /// This function Implements Basic functionality for all port types, it reads the data and
        /// converts it into the byte alignment format.
        /// </summary>
        /// <param name="PortSize">
        /// Specifys the port size
        /// </param>
        /// <param name="SamplesPerChannel">
        /// Specifys the number of samples per channel
        /// </param>
        /// <param name="Timeout">
        /// Specify the time limit in seconds for Read operation to complete. To disable the Read time out, specified time out as -1 
        /// </param>
        /// <param name="Data">
        /// Returns the data as a 1 Dimensional array.
        /// </param>
        /// <returns>
        /// Returns error as an Int32 value.
        /// </returns>
        private int ReadNChanNSample(int PortSize, int SamplesPerChannel, double Timeout, out uint[] Data)
        {
            bool OverRun = false;
            uint[] tmpData, tmpVar;
            uint[,] data;
            uint availScanCount = 0;
            int loop = 0;
            bool timedOut = false;
            double timeoutTime = Timeout * 1000;//Convert into miliiseconds
            int TimedOut = 0;
            long startTicks, currentTicks;
            bool initTime = false;

            Data = null;
            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.NoErrors;

            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1 || m_taskController.GroupInfoList.Count < 1)
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeCreateChan;

            // Port reads fetch whole port values, so bit-value mode is turned off here; the bool
            // and waveform reads turn it on instead. The flag stays set on the controller after
            // the read returns.
            m_taskController.UseBitValue = false;
           
            // A group wider than the requested port type cannot fit, so the read is refused before
            // any I/O. For example, a 16-line group read through the U8 call returns
            // LVReadU8isSmall.
            for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
            {
                if (m_taskController.GroupInfoList[i].groupPortWidth > PortSize)
                {
                    if (PortSize == 8)
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadU8isSmall;
                    else if (PortSize == 16)
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadU16isSmall;
                    else
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadU32isSmall;
                    return m_errorInfo.ErrorCode;
                }
            }
            // One output slot per channel. A OneChannelForAllLines group counts as a single
            // channel; an each-line group counts once per referenced line. For example, one
            // all-lines group plus one each-line group of 3 lines gives 4.
            int chanCount = 0;
            for (int i = 0; i < m_taskController.GroupInfoList.Count; ++i)
                chanCount += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ? 1 : m_taskController.GroupInfoList[i].channelRefCount;
            int SamplesPerScanRead = SamplesPerChannel;

            // SamplesPerChannel of 0 or more is taken as given. -1 means "default": 1 sample
            // without a clock, otherwise the configured samples per channel. Any other negative
            // value is rejected.
            if ((SamplesPerChannel >= 0))
            {
                SamplesPerScanRead = SamplesPerChannel;
            }
            else if (SamplesPerChannel == -1)
            {
                if (m_clkSrc == ClockSource.NoClock)
                    SamplesPerScanRead = 1;
                else
                    SamplesPerScanRead = (int)m_samplePerChannel;
            }
            else
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadSamplesPerChanOutOfRange;

            if ((Timeout < -1.0) || (Timeout > MAX_TIMEOUT))
                return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVInvalidTimeout;

            // Data is laid out channel-major: sample i of channel j is at i + j *
            // SamplesPerScanRead. For example, with 2 channels and 3 samples, channel 1's samples
            // are at 3, 4 and 5.
            Data = new uint[chanCount * SamplesPerScanRead];

            tmpVar = new uint[m_taskController.ChannelInfoList.Count];

            // Get time for timeout value
            DateTime startTime = DateTime.Now;
            startTicks = startTime.Ticks;


            // Without a sample clock, each sample is a separate software-timed single read. The
            // first read also records the time of the first sample.
            if (m_clkSrc == ClockSource.NoClock)
            {
                double curTO = timeoutTime;
                for (int i = 0; i < SamplesPerScanRead; ++i)
                {
                    if (initTime == false)
                    {
                        m_taskController.SingleIO(tmpVar, curTO, out timedOut, ref m_firstSampleTime);
                        initTime = true;
                    }
                    else
                        m_taskController.SingleIO(tmpVar, curTO, out timedOut);
                    if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }
                    // On a timeout the rows already filled are compacted, so the returned array
                    // holds only the i samples actually read per channel.
                    if (timedOut == true) // end reading, data points for remaining values will be zero
                    {
                        Data = ShiftData(Data, chanCount, i);
                        break;
                    }

                    tmpData = ConvertToPortArray(tmpVar);
                    for (int j = 0; j < chanCount; ++j)
                        Data[i + j * SamplesPerScanRead] = tmpData[j];

                    // Only a positive timeout is checked here. 0 and -1 never end the unclocked
                    // loop early. The remaining budget is the whole timeout less the total elapsed
                    // time.
                    if (Timeout > 0)
                    {
                        DateTime currentTime = DateTime.Now;
                        currentTicks = currentTime.Ticks;

                        TimedOut = (int)((currentTicks - startTicks) / 10000);
                        curTO = timeoutTime - TimedOut;
                        // On the last sample the timeout is ignored, so a read that finishes late
                        // still returns all its data without an error.
                        if ((TimedOut >= timeoutTime) && (i != SamplesPerScanRead - 1))  //only give a timeout if there is at least one more sample yet to be read
                        {
                            timedOut = true;
                            Data = ShiftData(Data, chanCount, i);
                            break;
                        }
                    }
                }
            }
            else
            {
                int autoStart;
                // With AutoStart, an unstarted task is started here. If that fails, the error code
                // it set is returned unchanged.
                if (this.Read.AutoStart)
                {
                    if (!m_started)
                    {
                        autoStart = AutoStart();
                        if (autoStart != 0)
                            return m_errorInfo.ErrorCode;
                    }
                }
                else if (!m_started)
                {
                    // Without AutoStart, reading from an unstarted task is still allowed while
                    // buffered samples remain. It is refused only once nothing is available.
                    if (this.Read.AvailableSamplePerChannel == 0)
                    {
                        return m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadBeforeStart;
                    }
                }

                // In finite mode the request is trimmed to the scans not yet read, and Data is
                // reallocated to that size. Reading after all scans are consumed returns
                // LVNoScansLeft with null data.
                if (m_sampleMode == SampleMode.FiniteSamples)
                {
                    if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
                    {
                        if (m_taskController.NumberOfScans - m_taskController.CurrentReadPosition < SamplesPerScanRead)
                        {
                            SamplesPerScanRead = m_taskController.NumberOfScans - m_taskController.CurrentReadPosition;
                        }
                        Data = new uint[chanCount * SamplesPerScanRead];
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVNoScansLeft;
                        Data = null;
                        return m_errorInfo.ErrorCode;
                    }
                }
                // In continuous mode each block is capped at half the controller buffer per
                // channel code. For example, a TotalCount of 1000 with 2 codes limits each block
                // to 250 scans, and larger requests are filled over several passes.
                int internalBufferSize = SamplesPerScanRead;
                if (m_sampleMode == SampleMode.ContinuousSamples && SamplesPerScanRead > m_taskController.TotalCount / (2 * m_taskController.ChannelCodeList.Count))
                    internalBufferSize = m_taskController.TotalCount / (2 * m_taskController.ChannelCodeList.Count);

                data = new uint[m_taskController.ChannelInfoList.Count, internalBufferSize];

                do
                {
                    m_taskController.UpdateStatus();
                    if (m_taskController.ErrorCode != (int)EVBETIXErrorConstants.NoErrors)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                        break;
                    }

                    // AvailableSamplePerChannel is actually AvailableScanCount
                    availScanCount = this.Read.AvailableSamplePerChannel;

                    // For -1 in continuous mode, or in finite mode with ReadAllAvailableData, the
                    // read takes whatever is available now. The size is reset each pass, and Data
                    // is reallocated to match.
                    if ((SamplesPerChannel == -1) && ((m_sampleMode == SampleMode.ContinuousSamples) || ((m_sampleMode == SampleMode.FiniteSamples) && (this.Read.ReadAllAvailableData))))
                    {
                        SamplesPerScanRead = (int)availScanCount;
                        internalBufferSize = SamplesPerScanRead;
                        if (PortSize == 32)
                        {
                            if (data.GetLength(1) < internalBufferSize)
                                data = new uint[m_taskController.ChannelInfoList.Count, internalBufferSize];
                        }
                        else
                        {
                            if (data.GetLength(1) < internalBufferSize)
                                data = new uint[m_taskController.ChannelInfoList.Count, internalBufferSize];
                        }
                        Data = new uint[chanCount * SamplesPerScanRead];
                    }
                    else
                    {
                        // Otherwise the available count is clamped to what is still needed, so the
                        // last block does not read past the request.
                        if (availScanCount > (SamplesPerScanRead - loop))
                        {
                            availScanCount = (uint)(SamplesPerScanRead - loop);    //  Read all Remaining Samples left
                            internalBufferSize = (int)availScanCount;
                            if (data.Length < internalBufferSize)
                                data = new uint[m_taskController.ChannelInfoList.Count, internalBufferSize];
                        }
                    }
                    // A zero timeout means no waiting. If the available count differs from the
                    // request, Data is resized to what is available and the read is marked as
                    // timed out after this pass.
                    if ((Timeout == 0) && (SamplesPerScanRead != availScanCount))        // if timeout in if Timeout=0 to not read async
                    {
                        Data = new uint[chanCount * availScanCount];
                        timedOut = true; // change has to be made to timed out
                    }

                    // A block is fetched only when a full internalBufferSize of scans is ready.
                    // Otherwise the loop sleeps and polls again.
                    if (availScanCount >= internalBufferSize)
                    {
                        if (!initTime)
                        {
                            m_taskController.GetNextScanBlock(data, internalBufferSize, ref OverRun, ref m_firstSampleTime);
                            initTime = true;
                        }
                        else
                            m_taskController.GetNextScanBlock(data, internalBufferSize, ref OverRun);
                        // Each scan's raw per-line values are packed into port values, then
                        // scattered into the channel-major output at offset loop.
                        for (int i = 0; i < internalBufferSize; ++i)
                        {
                            for (int j = 0; j < m_taskController.ChannelInfoList.Count; ++j)
                                tmpVar[j] = data[j, i];
                            tmpData = ConvertToPortArray(tmpVar);
                            for (int j = 0; j < chanCount; ++j)
                                Data[i + loop + j * SamplesPerScanRead] = tmpData[j];
                        }
                        loop += internalBufferSize;

                        // An overrun is an error only when OverWrite is off. The data read so far
                        // is compacted before returning.
                        if (OverRun && !this.Read.OverWrite)
                        {
                            m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVRunOutOverWrite;
                            if (loop < SamplesPerScanRead)
                                Data = ShiftData(Data, chanCount, loop);
                            break;
                        }
                    }
                    // Timeout is checked after all blocks instead of after each block
                    if (Timeout > 0)
                    {
                        currentTicks = DateTime.Now.Ticks;
                        TimedOut = (int)((currentTicks - startTicks) / 10000);

                        if (TimedOut >= Timeout * 1000) // timeout. get out of while loop
                        {
                            timedOut = true;
                            if (loop < SamplesPerScanRead)       //    Shifted into indivisuals but not shifting the data off right
                                Data = ShiftData(Data, chanCount, loop); 
                        }
                    }

                    // The device has stopped and nothing is buffered, so no more data can arrive.
                    // The partial result is compacted and the loop ends.
                    if ((m_taskController.Status != EvbeTix.GalsarenDaq.Status.Running) && (availScanCount == 0))
                    {
                        Data = ShiftData(Data, chanCount, loop); 
                        break;
                    }

                    System.Threading.Thread.Sleep(1);
                } while ((loop < SamplesPerScanRead) && !timedOut);
            }

            // A timeout from any path overrides an earlier error code.
            if (timedOut)
            {
                m_errorInfo.ErrorCode = (int)EVBETIXErrorConstants.LVReadTimedOut;
            }

            // A finite task that was started by a read is stopped once every scan has been read.
            if (m_startedFromRead && m_sampleMode == SampleMode.FiniteSamples && m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
                Stop();

            return m_errorInfo.ErrorCode;
        }
    }
}
