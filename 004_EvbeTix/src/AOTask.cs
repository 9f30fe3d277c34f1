/*
 * Drives an analog output task. CreateChannels resolves a device from the channel string, creates
 * the task controller once, and registers each expanded channel with it. The write methods then
 * send a channels-by-samples array in one of two ways: one sample at a time through the
 * controller's single-IO calls when no clock is set, or as one buffered scan when a clock is set.
 * Every public method stores its result in m_errorInfo.ErrorCode and returns it, and later checks
 * can overwrite earlier ones. The unscaled write variants widen integer arrays to double and reuse
 * the double writer, with the controller switched to its raw data format for that one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static EvbeTix.GalsarenDaq;
using System.CodeDom;
using System.Threading;

namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AOTask : IOTask
    {

        #region Constructor/Destructor

        public AOTask()
            : base()
        {
            // The task type is fixed here at construction; CreateChannels separately passes
            // AnalogOutput when it creates the controller.
            this.m_taskType = IOTaskType.AnalogOutput;
            this.SetDefaultValues();
        }

        /// <summary>
        /// Releases the task controller when the object is finalized, and clears the reference so
        /// nothing is left to dispose a second time.
        /// </summary>
        ~AOTask()
        {
            if (this.m_taskController != null)
            {
                this.m_taskController.Dispose();
                this.m_taskController = null;
            }
        }

        #endregion Constructors/Destructor

        #region Protected Functions

        /// <summary>
        /// On devices whose controller reports pacer support, runs a short clocked scan of zeros:
        /// it sets timing, writes one buffer, starts, waits, then stops. Devices without pacer
        /// support skip it entirely.
        /// </summary>
        protected override void InitializeScan()
        {
            if (this.m_taskController.FunctionInfo.pacerSupport)
            {
                // The count of 4096 passed here matches the 4096 columns of the zero array written
                // next; the write goes ahead only if SetTiming leaves no error.
                this.SetTiming(SampleMode.ContinuousSamples, 4096, 1000.0, ClockSource.OnboardClock);

                if (this.m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors)
                {
                    UInt32 PointsWritten;
                    // One row of 4096 zeros, written with a 10 s timeout and AutoStart false, so
                    // the explicit Start below is what runs the scan.
                    double[,] dataArray = new double[1, 4096];
                    this.WriteNChanNSamp2DF64(10.0, false, dataArray, out PointsWritten);

                    this.Start();

                    // The scan runs for about 250 ms before Stop is called.
                    Thread.Sleep(250);

                    this.Stop();


                    // Clears whatever the write, Start or Stop reported, so this step never leaves
                    // an error code behind for the caller.
                    this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors;
                }
            }
        }

        #endregion Protected Functions

        #region Public Functions

        protected void SetDefaultValues()
        {
        }

        /// <summary>
        /// Adds the channels named in DevChanStr to the task with the given measurement type and
        /// limits, and returns the last code stored.
        /// </summary>
        public virtual int CreateChannels(string DevChanStr, AnalogMeasurementType MeasurementType, double MinVal, double MaxVal)
        {
            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors;

            int board_num;
            this.m_errorInfo.ErrorCode = this.GetDevNum(DevChanStr, out board_num);
            if (this.m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }

            // The controller is created only when none exists yet, and later calls add their
            // channels to that same controller.
            if (this.m_taskController == null)
            {
                this.m_errorInfo.ErrorCode = this.CreateIOController(board_num, IOTaskType.AnalogOutput);
            }

            // If controller creation failed and left the reference null, this check is skipped and
            // the creation error stands.
            if (this.m_taskController != null && !this.IsDeviceSupported(this.m_taskController.DeviceType))
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.DeviceNotSupported;
            }

            // These checks run in sequence and each overwrites the code set before it, so
            // AlreadyStarted wins over a device or creation error.
            if (this.m_started)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.AlreadyStarted;
            }

            if (this.m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }

            List<string> sortedChanStrList = new List<string>();
            List<string> unsortedChanStrList = new List<string>();

            // ExpandChannels fills both lists from the channel string; only the sorted list is
            // used, so channels are added in that list's order.
            this.m_errorInfo.ErrorCode = this.ExpandChannels(DevChanStr, ref unsortedChanStrList, ref sortedChanStrList);

            if (this.m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors)
            {
                foreach (string chanStr in sortedChanStrList)
                {
                    ChannelInfo chanInfo = new ChannelInfo();
                    chanInfo.Type = GalsarenDaq.ResourceType.AoChannel;
                    chanInfo.DeviceID = board_num;
                    // The channel number is left at -1; only Name carries which channel is meant.
                    chanInfo.Channel = -1;
                    chanInfo.ExtendedAioInfo.MeasurementType = MeasurementType;
                    // The requested limits are narrowed from double to float to fit the channel
                    // record.
                    chanInfo.ExtendedAioInfo.RequestedLowerLimit = (float)MinVal;
                    chanInfo.ExtendedAioInfo.RequestedUpperLimit = (float)MaxVal;
                    chanInfo.Mask = 0;
                    chanInfo.Valid = true;
                    chanInfo.Name = chanStr;

                    chanInfo.ControllerRef = this.m_taskController;
                    this.m_taskController.AddChannel(chanInfo);

                    // Maps the controller's status after each AddChannel to this library's codes.
                    // The three named cases also put the channel name into StrErr[0] for the
                    // message, and any other status goes through TranslateEvbeTixErrorCodes.
                    switch (this.m_taskController.ErrorCode)
                    {
                        case (int)ULStat.DUPCHAN:
                            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.DuplicateChannels;
                            this.m_errorInfo.ExtErrInfo.StrErr[0] = chanStr;
                            break;

                        case (int)ULStat.BADCHANTYPE:
                            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.ChannelTypeMismatch;
                            this.m_errorInfo.ExtErrInfo.StrErr[0] = chanStr;
                            break;

                        case (int)CoreStatError.CORESTAT_BADMEASUREMENTTYPE:
                            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.BadAnalogMeasurementType;
                            this.m_errorInfo.ExtErrInfo.StrErr[0] = chanStr;
                            this.m_errorInfo.ExtErrInfo.StrErr[1] = MeasurementType.ToString();
                            // StrErr[2] names the other type: a Current request reports Voltage,
                            // and any other type reports Current.
                            if (MeasurementType == AnalogMeasurementType.Current)
                            {
                                this.m_errorInfo.ExtErrInfo.StrErr[2] = "Voltage";
                            }
                            else
                            {
                                this.m_errorInfo.ExtErrInfo.StrErr[2] = "Current";
                            }
                            break;

                        default:
                            this.m_errorInfo.ErrorCode = this.TranslateEvbeTixErrorCodes(this.m_taskController.ErrorCode);
                            break;
                    }

                    // Stops at the first failing channel; channels added before it stay on the
                    // controller.
                    if (this.m_taskController.ErrorCode != (int)ULStat.NOERRORS)
                    {
                        break;
                    }
                }

                if (this.m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors)
                {
                    // ProcessChannels runs only after every channel was added without error.
                    this.m_taskController.ProcessChannels();
                }
            }

            return this.m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Writes Data, laid out as [channel, sample], and reports how many samples per channel
        /// went out. Checks run in this order: a controller with channels, non-null data, a
        /// non-zero sample count, a row count equal to the channel count, and a timeout from -1 to
        /// MAX_TIMEOUT. The first failure returns its code with nothing written.
        /// </summary>
        [System.CLSCompliant(false)] 
        public virtual int WriteNChanNSamp2DF64(double Timeout, bool AutoStart, double[,] Data, out UInt32 SamplesPerChannelWritten)
        {
            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors;
            SamplesPerChannelWritten = 0;
            bool clkOverrun = false;

            if (this.m_taskController == null || this.m_taskController.ChannelInfoList.Count < 1)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoChanAdded;
                return this.m_errorInfo.ErrorCode;
            }
            if (Data == null)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoData;
                return this.m_errorInfo.ErrorCode;
            }

            int NChan = Data.GetLength(0);  //first dimension
            int NScan = Data.GetLength(1);  //second dimension
            bool timeout = false;

            double remainingTime;
            // Timeout is in seconds; for example 2.5 becomes 2500 ms, and -1 becomes -1000.
            double elapsedTimeMS = (Timeout * 1000);      // in ms
            int msSinceLastCall = 0;

            // An array with no columns returns NoErrors and zero samples written, even before the
            // channel-count check.
            if (NScan == 0)
            {
                return this.m_errorInfo.ErrorCode;
            }

            if (this.m_taskController.ChannelInfoList.Count != NChan)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.DataSizeMismatch;
                this.m_errorInfo.ExtErrInfo.StrErr[0] = this.m_taskController.ChannelInfoList.Count.ToString();
                this.m_errorInfo.ExtErrInfo.StrErr[1] = NChan.ToString();
                return this.m_errorInfo.ErrorCode;
            }

            if (Timeout < -1.0 || Timeout > MAX_TIMEOUT)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.BadTimeout;
                return this.m_errorInfo.ErrorCode;
            }

            // Start time for the deadline checks in the software-timed loop.
            Int64 startTime = DateTime.Now.Ticks;

            // With no clock the write goes out immediately, sample by sample, and is allowed only
            // with AutoStart true; otherwise CanNotSetTiming is returned.
            if (this.m_clkSrc == ClockSource.NoClock)
            {
                if (AutoStart == false)
                {
                    this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.CanNotSetTiming;
                }
                else
                {
                    remainingTime = elapsedTimeMS;
                    // Holds one value per channel and is reused for each sample. The doubles are
                    // narrowed to float here, so an Int32 from the unscaled variant larger than
                    // 2^24 in magnitude is rounded.
                    float[] singleIOValArray = new float[this.m_taskController.ChannelInfoList.Count];

                    // PrepareSingleIO and the EndSingleIO after the loop bracket the per-sample
                    // calls. EndSingleIO also runs after any break, because every break leaves
                    // only the for loop.
                    this.m_taskController.PrepareSingleIO();

                    for (int sampCount = 0; sampCount < NScan; sampCount++)
                    {
                        for (int chanCount = 0; chanCount < this.m_taskController.ChannelInfoList.Count; chanCount++)
                        {
                            singleIOValArray[chanCount] = (float)Data[chanCount, sampCount];
                        }

                        // remainingTime starts as the whole budget and shrinks after each sample
                        // when Timeout is positive.
                        this.m_taskController.SingleIO(singleIOValArray, remainingTime, out timeout);

                        if (this.m_taskController.ErrorCode != (int)ULStat.NOERRORS)
                        {
                            this.m_errorInfo.ErrorCode = this.TranslateEvbeTixErrorCodes(this.m_taskController.ErrorCode);
                            break;
                        }

                        // A sample that timed out is not counted, so SamplesPerChannelWritten
                        // holds only completed samples.
                        if (timeout)
                        {
                            break;
                        }
                        else
                        {
                            SamplesPerChannelWritten++;
                        }

                        // With Timeout 0 or -1 no deadline is checked, and remainingTime keeps its
                        // start value (0 or -1000) for every call.
                        if (Timeout > 0.0)
                        {
                            Int64 currentTime = DateTime.Now.Ticks;
                            // This measures time since the write began, not since the previous
                            // sample, so remainingTime is taken from the whole budget on every
                            // pass.
                            msSinceLastCall = (int)((currentTime - startTime) / TimeSpan.TicksPerMillisecond);
                            remainingTime = elapsedTimeMS - msSinceLastCall;

                            // Example: with Timeout 1 s and 10 samples, if 1200 ms have passed
                            // after sample index 3, the loop stops with 4 written and TimeOut is
                            // returned. After the last sample the deadline is ignored, so a late
                            // but complete write succeeds.
                            if (msSinceLastCall >= elapsedTimeMS && (sampCount != NScan - 1) )
                            {
                                timeout = true;
                                break;
                            }
                        }
                    }

                    this.m_taskController.EndSingleIO();
                }
            }
            else  // Clock is selected
            {
                // A finite task needs a positive sample count per channel before buffered data can
                // be queued.
                if (this.m_sampleMode == SampleMode.FiniteSamples && this.m_samplePerChannel < 1)
                {
                    this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.SampPerChanInvalid;
                    return this.m_errorInfo.ErrorCode;
                }
                else
                {
                    Int64 samplesWritten = 0;
                    // The controller takes the whole array in one call and reports timeout,
                    // overrun and the count written; the Int64 count is cast to UInt32 for the
                    // caller.
                    this.m_taskController.SetNextScanData(Data, elapsedTimeMS, out timeout, out clkOverrun, out samplesWritten);
                    SamplesPerChannelWritten = (UInt32)samplesWritten;

                    // Only the first matching condition sets the code. An overrun outranks any
                    // controller status, and the three known statuses are mapped directly before
                    // the fallback translation.
                    if (clkOverrun)
                    {
                        this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.BufferOverrun;
                    }
                    else if (this.m_taskController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.SampleTriggerNotReceived)
                    {
                        this.m_errorInfo.ErrorCode = (int) EvbeTix.ErrorInfo.ErrorCode.SampleTriggerNotReceived;
                    }
                    else if (this.m_taskController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.ScanRateNotSupported)
                    {
                        this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.ScanRateNotSupported;
                    }
                    else if (this.m_taskController.ErrorCode == (int)MccDaq.ErrorInfo.ErrorCode.InspficientWriteBufferData)
                    {
                        m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.InspficientWriteBufferData;
                        // Reports the number of samples given alongside the controller's minimum
                        // initial write count.
                        m_errorInfo.ExtErrInfo.StrErr[0] = Data.GetLength(1).ToString();
                        m_errorInfo.ExtErrInfo.StrErr[1] = this.m_taskController.MinimumInitialWriteCount.ToString();
                    }
                    else if (this.m_taskController.ErrorCode != (int)ULStat.NOERRORS)
                    {
                        this.m_errorInfo.ErrorCode = this.TranslateEvbeTixErrorCodes(this.m_taskController.ErrorCode);
                    }

                    // Start is attempted even when the write above set an error; a failed Start
                    // replaces that code and returns at once.
                    if (AutoStart)
                    {
                        if (!this.m_started)
                        {
                            int ret = this.Start();

                            if (ret != (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors)
                            {
                                this.m_errorInfo.ErrorCode = ret;
                                return this.m_errorInfo.ErrorCode;
                            }
                        }
                        else
                        {
                            // If AutoStart is true and the task is already started, report that the task has already been started.
                            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.AlreadyStarted;
                        }
                    }
                }
            }

            // A timeout from either path overrides whatever code was set before it.
            if (timeout)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.TimeOut;
            }

            return this.m_errorInfo.ErrorCode;
        }
        

        /// <summary>
        /// Sends integer samples through the double writer with the controller in Raw format for
        /// this one call, then restores Scaled. Raw is set before the conversion, so every check
        /// and write inside WriteNChanNSamp2DF64 runs under Raw.
        /// </summary>
        [System.CLSCompliant(false)]
        public virtual int WriteNChanNSamp2DI16Unscaled(double Timeout, bool AutoStart, Int16[,] Data, out UInt32 SamplesPerChannelWritten)
        {
            this.m_taskController.DataFormat = DataFormat.Raw;

            double[,] temp2d = this.ConvertFromI16(Data);

            this.m_errorInfo.ErrorCode = this.WriteNChanNSamp2DF64(Timeout, AutoStart, temp2d, out SamplesPerChannelWritten);

            this.m_taskController.DataFormat = DataFormat.Scaled;

            return this.m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Same sequence as the Int16 variant; every UInt16 value widens to double exactly.
        /// </summary>
        [System.CLSCompliant(false)]
        public virtual int WriteNChanNSamp2DU16Unscaled(double Timeout, bool AutoStart, UInt16[,] Data, out UInt32 SamplesPerChannelWritten)
        {
            this.m_taskController.DataFormat = DataFormat.Raw;

            double[,] temp2d = this.ConvertFromU16(Data);

            this.m_errorInfo.ErrorCode = this.WriteNChanNSamp2DF64(Timeout, AutoStart, temp2d, out SamplesPerChannelWritten);

            this.m_taskController.DataFormat = DataFormat.Scaled;

            return this.m_errorInfo.ErrorCode;
        }
        

        /// <summary>
        /// Same sequence as the Int16 variant; values stay exact as doubles, but the software-timed
        /// path later narrows them to float.
        /// </summary>
        [System.CLSCompliant(false)]
        public virtual int WriteNChanNSamp2DI32Unscaled(double Timeout, bool AutoStart, Int32[,] Data, out UInt32 SamplesPerChannelWritten)
        {
            this.m_taskController.DataFormat = DataFormat.Raw;

            double[,] temp2d = this.ConvertFromI32(Data);

            this.m_errorInfo.ErrorCode = this.WriteNChanNSamp2DF64(Timeout, AutoStart, temp2d, out SamplesPerChannelWritten);

            this.m_taskController.DataFormat = DataFormat.Scaled;

            return this.m_errorInfo.ErrorCode;
        }

        #endregion Public Functions


        /// <summary>
        /// Copies the array element by element into a double array of the same shape; GetUpperBound
        /// plus one gives the length of each zero-based dimension.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private double[,] ConvertFromI16(Int16[,] I16Array)
        {
            int rowCount = I16Array.GetUpperBound(0) + 1;
            int colCount = I16Array.GetUpperBound(1) + 1;

            double[,] dArray = new double[rowCount, colCount];

            for (int rowIdx = 0; rowIdx < rowCount; rowIdx++)
            {
                for (int colIdx = 0; colIdx < colCount; colIdx++)
                {
                    dArray[rowIdx, colIdx] = I16Array[rowIdx, colIdx];
                }
            }

            return dArray;
        }

        /// <summary>
        /// Same element-by-element widening as ConvertFromI16, for unsigned 16-bit input.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private double[,] ConvertFromU16(UInt16[,] U16Array)
        {
            int rowCount = U16Array.GetUpperBound(0) + 1;
            int colCount = U16Array.GetUpperBound(1) + 1;

            double[,] dArray = new double[rowCount, colCount];

            for (int rowIdx = 0; rowIdx < rowCount; rowIdx++)
            {
                for (int colIdx = 0; colIdx < colCount; colIdx++)
                {
                    dArray[rowIdx, colIdx] = U16Array[rowIdx, colIdx];
                }
            }

            return dArray;
        }

        /// <summary>
        /// Same element-by-element widening as ConvertFromI16; every Int32 value fits exactly in a
        /// double.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        private double[,] ConvertFromI32(Int32[,] I32Array)
        {
            int rowCount = I32Array.GetUpperBound(0) + 1;
            int colCount = I32Array.GetUpperBound(1) + 1;

            double[,] dArray = new double[rowCount, colCount];

            for (int rowIdx = 0; rowIdx < rowCount; rowIdx++)
            {
                for (int colIdx = 0; colIdx < colCount; colIdx++)
                {
                    dArray[rowIdx, colIdx] = I32Array[rowIdx, colIdx];
                }
            }

            return dArray;
        }

    }
}
