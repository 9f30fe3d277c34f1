/*
 * Runs the counter-input side of a data-acquisition device: it collects counter channels,
 * configures each counter by its chip type, and returns counts, frequencies, periods, pulse
 * widths, timings and encoder positions. AddChannel validates and appends channels,
 * ProcessChannels sizes the per-channel state and picks hardware or software scan rates, and Start
 * then runs either a hardware-paced background scan into a driver buffer or software-paced threads
 * that fill swPacedCounterBuffer. GetNextScanData and GetNextScanBlock read scans back and turn
 * raw counts into the chosen units, while SingleIO configures counters on demand and reads one
 * value per channel. The pacing threads and the readers share write and read indices and the
 * raw-count arrays, guarded by m_swPacedDataMutex. Start takes a task mutex that Stop or
 * ReleaseResourcesForFiniteScan gives back.
 */
#region Using directives

using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System;
using System.Diagnostics;
using System.Reflection;

using ULStat;

#endregion

namespace EvbeTix
{
    /// <summary>
    /// Fixes the function type to counter input in the base constructor and relies on base members
    /// (channelInfoList, functionInfo, ulSynchronizer, Status) for device access. ErrorCode acts as
    /// the shared failure flag: most steps check it before going on, and once it is set, later
    /// configuration and reads are skipped until something resets it.
    /// </summary>
    [Obfuscation(Exclude=true, ApplyToMembers=true)]
    public class CiDaqController : MccDaqController
    {

    #region Constants

    /// <summary>
    /// Multiplier for the continuous hardware scan buffer in StartPacedCounter: the buffer holds 32
    /// times the packets needed for one scan before it is doubled further.
    /// </summary>
    private const int CountUpDown = 32;
    /// <summary>
    /// Bit masks tested against quadCounterStatus in Get7266CountValue to detect that the
    /// quadrature counter crossed below zero or above its maximum.
    /// </summary>
    private const int encoderUnderflow = 1;
    private const int encoderOverflow = 2;

    // counter register offsets used with CLoad32
    private const int minLimitRegister = 900;
    /// <summary>
    /// Each register number is the base plus the channel number, so channel 3's maximum limit goes
    /// to register 1003, its output value 1 to register 1203, and its initial count to register 3
    /// (loadRegister 0 plus 3).
    /// </summary>
    private const int maxLimitRegister = 1000;
    private const int outputValue0Register = 1100;
    private const int outputValue1Register = 1200;
    private const int loadRegister = 0;

    // error codes
    private const int errorBadChanTypeNative = 22;
    /// <summary>
    /// Codes stored in ErrorCode when a check or a driver step fails. The native bad-channel-type
    /// code above is translated into errorLoadingCountBackground when a counter load fails during a
    /// software-paced start.
    /// </summary>
    private const int errorNoBoardAtNum = 3000;
    private const int errorDuplicateChannel = 3002;
    private const int errorBadChanType = 3007;
    private const int errorBadFunction = 3008;
    private const int errorBadBoardNumber = 3013;
    private const int errorNotSupportedInFunction = 3015;
    private const int errorBadChanNum = 3025;
    private const int errorBadMeasurementType = 3066;
    private const int errorBadFreqUnits = 3079;
    private const int errorBadPeriodUnits = 3080;
    private const int errorEncoderGroupConflict = 3082;
    private const int errorMeasurementTimeTooShort = 3106;
    private const int errorMeasurementTimeUnsettable = 3108;
    private const int errorNotAvailableInSingleIO = 3109;
    private const int errorFirmwareStatus = 3123;
    private const int errorTransactionFailed = 3125;
    private const int errorLoadingCountBackground = 3135;
    private const int errorBadPulseWidthUnits = 3152;
    private const int errorBadTimingModeUnits = 3153;
	#endregion Constants

    #region Fields

      /// <summary>
      /// Ring buffer of software-paced results, totalCount entries long and interleaved by channel,
      /// so entry k belongs to list channel k % channelCount. The pacing thread writes at
      /// swPacedWriteIndex and the readers take values from swPacedReadIndex, both wrapping to 0 at
      /// totalCount. It is allocated only in buffered pacing mode.
      /// </summary>
      private double[] swPacedCounterBuffer;
      private long[] m_previousVirtualCount;
      private long[] m_previousTicks;
      private bool[] m_countingStarted;
      /// <summary>
      /// Number of completed measurement passes in MeasurementLoopThread; a continuous scan wraps
      /// it at the ring's scan capacity, and a finite scan ends when channelCount times this value
      /// equals totalCount.
      /// </summary>
      private long m_measurementCount;
      /// <summary>
      /// The starter resets the wait handle, starts the measurement thread and blocks on the handle
      /// until the thread has set Status to Running and signalled, so Start returns only after the
      /// measurement task reports Running.
      /// </summary>
      private Thread m_measurementThread;
      private AutoResetEvent _measurementLoopWaitHandle = new AutoResetEvent(false);
      /// <summary>
      /// Last measurement time that CheckMeasurementTime validated for each channel; the timed
      /// check runs again only when a channel's MeasurementTime differs from this value.
      /// ProcessChannels fills it with zeros, so the first check runs for any non-zero time.
      /// </summary>
      private double[] m_previousMeasurementTime;
      /// <summary>
      /// Set to true by ProcessChannels and Stop and cleared by SingleIO once every channel reports
      /// Configured.
      /// </summary>
      private bool checkCounterConfiguration;

      /// <summary>
      /// Settings passed unchanged to Config9513 in LoadCounter and SingleIO; only recycleMode and
      /// outputControl start non-zero, and the others remain zero since nothing shown assigns them.
      /// </summary>
      private int recycleMode = 1;
      private int gateControl;
      private int specialGate = 0;
      private int reload;
      private int bcdMode;
      private int countDirection;
      private int outputControl = 2;
      /// <summary>
      /// Serializes UpdateStatus so that two callers cannot interleave the previousIndex and
      /// ScanCount bookkeeping.
      /// </summary>
      protected object updateStatusLock = new object();

      /// <summary>
      /// Status word filled by CStatus in Get7266CountValue and tested there with the underflow and
      /// overflow bit masks.
      /// </summary>
      private uint quadCounterStatus;
    #endregion

      // Create a new Daq object.
      public CiDaqController(int deviceID) : base(deviceID, GalsarenDaq.FunctionType.Ci)
      {
         // The stopwatch is shared by the pacing loops and GetCounterMeasurement, which each reset
         // or start it and keep their window start in previousSwPacerTicks.
         swPacerStopWatch = new Stopwatch();
         if (ErrorCode == ERRORCODE.NoErrors)
         {
            // Takes the number from the first counter-channel resource that belongs to this
            // device. For a resource named "Ci3" the two characters "Ci" are removed, leaving "3",
            // so firstCounterIndex becomes 3; later matches are ignored because of the break.
            for (int i = 0; i < resourceInfos.Length; i++)
            {
               if (resourceInfos[i].type == GalsarenDaq.ResourceType.CiChannel
                   && resourceInfos[i].deviceID == deviceID)
               {
                  // Remove throws if "Ci" is absent (IndexOf gives -1), and Convert.ToInt32 throws
                  // if the rest is not a number, so resource names must keep that form.
                  firstCounterIndex = Convert.ToInt32(resourceInfos[i].name.Remove(resourceInfos[i].name.IndexOf("Ci"), 2));
                  break;
               }
            }
             // Composite-input devices report digital edge and level trigger support, which
             // SetTrigger later turns into trigger type codes.
             if (GalsarenDaq.IsCompositeInputDevice(deviceID))
             {
                 triggerInfo.basicDigitalEdgeTriggerSupport = true;
                 triggerInfo.basicDigitalLevelTriggerSupport = true;
             }
         }
         // Set whether or not the device lookup above succeeded.
         canUsePacer = true;

         if (DaqDevInfoApi.Instance.SupportsHardwareCounterMeasurements(deviceType))
         {
             _supportsInternalHardwareMeasurements = true;
         }

         // The maximum count, read as unsigned, sets the width of the virtual counter: 0xFFFF
         // selects 16 bits, 0xFFFFFF selects 24 and 0xFFFFFFFF selects 32. A maxCount stored as
         // int -1 is 0xFFFFFFFF once cast, so it selects 32 bits. Any other value leaves
         // VirtualCounterSize as it was.
         switch ((uint)FunctionInfo.maxCount)
         {
            case 0xFFFF:
               VirtualCounterSize = EvbeTix.VirtualCounterSize.SixteenBits;
               break;
            case 0xFFFFFF:
               VirtualCounterSize = EvbeTix.VirtualCounterSize.TwentyFourBits;
               break;
            case 0xFFFFFFFF:

               VirtualCounterSize = EvbeTix.VirtualCounterSize.ThirtyTwoBits;
               break;
         }
      }

      /// <summary>
      /// Prepares per-channel state for a new channel list and picks the scan rate limits; it must
      /// run before Start because Start and the read methods index the arrays it allocates.
      /// </summary>
      public override void ProcessChannels()
      {
         // A failed list check returns at once and leaves all earlier state and ErrorCode
         // untouched.
         if (!CheckChannelList())
            return;

         ErrorCode = ERRORCODE.NoErrors;

         channelCount = channelInfoList.Count;

         // For a hardware-paced scan the channel span is the lowest through the highest channel
         // number, and gaps count: channels 1 and 3 give firstChannel 1 and lastChannel 3, so
         // three counters are scanned even though only two are in the list.
         if (functionInfo.pacerSupport && !pacerOverride)
         {
            firstChannel = Int32.MaxValue;
            lastChannel = Int32.MinValue;
            for (int i = 0; i < channelInfoList.Count; i++)
            {
               if (firstChannel > channelInfoList[i].Channel)
                  firstChannel = channelInfoList[i].Channel;

               if (lastChannel < channelInfoList[i].Channel)
                  lastChannel = channelInfoList[i].Channel;
            }
            // The rate bounds come from the device's hardware or software pacing limits; Start
            // clamps a requested rate against them.
            maxScanRate = functionInfo.maxHWPacedRate;
            minScanRate = functionInfo.minHWPacedRate;
         }
         else
         {
            channelCount = channelInfoList.Count;
            minScanRate = functionInfo.minSWPacedRate;
            maxScanRate = functionInfo.maxSWPacedRate;
         }

         // Every per-channel array is sized by the list count and cleared, and every encoder
         // starts with its angle referenced from zero, so each new channel list starts from a
         // clean state.
         m_previousTicks = new long[channelInfoList.Count];
         m_previousVirtualCount = new long[channelInfoList.Count];
         m_countingStarted = new bool[channelInfoList.Count];
         m_encoderAngleReference = new EncoderAngleReference[channelInfoList.Count];
         m_previousEncoderCount = new int[channelInfoList.Count];

         for (int i = 0; i < channelInfoList.Count; i++)
         {
            m_previousTicks[i] = 0;
            m_previousVirtualCount[i] = 0;
            m_countingStarted[i] = false;
            m_encoderAngleReference[i] = EncoderAngleReference.FromZero;
            m_previousEncoderCount[i] = 0;
         }
         m_previousMeasurementTime = new double[channelInfoList.Count];

         // Forces counters to be checked and configured again for the new list.
         checkCounterConfiguration = true;

         // The mutex name is built from the device number and one of two prefixes chosen only by
         // the first channel's counter type, so two controllers on the same device with the same
         // first-channel kind compete for the same mutex.
         if (channelInfoList[0].Mask == (int)GalsarenDaq.CounterType.CtrScan)
            taskMutex = new TaskMutex("MCC-Daq CiScan Dev#" + deviceID.ToString(CultureInfo.InvariantCulture));
         else
            taskMutex = new TaskMutex("MCC-Daq CioScan Dev#" + deviceID.ToString(CultureInfo.InvariantCulture));

         // The base processing runs last, after the per-channel arrays it may rely on exist.
         base.ProcessChannels();
      }

      /// <summary>
      /// Runs the scan-counter configuration check over the whole list after the channels have been
      /// processed.
      /// </summary>
      public override void PostProcessChannels()
      {
         CheckScanCounterConfiguration(channelInfoList);
      }

      /// <summary>
      /// Validates, picks the effective scan rate, resets the virtual counts and starts either the
      /// hardware-paced or the software-paced counter; the adjusted rate is written back through
      /// scanRate.
      /// </summary>
      public override void Start(ref float scanRate, int numberOfScans)
      {
         if (!OkToStart())
            return;
         if (!CheckChannelList())
            return;

         // Without internal hardware measurement, a frequency or period scan cannot run faster
         // than one scan per two measurement windows. With a MeasurementTime of 0.1 s the cap is 1
         // / (2 × 0.1) = 5 scans per second, and only the first channel's time is used.
         if (!CanDoInternalHardwareMeasurements)
         {
             if (counterMeasurement == CounterMeasurement.Frequency || counterMeasurement == CounterMeasurement.Period)
             {
                 maxScanRate = 1 / (2 * (float)channelInfoList[0].ExtendedCiInfo.MeasurementTime);
                 if (scanRate > maxScanRate)
                     scanRate = maxScanRate;
             }
         }
         
         // The base start may adjust the rate or set an error; on error the method returns before
         // taking the task mutex.
         base.Start(ref scanRate, numberOfScans);
         if (ErrorCode != ERRORCODE.NoErrors)
            return;

         // The mutex stays held while the task runs; the error path below, Stop and
         // ReleaseResourcesForFiniteScan release it.
         if (!AcquireTaskMutex(taskMutex))
            return;

         // Frequency on a device whose composite input type is not 1 forces software pacing and
         // replaces the caller's rate with 1 / (2 × MeasurementTime). A 0.25 s window gives 2
         // scans per second, written back through the ref parameter.
         if (counterMeasurement == CounterMeasurement.Frequency && DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) != 1)
         {
            pacerOverride = true;
            scanRate = (float)(1.0 / (2.0 * channelInfoList[0].ExtendedCiInfo.MeasurementTime));
            this.scanRate = scanRate;
         }
         else if (functionInfo.pacerSupport && !pacerOverride)
         {
            // Clamps the request between the hardware minimum and maxScanRate: a request of 50000
            // with a maximum of 10000 becomes 10000, and 0.1 with a minimum of 1 becomes 1.
            this.scanRate = (float)Math.Max(functionInfo.minHWPacedRate, Math.Min(scanRate, maxScanRate));
         }
         else
         {
            this.scanRate = scanRate;
         }

         // The driver needs a whole rate of at least 1: 0.4 rounds to 0 and is raised to 1, and
         // 2.5 rounds to even, giving 2.
         daqScanRate = Math.Max((int)Math.Round(this.scanRate), 1);

         // reset the counter
         m_maxVirtualCount = (long)Math.Pow(2.0, (double)(int)virtualCounterSize) - 1;
         // The enum value of virtualCounterSize is used as the bit count for m_maxVirtualCount.
         // Each channel's virtual count then starts at its InitialCount while the raw counter
         // readings start at zero, so the first GetVirtualCount call measures from the initial
         // count.
         m_virtualCount = new long[channelInfoList.Count];
         m_currentULCount = new int[channelInfoList.Count];
         m_previousULCount = new int[channelInfoList.Count];

         for (int i = 0; i < channelInfoList.Count; i++)
         {
            m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
            m_previousULCount[i] = m_currentULCount[i] = 0;
         }
         // The same pacer test as in ProcessChannels decides which start path runs, so
         // pacerOverride set above sends a frequency scan to the software path.
         if (functionInfo.pacerSupport && !pacerOverride)
            StartPacedCounter(daqScanRate, numberOfScans);
         else
            StartNonPacedCounter(daqScanRate, numberOfScans);

         // A failed start marks the task as errored and gives the mutex back so that a later Start
         // can take it again.
         if (ErrorCode != ERRORCODE.NoErrors)
         {
            Status = GalsarenDaq.Status.Error;
            ReleaseTaskMutex(taskMutex);
            return;
         }

         // Set only after a start that raised no error.
         initialized = true;
      }

      /// <summary>
      /// Starts a software-paced task: it sizes the result storage, loads each counter on devices
      /// whose composite input type is not 1, then starts either pacing threads for count-edges and
      /// encoder channels or a measurement thread for frequency, period, pulse-width and timing
      /// channels.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected void StartNonPacedCounter(int scanRate, int numberOfScans)
      {
         // buffered selects the scan-loop threads and islock the measurement thread; when neither
         // is set, no thread is started but TaskRunning is still set below.
         bool buffered = false, islock = false;
         previousULCount = new int[channelCount];

         // Zero scans means a continuous scan whose ring holds nonPacedSampleSize scans; with 1000
         // scans and 3 channels it has 3000 entries. A positive count sizes the buffer to exactly
         // that many scans and marks the scan finite.
         if (numberOfScans == 0)
         {
            totalCount = nonPacedSampleSize * channelCount;
            m_finiteScan = false;
         }
         else
         {
            totalCount = numberOfScans * channelCount;
            m_finiteScan = true;
         }

         // Non-buffered mode keeps only the latest value per channel in dataBufferInXfer, while
         // buffered mode allocates the ring and resets both indices to its start.
         if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
         {
            dataBufferInXfer = new float[channelCount];
            countValueInit = new long[channelCount];
            countValueStore = new long[channelCount];
         }
         else
         {
            swPacedCounterBuffer = new double[totalCount];
            swPacedWriteIndex = 0;
            swPacedReadIndex = 0;
         }

         // Counters are loaded in list order and the first failure returns before any thread
         // starts. Encoders get their initial position, and other counters are loaded with the
         // maximum count.
         if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) != 1)
         {
            for (int i = 0; i < channelCount; i++)
            {
                if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
                    ErrorCode = LoadEncoderInitialPosition(channelInfoList[i]);
                else
                    LoadCounter(channelInfoList[i].Channel, functionInfo.maxCount);
                if (ErrorCode != ERRORCODE.NoErrors)
                {
                    // The native bad-channel-type code is reported as a background-load failure so
                    // that callers see a counter-input error code.
                    if (ErrorCode == errorBadChanTypeNative)
                        ErrorCode = errorLoadingCountBackground;
                    return;
                }
            }
         }

         // The loop stops at the first channel of either kind, so list order decides: with
         // [Frequency, CountEdges] the measurement thread runs, and with [CountEdges, Frequency]
         // the scan-loop threads run.
         foreach (GalsarenDaq.ChannelInfo channelInfo in ChannelInfoList)
         {
            if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges
                || channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
            {
               buffered = true;
               break;
            }

            if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency
                || channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Period
                || channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth
                || channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Timing)
            {
               m_measurementCount = 0;
               islock = true;
               break;
            }
         }
         
         // The rounded integer rate replaces the float rate stored by Start.
         this.scanRate = scanRate;
         TaskRunning = true;
         scanStartTime = Utility.GetCurrentTime();

         // The pacing target is the scan period in milliseconds and the default sleep is half of
         // it, but at least 1 ms: 100 scans per second gives a 10 ms target and a 5 ms sleep.
         if (buffered)
         {
            previousSwPacerTicks = 0;
            swPacerTargetTime = 1000.0 / (double)scanRate;
            swPacerStopWatch.Reset();
            if (!pacerThreadSleepTimeOverride)
               pacerThreadSleepTime = (int)Math.Max(1.0f, 1000.0f / (2 * scanRate));
            // Buffered mode uses one thread that both reads and paces, while non-buffered mode
            // splits the work into a reading loop and a separate pacer thread.
            if (m_softwarePacingMode == SoftwarePacingMode.Buffered)
            {
               scanLoop = new Thread(new ThreadStart(BufferedScanLoopThread));
               scanLoop.Start();
            }
            else // NonBuffered
            {
               scanLoop = new Thread(new ThreadStart(NonBufferedScanLoopThread));
               scanPacer = new Thread(new ThreadStart(ScanPacerThread));
               scanLoop.Start();
               scanPacer.Start();
            }
         }
         else if (islock)
         {
            // The measurement window in milliseconds comes from the first channel's
            // MeasurementTime, e.g. 0.5 s gives 500 ms. WaitOne blocks until the thread has set
            // Status to Running, so the caller never sees an idle status right after the start.
            _measurementLoopWaitHandle.Reset();
            previousSwPacerTicks = 0;
            swPacerTargetTime = 1000.0 * channelInfoList[0].ExtendedCiInfo.MeasurementTime;
            swPacerStopWatch.Reset();
            m_measurementThread = new Thread(new ThreadStart(MeasurementLoopThread));
            m_measurementThread.Start();
            _measurementLoopWaitHandle.WaitOne();
         }
      }

      /// <summary>
      /// Configures and loads one counter chosen by channel number, branching on the counter chip
      /// type in Mask, then waits until the reading shows that the load took effect; only an
      /// observed load marks the channel Configured.
      /// </summary>
      protected void LoadCounter(int counterNumber, int loadValue)
      {
         int ctrValueRead = 0;
         // The base raw-count array is reallocated, which clears previous readings for every
         // channel on each call.
         previousULCount = new int[channelCount];

         // determine channel index to use later
         int index = 0;
         // Finds the list entry for the counter. With no match, index stays 0 and the channelInfo
         // field keeps whatever it held before, so counterNumber must be a channel in the list.
         for (int cCount = 0; cCount < channelInfoList.Count; cCount++)
         {
            if (channelInfoList[cCount].Channel == counterNumber)
            {
               channelInfo = ChannelInfoList[cCount];
               index = cCount;
               break;
            }
         }

         // The chip's source argument cycles 1 to 5 across channel numbers: channel 1 gives 1,
         // channel 5 gives 5 and channel 7 gives ((7 − 1) % 5) + 1 = 2.
         if (channelInfo.Mask == (int)GalsarenDaq.CounterType.Ctr9513)
         {
            ErrorCode = ulSynchronizer.Config9513(deviceID, channelInfo.Channel, gateControl, (int)channelInfo.ExtendedCiInfo.EdgeDetection,
                                        ((channelInfo.Channel - 1) % 5) + 1, specialGate, reload, recycleMode, bcdMode, countDirection,
                                        outputControl);

            // read in return value to make sure new load will arrive above this count
            if (ErrorCode == ERRORCODE.NoErrors)
            {
               ulSynchronizer.CIn(deviceID, channelInfo.Channel, ref ctrValueRead);
               ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfo.Channel, (uint)loadValue);
            }
         }
         else if (channelInfo.Mask == (int)GalsarenDaq.CounterType.Ctr8254)
         {
            // Reads the count before the configuration so that WaitForLoadValue has a value to
            // compare the loaded count against.
            ulSynchronizer.CIn(deviceID, channelInfo.Channel, ref ctrValueRead);
            ErrorCode = ulSynchronizer.Config8254(deviceID, channelInfo.Channel);
            if (ErrorCode == ERRORCODE.NoErrors)
               ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfo.Channel, (uint)loadValue);
         }
         else if (channelInfo.Mask == (int)GalsarenDaq.CounterType.CtrEvent)
         {
            loadValue = 0;
            // only load a zero into the counter
            ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfo.Channel, (uint)loadValue);
         }
         else if (channelInfo.Mask == (int)GalsarenDaq.CounterType.CtrScan)
         {
            loadValue = 0;
            // only clear the counter
            ErrorCode = ulSynchronizer.CClear(deviceID, channelInfo.Channel);
         }
         else if (channelInfo.Mask == (int)GalsarenDaq.CounterType.Ctr7266)
         {
            // The quadrature counter is only configured here; with no read, ctrValueRead stays 0,
            // and ErrorCode reflects the configuration result.
            ConfigureQuadCounterForQuadratureDecoding(index);
         }

         // Encoders skip the wait. For other types the wait compares new readings with
         // ctrValueRead and stores the previous and current raw counts for this channel's index.
         if (ErrorCode == ERRORCODE.NoErrors && channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
         {
            bool didLoad = WaitForLoadValue(channelInfoList[index], ctrValueRead, ref m_previousULCount[index], out m_currentULCount[index]);
            if (didLoad)
            {
               channelInfoList[index].ExtendedCiInfo.Configured = true;
            }
         }
      }

      /// <summary>
      /// Starts a hardware-paced background scan: it sizes the driver buffer, stops any running
      /// background operation, configures every counter, applies an optional trigger and external
      /// clock, starts the scan and records the timing values that the read methods advance.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected void StartPacedCounter(int scanRate, int numberOfScans)
      {
         usingPacer = true;
         GalsarenDaq.Status status = GalsarenDaq.Status.Idle;
         // The span includes channel numbers that are not in the list, because the driver scans a
         // contiguous counter range.
         int channelRange = lastChannel - firstChannel + 1;

         // A finite scan stores exactly scans × span entries; 100 scans over 3 counters needs 300.
         if (numberOfScans > 0)
         {
            options = GalsarenDaq.Options.Background; //Finite scan
            totalCount = numberOfScans * channelRange;
         }
         else
         {
            options = GalsarenDaq.Options.Background | GalsarenDaq.Options.Continuous; //Continuous scan
            int packetsPerScan;
            // Continuous sizing: enough packets per scan to cover the minimum buffer or the scan
            // rate, times 32, then doubled until it holds at least two seconds of data. With
            // minBufferSize 256, rate 100, packetSize 32 and span 2: 100 ≤ 256, so ceil(256 / 64)
            // = 4 packets, and totalCount = 32 × 4 × 64 = 8192, which already exceeds 2 × 100 × 2
            // = 400.
            if (daqScanRate <= functionInfo.minBufferSize)
            {
               packetsPerScan = (int)Math.Ceiling((double)functionInfo.minBufferSize / (functionInfo.packetSize * channelRange));
            }
            else
            {
               packetsPerScan = (int)Math.Ceiling((double)daqScanRate / (functionInfo.packetSize * channelRange));
            }
            
            totalCount = CountUpDown * (packetsPerScan * (functionInfo.packetSize * channelRange));
            while ((totalCount) < (2 * scanRate * channelCount))
            {
               totalCount = (totalCount * 2);
            }
         }

         // Any background operation still running is stopped before the buffer of 32-bit entries
         // is allocated.
         ulSynchronizer.StopBackground(deviceID, functionType); //Stop the Scan
         memory.Allocate32(totalCount);

         int quadCount = 0;
         int countEdgeCount = 0;
         foreach (GalsarenDaq.ChannelInfo channelInfo in channelInfoList)
         {
             if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges)
                countEdgeCount++;
            if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
               quadCount++;
         }
         //configure
         for (int i = 0; i < channelInfoList.Count && ErrorCode == ERRORCODE.NoErrors; i++)
         {
             // The loop stops at the first error. Each encoder channel visited reconfigures the
             // scan counters for the whole list before its own initial position is loaded.
             if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
             {
                 ConfigureScanCountersForQuadratureDecoding(channelInfoList);
                 if (ErrorCode == ERRORCODE.NoErrors)
                     ErrorCode = LoadEncoderInitialPosition(channelInfoList[i]);
             }
             else
             {
                 int initialCountBehavior = 0;
                 // On composite type 1, a count-edges channel that neither recycles nor has range
                 // limits is given a range limit with a maximum of 2^32 − 1 = 4294967295. The
                 // change is written into the channel's settings and persists after the scan.
                 if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                 {
                     if ((channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges) && (!channelInfoList[i].ExtendedCiInfo.Recycle) && (!channelInfoList[i].ExtendedCiInfo.RangeLimitOn))
                     {
                         channelInfoList[i].ExtendedCiInfo.RangeLimitOn = true;
                         channelInfoList[i].ExtendedCiInfo.MaxLimitReg = Convert.ToUInt64(Math.Pow(2, 32) - 1);

                     }
                 }

                 // The initial-count mode stays 0 unless the device does internal hardware
                 // measurements.
                 if (CanDoInternalHardwareMeasurements)
                 {
                     initialCountBehavior = GetScanCounterConfigMode(channelInfoList[i].ExtendedCiInfo); 
                 }
                 // The scan configuration passes the channel's MapChannel as the mapped counter.
                 ErrorCode = ulSynchronizer.CConfigScan(deviceID, (short)channelInfoList[i].Channel, (int)initialCountBehavior,
                     (int)channelInfoList[i].ExtendedCiInfo.DebounceTime, (int)channelInfoList[i].ExtendedCiInfo.DebounceMode,
                    (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection, (int)channelInfoList[i].ExtendedCiInfo.MeasurementTickSize,
                    channelInfoList[i].ExtendedCiInfo.MapChannel);

                 // Limit, output and initial-count registers are written straight through CbwApi
                 // only for composite type 1, and the results of these writes are not checked.
                 if ((ErrorCode == ERRORCODE.NoErrors) && (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1))
                 {
                     CbwApi.Instance.CLoad32(deviceID, minLimitRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MinLimitReg);
                     CbwApi.Instance.CLoad32(deviceID, maxLimitRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MaxLimitReg);
                     CbwApi.Instance.CLoad32(deviceID, outputValue0Register + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal0Reg);
                     CbwApi.Instance.CLoad32(deviceID, outputValue1Register + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal1Reg);

                     CbwApi.Instance.CLoad32(deviceID, loadRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.InitialCount);

                     // A non-zero initial count sets NoClear so that the scan start keeps the
                     // loaded value.
                     if (channelInfoList[i].ExtendedCiInfo.InitialCount != 0)
                         options |= GalsarenDaq.Options.NoClear; //Do not clear counter before starting scan
                 }
             }
         }

         // A trigger is requested only when a basic trigger type is set, and ExtTrigger is added
         // even if SetTrigger returned an error, since that error ends the start at the next
         // check.
         if (ErrorCode == ERRORCODE.NoErrors && m_basicTrigger.Type != BasicTriggerType.None)
         {
            ErrorCode = SetTrigger();
            options |= GalsarenDaq.Options.ExtTrigger;
         }

         if (ErrorCode == ERRORCODE.NoErrors)
         {
            if (externalClock)
               options |= GalsarenDaq.Options.ExtClock;

            // The scan is tried with the 32-bit counter option first; on any error it is retried
            // once without it, and ErrorCode keeps the retry's result. The driver may change
            // daqScanRate through the ref argument.
            ErrorCode = ulSynchronizer.CiScan(deviceID, firstChannel, lastChannel, totalCount, ref daqScanRate, memory.Handle, options | GalsarenDaq.Options.Ctr32Bit);
             if (ErrorCode != ERRORCODE.NoErrors)
             {
                 ErrorCode = ulSynchronizer.CiScan(deviceID, firstChannel, lastChannel, totalCount, ref daqScanRate, memory.Handle, options);
             }


            if (ErrorCode == ERRORCODE.NoErrors)
            {
               // set last scan time to begin the scan time incrementing
               scanStartTime = Utility.GetCurrentTime();
               m_sampleScanTime = (decimal)System.DateTime.Now.Ticks / new decimal(10000000);
               m_sampleScanTime = m_sampleScanTime - lvDateTimeSeconds;
               m_intervalTicks = 1.0 / daqScanRate;
               m_lastScanTime = m_sampleScanTime;
               scanRate = daqScanRate;

               // The first status query sets the baseline index that UpdateStatus compares later
               // readings against.
               ErrorCode = ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
               Status = status;
               previousIndex = currentIndex;

               TaskRunning = true;
            }
         }

         // AutoStatus starts periodic status updates once the scan is running.
         if (AutoStatus)
            StartAutoStatus();
      }

      /// <summary>
      /// Sets up a quadrature counter from the channel's decoding type and Z-index mode, then
      /// writes 0 to a per-counter command register. The encoding argument is 2 raised to the
      /// decoding-type enum value, so an enum value of 2 gives 4.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
        protected void ConfigureQuadCounterForQuadratureDecoding(int index)
        {
            int startValue = 0, innerMultiplier = 2, arm = 1, disarm = 0, ctr7267command = 601, enable = 1;
            int counter = channelInfoList[index].Channel;
            ZIndexMode zCommand = channelInfoList[index].ExtendedCiInfo.ZIndexMode;
            int encodingType = (int)Math.Pow(2.0, (double)((int)channelInfoList[index].ExtendedCiInfo.DecodingType));
            // Disabled, LatchCounter and ResetCounter map to 0, 2 and 3. Any other mode keeps the
            // default of 1.
            if (zCommand == ZIndexMode.Disabled) enable = 0;
            if (zCommand == ZIndexMode.LatchCounter) enable = 2;
            if (zCommand == ZIndexMode.ResetCounter) enable = 3;

            ErrorCode = ulSynchronizer.Config7266(deviceID, counter, encodingType, startValue, innerMultiplier, enable, 0, arm, disarm);
            // The command register number is 601 plus the counter number minus 1, so counter 1
            // uses 601 and counter 2 uses 602; it is written only when the configuration
            // succeeded.
            if (ErrorCode == ERRORCODE.NoErrors)
            {
                //disarm counter
                ErrorCode = ulSynchronizer.CLoad(deviceID, ctr7267command + counter - 1, 0);
            }
        }

      /// <summary>
      /// This methods gets a requested measurement from an hardware counter.
      /// </summary>
      /// <param name="channelInfoListIndex">index into global count Array channelInfoList</param>
      /// <param name="timeOut">If the measurement takes longer than this timeout in milliseconds 
      /// then timedOut will be set to true</param>
      /// <returns>measurement result</returns>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected double GetCounterMeasurement(int channelInfoListIndex, double timeOut, ref bool timedOut)
      {
        int ctrValueRead = 0;
        int tempCount = 0;
        uint indexVal = 0;
        double measurement = 0;

         // The units are read up front for the software path, which applies them after the
         // counting window.
         CounterMeasurement measurementType = channelInfoList[channelInfoListIndex].ExtendedCiInfo.MeasurementType;
         FrequencyUnits freqUnits = channelInfoList[channelInfoListIndex].ExtendedCiInfo.FrequencyUnits;
         PeriodUnits periodUnits = channelInfoList[channelInfoListIndex].ExtendedCiInfo.PeriodUnits;

         // If ErrorCode is already set, nothing is read and 0 is returned.
         if (ErrorCode == ERRORCODE.NoErrors)
         {
             long currentTicks;
             double timeEllapsed = 0;

             timedOut = false;
             // Milliseconds become seconds, e.g. 2000 becomes 2; a negative timeout such as -1
             // stays negative, and the window then runs until MeasurementTime without a timeout.
             timeOut /= 1000; // convert to seconds
             // Starting at the maximum count means the first reading cannot be counted as a
             // rollover, since that needs a reading above the previous one.
             int previousCount = functionInfo.maxCount;

             int indexOfOverCounts = 0;
             // The window starts at previousSwPacerTicks, which the end of each software
             // measurement updates, so back-to-back calls measure consecutive windows.
             swPacerStopWatch.Start();

                // With internal hardware measurement, one reading already holds the measured
                // ticks, so no counting window is needed.
                if (CanDoInternalHardwareMeasurements)
                {
                    Int64 currentCount64 = 0;
                    int currentCount = 0;

                    Stopwatch timedStopWatch = new Stopwatch();
                    timedStopWatch.Reset();
                    timedStopWatch.Start();

                    // Two device types are read with the 64-bit call; all others are read as
                    // 32-bit and widened.
                    if (deviceType == (int)DaqDeviceId.USB_1208LS_V2 || deviceType == (int)DaqDeviceId.USB_1208HS_4AO)
                        ErrorCode = ulSynchronizer.CIn64(deviceID, channelInfoList[channelInfoListIndex].Channel,
                            ref currentCount64);
                    else
                    {
                        ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[channelInfoListIndex].Channel,
                        ref currentCount);
                        currentCount64 = currentCount;
                    }

                    if (ErrorCode != ERRORCODE.NoErrors)
                        return 0;

                    switch (measurementType)
                    {
                        // The hardware reports the signal period in ticks, so Hz is 1 / (ticks ×
                        // tick size): 48000 ticks at 20.83 ns is about 0.001 s, giving about 1000
                        // Hz. A reading of 0 gives 1 / 0, which is infinity as a double.
                        case CounterMeasurement.Frequency:

                            measurement = (double)currentCount64;

                            double ts = GetTickSize(channelInfoList[channelInfoListIndex]);

                            switch (channelInfoList[channelInfoListIndex].ExtendedCiInfo.FrequencyUnits)
                            {
                                case FrequencyUnits.Hz:
                                    measurement = ts * measurement;
                                    return 1 / measurement;

                                case FrequencyUnits.Ticks:
                                    return measurement;

                                default:
                                    ErrorCode = errorBadFreqUnits;
                                    return measurement;
                            }

                        // Seconds are ticks × tick size: 1000 ticks at 20 ns give 20 µs. A units
                        // value other than seconds or ticks sets the bad-units error and returns
                        // the raw ticks.
                        case CounterMeasurement.Period:

                            measurement = (double)currentCount64;

                            ts = GetTickSize(channelInfoList[channelInfoListIndex]);

                            switch (channelInfoList[channelInfoListIndex].ExtendedCiInfo.PeriodUnits)
                            {
                                case PeriodUnits.Seconds:
                                    return ts * measurement;
                                case PeriodUnits.Ticks:
                                    return measurement;
                                default:
                                    ErrorCode = errorBadPeriodUnits;
                                    return measurement;
                            }

                        // Pulse width uses the same ticks-to-seconds rule, with its own units
                        // error code.
                        case CounterMeasurement.PulseWidth:

                            measurement = (double)currentCount64;

                            ts = GetTickSize(channelInfoList[channelInfoListIndex]);

                            switch (channelInfoList[channelInfoListIndex].ExtendedCiInfo.PulseWidthUnits)
                            {
                                case PulseWidthUnits.Seconds:
                                    return ts * measurement;
                                case PulseWidthUnits.Ticks:
                                    return measurement;
                                default:
                                    ErrorCode = errorBadPulseWidthUnits;
                                    return measurement;
                            }

                        // Timing uses the same ticks-to-seconds rule, with its own units error
                        // code.
                        case CounterMeasurement.Timing:

                            measurement = (double)currentCount64;

                            ts = GetTickSize(channelInfoList[channelInfoListIndex]);

                            switch (channelInfoList[channelInfoListIndex].ExtendedCiInfo.TimingModeUnits)
                            {
                                case TimingModeUnits.Seconds:
                                    return ts * measurement;
                                case TimingModeUnits.Ticks:
                                    return measurement;
                                default:
                                    ErrorCode = errorBadTimingModeUnits;
                                    return measurement;
                            }

                        case CounterMeasurement.Encoder:
                      
                        // A negative tick reading is wrapped into range: with ResetCounter and
                        // 1024 pulses per revolution, -10 becomes 1014; otherwise the maximum
                        // count is added as unsigned, so -10 with a maximum of 0xFFFFFFFF becomes
                        // 4294967285.
                        if (channelInfoList[channelInfoListIndex].ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                        {
                            if (currentCount64 < 0)
                            {
                                if (channelInfoList[channelInfoListIndex].ExtendedCiInfo.ZIndexMode == ZIndexMode.ResetCounter)
                                    currentCount64 += (UInt32)channelInfoList[channelInfoListIndex].ExtendedCiInfo.PulsesPerRevolution;
                                else
                                    currentCount64 += (UInt32)functionInfo.maxCount;
                            }
                            measurement = currentCount64;

                        }
                        else if (channelInfoList[channelInfoListIndex].ExtendedCiInfo.EncoderUnits == EncoderUnits.Degrees ||
                            channelInfoList[channelInfoListIndex].ExtendedCiInfo.EncoderUnits == EncoderUnits.Radians)
                        {
                            // The angle and distance use the reading as a 32-bit value.
                            measurement = GetEncoderAngle(channelInfoList[channelInfoListIndex], m_encoderAngleReference[channelInfoListIndex], (int)currentCount64);
                        }// end rotary
                        else // linear
                        {
                            measurement = GetEncoderLinearDistance(channelInfoList[channelInfoListIndex], (int)currentCount64);
                        } // end linear 
                        

                        return measurement;

                        // Count edges, like any type not handled above, is rejected on the
                        // hardware path.
                        case CounterMeasurement.CountEdges:
                    default:
                            ErrorCode = errorBadMeasurementType;
                            return measurement;
                    }

                }

                else
                {
                    // Software path: the first reading is the start count, and the counter is then
                    // polled until the window reaches MeasurementTime.
                    ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[channelInfoListIndex].Channel, ref ctrValueRead);
                    do
                    {
                        // Elapsed seconds are stopwatch ticks since the window start times the
                        // seconds per tick.
                        currentTicks = swPacerStopWatch.ElapsedTicks;
                        timeEllapsed = (stopWatchResolution * ((double)(currentTicks - previousSwPacerTicks)));

                        ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[channelInfoListIndex].Channel, ref tempCount);

                        // count a rollover only when the counter value jumps by more than half the counter range
                        if ((tempCount > previousCount) && ((tempCount - previousCount) > (int)((uint)functionInfo.maxCount / 2)))
                            indexOfOverCounts += 1;
                        previousCount = tempCount;

                        //check the time out
                        if ((timeOut > 0) && (timeEllapsed > timeOut))
                            break;

                        // Polls ten times per window: a 0.5 s window sleeps 50 ms between reads.
                        Thread.Sleep((int)((channelInfoList[channelInfoListIndex].ExtendedCiInfo.MeasurementTime * 1000) / 10));
                    }
                    while (timeEllapsed < channelInfoList[channelInfoListIndex].ExtendedCiInfo.MeasurementTime);

               swPacerStopWatch.Stop();

               // A timeout of zero or less never times out, as in the loop above.
               if ((timeOut > 0) && (timeEllapsed > timeOut))
                   timedOut = true;

               // The end of this window becomes the start of the next one.
               previousSwPacerTicks = swPacerStopWatch.ElapsedTicks;

            // For an up-counter the count is max − start + (overs − 1) × max + end. With max
            // 65535, start 100, end 600 and no rollovers seen: 65535 − 100 − 65535 + 600 = 500. A
            // down-counter gives start + (overs − 1) × max + (max − end); with start 600 and end
            // 100 that is also 500.
            if (functionInfo.countUp)
               indexVal = (uint)((long)(uint)functionInfo.maxCount - ctrValueRead + ((indexOfOverCounts - 1) * (long)(uint)functionInfo.maxCount) + tempCount);
            else
               indexVal = (uint)(ctrValueRead + (indexOfOverCounts - 1) * (long)(uint)functionInfo.maxCount + ((long)(uint)functionInfo.maxCount - tempCount));

            // Hz, and period in seconds, are both computed as counts per elapsed second: 500
            // counts in 0.5 s give 1000. MeasurePeriod inverts this value for period in seconds.
            if (((measurementType == CounterMeasurement.Frequency) && (freqUnits == FrequencyUnits.Hz)) ||
               ((measurementType == CounterMeasurement.Period) && (periodUnits == PeriodUnits.Seconds)))
            {
               measurement = Math.Abs(indexVal) / (timeEllapsed);
            }
            else
               measurement = indexVal;
              }
              }
              return measurement;
      }

      /// <summary>
      /// Gets a period with no timeout. On devices whose composite input type is not 1 and with
      /// units of seconds, it inverts the counts-per-second value from GetCounterMeasurement: 1000
      /// counts per second give 0.001 s. In all other cases the measurement is returned as it is.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected double MeasurePeriod(int channelInfoListIndex)
      {
         bool dummyTimedOut = false;

         if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) != 1)
         {
             if (channelInfoList[channelInfoListIndex].ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds)
             {
                 return (1 / GetCounterMeasurement(channelInfoListIndex, -1, ref dummyTimedOut));
             }
             else
                 return GetCounterMeasurement(channelInfoListIndex, -1, ref dummyTimedOut);
         }
         else
             return GetCounterMeasurement(channelInfoListIndex, -1, ref dummyTimedOut);
      }

      /// <summary>
      /// Stops the task and marks every counter for reconfiguration. The per-channel reset runs
      /// even when no task is running.
      /// </summary>
      public override void Stop()
      {
         checkCounterConfiguration = true;
         // Each counter loses its Configured and OutputOn flags and has its scan setup rewritten
         // with initial-count mode 0; the results of these writes are ignored.
         foreach (GalsarenDaq.ChannelInfo ci in channelInfoList)
         {
            ci.ExtendedCiInfo.Configured = false;
            ci.ExtendedCiInfo.OutputOn = false;
            CbwApi.Instance.CConfigScan(deviceID, ci.Channel, 0, (int)ci.ExtendedCiInfo.DebounceTime, (int)ci.ExtendedCiInfo.DebounceMode,
                     (int)ci.ExtendedCiInfo.EdgeDetection, (int)ci.ExtendedCiInfo.MeasurementTickSize, ci.ExtendedCiInfo.MapChannel);
         }

         if (TaskRunning)
         {
            // Cleared first so that the pacing and measurement loops, which test TaskRunning,
            // leave their loops.
            TaskRunning = false;
            
            base.Stop();

            // Hardware scan: the background operation is stopped through either the synchronizing
            // wrapper or the direct API, then the status is polled until it is no longer Running.
            if (functionInfo.pacerSupport && !pacerOverride)
            {
               GalsarenDaq.Status status;
               int currentCount;
               int currentIndex;

               status = GalsarenDaq.Status.Idle;
               currentCount = 0;
               currentIndex = 0;
               int ret = 0;
               if (synchronizeULCalls)
                  ret = ulSynchronizer.StopBackground(deviceID, functionType);
               else
                  ret = CbwApi.Instance.StopIOBackground(deviceID, (int)functionType);

               while (Status == GalsarenDaq.Status.Running)
               {
                  // If the stop call returned a dead-device code, the status is forced to Idle so
                  // the wait loop ends instead of polling a device that cannot answer.
                  if (IsDeadDeviceErrorCode(ret))
                  {
                     status = GalsarenDaq.Status.Idle;
                  }
                  else 
                  {
                     if (synchronizeULCalls)
                        ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                     else
                        CbwApi.Instance.GetIOStatus(deviceID, ref status, ref currentCount, ref currentIndex, (int)functionType);
                  }
                  Status = status;
               }
               // Any non-zero result from the stop call leaves the task in the Error state.
               if (ret != ERRORCODE.NoErrors)
                  Status = GalsarenDaq.Status.Error;
            }
            else // software paced
            {
               // Waits for the measurement thread to see TaskRunning cleared and finish its
               // current pass.
               if (m_measurementThread != null)
                  m_measurementThread.Join();

               Status = GalsarenDaq.Status.Idle;
            }
         }
         // Released whether or not a task was running.
         ReleaseTaskMutex(taskMutex);
      }

      /// <summary>
      /// A finite scan that ends by itself gives back the task mutex taken in Start.
      /// </summary>
      protected override void ReleaseResourcesForFiniteScan()
      {
         ReleaseTaskMutex(taskMutex);
      }

      public override void UpdateStatus()
      {
         lock (updateStatusLock)
         {
            if (!CheckChannelList())
               return;

            // An existing error is only reflected in Status; no device query is made.
            if (ErrorCode != ERRORCODE.NoErrors)
            {
               Status = GalsarenDaq.Status.Error;
            }
            else if (functionInfo.pacerSupport && !pacerOverride)
            {
               GalsarenDaq.Status status = GalsarenDaq.Status.Idle;
               if (ErrorCode == ERRORCODE.NoErrors)
               {
                  // The driver reports the state, the number of samples transferred and the
                  // current buffer index.
                  ErrorCode = ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                  Status = status;
               }
               else // this is a hack for a bug in the firmware
                  if (ErrorCode == errorFirmwareStatus)
                  {

                     ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                     Status = status;
                  }

               // This local count is the scanned span, including unlisted channels in it, not the
               // list size.
               int channelCount = lastChannel - firstChannel + 1;
               // Finite scan: scans = samples / span, capped at totalCount once idle; with
               // totalCount 300, 306 samples and span 3, that gives 100.
               if ((options & GalsarenDaq.Options.Continuous) == 0)
               {
                  if (Status == GalsarenDaq.Status.Idle && ErrorCode == ERRORCODE.NoErrors)
                     ScanCount = Math.Min(totalCount, currentCount) / channelCount;
                  else
                     ScanCount = currentCount / channelCount;
               }
               else
               {
                  // Continuous scan: ScanCount grows by the index movement in scans. A first index
                  // after -1 adds index / span + 1 (index 5, span 2 adds 3). A wrap from 8100 to
                  // 90 in an 8192-entry buffer with span 2 adds (90 − 8100 + 8192) / 2 = 91.
                  if (currentIndex != previousIndex)
                  {
                     // A pending post-sync flag, or an index of -1, skips one update and clears
                     // the flag.
                     if (scanPostSync || currentIndex == -1)
                        scanPostSync = false;
                     else
                     {
                        if (previousIndex == -1)
                           ScanCount = ScanCount + (currentIndex / channelCount) + 1;
                        else if (currentIndex < previousIndex)
                           ScanCount = ScanCount + ((currentIndex - previousIndex + totalCount) / channelCount);
                        else
                           ScanCount = ScanCount + ((currentIndex - previousIndex) / channelCount);
                     }

                     previousIndex = currentIndex;
                  }
               }

               if (ErrorCode != ERRORCODE.NoErrors)
                  Status = GalsarenDaq.Status.Error;
            }
            else if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered)
            {
               if (ErrorCode != ERRORCODE.NoErrors)
                  Status = GalsarenDaq.Status.Error;
               else
                  Status = TaskRunning ? GalsarenDaq.Status.Running : GalsarenDaq.Status.Idle;
            }
            base.UpdateStatus();

         } // lock
      }

      /// <summary>
      /// Returns one scan as floats. Hardware scans read the driver buffer at scanIndex, which
      /// moves forward one entry per channel and wraps at totalCount; software scans read the ring
      /// or the latest values under m_swPacedDataMutex.
      /// </summary>
      public override unsafe void GetNextScanData(float[] scanData, ref bool bufferOverrun)
      {
         if (functionInfo.pacerSupport && !pacerOverride)
         {
            // The driver buffer is read directly as 32-bit integers.
            Int32* pMemHandle = (Int32*)(IntPtr)memory.Handle;

            int data = 0;
            int count = 0;
            // Frequency is the difference between this scan's and the previous scan's count for
            // the same counter. Hz multiplies that difference by the scan rate: counts of 1200
            // then 1250 at 100 scans per second give 5000 Hz. The first scan has no previous one,
            // so it writes nothing.
            if (counterMeasurement == CounterMeasurement.Frequency)
            {
               for (int i = 0; i < channelCount; i++)
               {
                  // The buffer holds each scan's counters by number from firstChannel, while the
                  // list keeps the order they were added, so each entry reads its own counter.
                  int position = channelInfoList[i].Channel - firstChannel;
                  if (scanIndex >= channelCount)
                  {
                     // scanIndex − i is the start of the current scan, and position picks the
                     // counter: with channels [3, 1], firstChannel 1 and scanIndex 10, entry 0
                     // reads 12 and entry 1 reads 11 − 1 + 0 = 10; subtracting channelCount
                     // reaches the same counter one scan earlier.
                     data = (Int32)(pMemHandle[scanIndex - i + position] - pMemHandle[scanIndex - i + position - channelCount]);
                     if (channelInfoList[i].ExtendedCiInfo.FrequencyUnits == FrequencyUnits.Hz)
                        scanData[count] = (float)(daqScanRate * data);
                     else
                        scanData[count] = (float)data;
                     count++;
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
            else if (counterMeasurement == CounterMeasurement.Period)
            {
               for (int i = 0; i < channelCount; i++)
               {
                  int position = channelInfoList[i].Channel - firstChannel;
                  if (scanIndex >= channelCount)
                  {
                     data = (Int32)(pMemHandle[scanIndex - i + position] - pMemHandle[scanIndex - i + position - channelCount]);
                     if (channelInfoList[i].ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds)
                        scanData[count] = 1f / (daqScanRate * data);
                     else
                        scanData[count] = (float)data;
                     count++;
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
            else if (counterMeasurement == CounterMeasurement.Encoder)
            {
               // Only counters at position 0, or at position 2 when there are exactly four
               // channels, produce values, packed into scanData in list order; other entries still
               // advance scanIndex.
               for (int i = 0; i < channelCount; i++)
               {
                  int position = channelInfoList[i].Channel - firstChannel;
                  if (position == 0 || (channelCount == 4 && position == 2))
                  {
                     if (channelInfoList[i].ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                        scanData[count] = (float)pMemHandle[scanIndex - i + position];
                     else
                        scanData[count] = (float)GetEncoderAngle(channelInfoList[i], m_encoderAngleReference[i], pMemHandle[scanIndex - i + position]);
                     count++;
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
            else
            {
               // Count edges: each raw count is extended into a virtual count by GetVirtualCount,
               // using the previous raw count to follow rollovers, and stored at the channel's
               // DataIndex.
               for (int i = 0; i < channelCount; i++)
               {
                  int position = channelInfoList[i].Channel - firstChannel;
                  channelInfo = channelInfoList[i];
                  m_currentULCount[i] = pMemHandle[scanIndex - i + position];
                  scanData[channelInfo.DataIndex] = GetVirtualCount(i, functionInfo, m_currentULCount[i], m_previousULCount[i]);
                  m_previousULCount[i] = m_currentULCount[i];
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
         }
         else // software paced
         {
            // Holding the mutex keeps the pacing thread from writing while a whole scan is read.
            m_swPacedDataMutex.WaitOne();
            for (int i = 0; i < channelCount; i++)
            {
               if (m_softwarePacingMode == SoftwarePacingMode.Buffered)
               {

                  // Buffered mode takes consecutive ring entries in list order and wraps at
                  // totalCount.
                  scanData[ChannelInfoList[i].DataIndex] = (float)swPacedCounterBuffer[swPacedReadIndex++];
                  if (swPacedReadIndex >= totalCount)
                     swPacedReadIndex = 0;
               }
               else
               {
                  // Non-buffered mode converts the latest reading the scan loop stored for each
                  // channel.
                  m_currentULCount[i] = (int)dataBufferInXfer[i];
                  scanData[ChannelInfoList[i].DataIndex] = GetVirtualCount(i, FunctionInfo, m_currentULCount[i],m_previousULCount[i]); 
                  m_previousULCount[i] = m_currentULCount[i];
               }
            }

            m_swPacedDataMutex.ReleaseMutex();
         }

         // Each call counts one scan and moves the timestamp forward by one scan interval.
         CurrentReadPosition++;

         // get the time now for the time stamps and adjust the interval
         m_sampleScanTime += (decimal)m_intervalTicks;

         bufferOverrun = CheckOverrun();
      }

      /// <summary>
      /// Double version of GetNextScanData with the same buffer layout; the hardware path returns
      /// early and checks for overrun only when preTriggerCount is 0.
      /// </summary>
      public override unsafe void GetNextScanData(double[] scanData, ref bool bufferOverrun)
      {
          bufferOverrun = false;

         if (functionInfo.pacerSupport && !pacerOverride)
         {
            Int32* pMemHandle = (Int32*)(IntPtr)memory.Handle;

            int data = 0, count = 0, addData;
            if (counterMeasurement == CounterMeasurement.Frequency)
            {
               for (int i = 0; i < channelCount; i++)
               {
                  // The buffer holds each scan's counters by number from firstChannel, while the
                  // list keeps the order they were added, so each entry reads its own counter.
                  int position = channelInfoList[i].Channel - firstChannel;
                  if (scanIndex >= channelCount)
                  {
                     // Same layout as the float version: the current scan's count for this counter
                     // minus the same counter one scan earlier.
                     data = (Int32)(pMemHandle[scanIndex - i + position] - pMemHandle[scanIndex - i + position - channelCount]);
                     if (channelInfoList[i].ExtendedCiInfo.FrequencyUnits == FrequencyUnits.Hz)
                        scanData[count] = daqScanRate * data;
                     else
                        scanData[count] = (double)data;
                     count++;
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
            else if (counterMeasurement == CounterMeasurement.Period)
            {
               for (int i = 0; i < channelCount; i++)
               {
                  int position = channelInfoList[i].Channel - firstChannel;
                  if (scanIndex >= channelCount)
                  {
                     data = (Int32)(pMemHandle[scanIndex - i + position] - pMemHandle[scanIndex - i + position - channelCount]);
                     // Period in seconds is 1 / (rate × difference), so a difference of 0 gives
                     // infinity as a double.
                     if (channelInfoList[i].ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds)
                        scanData[count] = 1.0 / (daqScanRate * data);
                     else
                        scanData[count] = (double)data;
                     count++;
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
            else if (counterMeasurement == CounterMeasurement.Encoder)
            {
               for (int i = 0; i < channelCount; i++)
               {
                  int position = channelInfoList[i].Channel - firstChannel;
                  if (position == 0 || (channelCount == 4 && position == 2))
                  {
                     if (channelInfoList[i].ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                        scanData[count] = pMemHandle[scanIndex - i + position];
                     else
                        scanData[count] = GetEncoderAngle(channelInfoList[i], m_encoderAngleReference[i], pMemHandle[scanIndex - i + position]);
                     count++;
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }
            else
            {
               for (int i = 0; i < channelCount; i++)
               {
                  int position = channelInfoList[i].Channel - firstChannel;
                  channelInfo = channelInfoList[i];
                  if (counterMeasurement == CounterMeasurement.Encoder)
                     scanData[channelInfo.DataIndex] = pMemHandle[scanIndex];
                  else
                  {
                     // Raw count for this counter in the current scan, extended into a virtual
                     // count across rollovers.
                     addData = pMemHandle[scanIndex - i + position];
                     m_currentULCount[i] = addData;
                     scanData[channelInfo.DataIndex] = GetVirtualCount(i, functionInfo, m_currentULCount[i], m_previousULCount[i]);
                     m_previousULCount[i] = m_currentULCount[i];
                  }
                  if (++scanIndex >= totalCount)
                     scanIndex = 0;
               }
            }

            CurrentReadPosition++;

            // get the time now for the time stamps and adjust the interval
            m_sampleScanTime += (decimal)m_intervalTicks;

            // only need to check for overruns before the pretrigger count
            if (preTriggerCount == 0)
               bufferOverrun = CheckOverrun();
            // Returning here skips the software-path bookkeeping below, so each scan is counted
            // once.
            return;
         }
         else // software paced
         {
            m_swPacedDataMutex.WaitOne();
            for (int i = 0; i < channelCount; i++)
            {
               if (m_softwarePacingMode == SoftwarePacingMode.Buffered)
               {
                  scanData[channelInfoList[i].DataIndex] = swPacedCounterBuffer[swPacedReadIndex++];
                  if (swPacedReadIndex >= totalCount)
                     swPacedReadIndex = 0;
               }
               else
               {
                  // Before the scan loop has filled dataBufferInXfer the reading is treated as 0.
                  if (dataBufferInXfer != null)
                     m_currentULCount[i] = (int)dataBufferInXfer[i];
                  else
                     m_currentULCount[i] = 0;
                  scanData[channelInfoList[i].DataIndex] = GetVirtualCount(i, functionInfo, m_currentULCount[i],m_previousULCount[i]); 
                  m_previousULCount[i] = m_currentULCount[i];
               }
            }

            m_swPacedDataMutex.ReleaseMutex();
         }

         CurrentReadPosition++;

         // get the time now for the time stamps and adjust the interval
         m_sampleScanTime += (decimal)m_intervalTicks;

         bufferOverrun = CheckOverrun();
      }

      /// <summary>
      /// Reads numberOfScans scans at once into a [channel, scan] array of floats. The hardware
      /// path copies the scans out of the driver buffer, scan by scan; the software path reads the
      /// ring by stride.
      /// </summary>
      public override void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
      {
          bufferOverrun = false;

         if (functionInfo.pacerSupport && !pacerOverride)
         {
            int counterIndex = 0;
            int processedIndex = 0;
            int channelRange = lastChannel - firstChannel + 1;
            double tickSize;
                // The copy is laid out scan by scan, so scan j of the counter at position p is at
                // j × channelCount + p.
                int[] localMemBuffer = CopyFromULIntBuffer(numberOfScans);
                // Only span entries whose indexArray value equals their own index are processed.
                for (int i = 0; i < channelRange; i++)
                {
                   // get the ChannelIndex
                   counterIndex = indexArray[i];

                   // process only the selected counters
                   if (i == counterIndex)
                   {
                        // The buffer holds each scan's counters by number from firstChannel, while the
                        // list keeps the order they were added, so each entry reads its own counter.
                        int position = channelInfoList[i].Channel - firstChannel;
                        tickSize = GetTickSize(channelInfoList[i]);
                      for (int j = 0; j < numberOfScans; j++)
                      {
                       if (counterMeasurement == CounterMeasurement.Frequency)
                       {
                          float temp = 0;
                          if (channelInfoList[i].ExtendedCiInfo.FrequencyUnits == FrequencyUnits.Hz)
                          {
                              // Frequency in Hz is the inverse of the measured time: ticks times
                              // the tick size. Tick units return the raw tick count.
                              temp = (float)(localMemBuffer[j * channelCount + position] * tickSize);
                              scanData[i, j] = 1 / temp;
                          }
                          else
                              scanData[i, j] = localMemBuffer[j * channelCount + position];
                       }
                       else if (counterMeasurement == CounterMeasurement.Period)
                       {
                           // Ticks units write nothing for period; only seconds are converted as
                           // ticks × tick size.
                           if (channelInfoList[i].ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds)
                           {
                               tickSize =  GetTickSize(channelInfoList[i]);
                               scanData[i, j] = (float)(localMemBuffer[j * channelCount + position] * tickSize);
                           }         
                       }
                       else if (counterMeasurement == CounterMeasurement.PulseWidth)
                       {
                           if (channelInfoList[i].ExtendedCiInfo.PulseWidthUnits == PulseWidthUnits.Seconds)
                           {
                               tickSize = GetTickSize(channelInfoList[i]);
                               scanData[i, j] = (float)(localMemBuffer[j * channelCount + position] * tickSize);
                           }
                       }
                       else
                       {
                           // Count edges: raw counts become virtual counts scan by scan, carrying
                           // the previous raw count forward.
                           m_currentULCount[i] = localMemBuffer[j * channelCount + position];
                           scanData[i, j] = GetVirtualCount(i, functionInfo, m_currentULCount[i], m_previousULCount[i]);
                           m_previousULCount[i] = m_currentULCount[i];
                       }
                      }
                      processedIndex++;
                   }
                }

                // The read position and timestamp advance by the whole block, and the return skips
                // the software bookkeeping after the else block.
                CurrentReadPosition += numberOfScans;
                m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
                bufferOverrun = CheckOverrun();
                return;
          }
         else // software paced
         {
            // handle NonBuffered and Buffered scan cases
            int index;
            // Channel i's values sit every channelCount entries from swPacedReadIndex + i. With
            // read index 4, 2 channels, totalCount 8 and 3 scans, channel 0 reads entries 4, 6, 0
            // and channel 1 reads 5, 7, 1.
            for (int i = 0; i < channelCount; i++)
            {
               index = swPacedReadIndex + i;
               for (int j = 0; j < numberOfScans; j++)
               {
                  // place VirtualCounts with interpretation into this array
                  scanData[(channelInfoList[i].DataIndex), j] = (float)swPacedCounterBuffer[index];
                  index+=channelCount;
                  if (index >= totalCount)
                     index -= totalCount;
               }
            }
         }
            // Runs only for the software path. The read index advances past the block and wraps: 4
            // + 2 × 3 = 10 becomes 10 % 8 = 2.
            swPacedReadIndex += (channelCount * numberOfScans);
            if (swPacedReadIndex >= totalCount)
                     swPacedReadIndex %= totalCount;

            CurrentReadPosition += numberOfScans;

            // get the time now for the time stamps and adjust the interval
            m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);

            bufferOverrun = CheckOverrun();

      }

      /// <summary>
      /// Double version of GetNextScanBlock. Each counter in the span is converted according to its
      /// own measurement type and units, scan by scan.
      /// </summary>
      public override void GetNextScanBlock(double[,] scanData, int numberOfScans, ref bool bufferOverrun)
      {
          if (functionInfo.pacerSupport && !pacerOverride)
          {
              int counterIndex = 0;
              int channelRange = lastChannel - firstChannel + 1;
              double tickSize;
              // The copy is unsigned; signed types are cast back from it where a value below zero
              // is possible.
              UInt32[] localMemBuffer = CopyFromULUIntBuffer(numberOfScans);

              for (int i = 0; i < channelRange; i++)
              {
                  // The shared counterMeasurement field is overwritten with each channel's type,
                  // so after the call it holds the last channel's type.
                  counterMeasurement = channelInfoList[i].ExtendedCiInfo.MeasurementType;
                  // The buffer holds each scan's counters by number from firstChannel, while the
                  // list keeps the order they were added, so each entry reads its own counter.
                  int position = channelInfoList[i].Channel - firstChannel;

                  tickSize = GetTickSize(channelInfoList[i]);

                  // process all counters even if under sampled, zeroes would be returned previously
                  for (int j = 0; j < numberOfScans; j++)
                  {
                      if (counterMeasurement == CounterMeasurement.Frequency)
                      {
                          double temp = 0;
                          if (channelInfoList[i].ExtendedCiInfo.FrequencyUnits == FrequencyUnits.Hz)
                          {
                              // Hz is 1 / (ticks × tick size) for each scan; a tick count of 0
                              // gives infinity.
                              temp = localMemBuffer[j * channelCount + position] * tickSize;
                              scanData[i, j] = 1 / temp;
                          }
                          else
                              scanData[i, j] = localMemBuffer[j * channelCount + position];
                      }
                      else if (counterMeasurement == CounterMeasurement.Period)
                      {
                          if (channelInfoList[i].ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds)
                          {
                              scanData[i, j] = localMemBuffer[j * channelCount + position] * tickSize;
                          }
                      }
                      else if (counterMeasurement == CounterMeasurement.PulseWidth)
                      {
                          if (channelInfoList[i].ExtendedCiInfo.PulseWidthUnits == PulseWidthUnits.Seconds)
                          {
                              scanData[i, j] = localMemBuffer[j * channelCount + position] * tickSize;
                          }
                      }
                      else if (counterMeasurement == CounterMeasurement.Timing)
                      {
                          // Timing writes raw ticks or ticks × tick size; other units leave the
                          // entry untouched.
                          if (channelInfoList[i].ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Ticks)
                          {
                              scanData[i, j] = localMemBuffer[j * channelCount + position];
                          }
                          else if (channelInfoList[i].ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Seconds)
                          {
                              scanData[i, j] = localMemBuffer[j * channelCount + position] * tickSize;
                          }
                      }
                      else if (counterMeasurement == CounterMeasurement.Encoder)
                      {
                          if (channelInfoList[i].ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                          {
                              // Unsigned keeps the raw unsigned value. Otherwise the bits are read
                              // as a signed count, so positions below zero come out negative.
                              if (channelInfoList[i].ExtendedCiInfo.DataFormat == EncoderDataFormat.Unsigned)
                              {
                                  scanData[i, j] = localMemBuffer[j * channelCount + position];
                              }
                              else
                              {
                                  // A raw value of 0xFFFFFFFF becomes -1 here.
                                  scanData[i, j] = (Int32)localMemBuffer[j * channelCount + position];
                              }
                          }
                          else
                          {
                              // Angles and linear distances take the reading as a signed 32-bit
                              // count.
                              if (channelInfoList[i].ExtendedCiInfo.EncoderUnits == EncoderUnits.Degrees ||
                                (channelInfoList[i].ExtendedCiInfo.EncoderUnits == EncoderUnits.Radians))
                              {
                                  scanData[i, j] =
                                      GetEncoderAngle(channelInfoList[i], m_encoderAngleReference[i], (Int32)localMemBuffer[j * channelCount + position]);

                              }
                              else // must be linear
                              {
                                  scanData[i, j] = GetEncoderLinearDistance(channelInfoList[i], (Int32)localMemBuffer[j * channelCount + position]);
                              }
                          }                          
                      }
                      else
                      {
                          m_currentULCount[i] = (Int32)localMemBuffer[j * channelCount + position];
                          // counterIndex rises with i, so it indexes the same channel as i.
                          scanData[i, j] = GetVirtualCount(counterIndex, functionInfo, m_currentULCount[counterIndex], m_previousULCount[counterIndex]);
                          m_previousULCount[i] = m_currentULCount[i];

                      }
                  }
                  counterIndex++;
              }

              CurrentReadPosition += numberOfScans;
              m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
              bufferOverrun = CheckOverrun();
          }
          
          else // software paced
          {
            // handle NonBuffered and Buffered scan cases
            int index;
            // Same strided ring read as the float version, converted to double.
            for (int i = 0; i < channelCount; i++)
            {
               index = swPacedReadIndex + i;
               for (int j = 0; j < numberOfScans; j++)
               {
                  // place VirtualCounts with interpretation into this array
                  scanData[(channelInfoList[i].DataIndex), j] = (double)swPacedCounterBuffer[index];
                  index+=channelCount;
                  if (index >= totalCount)
                     index -= totalCount;
               }
            }

            // respect the wrapping of pointer
            // should cycle back to the beginning of the buffer
            swPacedReadIndex += (channelCount * numberOfScans);
            if (swPacedReadIndex >= totalCount)
               swPacedReadIndex %= totalCount;

            CurrentReadPosition += numberOfScans;
            // get the time now for the time stamps and adjust the interval
            m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
            bufferOverrun = CheckOverrun();
      }

      }

      /// <summary>
      /// Checks that a frequency or period window is long enough by timing one counter read with
      /// DateTime. If twice the read time reaches the window, it sets the too-short error and
      /// proposes five times the read time, rounded to milliseconds, as the relative minimum.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected void CheckMeasurementTime(int channelInfoIndex)
      {
         // The check runs only when the window differs from the last one validated for this
         // channel.
         if (channelInfoList[channelInfoIndex].ExtendedCiInfo.MeasurementTime != m_previousMeasurementTime[channelInfoIndex])
         {
             int freqValue = 0;

            long startTime, stopTime; 
            double elapsedTime;

            DateTime dt = DateTime.Now;
            startTime = dt.Ticks;
             ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[channelInfoIndex].Channel, ref freqValue);
            stopTime = DateTime.Now.Ticks;
            if(ErrorCode == 0)
            {
               // DateTime ticks are 100 ns, so dividing by 10^7 gives seconds. A 30 ms read
               // against a 50 ms window fails because 60 ms ≥ 50 ms, and the proposed minimum
               // becomes 0.15 s.
               elapsedTime = ((double)stopTime - (double)startTime) / 1E7;
               if ((2 * elapsedTime) >= channelInfoList[channelInfoIndex].ExtendedCiInfo.MeasurementTime)
               {
                  ErrorCode = errorMeasurementTimeTooShort;
                  m_relativeMinimumMeasurementTime = Math.Round(5*elapsedTime, 3);
               }
               // The time is recorded after a successful read even when it was too short, so a
               // repeat call with the same window skips the check.
               m_previousMeasurementTime[channelInfoIndex] = channelInfoList[channelInfoIndex].ExtendedCiInfo.MeasurementTime;
            }
         }
      }

      /// <summary>
      /// This method runs on a separate thread to measure period or frequency
      /// which may require waiting for longer periods than the acceptable time
      /// on the OnScanFinished Thread
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      private void MeasurementLoopThread()
      {
        double intervalMeasurement = 0;
        bool dummyTimedOut = false;

        // Number of scans the ring holds, used to wrap m_measurementCount for continuous scans.
        int intervalMeasurementCountRollover = swPacedCounterBuffer.Length / channelCount;

        // Setting Running before the signal lets the waiting starter return with a running status.
        Status = GalsarenDaq.Status.Running;
        _measurementLoopWaitHandle.Set();

           // Without internal hardware measurement, frequency and period windows are checked
           // before measuring, and any error ends the thread before the first pass.
           for (int i = 0; i < channelInfoList.Count && TaskRunning; i++)
           {
              // test channels for minimum measurement times multiple times throughout the scans
              if (!CanDoInternalHardwareMeasurements)
              {
                 if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Period
                     || channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency)
                 {
                    CheckMeasurementTime(i);
                 }
              
                 if (ErrorCode != ERRORCODE.NoErrors)
                    return;
              }
           }

        while (TaskRunning)
        {
           try
           {
              // write the values to the buffer
              for (int i = 0; i < channelInfoList.Count && TaskRunning; i++)
              {
                 int ctrValue;
                 int measurementTicks;
                 if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency)
                 {
                    // Frequency is measured with no timeout, so the call blocks for a full window.
                    intervalMeasurement = GetCounterMeasurement(i, -1, ref dummyTimedOut);
                 }
                 else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Period)
                 {
                    intervalMeasurement = MeasurePeriod(i);
                 }
                 else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth)
                 {
                    // Pulse width is read straight from the counter and scaled by the tick size
                    // unless ticks are requested; the read's result code is not stored.
                    ctrValue = 0;
                    ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValue);
                    if (channelInfoList[i].ExtendedCiInfo.PulseWidthUnits == PulseWidthUnits.Ticks)
                        intervalMeasurement = ctrValue;
                    else
                    {
                        double timeTick = GetTickSize(channelInfoList[i]);
                        intervalMeasurement = timeTick * ctrValue;
                    }    
                 }
                 else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Timing)
                 {
                     measurementTicks = 0;
                     ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref measurementTicks);
                     if (channelInfoList[i].ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Ticks)
                         intervalMeasurement = measurementTicks;
                     else
                     {
                         double tick = GetTickSize(channelInfoList[i]);
                         intervalMeasurement = tick * measurementTicks;
                     }
                 }

                 // An error ends the pass before the value is written, leaving the rest of the
                 // pass unwritten.
                 if (ErrorCode != ERRORCODE.NoErrors)
                    break;

                 swPacedCounterBuffer[swPacedWriteIndex++] = intervalMeasurement;

                 if (swPacedWriteIndex >= totalCount)
                    swPacedWriteIndex = 0;
              }

              m_measurementCount++;
              ScanCount++;

              // A finite scan stops once channelCount × passes equals totalCount: with 2 channels
              // and 20 entries it stops after 10 passes.
              if (!m_finiteScan)
              {
                 if (m_measurementCount >= intervalMeasurementCountRollover)
                    m_measurementCount -= intervalMeasurementCountRollover;
              }
              else
              {
                 if (channelCount * m_measurementCount == totalCount)
                    break;
              }
           }
           catch (ThreadAbortException)
           {
              scanLoopThreadAborted = true;
           }

           // A measurement of -1 ends the loop with the scan count set to the buffer length; a -1
           // in the first ring entry is replaced with 0.
           if (intervalMeasurement == -1)
           {
              m_measurementCount = swPacedCounterBuffer.Length;
              ScanCount = (int)m_measurementCount;
              if (swPacedCounterBuffer[0] == -1)
                 swPacedCounterBuffer[0] = 0;
              break;
           }
        }
      }

      /// <summary>
      /// Non-buffered software loop: each pass reads every counter under the mutex and stores the
      /// raw count, keeping count-edges values in dataBufferInXfer for the readers. It sets Running
      /// after each good pass, ends with Error on a failed pass, and sleeps pacerThreadSleepTime
      /// between passes.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      private void NonBufferedScanLoopThread()
      {
         int ctrValue = 0;
         while (TaskRunning)
         {
               m_swPacedDataMutex.WaitOne();
               for (int i = 0; i < channelCount && TaskRunning; i++)
               {
                  ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValue);
                  // save once per count return from /CIn
                  if (ErrorCode == ERRORCODE.NoErrors)
                  {
                     m_currentULCount[i] = ctrValue;
                     if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges)
                        dataBufferInXfer[i] = m_currentULCount[i];
                  }
               }
               m_swPacedDataMutex.ReleaseMutex();
               
               if (ErrorCode != ERRORCODE.NoErrors)
               {
                  Status = GalsarenDaq.Status.Error;
                  break;
               }
               else
                  // this is needed to put the CInScan status to running
                  Status = GalsarenDaq.Status.Running;

               // faster measurements need shorter thread loop time
               Thread.Sleep(pacerThreadSleepTime);
         }

         // Leaving the loop, including after an error, clears TaskRunning so that the pacer and
         // readers see the task as finished.
         TaskRunning = false;
      }

      /// <summary>
      /// Buffered software loop: once per scan period it reads every channel under the mutex,
      /// writes converted values into the ring, counts the scan and then waits out the rest of the
      /// period.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      private void BufferedScanLoopThread()
      {
        int ctrValue = 0;
        // A local copy of TaskRunning that is cleared when a finite scan reaches numberOfScans.
        bool stop = TaskRunning;

        // The period target in milliseconds, shortened for one loop after an overshoot.
        double targetMs = swPacerTargetTime;
        double ms;
        long currentTicks;
        long elapsedTicks;

        try
        {
           previousSwPacerTicks = 0;
           
           swPacerStopWatch.Reset();
           swPacerStopWatch.Start();

           while (stop && TaskRunning)
           {
              m_swPacedDataMutex.WaitOne();

              for (int i = 0; i < channelCount && stop != false; i++)
              {
                 // With internal hardware measurement each reading is read as unsigned and
                 // converted according to the channel's units.
                 if (CanDoInternalHardwareMeasurements)
                 {
                    double tick = GetTickSize(channelInfoList[i]);
                    ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValue);
   
                    m_currentULCount[i] = ctrValue;
                    if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges)
                    {
                       swPacedCounterBuffer[swPacedWriteIndex] = ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                       swPacedWriteIndex++;
                    }
                    else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency)
                    {
                       if (channelInfoList[i].ExtendedCiInfo.FrequencyUnits == FrequencyUnits.Ticks)
                       {
                          swPacedCounterBuffer[swPacedWriteIndex] = ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                       }
                       else if (tick * ConvertSignedIntToUnsignedDouble(m_currentULCount[i]) == 0)
                       {
                          swPacedCounterBuffer[swPacedWriteIndex] = 0;
                       }
                       else
                          swPacedCounterBuffer[swPacedWriteIndex] = 1 / (tick * ConvertSignedIntToUnsignedDouble(m_currentULCount[i]));
                       swPacedWriteIndex++;
                    }
                    else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Period)
                    {
                       if (channelInfoList[i].ExtendedCiInfo.PeriodUnits == PeriodUnits.Ticks)
                       {
                          swPacedCounterBuffer[swPacedWriteIndex] = ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                       }
                       else
                          swPacedCounterBuffer[swPacedWriteIndex] = tick * ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                       swPacedWriteIndex++;
                    }
                    else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth)
                    {
                        if (channelInfoList[i].ExtendedCiInfo.PulseWidthUnits == PulseWidthUnits.Ticks)
                        {
                            swPacedCounterBuffer[swPacedWriteIndex] = ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                        }
                        else
                            swPacedCounterBuffer[swPacedWriteIndex] = tick * ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                        swPacedWriteIndex++;
                    }
                    else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Timing)
                    {
                        if (channelInfoList[i].ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Ticks)
                        {
                            swPacedCounterBuffer[swPacedWriteIndex] = ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                        }
                        else 
                            swPacedCounterBuffer[swPacedWriteIndex] = tick * ConvertSignedIntToUnsignedDouble(m_currentULCount[i]);
                        swPacedWriteIndex++;
                    }

                    if (swPacedWriteIndex >= totalCount)
                       swPacedWriteIndex = 0;
                 }
                 else
                 {
                    // Without internal hardware measurement, only count-edges channels are read
                    // here; encoders are read through Get7266CountValue below, and other types
                    // write nothing and do not advance the write index.
                    if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges)
                    {
                        ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValue);

                        // save once per count return from /CIn
                        m_currentULCount[i] = ctrValue;
                         
                    }
        
                    if (ErrorCode != ERRORCODE.NoErrors)
                    {
                       Status = GalsarenDaq.Status.Error;
                       break;
                    }
                    else
                       // this is required to keep the CInScan status as running
                       Status = GalsarenDaq.Status.Running; // status returned will be Idle promptly otherwise

                    if (channelInfoList[i].ExtendedCiInfo.MeasurementType == EvbeTix.CounterMeasurement.CountEdges)
                    {
                        // The raw count is extended into a virtual count across rollovers before
                        // it enters the ring.
                        swPacedCounterBuffer[swPacedWriteIndex++] = GetVirtualCount(i, functionInfo, m_currentULCount[i], m_previousULCount[i]);
                        m_previousULCount[i] = m_currentULCount[i];
                    }
                    else if (channelInfoList[i].ExtendedCiInfo.MeasurementType == EvbeTix.CounterMeasurement.Encoder)
                    {
                        swPacedCounterBuffer[swPacedWriteIndex++] = Get7266CountValue(i);
                    }

                    // make sure buffer does not overrun
                    if (swPacedWriteIndex >= totalCount)
                        swPacedWriteIndex = 0;
                 }
              }

              m_swPacedDataMutex.ReleaseMutex();

              // if there is an error stop the scan
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 // Only an error-free pass counts as a scan, and a finite scan stops once
                 // ScanCount reaches numberOfScans.
                 ScanCount++;
                 
                 if (numberOfScans != 0)
                 {
                    if (ScanCount >= numberOfScans)
                    stop = false;
                 }
                 ScanCountOld = ScanCount;
              }

              // if elapsed time is not within targeted scanRate - sleep 1 ms, finer grain sleep set below
              // this is due to Sleep(1) minimal sleeping of 1ms
              do
              {
                 // The loop sleeps 1 ms only while more than 20 ms remain and otherwise spins on
                 // the stopwatch; with a 10 ms target it never sleeps.
                 currentTicks = swPacerStopWatch.ElapsedTicks;
                 elapsedTicks = (currentTicks - previousSwPacerTicks);
                 ms = 1000.0 * (stopWatchResolution * (double)(elapsedTicks));

                 if (((targetMs) - ms) > 20)
                     Thread.Sleep(1);
                 
              }
              while (ms < targetMs && stop && TaskRunning);

              // compensate the next loop time with part of the current loop time
              if (ms > (1.05 * targetMs))
              	targetMs = swPacerTargetTime - (ms-targetMs);
              else
                targetMs = swPacerTargetTime;

              // The end of this period starts the next one, so the timing does not drift by the
              // loop's own run time.
              previousSwPacerTicks = currentTicks;

              if (ErrorCode != ERRORCODE.NoErrors)
                 break;

           } //end while

           swPacerStopWatch.Stop();
           scanLoopThreadAborted = false;
        }
        catch (ThreadAbortException)
        {
           scanLoopThreadAborted = true;
        }
      }

      /// <summary>
      /// Reads a signed 32-bit count as unsigned: a negative value v becomes v + 2^32, so -1 gives
      /// 4294967295 and -2147483648 gives 2147483648.
      /// </summary>
      private double ConvertSignedIntToUnsignedDouble(int signedIntValue)
      {
          double val = 0;
          if (signedIntValue >= 0)
             val = signedIntValue;
          else
          {
             val = signedIntValue - (double)Int32.MinValue + Int32.MaxValue + 1;
          }

          return val;
      }

      /// <summary>
      /// Reads one value per channel without a running task. It first configures each unconfigured
      /// counter according to its chip type, then measures channel by channel into singleScanData
      /// and copies the values to each channel's DataIndex.
      /// </summary>
      public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
      {
        int ctrValueRead = 0;
        // The length of scanData sets how many list entries the read loop visits, so it must not
        // exceed the number of channels in the list.
        int totalChannelCount = scanData.Length;

        timedOut = false;
        if (!CheckChannelList())
           return;

        // The staging array is reused until the requested length changes.
        if (singleScanData == null || singleScanData.Length != totalChannelCount)
        {
            singleScanData = new float[totalChannelCount];
        }

        // If any channel is unconfigured, the count arrays are reallocated for all channels, which
        // also clears the readings of channels that were already configured.
        for (int i = 0; i < channelCount; i++)
        {
            if (!channelInfoList[i].ExtendedCiInfo.Configured)
            {
                m_virtualCount = new long[channelInfoList.Count];
                m_currentULCount = new int[channelInfoList.Count];
                m_previousULCount = new int[channelInfoList.Count];
            }
        }
        for (int i = 0; i < channelCount; i++)
        {
           // Same 9513 setup as LoadCounter: configure, read the current count, load the maximum
           // count, then wait for the load; Configured is set only when the load was seen.
           if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.Ctr9513)
           {
              m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
              m_currentULCount[i] = m_previousULCount[i] = 0;
              ErrorCode = ulSynchronizer.Config9513(deviceID, channelInfoList[i].Channel, gateControl, (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection,
                 ((channelInfoList[i].Channel - 1) % 5) + 1, specialGate, reload, recycleMode, bcdMode, countDirection, outputControl);

              bool didLoad = false;
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
                 m_currentULCount[i] = m_previousULCount[i] = 0;
                 // read in return to make sure load will be above this value
                 ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValueRead);
                 ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfoList[i].Channel, (uint)functionInfo.maxCount);

                 // wait until load is complete, check to make sure we are matching the counter too
                 if (ErrorCode == ERRORCODE.NoErrors)
                 {
                    // The count read after the load goes into the base currentCount field and
                    // becomes this channel's current raw count.
                    didLoad = WaitForLoadValue(channelInfoList[i], ctrValueRead, ref m_previousULCount[i], out currentCount);
                    m_currentULCount[i] = currentCount;
                 }

              }
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 if (didLoad)
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
              }
           }
           else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.Ctr8254)
           {
              // The 8254 path reads the count before configuring it so that the wait has a value
              // to compare against.
              m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
              m_currentULCount[i] = m_previousULCount[i] = 0;
              // read in return to make sure load will be above this value
              ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValueRead);
              ErrorCode = ulSynchronizer.Config8254(deviceID, channelInfoList[i].Channel);
              bool didLoad = false;
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 // undocumented requirement to load the counter goes here
                 ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfoList[i].Channel, (uint)functionInfo.maxCount);
                 // wait until load is complete, check to make sure we are matching the counter too
                 if (ErrorCode == ERRORCODE.NoErrors)
                 {
                    didLoad = WaitForLoadValue(channelInfoList[i], ctrValueRead, ref m_previousULCount[i], out currentCount);
                    m_currentULCount[i] = currentCount;
                 }

              }
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 if (didLoad)
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
              }
           }
            else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.Ctr7266)
            {
                // A quadrature counter counts as configured as soon as its setup succeeds, with no
                // load check.
                ConfigureQuadCounterForQuadratureDecoding(i);

                if (ErrorCode == ERRORCODE.NoErrors)
                {
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
                }
            }

           else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.CtrEvent)
           {
              // An event counter is configured by loading 0, and succeeds if that load succeeds.
              m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
              m_currentULCount[i] = m_previousULCount[i] = 0;
              // only load a zero into the counter
              ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfoList[i].Channel, 0);
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 channelInfoList[i].ExtendedCiInfo.Configured = true;
              }
           }
            else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.CtrScan)
            {
                m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
                m_currentULCount[i] = m_previousULCount[i] = 0;
                // Encoders on scan counters are not set up here; they end the call with the
                // transaction-failed error.
                if (counterMeasurement == CounterMeasurement.Encoder)
                    ErrorCode = errorTransactionFailed;
                else
                {
                    int initialCountBehavior = 0;
                    if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                    {
                        if ((channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges) && (!channelInfoList[i].ExtendedCiInfo.Recycle) && (!channelInfoList[i].ExtendedCiInfo.RangeLimitOn))
                        {
                            channelInfoList[i].ExtendedCiInfo.RangeLimitOn = true;
                            channelInfoList[i].ExtendedCiInfo.MaxLimitReg = Convert.ToUInt64(Math.Pow(2, 32) - 1);
                        }              

                        // On composite type 1 the initial-count mode comes from the channel's
                        // settings; otherwise it stays 0.
                        initialCountBehavior = GetScanCounterConfigMode(channelInfoList[i].ExtendedCiInfo);   

                    }
                    // This setup passes the channel number itself as the mapped counter, not
                    // MapChannel.
                    ErrorCode = ulSynchronizer.CConfigScan(deviceID, (short)channelInfoList[i].Channel, (int)initialCountBehavior, 
                        (int)channelInfoList[i].ExtendedCiInfo.DebounceTime, (int)channelInfoList[i].ExtendedCiInfo.DebounceMode, 
                        (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection, (int)channelInfoList[i].ExtendedCiInfo.MeasurementTickSize, 
                        channelInfoList[i].Channel);
                }

                if (ErrorCode == ERRORCODE.NoErrors)
                {
                    //We have to reset the card every time because if a new measurement type is 
                    //used on the card, in this case it is crucial that the card is cleared 
                    //with the mode reset as described under Case 3 on page 58 (1/13/2010) in
                    //the Function Guide.
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
                    ulSynchronizer.CClear(deviceID, channelInfoList[i].Channel);

                    // On composite type 1 the limit, output and initial-count registers are loaded
                    // after the clear, with the same register numbering as in the scan start.
                    if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                    {
                        CbwApi.Instance.CLoad32(deviceID, minLimitRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MinLimitReg);
                        CbwApi.Instance.CLoad32(deviceID, maxLimitRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MaxLimitReg);
                        CbwApi.Instance.CLoad32(deviceID, outputValue0Register + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal0Reg);
                        CbwApi.Instance.CLoad32(deviceID, outputValue1Register + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal1Reg);

                        CbwApi.Instance.CLoad32(deviceID, loadRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.InitialCount);
                    }
                }
                // Left unset when configuration failed, so a later call retries it. The error
                // code is returned at once.
                if (ErrorCode != ERRORCODE.NoErrors)
                {
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
                channelInfoList[i].ExtendedCiInfo.Configured = true;
            }
        }
        // Once every channel is configured, the configuration check is switched off until
        // ProcessChannels or Stop sets it again.
        int cnt = 0;
        for (int i = 0; i < channelCount; i++)
        {
            if (channelInfoList[i].ExtendedCiInfo.Configured)
                cnt++;
        }
        if (cnt == channelCount)
            checkCounterConfiguration = false;


        m_maxVirtualCount = (long)Math.Pow(2.0, (double)(int)virtualCounterSize) - 1;
        float countOut = 0;
        for (int j = 0; j < totalChannelCount; j++)
        {
           // Count edges: the raw reading becomes a virtual count that follows rollovers from the
           // previous reading.
           if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges)
           {
              ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[j].Channel, ref currentCount);
              m_currentULCount[j] = currentCount;
              countOut = GetVirtualCount(j, functionInfo, m_currentULCount[j], m_previousULCount[j]);
              m_previousULCount[j] = m_currentULCount[j];
           }
           else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency)
           {
              // Composite type 1 measures frequency in hardware; other devices validate the window
              // first and count in software with the caller's timeout.
              if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
              {
                  countOut = (float)(GetCounterMeasurement(j, timeOutValue, ref timedOut));
              }
              else
              {
                  CheckMeasurementTime(j);
                  if (ErrorCode == ERRORCODE.NoErrors)
                  {
                      countOut = (float)(GetCounterMeasurement(j, timeOutValue, ref timedOut));
                  }
              }
           }
           else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Period)
           {
            if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
            {
                countOut = (float)(GetCounterMeasurement(j, timeOutValue, ref timedOut));
            }
            else
            {
                CheckMeasurementTime(j);
                if (ErrorCode == ERRORCODE.NoErrors)
                {
                    // Period on other devices goes through MeasurePeriod, which uses no timeout.
                    countOut = (float)(MeasurePeriod(j));
                }
            }

           }

           else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
           {
              // Encoder values are read through Get7266CountValue only when the channel's Mask is
              // 4.
              if (channelInfoList[j].Mask == 4)
                  countOut = (float)Get7266CountValue(j);
           }

            else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth)
            {
                // Pulse width and timing are read straight from the counter and scaled by the tick
                // size unless ticks are requested.
                int ctr7266Value = 0;
                ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[j].Channel, ref ctr7266Value);
                if (ErrorCode == ERRORCODE.NoErrors)
                {
                    if (channelInfoList[j].ExtendedCiInfo.PulseWidthUnits == PulseWidthUnits.Ticks)
                        countOut = ctr7266Value;
                    else
                    {
                        double pwUnits = GetTickSize(channelInfoList[j]);
                        countOut = (float)pwUnits * ctr7266Value;
                    }
                }
            }

            else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Timing)
            {
                int ctr7266Value = 0;
                ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[j].Channel, ref ctr7266Value);
                if (ErrorCode == ERRORCODE.NoErrors)
                {
                    if (channelInfoList[j].ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Ticks)
                        countOut = ctr7266Value;
                    else
                    {
                        double timingUnits = GetTickSize(channelInfoList[j]);
                        countOut = (float)timingUnits * ctr7266Value;
                    }
                }
            }
            // The timestamp is taken after every channel, so the last channel read sets it.
            m_sampleScanTime = (decimal)System.DateTime.Now.Ticks / new decimal(10000000);
            m_sampleScanTime = m_sampleScanTime - lvDateTimeSeconds;

            if (ErrorCode != ERRORCODE.NoErrors)
                break;

            // Only measurement types whose enum values lie from CountEdges to Encoder, inclusive,
            // store the value; any other type stores 0.
            if (channelInfoList[j].ExtendedCiInfo.MeasurementType >= CounterMeasurement.CountEdges &&
                channelInfoList[j].ExtendedCiInfo.MeasurementType <= CounterMeasurement.Encoder)
                    singleScanData[j] = (float)countOut;
                else
                singleScanData[j] = 0; //Set so other counters are not rendered to Graph ui
            }

        if (ErrorCode != ERRORCODE.NoErrors)
        {
           Status = GalsarenDaq.Status.Error;
           return;
        }

        // copy local array to outer array
        for (int j = 0; j < totalChannelCount; j++)
        {
           // Values staged in list order are written to each channel's DataIndex.
           scanData[channelInfoList[j].DataIndex] = singleScanData[j];
        }
        // A single read counts as one scan and leaves the task idle.
        ScanCount = 1;
        Status = GalsarenDaq.Status.Idle;
        
      }

      /// <summary>
      /// Double version of SingleIO. It also handles the CtrScanEncoder type and encoder reads on
      /// scan counters, and writes straight into scanData by DataIndex.
      /// </summary>
      public override void SingleIO(double[] scanData, double timeOutValue, out bool timedOut)
      {
         int ctrValueRead = 0;
        int totalChannelCount = scanData.Length;
        int temp = 0;

        timedOut = false;
        if (!CheckChannelList())
           return;

        if (singleScanData == null || singleScanData.Length != totalChannelCount)
        {
            singleScanData = new float[totalChannelCount];
        }

        for (int i = 0; i < channelCount; i++)
        {
            if (!channelInfoList[i].ExtendedCiInfo.Configured)
            {
                m_virtualCount = new long[channelInfoList.Count];
                m_currentULCount = new int[channelInfoList.Count];
                m_previousULCount = new int[channelInfoList.Count];
            }
        }
        for (int i = 0; i < channelCount; i++)
        {
           // The shared counterMeasurement field is set to each channel's type in turn, so the
           // encoder test below uses this channel's own type.
           counterMeasurement = ChannelInfoList[i].ExtendedCiInfo.MeasurementType;

           if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.Ctr9513)
           {
              m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
              m_currentULCount[i] = m_previousULCount[i] = 0;
              ErrorCode = ulSynchronizer.Config9513(deviceID, channelInfoList[i].Channel, gateControl, (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection,
                 ((channelInfoList[i].Channel - 1) % 5) + 1, specialGate, reload, recycleMode, bcdMode, countDirection, outputControl);

              bool didLoad = false;
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 // read in return to make sure load will be above this value
                 ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValueRead);
                 ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfoList[i].Channel, (uint)functionInfo.maxCount);

                 if (ErrorCode == ERRORCODE.NoErrors)
                 {
                    didLoad = WaitForLoadValue(channelInfoList[i], ctrValueRead, ref m_previousULCount[i], out temp);
                    m_currentULCount[i] = temp;
                 }
              }
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 if (didLoad)
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
              }   
           }
           else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.Ctr8254)
           {
              m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
              m_currentULCount[i] = m_previousULCount[i] = 0;
              // read in return to make sure load will be above this value
              ulSynchronizer.CIn(deviceID, channelInfoList[i].Channel, ref ctrValueRead);
              ErrorCode = ulSynchronizer.Config8254(deviceID, channelInfoList[i].Channel);
              bool didLoad = false;
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 // undocumented requirement to load the counter here
                 ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfoList[i].Channel, (uint)functionInfo.maxCount);
                 // wait until load is complete, check to make sure we are matching the counter too
                 if (ErrorCode == ERRORCODE.NoErrors)
                 {
                    didLoad = WaitForLoadValue(channelInfoList[i], ctrValueRead, ref m_previousULCount[i], out temp);
                    m_currentULCount[i] = temp;
                 }
              }
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 if (didLoad)
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
              }
           }
            else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.Ctr7266)
            {
                ConfigureQuadCounterForQuadratureDecoding(i);
                if (ErrorCode == ERRORCODE.NoErrors)
                {
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
                }
            }

           else if (!channelInfoList[i].ExtendedCiInfo.Configured && channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.CtrEvent)
           {
              m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
              m_currentULCount[i] = m_previousULCount[i] = 0;
              // only load a zero into the counter
              ErrorCode = ulSynchronizer.CLoad(deviceID, channelInfoList[i].Channel, 0);
              if (ErrorCode == ERRORCODE.NoErrors)
              {
                 channelInfoList[i].ExtendedCiInfo.Configured = true;
              }
           }
           else if (!channelInfoList[i].ExtendedCiInfo.Configured)
           {
              // Scan counters and scan encoders share this setup, and it is skipped once a channel
              // is configured.
              if (channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.CtrScan || channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.CtrScanEncoder)
              {
                 m_virtualCount[i] = channelInfoList[i].ExtendedCiInfo.InitialCount;
                 m_currentULCount[i] = m_previousULCount[i] = 0;
                 // only clear the counter

                 if (counterMeasurement == CounterMeasurement.Encoder)
                 {
                    // Encoders are set up with quadrature decoding for the whole list plus this
                    // channel's initial position, unless the design flag checked here is set, in
                    // which case the transaction-failed error is returned.
                    if (!IOtechDesigned)
                    {
                       ConfigureScanCountersForQuadratureDecoding(ChannelInfoList);
                       ErrorCode = LoadEncoderInitialPosition(channelInfoList[i]);
                    }
                    else
                       ErrorCode = errorTransactionFailed;


                    if (ErrorCode == ERRORCODE.NoErrors)
                    {
                       channelInfoList[i].ExtendedCiInfo.Configured = true;
                    }
                 }
                 else if(!channelInfoList[i].ExtendedCiInfo.Configured)
                 {
                    int initialCountBehavior = 0;
                    if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                    {
                        if ((channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges) && (!channelInfoList[i].ExtendedCiInfo.Recycle) && (!channelInfoList[i].ExtendedCiInfo.RangeLimitOn))
                        {
                            channelInfoList[i].ExtendedCiInfo.RangeLimitOn = true;
                            channelInfoList[i].ExtendedCiInfo.MaxLimitReg = Convert.ToUInt64(Math.Pow(2, 32) - 1);
                        }

                        initialCountBehavior = GetScanCounterConfigMode(channelInfoList[i].ExtendedCiInfo);

                    }
                    
                    // The counter is set up with mode 0, cleared, and set up again with its actual
                    // initial-count mode; ErrorCode keeps the second result.
                    ErrorCode = CbwApi.Instance.CConfigScan(deviceID, (short)channelInfoList[i].Channel, 0, (int)channelInfoList[i].ExtendedCiInfo.DebounceTime,
                       (int)channelInfoList[i].ExtendedCiInfo.DebounceMode, (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection,
                       (int)channelInfoList[i].ExtendedCiInfo.MeasurementTickSize, channelInfoList[i].Channel);
                    CbwApi.Instance.CClear(deviceID, channelInfoList[i].Channel);
                    ErrorCode = CbwApi.Instance.CConfigScan(deviceID, (short)channelInfoList[i].Channel, (int)initialCountBehavior, (int)channelInfoList[i].ExtendedCiInfo.DebounceTime,
                       (int)channelInfoList[i].ExtendedCiInfo.DebounceMode, (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection,
                       (int)channelInfoList[i].ExtendedCiInfo.MeasurementTickSize, channelInfoList[i].Channel);
                 }
                 // A channel already marked Configured skips the clear and the register loads.
                 if (ErrorCode == ERRORCODE.NoErrors && !channelInfoList[i].ExtendedCiInfo.Configured)
                 {
                    //We have to reset the card every time because if a new measurement type is 
                    //used on the card, in this case it is crucial that the card is cleared 
                    //with the mode reset as described under Case 3 on page 58 (1/13/2010) in
                    //the Function Guide.
                    channelInfoList[i].ExtendedCiInfo.Configured = true;
                    CbwApi.Instance.CClear(deviceID, channelInfoList[i].Channel);

                    if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                    {
                        CbwApi.Instance.CLoad32(deviceID, minLimitRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MinLimitReg);
                        CbwApi.Instance.CLoad32(deviceID, maxLimitRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MaxLimitReg);
                        CbwApi.Instance.CLoad32(deviceID, outputValue0Register + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal0Reg);
                        CbwApi.Instance.CLoad32(deviceID, outputValue1Register + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal1Reg);

                        CbwApi.Instance.CLoad32(deviceID, loadRegister + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.InitialCount);

                        channelInfoList[i].ExtendedCiInfo.Configured = true;
                    }
                 }
              }
           }
        }
        int cnt = 0;
        for (int i = 0; i < channelCount; i++)
        {
            if (channelInfoList[i].ExtendedCiInfo.Configured)
                cnt++;
        }
        if (cnt == channelCount)
            checkCounterConfiguration = false;


        m_maxVirtualCount = (long)Math.Pow(2.0, (double)(int)virtualCounterSize) - 1;
        double countOut = 0;

        for (int j = 0; j < totalChannelCount; j++)
        {
           if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges)
           {
              ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[j].Channel, ref temp);
              m_currentULCount[j] = temp;
              countOut = GetVirtualCount(j, functionInfo, m_currentULCount[j], m_previousULCount[j]);
              m_previousULCount[j] = m_currentULCount[j];
           }
           else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency)
           {
              if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
              {
                  countOut = GetCounterMeasurement(j, timeOutValue, ref timedOut);
              }
              else
              {
                  // to work from the user interface with the CiDev1208s, we set the minimum measurement time between values
                  previousSwPacerTicks = 0;
                  // The software window starts from zero for this read, since
                  // GetCounterMeasurement measures from previousSwPacerTicks.
                  swPacerTargetTime = 1000.0 * channelInfoList[0].ExtendedCiInfo.MeasurementTime;
                  swPacerStopWatch.Reset();
           
                  countOut = GetCounterMeasurement(j, timeOutValue, ref timedOut);
              }
           
            }
           else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Period)
           {
               if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
               {
                   countOut = GetCounterMeasurement(j, timeOutValue, ref timedOut);
               }
               else
               {
                  // to work from the user interface with the CiDev1208s, we set the minimum measurement time between values
                  previousSwPacerTicks = 0;
                  swPacerTargetTime = 1000.0 * channelInfoList[0].ExtendedCiInfo.MeasurementTime;
                  swPacerStopWatch.Reset();
                     countOut = GetCounterMeasurement(j, timeOutValue, ref timedOut);

                     // the measurement is returned in Hz, so invert it for seconds
                     if (channelInfoList[j].ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds && countOut > 0)
                        countOut = (double)1 / countOut;
               }
           }
           else if (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
           {
              // A channel whose Mask is 4 is read through Get7266CountValue; other encoders go
              // through GetCounterMeasurement unless the design flag is set.
              if (channelInfoList[j].Mask == 4)
              {
            	  countOut = Get7266CountValue(j);
              }
              else if (!IOtechDesigned)
              {
                 countOut = GetCounterMeasurement(j, timeOutValue, ref timedOut);
              }
           }

            else if ((channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.PulseWidth) ||
                     (channelInfoList[j].ExtendedCiInfo.MeasurementType == CounterMeasurement.Timing)) 
            {
                // Pulse width and timing are measured only on composite type 1.
                if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                {
                    countOut = GetCounterMeasurement(j, timeOutValue, ref timedOut);
                }
            }

            m_sampleScanTime = (decimal)System.DateTime.Now.Ticks / new decimal(10000000);
            m_sampleScanTime = m_sampleScanTime - lvDateTimeSeconds;

            if (ErrorCode != ERRORCODE.NoErrors)
               break;

            // Here the stored range runs from CountEdges to Timing in enum order; any other type
            // writes 0.
            if (channelInfoList[j].ExtendedCiInfo.MeasurementType >= CounterMeasurement.CountEdges &&
                channelInfoList[j].ExtendedCiInfo.MeasurementType <= CounterMeasurement.Timing)
                    scanData[channelInfoList[j].DataIndex] = countOut;
                else
                scanData[channelInfoList[j].DataIndex] = 0; //Set so other counters are not rendered to Graph ui
        }

        if (ErrorCode != ERRORCODE.NoErrors)
        {
           Status = GalsarenDaq.Status.Error;
           return;
        }
        
        ScanCount = 1;
        Status = GalsarenDaq.Status.Idle;
      }

      /// <summary>
      /// Maps the tick-size setting to seconds per tick, e.g. 1000 ticks at the 20 ns setting are
      /// 20 µs; any setting not listed gives 20 µs per tick.
      /// </summary>
      private double GetTickSize(GalsarenDaq.ChannelInfo ci)
      {
         if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick20Pt83ns)
            return .00000002083;
         else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick208Pt3ns)
            return .0000002083;
         else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick2083Pt3ns)
            return .0000020833;
         else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick20833Pt3ns)
            return .0000208333;
         else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick20ns)
            return .00000002;
         else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick200ns)
            return .0000002;
         else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick2000ns)
            return .000002;
        return .00002;
      }

      /// <summary>
      /// Polls the counter until its reading exceeds the count taken before the load, and returns
      /// true. After 25 ms it gives up, sets both currentCount and previousULCount to the pre-load
      /// count and returns false, which leaves the channel unconfigured.
      /// </summary>
      internal bool WaitForLoadValue(GalsarenDaq.ChannelInfo channelInfo, int preLoadCount, ref int previousULCount, out int currentCount)
      {
         currentCount = 0;
         Stopwatch sw = new Stopwatch();
         sw.Reset();
         sw.Start();
         
         currentCount = 0;
         do
         {
            // faster and smarter method to make sure the load happened
            ErrorCode = ulSynchronizer.CIn(deviceID, channelInfo.Channel, ref currentCount);
            // With a pre-load reading of 500 and the maximum count loaded, a reading of 65535 ends
            // the loop with true; a counter that stays at 500 or below for 25 ms returns false.
            if (sw.ElapsedMilliseconds > 25)
            {
               // this used to cause an error being returned in single IO on first measurement readings - fix so the loads go right on cards with debounce mode
               currentCount = previousULCount = preLoadCount; 
               sw.Stop();
               return false;
            }
         }
         while (currentCount <= preLoadCount);

         sw.Stop();
         return true;
      }

      /// <summary>
      /// Reads a quadrature counter's status and count, updates the channel's angle reference from
      /// the underflow and overflow bits or a large upward jump, and returns ticks or an angle.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected double Get7266CountValue(int channelIndex)
      {
         int cntout = 0;
         ErrorCode = ulSynchronizer.CStatus(deviceID, channelInfoList[channelIndex].Channel, ref quadCounterStatus);

         // This read's result replaces the status call's result in ErrorCode.
         ErrorCode = ulSynchronizer.CIn(deviceID, channelInfoList[channelIndex].Channel, ref cntout);

         // determine where h was based on overflow/underflow bits in the status, m_encoderAngleReference can be affected by Zero 
         // and max counter crossings when more than one reference has been seen - a special case
         if (m_encoderAngleReference[channelIndex] == EncoderAngleReference.FromZero
            && ((quadCounterStatus & encoderUnderflow) != 0))
         {
            // only a Z index from max count can affect a zero reference, so if this is an underflow, then it happended 
            // crossing from the max toward zero, so switch to the max count reference until a Z index due reset the counter to zero
            if (cntout > (functionInfo.maxCount / 2))
               m_encoderAngleReference[channelIndex] = EncoderAngleReference.FromMaxCount;
         }
         else if (m_encoderAngleReference[channelIndex] == EncoderAngleReference.FromMaxCount
            && ((quadCounterStatus & encoderOverflow) != 0))
         {
            // only a Z index from zero can affect a zero reference, so if this is an overflow, then it happened
            // crossing from the zero toward max count, so switch to the zero count reference until a Z index due reset the counter to zero
            if (cntout < (functionInfo.maxCount / 2))
               m_encoderAngleReference[channelIndex] = EncoderAngleReference.FromZero;// from Zero is just the raw count (absolute) value
         }
         else if ((Math.Abs(cntout - m_previousEncoderCount[channelIndex])) > (functionInfo.maxCount / 2)
            // this check assumes the max counter value will only matter if we go long enough in the increasing counter direction
            && (cntout > m_previousEncoderCount[channelIndex]))
            m_encoderAngleReference[channelIndex] = EncoderAngleReference.FromMaxCount;
         // The count is kept for the jump test on the next call.
         m_previousEncoderCount[channelIndex] = cntout;

         if (channelInfoList[channelIndex].ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
            return cntout;
         else
            return GetEncoderAngle(channelInfoList[channelIndex],
                m_encoderAngleReference[channelIndex], cntout);
      }

      /// <summary>
      /// Validates a channel and appends it to the list. Each failed check sets an error code and
      /// the Error status and returns without adding, and the checks run in the order shown.
      /// </summary>
      public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
      {
         bool isGroupAdded = false; 
         ErrorCode = ERRORCODE.NoErrors;
         base.AddChannel(channelInfo);
         
         if (!FunctionSupported(GalsarenDaq.SupportMask.CiSupport))
         {
            ErrorCode = errorBadFunction;
            Status = GalsarenDaq.Status.Error;
            return;
         }

         if (!IsValidDevice(channelInfo.DeviceID))
         {
            ErrorCode = errorBadBoardNumber;
            Status = GalsarenDaq.Status.Error;
            return;
         }

         if (!GalsarenDaq.DeviceDetected(deviceID, false))
         {
            ErrorCode = errorNoBoardAtNum;
            Status = GalsarenDaq.Status.Error;
            return;
         }

         if (channelInfo.Type != GalsarenDaq.ResourceType.CiChannel)
         {
            ErrorCode = errorBadChanType;
            Status = GalsarenDaq.Status.Error;
            return;
         }

         if (!ValidateChannel(channelInfo))
         {
            Status = GalsarenDaq.Status.Error;
            return;
         }

         // Scan-counter channels measuring encoders must all belong to one group, so a
         // scan-counter channel from any other group is rejected.
         if (channelInfo.Mask == (int)GalsarenDaq.CounterType.CtrScan && CounterMeasurement == CounterMeasurement.Encoder)
         {
            for (int i = 0; i < channelInfoList.Count; i++)
            {
               if (channelInfoList[i].Mask == (int)GalsarenDaq.CounterType.CtrScan && channelInfoList[i].GroupNumber != channelInfo.GroupNumber)
               {
                  ErrorCode = errorEncoderGroupConflict;
                  Status = GalsarenDaq.Status.Error;
                  return;
               }
            }
         }

         // The first channel added must belong to group 0.
         if (channelInfoList.Count == 0 && channelInfo.GroupNumber > 0)
         {
            ErrorCode = errorBadChanNum;
            Status = GalsarenDaq.Status.Error;
            return;
         }

         // must check for dups here when adding cis
         for (int i = 0; i < channelInfoList.Count; i++)
         {
            if (channelInfoList[i].Channel == channelInfo.Channel)
            {
               ErrorCode = errorDuplicateChannel;
               Status = GalsarenDaq.Status.Error;
               return;
            }
         }

         for (int i = 0; i < channelInfoList.Count; i++)
         {
            if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
            {
               isGroupAdded = true;
               break;
            }
         }

         //check the measurement time, it may not be shorter than the absolute minimum
         if (channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Frequency
            || channelInfo.ExtendedCiInfo.MeasurementType == CounterMeasurement.Period)
         {
            // Frequency and period windows shorter than the absolute minimum are rejected.
            if (channelInfo.ExtendedCiInfo.MeasurementTime < absoluteMinimumMeasurementTime)
            {
               ErrorCode = errorMeasurementTimeUnsettable;
               Status = GalsarenDaq.Status.Error;
               return;
            }
         }
 
         // DataIndex is the channel's position in the list, which the read methods use to place
         // its value.
         channelInfo.DataIndex = channelInfoList.Count;
         channelInfoList.Add(channelInfo);
         // A group entry is added only when the group number equals the current group count, so
         // groups are expected in the order 0, 1, 2.
         taskDone = true;

         // add a grp counter automatically with an added chan
         if (groupInfoList.Count == channelInfo.GroupNumber)
            groupInfoList.Add(new GalsarenDaq.GroupInfo(channelInfo.GroupNumber, channelInfo.ExtendedCiInfo.MeasurementType));

         // keep accurate count of groups added here
         // it is too slow in lv to get and count the groups again
         if (!isGroupAdded)
            groupCount++;
      }

      /// <summary>
      /// Turns the basic trigger setting into a driver trigger type and sends it to the device; for
      /// a basic type that is neither edge nor level, type 0 is sent.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      public override int SetTrigger()
      {
         int triggerType = 0;

         // Only basic trigger mode is supported. Any other mode returns the not-supported error
         // without touching the board.
         if (m_triggerMode == TriggerMode.Basic)
         {
            if (m_basicTrigger.Type == BasicTriggerType.DigitalEdge)
            {
               if(m_basicTrigger.Edge == TriggerEdge.Falling)
                  triggerType = 12;	// TRIG_NEG_EDGE
               else
                  triggerType = 13;	// TRIG_POS_EDGE
            }
            else if (m_basicTrigger.Type == BasicTriggerType.DigitalLevel)
            {
               if (m_basicTrigger.DigitalLevel == DigitalLevel.Low)
                  triggerType = 11;	// TRIG_LOW
               else
                  triggerType = 10;	// TRIG_HIGH
            }
            return ulSynchronizer.SetTrigger(deviceID, triggerType, (int)0, (int)0);
         }
         else
            return errorNotSupportedInFunction;
      }

      /// <summary>
      /// Clears ErrorCode, then rejects encoder measurement in single-point reads; every other
      /// combination passes.
      /// </summary>
      public override bool ValidateTimingInfo(bool singleIO)
      {
          ErrorCode = ERRORCODE.NoErrors;
		
		// Encoder test can only happen for timed scan
		if (counterMeasurement == CounterMeasurement.Encoder)
		{
			if (singleIO)
			{
				ErrorCode = errorNotAvailableInSingleIO;
				return false;
			}
		}
		return true;
	  }

      /// <summary>
      /// Accepts a channel whose name holds "ci" in any case followed by a number: "CI12" leaves
      /// "12" and passes. A name without "ci" makes Remove throw, "Ci" alone leaves "" and fails to
      /// convert, and a null name throws too; every exception is caught and yields false.
      /// </summary>
      [global::System.Reflection.Obfuscation(Exclude=false, Feature="default", StripAfterObfuscation=false)]
      protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
      {
         //code to get the new channel number
         string ciName = channelInfo.Name;
         try
         {
            int index = Convert.ToInt32(ciName.Remove(ciName.ToLower().IndexOf("ci"), 2));
            return true;
         }
            
         catch (Exception)
         {
            return false;
         }
      }

      // Validate Input
      public bool ValidateCounterMeasurementTypes()
      {
         // Channels other than count edges are sorted as timed (frequency, period, pulse width,
         // timing) or paced (encoder); the list is valid unless both kinds occur, so [Frequency,
         // Encoder] fails and [CountEdges, Encoder] passes.
         int timedMeasurements = 0;
         int pacedMeasurements = 0;
         bool validated = false;

         foreach (GalsarenDaq.ChannelInfo channelInfo in ChannelInfoList)
         {
            if (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges)
            {
               if (IsTimedMeasurement(channelInfo.ExtendedCiInfo.MeasurementType))
                  timedMeasurements++;
               else if (IsPacedMeasurement(channelInfo.ExtendedCiInfo.MeasurementType))
                  pacedMeasurements++;
            }
         }

         if (pacedMeasurements == 0 && timedMeasurements == 0)
         { // we need to do total count edge count measurement here
            validated = true;
         }
         else if (pacedMeasurements == 0 && timedMeasurements > 0)
         { // we need to do only timed measurements here, ignore count edges measurements
            validated = true;
         }
         else if (pacedMeasurements > 0 && timedMeasurements == 0)
         { // we need to do only totalcounts and encoders here
            validated = true;
         }
         return validated;
      }

      /// <summary>
      /// True for count edges and the four window or tick measurements.
      /// </summary>
      private bool IsTimedMeasurement(CounterMeasurement counterMeasurement)
      {
         if (counterMeasurement == CounterMeasurement.CountEdges)
            return true;
         else if (counterMeasurement == CounterMeasurement.Frequency
             || counterMeasurement == CounterMeasurement.Period
             || counterMeasurement == CounterMeasurement.PulseWidth
             || counterMeasurement == CounterMeasurement.Timing)
            return true;
         else
            return false;
      }
      
      /// <summary>
      /// True for count edges and encoders; callers exclude count edges before asking.
      /// </summary>
      private bool IsPacedMeasurement(CounterMeasurement counterMeasurement)
      {
         if (counterMeasurement == CounterMeasurement.CountEdges)
            return true;
         else if (counterMeasurement == CounterMeasurement.Encoder)
            return true;
         else
            return false;
      }
   }
}
