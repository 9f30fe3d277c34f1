namespace EvbeTix
{
    using System.Threading;
    using System;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
	/// This class controls the Voltage Input task.
	/// </summary>
	[Obfuscation(Exclude=true,ApplyToMembers=true)]
	#region ViDaqController
	public class ViDaqController : MccDaqController
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ViDaqController"/> class.
        /// </summary>
        /// <param name="deviceID">The device ID.</param>
		public ViDaqController(int deviceID)
			: base(deviceID, GalsarenDaq.FunctionType.Ai)
		{
		}

        /// <summary>
        /// This function processes all of the analog input channels added to the Daq task.
        /// </summary>
		public override void ProcessChannels()
		{
            // Every method that needs channels first returns early if the channel list check
            // fails.
            if (!CheckChannelList())
                return;

			channelCount = channelInfoList.Count;
			// Scan limits come from the device's hardware-paced range, even though pacing is done
			// in software by the threads below.
			maxScanRate = functionInfo.maxHWPacedRate;
			minScanRate = functionInfo.minHWPacedRate;
			base.ProcessChannels();
			// The system mutex is named per device number, so any task on this machine that builds
			// the same name shares the lock. InvariantCulture keeps the name the same on every
			// locale.
			taskMutex = new TaskMutex("MCC-Daq ViScan Dev#"+deviceID.ToString(CultureInfo.InvariantCulture));
		}

        /// <summary>
        /// This function starts a task by creating the <see cref="scanLoop"/> and the <see cref="scanPacer"/> threads.
        /// </summary>
        /// <param name="scanRate">A reference to where the actual scan rate will be stored.</param>
        /// <param name="numberOfScans">The number of scans. If numberOfScans is zero, a continuous task will be done.</param>
		public override void Start(ref float scanRate, int numberOfScans)
		{
			if(!this.OkToStart())
				return;

            if (!CheckChannelList())
                return;

			base.Start(ref scanRate, numberOfScans);

            if (ErrorCode != 0)
				return;

			// If the device lock is held elsewhere, Start returns without creating any threads.
			if(!AcquireTaskMutex(this.taskMutex))
				return;
			
			// A requested rate above the maximum is capped, and the rounded value goes to
			// daqScanRate.
			this.scanRate = Math.Min(scanRate, maxScanRate);
			daqScanRate = (int)Math.Round(this.scanRate);
			usingPacer = false;

			if(numberOfScans == 0)	// continuous acquisition
			{
				// The continuous ring buffer starts at nonPacedSampleSize scans and doubles until
				// it holds at least two seconds of data. With 3 channels, 100 scans/s and a size
				// of 64, totalCount grows 192, 384, then 768, since 768 is not below 600.
				totalCount = nonPacedSampleSize*channelCount;	// this is the minimum number required for continuous operation.

				while(totalCount < 2.0f*scanRate*channelCount)
					totalCount *= 2;
			}
			else
				totalCount = numberOfScans*channelCount;

			if(m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
			{
				// Non-buffered mode keeps only the latest scan, one value per channel.
				this.dataBufferInXfer = new float[channelCount];
				scanLoop = new System.Threading.Thread(new ThreadStart(NonBufferedScanLoopThread));
			}
			else
			{
				dataBufferInXfer = new float[channelCount];
				// The ring buffer stores scans back to back, channel by channel, so every scan
				// starts at a multiple of channelCount.
				swPacedBuffer = new float[totalCount];
				swPacedWriteIndex = 0;
				swPacedReadIndex = 0;
				scanLoop = new System.Threading.Thread(new ThreadStart(this.BufferedScanLoopThread));
			}

			scanPacer = new System.Threading.Thread(new ThreadStart(this.ScanPacerThread));
			
			scanRate = this.scanRate;			// return actual scancount rate to calling program

			if(!this.pacerThreadSleepTimeOverride)
				pacerThreadSleepTime = (int)Math.Max(1.0, 1000/(2.0f*scanRate));

			TaskRunning = true;
            this.scanStartTime = Utility.GetCurrentTime();
            // Sample time is kept in seconds as a decimal. DateTime ticks are 100 ns, so dividing
            // by 1e7 gives seconds, which are then shifted by lvDateTimeSeconds.
            m_sampleScanTime = ((decimal)DateTime.Now.Ticks / 1e7M);
            m_sampleScanTime -= lvDateTimeSeconds;
			m_intervalTicks = 1.0/scanRate;
			m_lastScanTime = m_sampleScanTime;
			previousSwPacerTicks = 0;
			// The target time per scan is in milliseconds; 100 scans/s gives 10 ms.
			swPacerTargetTime = 1000.0/scanRate;

			// All state above must be set before the threads start, because the threads read it
			// right away.
			scanLoop.Start();
			scanPacer.Start();

			initialized = true;
		}

        /// <summary>
        /// This function stops a task by setting the <see cref="TaskRunning"/> flag to false.
        /// </summary>
		public override void  Stop()
		{
			if(TaskRunning)
			{
				this.TaskRunning = false;
				base.Stop();
				Status = GalsarenDaq.Status.Idle;
			}

			// The device lock is released on every Stop, even when the task was not running.
			ReleaseTaskMutex(taskMutex);
		}

        /// <summary>
        /// This function updates the status of a task.
        /// </summary>
		public override void  UpdateStatus()
		{
			if(!CheckChannelList())
				return;

			if(this.m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
			{
				if(ErrorCode != 0)
					Status = GalsarenDaq.Status.Error;
				else
					Status = TaskRunning ? GalsarenDaq.Status.Running : GalsarenDaq.Status.Idle;
			}
		
			base.UpdateStatus();
		}

		/// <summary>
		/// This function retrieves a single scan of acquired data from the data buffer.
		/// </summary>
		/// <param name="scanData">A reference to an array to store the data.</param>
		/// <param name="bufferOverrun">A reference to where the overrun status will be stored.</param>
		public override void GetNextScanData(float[] scanData, ref bool bufferOverrun)
		{
			// Reads hold the same lock as the scan loop, so a scan is never copied while it is
			// only partly written.
			m_swPacedDataMutex.WaitOne();
			for(int chanIndex = 0; chanIndex < channelCount; chanIndex++)
			{
				channelInfo = channelInfoList[chanIndex];
				if(m_softwarePacingMode == SoftwarePacingMode.Buffered)
				{
					// Values are read in channel order, one slot at a time, and wrap to 0 at
					// totalCount, the same way they were written.
					scanData[channelInfo.DataIndex] = this.swPacedBuffer[this.swPacedReadIndex++];
					if(swPacedReadIndex >= totalCount)
						swPacedReadIndex = 0;
				}
				else	// Non Buffered
					scanData[channelInfo.DataIndex] = dataBufferInXfer[chanIndex];
			}			
			m_swPacedDataMutex.ReleaseMutex();

            CurrentReadPosition++;
			m_sampleScanTime += (decimal)m_intervalTicks;

			bufferOverrun = this.CheckOverrun();

		}

		/// <summary>
		/// This function retrieves a block of one or more scans of acquired data scanData.
		/// </summary>
		/// <param name="scanData">A reference to an array to store the data.</param>
		/// <param name="numberOfScans">Number of scans to transfer from the data buffer.</param>
		/// <param name="bufferOverrun">A reference to where the overrun status will be stored.</param>
		public override void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
		{
			if(this.m_softwarePacingMode == SoftwarePacingMode.Buffered)
			{
				m_swPacedDataMutex.WaitOne();
				int index;
				for(int chanCount = 0; chanCount < channelCount; chanCount++)
				{
					// This is a de-interleave: channel c of scan s is at readIndex + c +
					// s*channelCount, wrapping around the ring.
					index = this.swPacedReadIndex + chanCount;
					for(int scanIndex = 0; scanIndex < numberOfScans; scanIndex++)
					{
						scanData[channelInfoList[chanCount].DataIndex, scanIndex] = swPacedBuffer[index];
						index += channelCount;
						if(index >= totalCount)
							index -= totalCount;
					}
				}
				// The read index moves past every scan copied. A block that runs past the end
				// wraps the remainder around the ring.
				swPacedReadIndex += channelCount*numberOfScans;
				if(swPacedReadIndex >= totalCount)
					swPacedReadIndex %= totalCount;

				m_swPacedDataMutex.ReleaseMutex();

                CurrentReadPosition += numberOfScans;
				m_sampleScanTime += (decimal)(numberOfScans*m_intervalTicks);
				bufferOverrun = this.CheckOverrun();
			}
			else
				ErrorCode = 3127; // not supported code in MccDaq.ErrorInfo
		}

        /// <summary>
        /// This function controls the <see cref="scanLoop"/> thread when buffering is turned off so that acquired data is stored directly to the user's buffer.
        /// </summary>
		[Obfuscation(Exclude=false,Feature="default",StripAfterObfuscation=false)]
		private void NonBufferedScanLoopThread()
		{
			while(this.TaskRunning)
			{
				m_swPacedDataMutex.WaitOne();
				// The loop re-checks TaskRunning between channels so Stop takes effect in the
				// middle of a scan.
				for(int chanlistIndex = 0; chanlistIndex < channelInfoList.Count && TaskRunning; chanlistIndex++)
				{
					channelInfo = channelInfoList[chanlistIndex];
					ErrorCode = ulSynchronizer.Vin(deviceID, channelInfo.Channel, channelInfo.Scale, out dataBufferInXfer[chanlistIndex], options);
					if(ErrorCode != 0)
						break;
				}
				m_swPacedDataMutex.ReleaseMutex();
				if(ErrorCode != 0)
				{
					// Code 145 is treated as not fatal and the loop keeps going; any other error
					// ends the thread.
					if(ErrorCode != 145)
					{
						Status = GalsarenDaq.Status.Error;
						break;
					}
					else
						Status = GalsarenDaq.Status.Running;
				}
				else
				{
					Status = GalsarenDaq.Status.Running;
				}

				Thread.Sleep(pacerThreadSleepTime);				// average rate to guarantee at least half again faster than scanrate
			}

			// The thread clears TaskRunning on the way out, so an error exit shows up as Idle or
			// Error to anyone polling.
			TaskRunning = false;
		}

        /// <summary>
        /// This function controls the <see cref="scanLoop"/> thread when buffering is turned on so that acquired data is stored to the driver's data buffer.
        /// </summary>
		[Obfuscation(Exclude=false,Feature="default",StripAfterObfuscation=false)]
		private void BufferedScanLoopThread()
		{
			float aData = 0;
			// The number of scans the ring buffer holds; it is computed here and not used again.
			Int32 scanCount = totalCount/channelCount;

			double elapsedTime;
			Int64 elapsedTicks;
			bool loopRunning = TaskRunning;
			try
			{
				previousSwPacerTicks = 0;
				swPacerStopWatch.Reset();
				swPacerStopWatch.Start();
				while(loopRunning && TaskRunning)
				{
					m_swPacedDataMutex.WaitOne();
					for(int chanlistIndex = 0; chanlistIndex < channelCount && loopRunning; chanlistIndex++)
					{
						channelInfo = channelInfoList[chanlistIndex];
						ErrorCode = ulSynchronizer.Vin(deviceID, channelInfo.Channel, channelInfo.Scale, out aData, options);
						// The value is written to the ring even when Vin returned an error, so a
						// failed read still takes up a slot.
						dataBufferInXfer[chanlistIndex] = aData;
						swPacedBuffer[swPacedWriteIndex++] = dataBufferInXfer[chanlistIndex];
						if(swPacedWriteIndex >= totalCount)
							swPacedWriteIndex = 0;
						if(ErrorCode != 0 && ErrorCode != 145)
							break;
					}
					m_swPacedDataMutex.ReleaseMutex();
					if(ErrorCode != 0)
					{
						if(ErrorCode != 145)
						{
							Status = GalsarenDaq.Status.Error;
							break;
						}
						else
						{
							Status = GalsarenDaq.Status.Running;
							// A code 145 scan is still counted, so finite acquisitions finish
							// after numberOfScans scans.
							ScanCount += 1;
							if(numberOfScans != 0 && ScanCount >= numberOfScans)
								loopRunning = false;

							ScanCountOld = ScanCount;
						}
					}
					else
					{
						Status = GalsarenDaq.Status.Running;
						ScanCount += 1;
						if(numberOfScans != 0 && ScanCount >= numberOfScans)
							loopRunning = false;

						ScanCountOld = ScanCount; 
					}


					elapsedTicks = 0;
					do
					{
						elapsedTicks = swPacerStopWatch.ElapsedTicks;
						// The stopwatch tick difference is converted to milliseconds;
						// stopWatchResolution holds seconds per tick.
						elapsedTime = 1000.0*(stopWatchResolution*(elapsedTicks - previousSwPacerTicks));
						// Sleep only while more than 2 ms remain, then spin, so the oversleep of
						// Thread.Sleep does not make scans late.
						if(swPacerTargetTime - elapsedTime > 2.0)
							Thread.Sleep(1);

					}while(elapsedTime < swPacerTargetTime  && loopRunning && TaskRunning);

					// The next period starts at the ideal boundary rather than at now. Overshoot
					// is carried forward, so the average rate does not drift.
					previousSwPacerTicks = elapsedTicks - (Int64)((elapsedTime - swPacerTargetTime)/1000/stopWatchResolution);
				}
				swPacerStopWatch.Stop();
				this.scanLoopThreadAborted = false;	// this would be true if we were aborted
			}
			catch(ThreadAbortException)
			{// this trys to catch any exception caused by the MccDaqController.Stop function
				// An abort from outside is recorded here and swallowed by this catch.
				this.scanLoopThreadAborted = true;
			}
		}


		/// <summary>
		/// This function reads the current value of all analog input channels.
		/// </summary>
		/// <param name="scanData">A reference to an array of <see cref="float"/> to hold the data.</param>
		/// <param name="timeOutValue">The time out value.</param>
		/// <param name="timedOut">Set to true if the read timed out.</param>
		public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
		{
			timedOut = false;
			Int64	lowerTime;

			if(!CheckChannelList())
				return;

			if(!AcquireTaskMutex(taskMutex))
				return;

			// The scratch array is kept and reused between calls; it is replaced only when the
			// channel count changes.
			if(singleScanData == null || singleScanData.Length != channelCount)
				this.singleScanData = new System.Single[channelCount];

            m_SingleIoStopWatch.Start();
            lowerTime = m_SingleIoStopWatch.ElapsedTicks;

			// The timeout in ms is converted to stopwatch ticks using the stopwatch frequency.
			// A zero or negative timeout turns the timeout off.
			Int64 upperTime = (Int64)timeOutValue*System.Diagnostics.Stopwatch.Frequency/1000;
			Int64 elapsedTime;

			int index = 0;
			int chanIndex;
			for (chanIndex = 0; chanIndex < channelInfoList.Count; chanIndex++)
			{
				ErrorCode = ulSynchronizer.Vin(deviceID, channelInfoList[chanIndex].Channel, channelInfoList[chanIndex].Scale, out singleScanData[index], options);
				m_sampleScanTime = ((decimal)DateTime.Now.Ticks / 1e7M);
                m_sampleScanTime -= lvDateTimeSeconds;
				index++;
				if(ErrorCode != 0)
					break;
				
				elapsedTime = m_SingleIoStopWatch.ElapsedTicks;
				if(timeOutValue <= 0)
					timedOut = false;
				else if(elapsedTime - lowerTime > upperTime)
					timedOut = true;
				else
					timedOut = false;

				if(timedOut)
					break;

			}
            m_SingleIoStopWatch.Stop();

			if(ErrorCode != 0)
				Status = GalsarenDaq.Status.Error;
			else
			{
				// Results reach the caller only if every channel read succeeded; a timeout still
				// copies all the slots.
				for(int chanlistIndex = 0; chanlistIndex < channelInfoList.Count; chanlistIndex++)
					scanData[channelInfoList[chanlistIndex].DataIndex] = singleScanData[chanlistIndex];

				ScanCount = 1;
				Status = GalsarenDaq.Status.Idle;
			}

			ReleaseTaskMutex(taskMutex);
		}

        /// <summary>
        /// This function adds an analog input channel.
        /// </summary>
        /// <param name="channelInfo">The channel to add to the task.</param>
        public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
        {
            ErrorCode = 0;

            base.AddChannel(channelInfo);

            // The checks run in order and the first failure sets its code and stops. Nothing is
            // added to the list unless every check passes.
            if (!this.FunctionSupported(GalsarenDaq.SupportMask.AiSupport)) // this checks to see if the selected device supports the AiFunction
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

            if (!GalsarenDaq.DeviceDetected(deviceID, false)) // this checks to see if the selected device is installed in the system
            {
                ErrorCode = 3000;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (channelInfo.Type != GalsarenDaq.ResourceType.AiChannel)
            {
                ErrorCode = 3007;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            if (!this.ValidateChannel(channelInfo))
            {
                Status = GalsarenDaq.Status.Error;
                return;
            }

            // check to see if channel is already added to the list
            for (int channelIndex = 0; channelIndex < channelInfoList.Count; channelIndex++)
            {
                // Duplicates are matched by channel number alone, giving error 3002.
                if (channelInfoList[channelIndex].Channel == channelInfo.Channel)
                {
                    ErrorCode = 3002;
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
            }

            channelInfo.DataIndex = channelInfoList.Count;
            channelInfoList.Add(channelInfo);
            this.taskDone = true;
        }

        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
        {
            string chanName = channelInfo.Name;
            try
            {
                // A name is valid if it is an integer once the first "ai" (in any case) is
                // removed, so "AI3" passes. A name with no "ai" gives IndexOf -1, Remove throws,
                // and the name is rejected.
                Convert.ToInt32(chanName.Remove(chanName.ToLower().IndexOf("ai"), 2));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
	}
	#endregion
}
