/*
 * Drives the analog outputs of one device in one of two ways: it hands a buffer of raw counts to a
 * hardware-paced background scan, or it writes each sample from a software-paced thread of its
 * own. AddChannel accepts only consecutive channels that share their requested limits.
 * ProcessChannels then derives the channel span, the offset-to-list map and the rate bounds, which
 * SingleIO, Start and the data-setting methods all index by. On the paced path, data is converted
 * to counts in unmanaged memory, Start launches AoScan, and UpdateStatus turns buffer-index
 * movement into scan counts. On the software path, SetNextScanData fills the beta and alpha blocks
 * in turn and ScanLoopThread drains them; SingleIO and Start take the task mutex, and Stop gives
 * it back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using System.Diagnostics;
using System.Reflection;

namespace EvbeTix
{
    /// <summary>
    /// This class is used to control the use of Analog output devices via the Universal
    /// Library.  This class uses the Daq API provided with the Universal Library 
    /// to communicate with the Analog Outputs.
    /// </summary>
    [Obfuscation(Exclude= true, ApplyToMembers= true)]
    public class AoDaqController : OutputDaqController
    {
        /// <summary>
        /// Holds the last block of scan data accepted on the paced path, stored as double whatever
        /// the input type. When m_useStartBuffer is set, Start writes it out again through
        /// WriteToBufferOnRestart. Stop sets that flag, so a stopped scan restarts with the same
        /// data.
        /// </summary>
        protected double[,] m_startBuffer;

        /// <summary>
        /// Constructor that allows you to specify which board to associate with this instance of the class.  
        /// </summary>
        /// <param name="deviceID">the device index number to associate with this instance of this class</param>
        public AoDaqController(int deviceID) : base(deviceID, GalsarenDaq.FunctionType.Ao)
        {
            // Device-specific setup runs only when base construction left ErrorCode at zero. The
            // pacer flag and stopwatch below are set either way.
            if (ErrorCode == 0)
            {
                // Trigger information is fetched only for the listed device type codes; for all
                // others triggerInfo keeps whatever the base left in it.
                if (deviceType == 197 || deviceType == 198 || deviceType == 274 || deviceType == 297 || deviceType == 298 || deviceType == 289 || deviceType == 281 || deviceType == 290 || deviceType == 310 || deviceType == 317 || deviceType == 318)
                {
                    DaqDevInfoApi.Instance.GetTriggerInfo(deviceID, ref triggerInfo);
                }
                // The starting free space is a quarter of BufferWriteIndex as it stands after base
                // construction.
                AvailableSpace = BufferWriteIndex / 4;
                m_totalNumberOfSamplesWritten = 0;
                // The mutex name carries the device number, so controllers built for different
                // devices get different names, while controllers for the same device share one.
                taskMutex = new TaskMutex("MCC-Daq AoScan Dev#" + deviceID.ToString(CultureInfo.InvariantCulture));
            }

            canUsePacer = true;
            swPacerStopWatch = new Stopwatch();
        }

        /// <summary>
        /// Rebuilds the channel layout from channelInfoList: the first and last channel numbers, a
        /// map from channel offset to list position, and the scan-rate bounds. It then resets the
        /// write positions and lets the base finish. It must run after the channel list changes and
        /// before SingleIO or Start, since both index through channelIndexes.
        /// </summary>
        public override void ProcessChannels()
        {
            if (!CheckChannelList())
                return;

            // find the first and last channel
            firstChannel = Int32.MaxValue;
            // The sentinels make the first entry replace both bounds.
            lastChannel = Int32.MinValue;
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                if (firstChannel > channelInfoList[i].Channel)
                    firstChannel = channelInfoList[i].Channel;
                if (lastChannel < channelInfoList[i].Channel)
                    lastChannel = channelInfoList[i].Channel;
            }

            // The span covers every channel number from first to last; for example, channels 2, 3
            // and 4 give 4 - 2 + 1 = 3. With channels added through AddChannel, each one exactly
            // one above the previous, the span equals the list count.
            channelCount = lastChannel - firstChannel + 1;
            channelIndexes = new int[channelCount];
            for (int i = 0; i < channelCount; i++)
            {
                // An offset stays -1 when no listed channel has that number, or when the matching
                // channel has a negative DataIndex. The converters write the count for zero,
                // clamped to the limits, for such offsets.
                channelIndexes[i] = -1;
                int curChil = i + firstChannel;
                for (int j = 0; j < channelInfoList.Count; j++)
                {
                    // If more than one entry matched, the last would win; AddChannel rejects
                    // duplicate channel numbers, so at most one matches.
                    if (channelInfoList[j].DataIndex >= 0
                        && channelInfoList[j].Channel == curChil)
                        channelIndexes[i] = j;
                }
            }

            // The hardware limits apply only with pacer support and no override. Simultaneous
            // devices keep the full rate; otherwise the rate is shared, so 100000 with 4 channels
            // gives 25000 per scan.
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                if (functionInfo.simultSupport)
                    maxScanRate = functionInfo.maxHWPacedRate;
                else
                    maxScanRate = Math.Min(functionInfo.maxHWPacedRate, functionInfo.maxHWPacedRate / (float)channelCount);
                minScanRate = functionInfo.minHWPacedRate;
            }
            else
            {
                // Software pacing always shares the rate across channels, e.g. 1000 with 2
                // channels gives 500.
                maxScanRate = Math.Min(functionInfo.maxSWPacedRate, functionInfo.maxSWPacedRate / (float)channelCount);
                minScanRate = functionInfo.minSWPacedRate;
            }

            // A new layout starts with empty write accounting, so the free-space arithmetic in
            // UpdateStatus does not mix the old and new channel counts.
            BufferWriteIndex = 0;
            CurrentWritePosition = 0;
            m_idleWriteCount = 0;

            base.ProcessChannels();
        }

        /// <summary>
        /// Writes one value per channel at once with AOut, under the task mutex and after any
        /// background output is stopped. A value outside the requested limits ends the call with
        /// error 3119 and records the value and the channel offset. On success the per-channel
        /// received count goes up by one and ScanCount becomes 1.
        /// </summary>
        public override void SingleIO(Single[] scanData, double timeOutValue, out bool timedOut)
        {
            int currentChannel = firstChannel;
            timedOut= false;
            // The cast applies to timeOutValue before the multiply, so fractional milliseconds are
            // dropped. For example, 2.7 ms with a frequency of 10,000,000 gives 2 * 10,000,000 /
            // 1000 = 20,000 ticks.
            Int64 ticksTimeout = 0;
            Int64 ticksBegin, ticksNow;
            UInt16 currentUshortValue;

            // Converts milliseconds to stopwatch ticks using the stopwatch frequency. A timeout of
            // zero or less disables the timeout check.
            ticksTimeout = (Int64)timeOutValue * Stopwatch.Frequency / 1000;

            // If the mutex cannot be taken, the call returns with no error set and timedOut left
            // false.
            if (!AcquireTaskMutex(taskMutex))
                return;

            // Need to make sure that background I/O is stopped
			// otherwise CbwApi.cbAOut is not going to work
			ulSynchronizer.StopBackground(deviceID, functionType);

            // The stopwatch is started without a reset, so its ElapsedTicks can carry time from
            // earlier calls. That is why the timeout is measured against ticksBegin instead of
            // zero.
            m_SingleIoStopWatch.Start();

            // The position before the loop is kept, and each channel written advances
            // CurrentWritePosition by one.
            this.PreviousWritePosition = CurrentWritePosition;
            ticksBegin = m_SingleIoStopWatch.ElapsedTicks;

            for (int i = 0; i < channelCount; i++)
            {
                CurrentWritePosition++;
                channelInfo = channelInfoList[i];
                // The value is read from scanData at the DataIndex of the list entry that
                // channelIndexes maps offset i to. The limits come from list position i.
                currentFloatValue = scanData[channelInfoList[channelIndexes[i]].DataIndex];
                
                // The check uses the requested limits and the raw value, before any unit change.
                // Channels already written in this call keep their new outputs. The mutex is
                // released on this early return so that later calls can take it.
                if (currentFloatValue < channelInfo.ExtendedAioInfo.RequestedLowerLimit
                    || currentFloatValue > channelInfo.ExtendedAioInfo.RequestedUpperLimit)
                {
                    Status = GalsarenDaq.Status.Error;
                    ErrorCode = 3119;
                    m_overrangeData = currentFloatValue;
                    m_overrangeChannel = i;
                    ReleaseTaskMutex(taskMutex);
                    return;
                }
                
                // For current channels with scaled data and a requested upper limit below 1, the
                // value is multiplied by 1000 before it is placed against LowerLimit and
                // UpperLimit; 0.02 becomes 20.
                if(channelInfo.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Current
                    && dataFormat == DataFormat.Scaled
                    && channelInfo.ExtendedAioInfo.RequestedUpperLimit < 1f)
                    currentFloatValue *= 1000;

                if (channelIndexes[i] >= 0)
                {
                    // Scaled values become counts as maxCount * (v - lower) / (upper - lower),
                    // truncated. With maxCount 65535, limits -10 to 10 and v = 0, that is 65535 *
                    // 10 / 20 = 32767.5, giving 32767. Raw values are taken as counts directly.
                    if (dataFormat == DataFormat.Scaled)
                        currentUshortValue = (UInt16)(functionInfo.maxCount * (currentFloatValue - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
                    else
                        currentUshortValue = (UInt16)(currentFloatValue);
                }
                else
                    currentUshortValue = (UInt16)(functionInfo.maxCount * (-channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));

                // Channels are addressed by number starting at firstChannel, not by list position.
                // ErrorCode holds the result of the most recent AOut, and the loop goes on to
                // later channels regardless.
                ErrorCode = CbwApi.Instance.AOut(deviceID, currentChannel, channelInfo.Scale, currentUshortValue);
                currentChannel++;

                ticksNow = m_SingleIoStopWatch.ElapsedTicks;
                // The timeout is tested after each channel. With ticksTimeout at 20,000 and 25,000
                // ticks elapsed after the second channel, the loop breaks and the remaining
                // channels are not written.
                if (timeOutValue <= 0)
                    timedOut = false;
                else
                {
                    if (ticksNow - ticksBegin > ticksTimeout)
                        timedOut = true;
                    else
                        timedOut = false;
                }

                if (timedOut)
                    break;
            }

            m_SingleIoStopWatch.Stop();

            // A timed-out call with no AOut error still counts as one completed scan.
            if (ErrorCode != 0)
                Status = GalsarenDaq.Status.Error;
            else
            {
                TotalSamplesPerChannelReceivedByDevice++;
                ScanCount = 1;
            }

            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// Double-input counterpart of the Single overload, with the same mutex handling, range
        /// check, milliamp scaling, conversion and timeout rules.
        /// </summary>
        public override void SingleIO(double[] scanData, double timeOutValue, out bool timedOut)
        {
            int currentChannel = firstChannel;
            timedOut = false;
            Int64 ticksTimeout = 0;
            Int64 ticksBegin, ticksNow;
            UInt16 currentUshortValue;

            ticksTimeout = (Int64)timeOutValue * Stopwatch.Frequency / 1000;

            if (!AcquireTaskMutex(taskMutex))
                return;

            // Need to make sure that background I/O is stopped
            // otherwise CbwApi.cbAOut is not going to work
            ulSynchronizer.StopBackground(deviceID, functionType);

            m_SingleIoStopWatch.Start();
            ticksBegin = m_SingleIoStopWatch.ElapsedTicks;

            this.PreviousWritePosition = CurrentWritePosition;

            for (int i = 0; i < channelCount; i++)
            {
                CurrentWritePosition++;
                channelInfo = channelInfoList[i];
                currentDoubleValue = scanData[channelInfoList[channelIndexes[i]].DataIndex];

                if (currentDoubleValue < channelInfo.ExtendedAioInfo.RequestedLowerLimit
                    || currentDoubleValue > channelInfo.ExtendedAioInfo.RequestedUpperLimit)
                {
                    Status = GalsarenDaq.Status.Error;
                    ErrorCode = 3119;
                    m_overrangeData = currentDoubleValue;
                    m_overrangeChannel = i;
                    ReleaseTaskMutex(taskMutex);
                    return;
                }

                if (channelInfo.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Current
                    && dataFormat == DataFormat.Scaled
                    && channelInfo.ExtendedAioInfo.RequestedUpperLimit < 1f)
                    currentDoubleValue *= 1000;

                if (channelIndexes[i] >= 0)
                {
                    // maxCount is widened to Single, and the expression is then evaluated in
                    // double because currentDoubleValue is double.
                    if (dataFormat == DataFormat.Scaled)
                        currentUshortValue = (UInt16)((Single)functionInfo.maxCount * (currentDoubleValue - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
                    else
                        currentUshortValue = (UInt16)currentDoubleValue;
                }
                else
                    currentUshortValue = (UInt16)(functionInfo.maxCount * (-channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));

                ErrorCode = CbwApi.Instance.AOut(deviceID, currentChannel, channelInfo.Scale, currentUshortValue);
                currentChannel++;

                ticksNow = m_SingleIoStopWatch.ElapsedTicks;
                if (timeOutValue <= 0)
                    timedOut = false;
                else
                {
                    if (ticksNow - ticksBegin > ticksTimeout)
                        timedOut = true;
                    else
                        timedOut = false;
                }

                if (timedOut)
                    break;
            }

            m_SingleIoStopWatch.Stop();

            if (ErrorCode != 0)
                Status = GalsarenDaq.Status.Error;
            else
            {
                TotalSamplesPerChannelReceivedByDevice++;
                ScanCount = 1;
            }

            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// On the paced path, Start clamps the rate, sets the scan options and starts a background
        /// AoScan over the memory filled by SetNextScanData. It then starts at most one helper
        /// thread. On the software path it starts ScanLoopThread instead. The rate actually used is
        /// written back through scanRate.
        /// </summary>
        public override void Start(ref Single scanRate, int numberOfScans)
        {
            if (!OkToStart())
                return;

            m_updateWriteBufferThreadStarted = false;

            if (!CheckChannelList())
                return;

            GalsarenDaq.Status status = GalsarenDaq.Status.Idle;
            Boolean hiresRate = false;

            currentCount = 0;
            // While this flag is set, SetNextScanData skips its limit on writes made while idle.
            // Stop clears it.
            m_outputScanStarting = true;

            //make sure the resources are available
            base.Start(ref scanRate, numberOfScans);
            if (ErrorCode != 0)
                return;

            // After an underrun, the mutex from the previous run is given back first so that the
            // acquire below can succeed. Any exception from that release is ignored.
            if (UnderRun)
            {
                try
                {
                    ReleaseTaskMutex(taskMutex);
                }
                catch (System.Exception)
                {
                }
            }
            if (!AcquireTaskMutex(taskMutex))
                return;

            // The rate is clamped to [minHWPacedRate, maxScanRate]: a request of 200000 with a
            // maximum of 25000 gives 25000. daqScanRate rounds, so 1234.6 gives 1235.
            this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate));
            daqScanRate = (int)Math.Round(this.scanRate);

            // Hardware pacing needs pacer support, no override, and RealTimeOutput; anything else
            // falls to the software loop.
            if (functionInfo.pacerSupport && !pacerOverride && RealTimeOutput)
            {
                // A fractional rate uses hi-res mode when the device supports it. Otherwise the
                // rate is truncated with a floor of 1, so 99.7 gives 99.
                if (this.scanRate % 1 > 0 && functionInfo.supportsHiResRate)
                    hiresRate = true;
                else
                {
                    daqScanRate = (int)Math.Truncate(this.scanRate);
                    daqScanRate = Math.Max(daqScanRate, 1);
                }

                usingPacer = true;
                int lowChan = firstChannel;
                int highChan = lastChannel;
                // AoScan is given the length of the sample buffer, totalCount, not numberOfScans.
                int scanCount = totalCount;

                // Starting needs allocated memory and a buffer that is not flagged empty.
                // Otherwise the result is error 3114 and the mutex is released.
                if (memory.Handle == System.IntPtr.Zero || m_outputBufferEmpty)
                {
                    Status = GalsarenDaq.Status.Error;
                    ErrorCode = 3114;
                    ReleaseTaskMutex(taskMutex);
                    return;
                }

                if (m_useStartBuffer && m_startBuffer != null)
                {
                    WriteToBufferOnRestart(m_startBuffer);
                }

                // Output always runs in the background; zero scans makes it continuous.
                options = GalsarenDaq.Options.Background;
                if (numberOfScans == 0)
                    options |= GalsarenDaq.Options.Continuous;

                // For IOtechDesigned devices in streamed mode, a prime count is written through
                // SetConfig. A finite scan uses the first block, capped at
                // NONSTREAMED_IOBUFFER_SIZE; a continuous scan uses half of it, so a first block
                // of 2048 gives 1024.
                if (IOtechDesigned && !nonStreamedIO)
                {
                    if (m_finiteScan)
                    {
                        m_primeCount = m_firstWriteBlockSize;
                        if (m_primeCount > NONSTREAMED_IOBUFFER_SIZE)
                            m_primeCount = NONSTREAMED_IOBUFFER_SIZE;
                    }
                    else
                    {
                        m_primeCount = (m_firstWriteBlockSize / 2);
                    }
                    // set the nonstreamed dac prime count
                    int nonstreamedioreg = 277; // magic number
                    CbwApi.Instance.SetConfig(2, deviceID, 0, nonstreamedioreg, m_primeCount);
                }

                // Non-streamed I/O is forced for buffers of fewer than 256 samples, only for this
                // AoScan call. The previous setting is put back after a successful start and
                // when the first block is too small.
                bool previousNonstreamedIOState = nonStreamedIO;
                if (IOtechDesigned && totalCount < 256)
                    nonStreamedIO = true;

                m_numberOfRequestedSamples = numberOfScans;

                // Basic or gated trigger mode with a type other than None adds ExtTrigger after
                // SetTrigger is called.
                if (m_triggerMode == TriggerMode.Basic && m_basicTrigger.Type != BasicTriggerType.None) //trigger is used for analog out
                {
                    ErrorCode = SetTrigger();
                    options = options | GalsarenDaq.Options.ExtTrigger;
                }
                else if (m_triggerMode == TriggerMode.Gated && m_gatedTrigger.Type != GatedTriggerType.None)
                {
                    ErrorCode = SetTrigger();
                    options = options | GalsarenDaq.Options.ExtTrigger;
                }

                // The remaining flags are ORed in one by one from the controller's settings, so
                // options collects every mode that applies.
                if (externalClock)
                    options = options | GalsarenDaq.Options.ExtClock;

                if (functionInfo.simultSupport)
                {
                    options = options | GalsarenDaq.Options.Simultaneous;
                }

                if (adcClock)
                    options = options | GalsarenDaq.Options.AdcClock;

                if (AdcClockTrig)
                    options = options | GalsarenDaq.Options.AdcClockTrig;

                if (nonStreamedIO)
                    options = options | GalsarenDaq.Options.NonStreamedIO;

                if (hiresRate)
                {
                    options = options | GalsarenDaq.Options.HiResRate;
                    // In hi-res mode the rate is passed in thousandths and truncated: 1234.567
                    // becomes 1234567.
                    daqScanRate = (int)(1000 * this.scanRate);
                }

                // Any previous background output is stopped before a new one is started.
                ulSynchronizer.StopBackground(deviceID, functionType);


                // -1 makes the first UpdateStatus treat any index of zero or more as new.
                currentIndex = previousIndex = -1;
                ScanStarted = false;
                
                double er = 0.01; // the expected relative accuracy of the scan-rate
                // A continuous scan fails with 3133 when the first block per channel is smaller
                // than the minimum block the device needs for this rate. The mutex and the
                // non-streamed setting are given back on this path.
                this.m_minimumInitialWriteCount = DaqDevInfoApi.Instance.GetScanRateBlocksize((ushort)this.deviceType, channelInfoList.Count, scanCount, this.scanRate, er);
                // The per-channel size of the first block uses integer division. A first block of
                // 1000 over 2 channels is 500; against a minimum of 800 this fails.
                if (!this.m_finiteScan && this.m_minimumInitialWriteCount > 0 && (this.m_firstWriteBlockSize / this.channelInfoList.Count) < this.m_minimumInitialWriteCount)
                {
                    ErrorCode = 3133;
                    nonStreamedIO = previousNonstreamedIOState;
                    ReleaseTaskMutex(taskMutex);
                    return;
                }
                // The first channel's Scale applies to the whole scan. AddChannel keeps the
                // requested limits equal across channels unless the device ignores range.
                ErrorCode = ulSynchronizer.AoScan(deviceID, lowChan, highChan, scanCount, ref daqScanRate, channelInfoList[0].Scale, memory.Handle, options);
                // The device may return an adjusted rate through daqScanRate. In hi-res mode it
                // comes back in thousandths, so 1234567 gives 1234.567 for the float rate and 1234
                // for the integer one.
                if (hiresRate)
                {
                    this.scanRate = daqScanRate / 1000.0f;
                    daqScanRate = daqScanRate / 1000;
                }

                if (ErrorCode != 0)
                {
                    // The two device codes are translated to this library's codes, and the
                    // background output is stopped before the mutex is released.
                    if (ErrorCode == 154)
                        ErrorCode = 3012;
                    if (ErrorCode == 22)
                        ErrorCode = 3134;
                    Status = GalsarenDaq.Status.Error;
                    ulSynchronizer.StopBackground(deviceID, functionType);
                    ReleaseTaskMutex(taskMutex);
                    return;
                }

                if (previousNonstreamedIOState != nonStreamedIO)
                    nonStreamedIO = previousNonstreamedIOState;

                // UpdateStatus reads the device status and may set ErrorCode, which is checked at
                // once.
                UpdateStatus();

                if (ErrorCode != 0)
                {
                    Status = GalsarenDaq.Status.Error;
                    ulSynchronizer.StopBackground(deviceID, functionType);
                    ReleaseTaskMutex(taskMutex);
                    return;
                }

                UnderRun = false;
                CurrentULWriteIndex = 0;

                scanStartTime = Utility.GetCurrentTime();

                // The clamped and possibly adjusted rate goes back to the caller.
                scanRate = this.scanRate;

                // The first status read fills currentCount and currentIndex, which UpdateStatus
                // later compares against previousIndex.
                ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                Status = status;
                TaskRunning = true;

                // At most one helper thread starts, chosen in this order: the write-buffer
                // updater, the hardware regenerate-status check, then the small finite-scan check.
                // Stop joins whichever exists.
                if (m_useUpdateWriteBufferThread)
                {
                    // The debug stopwatch is restarted from zero for each new run.
                    m_debugSW.Stop();
                    m_debugSW.Reset();
                    m_debugSW.Start();
                    UpdateWriteBuffer = true;
                    this.m_updateWriteBufferThread = new Thread(this.UpdateWriteBufferThread);
                    m_updateWriteBufferThread.Start();
                }
                else if (m_useHWRegenerateStatusThread)
                {
                    this.m_hwRegenerateStatusThread = new Thread(this.CheckHardwareRegenerateStatus);
                    m_hwRegenerateStatusThread.Start();
                }
                else if (m_useSmallFiniteScanStatusThread)
                {
                    this.m_smallFiniteScanStatusThread = new Thread(this.CheckSmallFiniteScanStatus);
                    m_smallFiniteScanStatusThread.Start();
                }


            }
            else
            {  // Do sw paced scan
                usingPacer = false;

                // The software loop reads alphaBuffer, which only the software path of
                // SetNextScanData allocates. Starting before any data has been set gives error
                // 1273.
                if (alphaBuffer == null)
                {
                    Status = GalsarenDaq.Status.Error;
                    ErrorCode = 1273;
                    ReleaseTaskMutex(taskMutex);
                    return;
                }

                // The same bounds apply here, including the hardware minimum.
                this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate));
                daqScanRate = (int)Math.Round(this.scanRate);
                scanLoop = new Thread(this.ScanLoopThread);

                scanRate = this.scanRate;

                previousSwPacerTicks = 0;
                // The period follows from the rate: 50 scans per second gives 1000 / 50 = 20 ms
                // between scans.
                swPacerTargetTime = 1000.0 / scanRate; // value is in milliseconds

                TaskRunning = true;
                scanLoop.Start();

                scanStartTime = Utility.GetCurrentTime();
            }

            // Reached only by the paths that started output.
            initialized = true;
        }

        /// <summary>
        /// Software pacer loop. It takes the beta block or the alpha block, whichever
        /// SetNextScanData last filled, and writes every channel value with AoOut. It then waits
        /// out one period before the next scan. ScanCount, the write positions and the totals
        /// advance per scan. A finite scan ends once ScanCount reaches numberOfScans. The loop
        /// exits when TaskRunning clears or ErrorCode is set, and clears TaskRunning on the way
        /// out.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private void ScanLoopThread()
        {
            Int64 ticksNow, ticksDelta;
            Double elapsedTime;
            // The wait target begins at one full period and is reset to one period after each
            // scan.
            double newSleepDelay = swPacerTargetTime;
            int countOverrun;
            // This local flag stops the loop once a finite scan is complete. The inner loops also
            // test it, so a block stops partway through.
            Boolean previousTaskRunning = TaskRunning;
            UInt16 currentUshortValue;

            // A new stopwatch starts at zero, matching the previousSwPacerTicks of zero that Start
            // set.
            swPacerStopWatch = new System.Diagnostics.Stopwatch();

            CurrentWritePosition = 0;
            TotalSamplesPerChannelReceivedByDevice = 0;

            while (TaskRunning && ErrorCode == 0 && previousTaskRunning != false)
            {
                try
                {
                    // The beta block is taken when readAlphaBuffer is false and beta holds data;
                    // otherwise alpha is taken if it holds data. Draining a block flags it empty,
                    // which frees a writer waiting in SetNextScanData.
                    if (!readAlphaBuffer && !BetaEmpty)
                    {
                        scanIndex = 0;
                        swPacerStopWatch.Start();

                        for (int i = 0; i < swPacedBlockSize && previousTaskRunning != false; i++)
                        {
                            for (int j = 0; j < channelInfoList.Count && previousTaskRunning != false; j++)
                            {
                                channelInfo = ChannelInfoList[j];
                                // The value is clamped to the channel limits before the range
                                // check. The check can therefore fail only where the requested
                                // limits are narrower: with limits -10 to 10 and requested -5 to
                                // 5, a value of 7 stays 7 and fails, and 12 becomes 10 and fails.
                                currentFloatValue = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, betaBuffer[j, i]));
                                if (currentFloatValue < channelInfo.ExtendedAioInfo.RequestedLowerLimit ||
                                    currentFloatValue > channelInfo.ExtendedAioInfo.RequestedUpperLimit)
                                {
                                    Status = GalsarenDaq.Status.Error;
                                    ErrorCode = 3119;
                                    m_overrangeData = currentFloatValue;
                                    m_overrangeChannel = j;
                                    // The error ends the scan as a failed write does, so the
                                    // thread clears TaskRunning on its way out.
                                    break;
                                }
                                if(channelInfo.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Current
                                    && dataFormat == DataFormat.Scaled
                                    && channelInfo.ExtendedAioInfo.RequestedUpperLimit < 1f)
                                    currentFloatValue *= 1000;
                                // The loop always converts values as scaled; it has no raw-count
                                // branch.
                                currentUshortValue = (UInt16)(functionInfo.maxCount * (currentFloatValue - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
                                
                                ErrorCode = ulSynchronizer.AoOut(deviceID, channelInfo.Channel, channelInfo.Scale, currentUshortValue);

                                if (ErrorCode != 0)
                                    break;
                            }

                            if (ErrorCode != 0)
                            {
                                Status = GalsarenDaq.Status.Error;
                                break;
                            }

                            // Reached only when every channel of this scan was written without
                            // error.
                            Status = GalsarenDaq.Status.Running;
                            ScanStarted = true;

                            if (ErrorCode == 0)
                            {
                                ScanCount += 1; // Increment individual channel sample count

                                // If this is a finite scan, check each write index to see if we've reached the specified point.
                                if (numberOfScans != 0 && ScanCount >= numberOfScans)
                                    previousTaskRunning = false;
                            }

                            // Positions advance by channelCount per scan; the base checks run
                            // after each update.
                            PreviousWritePosition = CurrentWritePosition;
                            CurrentWritePosition = CurrentWritePosition + channelCount;
                            CheckCurrentWritePosition();

                            // Both counters advance by the same amount here, so their difference,
                            // which UpdateStatus uses for free space, stays unchanged during the
                            // loop.
                            TotalSamplesPerChannelReceivedByDevice += channelCount;
                            CheckTotalSamplesPerChannelGenerated();

                            scanIndex++;


                            /* DO the sw pacing delay */
                            do
                            {
                                // Each pass measures from the end of the previous wait. The loop
                                // exits after one pass when RealTimeOutput is false or TaskRunning
                                // clears, so output is then unpaced. Ticks times
                                // stopWatchResolution, times 1000, gives milliseconds; at 1e-7 per
                                // tick, 200,000 ticks are 20 ms.
                                ticksNow = swPacerStopWatch.ElapsedTicks;
                                ticksDelta = ticksNow - previousSwPacerTicks;
                                elapsedTime = 1000 * (stopWatchResolution * ticksDelta);


                                // Sleeping happens only while more than 20 ms remain; the last
                                // stretch is spun so that the period is met closely.
                                if ((swPacerTargetTime - elapsedTime) > 20) // more than 20 ms away from target so sleep
                                {
                                    Thread.Sleep(1);
                                }

                            } while (TaskRunning && RealTimeOutput && elapsedTime < newSleepDelay);

                            // Lateness under one period leaves newSleepDelay unchanged. Lateness
                            // beyond it skips columns: with a 20 ms target and 65 ms elapsed, the
                            // lateness is 45, overRun is -25, and (int)(45 / 20) = 2 columns of
                            // this block are skipped.
                            if (elapsedTime > newSleepDelay)
                            {
                                double overRun = swPacerTargetTime - (elapsedTime - newSleepDelay);
                                if (overRun < 0)
                                {
                                    countOverrun = (int)((elapsedTime - newSleepDelay) / swPacerTargetTime);
                                    i += countOverrun;
                                    newSleepDelay = swPacerTargetTime;
                                }

                            }
                            else
                                newSleepDelay = swPacerTargetTime;

                            // The next period is measured from the end of this wait.
                            previousSwPacerTicks = ticksNow;
                        }
                        // The read side flips to alpha, and beta is flagged empty for the writer.
                        readAlphaBuffer = true;
                        BetaEmpty = true;
                    }
                    else if (!AlphaEmpty)
                    {
                        // Same steps as the beta branch, except that the pacing wait runs before
                        // the error check. A failed write still waits out its period before the
                        // loop stops.
                        scanIndex = 0;
                        // The stopwatch starts on whichever branch runs first. Starting it again
                        // while it runs has no effect.
                        swPacerStopWatch.Start();
                        for (int i = 0; i < swPacedBlockSize && previousTaskRunning != false; i++)
                        {
                            for (int j = 0; j < channelInfoList.Count && previousTaskRunning != false; j++)
                            {
                                channelInfo = ChannelInfoList[j];
                                currentFloatValue = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, alphaBuffer[j, i]));
                                if (currentFloatValue < channelInfo.ExtendedAioInfo.RequestedLowerLimit ||
                                    currentFloatValue > channelInfo.ExtendedAioInfo.RequestedUpperLimit)
                                {
                                    Status = GalsarenDaq.Status.Error;
                                    ErrorCode = 3119;
                                    m_overrangeData = currentFloatValue;
                                    m_overrangeChannel = j;
                                    break;
                                }
                                if (channelInfo.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Current
                                    && dataFormat == DataFormat.Scaled
                                    && channelInfo.ExtendedAioInfo.RequestedUpperLimit < 1f)
                                    currentFloatValue *= 1000;

                                currentUshortValue = (UInt16)(functionInfo.maxCount * (currentFloatValue - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
                                ErrorCode = ulSynchronizer.AoOut(deviceID, channelInfo.Channel, channelInfo.Scale, currentUshortValue);

                                if (ErrorCode != 0)
                                    break;
                            }

                            /* DO the sw pacing delay */
                            do
                            {
                                ticksNow = swPacerStopWatch.ElapsedTicks;
                                ticksDelta = ticksNow - previousSwPacerTicks;
                                elapsedTime = 1000 * (stopWatchResolution * ticksDelta);


                                if ((swPacerTargetTime - elapsedTime) > 20) // more than 20 ms away from target so sleep
                                {
                                    Thread.Sleep(1);
                                }

                            } while (TaskRunning && RealTimeOutput && elapsedTime < newSleepDelay);

                            if (elapsedTime > newSleepDelay)
                            {
                                double overRun = swPacerTargetTime - (elapsedTime - newSleepDelay);
                                if (overRun < 0)
                                {
                                    countOverrun = (int)((elapsedTime - newSleepDelay) / swPacerTargetTime);
                                    i += countOverrun;
                                    newSleepDelay = swPacerTargetTime;
                                }

                            }
                            else
                                newSleepDelay = swPacerTargetTime;

                            previousSwPacerTicks = ticksNow;

                            if (ErrorCode != 0)
                            {
                                Status = GalsarenDaq.Status.Error;
                                break;
                            }

                            Status = GalsarenDaq.Status.Running;
                            ScanStarted = true;

                            if (ErrorCode == 0)
                            {
                                ScanCount += 1; // Increment individual channel sample count

                                // If this is a finite scan, check each write index to see if we've reached the specified point.
                                if (numberOfScans != 0 && ScanCount >= numberOfScans)
                                    previousTaskRunning = false;
                            }

                            PreviousWritePosition = CurrentWritePosition;
                            CurrentWritePosition = CurrentWritePosition + channelCount;
                            CheckCurrentWritePosition();
                            TotalSamplesPerChannelReceivedByDevice += channelCount;
                            CheckTotalSamplesPerChannelGenerated();

                            scanIndex++;
                        } // for

                        // The read side flips back to beta, and alpha is flagged empty for the
                        // writer.
                        readAlphaBuffer = false;
                        AlphaEmpty = true;
                    }
                    scanLoopThreadAborted = false;
                }
                catch (ThreadAbortException)
                {
                    // The runtime raises ThreadAbortException again at the end of this catch
                    // unless Thread.ResetAbort is called, so after an abort the lines below the
                    // loop do not run.
                    scanLoopThreadAborted = true;
                }
            }

            swPacerStopWatch.Stop();

            // Reached on every normal exit, including a completed finite scan, so Stop and
            // UpdateStatus see the task as ended.
            TaskRunning = false;
                
        }

        /// <summary>
        /// On the paced path, UpdateStatus queries the device status, holding the status and error
        /// mutexes when AutoStatus is set. It turns movement of the buffer index into scan counts.
        /// On either path it then recomputes AvailableSpace from the write and received counters.
        /// </summary>
        public override void UpdateStatus()
        {
            if (!CheckChannelList())
                return;

            Boolean autostatus;
            GalsarenDaq.Status tmpStatus;
            if (functionInfo.pacerSupport && !pacerOverride && RealTimeOutput)
            {
                autostatus = AutoStatus;
                if (autostatus)
                {
                    // Both mutexes are taken, status first, only when AutoStatus is set, and are
                    // released under the same condition.
                    statusMutex.WaitOne();
                    errorCodeMutex.WaitOne();
                }

                tmpStatus = GalsarenDaq.Status.Idle;
                // Once ErrorCode is set, the device is not queried and Status keeps its previous
                // value until the error branch below.
                if (ErrorCode == 0)
                {
                    ErrorCode = ulSynchronizer.GetStatus(deviceID, ref tmpStatus, ref currentCount, ref currentIndex, functionType);
                    Status = tmpStatus;
                }

                // This completion test requires usingPacer to be false, so it does not apply to
                // scans that Start ran with the pacer.
                if (TaskRunning && !usingPacer && m_finiteScan && TotalSamplesPerChannelReceivedByDevice > 0 && TotalSamplesPerChannelReceivedByDevice >= numberOfScans)
                {
                    taskDone = true;
                    TaskRunning = false;
                }

                // The index moves around a ring of totalCount samples. With totalCount 1000, 2
                // channels, a previous index of 900 and a current one of 100, the step is (100 -
                // 900 + 1000) / 2 = 100 scans. The first step, from -1 to 0, adds 1 / 2 = 0.
                if (currentIndex >= 0 && currentIndex != previousIndex)
                {
                    if (currentIndex < previousIndex)
                        ScanCount += (currentIndex - previousIndex + totalCount) / channelCount;
                    else
                        ScanCount += (currentIndex - previousIndex) / channelCount;
                    previousIndex = currentIndex;
                    // Whole scans only: a count of 5001 over 2 channels gives 2500.
                    TotalSamplesPerChannelReceivedByDevice = currentCount / channelCount;

                    CheckTotalSamplesPerChannelGenerated();
                }

                if (ErrorCode != 0)
                    Status = GalsarenDaq.Status.Error;

                base.UpdateStatus();

                if (autostatus)
                {
                    statusMutex.ReleaseMutex();
                    errorCodeMutex.ReleaseMutex();
                }
            }
            else
            {
                if (ErrorCode != 0)
                    Status = GalsarenDaq.Status.Error;

                base.UpdateStatus();
            }

            // Free space is nonzero only when 0 < used < blockSize. With a block of 500 per
            // channel and 120 in use, it is 380; with 0 or 500 and more in use, it is 0. The
            // modulo changes nothing inside that range.
            int blockSize = m_firstWriteBlockSize / ChannelInfoList.Count;
            int usedSpace = 0;
            if (CurrentWritePosition >= TotalSamplesPerChannelReceivedByDevice)
                usedSpace = CurrentWritePosition - TotalSamplesPerChannelReceivedByDevice;
            else
            {
                // This covers CurrentWritePosition wrapping past Int32.MaxValue while the received
                // count has not.
                usedSpace = Int32.MaxValue - TotalSamplesPerChannelReceivedByDevice + CurrentWritePosition;
            }
            if(usedSpace > 0 && usedSpace < blockSize)
                AvailableSpace = blockSize - (usedSpace % blockSize);
            else
            {
                AvailableSpace = 0;
            }
            if (AvailableSpace < 0)
                AvailableSpace = 0;
        }

        /// <summary>
        /// On the paced path, SetNextScanData checks the shape, limits writes made while idle,
        /// fixes the first block size once, hands the data to GeneratePacedData and keeps a copy
        /// for restarts. On the software path it copies the data into whichever of the alpha and
        /// beta blocks is next, after waiting for that block to be drained.
        /// </summary>
        public override void SetNextScanData(double[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out Int64 numberOfSamplesWritten)
        {
            int y, x;
            timedOut = false;
            numberOfSamplesWritten = 0;
            underRun = false;

            if (functionInfo.pacerSupport && !pacerOverride && m_realTimeOutput)
            {
                m_scanDataSetWithRegenerate = false;
                // Rows are channels and columns are samples; the row count must equal
                // channelCount, or error 3126 results.
                if (channelCount != scanData.GetLength(0))
                {
                    ErrorCode = 3126;
                    return;
                }
                // Before output starts, total writes may not exceed channelCount *
                // m_timingSampleCount samples. With 2 channels, a count of 1000 and 1500 already
                // written, a 2×300 block gives 2100 > 2000, which is refused with 3100.
                if (!m_outputScanStarting && this.totalCount > 0 && m_idleWriteCount + scanData.Length > channelCount * m_timingSampleCount)
                {
                    ErrorCode = 3100;
                    return;
                }

                if (m_firstWriteBlockSize == 0)
                {
                    // The first write after a reset fixes the block size: 2 buffer channels × 500
                    // columns = 1000. Start and UpdateStatus both depend on it.
                    m_firstWriteBlockSize = BufferWriteBlockSize = (ULBufferChannelCount * scanData.GetLength(1));
                }

                this.GeneratePacedData(scanData, timeOutValue, out timedOut, out numberOfSamplesWritten);
                if (ErrorCode == 0)
                {
                    y = scanData.GetLength(0);
                    x = scanData.GetLength(1);
                    // The copy is reallocated only when the shape changes. Its row count is
                    // channelCount, which equals y after the check above.
                    if (m_startBuffer == null || m_startBuffer.GetLength(0) != y
                        || m_startBuffer.GetLength(1) != x)
                    {
                        m_startBuffer = new double[channelCount, scanData.GetLength(1)];
                    }
                    // BlockCopy counts bytes: 500 written × 2 channels × 8 = 8000 bytes, the first
                    // 1000 doubles of scanData in row-major order.
                    Buffer.BlockCopy(scanData, 0, m_startBuffer, 0, (int)numberOfSamplesWritten * channelCount * sizeof(double));
                }

                // When no task is running, no free space is reported.
                if (!TaskRunning)
                    AvailableSpace = 0;

                underRun = UnderRun;
                return;
            }

            //This is a software paced scan so just move data into the app buffer
            // since the data can be big and the transfer should
            // not cause a huge delay, the time out value is not checked.
            if (alphaBuffer == null || alphaBuffer.GetLength(0) != this.channelCount
                || alphaBuffer.GetLength(1) != scanData.GetLength(1))
            {
                 // Both blocks take the column count of the write. A later write of another width
                 // reallocates both, and any data not yet played is dropped.
                 swPacedBlockSize = scanData.GetLength(1);
                 alphaBuffer = new Single[channelCount, swPacedBlockSize];
                 betaBuffer = new Single[channelCount, swPacedBlockSize];
            }

            if (dataBuffer == null || dataBuffer.Length != channelCount)
            {
                dataBuffer = new Single[channelCount];
            }

            // Writes alternate beta, alpha, beta and so on. Each waits in 1 ms steps until
            // ScanLoopThread has emptied the target block, and stops waiting if TaskRunning
            // clears.
            if (!writeAlphaBuffer)
            {
                while (TaskRunning && !(BetaEmpty))
                {
                    Thread.Sleep(1);
                }

                for (int i = 0; i < channelCount; i++)
                {
                    for (int j = 0; j < scanData.GetLength(1); j++)
                    {
                        // Rows are chosen by each channel's DataIndex, so the scanData rows follow
                        // the order in which channels were added. Values are narrowed to Single.
                        betaBuffer[i, j] = (Single)scanData[channelInfoList[i].DataIndex, j];
                    }
                }
                BetaEmpty = false;
                writeAlphaBuffer = true;
            }
            else
            {
                while (TaskRunning && !(AlphaEmpty))
                {
                    Thread.Sleep(1);
                }

                for (int i = 0; i < channelCount; i++)
                {
                    for (int j = 0; j < scanData.GetLength(1); j++)
                    {
                        alphaBuffer[i, j] = (Single)scanData[channelInfoList[i].DataIndex, j];
                    }
                }

                AlphaEmpty = false;
                writeAlphaBuffer = false;

            }

            if (TaskRunning && scanRate != this.scanRate) // must check again in case task stopped while waiting on empty buffer
            {
                this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate));
                daqScanRate = (int)Math.Round(this.scanRate);
                scanStartTime = Utility.GetCurrentTime();
            }

        }

        /// <summary>
        /// Float-input counterpart of the double overload, with the same checks, error codes, block
        /// handling and restart copy; the software blocks take the values without conversion.
        /// </summary>
        public override void SetNextScanData(float[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out Int64 numberOfSamplesWritten)
        {
            int y, x;
            timedOut = false;
            numberOfSamplesWritten = 0;
            underRun = false;

            if (functionInfo.pacerSupport && !pacerOverride && m_realTimeOutput)
            {
                m_scanDataSetWithRegenerate = false;
                if (channelCount != scanData.GetLength(0))
                {
                    ErrorCode = 3126;
                    return;
                }
                if (!m_outputScanStarting && this.totalCount > 0 && m_idleWriteCount + scanData.Length > channelCount * m_timingSampleCount)
                {
                    ErrorCode = 3100;
                    return;
                }

                if (m_firstWriteBlockSize == 0)
                {
                    m_firstWriteBlockSize = BufferWriteBlockSize = (ULBufferChannelCount * scanData.GetLength(1));
                }

                this.GeneratePacedData(scanData, timeOutValue, out timedOut, out numberOfSamplesWritten);
                if (ErrorCode == 0)
                {
                    y = scanData.GetLength(0);
                    x = scanData.GetLength(1);
                    if (m_startBuffer == null || m_startBuffer.GetLength(0) != y
                        || m_startBuffer.GetLength(1) != x)
                    {
                        m_startBuffer = new double[channelCount, scanData.GetLength(1)];
                    }
                    // This buffer is double while scanData is float, so the values are copied
                    // and widened one by one, the same count as the double overload.
                    Array.Copy(scanData, 0, m_startBuffer, 0, (int)numberOfSamplesWritten * channelCount);
                }

                if (!TaskRunning)
                    AvailableSpace = 0;

                underRun = UnderRun;
                return;
            }

            //This is a software paced scan so just move data into the app buffer
            // since the data can be big and the transfer should
            // not cause a huge delay, the time out value is not checked.
            if (alphaBuffer == null || alphaBuffer.GetLength(0) != this.channelCount
                || alphaBuffer.GetLength(1) != scanData.GetLength(1))
            {
                swPacedBlockSize = scanData.GetLength(1);
                alphaBuffer = new Single[channelCount, swPacedBlockSize];
                betaBuffer = new Single[channelCount, swPacedBlockSize];
            }

            if (dataBuffer == null || dataBuffer.Length != channelCount)
            {
                dataBuffer = new Single[channelCount];
            }

            if (!writeAlphaBuffer)
            {
                while (TaskRunning && !(BetaEmpty))
                {
                    Thread.Sleep(1);
                }

                for (int i = 0; i < channelCount; i++)
                {
                    for (int j = 0; j < scanData.GetLength(1); j++)
                    {
                        betaBuffer[i, j] = scanData[channelInfoList[i].DataIndex, j];
                    }
                }
                BetaEmpty = false;
                writeAlphaBuffer = true;
            }
            else
            {
                while (TaskRunning && !(AlphaEmpty))
                {
                    Thread.Sleep(1);
                }

                for (int i = 0  ; i < channelCount; i++)
                {
                    for (int j = 0; j < scanData.GetLength(1); j++)
                    {
                        alphaBuffer[i, j] = scanData[channelInfoList[i].DataIndex, j];
                    }
                }

                AlphaEmpty = false;
                writeAlphaBuffer = false;

            }

            if (TaskRunning && scanRate != this.scanRate) // must check again in case task stopped while waiting on empty buffer
            {
                this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate));
                daqScanRate = (int)Math.Round(this.scanRate);
                scanStartTime = Utility.GetCurrentTime();
            }

        }

        /// <summary>
        /// Builds a buffer that repeats the given block and converts it to counts in device memory.
        /// When a task is running and the rate or size changed, the background scan is restarted on
        /// the new data. On the software path the block is only copied for the output transfer. Any
        /// earlier error state is cleared first.
        /// </summary>
        public override unsafe void SetNextScanData(float[,] scanData, Single scanRate)
        {
            bool scanDataTotalCountIncreased = false;

            // A previous error is cleared so that this call starts from Idle with a zero error
            // code.
            if (Status == GalsarenDaq.Status.Error)
            {
                Status = GalsarenDaq.Status.Idle;
                ErrorCode = 0;
            }

            if (functionInfo.pacerSupport && !pacerOverride)
            {
                // hw paced, no overrange.
                if (channelCount != scanData.GetLength(0))
                {
                    ErrorCode = 3126;
                    return;
                }

                // The size is rounded up to whole blocks: a minimum of 4096 with a 2×1000 block
                // gives ceil(2.048) = 3 blocks, 6000 samples. A block larger than the minimum
                // gives one block.
                int tempWriteCount = (int)Math.Ceiling((Double)functionInfo.minBufferSize / (scanData.GetLength(1) * channelCount)) * (scanData.GetLength(1) * channelCount);
                if (tempWriteCount != totalCount)
                {
                    scanDataTotalCountIncreased = true;
                    this.totalCount = tempWriteCount;
                }

                // Memory is allocated again to totalCount on every call.
                memory.Allocate(totalCount);
                UInt16* dataBuffer = (UInt16*)(void*)memory.Handle;
                Int32 bufferIndex = 0;
                // The block is repeated to fill the buffer: 6000 / 2000 = 3 copies.
                int repeat = totalCount / (scanData.GetLength(1) * channelCount);
                for (int j = 0; j < repeat; j++)
                {
                    // Samples are interleaved: for each column k, one value per channel offset, in
                    // channel order from firstChannel.
                    for (int k = 0; k < scanData.GetLength(1); k++)
                    {
                        for (int i = 0; i < channelCount; i++)
                        {
                            if (channelIndexes[i] >= 0)
                            {
                                channelInfo = channelInfoList[channelIndexes[i]];
                                // With dataReverse, the value is negated after it is clamped.
                                if (!functionInfo.dataReverse)
                                    currentFloatValue = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData[channelInfo.DataIndex, k]));
                                else
                                    currentFloatValue = -1 * Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData[channelInfo.DataIndex, k]));
                            }
                            else
                            {
                                // Offsets with no channel use the first channel's limits and a
                                // value of zero, clamped.
                                channelInfo = channelInfoList[0];
                                currentFloatValue = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, 0.0f));
                            }
                            dataBuffer[bufferIndex++] = (UInt16)(functionInfo.maxCount * (currentFloatValue - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
                        }
                    }
                }

                // A rate of zero keeps the current rate; others are clamped before they are compared.
                scanRate = scanRate > 0 ? Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate)) : this.scanRate;
                // The flag is set on any change of totalCount, not only on growth.
                if (TaskRunning && (this.scanRate != scanRate || scanDataTotalCountIncreased))
                {
                    ulSynchronizer.StopBackground(deviceID, functionType);
                    this.scanRate = scanRate;
                    // A scan started in hi-res mode keeps that option, so its rate goes in thousandths.
                    daqScanRate = (options & GalsarenDaq.Options.HiResRate) != 0 ? (int)(1000 * this.scanRate) : (int)Math.Round(this.scanRate);
                    ErrorCode = ulSynchronizer.AoScan(deviceID, firstChannel, lastChannel, totalCount, ref daqScanRate, channelInfoList[0].Scale, memory.Handle, options);
                    // Only device code 22 is translated, to 3134, and returns early; any other
                    // result stays in ErrorCode.
                    if (ErrorCode == 22)
                    {
                        ErrorCode = 3134;
                        return;
                    }
                }
            }
            else
            {
                //  sw paced or hw paced for which data goes into the app buffer for the DA transfer
                this.totalCount = channelCount;

                // Software and app-buffer output holds one sample per channel.
                memory.Allocate(totalCount);

                if (dataBufferOutXfer == null || dataBufferOutXfer.GetLength(0) != channelCount
                    || dataBufferOutXfer.GetLength(1) != scanData.GetLength(1))
                {
                    dataBufferOutXfer = new float[channelCount, scanData.GetLength(1)];
                }

                // The copy is made while holding m_dataBufferOutXferMutex, so code taking the same
                // mutex sees either the whole old block or the whole new one.
                m_dataBufferOutXferMutex.WaitOne();
                for (int i = 0; i < channelCount; i++)
                {
                    for (int j = 0; j < scanData.GetLength(1); j++)
                    {
                        // Offsets with no channel get 0.
                        if (channelIndexes[i] >= 0)
                        {
                            if (!functionInfo.dataReverse)
                                dataBufferOutXfer[i, j] = scanData[channelInfoList[channelIndexes[i]].DataIndex, j];
                            else
                                dataBufferOutXfer[i, j] = -1 * scanData[channelInfoList[channelIndexes[i]].DataIndex, j];
                        }
                        else
                            dataBufferOutXfer[i, j] = 0.0f;
                    }
                }
                m_dataBufferOutXferMutex.ReleaseMutex();

                scanRate = scanRate > 0 ? Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, (Single)maxScanRate)) : this.scanRate;
                // Here only the rate and the start time change; the device is not restarted.
                if (TaskRunning && this.scanRate != scanRate)
                {
                    this.scanRate = scanRate;
                    daqScanRate = (int)Math.Round(this.scanRate);
                    scanStartTime = Utility.GetCurrentTime();
                }
            }
        }

        /// <summary>
        /// Writes interleaved counts into the unmanaged buffer starting at ulBufferIndex, and
        /// advances the caller's index by one per sample. Scaled values go through GetRawDataValue;
        /// raw values are truncated to UInt16. m_totalNumberOfSamplesWritten counts every sample
        /// written.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        protected override unsafe void TransferScanDataToULBuffer(double[,] scanData, IntPtr ulMemoryHandle, ref int ulBufferIndex)
        {
            UInt16* dataBuffer = (UInt16*)(void*)ulMemoryHandle;

            int samplesPerChannel = scanData.GetLength(1);
            
            for (int scanIndex2 = 0; scanIndex2 < samplesPerChannel; scanIndex2++)
            {
                for (int i = 0; i < channelCount; i++)
                {
                    // The break leaves only the channel loop. Each later column reaches it again
                    // at its first channel, so nothing more is written, though the last scan may
                    // be partial.
                    if (m_checkTaskRunningWhileGenerating && TaskRunning == false)
                        break;

                    // The channel is taken by list position i, the same index handed to
                    // GetRawDataValue.
                    channelInfo = ChannelInfoList[i];

                    if (this.DataFormat == EvbeTix.DataFormat.Scaled)
                        dataBuffer[ulBufferIndex++] = GetRawDataValue(scanData[channelInfo.DataIndex, scanIndex2], i);
                    else
                        dataBuffer[ulBufferIndex++] = (UInt16)scanData[channelInfo.DataIndex, scanIndex2];

                    // Stop and the constructor reset this running total.
                    m_totalNumberOfSamplesWritten++;
                }
            }
        }

        /// <summary>
        /// Float-input counterpart of the double transfer, with the same interleaving, index
        /// handling and stop check.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        protected override unsafe void TransferScanDataToULBuffer(float[,] scanData, IntPtr ulMemoryHandle, ref int ulBufferIndex)
        {
            UInt16* dataBuffer = (UInt16*)(void*)ulMemoryHandle;

            int samplesPerChannel = scanData.GetLength(1);

            for (int scanIndex2 = 0; scanIndex2 < samplesPerChannel; scanIndex2++)
            {
                for (int i = 0; i < channelCount; i++)
                {
                    if (m_checkTaskRunningWhileGenerating && TaskRunning == false)
                        break;

                    channelInfo = ChannelInfoList[i];

                    if (this.DataFormat == EvbeTix.DataFormat.Scaled)
                        dataBuffer[ulBufferIndex++] = GetRawDataValue(scanData[channelInfo.DataIndex, scanIndex2], i);
                    else
                        dataBuffer[ulBufferIndex++] = (UInt16)scanData[channelInfo.DataIndex, scanIndex2];

                    m_totalNumberOfSamplesWritten++;
                }
            }
        }

        /// <summary>
        /// Clamps the value to the channel limits, negates it if dataReverse is set, and scales it
        /// to counts. With limits 0 to 5 and maxCount 4095, 2.5 gives 2047 and 6 gives 4095. A
        /// negative index uses the first channel's limits with a value of zero.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        protected override UInt16 GetRawDataValue(float scanData, int channelIndex)
        {
            Single val;
            if (channelIndex >= 0)
            {
                channelInfo = channelInfoList[channelIndex];
                if (!functionInfo.dataReverse)
                    val = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData));
                else
                    val = -1 * Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData));
            }
            else
            {
                channelInfo = channelInfoList[0];
                val = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, 0.0f));
            }
            return (UInt16)(functionInfo.maxCount * (val - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
        }

        /// <summary>
        /// Double-input counterpart. It stores its working values in the fields channelInfo and
        /// currentDoubleValue, which SingleIO also uses.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        protected override UInt16 GetRawDataValue(double scanData, int channelIndex)
        {
            if (channelIndex >= 0)
            {
                channelInfo = channelInfoList[channelIndex];
                if (!functionInfo.dataReverse)
                    currentDoubleValue = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData));
                else
                    currentDoubleValue = -1 * Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, scanData));
            }
            else
            {
                channelInfo = channelInfoList[0];
                currentDoubleValue = Math.Min(channelInfo.UpperLimit, Math.Max(channelInfo.LowerLimit, 0.0f));
            }
            return (UInt16)((Single)functionInfo.maxCount * (currentDoubleValue - channelInfo.LowerLimit) / (channelInfo.UpperLimit - channelInfo.LowerLimit));
        }

        /// <summary>
        /// Stop clears the run flags, joins any helper or scan thread and resets the write
        /// accounting. On paced devices it then stops the background output and waits until the
        /// device status leaves Running. The task mutex is released at the end.
        /// </summary>
        public override void Stop()
        {
            m_outputScanStarting = false;
            m_firstWriteWhileIdle = true;

            // TaskRunning is cleared first so that ScanLoopThread and the waits in SetNextScanData
            // end, and the joins below can return.
            TaskRunning = false;
            GalsarenDaq.Status tmpStatus = GalsarenDaq.Status.Idle;

            m_overwritingOldScanData = false;
            base.Stop();

            // Each join waits with no timeout until that thread exits.
            if (m_updateWriteBufferThread != null)
            {
                m_updateWriteBufferThread.Join();
                this.m_updateWriteBufferThread = null;
            }
            if (m_hwRegenerateStatusThread != null)
            {
                m_hwRegenerateStatusThread.Join();
                this.m_hwRegenerateStatusThread = null;
            }
            if (m_smallFiniteScanStatusThread != null)
            {
                m_smallFiniteScanStatusThread.Join();
                this.m_smallFiniteScanStatusThread = null;
            }

            if (scanLoop != null)
            {
                scanLoop.Join();
                scanLoop = null;
            }

            CurrentULWriteIndex = 0;
            m_underRun = false;

            m_firstWriteBlockSize = 0;
            m_idleWriteCount = 0;

            m_totalNumberOfSamplesWritten = 0;
            // The next Start writes the saved start buffer again.
            m_useStartBuffer = true;
            m_availableSpace = 0;

            deferWrite = true;

            SamplesWrittenSinceStart = 0;

            // Status is set to Running so that the wait loop below runs at least once on paced
            // devices.
            Status = GalsarenDaq.Status.Running;

            if (functionInfo.pacerSupport && !pacerOverride)
            {
                Int32 ulCount = 0, ulIndex = 0, errorCode = 0;
                // A finite scan that still reports Running is marked as error 3115. The Error
                // status then skips the wait loop.
                if (m_finiteScan)
                {
                    this.UpdateStatus();
                    if (Status == GalsarenDaq.Status.Running)
                    {
                        ErrorCode = 3115;
                        Status = GalsarenDaq.Status.Error;
                    }
                }

                // The stop request goes through the synchronizer or straight to the device API,
                // depending on synchronizeULCalls.
                if (synchronizeULCalls)
                    ulSynchronizer.StopBackground(deviceID, functionType);
                else
                    CbwApi.Instance.StopIOBackground(deviceID, (int)functionType);

                // The loop ends when the UL status leaves Running, or once the status query
                // reports a dead device.
                while (Status == GalsarenDaq.Status.Running)
                {
                    // errorCode holds the previous status query's result; it starts at 0.
                    if (IsDeadDeviceErrorCode(errorCode))
                        tmpStatus = GalsarenDaq.Status.Idle;
                    else
                    {
                        if (synchronizeULCalls)
                            errorCode = ulSynchronizer.GetStatus(deviceID, ref tmpStatus, ref ulCount, ref ulIndex, functionType);
                        else
                            errorCode = CbwApi.Instance.GetIOStatus(deviceID, ref tmpStatus, ref ulCount, ref ulIndex, (int)functionType);
                    }
                    Status = tmpStatus;
                }
            }
            else
                Status = GalsarenDaq.Status.Idle;

            // Reached on every path through Stop, so Stop gives back the mutex that Start or
            // SingleIO took.
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// For a finite scan, releasing resources means giving back the task mutex.
        /// </summary>
        protected override void ReleaseResourcesForFiniteScan()
        {
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// Each check that fails sets an error code and Error status and returns without adding the
        /// channel. On success, the range found from the requested limits is written into the
        /// passed channelInfo, and DataIndex is set to the channel's position.
        /// </summary>
        public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
        {
            ErrorCode = 0;

            // ErrorCode is cleared before the base runs, so this call's result reflects only this
            // channel.
            base.AddChannel(channelInfo);

            Status = GalsarenDaq.Status.Idle;

            if (!FunctionSupported(GalsarenDaq.SupportMask.AoSupport))
            {
                ErrorCode = 3008;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!IsValidDevice(channelInfo.DeviceID))
            {
                ErrorCode = 3013;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!GalsarenDaq.DeviceDetected(deviceID, false))
            {
                ErrorCode = 3000;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (channelInfo.Type != GalsarenDaq.ResourceType.AoChannel)
            {
                ErrorCode = 3007; 
                Status = GalsarenDaq.Status.Error;
                return;
            }
            // No error code is set here when validation fails.
            if (!ValidateChannel(channelInfo))
            {
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!MeasurementTypeSupported(channelInfo))
            {
                ErrorCode = 3009;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            //  If this is not the first channel that has been added, verify that it is not
            //  already in the list and that other channels have the same range as the one being added 
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // A channel number already in the list gives 3002.
                if (channelInfoList[i].Channel == channelInfo.Channel)
                {
                    ErrorCode = 3002; 
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
                // Unless the device ignores range, every channel must request the same upper and
                // lower limits, or 3005 results.
                if (!DaqDevInfoApi.Instance.IsRangeIgnored((UInt16)deviceType))
                {
                    if (channelInfoList[i].ExtendedAioInfo.RequestedUpperLimit != channelInfo.ExtendedAioInfo.RequestedUpperLimit)
                    {
                        ErrorCode = 3005; 
                        Status = GalsarenDaq.Status.Error;
                        return;
                    }
                    if (channelInfoList[i].ExtendedAioInfo.RequestedLowerLimit != channelInfo.ExtendedAioInfo.RequestedLowerLimit)
                    {
                        ErrorCode = 3005; 
                        Status = GalsarenDaq.Status.Error;
                        return;
                    }
                }
            }

            // Each new channel must be exactly one above the last: after 0 and 1, adding 2 works
            // and adding 3 gives 3004. The list is therefore ascending and gap-free.
            if (channelInfoList.Count > 0)
            {
                if (channelInfo.Channel - channelInfoList[channelInfoList.Count - 1].Channel != 1)
                {
                    ErrorCode = 3004; 
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
            }

            // The range lookup may set ErrorCode; the fields are assigned before that is checked.
            GalsarenDaq.ResourceInfo info = GetRangeInfoFromLimits(channelInfo.ExtendedAioInfo.RequestedUpperLimit, channelInfo.ExtendedAioInfo.RequestedLowerLimit, channelInfo.ExtendedAioInfo.MeasurementType);
            channelInfo.Scale = info.code;
            channelInfo.LowerLimit = info.lowerLimit;
            channelInfo.UpperLimit = info.upperLimit;

            if (ErrorCode != 0)
            {
                Status = GalsarenDaq.Status.Error;
                return;
            }

            // DataIndex is the position before adding, so the first channel reads scanData row 0.
            channelInfo.DataIndex = channelInfoList.Count;
            channelInfoList.Add(channelInfo);
            taskDone = true;
        }
       
        /// <summary>
        /// Maps the basic trigger settings to a type number and passes it to
        /// ulSynchronizer.SetTrigger. For a pattern trigger, it first sets the trigger port as the
        /// event source and configures it as input. Gated mode, and any basic type not handled,
        /// return 3015.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        public override int SetTrigger()
        {
            int type = 0;
            if (m_triggerMode == TriggerMode.Basic)
            {
                if (m_basicTrigger.Type == BasicTriggerType.DigitalEdge)
                {
                    if (m_basicTrigger.Edge == TriggerEdge.Falling)
                        type = 12;
                    else
                        type = 13;

                    return ulSynchronizer.SetTrigger(deviceID, type, (ushort)0, (ushort)0);
                }
                else if (m_basicTrigger.Type == BasicTriggerType.DigitalLevel)
                {
                    //Need to set the polarity of trigger
                    if (m_basicTrigger.DigitalLevel == DigitalLevel.Low) //high or low level
                        type = 11;
                    else
                        type = 10;
                    return ulSynchronizer.SetTrigger(deviceID, type, (ushort)0, (ushort)0);
                }
                else if (m_basicTrigger.Type == BasicTriggerType.DigitalPattern)
                {
                    if (m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.EqualPattern)
                        type = 16;
                    else if (m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.NotEqualPattern)
                        type = 17;
                    else if (m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.AbovePattern)
                        type = 18;
                    else if (m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.BelowPattern)
                        type = 19;

                    //Set the digital event source as the 16 bit port in the current device.
                    CbwApi.Instance.SetConfig(2, deviceID, 0, 345, m_basicTrigger.TriggerChannel);
                    //Port to be used for pattern trigger should be set as input.
                    ulSynchronizer.DConfigPort(deviceID, m_basicTrigger.TriggerChannel, GalsarenDaq.Direction.SignalIn);
                    return ulSynchronizer.SetTrigger(deviceID, type, (ushort)m_basicTrigger.PortMask, (ushort)m_basicTrigger.Pattern);
                }
                
                return 3015;
            }

            return 3015;
        }

        /// <summary>
        /// The name must contain "ao" in any case, and the rest must parse as an integer. "AO3"
        /// leaves "3", which is true; "Dev1/ao0" leaves "Dev1/0", which is false. A name without
        /// "ao" makes Remove throw, and a null name throws too; both are caught and give false.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        protected override Boolean ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
        {
            string name = channelInfo.Name;
            try
            {
                string nameAO = name.Remove(name.ToLower().IndexOf("ao"), 2);
                System.Convert.ToInt32(nameAO);
                return true;
            }

            catch (System.Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Allocation is skipped when memory exists and the length is unchanged. A continuous scan
        /// gets four times the data, doubled until it holds two seconds at MaxHWPacedRate for every
        /// channel. For example, 1000 samples at 10000 with 2 channels goes 4000, 8000, 16000,
        /// 32000, 64000.
        /// </summary>
        [Obfuscation(Exclude= false, Feature= "default", StripAfterObfuscation= false)]
        protected override void SetBufferSizeAndAllocate(int scanDataLength)
        {
            //  Set up the buffer
            if (memory.Handle != System.IntPtr.Zero && scanDataLength == this.totalCount)
                return;

            // The FIFO size is stored here; Start later replaces it with the block size for the
            // chosen rate.
            m_minimumInitialWriteCount = DaqDevInfoApi.Instance.GetDACFifoSize((ushort)deviceType);

            // A leftover 3133 from an earlier Start is cleared, since the buffer is being rebuilt.
            if (ErrorCode == 3133)
                ErrorCode = 0;

            this.totalCount = scanDataLength;
            if (!m_finiteScan)
            {
                this.totalCount = this.totalCount * 4;
                while (this.totalCount < 2 * this.MaxHWPacedRate * ChannelInfoList.Count)
                    this.totalCount = this.totalCount * 2;
            }

            // A 32-bit digital port takes two slots per sample, so the count is doubled.
            if (FunctionType == GalsarenDaq.FunctionType.Do && digitalWidth == PortWidth.ThirtyTwoBits)
                this.totalCount = this.totalCount * 2;

            memory.Allocate(totalCount);
            // A fresh buffer is flagged empty; Start refuses to run while this flag is set.
            m_outputBufferEmpty = true;
        }

    }
}
