/*
 * Drives a composite output task in which analog outputs and digital output ports are generated
 * together by one hardware-paced scan. AddChannel validates each requested channel and appends it
 * to channelInfoList, gathering digital lines into numbered groups. ProcessChannels turns that
 * list into parallel number, type and gain arrays, with analog entries first and digital ports
 * after them, and sets those ports to output. SetBufferSizeAndAllocate, SetNextScanData and the
 * transfer methods scale user values into raw 16-bit counts in an interleaved buffer, which Start
 * hands to DaqOutScan. UpdateStatus follows the buffer position to count scans, and Stop halts the
 * background scan, joins worker threads and resets counters; the calls go AddChannel,
 * ProcessChannels, then Start.
 */
using static EvbeTix.GalsarenDaq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace EvbeTix
{
    /// <summary>
    /// Provides MCC analog output and digital output composite task functionality to UL for .NET applications.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompoDaqController : OutputDaqController
    {
        #region Members

        /// <summary>
        /// Data that Start writes into the output buffer through WriteToBufferOnRestart when
        /// m_useStartBuffer is set; Stop sets that flag again, so each later Start writes this data
        /// again.
        /// </summary>
        protected float[,] m_startBuffer;

        /// <summary>
        /// Working list
        /// </summary>
        protected List<Int16> channelNumberWorkingList = new List<Int16> { };

        /// <summary>
        /// Working list
        /// </summary>
        protected List<Int16> channelTypeWorkingList = new List<Int16> { };

        /// <summary>
        /// Working list
        /// </summary>
        protected List<Int16> channelGainWorkingList = new List<Int16> { };

        /// <summary>
        /// Working list
        /// </summary>
        protected List<ChannelInfo> channelInfos = new List<ChannelInfo> { };

        #endregion

        #region Construction

        /// <summary>
        /// Initiates a new CompoDaqController object.
        /// </summary>
        /// <param name="deviceID">The identifier uniquely defined for each device. </param>
        public CompoDaqController(int deviceID) : base(deviceID, FunctionType.Compo)
        {
            // The device lookups run only when the base constructor reported success; otherwise
            // the object keeps the base error and no composite info is loaded.
            if (ErrorCode == Defines.SUCCESS)
            {
                FunctionInfo aiInfo = new FunctionInfo();
                FunctionInfo doInfo = new FunctionInfo();

                // The Ao info is added first and the Do info second, and AddChannel relies on this
                // order: index 0 bounds analog channel numbers and index 1 bounds digital channel
                // numbers.
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, FunctionType.Ao, ref aiInfo);
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, FunctionType.Do, ref doInfo);

                compositeFunctionInfoList.Add(aiInfo);
                compositeFunctionInfoList.Add(doInfo);

                DaqDevInfoApi.Instance.GetTriggerInfo(deviceID, ref triggerInfo);

                m_triggerMode = EvbeTix.TriggerMode.Composite;

                // The mutex name carries the device number, so controllers on different devices
                // use separate mutexes while two controllers on one device contend for the same
                // one in Start.
                taskMutex = new TaskMutex("MCC-Daq CompoScan Dev#" + deviceID.ToString(CultureInfo.InvariantCulture));
                canUsePacer = true;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Processes the channel list that is loaded via successive AddChannels().
        /// </summary>
        /// <remarks>
        /// <para>
        ///Processing the channel list builds the channel, type and gain arrays and configures the digital ports for output. It must be called after
        ///all AddChannel() calls have been made and before the Start() call.
        ///</para>
        /// </remarks>
        public override void ProcessChannels()
        {
            // An invalid channel list returns at once and leaves the arrays from any earlier call
            // as they were.
            if (!CheckChannelList())
            {
                return;
            }

            // Each analog entry first gets a slot holding 9999 in all three working lists, which
            // keeps its position among the digital entries; the second loop below overwrites every
            // AoChannel slot with real values.
            Int16 invalidInt16 = 9999;
            List<int> aoIndexs = new List<int> { };

            // The working lists and channelInfos are rebuilt from scratch and stay index-aligned:
            // every add to the number list has a matching add to channelInfos, which later lets
            // channelInfos[channelIndexes[j]] find the ChannelInfo for array entry j.
            channelNumberWorkingList.Clear();
            channelTypeWorkingList.Clear();
            channelGainWorkingList.Clear();
            channelInfos.Clear();

            // Both counts are recounted from the current channel list on every call.
            aoChannelCount = 0;
            doChannelCount = 0;

            for (int i = 0; i < channelInfoList.Count; i++)
            {
                channelInfo = (ChannelInfo)channelInfoList[i];

                if (channelInfo.Type != GalsarenDaq.ResourceType.DoChannel && channelInfo.Type != GalsarenDaq.ResourceType.DoPort)
                {
                    aoChannelCount++;
                    channelNumberWorkingList.Add(invalidInt16);
                    channelTypeWorkingList.Add(invalidInt16);
                    channelGainWorkingList.Add(invalidInt16);
                    aoIndexs.Add(channelNumberWorkingList.Count - 1);
                    channelInfos.Add(channelInfo);
                }
                else
                {
                    // Only one digital entry is made: once a Digital8 or Digital16 type is in the
                    // type list, later DoChannel and DoPort entries add nothing, although a
                    // digital channel whose number is not yet in the number list still raises
                    // doChannelCount.
                    if (!channelNumberWorkingList.Contains((Int16)channelInfo.Channel))
                    {
                        doChannelCount++;
                        if (!(channelTypeWorkingList.Contains((Int16)ChannelType.Digital8) || channelTypeWorkingList.Contains((Int16)ChannelType.Digital16)))
                        {
                            channelNumberWorkingList.Add((Int16)channelInfo.Channel);
                            // The two USB1608G models get one 16-bit digital entry; other devices
                            // get an 8-bit entry, for which two consecutive ports are configured
                            // below.
                            if (deviceType == (uint)DaqDeviceType.USB1608G || deviceType == (uint)DaqDeviceType.USB1608GV2)
                            {
                                channelTypeWorkingList.Add((Int16)ChannelType.Digital16);
                            }
                            else
                            {
                                channelTypeWorkingList.Add((Int16)ChannelType.Digital8);
                            }
                            channelGainWorkingList.Add(0);
                            channelInfos.Add(channelInfo);
                        }
                    }
                }
            }
            int aoListIndex = 0;
            // aoIndexs holds the reserved slots in the order analog entries appeared, so walking
            // channelInfoList again and advancing aoListIndex on each non-digital entry pairs each
            // with its own slot. Example: channels AO0, DO port 1, AO1 reserve slots 0 and 2, so
            // numbers become [0, 1, 1] and types [Analog, Digital8, Analog].
            for (int k = 0, ndx = 0; k < channelInfoList.Count; k++)
            {
                if (channelInfoList[k].Type != GalsarenDaq.ResourceType.DoChannel && channelInfoList[k].Type != GalsarenDaq.ResourceType.DoPort)
                {
                    ndx = aoIndexs[aoListIndex];
                    if (channelInfoList[k].Type == GalsarenDaq.ResourceType.AoChannel)
                    {
                        channelNumberWorkingList[ndx] = (Int16)channelInfoList[k].Channel;
                        channelTypeWorkingList[ndx] = (Int16)ChannelType.Analog;
                        channelGainWorkingList[ndx] = (Int16)channelInfoList[k].Scale;
                    }
                    aoListIndex++;
                }
            }

            // The final arrays put all analog entries first and the digital ones after them;
            // channelIndexes maps each array position back to its working-list slot. For the
            // example above, channelIndexes is [0, 2, 1].
            channelIndexes = new int[channelNumberWorkingList.Count];
            channelNumberArray = new Int16[channelNumberWorkingList.Count];
            channelTypeArray = new Int16[channelNumberWorkingList.Count];
            channelGainArray = new Int16[channelNumberWorkingList.Count];

            int indexPointer = 0;

            for (int i = 0; i < channelNumberWorkingList.Count; i++)
            {
                if (channelTypeWorkingList[i] == (Int16)ChannelType.Analog)
                {
                    channelIndexes[indexPointer] = i;
                    channelNumberArray[indexPointer] = channelNumberWorkingList[i];
                    channelTypeArray[indexPointer] = channelTypeWorkingList[i];
                    channelGainArray[indexPointer] = channelGainWorkingList[i];
                    indexPointer++;
                }
            }
            for (int i = 0; i < channelNumberWorkingList.Count; i++)
            {
                if (channelTypeWorkingList[i] == (Int16)ChannelType.Digital8)
                {
                    channelIndexes[indexPointer] = i;
                    channelNumberArray[indexPointer] = channelNumberWorkingList[i];
                    channelTypeArray[indexPointer] = channelTypeWorkingList[i];
                    channelGainArray[indexPointer] = channelGainWorkingList[i];
                    // An 8-bit digital entry covers its port and the next port number, so both are
                    // set to output; a 16-bit entry configures just its own port.
                    ulSynchronizer.DConfigPort(deviceID, channelNumberArray[indexPointer], GalsarenDaq.Direction.DigitalOut);
                    ulSynchronizer.DConfigPort(deviceID, (((int)channelNumberArray[indexPointer]) + 1), GalsarenDaq.Direction.DigitalOut);
                    indexPointer++;
                }
                else if (channelTypeWorkingList[i] == (Int16)ChannelType.Digital16)
                {
                    channelIndexes[indexPointer] = i;
                    channelNumberArray[indexPointer] = channelNumberWorkingList[i];
                    channelTypeArray[indexPointer] = channelTypeWorkingList[i];
                    channelGainArray[indexPointer] = channelGainWorkingList[i];
                    ulSynchronizer.DConfigPort(deviceID, channelNumberArray[indexPointer], GalsarenDaq.Direction.DigitalOut);
                    indexPointer++;
                }
            }

            // channelCount is the number of interleaved values in each scan of the output buffer:
            // the analog channels plus at most one digital entry.
            channelCount = channelNumberArray.Length;

            // Start and SetNextScanData clamp requested rates into this range.
            maxScanRate = functionInfo.maxHWPacedRate;
            minScanRate = functionInfo.minHWPacedRate;

            m_idleWriteCount = 0;

            // The base processing runs after the arrays are built, and the write positions are
            // reset after it, so the next write begins at the start of the buffer.
            base.ProcessChannels();

            BufferWriteIndex = 0;
            CurrentWritePosition = 0;
        }

        /// <summary>
        /// Starts the analog output and digital output task.
        /// </summary>
        /// <param name="scanRate">The scan clock rate in Hertz.</param>
        /// <param name="numberOfScans">The number of scans per channel to generate.</param>
        /// <remarks>
        /// Start must be called after the ProcessChannels() call, otherwise an error will occur.
        /// </remarks>
        public override void Start(ref Single scanRate, Int32 numberOfScans)
        {
            // Checks run in order: base start conditions, the channel list, then the base Start;
            // each failure returns with whatever error the check left in ErrorCode.
            if (!OkToStart())
            {
                return;
            }

            m_updateWriteBufferThreadStarted = false;

            if (!CheckChannelList())
            {
                return;
            }

            m_outputScanStarting = true;

            base.Start(ref scanRate, numberOfScans);

            if (ErrorCode != Defines.SUCCESS)
            {
                return;
            }

            // Start needs an allocated buffer that has had data written to it;
            // SetBufferSizeAndAllocate marks a fresh buffer empty, so allocation alone does not
            // pass this check.
            if (memory.Handle == IntPtr.Zero || m_outputBufferEmpty)
            {
                Status = Status.Error;
                ErrorCode = (int)EvbeTix_DAQ_Errors.kNOTHING_TO_RUN;
                return;
            }

            // After an underrun the mutex from the earlier run is released first, so the acquire
            // below can succeed on the restart; an exception from the release is ignored.
            if (UnderRun)
            {
                try
                {
                    ReleaseTaskMutex(taskMutex);
                }
                catch (Exception) { }
            }

            // The task mutex is held from here until Stop, or a failed DaqOutScan, releases it, so
            // a second controller cannot start on the same device meanwhile.
            if (!AcquireTaskMutex(taskMutex))
            {
                return;
            }

            // On a start with m_useStartBuffer set, m_startBuffer is written into the buffer
            // before the scan is issued.
            if (m_useStartBuffer && m_startBuffer != null)
            {
                WriteToBufferOnRestart(m_startBuffer);
            }

            // The rate is clamped into the hardware-paced range and rounded for the driver.
            // Example: with limits 1 and 100000 Hz, a request of 250000 becomes 100000, and a
            // request of 12.6 becomes 13 in daqScanRate.
            this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (float)maxScanRate));
            daqScanRate = (int)Math.Round(this.scanRate);

            // Without pacer support nothing is started here and the status is set to Idle.
            if (functionInfo.pacerSupport)
            {
                GalsarenDaq.Status mccDaqStatus = GalsarenDaq.Status.Idle;
                usingPacer = true;
                options = GalsarenDaq.Options.Background;

                // The scan runs continuously when no positive count is given or when the requested
                // samples exceed the buffer. Example: 2 channels and 1000 scans need 2000 samples;
                // with totalCount 1024 Continuous is added, with totalCount 4096 the scan stays
                // finite.
                if (numberOfScans > 0)
                {
                    if ((channelCount * numberOfScans) > totalCount)
                    {
                        options = options | GalsarenDaq.Options.Continuous;
                    }
                }
                else
                {
                    options = options | GalsarenDaq.Options.Continuous;
                }

                // For this device family the transfer size is set before the scan: a finite scan
                // primes with the first write block capped at NONSTREAMED_IOBUFFER_SIZE, a
                // continuous one with half the first block.
                if (!IsTracerDAQApplication() && IOtechDesigned && !nonStreamedIO)
                {
                    if (m_finiteScan)
                    {
                        m_primeCount = m_firstWriteBlockSize;

                        if (m_primeCount > NONSTREAMED_IOBUFFER_SIZE)
                        {
                            m_primeCount = NONSTREAMED_IOBUFFER_SIZE;
                        }
                    }
                    else
                    {
                        m_primeCount = m_firstWriteBlockSize / 2;
                    }

                    int configItem = (int)EvbeTix_AnalogOutScanConfigItem.TransferSize;
                    CbwApi.Instance.SetConfig(2, deviceID, 0, configItem, m_primeCount);
                }

                // Buffers under 256 samples on these devices are switched to non-streamed transfer
                // for this start; the saved setting is put back once DaqOutScan succeeds.
                bool nonStreamedIOSaveState = nonStreamedIO;
                if (IOtechDesigned && (totalCount < 256))
                {
                    nonStreamedIO = true;
                }

                m_numberOfRequestedSamples = numberOfScans;

                // Clock options are added from the controller's flags after the base options are
                // chosen, so they combine with Background and Continuous.
                if (externalClock)
                {
                    options = options | GalsarenDaq.Options.ExtClock;
                }
                if (adcClock)
                {
                    options = options | GalsarenDaq.Options.AdcClock;
                }
                if (AdcClockTrig)
                {
                    options = options | GalsarenDaq.Options.AdcClockTrig;
                }

                if (nonStreamedIO)
                {
                    options = options | GalsarenDaq.Options.NonStreamedIO;
                }

                // Any background operation still running for this function type is stopped before
                // the new scan is issued.
                ulSynchronizer.StopBackground(deviceID, functionType);

                // The buffer handed over holds totalCount interleaved raw values in the order of
                // channelNumberArray, analog entries first.
                ErrorCode = ulSynchronizer.DaqOutScan(deviceID, channelNumberArray, channelTypeArray, channelGainArray, channelCount, ref daqScanRate, totalCount, memory.Handle, options);

                if (ErrorCode != Defines.SUCCESS)
                {
                    // On failure the burst-IO code is mapped to this library's out-scan error, and
                    // the background task and mutex are released so a later Start can try again.
                    if (ErrorCode == (int)EvbeTix_Errors.kBURSTIO_NOTSUPPORTED)
                    {
                        ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_OutScanNotSupported; // device doesn't support BURST IO
                    }

                    Status = Status.Error;
                    ulSynchronizer.StopBackground(deviceID, functionType);
                    ReleaseTaskMutex(taskMutex);

                    return;
                }

                if (nonStreamedIOSaveState != nonStreamedIO)
                {
                    nonStreamedIO = nonStreamedIOSaveState;
                }

                // Counters restart for the new scan; a previousIndex of -1 makes the first
                // UpdateStatus count scans from the start of the buffer.
                UnderRun = false;
                CurrentULWriteIndex = 0; // we're starting over

                scanStartTime = Utility.GetCurrentTime();
                // The clamped rate is handed back to the caller through the ref parameter.
                scanRate = this.scanRate;

                // The status is read once right after starting, so Status shows the driver's state
                // rather than only the request.
                ulSynchronizer.GetStatus(deviceID, ref mccDaqStatus, ref currentCount, ref currentIndex, functionType);

                Status = mccDaqStatus;

                previousIndex = -1;
                TaskRunning = true;

                // At most one helper thread is started: the write-buffer thread when enabled,
                // otherwise the regenerate-status thread when enabled; Stop joins whichever
                // exists.
                if (!IsTracerDAQApplication())
                {
                    if (m_useUpdateWriteBufferThread)
                    {
                        UpdateWriteBuffer = true;
                        m_updateWriteBufferThread = new Thread(UpdateWriteBufferThread);
                        m_updateWriteBufferThread.Start();
                    }
                    else if (m_useHWRegenerateStatusThread)
                    {
                        m_hwRegenerateStatusThread = new Thread(CheckHardwareRegenerateStatus);
                        m_hwRegenerateStatusThread.Start();
                    }
                }
            }
            else
            {
                Status = Status.Idle; // done - not started
            }

            initialized = true;
        }

        /// <summary>
        /// Updates the current status of the analog output and digital output task.
        /// </summary>
        public override void UpdateStatus()
        {
            if (!CheckChannelList())
            {
                return;
            }

            // Driver status is read only for paced scans without override; otherwise Status
            // follows ErrorCode and TaskRunning.
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                bool autoStatusState = AutoStatus;

                // With AutoStatus on, the status and error-code mutexes are held for the whole
                // update and released below in the same order.
                if (autoStatusState)
                {
                    statusMutex.WaitOne();
                    errorCodeMutex.WaitOne();
                }
                // Once an error is stored the driver is not polled again, and the last counts are
                // reused.
                if (ErrorCode == Defines.SUCCESS)
                {
                    GalsarenDaq.Status mccDaqStatus = GalsarenDaq.Status.Idle;
                    ErrorCode = ulSynchronizer.GetStatus(deviceID, ref mccDaqStatus, ref currentCount, ref currentIndex, functionType);
                    Status = mccDaqStatus;
                }

                // Without the pacer a finite task is marked done when the device has received the
                // requested number of samples per channel.
                if (!usingPacer && m_finiteScan)
                {
                    if (TotalSamplesPerChannelReceivedByDevice >= numberOfScans)
                    {
                        taskDone = true;
                        TaskRunning = false;
                    }
                }

                // A negative index means nothing has been output yet, so the counts are left as
                // they are.
                if (currentIndex >= 0)
                {
                    if (currentIndex != previousIndex)
                    {
                        // currentCount counts samples over all channels, so dividing by
                        // channelCount gives samples per channel.
                        TotalSamplesPerChannelReceivedByDevice = currentCount / channelCount;

                        CheckTotalSamplesPerChannelGenerated();

                        // An index below the last one means the position wrapped past the end of
                        // the buffer, so totalCount is added back. Example: totalCount 1000, 2
                        // channels, previous 900, current 100 gives (100 - 900 + 1000) / 2 = 100
                        // scans; on the first poll previous is -1, so index 10 gives 11 / 2 = 5
                        // scans.
                        if (currentIndex < previousIndex)
                        {
                            ScanCount = ScanCount + (((int)currentIndex - previousIndex + totalCount) / channelCount);
                        }
                        else
                        {
                            ScanCount = ScanCount + (((int)currentIndex - previousIndex) / channelCount);
                        }
                        previousIndex = (int)currentIndex;
                    }
                }

                if (ErrorCode != Defines.SUCCESS)
                {
                    Status = Status.Error;
                }

                if (autoStatusState)
                {
                    statusMutex.ReleaseMutex();
                    errorCodeMutex.ReleaseMutex();
                }

            }
            else
            {
                if (ErrorCode != Defines.SUCCESS)
                {
                    Status = Status.Error;
                }
                else
                {
                    Status = TaskRunning ? Status.Running : Status.Idle;
                }
            }
            base.UpdateStatus();
        }

        /// <summary>
        /// Sets the new data to be written to the data buffer. 
        /// </summary>
        /// <param name="scanData">The data buffer to write to the UL.</param>
        /// <param name="scanRate">   The sample rate in Hertz; set to zero to use the current rate.</param>
        /// <remarks>
        /// The <paramref name="scanData" /> buffer is a 2-D array of dimensions number of channels and number of samples.
        /// </remarks>
        [Obfuscation(Exclude = false, Feature = ("default"), StripAfterObfuscation = false)]
        public unsafe override void SetNextScanData(Single[,] scanData, Single scanRate)
        {
            if (!CheckChannelList())
            {
                return;
            }

            // scanData must have one row per added channel, in the order AddChannel assigned
            // DataIndex; its column count is the number of samples.
            if (channelInfoList.Count == 0)
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_NotAPacedScan;
                Status = Status.Error;
                return;
            }

            else if (channelInfoList.Count != scanData.GetLength(0))
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_DataBlockSmallerThanRequired;
                return;
            }

            // xferMutex is held through packing, reallocation and any restart, and released at the
            // end of the method.
            xferMutex.WaitOne();
            bool neededToResize = false;
            int numSamples = scanData.GetLength(1);

            List<Int32> doPortsWritten = new List<int> { };
            // loadedData has one row per entry of channelNumberArray, so all digital channels
            // sharing a port collapse into a single row.
            Single[,] loadedData = new float[channelCount, numSamples];

            if (functionInfo.pacerSupport && !pacerOverride)
            {
                for (int i = 0; i < numSamples; i++)
                {
                    doPortsWritten.Clear();
                    int loadedDataIndex = 0;

                    // Analog rows are copied from the channel's DataIndex row; for a digital entry
                    // each DoChannel whose Channel equals the port adds its value, cast to int,
                    // times its Mask. Example: two lines with masks 1 and 4, both set to 1, give 1
                    // | 4 = 5; a value of 0.7 casts to 0 and adds nothing.
                    for (int j = 0; j < channelNumberArray.Length; j++)
                    {
                        if (channelTypeArray[j] == (int)ChannelType.Analog)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            loadedData[loadedDataIndex, i] = scanData[channelInfo.DataIndex, i];
                            loadedDataIndex++;
                        }
                        else
                        {
                            if (!doPortsWritten.Contains(channelNumberArray[j]))
                            {
                                int dioValue = 0;
                                Int32 PortNum = (Int32)channelNumberArray[j];
                                for (int k = 0; k < channelInfoList.Count; k++)
                                {
                                    channelInfo = (ChannelInfo)channelInfoList[k];
                                    if (channelInfo.Type == GalsarenDaq.ResourceType.DoChannel && channelInfo.Channel == PortNum)
                                    {
                                        dioValue = dioValue | ((int)scanData[k, i] * channelInfoList[k].Mask);
                                    }
                                }
                                // doPortsWritten is cleared for every sample, so each port is
                                // merged once per sample.
                                doPortsWritten.Add(PortNum);
                                loadedData[loadedDataIndex, i] = (Single)dioValue;
                                loadedDataIndex++;
                            }
                        }
                    }
                }

                // The buffer size is the smallest whole number of data blocks that reaches
                // minBufferSize. Example: minBufferSize 512, 100 samples and 3 channels give a
                // 300-value block, Ceiling(512 / 300) = 2, so totalCount becomes 600.
                int requiredBufferMultiple = functionInfo.minBufferSize;
                int adjustedTotalCount = ((int)Math.Ceiling((Double)requiredBufferMultiple / (scanData.GetLength(1) * channelCount))) * (scanData.GetLength(1) * channelCount);

                if (adjustedTotalCount != totalCount)
                {
                    neededToResize = true;
                    totalCount = adjustedTotalCount;
                }

                memory.Allocate(totalCount);

                // The block is written repeatCount times, scan by scan with channels interleaved
                // in array order, so the buffer holds whole copies of the data.
                UInt16* _scanData = (UInt16*)memory.Handle;
                int positionIndex = 0;
                int repeatCount = totalCount / (scanData.GetLength(1) * channelCount);

                for (int i = 0; i < repeatCount; i++)
                {
                    for (int j = 0; j < scanData.GetLength(1); j++)
                    {
                        for (int k = 0; k < channelCount; k++)
                        {
                            if (channelTypeArray[k] == (int)ChannelType.Analog)
                            {
                                channelInfo = channelInfos[channelIndexes[k]];
                                // Analog values are clamped to the channel limits and mapped
                                // linearly onto 0..maxCount. Example: limits -10 to 10 V, maxCount
                                // 65535 and 0 V give 65535 * 0.5 = 32767.5, cast to 32767.
                                currentFloatValue =
                                    (Single)Math.Min(channelInfo.UpperLimit,
                                    Math.Max(channelInfo.LowerLimit, loadedData[k, j]));
                                _scanData[positionIndex++] = (UInt16)(functionInfo.maxCount *
                                    ((currentFloatValue - channelInfo.LowerLimit) /
                                    (channelInfo.UpperLimit - channelInfo.LowerLimit)));
                            }
                            else
                            {
                                // Digital entries hold the merged port value, which is written
                                // unchanged as a raw count.
                                _scanData[positionIndex++] = (UInt16)loadedData[k, j];
                            }
                        }
                    }
                }

                // When the task is not running the new buffer is only stored; this.scanRate
                // changes only on the restart below.
                if (TaskRunning)
                {
                    // A new rate or a resized buffer takes effect only after the running scan is
                    // stopped and started again with the new settings. A rate of zero keeps the
                    // current rate; others are clamped before they are compared.
                    scanRate = scanRate > 0 ? Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate)) : this.scanRate;
                    if (this.scanRate != scanRate || neededToResize)
                    {
                        ulSynchronizer.StopBackground(deviceID, functionType);

                        this.scanRate = scanRate;
                        daqScanRate = (int)Math.Round(this.scanRate);

                        // The restart builds its options from Background and, with an external
                        // clock, ExtClock.
                        options = GalsarenDaq.Options.Background;

                        if (externalClock)
                        {
                            options = options | GalsarenDaq.Options.ExtClock;
                        }
                        ErrorCode = ulSynchronizer.DaqOutScan(deviceID, channelNumberArray, channelTypeArray, channelGainArray, channelCount, ref daqScanRate, totalCount, memory.Handle,
                            options);
                    }
                }
            }
            xferMutex.ReleaseMutex();
        }

        /// <summary>
        /// Get the raw data value equivalent to the Scan Data passed in 
        /// </summary>
        /// <param name="scanData">Scan Data value to be converted to a raw UL value</param>
        /// <param name="channelIndex">index of the channel data to be converted</param>
        /// <returns>returns the raw value</returns>
        [Obfuscation(Exclude = false, Feature = ("default"), StripAfterObfuscation = false)]
        protected override UInt16 GetRawDataValue(Single scanData, int channelIndex)
        {
            UInt16 ScaledData;
            float newScanData;

            // Only analog entries are scaled; digital values are cast to an unsigned 16-bit count,
            // so any fraction is dropped.
            if (channelTypeArray[channelIndex] == (Int16)ChannelType.Analog)
            {
                if (channelIndex >= 0)
                {
                    // The limits come from channelInfos through channelIndexes, the same mapping
                    // ProcessChannels built for array position channelIndex.
                    channelInfo = channelInfos[channelIndexes[channelIndex]];

                    // With dataReverse the clamped value is negated before scaling. Example:
                    // limits -10 to 10 V, maxCount 65535 and 5 V give -5 V, so 65535 * 5 / 20 =
                    // 16383.75, cast to 16383.
                    if (!functionInfo.dataReverse)
                    {
                        newScanData = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData));
                    }
                    else
                    {
                        newScanData = -1 * Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData));
                    }
                }
                else
                {
                    channelInfo = (ChannelInfo)ChannelInfoList[0];

                    newScanData = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, 0));
                }
                ScaledData = (UInt16)(functionInfo.maxCount * ((newScanData - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit)));
            }
            else
            {
                ScaledData = (UInt16)scanData;
            }
            return ScaledData;
        }

         /// <summary>
        /// Transfers the scan data from the buffer to the memory handle associated with the Universal Library function
        /// </summary>
        /// <param name="scanData">buffer to transfer scan data from</param>
        /// <param name="ulMemoryHandle">universal library memory handle to where the data is transferred</param> 
        /// <param name="ulBufferIndex">position in the ul buffer to start transferring the data</param>
        [Obfuscation(Exclude = false, Feature = ("default"), StripAfterObfuscation = false)]

        protected override unsafe void TransferScanDataToULBuffer(Single[,] scanData, IntPtr ulMemoryHandle, ref int ulBufferIndex)
        {
            // scanData is read scan by scan with channels interleaved, row j matching position j
            // of channelTypeArray; ulBufferIndex advances by ref, so the caller gets back the next
            // free position.
            UInt16* buffer = (UInt16*)ulMemoryHandle;

            int dataCounter = scanData.GetLength(1);

            for (int iScan = 0; iScan < dataCounter; iScan++)
            {
                for (int iChan = 0; iChan < channelCount; iChan++)
                {
                    // The break leaves only the channel loop, so once the task stops each later
                    // scan breaks at once and writes nothing more.
                    if (m_checkTaskRunningWhileGenerating && !TaskRunning) break;

                    // Analog values are scaled only in Scaled format; raw-format analog values and
                    // all digital values are cast directly.
                    if (channelTypeArray[iChan] == (int)ChannelType.Analog && DataFormat == DataFormat.Scaled)
                    {
                        buffer[ulBufferIndex++] = GetRawDataValue(scanData[iChan, iScan], iChan);
                    }
                    else
                    {
                        buffer[ulBufferIndex++] = (UInt16)scanData[iChan, iScan];
                    }
                    // Counts every value written, across all channels, towards the total since the
                    // last Stop.
                    m_totalNumberOfSamplesWritten++;
                }
            }
        }

        /// <summary>
        /// Adds the specified channel to the list of channels to be generated.
        /// </summary>
        /// <param name="channelInfo">The configured channel to be added to the channel list.</param>
        public override void AddChannel(ChannelInfo channelInfo)
        {
            // Set when an earlier digital channel already belongs to the same group, so groupCount
            // rises only for a group's first channel.
            Boolean NotFirstDoChannel = false;

            // ErrorCode is cleared before validation so an earlier error does not carry over; each
            // check below returns with its own code and Status Error, leaving the channel out of
            // the list.
            ErrorCode = Defines.SUCCESS;
            base.AddChannel(channelInfo);

            if (!IsValidDevice(channelInfo.DeviceID))
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_InvalidDevice;
                Status = Status.Error;
                return;
            }
            if (!DeviceDetected(deviceID, false))
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_DeviceNotDetected;
                Status = Status.Error;
                return;
            }
            if (channelInfo.Type != GalsarenDaq.ResourceType.AoChannel && channelInfo.Type != GalsarenDaq.ResourceType.DoChannel && channelInfo.Type != GalsarenDaq.ResourceType.DoPort)
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_BadChannelType;
                Status = Status.Error;
                return;
            }
            if (!ValidateChannel(channelInfo))
            {
                Status = Status.Error;
                return;
            }
            else
            {
                if (channelInfo.Type == GalsarenDaq.ResourceType.DoChannel)
                {
                    // A DoChannel whose mask covers a whole port is handled as a DoPort from here
                    // on.
                    if (IsPort(channelInfo.Mask))
                    {
                        channelInfo.Type = GalsarenDaq.ResourceType.DoPort;
                    }
                }

                if (channelInfo.Name != null && !channelInfo.Name.Equals(String.Empty))
                {
                    // When the name yields no channel number, the name itself is still checked:
                    // first by removing "ao" and parsing the rest, then by removing everything
                    // through "do". A missing substring gives IndexOf -1, which makes Remove throw
                    // and counts as a failed form. If either parse succeeds, Channel stays -1 and
                    // the range check below rejects it with ERROR_BadChannelNumber.
                    channelInfo.Channel = GetChannelNumberFromName(channelInfo);

                    if (channelInfo.Channel == -1)  // the channel came back invalid
                    {
                        try
                        {
                            Convert.ToInt32(channelInfo.Name.Remove(channelInfo.Name.ToLower().IndexOf("ao"), 2));
                        }
                        catch (Exception)
                        {
                            try
                            {
                                int aoIndex;
                                aoIndex = channelInfo.Name.ToLower().IndexOf("do");
                                Convert.ToInt32(channelInfo.Name.Remove(0, aoIndex + 2));
                            }
                            catch (Exception)
                            {
                                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_BadChannelType;
                                Status = GalsarenDaq.Status.Error;
                                return;
                            }
                        }
                    }
                }

                if (channelInfo.Type == GalsarenDaq.ResourceType.AoChannel)
                {
                    // Analog numbers are bounded by the Ao info at index 0 of
                    // compositeFunctionInfoList and digital numbers by the Do info at index 1, as
                    // loaded in the constructor.
                    if (channelInfo.Channel < 0 || channelInfo.Channel > compositeFunctionInfoList[0].numberOfChannels - 1)
                    {
                        ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_BadChannelNumber;
                        Status = Status.Error;
                        return;
                    }
                    else
                    {
                        // A range is picked from the requested limits; its code becomes the gain
                        // sent to DaqOutScan and its limits are used for scaling.
                        ResourceInfo aoResourceInfo = GetRangeInfoFromLimits(channelInfo.ExtendedAioInfo.RequestedUpperLimit, channelInfo.ExtendedAioInfo.RequestedLowerLimit, channelInfo.ExtendedAioInfo.MeasurementType);

                        channelInfo.Scale = aoResourceInfo.code;
                        channelInfo.LowerLimit = aoResourceInfo.lowerLimit;
                        channelInfo.UpperLimit = aoResourceInfo.upperLimit;

                        // ErrorCode is checked after the range values are copied, so a failed
                        // lookup still leaves them on this channelInfo but keeps the channel out
                        // of the list.
                        if (ErrorCode != Defines.SUCCESS)
                        {
                            Status = Status.Error;
                            return;
                        }
                    }
                }
                else
                {
                    // Special case to handle the digital outputs
                    if (channelInfo.Channel < 0 || channelInfo.Channel > compositeFunctionInfoList[1].numberOfChannels - 1)
                    {
                        ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_BadChannelNumber;
                        Status = Status.Error;
                        return;
                    }

                    // Digital channels use limits 0 to 1.
                    channelInfo.LowerLimit = 0;
                    channelInfo.UpperLimit = 1;
                }

                // Analog channels and ports are duplicates when number and type match; DoChannel
                // lines are duplicates when number and mask match, so several lines of one port
                // can be added.
                if (channelInfo.Type == GalsarenDaq.ResourceType.AoChannel || channelInfo.Type == GalsarenDaq.ResourceType.DoPort)
                {
                    for (int i = 0; i < channelInfoList.Count; i++)
                    {
                        if (channelInfoList[i].Channel == channelInfo.Channel && channelInfoList[i].Type == channelInfo.Type)
                        {
                            ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_ChannelAlreadyInList;
                            Status = Status.Error;
                            return;
                        }
                    }
                }
                else  // DoChannel
                {
                    for (int i = 0; i < channelInfoList.Count; i++)
                    {
                        if (channelInfoList[i].Channel == channelInfo.Channel && channelInfoList[i].Mask == channelInfo.Mask)
                        {
                            ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_ChannelAlreadyInList;
                            Status = Status.Error;
                            return;
                        }
                    }
                }

                // lastChannelIndex is the position of the last digital entry already in the list,
                // or 0 when there is none; it is found before this channel is added.
                int lastChannelIndex = 0;
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    if (channelInfoList[i].Type == GalsarenDaq.ResourceType.DoChannel || channelInfoList[i].Type == GalsarenDaq.ResourceType.DoPort)
                    {
                        lastChannelIndex = i;
                    }
                }

                if (channelInfo.Type == GalsarenDaq.ResourceType.DoChannel || channelInfo.Type == GalsarenDaq.ResourceType.DoPort)
                {
                    // The port width comes from the first resource of this device whose name
                    // occurs in the channel name and has no "/": 1stPortA and mask 0xFFFF give the
                    // standard width, 0xFF the expansion width, 0xF the quad width, and any other
                    // mask 0.
                    for (int i = 0; i < resourceInfos.Length; i++)
                    {
                        if (channelInfo.DeviceID == resourceInfos[i].deviceID && channelInfo.Name.Contains(resourceInfos[i].name) && !resourceInfos[i].name.Contains("/"))
                        {
                            if (resourceInfos[i].name == "1stPortA")
                            {
                                channelInfo.ExtendedDioInfo.PortWidth = (Int32)EvbeTix_ChannelPortMask.PORT_WIDTH_STANDARD; // 16 bits
                                break;
                            }
                            else
                            {
                                if (resourceInfos[i].mask == 0xFFFF)
                                {
                                    channelInfo.ExtendedDioInfo.PortWidth = (Int32)EvbeTix_ChannelPortMask.PORT_WIDTH_STANDARD; // 16 bits
                                    break;
                                }
                                else if (resourceInfos[i].mask == 0xFF)
                                {
                                    channelInfo.ExtendedDioInfo.PortWidth = (Int32)EvbeTix_ChannelPortMask.PORT_WIDTH_EXPANSION; // 8 bits
                                    break;
                                }
                                else if (resourceInfos[i].mask == 0xF)
                                {
                                    channelInfo.ExtendedDioInfo.PortWidth = (Int32)EvbeTix_ChannelPortMask.PORT_WIDTH_EXPANSION_QUAD; // 4 bits
                                    break;
                                }
                                else
                                {
                                    channelInfo.ExtendedDioInfo.PortWidth = 0; // unsupported
                                    break;
                                }
                            }
                        }
                    }

                    // Digital groups must arrive in order: a new channel's group equals the last
                    // digital channel's group or the next number. Example: after group 1, groups 1
                    // and 2 are accepted while 3 is rejected, and RemoveChannelGroup is called for
                    // the rejected number.
                    if (channelInfoList.Count > 0 && channelInfo.GroupNumber >= 0)
                    {
                        if (channelInfo.GroupNumber != channelInfoList[lastChannelIndex].GroupNumber && channelInfo.GroupNumber != channelInfoList[lastChannelIndex].GroupNumber + 1)
                        {
                            ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_GroupsOutofOrder;
                            Status = Status.Error;
                            RemoveChannelGroup(channelInfo.GroupNumber);
                            return;
                        }
                    }

                    // With one channel for all lines, each port in a group gets a ShiftIndex: a
                    // port already in the group reuses its index, otherwise the highest index
                    // found plus that entry's PortWidth. Example: entries with ShiftIndex 0 and 8,
                    // the latter with PortWidth 8, give 16; a group's first entry gets Math.Max(0,
                    // -1) + 0 = 0.
                    if (channelInfo.ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        if (channelInfoList.Count == 0)
                        {
                            channelInfo.ExtendedDioInfo.ShiftIndex = 0;
                        }
                        else
                        {
                            int maxShiftIndex = -1;
                            int bitCount = 0;
                            bool foundMatchingChannel = false;
                            for (int i = 0; i < channelInfoList.Count; i++)
                            {
                                if (channelInfoList[i].Type == GalsarenDaq.ResourceType.DoChannel || channelInfoList[i].Type == GalsarenDaq.ResourceType.DoPort)
                                {
                                    if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                                    {
                                        if (maxShiftIndex < channelInfoList[i].ExtendedDioInfo.ShiftIndex)
                                        {
                                            maxShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
                                            bitCount = channelInfoList[i].ExtendedDioInfo.PortWidth;
                                        }
                                        if (channelInfoList[i].Channel == channelInfo.Channel)
                                        {
                                            channelInfo.ExtendedDioInfo.ShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
                                            foundMatchingChannel = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!foundMatchingChannel)
                            {
                                channelInfo.ExtendedDioInfo.ShiftIndex = Math.Max(0, maxShiftIndex) + bitCount;
                            }
                        }
                    }

                    for (int i = 0; i < channelInfoList.Count; i++)
                    {
                        if (channelInfoList[i].Type == GalsarenDaq.ResourceType.DoChannel || channelInfoList[i].Type == GalsarenDaq.ResourceType.DoPort)
                        {
                            if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                            {
                                NotFirstDoChannel = true;
                                break;
                            }
                        }
                    }
                }

                // DataIndex is the channel's position in channelInfoList, which is also its row in
                // the scanData passed to SetNextScanData.
                channelInfo.DataIndex = channelInfoList.Count;
                channelInfoList.Add(channelInfo);

                taskDone = true;

                if (channelInfo.Type == GalsarenDaq.ResourceType.DoChannel || channelInfo.Type == GalsarenDaq.ResourceType.DoPort)
                {
                    if (NotFirstDoChannel == false)
                    {
                        groupCount++;
                    }

                    CalculateBitCounts();

                    // A GroupInfo is appended when the group number equals the number of groups so
                    // far, so groups are numbered 0, 1, 2 in order; a repeated group finds its
                    // existing entry.
                    if (groupInfoList.Count == channelInfo.GroupNumber)
                    {
                        groupInfoList.Add(new GroupInfo(channelInfo.GroupNumber, channelInfo.ExtendedDioInfo.BitGrouping, channelInfo.ExtendedDioInfo.PortWidth));
                    }


                    // The last group gets one more reference and this channel's bits; its port
                    // width grows only when the channel joins the previous digital entry's group
                    // on a different port number.
                    if (groupInfoList.Count > 0 && channelInfo.GroupNumber == groupInfoList[groupInfoList.Count - 1].groupNumber)
                    {
                        groupInfoList[groupInfoList.Count - 1].channelRefCount++;
                        groupInfoList[groupInfoList.Count - 1].groupBitCount += channelInfo.ExtendedDioInfo.BitCount;

                        if (channelInfoList.Count > 1)
                        {
                            if (channelInfoList[lastChannelIndex].Type == GalsarenDaq.ResourceType.DoChannel || channelInfoList[lastChannelIndex].Type == GalsarenDaq.ResourceType.DoPort)
                            {
                                if (channelInfo.GroupNumber == channelInfoList[lastChannelIndex].GroupNumber && channelInfo.Channel != channelInfoList[lastChannelIndex].Channel)
                                {
                                    groupInfoList[groupInfoList.Count - 1].groupPortWidth += channelInfo.ExtendedDioInfo.PortWidth;
                                }
                            }
                        }
                    }
                }
            }
        }  // method AddChannel()

        /// <summary>
        /// Verify the type is valid for the channel info
        /// </summary>
        /// <param name="type">type to be checked </param>
        /// <param name="channelInfo">Channel Info parameters to check</param>
        /// <returns>returns valid or not</returns>
        [Obfuscation(Exclude = false, Feature = ("default"), StripAfterObfuscation = false)]
        protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, ChannelInfo channelInfo)
        {
            string name = channelInfo.Name;

            // A DoChannel whose name has no "/" is validated as a port.
            if (type == GalsarenDaq.ResourceType.DoChannel)
            {
                if (!name.Contains("/"))
                {
                    type = GalsarenDaq.ResourceType.DoPort;
                }
            }
            if (type == GalsarenDaq.ResourceType.AoChannel)
            {
                // Example: "AO2" lowered has "ao" at 0, so Remove(0, 2) leaves "2", which parses;
                // a name without "ao" makes Remove throw and returns false.
                try 
                {
                    Convert.ToInt32(name.Remove(name.ToLower().IndexOf("ao"), 2));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.DoChannel)
            {
                try 
                {
                    // Everything through the first "do" is removed and the rest must parse.
                    // Example: "port/do5" has "do" at 5, so Remove(0, 7) leaves "5".
                    int aoIndex;
                    aoIndex = name.ToLower().IndexOf("do");
                    Convert.ToInt32(name.Remove(0, aoIndex + 2));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.DoPort)
            {
                // Port names are matched case-sensitively on PortA or AuxPort.
                if (name.Contains("PortA") || name.Contains("AuxPort"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops the analog output and digital output background task.
        /// </summary>
        public override void Stop()
        {
            // TaskRunning is cleared before the helper threads are joined; each Join blocks until
            // its thread returns, and the fields are nulled so a later Start creates new threads.
            m_outputScanStarting = false;
            m_firstWriteWhileIdle = true;

            TaskRunning = false;

            base.Stop();

            if (m_updateWriteBufferThread != null)
            {
                m_updateWriteBufferThread.Join();
                m_updateWriteBufferThread = null;
            }

            if (m_hwRegenerateStatusThread != null)
            {
                m_hwRegenerateStatusThread.Join();
                m_hwRegenerateStatusThread = null;
            }

            if (m_smallFiniteScanStatusThread != null)
            {
                m_smallFiniteScanStatusThread.Join();
                m_smallFiniteScanStatusThread = null;
            }

            // For a finite scan the status is polled once more, and a task still reported running
            // after the stop becomes an error.
            if (m_finiteScan)
            {
                UpdateStatus();
                if (Status == GalsarenDaq.Status.Running)
                {
                    ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_DeviceReturnedAnError1234;
                    Status = GalsarenDaq.Status.Error;
                }
            }

            // Write positions and counters are reset so the next Start begins with an empty write
            // history; setting m_useStartBuffer makes that Start write m_startBuffer again.
            BufferWriteIndex = 0;
            CurrentULWriteIndex = 0;
            m_underRun = false;
            m_firstWriteBlockSize = 0;

            m_totalNumberOfSamplesWritten = 0;
            m_availableSpace = 0;
            m_useStartBuffer = true;
            SamplesWrittenSinceStart = 0;

            // The background operation is stopped through the synchronizer when UL calls are
            // synchronized, otherwise directly through CbwApi.
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                if (synchronizeULCalls)
                {
                    ulSynchronizer.StopBackground(deviceID, functionType);
                }
                else
                {
                    CbwApi.Instance.StopIOBackground(deviceID, (int)functionType);
                }
            }

            // The task mutex taken in Start is released last, after the hardware has been stopped.
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// Writes data to the memory buffer while the task is running.
        /// </summary>
        /// <param name="scanData">The data buffer to write to the memory buffer.</param>
        /// <param name="timeOutValue">The timeout value to wait for the background process to finish regenerating the buffer.</param>
        /// <param name="timedOut">true/false if timeout exceeded on method call</param>
        /// <returns>returns the number of samples per channel to be regenerated</returns>
        [Obfuscation(Exclude = false, Feature = ("default"), StripAfterObfuscation = false)]
        protected unsafe override int WriteToBufferWhileRunning(Single[,] scanData, double timeOutValue, out bool timedOut)
        {
            // scanData.Length counts all elements, rows times columns, so the whole block must fit
            // in the output buffer.
            if (scanData.Length > totalCount)
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.ERROR_GenerateDataBufferTooSmall;
                timedOut = false;
                return 0;
            }

            m_timeOutStopwatch.Reset();
            m_timeOutStopwatch.Start();
            // The regenerate buffer is reused when big enough and only ever grown, never shrunk.
            if (m_regenerateBuffer == null || m_regenerateBuffer.Length < scanData.Length)
            {
                m_regenerateBuffer = new UInt16[scanData.Length];
            }
            m_samplesToRegenPerChannel = scanData.GetLength(1);

            int returnValue = 0;
            timedOut = false;

            int regenBufferIndex = 0;
            // Values are packed under m_regenMonitor, scan by scan with channels interleaved,
            // using the same conversion as TransferScanDataToULBuffer.
            lock (m_regenMonitor)
            {
                for (int i = 0; i < m_samplesToRegenPerChannel; i++)
                {
                    for (int j = 0; j < channelCount; j++)
                    {
                        if (m_checkTaskRunningWhileGenerating && !TaskRunning) break;

                        channelInfo = ChannelInfoList[channelIndexes[j]];
                        // Scale to data if this is an analog output channel
                        if (channelTypeArray[j] == (Int32)ChannelType.Analog)
                        {
                            if (DataFormat == DataFormat.Scaled)
                            {
                                m_regenerateBuffer[regenBufferIndex++] = GetRawDataValue(scanData[j, i], j);
                            }
                            else
                            {
                                m_regenerateBuffer[regenBufferIndex++] = (UInt16)scanData[j, i];
                            }
                        }
                        else  // digital just copy directly
                        {
                            m_regenerateBuffer[regenBufferIndex++] = (UInt16)scanData[j, i];
                        }
                    }
                }
            }

            // m_regenComplete is cleared first; RegenerateData runs only when m_regenerate is
            // false, with the timeout truncated to an int, and the samples per channel are
            // returned either way.
            m_regenComplete = false;
            if (!m_regenerate)
            {
                RegenerateData((int)timeOutValue, ref timedOut);
            }
            returnValue = m_samplesToRegenPerChannel;
            return returnValue;
        }

        /// <summary>
        /// Allocate the memory buffer 
        /// </summary>
        /// <param name="scanDataLength">size of the scan data to allocate</param>
        [Obfuscation(Exclude = false, Feature = ("default"), StripAfterObfuscation = false)]
        protected override void SetBufferSizeAndAllocate(int scanDataLength)
        {
            // An existing buffer of the same size is kept, so repeated writes of equal length do
            // not reallocate.
            if (memory.Handle != IntPtr.Zero && scanDataLength == totalCount) return;

            m_minimumInitialWriteCount = (int)DaqDevInfoApi.Instance.GetDACFifoSize(deviceType);

            // A leftover too-small error is cleared because a new size is being set now.
            if (ErrorCode == (int)EvbeTix_DAQ_Errors.ERROR_ScanDataLengthTooSmall)
            {
                ErrorCode = (int)EvbeTix_DAQ_Errors.SUCCESS;
            }

            totalCount = scanDataLength;

            // Continuous scans get four times the data length, then doubling until the buffer
            // holds at least two seconds of samples at the maximum rate for every entry in
            // ChannelInfoList. Example: 1000 values, 10000 Hz and 2 channels give 4000, doubled to
            // 64000 to reach 40000.
            if (!m_finiteScan)
            {
                totalCount = totalCount * 4;  // This is to make sure that round off errors at the slowest rate don't cause a underrun.
                float bufferSizeForRoundOffError = 2.0f * MaxHWPacedRate * ChannelInfoList.Count;
                while (totalCount < bufferSizeForRoundOffError)
                {
                    totalCount = totalCount * 2;
                }
            }
            // A Do function with a 32-bit port width doubles the count again.
            if (FunctionType == FunctionType.Do)
            {
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    totalCount *= 2;
                }
            }
            memory.Allocate(totalCount);
            // The new buffer is marked empty, and Start refuses to run with kNOTHING_TO_RUN while
            // this flag stays set.
            m_outputBufferEmpty = true;
        } // method SetBufferSizeAndAllocate()
        #endregion
    }

}
