namespace EvbeTix
{
	using System.Collections.Generic;
	using System;
    using System.Reflection;

    /// <summary>
	/// This class controls the management task for pointing multiple tasks at a device.
	/// </summary>
	[Obfuscation(Exclude=true,ApplyToMembers=true)]
	#region ViTiDaqController Class
	public class ViTiDaqController : MccDaqController
	{
		#region Class Specific Variables

		protected ViDaqController	m_viDaqController;
		protected TiDaqController	m_tiDaqController;
		protected List<MccDaqController>	m_controllerList = new List<MccDaqController>();	

		#endregion
		#region Class Specific Methods
		/// <summary>
		/// Initializes a new instance of the <see cref="ViTiDaqController"/> class.
		/// </summary>
		/// <param name="deviceID">The device ID.</param>
		public ViTiDaqController(int deviceID)
			: base(deviceID, GalsarenDaq.FunctionType.Ai)
		{
			// Child controllers are created only if the base constructor left no error, so every
			// later method assumes both exist whenever ErrorCode started at zero.
			if(ErrorCode == 0)
			{
				m_viDaqController = new ViDaqController(deviceID);
				m_tiDaqController = new TiDaqController(deviceID);
				// List order sets the order UpdateStatus polls children in: voltage first, then
				// temperature.
				m_controllerList.Add(m_viDaqController);
				m_controllerList.Add(m_tiDaqController);
			}
		}

		#endregion
		#region Overridden MccDaqController Methods
		/// <summary>
		/// This function adds an analog input channel.
		/// </summary>
		/// <param name="channelInfo">The channel to add to the task.</param>
		public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
		{
			// DataIndex is the position in the caller's combined scan array, counted across both
			// children. With two voltage and one temperature channel already added, the next
			// channel gets index 3.
			int currentChanCount = m_viDaqController.ChannelInfoList.Count + m_tiDaqController.ChannelInfoList.Count;

			if(channelInfo.Type == GalsarenDaq.ResourceType.AiChannel)
			{
				m_viDaqController.AddChannel(channelInfo);
				this.channelInfoList.Add(channelInfo);
				// This overwrites the per-child index set by the child, so child reads write
				// straight into the combined array. It runs even if the child rejected the
				// channel, and the channel stays in this list.
				channelInfo.DataIndex = currentChanCount;
				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
					return;
				}
			}
			else if (channelInfo.Type == GalsarenDaq.ResourceType.TiChannel)
			{
				m_tiDaqController.AddChannel(channelInfo);			// makes sure none of channels are already added
				this.channelInfoList.Add(channelInfo);
				channelInfo.DataIndex = currentChanCount;
				if(m_tiDaqController.ErrorCode != 0)
				{
					this.Status = m_tiDaqController.Status;
					this.ErrorCode = m_tiDaqController.ErrorCode;
					return;
				}
			}
			else
			{
				// Channels of any other type are refused without reaching either child.
				this.ErrorCode = 3007;
				Status = GalsarenDaq.Status.Error;
			}
		}

		/// <summary>
		/// This function clears the channel list for all the tasks.
		/// </summary>
		public override void  ClearChannelList()
		{
			// Only the lists are emptied here; ClearChannels below also resets the children
			// through their own ClearChannels.
			ChannelInfoList.Clear();
			m_tiDaqController.ChannelInfoList.Clear();
			m_viDaqController.ChannelInfoList.Clear();
		}

		/// <summary>
		/// This function rereferences the ScanRate limits for the respective tasks.
		/// </summary>
		/// <param name="mode">The mode for the ScanRate limits refresh. (DaqScanState.kConfigMode, DaqScanState.kRunMode)</param>
		/// <param name="samples">The number of samples for which to calculate the minimum ScanRate.</param>
		public override void RefreshScanRateLimits(int mode, int samples)
		{
			// A child with no channels is skipped in every method, so a task holding only one
			// channel type never touches the other child.
			if(m_viDaqController.ChannelInfoList.Count > 0)
				m_viDaqController.RefreshScanRateLimits(mode, samples);

			if(m_tiDaqController.ChannelInfoList.Count > 0)
				m_tiDaqController.RefreshScanRateLimits(mode, samples);
		}

		/// <summary>
		/// This function processes all of the analog input channels added to the Daq task.
		/// </summary>
		public override void ProcessChannels()
		{
			// A voltage error returns before temperature channels are processed and before the
			// rate limits below are set.
			if(m_viDaqController.ChannelInfoList.Count > 0)
			{
				m_viDaqController.ProcessChannels();
				aiChannelCount= m_viDaqController.ChannelInfoList.Count;
				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
					return;
				}
			}

			if(m_tiDaqController.ChannelInfoList.Count > 0)
			{
				m_tiDaqController.ProcessChannels();
				tiChannelCount = m_tiDaqController.ChannelInfoList.Count;
				// The temperature child's status and error are copied even when zero, replacing
				// any earlier value.
				this.Status = m_tiDaqController.Status;
				this.ErrorCode = m_tiDaqController.ErrorCode;
			}

			// Both children are paced in software, so the combined rate range is fixed at 1 to 100
			// scans per second whatever the children reported.
			maxHWPacedRate = 100.0f;				// this must match value set in MccDaqController.ProcessChannels()
			functionInfo.maxSWPacedRate = 100.0f;	// this must match value set in MccDaqController.ProcessChannels()
			minHWPacedRate = 1.0f;					// this must match value set in MccDaqController.ProcessChannels()
			functionInfo.minSWPacedRate = 1.0f;		// this must match value set in MccDaqController.ProcessChannels()
			maxScanRate = 100.0f;
			minScanRate = 1.0f;
		}

		/// <summary>
		/// This function starts the voltage and temperature tasks.
		/// </summary>
		/// <param name="scanRate">A reference to where the actual scan rate will be stored.</param>
		/// <param name="numberOfScans">The number of scans. If numberOfScans is zero, a continuous task will be done.</param>
		public override void Start(ref float scanRate, int numberOfScans)
		{
			// Pacing mode is pushed to both children before starting, because they each pick a
			// buffered or non-buffered loop from it.
			this.m_viDaqController.SoftwarePacingMode = this.m_softwarePacingMode;
			this.m_tiDaqController.SoftwarePacingMode = this.m_softwarePacingMode;

			if(m_viDaqController.ChannelInfoList.Count > 0)
			{
				// scanRate is passed by reference, so the temperature child starts with the rate
				// the voltage child returned, not the one the caller asked for.
				m_viDaqController.Start(ref scanRate, numberOfScans);
				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
					// If the voltage task fails to start, the temperature task is never started.
					return;
				}
			}

			if(m_tiDaqController.ChannelInfoList.Count > 0)
			{
				m_tiDaqController.Start(ref scanRate, numberOfScans);
				this.Status = m_tiDaqController.Status;
				this.ErrorCode = m_tiDaqController.ErrorCode;
			}
		}

		/// <summary>
		/// This function stops the voltage and temperature tasks.
		/// </summary>
		public override void  Stop()
		{
			// Both children are stopped even if the first reports an error; the first error found
			// is the one kept.
			if(m_viDaqController.ChannelInfoList.Count > 0)
			{
				m_viDaqController.Stop();
				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
				}
			}

			if(m_tiDaqController.ChannelInfoList.Count > 0)
			{
				m_tiDaqController.Stop();
				// A temperature stop error is recorded only when no earlier error is already held.
				if(this.ErrorCode == 0)
				{
					this.Status = m_tiDaqController.Status;
					this.ErrorCode = m_tiDaqController.ErrorCode;
				}
			}
		}

		/// <summary>
		/// This function updates the status of a task.
		/// </summary>
		public override void  UpdateStatus()
		{
			GalsarenDaq.Status status = GalsarenDaq.Status.Running;
			bool error = false;
			bool something_is_idle = false;
			MccDaqController task = null;

			// ScanCount starts at Int32.MaxValue so the loop can take the smallest child count,
			// which is the number of scans complete on every channel.
			this.ScanCount = Int32.MaxValue;

			for(int chanTypeIndex = 0; chanTypeIndex < m_controllerList.Count; chanTypeIndex++)
			{
				task = (MccDaqController)m_controllerList[chanTypeIndex];

				if(task.ChannelInfoList.Count > 0)
				{
					task.UpdateStatus();
					if(task.Status == GalsarenDaq.Status.Error)
					{
						// Code 145 is recorded only when no error is held yet, so it never hides
						// another error already kept.
						if(task.ErrorCode != 145 || this.ErrorCode == 0)
						{// perserve errors for reading any of the channels
							this.ErrorCode = task.ErrorCode;
							error = true;
						}
					}

					if(task.Status == GalsarenDaq.Status.Idle)
						something_is_idle = true;

					if(this.ScanCount > task.ScanCount)
						this.ScanCount = task.ScanCount;

					// The latest child start time becomes the combined start time.
					if(this.scanStartTime < task.ScanStartTime)
						scanStartTime = task.ScanStartTime;

					if(!task.Started)
						this.started = false;
				}
			}

			// Error takes precedence over Idle, and Running is reported only when every active
			// child is running.
			if(error)
				status = GalsarenDaq.Status.Error;
			else if(something_is_idle)
				status = GalsarenDaq.Status.Idle;

			Status = status;

			// Overrun risk follows the fuller of the two child buffers.
			this.m_percentBufferFull = Math.Max(m_viDaqController.PercentBufferFull, m_tiDaqController.PercentBufferFull);
		}

		/// <summary>
		/// This function retrieves a single scan of acquired data from the data buffer.
		/// </summary>
		/// <param name="scanData">A reference to an array to store the data.</param>
		/// <param name="bufferOverrun">A reference to where the overrun status will be stored.</param>
		public override void GetNextScanData(float[] scanData, ref bool bufferOverrun)
		{
			// One flag is shared by both reads; the overrun result is true if either child reports
			// an overrun.
			bool tempBufferOverrun = false;

			if(m_viDaqController.ChannelInfoList.Count > 0)
			{
				// Each child writes only the DataIndex slots of its own channels, so both fill the
				// same caller array without clashing.
				m_viDaqController.GetNextScanData(scanData, ref tempBufferOverrun);
				if(tempBufferOverrun)
					bufferOverrun = true;

				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
				}
			}

			if(m_tiDaqController.ChannelInfoList.Count > 0)
			{
				m_tiDaqController.GetNextScanData(scanData, ref tempBufferOverrun);

				if(bufferOverrun == false)
					bufferOverrun = tempBufferOverrun;

				if(m_tiDaqController.ErrorCode != 0)
				{
					this.Status = m_tiDaqController.Status;
					this.ErrorCode = m_tiDaqController.ErrorCode;
				}
			}
		}

		/// <summary>
		/// This function retrieves a block of one or more scans of acquired data scanData.
		/// </summary>
		/// <param name="scanData">A reference to an array to store the data.</param>
		/// <param name="numberOfScans">Number of scans to transfer from the data buffer.</param>
		/// <param name="bufferOverrun">A reference to where the overrun status will be stored.</param>
		public override void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
		{
			bool tempBufferOverrun = false;

			if(m_viDaqController.ChannelInfoList.Count > 0)
			{
				m_viDaqController.GetNextScanBlock(scanData, numberOfScans, ref tempBufferOverrun);
				if(tempBufferOverrun)
					bufferOverrun = true;

				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
				}
			}

			// Unlike GetNextScanData, temperature data is not read once an error is held, which
			// includes an error left from an earlier call.
			if(m_tiDaqController.ChannelInfoList.Count > 0 && this.ErrorCode == 0)
			{
				m_tiDaqController.GetNextScanBlock(scanData, numberOfScans, ref tempBufferOverrun);

				if(bufferOverrun == false)
					bufferOverrun = tempBufferOverrun;

				if(m_tiDaqController.ErrorCode != 0)
				{
					this.Status = m_tiDaqController.Status;
					this.ErrorCode = m_tiDaqController.ErrorCode;
				}
			}
		}

		/// <summary>
		/// This function reads the current value of all analog input channels.
		/// </summary>
		/// <param name="scanData">A reference to an array to hold the data.</param>
		/// <param name="timeOutValue">The time out value.</param>
		/// <param name="timedOut">Set to true if the read timed out.</param>
		public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
		{
			// The result is a timeout if either child's read timed out.
			timedOut = false;
			bool tempTimedOut;

			if(m_viDaqController.ChannelInfoList.Count > 0)
			{
				m_viDaqController.SingleIO(scanData, timeOutValue, out tempTimedOut);
				if(tempTimedOut)
					timedOut = true;

				if(m_viDaqController.ErrorCode != 0)
				{
					this.Status = m_viDaqController.Status;
					this.ErrorCode = m_viDaqController.ErrorCode;
				}
			}

			if(m_tiDaqController.ChannelInfoList.Count > 0)
			{
				m_tiDaqController.SingleIO(scanData, timeOutValue, out tempTimedOut);
				if(timedOut == false)
					timedOut = tempTimedOut;

				if(m_tiDaqController.ErrorCode != 0)
				{
					this.Status = m_tiDaqController.Status;
					this.ErrorCode = m_tiDaqController.ErrorCode;
				}
			}
		}

		/// <summary>
		/// This function clears the channel list of the respective tasks.
		/// </summary>
		public override void  ClearChannels()
		{
			m_viDaqController.ClearChannels();
			m_tiDaqController.ClearChannels();
			ChannelInfoList.Clear();
		}

		public override int GetFirstTcTypeEnumValue()
		{
			// The first thermocouple type value comes from the temperature child's function info.
			return this.m_tiDaqController.FunctionInfo.firstTcEnumValue;
		}
		#endregion
	}
	#endregion
}
