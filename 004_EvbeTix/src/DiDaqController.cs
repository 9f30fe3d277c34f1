/*
 * Runs digital input acquisition on one device, either as a hardware-paced background scan into an
 * unmanaged buffer or as software-paced reads done by a worker thread. The usual order of calls is
 * AddChannel for each channel, then ProcessChannels, then Start, then repeated GetNextScanData or
 * GetNextScanBlock with UpdateStatus, then Stop. SingleIO reads every port once when no task is
 * running. ProcessChannels builds the distinct port list and a per-port mutex table, and Start and
 * SingleIO acquire all of those mutexes before touching the ports. In software-paced mode the
 * worker thread and the readers share swPacedBuffer or dataBufferInXfer under m_swPacedDataMutex.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EvbeTix
{
	//  Implements the daq controller for the digital input function.
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class DiDaqController : MccDaqController
	{
        #region Variables
        /// <summary>
        /// Keyed by the port name from GetPortName, with one TaskMutex per distinct port. It is
        /// rebuilt in ProcessChannels, acquired as a whole set by Start and SingleIO, and released
        /// on every failure path, in Stop and in ReleaseResourcesForFiniteScan.
        /// </summary>
        private Dictionary<string, TaskMutex> taskMutexList = new Dictionary<string, TaskMutex>();
        /// <summary>
        /// Held for the whole of UpdateStatus, so status polls from different threads never
        /// interleave their reads of currentIndex, previousIndex and ScanCount.
        /// </summary>
        protected object updateStatusLock = new Object();
        #endregion
        #region CONSTRUCTOR
		/// <summary>
		/// The base constructor runs first; if it leaves an error code, the port table and
		/// transfer-width flags are left unfilled.
		/// </summary>
		public DiDaqController(int deviceID) : base(deviceID, GalsarenDaq.FunctionType.Di)
		{
			if (ErrorCode == (int)UlStatus.ERR_NO_ERROR)
            {
                // Composite input devices are marked as supporting a basic digital edge trigger
                // before the device type check below.
                if (GalsarenDaq.IsCompositeInputDevice(deviceID))
                {
                    this.triggerInfo.basicDigitalEdgeTriggerSupport = true;
                }
                // For device type 307 the trigger capability structure is filled in by the device
                // info API.
                if (DeviceType == 307)
                    DaqDevInfoApi.Instance.GetTriggerInfo(deviceID, ref this.triggerInfo);
                // Port indices are walked upward until the API reports a negative port number.
                // Each entry maps a port number to its starting bit, and SingleIO later adds that
                // starting bit to the bit number in its single-bit reads. For example, a port with
                // starting bit 8 makes mask 0x04 read bit 10.
                int i = 0;
                GalsarenDaq.PortInfo tempInfo;
                while (true)
                {
                    tempInfo = new GalsarenDaq.PortInfo();
                    DaqDevInfoApi.Instance.GetDiPortInfo(deviceID, i, ref tempInfo);
                    i++;
                    if (tempInfo.portNumber < 0)
                        break;
                    portInfoList.Add(tempInfo.portNumber, tempInfo.startingBit);
                }
                // CanUsePacer and Start use these flags to decide whether 16-bit or 32-bit paced
                // transfers can be requested.
                supports16BitDioTransfers = DaqDevInfoApi.Instance.Supports16BitDioTransfers(DeviceType);
				supports32BitDioTransfers = DaqDevInfoApi.Instance.Supports32BitDioTransfers(DeviceType);
            }
		}
        #endregion

        #region ProcessChannels()
        /// <summary>
        /// Gathers the distinct port codes, picks hardware or software pacing and the matching rate
        /// limits, and builds the per-port mutex table before handing over to the base class.
        /// </summary>
        public override void ProcessChannels()
        {
            if (!CheckChannelList())
            {
                return;
            }
            // Counts every channel, including several bit channels on the same port.
            channelCount = channelInfoList.Count;

            // Build list of channel numbers to manage DBitIn/configuration
            foreach (GalsarenDaq.ChannelInfo channel in channelInfoList)
            {
                // channelCodeList keeps each port code once, in first-seen order. For example,
                // channels on codes 10, 10 and 11 give [10, 11], so each port is configured and
                // read once per scan.
                if (!channelCodeList.Contains(channel.Channel))
                    channelCodeList.Add(channel.Channel);
            }

           
            // One flag per distinct port, not per channel.
            useBitFunction = new bool[channelCodeList.Count];

            //Determine what the scan rate limits should be
            canUsePacer = CanUsePacer();

            // Hardware pacing takes the device limits as they are. Software pacing divides the
            // software maximum by the number of distinct ports, because every scan does one read
            // per port. For example, a software maximum of 1000 with two ports allows 500 scans
            // per second.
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


            // Prepare the taskMutexList to manage the mutexes for all ports
            taskMutexList.Clear();
            // Create a TaskMutex for each port used by any channel so we can ensure atomicity between operations across different
            // channels on the same port and between digital operations across channels on different digital subsystems like counters.
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // Channels that share a port share a single mutex. The name joins the device id
                // with the port name, so ports with the same name on different devices get
                // separate mutexes.
                string portName = GetPortName(channelInfoList[i].Name);
                if (!taskMutexList.ContainsKey(portName))
                {
                    TaskMutex newMutex = new TaskMutex("MCC-Daq DiScan Dev#" + deviceID.ToString(System.Globalization.CultureInfo.InvariantCulture) + portName);
                    taskMutexList.Add(portName, newMutex);
                }
            }

            // The base class runs only after the port list, pacing decision and mutex table are
            // ready.
            base.ProcessChannels();
        }

        /// <summary>
        /// Decides whether the hardware pacer can be used for the current distinct port list. It
        /// also sets WordTransfer or DWordTransfer as a side effect when a paced 16-bit or 32-bit
        /// transfer is chosen. Nothing is allowed when the function lacks pacer support or
        /// pacerOverride is set.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected bool CanUsePacer()
        {
            if ((functionInfo.pacerSupport == true) && (pacerOverride == false))
            {
                // For this device-name match the pacer is allowed whatever the channel list holds,
                // and 32-bit transfers are switched on when the device supports them.
                if (deviceName.Contains("USB-1808"))
                {
                    if (supports32BitDioTransfers == true)
                        DWordTransfer = true;
                    return true;
                }
                else if (deviceName.Contains("USB-CTR0"))
                {
                    return true;
                }
                else if (channelCodeList.Count == 1)
                {
                    // With a single port, codes 1 and 10 can be paced on any device, and code 2
                    // can also be paced on device type 307.
                    if ((channelCodeList[0] == 1) || (channelCodeList[0] == 10))
                    {
                        return true;
                    }
                    else if (deviceType == 307 && channelCodeList[0] == 2)
                    {
                        return true;
                    }
                }
                else if (channelCodeList.Count == 2)
                {
                    int configVal = 0;
                    // The configuration value read here is not used by the checks below.
                    CbwApi.Instance.GetConfig(2, deviceID, 0, 367, ref configVal);
                    // Two ports qualify for a 16-bit paced transfer when the first code is a
                    // positive multiple of 10 and the second a multiple of 11, for example 10 and
                    // 11. The transfer is used only if the device supports 16-bit transfers.
                    if (channelCodeList[0] > 0 && channelCodeList[0] % 10 == 0 && channelCodeList[1] % 11 == 0)
                    {
                        if (supports16BitDioTransfers == true)
                        {
                            WordTransfer = true;
                            return true;
                        }
                    }
                    else if (channelCodeList[0] == 1 && channelCodeList[1] == 2)
                    {
                        // The pair 1 and 2 is paced only as a 32-bit transfer.
                        if (supports32BitDioTransfers == true)
                        {
                            DWordTransfer = true;
                            return true;
                        }
                    }
                    else
                    {
                        // Any other pair clears both transfer flags. A matching pair whose width
                        // is unsupported falls through to the false below and leaves the flags
                        // unchanged.
                        WordTransfer = false;
                        DWordTransfer = false;
                        return false;
                    }
                }

            }
            // Reached when there are three or more ports, for an unmatched single port, and when
            // the pacer is unsupported or overridden.
            return false;
        }
        #endregion

        #region Start()
        /// <summary>
        /// Starts acquisition. The paced branch allocates the unmanaged buffer and starts a
        /// background DiScan. The software branch sizes the buffers and starts the loop threads. On
        /// success the ref scanRate is updated to the rate actually in use.
        /// </summary>
        public override void Start(ref float scanRate, int numberOfScans)
		{
			GalsarenDaq.Status status = GalsarenDaq.Status.Idle;
            bool hiResRateAvailable = false;
            // Both checks return without setting any state, so an earlier Status or ErrorCode
            // stays in place.
            if (!OkToStart())
                return;
            if (!CheckChannelList())
                return;

            // The base start runs first, and its error code stops this method before any mutex is
            // taken.
            base.Start(ref scanRate, numberOfScans);	//call base class start

            if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                return;
            
            // Every port mutex must be held before the ports are configured. If one cannot be
            // acquired, the whole list is released and the scan is not started.
            foreach (KeyValuePair<string, TaskMutex> mutexInfo in taskMutexList)
            {
                if (! AcquireTaskMutex(mutexInfo.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }

			// The paced rate is clamped between the hardware minimum and maxScanRate. For example,
			// with limits of 1 and 100000 a request of 250000 becomes 100000. A software-paced
			// rate is used as requested.
			if (canUsePacer)
				this.scanRate = Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));
			else
				this.scanRate = scanRate;
            // High-resolution rates are used only when the rate has a fractional part and the
            // device reports support for them.
            if ((this.scanRate % 1.0 > 0) && (functionInfo.supportsHiResRate))
                hiResRateAvailable = true;
            // The integer rate is truncated and kept at least 1. For example, 12.7 becomes 12 and
            // 0.5 becomes 1.
            daqScanRate = Math.Max((int)Math.Truncate(this.scanRate), 1);

            // A 16-bit or 32-bit port width can only be read through the pacer, so software pacing
            // with those widths fails with 3014 and gives the mutexes back.
            if ((digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits || digitalWidth == EvbeTix.PortWidth.SixteenBits) && !canUsePacer)
            {
                ErrorCode = 3014;
                Status = GalsarenDaq.Status.Error;
                ReleaseTaskMutexesFromList(taskMutexList);
                return;
            }
            else
            {
                // Every distinct port is set to input before any read or scan.
                for (int i = 0; i < channelCodeList.Count; i++)
                    ConfigureDigitalPort(i, GalsarenDaq.Direction.SignalIn);
            }

			if (canUsePacer)
			{
				usingPacer = true;
				// A paced scan moves one sample per scan, so the divisions by portCount in
				// UpdateStatus count samples directly.
				portCount = 1;
				// For one port read 16 bits wide, the first channel's mask and its group's width
				// and bit count are widened from 8 to 16 bits. Stop narrows this 16-bit case back.
				if (digitalWidth == EvbeTix.PortWidth.SixteenBits && channelCodeList.Count == 1)
				{
					channelInfoList[0].Mask = 0xffff;
					maskArray[0] = 0xffff;
                    if (groupInfoList.Count > 0)
                    {
                        if (groupInfoList[0].groupPortWidth == 8)
                            groupInfoList[0].groupPortWidth = 16;
                        if (groupInfoList[0].groupBitCount == 8)
                            groupInfoList[0].groupBitCount = 16;
                    }
				}
				else if (digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits && channelCodeList.Count == 1)
				{
					channelInfoList[0].Mask = -1;
					maskArray[0] = -1;
                    if (groupInfoList.Count > 0)
                    {
                        if (groupInfoList[0].groupPortWidth == 16)
                            groupInfoList[0].groupPortWidth = 32;
                        if (groupInfoList[0].groupBitCount == 16)
                            groupInfoList[0].groupBitCount = 32;
                    }
				}

				// A finite scan collects exactly numberOfScans samples in the background without
				// the continuous flag.
				if (numberOfScans > 0)
				{
					options = GalsarenDaq.Options.Background;
					totalCount = numberOfScans;		//use this for finite scans
				}
				else
				{
					options = GalsarenDaq.Options.Background | GalsarenDaq.Options.Continuous;
					int numberOfInterrupts;
                    // The continuous buffer is a whole number of packets that covers the larger of
                    // minBufferSize and one second of samples. It is then doubled until it holds
                    // at least two seconds. For example, with minBufferSize 512, packet size 64
                    // and a rate of 1000, there are 16 packets for 1024 samples, and since 2 ×
                    // 1000 = 2000 the buffer doubles to 2048.
                    if (daqScanRate <= functionInfo.minBufferSize)
                        numberOfInterrupts = (int)Math.Ceiling((functionInfo.minBufferSize / ((float)functionInfo.packetSize * portCount)));
                    else
                        numberOfInterrupts = (int)Math.Ceiling((daqScanRate / ((float)functionInfo.packetSize * portCount)));
					totalCount = numberOfInterrupts * (functionInfo.packetSize * portCount);
					//increase the buffer size until its at least 2 seconds
					while (totalCount < 2 * scanRate * channelCodeList.Count)
						totalCount *= 2;
				}

                // Any background operation of this function type is stopped before the buffer is
                // allocated and a new scan is started.
                ulSynchronizer.StopBackground(deviceID, this.functionType);

                if (digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits)
                {
                    // since we are allocating MccDaq.Memory for DIn32, the MccDaq.Memory indexing variables must be doubled
                    memory.Allocate(totalCount*2);
                }
                else
                    memory.Allocate(totalCount);

                // A basic trigger other than None is armed first. Its result becomes ErrorCode, so
                // a failed trigger setup skips the scan below.
                if (this.m_triggerMode == TriggerMode.Basic && this.m_basicTrigger.Type != BasicTriggerType.None)
                {
                    ErrorCode = SetTrigger();
                    options |= GalsarenDaq.Options.ExtTrigger;
                }

				if (ErrorCode == (int)UlStatus.ERR_NO_ERROR)
				{
					if (externalClock == true)
						options |= GalsarenDaq.Options.ExtClock;


                    //Set the options that make it possible to achieve the selected digital port width
                    if (digitalWidth == EvbeTix.PortWidth.SixteenBits && supports16BitDioTransfers == true)
                    {
                        options |= GalsarenDaq.Options.Ctr32Bit;
                    }
                    else if(digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits && supports32BitDioTransfers == true)
                    {
                        options |= GalsarenDaq.Options.Simultaneous;
                    }

                    // In high-resolution mode the rate is passed in thousandths. For example, 12.5
                    // scans per second is sent as 12500.
                    if ((hiResRateAvailable == true))
                    {
                        options |= GalsarenDaq.Options.HiResRate;
                        daqScanRate = (int)(this.scanRate * 1000);
                    }
					//perform the scan
					ErrorCode = ulSynchronizer.DiScan(deviceID, channelInfoList[0].Channel, totalCount, ref daqScanRate, memory.Handle, options);
				}

                // This converts the returned rate back even when the scan failed. For example,
                // 12500 gives scanRate 12.5 and daqScanRate 12.
                if ((hiResRateAvailable == true))
                {
                    this.scanRate = daqScanRate/1000f;
                    daqScanRate /= 1000;
                }

				// After a failed scan, the background operation is stopped and the port mutexes
				// are released, so nothing is left held.
				if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
				{
					Status = GalsarenDaq.Status.Error;
					ulSynchronizer.StopBackground(deviceID, this.functionType);
                    ReleaseTaskMutexesFromList(taskMutexList);
				}
				else
				{
					// Sample time is kept in seconds as DateTime ticks divided by 10^7 (100 ns per
					// tick), offset by lvDateTimeSeconds. Each scan read later adds
					// m_intervalTicks to it.
					scanStartTime = Utility.GetCurrentTime();
					m_sampleScanTime = (decimal)DateTime.Now.Ticks / 10000000;
					m_sampleScanTime -= lvDateTimeSeconds;
                    // The interval is one over the rate that is really in use. For example, 12
                    // scans per second gives about 0.0833 seconds per scan.
                    if (hiResRateAvailable == false)
                        m_intervalTicks = 1.0 / (double)daqScanRate;
                    else
                        m_intervalTicks = 1.0 / (double)this.scanRate;
					m_lastScanTime = m_sampleScanTime;
					// The caller's ref rate receives the clamped or driver-adjusted rate.
					scanRate = this.scanRate;
					// previousIndex is seeded from this first status read, so UpdateStatus counts
					// continuous progress only from here on.
					ErrorCode = ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, this.functionType);
					Status = status;
					TaskRunning = true;
					if (AutoStatus)
						StartAutoStatus();
					previousIndex = currentIndex;
				}
			}
			else
			{
				// Software pacing: totalCount counts individual values, that is scans times
				// channels. For example, 100 scans of 3 channels gives 300, and a continuous run
				// uses nonPacedSampleSize scans instead.
				usingPacer = false;
				if (numberOfScans == 0)
					totalCount = nonPacedSampleSize * channelCount;
				else
					totalCount = numberOfScans * channelCount;

				// dataBufferInXfer holds the latest value of each channel, indexed by channel
				// position.
				dataBufferInXfer = new float[channelCount];

				scanRate = this.scanRate;
				//update the thread sleep time
				if (pacerThreadSleepTimeOverride == false)
					pacerThreadSleepTime = (int)Math.Max(1, 1000 / (2 * scanRate));
                // Non-buffered mode runs a loop thread that keeps refreshing the latest values,
                // plus a pacer thread. Buffered mode runs one thread that appends every value into
                // the swPacedBuffer ring of totalCount entries.
                if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.NonBuffered)
                {
                    dataBuffer = new float[channelCount];
                    scanLoop = new Thread(NonBufferedScanLoopThread);
                    scanPacer = new System.Threading.Thread(ScanPacerThread);
                }
                else
                {
                    swPacedBuffer = new float[totalCount];
                    swPacedWriteIndex = 0;
                    swPacedReadIndex = 0;
                    scanLoop = new Thread(BufferedScanLoopThread);
                }

				//start the task running
				TaskRunning = true;
				scanStartTime = Utility.GetCurrentTime();
				m_sampleScanTime = (decimal)DateTime.Now.Ticks / 10000000;
				m_sampleScanTime -= lvDateTimeSeconds;
				// In software mode the interval uses the truncated integer rate, not the
				// fractional one.
				m_intervalTicks = 1.0 / (double)daqScanRate;
				m_lastScanTime = m_sampleScanTime;
                previousSwPacerTicks = 0;

                // we want the scanLoopThread to run at least as fast as the user requested scan rate
                swPacerTargetTime = 1000.0 / scanRate;

				// The pacer thread is started only after the loop thread.
				scanLoop.Start();

                if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.NonBuffered)
                {
                    scanPacer.Start();
                }
			}
			// Also reached when the paced DiScan call itself failed, since that path does not
			// return early.
			initialized = true;
		}
        #endregion

        #region Stop()
        /// <summary>
        /// Halts a running task and waits for a paced background scan to leave the Running state.
        /// It restores the 16-bit widening done by Start, and it releases the port mutexes whether
        /// or not a task was running.
        /// </summary>
        public override void Stop()
		{
			int status;
			int curCount = 0;
			int curIndex = 0;
			GalsarenDaq.Status status2 = GalsarenDaq.Status.Idle;
			if (TaskRunning)
			{
				// Clearing TaskRunning first is what makes the software loop threads finish their
				// current pass and exit.
				TaskRunning = false;
				
				base.Stop();

				if (usingPacer)
				{
					// The background stop goes through the synchronizer or straight to the API,
					// depending on synchronizeULCalls, and the status poll below follows the same
					// choice.
					if (synchronizeULCalls)
						status = ulSynchronizer.StopBackground(deviceID, this.functionType);
					else
						status = CbwApi.Instance.StopIOBackground(deviceID, (int)this.functionType);

					//wait for scan background task to complete
					while (Status == GalsarenDaq.Status.Running)
					{
						// When the stop result says the device is dead, the status is forced to
						// Idle. Without that, the loop would keep polling a device that will never
						// report a change.
						if (IsDeadDeviceErrorCode(status))
							status2 = GalsarenDaq.Status.Idle;
						else
						{
							if (synchronizeULCalls)
								ulSynchronizer.GetStatus(deviceID, ref status2, ref curCount, ref curIndex, this.functionType);
							else
								CbwApi.Instance.GetIOStatus(deviceID, ref status2, ref curCount, ref curIndex, (int)this.functionType);
						}

						Status = status2;
					}

					// A failed stop result is reported as Error only after the polling loop has
					// finished.
					if (status != (int)UlStatus.ERR_NO_ERROR)
						Status = GalsarenDaq.Status.Error;
                    // This undoes the single-port 16-bit widening from Start: the mask returns to
                    // 0xff and the group width and bit count return to 8.
                    if (digitalWidth == EvbeTix.PortWidth.SixteenBits && channelCodeList.Count == 1)
                    {
                        if (channelInfoList[0].Mask == 0xffff)
                        {
                            channelInfoList[0].Mask = 0xff;
                            maskArray[0] = 0xff;
                        }
                        if (groupInfoList.Count > 0)
                        {
                            if (groupInfoList[0].groupPortWidth == 16)
                                groupInfoList[0].groupPortWidth = 8;
                            if (groupInfoList[0].groupBitCount == 16)
                                groupInfoList[0].groupBitCount = 8;
                        }
                    }

				}
				else
					Status = GalsarenDaq.Status.Idle;
			}
            // Called on every path, including when no task was running.
            ReleaseTaskMutexesFromList(taskMutexList);
        }

        /// <summary>
        /// When a finite scan completes, the only resources this class gives back are the port
        /// mutexes.
        /// </summary>
        protected override void ReleaseResourcesForFiniteScan()
        {
            ReleaseTaskMutexesFromList(taskMutexList);
        }

        #endregion

        #region UpdateStatus()
        /// <summary>
        /// Refreshes Status and ScanCount under updateStatusLock. For paced scans the values come
        /// from the driver's count and index; for non-buffered software pacing they come from
        /// ErrorCode and TaskRunning.
        /// </summary>
        public override void UpdateStatus()
		{
			GalsarenDaq.Status status;
            
            lock (this.updateStatusLock)
            {
                if (!CheckChannelList())
                    return;

                if (usingPacer)
                {
                    status = GalsarenDaq.Status.Idle;
                    // The driver status is read only when there is no error, or when the error is
                    // 3123. For any other error code, Status keeps its last value.
                    if (ErrorCode == (int)UlStatus.ERR_NO_ERROR)
                    {
                        ErrorCode = ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                        Status = status;
                    }
                    else if (ErrorCode == 3123)
                    {
                        ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                        Status = status;
                    }


                    // A finite scan takes ScanCount straight from the driver's sample count,
                    // capped at totalCount once the scan is idle without error.
                    if ((options & GalsarenDaq.Options.Continuous) == 0)
                    {
                        if ((short)Status == (int)GalsarenDaq.Status.Idle && ErrorCode == (int)UlStatus.ERR_NO_ERROR)
                            ScanCount = (Math.Min(totalCount, currentCount)) / portCount;
                        else
                            ScanCount = (currentCount) / portCount;
                    }
                    else
                    {
                        // A continuous scan adds up index movement between polls, allowing for
                        // wrap-around in the ring. For example, with totalCount 2048, an index
                        // moving from 2000 to 40 adds 40 − 2000 + 2048 = 88. A previous index of
                        // −1 adds currentIndex + 1.
                        if (currentIndex != previousIndex)
                        {
                            if (scanPostSync == false && (currentIndex != -1))
                            {
                                if (previousIndex == -1)
                                    ScanCount += (currentIndex / portCount) + 1;
                                else if (currentIndex < previousIndex)
                                    ScanCount += ((currentIndex - previousIndex + totalCount) / portCount);
                                else
                                    ScanCount += ((currentIndex - previousIndex) / portCount);
                            }
                            else
                                scanPostSync = false;

                            previousIndex = currentIndex;
                        }
                    }

                    if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                        Status = GalsarenDaq.Status.Error;

                }
                else
                {
                    // In buffered software mode Status is left as the loop thread set it.
                    if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.NonBuffered)
                    {
                        if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                        {
                            Status = GalsarenDaq.Status.Error;
                        }
                        else
                        {
                            Status = (TaskRunning) ? GalsarenDaq.Status.Running : GalsarenDaq.Status.Idle;
                        }
                    }
                }

                // The base update runs inside the lock as well.
                base.UpdateStatus();
            }
		}
        #endregion

        /// <summary>
        /// Copies numberOfScans 16-bit samples out of the unmanaged ring, starting at scanIndex and
        /// moving scanIndex forward. A request that crosses the end of the ring is split into two
        /// copies. For example, with totalCount 1000, scanIndex 990 and 25 scans, it copies 10
        /// samples, wraps, copies 15, and leaves scanIndex at 15.
        /// </summary>
        protected override Int16[] CopyFromULShortBuffer(int numberOfScans)
        {
            int totalNumberOfShorts = channelCount * numberOfScans;
            int remainingScans = numberOfScans;
            int totalScanBytesCopied = 0, totaldataCopied = 0;

            // The array is reused while its length stays the same, so the next call overwrites the
            // data returned by this one. Only the first numberOfScans entries are filled.
            if (m_tempShortArray == null || m_tempShortArray.Length != totalNumberOfShorts)
                m_tempShortArray = new short[totalNumberOfShorts];

            while (remainingScans > 0)
            {
                // The byte offset is scanIndex times 2, the size of a short.
                int offset = scanIndex * Marshal.SizeOf(m_tempShortArray[0]);
                IntPtr myPtr = new IntPtr(memory.Handle.ToInt64() + offset);
                if ((scanIndex + remainingScans) <= totalCount)
                {
                    totalScanBytesCopied = remainingScans;
                    remainingScans = 0;
                }
                else
                {
                    totalScanBytesCopied = totalCount - scanIndex;
                    remainingScans -= totalScanBytesCopied;
                }
                // Marshal.Copy counts elements, not bytes, so each chunk copies whole samples.
                Marshal.Copy(myPtr, m_tempShortArray, totaldataCopied, totalScanBytesCopied);
                totaldataCopied += totalScanBytesCopied;

                scanIndex += totalScanBytesCopied;
                if (scanIndex >= totalCount)
                    scanIndex = 0;
            }
            return m_tempShortArray;
        }
        /// <summary>
        /// Same ring copy as CopyFromULShortBuffer, but with 32-bit elements, so the byte offset is
        /// scanIndex times 4 and the array is reused under the same rule.
        /// </summary>
        protected override Int32[] CopyFromULIntBuffer(int numberOfScans)
        {
            int totalNumberOfShorts = channelCount * numberOfScans;
            int remainingScans = numberOfScans;
            int totalScanBytesCopied = 0, totaldataCopied = 0;

            if (m_tempIntArray == null || m_tempIntArray.Length != totalNumberOfShorts)
                m_tempIntArray = new Int32[totalNumberOfShorts];

            while (remainingScans > 0)
            {
                int offset = scanIndex * Marshal.SizeOf(m_tempIntArray[0]);
                IntPtr myPtr = new IntPtr(memory.Handle.ToInt64() + offset);
                if ((scanIndex + remainingScans) <= totalCount)
                {
                    totalScanBytesCopied = remainingScans;
                    remainingScans = 0;
                }
                else
                {
                    totalScanBytesCopied = totalCount - scanIndex;
                    remainingScans -= totalScanBytesCopied;
                }
                Marshal.Copy(myPtr, m_tempIntArray, totaldataCopied, totalScanBytesCopied);
                totaldataCopied += totalScanBytesCopied;

                scanIndex += totalScanBytesCopied;
                if (scanIndex >= totalCount)
                    scanIndex = 0;
            }
            return m_tempIntArray;
        }

        #region GetNextScanData()
        /// <summary>
        /// Returns one scan into scanData by each channel's data index. In paced mode it decodes a
        /// single 16-bit sample at scanIndex. In software mode it reads the shared buffer under
        /// m_swPacedDataMutex and reports any overrun through bufferOverrun.
        /// </summary>
        public override void GetNextScanData(float[] scanData, ref bool bufferOverrun)
		{
			int data;

            bufferOverrun = false;

			if (usingPacer)
			{
				unsafe
				{
					// Because of the UInt16 pointer, scanIndex counts 16-bit elements here.
					UInt16* readArray = (UInt16*)memory.Handle + scanIndex;

					currentPortValue = (*readArray);

					// The scale, mask and index arrays are pinned together and walked in step, one
					// entry per channel.
					fixed (int* scalePtr = scaleArray, maskPtr = maskArray, indexPtr = indexArray)
					{
						fixed (float* scanPtr = scanData)
						{
							int* scale = scalePtr;
							int* mask = maskPtr;
							int* index = indexPtr;

							for (int channel = 0; channel < channelCount; channel++)
							{
								//Check the scale, if its 1, do calculations that way
								if (*scale == 1)
									data = currentPortValue;
								else
									data = ~currentPortValue;

                                // After masking, a bit channel with useBitValue is divided by its
                                // mask to give 0 or 1. For example, port value 0x35 with mask 0x10
                                // gives 0x10, which becomes 1.
                                data = data & *mask;

                                // scale value so bits represent value * (1<< start bit in port)....for firmware based bit digital I/O
                                if (useBitValue && !IsPort(*mask))
                                    data /= *mask;

								*(scanPtr + *index) = (float)data;

								//advance the array pointers
								scale++;
								mask++;
								index++;
							}

							// The read position wraps to 0 at totalCount, matching the size of the
							// driver's ring.
							scanIndex++;
							if (scanIndex >= totalCount)
								scanIndex = 0;

							CurrentReadPosition += 1;
						}
					}
				}

				m_sampleScanTime += (decimal)m_intervalTicks;
				// The overrun check is skipped while pre-trigger samples are configured.
				if (preTriggerCount == 0)
					bufferOverrun = CheckOverrun();
			}
			else
			{
                // Holding the mutex keeps the loop thread from writing while this scan is copied.
                m_swPacedDataMutex.WaitOne();

				for (int i = 0; i < channelCount; i++)
				{
					channelInfo = channelInfoList[i];

					if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.Buffered)
					{
						// Buffered mode reads one stored value per channel in order. This relies
						// on the writer storing exactly channelCount values per pass in the same
						// channel order.
						scanData[channelInfo.DataIndex] = swPacedBuffer[swPacedReadIndex++];

						if (swPacedReadIndex >= totalCount)
							swPacedReadIndex = 0;
					}
					else
					{
						// Non-buffered mode returns the most recent values, so repeated calls can
						// return the same sample.
						scanData[channelInfo.DataIndex] = dataBufferInXfer[i];
					}
				}

                m_swPacedDataMutex.ReleaseMutex();

				CurrentReadPosition += 1;
				m_sampleScanTime += (decimal)m_intervalTicks;
				bufferOverrun = CheckOverrun();
			}
		}

		/// <summary>
		/// The same decoding as the float overload, written as unsigned integers; the inverted
		/// value of a whole port becomes its complemented bits under the mask.
		/// </summary>
		public override void GetNextScanData(uint[] scanData, ref bool bufferOverrun)
		{
			int data;
			bufferOverrun = false;

			if (usingPacer)
			{
				unsafe
				{
					UInt16* readArray = (UInt16*)memory.Handle + scanIndex;

					currentPortValue = (*readArray);

					fixed (int* scalePtr = scaleArray, maskPtr = maskArray, indexPtr = indexArray)
					{
						fixed (uint* scanPtr = scanData)
						{
							int* scale = scalePtr;
							int* mask = maskPtr;
							int* index = indexPtr;

							for (int channel = 0; channel < channelCount; channel++)
							{
								//Check the scale, if its 1, do calculations that way
								if (*scale == 1)
									data = currentPortValue;
								else
									data = ~currentPortValue;
                                data = data & *mask;

                                // scale value so bits represent value * (1<< start bit in port)....for firmware based bit digital I/O
                                if (useBitValue && !IsPort(*mask))
                                    data /= *mask;

								*(scanPtr + *index) = (uint)data;

								//advance the array pointers
								scale++;
								mask++;
								index++;
							}

							scanIndex++;
							if (scanIndex >= totalCount)
								scanIndex = 0;

							CurrentReadPosition += 1;
						}
					}
				}

				m_sampleScanTime += (decimal)m_intervalTicks;
				if (preTriggerCount == 0)
					bufferOverrun = CheckOverrun();
			}
			else
			{
                // The same buffered and non-buffered software reads as the float overload, with
                // values cast to uint.
                m_swPacedDataMutex.WaitOne();

				for (int i = 0; i < channelCount; i++)
				{
					channelInfo = channelInfoList[i];

					if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.Buffered)
					{
						scanData[channelInfo.DataIndex] = (uint)swPacedBuffer[swPacedReadIndex++];
						if (swPacedReadIndex >= totalCount)
							swPacedReadIndex = 0;
					}
					else
					{
						scanData[channelInfo.DataIndex] = (uint)dataBufferInXfer[i];
					}
				}

                m_swPacedDataMutex.ReleaseMutex();

				CurrentReadPosition += 1;
				m_sampleScanTime += (decimal)m_intervalTicks;
				bufferOverrun = CheckOverrun();
			}
		}

		/// <summary>
		/// Returns numberOfScans scans as [channel, scan]. In paced mode the block is copied out of
		/// the ring and each sample is split by channel. In buffered software mode the interleaved
		/// values are de-interleaved from swPacedBuffer. Non-buffered software mode cannot return
		/// blocks and sets 3127.
		/// </summary>
		public override void GetNextScanBlock(uint[,] scanData, int numberOfScans, ref bool bufferOverrun)
		{
			bufferOverrun = false;
			if (usingPacer)
			{
				// note that portCount variable is always equal to 1 during a pacer ioMode

				// variables for the bits (position) for each channel
				bool[] isWholePort = new bool[ChannelInfoList.Count];
				int[] channelNumbers = new int[ChannelInfoList.Count];
				int[] channelBit = new int[ChannelInfoList.Count];

				for (int i = 0; i < channelInfoList.Count; i++)
				{
					// Whole-port channels keep their masked value; bit channels are shifted down
					// by channelBit.
					isWholePort[i] = this.IsPort(channelInfoList[i].Mask);
					channelNumbers[i] = channelInfoList[i].Channel;
					// For a single-bit mask this gives the bit position, e.g. mask 0x10 gives 4.
					// It is used only for channels that are not whole ports, so each line comes
					// back as 0 or 1 when bit values are asked for, else weighted by its mask.
					channelBit[i] = useBitValue ? (int)Math.Log(channelInfoList[i].Mask, 2) : 0;

				}

				UInt32 sample = 0;

				if (digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits)
				{
					Int32[] tempData = null;

					// In 32-bit mode one Int32 holds every port of the scan.
					tempData = CopyFromULIntBuffer(numberOfScans);

					for (int scan = 0; scan < numberOfScans; scan++)
					{
						sample = (uint)tempData[scan];
						for (int channel = 0; channel < channelCount; channel++)
						{
							// Paced block results are indexed by list position, not by DataIndex,
							// unlike the software branch.
							if (isWholePort[channel] == true)
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = (sample & (uint)maskArray[channel]);
								else
									scanData[channel, scan] = ((~sample) & (uint)maskArray[channel]);
							}
							else
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = ((sample & (uint)maskArray[channel])
																	>> channelBit[channel]);
								else
									scanData[channel, scan] = ((~sample & (uint)maskArray[channel])
																	>> channelBit[channel]);
							}

							// When the next channel is on a different port, the sample is shifted
							// so that port's bits start at bit 0. For 32-bit words the shift is 16
							// bits; for 16-bit words it is 8. For example, 0xA55A with a whole
							// first port masked 0xff gives 0x5A; after the shift, mask 0x04 on the
							// next port gives 0x04 shifted right by 2, which is 1.
							if (channel < channelCount - 1)
							{
								if (channelNumbers[channel] != channelNumbers[channel + 1])
									sample >>= 16;
							}

						}
					}
				}
				else
				{
					Int16[] tempData = null;

					tempData = CopyFromULShortBuffer(numberOfScans);

					for (int scan = 0; scan < numberOfScans; scan++)
					{
						sample = (UInt16)tempData[scan];
						for (int channel = 0; channel < channelCount; channel++)
						{
							if (isWholePort[channel] == true)
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = (sample & (uint)maskArray[channel]);
								else
									scanData[channel, scan] = ((~sample) & (uint)maskArray[channel]);
							}
							else
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = ((sample & (uint)maskArray[channel])
																	>> channelBit[channel]);
								else
									scanData[channel, scan] = ((~sample & (uint)maskArray[channel])
																	>> channelBit[channel]);
							}
							if (channel < channelCount - 1)
							{
								if (channelNumbers[channel] != channelNumbers[channel + 1])
									sample >>= 8;
							}
						}
					}
				}

				// The read position and the sample time advance once for the whole block.
				CurrentReadPosition += numberOfScans;
				m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);

				if (preTriggerCount == 0)
					bufferOverrun = CheckOverrun();
			}
            else
            {
                if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.Buffered)
                {
                    m_swPacedDataMutex.WaitOne();

                    // Values of channel c are read from swPacedReadIndex + c, stepping by
                    // channelCount per scan and wrapping at totalCount. For example, with 3
                    // channels, totalCount 12 and read index 9, channel 0 reads indices 9 and then
                    // 0.
                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        int index = swPacedReadIndex + channel;
                        for (int scan = 0; scan < numberOfScans; scan++)
                        {
                            scanData[channelInfoList[channel].DataIndex, scan] = (uint)swPacedBuffer[index];
                            index += channelCount;
                            if (index >= totalCount)
                                index -= totalCount;
                        }
                    }
                    // The read index moves on by the whole block. In the same example two scans
                    // give 9 + 6 = 15, which wraps to 3.
                    swPacedReadIndex += numberOfScans * channelCount;
                    if (swPacedReadIndex >= totalCount)
                        swPacedReadIndex %= totalCount;

                    m_swPacedDataMutex.ReleaseMutex();

                    CurrentReadPosition += numberOfScans;
                    m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
                    bufferOverrun = CheckOverrun();
                }
                else
                    ErrorCode = 3127;
            }

		}

		/// <summary>
		/// The same block decoding as the uint overload, producing doubles.
		/// </summary>
		public override void GetNextScanBlock(double[,] scanData, int numberOfScans, ref bool bufferOverrun)
		{
			bufferOverrun = false;
			if (usingPacer)
			{
				// note that portCount variable is always equal to 1 during a pacer ioMode

				// variables for the bits (position) for each channel
				bool[] isWholePort = new bool[ChannelInfoList.Count];
				int[] channelNumbers = new int[ChannelInfoList.Count];
				int[] channelBit = new int[ChannelInfoList.Count];

				for (int i = 0; i < channelInfoList.Count; i++)
				{
					isWholePort[i] = this.IsPort(channelInfoList[i].Mask);
					channelNumbers[i] = channelInfoList[i].Channel;
					// Here the bit position is always taken from the mask, so bit channels come
					// back as 0 or 1 whatever useBitValue is.
					channelBit[i] = (int)Math.Log((double)channelInfoList[i].Mask, 2);
				}
				uint sample = 0;

				if (digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits)
				{
					Int32[] tempData = null;

					tempData = CopyFromULIntBuffer(numberOfScans);

					for (int scan = 0; scan < numberOfScans; scan++)
					{
                        sample = (uint)tempData[scan];
						for (int channel = 0; channel < channelCount; channel++)
						{
							if (isWholePort[channel] == true)
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = (sample & maskArray[channel]);
								else
									scanData[channel, scan] = ((~sample) & maskArray[channel]);
							}                                               
							else
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = ((sample & maskArray[channel]) >> channelBit[channel]);
								else
									scanData[channel, scan] = ((~sample & maskArray[channel]) >> channelBit[channel]);
							}

							if (channel < channelCount - 1)
							{
								if (channelNumbers[channel] != channelNumbers[channel + 1])
									sample >>= 16;
							}

						}
					}
				}
				else
				{
					Int16[] tempData = null;

					tempData = CopyFromULShortBuffer(numberOfScans);

					for (int scan = 0; scan < numberOfScans; scan++)
					{
						sample = (UInt16)tempData[scan];
						for (int channel = 0; channel < channelCount; channel++)
						{
							if (isWholePort[channel] == true)
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = (sample & maskArray[channel]);
								else
									scanData[channel, scan] = ((~sample) & maskArray[channel]);
							}
							else
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = ((sample & maskArray[channel])
																	>> channelBit[channel]);
								else
									scanData[channel, scan] = ((~sample & maskArray[channel])
																	>> channelBit[channel]);
							}
							if (channel < channelCount - 1)
							{
								if (channelNumbers[channel] != channelNumbers[channel + 1])
									sample >>= 8;
							}
						}
					}
				}

				CurrentReadPosition += numberOfScans;
				m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);

				if (preTriggerCount == 0)
					bufferOverrun = CheckOverrun();
			}
            else
            {
                if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.Buffered)
                {
                    m_swPacedDataMutex.WaitOne();

                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        int index = swPacedReadIndex + channel;
                        for (int scan = 0; scan < numberOfScans; scan++)
                        {
                            scanData[channelInfoList[channel].DataIndex, scan] = swPacedBuffer[index];
                            index += channelCount;
                            if (index >= totalCount)
                                index -= totalCount;
                        }
                    }
                    swPacedReadIndex += numberOfScans * channelCount;
                    if (swPacedReadIndex >= totalCount)
                        swPacedReadIndex %= totalCount;

                    m_swPacedDataMutex.ReleaseMutex();

                    CurrentReadPosition += numberOfScans;
                    m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
                    bufferOverrun = CheckOverrun();
                }
                else
                    ErrorCode = 3127;
            }

		}

		/// <summary>
		/// The same block decoding as the double overload, producing floats, with the same
		/// bit-position rule.
		/// </summary>
		public override void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
		{
			bufferOverrun = false;
			if (usingPacer)
			{
				// note that portCount variable is always equal to 1 during a pacer ioMode

				// variables for the bits (position) for each channel
				bool[] isWholePort = new bool[ChannelInfoList.Count];
				int[] channelNumbers = new int[ChannelInfoList.Count];
				int[] channelBit = new int[ChannelInfoList.Count];

				for (int i = 0; i < channelInfoList.Count; i++)
				{
					isWholePort[i] = this.IsPort(channelInfoList[i].Mask);
					channelNumbers[i] = channelInfoList[i].Channel;
					channelBit[i] = (int)Math.Log((double)channelInfoList[i].Mask, 2);
				}

				UInt32 sample = 0;
				// variables to hold the tempData after transferring it out of the MccDaq.Memory buffer

				if (digitalWidth == EvbeTix.PortWidth.ThirtyTwoBits)
				{
					Int32[] tempData = null;

					tempData = CopyFromULIntBuffer(numberOfScans);

					for (int scan = 0; scan < numberOfScans; scan++)
					{
						sample = (uint)tempData[scan];
						for (int channel = 0; channel < channelCount; channel++)
						{
							if (isWholePort[channel] == true)
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = (sample & maskArray[channel]);
								else
									scanData[channel, scan] = ((~sample) & maskArray[channel]);
							}
							else
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = ((sample & maskArray[channel]) >> channelBit[channel]);
								else
									scanData[channel, scan] = ((~sample & maskArray[channel]) >> channelBit[channel]);
							}

							if (channel < channelCount - 1)
							{
								if (channelNumbers[channel] != channelNumbers[channel + 1])
									sample >>= 16;
							}

						}
					}
				}
				else
				{
					Int16[] tempData = null;

					tempData = CopyFromULShortBuffer(numberOfScans);

					for (int scan = 0; scan < numberOfScans; scan++)
					{
						sample = (UInt16)tempData[scan];
						for (int channel = 0; channel < channelCount; channel++)
						{
							if (isWholePort[channel] == true)
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = (sample & maskArray[channel]);
								else
									scanData[channel, scan] = ((~sample) & maskArray[channel]);
							}
							else
							{
								if (scaleArray[channel] == 1)
									scanData[channel, scan] = ((sample & maskArray[channel])
																	>> channelBit[channel]);
								else
									scanData[channel, scan] = ((~sample & maskArray[channel])
																	>> channelBit[channel]);
							}
							if (channel < channelCount - 1)
							{
								if (channelNumbers[channel] != channelNumbers[channel + 1])
									sample >>= 8;
							}
						}
					}
				}
				CurrentReadPosition += numberOfScans;
				m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);

				if (preTriggerCount == 0)
					bufferOverrun = CheckOverrun();
			}
            else
            {
                if (m_softwarePacingMode == EvbeTix.SoftwarePacingMode.Buffered)
                {
                    m_swPacedDataMutex.WaitOne();

                    for (int channel = 0; channel < channelCount; channel++)
                    {
                        int index = swPacedReadIndex + channel;
                        for (int scan = 0; scan < numberOfScans; scan++)
                        {
                            scanData[channelInfoList[channel].DataIndex, scan] = swPacedBuffer[index];
                            index += channelCount;
                            if (index >= totalCount)
                                index -= totalCount;
                        }
                    }
                    swPacedReadIndex += numberOfScans * channelCount;
                    if (swPacedReadIndex >= totalCount)
                        swPacedReadIndex %= totalCount;

                    m_swPacedDataMutex.ReleaseMutex();

                    CurrentReadPosition += numberOfScans;
                    m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
                    bufferOverrun = CheckOverrun();
                }
                else
                    ErrorCode = 3127;
            }
		}
        #endregion GetNextScanData()

        #region NonBufferedScanLoopThread()
        /// <summary>
        /// Non-buffered software loop. Each pass, under m_swPacedDataMutex, it reads every distinct
        /// port into dataBuffer, copies the result to dataBufferInXfer, and sleeps
        /// pacerThreadSleepTime. The first error sets Status to Error and ends the thread.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
		private void NonBufferedScanLoopThread()
		{
            int data = 0;
            int bitValue = 0;
            int portNumber = 0;
            int bitOffset = 0;
            currentPortValue = 0;

            while (TaskRunning)
            {
                //lock out the Get function
                m_swPacedDataMutex.WaitOne();
                // TaskRunning is checked between ports, so Stop can cut a pass short.
                for (int i = 0; (i < channelCodeList.Count) && (this.TaskRunning == true); i++)
                {
                    if (m_useDBitInOut == true)
                    {
                        for (int j = 0; j < channelInfoList.Count; j++)
                        {
                            if (channelInfoList[j].Channel == channelCodeList[i])
                            {
                                // In single-bit mode, each bit channel on this port is read on its
                                // own, after its mask is turned into a port number and bit offset.
                                // An inverted bit keeps only the lowest bit, so 1 reads as 0.
                                bitValue = GetBitNumber(channelInfoList[j].Mask);
                                ConvertToFirstDigitalPortAndOffset(channelCodeList[i], bitValue, ref portNumber, ref bitOffset);
                                ErrorCode = ulSynchronizer.DBitIn(deviceID, portNumber, bitOffset, ref data);

                                if (channelInfoList[j].Scale == 1)
                                    dataBuffer[j] = data;
                                else
                                    dataBuffer[j] = ~data & 1;
                            }
                        }
                    }
                    else
                    {
                        // In port mode, one DIn32 read serves every channel on the port, and each
                        // channel then applies its own inversion and mask.
                        ErrorCode = ulSynchronizer.DIn32(deviceID, channelCodeList[i], ref currentPortValue);
                        for (int j = 0; j < channelCount; j++)
                        {
                            if (channelInfoList[j].Channel == channelCodeList[i])
                            {
                                // read the data but don't add it to the buffer yet
                                if (channelInfoList[j].Scale == 1)
                                    data = currentPortValue;
                                else
                                    data = ~currentPortValue;

                                dataBuffer[j] = data & channelInfoList[j].Mask;

                                // scale value so bits represent value * (1<< start bit in port)....for firmware based bit digital I/O
                                if (useBitValue && !IsPort(channelInfoList[j].Mask))
                                    dataBuffer[j] /= channelInfoList[j].Mask;
                            }
                        }

                    }
                    if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                    {
                        Status = GalsarenDaq.Status.Error;
                        // Leaving the for loop here still releases the mutex below before the
                        // while loop exits.
                        break;
                    }
                    else
                        Status = GalsarenDaq.Status.Running;
                }
                m_swPacedDataMutex.ReleaseMutex();

                if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                    break;

                //transfer to dataBuffer to dataBufferInXfer since we are finished reading from dataBuffer
                for (int i = 0; i < channelCount; i++)
                {
                    // The copy to dataBufferInXfer happens after the mutex has been released.
                    dataBufferInXfer[i] = dataBuffer[i];
                }

                //slow the thread down
                Thread.Sleep(pacerThreadSleepTime);
            }
		}
        #endregion NonBufferedScanLoopThread()

        #region BufferedScanLoopThread()
        /// <summary>
        /// Buffered software loop. Each pass, under m_swPacedDataMutex, it reads every port and
        /// appends each channel's value to the swPacedBuffer ring. It counts the scan and then
        /// waits out the rest of the stopwatch interval. Values are written port by port and then
        /// in list order within a port, which matches the reader's channel order when channels of a
        /// port are listed together.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
		private void BufferedScanLoopThread()
		{
            int data = 0;
            double waitTime;
            long ticks;
            long deltaTicks;
            double targetIntervalMilliSeconds = swPacerTargetTime;
            // Starts true only if the task is running; it turns false when a finite scan reaches
            // numberOfScans.
            bool loopScannedSuccessfully = TaskRunning;
            int bitValue = 0;
            int portNumber = 0;
            int bitOffset = 0;
            int status = 0;

            try
            {
                previousSwPacerTicks = 0;
                swPacerStopWatch.Reset();
                swPacerStopWatch.Start();

                // loop while still acquiring data
                while (loopScannedSuccessfully && TaskRunning)
                {
                    //lock out the Get function
                    m_swPacedDataMutex.WaitOne();
                    for (int i = 0; (i < channelCodeList.Count) && (loopScannedSuccessfully == true); i++)
                    {
                        if (m_useDBitInOut == true)
                        {
                            for (int j = 0; j < channelInfoList.Count; j++)
                            {
                                if (channelInfoList[j].Channel == channelCodeList[i])
                                {
                                    bitValue = GetBitNumber(channelInfoList[j].Mask);
                                    ConvertToFirstDigitalPortAndOffset(channelCodeList[i], bitValue, ref portNumber, ref bitOffset);
                                    status = ulSynchronizer.DBitIn(deviceID, portNumber, bitOffset, ref data);

                                    // ErrorCode takes a new status only when it holds no error, so
                                    // the first failure is the one kept.
                                    if (ErrorCode == (int)UlStatus.ERR_NO_ERROR)
                                        ErrorCode = status;

                                    if (channelInfoList[j].Scale == 1)
                                        dataBufferInXfer[j] = data;
                                    else
                                        dataBufferInXfer[j] = ~data & 1;
                                    // Every value goes into the ring, wrapping at totalCount,
                                    // which is the same size the readers wrap at.
                                    this.swPacedBuffer[this.swPacedWriteIndex++] = this.dataBufferInXfer[j];
                                    if (this.swPacedWriteIndex >= this.totalCount)
                                        this.swPacedWriteIndex = 0;
                                }
                            }
                        }
                        else
                        {
                            status = ulSynchronizer.DIn32(deviceID, channelCodeList[i], ref currentPortValue);

                            if (ErrorCode == (int)UlStatus.ERR_NO_ERROR)
                                ErrorCode = status;

                            for (int j = 0; j < channelCount && (loopScannedSuccessfully == true); j++)
                            {
                                if (channelInfoList[j].Channel == channelCodeList[i])
                                {
                                    if (channelInfoList[j].Scale == 1)
                                        data = currentPortValue;
                                    else
                                        data = ~currentPortValue;
                                    dataBufferInXfer[j] = data & channelInfoList[j].Mask;

                                    // scale value so bits represent value * (1<< start bit in port)....for firmware based bit digital I/O
                                    if (useBitValue && !IsPort(channelInfoList[j].Mask))
                                        dataBufferInXfer[j] /= channelInfoList[j].Mask;
                                    this.swPacedBuffer[this.swPacedWriteIndex++] = this.dataBufferInXfer[j];
                                    if (this.swPacedWriteIndex >= this.totalCount)
                                        this.swPacedWriteIndex = 0;
                                }
                            }
                        }
                        if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                        {
                            Status = GalsarenDaq.Status.Error;
                            break;
                        }
                        else
                            Status = GalsarenDaq.Status.Running;
                    }
                    m_swPacedDataMutex.ReleaseMutex();

                    if (ErrorCode == (int)UlStatus.ERR_NO_ERROR)
                    {
                        // One pass is one scan. A finite run stops once ScanCount reaches
                        // numberOfScans.
                        ScanCount++;
                        if ((this.numberOfScans != 0) && (ScanCount >= this.numberOfScans))
                            loopScannedSuccessfully = false;
                        ScanCountOld = ScanCount;
                    }

                    if (ErrorCode != ((int)UlStatus.ERR_NO_ERROR))
                        break;

                    // Waits until the target interval has passed since the previous pass ended. It
                    // sleeps 1 ms while more than 20 ms remain and spins otherwise, so the last
                    // stretch is timed by the stopwatch rather than by the scheduler.
                    do
                    {
                        ticks = swPacerStopWatch.ElapsedTicks;
                        deltaTicks = ticks - this.previousSwPacerTicks;
                        waitTime = 1000 * ((this.stopWatchResolution) * deltaTicks);
                        if ((targetIntervalMilliSeconds - waitTime) > 20)
                        {
                            Thread.Sleep(1);
                        }
                    }
                    while ((waitTime < targetIntervalMilliSeconds) && (loopScannedSuccessfully && this.TaskRunning));

                    // A pass that overran by more than 5% shortens the next target by the overrun.
                    // For example, a 10 ms target reached at 12 ms makes the next target 8 ms.
                    if (waitTime > 1.05 * targetIntervalMilliSeconds)
                        targetIntervalMilliSeconds = swPacerTargetTime - (waitTime - targetIntervalMilliSeconds);
                    else
                        targetIntervalMilliSeconds = swPacerTargetTime;

                    // The next interval is measured from the end of this wait.
                    previousSwPacerTicks = ticks;
                }    //end while
                this.swPacerStopWatch.Stop();
                // Records that the loop ended normally; an aborted thread sets the flag true
                // instead.
                scanLoopThreadAborted = false;
            }
            catch (ThreadAbortException)
            {
                scanLoopThreadAborted = true;
            }

		}
        #endregion BufferedScanLoopThread()

        #region ReadDigitalValues

        protected void ReadDigitalValues()
        {
        }
        #endregion


        #region SingleIO()
        /// <summary>
        /// Reads every distinct port once, but only while no task is running, with all port mutexes
        /// held. It stores values by channel position and copies them out by DataIndex. ScanCount
        /// is set to 1, and the mutexes are released on every return after they were taken.
        /// </summary>
        public override void SingleIO(uint[] scanData, double timeOutValue, out bool timedOut)
		{
            int data = 0;
			timedOut = false;

            int dChannel;
            // Converts milliseconds to 100 ns units; the cast drops any fraction, so 2.7 ms
            // becomes 20000.
            long timeOutTicks = 10000L * (long)timeOutValue;   // convert from milli seconds to 100nanoSeconds

            if (!CheckChannelList())
                return;

			// A single read is refused with 2007 while a scan task owns the ports.
			if (TaskRunning)
			{
				Status = GalsarenDaq.Status.Error;
				ErrorCode = 2007;
				return;
			}
            // If any port mutex cannot be acquired the method releases the port mutexes and
            // returns.
            foreach (KeyValuePair<string, TaskMutex> mutexInfo in taskMutexList)
            {
                if (!AcquireTaskMutex(mutexInfo.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }

            //set up the array to hold the tempData
            if (singleScanDataDigital == null || singleScanDataDigital.Length != channelCount)
                singleScanDataDigital = new uint[channelCount];

            // Stopwatch.Start resumes without resetting, so elapsed time is measured from
            // preInputTicks instead of from zero.
            m_SingleIoStopWatch.Start();    // saves value for exiting loop
            long preInputTicks = m_SingleIoStopWatch.ElapsedTicks;
			for (dChannel = 0; dChannel < channelCodeList.Count; dChannel++)
			{
				ConfigureDigitalPort(dChannel, GalsarenDaq.Direction.SignalIn);

                if (ErrorCode != ((int)UlStatus.ERR_NO_ERROR))
                {
                    Status = GalsarenDaq.Status.Error;
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }

                // need to alter data before creating indexes & channel info   ***** since Mask is used for these.

                for (int i = 0; i < channelCount; i++)
                {
                    if (channelInfoList[dChannel].Channel == channelCodeList[dChannel])
                    {
                        if ((this.deviceType == 305) || (this.deviceType == 306))
                            channelInfoList[dChannel].Mask = channelInfoList[dChannel].Mask & -1;
                        else
                            channelInfoList[dChannel].Mask = channelInfoList[dChannel].Mask & 0xffff;
                    }
                }

                int j;
				if (m_useDBitInOut == true)
                {
                    int portOffset = 0;
                    int bitNumber;
                    int portType;
                    // read individual bits out of the port
                    for (j = 0; j < channelInfoList.Count; j++)
                    {
                        if (channelInfoList[j].Channel == channelCodeList[dChannel])
                        {
                            bitNumber = GetBitNumber(channelInfoList[j].Mask);
                            // Codes 10 and above are read with port type 10, and lower codes with
                            // port type 1. The bit number is moved by the port's starting bit from
                            // portInfoList, which gives 0 when the port is not listed.
                            if (channelCodeList[dChannel] >= 10)
                                portType = 10;
                            else
                                portType = 1;
                            // Note that it is very much not CB standard to have this die offset calc
                            // under here and not in UpdateDigitalPortTypeNumber()
                            // but eh...changing it would goof dbit (18-July-2008)
                            portInfoList.TryGetValue(channelCodeList[dChannel], out portOffset);
                            bitNumber += portOffset;

                            // Device types 134 and 139 add a further 16 to the bit number.
                            if ((this.DeviceType == 134) || (this.DeviceType == 139))
                                ErrorCode = ulSynchronizer.DBitIn(deviceID, portType, bitNumber + 16, ref data);
                            else
                                ErrorCode = ulSynchronizer.DBitIn(deviceID, portType, bitNumber, ref data);

                            if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                            {
                                Status = GalsarenDaq.Status.Error;
                                ReleaseTaskMutexesFromList(taskMutexList);
                                return;
                            }

                            if (channelInfoList[j].Scale == 1)
                                singleScanDataDigital[j] = (uint)data;				// no flip
                            else
                                singleScanDataDigital[j] = (uint)(~data & 1);		// flip

                            // When bit values are not wanted, the read bit is weighted by its
                            // mask. For example, a set bit with mask 0x04 gives 4.
                            if (useBitValue == false)
                                singleScanDataDigital[j] = (uint)(data * (int)channelInfoList[j].Mask);

                        }
                        // determine current sample time
                        m_sampleScanTime = (decimal)DateTime.Now.Ticks / 10000000;
                        m_sampleScanTime -= lvDateTimeSeconds;
                    }
                }
                else
                {
                    currentPortValue = 0;

                    // In port mode one DIn32 read serves every channel on the port, and a timeout
                    // is noted right after it.
                    ErrorCode = ulSynchronizer.DIn32(deviceID, channelCodeList[dChannel], ref currentPortValue);
                    
                    long curTicks = m_SingleIoStopWatch.ElapsedTicks;

                     // Check for Timeout
                    if (timeOutValue <= 0.0)
                        timedOut = false;
                    else if ((curTicks - preInputTicks) > timeOutTicks)
                        timedOut = true;
                    else
                        timedOut = false;

                    // determine current sample time
                    m_sampleScanTime = (decimal)DateTime.Now.Ticks / 10000000;
                    m_sampleScanTime -= lvDateTimeSeconds;

                    if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                    {
                        Status = GalsarenDaq.Status.Error;
                        ReleaseTaskMutexesFromList(taskMutexList);
                        return;
                    }

                    for (j = 0; j < channelCount; j++)
                    {
                        if (channelInfoList[j].Channel == channelCodeList[dChannel])
                        {
                            if (channelInfoList[j].Scale == 1)
                                data = currentPortValue;
                            else
                                data = ~currentPortValue;

                            singleScanDataDigital[j] = (uint)(data & channelInfoList[j].Mask);

                            // scale value so bits represent value * (1<< start bit in port)....for firmware based bit digital I/O
                            if (useBitValue && !IsPort(channelInfoList[j].Mask))
                                singleScanDataDigital[j] /= (uint)channelInfoList[j].Mask;
                        }
                    }
                }
                // A timeout found after any port stops the reads, and channels on later ports keep
                // whatever the reused array already held.
                long curTick = m_SingleIoStopWatch.ElapsedTicks;
                // Check for Timeout
                if (timeOutValue <= 0.0)
                    timedOut = false;
                else if ((curTick - preInputTicks) > timeOutTicks)
                    timedOut = true;
                else
                    timedOut = false;

                if (timedOut)
                    break;
            }    // End for i (get channel list)

            m_SingleIoStopWatch.Stop(); // stops time count used for timeout

            // The values are written to the caller's array by DataIndex only after all the ports
            // have been read.
            for (int i = 0; i < channelCount; i++)
			{
				scanData[channelInfoList[i].DataIndex] = singleScanDataDigital[i];
			}
			ScanCount = 1;
			Status = GalsarenDaq.Status.Idle;
            ReleaseTaskMutexesFromList(taskMutexList);
		}

		/// <summary>
		/// The float version of SingleIO, with the same locking, masking and mask trimming. In its
		/// single-bit path the timeout is checked after each channel and ends only that port's
		/// channel loop. In its port path the timeout is recorded but the remaining ports are still
		/// read.
		/// </summary>
		public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
		{
            int data = 0;
			timedOut = false;

            int dChannel;
            long timeOutTicks = 10000L * (long)timeOutValue;   // convert from milli seconds to 100nanoSeconds

            if (!CheckChannelList())
                return;

			if (TaskRunning)
			{
				Status = GalsarenDaq.Status.Error;
				ErrorCode = 2007;
				return;
			}
            foreach (KeyValuePair<string, TaskMutex> mutexInfo in taskMutexList)
            {
                if (!AcquireTaskMutex(mutexInfo.Value))
                {
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }
            }

            //set up the array to hold the tempData
            if (singleScanData == null || singleScanData.Length != channelCount)
                singleScanData = new float[channelCount];

            m_SingleIoStopWatch.Start();    // saves value for exiting loop
            long preInputTicks = m_SingleIoStopWatch.ElapsedTicks;
            for (dChannel = 0; dChannel < channelCodeList.Count; dChannel++)
			{
				ConfigureDigitalPort(dChannel, GalsarenDaq.Direction.SignalIn);

                if (ErrorCode != ((int)UlStatus.ERR_NO_ERROR))
                {
                    Status = GalsarenDaq.Status.Error;
                    ReleaseTaskMutexesFromList(taskMutexList);
                    return;
                }

                // need to alter data before creating indexes & channel info   ***** since Mask is used for these.

                for (int i = 0; i < channelCount; i++)
                {
                    if (channelInfoList[dChannel].Channel == channelCodeList[dChannel])
                    {
                        if ((this.deviceType == 305) || (this.deviceType == 306))
                            channelInfoList[dChannel].Mask = channelInfoList[dChannel].Mask & -1;
                        else
                            channelInfoList[dChannel].Mask = channelInfoList[dChannel].Mask & 0xffff;
                    }
                }

                int j;
				if (m_useDBitInOut == true)
                {
                    int portOffset = 0;
                    int bitNumber;
                    int portType;
                    // read individual bits out of the port
                    for (j = 0; j < channelInfoList.Count; j++)
                    {
                        if (channelInfoList[j].Channel == channelCodeList[dChannel])
                        {
                            bitNumber = GetBitNumber(channelInfoList[j].Mask);
                            if (channelCodeList[dChannel] >= 10)
                                portType = 10;
                            else
                                portType = 1;
                            // Note that it is very much not CB standard to have this die offset calc
                            // under here and not in UpdateDigitalPortTypeNumber()
                            // but eh...changing it would goof dbit (18-July-2008)
                            portInfoList.TryGetValue(channelCodeList[dChannel], out portOffset);
                            bitNumber += portOffset;

                            if ((this.DeviceType == 134) || (this.DeviceType == 139))
                                ErrorCode = ulSynchronizer.DBitIn(deviceID, portType, bitNumber + 16, ref data);
                            else
                                ErrorCode = ulSynchronizer.DBitIn(deviceID, portType, bitNumber, ref data);

                            if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                            {
                                Status = GalsarenDaq.Status.Error;
                                ReleaseTaskMutexesFromList(taskMutexList);
                                return;
                            }

                            if (channelInfoList[j].Scale == 1)
                                singleScanData[j] = data;				// no flip
                            else
                                singleScanData[j] = ~data & 1;		// flip

                            // Without bit values, the read bit is weighted by its mask, as in the
                            // uint version.
                            if (useBitValue == false)
                                singleScanData[j] = (data * channelInfoList[j].Mask);

                        }
                        // determine current sample time
                        m_sampleScanTime = (decimal)DateTime.Now.Ticks / 10000000;
                        m_sampleScanTime -= lvDateTimeSeconds;

                        long curTick = m_SingleIoStopWatch.ElapsedTicks;
                        // Check for Timeout
                        if (timeOutValue <= 0.0)
                            timedOut = false;
                        else if ((curTick - preInputTicks) > timeOutTicks)
                            timedOut = true;
                        else
                            timedOut = false;

                        if (timedOut)
                            break;
                    }
                }
                else
                {
                    currentPortValue = 0;

                    ErrorCode = ulSynchronizer.DIn32(deviceID, channelCodeList[dChannel], ref currentPortValue);

                    long curTicks = m_SingleIoStopWatch.ElapsedTicks;

                    // Check for Timeout
                    if (timeOutValue <= 0.0)
                        timedOut = false;
                    else if ((curTicks - preInputTicks) > timeOutTicks)
                        timedOut = true;
                    else
                        timedOut = false;

                    // determine current sample time
                    m_sampleScanTime = (decimal)DateTime.Now.Ticks / 10000000;
                    m_sampleScanTime -= lvDateTimeSeconds;

                    if (ErrorCode != (int)UlStatus.ERR_NO_ERROR)
                    {
                        Status = GalsarenDaq.Status.Error;
                        ReleaseTaskMutexesFromList(taskMutexList);
                        return;
                    }

                    for (j = 0; j < channelCount; j++)
                    {
                        if (channelInfoList[j].Channel == channelCodeList[dChannel])
                        {
                            if (channelInfoList[j].Scale == 1)
                                data = currentPortValue;
                            else
                                data = ~currentPortValue;

                            singleScanData[j] = (data & channelInfoList[j].Mask);

                            // scale value so bits represent value * (1<< start bit in port)....for firmware based bit digital I/O
                            if (useBitValue && !IsPort(channelInfoList[j].Mask))
                                singleScanData[j] /= channelInfoList[j].Mask;
                        }
                    }
                } 
            }    // End for i (get channel list)
            m_SingleIoStopWatch.Stop(); // stops time count used for timeout

			for (int i = 0; i < channelCount; i++)
			{   // Move values to array and increase ScanCount
				scanData[channelInfoList[i].DataIndex] = singleScanData[i];
			}
			ScanCount = 1;
			Status = GalsarenDaq.Status.Idle;
            ReleaseTaskMutexesFromList(taskMutexList);
        }
        #endregion SingleIO()

        #region AddChannel()
        /// <summary>
        /// Adds one channel after a fixed series of checks; the first failing check sets its error
        /// code and, in most cases, removes the channel's group. An accepted channel gets a shift
        /// index and a port width, is appended with DataIndex equal to its position, and is counted
        /// in the group totals.
        /// </summary>
        public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
		{
			bool newGroup = false;
			ErrorCode = (int)UlStatus.ERR_NO_ERROR;
			// Call base class first
			base.AddChannel(channelInfo);
			// Then check for errors
			if (!FunctionSupported(GalsarenDaq.SupportMask.DiSupport))
			{
				ErrorCode = 3008;
				Status = GalsarenDaq.Status.Error;
				RemoveChannelGroup(channelInfo.GroupNumber);
				return;
			}
			if (!IsValidDevice(channelInfo.DeviceID))
			{
				ErrorCode = 3013;
				Status = GalsarenDaq.Status.Error;
				RemoveChannelGroup(channelInfo.GroupNumber);
				return;
			}
			if (!GalsarenDaq.DeviceDetected(deviceID , false))
			{
				ErrorCode = 3000;
				Status = GalsarenDaq.Status.Error;
				RemoveChannelGroup(channelInfo.GroupNumber);
				return;
			}
			if (channelInfo.Type != GalsarenDaq.ResourceType.DiChannel
				&& channelInfo.Type != GalsarenDaq.ResourceType.DiPort )
			{
				ErrorCode = 3007;
				Status = GalsarenDaq.Status.Error;
				RemoveChannelGroup(channelInfo.GroupNumber);
				return;
			}
			if (ValidateChannel(channelInfo) == false)
			{
				Status = GalsarenDaq.Status.Error;
				RemoveChannelGroup(channelInfo.GroupNumber);
				return;
			}

			// A DiChannel whose mask covers a whole port is treated as a DiPort from here on.
			if (IsPort(channelInfo.Mask) && channelInfo.Type == GalsarenDaq.ResourceType.DiChannel)
				channelInfo.Type = GalsarenDaq.ResourceType.DiPort;

			// The first channel must be in group 0; a higher group number fails with 3025, and
			// this check does not remove the group.
			if (channelInfoList.Count < 1)
			{
				if (channelInfo.GroupNumber > 0)
				{
					ErrorCode = 3025;
					Status = GalsarenDaq.Status.Error;
					return;
				}
			}

			// Two channels on the same port may not share any mask bit. For example, masks 0x0F
			// and 0x08 overlap and fail with 3002, while 0x0F and 0xF0 do not.
			for (int i = 0; i < channelInfoList.Count; i++)
			{
				if (channelInfoList[i].Channel == channelInfo.Channel
					&& ((int)channelInfoList[i].Mask & (int)channelInfo.Mask) != 0)
				{
					ErrorCode = 3002;
					Status = GalsarenDaq.Status.Error;
					RemoveChannelGroup(channelInfo.GroupNumber);
					return;
				}
			}

			// A one-channel-per-line grouping cannot take a whole-port mask.
			if (channelInfo.ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForEachLine
				&& IsPort(channelInfo.Mask))
			{
				ErrorCode = 3024;
				Status = GalsarenDaq.Status.Error;
				RemoveChannelGroup(channelInfo.GroupNumber);
				return;
			}

            // Group numbers must stay the same or go up by one from the last channel. For example,
            // after group 2 only groups 2 and 3 are accepted; anything else fails with 3026.
            if (channelInfoList.Count > 0 && channelInfo.GroupNumber >= 0)
            {
                GalsarenDaq.ChannelInfo tempChannelInfo = channelInfoList[channelInfoList.Count - 1];

                if (channelInfo.GroupNumber != tempChannelInfo.GroupNumber && channelInfo.GroupNumber != tempChannelInfo.GroupNumber + 1)
                {
                    ErrorCode = 3026;
                    Status = GalsarenDaq.Status.Error;
                    RemoveChannelGroup(channelInfo.GroupNumber);
                    return;
                }
            }

			// For all-lines grouping, a port already in the group reuses that port's shift index.
			// A new port starts after the entry with the highest shift index, by that entry's port
			// width. For example, a group holding a port at shift 0 and width 8 places the next
			// port at shift 8. When the group has no channels yet, the shift is 0.
			if (channelInfo.ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
			{
				if (channelInfoList.Count == 0)
				{
					channelInfo.ExtendedDioInfo.ShiftIndex = 0;
				}
				else
				{
					int index = -1;
					int shortestPortInGroup = 0; // to avoid overlaps, use changeIndex by the smallest port bit width in the group
					bool found = false;

					for (int i = 0; i < channelInfoList.Count; i++)
					{
						if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
						{
							if (index < channelInfoList[i].ExtendedDioInfo.ShiftIndex)
							{
								index = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
								shortestPortInGroup = channelInfoList[i].ExtendedDioInfo.PortWidth;
							}

							if (channelInfoList[i].Channel == channelInfo.Channel)
							{
								channelInfo.ExtendedDioInfo.ShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
								found = true;
								break;
							}
						}
					}
					if (!found)
						channelInfo.ExtendedDioInfo.ShiftIndex = Math.Max(0, index) + shortestPortInGroup;
				}
			}

			//get the corresponding port resource info
			for (int i = 0; i < this.resourceInfos.Length; i++)
			{
				// The port width comes from the first matching port resource's mask: all bits
				// gives 32, 0xFFFF gives 16, 0xFF gives 8, 0xF gives 4 and 0x07 gives 3. Any other
				// mask gives 0.
				if (channelInfo.DeviceID == resourceInfos[i].deviceID
					&& resourceInfos[i].type == GalsarenDaq.ResourceType.DiPort
					&& channelInfo.Channel == resourceInfos[i].code)
				{
					if (resourceInfos[i].mask == -1)
					{
						channelInfo.ExtendedDioInfo.PortWidth  = 32;
						break;
					}
					if (resourceInfos[i].mask == 0xFFFF)
					{
						channelInfo.ExtendedDioInfo.PortWidth  = 16;
						break;
					}
					if (resourceInfos[i].mask == 0xFF)
					{
						channelInfo.ExtendedDioInfo.PortWidth  = 8;
						break;
					}
					if (resourceInfos[i].mask == 0xF)
					{
						channelInfo.ExtendedDioInfo.PortWidth  = 4;
						break;
					}
					if (resourceInfos[i].mask == 0x07)
					{
						channelInfo.ExtendedDioInfo.PortWidth  = 3;
						break;
					}
					else
					{
						channelInfo.ExtendedDioInfo.PortWidth  = 0;
						break;
					}
				}
			}

            // If channelInfoList contains any with the same group number, then it's NOT a new group
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                // newGroup is set true when some channel already uses this group, and groupCount
                // grows only when none does.
                if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                {
                    newGroup = true;
                    break;
                }
            }

            // DataIndex is the channel's position in the list, and readers use it to place values
            // in the caller's arrays.
            channelInfo.DataIndex = channelInfoList.Count;
            channelInfoList.Add(channelInfo);
            taskDone = true;
            if (!newGroup)
                groupCount++;

            CalculateBitCounts();

            int groupsCount = groupInfoList.Count;  // saves time/make faster
            // A GroupInfo is added only when the group number equals the current group count, so
            // groupInfoList stays indexed by group number.
            if (groupsCount == channelInfo.GroupNumber)
                groupInfoList.Add(new GalsarenDaq.GroupInfo(channelInfo.GroupNumber, channelInfo.ExtendedDioInfo.BitGrouping, channelInfo.ExtendedDioInfo.PortWidth));

            // The last group counts the channel and its bits. Its port width grows only when the
            // previous channel is in the same group on a different port. For example, adding port
            // 11 after port 10 in group 0, both 8 bits wide, makes the group 16 bits wide.
            if (channelInfo.GroupNumber == groupInfoList[groupInfoList.Count - 1].groupNumber)
            {
                groupInfoList[groupInfoList.Count - 1].channelRefCount++;
                groupInfoList[groupInfoList.Count - 1].groupBitCount += channelInfo.ExtendedDioInfo.BitCount;
                if (channelInfoList.Count > 1 && channelInfo.GroupNumber == channelInfoList[channelInfoList.Count - 2].GroupNumber &&
                        channelInfo.Channel != channelInfoList[channelInfoList.Count - 2].Channel)
                    groupInfoList[groupInfoList.Count - 1].groupPortWidth += channelInfo.ExtendedDioInfo.PortWidth;
            }
        }
        #endregion AddChannel()

        #region SetTrigger()
        /// <summary>
        /// Maps the basic trigger settings to a trigger type code and arms it. Edge, level and
        /// pattern triggers each have their own codes. Any other mode or trigger type returns 3015
        /// without calling the device.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
		public override int SetTrigger()
		{
			int triggerType = 0;

			if (this.m_triggerMode == TriggerMode.Basic)
			{
				if (this.m_basicTrigger.Type == BasicTriggerType.DigitalEdge)
				{
					if (this.m_basicTrigger.Edge == TriggerEdge.Rising)
						triggerType = 12;
					else
						triggerType = 13;

					return ulSynchronizer.SetTrigger(deviceID, triggerType, 0, 0);
				}
				else if (this.m_basicTrigger.Type == BasicTriggerType.DigitalLevel)
				{
					if (this.m_basicTrigger.DigitalLevel == DigitalLevel.Low)
						triggerType = 11;
					else
						triggerType = 10;

					return ulSynchronizer.SetTrigger(deviceID, triggerType, 0, 0);
				}
				else if (this.m_basicTrigger.Type == BasicTriggerType.DigitalPattern)
				{
					if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.EqualPattern)
						triggerType = 16; 
					else if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.NotEqualPattern)
						triggerType = 17;
					else if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.AbovePattern)
						triggerType = 18;
					else if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.BelowPattern)
						triggerType = 19;

					// A pattern trigger also stores the trigger port in the device configuration
					// and sets that port to input before arming. The mask and pattern are cut to
					// 16 bits, so 0x1FFFF becomes 0xFFFF.
					CbwApi.Instance.SetConfig(2, deviceID, 0, 345,
						this.m_basicTrigger.TriggerChannel);
					// 14-June-08.  There is a known issue where ambiguity exists between ports in same group and triggerChannel.  
					// It is best to set the both the port and triggerChannel when coding to avoid a bug that may exist on some boards.
					ulSynchronizer.DConfigPort(deviceID, this.m_basicTrigger.TriggerChannel, GalsarenDaq.Direction.SignalIn);
					return ulSynchronizer.SetTrigger(deviceID, triggerType, (UInt16)this.m_basicTrigger.PortMask,
						(UInt16)this.m_basicTrigger.Pattern);
				}
			}
			return 3015;
		}
		#endregion

		protected uint GetChannelBit(int channel, uint sample, bool isPort)
		{
			uint data = 0;
			return data;
		}

		#region ValidateChannelType()
		/// <summary>
		/// Checks that a channel name fits its resource type; a name without "/" is always checked
		/// as a port. The type being checked must match the channel's own type, otherwise the
		/// result is false.
		/// </summary>
		[Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
		protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
		{
			string channelName = channelInfo.Name;
			if (type == GalsarenDaq.ResourceType.DiChannel && !channelName.Contains("/"))
				type = GalsarenDaq.ResourceType.DiPort;

			if (type == GalsarenDaq.ResourceType.DiChannel && channelInfo.Type == GalsarenDaq.ResourceType.DiChannel)
			{
				try 
				{
					// The text after the first "di", found without regard to case, must parse as
					// an integer. For example, "Port1/di5" parses 5 and, since it contains "Port",
					// is accepted. A parse failure returns false.
					int dPos = channelName.ToLower().IndexOf("di");
					int chanNum = Convert.ToInt32(channelName.Remove(0, dPos + 2));
					if (channelName.Contains("Port"))
						return true;

				}
				catch (Exception) {	return false; }
			}
			else if (type == GalsarenDaq.ResourceType.DiPort && channelInfo.Type == GalsarenDaq.ResourceType.DiPort)
			{
				// A port name must contain "Port" and no "/".
				if (channelName.Contains("Port") && !channelName.Contains("/"))
					return true;
				else
					return false;
			}

			return false;
		}
		#endregion

		#region ValidateBasicTriggerChannel()
		/// <summary>
		/// For a basic digital-pattern trigger, looks up the DiPort resource whose name matches
		/// triggerChannel exactly and returns its code; if none matches it sets 3044. Any other
		/// trigger setup passes with channelNumber left at −1.
		/// </summary>
		public override bool ValidateBasicTriggerChannel(string triggerChannel, out int channelNumber)
		{
			channelNumber = -1;
			if (m_triggerMode == TriggerMode.Basic && this.m_basicTrigger.Type == BasicTriggerType.DigitalPattern)
			{
				for (int i = 0; i < this.resourceInfos.Length; i++)
				{
					if (this.resourceInfos[i].type == GalsarenDaq.ResourceType.DiPort &&
						this.resourceInfos[i].name == triggerChannel)
					{
						channelNumber = this.resourceInfos[i].code;
						return true;
					}
				}

				ErrorCode = 3044;
				return false;
			}
			return true;

		}
		#endregion
	}
}
