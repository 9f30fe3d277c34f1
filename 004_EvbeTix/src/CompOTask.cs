using System;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;

namespace EvbeTix
{
    /// <summary>
    /// This class manages a Composite Output task, allowing you to perform 
    /// analog and digital output operations together.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CompOTask : IOTask
    {
        #region constants

        private const int NoErrors = 0;
        private const int RegionConflict = 10002;
        private const int TaskAlreadyStarted = 10014;
        private const int BadIoTask = 10025;
        private const int NoChannelList = 10031;
        private const int BadTimeout = 10032;
        private const int BadBitWidth = 10034;
        private const int DeviceNotReady = 10058;
        private const int DaqOutputUnderrun = 10059;
        private const int BadContinuousCount = 10061;
        private const int BadAIMeasurementType = 10063;
        private const int AoChannelCountMismatch = 10078;
        private const int DoChannelCountMismatch = 10079;
        private const int NumChanPerOpMismatch = 10080;
        private const int ClockSourceNotSupported = 10125;
        private const int BadDataBuffer = 10128;
        private const int DeviceNotSupported = 10142;
        private const int AutoCalInProgress = 10145;

        private const int ControllerRegionConflict = 3006;
        private const int ControllerBadIoTask = 3007;
        private const int ControllerBadMeasurementType = 3009;
        private const int ControllerAutoCalInProgress = 3132;

        #endregion

        #region constructors

        /// <summary>
        /// initializes a new instance of the CompOTask class. 
        /// </summary>
        public CompOTask()
        {
            m_taskType = IOTaskType.CompositeOutput;
            SetDefaultValues();
        }

        /// <summary>
        /// finalizes a CompOTask.
        /// </summary>
        ~CompOTask()
        {
            // The controller is released here only if it still exists, and the field is cleared so
            // it is never disposed twice through this path.
            if (m_taskController != null)
            {
                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// sets the default settings for the CompOTask class.
        /// </summary>
        protected void SetDefaultValues()
        {
            // A new task starts with no clock, so SetTiming must be called with a real clock
            // source before timed output.
            m_clkSrc = ClockSource.NoClock;
        }

        #endregion

        #region public methods

        /// <summary>
        /// configures the specified analog output channels.
        /// </summary>
        /// <param name="DevChanStr">A string containing the devices and channels to include in the task.</param>
        /// <param name="MeasurementType">The type of measurements (Voltage or Current)</param>
        /// <param name="MinVal">The minimum value, in units, that you expect to generate. Is used to optimally configure analog output hardware, including timebases and internal hardware filters.</param>
        /// <param name="MaxVal">The maximum value, in units, that you expect to generate. Is used to optimally configure analog output hardware, including timebases and internal hardware filters.</param>
        /// <returns>
        /// The method returns an integer containing the error code. A value of 0
        /// indicates that the function was successfully executed.
        /// Otherwise, a positive number is indicated.
        /// </returns>
        public virtual int CreateAOChannels(string DevChanStr, AnalogMeasurementType MeasurementType, double MinVal, double MaxVal)
        {
            int deviceNumber = 0;

            m_errorInfo.ErrorCode = NoErrors;

            // The device number from the channel string selects the device for the controller,
            // which is created only on the first channel call; later calls reuse it.
            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out deviceNumber);

            if (m_errorInfo.ErrorCode != NoErrors)
                return m_errorInfo.ErrorCode;

            if (m_taskController == null)
                m_errorInfo.ErrorCode = CreateIOController(deviceNumber, IOTaskType.CompositeOutput);

            if (m_taskController != null) 
            {
                // An unsupported device type is recorded but does not stop the started check
                // below, so a later check can replace this code.
                if (!IsDeviceSupported(m_taskController.DeviceType))
                    m_errorInfo.ErrorCode = DeviceNotSupported;
            }

            if (m_started)
                m_errorInfo.ErrorCode = TaskAlreadyStarted;

            if (m_errorInfo.ErrorCode != NoErrors)
                return m_errorInfo.ErrorCode;


            // now we do the work
            List<string> devs = new List<string>();
            List<string> chans = new List<string>();

            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref chans, ref devs);

            if (m_errorInfo.ErrorCode == NoErrors)
            {
                foreach (string chan in devs)
                {
                    GalsarenDaq.ChannelInfo ci = new GalsarenDaq.ChannelInfo();

                    ci.Type = GalsarenDaq.ResourceType.AoChannel;
                    ci.DeviceID = deviceNumber;
                    ci.Channel = -1;
                    ci.ExtendedAioInfo.RequestedLowerLimit = (float)MinVal;
                    ci.ExtendedAioInfo.RequestedUpperLimit = (float)MaxVal;
                    ci.Mask = 0;
                    ci.Valid = true;
                    ci.Name = chan;
                    ci.ControllerRef = m_taskController;

                    m_taskController.AddChannel(ci);

                    // Controller error codes are mapped to task error codes. StrErr carries the
                    // channel name and, for a bad measurement type, the requested type and its
                    // alternative for the message.
                    switch (m_taskController.ErrorCode)
                    {
                        case ControllerRegionConflict:
                            m_errorInfo.ErrorCode = RegionConflict;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chan;
                            break;
                        case ControllerBadIoTask:
                            m_errorInfo.ErrorCode = BadIoTask;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chan;
                            break;
                        case ControllerBadMeasurementType:
                            m_errorInfo.ErrorCode = BadAIMeasurementType;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chan;
                            m_errorInfo.ExtErrInfo.StrErr[1] = MeasurementType.ToString();
                            if (MeasurementType == AnalogMeasurementType.Current)
                                m_errorInfo.ExtErrInfo.StrErr[2] = "Voltage";
                            else
                                m_errorInfo.ExtErrInfo.StrErr[2] = "Current";
                            break;
                        default:
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                    }

                    // Stop adding at the first channel the controller rejects; channels already
                    // added stay in the controller.
                    if (m_taskController.ErrorCode != NoErrors)
                        break;
                }

                // Channels are processed only after every channel in the string was added without
                // error.
                if (m_errorInfo.ErrorCode == NoErrors)
                {
                    m_taskController.ProcessChannels();
                }
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// configures the specified digital channels/ports
        /// </summary>
        /// <param name="DevChanStr">A string containing the devices and channels to include in the task.</param>
        /// <param name="LineGrouping">A LineGroupingType value that specifies how the line channels found should be treated.</param>
        /// <returns>
        /// The method returns an integer containing the error code. A value of 0
        /// indicates that the function was successfully executed.
        /// Otherwise, a positive number is indicated.
        /// </returns>
        public int CreateDOChannels(string DevChanStr, LineGroupingType LineGrouping)
        {
            int deviceNumber = 0;

            m_errorInfo.ErrorCode = NoErrors;

            m_errorInfo.ErrorCode = GetDevNum(DevChanStr, out deviceNumber);

            if (m_errorInfo.ErrorCode != NoErrors)
                return m_errorInfo.ErrorCode;

            if (m_taskController == null)
                m_errorInfo.ErrorCode = CreateIOController(deviceNumber, IOTaskType.CompositeOutput);

            if (m_started)
                m_errorInfo.ErrorCode = TaskAlreadyStarted;

            if (m_errorInfo.ErrorCode != NoErrors)
                return m_errorInfo.ErrorCode;

            // these device types transfer digital data as words
            if ((m_taskController.DeviceType == 167) ||
                (m_taskController.DeviceType == 168) ||
                (m_taskController.DeviceType == 178) ||
                (m_taskController.DeviceType == 180) ||
                (m_taskController.DeviceType == 204) ||
                (m_taskController.DeviceType == 205))
            {
                m_taskController.WordTransfer = true;
            }

            // now we do the work
            List<string> devs = new List<string>();
            List<string> chans = new List<string>();

            // The group number is read before any channel is added, so every digital channel
            // created by this one call shares the same group. A later call gets the next group.
            int chanGroup = m_taskController.GroupCount;

            m_errorInfo.ErrorCode = ExpandChannels(DevChanStr, ref chans, ref devs);

            if (m_errorInfo.ErrorCode == NoErrors)
            {
                foreach (string chan in devs)
                {
                    GalsarenDaq.ChannelInfo ci = new GalsarenDaq.ChannelInfo();

                    //determine port or line by formatting
                    string[] temp = chan.Split(new char[] { '/' });
                    // A name with exactly two '/'-separated parts is treated as a single line; any
                    // other form is treated as a whole port.
                    if (temp.Length == 2)
                    {
                        ci.Type = GalsarenDaq.ResourceType.DoChannel;
                    }
                    else
                    {
                        ci.Type = GalsarenDaq.ResourceType.DoPort;
                    }

                    ci.DeviceID = deviceNumber;
                    ci.Channel = -1;
                    ci.Mask = 0;
                    ci.Valid = true;
                    ci.Scale = 1;
                    ci.Name = chan;
                    ci.ExtendedDioInfo.BitGrouping = LineGrouping;
                    ci.GroupNumber = chanGroup;

                    m_taskController.AddChannel(ci);

                    switch (m_taskController.ErrorCode)
                    {
                        case ControllerRegionConflict:
                            m_errorInfo.ErrorCode = RegionConflict;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chan;
                            break;
                        case ControllerBadIoTask:
                            m_errorInfo.ErrorCode = BadIoTask;
                            m_errorInfo.ExtErrInfo.StrErr[0] = chan;
                            break;
                        default:
                            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                            break;
                    }

                    if (m_taskController.ErrorCode != NoErrors)
                        break;
                }

                if (m_errorInfo.ErrorCode == NoErrors)
                {
                    m_taskController.ProcessChannels();
                }
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// configures the timing information for the task
        /// </summary>
        /// <param name="SampMode">A SampleMode enumeration that indicates the type of sampling</param>
        /// <param name="SampPerChan">The number of samples to collect per channel</param>
        /// <param name="SampClkRate">the clock rate for samples</param>
        /// <param name="SampClkSrc">A ClockSource enumeration that indicates whether to clock samples internally, off an external signal, or no clock</param>
        /// <returns>0 if successful; positive number if error</returns>
        public override int SetTiming(SampleMode SampMode, int SampPerChan, double SampClkRate, ClockSource SampClkSrc)
        {
            // A composite output task cannot run unclocked, so NoClock is rejected before the base
            // class stores any timing.
            if (SampClkSrc == ClockSource.NoClock)
            {
                m_errorInfo.ErrorCode = ClockSourceNotSupported;
                return (int)m_errorInfo.ErrorCode;
            }
            return base.SetTiming(SampMode, SampPerChan, SampClkRate, SampClkSrc);
        }

        /// <summary>
        /// Writes composite data in terms of units for analog
        /// channels and in terms of lines per digital port for DIO.
        /// </summary>
        /// <param name="Timeout">the maximum amount of time allowed to wait for data to transfer. Set to -1 to wait indefinitely.</param>
        /// <param name="AutoStart">specifies whether to automatically start the task after the data has been written. If false, it waits for the Start command.</param>
        /// <param name="AOData">a two dimensional array holding the analog data to write, one row per analog channel.</param>
        /// <param name="DOData">a two dimensional array holding the digital data to write, one row per digital port group.</param>
        /// <param name="SamplesPerChannelWritten">the number of samples per channel actually written.</param>
        /// <returns>0 if successful; otherwise an error code</returns>
        [CLSCompliant(false)]
        public virtual int WriteNChanNSamp2D(double Timeout, bool AutoStart, double[,] AOData, uint[,] DOData, out UInt32 SamplesPerChannelWritten)
        {
            m_errorInfo.ErrorCode = NoErrors;
            SamplesPerChannelWritten = 0;
            bool banyunderruns = false;

            //some basic validation
            if ((m_taskController == null) || m_taskController.ChannelInfoList.Count < 1)
            {
                // Writing needs at least one configured channel in the controller.
                m_errorInfo.ErrorCode = NoChannelList;
                return (int)m_errorInfo.ErrorCode;
            }

            // At least one of the two buffers must contain rows.
            if ((AOData == null || AOData.GetLength(0) == 0) && (DOData == null || DOData.GetLength(0) == 0))
            {
                m_errorInfo.ErrorCode = BadDataBuffer;
                return (int)m_errorInfo.ErrorCode;
            }

            double[,] temparray;

            int aolength = 0;
            int dolength = 0;

            int numAoChannels = 0;
            int numDoChannels = 0;

            if (AOData != null && AOData.GetLength(0) != 0)
            {
                aolength = AOData.GetLength(0);
                // The second dimension is stored as the per-operation count checked against DOData
                // below, while the first dimension must equal the configured channel or group
                // count.
                numAoChannels = AOData.GetLength(1);
            }

            if (DOData != null && DOData.GetLength(0) != 0)
            {
                dolength = DOData.GetLength(0);
                numDoChannels = DOData.GetLength(1);
            }

            bool bunderrun = false;

            // Timeout is given in seconds and the controller takes milliseconds; 2.5 becomes 2500.
            double temptimeout = Timeout * 1000;

            // When both buffers have rows but no columns, nothing is written and the method
            // returns no error.
            if (numAoChannels == 0 && numDoChannels == 0)
            {
                return (int)m_errorInfo.ErrorCode;  
            }

            //check inputs and channel counts
            if (m_taskController.AoChannelCount != aolength)
            {
                m_errorInfo.ErrorCode = AoChannelCountMismatch;
                m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.AoChannelCount.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = aolength.ToString();
                return (int)m_errorInfo.ErrorCode;
            }

            // The digital row count is compared with the number of port groups, not with the
            // digital channel count, although the error reports the channel count.
            if (m_taskController.GroupInfoList.Count != dolength)
            {
                m_errorInfo.ErrorCode = DoChannelCountMismatch;
                m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.DoChannelCount.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = dolength.ToString();
                return (int)m_errorInfo.ErrorCode;
            }

            // The mismatch check only applies when both analog and digital data are present.
            if ((numAoChannels != 0) && (numDoChannels != 0) && (numAoChannels != numDoChannels))
            {
                m_errorInfo.ErrorCode = NumChanPerOpMismatch;
                m_errorInfo.ExtErrInfo.StrErr[0] = numAoChannels.ToString();
                m_errorInfo.ExtErrInfo.StrErr[1] = numDoChannels.ToString();
                return (int)m_errorInfo.ErrorCode;
            }

            //if an invalid timeout was passed, tell the user.
            if ((Timeout < -1) || (Timeout > MAX_TIMEOUT))
            {
                m_errorInfo.ErrorCode = BadTimeout;
                return (int)m_errorInfo.ErrorCode;
            }

            // A finite task needs at least one sample per channel configured through timing.
            if (m_sampleMode == SampleMode.FiniteSamples && m_samplePerChannel < 1)
            {
                m_errorInfo.ErrorCode = BadContinuousCount;
                return (int)m_errorInfo.ErrorCode;
            }

            temparray = ConvertFromPortU32Array(DOData);

            Int64 samplesWritten = 0;

            m_taskController.SetNextScanData(AOData, temparray, temptimeout, out bunderrun, out banyunderruns, out samplesWritten);

            SamplesPerChannelWritten = (uint)samplesWritten;

            // The error is chosen by precedence: any underrun first, then auto-calibration, then
            // any other controller error. A current underrun, checked afterwards, overrides all of
            // these.
            if (banyunderruns)
            {
                m_errorInfo.ErrorCode = DeviceNotReady;
            }
            else if (m_taskController.ErrorCode == ControllerAutoCalInProgress)
            {
                m_errorInfo.ErrorCode = AutoCalInProgress;
            }
            else if (m_taskController.ErrorCode != NoErrors)
            {
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }

            if (bunderrun)
            {
                m_errorInfo.ErrorCode = DaqOutputUnderrun;
            }

            // Data has already been written at this point. A failed Start returns its code at
            // once, while a task that is already running only reports TaskAlreadyStarted.
            if (AutoStart == true)
            {
                // start a sample since it's not started
                if (!m_started)
                {
                    // begin composite sampling
                    int templong = Start();

                    if (templong != NoErrors)
                    {
                        m_errorInfo.ErrorCode = templong;
                        return (int)m_errorInfo.ErrorCode;
                    }
                }
                else
                {
                    m_errorInfo.ErrorCode = TaskAlreadyStarted;
                }
            }

            return (int)m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// writes composite data in terms of waveform, checking the port widths first
        /// </summary>
        /// <param name="Timeout">the maximum amount of time allowed to wait for data to transfer. Set to -1 to wait indefinitely.</param>
        /// <param name="AutoStart">specifies whether to automatically start the task after the data has been written. If false, it waits for the Start command.</param>
        /// <param name="AOData">a two dimensional array holding the analog data to write, one row per analog channel.</param>
        /// <param name="DOData">a two dimensional array holding the digital data to write, one row per digital port group.</param>
        /// <param name="PortWidth">a single dimension array holding the expected bit width of each digital port group.</param>
        /// <param name="SamplesPerChannelWritten">the number of samples per channel actually written.</param>
        /// <returns>0 if successful; otherwise an error code</returns>
        [CLSCompliant(false)]
        public virtual int WriteNChanNSamp1DWfm(double Timeout, bool AutoStart, double[,] AOData, uint[,] DOData, int[] PortWidth, out UInt32 SamplesPerChannelWritten)
        {
            SamplesPerChannelWritten = 0;

            // Port widths are checked only when one width is supplied per group. A null array or
            // one of a different length skips the check and the data is written unchecked.
            if (PortWidth != null && PortWidth.GetLength(0) ==  m_taskController.GroupInfoList.Count)
            {
                for (int i = 0; i < m_taskController.GroupInfoList.Count; i++)
                {
                    // The first group whose bit count differs stops the write and reports both the
                    // configured and the expected width.
                    if (m_taskController.GroupInfoList[i].groupBitCount != PortWidth[i]) 
                    {
                        m_errorInfo.ErrorCode = BadBitWidth;
                        m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.GroupInfoList[i].groupBitCount.ToString();
                        m_errorInfo.ExtErrInfo.StrErr[1] = PortWidth[i].ToString();
                        return (int)m_errorInfo.ErrorCode;
                    }
                }
            }

            return WriteNChanNSamp2D(Timeout, AutoStart, AOData, DOData, out SamplesPerChannelWritten);
              
        }

        #endregion


        #region private support functions

        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal double[,] ConvertFromPortU32Array (UInt32[,] Data)
        {
              // One row per digital channel, line or port (the controller's DoChannelCount counts
              // the ports of its scan).
              int doChannels = m_taskController.ChannelInfoList.FindAll(c => c.Type == GalsarenDaq.ResourceType.DoChannel || c.Type == GalsarenDaq.ResourceType.DoPort).Count;
              // A null buffer gives an array with one row per digital channel and zero samples, so
              // the controller still receives an array with the expected row count.
              if (Data == null)
                  return new double[doChannels, 0];

              // The second dimension of Data is the sample index; every group row is read at the
              // same sample j.
              int numSamples = Data.GetLength(1);
              double[,] convData = new double[doChannels, numSamples];

              UInt32 dataVal = 0;

              int array2ndIndex = 0;

              for (int j = 0; j < numSamples; j++)
              {
                  int index = 0;
                  array2ndIndex = 0;

                  // Output rows follow the order of digital channels in ChannelInfoList, one row
                  // per digital channel. Input rows of Data follow group order, one row per group.
                  // Analog channels in the list are skipped without using a row.
                  for (int channel = 0; channel < m_taskController.ChannelInfoList.Count; channel++)
                  {
                      if (m_taskController.ChannelInfoList[channel].Type == GalsarenDaq.ResourceType.DoChannel || 
                          m_taskController.ChannelInfoList[channel].Type == GalsarenDaq.ResourceType.DoPort)
                      {
                          if (m_taskController.ChannelInfoList[channel].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                          {
                              // Only channels grouped as one channel for all lines are converted.
                              // Each value is shifted right by the channel's ShiftIndex and then
                              // masked, so one port word is split into per-channel values. For
                              // example, 0xABCD with ShiftIndex 8 and Mask 0xFF gives 0xAB.
                              // Channels with any other grouping leave their row in convData at
                              // zero.
                              dataVal = (UInt32)((Int64)(Data[array2ndIndex, j] >> m_taskController.ChannelInfoList[channel].ExtendedDioInfo.ShiftIndex) &
                                  m_taskController.ChannelInfoList[channel].Mask);                             

                              if (m_taskController.ChannelInfoList[channel].ExtendedDioInfo.BitGrouping == LineGroupingType.OneChannelForAllLines)
                              {
                                  //the group index is changing, so increment at this point.
                                  if (index != doChannels - 1 && GetNextDigitalChanGroupNum(channel + 1) != -1 && m_taskController.ChannelInfoList[channel].GroupNumber != GetNextDigitalChanGroupNum(channel + 1))
                                  {
                                      ++array2ndIndex;
                                  }

                                  convData[index, j] = dataVal;

                                  ++index;
                              }
                          }
                      }
                  }
              }

           return convData;
        }
        
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        internal int GetNextDigitalChanGroupNum(int chan)
        {
            // This scans forward from the given position and returns the group number of the first
            // digital channel found. It returns -1 when no digital channel follows, which callers
            // use to mean there is no further group.
            for (int x = chan; x < m_taskController.ChannelInfoList.Count; x++)
            {
                if (m_taskController.ChannelInfoList[x].Type == GalsarenDaq.ResourceType.DoChannel || 
                    m_taskController.ChannelInfoList[x].Type == GalsarenDaq.ResourceType.DoPort)
                {
                    return m_taskController.ChannelInfoList[x].GroupNumber;
                }
            }

            return -1;
        }

        #endregion
    }
}
