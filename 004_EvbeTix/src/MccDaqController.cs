using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

// The tests of the controllers' rules (tests/) reach their internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace EvbeTix
{
    /// <summary>
    /// The base of every *DaqController. It finds its device among the resources that the
    /// device-info library lists, keeps the channel list and the state that the derived
    /// controllers share (rates, buffers, counts, triggers, errors), and does the parts of a scan
    /// that are the same for every function: the start and stop bookkeeping, the end of a finite
    /// scan, the software pacer, the auto-status thread, the ring-buffer copies and the generic
    /// data transfers that a derived controller does not replace.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MccDaqController : IDisposable
    {
        #region Constants

        /// <summary>
        /// The trigger-source value of the board configuration (item 209) that means the first
        /// channel of the scan, as AiDaqController reads it.
        /// </summary>
        private const int TRIGGER_SOURCE_ITEM = 209;
        private const int FIRST_CHANNEL_IN_SCAN = 1024;

        /// <summary>
        /// The board configuration item of the device's default temperature scale.
        /// </summary>
        private const int DEFAULT_TEMPERATURE_SCALE_ITEM = (int)BoardInfo.ConfigItem.BIAIDEFTEMPSCALE;

        /// <summary>
        /// Scans of a continuous software-paced ring before the derived controllers grow it.
        /// </summary>
        private const int NON_PACED_SAMPLE_SIZE = 1000;

        /// <summary>
        /// The auto-status thread polls the device this often, in milliseconds.
        /// </summary>
        private const int AUTO_STATUS_INTERVAL = 10;

        /// <summary>
        /// Longest wait, in milliseconds, for a software thread to leave its loop on Stop before it
        /// is aborted.
        /// </summary>
        private const int THREAD_STOP_TIMEOUT = 2000;

        /// <summary>
        /// The mask of a whole digital port, by port width in bits (32, 16, 8, 4 and 3).
        /// </summary>
        private static readonly int[] PortMasks = { -1, 0xFFFF, 0xFF, 0xF, 0x7 };

        /// <summary>
        /// The task mutexes held in this process, by name. A name is held by at most one
        /// TaskMutex object, and a controller that holds it may acquire it again. The table is
        /// independent of threads, so a finite scan that ends on the status thread can release
        /// what Start took.
        /// </summary>
        private static readonly Dictionary<string, TaskMutex> s_heldTaskMutexes = new Dictionary<string, TaskMutex>();

        #endregion Constants

        #region Fields - device

        protected int deviceID;
        protected int deviceType;
        protected string deviceName = string.Empty;
        protected GalsarenDaq.FunctionType functionType;
        protected GalsarenDaq.FunctionInfo functionInfo;
        protected List<GalsarenDaq.FunctionInfo> compositeFunctionInfoList = new List<GalsarenDaq.FunctionInfo>();
        protected GalsarenDaq.CounterOutputClockInfo counterOutputClockInfo;
        protected GalsarenDaq.ResourceInfo[] resourceInfos = new GalsarenDaq.ResourceInfo[0];
        protected ULSynchronizer ulSynchronizer;
        protected bool IOtechDesigned;

        /// <summary>
        /// The functions the device supports, as GalsarenDaq.SupportMask bits: the mask of the
        /// device's Device resource.
        /// </summary>
        private int m_supportMask;
        private double m_maxTimerOutputDelay;

        #endregion Fields - device

        #region Fields - channels

        protected List<GalsarenDaq.ChannelInfo> channelInfoList = new List<GalsarenDaq.ChannelInfo>();
        protected GalsarenDaq.ChannelInfo channelInfo;
        protected int channelCount;
        protected int[] channelIndexes;
        protected short[] channelQueue;
        protected short[] scaleQueue;
        protected bool channelQueueRequired;
        protected bool scaleQueueRequired;
        protected int firstChannel;
        protected int lastChannel;
        protected int firstChannelMask;
        protected int lastChannelMask;
        protected int firstCounterIndex;
        protected List<GalsarenDaq.GroupInfo> groupInfoList = new List<GalsarenDaq.GroupInfo>();
        protected int groupCount;
        protected int aiChannelCount;
        protected int aoChannelCount;
        protected int diChannelCount;
        protected int doChannelCount;
        protected int ciChannelCount;
        protected int tiChannelCount;
        protected float[] upperLimitArray;
        protected float[] lowerLimitArray;
        protected int[] scaleArray;
        protected int[] maskArray;
        protected int[] indexArray;
        protected AnalogMeasurementType[] measurementTypeArray;
        private float m_maxLowerLimit;
        private float m_maxUpperLimit;

        #endregion Fields - channels

        #region Fields - digital

        protected List<int> channelCodeList = new List<int>();
        protected PortWidth digitalWidth = PortWidth.EightBits;
        protected int portCount;
        protected Dictionary<int, int> portInfoList = new Dictionary<int, int>();
        protected bool supports16BitDioTransfers;
        protected bool supports32BitDioTransfers;
        protected bool DWordTransfer;
        protected bool[] useBitFunction;
        protected bool useBitValue;
        protected bool m_useDBitInOut;
        protected int currentPortValue;
        protected short[] m_tempShortArray;
        protected int[] m_tempIntArray;
        private bool m_wordTransfer;

        #endregion Fields - digital

        #region Fields - counters

        protected CounterMeasurement counterMeasurement = CounterMeasurement.CountEdges;
        protected VirtualCounterSize virtualCounterSize = VirtualCounterSize.ThirtyTwoBits;
        protected int[] m_currentULCount;
        protected int[] m_previousULCount;
        protected int[] previousULCount;
        protected long[] m_virtualCount;
        protected long m_maxVirtualCount;
        protected long[] countValueInit;
        protected long[] countValueStore;
        protected EncoderAngleReference[] m_encoderAngleReference;
        protected int[] m_previousEncoderCount;
        protected bool _supportsInternalHardwareMeasurements;
        protected double absoluteMinimumMeasurementTime;
        protected double m_relativeMinimumMeasurementTime;
        protected List<int> chipsetCodeList = new List<int>();
        protected List<int> chipsetMaskList = new List<int>();
        protected RateGenerationType m_rateGenerationType = RateGenerationType.Frequency;
        protected double minDutyCycle = 0.5;
        protected double maxDutyCycle = 0.5;
        protected int minDutyCycleTicks;
        protected int maxDutyCycleTicks;
        protected double minDutyCycleTime;
        protected double maxDutyCycleTime;

        #endregion Fields - counters

        #region Fields - rates and pacing

        protected float scanRate;
        protected int daqScanRate;
        protected float maxScanRate;
        protected float minScanRate;
        protected float maxScanRate_original;
        protected float maxBurstRate;
        protected float maxHWPacedRate;
        protected float minHWPacedRate;
        protected float maxSWPacedRate;
        protected float minSWPacedRate;
        protected Dictionary<int, float> m_scanRateLookup = new Dictionary<int, float>();
        protected bool usingPacer;
        protected bool canUsePacer;
        protected bool pacerOverride;
        protected bool externalClock;
        protected bool adcClock;
        protected bool burstMode;
        protected bool m_burstIO;
        protected bool nonStreamedIO;
        protected bool synchronizeULCalls = true;
        protected bool AdcClockTrig;
        protected int nonPacedSampleSize = NON_PACED_SAMPLE_SIZE;
        protected int pacerThreadSleepTime = 1;
        protected bool pacerThreadSleepTimeOverride;
        protected SoftwarePacingMode m_softwarePacingMode = SoftwarePacingMode.Buffered;
        protected Stopwatch swPacerStopWatch = new Stopwatch();
        protected Stopwatch m_SingleIoStopWatch = new Stopwatch();
        protected double swPacerTargetTime;
        protected long previousSwPacerTicks;
        protected double stopWatchResolution = 1.0 / Stopwatch.Frequency;
        protected Thread scanLoop;
        protected Thread scanPacer;
        protected volatile bool scanLoopThreadAborted;
        protected volatile bool autoStatusThreadAborted;
        protected int m_timingSampleCount;

        /// <summary>
        /// The scan limits as the last ProcessChannels left them, which RefreshScanRateLimits
        /// puts back.
        /// </summary>
        private float m_processedMaxScanRate;
        private float m_processedMinScanRate;

        #endregion Fields - rates and pacing

        #region Fields - acquisition buffer

        protected int totalCount;
        protected int numberOfScans;
        protected int preTriggerCount;
        protected GalsarenDaq.Options options = GalsarenDaq.Options.Default;
        protected GalsarenDaq.Memory memory = new GalsarenDaq.Memory();
        protected int currentCount;
        protected int currentIndex = -1;
        protected int previousIndex = -1;
        protected int scanIndex;
        protected int ScanCountOld;
        protected bool scanPostSync;
        protected float[] dataBufferInXfer;
        protected float[,] dataBufferOutXfer;
        protected float[] dataBuffer;
        protected float[] swPacedBuffer;
        protected int swPacedReadIndex;
        protected int swPacedWriteIndex;
        protected Mutex m_swPacedDataMutex = new Mutex();
        protected float[] singleScanData;
        protected float[,] singleScanData2;
        protected uint[] singleScanDataDigital;
        protected double[] doubleScanData;
        protected float currentFloatValue;
        protected double currentDoubleValue;
        protected DataFormat dataFormat = DataFormat.Scaled;
        protected float m_percentBufferFull;
        protected bool m_finiteScan;
        protected int bufferMultiplier = 1;
        protected int m_requestedTotalCountForPretrig;
        protected bool m_deviceTriggered;
        private volatile int m_scanCount;
        private volatile int m_currentReadPosition;

        #endregion Fields - acquisition buffer

        #region Fields - output buffer

        protected int CurrentULWriteIndex;
        protected int m_availableSpace;
        protected int BufferWriteBlockSize;
        protected bool AlphaEmpty = true;
        protected bool BetaEmpty = true;
        protected int SamplesWrittenSinceStart;
        protected bool ScanStarted;
        protected bool m_regenerate;
        protected RegenerateType m_regenerateType = RegenerateType.Software;
        protected int m_numberOfRequestedSamples;
        protected int m_primeCount;
        protected int m_minimumInitialWriteCount;
        protected bool m_checkTaskRunningWhileGenerating;
        protected bool m_bufferWrittenBeforeStart;
        protected bool m_scanDataSetWithRegenerate;
        protected bool m_realTimeOutput = true;
        protected bool RealTimeOutput = true;
        protected Mutex xferMutex = new Mutex();
        private volatile int m_currentWritePosition;
        private int m_previousWritePosition;
        private volatile int m_totalSamplesPerChannelReceivedByDevice;
        private bool m_anyUnderRun;

        #endregion Fields - output buffer

        #region Fields - state, threads and locking

        protected bool taskDone = true;
        protected bool initialized;
        protected bool started;
        protected double scanStartTime;
        protected decimal m_sampleScanTime;
        protected decimal m_lastScanTime;
        protected decimal lvDateTimeSeconds = new DateTime(1904, 1, 1).Ticks / (decimal)TimeSpan.TicksPerSecond;
        protected double m_intervalTicks;
        protected Mutex statusMutex = new Mutex();
        protected Mutex errorCodeMutex = new Mutex();
        protected TaskMutex taskMutex;
        private volatile GalsarenDaq.Status m_status = GalsarenDaq.Status.Idle;
        private volatile bool m_taskRunning;
        private volatile bool m_autoStatus;
        private Thread m_autoStatusThread;
        private readonly object m_finiteScanLock = new object();
        private bool m_finiteScanEnded = true;
        private bool m_disposed;

        #endregion Fields - state, threads and locking

        #region Fields - triggers, errors, misc

        protected GalsarenDaq.FunctionInfo triggerInfo;
        protected TriggerMode m_triggerMode = TriggerMode.Basic;
        protected BasicTrigger m_basicTrigger;
        protected GatedTrigger m_gatedTrigger;
        protected CompositeTrigger m_compositeTrigger;
        private GalsarenDaq.ChannelInfo m_triggerChannel = new GalsarenDaq.ChannelInfo();
        private double m_requestedTriggerLevel;
        private double m_lowerTriggerLimit;
        private double m_upperTriggerLimit;
        protected int m_overrangeChannel;
        protected double m_overrangeData;
        private volatile int m_errorCode;

        /// <summary>
        /// Fields, not events: IOTask adds and removes its handlers and tests them for null.
        /// </summary>
        internal ControllerErrorOccurredEventDelegate controllerErrorOccurredEvent;
        internal FiniteAcquisitionStoppedDelegate finiteAcquisitionStoppedEvent;

        protected GalsarenDaq.TinOptions m_tinOptions = GalsarenDaq.TinOptions.Filter;
        protected bool m_shuntCal;
        protected bool m_offsetNull;

        #endregion Fields - triggers, errors, misc

        #region Construction and device identity

        /// <summary>
        /// Finds the device among the resources and reads the function's capabilities. A device
        /// that the resources do not list leaves ErrorCode 3000; a device-info library that cannot
        /// be reached leaves 3121. The derived constructors test ErrorCode before they go on.
        /// </summary>
        protected MccDaqController(int deviceID, GalsarenDaq.FunctionType functionType)
        {
            this.deviceID = deviceID;
            this.functionType = functionType;
            this.ulSynchronizer = ULSynchronizer.GetULSynchronizer();

            m_basicTrigger = new BasicTrigger(this);
            m_gatedTrigger = new GatedTrigger(this);
            m_compositeTrigger = new CompositeTrigger(this);
            m_triggerChannel.Name = string.Empty;

            RefreshResources(false);

            // The controllers that do not decide it themselves can pace in hardware when the
            // function has a pacer.
            canUsePacer = functionInfo.pacerSupport;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the software threads and any background operation this controller started,
        /// releases its task mutex, frees the driver buffer and closes the mutexes. It may run more
        /// than once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
                return;
            m_disposed = true;

            bool wasRunning = TaskRunning;
            TaskRunning = false;
            m_autoStatus = false;
            StopThreads();

            // The driver must not go on writing into a buffer that is freed below.
            if (wasRunning && usingPacer)
            {
                try
                {
                    ulSynchronizer.StopBackground(deviceID, functionType);
                }
                catch (Exception)
                {
                    // A driver that cannot be reached has nothing left running.
                }
            }

            ReleaseTaskMutex(taskMutex);

            if (memory != null)
            {
                try
                {
                    memory.Dispose();
                }
                catch (Exception)
                {
                    // Without the device-info library there is no buffer to free.
                }
            }

            if (disposing)
            {
                statusMutex.Close();
                errorCodeMutex.Close();
                xferMutex.Close();
                m_swPacedDataMutex.Close();
            }
        }

        /// <summary>
        /// Same contract as GalsarenDaq.GetSerialNumber, which it calls.
        /// </summary>
        internal static int GetSerialNumber(int deviceID, ref string serialNumber)
        {
            return GalsarenDaq.GetSerialNumber(deviceID, ref serialNumber);
        }

        internal int DeviceID
        {
            get { return deviceID; }
        }

        internal int DeviceType
        {
            get { return deviceType; }
        }

        internal string DeviceName
        {
            get { return deviceName; }
        }

        internal GalsarenDaq.FunctionType FunctionType
        {
            get { return functionType; }
        }

        internal GalsarenDaq.FunctionInfo FunctionInfo
        {
            get { return functionInfo; }
        }

        protected List<GalsarenDaq.FunctionInfo> CompositeFunctionInfoList
        {
            get { return compositeFunctionInfoList; }
        }

        /// <summary>
        /// Reads the resources again (with refresh, after the driver reloads its configuration)
        /// and the device's identity and function info. The Device resource gives the name, the
        /// device type (its code) and the supported functions (its mask).
        /// </summary>
        internal void RefreshResources(bool refresh)
        {
            try
            {
                if (refresh)
                    GalsarenDaq.LoadConfig();

                GalsarenDaq.ResourceInfo[] resources = GalsarenDaq.GetResourceInfos(refresh);
                resourceInfos = resources ?? new GalsarenDaq.ResourceInfo[0];

                bool found = false;
                foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
                {
                    if (resource.type == GalsarenDaq.ResourceType.Device && resource.deviceID == deviceID)
                    {
                        deviceName = resource.name ?? string.Empty;
                        deviceType = resource.code;
                        m_supportMask = resource.mask;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    ErrorCode = (int)DaqControllerErrorCodes.DeviceNotDetected;
                    Status = GalsarenDaq.Status.Error;
                    return;
                }

                if (refresh)
                    DaqDevInfoApi.Instance.RefreshFunctionInfo(deviceID, functionType);

                functionInfo = new GalsarenDaq.FunctionInfo();
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, functionType, ref functionInfo);
                m_maxTimerOutputDelay = DaqDevInfoApi.Instance.GetTimerOutputMaxDelay(deviceType);
            }
            catch (Exception)
            {
                // The libraries cannot be loaded or answered, so there is no device to work with.
                resourceInfos = new GalsarenDaq.ResourceInfo[0];
                ErrorCode = (int)DaqControllerErrorCodes.ULNotDetected;
                Status = GalsarenDaq.Status.Error;
                return;
            }

            // Composite triggers and the device-side (non-streamed) buffers come with the same
            // device family, so the function's composite trigger support marks it.
            IOtechDesigned = functionInfo.compositeTriggerSupport;
            CopyPacedRates();

            // The shortest counter measurement the software can time: one pass of its loop, or one
            // period of the hardware measurement clock.
            if (functionInfo.maxHWPacedRate > 0 && DaqDevInfoApi.Instance.SupportsHardwareCounterMeasurements(deviceType))
                absoluteMinimumMeasurementTime = 1.0 / functionInfo.maxHWPacedRate;
            else if (functionInfo.maxSWPacedRate > 0)
                absoluteMinimumMeasurementTime = 1.0 / functionInfo.maxSWPacedRate;

            ErrorCode = (int)DaqControllerErrorCodes.NoErrors;
            if (!TaskRunning)
                Status = GalsarenDaq.Status.Idle;
        }

        private void CopyPacedRates()
        {
            maxHWPacedRate = functionInfo.maxHWPacedRate;
            minHWPacedRate = functionInfo.minHWPacedRate;
            maxSWPacedRate = functionInfo.maxSWPacedRate;
            minSWPacedRate = functionInfo.minSWPacedRate;
        }

        /// <summary>
        /// True when the channel names the device of this controller.
        /// </summary>
        protected bool IsValidDevice(int deviceID)
        {
            return deviceID == this.deviceID;
        }

        /// <summary>
        /// True when the device's Device resource lists the function.
        /// </summary>
        internal bool FunctionSupported(GalsarenDaq.SupportMask mask)
        {
            return mask != GalsarenDaq.SupportMask.None && (m_supportMask & (int)mask) != 0;
        }

        /// <summary>
        /// True when the program that uses the library is TracerDAQ, which drives the output scans
        /// itself.
        /// </summary>
        protected bool IsTracerDAQApplication()
        {
            try
            {
                string name = Process.GetCurrentProcess().ProcessName;
                return name.IndexOf("TracerDAQ", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion Construction and device identity

        #region Channel configuration

        internal List<GalsarenDaq.ChannelInfo> ChannelInfoList
        {
            get { return channelInfoList; }
        }

        internal List<GalsarenDaq.GroupInfo> GroupInfoList
        {
            get { return groupInfoList; }
        }

        internal int GroupCount
        {
            get { return groupCount; }
        }

        internal int FirstCounterIndex
        {
            get { return firstCounterIndex; }
        }

        internal int AiChannelCount { get { return aiChannelCount; } }
        internal int AoChannelCount { get { return aoChannelCount; } }
        internal int DiChannelCount { get { return diChannelCount; } }
        internal int DoChannelCount { get { return doChannelCount; } }
        internal int CiChannelCount { get { return ciChannelCount; } }
        internal int TiChannelCount { get { return tiChannelCount; } }

        /// <summary>
        /// The lowest lower limit and the highest upper limit of the function's ranges, as the
        /// last range lookup found them.
        /// </summary>
        internal float MaxLowerLimit
        {
            get { return m_maxLowerLimit; }
        }

        internal float MaxUpperLimit
        {
            get { return m_maxUpperLimit; }
        }

        /// <summary>
        /// Prepares a channel before the derived controller checks and adds it: the channel's
        /// settings are tied to this controller, a channel added while a scan runs is refused
        /// (2007), and a counter channel sets the measurement of the task when it is the first
        /// one. The channel is not put into the list here.
        /// </summary>
        public virtual void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
        {
            channelInfo.ControllerRef = this;
            if (channelInfo.Name == null)
                channelInfo.Name = string.Empty;

            Status = GalsarenDaq.Status.Idle;

            if (TaskRunning)
            {
                ErrorCode = (int)DaqConfigErrorCodes.HardwareResourceAlreadyInUse;
                Status = GalsarenDaq.Status.Error;
            }

            if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && channelInfo.Valid)
            {
                bool firstCounter = true;
                foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
                {
                    if (listed.Type == GalsarenDaq.ResourceType.CiChannel && listed.Valid)
                    {
                        firstCounter = false;
                        break;
                    }
                }
                if (firstCounter)
                    counterMeasurement = channelInfo.ExtendedCiInfo.MeasurementType;
            }
        }

        /// <summary>
        /// Empties the channel list only.
        /// </summary>
        public virtual void ClearChannelList()
        {
            channelInfoList.Clear();
        }

        /// <summary>
        /// Empties the channel list and everything derived from it, so channels can be added
        /// again from scratch.
        /// </summary>
        public virtual void ClearChannels()
        {
            ClearChannelList();
            groupInfoList.Clear();
            groupCount = 0;
            channelCodeList.Clear();
            chipsetCodeList.Clear();
            chipsetMaskList.Clear();
            channelCount = 0;
            channelIndexes = null;
            channelQueue = null;
            scaleQueue = null;
            channelQueueRequired = false;
            scaleQueueRequired = false;
            firstChannel = lastChannel = 0;
            firstChannelMask = lastChannelMask = 0;
            aiChannelCount = aoChannelCount = diChannelCount = doChannelCount = ciChannelCount = tiChannelCount = 0;
            upperLimitArray = lowerLimitArray = null;
            scaleArray = maskArray = indexArray = null;
            measurementTypeArray = null;
            useBitFunction = null;
            m_useDBitInOut = false;
            portCount = 0;
            counterMeasurement = CounterMeasurement.CountEdges;
            m_triggerChannel = new GalsarenDaq.ChannelInfo();
            m_triggerChannel.Name = string.Empty;
            taskDone = true;
        }

        /// <summary>
        /// Finishes the channel list after the derived controller has set its own values
        /// (channelCount, first and last channel, channelIndexes, scan limits), which are kept.
        /// It builds the per-slot arrays, the digital port data and the group data, counts the
        /// channels of each type and keeps the scan limits for RefreshScanRateLimits.
        /// </summary>
        public virtual void ProcessChannels()
        {
            if (!CheckChannelList())
                return;

            if (channelCount <= 0)
                channelCount = channelInfoList.Count;

            int slots = Math.Max(channelCount, channelInfoList.Count);
            scaleArray = new int[slots];
            maskArray = new int[slots];
            indexArray = new int[slots];
            upperLimitArray = new float[slots];
            lowerLimitArray = new float[slots];
            measurementTypeArray = new AnalogMeasurementType[slots];

            for (int slot = 0; slot < slots; slot++)
            {
                int listIndex = SlotToListIndex(slot);
                GalsarenDaq.ChannelInfo slotChannel = channelInfoList[listIndex < 0 ? 0 : listIndex];

                scaleArray[slot] = slotChannel.Scale;
                maskArray[slot] = slotChannel.Mask;
                // Slots without a channel, and filler channels, have no place in the caller's data.
                indexArray[slot] = (listIndex >= 0 && slotChannel.Valid) ? slotChannel.DataIndex : -1;
                upperLimitArray[slot] = slotChannel.UpperLimit;
                lowerLimitArray[slot] = slotChannel.LowerLimit;
                measurementTypeArray[slot] = slotChannel.ExtendedAioInfo.MeasurementType;
            }

            // The counts of the composite controllers are set by them before this call.
            if (functionType != GalsarenDaq.FunctionType.Compi && functionType != GalsarenDaq.FunctionType.Compo)
                CountChannelTypes();

            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (IsDigitalType(listed.Type) && !channelCodeList.Contains(listed.Channel))
                    channelCodeList.Add(listed.Channel);
            }
            portCount = (WordTransfer || DWordTransfer) ? Math.Min(1, channelCodeList.Count) : channelCodeList.Count;
            UpdateDigitalWidth();

            CalculateBitCounts();

            // The paced-rate limits follow the function info, which a derived controller may
            // have adjusted (CoDaqController does when the device reports no paced rate).
            CopyPacedRates();

            m_processedMaxScanRate = maxScanRate;
            m_processedMinScanRate = minScanRate;

            scanIndex = 0;
            taskDone = true;
            if (ErrorCode == (int)DaqControllerErrorCodes.NoErrors)
                Status = GalsarenDaq.Status.Idle;
        }

        /// <summary>
        /// The list index of a scan slot: channelIndexes maps slots to list entries where the
        /// derived controller built it (-1 for a slot no channel fills); otherwise slots follow
        /// the list.
        /// </summary>
        private int SlotToListIndex(int slot)
        {
            if (channelIndexes != null && slot < channelIndexes.Length)
            {
                int index = channelIndexes[slot];
                return (index >= 0 && index < channelInfoList.Count) ? index : -1;
            }
            return slot < channelInfoList.Count ? slot : -1;
        }

        private void CountChannelTypes()
        {
            aiChannelCount = aoChannelCount = diChannelCount = doChannelCount = ciChannelCount = tiChannelCount = 0;
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                switch (listed.Type)
                {
                    case GalsarenDaq.ResourceType.AiChannel: aiChannelCount++; break;
                    case GalsarenDaq.ResourceType.AoChannel: aoChannelCount++; break;
                    case GalsarenDaq.ResourceType.DiChannel:
                    case GalsarenDaq.ResourceType.DiPort: diChannelCount++; break;
                    case GalsarenDaq.ResourceType.DoChannel:
                    case GalsarenDaq.ResourceType.DoPort: doChannelCount++; break;
                    case GalsarenDaq.ResourceType.CiChannel: ciChannelCount++; break;
                    case GalsarenDaq.ResourceType.TiChannel: tiChannelCount++; break;
                }
            }
        }

        /// <summary>
        /// The base has no checks that need the whole list; the counter controllers check their
        /// encoder and counter set-up here.
        /// </summary>
        public virtual void PostProcessChannels()
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Type == GalsarenDaq.ResourceType.CiChannel)
                {
                    CheckScanCounterConfiguration(channelInfoList);
                    break;
                }
            }
        }

        /// <summary>
        /// False, with ErrorCode 3001 and Status Error, when no channel has been added.
        /// </summary>
        protected bool CheckChannelList()
        {
            if (channelInfoList.Count == 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.ChannelListIsEmpty;
                Status = GalsarenDaq.Status.Error;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the channel's name with the derived controller's ValidateChannelType and finds
        /// the channel among the device's resources: it sets the channel number, and for digital,
        /// counter and temperature channels the mask of the resource. A name the derived
        /// controller refuses, or one the device does not list, gives 3006.
        /// </summary>
        protected bool ValidateChannel(GalsarenDaq.ChannelInfo channelInfo)
        {
            if (!ValidateChannelType(channelInfo.Type, channelInfo))
            {
                ErrorCode = (int)DaqControllerErrorCodes.InvalidChannel;
                return false;
            }

            int mask;
            int number = FindChannel(channelInfo, out mask);
            if (number < 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.InvalidChannel;
                return false;
            }

            channelInfo.Channel = number;
            switch (channelInfo.Type)
            {
                case GalsarenDaq.ResourceType.DiChannel:
                case GalsarenDaq.ResourceType.DiPort:
                case GalsarenDaq.ResourceType.DoChannel:
                case GalsarenDaq.ResourceType.DoPort:
                case GalsarenDaq.ResourceType.CiChannel:
                case GalsarenDaq.ResourceType.CoChannel:
                case GalsarenDaq.ResourceType.TiChannel:
                    channelInfo.Mask = mask;
                    break;
            }
            return true;
        }

        /// <summary>
        /// The name test of the derived controllers. The base accepts a name that the device's
        /// resources resolve for the type.
        /// </summary>
        protected virtual bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
        {
            int mask;
            return FindChannel(channelInfo, out mask) >= 0;
        }

        /// <summary>
        /// True when the device can measure what the channel asks for: voltage always, current
        /// when one of the function's ranges holds the request in milliamps, temperature when the
        /// analog inputs also have temperature ranges.
        /// </summary>
        protected bool MeasurementTypeSupported(GalsarenDaq.ChannelInfo channelInfo)
        {
            switch (channelInfo.ExtendedAioInfo.MeasurementType)
            {
                case AnalogMeasurementType.Voltage:
                    return true;
                case AnalogMeasurementType.Current:
                    float upper, lower;
                    RequestedRange(channelInfo.ExtendedAioInfo.RequestedUpperLimit, channelInfo.ExtendedAioInfo.RequestedLowerLimit,
                        AnalogMeasurementType.Current, out upper, out lower);
                    foreach (GalsarenDaq.ResourceInfo range in RangesOfFunction())
                    {
                        if (range.lowerLimit <= lower && range.upperLimit >= upper)
                            return true;
                    }
                    return false;
                case AnalogMeasurementType.Temperature:
                    return functionInfo.supportsAiAndTiRanges || functionType == GalsarenDaq.FunctionType.Ti;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The channel or port number the channel's name stands for on this device, or -1.
        /// </summary>
        protected int GetChannelNumberFromName(GalsarenDaq.ChannelInfo channelInfo)
        {
            int mask;
            return FindChannel(channelInfo, out mask);
        }

        /// <summary>
        /// Resolves a channel name against the device's resources. A resource of the channel's
        /// kind with the same name (case aside) gives its code and mask. A digital line
        /// "port/xxN" without a resource of its own is line N of the port resource named before
        /// the slash. Otherwise a name ending in a number is taken when the device lists a
        /// resource of that kind with that number, as does a number already set on the channel.
        /// </summary>
        private int FindChannel(GalsarenDaq.ChannelInfo channelInfo, out int mask)
        {
            mask = 0;
            string name = channelInfo.Name ?? string.Empty;
            GalsarenDaq.ResourceType type = channelInfo.Type;

            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && IsSameKind(type, resource.type) && name.Length > 0
                    && string.Equals(resource.name, name, StringComparison.OrdinalIgnoreCase))
                {
                    mask = resource.mask;
                    return resource.code;
                }
            }

            int slash = name.IndexOf('/');
            if (slash > 0 && IsDigitalType(type))
            {
                string portName = name.Substring(0, slash);
                int bit = TrailingNumber(name.Substring(slash + 1));
                foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
                {
                    if (resource.deviceID == deviceID && (resource.type == GalsarenDaq.ResourceType.DiPort || resource.type == GalsarenDaq.ResourceType.DoPort)
                        && IsSameKind(type, resource.type) && string.Equals(resource.name, portName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (bit < 0 || bit > 31 || (resource.mask & (1 << bit)) == 0)
                            return -1;
                        mask = 1 << bit;
                        return resource.code;
                    }
                }
                return -1;
            }

            int number = TrailingNumber(name);
            if (number < 0)
                number = channelInfo.Channel;
            if (number < 0)
                return -1;
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && IsSameKind(type, resource.type) && resource.code == number)
                {
                    mask = resource.mask;
                    return number;
                }
            }
            return -1;
        }

        /// <summary>
        /// A channel of the type may stand on a resource of the other type: a digital line on its
        /// port, a port on a line resource is not allowed.
        /// </summary>
        private static bool IsSameKind(GalsarenDaq.ResourceType channelType, GalsarenDaq.ResourceType resourceType)
        {
            if (channelType == resourceType)
                return true;
            if (channelType == GalsarenDaq.ResourceType.DiChannel)
                return resourceType == GalsarenDaq.ResourceType.DiPort;
            if (channelType == GalsarenDaq.ResourceType.DoChannel)
                return resourceType == GalsarenDaq.ResourceType.DoPort;
            return false;
        }

        private static bool IsDigitalType(GalsarenDaq.ResourceType type)
        {
            return type == GalsarenDaq.ResourceType.DiChannel || type == GalsarenDaq.ResourceType.DiPort
                || type == GalsarenDaq.ResourceType.DoChannel || type == GalsarenDaq.ResourceType.DoPort;
        }

        /// <summary>
        /// The number at the end of a name, "ai12" gives 12, or -1 when it has none.
        /// </summary>
        private static int TrailingNumber(string name)
        {
            int start = name.Length;
            while (start > 0 && char.IsDigit(name[start - 1]))
                start--;
            if (start == name.Length)
                return -1;
            int number;
            return int.TryParse(name.Substring(start), out number) ? number : -1;
        }

        /// <summary>
        /// Sets every digital channel's bit count from its mask and recounts the groups.
        /// </summary>
        protected void CalculateBitCounts()
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (IsDigitalType(listed.Type))
                    listed.ExtendedDioInfo.BitCount = CountBits(listed.Mask);
            }

            List<int> groups = new List<int>();
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (IsDigitalType(listed.Type) && listed.GroupNumber >= 0 && !groups.Contains(listed.GroupNumber))
                    groups.Add(listed.GroupNumber);
            }
            if (groups.Count > 0)
                groupCount = groups.Count;
        }

        private static int CountBits(int mask)
        {
            uint bits = (uint)mask;
            int count = 0;
            while (bits != 0)
            {
                count += (int)(bits & 1);
                bits >>= 1;
            }
            return count;
        }

        /// <summary>
        /// Takes back a channel group whose channel could not be added: every channel of the group
        /// and its group record leave the lists, the later channels move up in DataIndex, and the
        /// group count drops when the group had been counted.
        /// </summary>
        protected void RemoveChannelGroup(int groupNumber)
        {
            bool removed = channelInfoList.RemoveAll(c => c.GroupNumber == groupNumber) > 0;
            groupInfoList.RemoveAll(g => g.groupNumber == groupNumber);

            for (int i = 0; i < channelInfoList.Count; i++)
                channelInfoList[i].DataIndex = i;

            if (removed && groupCount > 0)
                groupCount--;
        }

        /// <summary>
        /// The range resource that holds the requested limits with the smallest span, among the
        /// ranges of this controller's function. Current is asked in amps and the current ranges
        /// are in milliamps. Failures set ErrorCode: 3028 lower above upper, 3019 upper beyond the
        /// device, 3020 lower beyond the device, 3018 both or no single range, 3021 no range at
        /// all; MaxLowerLimit and MaxUpperLimit then tell the device's limits.
        /// </summary>
        protected GalsarenDaq.ResourceInfo GetRangeInfoFromLimits(float upperLimit, float lowerLimit, AnalogMeasurementType measurementType)
        {
            GalsarenDaq.ResourceInfo best = new GalsarenDaq.ResourceInfo();
            bool found = false;
            bool anyRange = false;
            float upper, lower;
            RequestedRange(upperLimit, lowerLimit, measurementType, out upper, out lower);

            m_maxLowerLimit = float.MaxValue;
            m_maxUpperLimit = float.MinValue;
            foreach (GalsarenDaq.ResourceInfo range in RangesOfFunction())
            {
                anyRange = true;
                m_maxLowerLimit = Math.Min(m_maxLowerLimit, range.lowerLimit);
                m_maxUpperLimit = Math.Max(m_maxUpperLimit, range.upperLimit);
                if (range.lowerLimit <= lower && range.upperLimit >= upper
                    && (!found || range.upperLimit - range.lowerLimit < best.upperLimit - best.lowerLimit))
                {
                    best = range;
                    found = true;
                }
            }

            if (!anyRange)
            {
                m_maxLowerLimit = m_maxUpperLimit = 0;
                ErrorCode = (int)DaqControllerErrorCodes.InvalidRangeType;
            }
            else if (lower > upper)
                ErrorCode = (int)DaqControllerErrorCodes.LowerLimitGreaterThanUpperLimit;
            else if (!found)
            {
                bool upperBad = upper > m_maxUpperLimit;
                bool lowerBad = lower < m_maxLowerLimit;
                if (upperBad && !lowerBad)
                    ErrorCode = (int)DaqControllerErrorCodes.InvalidUpperLimit;
                else if (lowerBad && !upperBad)
                    ErrorCode = (int)DaqControllerErrorCodes.InvalidLowerLimit;
                else
                    ErrorCode = (int)DaqControllerErrorCodes.InvalidUpperAndLowerLimit;
            }
            return found && lower <= upper ? best : new GalsarenDaq.ResourceInfo();
        }

        private static void RequestedRange(float upperLimit, float lowerLimit, AnalogMeasurementType measurementType, out float upper, out float lower)
        {
            upper = upperLimit;
            lower = lowerLimit;
            if (measurementType == AnalogMeasurementType.Current && Math.Abs(upperLimit) < 1f)
            {
                upper *= 1000f;
                lower *= 1000f;
            }
        }

        /// <summary>
        /// The range resources of this device for the controller's function: analog input ranges
        /// for Ai, Vi and composite input, output ranges for Ao and composite output, temperature
        /// ranges for Ti.
        /// </summary>
        private List<GalsarenDaq.ResourceInfo> RangesOfFunction()
        {
            GalsarenDaq.ResourceType rangeType;
            switch (functionType)
            {
                case GalsarenDaq.FunctionType.Ao:
                case GalsarenDaq.FunctionType.Compo:
                    rangeType = GalsarenDaq.ResourceType.AoRange;
                    break;
                case GalsarenDaq.FunctionType.Ti:
                    rangeType = GalsarenDaq.ResourceType.TiRange;
                    break;
                case GalsarenDaq.FunctionType.Di:
                    rangeType = GalsarenDaq.ResourceType.DiRange;
                    break;
                case GalsarenDaq.FunctionType.Do:
                    rangeType = GalsarenDaq.ResourceType.DoRange;
                    break;
                case GalsarenDaq.FunctionType.Ci:
                    rangeType = GalsarenDaq.ResourceType.CiRange;
                    break;
                default:
                    rangeType = GalsarenDaq.ResourceType.AiRange;
                    break;
            }
            List<GalsarenDaq.ResourceInfo> ranges = new List<GalsarenDaq.ResourceInfo>();
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && resource.type == rangeType)
                    ranges.Add(resource);
            }
            return ranges;
        }

        /// <summary>
        /// The temperature range of the channel's scale, or the device's first temperature range;
        /// 3021 when the device has none.
        /// </summary>
        protected GalsarenDaq.ResourceInfo GetRangeInfoFromScale(GalsarenDaq.ChannelInfo channelInfo)
        {
            GalsarenDaq.ResourceInfo first = new GalsarenDaq.ResourceInfo();
            bool any = false;
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID != deviceID || resource.type != GalsarenDaq.ResourceType.TiRange)
                    continue;
                if (resource.code == channelInfo.Scale)
                    return resource;
                if (!any)
                {
                    first = resource;
                    any = true;
                }
            }
            if (!any)
                ErrorCode = (int)DaqControllerErrorCodes.InvalidRangeType;
            return first;
        }

        /// <summary>
        /// True when an analog input channel is wired as a temperature input: the device lists a
        /// temperature channel with the same number. The scale is then the device's default
        /// temperature scale, or Celsius when the device does not tell it.
        /// </summary>
        protected bool IsAiControllerTempChannel(int channel, ref int scale)
        {
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && resource.type == GalsarenDaq.ResourceType.TiChannel && resource.code == channel)
                {
                    int defaultScale = ErrorInfo.TemperatureScale.CELSIUS;
                    if (CbwApi.Instance.GetConfig((int)InfoType.BoardInfo, deviceID, 0, DEFAULT_TEMPERATURE_SCALE_ITEM, ref defaultScale) != 0)
                        defaultScale = ErrorInfo.TemperatureScale.CELSIUS;
                    scale = defaultScale;
                    return true;
                }
            }
            return false;
        }

        #endregion Channel configuration

        #region Digital ports and lines

        internal List<int> ChannelCodeList
        {
            get { return channelCodeList; }
        }

        /// <summary>
        /// Two 8-bit ports moved as one 16-bit value. Changing it changes the port width the scans
        /// use.
        /// </summary>
        internal bool WordTransfer
        {
            get { return m_wordTransfer; }
            set
            {
                m_wordTransfer = value;
                UpdateDigitalWidth();
            }
        }

        /// <summary>
        /// Digital values are returned as 0 or 1 per line instead of the line's weight in its port.
        /// </summary>
        internal bool UseBitValue
        {
            get { return useBitValue; }
            set { useBitValue = value; }
        }

        /// <summary>
        /// The width of one digital sample: 32 or 16 bits for double-word and word transfers or a
        /// single port of that width, 4 bits when every port used is a 4-bit port, 8 bits
        /// otherwise.
        /// </summary>
        private void UpdateDigitalWidth()
        {
            int widest = 0;
            bool anyDigital = false;
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (!IsDigitalType(listed.Type))
                    continue;
                anyDigital = true;
                int width = PortWidthOf(listed.Channel, listed.Type);
                if (width > widest)
                    widest = width;
            }

            if (DWordTransfer || widest == 32)
                digitalWidth = PortWidth.ThirtyTwoBits;
            else if (m_wordTransfer || widest == 16)
                digitalWidth = PortWidth.SixteenBits;
            else if (anyDigital && widest > 0 && widest <= 4)
                digitalWidth = PortWidth.FourBits;
            else
                digitalWidth = PortWidth.EightBits;
        }

        /// <summary>
        /// The width in bits of a port of this device, from its port resource's mask.
        /// </summary>
        private int PortWidthOf(int port, GalsarenDaq.ResourceType type)
        {
            GalsarenDaq.ResourceInfo resource;
            if (!FindPortResource(port, type, out resource))
                return 0;
            return resource.mask == -1 ? 32 : CountBits(resource.mask);
        }

        private bool FindPortResource(int port, GalsarenDaq.ResourceType type, out GalsarenDaq.ResourceInfo portResource)
        {
            GalsarenDaq.ResourceType portType = (type == GalsarenDaq.ResourceType.DoChannel || type == GalsarenDaq.ResourceType.DoPort)
                ? GalsarenDaq.ResourceType.DoPort : GalsarenDaq.ResourceType.DiPort;
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && resource.type == portType && resource.code == port)
                {
                    portResource = resource;
                    return true;
                }
            }
            portResource = new GalsarenDaq.ResourceInfo();
            return false;
        }

        /// <summary>
        /// Sets the direction of the port at this position of the channel code list. A port whose
        /// channels are all single lines, on a device that can set lines one by one, has only
        /// those lines set, so the other lines of the port keep their direction. ErrorCode holds
        /// the driver's result.
        /// </summary>
        internal void ConfigureDigitalPort(int port, GalsarenDaq.Direction direction)
        {
            int portNumber = (port >= 0 && port < channelCodeList.Count) ? channelCodeList[port] : port;
            GalsarenDaq.ResourceInfo portResource;
            GalsarenDaq.ResourceType portType = direction == GalsarenDaq.Direction.DigitalOut
                ? GalsarenDaq.ResourceType.DoPort : GalsarenDaq.ResourceType.DiPort;
            bool byLine = useBitFunction != null && port >= 0 && port < useBitFunction.Length && useBitFunction[port]
                && FindPortResource(portNumber, portType, out portResource) && portResource.bitwiseConfigurable;

            if (byLine)
            {
                foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
                {
                    if (listed.Channel != portNumber || !IsDigitalType(listed.Type))
                        continue;
                    int firstPort = 0, bitOffset = 0;
                    ConvertToFirstDigitalPortAndOffset(portNumber, GetBitNumber(listed.Mask), ref firstPort, ref bitOffset);
                    ErrorCode = ulSynchronizer.DConfigBit(deviceID, firstPort, bitOffset, direction);
                    if (ErrorCode != 0)
                        return;
                }
            }
            else
            {
                ErrorCode = ulSynchronizer.DConfigPort(deviceID, portNumber, direction);
            }
        }

        /// <summary>
        /// The driver numbers the lines of the bit functions from the first port of their family:
        /// port codes of 10 and above from port 10, lower codes from port 1. The offset is the
        /// port's starting bit, from the port list, plus the line.
        /// </summary>
        protected void ConvertToFirstDigitalPortAndOffset(int channel, int bitValue, ref int portNumber, ref int bitOffset)
        {
            int startingBit;
            if (!portInfoList.TryGetValue(channel, out startingBit))
                startingBit = 0;
            portNumber = channel >= 10 ? 10 : 1;
            bitOffset = startingBit + bitValue;
        }

        /// <summary>
        /// The number of the lowest line in the mask: mask 8 gives 3, no line gives 0.
        /// </summary>
        protected int GetBitNumber(int mask)
        {
            uint bits = (uint)mask;
            if (bits == 0)
                return 0;
            int bit = 0;
            while ((bits & 1) == 0)
            {
                bits >>= 1;
                bit++;
            }
            return bit;
        }

        /// <summary>
        /// True when the mask covers a whole port (32, 16, 8, 4 or 3 lines from line 0).
        /// </summary>
        protected bool IsPort(int mask)
        {
            return Array.IndexOf(PortMasks, mask) >= 0;
        }

        /// <summary>
        /// The port part of a digital channel name, "FirstPortA/di3" gives "FirstPortA".
        /// </summary>
        protected string GetPortName(string name)
        {
            if (name == null)
                return string.Empty;
            int slash = name.IndexOf('/');
            return slash < 0 ? name : name.Substring(0, slash);
        }

        /// <summary>
        /// Chooses port or line transfers once all channels are added: a port whose channels are
        /// all single lines is moved line by line, and the bit functions are used when every port
        /// is, so lines that belong to nobody in the task keep their value.
        /// </summary>
        internal void ResolveDIOMethod()
        {
            if (useBitFunction == null || useBitFunction.Length != channelCodeList.Count)
                useBitFunction = new bool[channelCodeList.Count];

            bool allByLine = channelCodeList.Count > 0;
            for (int i = 0; i < channelCodeList.Count; i++)
            {
                bool linesOnly = true;
                foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
                {
                    if (listed.Channel == channelCodeList[i] && IsDigitalType(listed.Type) && CountBits(listed.Mask) != 1)
                        linesOnly = false;
                }
                useBitFunction[i] = linesOnly;
                allByLine &= linesOnly;
            }
            m_useDBitInOut = allByLine;
        }

        #endregion Digital ports and lines

        #region Counters, encoders and timers

        protected CounterMeasurement CounterMeasurement
        {
            get { return counterMeasurement; }
        }

        /// <summary>
        /// The width of the counts the controller returns; the hardware counts are extended to it.
        /// </summary>
        internal VirtualCounterSize VirtualCounterSize
        {
            get { return virtualCounterSize; }
            set
            {
                virtualCounterSize = value;
                m_maxVirtualCount = (1L << (int)value) - 1;
            }
        }

        internal bool CanDoInternalHardwareMeasurements
        {
            get { return _supportsInternalHardwareMeasurements; }
        }

        /// <summary>
        /// The shortest measurement time the counters accept: the device's absolute minimum, or
        /// the longer one a measurement found to be needed.
        /// </summary>
        internal double MinimumCounterMeasurementTime
        {
            get { return Math.Max(absoluteMinimumMeasurementTime, m_relativeMinimumMeasurementTime); }
        }

        internal RateGenerationType RateGenerationType
        {
            get { return m_rateGenerationType; }
            set { m_rateGenerationType = value; }
        }

        internal double MinDutyCycle { get { return minDutyCycle; } }
        internal double MaxDutyCycle { get { return maxDutyCycle; } }
        internal int MinDutyCycleTicks { get { return minDutyCycleTicks; } }
        internal int MaxDutyCycleTicks { get { return maxDutyCycleTicks; } }
        internal double MinDutyCycleTime { get { return minDutyCycleTime; } }
        internal double MaxDutyCycleTime { get { return maxDutyCycleTime; } }

        /// <summary>
        /// The longest initial delay of a timer output, as the device-info library gives it.
        /// </summary>
        internal double MaxTimerOutputDelay
        {
            get { return m_maxTimerOutputDelay; }
        }

        /// <summary>
        /// Sets up the scan counters of the task with the driver. With settingsChanged the counters
        /// configured before are set up again, because a property they depend on has changed.
        /// Counters of a running task are left as they are.
        /// </summary>
        internal void ConfigureScanCounters(bool settingsChanged)
        {
            if (TaskRunning)
                return;

            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Type != GalsarenDaq.ResourceType.CiChannel || !listed.Valid)
                    continue;
                if (listed.Mask != (int)GalsarenDaq.CounterType.CtrScan && listed.Mask != (int)GalsarenDaq.CounterType.CtrScanEncoder)
                    continue;
                if (settingsChanged)
                    listed.ExtendedCiInfo.Configured = false;
                if (listed.ExtendedCiInfo.Configured)
                    continue;

                GalsarenDaq.CiInfo ciInfo = listed.ExtendedCiInfo;
                ErrorCode = ulSynchronizer.CConfigScan(deviceID, (short)listed.Channel, GetScanCounterConfigMode(ciInfo),
                    (int)ciInfo.DebounceTime, (int)ciInfo.DebounceMode, (int)ciInfo.EdgeDetection,
                    (int)ciInfo.MeasurementTickSize, ciInfo.MapChannel);
                if (ErrorCode != 0)
                {
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
                ciInfo.Configured = true;

                // As a single read does when it sets a counter up itself: the counter starts from
                // zero and the channel's count from its initial count.
                if (m_virtualCount == null || m_virtualCount.Length != channelInfoList.Count)
                {
                    m_virtualCount = new long[channelInfoList.Count];
                    m_currentULCount = new int[channelInfoList.Count];
                    m_previousULCount = new int[channelInfoList.Count];
                }
                int index = channelInfoList.IndexOf(listed);
                m_virtualCount[index] = ciInfo.InitialCount;
                m_currentULCount[index] = m_previousULCount[index] = 0;
                ulSynchronizer.CClear(deviceID, listed.Channel);
            }
        }

        /// <summary>
        /// Sets up the encoder channels of the list for quadrature decoding; 3118 when the device
        /// has no encoders.
        /// </summary>
        protected void ConfigureScanCountersForQuadratureDecoding(List<GalsarenDaq.ChannelInfo> list)
        {
            if (!DaqDevInfoApi.Instance.SupportsEncoders(deviceType))
            {
                ErrorCode = (int)DaqControllerErrorCodes.QuadratureDecodingNotSupportedByDevice;
                return;
            }

            foreach (GalsarenDaq.ChannelInfo listed in list)
            {
                if (listed.Type != GalsarenDaq.ResourceType.CiChannel || listed.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                    continue;
                GalsarenDaq.CiInfo ciInfo = listed.ExtendedCiInfo;
                ErrorCode = ulSynchronizer.CConfigScan(deviceID, (short)listed.Channel, GetScanCounterConfigMode(ciInfo),
                    (int)ciInfo.DebounceTime, (int)ciInfo.DebounceMode, (int)ciInfo.EdgeDetection,
                    (int)ciInfo.MeasurementTickSize, ciInfo.MapChannel);
                if (ErrorCode != 0)
                    return;
                ciInfo.Configured = true;
            }
        }

        /// <summary>
        /// Checks the counter channels of a scan. Encoders need encoder support (3118) and a
        /// pacer (3125), share one group (3082), and, on devices whose encoders take several
        /// counters, come as whole sets of A/B (and Z) counters (3102/3103) on the counters the
        /// device allows (3104/3105). The other timed measurements of a scan must be one type
        /// (3139).
        /// </summary>
        protected void CheckScanCounterConfiguration(List<GalsarenDaq.ChannelInfo> list)
        {
            List<GalsarenDaq.ChannelInfo> encoders = new List<GalsarenDaq.ChannelInfo>();
            CounterMeasurement timedType = CounterMeasurement.CountEdges;
            foreach (GalsarenDaq.ChannelInfo listed in list)
            {
                if (listed.Type != GalsarenDaq.ResourceType.CiChannel || !listed.Valid)
                    continue;
                CounterMeasurement type = listed.ExtendedCiInfo.MeasurementType;
                if (type == CounterMeasurement.Encoder)
                    encoders.Add(listed);
                else if (type != CounterMeasurement.CountEdges)
                {
                    if (timedType != CounterMeasurement.CountEdges && timedType != type)
                    {
                        ErrorCode = (int)DaqControllerErrorCodes.CounterMeasurementTypesMustBeConsistentForScanOperations;
                        return;
                    }
                    timedType = type;
                }
            }

            if (encoders.Count == 0)
                return;

            if (!DaqDevInfoApi.Instance.SupportsEncoders(deviceType))
            {
                ErrorCode = (int)DaqControllerErrorCodes.QuadratureDecodingNotSupportedByDevice;
                return;
            }
            if (!functionInfo.pacerSupport)
            {
                ErrorCode = (int)DaqControllerErrorCodes.HWPacerRequiredForEncoderMode;
                return;
            }
            foreach (GalsarenDaq.ChannelInfo encoder in encoders)
            {
                if (encoder.GroupNumber != encoders[0].GroupNumber)
                {
                    ErrorCode = (int)DaqControllerErrorCodes.InvalidGroupNumberForEncoderMode;
                    return;
                }
            }

            if (DaqDevInfoApi.Instance.EncoderRequiresMultipleChannels(deviceType))
            {
                bool zIndexed = IsZIndexed(encoders);
                if (encoders.Count % CountersPerEncoder(zIndexed) != 0)
                {
                    ErrorCode = zIndexed ? (int)DaqControllerErrorCodes.IncorrectChannelCountForZIndexedEncoderMode
                                         : (int)DaqControllerErrorCodes.IncorrectChannelCountForBasicEncoderMode;
                    return;
                }

                int validCount = DaqDevInfoApi.Instance.GetNumberOfValidEncoderChannels(deviceType);
                int[] validChannels = new int[Math.Max(0, validCount)];
                DaqDevInfoApi.Instance.ValidEncoderChannels(deviceType, validChannels);
                foreach (GalsarenDaq.ChannelInfo encoder in encoders)
                {
                    if (Array.IndexOf(validChannels, encoder.Channel) < 0)
                    {
                        ErrorCode = zIndexed ? (int)DaqControllerErrorCodes.IncorrectChannelNumbersForZIndexedEncoderMode
                                             : (int)DaqControllerErrorCodes.IncorrectChannelNumbersForBasicEncoderMode;
                        return;
                    }
                }
            }
        }

        private static bool IsZIndexed(List<GalsarenDaq.ChannelInfo> encoders)
        {
            foreach (GalsarenDaq.ChannelInfo encoder in encoders)
            {
                if (encoder.ExtendedCiInfo.ZIndexMode != ZIndexMode.Disabled)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counters that make one encoder on a device whose encoders take several: A and B, and Z
        /// when the index is used.
        /// </summary>
        private static int CountersPerEncoder(bool zIndexed)
        {
            return zIndexed ? 3 : 2;
        }

        /// <summary>
        /// The mode of the driver's scan-counter set-up for a channel's settings, in the bits of
        /// CounterMode: an encoder gets the encoder bits with its decoding and index mode; any
        /// other counter gets clear-on-read, stop-at-max (no recycling), gating and count-down as
        /// its settings ask.
        /// </summary>
        protected int GetScanCounterConfigMode(GalsarenDaq.CiInfo ciInfo)
        {
            int mode = (int)CounterMode.Default;
            if (ciInfo.MeasurementType == CounterMeasurement.Encoder)
            {
                mode |= (int)CounterMode.EncoderEnabled;
                mode |= (int)ciInfo.DecodingType;
                mode |= (int)ciInfo.ZIndexMode;
                return mode;
            }
            if (ciInfo.ClearOnRead)
                mode |= (int)CounterMode.ClearOnRead;
            if (!ciInfo.Recycle)
                mode |= (int)CounterMode.StopAtMax;
            if (ciInfo.GateFunction != GateFunction.Disabled)
                mode |= (int)CounterMode.GatingOn;
            if (ciInfo.CountDirection == CountDirection.CountDown)
                mode |= (int)CounterMode.DecrementOn;
            return mode;
        }

        /// <summary>
        /// The number of counter values a scan of these channels gives: one per counter, and one
        /// per encoder on devices whose encoders take several counters.
        /// </summary>
        protected int GetCounterChannelsCount(List<GalsarenDaq.ChannelInfo> list)
        {
            int counters = 0;
            List<GalsarenDaq.ChannelInfo> encoders = new List<GalsarenDaq.ChannelInfo>();
            foreach (GalsarenDaq.ChannelInfo listed in list)
            {
                if (listed.Type != GalsarenDaq.ResourceType.CiChannel)
                    continue;
                if (listed.ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
                    encoders.Add(listed);
                else
                    counters++;
            }
            if (encoders.Count > 0 && DaqDevInfoApi.Instance.EncoderRequiresMultipleChannels(deviceType))
            {
                int perEncoder = CountersPerEncoder(IsZIndexed(encoders));
                return counters + (encoders.Count + perEncoder - 1) / perEncoder;
            }
            return counters + encoders.Count;
        }

        /// <summary>
        /// Extends a hardware counter to the virtual counter size. The change since the previous
        /// reading is taken modulo the hardware range (maxCount + 1), in the counter's direction,
        /// added to the virtual count, and the sum wraps at the virtual maximum.
        /// </summary>
        protected long GetVirtualCount(int index, GalsarenDaq.FunctionInfo functionInfo, int currentCount, int previousCount)
        {
            if (m_virtualCount == null || index < 0 || index >= m_virtualCount.Length)
                return (uint)currentCount;

            long range = (long)(uint)functionInfo.maxCount + 1;
            long current = (uint)currentCount;
            long previous = (uint)previousCount;
            if (range > 1)
            {
                current %= range;
                previous %= range;
            }

            long delta = current - previous;
            if (CounterCountsDown(index))
            {
                if (delta > 0 && range > 1)
                    delta -= range;
            }
            else if (delta < 0 && range > 1)
            {
                delta += range;
            }

            long virtualCount = m_virtualCount[index] + delta;
            if (m_maxVirtualCount > 0)
            {
                virtualCount %= (m_maxVirtualCount + 1);
                if (virtualCount < 0)
                    virtualCount += m_maxVirtualCount + 1;
            }
            m_virtualCount[index] = virtualCount;
            return virtualCount;
        }

        /// <summary>
        /// The direction of the index-th counter channel of the list.
        /// </summary>
        private bool CounterCountsDown(int index)
        {
            int counter = 0;
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Type != GalsarenDaq.ResourceType.CiChannel)
                    continue;
                if (counter == index)
                    return listed.ExtendedCiInfo.CountDirection == CountDirection.CountDown;
                counter++;
            }
            return false;
        }

        /// <summary>
        /// An encoder count as an angle in the channel's units (degrees, radians, or the count
        /// itself for ticks). FromMaxCount measures back from the top of the counter. Linear
        /// encoder units give the distance.
        /// </summary>
        protected double GetEncoderAngle(GalsarenDaq.ChannelInfo channelInfo, EncoderAngleReference reference, int count)
        {
            GalsarenDaq.CiInfo ciInfo = channelInfo.ExtendedCiInfo;
            double ticks = EncoderTicks(channelInfo, count);
            if (reference == EncoderAngleReference.FromMaxCount)
                ticks -= (double)(uint)functionInfo.maxCount + 1;

            switch (ciInfo.EncoderUnits)
            {
                case EncoderUnits.Ticks:
                    return ticks;
                case EncoderUnits.Degrees:
                    return 360.0 * ticks / TicksPerRevolution(ciInfo);
                case EncoderUnits.Radians:
                    return 2.0 * Math.PI * ticks / TicksPerRevolution(ciInfo);
                default:
                    return GetEncoderLinearDistance(channelInfo, count);
            }
        }

        protected double GetEncoderAngle(GalsarenDaq.ChannelInfo channelInfo, int count)
        {
            return GetEncoderAngle(channelInfo, EncoderAngleReference.FromZero, count);
        }

        /// <summary>
        /// An encoder count as a distance: pulses (ticks over the decoding factor) times the
        /// distance per pulse. Ticks units give the count itself.
        /// </summary>
        protected double GetEncoderLinearDistance(GalsarenDaq.ChannelInfo channelInfo, int count)
        {
            GalsarenDaq.CiInfo ciInfo = channelInfo.ExtendedCiInfo;
            double ticks = EncoderTicks(channelInfo, count);
            if (ciInfo.EncoderUnits == EncoderUnits.Ticks)
                return ticks;
            return ticks / DecodingFactor(ciInfo) * ciInfo.DistancePerPulse;
        }

        /// <summary>
        /// A signed encoder reads its count as a two's-complement number of the counter width.
        /// </summary>
        private double EncoderTicks(GalsarenDaq.ChannelInfo channelInfo, int count)
        {
            if (channelInfo.ExtendedCiInfo.DataFormat == EncoderDataFormat.Signed)
            {
                long range = (long)(uint)functionInfo.maxCount + 1;
                long value = (uint)count;
                if (range > 1 && value >= range / 2)
                    value -= range;
                return value;
            }
            return (uint)count;
        }

        private static int DecodingFactor(GalsarenDaq.CiInfo ciInfo)
        {
            switch (ciInfo.DecodingType)
            {
                case QuadratureDecodingType.X2: return 2;
                case QuadratureDecodingType.X4: return 4;
                default: return 1;
            }
        }

        private static double TicksPerRevolution(GalsarenDaq.CiInfo ciInfo)
        {
            return Math.Max(1, ciInfo.PulsesPerRevolution) * (double)DecodingFactor(ciInfo);
        }

        /// <summary>
        /// Loads the encoder's initial position, in its units, into the counter as ticks and
        /// returns the driver's result.
        /// </summary>
        protected int LoadEncoderInitialPosition(GalsarenDaq.ChannelInfo channelInfo)
        {
            GalsarenDaq.CiInfo ciInfo = channelInfo.ExtendedCiInfo;
            double ticks;
            switch (ciInfo.EncoderUnits)
            {
                case EncoderUnits.Ticks:
                    ticks = ciInfo.InitialPosition;
                    break;
                case EncoderUnits.Degrees:
                    ticks = ciInfo.InitialPosition / 360.0 * TicksPerRevolution(ciInfo);
                    break;
                case EncoderUnits.Radians:
                    ticks = ciInfo.InitialPosition / (2.0 * Math.PI) * TicksPerRevolution(ciInfo);
                    break;
                default:
                    ticks = ciInfo.DistancePerPulse != 0 ? ciInfo.InitialPosition / ciInfo.DistancePerPulse * DecodingFactor(ciInfo) : 0;
                    break;
            }
            long range = (long)(uint)functionInfo.maxCount + 1;
            long load = (long)Math.Round(ticks);
            if (range > 1)
            {
                load %= range;
                if (load < 0)
                    load += range;
            }
            return CbwApi.Instance.CLoad32(deviceID, channelInfo.Channel, (uint)load);
        }

        /// <summary>
        /// Writes a register of the counter that owns these settings. A counter that is not yet in
        /// the task is loaded when it is added; a running task refuses (3135).
        /// </summary>
        internal void LoadCounterRegister32(GalsarenDaq.CiInfo ciInfo, CounterRegisterType reg, uint value)
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (!object.ReferenceEquals(listed.ExtendedCiInfo, ciInfo))
                    continue;
                if (TaskRunning)
                {
                    ErrorCode = (int)DaqControllerErrorCodes.CannotModifyCounterRegistersWhileDeviceIsRunning;
                    return;
                }
                ErrorCode = CbwApi.Instance.CLoad32(deviceID, (int)reg + listed.Channel, value);
                return;
            }
        }

        /// <summary>
        /// Starts a pulse output on a timer channel with the idle state, pulse count, delay and
        /// options of the channel's settings.
        /// </summary>
        public virtual void PulseOutStart(int channelNumber, double frequency, double dutyCycle)
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Channel != channelNumber)
                    continue;
                GalsarenDaq.CoInfo coInfo = listed.ExtendedCoInfo;
                double delay = coInfo.PulseInitialDelay;
                ErrorCode = ulSynchronizer.PulseOutStart(deviceID, channelNumber, ref frequency, ref dutyCycle,
                    (uint)Math.Max(0, coInfo.PulseCount), ref delay, (int)coInfo.PulseIdleState, coInfo.PulseOptions);
                return;
            }
            ErrorCode = (int)DaqControllerErrorCodes.InvalidChannelForOperation;
        }

        #endregion Counters, encoders and timers

        #region Channel-setting validators

        // The setters of GalsarenDaq's AioInfo, DioInfo, CiInfo and CoInfo keep the old value when
        // these return false; the reason stays in ErrorCode.

        /// <summary>
        /// Sets ErrorCode and returns false when the value is not a member of its enumeration.
        /// </summary>
        private bool ValidateDefined(Type enumType, object value, DaqControllerErrorCodes error)
        {
            if (Enum.IsDefined(enumType, value))
                return true;
            ErrorCode = (int)error;
            return false;
        }

        private bool Fail(DaqControllerErrorCodes error)
        {
            ErrorCode = (int)error;
            return false;
        }

        internal bool ValidateMeasurementType(AnalogMeasurementType value)
        {
            return ValidateDefined(typeof(AnalogMeasurementType), value, DaqControllerErrorCodes.InvalidValueForMeasurementType);
        }

        /// <summary>
        /// Single-ended and differential inputs need the device to offer them.
        /// </summary>
        internal bool ValidateAiChannelMode(AiChannelMode value)
        {
            switch (value)
            {
                case AiChannelMode.Default:
                    return true;
                case AiChannelMode.SingleEnded:
                    return functionInfo.supportsSingleEnded || Fail(DaqControllerErrorCodes.InvalidValueForAiChannelMode);
                case AiChannelMode.Differential:
                    return functionInfo.supportsDifferential || Fail(DaqControllerErrorCodes.InvalidValueForAiChannelMode);
                default:
                    return Fail(DaqControllerErrorCodes.InvalidValueForAiChannelMode);
            }
        }

        internal bool ValidateBitCount(int value)
        {
            return (value >= 0 && value <= 32) || Fail(DaqControllerErrorCodes.InvalidValueForBitCount);
        }

        internal bool ValidatePortWidth(int value)
        {
            return (value >= 0 && value <= 32) || Fail(DaqControllerErrorCodes.InvalidValueForPortWidth);
        }

        internal bool ValidateBitGrouping(LineGroupingType value)
        {
            return ValidateDefined(typeof(LineGroupingType), value, DaqControllerErrorCodes.InvalidValueForBitGrouping);
        }

        /// <summary>
        /// A group's value is 32 bits wide, so a port can be shifted by 0 to 31 bits in it.
        /// </summary>
        internal bool ValidateShiftIndex(int value)
        {
            return (value >= 0 && value < 32) || Fail(DaqControllerErrorCodes.InvalidValueForShiftIndex);
        }

        /// <summary>
        /// Encoders need a device with encoder support (3118).
        /// </summary>
        internal bool ValidateCounterMeasurementType(CounterMeasurement value)
        {
            if (!ValidateDefined(typeof(CounterMeasurement), value, DaqControllerErrorCodes.InvalidValueForMeasurementType))
                return false;
            if (value == CounterMeasurement.Encoder && !DaqDevInfoApi.Instance.SupportsEncoders(deviceType))
                return Fail(DaqControllerErrorCodes.QuadratureDecodingNotSupportedByDevice);
            return true;
        }

        internal bool ValidateCounterDebounceMode(CounterDebounceMode value)
        {
            return ValidateDefined(typeof(CounterDebounceMode), value, DaqControllerErrorCodes.InvalidValueForCounterDebounceMode);
        }

        internal bool ValidateCounterDebounceTime(CounterDebounceTime value)
        {
            return ValidateDefined(typeof(CounterDebounceTime), value, DaqControllerErrorCodes.InvalidValueForCounterDebounceTime);
        }

        /// <summary>
        /// Counting on the falling edge needs a device whose counting edge is programmable.
        /// </summary>
        internal bool ValidateCounterEdgeDetection(CounterEdgeDetection value)
        {
            if (!ValidateDefined(typeof(CounterEdgeDetection), value, DaqControllerErrorCodes.InvalidValueForCounterEdgeDetection))
                return false;
            if (value == CounterEdgeDetection.Falling && !functionInfo.programmableCounterEdgeSupport)
                return Fail(DaqControllerErrorCodes.CounterFallingEdgeNotSupportedByDevice);
            return true;
        }

        internal bool ValidateCounterCountDirection(CountDirection value)
        {
            return ValidateDefined(typeof(CountDirection), value, DaqControllerErrorCodes.InvalidValueForCountDirection);
        }

        /// <summary>
        /// The initial count must fit the virtual counter.
        /// </summary>
        internal bool ValidateCounterIntialCount(long value)
        {
            long max = (1L << (int)virtualCounterSize) - 1;
            return (value >= 0 && value <= max) || Fail(DaqControllerErrorCodes.InvalidValueForInitialCount);
        }

        internal bool ValidateQuadratureDecodingType(QuadratureDecodingType value)
        {
            if (!ValidateDefined(typeof(QuadratureDecodingType), value, DaqControllerErrorCodes.InvalidValueForQuadratureDecodingType))
                return false;
            return DaqDevInfoApi.Instance.SupportsEncoders(deviceType) || Fail(DaqControllerErrorCodes.QuadratureDecodingNotSupportedByDevice);
        }

        internal bool ValidateEncoderZIndexMode(ZIndexMode value)
        {
            return ValidateDefined(typeof(ZIndexMode), value, DaqControllerErrorCodes.InvalidValueForZIndexMode);
        }

        internal bool ValidateFrequencyUnits(FrequencyUnits value)
        {
            return ValidateDefined(typeof(FrequencyUnits), value, DaqControllerErrorCodes.InvalidValueForFrequencyUnits);
        }

        internal bool ValidatePeriodUnits(PeriodUnits value)
        {
            return ValidateDefined(typeof(PeriodUnits), value, DaqControllerErrorCodes.InvalidValueForPeriodUnits);
        }

        internal bool ValidateEncoderUnits(EncoderUnits value)
        {
            return ValidateDefined(typeof(EncoderUnits), value, DaqControllerErrorCodes.InvalidValueForEncoderUnits);
        }

        internal bool ValidateEncoderDataFormat(EncoderDataFormat value)
        {
            return ValidateDefined(typeof(EncoderDataFormat), value, DaqControllerErrorCodes.InvalidValueForEncoderDataFormat);
        }

        /// <summary>
        /// An output frequency within the controller's scan limits (3084).
        /// </summary>
        internal bool ValidateRateGenerationFrequency(double value)
        {
            return ValidateRateGenerationFrequency(value, ClockSource.OnboardClock, 0);
        }

        /// <summary>
        /// An output frequency for the clock that will drive the counter: the onboard clock allows
        /// the controller's scan limits, an external clock at most its rate and at least its rate
        /// over the largest count (3084).
        /// </summary>
        internal bool ValidateRateGenerationFrequency(double value, ClockSource clockSource, double clockRate)
        {
            double min, max;
            ClockLimits(clockSource, clockRate, out min, out max);
            return (value > 0 && value >= min && value <= max) || Fail(DaqControllerErrorCodes.InvalidValueForRateGenerationFrequency);
        }

        private void ClockLimits(ClockSource clockSource, double clockRate, out double min, out double max)
        {
            if (clockSource == ClockSource.ExternalClock && clockRate > 0)
            {
                max = clockRate;
                min = clockRate / Math.Max(1.0, (double)(uint)functionInfo.maxCount);
            }
            else
            {
                // Before the channels are processed the limits are the function's.
                max = MaxScanRate > 0 ? MaxScanRate : functionInfo.maxHWPacedRate;
                min = MaxScanRate > 0 ? MinScanRate : functionInfo.minHWPacedRate;
            }
        }

        internal bool ValidateCounterClockSource(CounterClockSource value)
        {
            return ValidateDefined(typeof(CounterClockSource), value, DaqControllerErrorCodes.InvalidValueForCounterClockSource);
        }

        /// <summary>
        /// A duty cycle other than one half needs duty-cycle support (3107) and must lie within
        /// the device's limits (3085).
        /// </summary>
        internal bool ValidateRateGenerationDutyCycle(double value)
        {
            if (!functionInfo.dutyCycleSupport)
                return value == 0.5 || Fail(DaqControllerErrorCodes.DutyCycleNotSupportedByDevice);
            return (value >= minDutyCycle && value <= maxDutyCycle) || Fail(DaqControllerErrorCodes.InvalidValueForRateGenerationDutyCycle);
        }

        internal bool ValidateRateGenerationMaxDelay(double value)
        {
            return (value >= 0 && value <= m_maxTimerOutputDelay) || Fail(DaqControllerErrorCodes.InvalidValueForTimerOutputDelay);
        }

        /// <summary>
        /// Timer outputs take the external-trigger and retrigger options only (3157).
        /// </summary>
        internal bool ValidateRateGenerationOptions(int value)
        {
            int allowed = (int)(GalsarenDaq.Options.ExtTrigger | GalsarenDaq.Options.Retrigger);
            return (value & ~allowed) == 0 || Fail(DaqControllerErrorCodes.InvalidValueForTimerOutputOption);
        }

        internal bool ValidateRateGenerationLowTicks(int value)
        {
            return (value >= minDutyCycleTicks && value <= maxDutyCycleTicks) || Fail(DaqControllerErrorCodes.InvalidValueForRateGenerationLowTicks);
        }

        internal bool ValidateRateGenerationHighTicks(int value)
        {
            return (value >= minDutyCycleTicks && value <= maxDutyCycleTicks) || Fail(DaqControllerErrorCodes.InvalidValueForRateGenerationHighTicks);
        }

        /// <summary>
        /// A low or high time of the output: the onboard clock allows the device's phase limits,
        /// an external clock one to maxCount of its periods.
        /// </summary>
        internal bool ValidateRateGenerationLowTime(double value, ClockSource clockSource, double clockRate)
        {
            return PhaseTimeInRange(value, clockSource, clockRate) || Fail(DaqControllerErrorCodes.InvalidValueForRateGenerationLowTime);
        }

        internal bool ValidateRateGenerationHighTime(double value, ClockSource clockSource, double clockRate)
        {
            return PhaseTimeInRange(value, clockSource, clockRate) || Fail(DaqControllerErrorCodes.InvalidValueForRateGenerationHighTime);
        }

        private bool PhaseTimeInRange(double value, ClockSource clockSource, double clockRate)
        {
            if (clockSource == ClockSource.ExternalClock && clockRate > 0)
                return value >= 1.0 / clockRate && value <= (double)(uint)functionInfo.maxCount / clockRate;
            return value > 0 && value >= minDutyCycleTime && value <= maxDutyCycleTime;
        }

        #endregion Channel-setting validators

        #region Scan rates and pacing

        public virtual float MaxScanRate
        {
            get { return maxScanRate; }
        }

        public virtual float MinScanRate
        {
            get { return minScanRate; }
        }

        protected float MaxHWPacedRate
        {
            get { return maxHWPacedRate; }
        }

        internal float MaxSWPacedRate
        {
            get { return maxSWPacedRate; }
        }

        /// <summary>
        /// Puts back the scan limits that the last ProcessChannels set, undoing what a start or a
        /// burst check changed for one scan. Controllers whose limits depend on the sample mode
        /// or count compute them in their own version.
        /// </summary>
        public virtual void RefreshScanRateLimits(int mode, int samples)
        {
            if (m_processedMaxScanRate > 0)
            {
                maxScanRate = m_processedMaxScanRate;
                minScanRate = m_processedMinScanRate;
            }
        }

        /// <summary>
        /// A finite scan runs as burst I/O when the device's burst FIFO holds the whole scan and
        /// the rate is above what the pacer can stream.
        /// </summary>
        public virtual void CheckBurstIO(int samples, float rate)
        {
            int channels = Math.Max(1, channelInfoList.Count);
            int bufferSize = DaqDevInfoApi.Instance.GetBurstIOFifoSize(deviceType, channelInfoList.Count, samples);
            maxBurstRate = DaqDevInfoApi.Instance.GetMaxBurstRate(deviceType, channelInfoList.Count);
            m_burstIO = bufferSize > 0 && samples > 0
                && rate > functionInfo.maxHWPacedRate / channels
                && channels * samples <= bufferSize;
        }

        /// <summary>
        /// The number of samples the driver moves at a time: the function's packet size.
        /// </summary>
        protected virtual int GetPacketSize(float rate)
        {
            return functionInfo.packetSize > 0 ? functionInfo.packetSize : 1;
        }

        internal bool CanUsePacer
        {
            get { return canUsePacer; }
        }

        internal bool PacerOverride
        {
            get { return pacerOverride; }
            set { pacerOverride = value; }
        }

        internal bool PacerSupport
        {
            get { return functionInfo.pacerSupport; }
        }

        internal bool ExternalClock
        {
            get { return externalClock; }
            set { externalClock = value; }
        }

        internal bool BurstIO
        {
            get { return m_burstIO; }
        }

        internal SoftwarePacingMode SoftwarePacingMode
        {
            get { return m_softwarePacingMode; }
            set { m_softwarePacingMode = value; }
        }

        /// <summary>
        /// The pacer of the software-paced scans. A non-buffered scan loop only keeps the latest
        /// values; this thread counts the scans that become available at the scan rate, up to
        /// numberOfScans for a finite scan. A buffered scan loop counts its own scans, so there the
        /// thread only runs until the loop has ended.
        /// </summary>
        protected void ScanPacerThread()
        {
            try
            {
                Stopwatch paceWatch = Stopwatch.StartNew();
                long scansPaced = 0;
                int sleepTime = Math.Max(1, Math.Min(pacerThreadSleepTime, 1000));

                while (TaskRunning)
                {
                    if (m_softwarePacingMode == SoftwarePacingMode.NonBuffered && scanRate > 0)
                    {
                        long due = (long)(paceWatch.Elapsed.TotalSeconds * scanRate);
                        if (numberOfScans > 0)
                            due = Math.Min(due, numberOfScans);
                        if (due > scansPaced)
                        {
                            ScanCount = unchecked(ScanCount + (int)(due - scansPaced));
                            ScanCountOld = ScanCount;
                            scansPaced = due;
                        }
                        if (numberOfScans > 0 && scansPaced >= numberOfScans)
                            break;
                    }
                    else if (scanLoop == null || !scanLoop.IsAlive)
                    {
                        break;
                    }
                    Thread.Sleep(sleepTime);
                }
            }
            catch (ThreadAbortException)
            {
                scanLoopThreadAborted = true;
            }
        }

        /// <summary>
        /// Keeps the sample count and mode of the timing. A continuous output must start with at
        /// least the device's FIFO size in samples (3133, MinimumInitialWriteCount tells it).
        /// </summary>
        internal void SetTimingSampleCount(int sampPerChan, SampleMode sampleMode)
        {
            m_timingSampleCount = sampPerChan;
            m_finiteScan = sampleMode == SampleMode.FiniteSamples;
            UpdateRegenerateType();

            if (IsOutputFunction())
            {
                m_minimumInitialWriteCount = DaqDevInfoApi.Instance.GetDACFifoSize(deviceType);
                if (!m_finiteScan && m_minimumInitialWriteCount > 0
                    && (long)sampPerChan * Math.Max(1, channelInfoList.Count) < m_minimumInitialWriteCount)
                {
                    ErrorCode = (int)DaqControllerErrorCodes.InitialWriteSizeTooSmall;
                }
            }
        }

        /// <summary>
        /// Takes the rate the timing was set to: the scan interval, the software pacer's target and
        /// sleep time follow it.
        /// </summary>
        public virtual void UpdateScanRateDependencies(double scanRate)
        {
            if (scanRate <= 0)
                return;
            this.scanRate = (float)scanRate;
            m_intervalTicks = 1.0 / scanRate;
            swPacerTargetTime = 1000.0 / scanRate;
            if (!pacerThreadSleepTimeOverride)
                pacerThreadSleepTime = (int)Math.Max(1.0, Math.Min(1000.0, 1000.0 / (2.0 * scanRate)));
        }

        private bool IsOutputFunction()
        {
            return functionType == GalsarenDaq.FunctionType.Ao || functionType == GalsarenDaq.FunctionType.Do
                || functionType == GalsarenDaq.FunctionType.Compo;
        }

        #endregion Scan rates and pacing

        #region Acquisition buffer

        internal int TotalCount
        {
            get { return totalCount; }
        }

        internal int NumberOfScans
        {
            get { return numberOfScans; }
        }

        protected int CurrentCount
        {
            get { return currentCount; }
        }

        /// <summary>
        /// Scans acquired since the start (it may wrap past int.MaxValue in a long continuous scan).
        /// </summary>
        internal int ScanCount
        {
            get { return m_scanCount; }
            set { m_scanCount = value; }
        }

        /// <summary>
        /// Scans read since the start.
        /// </summary>
        internal int CurrentReadPosition
        {
            get { return m_currentReadPosition; }
            set { m_currentReadPosition = value; }
        }

        internal DataFormat DataFormat
        {
            get { return dataFormat; }
            set { dataFormat = value; }
        }

        internal float PercentBufferFull
        {
            get { return m_percentBufferFull; }
        }

        /// <summary>
        /// The samples of one scan in the driver buffer: one per channel, one per port for the
        /// digital functions.
        /// </summary>
        protected virtual int ULBufferChannelCount
        {
            get
            {
                if ((functionType == GalsarenDaq.FunctionType.Di || functionType == GalsarenDaq.FunctionType.Do) && portCount > 0)
                    return portCount;
                return channelCount > 0 ? channelCount : channelInfoList.Count;
            }
        }

        /// <summary>
        /// The scans the acquisition buffer holds: the driver buffer for a paced scan, the
        /// software ring otherwise.
        /// </summary>
        private int BufferCapacityInScans()
        {
            int samplesPerScan = usingPacer ? ULBufferChannelCount : Math.Max(1, channelCount);
            return samplesPerScan > 0 ? totalCount / samplesPerScan : 0;
        }

        /// <summary>
        /// True when the data just read is not what was acquired: the reader has gone past the
        /// scans acquired, or the acquisition has come round the buffer onto scans not yet read.
        /// The overrun code (29) is then set, unless another error is already there.
        /// </summary>
        protected bool CheckOverrun()
        {
            int unread = unchecked(ScanCount - CurrentReadPosition);
            int capacity = BufferCapacityInScans();
            bool overrun = unread < 0 || (capacity > 0 && unread > capacity);
            if (overrun && ErrorCode == (int)DaqControllerErrorCodes.NoErrors)
                ErrorCode = ErrorInfo.ErrorCode.Overrun;
            return overrun;
        }

        /// <summary>
        /// Copies samples elements of elementSize bytes out of the driver ring at scanIndex,
        /// wrapping at totalCount, and moves scanIndex past them. The CopyFromUL* forms copy
        /// numberOfScans scans of channelCount samples.
        /// </summary>
        private void CopyFromULBuffer(Array destination, int elementSize, int samples)
        {
            int copied = 0;
            if (memory.Handle == IntPtr.Zero || totalCount <= 0)
                return;
            while (copied < samples)
            {
                if (scanIndex >= totalCount || scanIndex < 0)
                    scanIndex = 0;
                int run = Math.Min(samples - copied, totalCount - scanIndex);
                IntPtr source = new IntPtr(memory.Handle.ToInt64() + (long)scanIndex * elementSize);
                if (destination is ushort[])
                {
                    short[] block = new short[run];
                    Marshal.Copy(source, block, 0, run);
                    Buffer.BlockCopy(block, 0, destination, copied * elementSize, run * elementSize);
                }
                else if (destination is short[])
                    Marshal.Copy(source, (short[])destination, copied, run);
                else if (destination is int[])
                    Marshal.Copy(source, (int[])destination, copied, run);
                else if (destination is uint[])
                {
                    int[] block = new int[run];
                    Marshal.Copy(source, block, 0, run);
                    Buffer.BlockCopy(block, 0, destination, copied * elementSize, run * elementSize);
                }
                else
                    Marshal.Copy(source, (double[])destination, copied, run);
                copied += run;
                scanIndex += run;
                if (scanIndex >= totalCount)
                    scanIndex = 0;
            }
        }

        protected ushort[] CopyFromULUShortBuffer(int numberOfScans)
        {
            ushort[] data = new ushort[numberOfScans * Math.Max(1, channelCount)];
            CopyFromULBuffer(data, sizeof(ushort), data.Length);
            return data;
        }

        protected uint[] CopyFromULUIntBuffer(int numberOfScans)
        {
            uint[] data = new uint[numberOfScans * Math.Max(1, channelCount)];
            CopyFromULBuffer(data, sizeof(uint), data.Length);
            return data;
        }

        protected double[] CopyFromULDoubleBuffer(int numberOfScans)
        {
            double[] data = new double[numberOfScans * Math.Max(1, channelCount)];
            CopyFromULBuffer(data, sizeof(double), data.Length);
            return data;
        }

        protected virtual short[] CopyFromULShortBuffer(int numberOfScans)
        {
            int samples = numberOfScans * Math.Max(1, channelCount);
            if (m_tempShortArray == null || m_tempShortArray.Length != samples)
                m_tempShortArray = new short[samples];
            CopyFromULBuffer(m_tempShortArray, sizeof(short), samples);
            return m_tempShortArray;
        }

        protected virtual int[] CopyFromULIntBuffer(int numberOfScans)
        {
            int samples = numberOfScans * Math.Max(1, channelCount);
            if (m_tempIntArray == null || m_tempIntArray.Length != samples)
                m_tempIntArray = new int[samples];
            CopyFromULBuffer(m_tempIntArray, sizeof(int), samples);
            return m_tempIntArray;
        }

        /// <summary>
        /// Sizes and allocates the output buffer for a block of scanDataLength samples. A buffer
        /// of that size is kept. A finite scan holds the block; a continuous one holds whole
        /// blocks until more than two seconds at the maximum paced rate fit.
        /// </summary>
        protected virtual void SetBufferSizeAndAllocate(int scanDataLength)
        {
            if (memory.Handle != IntPtr.Zero && scanDataLength == totalCount)
                return;

            m_minimumInitialWriteCount = DaqDevInfoApi.Instance.GetDACFifoSize(deviceType);
            if (ErrorCode == (int)DaqControllerErrorCodes.InitialWriteSizeTooSmall)
                ErrorCode = (int)DaqControllerErrorCodes.NoErrors;

            totalCount = scanDataLength;
            if (!m_finiteScan && scanDataLength > 0)
            {
                while (totalCount <= 2f * MaxHWPacedRate * Math.Max(1, ULBufferChannelCount))
                    totalCount += scanDataLength;
            }

            memory.Allocate(totalCount);
            CurrentULWriteIndex = 0;
            if (memory.Handle == IntPtr.Zero)
                ErrorCode = (int)DaqControllerErrorCodes.OutputBufferIsNullOrEmpty;
        }

        #endregion Acquisition buffer

        #region Output buffer

        /// <summary>
        /// Scans written for output since the channels were processed. It runs on past
        /// int.MaxValue from 0 again (CheckCurrentWritePosition).
        /// </summary>
        internal int CurrentWritePosition
        {
            get { return m_currentWritePosition; }
            set { m_currentWritePosition = value; }
        }

        protected int PreviousWritePosition
        {
            get { return m_previousWritePosition; }
            set { m_previousWritePosition = value; }
        }

        internal int AvailableSpace
        {
            get { return m_availableSpace; }
            set { m_availableSpace = value; }
        }

        /// <summary>
        /// Scans per channel the device has taken from the output buffer.
        /// </summary>
        internal int TotalSamplesPerChannelReceivedByDevice
        {
            get { return m_totalSamplesPerChannelReceivedByDevice; }
            set { m_totalSamplesPerChannelReceivedByDevice = value; }
        }

        /// <summary>
        /// Whether the output repeats the data written. It cannot change while the output runs
        /// (3099, raised as an error event).
        /// </summary>
        internal bool Regenerate
        {
            get { return m_regenerate; }
            set
            {
                if (TaskRunning && value != m_regenerate)
                {
                    ErrorCode = (int)DaqControllerErrorCodes.AttemptToSetRegeneratePropertyWhileRunning;
                    RaiseErrorOccuredEvent();
                    return;
                }
                m_regenerate = value;
                UpdateRegenerateType();
            }
        }

        /// <summary>
        /// A finite output and a device-side buffer repeat the data the device holds (hardware
        /// regeneration); a streamed continuous output has the software write the block again.
        /// </summary>
        private void UpdateRegenerateType()
        {
            m_regenerateType = (m_finiteScan || nonStreamedIO) ? RegenerateType.Hardware : RegenerateType.Software;
        }

        internal int MinimumInitialWriteCount
        {
            get { return m_minimumInitialWriteCount; }
        }

        internal int MinOutputSampleCount
        {
            get { return functionInfo.minOutputSampleCount; }
        }

        /// <summary>
        /// A write position that has run past int.MaxValue goes on from 0.
        /// </summary>
        protected void CheckCurrentWritePosition()
        {
            int position = m_currentWritePosition;
            if (position < 0)
                m_currentWritePosition = position & int.MaxValue;
        }

        /// <summary>
        /// The same for the device's count of scans taken.
        /// </summary>
        protected void CheckTotalSamplesPerChannelGenerated()
        {
            int received = m_totalSamplesPerChannelReceivedByDevice;
            if (received < 0)
                m_totalSamplesPerChannelReceivedByDevice = received & int.MaxValue;
        }

        /// <summary>
        /// True when no written scan is waiting for the device: the output is not running, or the
        /// device has taken everything written.
        /// </summary>
        protected bool CheckTransferEmpty()
        {
            if (!TaskRunning)
                return true;
            return PendingOutputScans() <= 0;
        }

        private int PendingOutputScans()
        {
            int pending = m_currentWritePosition - m_totalSamplesPerChannelReceivedByDevice;
            if (pending < 0 && m_currentWritePosition < m_totalSamplesPerChannelReceivedByDevice
                && m_totalSamplesPerChannelReceivedByDevice - m_currentWritePosition > int.MaxValue / 2)
            {
                // The write position has wrapped while the device count has not.
                pending = (int.MaxValue - m_totalSamplesPerChannelReceivedByDevice) + m_currentWritePosition;
            }
            return pending;
        }

        /// <summary>
        /// The raw output code of a value for the channel in this slot of the scan. An analog
        /// value is held to the channel's range (negated when the device reverses data) and
        /// scaled to 0..maxCount; a digital value keeps the channel's lines. A negative slot asks
        /// for 0 V on the first channel.
        /// </summary>
        protected virtual ushort GetRawDataValue(double scanData, int channelIndex)
        {
            if (channelInfoList.Count == 0)
                return 0;

            GalsarenDaq.ChannelInfo slotChannel;
            double value = scanData;
            if (channelIndex < 0)
            {
                slotChannel = channelInfoList[0];
                value = 0;
            }
            else
            {
                int listIndex = SlotToListIndex(channelIndex);
                slotChannel = channelInfoList[listIndex < 0 ? Math.Min(channelIndex, channelInfoList.Count - 1) : listIndex];
            }

            if (IsDigitalType(slotChannel.Type))
                return (ushort)((uint)(long)value & (uint)slotChannel.Mask);

            double lower = slotChannel.LowerLimit;
            double upper = slotChannel.UpperLimit;
            if (upper <= lower)
                return 0;
            value = Math.Min(upper, Math.Max(lower, value));
            if (functionInfo.dataReverse)
                value = -value;
            double maxCount = (double)(uint)functionInfo.maxCount;
            double raw = maxCount * (value - lower) / (upper - lower);
            return (ushort)Math.Min(Math.Min(maxCount, ushort.MaxValue), Math.Max(0.0, raw));
        }

        protected virtual ushort GetRawDataValue(float scanData, int channelIndex)
        {
            return GetRawDataValue((double)scanData, channelIndex);
        }

        /// <summary>
        /// Forgets what was written and what the device took, so the next output starts from the
        /// beginning of an empty buffer.
        /// </summary>
        public virtual void Reset()
        {
            CurrentWritePosition = 0;
            PreviousWritePosition = 0;
            CurrentULWriteIndex = 0;
            TotalSamplesPerChannelReceivedByDevice = 0;
            SamplesWrittenSinceStart = 0;
            AvailableSpace = 0;
            ScanStarted = false;
            m_bufferWrittenBeforeStart = false;
            m_anyUnderRun = false;
            ResetSwPacedOutputBuffers();
        }

        /// <summary>
        /// Marks the software-paced output blocks empty.
        /// </summary>
        public virtual void ResetSwPacedOutputBuffers()
        {
            AlphaEmpty = true;
            BetaEmpty = true;
        }

        // The generic writers below put scan data ([row, scan]) into the driver's ring of 16-bit
        // samples, row by row in each scan, at CurrentULWriteIndex, wrapping at totalCount.

        private delegate ushort RawSample(int row, int scan);

        private int WriteScans(int rows, int firstScan, int scans, int bufferIndex, RawSample raw)
        {
            unsafe
            {
                ushort* buffer = (ushort*)memory.Handle;
                for (int scan = firstScan; scan < firstScan + scans; scan++)
                {
                    for (int row = 0; row < rows; row++)
                    {
                        if (m_checkTaskRunningWhileGenerating && !TaskRunning)
                            return bufferIndex;
                        if (bufferIndex >= totalCount || bufferIndex < 0)
                            bufferIndex = 0;
                        buffer[bufferIndex++] = raw(row, scan);
                    }
                }
            }
            return bufferIndex >= totalCount ? 0 : bufferIndex;
        }

        private RawSample ScaledSamples(float[,] scanData)
        {
            if (dataFormat == DataFormat.Scaled)
                return (row, scan) => GetRawDataValue(scanData[row, scan], row);
            return (row, scan) => (ushort)scanData[row, scan];
        }

        private RawSample ScaledSamples(double[,] scanData)
        {
            if (dataFormat == DataFormat.Scaled)
                return (row, scan) => GetRawDataValue(scanData[row, scan], row);
            return (row, scan) => (ushort)scanData[row, scan];
        }

        /// <summary>
        /// Digital data comes one row per channel; when the driver buffer holds one sample per
        /// port instead, the rows become the port words (DigitalRows tells how many).
        /// </summary>
        private bool DigitalDataByChannel(uint[,] scanData)
        {
            return scanData.GetLength(0) == channelInfoList.Count && channelCodeList.Count > 0
                && ULBufferChannelCount != channelInfoList.Count;
        }

        private int DigitalRows(uint[,] scanData)
        {
            return DigitalDataByChannel(scanData) ? ULBufferChannelCount : scanData.GetLength(0);
        }

        private RawSample DigitalSamples(uint[,] scanData)
        {
            if (DigitalDataByChannel(scanData))
                return (slot, scan) => (ushort)PortWord(scanData, slot, scan);
            return (row, scan) => (ushort)scanData[row, scan];
        }

        /// <summary>
        /// The value of a sample slot of the digital scan, made of the channels of its port (or of
        /// all ports when one slot carries them, each at its starting bit): a port channel gives its
        /// lines, a line is on when its bit or the value 1 is set.
        /// </summary>
        private uint PortWord(uint[,] scanData, int slot, int scan)
        {
            bool onePort = ULBufferChannelCount == channelCodeList.Count;
            int firstStart;
            portInfoList.TryGetValue(channelCodeList[0], out firstStart);
            uint word = 0;
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                GalsarenDaq.ChannelInfo channel = channelInfoList[i];
                if (onePort && (slot >= channelCodeList.Count || channel.Channel != channelCodeList[slot]))
                    continue;
                uint value = scanData[i, scan];
                uint mask = (uint)channel.Mask;
                uint lines = IsPort(channel.Mask) ? value & mask : (((value & mask) != 0 || value == 1) ? mask : 0u);
                int start;
                portInfoList.TryGetValue(channel.Channel, out start);
                word |= onePort ? lines : lines << Math.Max(0, start - firstStart);
            }
            return word;
        }

        /// <summary>
        /// Writes a block before the output starts: the buffer is sized for it and the block
        /// goes in at the write index. Returns the scans written.
        /// </summary>
        private int WriteWhileIdle(int rows, int scans, int length, RawSample raw)
        {
            ErrorCode = (int)DaqControllerErrorCodes.NoErrors;
            SetBufferSizeAndAllocate(length);
            if (ErrorCode != (int)DaqControllerErrorCodes.NoErrors)
                return 0;
            if (memory.Handle == IntPtr.Zero || totalCount <= 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.OutputBufferIsNullOrEmpty;
                return 0;
            }

            PreviousWritePosition = CurrentWritePosition;
            CurrentULWriteIndex = WriteScans(rows, 0, scans, CurrentULWriteIndex, raw);
            CurrentWritePosition = unchecked(CurrentWritePosition + scans);
            CheckCurrentWritePosition();
            SamplesWrittenSinceStart = scans;
            TotalSamplesPerChannelReceivedByDevice = 0;
            m_bufferWrittenBeforeStart = true;
            return scans;
        }

        /// <summary>
        /// Writes the block again when an output restarts: from the start of the buffer for a
        /// finite output, at the write index for a continuous one. The positions do not move.
        /// </summary>
        private int WriteOnRestart(int rows, int scans, RawSample raw)
        {
            if (memory.Handle == IntPtr.Zero || totalCount <= 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.OutputBufferIsNullOrEmpty;
                return 0;
            }
            int start = m_finiteScan ? 0 : CurrentULWriteIndex;
            PreviousWritePosition = CurrentWritePosition;
            int end = WriteScans(rows, 0, scans, start, raw);
            if (!m_finiteScan)
                CurrentULWriteIndex = end;
            m_bufferWrittenBeforeStart = true;
            return scans;
        }

        /// <summary>
        /// Writes a block while the output runs, as the device frees room: the free scans are the
        /// buffer's scans less those written and not yet taken. It waits up to timeOutValue
        /// milliseconds for room (0 or less waits as long as the output runs) and returns the
        /// scans written. A block larger than the buffer gives 140; an output that is not running
        /// and has no room gives 3100.
        /// </summary>
        private int WriteWhileRunning(int rows, int scans, double timeOutValue, out bool timedOut, RawSample raw)
        {
            timedOut = false;
            if (memory.Handle == IntPtr.Zero || totalCount <= 0 || rows <= 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.OutputBufferIsNullOrEmpty;
                return 0;
            }
            int capacity = totalCount / rows;
            if (scans > capacity)
            {
                ErrorCode = (int)MccDaq.ErrorInfo.ErrorCode.BadUlBufferSize;
                return 0;
            }

            Stopwatch waitWatch = Stopwatch.StartNew();
            int written = 0;
            PreviousWritePosition = CurrentWritePosition;
            while (written < scans)
            {
                UpdateStatus();
                if (ErrorCode != (int)DaqControllerErrorCodes.NoErrors)
                    break;

                int space = capacity - Math.Max(0, PendingOutputScans());
                if (space > 0)
                {
                    int block = Math.Min(space, scans - written);
                    CurrentULWriteIndex = WriteScans(rows, written, block, CurrentULWriteIndex, raw);
                    CurrentWritePosition = unchecked(CurrentWritePosition + block);
                    CheckCurrentWritePosition();
                    written += block;
                    continue;
                }
                if (!TaskRunning || Status != GalsarenDaq.Status.Running)
                {
                    // Nothing takes data out of the buffer, so no room will come.
                    ErrorCode = (int)DaqControllerErrorCodes.CantWriteMoreDataWhileIdle;
                    break;
                }
                if (timeOutValue > 0 && waitWatch.ElapsedMilliseconds >= timeOutValue)
                {
                    timedOut = true;
                    break;
                }
                Thread.Sleep(1);
            }

            SamplesWrittenSinceStart += written;
            AvailableSpace = Math.Max(0, capacity - Math.Max(0, PendingOutputScans()));
            return written;
        }

        protected virtual int WriteToBufferOnRestart(double[,] scanData)
        {
            return WriteOnRestart(scanData.GetLength(0), scanData.GetLength(1), ScaledSamples(scanData));
        }

        protected virtual int WriteToBufferOnRestart(float[,] scanData)
        {
            return WriteOnRestart(scanData.GetLength(0), scanData.GetLength(1), ScaledSamples(scanData));
        }

        protected virtual int WriteToBufferOnRestart(uint[,] scanData)
        {
            return WriteOnRestart(DigitalRows(scanData), scanData.GetLength(1), DigitalSamples(scanData));
        }

        protected virtual int WriteToBufferWhileIdle(double[,] scanData)
        {
            return WriteWhileIdle(scanData.GetLength(0), scanData.GetLength(1), scanData.Length, ScaledSamples(scanData));
        }

        protected virtual int WriteToBufferWhileIdle(float[,] scanData)
        {
            return WriteWhileIdle(scanData.GetLength(0), scanData.GetLength(1), scanData.Length, ScaledSamples(scanData));
        }

        protected virtual int WriteToBufferWhileIdle(uint[,] scanData)
        {
            return WriteWhileIdle(DigitalRows(scanData), scanData.GetLength(1), DigitalRows(scanData) * scanData.GetLength(1), DigitalSamples(scanData));
        }

        protected virtual int WriteToBufferWhileRunning(double[,] scanData, double timeOutValue, out bool timedOut)
        {
            return WriteWhileRunning(scanData.GetLength(0), scanData.GetLength(1), timeOutValue, out timedOut, ScaledSamples(scanData));
        }

        protected virtual int WriteToBufferWhileRunning(float[,] scanData, double timeOutValue, out bool timedOut)
        {
            return WriteWhileRunning(scanData.GetLength(0), scanData.GetLength(1), timeOutValue, out timedOut, ScaledSamples(scanData));
        }

        protected virtual int WriteToBufferWhileRunning(uint[,] scanData, double timeOutValue, out bool timedOut)
        {
            return WriteWhileRunning(DigitalRows(scanData), scanData.GetLength(1), timeOutValue, out timedOut, DigitalSamples(scanData));
        }

        #endregion Output buffer

        #region Start, stop and status

        /// <summary>
        /// Called once when a finite scan has ended on its own; the controllers release what the
        /// scan held. The base holds nothing beyond the task mutex.
        /// </summary>
        protected virtual void ReleaseResourcesForFiniteScan()
        {
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// Prepares a scan for the derived controller's start: the error of an earlier run is
        /// cleared, the scan count, mode and finiteness are kept, and the positions, counts,
        /// trigger state and time stamps start again. numberOfScans 0 means continuous. The
        /// derived controller then starts the device and returns the actual rate in scanRate.
        /// </summary>
        public virtual void Start(ref float scanRate, int numberOfScans)
        {
            if (!IsDeadDeviceErrorCode(ErrorCode))
                ErrorCode = (int)DaqControllerErrorCodes.NoErrors;

            this.numberOfScans = Math.Max(0, numberOfScans);
            m_finiteScan = this.numberOfScans > 0;
            UpdateRegenerateType();
            // The derived controller sets it again when it starts a paced scan.
            usingPacer = false;

            ScanCount = 0;
            ScanCountOld = 0;
            CurrentReadPosition = 0;
            scanIndex = 0;
            currentCount = 0;
            currentIndex = -1;
            previousIndex = -1;
            scanPostSync = false;
            preTriggerCount = 0;
            m_deviceTriggered = false;
            swPacedReadIndex = 0;
            swPacedWriteIndex = 0;
            m_percentBufferFull = 0;
            m_anyUnderRun = false;
            scanLoopThreadAborted = false;
            autoStatusThreadAborted = false;

            initialized = false;
            started = true;
            taskDone = false;
            lock (m_finiteScanLock)
            {
                m_finiteScanEnded = false;
            }

            if (scanRate > 0)
                m_intervalTicks = 1.0 / scanRate;
            m_sampleScanTime = DateTime.Now.Ticks / (decimal)TimeSpan.TicksPerSecond - lvDateTimeSeconds;
            m_lastScanTime = m_sampleScanTime;
            Status = GalsarenDaq.Status.Idle;
        }

        /// <summary>
        /// Starts a continuous scan at the rate the controller has.
        /// </summary>
        internal void Start()
        {
            float rate = scanRate > 0 ? scanRate : MaxScanRate;
            Start(ref rate, 0);
        }

        /// <summary>
        /// Stops the software side of a scan: the derived controllers clear TaskRunning first and
        /// stop the device after this. The auto-status, pacer and scan-loop threads are let run
        /// out of their loops and aborted if they do not; no finite-scan end is reported any more.
        /// </summary>
        public virtual void Stop()
        {
            TaskRunning = false;
            lock (m_finiteScanLock)
            {
                m_finiteScanEnded = true;
            }
            StopThreads();
            started = false;
            taskDone = true;
        }

        private void StopThreads()
        {
            StopThread(m_autoStatusThread);
            StopThread(scanPacer);
            StopThread(scanLoop);
        }

        private void StopThread(Thread thread)
        {
            if (thread == null || thread == Thread.CurrentThread || !thread.IsAlive)
                return;
            int wait = Math.Min(THREAD_STOP_TIMEOUT, Math.Max(pacerThreadSleepTime, 0) + 1000);
            if (thread.Join(wait))
                return;
            try
            {
                thread.Abort();
                thread.Join(wait);
            }
            catch (Exception)
            {
                // A thread that has ended in between cannot be aborted.
            }
            // An aborted loop may have held the data lock, which is then abandoned.
            m_swPacedDataMutex = new Mutex();
        }

        /// <summary>
        /// Stops taking new data but keeps what was acquired readable.
        /// </summary>
        public virtual void SoftStop()
        {
            bool wasRunning = TaskRunning;
            TaskRunning = false;
            lock (m_finiteScanLock)
            {
                m_finiteScanEnded = true;
            }
            if (wasRunning && usingPacer)
                ErrorCode = ulSynchronizer.StopBackground(deviceID, functionType);
            StopThreads();
            taskDone = true;
            Status = ErrorCode == (int)DaqControllerErrorCodes.NoErrors ? GalsarenDaq.Status.Idle : GalsarenDaq.Status.Error;
        }

        /// <summary>
        /// Runs after the derived controller has polled the device. It keeps the time of the
        /// latest acquired scan and how full the acquisition buffer is, and ends a finite scan
        /// that has finished: a paced scan the device no longer runs, a buffered software scan
        /// whose loop has ended, a non-buffered one that has all its scans. At that end the task
        /// stops running, ReleaseResourcesForFiniteScan runs and finiteAcquisitionStoppedEvent is
        /// raised, once.
        /// </summary>
        public virtual void UpdateStatus()
        {
            int unread = unchecked(ScanCount - CurrentReadPosition);
            m_lastScanTime = m_sampleScanTime + (decimal)(unread * m_intervalTicks);

            int capacity = BufferCapacityInScans();
            if (capacity > 0)
                m_percentBufferFull = 100f * Math.Min(capacity, Math.Max(0, unread)) / capacity;

            if (!TaskRunning || !m_finiteScan || !initialized)
                return;

            bool ended;
            if (usingPacer)
                ended = Status == GalsarenDaq.Status.Idle;
            else if (m_softwarePacingMode == SoftwarePacingMode.Buffered && scanLoop != null)
                ended = !scanLoop.IsAlive;
            else
                ended = numberOfScans > 0 && ScanCount >= numberOfScans;
            if (!ended)
                return;

            lock (m_finiteScanLock)
            {
                if (m_finiteScanEnded)
                    return;
                TaskRunning = false;
                taskDone = true;
                started = false;
                if (Status == GalsarenDaq.Status.Running)
                    Status = GalsarenDaq.Status.Idle;
                m_finiteScanEnded = true;
                ReleaseResourcesForFiniteScan();
            }
            InvokeFiniteAcquisitionStopped();
        }

        internal GalsarenDaq.Status Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        internal bool TaskRunning
        {
            get { return m_taskRunning; }
            set { m_taskRunning = value; }
        }

        internal bool TaskDone
        {
            get { return taskDone; }
        }

        internal bool Started
        {
            get { return started; }
        }

        internal double ScanStartTime
        {
            get { return scanStartTime; }
        }

        /// <summary>
        /// Seconds since 1904-01-01 (the LabVIEW epoch) of the next scan to be read, or of the
        /// last single read.
        /// </summary>
        internal decimal SampleScanTime
        {
            get { return m_sampleScanTime; }
        }

        /// <summary>
        /// Whether a running scan has its status polled in the background. Turning it off lets the
        /// auto-status thread end.
        /// </summary>
        internal bool AutoStatus
        {
            get { return m_autoStatus; }
            set { m_autoStatus = value; }
        }

        /// <summary>
        /// Starts the thread that calls UpdateStatus while the scan runs and AutoStatus is on, so
        /// the counts move and a finite scan ends without a reader.
        /// </summary>
        protected void StartAutoStatus()
        {
            if (m_autoStatusThread != null && m_autoStatusThread.IsAlive)
                return;
            m_autoStatusThread = new Thread(AutoStatusThread);
            m_autoStatusThread.IsBackground = true;
            m_autoStatusThread.Start();
        }

        private void AutoStatusThread()
        {
            try
            {
                while (TaskRunning && m_autoStatus)
                {
                    UpdateStatus();
                    Thread.Sleep(AUTO_STATUS_INTERVAL);
                }
                autoStatusThreadAborted = false;
            }
            catch (ThreadAbortException)
            {
                autoStatusThreadAborted = true;
            }
        }

        /// <summary>
        /// Takes the task's named mutex so that one task at a time uses this function of the
        /// device. It is free, or already this object's: true. Another task holds it: 2007
        /// (hardware resources already in use) and false. No mutex: true.
        /// </summary>
        protected bool AcquireTaskMutex(TaskMutex m)
        {
            if (m == null)
                return true;
            lock (s_heldTaskMutexes)
            {
                TaskMutex holder;
                if (s_heldTaskMutexes.TryGetValue(m.Name, out holder) && !object.ReferenceEquals(holder, m))
                {
                    ErrorCode = (int)DaqConfigErrorCodes.HardwareResourceAlreadyInUse;
                    Status = GalsarenDaq.Status.Error;
                    return false;
                }
                s_heldTaskMutexes[m.Name] = m;
                m.Acquired = true;
                m.ThreadID = Thread.CurrentThread.ManagedThreadId;
                return true;
            }
        }

        /// <summary>
        /// Gives the mutex back if this object holds it; otherwise nothing happens.
        /// </summary>
        protected void ReleaseTaskMutex(TaskMutex m)
        {
            if (m == null)
                return;
            lock (s_heldTaskMutexes)
            {
                TaskMutex holder;
                if (s_heldTaskMutexes.TryGetValue(m.Name, out holder) && object.ReferenceEquals(holder, m))
                    s_heldTaskMutexes.Remove(m.Name);
                m.Acquired = false;
            }
        }

        protected void ReleaseTaskMutexesFromList(Dictionary<string, TaskMutex> list)
        {
            if (list == null)
                return;
            foreach (TaskMutex m in list.Values)
                ReleaseTaskMutex(m);
        }

        /// <summary>
        /// The first check of a start: a dead device keeps its error, a scan that already runs
        /// gives 2007, a device no longer listed gives 3000.
        /// </summary>
        protected bool OkToStart()
        {
            if (IsDeadDeviceErrorCode(ErrorCode))
            {
                Status = GalsarenDaq.Status.Error;
                return false;
            }
            if (TaskRunning)
            {
                ErrorCode = (int)DaqConfigErrorCodes.HardwareResourceAlreadyInUse;
                Status = GalsarenDaq.Status.Error;
                return false;
            }
            bool detected;
            try
            {
                detected = GalsarenDaq.DeviceDetected(deviceID, false);
            }
            catch (Exception)
            {
                detected = false;
            }
            if (!detected)
            {
                ErrorCode = (int)DaqControllerErrorCodes.DeviceNotDetected;
                Status = GalsarenDaq.Status.Error;
                return false;
            }
            return true;
        }

        #endregion Start, stop and status

        #region Data transfer

        /// <summary>
        /// Reads or writes one value of a channel with the driver's single-point calls, by the
        /// channel's type, and returns the value read or written. Digital inputs keep the
        /// channel's lines (inverted when Scale is not 1); a digital output line is set or cleared
        /// in its port.
        /// </summary>
        private double TransferSingleValue(GalsarenDaq.ChannelInfo channel, int slot, double value)
        {
            switch (channel.Type)
            {
                case GalsarenDaq.ResourceType.AiChannel:
                    long raw;
                    ErrorCode = ulSynchronizer.AIn(deviceID, channel.Channel, channel.Scale, out raw);
                    return ScaleSample(channel, raw);
                case GalsarenDaq.ResourceType.TiChannel:
                    float temperature;
                    ErrorCode = ulSynchronizer.Tin(deviceID, channel.Channel, channel.Scale, out temperature, m_tinOptions);
                    return temperature;
                case GalsarenDaq.ResourceType.DiChannel:
                case GalsarenDaq.ResourceType.DiPort:
                    int port = 0;
                    ErrorCode = ulSynchronizer.DIn32(deviceID, channel.Channel, ref port);
                    return DigitalValue(channel, port);
                case GalsarenDaq.ResourceType.CiChannel:
                    int count = 0;
                    ErrorCode = ulSynchronizer.CIn(deviceID, channel.Channel, ref count);
                    return (uint)count;
                case GalsarenDaq.ResourceType.AoChannel:
                    ushort code = dataFormat == DataFormat.Scaled ? GetRawDataValue(value, slot) : (ushort)value;
                    ErrorCode = ulSynchronizer.AoOut(deviceID, channel.Channel, channel.Scale, code);
                    return value;
                case GalsarenDaq.ResourceType.DoChannel:
                case GalsarenDaq.ResourceType.DoPort:
                    uint word = (uint)(long)value;
                    if (!IsPort(channel.Mask))
                    {
                        int current = 0;
                        ulSynchronizer.DIn32(deviceID, channel.Channel, ref current);
                        bool on = (word & (uint)channel.Mask) != 0 || word == 1;
                        word = ((uint)current & ~(uint)channel.Mask) | (on ? (uint)channel.Mask : 0u);
                    }
                    else
                    {
                        word &= (uint)channel.Mask;
                    }
                    ErrorCode = ulSynchronizer.DOut32(deviceID, channel.Channel, word);
                    return value;
                case GalsarenDaq.ResourceType.CoChannel:
                    double frequency = value;
                    double dutyCycle = channel.ExtendedCoInfo.PulseDutyCycle;
                    double delay = channel.ExtendedCoInfo.PulseInitialDelay;
                    ErrorCode = ulSynchronizer.PulseOutStart(deviceID, channel.Channel, ref frequency, ref dutyCycle,
                        (uint)Math.Max(0, channel.ExtendedCoInfo.PulseCount), ref delay, (int)channel.ExtendedCoInfo.PulseIdleState,
                        channel.ExtendedCoInfo.PulseOptions);
                    return frequency;
                default:
                    ErrorCode = (int)DaqControllerErrorCodes.InvalidChannelForOperation;
                    return value;
            }
        }

        /// <summary>
        /// A raw analog count as a value of the channel's range when the data is scaled.
        /// </summary>
        private double ScaleSample(GalsarenDaq.ChannelInfo channel, double raw)
        {
            if (dataFormat != DataFormat.Scaled || channel.UpperLimit <= channel.LowerLimit)
                return raw;
            double maxCount = Math.Max(1.0, (double)(uint)functionInfo.maxCount);
            double value = (channel.UpperLimit - channel.LowerLimit) * raw / maxCount + channel.LowerLimit;
            if (channel.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Current)
                value /= 1000.0;
            return value;
        }

        /// <summary>
        /// The channel's lines of a port value, inverted when Scale is not 1, as 0 or 1 for a line
        /// when UseBitValue is set.
        /// </summary>
        private double DigitalValue(GalsarenDaq.ChannelInfo channel, int port)
        {
            uint data = channel.Scale == 1 ? (uint)port : ~(uint)port;
            data &= (uint)channel.Mask;
            if (useBitValue && !IsPort(channel.Mask) && channel.Mask != 0)
                data >>= GetBitNumber(channel.Mask);
            return data;
        }

        /// <summary>
        /// One single-point pass over the channels, in list order: inputs are read into
        /// values[DataIndex], outputs write values[DataIndex]. Refused while a scan runs (2007) or
        /// when another task holds the function (2007). It stops early after timeOutValue
        /// milliseconds (0 or less: no limit).
        /// </summary>
        private void SingleIOPass(double[] values, double timeOutValue, out bool timedOut)
        {
            timedOut = false;
            if (!CheckChannelList())
                return;
            if (TaskRunning)
            {
                ErrorCode = (int)DaqConfigErrorCodes.HardwareResourceAlreadyInUse;
                Status = GalsarenDaq.Status.Error;
                return;
            }
            if (!AcquireTaskMutex(taskMutex))
                return;

            ErrorCode = (int)DaqControllerErrorCodes.NoErrors;
            m_SingleIoStopWatch.Reset();
            m_SingleIoStopWatch.Start();
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                GalsarenDaq.ChannelInfo channel = channelInfoList[i];
                int index = channel.DataIndex >= 0 && channel.DataIndex < values.Length ? channel.DataIndex : i;
                if (index >= values.Length)
                    break;
                values[index] = TransferSingleValue(channel, i, values[index]);
                m_sampleScanTime = DateTime.Now.Ticks / (decimal)TimeSpan.TicksPerSecond - lvDateTimeSeconds;
                if (ErrorCode != (int)DaqControllerErrorCodes.NoErrors)
                    break;
                if (timeOutValue > 0 && m_SingleIoStopWatch.ElapsedMilliseconds > timeOutValue)
                {
                    timedOut = true;
                    break;
                }
            }
            m_SingleIoStopWatch.Stop();

            if (ErrorCode != (int)DaqControllerErrorCodes.NoErrors)
            {
                ScanCount = 0;
                Status = GalsarenDaq.Status.Error;
            }
            else
            {
                ScanCount = 1;
                Status = GalsarenDaq.Status.Idle;
            }
            ReleaseTaskMutex(taskMutex);
        }

        public virtual void SingleIO(double[] scanData, double timeOutValue, out bool timedOut)
        {
            SingleIOPass(scanData, timeOutValue, out timedOut);
        }

        public virtual void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
        {
            double[] values = Array.ConvertAll(scanData, v => (double)v);
            SingleIOPass(values, timeOutValue, out timedOut);
            for (int i = 0; i < scanData.Length; i++)
                scanData[i] = (float)values[i];
        }

        public virtual void SingleIO(uint[] scanData, double timeOutValue, out bool timedOut)
        {
            double[] values = Array.ConvertAll(scanData, v => (double)v);
            SingleIOPass(values, timeOutValue, out timedOut);
            for (int i = 0; i < scanData.Length; i++)
                scanData[i] = (uint)(long)values[i];
        }

        /// <summary>
        /// One single-point pass with the first column of each channel's row ([DataIndex, 0]).
        /// </summary>
        public virtual void SingleIO(float[,] scanData)
        {
            bool timedOut;
            double[] values = new double[scanData.GetLength(0)];
            for (int i = 0; i < values.Length; i++)
                values[i] = scanData.GetLength(1) > 0 ? scanData[i, 0] : 0;
            SingleIOPass(values, 0, out timedOut);
            for (int i = 0; i < values.Length && scanData.GetLength(1) > 0; i++)
                scanData[i, 0] = (float)values[i];
        }

        // The forms with firstSampleTime return the time of the sample read: a single read sets
        // it as it reads, a block read starts at the time kept for the next unread scan.

        internal void SingleIO(float[] scanData, double timeOutValue, out bool timedOut, ref decimal firstSampleTime)
        {
            SingleIO(scanData, timeOutValue, out timedOut);
            firstSampleTime = m_sampleScanTime;
        }

        internal void SingleIO(double[] scanData, double timeOutValue, out bool timedOut, ref decimal firstSampleTime)
        {
            SingleIO(scanData, timeOutValue, out timedOut);
            firstSampleTime = m_sampleScanTime;
        }

        internal void SingleIO(uint[] scanData, double timeOutValue, out bool timedOut, ref decimal firstSampleTime)
        {
            SingleIO(scanData, timeOutValue, out timedOut);
            firstSampleTime = m_sampleScanTime;
        }

        /// <summary>
        /// Marks the task busy for a series of single-point writes.
        /// </summary>
        public virtual void PrepareSingleIO()
        {
            taskDone = false;
            ScanCount = 0;
            Status = GalsarenDaq.Status.Running;
        }

        public virtual void EndSingleIO()
        {
            taskDone = true;
            Status = ErrorCode == (int)DaqControllerErrorCodes.NoErrors ? GalsarenDaq.Status.Idle : GalsarenDaq.Status.Error;
        }

        /// <summary>
        /// Reads the next scans of the acquisition as values [list index, scan]: from the driver
        /// buffer for a paced scan, from the software ring for a buffered software scan, the
        /// latest values for a non-buffered one. The read position and the sample time move on,
        /// and bufferOverrun tells whether the data was overrun.
        /// </summary>
        private double[,] ReadScans(int numberOfScans, ref bool bufferOverrun)
        {
            int channels = channelInfoList.Count;
            double[,] values = new double[channels, Math.Max(0, numberOfScans)];
            bufferOverrun = false;
            if (channels == 0 || numberOfScans <= 0)
                return values;

            if (usingPacer)
                ReadDriverScans(values, numberOfScans);
            else
            {
                m_swPacedDataMutex.WaitOne();
                try
                {
                    for (int scan = 0; scan < numberOfScans; scan++)
                    {
                        for (int i = 0; i < channels; i++)
                        {
                            if (m_softwarePacingMode == SoftwarePacingMode.Buffered && swPacedBuffer != null && swPacedBuffer.Length > 0)
                            {
                                if (swPacedReadIndex >= swPacedBuffer.Length)
                                    swPacedReadIndex = 0;
                                values[i, scan] = swPacedBuffer[swPacedReadIndex++];
                            }
                            else if (dataBufferInXfer != null && i < dataBufferInXfer.Length)
                                values[i, scan] = dataBufferInXfer[i];
                        }
                    }
                    if (swPacedBuffer != null && swPacedReadIndex >= swPacedBuffer.Length)
                        swPacedReadIndex = 0;
                }
                finally
                {
                    m_swPacedDataMutex.ReleaseMutex();
                }
            }

            CurrentReadPosition = unchecked(CurrentReadPosition + numberOfScans);
            m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);
            bufferOverrun = CheckOverrun();
            return values;
        }

        /// <summary>
        /// The driver buffer holds ULBufferChannelCount samples a scan, of 64-bit scaled values,
        /// 32-bit or 16-bit counts as the function's buffer size says. A channel takes the sample
        /// of its slot, or of its port when a scan holds one sample per port.
        /// </summary>
        private void ReadDriverScans(double[,] values, int numberOfScans)
        {
            int samplesPerScan = Math.Max(1, ULBufferChannelCount);
            int channels = channelInfoList.Count;
            int count = numberOfScans * samplesPerScan;
            double[] samples;
            if (functionInfo.winBufAllocSize == 64)
            {
                samples = new double[count];
                CopyFromULBuffer(samples, sizeof(double), count);
            }
            else if (functionInfo.winBufAllocSize == 32)
            {
                uint[] raw = new uint[count];
                CopyFromULBuffer(raw, sizeof(uint), count);
                samples = Array.ConvertAll(raw, v => (double)v);
            }
            else
            {
                ushort[] raw = new ushort[count];
                CopyFromULBuffer(raw, sizeof(ushort), count);
                samples = Array.ConvertAll(raw, v => (double)v);
            }

            for (int i = 0; i < channels; i++)
            {
                GalsarenDaq.ChannelInfo channel = channelInfoList[i];
                int sampleSlot = i;
                if (samplesPerScan != channels && IsDigitalType(channel.Type))
                    sampleSlot = Math.Max(0, channelCodeList.IndexOf(channel.Channel));
                else if (channelIndexes != null)
                {
                    int mapped = Array.IndexOf(channelIndexes, i);
                    if (mapped >= 0)
                        sampleSlot = mapped;
                }
                if (sampleSlot >= samplesPerScan)
                    continue;

                for (int scan = 0; scan < numberOfScans; scan++)
                {
                    double raw = samples[scan * samplesPerScan + sampleSlot];
                    if (IsDigitalType(channel.Type))
                        values[i, scan] = DigitalValue(channel, (int)(long)raw);
                    else if (channel.Type == GalsarenDaq.ResourceType.AiChannel && functionInfo.winBufAllocSize != 64)
                        values[i, scan] = ScaleSample(channel, raw);
                    else
                        values[i, scan] = raw;
                }
            }
        }

        /// <summary>
        /// Spreads values [list index, scan] over the rows of the caller's arrays by channel type,
        /// in list order within each type; a null array takes nothing.
        /// </summary>
        private void SplitByType(double[,] values, int numberOfScans, double[,] aiData, double[,] diData, double[,] ciData, double[,] tiData)
        {
            int ai = 0, di = 0, ci = 0, ti = 0;
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                double[,] target = null;
                int row = 0;
                switch (channelInfoList[i].Type)
                {
                    case GalsarenDaq.ResourceType.AiChannel: target = aiData; row = ai++; break;
                    case GalsarenDaq.ResourceType.DiChannel:
                    case GalsarenDaq.ResourceType.DiPort: target = diData; row = di++; break;
                    case GalsarenDaq.ResourceType.CiChannel: target = ciData; row = ci++; break;
                    case GalsarenDaq.ResourceType.TiChannel: target = tiData; row = ti++; break;
                }
                if (target == null || row >= target.GetLength(0))
                    continue;
                for (int scan = 0; scan < numberOfScans && scan < target.GetLength(1); scan++)
                    target[row, scan] = values[i, scan];
            }
        }

        private static double[,] ToBlock(double[] data)
        {
            if (data == null)
                return null;
            double[,] block = new double[data.Length, 1];
            return block;
        }

        private static void FromBlock(double[,] block, double[] data)
        {
            if (data == null)
                return;
            for (int i = 0; i < data.Length && i < block.GetLength(0); i++)
                data[i] = block[i, 0];
        }

        private int RowOf(int listIndex, int rows)
        {
            int dataIndex = channelInfoList[listIndex].DataIndex;
            return dataIndex >= 0 && dataIndex < rows ? dataIndex : listIndex;
        }

        public virtual void GetNextScanBlock(double[,] aiData, double[,] diData, double[,] ciData, double[,] tiData, int numberOfScans, ref bool bufferOverrun)
        {
            double[,] values = ReadScans(numberOfScans, ref bufferOverrun);
            SplitByType(values, numberOfScans, aiData, diData, ciData, tiData);
        }

        public virtual void GetNextScanBlock(double[,] aiData, double[,] diData, double[,] ciData, int numberOfScans, ref bool bufferOverrun)
        {
            double[,] values = ReadScans(numberOfScans, ref bufferOverrun);
            SplitByType(values, numberOfScans, aiData, diData, ciData, null);
        }

        public virtual void GetNextScanBlock(double[,] scanData, int numberOfScans, ref bool bufferOverrun)
        {
            double[,] values = ReadScans(numberOfScans, ref bufferOverrun);
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                int row = RowOf(i, scanData.GetLength(0));
                if (row >= scanData.GetLength(0))
                    continue;
                for (int scan = 0; scan < numberOfScans && scan < scanData.GetLength(1); scan++)
                    scanData[row, scan] = values[i, scan];
            }
        }

        public virtual void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
        {
            double[,] values = ReadScans(numberOfScans, ref bufferOverrun);
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                int row = RowOf(i, scanData.GetLength(0));
                if (row >= scanData.GetLength(0))
                    continue;
                for (int scan = 0; scan < numberOfScans && scan < scanData.GetLength(1); scan++)
                    scanData[row, scan] = (float)values[i, scan];
            }
        }

        public virtual void GetNextScanBlock(uint[,] scanData, int numberOfScans, ref bool bufferOverrun)
        {
            double[,] values = ReadScans(numberOfScans, ref bufferOverrun);
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                int row = RowOf(i, scanData.GetLength(0));
                if (row >= scanData.GetLength(0))
                    continue;
                for (int scan = 0; scan < numberOfScans && scan < scanData.GetLength(1); scan++)
                    scanData[row, scan] = (uint)(long)values[i, scan];
            }
        }

        internal void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun, ref decimal firstSampleTime)
        {
            firstSampleTime = m_sampleScanTime;
            GetNextScanBlock(scanData, numberOfScans, ref bufferOverrun);
        }

        internal void GetNextScanBlock(double[,] scanData, int numberOfScans, ref bool bufferOverrun, ref decimal firstSampleTime)
        {
            firstSampleTime = m_sampleScanTime;
            GetNextScanBlock(scanData, numberOfScans, ref bufferOverrun);
        }

        internal void GetNextScanBlock(uint[,] scanData, int numberOfScans, ref bool bufferOverrun, ref decimal firstSampleTime)
        {
            firstSampleTime = m_sampleScanTime;
            GetNextScanBlock(scanData, numberOfScans, ref bufferOverrun);
        }

        internal void GetNextScanBlock(double[,] aiData, double[,] diData, double[,] ciData, int numberOfScans, ref bool bufferOverrun, ref decimal firstSampleTime)
        {
            firstSampleTime = m_sampleScanTime;
            GetNextScanBlock(aiData, diData, ciData, numberOfScans, ref bufferOverrun);
        }

        public virtual void GetNextScanData(double[] aiData, double[] diData, double[] ciData, double[] tiData, ref bool bufferOverrun)
        {
            double[,] ai = ToBlock(aiData), di = ToBlock(diData), ci = ToBlock(ciData), ti = ToBlock(tiData);
            GetNextScanBlock(ai, di, ci, ti, 1, ref bufferOverrun);
            FromBlock(ai, aiData);
            FromBlock(di, diData);
            FromBlock(ci, ciData);
            FromBlock(ti, tiData);
        }

        public virtual void GetNextScanData(double[] aiData, double[] diData, double[] ciData, ref bool bufferOverrun)
        {
            double[,] ai = ToBlock(aiData), di = ToBlock(diData), ci = ToBlock(ciData);
            GetNextScanBlock(ai, di, ci, 1, ref bufferOverrun);
            FromBlock(ai, aiData);
            FromBlock(di, diData);
            FromBlock(ci, ciData);
        }

        public virtual void GetNextScanData(double[] scanData, ref bool bufferOverrun)
        {
            double[,] block = new double[scanData.Length, 1];
            GetNextScanBlock(block, 1, ref bufferOverrun);
            FromBlock(block, scanData);
        }

        public virtual void GetNextScanData(float[] scanData, ref bool bufferOverrun)
        {
            float[,] block = new float[scanData.Length, 1];
            GetNextScanBlock(block, 1, ref bufferOverrun);
            for (int i = 0; i < scanData.Length; i++)
                scanData[i] = block[i, 0];
        }

        public virtual void GetNextScanData(uint[] scanData, ref bool bufferOverrun)
        {
            uint[,] block = new uint[scanData.Length, 1];
            GetNextScanBlock(block, 1, ref bufferOverrun);
            for (int i = 0; i < scanData.Length; i++)
                scanData[i] = block[i, 0];
        }

        internal void GetNextScanData(uint[] scanData, ref bool bufferOverrun, ref decimal firstSampleTime)
        {
            firstSampleTime = m_sampleScanTime;
            GetNextScanData(scanData, ref bufferOverrun);
        }

        /// <summary>
        /// Writes a block [row, scan] for output, one row per sample of a scan in the driver
        /// buffer: into the buffer before the start, or as the device frees room while it runs.
        /// Only output controllers write (3137); the rows must match the scan (3126).
        /// </summary>
        private void WriteOutputBlock(Array scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            timedOut = false;
            underRun = false;
            numberOfSamplesWritten = 0;
            if (!IsOutputFunction())
            {
                ErrorCode = (int)DaqControllerErrorCodes.FunctionNotSupported;
                Status = GalsarenDaq.Status.Error;
                return;
            }
            if (!CheckChannelList())
                return;
            if (scanData == null || scanData.Length == 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.OutputBufferIsNullOrEmpty;
                return;
            }
            if (scanData.GetLength(0) != ULBufferChannelCount)
            {
                ErrorCode = (int)DaqControllerErrorCodes.ChannelCountArrayDimensionMismatch;
                return;
            }

            UpdateStatus();
            bool idle = !TaskRunning && CheckTransferEmpty();
            if (scanData is double[,])
                numberOfSamplesWritten = idle ? WriteToBufferWhileIdle((double[,])scanData)
                                              : WriteToBufferWhileRunning((double[,])scanData, timeOutValue, out timedOut);
            else if (scanData is float[,])
                numberOfSamplesWritten = idle ? WriteToBufferWhileIdle((float[,])scanData)
                                              : WriteToBufferWhileRunning((float[,])scanData, timeOutValue, out timedOut);
            else
                numberOfSamplesWritten = idle ? WriteToBufferWhileIdle((uint[,])scanData)
                                              : WriteToBufferWhileRunning((uint[,])scanData, timeOutValue, out timedOut);

            underRun = ErrorCode == (int)ULSpecialCaseErrorCodes.DataUnderrun;
            m_anyUnderRun |= underRun;
        }

        public virtual void SetNextScanData(double[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            WriteOutputBlock(scanData, timeOutValue, out timedOut, out underRun, out numberOfSamplesWritten);
        }

        public virtual void SetNextScanData(float[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            WriteOutputBlock(scanData, timeOutValue, out timedOut, out underRun, out numberOfSamplesWritten);
        }

        public virtual void SetNextScanData(uint[,] scanData, double timeOutValue, out bool timedOut, out bool underRun, out long numberOfSamplesWritten)
        {
            WriteOutputBlock(scanData, timeOutValue, out timedOut, out underRun, out numberOfSamplesWritten);
        }

        /// <summary>
        /// Takes the data to output, one row per channel by DataIndex, into dataBufferOutXfer in
        /// list order, with a new rate when scanRate is above 0, and writes it when this is an
        /// output controller.
        /// </summary>
        public virtual void SetNextScanData(float[,] scanData, float scanRate)
        {
            if (!CheckChannelList())
                return;
            if (scanData.GetLength(0) < channelInfoList.Count)
            {
                ErrorCode = (int)DaqControllerErrorCodes.ChannelCountArrayDimensionMismatch;
                return;
            }

            int columns = scanData.GetLength(1);
            dataBufferOutXfer = new float[channelInfoList.Count, columns];
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                int row = RowOf(i, scanData.GetLength(0));
                for (int j = 0; j < columns; j++)
                    dataBufferOutXfer[i, j] = scanData[row, j];
            }

            if (scanRate > 0)
                UpdateScanRateDependencies(scanRate);

            if (IsOutputFunction() && ULBufferChannelCount == channelInfoList.Count)
            {
                bool timedOut, underRun;
                long written;
                SetNextScanData(dataBufferOutXfer, 0, out timedOut, out underRun, out written);
            }
        }

        /// <summary>
        /// The composite output write. The analog rows (one per analog channel) and the digital
        /// rows (one per digital channel, in list order) become one block in the order of the
        /// composite scan: the analog channels, then one port value per port the scan holds, made
        /// of the port's channels (a line is on when its bit, or the value 1, is set). The block is
        /// written like SetNextScanData's. underRun tells whether this write underran, and
        /// anyUnderRuns whether any write since the start did.
        /// </summary>
        internal void SetNextScanData(double[,] aoData, double[,] doData, double timeOutValue, out bool underRun, out bool anyUnderRuns, out long numberOfSamplesWritten)
        {
            underRun = false;
            anyUnderRuns = m_anyUnderRun;
            numberOfSamplesWritten = 0;
            if (!CheckChannelList())
                return;

            List<GalsarenDaq.ChannelInfo> analog = new List<GalsarenDaq.ChannelInfo>();
            List<GalsarenDaq.ChannelInfo> digital = new List<GalsarenDaq.ChannelInfo>();
            List<int> ports = new List<int>();
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Type == GalsarenDaq.ResourceType.AoChannel)
                    analog.Add(listed);
                else if (listed.Type == GalsarenDaq.ResourceType.DoChannel || listed.Type == GalsarenDaq.ResourceType.DoPort)
                {
                    digital.Add(listed);
                    if (!ports.Contains(listed.Channel))
                        ports.Add(listed.Channel);
                }
            }

            int aoScans = (aoData != null && aoData.GetLength(0) > 0) ? aoData.GetLength(1) : 0;
            int doScans = (doData != null && doData.GetLength(0) > 0) ? doData.GetLength(1) : 0;
            if ((aoData != null && aoData.GetLength(0) != analog.Count && analog.Count > 0)
                || (doData != null && doData.GetLength(0) != digital.Count && digital.Count > 0))
            {
                ErrorCode = (int)DaqControllerErrorCodes.ChannelCountArrayDimensionMismatch;
                return;
            }
            if (analog.Count > 0 && digital.Count > 0 && aoScans != doScans)
            {
                ErrorCode = (int)DaqControllerErrorCodes.AnalogAndDigitalSamplesNotEqual;
                return;
            }

            int scans = Math.Max(analog.Count > 0 ? aoScans : 0, digital.Count > 0 ? doScans : 0);
            int rows = ULBufferChannelCount;
            int portRows = Math.Max(0, Math.Min(ports.Count, rows - analog.Count));
            float[,] block = new float[analog.Count + portRows, scans];

            for (int a = 0; a < analog.Count; a++)
                for (int scan = 0; scan < scans; scan++)
                    block[a, scan] = (float)aoData[a, scan];

            for (int p = 0; p < portRows; p++)
            {
                for (int scan = 0; scan < scans; scan++)
                {
                    uint word = 0;
                    for (int d = 0; d < digital.Count; d++)
                    {
                        if (digital[d].Channel != ports[p])
                            continue;
                        uint value = (uint)(long)doData[d, scan];
                        uint mask = (uint)digital[d].Mask;
                        if (IsPort(digital[d].Mask))
                            word |= value & mask;
                        else if ((value & mask) != 0 || value == 1)
                            word |= mask;
                    }
                    block[analog.Count + p, scan] = word;
                }
            }

            bool timedOut;
            WriteOutputBlock(block, timeOutValue, out timedOut, out underRun, out numberOfSamplesWritten);
            anyUnderRuns = m_anyUnderRun;
        }

        /// <summary>
        /// Outputs the data taken by SetNextScanData(float[,], float): each channel's first value
        /// goes out with a single-point write. With nothing taken: 3101.
        /// </summary>
        public virtual void ProcessScanData()
        {
            if (!CheckChannelList())
                return;
            if (dataBufferOutXfer == null || dataBufferOutXfer.GetLength(1) == 0)
            {
                ErrorCode = (int)DaqControllerErrorCodes.OutputBufferIsNullOrEmpty;
                Status = GalsarenDaq.Status.Error;
                return;
            }
            ErrorCode = (int)DaqControllerErrorCodes.NoErrors;
            for (int i = 0; i < channelInfoList.Count && i < dataBufferOutXfer.GetLength(0); i++)
            {
                TransferSingleValue(channelInfoList[i], i, dataBufferOutXfer[i, 0]);
                if (ErrorCode != (int)DaqControllerErrorCodes.NoErrors)
                {
                    Status = GalsarenDaq.Status.Error;
                    return;
                }
            }
            ScanCount = 1;
        }

        #endregion Data transfer

        #region Triggering

        internal GalsarenDaq.FunctionInfo TriggerInfo
        {
            get { return triggerInfo; }
        }

        internal TriggerMode TriggerMode
        {
            get { return m_triggerMode; }
            set { m_triggerMode = value; }
        }

        internal BasicTrigger BasicTrigger
        {
            get { return m_basicTrigger; }
        }

        internal GatedTrigger GatedTrigger
        {
            get { return m_gatedTrigger; }
        }

        internal CompositeTrigger CompositeTrigger
        {
            get { return m_compositeTrigger; }
        }

        /// <summary>
        /// The channel whose range the last analog trigger value was checked against.
        /// </summary>
        internal GalsarenDaq.ChannelInfo TriggerChannel
        {
            get { return m_triggerChannel; }
        }

        internal double RequestedTriggerLevel
        {
            get { return m_requestedTriggerLevel; }
        }

        internal double LowerTriggerLimit
        {
            get { return m_lowerTriggerLimit; }
        }

        internal double UpperTriggerLimit
        {
            get { return m_upperTriggerLimit; }
        }

        /// <summary>
        /// True when the analog trigger comes from the device's trigger input rather than a channel
        /// of the scan: the device has an analog trigger range, and its trigger source (board item
        /// 209) is neither the first channel of the scan nor a channel in the list.
        /// </summary>
        protected bool IsExternalTrigger()
        {
            GalsarenDaq.ResourceInfo range;
            if (!FindTriggerRange(out range))
                return false;
            int source = -1;
            if (CbwApi.Instance.GetConfig((int)InfoType.BoardInfo, deviceID, 0, TRIGGER_SOURCE_ITEM, ref source) != 0)
                return true;
            if (source == FIRST_CHANNEL_IN_SCAN)
                return false;
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Channel == source && listed.Type == GalsarenDaq.ResourceType.AiChannel)
                    return false;
            }
            return true;
        }

        private bool FindTriggerRange(out GalsarenDaq.ResourceInfo range)
        {
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && resource.type == GalsarenDaq.ResourceType.TrigRange
                    && resource.mask == (int)BoardInfo.DiscriminatorMask.Analog)
                {
                    range = resource;
                    return true;
                }
            }
            range = new GalsarenDaq.ResourceInfo();
            return false;
        }

        /// <summary>
        /// Programs the basic or gated digital trigger with the driver and returns its result: the
        /// edge or level of the basic trigger, the level of the gated one. No trigger sends nothing;
        /// other types give 3015. The controllers with analog or pattern triggers program them in
        /// their own version.
        /// </summary>
        public virtual int SetTrigger()
        {
            int type;
            if (m_triggerMode == TriggerMode.Basic)
            {
                switch (m_basicTrigger.Type)
                {
                    case BasicTriggerType.None:
                        return (int)DaqControllerErrorCodes.NoErrors;
                    case BasicTriggerType.DigitalEdge:
                        type = m_basicTrigger.Edge == TriggerEdge.Rising ? ErrorInfo.Action.TrigRising : ErrorInfo.Action.TrigFalling;
                        break;
                    case BasicTriggerType.DigitalLevel:
                        type = m_basicTrigger.DigitalLevel == DigitalLevel.High ? ErrorInfo.Action.TrigHigh : ErrorInfo.Action.TrigLow;
                        break;
                    default:
                        return (int)DaqControllerErrorCodes.InvalidTriggerType;
                }
            }
            else if (m_triggerMode == TriggerMode.Gated)
            {
                switch (m_gatedTrigger.Type)
                {
                    case GatedTriggerType.None:
                        return (int)DaqControllerErrorCodes.NoErrors;
                    case GatedTriggerType.DigitalLevel:
                        type = m_gatedTrigger.DigitalLevel == GatedDigitalTriggerSense.GateHigh ? ErrorInfo.Action.GateHigh : ErrorInfo.Action.GateLow;
                        break;
                    default:
                        return (int)DaqControllerErrorCodes.InvalidTriggerType;
                }
            }
            else
            {
                return (int)DaqControllerErrorCodes.CompositeTriggerNotSupportedByController;
            }
            return ulSynchronizer.SetTrigger(deviceID, type, 0, 0);
        }

        /// <summary>
        /// The channel an analog trigger watches, with its range: the first channel of the scan.
        /// -1 when there is none.
        /// </summary>
        protected virtual int GetTriggerChannel(out float lowerLimit, out float upperLimit)
        {
            lowerLimit = 0;
            upperLimit = 0;
            if (channelInfoList.Count == 0)
                return -1;
            lowerLimit = channelInfoList[0].LowerLimit;
            upperLimit = channelInfoList[0].UpperLimit;
            return channelInfoList[0].Channel;
        }

        /// <summary>
        /// Resolves the basic trigger's channel name: a channel of the task, or a channel or port
        /// of the device. An unknown name gives 3044. No name needs no channel.
        /// </summary>
        public virtual bool ValidateBasicTriggerChannel(string triggerChannel, out int channelNumber)
        {
            return ResolveTriggerChannel(triggerChannel, out channelNumber, false);
        }

        private bool ResolveTriggerChannel(string name, out int channelNumber, bool taskChannelsOnly)
        {
            channelNumber = -1;
            if (string.IsNullOrEmpty(name))
                return true;
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (string.Equals(listed.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    channelNumber = listed.Channel;
                    return true;
                }
            }
            foreach (GalsarenDaq.ResourceInfo resource in resourceInfos)
            {
                if (resource.deviceID == deviceID && string.Equals(resource.name, name, StringComparison.OrdinalIgnoreCase)
                    && resource.type != GalsarenDaq.ResourceType.Device)
                {
                    channelNumber = resource.code;
                    if (!taskChannelsOnly)
                        return true;
                    ErrorCode = (int)DaqControllerErrorCodes.TriggerChannelNotInChannelList;
                    return false;
                }
            }
            ErrorCode = (int)DaqControllerErrorCodes.InvalidValueForTriggerChannel;
            return false;
        }

        /// <summary>
        /// A composite start trigger watches a channel of the task of its kind: an analog input for
        /// the analog types, a digital input for a pattern, a counter for a count. An external TTL
        /// trigger needs none. Otherwise 3045.
        /// </summary>
        public virtual bool IsStartTriggerChannelInChannelInfoList(CompositeStartTriggerType channelType, int triggerChannel)
        {
            switch (channelType)
            {
                case CompositeStartTriggerType.None:
                case CompositeStartTriggerType.ExtTTL:
                    return true;
                case CompositeStartTriggerType.AnalogHW:
                case CompositeStartTriggerType.AnalogSW:
                    return HasTaskChannel(triggerChannel, GalsarenDaq.ResourceType.AiChannel, GalsarenDaq.ResourceType.AiChannel);
                case CompositeStartTriggerType.DigitalPattern:
                    return HasTaskChannel(triggerChannel, GalsarenDaq.ResourceType.DiChannel, GalsarenDaq.ResourceType.DiPort);
                default:
                    return HasTaskChannel(triggerChannel, GalsarenDaq.ResourceType.CiChannel, GalsarenDaq.ResourceType.CiChannel);
            }
        }

        public virtual bool IsStopTriggerChannelInChannelInfoList(CompositeStopTriggerType channelType, int triggerChannel)
        {
            switch (channelType)
            {
                case CompositeStopTriggerType.None:
                    return true;
                case CompositeStopTriggerType.AnalogSW:
                    return HasTaskChannel(triggerChannel, GalsarenDaq.ResourceType.AiChannel, GalsarenDaq.ResourceType.AiChannel);
                case CompositeStopTriggerType.DigitalPattern:
                    return HasTaskChannel(triggerChannel, GalsarenDaq.ResourceType.DiChannel, GalsarenDaq.ResourceType.DiPort);
                default:
                    return HasTaskChannel(triggerChannel, GalsarenDaq.ResourceType.CiChannel, GalsarenDaq.ResourceType.CiChannel);
            }
        }

        private bool HasTaskChannel(int channel, GalsarenDaq.ResourceType type, GalsarenDaq.ResourceType otherType)
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Channel == channel && (listed.Type == type || listed.Type == otherType))
                    return true;
            }
            ErrorCode = (int)DaqControllerErrorCodes.TriggerChannelNotInChannelList;
            return false;
        }

        /// <summary>
        /// Whether this controller can run a trigger of the mode: composite triggers belong to the
        /// composite controllers and the devices that have them, gated triggers to analog input
        /// and output, basic triggers to all but the composite controllers.
        /// </summary>
        private bool ControllerHasTriggerMode(TriggerMode mode)
        {
            bool composite = functionType == GalsarenDaq.FunctionType.Compi || functionType == GalsarenDaq.FunctionType.Compo;
            switch (mode)
            {
                case TriggerMode.Composite:
                    return composite || IOtechDesigned;
                case TriggerMode.Gated:
                    return functionType == GalsarenDaq.FunctionType.Ai || functionType == GalsarenDaq.FunctionType.Ao;
                default:
                    return !composite;
            }
        }

        /// <summary>
        /// A basic trigger type other than none must suit the controller (3092) and, when the
        /// device describes its triggers, be one the device has (3095 for none at all, 3015 for
        /// another type).
        /// </summary>
        internal bool ValidateTriggerType(BasicTriggerType value)
        {
            if (!Enum.IsDefined(typeof(BasicTriggerType), value))
                return Fail(DaqControllerErrorCodes.InvalidValueForTriggerType);
            if (value == BasicTriggerType.None)
                return true;
            if (!ControllerHasTriggerMode(TriggerMode.Basic))
                return Fail(DaqControllerErrorCodes.BasicTriggerNotSupportedByController);
            if (!triggerInfo.triggerSupport)
                return true;

            bool[] support = { triggerInfo.basicAnalogEdgeTriggerSupport, triggerInfo.basicDigitalLevelTriggerSupport,
                               triggerInfo.basicDigitalEdgeTriggerSupport, triggerInfo.basicDigitalPatternTriggerSupport,
                               triggerInfo.basicAnalogSlopeTriggerSupport };
            if (Array.IndexOf(support, true) < 0)
                return Fail(DaqControllerErrorCodes.BasicTriggerNotSupportedByDevice);
            return support[(int)value - 1] || Fail(DaqControllerErrorCodes.InvalidTriggerType);
        }

        internal bool ValidateTriggerType(GatedTriggerType value)
        {
            if (!Enum.IsDefined(typeof(GatedTriggerType), value))
                return Fail(DaqControllerErrorCodes.InvalidValueForTriggerType);
            if (value == GatedTriggerType.None)
                return true;
            if (!ControllerHasTriggerMode(TriggerMode.Gated))
                return Fail(DaqControllerErrorCodes.GatedTriggerNotSupportedByController);
            if (!triggerInfo.triggerSupport)
                return true;

            bool[] support = { triggerInfo.gatedAnalogLevelTriggerSupport, triggerInfo.gatedDigitalLevelTriggerSupport,
                               triggerInfo.gatedAnalogHysteresisTriggerSupport, triggerInfo.gatedAnalogWindowTriggerSupport };
            if (Array.IndexOf(support, true) < 0)
                return Fail(DaqControllerErrorCodes.GatedTriggerNotSupportedByDevice);
            return support[(int)value - 1] || Fail(DaqControllerErrorCodes.InvalidTriggerType);
        }

        internal bool ValidateTriggerType(CompositeStartTriggerType value)
        {
            if (!Enum.IsDefined(typeof(CompositeStartTriggerType), value))
                return Fail(DaqControllerErrorCodes.InvalidValueForTriggerType);
            return value == CompositeStartTriggerType.None || CompositeTriggerAvailable();
        }

        internal bool ValidateTriggerType(CompositeStopTriggerType value)
        {
            if (!Enum.IsDefined(typeof(CompositeStopTriggerType), value))
                return Fail(DaqControllerErrorCodes.InvalidValueForTriggerType);
            return value == CompositeStopTriggerType.None || CompositeTriggerAvailable();
        }

        private bool CompositeTriggerAvailable()
        {
            if (!ControllerHasTriggerMode(TriggerMode.Composite))
                return Fail(DaqControllerErrorCodes.CompositeTriggerNotSupportedByController);
            return triggerInfo.compositeTriggerSupport || functionInfo.compositeTriggerSupport
                || Fail(DaqControllerErrorCodes.CompositeTriggerNotSupportedByDevice);
        }

        internal bool ValidateTriggerEdge(TriggerEdge value)
        {
            return ValidateDefined(typeof(TriggerEdge), value, DaqControllerErrorCodes.InvalidValueForTriggerEdge);
        }

        internal bool ValidateTriggerSlope(TriggerSlope value)
        {
            return ValidateDefined(typeof(TriggerSlope), value, DaqControllerErrorCodes.InvalidValueForTriggerSlope);
        }

        internal bool ValidateTriggerDigitalLevel(DigitalLevel value)
        {
            return ValidateDefined(typeof(DigitalLevel), value, DaqControllerErrorCodes.InvalidValueForTriggerDigitalLevel);
        }

        /// <summary>
        /// The range an analog trigger value is checked against: the device's trigger input range
        /// for an external trigger, else the range of the trigger channel (GetTriggerChannel), else
        /// the first channel of the scan. TriggerChannel is set to that channel. Without any range:
        /// 3021.
        /// </summary>
        private bool GetTriggerLimits(out double lower, out double upper, out bool external)
        {
            lower = upper = 0;
            external = IsExternalTrigger();
            if (external)
            {
                GalsarenDaq.ResourceInfo range;
                FindTriggerRange(out range);
                lower = range.lowerLimit;
                upper = range.upperLimit;
                m_triggerChannel = new GalsarenDaq.ChannelInfo();
                m_triggerChannel.Name = range.name ?? string.Empty;
                m_triggerChannel.LowerLimit = range.lowerLimit;
                m_triggerChannel.UpperLimit = range.upperLimit;
                return true;
            }

            float channelLower, channelUpper;
            int channel = GetTriggerChannel(out channelLower, out channelUpper);
            if (channel >= 0 && (channelLower != 0 || channelUpper != 0))
            {
                lower = channelLower;
                upper = channelUpper;
                m_triggerChannel = FindListedChannel(channel) ?? m_triggerChannel;
                return true;
            }
            if (channelInfoList.Count > 0 && (channelInfoList[0].LowerLimit != 0 || channelInfoList[0].UpperLimit != 0))
            {
                lower = channelInfoList[0].LowerLimit;
                upper = channelInfoList[0].UpperLimit;
                m_triggerChannel = channelInfoList[0];
                return true;
            }
            return Fail(DaqControllerErrorCodes.InvalidRangeType);
        }

        private GalsarenDaq.ChannelInfo FindListedChannel(int channel)
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if (listed.Channel == channel)
                    return listed;
            }
            return null;
        }

        /// <summary>
        /// Checks an analog trigger value against the trigger's range and keeps the value and the
        /// limits for the error text. Above the range: aboveChannel, or aboveExternal for the
        /// trigger input; below it: belowChannel or belowExternal.
        /// </summary>
        private bool ValidateAnalogTriggerValue(double value, DaqControllerErrorCodes aboveChannel, DaqControllerErrorCodes belowChannel,
            DaqControllerErrorCodes aboveExternal, DaqControllerErrorCodes belowExternal)
        {
            double lower, upper;
            bool external;
            if (!GetTriggerLimits(out lower, out upper, out external))
                return false;
            m_requestedTriggerLevel = value;
            m_lowerTriggerLimit = lower;
            m_upperTriggerLimit = upper;
            if (value > upper)
                return Fail(external ? aboveExternal : aboveChannel);
            if (value < lower)
                return Fail(external ? belowExternal : belowChannel);
            return true;
        }

        internal bool ValidateAnalogTriggerLevel(double value)
        {
            return ValidateAnalogTriggerValue(value,
                DaqControllerErrorCodes.TriggerLevelGreaterThanChannelUpperLimit, DaqControllerErrorCodes.TriggerLevelLessThanChannelLowerLimit,
                DaqControllerErrorCodes.TriggerLevelGreaterThanExtTriggerUpperLimit, DaqControllerErrorCodes.TriggerLevelLessThanExtTriggerLowerLimit);
        }

        internal bool ValidateAnalogSlopeTriggerLowLevel(double value)
        {
            return ValidateAnalogTriggerValue(value,
                DaqControllerErrorCodes.LowThresholdGreaterThanChannelUpperLimit, DaqControllerErrorCodes.LowThresholdLessThanChannelLowerLimit,
                DaqControllerErrorCodes.LowThresholdGreaterThanExtTriggerUpperLimit, DaqControllerErrorCodes.LowThresholdLessThanExtTriggerLowerLimit);
        }

        internal bool ValidateAnalogSlopeTriggerHighLevel(double value)
        {
            return ValidateAnalogTriggerValue(value,
                DaqControllerErrorCodes.HighThresholdGreaterThanChannelUpperLimit, DaqControllerErrorCodes.HighThresholdLessThanChannelLowerLimit,
                DaqControllerErrorCodes.HighThresholdGreaterThanExtTriggerUpperLimit, DaqControllerErrorCodes.HighThresholdLessThanExtTriggerLowerLimit);
        }

        internal bool ValidateTriggerUpperThreshold(double value)
        {
            return ValidateAnalogSlopeTriggerHighLevel(value);
        }

        internal bool ValidateTriggerLowerThreshold(double value)
        {
            return ValidateAnalogSlopeTriggerLowLevel(value);
        }

        internal bool ValidateTriggerUpperAndLowerThreshold(double low, double high)
        {
            return low <= high || Fail(DaqControllerErrorCodes.LowerTriggerThresholdGreaterThanUpperTriggerThreshold);
        }

        internal bool ValidateTriggerTopWindow(double value)
        {
            return ValidateAnalogTriggerValue(value,
                DaqControllerErrorCodes.TopWindowGreaterThanChannelUpperLimit, DaqControllerErrorCodes.TopWindowLessThanChannelLowerLimit,
                DaqControllerErrorCodes.TopWindowGreaterThanExtTriggerUpperLimit, DaqControllerErrorCodes.TopWindowLessThanExtTriggerLowerLimit);
        }

        internal bool ValidateTriggerBottomWindow(double value)
        {
            return ValidateAnalogTriggerValue(value,
                DaqControllerErrorCodes.BottomWindowGreaterThanChannelUpperLimit, DaqControllerErrorCodes.BottomWindowLessThanChannelLowerLimit,
                DaqControllerErrorCodes.BottomWindowGreaterThanExtTriggerUpperLimit, DaqControllerErrorCodes.BottomWindowLessThanExtTriggerLowerLimit);
        }

        internal bool ValidateTriggerBottomAndTopWindow(double bottom, double top)
        {
            return bottom <= top || Fail(DaqControllerErrorCodes.BottomTriggerWindowGreaterThanTopTriggerWindow);
        }

        internal bool ValidateBasicDigitalPatternTriggerSense(DigitalPatternTriggerSense value)
        {
            return ValidateDefined(typeof(DigitalPatternTriggerSense), value, DaqControllerErrorCodes.InvalidValueForDigitalPatternTriggerSense);
        }

        /// <summary>
        /// A pattern, and its mask, may only use the lines of the trigger port's channel.
        /// </summary>
        internal bool ValidateDigitalPattern(GalsarenDaq.ChannelInfo channelInfo, ulong value)
        {
            return (value & ~(ulong)(uint)channelInfo.Mask) == 0 || Fail(DaqControllerErrorCodes.InvalidValueForDigitalTriggerPattern);
        }

        internal bool ValidateDigitalPatternMask(GalsarenDaq.ChannelInfo channelInfo, ulong value)
        {
            return (value & ~(ulong)(uint)channelInfo.Mask) == 0 || Fail(DaqControllerErrorCodes.InvalidValueForDigitalTriggerPatternMask);
        }

        internal bool ValidateTriggerPosition(Position value)
        {
            return ValidateDefined(typeof(Position), value, DaqControllerErrorCodes.InvalidValueForTriggerPosition);
        }

        internal bool ValidateTriggerHysteresis(Hysteresis value)
        {
            return ValidateDefined(typeof(Hysteresis), value, DaqControllerErrorCodes.InvalidValueForTriggerHysteresis);
        }

        internal bool ValidateTriggerWhen(TriggerWhen value)
        {
            return ValidateDefined(typeof(TriggerWhen), value, DaqControllerErrorCodes.InvalidValueForTriggerWhen);
        }

        internal bool ValidateGatedDigitalTriggerSense(GatedDigitalTriggerSense value)
        {
            return ValidateDefined(typeof(GatedDigitalTriggerSense), value, DaqControllerErrorCodes.InvalidValueForGatedDigitalTriggerSense);
        }

        internal bool ValidateAnalogSWTriggerSense(CompositeTriggerStartStopBase trigger, AnalogSWTriggerSense value)
        {
            return ValidateDefined(typeof(AnalogSWTriggerSense), value, DaqControllerErrorCodes.InvalidValueForAnalogSWTriggerSense);
        }

        internal bool ValidateDigitalPatternTriggerSense(CompositeTriggerStartStopBase trigger, DigitalPatternTriggerSense value)
        {
            return ValidateDefined(typeof(DigitalPatternTriggerSense), value, DaqControllerErrorCodes.InvalidValueForDigitalPatternTriggerSense);
        }

        internal bool ValidateCounterChannelTriggerSense(CompositeTriggerStartStopBase trigger, CounterChannelTriggerSense value)
        {
            return ValidateDefined(typeof(CounterChannelTriggerSense), value, DaqControllerErrorCodes.InvalidValueForCounterChannelTriggerSense);
        }

        internal bool ValidateAnalogHWTriggerSense(AnalogHWTriggerSense value)
        {
            return ValidateDefined(typeof(AnalogHWTriggerSense), value, DaqControllerErrorCodes.InvalidValueForAnalogHWTriggerSense);
        }

        /// <summary>
        /// External TTL triggers start a scan; a stop trigger has none (3038).
        /// </summary>
        internal bool ValidateExtTTLTriggerSense(CompositeTriggerStartStopBase trigger, ExtTTLTriggerSense value)
        {
            if (trigger is CompositeTriggerStop)
                return Fail(DaqControllerErrorCodes.InvalidValueForExtTTLTriggerSense);
            return ValidateDefined(typeof(ExtTTLTriggerSense), value, DaqControllerErrorCodes.InvalidValueForExtTTLTriggerSense);
        }

        /// <summary>
        /// A composite trigger's channel name must be a channel of the task; a channel or port of
        /// the device outside the task gives 3045, an unknown name 3044.
        /// </summary>
        internal bool ValidateTriggerChannel(string channelName, out int channel)
        {
            if (string.IsNullOrEmpty(channelName))
            {
                channel = -1;
                return Fail(DaqControllerErrorCodes.InvalidValueForTriggerChannel);
            }
            return ResolveTriggerChannel(channelName, out channel, true);
        }

        /// <summary>
        /// The level of a composite analog trigger: within the range of its analog channel in the
        /// task, or of the trigger input for a hardware trigger of a device that has one.
        /// </summary>
        internal bool ValidateCompositeAnalogLevel(CompositeTriggerStartStopBase trigger, double value)
        {
            CompositeTriggerStart start = trigger as CompositeTriggerStart;
            GalsarenDaq.ResourceInfo range;
            bool external = start != null && start.Type == CompositeStartTriggerType.AnalogHW && FindTriggerRange(out range);
            double lower, upper;

            if (external)
            {
                FindTriggerRange(out range);
                lower = range.lowerLimit;
                upper = range.upperLimit;
                m_triggerChannel = new GalsarenDaq.ChannelInfo();
                m_triggerChannel.Name = range.name ?? string.Empty;
            }
            else
            {
                GalsarenDaq.ChannelInfo channel = null;
                foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
                {
                    if (listed.Type == GalsarenDaq.ResourceType.AiChannel && listed.Channel == trigger.TriggerChannel)
                    {
                        channel = listed;
                        break;
                    }
                }
                if (channel == null)
                    return Fail(DaqControllerErrorCodes.TriggerChannelNotInChannelList);
                lower = channel.LowerLimit;
                upper = channel.UpperLimit;
                m_triggerChannel = channel;
            }

            m_requestedTriggerLevel = value;
            m_lowerTriggerLimit = lower;
            m_upperTriggerLimit = upper;
            if (value > upper)
                return Fail(external ? DaqControllerErrorCodes.TriggerLevelGreaterThanExtTriggerUpperLimit
                                     : DaqControllerErrorCodes.TriggerLevelGreaterThanChannelUpperLimit);
            if (value < lower)
                return Fail(external ? DaqControllerErrorCodes.TriggerLevelLessThanExtTriggerLowerLimit
                                     : DaqControllerErrorCodes.TriggerLevelLessThanChannelLowerLimit);
            return true;
        }

        /// <summary>
        /// A pattern level must fit the lines of the trigger's digital channel (3150).
        /// </summary>
        internal bool ValidateDigitalPatternTriggerLevel(CompositeTriggerStartStopBase trigger, int value)
        {
            foreach (GalsarenDaq.ChannelInfo listed in channelInfoList)
            {
                if ((listed.Type == GalsarenDaq.ResourceType.DiChannel || listed.Type == GalsarenDaq.ResourceType.DiPort)
                    && listed.Channel == trigger.TriggerChannel)
                {
                    return (value >= 0 && ((uint)value & ~(uint)listed.Mask) == 0)
                        || Fail(DaqControllerErrorCodes.InvalidValueForDigitalTriggerPattern);
                }
            }
            return Fail(DaqControllerErrorCodes.TriggerChannelNotInChannelList);
        }

        /// <summary>
        /// A count level must lie within the counters' range (3128).
        /// </summary>
        internal bool ValidateCounterTriggerLevel(CompositeTriggerStartStopBase trigger, int value)
        {
            int maxCount = functionInfo.maxCount;
            if (compositeFunctionInfoList.Count > 3)
                maxCount = compositeFunctionInfoList[3].maxCount;
            return (value >= 0 && (uint)value <= (uint)maxCount) || Fail(DaqControllerErrorCodes.InvalidValueForCounterTriggerLevel);
        }

        #endregion Triggering

        #region Errors and events

        /// <summary>
        /// The last error: 0, a driver code, or a controller code (DaqControllerErrorCodes,
        /// DaqConfigErrorCodes).
        /// </summary>
        internal int ErrorCode
        {
            get { return m_errorCode; }
            set { m_errorCode = value; }
        }

        /// <summary>
        /// Clears the last error; a controller that only showed the error goes back to its state.
        /// </summary>
        internal void ResetErrorCode()
        {
            ErrorCode = (int)DaqControllerErrorCodes.NoErrors;
            if (Status == GalsarenDaq.Status.Error)
                Status = TaskRunning ? GalsarenDaq.Status.Running : GalsarenDaq.Status.Idle;
        }

        /// <summary>
        /// True for the driver codes of a device that no longer answers: the connection error and
        /// the missing acknowledge of a remote device.
        /// </summary>
        protected bool IsDeadDeviceErrorCode(int errorCode)
        {
            return errorCode == (int)MccDaq.ErrorInfo.ErrorCode.BadBoardNumber
                || errorCode == (int)ULSpecialCaseErrorCodes.NoRemoteAck;
        }

        /// <summary>
        /// The channel of the last value out of range, a valid index of the channel list.
        /// </summary>
        internal int OverRangeChannel
        {
            get
            {
                if (channelInfoList.Count == 0)
                    return 0;
                return Math.Min(Math.Max(0, m_overrangeChannel), channelInfoList.Count - 1);
            }
        }

        internal double OverRangeData
        {
            get { return m_overrangeData; }
        }

        /// <summary>
        /// Tells the task of the current error.
        /// </summary>
        internal void RaiseErrorOccuredEvent()
        {
            ControllerErrorOccurredEventDelegate handler = controllerErrorOccurredEvent;
            if (handler != null)
                handler(this, new ControllerErrorOccurredEventArgs(ErrorCode));
        }

        /// <summary>
        /// Tells the task that its finite scan has ended, once per scan; not after Stop.
        /// </summary>
        protected void RaiseFiniteAcquisitionStoppedEvent()
        {
            lock (m_finiteScanLock)
            {
                if (m_finiteScanEnded)
                    return;
                m_finiteScanEnded = true;
            }
            InvokeFiniteAcquisitionStopped();
        }

        private void InvokeFiniteAcquisitionStopped()
        {
            FiniteAcquisitionStoppedDelegate handler = finiteAcquisitionStoppedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion Errors and events

        #region Misc

        internal bool ShuntCal
        {
            get { return m_shuntCal; }
            set { m_shuntCal = value; }
        }

        /// <summary>
        /// The first thermocouple type of the device's enumeration.
        /// </summary>
        public virtual int GetFirstTcTypeEnumValue()
        {
            return functionInfo.firstTcEnumValue;
        }

        /// <summary>
        /// Single-point timing always works; hardware timing needs the function's pacer (3137).
        /// </summary>
        public virtual bool ValidateTimingInfo(bool singleIO)
        {
            if (singleIO || functionInfo.pacerSupport)
                return true;
            return Fail(DaqControllerErrorCodes.FunctionNotSupported);
        }

        #endregion Misc
    }
}
