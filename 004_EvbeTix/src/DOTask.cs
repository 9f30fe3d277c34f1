/*
 * Writes digital output: CreateChannels registers ports or single lines with a controller bound to
 * one device, giving all resources from one call a shared group number and line grouping. Each
 * Write method checks the caller's array shape against the controller's GroupInfoList and converts
 * the data into one UInt32 per channel per sample with a Convert helper. The data is then either
 * written sample by sample through SingleIO when no clock is set, which needs AutoStart, or queued
 * as a block through SetNextScanData when a clock is set, optionally followed by Start. Every
 * method stores its result in the shared m_errorInfo.ErrorCode and returns it, so CreateChannels
 * must succeed before Start or any Write.
 */
using System;
using System.Collections.Generic;

namespace EvbeTix
{
    /// <summary>
    /// Used to output digital data.
    /// </summary>
    /// <remarks>
    /// Use an instance of this class to write digital output data to the device.
    /// To output data, see the <strong>Write</strong> methods of this class.
    /// </remarks>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class DOTask : IOTask
    {
        /// <summary>
        /// Initializes a new instance of the DOTask class.
        /// </summary>
        public DOTask()
        {
            // Marks the task as digital output for the base class before defaults are applied.
            m_taskType = IOTaskType.DigitalOutput;
            SetDefaultValues();
        }

        /// <summary>
        /// Finalizer only: disposes the controller that CreateChannels may have created, and clears
        /// the reference so it is not disposed twice.
        /// </summary>
        ~DOTask()
        {
            if(m_taskController != null)
            {
                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        /// <summary>
        /// Has no body, so a new task starts with whatever the base class and the constructor set;
        /// the constructor calls it, so defaults added here apply to every instance.
        /// </summary>
        protected void SetDefaultValues()
        {
        }

        /// <summary>
        /// Configures a task using the current resources and a grouping method for those resources.
        /// </summary>
        /// <param name="DevChanStr">
        /// Specifies a list of resources for this task.
        /// </param>
        /// <param name="LineGrouping">
        /// LineGroupingType.OneChannelForAllLines treats all lines of the resources as one group. LineGroupingType.OneChannelForEachLine treats each line as its own channel.
        /// </param>
        /// <returns>
        /// An error code, or 0 on success.
        /// </returns>
        /// <remarks>
        /// The channels cannot be changed once the task has been started.
        /// </remarks>
        public int CreateChannels(string DevChanStr, LineGroupingType LineGrouping)
        {
            // Cleared first so that a code left by an earlier call cannot be returned when every
            // check below passes.
            m_errorInfo.ErrorCode = 0;
            int deviceNumber;
            // GetDevNum takes the device number from DevChanStr; if that fails, the method returns
            // before any controller is created or changed.
            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out deviceNumber);
            if(m_errorInfo.ErrorCode != 0) { return m_errorInfo.ErrorCode; }
            // The controller is created only on the first call; later calls reuse it even if
            // DevChanStr names a different device number.
            if(m_taskController == null)
            {
                m_errorInfo.ErrorCode = CreateIOController(deviceNumber, IOTaskType.DigitalOutput);
            }
            // The checks below each overwrite the code rather than stopping, so if several fail,
            // the started-task check, which comes last, decides the code returned.
            if(m_taskController != null && !IsDeviceSupported(m_taskController.DeviceType))
            {
                m_errorInfo.ErrorCode = 10142;
            }
            if(m_started == true)
            {
                m_errorInfo.ErrorCode = 10014;
            }
            // Any failure from the checks above returns here, before a channel is added.
            if(m_errorInfo.ErrorCode != 0) { return m_errorInfo.ErrorCode; }

            // Filled by ExpandChannels; only channelIds is read in this method.
            List<string> groupIds = new List<string>();
            List<string> channelIds = new List<string>();
            // Read before any channel is added, so every channel added in this call gets the same
            // group number.
            int thisGroupNum = m_taskController.GroupCount;

            // Get channels that make up this group of channels.
            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref groupIds, ref channelIds);

            // Channels are added only when ExpandChannels succeeded; otherwise its code is
            // returned unchanged.
            if(m_errorInfo.ErrorCode == 0)
            {
                foreach(string channelId in channelIds)
                {
                    // A new ChannelInfo is built for each expanded id and handed to the
                    // controller.
                    GalsarenDaq.ChannelInfo info = new GalsarenDaq.ChannelInfo();

                    // An id with exactly one '/' (two parts) becomes a single-line resource; any
                    // other number of parts is treated as a whole port.
                    string[] bits = channelId.Split('/');
                    if(bits.Length == 2)
                    {
                        info.Type = GalsarenDaq.ResourceType.DoChannel;
                    }
                    else
                    {
                        info.Type = GalsarenDaq.ResourceType.DoPort;
                    }

                    // Every channel of the call uses the device number found above, even when the
                    // controller was created for an earlier call.
                    info.DeviceID = deviceNumber;
                    // Must be set to the channel number of this channel within the port.
                    // Some drivers will get the channel number from this parameter, others will use a seperate parameter(see GroupNumber below).
                    info.Channel = -1;
                    info.Mask = 0;          // Default value.
                    info.Valid = true;      // Support for Scanned Devices.
                    info.Scale = 1;         // Not a scanned device.
                    info.Name = channelId;
                    // The grouping is stored per channel; the port converters read it back from
                    // ExtendedDioInfo.BitGrouping to decide how input rows map to channels.
                    info.ExtendedDioInfo.BitGrouping = LineGrouping;
                    info.GroupNumber = thisGroupNum; // Tell the driver what group this port / channel belongs to.
                    // Gives the channel a reference back to the controller that owns it.
                    info.ControllerRef = m_taskController;

                    // AddChannel reports failure only through m_taskController.ErrorCode, which is
                    // read right after it.
                    m_taskController.AddChannel(info);

                    // Translate module errors.
                    switch(m_taskController.ErrorCode)
                    {
                        // These two module errors are mapped here with the channel id in
                        // StrErr[0], so the message can name the channel that failed.
                        case (Int32)(MccDaq.ErrorInfo.ErrorCode.BadPortDirection):
                            m_errorInfo.ErrorCode = 10002;
                            m_errorInfo.ExtErrInfo.StrErr[0] = channelId;
                            break;

                        case (Int32)(MccDaq.ErrorInfo.ErrorCode.BadChannel):
                            m_errorInfo.ErrorCode = 10025;
                            m_errorInfo.ExtErrInfo.StrErr[0] = channelId;
                            break;

                        // Every other controller code, including none, is passed through
                        // TranslateEvbeTixErrorCodes.
                        default:
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                    }
                    // Stops at the first channel the controller rejects; channels added before it
                    // in this loop stay in the controller.
                    if(m_taskController.ErrorCode != 0) { break; }
                }
                // ProcessChannels and ResolveDIOMethod run only when every channel of this call
                // was added without error.
                if(m_errorInfo.ErrorCode == 0)
                {
                    m_taskController.ProcessChannels();
                    m_taskController.ResolveDIOMethod();
                }
            }
            // Returns 0 only when the device, the channel expansion and every AddChannel call all
            // succeeded.
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Waveform timing is not supported for digital output; this method always returns an error code.
        /// </summary>
        /// <param name="SampMode">
        /// Sample mode.
        /// </param>
        /// <param name="SampPerChan">
        /// Number of samples per channel.
        /// </param>
        /// <param name="Interval">
        /// Time interval between samples.
        /// </param>
        /// <returns>
        /// An error code indicating that the digital configuration is static.
        /// </returns>
        public override int SetTimingWfm(SampleMode SampMode, int SampPerChan, double Interval)
        {
            // All three arguments are ignored; the code is stored in m_errorInfo as well as
            // returned, as the other methods do.
            return m_errorInfo.ErrorCode = 10069;
        }

        /// <summary>
        /// Starts the previously prepared outputs. The task must be properly configured before you call this method.
        /// </summary>
        public override int Start()
        {
            // Cleared so a code from an earlier write or configuration call does not reach the
            // caller.
            m_errorInfo.ErrorCode = 0;

            // Must have at least one port added to task.
            if(m_taskController == null)
            {
                // No controller means CreateChannels never got as far as creating one.
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // Word transfer needs a clock and exactly one multi-bit channel grouped as one channel
            // for all lines.
            if(m_timing.DO.WordTransfer)
            {
                if(m_clkSrc == ClockSource.NoClock)
                {
                    // Word transfer with no clock source is rejected before the channel checks.
                    m_errorInfo.ErrorCode = 10043;
                    return m_errorInfo.ErrorCode;
                }
                // Rejects more than one channel, a first channel of one bit, or a first group set
                // to one channel per line; any one of these is enough.
                if(m_taskController.ChannelInfoList.Count > 1 ||                           // Only one channel is allowed.
                    m_taskController.ChannelInfoList[0].ExtendedDioInfo.BitCount == 1 ||
                    m_taskController.GroupInfoList[0].bitGrouping == LineGroupingType.OneChannelForEachLine)
                {
                    m_errorInfo.ErrorCode = 10042;
                    return m_errorInfo.ErrorCode;
                }
            }
            // Start requested task.
            base.Start();

            // base.Start's return value is not kept, so the caller gets whatever
            // m_errorInfo.ErrorCode holds after base.Start has run.
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Writes one sample of line (bit) data for each channel of the task.
        /// </summary>
        /// <param name="Timeout">
        /// The amount of time, in seconds, to wait for the method to write all data.
        /// </param>
        /// <param name="AutoStart">
        /// Specifies whether the task is started when data is written.
        /// Set to true, the task will be started automatically, and false, user must call the Start method.
        /// </param>
        /// <param name="Data">
        /// The 2D array containing the line values to write.
        /// </param>
        /// <param name="SamplesPerChannelWritten">
        /// The number of samples per channel actually written by method.
        /// </param>
        /// <returns>
        /// An error code, or 0 on success.
        /// </returns>
        [System.CLSCompliant(false)]
        public int WriteNChan1SampNLine2DBool(
            double Timeout,
            bool AutoStart,
            bool[,] Data,
            out uint SamplesPerChannelWritten)
        {
            // Cleared so a stale code cannot be returned when every step below succeeds.
            m_errorInfo.ErrorCode = 0;
            UInt32[] samples;
            bool timedOut = false;
            // Elapsed milliseconds since the call began, used only in the unclocked path.
            int resultTimout = 0;

            // Seconds are turned into milliseconds for the controller, for example 2.5 s becomes
            // 2500 ms; -1 becomes -1000 and is passed on as it is.
            double dTminTimeout = Timeout * 1000;

            // Set before the first return, so the out value is 0 on every early error.
            SamplesPerChannelWritten = 0;
            Int64 timeNow, timeThen;

            bool bufferOverwrite = false;
            // Fixed at 1 because this method writes exactly one sample per channel.
            int loopCount = 1;
            int expectedNumGroups = 0;
            int expectedDataLen = 0;
            int actualNumGroups = 0;
            int actualDataLen = 0;

            // Must have at least one port added to task.
            if(m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                // An empty channel list is treated the same as having no controller at all.
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // A null array or one with zero rows or zero columns is rejected before any shape is
            // checked.
            if(Data == null ||
                Data.GetLength(0) == 0 ||
                Data.GetLength(1) == 0)
            {
                m_errorInfo.ErrorCode = 10128;
                return m_errorInfo.ErrorCode;
            }

            // Inspect contents of data array and determine BitGrouping method.
            for(int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                // Rows expected: one per channel in a per-line group and one per all-lines group.
                // Columns expected: the widest all-lines group's bit count, at least 1. For
                // example, an 8-bit all-lines group plus a per-line group of 3 channels needs
                // bool[4, 8].
                expectedDataLen += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ?
                                      m_taskController.GroupInfoList[i].channelRefCount : 1;
                expectedNumGroups = Math.Max(m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines ?
                                               m_taskController.GroupInfoList[i].groupBitCount : 1,
                                       expectedNumGroups);
            }

            // The first dimension holds channel rows and the second holds bit columns.
            actualDataLen = Data.GetLength(0);
            actualNumGroups = Data.GetLength(1);

            if(expectedDataLen != actualDataLen)
            {
                // The expected and actual row counts are put into StrErr so the message can report
                // both.
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] = expectedDataLen.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = actualDataLen.ToString();
                return m_errorInfo.ErrorCode;
            }

            if(expectedNumGroups != actualNumGroups)
            {
                // The column count is checked only after the row count matches.
                m_errorInfo.ErrorCode = 10034;
                m_errorInfo.ExtErrInfo.StrErr[0] = expectedNumGroups.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = actualNumGroups.ToString();
                return m_errorInfo.ErrorCode;
            }

            // Set to true for bit writes; the port writes set it to false, so the flag follows the
            // last write method called.
            m_taskController.UseBitValue = true;

            // Accepted range is -1 to MAX_TIMEOUT; fractions such as -0.5 also pass.
            if(Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            // Start time in ticks of 100 ns; dividing a tick difference by 10000 gives
            // milliseconds.
            DateTime currentTime = DateTime.Now;
            timeThen = currentTime.Ticks;

            // ConvertFromBitArray turns the rows and columns into one value per channel, in
            // ChannelInfoList order.
            samples = ConvertFromBitArray(Data);


            // With a clock, the data is queued for the scan rather than written straight to the
            // port.
            if (m_clkSrc != ClockSource.NoClock)
            {
                // In finite mode, a positive sample count per channel must already be set through
                // the timing configuration.
                if (m_sampleMode == SampleMode.FiniteSamples && m_samplePerChannel < 1)
                {
                    m_errorInfo.ErrorCode = 10061;
                    return m_errorInfo.ErrorCode;
                }
                Int64 batchCount = 0;

                // The bit write always sends one sample per channel, so the flat array is reshaped
                // into one row per channel with a single sample column for the scan call.
                uint[,] samples2D = new uint[samples.GetLength(0), 1];
                // Each channel value goes into column 0 of its own row.
                for (int i = 0; i < samples.GetLength(0); i++)
                    samples2D[i, 0] = samples[i];

                // The timeout is passed in milliseconds; the call reports a timeout, a buffer
                // overwrite and the number of samples queued.
                m_taskController.SetNextScanData(samples2D, dTminTimeout, out timedOut, out bufferOverwrite, out batchCount);

                // The controller's 64-bit batch count is narrowed to the uint out value.
                SamplesPerChannelWritten = (uint)batchCount;

                // An overwritten buffer takes precedence over any code the controller reports.
                if(bufferOverwrite == true)
                {
                    m_errorInfo.ErrorCode = 10058;
                }
                else if (m_taskController.ErrorCode != 0)
                {
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.BufferEmpty)
                {
                    m_errorInfo.ErrorCode = 20005;
                    m_errorInfo.ExtErrInfo.StrErr[0] = Data.GetLength(1).ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                }

                // With AutoStart, Start runs its own checks, and a nonzero result is returned at
                // once; the data is already queued at that point.
                if(AutoStart)
                {
                    if(!m_started)
                    {
                        int result = Start();
                        if(result != 0)
                        {
                            m_errorInfo.ErrorCode = result;
                            return m_errorInfo.ErrorCode;
                        }
                    }
                    else
                    {
                        // Asking to auto-start a task that is already running yields an error,
                        // although the data has already been queued.
                        m_errorInfo.ErrorCode = 10014;
                    }
                }
            }
            else
            {
                // Without a clock, the data is written only when AutoStart is true; otherwise
                // nothing is written and an error is set.
                if(!AutoStart)
                {
                    m_errorInfo.ErrorCode = 10131;
                }
                else
                {
                    // Starts at the full timeout and shrinks by the elapsed time after each write.
                    double remainingTimeout = dTminTimeout;
                    for(int count = 0; count < loopCount; count++)
                    {
                        // SingleIO writes one value for every channel at once.
                        m_taskController.SingleIO(samples, remainingTimeout, out timedOut);
                        // A controller error ends the loop before the sample is counted.
                        if(m_taskController.ErrorCode != 0)
                        {
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                        }
                        // A write that timed out is not counted as written.
                        if(timedOut) { break; }
                        SamplesPerChannelWritten++;

                        // Only positive timeouts are tracked; with 0 or -1 the original value is
                        // passed to every write.
                        if(Timeout > 0)
                        {
                            timeNow = DateTime.Now.Ticks;
                            // Elapsed milliseconds since the call began; for example, 5,000,000
                            // ticks gives 500 ms, leaving 1500 ms of a 2 s timeout.
                            resultTimout = (int)((timeNow - timeThen) / 10000);

                            // The total elapsed time is taken from the original timeout, as the
                            // port writes do.
                            remainingTimeout = (dTminTimeout - resultTimout);

                            // The overrun check is skipped after the last sample, since nothing
                            // remains to write; with loopCount fixed at 1, only SingleIO's own
                            // timeout can end this call as timed out.
                            if(resultTimout >= dTminTimeout && count != loopCount - 1)
                            {
                                timedOut = true;
                                break;
                            }
                        }
                    }
                }
            }
            // A timeout from either path replaces any code set earlier in the call.
            if(timedOut == true)
            {
                m_errorInfo.ErrorCode = 10059;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Writes samples for ports that are at most 8 bits wide.
        /// </summary>
        /// <param name="Timeout">
        /// The amount of time, in seconds, to wait for the method to write all data.
        /// </param>
        /// <param name="AutoStart">
        /// Specifies whether the task is started when data is written.
        /// Set to true, the task will be started automatically, and false, user must call the Start method.
        /// </param>
        /// <param name="Data">
        /// The two-dimensional array containing the data to write.
        /// </param>
        /// <param name="SamplesPerChannelWritten">
        /// The number of samples per channel actually written by method.
        /// </param>
        /// <returns>
        /// An error code, or 0 on success.
        /// </returns>
        [System.CLSCompliant(false)]
        public int WriteNChanNSamp2DU8Port(
            double Timeout,
            bool AutoStart,
            byte[,] Data,
            out UInt32 SamplesPerChannelWritten)
        {
            // Cleared so a stale code does not leak into this call.
            m_errorInfo.ErrorCode = 0;
            SamplesPerChannelWritten = 0;
            UInt32[,] samples;

            bool timedOut = false;
            int timeSpent = 0;
            bool bufferWasOverwritten = false;

            // Converted to milliseconds as in the other writes; -1 stays negative.
            double dTminTimeout = (double)Timeout * 1000;

            // Must have at least one port added to task.
            if(m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                // Without channels there is nothing to map the data rows onto.
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // Only the row count is checked for zero here; zero columns are handled below.
            if(Data == null ||
                Data.GetLength(0) == 0)
            {
                m_errorInfo.ErrorCode = 10128;
                return m_errorInfo.ErrorCode;
            }

            // Each column is one sample for every channel, so the column count is the number of
            // samples to write.
            int loopLimit = Data.GetLength(1);
            Int64 timeNow, timeThen;

            // Port writes pass whole values, so bit mode is switched off.
            m_taskController.UseBitValue = false;

            // Zero columns returns success with nothing written and SamplesPerChannelWritten still
            // 0.
            if(loopLimit == 0) { return m_errorInfo.ErrorCode; }

            // Inspect contents of data array and determine BitGrouping method.
            for(int group = 0; group < m_taskController.GroupInfoList.Count; group++)
            {
                // Any group wider than 8 bits is rejected, because a byte cannot hold its value.
                if(m_taskController.GroupInfoList[group].groupPortWidth > 8)
                {
                    m_errorInfo.ErrorCode = 10064;
                    return m_errorInfo.ErrorCode;
                }
            }

            int expectedDataLen = 0;
            int actualDataLen = Data.GetLength(0);

            // One row per per-line channel and one per all-lines group; for example, a port
            // grouped as one channel plus 3 single lines needs 4 rows.
            for(int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                expectedDataLen += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ?
                                      m_taskController.GroupInfoList[i].channelRefCount : 1;
            }

            if(expectedDataLen != actualDataLen)
            {
                // The expected and actual row counts go into StrErr for the message.
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] = expectedDataLen.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = actualDataLen.ToString();
                return m_errorInfo.ErrorCode;
            }

            // The timeout is checked only after the shape checks have passed.
            if(Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            // Reference time for the elapsed-time checks in the unclocked loop.
            DateTime currentTime = DateTime.Now;
            timeThen = currentTime.Ticks;

            // Convert data array into format recognized by Universal Library module.
            samples = ConvertFromPortU8Array(Data);

            // Without a clock, samples are written one column at a time, and only when AutoStart
            // is true.
            if(m_clkSrc == ClockSource.NoClock)
            {
                if(AutoStart == false)
                {
                    m_errorInfo.ErrorCode = 10131;
                }
                else
                {
                    // Replaced on every pass by GetSample, which allocates a new array for each
                    // column.
                    uint[] data = new uint[samples.GetLength(0)];
                    double remainingTimeout = dTminTimeout;
                    // For example, with Timeout 1 s and 10 columns, if 1000 ms have passed after
                    // the fourth write (count 3), the loop stops with 4 written and a timeout
                    // code.
                    for(int count = 0; count < loopLimit; count++)
                    {
                        // GetSample copies column count, giving one value per channel for this
                        // sample.
                        data = GetSample(samples, count);
                        // The remaining timeout passed to SingleIO shrinks as time passes.
                        m_taskController.SingleIO(data, remainingTimeout, out timedOut);
                        if(m_taskController.ErrorCode != 0)
                        {
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                        }
                        // A timed-out write is not counted, so the out value holds only completed
                        // samples.
                        if(timedOut) { break; }
                        SamplesPerChannelWritten++;
                        // With Timeout 0 or -1, the elapsed time is never checked and every column
                        // is tried.
                        if(Timeout > 0)
                        {
                            timeNow = DateTime.Now.Ticks;
                            timeSpent = (int)((timeNow - timeThen) / 10000);
                            // The time left for the next write is the full timeout minus the time
                            // already spent.
                            remainingTimeout = (dTminTimeout - timeSpent);
                            // The overrun check does not apply after the last column, so a slow
                            // final write still returns success.
                            if(timeSpent >= dTminTimeout && count != loopLimit - 1)
                            {
                                timedOut = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // In finite mode, a positive sample count per channel must already be set.
                if(m_sampleMode == SampleMode.FiniteSamples && m_samplePerChannel < 1)
                {
                    m_errorInfo.ErrorCode = 10061;
                    return m_errorInfo.ErrorCode;
                }

                Int64 batchCount = 0;

                // The whole converted block is queued in one call, and the controller reports how
                // many samples were accepted.
                m_taskController.SetNextScanData(samples, dTminTimeout, out timedOut, out bufferWasOverwritten, out batchCount);
                SamplesPerChannelWritten = (UInt32)batchCount;

                // Here the start comes before the error mapping below, so an overwrite or
                // controller code found below replaces the result of this block.
                if(AutoStart)
                {
                    // Start is only tried when the task is not already running; a failed start
                    // returns its code at once.
                    if(!m_started)
                    {
                        int result = Start();
                        if(result != 0)
                        {
                            m_errorInfo.ErrorCode = result;
                            return m_errorInfo.ErrorCode;
                        }
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10014;
                    }
                }
                // Overwrite first, then any controller code, each replacing the result of the
                // start block above.
                if(bufferWasOverwritten == true)
                {
                    m_errorInfo.ErrorCode = 10058;
                }
                else if(m_taskController.ErrorCode != 0)
                {
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.BufferEmpty)
                {
                    m_errorInfo.ErrorCode = 20005;
                    m_errorInfo.ExtErrInfo.StrErr[0] = Data.GetLength(1).ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                }
            }
            // A timeout set by SingleIO, SetNextScanData or the elapsed-time check always decides
            // the final code.
            if(timedOut == true)
            {
                m_errorInfo.ErrorCode = 10059;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Writes samples for ports that are at most 16 bits wide.
        /// </summary>
        /// <param name="Timeout">
        /// The amount of time, in seconds, to wait for the method to write all data.
        /// </param>
        /// <param name="AutoStart">
        /// Specifies whether the task is started when data is written.
        /// Set to true, the task will be started automatically, and false, user must call the Start method.
        /// </param>
        /// <param name="Data">
        /// The two-dimensional array containing the data to write.
        /// </param>
        /// <param name="SamplesPerChannelWritten">
        /// The number of samples per channel actually written by method.
        /// </param>
        /// <returns>
        /// An error code, or 0 on success.
        /// </returns>
        [System.CLSCompliant(false)]
        public int WriteNChanNSamp2DU16Port(
            double Timeout,
            bool AutoStart,
            UInt16[,] Data,
            out UInt32 SamplesPerChannelWritten)
        {
            // Set before any return, so the out value is 0 on every early error.
            SamplesPerChannelWritten = 0;
            UInt32[,] samples;

            bool timedOut = false;
            bool bufferWasOverwritten = false;
            // Cleared after the out value is set; the order has no effect, since nothing between
            // them reads the code.
            m_errorInfo.ErrorCode = 0;

            // Must have at least one port added to task.
            if(m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // A null array or one with zero rows is rejected; zero columns returns success below.
            if(Data == null ||
                Data.GetLength(0) == 0)
            {
                m_errorInfo.ErrorCode = 10128;
                return m_errorInfo.ErrorCode;
            }

            // The column count is the number of samples per channel to write.
            int loopLimit = Data.GetLength(1);

            Int64 timeNow, timeThen;

            // Seconds to milliseconds, for example 0.25 s becomes 250 ms.
            double dTminTimeout = (double)Timeout * 1000;

            // Whole port values are written, so bit mode is off.
            m_taskController.UseBitValue = false;

            // Nothing to write: returns 0 and leaves SamplesPerChannelWritten at 0.
            if(loopLimit == 0) { return m_errorInfo.ErrorCode; }

            // Inspect contents of data array and determine BitGrouping method.
            for(int group = 0; group < m_taskController.GroupInfoList.Count; group++)
            {
                // Groups up to 16 bits wide are accepted, since each value is a UInt16.
                if(m_taskController.GroupInfoList[group].groupPortWidth > 16)
                {
                    m_errorInfo.ErrorCode = 10065;
                    return m_errorInfo.ErrorCode;
                }
            }

            int expectedDataLen = 0;
            int actualDataLen = Data.GetLength(0);

            // Same row rule as the other port writes: per-line groups need one row per channel,
            // all-lines groups one row each.
            for(int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                expectedDataLen += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ?
                                      m_taskController.GroupInfoList[i].channelRefCount : 1;
            }

            if(expectedDataLen != actualDataLen)
            {
                // Both counts are reported through StrErr.
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] = expectedDataLen.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = actualDataLen.ToString();
                return m_errorInfo.ErrorCode;
            }

            // Checked after the shape so that a shape error is reported first.
            if(Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            DateTime currentTime = DateTime.Now;
            timeThen = currentTime.Ticks;

            // Convert data array into format recognized by Universal Library module.
            samples = ConvertFromPortU16Array(Data);

            // The unclocked path writes column by column through SingleIO and needs AutoStart.
            if(m_clkSrc == ClockSource.NoClock)
            {
                if(AutoStart == false)
                {
                    m_errorInfo.ErrorCode = 10131;
                }
                else
                {
                    uint[] data = new uint[samples.GetLength(0)];
                    double remainingTimeout = dTminTimeout;
                    // Each pass writes one column; SamplesPerChannelWritten counts only writes
                    // that neither failed nor timed out.
                    for(int count = 0; count < loopLimit; count++)
                    {
                        data = GetSample(samples, count);
                        m_taskController.SingleIO(data, remainingTimeout, out timedOut);
                        if(m_taskController.ErrorCode != 0)
                        {
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                        }
                        if(timedOut) { break; }
                        SamplesPerChannelWritten++;
                        if(Timeout > 0)
                        {
                            timeNow = DateTime.Now.Ticks;
                            // Milliseconds spent since the call began, measured from the ticks
                            // saved before conversion.
                            int timeSpent = (int)((timeNow - timeThen) / 10000);
                            remainingTimeout = (dTminTimeout - timeSpent);
                            // The overrun is checked only when more columns remain to be written.
                            if(timeSpent >= dTminTimeout && count != loopLimit - 1)
                            {
                                timedOut = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // In finite mode, the sample count per channel must be at least 1 before data is
                // queued.
                if(m_sampleMode == SampleMode.FiniteSamples && m_samplePerChannel < 1)
                {
                    m_errorInfo.ErrorCode = 10061;
                    return m_errorInfo.ErrorCode;
                }
                Int64 batchCount = 0;

                // The full block of [channel, sample] values is handed to the controller together
                // with the millisecond timeout.
                m_taskController.SetNextScanData(samples, dTminTimeout, out timedOut, out bufferWasOverwritten, out batchCount);
                SamplesPerChannelWritten = (UInt32)batchCount;
                // The start comes before the error mapping, so a code found below replaces the
                // success or 10014 from this block.
                if(AutoStart)
                {
                    if(!m_started)
                    {
                        int result = Start();
                        if(result != 0)
                        {
                            m_errorInfo.ErrorCode = result;
                            return m_errorInfo.ErrorCode;
                        }
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10014;
                    }
                }
                // Checked in order: buffer overwrite, then any nonzero controller code through
                // TranslateEvbeTixErrorCodes.
                if(bufferWasOverwritten == true)
                {
                    m_errorInfo.ErrorCode = 10058;
                }
                else if(m_taskController.ErrorCode != 0)
                {
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.ValueWillOverflow)
                {
                    m_errorInfo.ErrorCode = 10145;
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.BufferEmpty)
                {
                    m_errorInfo.ErrorCode = 20005;
                    m_errorInfo.ExtErrInfo.StrErr[0] = Data.GetLength(1).ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                }
            }
            // A timeout overrides every other result of the call.
            if(timedOut == true)
            {
                m_errorInfo.ErrorCode = 10059;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Writes samples for ports that are at most 32 bits wide.
        /// </summary>
        /// <param name="Timeout">
        /// The amount of time, in seconds, to wait for the method to write all data.
        /// </param>
        /// <param name="AutoStart">
        /// Specifies whether the task is started when data is written.
        /// Set to true, the task will be started automatically, and false, user must call the Start method.
        /// </param>
        /// <param name="Data">
        /// The two-dimensional array containing the data to write.
        /// </param>
        /// <param name="SamplesPerChannelWritten">
        /// The number of samples per channel actually written by method.
        /// </param>
        /// <returns>
        /// An error code, or 0 on success.
        /// </returns>
        [System.CLSCompliant(false)]
        public int WriteNChanNSamp2DU32Port(
            double Timeout,
            bool AutoStart,
            UInt32[,] Data,
            out UInt32 SamplesPerChannelWritten)
        {
            // The out value is set first so every return path leaves it defined.
            SamplesPerChannelWritten = 0;
            UInt32[,] samples;

            bool timedOut = false;
            bool bufferWasOverwritten = false;
            m_errorInfo.ErrorCode = 0;

            // Must have at least one port added to task.
            if(m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // Only a null array or zero rows is an error; zero columns returns success.
            if(Data == null ||
                Data.GetLength(0) == 0)
            {
                m_errorInfo.ErrorCode = 10128;
                return m_errorInfo.ErrorCode;
            }

            // Number of samples per channel, one per column.
            int loopLimit = Data.GetLength(1);

            Int64 timeNow, timeThen;

            // Seconds to milliseconds for the controller's timeout.
            double dTminTimeout = (double)Timeout * 1000;

            // Bit mode off for whole-port values.
            m_taskController.UseBitValue = false;

            // Returns before the width and shape checks when there are no samples.
            if(loopLimit == 0) { return m_errorInfo.ErrorCode; }

            // Inspect contents of data array and determine BitGrouping method.
            for(int group = 0; group < m_taskController.GroupInfoList.Count; group++)
            {
                // A group wider than 32 bits cannot be held in a UInt32 value and is rejected.
                if(m_taskController.GroupInfoList[group].groupPortWidth > 32)
                {
                    m_errorInfo.ErrorCode = 10066;
                    return m_errorInfo.ErrorCode;
                }
            }

            int expectedDataLen = 0;
            int actualDataLen = Data.GetLength(0);

            // Expected rows: channelRefCount for a per-line group, 1 for an all-lines group.
            for(int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                expectedDataLen += m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ?
                                      m_taskController.GroupInfoList[i].channelRefCount : 1;
            }

            if(expectedDataLen != actualDataLen)
            {
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] = expectedDataLen.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = actualDataLen.ToString();
                return m_errorInfo.ErrorCode;
            }

            // The accepted range is -1 through MAX_TIMEOUT.
            if(Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            DateTime currentTime = DateTime.Now;
            timeThen = currentTime.Ticks;

            // Convert data array into format recognized by Universal Library module.
            samples = ConvertFromPortU32Array(Data);

            // Without a clock, each column is written directly, and only when AutoStart is set.
            if(m_clkSrc == ClockSource.NoClock)
            {
                if(AutoStart == false)
                {
                    m_errorInfo.ErrorCode = 10131;
                }
                else
                {
                    uint[] data = new uint[samples.GetLength(0)];
                    double remainingTimeout = dTminTimeout;
                    // Loop bound is the column count; each pass writes all channels once.
                    for(int count = 0; count < loopLimit; count++)
                    {
                        data = GetSample(samples, count);
                        m_taskController.SingleIO(data, remainingTimeout, out timedOut);
                        if(m_taskController.ErrorCode != 0)
                        {
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                        }
                        if(timedOut) { break; }
                        SamplesPerChannelWritten++;
                        if(Timeout > 0)
                        {
                            timeNow = DateTime.Now.Ticks;
                            // Tick difference divided by 10000 gives milliseconds.
                            int timeSpent = (int)((timeNow - timeThen) / 10000);
                            remainingTimeout = (dTminTimeout - timeSpent);
                            // A full timeout reached before the last column ends the loop with a
                            // timeout code.
                            if(timeSpent >= dTminTimeout && count != loopLimit - 1)
                            {
                                timedOut = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // A finite acquisition with no sample count configured is rejected before any data
                // is queued.
                if(m_sampleMode == SampleMode.FiniteSamples && m_samplePerChannel < 1)
                {
                    m_errorInfo.ErrorCode = 10061;
                    return m_errorInfo.ErrorCode;
                }
                Int64 batchCount = 0;

                // The controller's batch count becomes the number of samples per channel written.
                m_taskController.SetNextScanData(samples, dTminTimeout, out timedOut, out bufferWasOverwritten, out batchCount);
                SamplesPerChannelWritten = (UInt32)batchCount;

                // With AutoStart, an idle task is started and a failed start returns at once; a
                // running task gets an error code instead.
                if(AutoStart)
                {
                    if(!m_started)
                    {
                        int result = Start();
                        if(result != 0)
                        {
                            m_errorInfo.ErrorCode = result;
                            return m_errorInfo.ErrorCode;
                        }
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10014;
                    }
                }
                // These codes are checked after the start, so they replace the start block's
                // result.
                if(bufferWasOverwritten == true)
                {
                    m_errorInfo.ErrorCode = 10058;
                }
                else if(m_taskController.ErrorCode != 0)
                {
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.ValueWillOverflow)
                {
                    m_errorInfo.ErrorCode = 10145;
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.BufferEmpty)
                {
                    m_errorInfo.ErrorCode = 20005;
                    m_errorInfo.ExtErrInfo.StrErr[0] = Data.GetLength(1).ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                }
            }
            // A timeout always wins, even over codes set above.
            if(timedOut == true)
            {
                m_errorInfo.ErrorCode = 10059;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Writes the data of a digital waveform list.
        /// </summary>
        /// <param name="Timeout">
        /// The amount of time, in seconds, to wait for the method to write all data.
        /// </param>
        /// <param name="AutoStart">
        /// Specifies whether the task is started when data is written.
        /// Set to true, the task will be started automatically, and false, user must call the Start method.
        /// </param>
        /// <param name="WfmDataList">
        /// The waveform data to write, one entry per channel.
        /// </param>
        /// <param name="SamplesPerChannelWritten">
        /// The number of samples per channel actually written by method.
        /// </param>
        /// <returns>
        /// An error code, or 0 on success.
        /// </returns>
        [System.CLSCompliant(false)]
        public int WriteNChanNSamp1DDigWfm(
            double Timeout,
            bool AutoStart,
            DigWfmDataList WfmDataList,
            out uint SamplesPerChannelWritten)
        {
            // The waveform list is reduced to one byte[,] per entry through GetDataList and passed
            // to the private overload, which holds all the logic.
            m_errorInfo.ErrorCode = WriteNChanNSamp1DDigWfm(Timeout, AutoStart, WfmDataList.GetDataList(), out SamplesPerChannelWritten);
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Each list entry is [samples, bits]; every entry must have the same sample count, and its
        /// bit count must match its group.
        /// </summary>
        private int WriteNChanNSamp1DDigWfm(
            double Timeout,
            bool AutoStart,
            List<byte[,]> DataList,
            out uint SamplesPerChannelWritten)
        {
            // Cleared so a stale code does not reach the caller.
            m_errorInfo.ErrorCode = 0;
            UInt32[,] samples;

            bool timedOut = false;
            int resultTimout = 0;
            Int64 timeNow, timeThen;

            // Seconds to milliseconds, as in the other writes.
            double dTminTimeout = (double)Timeout * 1000;

            // Out value set before any early return.
            SamplesPerChannelWritten = 0;
            bool bufferOverwrite = false;
            int loopCount = 0;
            int expectedDataLen = 0;
            int actualNumGroups = 0;
            int currReps = 0;
            List<int> reps = new List<int>();

            // Must have at least one port added to task.
            if(m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            // Rejects a null or empty list, or a first entry with no sample rows.
            if(DataList == null ||
                DataList.Count == 0 ||
                DataList[0].GetLength(0) == 0)
            {
                m_errorInfo.ErrorCode = 10128;
                return m_errorInfo.ErrorCode;
            }

            // Builds the expected width of each list entry: a per-line group gives channelRefCount
            // entries one bit wide, and an all-lines group gives one entry groupBitCount wide. For
            // example, an 8-bit all-lines group plus a 2-line per-line group gives reps [8, 1, 1].
            for(int i = 0; i < m_taskController.GroupInfoList.Count; i++)
            {
                // Number of list entries this group needs.
                currReps = m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForEachLine ?
                                      m_taskController.GroupInfoList[i].channelRefCount : 1;
                expectedDataLen += currReps;
                for(int j = 0; j < currReps; j++)
                {
                    if(m_taskController.GroupInfoList[i].bitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        reps.Add(m_taskController.GroupInfoList[i].groupBitCount);
                    }
                    else
                    {
                        reps.Add(1);
                    }

                }
            }

            // The list must hold exactly one entry per expected item.
            actualNumGroups = DataList.Count;

            if(expectedDataLen != actualNumGroups)
            {
                // Expected and actual entry counts are reported through StrErr.
                m_errorInfo.ErrorCode = 10054;
                m_errorInfo.ExtErrInfo.StrErr[0] = expectedDataLen.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = actualNumGroups.ToString();
                return m_errorInfo.ErrorCode;
            }

            // The first entry's row count sets the number of samples every entry must match.
            loopCount = DataList[0].GetLength(0);

            // Entries are checked in order; the first width or length mismatch returns.
            for(int i = 0; i < expectedDataLen; i++)
            {
                // Width mismatch: the entry's columns must equal its group's bit count, or 1 for a
                // single line.
                if(reps[i] != DataList[i].GetLength(1))
                {
                    m_errorInfo.ErrorCode = 10034;
                    m_errorInfo.ExtErrInfo.StrErr[0] = reps[i].ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = DataList[i].GetLength(1).ToString();
                    return m_errorInfo.ErrorCode;
                }
                // Every entry must hold the same number of samples as the first.
                if(loopCount != DataList[i].GetLength(0))
                {
                    m_errorInfo.ErrorCode = 20004;
                    return m_errorInfo.ErrorCode;
                }
            }

            // Waveform data is written bit-wise, as in the bool write.
            m_taskController.UseBitValue = true;

            // Timeout is checked after all the shape checks.
            if(Timeout < -1 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }

            DateTime currentTime = DateTime.Now;
            timeThen = currentTime.Ticks;

            // Produces [channel, sample] values, packing the bits of multi-bit channels.
            samples = ConvertFromBitList(DataList);

            // Unclocked: write each sample through SingleIO, but only with AutoStart.
            if(m_clkSrc == ClockSource.NoClock)
            {
                if(AutoStart == false)
                {
                    m_errorInfo.ErrorCode = 10131;
                }
                else
                {
                    double remainingTimeout = dTminTimeout;
                    // One pass per sample row of the waveform entries.
                    for(int count = 0; count < loopCount; count++)
                    {
                        // GetSample gathers this sample's value for each channel from column count
                        // of the converted block.
                        m_taskController.SingleIO(GetSample(samples, count), remainingTimeout, out timedOut);
                        if(m_taskController.ErrorCode != 0)
                        {
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                        }
                        if(timedOut) { break; }
                        SamplesPerChannelWritten++;

                        // Elapsed time is tracked only for positive timeouts.
                        if(Timeout > 0)
                        {
                            timeNow = DateTime.Now.Ticks;
                            resultTimout = (int)((timeNow - timeThen) / 10000);

                            remainingTimeout = (dTminTimeout - resultTimout);

                            // Timing out before the last sample stops the loop and reports a
                            // timeout.
                            if(resultTimout >= dTminTimeout && count != loopCount - 1)
                            {
                                timedOut = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // A finite sample count must already be configured in clocked mode.
                if(m_sampleMode == SampleMode.FiniteSamples && m_samplePerChannel < 1)
                {
                    m_errorInfo.ErrorCode = 10061;
                    return m_errorInfo.ErrorCode;
                }
                Int64 batchCount = 0;

                // The converted block is queued in one call with the millisecond timeout.
                m_taskController.SetNextScanData(samples, dTminTimeout, out timedOut, out bufferOverwrite, out batchCount);
                SamplesPerChannelWritten = (uint)batchCount;

                // The start happens before the error mapping, so codes found below replace its
                // outcome.
                if(AutoStart)
                {
                    if(!m_started)
                    {
                        int result = Start();
                        if(result != 0)
                        {
                            m_errorInfo.ErrorCode = result;
                            return m_errorInfo.ErrorCode;
                        }
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10014;
                    }
                }
                // Overwrite is checked first, then any controller code.
                if(bufferOverwrite == true)
                {
                    m_errorInfo.ErrorCode = 10058;
                }
                else if(m_taskController.ErrorCode != 0)
                {
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.ValueWillOverflow)
                {
                    m_errorInfo.ErrorCode = 10145;
                }
                else if(m_taskController.ErrorCode == (Int32)MccDaq.ErrorInfo.ErrorCode.BufferEmpty)
                {
                    m_errorInfo.ErrorCode = 20005;
                    // The sample count reported comes from the converted block, which equals the
                    // rows of each entry.
                    m_errorInfo.ExtErrInfo.StrErr[0] = samples.GetLength(1).ToString();
                    m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                }
            }
            // A timeout overrides every other code.
            if(timedOut == true)
            {
                m_errorInfo.ErrorCode = 10059;
            }
            return m_errorInfo.ErrorCode;
        }

        #region Internal Helper Functions

        /// <summary>
        /// Turns the bool[rows, columns] data of a single-sample write into one value per channel,
        /// walking ChannelInfoList in order. An all-lines group uses one row and moves along its
        /// columns; a per-line group uses one row per channel. A multi-bit channel packs
        /// consecutive columns with the first column as bit 0: for example, columns 1, 0, 1, 1 give
        /// 1 + 4 + 8 = 13. currentGroup advances one step per change, so group numbers must rise by
        /// one from one channel to the next.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal UInt32[] ConvertFromBitArray(bool[,] Data)
        {
            // Grows by one value per channel, so the result has ChannelInfoList.Count entries.
            List<uint> list = new List<uint>();

            int iRow = 0, iCol = 0;
            int currentGroup = 0;
            int byteVal = 0;

            for(int channelNum = 0; channelNum < m_taskController.ChannelInfoList.Count; ++channelNum)
            {

                // On a group change, an all-lines group just finished moves down one row; a
                // per-line group has already moved down after each channel. The column restarts at
                // 0.
                if(m_taskController.ChannelInfoList[channelNum].GroupNumber != currentGroup)
                {
                    if(m_taskController.GroupInfoList[currentGroup].bitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        ++iRow;
                    }
                    ++currentGroup;
                    iCol = 0;
                }

                // Check if this channel is a single bit, or an 8 bit port.
                if(m_taskController.ChannelInfoList[channelNum].ExtendedDioInfo.BitCount == 1)
                {
                    // A single line takes one cell; in an all-lines group the next line is the
                    // next column, and in a per-line group it is the next row.
                    list.Add(Convert.ToUInt32(Data[iRow, iCol]));
                    if(m_taskController.GroupInfoList[currentGroup].bitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        iCol++;
                    }
                    else
                    {
                        iRow++;
                    }
                }
                else
                {
                    // Reads BitCount columns from the current position, putting column k into bit
                    // k.
                    for(int count = 0; count < m_taskController.ChannelInfoList[channelNum].ExtendedDioInfo.BitCount; count++)
                    {
                        byteVal |= Convert.ToByte(Data[iRow, iCol]) << count;
                        iCol++;
                    }
                    list.Add((uint)byteVal);
                    // Reset so the next multi-bit channel starts from zero.
                    byteVal = 0;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds [channel, sample] values from one byte[samples, bits] entry per all-lines group
        /// or per line. Within an all-lines group, bits are read from the highest column downwards,
        /// so the last column becomes bit 0. For example, with an 8-bit port, a row whose column 7
        /// and column 0 are 1 gives 1 + 128 = 129. Group numbers must be consecutive, since
        /// currentGroup moves by one per change.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal UInt32[,] ConvertFromBitList(List<Byte[,]> DataList)
        {
            int byteVal = 0;
            int loopCount = DataList[0].GetLength(0);
            // One row per channel and one column per sample, the layout GetSample and
            // SetNextScanData read.
            UInt32[,] samples = new UInt32[m_taskController.ChannelInfoList.Count, loopCount];
            // Both start at -1 so the first channel's change of group brings them to 0.
            int currentGroup = -1;
            int group = -1;
            int bitPos = 0;

            for(int channelNum = 0; channelNum < m_taskController.ChannelInfoList.Count; channelNum++)
            {
                // On a new group, an all-lines group starts at its top column and takes the next
                // list entry; a per-line group starts at column 0.
                if(m_taskController.ChannelInfoList[channelNum].GroupNumber != currentGroup)
                {
                    ++currentGroup;
                    if(m_taskController.GroupInfoList[currentGroup].bitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        bitPos = m_taskController.GroupInfoList[currentGroup].groupBitCount - 1;
                        ++group;
                    }
                    else
                    {
                        bitPos = 0;
                    }
                }
                // Each channel of a per-line group has its own list entry, so the entry index
                // moves on for every such channel.
                if(m_taskController.GroupInfoList[currentGroup].bitGrouping == LineGroupingType.OneChannelForEachLine)
                {
                    group++;
                }
                // Check if this channel is a single bit, or an 8 bit port.
                if(m_taskController.ChannelInfoList[channelNum].ExtendedDioInfo.BitCount == 1)
                {
                    // A single line copies column bitPos of every sample row.
                    for(int row = 0; row < loopCount; ++row)
                    {
                        samples[channelNum, row] = (UInt32)DataList[group][row, bitPos];
                    }
                    // In an all-lines group, the next single line reads the column to the left.
                    if(m_taskController.GroupInfoList[currentGroup].bitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        bitPos--;
                    }
                }
                else
                {
                    // Saved so every sample row reads the same columns.
                    int origBitPos = bitPos;
                    for(int colPosition = 0; colPosition < loopCount; colPosition++)
                    {
                        for(int count = 0; count < m_taskController.ChannelInfoList[channelNum].ExtendedDioInfo.BitCount; count++)
                        {
                            // The first column read, at bitPos, becomes bit 0, and each column to
                            // its left becomes the next higher bit.
                            byteVal |= DataList[group][colPosition, bitPos] << count;
                            --bitPos;
                        }
                        samples[channelNum, colPosition] = (UInt32)byteVal;
                        byteVal = 0;
                        bitPos = origBitPos;
                    }
                    // The next channel in the group starts just left of the columns this channel
                    // used.
                    bitPos = origBitPos - m_taskController.ChannelInfoList[channelNum].ExtendedDioInfo.BitCount;
                }
            }
            return samples;
        }

        /// <summary>
        /// Maps byte[rows, samples] port data onto [channel, sample] values. For each sample
        /// column, channels are walked in order; each reads its row, shifts right by ShiftIndex and
        /// applies Mask. For example, a row value of 180 with ShiftIndex 4 and Mask 15 gives 11.
        /// Channels of an all-lines group share one row until the group number changes, and each
        /// per-line channel uses its own row.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal UInt32[,] ConvertFromPortU8Array(byte[,] Data)
        {
            int dataLength = Data.GetLength(1);
            // One row per channel and one column per sample in the output.
            UInt32[,] samples = new UInt32[m_taskController.ChannelInfoList.Count, dataLength];
            UInt32 uiValue = 0;
            int inputPosition = 0;

            for(int i = 0; i < dataLength; i++)
            {
                // Each sample column restarts at the first input row.
                inputPosition = 0;
                for(int j = 0; j < m_taskController.ChannelInfoList.Count; j++)
                {
                    // ShiftIndex and Mask come from the controller's channel info and select this
                    // channel's bits from the row's value.
                    uiValue = (uint)((Data[inputPosition, i] >> m_taskController.ChannelInfoList[j].ExtendedDioInfo.ShiftIndex) & m_taskController.ChannelInfoList[j].Mask);
                    if(m_taskController.ChannelInfoList[j].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        //Only increment position if this is the end of the group.
                        if(j != m_taskController.ChannelInfoList.Count - 1 && m_taskController.ChannelInfoList[j].GroupNumber != m_taskController.ChannelInfoList[j + 1].GroupNumber)
                        {
                            inputPosition++;
                        }
                    }
                    else
                    {
                        // A per-line channel always has its own row, so the next channel reads the
                        // next one.
                        inputPosition++;
                    }

                    // Stored by channel and sample, the layout GetSample reads.
                    samples[j, i] = uiValue;
                }
            }
            return samples;
        }

        /// <summary>
        /// Same mapping as the byte version for 16-bit values: each channel's row value is shifted
        /// by ShiftIndex and masked, and all-lines channels share a row until the group number
        /// changes.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal UInt32[,] ConvertFromPortU16Array(UInt16[,] Data)
        {
            int dataLength = Data.GetLength(1);
            // Output is [channel, sample], sized from ChannelInfoList and the input's column
            // count.
            UInt32[,] samples = new UInt32[m_taskController.ChannelInfoList.Count, dataLength];
            UInt32 uiValue = 0;
            int inputPosition = 0;

            for(int i = 0; i < dataLength; i++)
            {
                // The input row restarts for every sample column.
                inputPosition = 0;
                for(int j = 0; j < m_taskController.ChannelInfoList.Count; j++)
                {
                    // The shift and mask isolate this channel's bits from its row's 16-bit value.
                    uiValue = (uint)((Data[inputPosition, i] >> m_taskController.ChannelInfoList[j].ExtendedDioInfo.ShiftIndex) & m_taskController.ChannelInfoList[j].Mask);
                    if(m_taskController.ChannelInfoList[j].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        //Only increment position if this is the end of the group.
                        if(j != m_taskController.ChannelInfoList.Count - 1 && m_taskController.ChannelInfoList[j].GroupNumber != m_taskController.ChannelInfoList[j + 1].GroupNumber)
                        {
                            inputPosition++;
                        }
                    }
                    else
                    {
                        // Per-line channels each consume one input row.
                        inputPosition++;
                    }

                    samples[j, i] = uiValue;
                }
            }
            return samples;
        }

        /// <summary>
        /// Same mapping as the byte and 16-bit versions, for 32-bit input values.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal UInt32[,] ConvertFromPortU32Array(UInt32[,] Data)
        {
            int dataLength = Data.GetLength(1);
            // Output has one row per channel and one column per sample.
            UInt32[,] samples = new UInt32[m_taskController.ChannelInfoList.Count, dataLength];
            UInt32 uiValue = 0;
            int inputPosition = 0;

            for(int i = 0; i < dataLength; i++)
            {
                // The row walk restarts at the first row for each sample column.
                inputPosition = 0;
                for(int j = 0; j < m_taskController.ChannelInfoList.Count; j++)
                {
                    // Shifts and masks this channel's bits out of its row's 32-bit value.
                    uiValue = (uint)((Data[inputPosition, i] >> m_taskController.ChannelInfoList[j].ExtendedDioInfo.ShiftIndex) & m_taskController.ChannelInfoList[j].Mask);
                    if(m_taskController.ChannelInfoList[j].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                    {
                        //Only increment position if this is the end of the group.
                        if(j != m_taskController.ChannelInfoList.Count - 1 && m_taskController.ChannelInfoList[j].GroupNumber != m_taskController.ChannelInfoList[j + 1].GroupNumber)
                        {
                            inputPosition++;
                        }
                    }
                    else
                    {
                        // A per-line channel moves the input to the next row.
                        inputPosition++;
                    }

                    samples[j, i] = uiValue;
                }
            }
            return samples;
        }

        /// <summary>
        /// Copies one sample column out of a [channel, sample] array; for example, from a [3, 5]
        /// array, sampleNum 2 gives {Data[0,2], Data[1,2], Data[2,2]}. A new array is returned on
        /// each call, so callers may keep it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal UInt32[] GetSample(UInt32[,] Data, int sampleNum)
        {
            // Sized to the channel count, the first dimension.
            UInt32[] aSample = new UInt32[Data.GetLength(0)];

            for(int i = 0; i < Data.GetLength(0); i++)
            {
                aSample[i] = Data[i, sampleNum];
            }
            return aSample;
        }

        #endregion
    }
}
