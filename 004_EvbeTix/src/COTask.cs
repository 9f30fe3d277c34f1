/*
 * Implements a counter-output task that drives pulse trains on counter channels through a shared
 * task controller and reports each outcome as an integer error code. CreateChannels has to run
 * first: its first call creates the controller, and the timing, trigger, start and write methods
 * then work through that controller. SetTiming and SetTimingImplicit check the pulse settings,
 * Start starts the controller once, and the Write methods store per-channel pulse values and can
 * start the task themselves. The methods share state through m_errorInfo, m_taskController,
 * m_started and m_channel. Most methods clear the error code on entry and return whatever value it
 * holds when they finish.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvbeTix
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class COTask : IOTask
    {
        /// <summary>
        /// Marks the task as counter output and sets continuous sampling with implicit timing,
        /// which are the only settings that SetTimingImplicit and Start accept.
        /// </summary>
        public COTask()
        {
            m_taskType = IOTaskType.CounterOutput;
            SetDefaultValues();
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the object. It disposes the controller only if
        /// CreateChannels created one.
        /// </summary>
        ~COTask()
        {
            if (m_taskController != null)
            {
                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        protected void SetDefaultValues()
        {
            m_sampleMode = SampleMode.ContinuousSamples;
            m_timingType = TimingType.Implicit;
        }

        public virtual int CreateChannels(string DevChanStr,
            RateGenerationType RateGenerationType)
        {
            m_errorInfo.ErrorCode = 0;

            int deviceNum;
            // Gets the device number from the channel string. A parse failure returns at once,
            // before any controller is created.
            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out deviceNum);

            if (m_errorInfo.ErrorCode != 0)
                return m_errorInfo.ErrorCode;

            // If there is no controller, open device and initialize the controller
            if (m_taskController == null)
            {
                // On the first call the controller is created and fixed to this rate generation
                // type with a 32-bit virtual counter. Later calls reuse it.
                m_errorInfo.ErrorCode = CreateIOController(deviceNum, IOTaskType.CounterOutput);

                if (m_errorInfo.ErrorCode != 0)
                    return m_errorInfo.ErrorCode;

                m_taskController.RateGenerationType = RateGenerationType;
                m_taskController.VirtualCounterSize = VirtualCounterSize.ThirtyTwoBits;
            }
            else
            {
                // A later call with a different rate generation type sets 10068 but does not
                // return yet. The checks below can replace that code, and the combined result is
                // returned at the next early exit.
                if (m_taskController.RateGenerationType != RateGenerationType)
                    m_errorInfo.ErrorCode = 10068;
            }

            if((m_taskController != null) && (! IsDeviceSupported(m_taskController.DeviceType)) )
            {
                m_errorInfo.ErrorCode = 10142;
            }

            // Adding channels after a successful Start is refused. When several of these checks
            // fail, the last one decides the code that is returned.
            if (m_started)
                m_errorInfo.ErrorCode = 10014;

            if (m_errorInfo.ErrorCode != 0)
                return m_errorInfo.ErrorCode;

            List<string> channels = new List<string>();
            List<string> names = new List<string>();
            // Splits the device and channel string into individual channel entries. Only the
            // channels list is read below.
            m_errorInfo.ErrorCode = ExpandChannels(
                DevChanStr, ref names, ref channels);

            if (m_errorInfo.ErrorCode == 0)
                foreach (string channel in channels)
                {
                    // Each channel is registered with Channel set to -1 and identified by name,
                    // with the shared controller and the task's rate generation type attached.
                    // AddChannel reports its result through the controller's ErrorCode.
                    GalsarenDaq.ChannelInfo ci = new GalsarenDaq.ChannelInfo();

                    ci.Type = GalsarenDaq.ResourceType.CoChannel;
                    ci.DeviceID = deviceNum;
                    ci.Channel = -1;
                    ci.Name = channel;
                    ci.ControllerRef = m_taskController;
                    ci.ExtendedCoInfo.RateGenerationType = RateGenerationType;

                    m_taskController.AddChannel(ci);

                    // Two controller errors map to fixed task codes and record the offending
                    // channel name in StrErr[0]. Every other controller error goes through the
                    // general translation.
                    switch (m_taskController.ErrorCode)
                    {
                        case EvbeTix.ErrorInfo.EvbeTixErrorCode.CounterChannelsExceedMaximum:
                            m_errorInfo.ErrorCode = 10002;
                            m_errorInfo.ExtErrInfo.StrErr[0] = channel;
                            break;
                        case EvbeTix.ErrorInfo.EvbeTixErrorCode.S_deActiveChanUnAvail:
                            m_errorInfo.ErrorCode = 10025;
                            m_errorInfo.ExtErrInfo.StrErr[0] = channel;
                            break;
                        default:
                            m_errorInfo.ErrorCode =
                                TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                    }

                    // The loop stops at the first channel the controller rejects, so channels
                    // later in the string are not attempted.
                    if (m_taskController.ErrorCode != EvbeTix.ErrorInfo.EvbeTixErrorCode.NoError)
                        break;
                }

            // Channels are processed, and the whole channel string is stored as active, only when
            // every channel was added without error.
            if (m_errorInfo.ErrorCode == 0)
            {
                m_taskController.ProcessChannels();
                m_channel.ActiveChannels = DevChanStr;
            }

            return m_errorInfo.ErrorCode;
        }

        public override int SetTiming(SampleMode SampMode, int SampPerChan,
            double SampClkRate, ClockSource SampClkSrc)
        {
            m_errorInfo.ErrorCode = 0;

            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            if (ErrorInfo.ErrorCode == 0)
            {
                // For an external clock, the extClock flag of the first CoChannel resource decides
                // whether one is usable. If no CoChannel resource is listed, the flag stays false
                // and the call returns 10146.
                if (SampClkSrc == ClockSource.ExternalClock)
                {
                    bool extClock = false;
                    GalsarenDaq.ResourceInfo[] devices = GalsarenDaq.GetResourceInfos();

                    for (int i = 0; i < devices.Length; i++)
                    {
                        if (devices[i].type == GalsarenDaq.ResourceType.CoChannel)
                        {
                            extClock = devices[i].extClock;
                            break;
                        }
                    }

                    if (extClock)
                    {
                        m_channel.CO.Pulse.CounterClockSource =
                            CounterClockSource.ExternalClock;

                        // SampClkRate is stored only for an external clock. With the on-board
                        // clock it is used only by the validation below.
                        m_channel.CO.Pulse.ExternalClockRate = SampClkRate;
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10146;
                        return m_errorInfo.ErrorCode;
                    }
                }
                else
                    m_channel.CO.Pulse.CounterClockSource =
                        CounterClockSource.OnBoardClock;
            }

            // Make sure the clock rate validates to prevent from starting the
            // scan with trash parameters inside the controller.
            if (Controller.RateGenerationType == RateGenerationType.Frequency)
            {
                // Checks the frequency already stored on the channel against the clock source and
                // rate. On failure it sets 10050 and does not return early. StrErr[1] holds a
                // marked-up message giving the requested frequency and the controller's minimum
                // and maximum scan rate.
                if (!m_taskController.ValidateRateGenerationFrequency(
                    m_channel.CO.Pulse.Frequency.Frequency, SampClkSrc,
                    SampClkRate))
                {
                    ErrorInfo.ErrorCode = 10050;
                    ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Frequency.Frequency";
                    ErrorInfo.ExtErrInfo.StrErr[1] =
                        "\n\n<B>You Have Requested: </B>" +
                        m_channel.CO.Pulse.Frequency.Frequency.ToString() + " Hz" +
                        "\n<B>Valid Values Begin with: </B>" +
                        Controller.MinScanRate.ToString() + " Hz" +
                        "\n<B>Valid Values End with: </B>" +
                        Controller.MaxScanRate.ToString() + " Hz";
                }
            }
            else if (Controller.RateGenerationType == RateGenerationType.Time)
            {
                // In time mode the low time is checked first, and the high time is checked only if
                // the low time passes, so StrErr[0] names only the first failing property. Rate
                // generation types other than Frequency and Time skip this validation.
                if (!m_taskController.ValidateRateGenerationLowTime(
                    m_channel.CO.Pulse.Time.LowTime, SampClkSrc,
                    SampClkRate))
                {
                    ErrorInfo.ErrorCode = 10050;
                    ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Time.LowTime";
                }
                else
                    if (!m_taskController.ValidateRateGenerationHighTime(
                        m_channel.CO.Pulse.Time.HighTime, SampClkSrc,
                        SampClkRate))
                    {
                        ErrorInfo.ErrorCode = 10050;
                        ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Time.HighTime";
                    }
            }

            return ErrorInfo.ErrorCode;
        }

        public override int SetTimingWfm(SampleMode SampMode, int SampPerChan,
            double Interval)
        {
            // Rejects waveform timing with 10069 whatever arguments are passed.
            return m_errorInfo.ErrorCode = 10069;
        }


        /// <summary>
        /// Requires the controller from CreateChannels and accepts only continuous sampling with
        /// SampPerChan of zero or more, stored with no clock source.
        /// </summary>
        public override int SetTimingImplicit(SampleMode SampMode, int SampPerChan)
        {
            m_errorInfo.ErrorCode = 0;

            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // Each check below overwrites the previous one, so when several fail only the last
            // code (10076 before 10069 before 10026) is returned.
            if (SampPerChan < 0)
                m_errorInfo.ErrorCode = 10026;

            // The argument true is passed to the controller's own timing check. For example,
            // SampPerChan = -1 with a finite sample mode sets 10026 and then 10076, and 10076 is
            // returned.
            if (!m_taskController.ValidateTimingInfo(true))
                m_errorInfo.ErrorCode = 10069;

            if (SampMode != SampleMode.ContinuousSamples)
                m_errorInfo.ErrorCode = 10076;

            // The stored timing changes only when every check passed, so a failed call leaves the
            // earlier settings in place.
            if (m_errorInfo.ErrorCode == 0)
            {
                m_sampleMode = SampMode;
                m_samplePerChannel = SampPerChan;
                m_timingType = TimingType.Implicit;
                m_clkSrc = ClockSource.NoClock;
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Precondition: CreateChannels has created the controller, since it is used here directly.
        /// Only device types 317 and 318 accept a trigger; any other type returns 10047.
        /// </summary>
        public override int SetBasicTriggerDigitalEdge(TriggerEdge edge,
            int pretriggerCount)
        {
            m_errorInfo.ErrorCode = 0;

            // Clearing the controller's error first means the translated code below reflects only
            // the trigger property writes that follow.
            m_taskController.ResetErrorCode();

            if (m_taskController.DeviceType == 317 ||
                m_taskController.DeviceType == 318)
            {
                m_taskController.TriggerMode = TriggerMode.Basic;
                m_taskController.BasicTrigger.Type = BasicTriggerType.DigitalEdge;
                m_taskController.BasicTrigger.Edge = edge;
                m_taskController.BasicTrigger.PretriggerCount = pretriggerCount;

                m_errorInfo.ErrorCode =
                    TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
                m_errorInfo.ErrorCode = 10047;

            return m_errorInfo.ErrorCode;
        }

        public override int SetBasicTriggerDigitalLevel(DigitalLevel level,
            int pretriggerCount)
        {
            m_errorInfo.ErrorCode = 0;

            // Precondition: the controller exists. The steps are the same as for the digital edge
            // trigger, but a level is set in place of an edge.
            m_taskController.ResetErrorCode();

            if (m_taskController.DeviceType == 317 ||
                m_taskController.DeviceType == 318)
            {
                m_taskController.TriggerMode = TriggerMode.Basic;
                m_taskController.BasicTrigger.Type = BasicTriggerType.DigitalLevel;
                m_taskController.BasicTrigger.DigitalLevel = level;
                m_taskController.BasicTrigger.PretriggerCount = pretriggerCount;

                m_errorInfo.ErrorCode =
                    TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
                m_errorInfo.ErrorCode = 10047;

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Starts the controller once. A second call returns 10014 without touching the controller.
        /// </summary>
        public override int Start()
        {
            m_errorInfo.ErrorCode = 0;

            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // m_sampleMode is continuous by default and SetTimingImplicit stores no other mode, so
            // this check fails only if that field is changed elsewhere.
            if (m_sampleMode != SampleMode.ContinuousSamples)
            {
                m_errorInfo.ErrorCode = 10076;
                return m_errorInfo.ErrorCode;
            }

            if (!m_started)
            {
                m_taskController.Start();

                // Start() then overwrites this with the translation of the same controller code,
                // so the value set here is lost unless TranslateEvbeTixErrorCodes also maps that code.
                if (m_taskController.ErrorCode == 3084)
                    ErrorInfo.ErrorCode = 10144;

                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);

                // The task counts as started only when the translated controller code is 0. After
                // a failed start, a later call tries again.
                if (m_errorInfo.ErrorCode == 0)
                    m_started = true;
            }
            else
                m_errorInfo.ErrorCode = 10014;

            return m_errorInfo.ErrorCode;
        }


        // Output W:1:C(ncs):f(overwrite existing timing)
        [CLSCompliant(false)]
        public int WriteNChan1SampCtrFrequency(double Timeout, bool AutoStart,
            double[,] Data, out uint SamplesPerChannelWritten)
        {
            // Data is indexed as [channel, column]: column 0 is the frequency and column 1 the
            // duty cycle, one row per channel in controller order. For example, {{1000, 0.5},
            // {2000, 0.25}} sets the first channel to 1000 Hz at 0.5 and the second to 2000 Hz at
            // 0.25.
            m_errorInfo.ErrorCode = 0;

            SamplesPerChannelWritten = 0;

            // A null Data array returns 0 and writes nothing.
            if (Data == null)
                return m_errorInfo.ErrorCode;

            int channelCount = Data.GetLength(0);

            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // The row count must equal the number of channels registered in the controller. On a
            // mismatch StrErr holds the expected count and then the count given.
            if (m_taskController.ChannelInfoList.Count != channelCount)
            {
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] =
                    m_taskController.ChannelInfoList.Count.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = channelCount.ToString();

                return m_errorInfo.ErrorCode;
            }

            // Timeout must lie between -1 and MAX_TIMEOUT inclusive, or the call returns 10032.
            if (Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            // Each pulse property write applies to the current active channels. Narrowing them to
            // one channel at a time sends each row to its own channel, and the saved array is
            // restored afterwards.
            string[] tempChArr = Channel.ActiveChannelsArray;
            string[] chArr = new string[1];

            for (int i = 0; i < channelCount; i++)
            {
                chArr[0] = m_taskController.ChannelInfoList[i].Name;
                Channel.ActiveChannelsArray = chArr;
                Channel.CO.Pulse.Frequency.Frequency = Data[i, 0];
                Channel.CO.Pulse.Frequency.DutyCycle = Data[i, 1];
            }

            Channel.ActiveChannelsArray = tempChArr;

            // Property writes report through the controller's error code; on any failure the
            // values stay stored but ProcessScanData and the auto-start are skipped. A value the
            // device rejects is also returned as this method's error.
            if (m_taskController.ErrorCode == EvbeTix.ErrorInfo.EvbeTixErrorCode.NoError)
            {
                m_taskController.ProcessScanData();

                if (m_started == false)
                    if (AutoStart)
                    {
                        int errorCode = Start();

                        if (errorCode != 0)
                        {
                            m_errorInfo.ErrorCode = errorCode;
                            return m_errorInfo.ErrorCode;
                        }

                        // Reports one sample written only when this call itself started the task.
                        // If the task was already running, or AutoStart is false, the values are
                        // processed and the count stays 0.
                        SamplesPerChannelWritten = 1;
                    }
            }

            return m_errorInfo.ErrorCode;
        }



        // Output W:1:C(ncs):f(overwrite existing timing)
        [CLSCompliant(false)]
        public int WriteNChan1SampCtrTime(double Timeout, bool AutoStart,
            double[,] Data, out uint SamplesPerChannelWritten)
        {
            // Column 0 of each row is the high time and column 1 the low time. The rest works the
            // same way as the frequency write.
            m_errorInfo.ErrorCode = 0;

            SamplesPerChannelWritten = 0;

            if (Data == null)
                return m_errorInfo.ErrorCode;

            int channelCount = Data.GetLength(0);

            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            if (m_taskController.ChannelInfoList.Count != channelCount)
            {
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] =
                    m_taskController.ChannelInfoList.Count.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = channelCount.ToString();

                return m_errorInfo.ErrorCode;
            }

            if (Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            // The active channels are narrowed to one channel per row so each high and low time
            // reaches only that channel, and the saved set is then restored.
            string[] tempChArr = Channel.ActiveChannelsArray;
            string[] chArr = new string[1];

            for (int i = 0; i < channelCount; i++)
            {
                chArr[0] = m_taskController.ChannelInfoList[i].Name;
                Channel.ActiveChannelsArray = chArr;
                Channel.CO.Pulse.Time.HighTime = Data[i, 0];
                Channel.CO.Pulse.Time.LowTime = Data[i, 1];
            }

            Channel.ActiveChannelsArray = tempChArr;

            // On a controller error the stored times are not processed and no auto-start happens.
            if (m_taskController.ErrorCode == EvbeTix.ErrorInfo.EvbeTixErrorCode.NoError)
            {
                m_taskController.ProcessScanData();

                if (m_started == false)
                    if (AutoStart)
                    {
                        int errorCode = Start();

                        if (errorCode != 0)
                        {
                            m_errorInfo.ErrorCode = errorCode;
                            return m_errorInfo.ErrorCode;
                        }

                        // Reports one sample written only when this call started the task.
                        SamplesPerChannelWritten = 1;
                    }
            }

            return m_errorInfo.ErrorCode;
        }

        // Output W:1:C(ncs):f(overwrite existing timing)
        [CLSCompliant(false)]
        public int WriteNChan1SampCtrTicks(double Timeout, bool AutoStart,
            UInt32[,] Data, out uint SamplesPerChannelWritten)
        {
            // Column 0 of each row is the high tick count and column 1 the low tick count, both
            // unsigned 32-bit values. The checks and the start logic match the frequency write.
            m_errorInfo.ErrorCode = 0;

            SamplesPerChannelWritten = 0;

            if (Data == null)
                return m_errorInfo.ErrorCode;

            int channelCount = Data.GetLength(0);

            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            if (m_taskController.ChannelInfoList.Count != channelCount)
            {
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] =
                    m_taskController.ChannelInfoList.Count.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = channelCount.ToString();

                return m_errorInfo.ErrorCode;
            }

            if (Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            // The active channels are narrowed to one channel per row so the tick counts reach
            // only that channel, and the saved array is then restored.
            string[] tempChArr = Channel.ActiveChannelsArray;
            string[] chArr = new string[1];

            for (int i = 0; i < channelCount; i++)
            {
                chArr[0] = m_taskController.ChannelInfoList[i].Name;
                Channel.ActiveChannelsArray = chArr;
                Channel.CO.Pulse.Ticks.HighTicks = Data[i, 0];
                Channel.CO.Pulse.Ticks.LowTicks = Data[i, 1];
            }

            Channel.ActiveChannelsArray = tempChArr;

            // On a controller error the stored tick values are not processed and no auto-start
            // happens.
            if (m_taskController.ErrorCode == EvbeTix.ErrorInfo.EvbeTixErrorCode.NoError)
            {
                m_taskController.ProcessScanData();

                if (m_started == false)
                    if (AutoStart)
                    {
                        int errorCode = Start();

                        if (errorCode != 0)
                        {
                            m_errorInfo.ErrorCode = errorCode;
                            return m_errorInfo.ErrorCode;
                        }

                        // Reports one sample written only when this call started the task.
                        SamplesPerChannelWritten = 1;
                    }
            }

            return m_errorInfo.ErrorCode;
        }
    }
}
