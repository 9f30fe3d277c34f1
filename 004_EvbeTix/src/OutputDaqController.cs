using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;

namespace EvbeTix
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class OutputDaqController : MccDaqController
    {

        /// <summary>
        /// Fills count bytes at dest with the low byte of value. RegenerateData uses it to zero the
        /// unused tail of the circular buffer once a finite scan has been fully written.
        /// </summary>
        [DllImport("msvcrt.dll")]
        public static extern IntPtr memset(IntPtr dest, int value, int count);
        protected const int NONSTREAMED_IOBUFFER_SIZE = 524288;

        /// <summary>
        /// Starts true and is cleared by every idle or restart write; while it is false,
        /// UpdateWriteBufferThread regenerates one block before it starts waiting for the scan to
        /// begin.
        /// </summary>
        protected bool m_useStartBuffer = true;
        /// <summary>
        /// Next position in the circular buffer where the host writes, kept in the range 0 to
        /// totalCount by subtracting totalCount after each advance; other threads must use the
        /// locked BufferWriteIndex property.
        /// </summary>
        protected int m_bufferWriteIndex;
        protected int m_previousBufferWriteIndex;
        /// <summary>
        /// One block of raw samples, interleaved by channel, that RegenerateData replays into the
        /// circular buffer; its contents change only while m_regenMonitor is held.
        /// </summary>
        protected ushort[] m_regenerateBuffer;
        protected Mutex m_scanDataMutex = new Mutex();
        protected Mutex m_dataBufferOutXferMutex = new Mutex();
        protected Thread m_updateWriteBufferThread;
        protected bool m_useUpdateWriteBufferThread;
        protected Thread m_hwRegenerateStatusThread;
        protected bool m_useHWRegenerateStatusThread;
        protected Thread m_smallFiniteScanStatusThread;
        protected bool m_useSmallFiniteScanStatusThread;
        protected bool m_updateWriteBuffer;
        protected bool m_underRun;
        /// <summary>
        /// Block size set by WriteToBufferOnRestart: samples per channel for digital controllers,
        /// total array elements otherwise; UpdateRegenBuffer sizes the regeneration block from it
        /// and CheckUnderRun uses it as the underrun margin.
        /// </summary>
        protected int m_firstWriteBlockSize;
        protected bool m_availableSpaceUpdated;
        protected int m_totalNumberOfSamplesWritten;
        protected bool m_restartingOutputScan;
        protected bool m_regenComplete;
        /// <summary>
        /// Samples per channel in one regeneration block; RegenerateData multiplies it by the
        /// channel count to get the number of buffer entries to write.
        /// </summary>
        protected int m_samplesToRegenPerChannel;
        /// <summary>
        /// True until the first idle write after construction, which then resets BufferWriteIndex
        /// and CurrentWritePosition to zero.
        /// </summary>
        protected bool m_firstWriteWhileIdle = true;
        protected bool m_outputBufferEmpty = true; //indicates that the previously sent buffer was less than a sw paced block size
        protected Stopwatch m_timeOutStopwatch = new Stopwatch();
        protected int swPacedBlockSize;
        protected bool writeAlphaBuffer;
        protected bool readAlphaBuffer;
        protected float[,] alphaBuffer;
        protected float[,] betaBuffer;
        protected Mutex alphaMutex = new Mutex();
        protected Mutex betaMutex = new Mutex();

        protected int previousScanLength;
        protected bool deferWrite;
        protected int initialScanCount;
        protected bool m_requiresRateInfoWhileIdle;
        protected int m_idleWriteCount;
        protected bool m_outputScanStarting;
        /// <summary>
        /// Held by RegenerateData for a whole copy and by WriteToBufferWhileRunning while it
        /// refills m_regenerateBuffer, so a block is never replaced halfway through being written
        /// out.
        /// </summary>
        protected object m_regenMonitor = new object();
        /// <summary>
        /// Set in the constructor to 1, 2 or 3 from the device's maximum count.
        /// </summary>
        protected int m_dataWidth;
        protected bool m_overwritingOldScanData;
        protected bool m_updateWriteBufferThreadStarted;

        protected short[] channelNumberArray;
        protected short[] channelTypeArray;
        protected short[] channelGainArray;

        protected int lastCount;
        private int lastTotalSamplesPerChannelReceivedByDevice;
        private int lastDiff;

        #region Thread Synchronization Members

        protected Stopwatch m_debugSW = new Stopwatch();


        protected AutoResetEvent m_WriteBufferAutoResetEvent = new AutoResetEvent(false);
        protected AutoResetEvent m_RegenerateAutoResetEvent = new AutoResetEvent(false);

        // Protected SynchLock object(s)
        protected readonly object AvailableSpaceUpdatedLock = new object();
        protected readonly object BufferWriteIndexLock = new object();
        protected readonly object UpdateWriteBufferLock = new object();
        protected readonly object UnderRunLock = new object();

        #endregion

        /// <summary>
        /// deferWrite starts true and UpdateWriteBufferThread sets it back to true when a scan
        /// ends.
        /// </summary>
        internal OutputDaqController(int deviceID, GalsarenDaq.FunctionType functionType)
            : base(deviceID, functionType)
        {
            deferWrite = true;

            // Determine if the device needs a GetRate call between setting up a do and starting a scan
            if (this.deviceType >= 196 && this.deviceType <= 198 ||
                this.deviceType == 189 ||
                this.deviceType == 153 ||
                this.deviceType == 209
                )
            {
                // Only the device types listed in the condition above are flagged as needing rate
                // information while idle.
                m_requiresRateInfoWhileIdle = true;
            }
            else
            {
                m_requiresRateInfoWhileIdle = false;
            }

            // Set the width of the data transfered
            m_dataWidth = 1;
            // Each threshold crossed adds one: maxCount 4095 gives 1, 65535 gives 2, and anything
            // above 65535 gives 3.
            if (functionInfo.maxCount > 4095)
                m_dataWidth++;
            if (functionInfo.maxCount > 65535)
                m_dataWidth++;
        }

        // Overriden Dispose Function
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first, then the four mutexes this class created are
            // closed; the null checks allow for a mutex that was never created.
            base.Dispose(disposing);

            if(m_scanDataMutex != null)
                m_scanDataMutex.Close();

            if (m_dataBufferOutXferMutex != null)
                m_dataBufferOutXferMutex.Close();

            if (alphaMutex != null)
                alphaMutex.Close();

            if (betaMutex != null)
                betaMutex.Close();
        }

        #region Synchronized Variable Properties

        /// <summary>
        /// Set by GetAvailableSpace after it publishes a new AvailableSpace; the getter and setter
        /// both take AvailableSpaceUpdatedLock so polling threads see a consistent value.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected bool AvailableSpaceUpdated
        {
            get
            {
                lock (this.AvailableSpaceUpdatedLock)
                {
                    return m_availableSpaceUpdated;
                }
            }
            set
            {
                lock (this.AvailableSpaceUpdatedLock)
                {
                    m_availableSpaceUpdated = value;
                }
            }

        }

        /// <summary>
        /// Locked access to m_bufferWriteIndex, which the caller's write methods, RegenerateData
        /// and the polling threads all read and reset.
        /// </summary>
        protected int BufferWriteIndex
        {
            get
            {
                int value;
                lock (this.BufferWriteIndexLock)
                {
                    value = m_bufferWriteIndex;
                }
                return value;
            }
            set
            {
                lock (this.BufferWriteIndexLock)
                {
                    m_bufferWriteIndex = value;
                }
            }

        }

        /// <summary>
        /// While this stays true, UpdateWriteBufferThread keeps looping; ProcessUnderRun clears it
        /// to end that loop.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected bool UpdateWriteBuffer
        {
            get
            {
                bool value;
                lock (this.UpdateWriteBufferLock)
                {
                    value = m_updateWriteBuffer;
                }
                return value;
            }
            set
            {
                lock (this.UpdateWriteBufferLock)
                {
                    m_updateWriteBuffer = value;
                }
            }
        }

        /// <summary>
        /// Set by ProcessUnderRun and by CheckHardwareRegenerateStatus on an overrun error; the
        /// polling threads read it after their loops to decide whether to raise the error event.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected bool UnderRun
        {
            get
            {
                bool value;
                lock (this.UnderRunLock)
                {
                    value = m_underRun;
                }
                return value;
            }
            set
            {
                lock (this.UnderRunLock)
                {
                    m_underRun = value;
                }
            }
        }

        /// <summary>
        /// Clears the underrun field directly, without taking UnderRunLock, after the base reset.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_underRun = false;
        }

        #endregion


        #region public virtual void UpdateScanRateDependencies(double scanRate)

        /// <summary>
        /// Output controllers keep nothing that depends on the scan rate, so this override does
        /// nothing.
        /// </summary>
        public override void UpdateScanRateDependencies(double scanRate) { }

        #endregion

        /// <summary>
        /// Copies m_regenerateBuffer.Length samples out of the unmanaged circular buffer, starting
        /// at ulStartIndex and wrapping at totalCount. A negative start counts back from the end of
        /// the buffer. The block is reallocated when it is null or its length differs from
        /// m_firstWriteBlockSize, and m_samplesToRegenPerChannel is reset at the same time.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected unsafe void UpdateRegenBuffer(int ulStartIndex)
        {
            //re-initialize the regenBuffer if it is null or the wrong size
            if (m_regenerateBuffer == null || m_regenerateBuffer.Length != m_firstWriteBlockSize)
            {
                // For 32-bit digital transfers each sample takes two ushorts, so the block is
                // twice m_firstWriteBlockSize and the per-channel count stays equal to
                // m_firstWriteBlockSize; otherwise the block is divided evenly among the channels.
                if (this is DoDaqController)
                {
                    if (this.digitalWidth == PortWidth.ThirtyTwoBits && supports32BitDioTransfers)
                    {
                        m_regenerateBuffer = new ushort[m_firstWriteBlockSize * 2]; //Times 2 due to 32 bit DIO
                        m_samplesToRegenPerChannel = m_firstWriteBlockSize;//Keep the 32 bit value
                    }
                    else
                    {
                        m_regenerateBuffer = new ushort[m_firstWriteBlockSize];
                        // Integer division: a block of 300 with channelCount 2 gives 150 samples
                        // per channel.
                        m_samplesToRegenPerChannel = m_firstWriteBlockSize / channelCount;
                    }
                }
                else
                {
                    m_regenerateBuffer = new ushort[m_firstWriteBlockSize];
                    m_samplesToRegenPerChannel = m_firstWriteBlockSize / channelCount;
                }
            }

            int index = ulStartIndex;
            unsafe
            {
                ushort* memoryPointer = (ushort*)memory.Handle;

                // With a non-negative start the copy simply wraps: totalCount 1000, start 900 and
                // a block of 300 read entries 900..999 and then 0..199.
                if (ulStartIndex >= 0)
                {
                    for (int i = 0; i < m_regenerateBuffer.Length; i++)
                    {
                        m_regenerateBuffer[i] = memoryPointer[index++];
                        if (index >= this.totalCount)
                            index = index - totalCount;
                    }
                }
                else
                {
                    // A negative start is taken back from the end: with totalCount 1000 and start
                    // -100, index becomes 900 and tCount 100, so entries 900..999 are copied
                    // first.
                    index = totalCount + index;
                    int tCount = totalCount - index;
                    int arrayIndex = 0;
                    for (int i = 0; i < tCount; i++)
                    {
                        m_regenerateBuffer[arrayIndex] = memoryPointer[index++];
                        if (index >= totalCount)
                            index = index - totalCount;
                        arrayIndex++;
                    }

                    // The rest of the block comes from the start of the buffer; in the example
                    // above, with a block of 300, tCount becomes 200 and entries 0..199 fill the
                    // block.
                    index = 0;
                    tCount = m_regenerateBuffer.Length - tCount;
                    for (int i = 0; i < tCount; i++)
                    {
                        m_regenerateBuffer[arrayIndex] = memoryPointer[index++];
                        if (index >= this.totalCount)
                            index = index - totalCount;
                        arrayIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point for uint data. It returns with nothing written when a running task already
        /// has an error. For analog output it stops the scan if any value is outside its channel's
        /// requested limits. It then chooses the polling thread flags and sends the data either as
        /// an idle write or as a running write. timedOut and numberOfSamplesWritten are reported as
        /// false and 0 on every early return.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void GeneratePacedData(uint[,] scanData, double timeOutValue, out bool timedOut, out long numberOfSamplesWritten)
        {
            // If here, then code execution is about to begin


            int arrayRows = scanData.GetLength(0); // number of channels in the array
            // The first dimension indexes channels and the second indexes samples, so
            // channelInfoList is looked up by the first index.
            int arrayColumns = scanData.GetLength(1); // array size (i.e. total number of elements)
            timedOut = false;
            numberOfSamplesWritten = 0;

            // Check for error
            if (this.TaskRunning && this.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.NoErrors)
                return;

            // Starting a new task clears any underrun left from the previous scan.
            if(!this.TaskRunning)
                this.UnderRun = false;

            //check to see if the user supplied data voltage is within the specified limits
            if (this.functionType == GalsarenDaq.FunctionType.Ao)
            {
                // Any single value outside its channel's limits stops the whole write: the scan is
                // stopped, Status becomes Error, and the value and channel index are saved in
                // m_overrangeData and m_overrangeChannel for reporting.
                for (int col = 0; col < arrayRows; col++)
                {
                    for (int row = 0; row < arrayColumns; row++)
                    {
                        // The requested limits are cast to float before being compared with the
                        // raw uint sample.
                        if (scanData[col, row] < ((float)channelInfoList[col].ExtendedAioInfo.RequestedLowerLimit)
                            || scanData[col, row] > ((float)channelInfoList[col].ExtendedAioInfo.RequestedUpperLimit))
                        {
                            // Reset the board
                            this.Stop();
                            this.Status = GalsarenDaq.Status.Error;

                            this.ErrorCode = (int)EvbeTixErrorInfo.ErrorCodeList.AOData_Overrange;
                            this.m_overrangeData = scanData[col, row];
                            this.m_overrangeChannel = col;
                            return;
                        }
                    }
                }
            }

            // Software regeneration always uses the write-buffer thread; in this branch
            // m_useHWRegenerateStatusThread keeps whatever value it already had.
            if (this.m_regenerate && this.m_regenerateType == RegenerateType.Software)
            {
                m_useUpdateWriteBufferThread = true;
            }
            else if (this.ULBufferChannelCount == 1 && this.m_regenerate && this.m_regenerateType == RegenerateType.Hardware)
            {
                // Hardware regeneration on a single buffer channel uses the write-buffer thread
                // only for the three device IDs listed, and only for continuous scans; every other
                // case uses the hardware status thread.
                if ((this.deviceType == (short)DaqDeviceId.USB3101 || this.deviceType == (short)DaqDeviceId.USB3102 || this.deviceType == (short)DaqDeviceId.USB3104) && !this.m_finiteScan)
                {
                    m_useUpdateWriteBufferThread = true;
                    m_useHWRegenerateStatusThread = false;
                }
                else
                {
                    m_useUpdateWriteBufferThread = false;
                    m_useHWRegenerateStatusThread = true;
                }
            }
            else
            {
                // All remaining combinations, including hardware regeneration with more than one
                // buffer channel, use the write-buffer thread.
                m_useHWRegenerateStatusThread = false;
                m_useUpdateWriteBufferThread = true;
            }


            // Status is refreshed first so that TaskRunning and the transfer-empty check describe
            // the device as it is now.
            UpdateStatus();

            // Check output buffer status to see if buffer is empty.
            this.m_outputBufferEmpty = CheckTransferEmpty();	// By using the notifcation event before the start this line is not necessary (will over throw buffer)

            // An idle write happens only when no task is running and the previous transfer has
            // drained; otherwise the data goes through the running path, which can wait up to
            // timeOutValue.
            if (!this.TaskRunning && this.m_outputBufferEmpty)
            {
                numberOfSamplesWritten = WriteToBufferWhileIdle(scanData);
                timedOut = false;
            }
            else
            {
                // The uint overload calls the base class's running write, not one defined in this
                // class.
                numberOfSamplesWritten = base.WriteToBufferWhileRunning(scanData, timeOutValue, out timedOut);
            }
        }

        /// <summary>
        /// Same sequence as the uint overload, but float values are compared directly with the
        /// channel limits and the running write goes through this class's float override, which
        /// fills the regeneration block.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void GeneratePacedData(float[,] scanData, double timeOutValue, out bool timedOut, out long numberOfSamplesWritten)
        {
            // If here, then code execution is about to begin


            int arrayRows = scanData.GetLength(0); // number of channels in the array
            int arrayColumns = scanData.GetLength(1); // array size (i.e. total number of elements)
            timedOut = false;
            numberOfSamplesWritten = 0;

            // Check for error
            if (this.TaskRunning && this.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.NoErrors)
                return;

            if (!this.TaskRunning)
                this.UnderRun = false;

            //check to see if the user supplied data voltage is within the specified limits
            if (this.functionType == GalsarenDaq.FunctionType.Ao)
            {
                for (int col = 0; col < arrayRows; col++)
                {
                    for (int row = 0; row < arrayColumns; row++)
                    {
                        if (scanData[col, row] < channelInfoList[col].ExtendedAioInfo.RequestedLowerLimit
                            || scanData[col, row] > channelInfoList[col].ExtendedAioInfo.RequestedUpperLimit)
                        {
                            // Reset the board
                            this.Stop();
                            this.Status = GalsarenDaq.Status.Error;

                            this.ErrorCode = (int)EvbeTixErrorInfo.ErrorCodeList.AOData_Overrange;
                            this.m_overrangeData = scanData[col, row];
                            this.m_overrangeChannel = col;
                            return;
                        }
                    }
                }
            }

            int bufferChans = this.ULBufferChannelCount;
            int scanColumns = scanData.GetLength(1);

            if (this.m_regenerate && this.m_regenerateType == RegenerateType.Software)
            {
                m_useUpdateWriteBufferThread = true;
            }
            else if (this.ULBufferChannelCount == 1 && this.m_regenerate && this.m_regenerateType == RegenerateType.Hardware)
            {
                if ((this.deviceType == (short)DaqDeviceId.USB3101 || this.deviceType == (short)DaqDeviceId.USB3102 || this.deviceType == (short)DaqDeviceId.USB3104) && !this.m_finiteScan)
                {
                    m_useUpdateWriteBufferThread = true;
                    m_useHWRegenerateStatusThread = false;
                }
                else
                {
                    m_useUpdateWriteBufferThread = false;
                    m_useHWRegenerateStatusThread = true;
                }
            }
            else
            {
                m_useHWRegenerateStatusThread = false;
                m_useUpdateWriteBufferThread = true;
            }

            UpdateStatus();

            // Check output buffer status to see if buffer is empty.
            this.m_outputBufferEmpty = CheckTransferEmpty();	// By using the notifcation event before the start this line is not necessary (will over throw buffer)

            if (!this.TaskRunning && this.m_outputBufferEmpty)
            {
                numberOfSamplesWritten = WriteToBufferWhileIdle(scanData);
                timedOut = false;
            }
            else
            {
                numberOfSamplesWritten = WriteToBufferWhileRunning(scanData, timeOutValue, out timedOut);
            }
        }

        /// <summary>
        /// Same sequence as the float overload for double data; an out-of-range value is saved as a
        /// float.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void GeneratePacedData(double[,] scanData, double timeOutValue, out bool timedOut, out long numberOfSamplesWritten)
        {
            // If here, then code execution is about to begin


            int arrayRows = scanData.GetLength(0); // number of channels in the array
            int arrayColumns = scanData.GetLength(1); // array size (i.e. total number of elements)
            timedOut = false;
            numberOfSamplesWritten = 0;

            // Check for error
            if (this.TaskRunning && this.ErrorCode != (int)MccDaq.ErrorInfo.ErrorCode.NoErrors)
                return;

            if (!this.TaskRunning)
                this.UnderRun = false;

            //check to see if the user supplied data voltage is within the specified limits
            if (this.functionType == GalsarenDaq.FunctionType.Ao && this.dataFormat == DataFormat.Scaled)
            {
                // Limits are checked only when the data is in scaled form; raw double values are
                // passed on without a range check.
                for (int col = 0; col < arrayRows; col++)
                {
                    for (int row = 0; row < arrayColumns; row++)
                    {
                        if (scanData[col, row] < channelInfoList[col].ExtendedAioInfo.RequestedLowerLimit
                            || scanData[col, row] > channelInfoList[col].ExtendedAioInfo.RequestedUpperLimit)
                        {
                            // Reset the board
                            this.Stop();
                            this.Status = GalsarenDaq.Status.Error;

                            this.ErrorCode = (int)EvbeTixErrorInfo.ErrorCodeList.AOData_Overrange;
                            this.m_overrangeData = (float)scanData[col, row];
                            this.m_overrangeChannel = col;
                            return;
                        }
                    }
                }
            }

            int bufferChans = this.ULBufferChannelCount;
            int scanColumns = scanData.GetLength(1);

            if (this.m_regenerate && this.m_regenerateType == RegenerateType.Software)
            {
                m_useUpdateWriteBufferThread = true;
            }
            else if (this.ULBufferChannelCount == 1 && this.m_regenerate && this.m_regenerateType == RegenerateType.Hardware)
            {
                if ((this.deviceType == (short)DaqDeviceId.USB3101 || this.deviceType == (short)DaqDeviceId.USB3102 || this.deviceType == (short)DaqDeviceId.USB3104) && !this.m_finiteScan)
                {
                    m_useUpdateWriteBufferThread = true;
                    m_useHWRegenerateStatusThread = false;
                }
                else
                {
                    m_useUpdateWriteBufferThread = false;
                    m_useHWRegenerateStatusThread = true;
                }
            }
            else
            {
                m_useHWRegenerateStatusThread = false;
                m_useUpdateWriteBufferThread = true;
            }

            UpdateStatus();

            // Check output buffer status to see if buffer is empty.
            this.m_outputBufferEmpty = CheckTransferEmpty();	// By using the notifcation event before the start this line is not necessary (will over throw buffer)

            if (!this.TaskRunning && this.m_outputBufferEmpty)
            {
                numberOfSamplesWritten = WriteToBufferWhileIdle(scanData);
                timedOut = false;
            }
            else
            {
                numberOfSamplesWritten = WriteToBufferWhileRunning(scanData, timeOutValue, out timedOut);
            }
        }

        /// <summary>
        /// Polls a finite scan until it ends. First it waits for the scan to leave Idle, then it
        /// loops while the scan runs, stopping the background operation early when a finite scan
        /// with the Continuous option has reached numberOfScans. At the end it clears the task and
        /// write indices and raises the finite-acquisition-stopped event.
        /// </summary>
        protected void CheckSmallFiniteScanStatus()
        {
            this.AutoStatus = true;

            //wait for scan to start
            do
            {
                // The start wait ends as soon as the task stops, a scan has been counted, status
                // leaves Idle, or an error appears; the while condition also ends it on any error.
                this.UpdateStatus();
                if (!this.TaskRunning || this.ScanCount != 0 || this.Status != GalsarenDaq.Status.Idle || this.ErrorCode != (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors)
                    break;
            } while (this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors);
            
            // Each pass refreshes status, so the loop ends when the device reports the scan is no
            // longer running or an error is set.
            while (this.TaskRunning && this.Status == GalsarenDaq.Status.Running && this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors)
            {
                UpdateStatus();

                // With numberOfScans 1000, the background operation is stopped on the first poll
                // where ScanCount is 1000 or more.
                if (this.m_finiteScan && (this.options & GalsarenDaq.Options.Continuous) != 0 && this.ScanCount >= this.numberOfScans)
                {
                    this.ulSynchronizer.StopBackground(this.deviceID, functionType);
                    break;
                }

                // Lets the UI message loop run and yields about 1 ms so polling does not use a
                // full core.
                Application.DoEvents();
                Thread.Sleep(1);
            }

            // The indices go back to zero so that the next scan starts writing at the beginning of
            // the buffer.
            this.TaskRunning = false;
            this.BufferWriteIndex = 0;
            this.CurrentULWriteIndex = 0;

            this.AutoStatus = false;
            this.RaiseFiniteAcquisitionStoppedEvent();
        }

        /// <summary>
        /// Polls a hardware-regenerated scan: it waits for the start, loops until the scan stops
        /// running or an error appears, and turns an overrun error into the underrun flag. It
        /// raises the error event only when regeneration is on and an underrun was flagged, then
        /// resets the task state and raises the finite-acquisition-stopped event.
        /// </summary>
        protected void CheckHardwareRegenerateStatus()
        {
            this.AutoStatus = true;

            //wait for scan to start
            do
            {
                this.UpdateStatus();
                if (!this.TaskRunning || this.ScanCount != 0 || this.Status != GalsarenDaq.Status.Idle || this.ErrorCode != (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors)
                    break;
            } while (this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors);
            
            while (this.TaskRunning && this.Status == GalsarenDaq.Status.Running && this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors)
            {
                UpdateStatus();

                Application.DoEvents();
                Thread.Sleep(1);
            }

            // An overrun error code reported by the device is recorded as an underrun so that the
            // error event below fires.
            if (this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.overrun)
            {
                this.UnderRun = true;
            }

            if(this.m_regenerate && this.UnderRun)
                this.RaiseErrorOccuredEvent();

            this.TaskRunning = false;
            this.BufferWriteIndex = 0;
            this.CurrentULWriteIndex = 0;

            this.AutoStatus = false;
            this.RaiseFiniteAcquisitionStoppedEvent();
        }


        /// <summary>
        /// Feeds regenerated data during a scan. It optionally primes one block, waits for the scan
        /// to start, and then loops. Each pass measures how much queued data lies ahead of the
        /// device in the circular buffer and writes one more block through RegenerateData when that
        /// is no more than one block. It also checks for underruns and stops a finite scan that has
        /// the Continuous option once enough samples have gone out. When the loop ends it records
        /// any overrun, resets indices and flags, and for finite scans raises the stopped event.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void UpdateWriteBufferThread()
        {
            unsafe
            {
                int previousIndex = this.currentIndex;
                bool underRunDetected = false;
                
                AutoStatus = true;

                // The priming block is written only when an idle or restart write has already
                // happened; for a finite scan it is skipped once CurrentWritePosition reaches the
                // requested sample count.
                if (m_regenerate && !m_useStartBuffer)
                {
                    bool tempbool = false;
                    if (m_finiteScan)
                    {
                        if (CurrentWritePosition < m_numberOfRequestedSamples)
                            RegenerateData(0, ref tempbool);
                    }
                    else
                    {
                        RegenerateData(0, ref tempbool);
                    }
                }

                // PreviousWritePosition is reset before the wait, so the first underrun test
                // compares against zero.
                m_updateWriteBufferThreadStarted = false;

                // Reset the PreviousWritePosition
                this.PreviousWritePosition = 0;

                //wait for scan to start
                do
                {
                    // The wait ends when the task stops, status leaves Idle, an error is set, or a
                    // finite scan's currentCount reaches totalCount.
                    UpdateStatus();
                } while (this.TaskRunning && this.Status == GalsarenDaq.Status.Idle && this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors && (!this.m_finiteScan || this.currentCount != this.totalCount));


                // The scan count at start, multiplied by the channel count, is the baseline for
                // the finite-scan stop test below.
                ScanStarted = true;

                m_idleWriteCount = 0;

                this.initialScanCount = this.channelCount * this.ScanCount;

                int numTimes = 0;

                // Each pass refreshes status; clearing UpdateWriteBuffer (ProcessUnderRun does
                // this) ends the loop on the next check.
                while (this.TaskRunning && this.Status == GalsarenDaq.Status.Running && this.UpdateWriteBuffer && this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.NoErrors)
                {
                    UpdateStatus();


                    // An underrun is handled at most once per scan, only if writing has moved
                    // forward since the last block, and only if CurrentCount leads
                    // CurrentWritePosition by less than 0x70000000.
                    if (!underRunDetected && CheckUnderRun()
                        && this.PreviousWritePosition < this.CurrentWritePosition
                        && this.CurrentCount - this.CurrentWritePosition < 0x70000000)
                    {
                        ProcessUnderRun();
                        underRunDetected = true;
                    }

                    // scanSpace is how far the host's write index lies ahead of the device's read
                    // index in the circular buffer. With TotalCount 1000, currentIndex 800 and
                    // BufferWriteIndex 200 the wrapped span is 1000 - 800 + 200 = 400; for 32-bit
                    // digital transfers half of TotalCount is used because each sample takes two
                    // entries. Equal indices count as a full buffer.
                    int scanSpace = 0;
                    if (this.BufferWriteIndex > this.currentIndex)
                    {
                        scanSpace = this.BufferWriteIndex - this.currentIndex;
                    }
                    else if (this is DoDaqController)
                    {
                        if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers)
                            scanSpace = (this.TotalCount / 2) - this.currentIndex + this.BufferWriteIndex;
                        else
                            scanSpace = this.TotalCount - this.currentIndex + this.BufferWriteIndex;
                    }
                    else
                        scanSpace = this.TotalCount - this.currentIndex + this.BufferWriteIndex;


                    // tmpScanLength is one regeneration block in buffer entries. The thread only
                    // sleeps while currentIndex is negative, the I/O is non-streamed, or more than
                    // one block is still queued; otherwise it writes another block.
                    int tmpScanLength = 0;
                    if (this is DoDaqController)
                    {
                        if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers)
                            tmpScanLength = m_samplesToRegenPerChannel; //If DIO32 then scan length = samples per channel since DIO32 has 1 channel
                        else
                            tmpScanLength = m_samplesToRegenPerChannel * channelCount;
                    }
                    else //If AO is using hw pacing...
                        tmpScanLength = m_samplesToRegenPerChannel * channelCount;

                    // if the current index has not moved or we are using nonStreamedIO or we have enough room for the
                    // regenerated data sleep and give up time slot
                    if (this.currentIndex < 0 || this.nonStreamedIO || scanSpace > tmpScanLength)
                        Thread.Sleep(1);
                    else
                    {
                        // numTimes counts how often the device's read index has gone back to a
                        // lower value since the last write.
                        if (previousIndex > this.currentIndex)
                            numTimes++;

                        previousIndex = this.currentIndex;
                        // For a finite scan that has the Continuous option, output stops once
                        // ULBufferChannelCount times ScanCount reaches the starting baseline plus
                        // the requested samples; clearing TaskRunning ends the loop.
                        if (m_finiteScan && (this.options & GalsarenDaq.Options.Continuous) != 0 && ULBufferChannelCount * this.ScanCount >= this.initialScanCount + this.m_numberOfRequestedSamples)
                        {
                            this.ulSynchronizer.StopBackground(this.deviceID, functionType);
                            if (Status == GalsarenDaq.Status.Running)
                                this.Status = GalsarenDaq.Status.Idle;
                            this.TaskRunning = false;
                            this.AvailableSpace = 0;
                        }
                        else
                        {
                            // The device's current read index is published as the UL write index
                            // before the next block is written.
                            this.CurrentULWriteIndex = currentIndex;

                            if (m_regenerate)
                            {
                                bool tempbool = false;
                                if (m_finiteScan)
                                {
                                    if (CurrentWritePosition < m_numberOfRequestedSamples)
                                        RegenerateData(0, ref tempbool);
                                }
                                else
                                {
                                    RegenerateData(0, ref tempbool);
                                }

                            }

                            // Under run check
                            if (!underRunDetected && CheckUnderRun())
                            {
                                // The second underrun check runs after the block is written,
                                // without the position tests used at the top of the loop.
                                ProcessUnderRun();
                                underRunDetected = true;
                            }
                            Thread.Sleep(1);	// Used to avoid hogging CPU cycles (give this thread up to 1 ms to do somthing else if it needs to)
                        }
                    }

                }	// Check Task Running

                // An overrun error reported by the device after the loop is treated as an underrun
                // as well.
                if (this.ErrorCode == (int)EvbeTixErrorInfo.ErrorCodeList.overrun)
                {
                    this.ProcessUnderRun();
                    underRunDetected = true;
                }
                // After an underrun the device's received-sample count is cleared so that the next
                // scan does not test against a stale value.
                if (underRunDetected)
                {
                    this.TotalSamplesPerChannelReceivedByDevice = 0;
                }

                if (this.m_regenerate && this.UnderRun)
                    this.RaiseErrorOccuredEvent();

                // deferWrite goes back to true and taskDone is set for the next scan.
                TaskRunning = false;
                this.taskDone = true;
                deferWrite = true;

                this.CurrentULWriteIndex = 0;

                AutoStatus = false;

                // For Finite Scans Fire FiniteScanAcquisitionDoneEvent and AvailableSpaceEvent
                if (m_finiteScan)
                {
                    //unlock any waiting threads in synchronization manager
                    RaiseFiniteAcquisitionStoppedEvent();
                    // For finite scans AvailableSpace is cleared after the stopped event is
                    // raised.
                    this.AvailableSpace = 0;
                }
            }	// End: unsafe
        }	// End: UpdateWriteBufferThread

        /// <summary>
        /// Reports an underrun when the device has received more than one first-write block beyond
        /// what the host has written. With m_firstWriteBlockSize 100 and CurrentWritePosition 1000,
        /// a received count of 1150 returns true and 1080 returns false. The last received count
        /// and difference are kept in fields each time it is called.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected bool CheckUnderRun()
        {
            //check to see if the HW has xfered all the data from the FIFO buffer
            int diff = CurrentWritePosition - TotalSamplesPerChannelReceivedByDevice;

            this.lastTotalSamplesPerChannelReceivedByDevice = this.TotalSamplesPerChannelReceivedByDevice;
            this.lastDiff = diff;

            // The second test rejects a lead of 0x70000000 or more.
            if (this.TotalSamplesPerChannelReceivedByDevice - this.m_firstWriteBlockSize > this.CurrentWritePosition
                && this.TotalSamplesPerChannelReceivedByDevice - this.CurrentWritePosition < 0x70000000)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes one regeneration block from m_regenerateBuffer into the circular buffer, starting
        /// at BufferWriteIndex and only into entries the device has already read, up to
        /// currentIndex. It loops until the whole block is written, the scan stops, or timeOut
        /// milliseconds pass when timeOut is positive. Once a finite scan's requested samples are
        /// all out, the free span is zero-filled instead. At the end it stores the new write index
        /// and updates the position counters.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected unsafe void RegenerateData(int timeOut, ref bool timedOut)
        {
            // numSamples is a working copy of the write index; BufferWriteIndex itself changes
            // only at the end.
            int numSamples = BufferWriteIndex;
            int numSamplesPerChannel;

            // Despite its name, numSamplesPerChannel is the total number of entries still to write
            // for this block: samples per channel times channelCount, or just the per-channel
            // count for digital controllers.
            if (this is DoDaqController)
                numSamplesPerChannel = m_samplesToRegenPerChannel;
            else
                numSamplesPerChannel = channelCount * m_samplesToRegenPerChannel;

            // Each 32-bit digital sample takes two ushort entries, so the entry count doubles.
            if (this.FunctionType == GalsarenDaq.FunctionType.Do && this.digitalWidth == PortWidth.ThirtyTwoBits)
                numSamplesPerChannel = numSamplesPerChannel * 2;

            // The position before this block is kept so that the underrun test in
            // UpdateWriteBufferThread can see whether writing has moved forward.
            PreviousWritePosition = CurrentWritePosition;

            timedOut = false;
            // The stopwatch is started only when a positive timeout is given, and it times the
            // whole call rather than each pass.
            if (timeOut > 0)
            {
                m_timeOutStopwatch.Reset();
                m_timeOutStopwatch.Start();
            }
            
            int arrayIndex = 0;
            ushort stopDataValue = 0;

            unsafe
            {
                ushort* memoryPointer = (ushort*)memory.Handle;
                int samplesToCopy = 0;
                int prevCurrIndex = -1;
                // The monitor is held for the whole copy so WriteToBufferWhileRunning cannot
                // refill m_regenerateBuffer while it is being read.
                Monitor.Enter(m_regenMonitor);

                do
                {
                    if (numSamplesPerChannel > 0)
                        UpdateStatus();

                    // Wait until the Updatethread has passed data to the HW
                    if (currentIndex != prevCurrIndex)
                    {
                        //samples to copy is the numSamples available after the BufferWriteIndex
                        if (numSamples >= currentIndex)
                            samplesToCopy = this.totalCount - numSamples;
                        else
                            samplesToCopy = currentIndex - numSamples;

                        // The free span runs from the write index to the end of the buffer when
                        // the device's read index is at or behind it, otherwise up to the read
                        // index. With totalCount 1000, write index 900 and currentIndex 300, 100
                        // entries are copied first; the index then wraps to 0 and the next pass
                        // copies up to 300.
                        if (samplesToCopy > 0)
                        {
                            //check to see if this is the last of the regnerated data, if so fill rest of the buffer with 0s so beyond scan has 0
                            if (m_finiteScan && m_totalNumberOfSamplesWritten >= channelCount * m_numberOfRequestedSamples)
                            {
                                //Let's zero-out the data. The reason: if DIO-Continuous is stopped and then resumed without notice
                                //(because we pass null here after the last output sample is regenerated), we don't want to keep
                                //rewriting the output data that may or may not be new anymore.

                                IntPtr startPtr = new IntPtr(memoryPointer + numSamples);
                                // The byte count is twice the sample count because each entry is a
                                // 2-byte ushort.
                                memset(startPtr, stopDataValue, samplesToCopy * 2);
                            }
                            else
                            {

                                // Each pass writes the smaller of the free span and what remains
                                // of the block.
                                int sampsToWrite = samplesToCopy < numSamplesPerChannel ? samplesToCopy : numSamplesPerChannel;
                                //copy the data to the buffer
                                short[] dataAhead = new short[sampsToWrite];
                                // The offset into m_regenerateBuffer is arrayIndex * 2 because
                                // Buffer.BlockCopy counts bytes; the ushort data is copied bit for
                                // bit into a short array for Marshal.Copy.
                                Buffer.BlockCopy(m_regenerateBuffer, arrayIndex * 2, dataAhead, 0, sampsToWrite * 2);

                                // For 32-bit digital transfers the write index counts samples, so
                                // the entry offset is doubled.
                                int bufferIndex = numSamples;
                                if(this is DoDaqController && this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers)
                                {
                                    bufferIndex = bufferIndex * 2;
                                }

                                IntPtr dataPtr = new IntPtr(memoryPointer + bufferIndex);
                                Marshal.Copy(dataAhead, 0, dataPtr, sampsToWrite);
                                arrayIndex = arrayIndex + sampsToWrite;

                                // For 32-bit digital transfers the write index moves by a whole
                                // block of samples per channel, not by the number of entries
                                // copied.
                                if (this is DoDaqController)
                                {
                                    if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers)
                                    {
                                        numSamples += m_samplesToRegenPerChannel;
                                    }
                                    else
                                        numSamples += sampsToWrite;

                                }
                                else
                                    numSamples += sampsToWrite;

                                // This running total decides when a finite scan has written all
                                // its samples and the zero-fill branch takes over.
                                this.m_totalNumberOfSamplesWritten += sampsToWrite;

                                // The per-channel write position moves by the entries written
                                // divided by the number of channels: 200 entries across 2 analog
                                // channels add 100. Digital output divides by
                                // ChannelCodeList.Count, and combined output divides by the analog
                                // plus digital channel count.
                                if (FunctionType == GalsarenDaq.FunctionType.Do)
                                {
                                    if (this.digitalWidth == PortWidth.SixteenBits && this.ChannelCodeList.Count == 2 ||
                                        this.digitalWidth == PortWidth.ThirtyTwoBits && this.ChannelCodeList.Count == 2)
                                    {
                                        CurrentWritePosition += sampsToWrite / (ChannelCodeList.Count);
                                    }
                                    else
                                        CurrentWritePosition += sampsToWrite / (ChannelCodeList.Count);
                                }
                                else if (FunctionType == GalsarenDaq.FunctionType.Compo)
                                {
                                    CurrentWritePosition += (sampsToWrite) / (this.aoChannelCount + this.doChannelCount);
                                }
                                else
                                    CurrentWritePosition += (sampsToWrite) / ChannelInfoList.Count;

                                // Digital controllers wrap when the index times the channel count
                                // reaches totalCount; other controllers wrap at totalCount itself.
                                if (this is DoDaqController)
                                {
                                    if ((numSamples * ChannelCodeList.Count) >= totalCount)
                                        numSamples -= (totalCount / ChannelCodeList.Count);
                                }
                                else
                                {
                                    if (numSamples >= totalCount)
                                        numSamples -= totalCount;
                                }

                                // When the remaining count reaches zero the block is complete and
                                // the loop ends early.
                                numSamplesPerChannel -= sampsToWrite;

                                if (numSamplesPerChannel == 0)
                                    break;
                            }

                            // The timeout is checked only after a pass that had free space; the
                            // loop then ends with timedOut set.
                            if (timeOut > 0)
                            {
                                if (this.m_timeOutStopwatch.ElapsedMilliseconds >= timeOut)
                                {
                                    timedOut = true;
                                    break;
                                }
                            }
                        }
                        else
                            Thread.Sleep(1);	// Used to avoid hogging CPU cycles (give this thread up to 1 ms to do somthing else if it needs to)
                    }	// Check Current Index Changed

                } while (this.Status == GalsarenDaq.Status.Running && this.TaskRunning && numSamplesPerChannel > 0 && !timedOut);

                // The monitor is released before the shared counters and the write index are
                // updated.
                Monitor.Exit(m_regenMonitor);
            }// End: unsafe

            // A full block of samples per channel is added even if the loop stopped early.
            SamplesWrittenSinceStart += m_samplesToRegenPerChannel;
            CheckCurrentWritePosition();
            // Only now is the new write index published, for the next block and for the space
            // calculation in UpdateWriteBufferThread.
            BufferWriteIndex = numSamples;
            this.m_regenComplete = true;
        }

        /// <summary>
        /// Writes a uint block into the circular buffer before a scan starts, allocating the buffer
        /// to fit the data. It advances the write index and position and, when regenerating, copies
        /// the block into m_regenerateBuffer. It returns samples per channel, or 0 if the task is
        /// running with a write-buffer overflow or if allocation fails.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileIdle(uint[,] scanData)
        {
            swPacerStopWatch.Start();
            int samplesWritten = 0;
            m_checkTaskRunningWhileGenerating = false;
            m_overwritingOldScanData = false;

            // Only the first idle write after construction resets the indices, so later idle
            // writes add to what is already in the buffer.
            if (this.m_firstWriteWhileIdle)
            {
                BufferWriteIndex = 0;
                CurrentWritePosition = 0;
                m_firstWriteWhileIdle = false;
            }

            // clear FifoError flag
            if (this.TaskRunning && this.ErrorCode == (int)ULDAQDIAG_FLAGS.ULDIAAG_USB_WRITE_BUFFER_OVERFLOW)
                return 0;

            // An error from an earlier scan is cleared here, unless it was the overflow case
            // above, which returns with the error still set.
            this.ErrorCode = (int)ULDAQDIAG_FLAGS.ULDIAAG_SUCCESS;

            // The buffer is sized from the total element count, channels times samples; allocation
            // failures are reported through ErrorCode.
            SetBufferSizeAndAllocate(scanData.Length);

            if (ErrorCode != (int)ULDAQDIAG_FLAGS.ULDIAAG_SUCCESS)
                return 0;

            unsafe
            {
                int numScans = scanData.GetLength(1);
                // TransferScanDataToULBuffer writes from the current write index, and ulStartIndex
                // is wrapped into range afterwards.
                int ulStartIndex = BufferWriteIndex;
                this.PreviousWritePosition = this.CurrentWritePosition;
                TransferScanDataToULBuffer(scanData, (IntPtr)memory.Handle, ref ulStartIndex);
                if (ulStartIndex >= this.totalCount)
                    ulStartIndex = ulStartIndex - this.totalCount;

                // The return value counts samples per channel, not total elements.
                samplesWritten = samplesWritten + numScans;
                // The write index moves by channels times samples and wraps once: 2 channels × 300
                // samples from index 800 with totalCount 1000 gives 1400, stored as 400.
                if (this.FunctionType == GalsarenDaq.FunctionType.Do)
                {
                    if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers)
                        BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;
                    else
                        BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;
                }
                else
                    BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;

                if (BufferWriteIndex >= this.totalCount)
                    BufferWriteIndex = BufferWriteIndex - this.totalCount;

                if(FunctionType == GalsarenDaq.FunctionType.Do)
                {
                    if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers)
                        this.CurrentWritePosition += numScans;
                    else
                        this.CurrentWritePosition += numScans;
                }
                else
                    CurrentWritePosition += numScans;
                
                CheckCurrentWritePosition();
                // Assignment, not addition: the running count restarts from this block.
                SamplesWrittenSinceStart = numScans;
                m_idleWriteCount = this.CurrentWritePosition;

                // A finite scan copies the block from the start of the buffer. A continuous scan
                // copies from the write index minus the samples per channel; a negative start is
                // wrapped from the end by UpdateRegenBuffer.
                if (m_regenerate)
                {
                    if (m_finiteScan)
                    {
                        UpdateRegenBuffer(0);
                    }
                    else
                    {
                        if(this.digitalWidth == PortWidth.ThirtyTwoBits)
                            UpdateRegenBuffer(BufferWriteIndex - (scanData.GetLength(1)));
                        else if(this.digitalWidth == PortWidth.SixteenBits)
                        {
                            if(this.supports16BitDioTransfers)
                            {
                                if (this.ChannelCodeList.Count == 1)
                                    UpdateRegenBuffer(BufferWriteIndex - (scanData.GetLength(1)));
                                else
                                    UpdateRegenBuffer(BufferWriteIndex - (scanData.GetLength(1)));
                            }
                            else
                            {
                                UpdateRegenBuffer(BufferWriteIndex - (scanData.GetLength(1)));
                            }

                        }
                        else
                            UpdateRegenBuffer(BufferWriteIndex - (scanData.GetLength(1)));
                    }
                }

                // The device has received nothing yet, so the underrun test starts from zero.
                this.TotalSamplesPerChannelReceivedByDevice = 0;
                m_bufferWrittenBeforeStart = true;

                if (samplesWritten > 0)
                    m_outputBufferEmpty = false;

                // Clearing this makes UpdateWriteBufferThread prime one regenerated block before
                // it starts waiting for the scan.
                m_useStartBuffer = false;
                return samplesWritten;
            }	// End unsafe
        }

        /// <summary>
        /// Same sequence as the uint idle write, for float data.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileIdle(float[,] scanData)
        {
            swPacerStopWatch.Start();
            int samplesWritten = 0;
            m_checkTaskRunningWhileGenerating = false;
            m_overwritingOldScanData = false;

            if (this.m_firstWriteWhileIdle)
            {
                BufferWriteIndex = 0;
                CurrentWritePosition = 0;
                m_firstWriteWhileIdle = false;
            }

            // clear FifoError flag
            if (this.TaskRunning && this.ErrorCode == (int)ULDAQDIAG_FLAGS.ULDIAAG_USB_WRITE_BUFFER_OVERFLOW)
                return 0;

            this.ErrorCode = (int)ULDAQDIAG_FLAGS.ULDIAAG_SUCCESS;

            SetBufferSizeAndAllocate(scanData.Length);

            if (ErrorCode != (int)ULDAQDIAG_FLAGS.ULDIAAG_SUCCESS)
                return 0;
            unsafe
            {
                int numScans = scanData.GetLength(1);
                int ulStartIndex = BufferWriteIndex; 
                this.PreviousWritePosition = this.CurrentWritePosition;
                TransferScanDataToULBuffer(scanData, (IntPtr)memory.Handle, ref ulStartIndex);
                if (ulStartIndex >= this.totalCount)
                    ulStartIndex = ulStartIndex - this.totalCount;


                samplesWritten = samplesWritten + numScans;

                // For digital output with 32-bit or 16-bit wide transfers, each sample takes two
                // entries, so 1 channel × 100 scans moves the index by 200.
                if (this.FunctionType == GalsarenDaq.FunctionType.Do)
                {
                    if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers ||
                        this.digitalWidth == PortWidth.SixteenBits && this.supports16BitDioTransfers)
                        BufferWriteIndex = BufferWriteIndex + (this.ULBufferChannelCount * numScans) * 2;
                    else
                        BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;
                }
                else
                    BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;

                if (BufferWriteIndex >= this.totalCount)
                    BufferWriteIndex = BufferWriteIndex - this.totalCount;

                if (FunctionType == GalsarenDaq.FunctionType.Do)
                {
                    if(this.digitalWidth == PortWidth.ThirtyTwoBits)
                        CurrentWritePosition += numScans;
                    else
                        CurrentWritePosition += numScans;
                }
                else
                    CurrentWritePosition += numScans;

                CheckCurrentWritePosition();
                SamplesWrittenSinceStart = numScans;
                m_idleWriteCount =  this.CurrentWritePosition;

                // Unlike the uint overload, the continuous start point subtracts the total element
                // count: with 2 channels × 100 samples and the write index at 200, the copy starts
                // at 0.
                if (m_regenerate)
                {
                    if (this.m_finiteScan)
                        UpdateRegenBuffer(0);
                    else
                        UpdateRegenBuffer(BufferWriteIndex - (scanData.Length));
                }

                this.TotalSamplesPerChannelReceivedByDevice = 0;
                m_bufferWrittenBeforeStart = true;

                if (samplesWritten > 0)
                    m_outputBufferEmpty = false;

                m_useStartBuffer = false;
                return samplesWritten;

            }	// End unsafe
        }

        /// <summary>
        /// Same sequence as the float idle write, for double data.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileIdle(double[,] scanData)
        {
            swPacerStopWatch.Start();
            int samplesWritten = 0;
            m_checkTaskRunningWhileGenerating = false;
            m_overwritingOldScanData = false;

            if (this.m_firstWriteWhileIdle)
            {
                BufferWriteIndex = 0;
                CurrentWritePosition = 0;
                m_firstWriteWhileIdle = false;
            }

            // clear FifoError flag
            if (this.TaskRunning && this.ErrorCode == (int)ULDAQDIAG_FLAGS.ULDIAAG_USB_WRITE_BUFFER_OVERFLOW)
                return 0;

            this.ErrorCode = (int)ULDAQDIAG_FLAGS.ULDIAAG_SUCCESS;

            SetBufferSizeAndAllocate(scanData.Length);

            if (ErrorCode != (int)ULDAQDIAG_FLAGS.ULDIAAG_SUCCESS)
                return 0;
            unsafe
            {
                int numScans = scanData.GetLength(1);
                int ulStartIndex = BufferWriteIndex;
                this.PreviousWritePosition = this.CurrentWritePosition;
                TransferScanDataToULBuffer(scanData, (IntPtr)memory.Handle, ref ulStartIndex);
                if (ulStartIndex >= this.totalCount)
                    ulStartIndex = ulStartIndex - this.totalCount;


                samplesWritten = samplesWritten + numScans;

                // Doubled advance for digital output with 32-bit or 16-bit wide transfers, as in
                // the float overload.
                if (this.FunctionType == GalsarenDaq.FunctionType.Do)
                {
                    if (this.digitalWidth == PortWidth.ThirtyTwoBits && this.supports32BitDioTransfers ||
                        this.digitalWidth == PortWidth.SixteenBits && this.supports16BitDioTransfers)
                        BufferWriteIndex = BufferWriteIndex + (this.ULBufferChannelCount * numScans) * 2;
                    else
                        BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;
                }
                else
                    BufferWriteIndex = BufferWriteIndex + this.ULBufferChannelCount * numScans;

                if (BufferWriteIndex >= this.totalCount)
                    BufferWriteIndex = BufferWriteIndex - this.totalCount;

                if (FunctionType == GalsarenDaq.FunctionType.Do)
                {
                    if (this.digitalWidth == PortWidth.ThirtyTwoBits)
                        CurrentWritePosition += numScans;
                    else
                        CurrentWritePosition += numScans;
                }
                else
                    CurrentWritePosition += numScans;

                CheckCurrentWritePosition();
                SamplesWrittenSinceStart = numScans;
                m_idleWriteCount =  this.CurrentWritePosition;

                // The regeneration block is copied from the start for finite scans, or from the
                // write index minus the total element count for continuous scans.
                if (m_regenerate)
                {
                    if (this.m_finiteScan)
                        UpdateRegenBuffer(0);
                    else
                        UpdateRegenBuffer(BufferWriteIndex - (scanData.Length));
                }

                this.TotalSamplesPerChannelReceivedByDevice = 0;
                m_bufferWrittenBeforeStart = true;

                if (samplesWritten > 0)
                    m_outputBufferEmpty = false;

                m_useStartBuffer = false;
                return samplesWritten;

            }	// End unsafe
        }

        /// <summary>
        /// Refills the circular buffer for a restarted scan, using the existing buffer and neither
        /// allocating it nor clearing ErrorCode. A finite scan writes from index 0 and a continuous
        /// one from the current write index. The write index is taken from where the transfer
        /// ended. The regeneration block is then copied as in the idle write, and samples per
        /// channel are returned.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferOnRestart(uint[,] scanData)
        {
            int samplesWritten = 0;
            m_checkTaskRunningWhileGenerating = false;

            unsafe
            {
                int numScans = scanData.GetLength(1); // get number of data values per channel

                // This is the only place m_firstWriteBlockSize is set: samples per channel for
                // digital controllers, total elements otherwise. It sets the size
                // UpdateRegenBuffer uses and the margin CheckUnderRun allows.
                if (this is DoDaqController)
                    m_firstWriteBlockSize = numScans;
                else
                    m_firstWriteBlockSize = scanData.Length;

                // A finite restart always rewrites from the beginning of the buffer; a continuous
                // one carries on from where writing stopped.
                int ulStartIndex = 0;
                if (!m_finiteScan)
                    ulStartIndex = BufferWriteIndex;

                PreviousWritePosition = CurrentWritePosition;
                TransferScanDataToULBuffer(scanData, (IntPtr)memory.Handle, ref ulStartIndex);
                if (ulStartIndex >= this.totalCount)
                    ulStartIndex = ulStartIndex - this.totalCount;
                // TransferScanDataToULBuffer moves ulStartIndex past the data it wrote, so after
                // wrapping it becomes the next write index.
                BufferWriteIndex = ulStartIndex;

                samplesWritten = samplesWritten + numScans;
                CurrentWritePosition += numScans;

                if (BufferWriteIndex >= this.totalCount)
                    BufferWriteIndex = BufferWriteIndex - this.totalCount;

                CheckCurrentWritePosition();
                m_idleWriteCount = this.CurrentWritePosition;

                // Same start points as the float and double idle writes: 0 for finite scans, the
                // write index minus the total element count for continuous ones.
                if (m_regenerate)
                {
                    if (this.m_finiteScan)
                        UpdateRegenBuffer(0);
                    else
                        UpdateRegenBuffer(BufferWriteIndex - (scanData.Length));
                }
                m_bufferWrittenBeforeStart = true;

                if (samplesWritten > 0)
                    m_outputBufferEmpty = false;

                m_useStartBuffer = false;
                return samplesWritten;

            }	// End unsafe
        }

        /// <summary>
        /// Float version of the restart refill; the steps and index rules match the uint overload.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferOnRestart(float[,] scanData)
        {
            int samplesWritten = 0;
            m_checkTaskRunningWhileGenerating = false;

            unsafe
            {
                int numScans = scanData.GetLength(1); // get number of data values per channel

                if (this is DoDaqController)
                    m_firstWriteBlockSize = numScans;
                else
                    m_firstWriteBlockSize = scanData.Length;

                int ulStartIndex = 0;
                if (!m_finiteScan)
                    ulStartIndex = BufferWriteIndex;

                PreviousWritePosition = CurrentWritePosition;
                TransferScanDataToULBuffer(scanData, (IntPtr)memory.Handle, ref ulStartIndex);
                if (ulStartIndex >= this.totalCount)
                    ulStartIndex = ulStartIndex - this.totalCount;
                BufferWriteIndex = ulStartIndex;

                samplesWritten = samplesWritten + numScans;
                CurrentWritePosition += numScans;

                if (BufferWriteIndex >= this.totalCount)
                    BufferWriteIndex = BufferWriteIndex - this.totalCount;

                CheckCurrentWritePosition();
                m_idleWriteCount = this.CurrentWritePosition;

                if (m_regenerate)
                {
                    if (this.m_finiteScan)
                        UpdateRegenBuffer(0);
                    else
                        UpdateRegenBuffer(BufferWriteIndex - (scanData.Length));
                }
                m_bufferWrittenBeforeStart = true;

                if (samplesWritten > 0)
                    m_outputBufferEmpty = false;

                m_useStartBuffer = false;
                return samplesWritten;

            }	// End unsafe
        }

        /// <summary>
        /// Double version of the restart refill; the steps and index rules match the uint overload.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferOnRestart(double[,] scanData)
        {
            int samplesWritten = 0;
            m_checkTaskRunningWhileGenerating = false;

            unsafe
            {
                int numScans = scanData.GetLength(1); // get number of data values per channel

                if (this is DoDaqController)
                    m_firstWriteBlockSize = numScans;
                else
                    m_firstWriteBlockSize = scanData.Length;

                int ulStartIndex = 0;
                if (!m_finiteScan)
                    ulStartIndex = BufferWriteIndex;

                PreviousWritePosition = CurrentWritePosition;
                TransferScanDataToULBuffer(scanData, (IntPtr)memory.Handle, ref ulStartIndex);
                if (ulStartIndex >= this.totalCount)
                    ulStartIndex = ulStartIndex - this.totalCount;
                BufferWriteIndex = ulStartIndex;

                samplesWritten = samplesWritten + numScans;
                CurrentWritePosition += numScans;

                if (BufferWriteIndex >= this.totalCount)
                    BufferWriteIndex = BufferWriteIndex - this.totalCount;

                CheckCurrentWritePosition();
                m_idleWriteCount =  this.CurrentWritePosition;

                if (m_regenerate)
                {
                    if (this.m_finiteScan)
                        UpdateRegenBuffer(0);
                    else
                        UpdateRegenBuffer(BufferWriteIndex - (scanData.Length));
                }
                m_bufferWrittenBeforeStart = true;

                if (samplesWritten > 0)
                    m_outputBufferEmpty = false;

                m_useStartBuffer = false;
                return samplesWritten;

            }	// End unsafe
        }

        /// <summary>
        /// Converts float data into m_regenerateBuffer during a running scan. Without regeneration
        /// it writes the block out at once through RegenerateData, waiting up to timeOutValue
        /// milliseconds. With regeneration the block is left for UpdateWriteBufferThread to pick
        /// up. It returns samples per channel whether or not the write timed out, and sets
        /// BadUlBufferSize and returns 0 when the data holds more elements than the buffer.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileRunning(float[,] scanData, double timeOutValue, out bool timedOut)
        {
            if (scanData.Length > totalCount)
            {
                ErrorCode = (int)MccDaq.ErrorInfo.ErrorCode.BadUlBufferSize;
                timedOut = false;
                return 0;
            }

            m_timeOutStopwatch.Reset();
            m_timeOutStopwatch.Start();

            // The regeneration block grows when it is too small for the data and is never made
            // smaller here.
            if (m_regenerateBuffer == null || m_regenerateBuffer.Length < scanData.Length)
                m_regenerateBuffer = new ushort[scanData.Length];

            m_samplesToRegenPerChannel = scanData.GetLength(1);  // Gets the number of samples per channel
            int samplesWritten = 0;
            timedOut = false;

            int numScans = scanData.GetLength(0);
            int regen_index = 0;

            // The monitor keeps RegenerateData from reading the block while it is being refilled.
            Monitor.Enter(m_regenMonitor);

            // Generate software input range limts here
            #region Generate SW Input Range Limits
            for (int i = 0; i < m_samplesToRegenPerChannel; i++)
            {
                // Samples are stored interleaved, one sample for every channel in channelIndexes
                // order before the next sample: 2 channels a and b with 3 samples give a0, b0, a1,
                // b1, a2, b2.
                for (int channel = 0; channel < channelCount; channel++)
                {
                    // The break leaves only the channel loop, so the outer loop goes on to the
                    // next sample index.
                    if (this.m_checkTaskRunningWhileGenerating == true && !this.TaskRunning)
                        break;

                    // Convert to raw data values
                    this.channelInfo = ChannelInfoList[channelIndexes[channel]];

                    // Scaled values are converted to raw counts through GetRawDataValue for that
                    // channel; values not in scaled form are cast to ushort as they are.
                    if (this.DataFormat == DataFormat.Scaled)
                    {
                        m_regenerateBuffer[regen_index++] = GetRawDataValue(scanData[channelInfo.DataIndex, i], channel);
                        continue;
                    }
                    else
                    {
                        m_regenerateBuffer[regen_index++] = (ushort)scanData[channelInfo.DataIndex, i];
                    }
                }
            }
            Monitor.Exit(m_regenMonitor);
            #endregion Generate SW Input Range Limits

            // Cleared here and set again by RegenerateData when a block finishes writing.
            this.m_regenComplete = false;

            // The timeout is cast to int, so a fractional millisecond value is truncated.
            if (!m_regenerate)
            {
                RegenerateData((int)timeOutValue, ref timedOut);
            }
            samplesWritten = m_samplesToRegenPerChannel;

            return samplesWritten;
        }

        /// <summary>
        /// Double version of the running write; the conversion, interleaving and return value match
        /// the float overload.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int WriteToBufferWhileRunning(double[,] scanData, double timeOutValue, out bool timedOut)
        {
            if (scanData.Length > totalCount)
            {
                ErrorCode = (int)MccDaq.ErrorInfo.ErrorCode.BadUlBufferSize;
                timedOut = false;
                return 0;
            }

            m_timeOutStopwatch.Reset();
            m_timeOutStopwatch.Start();

            if (m_regenerateBuffer == null || m_regenerateBuffer.Length < scanData.Length)
                m_regenerateBuffer = new ushort[scanData.Length];

            m_samplesToRegenPerChannel = scanData.GetLength(1);  // Gets the number of samples per channel
            int samplesWritten = 0;
            timedOut = false;

            int numScans = scanData.GetLength(0);
            int regen_index = 0;

            Monitor.Enter(m_regenMonitor);

           // Generate software input range limts here
            #region Generate SW Input Range Limits
            for (int i = 0; i < m_samplesToRegenPerChannel; i++)
            {
                for (int channel = 0; channel < channelCount; channel++)
                {
                    if (this.m_checkTaskRunningWhileGenerating == true && !this.TaskRunning)
                        break;

                    // Convert to raw data values
                    this.channelInfo = ChannelInfoList[channelIndexes[channel]];

                    if (this.DataFormat == DataFormat.Scaled)
                    {
                        m_regenerateBuffer[regen_index++] = GetRawDataValue(scanData[channelInfo.DataIndex, i], channel);
                        continue;
                    }
                    else
                    {
                        m_regenerateBuffer[regen_index++] = (ushort)scanData[channelInfo.DataIndex, i];
                    }
                }
            }
            Monitor.Exit(m_regenMonitor);
            #endregion Generate SW Input Range Limits

            this.m_regenComplete = false;

            if (!m_regenerate)
            {
                RegenerateData((int)timeOutValue, ref timedOut);
            }
            samplesWritten = m_samplesToRegenPerChannel;

            return samplesWritten;
        }

        /// <summary>
        /// The base version copies nothing and leaves the index as passed in; derived controllers
        /// override it to write the data into the unmanaged buffer and move the index past it.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected virtual void TransferScanDataToULBuffer(uint[,] scanData, IntPtr ulMemoryHandle, ref int ulBufferIndex)
        {
            ulBufferIndex = ulBufferIndex; 
            //ulBufferIndex updated in derived classes
        }

       /// <summary>
       /// Float version of the base transfer; it copies nothing and leaves the index unchanged.
       /// </summary>
       [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected virtual void TransferScanDataToULBuffer(float[,] scanData, IntPtr ulMemoryHandle, ref int ulBufferIndex)
        { 
            ulBufferIndex = ulBufferIndex; 
            //ulBufferIndex updated in derived classes
        }

       /// <summary>
       /// Double version of the base transfer; it copies nothing and leaves the index unchanged.
       /// </summary>
       [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected virtual void TransferScanDataToULBuffer(double[,] scanData, IntPtr ulMemoryHandle, ref int ulBufferIndex)
        { 
            ulBufferIndex = ulBufferIndex; 
            //ulBufferIndex updated in derived classes
        }

        /// <summary>
        /// Stops output after an underrun: it sets the flag, refreshes status, stops the background
        /// operation, and records a write-buffer overflow unless an overrun error is already set.
        /// It then resets the indices and clears TaskRunning and UpdateWriteBuffer, which ends
        /// UpdateWriteBufferThread's loop.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void ProcessUnderRun()
        {	
            // indicates an underrun
            UnderRun = true;

            UpdateStatus();

            ulSynchronizer.StopBackground(this.deviceID, functionType);

            // The error code is changed under errorCodeMutex so that another thread cannot replace
            // it between the test and the assignment.
            this.errorCodeMutex.WaitOne();

            if (ErrorCode != (int)EvbeTixErrorInfo.ErrorCodeList.overrun)
                ErrorCode = (int)ULDAQDIAG_FLAGS.ULDIAAG_USB_WRITE_BUFFER_OVERFLOW;

            this.errorCodeMutex.ReleaseMutex();

            // The write indices go back to zero so that the next write starts at the beginning of
            // the buffer.
            BufferWriteIndex = 0;
            CurrentULWriteIndex = 0;

            TaskRunning = false;

            UpdateWriteBuffer = false;
        }

        /// <summary>
        /// Refreshes status and publishes the device's current read index as AvailableSpace, then
        /// sets AvailableSpaceUpdated for any thread waiting on it; numberOfSamples is not read.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected int GetAvailableSpace(int numberOfSamples)
        {
            int space = 0;

            UpdateStatus();
            AvailableSpace = this.currentIndex;
            AvailableSpaceUpdated = true;

            return Math.Max(0, space);
        }

        /// <summary>
        /// Marks both software-paced buffers empty and points both the writer and the reader at the
        /// alpha buffer, so the next transfer starts from the same buffer on both sides.
        /// </summary>
        public override void ResetSwPacedOutputBuffers()
        {
            AlphaEmpty = true;
            BetaEmpty = true;
            writeAlphaBuffer = true;
            readAlphaBuffer = true;

        }

        /// <summary>
        /// Prepares a single-value write: clears taskDone and both position counters, then marks
        /// the controller Running.
        /// </summary>
        public override void PrepareSingleIO()
        {
            this.taskDone = false;
            this.CurrentWritePosition = 0;
            this.TotalSamplesPerChannelReceivedByDevice = 0;

            this.Status = GalsarenDaq.Status.Running;
        }

        /// <summary>
        /// Ends a single-value write by setting taskDone and returning status to Idle.
        /// </summary>
        public override void EndSingleIO()
        {
            this.taskDone = true;
            this.Status = GalsarenDaq.Status.Idle;
        }

    }
}
