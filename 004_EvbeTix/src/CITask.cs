using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvbeTix
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CITask : IOTask
	{
		#region Constructor & Destructor
		public CITask() // constructor.
			: base()
		{
			m_taskType = IOTaskType.CounterInput;
			SetDefaultValues();
		} // end of New method.

		/// <summary>
		/// The finalizer releases the controller if the task is collected without being disposed.
		/// The field is cleared afterwards so the release happens only once.
		/// </summary>
		~CITask() // destructor
		{
			if (m_taskController != null)
			{
				m_taskController.Dispose();
				m_taskController = null;
			} // end of if (m_taskController != null)
		} // end of Finalize (destructor) method.

		#endregion Constructor & Destructor

		#region Class specific member variables

		private bool implicitTimingSupported = false;

        private int fillerChannelGroupNumber = -1; // Used for any filler channels added between 
                                                    // selected channels
        private int channelMask;
        private int[] channelGroupArray;
        private CounterMeasurement[] measurementTypeArray;
        private int[] channelOrderArray;

        private int channelOrder;

		#endregion Class specific member variables
		#region Class specific methods

		protected void SetDefaultValues()
		{
		} // end of SetDefaultValues method.

        public virtual int CreateChannels(
			string DevChanStr,
			CounterMeasurement CounterMeasurement
			)
		{
			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;

			// Select the type of clocking to use for the entire task now. We can't
			// mix implicit and other timing types during the task.

			if (CounterMeasurement == CounterMeasurement.CountEdges)
			{
				implicitTimingSupported = false;
			} // end of if (CounterMeasurement == CounterMeasurement.CountEdges)
			else
			{
				implicitTimingSupported = true;
			} // end of else


            int devNum;
			m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out devNum);

			if (m_errorInfo.ErrorCode != EvbeTix.ErrorInfo.ErrorCode.NoErrors)
			{
				return m_errorInfo.ErrorCode;
			} // end of if (m_errorInfo.ErrorCode != ErrorInfo.ErrorCode.NoErrors)

			// Create controller object if this is the first channel.
			if (m_taskController == null)
			{
				m_errorInfo.ErrorCode = CreateIOController(devNum, IOTaskType.CounterInput);// Uses device type method.
				if (m_errorInfo.ErrorCode != EvbeTix.ErrorInfo.ErrorCode.NoErrors)
				{
					return m_errorInfo.ErrorCode;
				} // end of if (m_errorInfo.ErrorCode != ErrorInfo.ErrorCode.NoErrors)

                // The per-channel arrays are sized and reset only when the controller is first
                // created, so later calls add to the same tables.
                channelGroupArray = new int[m_taskController.FunctionInfo.numberOfChannels];
                measurementTypeArray = new CounterMeasurement[m_taskController.FunctionInfo.numberOfChannels];
                channelOrderArray = new int[m_taskController.FunctionInfo.numberOfChannels];
                InitChannelInfoArrays();
                channelOrder = 0;
			}  // end of if (m_taskController == null)

		    // The unsupported-device and started-task checks can both set the error code. The
		    // started check is tested second, so it wins, and a single return covers both.
		    if (m_taskController != null && IsDeviceSupported(m_taskController.DeviceType) == false)
			{
				m_errorInfo.ErrorCode = 10142;
			} // end of if (!IsDeviceSupported(m_taskController.DeviceType))

            if (m_started)
            {
                m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.TaskIsStarted;
            } // end of if (m_started)

			if (m_errorInfo.ErrorCode != EvbeTix.ErrorInfo.ErrorCode.NoErrors)
			{
				return m_errorInfo.ErrorCode;
			} // end of if (m_errorInfo.ErrorCode != ErrorInfo.ErrorCode.NoErrors)
            
            // For the moment, we create a string array for the added channels, just
            // in case any comparisons need to be made between this method and others
            // (like debugging).
			System.Collections.Generic.List<string> deviceChannelList = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> chanStrList = new System.Collections.Generic.List<string>();

			int groupNumber = m_taskController.GroupCount;
			int measurementGroupNumber = -1;

			m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref chanStrList, ref deviceChannelList);

            // Check that no channel number is less than the first counter number.
		    foreach(string chanStr in deviceChannelList)
			{
				int chanNum = GetChanNum(chanStr);

				if (chanNum < m_taskController.FirstCounterIndex)
				{
					m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterChanNumber;
					// Only the last offending channel's name is kept in the error text. The check
					// runs over every channel in the list.
					m_errorInfo.ExtErrInfo.StrErr[0] = "Ci" + chanNum.ToString(); ;
				}
			} // end of foreach(string chanStr in deviceChannelList)

			if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors)
			{

				if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors)
				{
					foreach(string chanStr in deviceChannelList)
					{
						int channelNum = GetChanNum(chanStr);

						int relativeChannel = channelNum - m_taskController.FirstCounterIndex;

						// The relative index must fall inside the per-device arrays sized from
						// numberOfChannels. Otherwise the array writes below would go out of
						// range.
						if (relativeChannel < 0 ||
							relativeChannel >= m_taskController.FunctionInfo.numberOfChannels)
						{
							m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterChanNumber;
							m_errorInfo.ExtErrInfo.StrErr[0] = "Ci" + channelNum.ToString();;
    						break;
						} // end of if 
                        
                        // The mask bit is the absolute channel number, not the number relative to
                        // the first counter. It accumulates across calls, so channels added
                        // earlier stay selected when the mask is rebuilt below.
                        channelMask |= (1 << channelNum);
                        // For this game, the first channel put into the controller's channel list determines
                        // the timing mode of all of the channels.
                        
                        measurementTypeArray[relativeChannel] = CounterMeasurement;
                        // Records the position in which the caller first added each channel,
                        // counted across all calls. A channel added again keeps its position.
                        // Reads use it to place each channel's samples in the output.
                        if (channelOrderArray[relativeChannel] == -1)
                            channelOrderArray[relativeChannel] = channelOrder++;
					} // End of foreach

					if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors)
					{
                        // We start with the lowest channel and work to the top bit, adding dummy channels
                        // where no channel was selected
                        int channelMaskCopy = channelMask;
                        int channelNum = 0;

                        // Skips the unselected low bits so the walk starts at the lowest selected
                        // channel. No filler channels are created below it.
                        while ((1 & channelMaskCopy) == 0)
                        {
                            channelNum++;
                            channelMaskCopy >>= 1;
                        }

                        // Walks from the lowest selected bit up to the highest set bit, one
                        // channel per bit. Every gap becomes an unselected filler channel. For
                        // example, a mask of 0b1101 gives channel 0 selected, channel 1 as a
                        // filler, and channels 2 and 3 selected. Nothing above the highest set bit
                        // is added.
                        while (channelMaskCopy > 0)
                        {
                            // No matter what happens, either this channel is a selected channel or it is a
                            // filler channel, and the dataIndex value is set at this point.
                            int dataIndex = 0;
                            GalsarenDaq.ChannelInfo prevChannelInfo = PreviouslyAddedChannel(channelNum);
                            GalsarenDaq.ChannelInfo channelInfo = null;

                            if (prevChannelInfo != null)
                            {
                                if (prevChannelInfo.Valid == false)
                                {
                                    // An earlier filler in this slot is taken out and later
                                    // reinserted at the same list index, so the order of the
                                    // controller's channel list is kept. Its DataIndex is copied
                                    // into the replacement below.
                                    dataIndex = m_taskController.ChannelInfoList.IndexOf(prevChannelInfo);
                                    m_taskController.ChannelInfoList.Remove(prevChannelInfo);
                                    channelInfo = prevChannelInfo;
                                }
                            } // end of if (prevChannelInfo != null)
                            else
                            {
                                channelInfo = new GalsarenDaq.ChannelInfo();
                                channelInfo.Type = GalsarenDaq.ResourceType.CiChannel;
                                channelInfo.DeviceID = devNum;
                                channelInfo.Channel = channelNum;
                                channelInfo.Name = "Ci" + channelNum.ToString();
                                channelInfo.ControllerRef = m_taskController;
                            } // end of else

                            if ((channelMaskCopy & 1) != 0) // then use this channel
                            {                                
                                // If we have already set this channel up from calling
                                // this routine twice with the same channel, we just skip the setup.
                                // If this value is valid == true, then channel channelNum was already set up in
                                // a previous AddChannel call.
                                if (prevChannelInfo == null || prevChannelInfo.Valid == false)
                                {
	                                int relChan = channelNum - m_taskController.FirstCounterIndex;

                                    channelInfo.Valid = true;
                                    channelInfo.ExtendedCiInfo.MeasurementType = measurementTypeArray[relChan];

                                    if (prevChannelInfo != null)
                                    {
                                        // Set the same group number as the old channel in the case of
                                        // replacing a channel.
                                        int thisGroupNumber = (measurementGroupNumber !=
                                            -1) ? measurementGroupNumber : groupNumber++;

                                        measurementGroupNumber = thisGroupNumber;

                                        prevChannelInfo.GroupNumber = measurementGroupNumber;

                                        m_taskController.ChannelInfoList.Insert(dataIndex, channelInfo);
                                        channelInfo.DataIndex = prevChannelInfo.DataIndex;
                                    } // end of if (prevChannelInfo != null)
                                    else
                                    {
                                        int thisGroupNumber = (measurementGroupNumber !=
                                            -1) ? measurementGroupNumber : groupNumber++;

                                        measurementGroupNumber = thisGroupNumber;

                                        channelInfo.GroupNumber = measurementGroupNumber;

                                        m_taskController.AddChannel(channelInfo);
                                    } // end of else
                                } // end of if (prevChannelInfo == null || prevChannelInfo.Valid == false)
                            } // end of if ((channelMaskCopy & 1) != 0)
                            // Check if this is the first filler channel and a previous channel added was not a filler channel
                            else if ((channelMaskCopy & 1) == 0)
                            {
                                // This is a "filler" channel. If there was a previous selected channel,
                                // then this channel will be in the same group as the last built channel
                                // (see AddChannelsToController() in Ci.cs) so that this channel will not have
                                // its own scan or pacer interval.
                                // Otherwise it will just be added as an unselected channel.
                                if (fillerChannelGroupNumber == -1)
                                {
                                    // Filler channels get one group number for the lifetime of the
                                    // task, and it is shared by all calls. It is allocated only
                                    // the first time a filler is needed.
                                    fillerChannelGroupNumber = groupNumber++;
                                } // end of if (fillerChannelGroupNumber == -1)

                                channelInfo.GroupNumber = fillerChannelGroupNumber;
                                                                
                                // Fillers are marked invalid and counted as CountEdges, so reads
                                // skip them and measurement-type validation sees them as the
                                // non-level type.
                                channelInfo.Valid = false;
                                channelInfo.ExtendedCiInfo.MeasurementType = CounterMeasurement.CountEdges;

                                if (prevChannelInfo != null && prevChannelInfo.Valid == false)
                                {
                                    m_taskController.ChannelInfoList.Insert(dataIndex, channelInfo);
                                    channelInfo.DataIndex = prevChannelInfo.DataIndex;
                                } // end of if (prevChannelInfo != null && prevChannelInfo.Valid == false)
                                else
                                {
                                    m_taskController.AddChannel(channelInfo);
                                } // end of else
                            } // end of else if ((channelMaskCopy & 1) == 0)

                            // Controller code 3006 is reported as a bad counter channel number and
                            // code 3007 as too many counter channels. Both carry the channel name.
                            // Any other controller code goes through the EvbeTix translation.
                            switch (m_taskController.ErrorCode)
                            {
                                case 3006:
                                {
                                    m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterChanNumber;
                                    m_errorInfo.ExtErrInfo.StrErr[0] = "Ci" + channelNum.ToString();
                                    break;
                                } // end of case
                                case 3007:
                                {
                                    m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterChansExceed;
                                    m_errorInfo.ExtErrInfo.StrErr[0] = "Ci" + channelNum.ToString();
                                    break;
                                } // end of case
                                default:
                                {
                                    // Errors returned by the controller are converted to EvbeTix errors.
                                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                                    break;
                                } // end of default case
                            } // end of switch

                            // The walk stops at the first controller error. Channels added before
                            // that point stay in the list.
                            if (m_taskController.ErrorCode != (int) MccDaq.ErrorInfo.ErrorCode.NoErrors)
                            {
                                break;
                            } // end of if

                            channelNum++;
                            channelMaskCopy >>= 1;
                        } // end of while
                    }
                } // end of if (m_errorInfo.ErrorCode == ErrorInfo.ErrorCode.NoErrors)


                // Runs only after every channel has been added, so the check sees the combined set
                // of measurement types on the controller.
                if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors && !((CiDaqController) m_taskController).ValidateCounterMeasurementTypes())
                {
                    m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.ChannelMeasurementTypeInvalid;
                } // end of if (m_errorInfo.ErrorCode == ErrorInfo.ErrorCode.NoErrors &&
                    // !((CiDaqController) m_taskController).ValidateCounterMeasurementTypes())

                if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors)
				{
					// Channels are processed only when every step has succeeded. ActiveChannels is
					// updated only in that case.
					m_taskController.ProcessChannels();

					m_channel.ActiveChannels = DevChanStr;
				} // end of if (m_errorInfo.ErrorCode == ErrorInfo.ErrorCode.NoErrors)
			} // if (m_errorInfo.ErrorCode == ErrorInfo.ErrorCode.NoErrors)

			return m_errorInfo.ErrorCode;
		} // end of CreateChannel method.

        	// Provides various timing options for generating samples:
		// Selects one of the following from the enum SampleMode.Samples
		// SampleMode.Finite - ACquire a finite number of samples.
		//  SampPerChan is required in this mode.
		//  Data is only returned when complete buffer of SampPerChan points is acquired.
		// SampleMode.Continuous - Run forever
		//  SampPerChan is required in this mode. 
		//  Data is transferred continuously, but only after each iteration of complete
		//  buffer acquisition do you get data.
		// SampleMode.BufferedSamples - use this mode to support buffered (FIFO or BULK) transfers.
		//  Sample clock is required for this scan mode: SampClkSrc.InternalClock or SampClkSrc.ExternalClock
		//
		// SampPerChan - number of samples for each channel
		// SampClkRate - rate of clock in number of samples per second per channel
		// SampClkSrc - choose InternalClock to use the internal Scantrigger timer to generate the clock.
		//				for those devices that have a scantrigger timer, choosing InternalClock will set 
		//				the maximum scan rate.

		//This is used by external timing routine and provides better timing scenario
		public override int SetTiming(SampleMode SampMode, int SampPerChan, double SampClkRate, ClockSource SampClkSrc)
		{
            bool pacerMode = false;

            // NoClock selects pacer mode for the controller's timing validation.
            if (SampClkSrc == ClockSource.NoClock)
            {
                pacerMode = true;
            }

            m_taskController.ResetErrorCode();

            CiDaqController ciTaskController = m_taskController as CiDaqController;

            foreach (GalsarenDaq.ChannelInfo channelInfo in m_taskController.ChannelInfoList)
            {
                // Check for a device feature to do measurements on its own, and if it doesn't
                // have one, throw an error.
                if (((CiDaqController) m_taskController).CanDoInternalHardwareMeasurements == false) // cannot do measurement
                {
                    if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency ||
                        channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Period ||
                        channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth ||
                        channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Timing)
                    {
                        m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.UnsupportedTiming;
                    } // end of if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency ||
                    // channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Period ||
                    // channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth)
                } // end of if (((CiDaqController) m_taskController).CanDoInternalHardwareMeasurements == false)
            } // end of foreach (MccDaq.ChannelInfo channelInfo in m_taskController.ChannelInfoList)

            if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors)
            {
                if (m_taskController.ValidateTimingInfo(pacerMode) == false)
                {
                    m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.InvalidTimingInfo;
                    return m_errorInfo.ErrorCode;
                } // end of if(m_taskController.ValidateTimingInfo(pacerMode) == false)
                else
                {
                    m_errorInfo.ErrorCode = base.SetTiming(SampMode, SampPerChan,
                        SampClkRate, SampClkSrc);
                } // end of else
            } // end of if (m_errorInfo.ErrorCode == ErrorInfo.ErrorCode.NoErrors)

			return m_errorInfo.ErrorCode;
		} // end of SetTiming routine.

        public override int SetTimingImplicit(SampleMode SampMode, int SampPerChan)
		{
			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;

			// Implicit timing is refused for tasks whose channels were created as CountEdges.
			if (implicitTimingSupported == false)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.ImplicitTimingNotSupported;
				return m_errorInfo.ErrorCode;
			} // end of if (implicitTimingSupported == false)

			if (m_taskController == null ||
                m_taskController.ChannelInfoList.Count < 1)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoChannelsPresent;
				return m_errorInfo.ErrorCode;
			} // end of if (m_taskController == null ||
			// m_taskController.ChannelInfoList.Count < 1)

            m_taskController.ResetErrorCode();

			// A negative sample count is recorded as an error, but timing validation still runs.
			// The settings are saved only when both checks pass.
			if (SampPerChan < 0)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NumPerTrigger;
			} // end of if (SampPerChan < 0)

			// Do data clock frequency validation for a timing type
            if (m_taskController.ValidateTimingInfo(true) == false)
            {
            	m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.ImplicitTimingNotSupported;
            } // end of if (m_taskController.ValidateTimingInfo() == false)

			if (m_errorInfo.ErrorCode == EvbeTix.ErrorInfo.ErrorCode.NoErrors) // save the device settings
			{
				m_sampleMode = SampMode;
				m_samplePerChannel = SampPerChan;

				// Implicit timing is stored with NoClock. Read and Start tell it apart from
				// on-demand reads by checking m_timingType.
				m_timingType = TimingType.Implicit;
				m_clkSrc = ClockSource.NoClock;
			} // end of if (m_errorInfo.ErrorCode == ErrorInfo.ErrorCode.NoErrors)

			return m_errorInfo.ErrorCode;
		} // end of SetTimingImplicit method.

		// Starts the running of channel group. Previous calls to AddChannel defines the list of
		// channels, gains, number of samples per channel, sample rate
		// returns 0 if there are no errors, otherwise it returns the error code.
		// with own pacer only cbAOutScan will start this channel
		// with external clock or its own pacer
		public override int Start()
		{
            // Scan counters are configured here only for the NoClock cases, which are implicit
            // timing and on-demand reads. A task with a clock source skips this step.
            if (m_clkSrc == ClockSource.NoClock) // This distinguishes implicit and internal source here
            {
                CiDaqController ciDaqController = m_taskController as CiDaqController;

                if (ciDaqController != null)
                {
                    // Inside this branch m_clkSrc is always NoClock, so only the implicit timing
                    // type decides whether PacerOverride is set.
                    if (m_clkSrc != ClockSource.NoClock || m_timingType == TimingType.Implicit)
                    {
                        if (m_timingType == TimingType.Implicit)
                        {
                            // m_clkSrc is always None in this case
                            m_taskController.PacerOverride = true;
                        } // end of if (m_timingType == TimingType.Implicit)
                        else
                        {
                            m_taskController.PacerOverride = false;
                        } // end of else
                    }

                    ciDaqController.ConfigureScanCounters(false);
                } // end of if (ciDaqController != null)
            } // end of if (m_clkSrc == ClockSource.NoClock)

            // Sorts by channel number for devices that measure in hardware. Reads on those devices
            // look up channelOrderArray by channel number, which relies on this order.
            if (((CiDaqController)m_taskController).CanDoInternalHardwareMeasurements == true)
            {
                // Ensure that the channel list is sorted by channel number instead of data index for finite scans.
                m_taskController.ChannelInfoList.Sort(
                    delegate(GalsarenDaq.ChannelInfo x, GalsarenDaq.ChannelInfo y)
                    {
                        return x.Channel.CompareTo(y.Channel);
                    } // end of anonymous delegate
                    ); // end of call to Sort
            } // end of if (((CiDaqController) m_taskController).CanDoInternalHardwareMeasurements == true)
            return base.Start();
		} // end of Start method.

        /// <summary>
        /// Returns the first entry with a matching channel number, whether valid or filler, or null
        /// when there is none.
        /// </summary>
        private GalsarenDaq.ChannelInfo PreviouslyAddedChannel(int channelNumber)
        {
            foreach (GalsarenDaq.ChannelInfo channelInfo in m_taskController.ChannelInfoList)
            {
                if (channelInfo.Channel == channelNumber)
                {
                    return channelInfo;
                } // end of if
            } // end of foreach

            return null;
        } // end of PreviouslyAddedChannel method.


        /// <summary>
        /// -1 marks unused entries. CountEdges is the default type for channels never selected.
        /// </summary>
        private void InitChannelInfoArrays()
        {
            for (int relChan = 0; relChan < m_taskController.FunctionInfo.numberOfChannels; relChan++)
            {
                channelGroupArray[relChan] = -1;
                channelOrderArray[relChan] = -1;
                measurementTypeArray[relChan] = CounterMeasurement.CountEdges; // CountEdges is a nonLevel channel measurement type
            } // end of for
        } // end of InitChannelInfoArrays

		public int Read1Chan1SampF64(double Timeout, out double Data) //DataFlow.OutOnly
		{
			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;
			Data = 0.0;
			double[] temporaryData = null;

			m_errorInfo.ErrorCode = Read1ChanNSamp1DF64(1, Timeout, out temporaryData);

			if (temporaryData != null && temporaryData.Length > 0)
			{
				Data = temporaryData[0];
			} // end of if

			return m_errorInfo.ErrorCode;
		} // end of Read1Chan1SampF64 method.


		public virtual int Read1ChanNSamp1DF64(
			int SamplesPerChannel,
			double Timeout,
			out double[] Data)
		{
			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;
			Data = null;

			if (m_taskController == null ||
				m_taskController.ChannelInfoList.Count < 1)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoChannelsPresent;
				return m_errorInfo.ErrorCode;
			} // end of if

			if (m_taskController.ChannelInfoList.Count > 1)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NumberOfChannelsInvalid;
				return m_errorInfo.ErrorCode;
			} // end of if

			m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out Data);

			return m_errorInfo.ErrorCode;
		} // end of Read1ChanNSamp1DF64 method.

		public virtual int ReadNChan1Samp1DF64(
			double Timeout,
			out double[] Data)
		{
			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;
			Data = null;

			m_errorInfo.ErrorCode = ReadNChanNSample(1, Timeout, out Data);

			return m_errorInfo.ErrorCode;
		} // end of ReadNChan1Samp1DF64 method.

		public virtual int ReadNChanNSamp1DF64(
			int SamplesPerChannel,
			double Timeout,
			out double[] Data,
			out int NumberOfChannels,
			out int SamplesPerChannelAcquired)
		{
			NumberOfChannels = 0;
			SamplesPerChannelAcquired = 0;

			m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out Data);

			if (Data != null)
			{
				// The data holds the task's valid channels, from every CreateChannels call and
				// without filler channels.
				NumberOfChannels = m_taskController.ChannelInfoList.FindAll(
					delegate(GalsarenDaq.ChannelInfo channelInfo) { return channelInfo.Valid; }).Count;

				// This is integer division, so a partial sample set is not counted as an acquired
				// sample per channel.
				SamplesPerChannelAcquired = Data.Length / NumberOfChannels;
			} // end of if

			return m_errorInfo.ErrorCode;
		} // end of ReadNChanNSamp1DF64 method.

        [CLSCompliant(false)]
		public virtual int Read1Chan1SampU32(
			double Timeout,
			out UInt32 Data) //DataFlow.OutOnly
		{
			double tempData = 0.0;
			Data = 0;

			m_errorInfo.ErrorCode = Read1Chan1SampF64(Timeout, out tempData);

			// The cast drops any fractional part of the decimal reading.
			Data = (UInt32) tempData;

			return m_errorInfo.ErrorCode;
		} // end of Read1Chan1SampU32 method.

        [CLSCompliant(false)]
		public virtual int Read1ChanNSamp1DU32(
			int SamplesPerChannel,
			double Timeout,
			out UInt32[] Data)
		{
			Data = null;
			double[] temporaryData;

			m_errorInfo.ErrorCode = Read1ChanNSamp1DF64(SamplesPerChannel, Timeout, out temporaryData);

			if (temporaryData != null)
			{
				Data = new UInt32[temporaryData.GetLength(0)];

				for (int i = 0; i < Data.GetLength(0); i++)
				{
					Data[i] = (UInt32) temporaryData[i];
				} // end of for
			} // end of if

			return m_errorInfo.ErrorCode;
		} // end of Read1ChanNSamp1DU32 method.

        [CLSCompliant(false)]
		public virtual int ReadNChan1Samp1DU32(
			double Timeout,
			out UInt32[] Data)
		{
			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;
			Data = null;

			double[] temporaryData = null;

			m_errorInfo.ErrorCode = ReadNChanNSample(1, Timeout, out temporaryData);

			if (temporaryData != null)
			{
				Data = new UInt32[temporaryData.GetUpperBound(0) + 1];

				for (int i = 0; i < temporaryData.Length; i++)
				{
					Data[i] = (UInt32) temporaryData[i];
				} // end of for
			} // end of if

			return m_errorInfo.ErrorCode;
		} // end of ReadNChan1Samp1DU32 method.

        [CLSCompliant(false)]
		public virtual int ReadNChanNSamp1DU32(
			int SamplesPerChannel,
			double Timeout,
			out UInt32[] Data,
			out int NumberOfChannels,
			out int SamplesPerChannelAcquired)
		{
			Data = null;
			NumberOfChannels = 0;
			SamplesPerChannelAcquired = 0;

			double[] temporaryData;

			m_errorInfo.ErrorCode = ReadNChanNSample(SamplesPerChannel, Timeout, out temporaryData);

			if (temporaryData != null)
			{
				Data = new UInt32[temporaryData.Length];

				for (int i = 0; i < temporaryData.Length; i++)
				{
					Data[i] = (UInt32) temporaryData[i];
				} // end of for

				// The data holds only valid channels, so filler channels are not counted.
				NumberOfChannels = m_taskController.ChannelInfoList.FindAll(
					delegate(GalsarenDaq.ChannelInfo channelInfo) { return channelInfo.Valid; }).Count;

				SamplesPerChannelAcquired = Data.Length / NumberOfChannels;
			} // end of if

			return m_errorInfo.ErrorCode;
		} // end of ReadNChanNSamp1DU32 method.

		public virtual int ReadNChanNSample(
			int SamplesPerChannel,
			double Timeout,
			out double[] Data)
		{
			bool readAllAvail = false;
			double[] tempData;
			double[,] tempData2;
			UInt32 availableSamples = 0;

			int numberOfSamplesToRead = 0;
			int samplesReadCounter = 0;

			bool timeout = false;
			// Timeout is in seconds and is kept here in milliseconds, so 2.5 seconds gives 2500.
			double timeoutValue = Timeout * 1000.0;
			int timeLapsed = 0;
			long start_time, end_time;
            bool readFirstSampleTime = false;

			Data = null;

			m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoErrors;

			// A pending controller code 3106 is reported before anything else, together with the
			// minimum measurement time the controller reports.
			if (m_taskController != null && m_taskController.ErrorCode == 3106)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterInternalMeasurement;
				m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.MinimumCounterMeasurementTime.ToString();
				return m_errorInfo.ErrorCode;
			} // end of if (m_taskController.ErrorCode == 3106)

			if (m_taskController == null ||
				m_taskController.ChannelInfoList.Count < 1)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NoChannelsPresent;
				return m_errorInfo.ErrorCode;
			} // end of if (m_taskController == null ||
				// m_taskController.ChannelInfoList.Count < 1)

		    if (SamplesPerChannel >= 0)
			{
				numberOfSamplesToRead = SamplesPerChannel;
			} // end of if (SamplesPerChannel >= 0)
			else if (SamplesPerChannel == -1)
			{
				if (m_clkSrc == ClockSource.NoClock && m_timingType != TimingType.Implicit)
				{
					numberOfSamplesToRead = 1;
				} // end of if (m_clkSrc == ClockSource.NoClock && m_timingType != TimingType.Implicit)
				else
				{
					numberOfSamplesToRead = m_samplePerChannel;
				} // end of else
			} // end of else if (SamplesPerChannel == -1)
            else
  			{
				// Throw invalid parameterError
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.NumberOfSamples;
				return m_errorInfo.ErrorCode;
			} // end of else

        	// Check for a timeout error.
			// You can pass -1.0 if you want the routine to never timeout
            if (Timeout < -1 || Timeout > MAX_TIMEOUT)
			{
				m_errorInfo.ErrorCode = 10032;
				return m_errorInfo.ErrorCode;
			} // end of if (Timeout < -1 || Timeout > MAX_TIMEOUT)

			int rawNumberOfChannels = m_taskController.ChannelInfoList.Count;

			int numberOfActiveChannels = 0;
			foreach(GalsarenDaq.ChannelInfo channelInfo in m_taskController.ChannelInfoList)
			{
				if (channelInfo.Valid)
				{
					numberOfActiveChannels++;
				} // end of if
			} // end of foreach

		    // The output is sized for valid channels only, so filler channels take no space.
		    Data = new double[numberOfActiveChannels * numberOfSamplesToRead];
			tempData = new double[rawNumberOfChannels];

			start_time = DateTime.Now.Ticks;

			// On-demand path: one SingleIO call per sample, with no buffered scan.
			if (m_clkSrc == ClockSource.NoClock && m_timingType != TimingType.Implicit)
			{
				//*****TIMING IF STATEMENT 1*****
				//*******************************

				double calculatedTimeout = timeoutValue;
				for (int j = 0; j < numberOfSamplesToRead; j++)
				{
                    if (readFirstSampleTime == false)
                    {
                        // Only the first sample of a read records m_firstSampleTime.
                        m_taskController.SingleIO(tempData, calculatedTimeout, out timeout, ref m_firstSampleTime);
                        readFirstSampleTime = true;
                    } // end of if (readFirstSampleTime == false)
                    else
                    {
                        m_taskController.SingleIO(tempData, calculatedTimeout, out timeout);
                    } // end of else

					if (m_taskController.ErrorCode != (int) MccDaq.ErrorInfo.ErrorCode.NoErrors)
					{
						if(m_taskController.ErrorCode == 3106)
						{
							m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterInternalMeasurement;
							m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.MinimumCounterMeasurementTime.ToString();
							break;
						} // end of if
						else
						{
							m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
							break;
						} // end of else
					} // end of if (m_taskController.ErrorCode !=
						// (int) MccDaq.ErrorInfo.ErrorCode.NoErrors)

					if (timeout == true)
					{
						// On a timeout the collected data is compacted to the j samples actually
						// read per channel.
						Data = ShiftData(Data, numberOfActiveChannels, j);
						break;
					} // end of if (timeout == true)
					else
					{
						int validChannel = 0;
						for (int i = 0; i < rawNumberOfChannels; i++)
						{						
							// The output is channel-major and skips filler channels: sample j of
							// the k-th valid channel goes to j + k*N. With N=3, valid channel 1
							// sample 2 lands at index 5.
							if (m_taskController.ChannelInfoList[i].Valid)
								Data[j + validChannel++*numberOfSamplesToRead] = tempData[i];
						} // end of for per channel count
					} // end of else

					if (Timeout > 0)
					{
						//Calculate the total sample amount in total number of time in ms
						//between this Read call and the last Read call.
						end_time = DateTime.Now.Ticks;
						// DateTime ticks are 100 ns, so dividing by 10000 gives milliseconds.
						// 25,000,000 ticks is 2500 ms.
						timeLapsed = (int) ((end_time - start_time) / 10000);
						calculatedTimeout = timeoutValue - timeLapsed;

						// A timeout after the final sample is ignored, because the read has
						// already completed.
						if (timeLapsed >= timeoutValue 
							&& j != numberOfSamplesToRead - 1)
						{
							//Indicate time out after this iteration
							timeout = true;
							Data = ShiftData(Data, numberOfActiveChannels, j);
							break;
						} // end of if
					} // end of if (Timeout > 0)
				} // end of for from 0 to numberOfSamplesToRead
			} // end of if (m_clkSrc == ClockSource.NoClock && m_timingType != TimingType.Implicit)
			else //gathering data from saved buffer (in single value case)
			{
				//*****TIMING IF STATEMENT 2*****
				//*******************************

				//Set up auto start when specified
				if (Read.AutoStart)
				{
					// Auto-start runs only when the task is not yet started. If it fails, the
					// error code already set by the auto-start is returned.
					if (m_started == false)
					{
						int errorCode = AutoStart();

						if (errorCode != 0)
						{
							return m_errorInfo.ErrorCode;
						} // end of if (errorCode != 0)
					} // end of if (m_started == false)
				} //end of if (Read.AutoStart)
                else
                {
                    // Without auto-start, a read on a stopped task is allowed only if buffered
                    // samples remain.
                    if (m_started == false && Read.AvailableSamplePerChannel == 0)
                    {
                        return m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.ScanNotStarted;
                    }
                } // end of else
				if (m_sampleMode == SampleMode.FiniteSamples)
				{
					// Finite scans never read past NumberOfScans. Once the read position has
					// reached it, the call reports ScanIsFinished.
					if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
					{
						if (m_taskController.NumberOfScans - m_taskController.CurrentReadPosition < numberOfSamplesToRead)
						{
							numberOfSamplesToRead = m_taskController.NumberOfScans - m_taskController.CurrentReadPosition;
						} // end of if

						Data = new double[numberOfActiveChannels * numberOfSamplesToRead];
					} // end of if (m_taskController.NumberOfScans != m_taskController.CurrentReadPosition)
					else
					{
						m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.ScanIsFinished;
						Data = null;

						return m_errorInfo.ErrorCode;
					} // end of else
				} // end of if (m_sampleMode == SampleMode.Finite)

				int localSamplesToRead = numberOfSamplesToRead;
				if (m_sampleMode == SampleMode.ContinuousSamples &&
					numberOfSamplesToRead > m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count))
				{
					localSamplesToRead = m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count);
				} // end of if (m_sampleMode == SampleMode.ContinuousSamples &&
				// numberOfSamplesToRead > m_taskController.TotalCount / (2 * m_taskController.ChannelInfoList.Count))
				
				tempData2 = new double[m_taskController.ChannelInfoList.Count, localSamplesToRead]; // time for a mess.

				do
				{
					//Get no of data available
					m_taskController.UpdateStatus();

					if (m_taskController.ErrorCode != (int) MccDaq.ErrorInfo.ErrorCode.NoErrors)
					{
						m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
						break;
					}

					availableSamples = Read.AvailableSamplePerChannel;
					// With -1 in continuous mode, or in finite mode with ReadAllAvailableData, the
					// read takes whatever is available now and resizes the output to match.
					if (SamplesPerChannel == -1 &&
						(m_sampleMode == SampleMode.ContinuousSamples ||
						(m_sampleMode == SampleMode.FiniteSamples && Read.ReadAllAvailableData)))
					{
						numberOfSamplesToRead = (int) availableSamples;
						localSamplesToRead = numberOfSamplesToRead;

						if (tempData2.GetLength(1) < localSamplesToRead)
						{
							tempData2 = new double[rawNumberOfChannels, localSamplesToRead];
						} // end of if

						Data = new double[numberOfActiveChannels * numberOfSamplesToRead];
					} // end of if (SamplesPerChannel == -1 && (m_sampleMode == SampleMode.ContinuousSamples ||
						// (m_sampleMode == SampleMode.Finite && Read.ReadAllAvailableData)))
					else if (availableSamples > (numberOfSamplesToRead - samplesReadCounter))
					{
						availableSamples = (UInt32) (numberOfSamplesToRead - samplesReadCounter);
						localSamplesToRead = (int) availableSamples;

						if (tempData2.GetLength(1) < localSamplesToRead)
						{
							tempData2 = new double[rawNumberOfChannels, localSamplesToRead];
						} // end of if
					} // end of else if (availableSamples >
						// (numberOfSamplesToRead - samplesReadCounter))

					if (Timeout == 0 && numberOfSamplesToRead != availableSamples)
					{
						Data = new double[numberOfActiveChannels * availableSamples];
						timeout = true; // used here to indicate timeout error.

					} // end of if (Timeout == 0 && numberOfSamplesToRead != availableSamples)

					// A block is read only when a full local block is ready. Otherwise the loop
					// polls again.
					if (availableSamples >= localSamplesToRead)
					{
						if (readFirstSampleTime == false)
						{
						    m_taskController.GetNextScanBlock(tempData2, localSamplesToRead, ref readAllAvail, 
                                ref m_firstSampleTime);
						    readFirstSampleTime = true;
						} // end of if (readFirstSampleTime == false)
						else
						{
						    m_taskController.GetNextScanBlock(tempData2, localSamplesToRead, ref readAllAvail);
						} // end of else
						
                        if (((CiDaqController) m_taskController).CanDoInternalHardwareMeasurements)
                        {
                            for (int sampleNumber = 0; sampleNumber < localSamplesToRead; sampleNumber++)
                            {
                                for (int channelNumber = 0; channelNumber < rawNumberOfChannels; channelNumber++)
                                {
                                    if (m_taskController.ChannelInfoList[channelNumber].Valid)
                                    {
                                        // Hardware-measuring devices look up the output position
                                        // by channel number relative to the first counter, which
                                        // matches the list sorted in Start.
                                        int newChannelNumber = channelOrderArray[m_taskController.ChannelInfoList[channelNumber].Channel - m_taskController.FirstCounterIndex];
                                        
                                        Data[sampleNumber + samplesReadCounter + newChannelNumber * numberOfSamplesToRead] =
                                    	    tempData2[channelNumber, sampleNumber];
                                    } // end of if
                                } // end of for
                            } // end of for
                        } // end of if (((CiDaqController) m_taskController).CanDoInternalHardwareMeasurements)
                        else
                        {
                            for (int sampleNumber = 0; sampleNumber < localSamplesToRead; sampleNumber++)
                            {
                                for (int channelNumber = 0; channelNumber < rawNumberOfChannels; channelNumber++)
                                {
                                    if (m_taskController.ChannelInfoList[channelNumber].Valid)
                                    {
                                        // Other devices look up the output position by the
                                        // channel's number, as CreateChannels recorded it, and
                                        // read the scan row by DataIndex.
                                        int newChannelNumber = channelOrderArray[m_taskController.ChannelInfoList[channelNumber].Channel - m_taskController.FirstCounterIndex];
                                        
                                        Data[sampleNumber + samplesReadCounter + newChannelNumber * numberOfSamplesToRead] =
                                    	    tempData2[m_taskController.ChannelInfoList[channelNumber].DataIndex, sampleNumber];
                                    } // end of if
                                } // end of for
                            } // end of for
                        } // end of else

						samplesReadCounter += localSamplesToRead;

						if (m_taskController.ErrorCode != (int) MccDaq.ErrorInfo.ErrorCode.NoErrors)
						{
							if(m_taskController.ErrorCode == 3106)
							{
								m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DaqCounterInternalMeasurement;
								m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.MinimumCounterMeasurementTime.ToString();
								break;
							} // end of if
							else
							{
								m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
								break;
							} // end of else
						} // end of if (m_taskController.ErrorCode !=
						// (int) MccDaq.ErrorInfo.ErrorCode.NoErrors)

						if (readAllAvail && !Read.OverWrite)
						{
							m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.DataOverwritten;

							if (samplesReadCounter < numberOfSamplesToRead)
							{
								Data = ShiftData(Data, numberOfActiveChannels, samplesReadCounter);
							} // end of if (samples_read_counter < NumberOfSamplesToRead)

							break;
						} // end of if (read_all_avail && !Read.OverWrite)
					} // end of if (availableSamples >= localSamplesToRead)

					if (Timeout > 0)
					{
						end_time = DateTime.Now.Ticks;
						timeLapsed = (int) ((end_time - start_time) / 10000);

						// The overall timeout is measured from the start of this call, not from
						// each pass.
						if (timeLapsed >= Timeout * 1000)
						{
							timeout = true;

							if (samplesReadCounter < numberOfSamplesToRead)
							{
								Data = ShiftData(Data, numberOfActiveChannels, samplesReadCounter); // clean up any residual extra data that was collected
							} // end of if
						} // end of if (time_lapsed >= Timeout * 1000)
					} // end of if (Timeout > 0)


					// The loop exits once the scan has stopped and nothing is left, so a stopped
					// scan cannot hang the read.
					if (m_taskController.Status != GalsarenDaq.Status.Running && availableSamples == 0)
					{
						Data = ShiftData(Data, numberOfActiveChannels, samplesReadCounter); // clean up any residual extra data that was collected
						break;
					} // end of if (m_taskController.Status != MccDaq.Status.Running &&
						// availableSamples == 0)

					// Pause before looping. Otherwise the loop checks some state variables
					// so fast that on fast computers the status doesn't get updated.
					// If the loop is executing too fast, the scan will never start.
					System.Threading.Thread.Sleep(1);
				} while (samplesReadCounter < numberOfSamplesToRead && !timeout);
			} // end of else

			if (timeout)
			{
				m_errorInfo.ErrorCode = EvbeTix.ErrorInfo.ErrorCode.TimeoutError;
			} // end of if (timeout)

			// A finite task that this read started is stopped once every scan has been read.
			if (m_startedFromRead && m_sampleMode == SampleMode.FiniteSamples && 
				m_taskController.NumberOfScans == m_taskController.CurrentReadPosition)
			{
				// Stop the task if we are done.
				Stop();
			} // end of if

			return m_errorInfo.ErrorCode;
		} // end of ReadNChanNSample method 

		#endregion Class specific methods
	} // end of CITask class.
} // end of EvbeTix namespace.
