/*
 * Drives the digital output ports of a DAQ device, either hardware-paced through a background
 * DoScan fed from an unmanaged buffer, or software-paced by a thread that writes each port once
 * per scan. AddChannel validates and records channels, and ProcessChannels derives the distinct
 * port codes, decides whether the pacer may be used and creates one TaskMutex per port name.
 * SetNextScanData packs data for the hardware buffer or fills one of two float buffers that
 * ScanLoopThread plays in turn. Start takes every port mutex and launches the chosen path,
 * UpdateStatus polls progress, and Stop halts everything and releases the mutexes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using System.Security.Permissions;
using System.Reflection;
using System.Reflection.Emit;

namespace EvbeTix
{
    /// <summary>
    /// Output controller for the Do function type. It adds a per-port mutex table and
    /// m_startBuffer, a copy of the last hardware-paced block that a restart writes back into the
    /// device buffer. Most buffers, counters and flags it uses come from OutputDaqController.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DoDaqController : OutputDaqController
    {
        //***********************************************************************************************
        protected uint[, ] m_startBuffer;

        /// <summary>
        /// Holds one TaskMutex per distinct port name and is filled by ProcessChannels. Start and
        /// SingleIO must acquire every entry before touching the ports. Stop,
        /// ReleaseResourcesForFiniteScan and the failure paths after acquisition release the whole
        /// table.
        /// </summary>
        private Dictionary<string, TaskMutex> taskMutexList = new Dictionary<string, TaskMutex>();

        private Stopwatch WriteToBufferStopWatch = new Stopwatch();
        private Stopwatch writeWhileRunningStopwatch = new Stopwatch();
        //***********************************************************************************************

        //***********************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int ULBufferChannelCount
        {
            // SetNextScanData sets portCount to 1 before reading this property. The first block
            // size therefore equals the number of samples per channel: a 2 by 500 array gives 500.
            get
            {
                return portCount;
            }
        }
        //***********************************************************************************************

        //########################################################################################################
        public DoDaqController(int deviceID)
            : base(deviceID, GalsarenDaq.FunctionType.Do)
        {
            //----------------------------------------------------------
            int index = 0;

            // Port discovery runs only when the base constructor left ErrorCode at zero. Otherwise
            // portInfoList stays empty and the two transfer-capability flags keep their defaults.
            if (ErrorCode == 0)
            {
                // Trigger information is read for device type 307 only. That same type is also the
                // only one allowed to pace a lone port with code 2 in ProcessChannels.
                if (DeviceType == 307)
                {
                    DaqDevInfoApi.Instance.GetTriggerInfo(deviceID, ref triggerInfo);
                }

                // Port indices are queried as 0, 1, 2 and so on until the info call returns a
                // negative portNumber, which ends the list. Each port number is mapped to its
                // startingBit, which WriteDigitalValue adds to a line's bit position when it
                // writes through DBitOut. A repeated port number would make Dictionary.Add throw.
                while (true)
                {
                    GalsarenDaq.PortInfo pi = new GalsarenDaq.PortInfo();
                    DaqDevInfoApi.Instance.GetDoPortInfo(deviceID, index++, ref pi);

                    if (pi.portNumber < 0)
                    {
                        break;
                    }
                    portInfoList.Add(pi.portNumber, pi.startingBit);
                }

                // These flags decide two things. In ProcessChannels they decide whether a paced
                // pair of ports moves as one 16-bit word or one 32-bit double word. In Start they
                // decide whether the second port is configured and the Ctr32Bit or Simultaneous
                // option is added.
                supports16BitDioTransfers = DaqDevInfoApi.Instance.Supports16BitDioTransfers(DeviceType);
                supports32BitDioTransfers = DaqDevInfoApi.Instance.Supports32BitDioTransfers(DeviceType);
            }
            //----------------------------------------------------------

        }
        //########################################################################################################

        //****************************************************************************************
        public override void ProcessChannels()
        {
            //--------------------------------------------------------------------------------------
            if (!CheckChannelList())
            {
                return;
            }

            // channelCount counts channel entries, not ports. Three lines on one port give 3 here
            // but only one entry in channelCodeList.
            channelCount = channelInfoList.Count;

            // Distinct port codes are appended in first-seen order, so entries on ports 10, 10 and
            // 11 add [10, 11]. Codes already present from an earlier call are kept. Later steps
            // read positions 0 and 1 of this list to recognise port pairs.
            for (int i = 0; i < channelCount; i++)
            {
                if (!channelCodeList.Contains(channelInfoList[i].Channel))
                {
                    channelCodeList.Add(channelInfoList[i].Channel);
                }
            }

            useBitFunction = new bool[channelCodeList.Count];

            // The pacer is allowed only for these layouts: one port with code 1 or 10 (or code 2
            // on device type 307), or two consecutive ports starting at 10 or at 1. Any other
            // combination, or a set pacerOverride, leaves canUsePacer false and Start falls back
            // to software pacing.
            canUsePacer = false;
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                if (channelCodeList.Count == 1)
                {
                    if (channelCodeList[0] == 1 || channelCodeList[0] == 10)
                    {
                        canUsePacer = true;
                    }
                    else if (deviceType == 307 && channelCodeList[0] == 2)
                    {
                        canUsePacer = true;
                    }
                }
                else if(channelCodeList.Count == 2 && channelCodeList[0] == 10 &&
                        channelCodeList[1] == (channelCodeList[0] + 1))
                {
                    // Ports 10 and 11 together are paced as one stream. With 16-bit transfers the
                    // packing code shifts port 11's data up 8 bits so both ports share one word.
                    if (supports16BitDioTransfers)
                    {
                        WordTransfer = true;
                    }
                    canUsePacer = true;
                }
                else if (channelCodeList.Count == 2 && channelCodeList[0] == 1 &&
                        channelCodeList[1] == (channelCodeList[0] + 1))
                {
                    // Ports 1 and 2 together use 32-bit transfers when supported, and the packing
                    // code shifts port 2's data up 16 bits.
                    if (supports32BitDioTransfers)
                    {
                        DWordTransfer = true;
                    }
                    canUsePacer = true;
                }
                else if (channelCodeList.Count == 1 & channelCodeList[0] == 1)
                {
                    canUsePacer = true;
                }
            }

            // With the pacer, the hardware-paced limits apply directly. Without it, every scan
            // needs one write per port, so the software maximum is split across ports: a software
            // maximum of 1000 scans/s with two ports gives 500.
            if (canUsePacer)
            {
                maxScanRate = functionInfo.maxHWPacedRate;
                minScanRate = functionInfo.minHWPacedRate;
            }
            else
            {
                maxScanRate = functionInfo.maxSWPacedRate / channelCodeList.Count;
                minScanRate = functionInfo.minSWPacedRate;
            }

            //Lock ports based on port name
            taskMutexList.Clear();
            // The table is cleared first so ports from a previous configuration are not kept.
            // Several channels on the same port share one mutex, because only the first channel
            // seen with a given port name creates it.
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                string portName = GetPortName(channelInfoList[i].Name);
                if (!taskMutexList.ContainsKey(portName))
                {
                    // The mutex name joins a fixed prefix, the device ID formatted with the
                    // invariant culture, and the port name, with no separator. The same device and
                    // port therefore produce the same name on every call.
                    TaskMutex mutex = new TaskMutex("MCC-Daq DoScan Dev#" + deviceID.ToString(CultureInfo.InvariantCulture) + portName);
                    taskMutexList.Add(portName, mutex);
                }
            }

            // Write positions and the idle write counter restart at zero for the new channel
            // configuration.
            BufferWriteIndex = 0;
            CurrentWritePosition = 0;
            m_idleWriteCount = 0;

            // The base class runs after canUsePacer, the scan rate limits and the mutex table have
            // been set.
            base.ProcessChannels();

            //--------------------------------------------------------------------------------------
        }
        //****************************************************************************************

        //****************************************************************************************
        public override void Start(ref float scanRate, int numberOfScans)
        {
            // A previousIndex of -1 makes the first status poll count any index of 0 or more as
            // new progress. An index of 0 adds 1 to ScanCount.
            previousIndex = -1;

            if (!OkToStart()) //This will check for a few errors.
            {
                return;
            }

            //Ensure ULStat doesn't see old thread as running
            m_updateWriteBufferThreadStarted = false;

            //--------------------------------------------------------------------------------------
            if (!CheckChannelList())
            {
                return;
            }

            // m_dataWidth is the number of distinct ports, not channel entries.
            m_dataWidth = channelCodeList.Count;

            // scanCount starts as the full buffer length. For 32-bit ports each scan occupies two
            // ushort slots, so a continuous scan passes half: a 2000-slot buffer gives 1000 scans.
            // A finite 32-bit scan passes numberOfScans instead.
            int scanCount = totalCount;

            if (digitalWidth == PortWidth.ThirtyTwoBits)
            {
                if (m_finiteScan)
                {
                    scanCount = numberOfScans;
                }
                else
                {
                    scanCount = totalCount / 2;
                }
            }

            GalsarenDaq.Status stat = GalsarenDaq.Status.Idle;
            bool generateHiResRate = false;

            // Set before base.Start runs and cleared again by Stop.
            m_outputScanStarting = true;

            base.Start(ref scanRate, numberOfScans);

            // A base failure returns before any mutex is taken, so nothing needs releasing here.
            if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
            {
                return;
            }

            // After an underrun the mutexes are released first so the acquisition loop below can
            // take them again. An exception thrown by the release is swallowed.
            if (UnderRun)
            {
                try
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                }
                catch (Exception e)
                {
                }
            }
            // Every port mutex must be acquired before the ports are touched. If any acquisition
            // fails, the method gives back those it took and returns without configuring or
            // starting anything.
            foreach (KeyValuePair<string, TaskMutex> m in taskMutexList)
            {
                if (!AcquireTaskMutex(m.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }
            //**********************************************************************************

            //##########################################################################################
            this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));

            // A fractional rate switches to hi-res mode only when the device supports it.
            // Otherwise the rate is truncated and kept at least 1: 10.7 becomes 10, and a clamped
            // 0.5 becomes 1.
            if (this.scanRate % 1.0f > 0 && functionInfo.supportsHiResRate)
            {
                generateHiResRate = true;
            }
            else
            {
                daqScanRate = Math.Max((int)Math.Truncate(this.scanRate), 1);
            }

            //----------------------------------------------------------------------------------
            //Enable ports
            for (int i = 0; i < channelCodeList.Count; i++)
            {
                // Every port in channelCodeList is set to output before either pacing path runs.
                // The software path repeats this step.
                ConfigureDigitalPort(i, GalsarenDaq.Direction.DigitalOut);
            }
            //----------------------------------------------------------------------------------

            //##########################################################################################
            if (canUsePacer && !pacerOverride && RealTimeOutput)
            //----------------------------------------------------------------------------------
            {
                // usingPacer records that the hardware path ran. UpdateStatus reads it to decide
                // finite-scan completion.
                usingPacer = true;
                m_firstWriteWhileIdle = true;

                //------------------------------------------------
                if (memory.Handle == IntPtr.Zero || m_outputBufferEmpty)
                {
                    // Hardware pacing needs the unmanaged buffer allocated and m_outputBufferEmpty
                    // cleared. SetBufferSizeAndAllocate marks a new buffer empty, so Start fails
                    // here and returns before initialized is set.
                    Status = GalsarenDaq.Status.Error;
                    ErrorCode = (int)ErrorInfo.ErrorCode.OutputBufferNotReady;
                    ReleaseTaskMutexesFromList(taskMutexList);

                    return;
                }
                //------------------------------------------------

                //-------------------------------------------------------------------------------
                if (m_useStartBuffer && m_startBuffer != null)
                {
                    // On a restart, the block last kept by SetNextScanData is written back into
                    // the buffer. Stop sets m_useStartBuffer to true for this.
                    WriteToBufferOnRestart(m_startBuffer);
                }
                //-------------------------------------------------------------------------------

                //---------------------------------------------------------------------------------
                options = GalsarenDaq.Options.Background;

                // With a positive numberOfScans the scan is finite only if all samples fit in the
                // buffer. For example, 2 channels by 600 scans is 1200 samples, which exceeds a
                // 1000-slot buffer, so the scan runs continuous instead. Zero or negative requests
                // always add Continuous.
                if (numberOfScans > 0)
                {
                    if (channelCount * numberOfScans > totalCount)
                    {
                        options |= GalsarenDaq.Options.Continuous;
                    }
                    else
                    {
                        scanCount = numberOfScans;
                    }
                }
                else
                {
                    options |= GalsarenDaq.Options.Continuous;
                }

                // For IOtechDesigned devices in streamed mode, the prime count depends on the scan
                // type. A finite scan primes the first block, capped at NONSTREAMED_IOBUFFER_SIZE.
                // A continuous scan primes half the first block, so a 1000-sample first block
                // primes 500.
                if (IOtechDesigned && !nonStreamedIO)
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

                    // The prime count is passed to SetConfig as config item 277 before the scan is
                    // launched.
                    int configItem = 277;
                    CbwApi.Instance.SetConfig(2, deviceID, 0, configItem, m_primeCount);
                }

                // The caller's nonStreamedIO setting is saved because buffers under 256 slots on
                // IOtechDesigned devices force non-streamed mode for this launch only. The saved
                // value is put back after DoScan succeeds and on the initial-buffer error below.
                bool useNSIO = nonStreamedIO;

                if (IOtechDesigned && totalCount < 256)
                {
                    nonStreamedIO = true;
                }

                m_numberOfRequestedSamples = numberOfScans; //store originals for use with subsequests scans
                //---------------------------------------------------------------------------------

                //----------------------------------------------------------------------------------
                if (IOtechDesigned && (DeviceType >= 203 && DeviceType <= 205))
                {
                    // Device types 203 to 205 also have the port after the first configured as
                    // output. Its result overwrites ErrorCode, which the guard before DoScan
                    // checks.
                    ErrorCode = ulSynchronizer.DConfigPort(deviceID, channelCodeList[0] + 1, GalsarenDaq.Direction.DigitalOut);
                }
                //----------------------------------------------------------------------------------

                //---------------------------------------------------------------------------------
                if (externalClock)
                {
                    options |= GalsarenDaq.Options.ExtClock;
                }
                //---------------------------------------------------------------------------------

                if (digitalWidth == PortWidth.SixteenBits && supports16BitDioTransfers)
                {
                    // A 16-bit transfer spans two ports, so the second port (first code plus 1) is
                    // configured as output and Ctr32Bit is added to the options.
                    ErrorCode = ulSynchronizer.DConfigPort(deviceID, channelCodeList[0] + 1, GalsarenDaq.Direction.DigitalOut);
                    options |= GalsarenDaq.Options.Ctr32Bit;
                }
                else if (digitalWidth == PortWidth.ThirtyTwoBits && supports32BitDioTransfers)
                {
                    // A 32-bit transfer likewise configures the second port as output and adds
                    // Simultaneous to the options.
                    ErrorCode = ulSynchronizer.DConfigPort(deviceID, channelCodeList[0] + 1, GalsarenDaq.Direction.DigitalOut);
                    options |= GalsarenDaq.Options.Simultaneous;
                }

                //----------------------------------------------------------------------------------
                if (adcClock)
                {
                    options |= GalsarenDaq.Options.AdcClock;
                }
                //---------------------------------------------------------------------------------

                //-------------------------------------------------------------------------------

                if (AdcClockTrig)
                {
                    options |= GalsarenDaq.Options.AdcClockTrig;
                }
                //----------------------------------------------------------------------------------
                if (nonStreamedIO)
                {
                    options |= GalsarenDaq.Options.NonStreamedIO;
                }
                //----------------------------------------------------------------------------------

                //------------------------------------------------------------------------
                if (m_basicTrigger.Type != BasicTriggerType.None)
                {
                    // The return value of SetTrigger becomes ErrorCode. A mode it cannot map
                    // yields InvalidTriggerMode, which keeps DoScan from running through the
                    // ErrorCode guard below.
                    ErrorCode = SetTrigger();
                    options |= GalsarenDaq.Options.ExtTrigger;
                }
                //----------------------------------------------------------------------------------

                //---------------------------------------------------------------------------------
                if (generateHiResRate)
                {
                    // In hi-res mode the rate is passed to the driver multiplied by 1000 as an
                    // integer, so 10.5 scans/s is passed as 10500.
                    options |= GalsarenDaq.Options.HiResRate;
                    daqScanRate = (int)(1000 * this.scanRate);
                }
                //---------------------------------------------------------------------------------

                double scanRateBlocksizeConstant = .01;
                // A continuous scan whose first block is smaller than the block size the device
                // needs at this rate is refused before launch. The mutexes are released and
                // nonStreamedIO is restored first.
                m_minimumInitialWriteCount = DaqDevInfoApi.Instance.GetScanRateBlocksize(deviceType, channelInfoList.Count, totalCount, this.scanRate, scanRateBlocksizeConstant);
                if (!m_finiteScan && m_minimumInitialWriteCount > 0 && m_firstWriteBlockSize < m_minimumInitialWriteCount)
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.InitialBufferNotSufficentForSpeed;
                    nonStreamedIO = useNSIO;
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }

                //---------------------------------------------------------------------------------
                if (ErrorCode == 0)
                {
                    // Any earlier background operation for this function is stopped first. DoScan
                    // then runs only if no earlier step set ErrorCode. The rate is passed by
                    // reference, so the driver can hand back the rate it actually uses.
                    ulSynchronizer.StopBackground(deviceID, functionType);

                    ErrorCode = ulSynchronizer.DoScan(deviceID, channelInfoList[0].Channel, scanCount, ref daqScanRate, memory.Handle, options);
                }
                if (generateHiResRate)
                {
                    // The rate returned in hi-res mode is scaled back down: 10500 becomes 10.5 for
                    // scanRate and 10 for daqScanRate.
                    this.scanRate = ((float)daqScanRate / 1000);
                    daqScanRate = daqScanRate / 1000;
                }

                if (ErrorCode != 0)
                {
                    // TooSmall from the driver is reported as BadBlockSize. On any DoScan error
                    // the background operation is stopped and the mutexes released, and
                    // initialized is still set true before returning.
                    if (ErrorCode == (int)ErrorInfo.ErrorCode.TooSmall) //for Temperature/EXP/AI boards
                    {
                        ErrorCode = (int)ErrorInfo.ErrorCode.BadBlockSize;
                    }
                    Status = GalsarenDaq.Status.Error;
                    ulSynchronizer.StopBackground(deviceID, functionType);
                    ReleaseTaskMutexesFromList(taskMutexList);

                    initialized = true;
                    return;
                }

                if (useNSIO != nonStreamedIO)
                {
                    nonStreamedIO = useNSIO;
                }


                //---------------------------------------------------------------------------------
                UpdateStatus();

                // The first status poll can also fail. In that case the operation is stopped and
                // the mutexes released, but the method carries on to its end.
                if (ErrorCode != 0)
                {
                    Status = GalsarenDaq.Status.Error;
                    ulSynchronizer.StopBackground(deviceID, functionType);
                    ReleaseTaskMutexesFromList(taskMutexList);
                }
                else
                {
                    // On success the write index restarts at zero and the ref scanRate receives
                    // the rate actually used. previousIndex is reset again because the
                    // UpdateStatus call above may already have moved it.
                    UnderRun = false;
                    CurrentULWriteIndex = 0;

                    scanStartTime = Utility.GetCurrentTime();
                    scanRate = this.scanRate;

                    ulSynchronizer.GetStatus(deviceID, ref stat, ref currentCount, ref currentIndex, functionType);

                    Status = stat;
                    previousIndex = -1;

                    // TaskRunning goes true only after the scan is confirmed. SetNextScanData and
                    // the transfer loops read it to decide whether to wait or keep writing.
                    TaskRunning = true;                    
                }

                //---------------------------------------------------------------------------------


                //---------------------------------------------------------------------------------
                if (m_useUpdateWriteBufferThread)
                {
                    // The buffer update thread starts last, after the scan is running, and Stop
                    // joins it.
                    UpdateWriteBuffer = true;
                    m_updateWriteBufferThread = new Thread(new ThreadStart(UpdateWriteBufferThread));
                    m_updateWriteBufferThread.Start();
                }
                //---------------------------------------------------------------------------------
            }
            //**********************************************************************************

            //****************************************************************************
            else //Use software paced output
            {
                usingPacer = false;

                // Software pacing needs alphaBuffer, which SetNextScanData creates, so data must
                // be written before Start. Otherwise HARDWARECONFLICT is reported and the mutexes
                // are released.
                if (alphaBuffer == null)
                {
                    Status = GalsarenDaq.Status.Error;
                    ErrorCode = (int)ErrorInfo.ErrorCode.HARDWARECONFLICT;
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }

                this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));
                // Here the rate is rounded rather than truncated, so 10.7 gives 11.
                daqScanRate = (int)Math.Round(this.scanRate);

                // The thread is created now but started only after TaskRunning is true.
                // ScanLoopThread leaves its loop at once when TaskRunning is false.
                scanLoop = new Thread(new ThreadStart(ScanLoopThread));

                for (int i = 0; i < channelCodeList.Count; i++)
                {
                    ConfigureDigitalPort(i, GalsarenDaq.Direction.DigitalOut);
                }

                // The clamped rate is handed back to the caller through the ref parameter.
                scanRate = this.scanRate;

                previousSwPacerTicks = 0;
                // swPacerTargetTime is the length of one scan period in milliseconds: 250 scans/s
                // gives 4 ms. Resetting previousSwPacerTicks to zero makes the first column
                // measure from the start of the stopwatch.
                swPacerTargetTime = 1000.0 / scanRate;

                TaskRunning = true;
                scanLoop.Start();
                scanStartTime = Utility.GetCurrentTime();
            }
            //****************************************************************************

            initialized = true;
        }
        //****************************************************************************************

        //****************************************************************************************
        public override void Stop()
        {
            m_outputScanStarting = false;
            m_firstWriteWhileIdle = true;

            // TaskRunning is cleared before base.Stop and the joins. ScanLoopThread, the transfer
            // loops and any waiting SetNextScanData then see the stop and finish, and the Join
            // calls below do not wait on a loop that keeps running.
            TaskRunning = false;
            GalsarenDaq.Status stat = GalsarenDaq.Status.Idle;

            m_overwritingOldScanData = false;

            base.Stop();


            // Each worker thread that exists is joined and then dropped, so Stop blocks until all
            // of them have ended.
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

            if (scanLoop != null)
            {
                scanLoop.Join();
                scanLoop = null;
            }

            // Counters and block sizes return to their starting values. A zero
            // m_firstWriteBlockSize lets the next SetNextScanData fix the block size again.
            CurrentULWriteIndex = 0;
            m_underRun = false;
            m_firstWriteBlockSize = 0;

            m_totalNumberOfSamplesWritten = 0;

            m_useStartBuffer = true;

            m_availableSpace = 0;

            deferWrite = true;
            SamplesWrittenSinceStart = 0;

            Status = GalsarenDaq.Status.Running; //Set to a value other than idle so that we can be sure it is set to idle later

            // Only pacer-capable functions have a background operation to stop and wait for.
            // Otherwise the status becomes Idle at once.
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                int curCount = 0;
                int curIndex = 0;
                int errorRetrieved = 0;
                // If a finite scan is still reported as Running when Stop is called, the stop is
                // flagged as APITimedOut with Error status.
                if (m_finiteScan)
                {
                    UpdateStatus();
                    if (Status == GalsarenDaq.Status.Running)
                    {
                        ErrorCode = (int)ErrorInfo.ErrorCode.APITimedOut;
                        Status = GalsarenDaq.Status.Error;
                    }
                }

                // The stop request goes through the synchronizer when synchronizeULCalls is set
                // and straight to the API otherwise. The status poll below follows the same
                // choice.
                if (synchronizeULCalls)
                {
                    ulSynchronizer.StopBackground(deviceID, functionType);
                }
                else
                {
                    CbwApi.Instance.StopIOBackground(deviceID, (int)functionType);
                }

                // This loop polls until the status is no longer Running. A dead-device error from
                // the previous poll forces Idle so the loop can end. If the finite-scan check
                // above already set Error, the loop is skipped.
                while (Status == GalsarenDaq.Status.Running) //wait for background process to stop
                {
                    if (IsDeadDeviceErrorCode(errorRetrieved))
                    {
                        stat = GalsarenDaq.Status.Idle;
                    }
                    else
                    {
                        if (synchronizeULCalls)
                        {
                            errorRetrieved = ulSynchronizer.GetStatus(deviceID, ref stat, ref curCount, ref curIndex, functionType);
                        }
                        else
                        {
                            errorRetrieved = CbwApi.Instance.GetIOStatus(deviceID, ref stat, ref curCount, ref curIndex, (int)functionType);
                        }
                    }
                    Status = stat;
                }
            }
            else
            {
                Status = GalsarenDaq.Status.Idle;
            }

            // The mutexes are released last, once the device is no longer running.
            ReleaseTaskMutexesFromList(taskMutexList);
        }
        //****************************************************************************************

        protected override void ReleaseResourcesForFiniteScan()
        {
            // Only the port mutexes are released here. Threads and the background operation are
            // left for Stop.
            ReleaseTaskMutexesFromList(taskMutexList);
        }

        //****************************************************************************************
        public override void UpdateStatus()
        {
            //------------------------------------------------------------------
            if (!CheckChannelList())
            {
                // Nothing is updated while the channel list check fails.
                return;
            }


            // The device is polled only when the pacer is usable. Software-paced scans keep their
            // counters in ScanLoopThread, so that path only maps a pending error to Error status.
            if (canUsePacer && !pacerOverride)
            //------------------------------------------------------------------
            {
                // AutoStatus is read once so the same decision governs both taking and releasing
                // statusMutex and errorCodeMutex. Both are taken and released in the same order.
                bool waitingForMutex = AutoStatus;
                if (waitingForMutex)
                {
                    statusMutex.WaitOne();
                    errorCodeMutex.WaitOne(); 
                }

                GalsarenDaq.Status stat = GalsarenDaq.Status.Idle;
                // A pending error skips the poll, and currentCount and currentIndex keep their
                // previous values.
                if (ErrorCode == 0)
                {
                    ErrorCode = ulSynchronizer.GetStatus(deviceID, ref stat, ref currentCount, ref currentIndex, functionType);
                    Status = stat;
                }

                // When this run did not use the hardware path (usingPacer is false), a finite scan
                // is marked done once the device total reaches numberOfScans samples per channel.
                if (!usingPacer && m_finiteScan && TotalSamplesPerChannelReceivedByDevice >= numberOfScans)
                {
                    taskDone = true;
                    TaskRunning = false;
                }

                if (TaskRunning && !usingPacer && m_finiteScan && TotalSamplesPerChannelReceivedByDevice > 0 &&
                    TotalSamplesPerChannelReceivedByDevice >= numberOfScans)
                {
                    taskDone = true;
                    TaskRunning = false;
                }

                //--------------------------------
                if (currentIndex >= 0 && currentIndex != previousIndex)
                {
                    if (currentIndex < previousIndex)
                    {
                        ScanCount += currentIndex - previousIndex + (totalCount / ChannelCodeList.Count);
                    }
                    else
                    {
                        ScanCount += (currentIndex - previousIndex);
                    }

                    // The device's current count becomes the per-channel total, which
                    // CheckTotalSamplesPerChannelGenerated then evaluates.
                    TotalSamplesPerChannelReceivedByDevice = CurrentCount;
                    previousIndex = currentIndex;

                    //------------------------------------------------------
                    CheckTotalSamplesPerChannelGenerated();
                    //------------------------------------------------------
                }
                //--------------------------------
                if (ErrorCode != 0)
                {
                    Status = GalsarenDaq.Status.Error;
                }
                if (waitingForMutex)
                {
                    statusMutex.ReleaseMutex();
                    errorCodeMutex.ReleaseMutex();
                }

            }
            else
            {
                if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    Status = GalsarenDaq.Status.Error;
                }
            }
            //------------------------------------------------------------------
            base.UpdateStatus();

            // Free space is measured against the first block size. Pending means samples written
            // but not yet taken by the device. With a block of 1000, a write position of 1500 and
            // 1200 taken, pending is 300 and AvailableSpace becomes 700.
            uint availableSpace = (uint)m_firstWriteBlockSize;

            uint availableSamples = 0;
            if (CurrentWritePosition >= TotalSamplesPerChannelReceivedByDevice)
            {
                availableSamples = (uint)(CurrentWritePosition - TotalSamplesPerChannelReceivedByDevice);
            }
            else
            {
                // A device count ahead of the write position is taken to mean the write position
                // wrapped past int.MaxValue. For example, int.MaxValue - 10 taken and a write
                // position of 5 give 15 pending.
                availableSamples = (uint)((int.MaxValue - TotalSamplesPerChannelReceivedByDevice) + CurrentWritePosition);
            }

            // Nothing pending, or more than one block pending, reports zero space. A block size of
            // zero also lands here, so the modulo never divides by zero. Exactly one block pending
            // gives 1000 - (1000 % 1000) = 1000.
            if (availableSamples > 0 && availableSamples <= availableSpace)
            {
                AvailableSpace = (int)(availableSpace - (availableSamples % availableSpace));
            }
            else
            {
                AvailableSpace = 0;
            }

            if (AvailableSpace < 0)
            {
                AvailableSpace = 0;
            }

            //------------------------------------------------------------------
        }
        //****************************************************************************************

        //####################################################################################
        public override void SetNextScanData(uint[, ] scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            // The out values are set first, so every early return leaves them false and zero.
            timedOut = false;
            numberOfSamplesWritten = 0;
            underRun = false;

            //********************************************************************************
            if (canUsePacer && !pacerOverride && RealTimeOutput)
            //--------------------------------------------------------------------------------
            {
                //----------------------------------------------------------------------------
                m_scanDataSetWithRegenerate = false;

                // The array must have one row per channel entry. A mismatch only sets
                // ChannelCountMismatch and returns.
                if (channelCount != scanData.GetLength(0))
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.ChannelCountMismatch;
                    return;
                }

                uint dataSize = 0;

                // While stopped with a buffer allocated, the incoming size is checked against
                // m_timingSampleCount. Packed 16-bit transfers count one slot per column because
                // both ports share a word, and other widths count every element. A 2 by 500 array
                // therefore counts 500 or 1000.
                if (!TaskRunning && totalCount > 0)
                {
                    if (digitalWidth == PortWidth.ThirtyTwoBits)
                    {
                        dataSize = (uint)scanData.Length;
                    }
                    else if ((digitalWidth == PortWidth.SixteenBits) && DaqDevInfoApi.Instance.Supports16BitDioTransfers(deviceType))
                    {
                        dataSize = (uint)scanData.GetLength(1);
                    }
                    else
                    {
                        dataSize = (uint)scanData.Length;
                    }

                    // If earlier idle writes plus this block would exceed m_timingSampleCount, the
                    // write is refused with StopIsCurrentlyPending.
                    if (m_idleWriteCount + dataSize > m_timingSampleCount)
                    {
                        ErrorCode = (int)ErrorInfo.ErrorCode.StopIsCurrentlyPending;
                        return;
                    }
                }
                // Setting portCount to 1 makes ULBufferChannelCount 1, so the first block size is
                // the column count. The first call that finds it zero sets it, and it is kept
                // until Stop resets it.
                portCount = 1;

                if (m_firstWriteBlockSize == 0)
                {
                    m_firstWriteBlockSize = BufferWriteBlockSize = ULBufferChannelCount * scanData.GetLength(1);
                }

                // The base class's GeneratePacedData does the write and fills timedOut and
                // numberOfSamplesWritten.
                GeneratePacedData(scanData, timeOutValue, out timedOut, out numberOfSamplesWritten);

                // After a successful write the block is copied into m_startBuffer, which is
                // reallocated when the shape changes, so a restart can write it back. BlockCopy
                // counts bytes and each uint takes 4: 500 samples on 2 channels copy 500 × 2 × 4 =
                // 4000 bytes.
                if (ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    int rows = scanData.GetLength(0);
                    int cols = scanData.GetLength(1);

                    if (m_startBuffer == null || m_startBuffer.GetLength(0) != rows ||
                        m_startBuffer.GetLength(1) != cols)
                    {
                        m_startBuffer = new uint[channelCount, scanData.GetLength(1)];
                    }

                    Buffer.BlockCopy(scanData, 0, m_startBuffer, 0, (int)numberOfSamplesWritten * channelCount * 4);
                }

                // While stopped, no free space is reported because the device is not taking
                // samples from the buffer.
                if (!TaskRunning)
                {
                    AvailableSpace = 0;
                }

                // underRun reports the base UnderRun flag as it stands after the write.
                underRun = UnderRun;

                //-------------------------------
            }
            //********************************************************************************
            else
            //--------------------------------------------------------------------------------
            {

                // The two float buffers are sized channelCount by columns and rebuilt together
                // whenever alphaBuffer's shape no longer matches. swPacedBlockSize, the pass
                // length of ScanLoopThread, follows the column count.
                if (alphaBuffer == null || alphaBuffer.GetLength(0) != channelCount || alphaBuffer.GetLength(1) != scanData.GetLength(1))
                {
                    swPacedBlockSize = scanData.GetLength(1);
                    alphaBuffer = new float[channelCount, swPacedBlockSize];
                    betaBuffer = new float[channelCount, swPacedBlockSize];
                }

                // dataBuffer holds one scan, with one value per channel, for ScanLoopThread.
                if (dataBuffer == null || dataBuffer.Length != channelCount)
                {
                    dataBuffer = new float[channelCount];
                }

                // Blocks alternate between the two buffers. When writeAlphaBuffer is false the
                // data goes to betaBuffer, otherwise to alphaBuffer, and the flag flips after each
                // block. While a scan runs the call sleeps in 1 ms steps until ScanLoopThread
                // marks the target buffer empty. While stopped it overwrites without waiting.
                if (!writeAlphaBuffer)
                {
                    while (TaskRunning && !BetaEmpty)
                    {
                        Thread.Sleep(1);
                    }
                    for (int counter = 0; counter < channelCount; counter++)
                    {
                        for (int innerCounter = 0; innerCounter < scanData.GetLength(1); innerCounter++)
                        {
                            // Each row is taken from the channel's DataIndex and converted to
                            // float.
                            betaBuffer[counter, innerCounter] = (float)scanData[channelInfoList[counter].DataIndex, innerCounter];
                        }
                    }
                    BetaEmpty = false;
                    writeAlphaBuffer = true;

                }
                else
                {
                    while (TaskRunning && !AlphaEmpty)
                    {
                        Thread.Sleep(1);
                    }
                    for (int counter = 0; counter < channelCount; counter++)
                    { 
                        for (int innerCounter = 0; innerCounter < scanData.GetLength(1); innerCounter++)
                        {
                            alphaBuffer[counter, innerCounter] = (float)scanData[channelInfoList[counter].DataIndex, innerCounter];
                        }
                    }
                    AlphaEmpty = false;
                    writeAlphaBuffer = false;
                }

                if (TaskRunning && scanRate != scanRate)
                {
                    scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));
                    daqScanRate = (int)Math.Round(scanRate);
                    scanStartTime = Utility.GetCurrentTime();
                }
            }
            //********************************************************************************
        }

        /// <summary>
        /// Follows the same flow as the uint version. The one difference is that the idle size
        /// check counts every element of the array, with no separate 16-bit packing case.
        /// </summary>
        public override void SetNextScanData(double[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            timedOut = false;
            numberOfSamplesWritten = 0;
            underRun = false;

            //********************************************************************************
            if (canUsePacer && !pacerOverride && RealTimeOutput)
            //--------------------------------------------------------------------------------
            {
                //----------------------------------------------------------------------------
                m_scanDataSetWithRegenerate = false;

                if (channelCount != scanData.GetLength(0))
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.ChannelCountMismatch;
                    return;
                }

                if (!TaskRunning && totalCount > 0 && (m_idleWriteCount + scanData.Length) > m_timingSampleCount)
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.StopIsCurrentlyPending;
                    return;
                }

                portCount = 1;

                if (m_firstWriteBlockSize == 0)
                {
                    m_firstWriteBlockSize = BufferWriteBlockSize = ULBufferChannelCount * scanData.GetLength(1);
                }

                GeneratePacedData(scanData, timeOutValue, out timedOut, out numberOfSamplesWritten);

                if (ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    int rows = scanData.GetLength(0);
                    int cols = scanData.GetLength(1);

                    if (m_startBuffer == null || m_startBuffer.GetLength(0) != rows ||
                        m_startBuffer.GetLength(1) != cols)
                    {
                        m_startBuffer = new uint[channelCount, scanData.GetLength(1)];
                    }

                    Buffer.BlockCopy(scanData, 0, m_startBuffer, 0, (int)numberOfSamplesWritten * channelCount);
                }

                if (!TaskRunning)
                {
                    AvailableSpace = 0;
                }

                underRun = UnderRun;

                //-------------------------------
            }
            //********************************************************************************
            else
            //--------------------------------------------------------------------------------
            {

                if (alphaBuffer == null || alphaBuffer.GetLength(0) != channelCount || alphaBuffer.GetLength(1) != scanData.GetLength(1))
                {
                    swPacedBlockSize = scanData.GetLength(1);
                    alphaBuffer = new float[channelCount, swPacedBlockSize];
                    betaBuffer = new float[channelCount, swPacedBlockSize];
                }

                if (dataBuffer == null || dataBuffer.Length != channelCount)
                {
                    dataBuffer = new float[channelCount];
                }

                if (!writeAlphaBuffer)
                {
                    while (TaskRunning && !BetaEmpty)
                    {
                        Thread.Sleep(1);
                    }
                    for (int counter = 0; counter < channelCount; counter++)
                    {
                        for (int innerCounter = 0; innerCounter < scanData.GetLength(1); innerCounter++)
                        {
                            betaBuffer[counter, innerCounter] = (float)scanData[channelInfoList[counter].DataIndex, innerCounter];
                        }
                    }
                    BetaEmpty = false;
                    writeAlphaBuffer = true;

                }
                else
                {
                    while (TaskRunning && !AlphaEmpty)
                    {
                        Thread.Sleep(1);
                    }
                    for (int counter = 0; counter < channelCount; counter++)
                    {
                        for (int innerCounter = 0; innerCounter < scanData.GetLength(1); innerCounter++)
                        {
                            alphaBuffer[counter, innerCounter] = (float)scanData[channelInfoList[counter].DataIndex, innerCounter];
                        }
                    }
                    AlphaEmpty = false;
                    writeAlphaBuffer = false;
                }

                if (TaskRunning && scanRate != scanRate)
                {
                    scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));
                    daqScanRate = (int)Math.Round(scanRate);
                    scanStartTime = Utility.GetCurrentTime();
                }
            }
            //********************************************************************************
        }

        /// <summary>
        /// Follows the same flow as the double version. The values enter the float buffers as they
        /// are, with no conversion.
        /// </summary>
        public override void SetNextScanData(float[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            timedOut = false;
            numberOfSamplesWritten = 0;
            underRun = false;

            //********************************************************************************
            if (canUsePacer && !pacerOverride && RealTimeOutput)
            //--------------------------------------------------------------------------------
            {
                //----------------------------------------------------------------------------
                m_scanDataSetWithRegenerate = false;

                if (channelCount != scanData.GetLength(0))
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.ChannelCountMismatch;
                    return;
                }

                if (!TaskRunning && totalCount > 0 && (m_idleWriteCount + scanData.Length) > m_timingSampleCount)
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.StopIsCurrentlyPending;
                    return;
                }
                portCount = 1;

                if (m_firstWriteBlockSize == 0)
                {
                    m_firstWriteBlockSize = BufferWriteBlockSize = ULBufferChannelCount * scanData.GetLength(1);
                }

                GeneratePacedData(scanData, timeOutValue, out timedOut, out numberOfSamplesWritten);

                if (ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    int rows = scanData.GetLength(0);
                    int cols = scanData.GetLength(1);

                    if (m_startBuffer == null || m_startBuffer.GetLength(0) != rows ||
                        m_startBuffer.GetLength(1) != cols)
                    {
                        m_startBuffer = new uint[channelCount, scanData.GetLength(1)];
                    }

                    Buffer.BlockCopy(scanData, 0, m_startBuffer, 0, (int)numberOfSamplesWritten * channelCount);
                }

                if (!TaskRunning)
                {
                    AvailableSpace = 0;
                }

                underRun = UnderRun;

                //-------------------------------
            }
            //********************************************************************************
            else
            //--------------------------------------------------------------------------------
            {

                if (alphaBuffer == null || alphaBuffer.GetLength(0) != channelCount || alphaBuffer.GetLength(1) != scanData.GetLength(1))
                {
                    swPacedBlockSize = scanData.GetLength(1);
                    alphaBuffer = new float[channelCount, swPacedBlockSize];
                    betaBuffer = new float[channelCount, swPacedBlockSize];
                }

                if (dataBuffer == null || dataBuffer.Length != channelCount)
                {
                    dataBuffer = new float[channelCount];
                }

                if (!writeAlphaBuffer)
                {
                    while (TaskRunning && !BetaEmpty)
                    {
                        Thread.Sleep(1);
                    }
                    for (int counter = 0; counter < channelCount; counter++)
                    {
                        for (int innerCounter = 0; innerCounter < scanData.GetLength(1); innerCounter++)
                        {
                            betaBuffer[counter, innerCounter] = scanData[channelInfoList[counter].DataIndex, innerCounter];
                        }
                    }
                    BetaEmpty = false;
                    writeAlphaBuffer = true;

                }
                else
                {
                    while (TaskRunning && !AlphaEmpty)
                    {
                        Thread.Sleep(1);
                    }
                    for (int counter = 0; counter < channelCount; counter++)
                    {
                        for (int innerCounter = 0; innerCounter < scanData.GetLength(1); innerCounter++)
                        {
                            alphaBuffer[counter, innerCounter] = scanData[channelInfoList[counter].DataIndex, innerCounter];
                        }
                    }
                    AlphaEmpty = false;
                    writeAlphaBuffer = false;
                }

                if (TaskRunning && scanRate != scanRate)
                {
                    scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));
                    daqScanRate = (int)Math.Round(scanRate);
                    scanStartTime = Utility.GetCurrentTime();
                }
            }
            //********************************************************************************
        }

        //###################################################################################

        //####################################################################################
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected unsafe override void TransferScanDataToULBuffer(
                                        double[,] scanData,
                                        IntPtr ulMemoryHandle,
                                        ref int ulBufferIndex)
        {
            //---------------------------------------------------
            ushort* mem_ptr = (ushort*)ulMemoryHandle;
            //---------------------------------------------------
            int maskV = 0;
            // bitCode builds one scan's packed value across all channels. maskV holds a single
            // channel's contribution before it is shifted in.
            int bitCode = 0;

            // channelCount2 is the number of columns, meaning scans, in the array.
            int channelCount2 = scanData.GetLength(1);

            //--------------Cache some per-channel values ---------------
            bool[] portArray = new bool[channelInfoList.Count];
            // Per-channel attributes are read once before the loop: whether the mask covers a
            // whole port, whether Scale is 1 (value used as is) or not (value inverted), the
            // shift, and the mask.
            bool[] rawArray = new bool[channelInfoList.Count];
            int[] shiftCountArray = new int[channelInfoList.Count];
            int[] maskArray = new int[channelInfoList.Count];

            for (int i2 = 0; i2 < channelInfoList.Count; i2++)
            {
                portArray[i2] = IsPort(channelInfoList[i2].Mask);
                rawArray[i2] = (channelInfoList[i2].Scale == 1);

                // The second port of a pair moves into the upper part of the word: 8 bits for port
                // 11 under WordTransfer and 16 bits for port 2 under DWordTransfer. Every other
                // channel keeps a shift of 0. For example, port 10 at 0x5A and port 11 at 0x03,
                // both with mask 0xFF, pack to 0x035A.
                if (WordTransfer && channelInfoList[i2].Channel == 11)
                {
                    shiftCountArray[i2] = 8;
                }
                else if (DWordTransfer && channelInfoList[i2].Channel == 2)
                {
                    shiftCountArray[i2] = 16;
                }
                maskArray[i2] = ChannelInfoList[i2].Mask;
            }
            //-----------------------------------------------------------


            //----------------------------------
            for (int i = 0; i < channelCount2; i++)
            {
                // When m_checkTaskRunningWhileGenerating is set and the task stops mid-scan, the
                // channel loop ends early and the partial scan is not stored.
                for (int x = 0; x < channelCount; x++)
                {
                    if (m_checkTaskRunningWhileGenerating && !TaskRunning)
                    {
                        break;
                    }

                    int mask = maskArray[x];

                    // A whole-port channel contributes its value cut to the mask, or the bitwise
                    // inverse when Scale is not 1. With mask 0xFF, a value of 0x0F gives 0x0F raw
                    // and 0xF0 inverted.
                    if (portArray[x])
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((int)scanData[x, i] & mask);
                        }
                        else
                        {
                            maskV |= ((~(int)(scanData[x, i]) & mask));
                        }
                    }
                    else
                    {
                        // A single-line channel sets its whole mask for any nonzero value, or for
                        // zero when Scale is not 1. For example, 2.5 on mask 0x04 gives 0x04 raw
                        // and 0 inverted.
                        if (rawArray[x])
                        {
                            maskV |= ((scanData[x, i] != 0) ? mask : 0);
                        }
                        else
                        {
                            maskV |= ((scanData[x, i] != 0) ? 0 : mask);
                        }
                    }
                    bitCode |= (maskV << shiftCountArray[x]);
                    maskV = 0;
                }

                // Each scan takes one ushort slot, or two for 32-bit ports with the low half
                // first: 0x00120034 is stored as 0x0034 then 0x0012. m_totalNumberOfSamplesWritten
                // grows by the number of slots. The pointer writes are unchecked, so the caller
                // must leave room for that many slots from ulBufferIndex.
                if ((!m_checkTaskRunningWhileGenerating) || TaskRunning)
                {
                    mem_ptr[ulBufferIndex++] = (ushort)bitCode;
                    m_totalNumberOfSamplesWritten++;

                    //-------------------------------------------------------------
                    if (digitalWidth == PortWidth.ThirtyTwoBits)
                    {
                        mem_ptr[ulBufferIndex++] = (ushort)(bitCode >> 16);
                        m_totalNumberOfSamplesWritten++;
                    }
                    //-------------------------------------------------------------
                    bitCode = 0;
                }
            } //end for i
            //----------------------------------

        }
        //####################################################################################

        //####################################################################################
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected unsafe override void TransferScanDataToULBuffer(
                                        uint[, ] scanData,
                                        IntPtr ulMemoryHandle,
                                        ref int ulBufferIndex)
        {
            //---------------------------------------------------
            ushort* mem_ptr = (ushort*)ulMemoryHandle;
            //---------------------------------------------------
            int maskV = 0;
            // Uses the same packing as the double version, with each uint cast to int before
            // masking.
            int bitCode = 0;

            int channelCount2 = scanData.GetLength(1);

            //--------------Cache some per-channel values ---------------
            bool[] portArray = new bool[channelInfoList.Count];
            bool[] rawArray = new bool[channelInfoList.Count];
            int[] shiftCountArray = new int[channelInfoList.Count];
            int[] maskArray = new int[channelInfoList.Count];

            for (int i2 = 0; i2 < channelInfoList.Count; i2++)
            {
                portArray[i2] = IsPort(channelInfoList[i2].Mask);
                rawArray[i2] = (channelInfoList[i2].Scale == 1);

                if (WordTransfer && channelInfoList[i2].Channel == 11)
                {
                    shiftCountArray[i2] = 8;
                }
                else if (DWordTransfer && channelInfoList[i2].Channel == 2)
                {
                    shiftCountArray[i2] = 16;
                }
                maskArray[i2] = ChannelInfoList[i2].Mask;
            }
            //-----------------------------------------------------------


            //----------------------------------
            for (int i = 0; i < channelCount2; i++)
            {
                for (int x = 0; x < channelCount; x++)
                {
                    if (m_checkTaskRunningWhileGenerating && !TaskRunning)
                    {
                        break;
                    }

                    int mask = maskArray[x];
                    // The channelInfo field is set to each entry in turn, so after the call it
                    // holds the last channel.
                    channelInfo = ChannelInfoList[x];

                    if (portArray[x])
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((int)scanData[x, i] & mask);
                        }
                        else
                        {
                            maskV |= ((~(int)(scanData[x, i]) & mask));
                        }
                    }
                    else
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((scanData[x, i] != 0) ? mask : 0);
                        }
                        else
                        {
                            maskV |= ((scanData[x, i] != 0) ? 0 : mask);
                        }
                    }
                    bitCode |= (maskV << shiftCountArray[x]);
                    maskV = 0;
                }

                if ((!m_checkTaskRunningWhileGenerating) || TaskRunning)
                {
                    mem_ptr[ulBufferIndex++] = (ushort)bitCode;
                    m_totalNumberOfSamplesWritten++;

                    //-------------------------------------------------------------
                    if (digitalWidth == PortWidth.ThirtyTwoBits)
                    {
                        mem_ptr[ulBufferIndex++] = (ushort)(bitCode >> 16);
                        m_totalNumberOfSamplesWritten++;
                    }
                    //-------------------------------------------------------------
                    bitCode = 0;
                }
            } //end for i
            //----------------------------------

        }
        //####################################################################################

        //####################################################################################
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected unsafe override void TransferScanDataToULBuffer(
                                        float[,] scanData,
                                        IntPtr ulMemoryHandle,
                                        ref int ulBufferIndex)
        {
            //---------------------------------------------------
            ushort* mem_ptr = (ushort*)ulMemoryHandle;
            //---------------------------------------------------
            int maskV = 0;
            // Uses the same packing as the double version. Float values are cast to int, so 3.9
            // becomes 3 for whole-port channels.
            int bitCode = 0;

            int channelCount2 = scanData.GetLength(1);

            //--------------Cache some per-channel values ---------------
            bool[] portArray = new bool[channelInfoList.Count];
            bool[] rawArray = new bool[channelInfoList.Count];
            int[] shiftCountArray = new int[channelInfoList.Count];
            int[] maskArray = new int[channelInfoList.Count];

            for (int i2 = 0; i2 < channelInfoList.Count; i2++)
            {
                portArray[i2] = IsPort(channelInfoList[i2].Mask);
                rawArray[i2] = (channelInfoList[i2].Scale == 1);

                if (WordTransfer && channelInfoList[i2].Channel == 11)
                {
                    shiftCountArray[i2] = 8;
                }
                else if (DWordTransfer && channelInfoList[i2].Channel == 2)
                {
                    shiftCountArray[i2] = 16;
                }
                maskArray[i2] = ChannelInfoList[i2].Mask;
            }
            //-----------------------------------------------------------


            //----------------------------------
            for (int i = 0; i < channelCount2; i++)
            {
                for (int x = 0; x < channelCount; x++)
                {
                    if (m_checkTaskRunningWhileGenerating && !TaskRunning)
                    {
                        break;
                    }

                    int mask = maskArray[x];
                    channelInfo = ChannelInfoList[x];

                    if (portArray[x])
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((int)scanData[x, i] & mask);
                        }
                        else
                        {
                            maskV |= ((~(int)(scanData[x, i]) & mask));
                        }
                    }
                    else
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((scanData[x, i] != 0) ? mask : 0);
                        }
                        else
                        {
                            maskV |= ((scanData[x, i] != 0) ? 0 : mask);
                        }
                    }
                    bitCode |= (maskV << shiftCountArray[x]);
                    maskV = 0;
                }

                if ((!m_checkTaskRunningWhileGenerating) || TaskRunning)
                {
                    mem_ptr[ulBufferIndex++] = (ushort)bitCode;
                    m_totalNumberOfSamplesWritten++;

                    //-------------------------------------------------------------
                    if (digitalWidth == PortWidth.ThirtyTwoBits)
                    {
                        mem_ptr[ulBufferIndex++] = (ushort)(bitCode >> 16);
                        m_totalNumberOfSamplesWritten++;
                    }
                    //-------------------------------------------------------------
                    bitCode = 0;
                }
            } //end for i
            //----------------------------------

        }
        //####################################################################################

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override ushort GetRawDataValue(float scanData, int channelIndex)
        {
            // Converts one value to a raw word using only the channel's mask. The channelInfo
            // field is left pointing at this channel.
            ushort ret = 0;
            channelInfo = channelInfoList[channelIndex];

            // A channel whose mask is 0xFF contributes nothing and returns 0.
            if (channelInfo.Mask != 0xff)
            {
                // On the first port in channelCodeList the value is multiplied by the mask. On any
                // other port it is multiplied by the mask shifted up 8, so 1 on mask 0x04 gives
                // 0x0004 or 0x0400.
                if (channelInfo.Channel == ChannelCodeList[0])
                {
                    ret |= (ushort)(scanData * channelInfo.Mask);
                }
                else
                {
                    ret |= (ushort)(scanData * (channelInfo.Mask << 8));
                }
            }
            return ret;
        }
        //****************************************************************************************

        //****************************************************************************************
        private void ScanLoopThread()
        {
            // This thread is started by Start and plays betaBuffer and alphaBuffer in turn. It
            // writes every port once per column and waits out the scan period between columns. It
            // runs until TaskRunning is cleared, an error is set, or a finite scan reaches
            // numberOfScans.
            long wpTicks = 0; ;
            long elapsedTicks = 0;
            double elapsedMilliSeconds = 0;
            // Each column waits until this many milliseconds have passed since the end of the
            // previous column.
            double elapsedThreadMillisecondsForThisPass = swPacerTargetTime;

            // continueScan turns false once a finite scan has written numberOfScans scans. That
            // ends the inner loops and then the outer loop.
            bool continueScan = TaskRunning;
            swPacerStopWatch = new Stopwatch();

            while (TaskRunning && ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors && continueScan != false)
            {
                try
                {
                    // Beta is played when the read flag points at it and SetNextScanData has
                    // filled it. In every other case the alpha branch runs.
                    if (!readAlphaBuffer && !BetaEmpty)
                    {
                        scanIndex = 0;
                        swPacerStopWatch.Start();
                        for (int j1 = 0; j1 < swPacedBlockSize && continueScan != false; j1++)
                        {
                            for (int i2 = 0; i2 < channelCount; i2++)
                            {
                                dataBuffer[i2] = betaBuffer[i2, scanIndex];
                            }

                            // Each distinct port gets one WriteDigitalValue call per column. The
                            // first error skips the remaining ports and ends the pass.
                            for (int j2 = 0; j2 < channelCodeList.Count && continueScan != false; j2++)
                            {
                                WriteDigitalValue(dataBuffer, j2);
                                if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                                {
                                    break;
                                }
                            }

                            if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                Status = GalsarenDaq.Status.Error;
                                break;
                            }
                            else
                            {
                                Status = GalsarenDaq.Status.Running;
                            }
                            // ScanStarted is set after a column has been written without error.
                            ScanStarted = true;

                            if (ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                // A numberOfScans of 0 means the scan continues until stopped.
                                ScanCount++;
                                if (numberOfScans != 0 && ScanCount >= numberOfScans)
                                {
                                    continueScan = false;
                                }
                            }

                            //Check current size
                            PreviousWritePosition = CurrentWritePosition;
                            // CurrentWritePosition and the received total both advance by
                            // channelCount for each column written.
                            CurrentWritePosition += channelCount;
                            CheckCurrentWritePosition();

                            TotalSamplesPerChannelReceivedByDevice += channelCount;

                            CheckTotalSamplesPerChannelGenerated();

                            scanIndex++;

                            // This loop waits until the period has passed since the last column.
                            // While more than 20 ms remain it sleeps 1 ms per check, and after
                            // that it spins. With a 50 ms period it sleeps for about 30 ms and
                            // spins for the rest. When RealTimeOutput is false the loop body runs
                            // once, so columns go out unpaced.
                            do
                            {
                                wpTicks = swPacerStopWatch.ElapsedTicks;
                                elapsedTicks = wpTicks - previousSwPacerTicks;
                                // Ticks are turned into milliseconds using stopWatchResolution per
                                // tick.
                                elapsedMilliSeconds = 1000.0 * (stopWatchResolution * elapsedTicks);

                                if ((swPacerTargetTime - elapsedMilliSeconds) > 20)
                                {
                                    Thread.Sleep(1);
                                }
                            } while (TaskRunning && RealTimeOutput && elapsedMilliSeconds < elapsedThreadMillisecondsForThisPass);
                            //-------------------------------------------------
                            //Skip passes if we are losing sync
                            if (elapsedMilliSeconds > elapsedThreadMillisecondsForThisPass)
                            {
                                // When a column overran its budget by more than a whole period,
                                // whole periods are skipped by advancing j1, which shortens the
                                // pass. With a 4 ms period and 13 ms elapsed, the 9 ms lag gives d
                                // = -5, and (int)(9 / 4) = 2 columns are skipped.
                                double d = swPacerTargetTime - (elapsedMilliSeconds - elapsedThreadMillisecondsForThisPass);

                                if (d < 0)
                                {
                                    int numberOfChannelPassesToSkip = (int)((elapsedMilliSeconds - elapsedThreadMillisecondsForThisPass) / swPacerTargetTime);

                                    j1 += numberOfChannelPassesToSkip;
                                    elapsedThreadMillisecondsForThisPass = swPacerTargetTime;
                                }
                            }
                            else
                            {
                                elapsedThreadMillisecondsForThisPass = swPacerTargetTime;
                            }
                            //-------------------------------------------------

                            previousSwPacerTicks = wpTicks;
                        }
                        // Once the pass ends, beta is marked empty and reading switches to alpha.
                        // This releases a SetNextScanData call that is waiting to refill beta.
                        readAlphaBuffer = true;
                        BetaEmpty = true;

                    }
                    else
                    {
                        // The alpha branch mirrors the beta branch: it reads alphaBuffer and
                        // switches back to beta at its end.
                        scanIndex = 0;
                        // The pacing stopwatch starts on whichever pass runs first. Starting it again
                        // while it runs has no effect.
                        swPacerStopWatch.Start();

                        for (int j1 = 0; j1 < swPacedBlockSize && continueScan != false; j1++)
                        {
                            for (int i2 = 0; i2 < channelCount; i2++)
                            {
                                dataBuffer[i2] = alphaBuffer[i2, scanIndex];
                            }

                            for (int j2 = 0; j2 < channelCodeList.Count && continueScan != false; j2++)
                            {
                                WriteDigitalValue(dataBuffer, j2);
                                if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                                {
                                    break;
                                }
                            }
                            if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                Status = GalsarenDaq.Status.Error;
                                break;
                            }
                            else
                            {
                                Status = GalsarenDaq.Status.Running;
                            }

                            if (ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                ScanCount++;
                                if (numberOfScans != 0 && ScanCount >= numberOfScans)
                                {
                                    continueScan = false;
                                }
                            }

                            //Check current size
                            PreviousWritePosition = CurrentWritePosition;
                            CurrentWritePosition += channelCount;
                            CheckCurrentWritePosition();

                            TotalSamplesPerChannelReceivedByDevice += channelCount;

                            CheckTotalSamplesPerChannelGenerated();

                            scanIndex++;

                            do
                            {
                                wpTicks = swPacerStopWatch.ElapsedTicks;
                                elapsedTicks = wpTicks - previousSwPacerTicks;
                                elapsedMilliSeconds = 1000.0 * (stopWatchResolution * elapsedTicks);

                                if ((swPacerTargetTime - elapsedMilliSeconds) > 20)
                                {
                                    Thread.Sleep(1);
                                }
                            } while (TaskRunning && RealTimeOutput && elapsedMilliSeconds < elapsedThreadMillisecondsForThisPass);
                            
                            //Skip passes if we are losing sync
                            if (elapsedMilliSeconds > elapsedThreadMillisecondsForThisPass)
                            {
                                double d = swPacerTargetTime - (elapsedMilliSeconds - elapsedThreadMillisecondsForThisPass);

                                if (d < 0)
                                {
                                    int numberOfChannelPassesToSkip = (int)((elapsedMilliSeconds - elapsedThreadMillisecondsForThisPass) / swPacerTargetTime);

                                    j1 += numberOfChannelPassesToSkip;

                                    elapsedThreadMillisecondsForThisPass = swPacerTargetTime;
                                }
                            }
                            else
                            {
                                elapsedThreadMillisecondsForThisPass = swPacerTargetTime;
                            }

                            previousSwPacerTicks = wpTicks;
                        }
                        // Switching back to beta and marking alpha empty lets a waiting
                        // SetNextScanData refill alpha.
                        readAlphaBuffer = false;
                        AlphaEmpty = true;
                    }
                    scanLoopThreadAborted = false;
                }
                catch (ThreadAbortException e)
                {
                    // A ThreadAbortException is recorded in scanLoopThreadAborted. The runtime
                    // raises it again at the end of the catch block unless Thread.ResetAbort is
                    // called.
                    scanLoopThreadAborted = true;
                }
            }

            swPacerStopWatch.Stop();

            // A run that ends without error sets Idle, while an error leaves Status at Error.
            // TaskRunning goes false last, so writers blocked on the buffer flags stop waiting.
            if (ErrorCode == (int)ErrorInfo.ErrorCode.NoErrors)
            {
                Status = GalsarenDaq.Status.Idle;
            }
            TaskRunning = false;
        }
        //****************************************************************************************

        //########################################################################################################
        public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
        {
            timedOut = false;

            // The timeout is truncated to a whole number before scaling, so 0.5 becomes 0, and
            // converted to stopwatch ticks using the stopwatch frequency. A value of 0 or less
            // never times out.
            long timeOut = (long)timeOutValue * Stopwatch.Frequency / 1000;

            if (!CheckChannelList())
            {
                return;
            }

            // A single write is refused with ScanRunning while a scan is active.
            if (TaskRunning)
            {
                Status = GalsarenDaq.Status.Error;
                ErrorCode = (int)ErrorInfo.ErrorCode.ScanRunning;
                return;
            }

            // Mutex acquisition is all-or-nothing, as in Start. A failure releases any mutex
            // already taken and returns without writing.
            foreach (KeyValuePair<string, TaskMutex> m in taskMutexList)
            {
                if (!AcquireTaskMutex(m.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }

            // Any background operation is stopped before the ports are reconfigured for a direct
            // write.
            ulSynchronizer.StopBackground(deviceID, functionType);

            //******************************************
            if (singleScanData == null || singleScanData.Length != channelCount)
            {
                // A copy of the input, ordered by DataIndex, is kept in singleScanData.
                singleScanData = new float[channelCount];
            }

            for (int i = 0; i < channelCount; i++)
            {
                singleScanData[i] = scanData[channelInfoList[i].DataIndex];
            }
            //******************************************

            //********************************************
            m_SingleIoStopWatch.Start();
            // Start resumes the stopwatch without resetting it, so elapsed time is measured from
            // this reading rather than from zero.
            long loopStartTicks = m_SingleIoStopWatch.ElapsedTicks;
            //********************************************

            //---------------------------------------------------------------
            for (int i = 0; i < channelCodeList.Count; i++)
            {
                ConfigureDigitalPort(i, GalsarenDaq.Direction.DigitalOut);
            }
            //---------------------------------------------------------------

            for (int i = 0; i < channelCodeList.Count; i++)
            {
                //------------------------------------------------------
                WriteDigitalValue(scanData, i);
                //------------------------------------------------------
                if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    // A failed port write sets Error and releases the mutexes. Ports earlier in
                    // the list keep the values already written.
                    Status = GalsarenDaq.Status.Error;
                    ReleaseTaskMutexesFromList(taskMutexList);

                    return;
                }

                //********************************************
                long loopEndTicks = m_SingleIoStopWatch.ElapsedTicks;

                // Elapsed time is checked after each port, and a timeout skips the remaining
                // ports. A timeOutValue of 5 gives 5 × Frequency / 1000 ticks, which is 50,000
                // ticks on a 10,000,000 Hz stopwatch.
                if (timeOutValue <= 0)
                {
                    timedOut = false;
                }
                else if ((loopEndTicks - loopStartTicks) > timeOut)
                {
                    timedOut = true;
                }
                else
                {
                    timedOut = false;
                }

                if (timedOut)
                {
                    break;
                }
                //********************************************
            }

            m_SingleIoStopWatch.Stop();

            //*************************
            TotalSamplesPerChannelReceivedByDevice += channelCount;
            // Even after a timeout, the sample total grows by channelCount and ScanCount is set to
            // 1.
            CheckTotalSamplesPerChannelGenerated();
            //*************************

            ScanCount = 1;
            // The write finishes as Idle and the port mutexes are given back.
            Status = GalsarenDaq.Status.Idle;

            ReleaseTaskMutexesFromList(taskMutexList);
        }
        //########################################################################################################

        //########################################################################################################
        public override void SingleIO(double[] scanData, double timeOutValue, out bool timedOut)
        {
            // Follows the same steps as the float version, keeping its ordered copy in
            // doubleScanData.
            timedOut = false;
            long timeOut = (long)timeOutValue * Stopwatch.Frequency / 1000;

            if (!CheckChannelList())
            {
                return;
            }

            if (TaskRunning)
            {
                Status = GalsarenDaq.Status.Error;
                ErrorCode = (int)ErrorInfo.ErrorCode.ScanRunning;
                return;
            }

            foreach (KeyValuePair<string, TaskMutex> m in taskMutexList)
            {
                if (!AcquireTaskMutex(m.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }

            ulSynchronizer.StopBackground(deviceID, functionType);

            //******************************************
            if (doubleScanData == null || doubleScanData.Length != channelCount)
            {
                doubleScanData = new double[channelCount];
            }

            for (int i = 0; i < channelCount; i++)
            {
                doubleScanData[i] = scanData[channelInfoList[i].DataIndex];
            }
            //******************************************

            //********************************************
            m_SingleIoStopWatch.Start();
            long loopStartTicks = m_SingleIoStopWatch.ElapsedTicks;
            //********************************************

            //---------------------------------------------------------------
            for (int i = 0; i < channelCodeList.Count; i++)
            {
                ConfigureDigitalPort(i, GalsarenDaq.Direction.DigitalOut);
            }
            //---------------------------------------------------------------

            for (int i = 0; i < channelCodeList.Count; i++)
            {
                //------------------------------------------------------
                WriteDigitalValue(scanData, i);
                //------------------------------------------------------
                if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    Status = GalsarenDaq.Status.Error;
                    ReleaseTaskMutexesFromList(taskMutexList);

                    return;
                }

                //********************************************
                long loopEndTicks = m_SingleIoStopWatch.ElapsedTicks;

                if (timeOutValue <= 0)
                {
                    timedOut = false;
                }
                else if ((loopEndTicks - loopStartTicks) > timeOut)
                {
                    timedOut = true;
                }
                else
                {
                    timedOut = false;
                }

                if (timedOut)
                {
                    break;
                }
                //********************************************
            }

            m_SingleIoStopWatch.Stop();

            //*************************
            TotalSamplesPerChannelReceivedByDevice += channelCount;
            CheckTotalSamplesPerChannelGenerated();
            //*************************

            ScanCount = 1;
            Status = GalsarenDaq.Status.Idle;

            ReleaseTaskMutexesFromList(taskMutexList);
        }
        //########################################################################################################

        //########################################################################################################
        public override void SingleIO(uint[] scanData, double timeOutValue, out bool timedOut)
        {
            // Follows the same steps as the float version, keeping its ordered copy, cast to uint,
            // in singleScanDataDigital.
            timedOut = false;
            long timeOut = (long)timeOutValue * Stopwatch.Frequency / 1000;

            if (!CheckChannelList())
            {
                return;
            }

            if (TaskRunning)
            {
                Status = GalsarenDaq.Status.Error;
                ErrorCode = (int)ErrorInfo.ErrorCode.ScanRunning;
                return;
            }

            foreach (KeyValuePair<string, TaskMutex> m in taskMutexList)
            {
                if (!AcquireTaskMutex(m.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }

            ulSynchronizer.StopBackground(deviceID, functionType);

            //******************************************
            if (singleScanDataDigital == null || singleScanDataDigital.Length != channelCount)
            {
                singleScanDataDigital = new uint[channelCount];
            }

            for (int i = 0; i < channelCount; i++)
            {
                singleScanDataDigital[i] = (uint)scanData[channelInfoList[i].DataIndex];
            }
            //******************************************

            //********************************************
            m_SingleIoStopWatch.Start();
            long loopStartTicks = m_SingleIoStopWatch.ElapsedTicks;
            //********************************************

            //---------------------------------------------------------------
            for (int i = 0; i < channelCodeList.Count; i++)
            {
                ConfigureDigitalPort(i, GalsarenDaq.Direction.DigitalOut);
            }
            //---------------------------------------------------------------

            for (int i = 0; i < channelCodeList.Count; i++)
            {
                //------------------------------------------------------
                WriteDigitalValue(scanData, i);
                //------------------------------------------------------
                if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                {
                    Status = GalsarenDaq.Status.Error;
                    ReleaseTaskMutexesFromList(taskMutexList);

                    return;
                }

                //********************************************
                long loopEndTicks = m_SingleIoStopWatch.ElapsedTicks;

                if (timeOutValue <= 0)
                {
                    timedOut = false;
                }
                else if ((loopEndTicks - loopStartTicks) > timeOut)
                {
                    timedOut = true;
                }
                else
                {
                    timedOut = false;
                }

                if (timedOut)
                {
                    break;
                }
                //********************************************
            }

            m_SingleIoStopWatch.Stop();

            //*************************
            TotalSamplesPerChannelReceivedByDevice += channelCount;
            CheckTotalSamplesPerChannelGenerated();
            //*************************

            ScanCount = 1;
            Status = GalsarenDaq.Status.Idle;

            ReleaseTaskMutexesFromList(taskMutexList);
        }
        //########################################################################################################

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileRunning(uint[,] scanData, double timeOutValue, out bool timedOut)
        {
            // Packs a new block into m_regenerateBuffer while a scan runs, then starts
            // regeneration if none is active. A block with more elements than the device buffer is
            // refused with AnalogRegenMemTooSmall and returns 0.
            if (scanData.Length > totalCount)
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.AnalogRegenMemTooSmall;
                timedOut = false;
                return 0;
            }

            // m_timeOutStopwatch restarts from zero for this call.
            m_timeOutStopwatch.Reset();
            m_timeOutStopwatch.Start();

            // The buffer is created with elements × 2 slots for 32-bit ports (two per scan), or
            // one slot per element otherwise. It is replaced when it is shorter than the element
            // count.
            if (m_regenerateBuffer == null)
            {
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer = new ushort[scanData.Length * 2];
                }
                else
                {
                    m_regenerateBuffer = new ushort[scanData.Length];
                }
            }
            else if (m_regenerateBuffer.Length < scanData.Length)
            {
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer = new ushort[scanData.Length * 2];
                }
                else
                {
                    m_regenerateBuffer = new ushort[scanData.Length];
                }
            }

            // m_samplesToRegenPerChannel is the column count, and it is also the value returned.
            m_samplesToRegenPerChannel = scanData.GetLength(1);

            int actualSamplesWritten = 0;
            timedOut = false;

            int scanDataLength = scanData.GetLength(0);

            // counter is the write position in m_regenerateBuffer. The packing below runs while
            // m_regenMonitor is held, so code locking the same object sees the buffer only before
            // or after a full refill.
            int counter = 0;
            //----------------------------------

            //******************************
            Monitor.Enter(m_regenMonitor);
            //******************************

            int maskV = 0;
            int bitCode = 0;

            //--------------Cache some per-channel values ---------------
            bool[] portArray = new bool[channelInfoList.Count];
            bool[] rawArray = new bool[channelInfoList.Count];
            int[] shiftCountArray = new int[channelInfoList.Count];
            int[] maskArray = new int[channelInfoList.Count];

            // Packing follows the same rules as TransferScanDataToULBuffer. Here it covers every
            // channel entry without checking TaskRunning and fills the managed buffer from index
            // 0.
            for (int a = 0; a < channelInfoList.Count; a++)
            {
                portArray[a] = IsPort(channelInfoList[a].Mask);
                rawArray[a] = (channelInfoList[a].Scale == 1);

                if (WordTransfer && channelInfoList[a].Channel == 11)
                {
                    shiftCountArray[a] = 8;
                }
                else if (DWordTransfer && channelInfoList[a].Channel == 2)
                {
                    shiftCountArray[a] = 16;
                }
                maskArray[a] = ChannelInfoList[a].Mask;
            }
            //-----------------------------------------------------------

            //----------------------------------
            for (int i = 0; i < m_samplesToRegenPerChannel; i++)
            {
                maskV = 0;

                for (int x = 0; x < channelInfoList.Count; x++)
                {
                    int mask = maskArray[x];

                    if (portArray[x])
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((int)scanData[x, i] & mask);
                        }
                        else
                        {
                            maskV |= ((~(int)(scanData[x, i]) & mask));
                        }
                    }
                    else
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((scanData[x, i] != 0) ? mask : 0);
                        }
                        else
                        {
                            maskV |= ((scanData[x, i] != 0) ? 0 : mask);
                        }
                    }
                    bitCode |= (maskV << shiftCountArray[x]);

                    maskV = 0;
                }
                // Each scan takes one ushort, or two for 32-bit ports with the low half first.
                m_regenerateBuffer[counter++] = (ushort)bitCode;

                //-------------------------------------------------------------
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer[counter++] = (ushort)(bitCode >> 16);
                }
                //-------------------------------------------------------------
                bitCode = 0;
            }

            //******************************
            Monitor.Exit(m_regenMonitor);
            //******************************

            m_regenComplete = false;
            // m_regenComplete is cleared, and RegenerateData is called only when m_regenerate is
            // false. The timeout is truncated to an int, so 2.9 becomes 2.
            if (!m_regenerate)
            {
                RegenerateData((int)timeOutValue, ref timedOut);
            }

            // The column count is returned even when RegenerateData reports a timeout.
            actualSamplesWritten = m_samplesToRegenPerChannel;

            return actualSamplesWritten;
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileRunning(double[,] scanData, double timeOutValue, out bool timedOut)
        {
            // Follows the same steps as the uint version. The needed length is computed once: a 2
            // by 500 block needs 1000 slots, or 2000 for 32-bit ports, and a shorter buffer is
            // replaced.
            if (scanData.Length > totalCount)
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.AnalogRegenMemTooSmall;
                timedOut = false;
                return 0;
            }

            m_timeOutStopwatch.Reset();
            m_timeOutStopwatch.Start();

            int regenLength = (digitalWidth == PortWidth.ThirtyTwoBits) ? scanData.Length * 2 : scanData.Length;
            if (m_regenerateBuffer == null || m_regenerateBuffer.Length < regenLength)
            {
                m_regenerateBuffer = new ushort[regenLength];
            }

            m_samplesToRegenPerChannel = scanData.GetLength(1);

            int actualSamplesWritten = 0;
            timedOut = false;

            int scanDataLength = scanData.GetLength(0);

            int counter = 0;

            //******************************
            Monitor.Enter(m_regenMonitor);
            //******************************

            int maskV = 0;
            int bitCode = 0;

            //--------------Cache some per-channel values ---------------
            bool[] portArray = new bool[channelInfoList.Count];
            bool[] rawArray = new bool[channelInfoList.Count];
            int[] shiftCountArray = new int[channelInfoList.Count];
            int[] maskArray = new int[channelInfoList.Count];

            for (int a = 0; a < channelInfoList.Count; a++)
            {
                portArray[a] = IsPort(channelInfoList[a].Mask);
                rawArray[a] = (channelInfoList[a].Scale == 1);

                if (WordTransfer && channelInfoList[a].Channel == 11)
                {
                    shiftCountArray[a] = 8;
                }
                else if (DWordTransfer && channelInfoList[a].Channel == 2)
                {
                    shiftCountArray[a] = 16;
                }
                maskArray[a] = ChannelInfoList[a].Mask;
            }
            //-----------------------------------------------------------

            //----------------------------------
            for (int i = 0; i < m_samplesToRegenPerChannel; i++)
            {
                maskV = 0;

                for (int x = 0; x < channelInfoList.Count; x++)
                {
                    int mask = maskArray[x];

                    if (portArray[x])
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((int)scanData[x, i] & mask);
                        }
                        else
                        {
                            maskV |= ((~(int)(scanData[x, i]) & mask));
                        }
                    }
                    else
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((scanData[x, i] != 0) ? mask : 0);
                        }
                        else
                        {
                            maskV |= ((scanData[x, i] != 0) ? 0 : mask);
                        }
                    }
                    bitCode |= (maskV << shiftCountArray[x]);

                    maskV = 0;
                }
                m_regenerateBuffer[counter++] = (ushort)bitCode;

                //-------------------------------------------------------------
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer[counter++] = (ushort)(bitCode >> 16);
                }
                //-------------------------------------------------------------
                bitCode = 0;
            }

            //******************************
            Monitor.Exit(m_regenMonitor);
            //******************************

            m_regenComplete = false;
            if (!m_regenerate)
            {
                RegenerateData((int)timeOutValue, ref timedOut);
            }

            actualSamplesWritten = m_samplesToRegenPerChannel;

            return actualSamplesWritten;
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileRunning(float[,] scanData, double timeOutValue, out bool timedOut)
        {
            // Follows the same steps as the uint version, casting float values to int where
            // whole-port masks apply.
            if (scanData.Length > totalCount)
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.AnalogRegenMemTooSmall;
                timedOut = false;
                return 0;
            }

            m_timeOutStopwatch.Reset();
            m_timeOutStopwatch.Start();

            if (m_regenerateBuffer == null)
            {
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer = new ushort[scanData.Length * 2];
                }
                else
                {
                    m_regenerateBuffer = new ushort[scanData.Length];
                }
            }
            else if (m_regenerateBuffer.Length < scanData.Length)
            {
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer = new ushort[scanData.Length * 2];
                }
                else
                {
                    m_regenerateBuffer = new ushort[scanData.Length];
                }
            }

            m_samplesToRegenPerChannel = scanData.GetLength(1);

            int actualSamplesWritten = 0;
            timedOut = false;

            int scanDataLength = scanData.GetLength(0);

            int counter = 0;
            //----------------------------------

            //******************************
            Monitor.Enter(m_regenMonitor);
            //******************************

            int maskV = 0;
            int bitCode = 0;

            //--------------Cache some per-channel values ---------------
            bool[] portArray = new bool[channelInfoList.Count];
            bool[] rawArray = new bool[channelInfoList.Count];
            int[] shiftCountArray = new int[channelInfoList.Count];
            int[] maskArray = new int[channelInfoList.Count];

            for (int a = 0; a < channelInfoList.Count; a++)
            {
                portArray[a] = IsPort(channelInfoList[a].Mask);
                rawArray[a] = (channelInfoList[a].Scale == 1);

                if (WordTransfer && channelInfoList[a].Channel == 11)
                {
                    shiftCountArray[a] = 8;
                }
                else if (DWordTransfer && channelInfoList[a].Channel == 2)
                {
                    shiftCountArray[a] = 16;
                }
                maskArray[a] = ChannelInfoList[a].Mask;
            }
            //-----------------------------------------------------------

            //----------------------------------
            for (int i = 0; i < m_samplesToRegenPerChannel; i++)
            {
                maskV = 0;

                for (int x = 0; x < channelInfoList.Count; x++)
                {
                    int mask = maskArray[x];

                    if (portArray[x])
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((int)scanData[x, i] & mask);
                        }
                        else
                        {
                            maskV |= ((~(int)(scanData[x, i]) & mask));
                        }
                    }
                    else
                    {
                        if (rawArray[x])
                        {
                            maskV |= ((scanData[x, i] != 0) ? mask : 0);
                        }
                        else
                        {
                            maskV |= ((scanData[x, i] != 0) ? 0 : mask);
                        }
                    }
                    bitCode |= (maskV << shiftCountArray[x]);

                    maskV = 0;
                }
                m_regenerateBuffer[counter++] = (ushort)bitCode;

                //-------------------------------------------------------------
                if (digitalWidth == PortWidth.ThirtyTwoBits)
                {
                    m_regenerateBuffer[counter++] = (ushort)(bitCode >> 16);
                }
                //-------------------------------------------------------------
                bitCode = 0;
            }

            //******************************
            Monitor.Exit(m_regenMonitor);
            //******************************

            m_regenComplete = false;
            if (!m_regenerate)
            {
                RegenerateData((int)timeOutValue, ref timedOut);
            }

            actualSamplesWritten = m_samplesToRegenPerChannel;

            return actualSamplesWritten;
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void WriteDigitalValue(float[] scanData, int channelCodeListIndex)
        {
            //----------------------------------
            bool useDBitFunction = false;
            // Writes one port. Its value is built from every channel entry on
            // channelCodeList[channelCodeListIndex] and sent with DOut32, unless a line was
            // written with DBitOut. currentPortValue is a field and is reset here for each port.
            currentPortValue = 0;

            for (int i = 0; i < channelCount; i++)
            {
                if (channelInfoList[i].Channel == channelCodeList[channelCodeListIndex])
                {
                    if (IsPort(channelInfoList[i].Mask))
                    {
                        if (channelInfoList[i].Scale == 1)
                        {
                            currentPortValue |= (((int)scanData[i]) & (channelInfoList[i].Mask));
                        }
                        else
                        {
                            // Inverting and then casting to ushort keeps the low 16 bits before
                            // masking. With mask 0xFF, a value of 0x0F gives 0xF0.
                            currentPortValue |= (((ushort)~(int)(scanData[i])) & (channelInfoList[i].Mask));
                        }
                    }
                    else
                    {
                        //----------------------------------------------------------
                        if (m_useDBitInOut)
                        {
                            int testBit = 0;
                            // The bit number is the base-2 log of the mask, so 0x08 gives 3. A
                            // mask with several bits gives the position of its highest bit: 0x06
                            // gives 2.
                            int bitToWrite = (int)(Math.Log((double)((uint)(channelInfoList[i].Mask))) / Math.Log(2));

                            int portType;
                            // Codes of 10 and above use port type 10, and lower codes use port
                            // type 1. Either way the port's startingBit from the constructor is
                            // added, and a code missing from portInfoList adds 0. A line with mask
                            // 0x04 on a port starting at bit 8 becomes bit 10.
                            if (channelCodeList[channelCodeListIndex] >= 10)
                            {
                                portType = 10;
                                portInfoList.TryGetValue(channelCodeList[channelCodeListIndex], out testBit);
                                bitToWrite = bitToWrite + testBit;
                            }
                            else
                            {
                                portType = 1;
                                portInfoList.TryGetValue(channelCodeList[channelCodeListIndex], out testBit);
                                bitToWrite = bitToWrite + testBit;
                            }

                            int value;
                            // Raw lines write 1 for a nonzero value, and inverted lines write 1
                            // for zero. The value is truncated to int first, so 0.7 counts as zero
                            // here.
                            if (channelInfoList[i].Scale == 1)
                            {
                                int tempValue;
                                if ((int)scanData[i] == 0)
                                {
                                    tempValue = 0;
                                }
                                else
                                {
                                    tempValue = 1;
                                }
                                value = tempValue;
                            }
                            else
                            {
                                value = ((int)scanData[i] != 0 ? 0 : 1);
                            }

                            // Device types 134 and 139 take bit numbers offset by 16.
                            if (DeviceType == 134 || DeviceType == 139)
                            {
                                ErrorCode = ulSynchronizer.DBitOut(deviceID, portType, bitToWrite + 16, (ushort)value);
                            }
                            else
                            {
                                ErrorCode = ulSynchronizer.DBitOut(deviceID, portType, bitToWrite, (ushort)value);
                            }

                            // Once any line goes through DBitOut, the closing DOut32 is skipped
                            // for this port. Any port-type value gathered in currentPortValue is
                            // then not sent. An error stops the channel loop.
                            useDBitFunction = true;
                            if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                break;
                            }

                        }
                        else
                        {
                            // Without DBitOut, a line only adds its mask to the port value
                            // according to the same raw or inverted rule.
                            if (channelInfoList[i].Scale == 1)
                            {
                                currentPortValue |= (scanData[i] != 0) ? channelInfoList[i].Mask : 0;
                            }
                            else
                            {
                                currentPortValue |= (scanData[i] != 0) ? 0 : channelInfoList[i].Mask;
                            }
                        }
                        //------------------------------------------------------------
                    }
                }
            }

            // DOut32 sends the gathered value to the port code, and its result becomes ErrorCode.
            if (!useDBitFunction)
            {
                ErrorCode = ulSynchronizer.DOut32(deviceID, channelCodeList[channelCodeListIndex], (uint)currentPortValue);
            }

            //----------------------------------
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void WriteDigitalValue(double[] scanData, int channelCodeListIndex)
        {
            //----------------------------------
            bool useDBitFunction = false;
            // Follows the same steps as the float version.
            currentPortValue = 0;

            for (int i = 0; i < channelCount; i++)
            {
                if (channelInfoList[i].Channel == channelCodeList[channelCodeListIndex])
                {
                    if (IsPort(channelInfoList[i].Mask))
                    {
                        if (channelInfoList[i].Scale == 1)
                        {
                            currentPortValue |= (((int)scanData[i]) & (channelInfoList[i].Mask));
                        }
                        else
                        {
                            currentPortValue |= (((ushort)~(int)(scanData[i])) & (channelInfoList[i].Mask));
                        }
                    }
                    else
                    {
                        //----------------------------------------------------------
                        if (m_useDBitInOut)
                        {
                            int testBit = 0;
                            int bitToWrite = (int)(Math.Log((double)((uint)(channelInfoList[i].Mask))) / Math.Log(2));

                            int portType;
                            if (channelCodeList[channelCodeListIndex] >= 10)
                            {
                                portType = 10;
                                portInfoList.TryGetValue(channelCodeList[channelCodeListIndex], out testBit);
                                bitToWrite = bitToWrite + testBit;
                            }
                            else
                            {
                                portType = 1;
                                portInfoList.TryGetValue(channelCodeList[channelCodeListIndex], out testBit);
                                bitToWrite = bitToWrite + testBit;
                            }

                            int value;
                            if (channelInfoList[i].Scale == 1)
                            {
                                int tempValue;
                                if ((int)scanData[i] == 0)
                                {
                                    tempValue = 0;
                                }
                                else
                                {
                                    tempValue = 1;
                                }
                                value = tempValue;
                            }
                            else
                            {
                                value = ((int)scanData[i] != 0 ? 0 : 1);
                            }

                            if (DeviceType == 134 || DeviceType == 139)
                            {
                                ErrorCode = ulSynchronizer.DBitOut(deviceID, portType, bitToWrite + 16, (ushort)value);
                            }
                            else
                            {
                                ErrorCode = ulSynchronizer.DBitOut(deviceID, portType, bitToWrite, (ushort)value);
                            }

                            useDBitFunction = true;
                            if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                break;
                            }

                        }
                        else
                        {
                            if (channelInfoList[i].Scale == 1)
                            {
                                currentPortValue |= (scanData[i] != 0) ? channelInfoList[i].Mask : 0;
                            }
                            else
                            {
                                currentPortValue |= (scanData[i] != 0) ? 0 : channelInfoList[i].Mask;
                            }
                        }
                        //------------------------------------------------------------
                    }
                }
            }

            if (!useDBitFunction)
            {
                ErrorCode = ulSynchronizer.DOut32(deviceID, channelCodeList[channelCodeListIndex], (uint)currentPortValue);
            }

            //----------------------------------
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void WriteDigitalValue(uint[] scanData, int channelCodeListIndex)
        {
            //----------------------------------
            bool useDBitFunction = false;
            // Follows the same steps as the float version, comparing uint values against zero
            // directly without truncation.
            currentPortValue = 0;

            for (int i = 0; i < channelCount; i++)
            {
                if (channelInfoList[i].Channel == channelCodeList[channelCodeListIndex])
                {
                    if (IsPort(channelInfoList[i].Mask))
                    {
                        if (channelInfoList[i].Scale == 1)
                        {
                            currentPortValue |= (((int)scanData[i]) & (channelInfoList[i].Mask));
                        }
                        else
                        {
                            // A uint is inverted and cut to its low 16 bits before masking, so
                            // 0x0F with mask 0xFF gives 0xF0.
                            currentPortValue |= (((ushort)~scanData[i]) & (channelInfoList[i].Mask));
                        }
                    }
                    else
                    {
                        //----------------------------------------------------------
                        if (m_useDBitInOut)
                        {
                            int testBit = 0;
                            int bitToWrite = (int)(Math.Log((double)((uint)(channelInfoList[i].Mask))) / Math.Log(2));

                            int portType;

                            if (channelCodeList[channelCodeListIndex] >= 10)
                            {
                                portType = 10;
                                portInfoList.TryGetValue(channelCodeList[channelCodeListIndex], out testBit);
                                bitToWrite = bitToWrite + testBit;
                            }
                            else
                            {
                                portType = 1;
                                portInfoList.TryGetValue(channelCodeList[channelCodeListIndex], out testBit);
                                bitToWrite = bitToWrite + testBit;
                            }

                            int value;
                            if (channelInfoList[i].Scale == 1)
                            {
                                int tempValue;
                                if (scanData[i] == 0)
                                {
                                    tempValue = 0;
                                }
                                else
                                {
                                    tempValue = 1;
                                }
                                value = tempValue;
                            }
                            else
                            {
                                value = (scanData[i] != 0 ? 0 : 1);
                            }

                            if (DeviceType == 134 || DeviceType == 139)
                            {
                                ErrorCode = ulSynchronizer.DBitOut(deviceID, portType, bitToWrite + 16, (ushort)value);
                            }
                            else
                            {
                                ErrorCode = ulSynchronizer.DBitOut(deviceID, portType, bitToWrite, (ushort)value);
                            }

                            useDBitFunction = true;
                            if (ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (channelInfoList[i].Scale == 1)
                            {
                                currentPortValue |= (scanData[i] != 0) ? channelInfoList[i].Mask : 0;
                            }
                            else
                            {
                                currentPortValue |= (scanData[i] != 0) ? 0 : channelInfoList[i].Mask;
                            }
                        }
                        //------------------------------------------------------------
                    }
                }
            }

            if (!useDBitFunction)
            {
                ErrorCode = ulSynchronizer.DOut32(deviceID, channelCodeList[channelCodeListIndex], (uint)currentPortValue);
            }

            //----------------------------------
        }
        //****************************************************************************************

        //****************************************************************************************
        public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
        {
            //------------------------------
            bool existingChannelGroupMember = false;

            // ErrorCode is cleared first so an error from an earlier call does not carry over.
            // base.AddChannel runs before any check.
            ErrorCode = 0;
            base.AddChannel(channelInfo);

            // The checks run in order: function support, device validity, device detection, then
            // resource type. The first failure sets Error status and returns without adding the
            // channel.
            if (!FunctionSupported(GalsarenDaq.SupportMask.DoSupport))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.FunctionNotSupported;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!IsValidDevice(channelInfo.DeviceID))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.InvalidDevice;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!GalsarenDaq.DeviceDetected(deviceID, false))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.BadConfigMemory;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (channelInfo.Type != GalsarenDaq.ResourceType.DoChannel && channelInfo.Type != GalsarenDaq.ResourceType.DoPort)
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.IncorrectResourceType;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            // From this check on, a rejection also removes the channel's whole group through
            // RemoveChannelGroup.
            if (!ValidateChannel(channelInfo))
            {
                Status = GalsarenDaq.Status.Error;
                RemoveChannelGroup(channelInfo.GroupNumber);
                return;
            }

            //Correct resource type
            if (IsPort(channelInfo.Mask) && channelInfo.Type == GalsarenDaq.ResourceType.DoChannel)
            {
                // A channel whose mask covers a whole port is stored as DoPort, even if it was
                // added as DoChannel.
                channelInfo.Type = GalsarenDaq.ResourceType.DoPort;
            }

            //Check to make sure first channel is not a group member
            if (channelInfoList.Count == 0 && channelInfo.GroupNumber > 0)
            {
                // The first entry may not carry a positive group number.
                ErrorCode = (int)ErrorInfo.ErrorCode.WrongGroupMemberCountOrPos;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            //Check to make sure we don't switch digital ports
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // A channel on the same port that shares any mask bit with an existing entry is
                // rejected. For example, 0x0F and 0x08 overlap, while 0x0F and 0xF0 do not.
                if (channelInfoList[i].Channel == channelInfo.Channel && (channelInfoList[i].Mask & channelInfo.Mask) != 0)
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.AlreadyInList;
                    Status = GalsarenDaq.Status.Error;
                    RemoveChannelGroup(channelInfo.GroupNumber);
                    return;
                }
            }

            // One-channel-per-line grouping cannot take a whole port.
            if (channelInfo.ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForEachLine && IsPort(channelInfo.Mask))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.NotPortConfPermitted;
                Status = GalsarenDaq.Status.Error;
                RemoveChannelGroup(channelInfo.GroupNumber);
                return;
            }

            // A non-negative group number must equal the last entry's group or be one more. After
            // group 2, groups 2 and 3 are accepted, and 1 or 4 are rejected. Negative group
            // numbers skip this check.
            if (channelInfoList.Count > 0 && channelInfo.GroupNumber >= 0 &&
                channelInfo.GroupNumber != channelInfoList[channelInfoList.Count - 1].GroupNumber &&
                channelInfo.GroupNumber != channelInfoList[channelInfoList.Count - 1].GroupNumber + 1)
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.GroupNumberNotSequential;
                Status = GalsarenDaq.Status.Error;
                RemoveChannelGroup(channelInfo.GroupNumber);
                return;
            }


            //Shift Index
            if (channelInfo.ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
            {
                // Under one-channel-for-all-lines grouping, each channel gets a bit offset within
                // its group.
                if (channelInfoList.Count == 0) //First DO point
                {
                    channelInfo.ExtendedDioInfo.ShiftIndex = 0;
                }
                else
                {
                    // A channel on a port already in the group reuses that entry's offset.
                    // Otherwise the offset is the largest in the group plus that entry's port
                    // width. A group entry on port 10 at offset 0, width 8, gives a new port 11
                    // channel offset 8. An empty group gives Math.Max(0, -1) + 0 = 0.
                    int maxShiftIndex = -1;
                    int bitCountOfChannelWithMaxIndex = 0;
                    bool shiftIndexSet = false;

                    for (int i = 0; i < channelInfoList.Count; i++)
                    {
                        if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                        {
                            if (maxShiftIndex < channelInfoList[i].ExtendedDioInfo.ShiftIndex)
                            {
                                maxShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
                                bitCountOfChannelWithMaxIndex = channelInfoList[i].ExtendedDioInfo.PortWidth;
                            }

                            if (channelInfoList[i].Channel == channelInfo.Channel)
                            {
                                channelInfo.ExtendedDioInfo.ShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
                                shiftIndexSet = true;
                                break;
                            }
                        }
                    }

                    if (!shiftIndexSet)
                    {
                        channelInfo.ExtendedDioInfo.ShiftIndex = Math.Max(0, maxShiftIndex) + bitCountOfChannelWithMaxIndex;
                    }
                }
            }

            // The port width comes from the first DoPort resource matching the device and code. A
            // mask of -1 gives 32, 65535 gives 16, 255 gives 8, 15 gives 4, 7 gives 3, and any
            // other mask gives 0. This runs after the offset step, so a channel's own width only
            // affects later channels.
            for (int i = 0; i < resourceInfos.Length; i++)
            {
                if (channelInfo.DeviceID == resourceInfos[i].deviceID && resourceInfos[i].type == GalsarenDaq.ResourceType.DoPort && channelInfo.Channel == resourceInfos[i].code)
                {
                    if (resourceInfos[i].mask == -1)
                    {
                        channelInfo.ExtendedDioInfo.PortWidth = 32;
                        break;
                    }
                    else if (resourceInfos[i].mask == 65535)
                    {
                        channelInfo.ExtendedDioInfo.PortWidth = 16;
                        break;
                    }
                    else if (resourceInfos[i].mask == 255)
                    {
                        channelInfo.ExtendedDioInfo.PortWidth = 8;
                        break;
                    }
                    else if (resourceInfos[i].mask == 15)
                    {
                        channelInfo.ExtendedDioInfo.PortWidth = 4;
                        break;
                    }
                    else if (resourceInfos[i].mask == 7)
                    {
                        channelInfo.ExtendedDioInfo.PortWidth = 3;
                        break;
                    }
                    else
                    {
                        channelInfo.ExtendedDioInfo.PortWidth = 0;
                        break;
                    }
                }
            }

            //Check to make sure the next bunch of channel aren't group integers
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // Membership of an existing group is recorded so groupCount grows only once per
                // new group.
                if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                {
                    existingChannelGroupMember = true;
                    break;
                }
            }

            // DataIndex is the entry's position in the list. The software path and SingleIO use it
            // to pick the matching row or element of caller data.
            channelInfo.DataIndex = channelInfoList.Count;
            channelInfoList.Add(channelInfo);
            // taskDone is set true whenever a channel is added.
            taskDone = true;

            if (channelInfo.GroupNumber >= 0 && !existingChannelGroupMember)
            {
                groupCount++;
            }

            // Bit counts are recalculated with the new entry in the list, before its BitCount is
            // added to the group totals below.
            CalculateBitCounts();

            if (channelInfo.GroupNumber >= 0)
            {
                // A GroupInfo is appended only when the group number equals the number of groups
                // so far. The channel then counts toward the last group. Port width is added only
                // when this channel's port differs from the previous entry in the same group:
                // group 0 on ports 10 then 11, each 8 wide, adds 8 when port 11 arrives.
                if (groupInfoList.Count == channelInfo.GroupNumber)
                {
                    groupInfoList.Add(new GalsarenDaq.GroupInfo(channelInfo.GroupNumber, channelInfo.ExtendedDioInfo.BitGrouping, channelInfo.ExtendedDioInfo.PortWidth));
                }

                if (channelInfo.GroupNumber == groupInfoList[groupInfoList.Count - 1].groupNumber)
                {
                    groupInfoList[groupInfoList.Count - 1].channelRefCount++;
                    groupInfoList[groupInfoList.Count - 1].groupBitCount += channelInfo.ExtendedDioInfo.BitCount;

                    if (channelInfoList.Count > 1)
                    {
                        if (channelInfo.GroupNumber == channelInfoList[channelInfoList.Count - 2].GroupNumber)
                        {
                            if (channelInfo.Channel != channelInfoList[channelInfoList.Count - 2].Channel)
                            {
                                groupInfoList[groupInfoList.Count - 1].groupPortWidth += channelInfo.ExtendedDioInfo.PortWidth;
                            }
                        }
                    }
                }

            }
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        public override int SetTrigger()
        {
            // Maps the basic trigger settings to a fixed driver trigger code and applies it. Any
            // other trigger mode or type returns InvalidTriggerMode without calling the device.
            int triggerCode = 0;

            if (m_triggerMode == TriggerMode.Basic)
            {
                // Edge triggers use 12 for rising and 13 otherwise. Level triggers use 11 for low
                // and 10 otherwise. Neither passes a mask or pattern.
                if (m_basicTrigger.Type == BasicTriggerType.DigitalEdge)
                {
                    if (m_basicTrigger.Edge == TriggerEdge.Rising)
                    {
                        triggerCode = 12;
                    }
                    else
                    {
                        triggerCode = 13;
                    }
                    return ulSynchronizer.SetTrigger(deviceID, triggerCode, 0, 0);
                }
                else if (m_basicTrigger.Type == BasicTriggerType.DigitalLevel)
                {
                    if (m_basicTrigger.DigitalLevel == DigitalLevel.Low)
                    {
                        triggerCode = 11;
                    }
                    else
                    {
                        triggerCode = 10;
                    }
                    return ulSynchronizer.SetTrigger(deviceID, triggerCode, 0, 0);
                }
                else if (m_basicTrigger.Type == BasicTriggerType.DigitalPattern)
                {
                    // For a pattern trigger the sense picks the code, and a sense outside the four
                    // cases leaves 0. The trigger channel is stored through SetConfig item 345 and
                    // configured as an input. Mask and pattern are cut to 16 bits.
                    switch (m_basicTrigger.DigitalPatternTriggerSense)
                    {
                        case DigitalPatternTriggerSense.AbovePattern:
                            triggerCode = 18;
                            break;
                        case DigitalPatternTriggerSense.BelowPattern:
                            triggerCode = 19;
                            break;
                        case DigitalPatternTriggerSense.EqualPattern:
                            triggerCode = 16;
                            break;
                        case DigitalPatternTriggerSense.NotEqualPattern:
                            triggerCode = 17;
                            break;
                    }
                    CbwApi.Instance.SetConfig(2, deviceID, 0, 345, m_basicTrigger.TriggerChannel);

                    ulSynchronizer.DConfigPort(deviceID, m_basicTrigger.TriggerChannel, GalsarenDaq.Direction.SignalIn);
                    return ulSynchronizer.SetTrigger(deviceID, triggerCode, (ushort)m_basicTrigger.PortMask, (ushort)m_basicTrigger.Pattern);
                }
            }

            return (int)ErrorInfo.ErrorCode.InvalidTriggerMode;
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
        {
            // Checks that a channel's name fits its resource type and returns false for any
            // mismatch between the requested type and channelInfo.Type.
            bool ret = false;
            string tempName = channelInfo.Name;

            // A DoChannel name without "/" is judged as a port name.
            if (type == GalsarenDaq.ResourceType.DoChannel)
            {
                if (!tempName.Contains("/"))
                {
                    type = GalsarenDaq.ResourceType.DoPort;
                }
            }

            if (type == GalsarenDaq.ResourceType.DoChannel && channelInfo.Type == GalsarenDaq.ResourceType.DoChannel)
            {
                try
                {
                    // The text after the first "do", matched case-insensitively, must parse as an
                    // integer, so "PortA/DO3" leaves "3". Without "do", IndexOf returns -1 and
                    // only the first character is removed. A parse failure throws and is caught as
                    // false, and "Port" must appear with that exact casing.
                    int indexOfDo = tempName.ToLower().IndexOf("do");
                    int dataValue = Convert.ToInt32(tempName.Remove(0, indexOfDo + 2));

                    if (tempName.Contains("Port"))
                    {
                        ret = true;
                    }
                }
                catch (Exception e)
                {
                    ret = false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.DoPort && channelInfo.Type == GalsarenDaq.ResourceType.DoPort)
            {
                // A port name must contain "Port" with that casing and must not contain "/".
                if (tempName.Contains("Port") && !tempName.Contains("/"))
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }


        //****************************************************************************************
        // Verify that the basic trigger channel belongs to the device and is a compatable type
        public override bool ValidateBasicTriggerChannel(string triggerChannel, out int channelNumber)
        {
            channelNumber = -1;
            bool validResourceName = false;

            // Only basic digital-pattern triggers are checked. The name must equal a DiPort
            // resource name exactly and must not match any channel in this scan. channelNumber
            // keeps the resource code even when the name is later rejected.
            if (m_triggerMode == TriggerMode.Basic && m_basicTrigger.Type == BasicTriggerType.DigitalPattern)
            {
                // verify the channel belongs to the device
                for (int i = 0; i < resourceInfos.Length; i++)
                {
                    if (resourceInfos[i].type == GalsarenDaq.ResourceType.DiPort && resourceInfos[i].name == triggerChannel)
                    {
                        channelNumber = resourceInfos[i].code;
                        validResourceName = true;
                        break;
                    }
                }
                // we don't want to allow the trigger to use the same channel as used by the scan
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    if (channelInfoList[i].Name == triggerChannel)
                    {
                        ErrorCode = (int)ErrorInfo.ErrorCode.BadChanType;
                        validResourceName = false;
                    }
                }
                if (!validResourceName)
                {
                    ErrorCode = (int)ErrorInfo.ErrorCode.BadChanType;
                }
                return validResourceName;
            }
            else // not enough information to validate the trigger channel yet so return true
            {
                return true;
            }
        }
        //****************************************************************************************

        //****************************************************************************************
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override void SetBufferSizeAndAllocate(int scanDataLength)
        {
            // An allocated buffer of the same length is reused as it is.
            if (memory.Handle != System.IntPtr.Zero && scanDataLength == totalCount)
            {
                return;
            }

            // m_minimumInitialWriteCount is set to the device's DAC FIFO size for the new buffer.
            m_minimumInitialWriteCount = DaqDevInfoApi.Instance.GetDACFifoSize(deviceType);

            // An earlier InitialBufferNotSufficentForSpeed error is cleared so a resized buffer
            // can be tried again.
            if (ErrorCode == (int)ErrorInfo.ErrorCode.InitialBufferNotSufficentForSpeed)
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.NoErrors;
            }

            totalCount = scanDataLength;

            // A continuous scan grows the buffer in steps of the requested length until it holds
            // more than two seconds at the maximum hardware rate across all ports. For 1000
            // samples, a rate of 1000 and one port, the threshold is 2000, so the length goes
            // 1000, 2000, 3000.
            if (!m_finiteScan)
            {
                int minimumSize = totalCount;
                while(totalCount <= 2f * MaxHWPacedRate * ChannelCodeList.Count)
                {
                    totalCount += minimumSize;
                }
            }

            //Allocate memory
            memory.Allocate(totalCount);
            // A new buffer starts marked empty, so Start refuses hardware pacing until data has
            // been written into it.
            m_outputBufferEmpty = true;
        }
        //****************************************************************************************

        //****************************************************************************************
    }

}
