/*
 * Runs temperature-input acquisition for one device on top of MccDaqController. Channels are added
 * and checked one at a time. ProcessChannels sorts out their order and picks the pacing limits.
 * Start launches a software-paced thread that either keeps only the latest reading or fills a ring
 * buffer of totalCount floats, which callers drain with GetNextScanData or GetNextScanBlock;
 * SingleIO takes one immediate reading instead. Channels are read one by one through Tin when any
 * needs scale 3, uses a mask of 128 or more, or the channel numbers leave gaps; otherwise one
 * TiScan covers firstChannel to lastChannel. m_swPacedDataMutex guards the buffers shared between
 * the scan thread and readers, and Start and SingleIO both take taskMutex, which ProcessChannels
 * creates, before using the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

namespace EvbeTix
{
    [Obfuscation(Exclude = true,ApplyToMembers=true)]
    public class TiDaqController : MccDaqController
    {
        /// <summary>
        /// Scale codes passed to Tin in place of a channel scale of 3: VOLTS when the device type
        /// supports volts, NOSCALE otherwise.
        /// </summary>
        protected const int VOLTS = 4;
        protected const int NOSCALE = 5;
        /// <summary>
        /// Set by CheckChannelScales; when true, buffers hold values in channelInfoList order, and
        /// when false they hold them in channel-number order, mapped back through channelIndexes.
        /// </summary>
        protected bool individualRead = false;
        protected bool voltsSupported = false;
        #region DEBUG data
        /// <summary>
        /// Counts range scans taken by BufferedScanLoopThread; it is reset only in Start.
        /// </summary>
        int totalSamples = 0;
        #endregion
        #region C style constructor
        public TiDaqController(int deviceID) : base(deviceID, GalsarenDaq.FunctionType.Ti)
        {
            // voltsSupported is queried only when the base constructor reported no error, so it
            // stays false for a device that was not found.
            if (ErrorCode == 0) // base class constructor found device in list
                voltsSupported = DaqDevInfoApi.Instance.VoltsSupportedByTempDevice(deviceType);
        }
        #endregion

        public override void ProcessChannels()
        {
            // Returns without changing any state when the channel list fails the check.
            if (!CheckChannelList())
                return;

            // Start from the extreme int values so that the first entry always replaces both
            // bounds.
            firstChannel = Int32.MaxValue; lastChannel = Int32.MinValue;
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // determine first and last points
                if (firstChannel > channelInfoList[i].Channel)
                {
                    firstChannel = channelInfoList[i].Channel;
                    // The masks are kept along with the bound channels; with duplicate channel
                    // numbers, the first entry at the lowest number and the first at the highest
                    // number win, because the comparisons are strict.
                    firstChannelMask = channelInfoList[i].Mask;
                }
                if (lastChannel < channelInfoList[i].Channel)
                {
                    lastChannel = channelInfoList[i].Channel;
                    lastChannelMask = channelInfoList[i].Mask;
                }
            }

            // channelIndexes[i] holds the list position of the entry whose channel is firstChannel
            // + i, or -1 if none. Example: channels {3,1,2} give firstChannel 1 and channelIndexes
            // {1,2,0}. If two entries share a channel number, the later one wins.
            channelCount = channelInfoList.Count;
            channelIndexes = new int[channelCount];
            for (int i = 0; i < channelCount; i++)
            {
                channelIndexes[i] = -1;
                int channelNumber = i + firstChannel;
                // find the address of the channel in the list
                for (int j = 0; j < channelInfoList.Count; j++)
                {
                    if (channelInfoList[j].Channel == channelNumber)
                        channelIndexes[i] = j;
                }
            }

            // Hardware pacing limits apply only when the function reports pacer support and
            // pacerOverride is not set; every other case gets the software limits.
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                minScanRate = minHWPacedRate;
                maxScanRate = maxHWPacedRate;
            }
            else  // use software pacing
            {
                minScanRate = minSWPacedRate;
                maxScanRate = maxSWPacedRate;
            }

            // A new TaskMutex is built on every call; its name includes the device ID, so
            // different devices get different names.
            base.ProcessChannels();

            taskMutex = new TaskMutex("MCC-Daq TiScan Dev#" + deviceID.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Determines whether the channels have to be read one at a time instead of as a single scan.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void CheckChannelScales()
        {
            // individualRead is reset at the top of each pass and the loop breaks on the first
            // match, so the result reflects whether any channel has scale 3 or a mask of 128 or
            // more.
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                individualRead = false;
                if (channelInfoList[i].Scale == 3 || channelInfoList[i].Mask >= 128)
                {
                    individualRead = true;
                    break;
                }
            }
            // Uses the firstChannel and lastChannel found by ProcessChannels. A gap or a repeated
            // channel number forces individual reads: channels {0,2} give a count of 3 against 2
            // entries, and {1,1} with two masks give 1 against 2.
            int count = lastChannel - firstChannel + 1;
            if (count != channelInfoList.Count)
                individualRead = true;
        }

        #region Methods for stand-alone, i.e. non-qx use
        #region Methods for scanning
        /// <summary>
        /// Underlying Start method.
        /// </summary>
        /// <remarks>
        /// Provided access through AnalogInputController in order to satisfy IAnalogInput requirements
        /// <para>
        /// Because this method accepts scanRate as a ref parameter, it is important that it be updated to the effective
        /// scanRate before it is passed to this method.  Otherwise, it will revert to its old value.
        /// This is very important for software paced devices.
        /// </para>
        /// </remarks>
        /// <param name="scanRate">The scan rate used for scanning.</param>
        /// <param name="numberOfScans">The number of scans to acquire</param>
        public override void Start(ref float scanRate, int numberOfScans)
        {
            // The checks run before base.Start, so a failure here leaves the previous acquisition
            // state untouched.
            if (!OkToStart())
                return;

            if (!CheckChannelList())
                return;

            #region DEBUG data
            totalSamples = 0;
            #endregion

            base.Start(ref scanRate, numberOfScans);

            if (ErrorCode != 0)
                return;

            if (!AcquireTaskMutex(taskMutex))
                return;

            // The requested rate is clamped only from above, to the maxScanRate chosen in
            // ProcessChannels.
            this.scanRate = Math.Min(scanRate, maxScanRate);

            daqScanRate = (int)Math.Round(this.scanRate);

            usingPacer = false;

            // With no scan limit the ring size starts at nonPacedSampleSize scans and doubles
            // until it holds at least two seconds of data at the caller's rate. It stays a
            // multiple of channelCount. Example: 100 scans and 4 channels at 100 Hz give 400,
            // which is below 800, so it doubles once to 800.
            if (numberOfScans == 0)
            {
                totalCount = nonPacedSampleSize * channelCount;
                while (totalCount < (2 * scanRate * channelCount))
                    totalCount *= 2;
            }
            else
            {
                totalCount = numberOfScans * channelCount;
            }

            // refresh in case it has changed.
            scanRate = this.scanRate;

            // Estimate optimum pacer sleep time for the current scan rate:
            if (!pacerThreadSleepTimeOverride)
            {
                // Sleeps for half a scan period, at least 1 ms. Example: 10 Hz gives 1000/20 = 50
                // ms; 1000 Hz gives 0.5, which is raised to 1.
                pacerThreadSleepTime = (int)Math.Max(1, (1000 / (2 * scanRate)));
            }

            // Determine whether the channels are read individually
            CheckChannelScales();

            // Holds one value per channel from the latest device read; in non-buffered mode it is
            // the only copy that readers see.
            dataBufferInXfer = new float[channelCount];

            // Non-buffered mode runs two threads, the reading loop and a separate pacer; buffered
            // mode uses one loop that paces itself with a stopwatch.
            if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
            {
                scanLoop = new Thread(NonBufferedScanLoopThread);
                scanPacer = new Thread(ScanPacerThread);
            }
            else
            {
                // Buffer allocated to hold the entire sampleScan
                swPacedBuffer = new float[totalCount];
                swPacedWriteIndex = 0;
                swPacedReadIndex = 0;
                scanLoop = new Thread(BufferedScanLoopThread);
            }

            TaskRunning = true;
            scanStartTime = Utility.GetCurrentTime();
            // DateTime ticks are 100 ns units, so dividing by 10^7 gives seconds, and
            // lvDateTimeSeconds is then subtracted as an offset.
            m_sampleScanTime = ((decimal)DateTime.Now.Ticks) / 10000000;
            m_sampleScanTime -= lvDateTimeSeconds;

            // Seconds per scan, added to m_sampleScanTime for each scan read. Example: 4 Hz gives
            // 0.25 s.
            m_intervalTicks = 1d / scanRate;
            m_lastScanTime = m_sampleScanTime;

            previousSwPacerTicks = 0;
            // Target period of one scan in milliseconds, used by BufferedScanLoopThread. Example:
            // 50 Hz gives 20 ms.
            swPacerTargetTime = 1000d / scanRate; // ms
            scanLoop.Start();
            if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
                scanPacer.Start();

            // initialized is set only when the method gets this far, so any early return leaves it
            // unchanged.
            initialized = true;  // initialized indicates that the function has been initialized
        }

        /// <summary>
        /// The underlying method used to stop and analog input background task.
        /// </summary>
        public override void Stop()
        {
            // base.Stop and the Idle status are applied only to a running task, but taskMutex is
            // released either way.
            if (TaskRunning == true)
            {
                TaskRunning = false;
                base.Stop();
                Status = GalsarenDaq.Status.Idle;
            }
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// The underlying method used to update the status fields during an analog input background task.
        /// </summary>
        public override void UpdateStatus()
        {
            if (!CheckChannelList())
                return;

            // In buffered mode nothing is done here, because BufferedScanLoopThread sets Status
            // itself.
            if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
            {
                // BADBOARDSTATUS still counts as a normal state unless IsTracerDAQApplication
                // returns true.
                if (ErrorCode == 0 || (ErrorCode == (int)Errors.BADBOARDSTATUS && !IsTracerDAQApplication()))
                    Status = TaskRunning ? GalsarenDaq.Status.Running : GalsarenDaq.Status.Idle;
                else
                    Status = GalsarenDaq.Status.Error;

                base.UpdateStatus();
            }
        }

        /// <summary>
        /// Underlying GetNextScanData method.
        /// </summary>
        /// <remarks>
        /// Provided access through AnalogInputController in order to satisfy IAnalogInput requirements.
        /// </remarks>
        /// <param name="scanData">An array that receives the returned scan data.</param>
        /// <param name="bufferOverrun">Indicates that the DataBuffer has overrun since the last GetScanData call.</param>
        public override void GetNextScanData(float[] scanData, ref bool bufferOverrun)
        {
            // Holding the data mutex keeps the scan thread from rewriting the buffer while a full
            // scan is copied out.
            m_swPacedDataMutex.WaitOne();
            for (int j = 0; j < channelCount; j++)
            {
                // Buffer slot j maps to list entry j with individual reads, or to
                // channelIndexes[j] with a range scan; DataIndex then picks the slot in the
                // caller's array.
                channelInfo = channelInfoList[individualRead ? j : channelIndexes[j]];
                if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
                {
                    scanData[channelInfo.DataIndex] = dataBufferInXfer[j];
                }
                else
                {
                    // The read index wraps at totalCount. Because every write covers a whole scan,
                    // a scan is never split across the wrap.
                    scanData[channelInfo.DataIndex] = swPacedBuffer[swPacedReadIndex++];
                    if (swPacedReadIndex >= totalCount)
                        swPacedReadIndex = 0;
                }
            }

            m_swPacedDataMutex.ReleaseMutex();
            CurrentReadPosition++;
            m_sampleScanTime += (decimal)m_intervalTicks;
            // The position counter and timestamp advance after the mutex is released, once for
            // each call.
            bufferOverrun = CheckOverrun();
        }

        /// <summary>
        /// Underlying GetNextScanBlock method.
        /// </summary>
        /// <remarks>
        /// Provided access through AnalogInputController in order to satisfy IAnalogInput requirements.
        /// </remarks>
        /// <param name="scanData">A 2D float array that receives the returned scan data.</param>
        /// <param name="numberOfScans">The number of scans to retrieve.</param>
        /// <param name="bufferOverrun">Indicates that the DataBuffer has overrun since the last GetScanData call.</param>
        public override void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
        {
            m_swPacedDataMutex.WaitOne();
            if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
            {
                // Block reads need the ring buffer; in non-buffered mode only the error code is
                // set, and bufferOverrun and the read position are left as they were.
                ErrorCode = (int)Errors.NOTSUPPORTEDCALLFOROPTION;
            }
            else
            {
                int index;
                for (int i = 0; i < channelCount; i++)
                {
                    // Channel i starts i slots past the read index and steps one scan,
                    // channelCount slots, at a time. Example: 2 channels, totalCount 8, read index
                    // 6, 2 scans: channel 0 reads slots 6 then 0, and channel 1 reads 7 then 1.
                    index = swPacedReadIndex + i;
                    for (int j = 0; j < numberOfScans; j++)
                    {
                        scanData[channelInfoList[individualRead ? i : channelIndexes[i]].DataIndex,j] = swPacedBuffer[index];
                        index += channelCount;
                        // Wrapping by totalCount keeps the channel offset because totalCount is a
                        // multiple of channelCount.
                        if (index >= totalCount)
                            index -= totalCount;
                    }
                }
                // Continuing the example, 6 + 4 = 10 becomes 10 % 8 = 2. The modulo also covers a
                // block longer than the ring.
                swPacedReadIndex += channelCount * numberOfScans;
                if (swPacedReadIndex >= totalCount)
                    swPacedReadIndex %= totalCount;

                CurrentReadPosition += numberOfScans;
                m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
                bufferOverrun = CheckOverrun();
            }
            m_swPacedDataMutex.ReleaseMutex();
        }

        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private void NonBufferedScanLoopThread()
        {
            while (TaskRunning)
            {
                // The mutex is held for the whole read so that GetNextScanData never sees a scan
                // that is only partly updated.
                m_swPacedDataMutex.WaitOne();
                if (individualRead)
                {
                    for (int i = 0; i < channelCount; i++)
                    {
                        channelInfo = channelInfoList[i];
                        int scale = channelInfo.Scale;
                        // Scale 3 is swapped for VOLTS or NOSCALE; the other scales are passed
                        // through unchanged, and no conversion is done afterwards on this path.
                        if (scale == 3)
                            scale = voltsSupported ? VOLTS : NOSCALE;
                        // A mask of 128 or more is sent to Tin in place of the channel number.
                        if (channelInfo.Mask >= 128)
                            ErrorCode = ulSynchronizer.Tin(deviceID, channelInfo.Mask,
                                scale, out dataBufferInXfer[i], m_tinOptions);
                        else
                            ErrorCode = ulSynchronizer.Tin(deviceID, channelInfo.Channel,
                                scale, out dataBufferInXfer[i], m_tinOptions);
                        // BADBOARDSTATUS lets the remaining channels still be read; any other
                        // error stops this scan.
                        if (ErrorCode != 0 && ErrorCode != (int)Errors.BADBOARDSTATUS)
                            break;
                    }
                }
                else
                {
                    // One range call fills dataBufferInXfer in channel-number order, so
                    // channelIndexes[i] gives each slot's list entry and scale.
                    ErrorCode = ulSynchronizer.TiScan(deviceID, firstChannel,
                        lastChannel, 0, dataBufferInXfer, m_tinOptions);

                    // convert temperatures, if any
                    for (int i = 0; i < channelCount; i++)
                    {
                        channelInfo = channelInfoList[channelIndexes[i]];
                        // Scale 1 turns Celsius into Fahrenheit (25 gives 77), and scale 2 turns
                        // it into Kelvin (25 gives 298.15); any other scale is left as read.
                        if (channelInfo.Scale == 1)
                            dataBufferInXfer[i] = dataBufferInXfer[i] * 1.8f + 32;
                        else if (channelInfo.Scale == 2)
                            dataBufferInXfer[i] = dataBufferInXfer[i] + 273.15f;
                    }
                }

                m_swPacedDataMutex.ReleaseMutex();
                // Any error other than BADBOARDSTATUS ends the loop with Status set to Error;
                // BADBOARDSTATUS is reported as Running.
                if (ErrorCode != 0)
                {
                    if (ErrorCode != (int)Errors.BADBOARDSTATUS)
                    {
                        Status = GalsarenDaq.Status.Error;
                        break;
                    }
                    else
                    {
                        Status = GalsarenDaq.Status.Running;
                    }
                }
                else
                {
                    Status = GalsarenDaq.Status.Running;
                }
                Thread.Sleep(pacerThreadSleepTime);
            }
            // Clearing TaskRunning here also ends the pacer thread's run flag after an error exit.
            TaskRunning = false;
        }

        /// <summary>
        /// The scan loop thread for the software paced tasks.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private void BufferedScanLoopThread()
        {
            // Each scan writes exactly channelCount values into swPacedBuffer, and the write index
            // wraps only at a scan boundary because totalCount is a multiple of channelCount.
            int scanLimit = totalCount / channelCount;
            int n;

            int missedScans = 0; // watching for time missed due to Sleep(n) calls
            int missedScanCount; // Watching missed scan counts

            double dSwRate;
            long t_diff;
            bool keepGoing = TaskRunning;

            try
            {
                previousSwPacerTicks = 0;
                swPacerStopWatch.Reset();
                swPacerStopWatch.Start();

                // The loop runs while the scan is wanted and the task is running, or while missed
                // scans remain to be made up.
                while ((keepGoing && TaskRunning) || missedScans > 0)
                {
                    m_swPacedDataMutex.WaitOne();
                    do
                    {
                        if (individualRead)
                        {
                            for (int i = 0; i < channelCount; i++)
                            {
                                channelInfo = channelInfoList[i];
                                n = channelInfo.Scale;
                                if (n == 3)
                                    n = voltsSupported ? VOLTS : NOSCALE;
                                if (channelInfo.Mask >= 128)
                                    ErrorCode = ulSynchronizer.Tin(deviceID, channelInfo.Mask,
                                        n, out dataBufferInXfer[i], m_tinOptions);
                                else
                                    ErrorCode = ulSynchronizer.Tin(deviceID, channelInfo.Channel,
                                        n, out dataBufferInXfer[i], m_tinOptions);
                                // On this path the value is stored even when Tin reported an
                                // error, so the slot still advances.
                                swPacedBuffer[swPacedWriteIndex++] = dataBufferInXfer[i];
                                // BADBOARDSTATUS and TOOFEW are tolerated for each channel; any
                                // other error stops reading the rest of this scan.
                                if (ErrorCode != 0 && ErrorCode != (int)Errors.BADBOARDSTATUS && ErrorCode != (int)Errors.TOOFEW)
                                    break;
                            }
                        }
                        else 
                        {
                            if (missedScans > 0)
                            {
                                missedScanCount = missedScans;
                            }

                            // Fill the buffer
                            int msCount = 0;
                            // Retries the range scan up to 10 times while the device reports
                            // BADCONFIGMEM; a device that still reports it ends the scan.
                            do
                            {
                                // ErrorCode still holds the previous result on the first pass, so
                                // a BADCONFIGMEM left from the last scan already counts as one
                                // retry.
                                if (ErrorCode == (int)Errors.BADCONFIGMEM)
                                {
                                    msCount++;
                                }
                                ErrorCode = ulSynchronizer.TiScan(deviceID, firstChannel,
                                   lastChannel, 0, dataBufferInXfer, m_tinOptions);
                            } while (ErrorCode == (int)Errors.BADCONFIGMEM && msCount < 10);
                            totalSamples++;
                            // convert temperatures, if any
                            for (int i = 0; i < channelCount; i++)
                            {
                                channelInfo = channelInfoList[channelIndexes[i]];
                                if (channelInfo.Scale == 1)
                                    dataBufferInXfer[i] = dataBufferInXfer[i] * 1.8F + 32;
                                else if (channelInfo.Scale == 2)
                                    dataBufferInXfer[i] = dataBufferInXfer[i] + 273.15F;
                                // Values are stored in channel-number order, the same order
                                // GetNextScanData and GetNextScanBlock undo with channelIndexes.
                                swPacedBuffer[swPacedWriteIndex++] = dataBufferInXfer[i];
                            }
                        }

                        if (swPacedWriteIndex >= totalCount)
                        {
                            swPacedWriteIndex = 0;
                        }
                        if (ErrorCode != 0)
                        {
                            // A fatal error stops further scans and sets Status to Error;
                            // BADBOARDSTATUS and TOOFEW still count as completed scans.
                            if (ErrorCode != (int)Errors.BADBOARDSTATUS && ErrorCode != (int)Errors.TOOFEW)
                            {
                                keepGoing = false;
                                Status = GalsarenDaq.Status.Error;
                                break;
                            }
                            else
                            {
                                Status = GalsarenDaq.Status.Running;
                                ScanCount++;
                                // A zero numberOfScans means run until stopped; otherwise the loop
                                // stops once ScanCount reaches it.
                                if (numberOfScans != 0 && ScanCount >= numberOfScans)
                                    keepGoing = false;
                                ScanCountOld = ScanCount;
                            }
                        }
                        else
                        {
                            Status = GalsarenDaq.Status.Running;
                            ScanCount++;
                            if (numberOfScans != 0 && ScanCount >= numberOfScans)
                                keepGoing = false;
                            ScanCountOld = ScanCount;
                        }

                        if (missedScans > 0)
                        {
                            missedScans--;
                        }
                    } while (missedScans > 0);

                    m_swPacedDataMutex.ReleaseMutex();

                    // make sure the average rate holds
                    if (missedScans == 0)
                    {
                        long x;
                        do
                        {
                            x = swPacerStopWatch.ElapsedTicks;
                            t_diff = x - previousSwPacerTicks;
                            // The product is compared with swPacerTargetTime, which is in
                            // milliseconds, so it is the time since the last pacing mark in ms.
                            dSwRate = 1000 * stopWatchResolution * t_diff;
                            // It sleeps in 1 ms steps while more than 2 ms remain and spins for
                            // the last part, which trades CPU time for a closer period.
                            if ((swPacerTargetTime - dSwRate) > 2)
                                Thread.Sleep(1);
                            if (dSwRate > (2 * swPacerTargetTime)) // Windows time-slicing
                            {
                                DateTime now = DateTime.Now;
                                TimeSpan ts = now.TimeOfDay;
                                double t = ts.Ticks * 1e-7;
                            }
                        } while ((dSwRate < swPacerTargetTime) && (keepGoing && TaskRunning));

                        // Use incremental ticks instead of an absolute measurement.  Otherwise
                        // errors accumulate.
                        if (missedScans > 0)
                        {
                            previousSwPacerTicks = x - (long)((dSwRate - missedScans * swPacerTargetTime) / 1000 / stopWatchResolution);
                            TimeSpan ts = DateTime.Now.TimeOfDay;
                            double t = ts.Ticks * 1e-7;
                        }
                        else
                        {
                            // The mark is moved back by the overshoot, so the next wait is
                            // shortened. Example: target 20 ms and measured 21 ms put the mark 1
                            // ms back, so the next scan waits about 19 ms.
                            previousSwPacerTicks = x - (long)((dSwRate - swPacerTargetTime) / 1000 / stopWatchResolution);
                        }
                    }
                    // After an error no make-up scans are attempted, so the outer loop can end.
                    if (Status == GalsarenDaq.Status.Error)
                        missedScans = 0;
                }

                swPacerStopWatch.Stop();
                scanLoopThreadAborted = false;
            }
            catch (ThreadAbortException)
            {
                // An aborted thread is recorded by the flag rather than passing the exception on.
                scanLoopThreadAborted = true;
            }
        }


        public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
        {
            timedOut = false;
            // The timeout is taken in milliseconds and converted to stopwatch ticks using the
            // stopwatch frequency; a value of 0 or less disables the timeout.
            long maxTicks = (long)timeOutValue * System.Diagnostics.Stopwatch.Frequency / 1000;

            if (!CheckChannelList())
                return;

            // Determine whether the channels are read individually
            CheckChannelScales();

            // A single read is refused while a background scan runs, and taskMutex is not taken.
            if (TaskRunning)
            {
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!AcquireTaskMutex(taskMutex))
                return;

            // The scratch array is reused and rebuilt only when the channel count has changed.
            if (singleScanData == null || singleScanData.Length != channelCount)
                singleScanData = new float[channelCount];

            m_SingleIoStopWatch.Start();
            long zeroTime = m_SingleIoStopWatch.ElapsedTicks;
            long ticks;
            if (individualRead)
            {
                int rangeIndex;
                bool IOTimedOut = false;
                bool oddLexp = false;
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    rangeIndex = channelInfoList[i].Scale;
                    if (rangeIndex == 3)
                        rangeIndex = voltsSupported ? VOLTS : NOSCALE;
                    if (channelInfoList[i].Mask >= 128)
                        ErrorCode = ulSynchronizer.Tin(deviceID, channelInfoList[i].Mask,
                            rangeIndex, out singleScanData[i], m_tinOptions);
                    else
                        ErrorCode = ulSynchronizer.Tin(deviceID, channelInfoList[i].Channel,
                            rangeIndex, out singleScanData[i], m_tinOptions);
                    // BADBOARDSTATUS and TOOFEW are remembered but reading continues; any other
                    // error ends the loop.
                    if (ErrorCode == (int)Errors.BADBOARDSTATUS)
                        IOTimedOut = true;
                    else if (ErrorCode == (int)Errors.TOOFEW)
                        oddLexp = true;
                    else if (ErrorCode != (int)Errors.NOERRORS)
                        break;

                    ticks = m_SingleIoStopWatch.ElapsedTicks;
                    if (timeOutValue <= 0)
                        timedOut = false;
                    else
                    {
                        // The timeout is checked after each channel, so one slow Tin call can run
                        // past the limit before the loop breaks.
                        if ((ticks - zeroTime) > maxTicks)
                            timedOut = true;
                        else
                            timedOut = false;
                    }
                    if (timedOut)
                        break;
                }
                // A remembered soft error is reported only if the last call succeeded;
                // BADBOARDSTATUS takes priority over TOOFEW.
                if (ErrorCode == (int)Errors.NOERRORS)
                {
                    if (IOTimedOut)
                        ErrorCode = (int)Errors.BADBOARDSTATUS;
                    else if (oddLexp)
                        ErrorCode = (int)Errors.TOOFEW;
                }
                // Results are copied out for a success or a soft error; after a hard error
                // scanData is left unchanged.
                if (ErrorCode == (int)Errors.NOERRORS || ErrorCode == (int)Errors.BADBOARDSTATUS ||
                    ErrorCode == (int)Errors.TOOFEW) // update regardless...
                {
                    for (int i = 0; i < channelInfoList.Count; i++)
                        scanData[channelInfoList[i].DataIndex] = singleScanData[i];
                    ScanCount = 1;
                }
            }
            else
            {
                // The timeout is measured after the single range call and does not interrupt it.
                ErrorCode = ulSynchronizer.TiScan(deviceID, firstChannel, lastChannel, 0, singleScanData, m_tinOptions);
                ticks = m_SingleIoStopWatch.ElapsedTicks;
                if (timeOutValue <= 0)
                    timedOut = false;
                else
                {
                    if ((ticks - zeroTime) > maxTicks)
                        timedOut = true;
                    else
                        timedOut = false;
                }

                // convert temperatures as needed
                for (int i = 0; i < channelCount; i++)
                {
                    // Readings equal to any of these four values are left as returned and not
                    // converted.
                    if (singleScanData[i] != -9999 && singleScanData[i] != -7777 && singleScanData[i] != -6666 && singleScanData[i] != -1111)
                    {
                        if (channelInfoList[channelIndexes[i]].Scale == 1)
                            singleScanData[i] = singleScanData[i] * 1.8F + 32;
                        else if (channelInfoList[channelIndexes[i]].Scale == 2)
                            singleScanData[i] = singleScanData[i] + 273.15F;
                    }
                }

                if (ErrorCode == (int)Errors.NOERRORS || ErrorCode == (int)Errors.BADBOARDSTATUS ||
                    ErrorCode == (int)Errors.TOOFEW) // update regardless...
                {
                    for (int i = 0; i < channelCount; i++)
                    {
                        // Slots with -1 have no channel at that number and are skipped.
                        if (channelIndexes[i] >= 0)
                            scanData[channelInfoList[channelIndexes[i]].DataIndex] = singleScanData[i];
                    }
                    ScanCount = 1;
                }
            }
            m_SingleIoStopWatch.Stop();
            // The reading is stamped with the current time in the same units as in Start.
            m_sampleScanTime = ((decimal)DateTime.Now.Ticks) / 10000000; ;
            m_sampleScanTime -= lvDateTimeSeconds;
            // The task ends Idle or in Error, and taskMutex is released on every path that
            // acquired it.
            if (ErrorCode != 0)
                Status = GalsarenDaq.Status.Error;
            else
                Status = GalsarenDaq.Status.Idle;
            ReleaseTaskMutex(taskMutex);
        }

        public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
        {
            // ErrorCode is cleared before base.AddChannel runs; the checks below then run in
            // order, and any failure sets Status to Error and returns without adding the channel.
            ErrorCode = 0;

            base.AddChannel(channelInfo);

            if (!FunctionSupported(GalsarenDaq.SupportMask.TiSupport))
            {
                ErrorCode = (int)Errors.BADBOARDTYPE;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!IsValidDevice(channelInfo.DeviceID))
            {
                ErrorCode = (int)Errors.BADDEVNUM;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!GalsarenDaq.DeviceDetected(deviceID, false))
            {
                ErrorCode = (int)Errors.NODEVICEFOUND;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (channelInfo.Type != GalsarenDaq.ResourceType.TiChannel)
            {
                ErrorCode = (int)Errors.BADCHANNELTYPE;
                Status = GalsarenDaq.Status.Error;
                return;
            }
            if (!ValidateChannel(channelInfo))
            {
                Status = GalsarenDaq.Status.Error;
                return;
            }

            // check that the channel does not exist in the list, i.e., ean't have
            // channel & vmux mask as the same channel input.
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // Only an exact repeat of both channel and mask is rejected; the same channel with
                // a different mask is accepted.
                if (channelInfoList[i].Channel == channelInfo.Channel && channelInfoList[i].Mask == channelInfo.Mask)
                {
                    ErrorCode = (int)Errors.BADPARAMETER;
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
            }

            // The list position before adding becomes the slot in the caller's scan array; for
            // example, the third channel added gets DataIndex 2.
            channelInfo.DataIndex = channelInfoList.Count; // this is where the data for this channel will end up
            channelInfoList.Add(channelInfo);

            taskDone = true;
        }

        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
        {
            string value = channelInfo.Name;
            // Attempt to get the Channel value.
            try
            {   // Ti1, Ti2
                // The first "ti" is found without regard to case and removed, and the rest must
                // parse as an integer: "Ti1" leaves "1". A name without "ti" makes IndexOf return
                // -1, so Remove throws and control falls to the CJC check.
                int ss = System.Convert.ToInt32(value.Remove(value.ToLower().IndexOf("ti"), 2));
                return true;
            }
            catch (Exception)
            {
                // Attempt to get the internal CJC value.
                try
                {   // CJC1
                    // The same test with "cjc": "CJC1" leaves "1". A name that matches neither
                    // pattern, or a null name, ends up returning false.
                    int ss = System.Convert.ToInt32(value.Remove(value.ToLower().IndexOf("cjc"), 3));
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        #endregion
        #endregion
    }
}
