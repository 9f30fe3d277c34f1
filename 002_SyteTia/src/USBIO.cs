using System;
using System.Management;
using System.Threading;
using MccDaq;
using System.IO;
using System.Linq;

namespace SyteTia
{
    public class USBIO : InterfaceIO
    {
        // Get a new MccBoard object for Board 0
        private MccDaq.MccBoard DaqBoard;

        // This class reads inputs in the +-2.5V range. Note that other board's range configuration may not be the same
        private const MccDaq.Range BOARDRANGE = Range.Bip2Pt5Volts;

        // Aquisition vars
        private Thread acqThread;
        // Data acquired
        private IntPtr acqDataMemoryHandle;
        private MccDaq.DigitalLogicState[] digLogState;
        private Mutex dataMutex; // we use this mutex to prevent an unwanted read of data when refreshing it!
        private UInt16[] rawDatas;

        // Error flags
        private MineNoFlagEnum lastFlag;   // internal storage of the last flag
        private const int NO_USB_DEVICE_ERROR = 343;
        private const int PROCCESS_BUSY = 90;

        // Constants data
        private const MccDaq.DigitalPortType DIGITAL_IO_PORT = DigitalPortType.FirstPortA;
        private const MccDaq.DigitalPortType DIGITAL_OUTPUT_CONFIG_PORT = DigitalPortType.FirstPortB;
        private const int OUTPUT_PORT_OFFSET = 8;

        /// <summary> Initialise the library with version definition and create new objects / fields
        /// 
        /// </summary>
        public USBIO()
        {
            /// Declare UL Revision Level for library version
            float RevLevel;
            float VxdRevLevel = 0f;
            MccDaq.MccService.GetRevision(out RevLevel, out VxdRevLevel);
            // Initiate error handling by declaring the revision level reported by the library
            MccDaq.MccService.DeclareRevision(ref RevLevel);

            // Internal storage of last flag
            this.lastFlag = MineNoFlagEnum.NO_ERROR;

            // Process not running yet
            this.processRunning = false;

            // Get new objects ready
            this.DaqBoard = new MccDaq.MccBoard(0);
            this.acqThread = new Thread(acqLoop);
        }

        /// <summary>
        /// Returns false when port configuration fails; the reason is left in lastFlag for
        /// getFlags.
        /// </summary>
        public override Boolean startProcess()
        {
            // reset last flag
            this.lastFlag = MineNoFlagEnum.NO_ERROR;

            // stop just in case, and let the old thread end (it runs stopProcess as it aborts)
            // before the new board and thread are set
            if (this.acqThread.IsAlive)
            {
                stopProcess();
                this.acqThread.Join();
            }

            // get new objects
            this.DaqBoard = new MccDaq.MccBoard(0);

            // configure digital pins
            try
            {
                throwOnError(this.DaqBoard.DConfigPort(DIGITAL_IO_PORT, DigitalPortDirection.DigitalIn));
                throwOnError(this.DaqBoard.DConfigPort(DIGITAL_OUTPUT_CONFIG_PORT, DigitalPortDirection.DigitalOut));
            }
            catch (Exception ex)
            {
                // stop process, flag is captured internally
                stopProcess();
                return false;
            }

            // throwOnError records a flag without throwing on success, so this guards any non-zero
            // flag left from configuration.
            if (this.lastFlag != MineNoFlagEnum.NO_ERROR) return false;

            // create new mutex
            this.dataMutex = new Mutex(false);

            // Allocate Windows Buffer Memory for acquisition data
            this.acqDataMemoryHandle = MccDaq.MccService.WinBufAllocEx(NB_CHANNELS);
            // Six states: four digital inputs followed by the two digital outputs read back.
            this.digLogState = new MccDaq.DigitalLogicState[6];

            // start process
            this.acqThread = new Thread(acqLoop);
            this.processRunning = true;
            this.acqThread.Start();

            // wait for process to set the proper flag
            Thread.Sleep(50);

            return true;

        }

        private void acqLoop()
        {
            // initiate variables
            int AcquisitionSpeed = 250;
            int DataPt, Index;
            short Status;

            // init digital state temp placeholder
            MccDaq.DigitalLogicState currDigState = DigitalLogicState.Low;

            while (this.processRunning)
            {

                // The acquisition thread takes the mutex once before the first scan, while no data
                // exists yet, so readers block until the first buffer is copied.
                if (this.rawDatas == null) this.dataMutex.WaitOne(); // like lock but not a coroutine, we check if it's null, if so nobody is using it

                try
                {
                    // loading all channels with one acquisition
                    throwOnError(this.DaqBoard.AInScan(0, NB_CHANNELS - 1, NB_CHANNELS, ref AcquisitionSpeed, BOARDRANGE, this.acqDataMemoryHandle, ScanOptions.Background));
                    // load new digital states
                    // digital inputs
                    for (int i = 0; i < 4; i++)
                    {
                        throwOnError(DaqBoard.DBitIn(DIGITAL_IO_PORT, i, out currDigState));
                        digLogState[i] = currDigState;
                    }
                    // digital outputs (ports 8-9)
                    for (int i = 0; i < 2; i++)
                    {
                        // Output bits are read back on the same port, shifted by
                        // OUTPUT_PORT_OFFSET, so entries 4 and 5 of digLogState mirror DO0 and
                        // DO1.
                        throwOnError(DaqBoard.DBitIn(DIGITAL_IO_PORT, OUTPUT_PORT_OFFSET + i, out currDigState));
                        digLogState[4 + i] = currDigState;
                    }

                    // Wait for the acquisition to complete
                    throwOnError(this.DaqBoard.GetStatus(out Status, out DataPt, out Index, FunctionType.AiFunction));

                    // we read the status without issuing stop commands, then we give a pause
                    Thread.Sleep(100);

                    // Status stays non-zero while the background scan is running; checking
                    // processRunning too lets stopProcess end this wait without an exception.
                    while (this.processRunning && (Status != 0)) // adding second condition ensures normal exit with no exceptions
                    {
                        throwOnError(this.DaqBoard.GetStatus(out Status, out DataPt, out Index, FunctionType.AiFunction));
                        if (Status != 0) this.DaqBoard.StopBackground(FunctionType.AiFunction);
                    }
                    // The scan is stopped once more even after it reports idle, so the next
                    // AInScan starts on an idle board.
                    throwOnError(this.DaqBoard.StopBackground(FunctionType.AiFunction));
                }
                catch (Exception ex)
                {
                    // storing the last flag
                    stopProcess();
                }

                // From the second pass on the mutex is taken here instead, so the swap of rawDatas
                // and the event run while readers wait; each pass releases exactly once below.
                if (this.rawDatas != null) dataMutex.WaitOne(); // making sure that we've released the mutex only if us or other

                // acquire the entire array
                this.rawDatas = new UInt16[NB_CHANNELS];
                MccDaq.MccService.WinBufToArray(
                    this.acqDataMemoryHandle,       // memory handle
                    this.rawDatas,                  // destination array
                    0,                              // index of the first element in memory to copy 
                    NB_CHANNELS                   // number of array elements to copy
                );

                // fire the event handler
                onDataReady(EventArgs.Empty);

                // releasing mutex obtained either here or before during the "if" (should normally never enter there)
                dataMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Outputs are zeroed before processRunning is cleared, because setOutputs and
        /// toggleDigitalOutput do nothing once the process is stopped.
        /// </summary>
        public override void stopProcess()
        {

            // reset output values
            setOutputs(new float[2]);
            for (int i = 0; i < 2; i++) toggleDigitalOutput(i, false);

            this.processRunning = false;
            if (this.DaqBoard != null)
            {
                short status = 0;
                int curCount = 0;
                int curIndex = 0;
                this.DaqBoard.GetStatus(out status, out curCount, out curIndex,
                    FunctionType.AiFunction);
                // background operation still running
                if (status == 1)
                {
                    this.DaqBoard.StopBackground(FunctionType.AiFunction);
                }
            }
            this.DaqBoard = null;
            // Abort ends the thread even if it is blocked waiting on the mutex or the board.
            this.acqThread.Abort();
            GC.Collect();


        }

        public override float[] getInputs()
        {
            // Returns null when stopped or after any error, and also before the first scan has
            // completed.
            if (!this.processRunning || this.lastFlag != MineNoFlagEnum.NO_ERROR) return null;

            float[] parsedData = null;

            dataMutex.WaitOne();

            // download data
            if (this.rawDatas != null)
            {

                // now treat the array to parse the analog values
                parsedData = new float[this.rawDatas.Length];
                for (int i = 0; i < this.rawDatas.Length; i++)
                {
                    // UNiT conversion
                    DaqBoard.ToEngUnits(BOARDRANGE, rawDatas[i], out parsedData[i]);
                }
            }
            dataMutex.ReleaseMutex();

            return parsedData;
        }

        public override void setOutputs(float[] voltOutputs)
        {
            // do not go if process is not running, or if there has been an error
            // this prevents locks
            if (!this.processRunning || this.lastFlag != MineNoFlagEnum.NO_ERROR) return;

            // set outputs
            if (voltOutputs.Length == NB_OUTPUTS)
            {
                for (int i = 0; i < NB_OUTPUTS; i++)
                {
                    // A negative value leaves that channel unchanged, which lets callers update
                    // one output only; arrays of the wrong length are ignored entirely.
                    if (voltOutputs[i] >= 0) // don't update if variable is negative
                        lastFlag = errorToFlag(DaqBoard.VOut(i, MccDaq.Range.Uni5Volts, voltOutputs[i], VOutOptions.Default));
                }
            }
        }

        public override void toggleDigitalOutput(int indexDO, bool digitalOutput)
        {
            // do not go if process is not running, or if there has been an error
            // this prevents locks
            if (!this.processRunning || this.lastFlag != MineNoFlagEnum.NO_ERROR) return;

            MccDaq.DigitalLogicState DigVar = DigitalLogicState.Low;
            DigVar = (DigitalLogicState)(digitalOutput ? 1 : 0);
            // indexDO 0 and 1 map to bits 8 and 9 of the same port used for the inputs.
            lastFlag = errorToFlag(DaqBoard.DBitOut(DIGITAL_IO_PORT, OUTPUT_PORT_OFFSET + indexDO, DigVar));


        }

        public override bool[] getDigitalInputs()
        {
            // do not go if process is not running, or if there has been an error
            // this prevents locks
            if (!this.processRunning || this.lastFlag != MineNoFlagEnum.NO_ERROR) return null;

            dataMutex.WaitOne();
            bool[] convDigLogState = null;
            if (this.digLogState != null)
            {
                convDigLogState = new bool[this.digLogState.Length];
                for (int i = 0; i < this.digLogState.Length; i++)
                    convDigLogState[i] = this.digLogState[i] == DigitalLogicState.High;
            }
            dataMutex.ReleaseMutex();

            return convDigLogState;
        }

        /// <summary>
        /// Library codes with no dedicated flag become UNKNOWN_ERROR.
        /// </summary>
        private static MineNoFlagEnum errorToFlag(MccDaq.ErrorInfo err)
        {
            // it's safe to convert as we've chosen the return type consciously
            switch ((int)err.Value)
            {
                case (int)MccDaq.ErrorInfo.ErrorCode.NoErrors:
                    return MineNoFlagEnum.NO_ERROR;
                case ((int)MccDaq.ErrorInfo.ErrorCode.BadBoardNumber):
                    return MineNoFlagEnum.BAD_BOARD_NUMBER;
                case (USBIO.NO_USB_DEVICE_ERROR):
                    return MineNoFlagEnum.NO_USB_DEVICE_DETECTED;
                case (USBIO.PROCCESS_BUSY):
                    return MineNoFlagEnum.PROCESS_CANT_REACH_DEVICE;
                default:
                    return MineNoFlagEnum.UNKNOWN_ERROR;
            }
        }

        /// <summary>
        /// Success clears lastFlag, so one good call wipes out an earlier error; any failure sets
        /// the flag and throws with the library message.
        /// </summary>
        private void throwOnError(MccDaq.ErrorInfo err)
        {
            if (err.Value == MccDaq.ErrorInfo.ErrorCode.NoErrors)
            {
                this.lastFlag = MineNoFlagEnum.NO_ERROR;
                return;
            }
            this.lastFlag = errorToFlag(err);
            throw new Exception(err.Message);
        }

        /// <summary> Export last flag
        /// 
        /// </summary>
        /// <returns>last flag</returns>
        public override MineNoFlagEnum getFlags()
        {
            return this.lastFlag;
        }

        /// <summary>
        /// Detects the presence of a module based on the 02 module ID
        /// </summary>
        /// <returns>True if the module was detected, false otherwise</returns>
        public static Boolean moduleDetected()
        {
            var usbDevices = new ManagementObjectSearcher("Select * From Win32_USBControllerDevice");

            // detect module number 02 IDs via its VID and PID, note that if no modules have been plugged then no cb.cfg file
            // may exist, its visibility is thus not guaranteed
            foreach (ManagementObject usbDevice in usbDevices.Get())
            {
                String DependentEntry = (String)usbDevice.GetPropertyValue("Dependent");
                // Only the USB-1208FS-Plus ID string counts as the module; only the first matching
                // device is handled.
                if (DependentEntry.Contains("VID_09DB&PID_00E8"))
                {
                    // open the cfg file only if the module is detected
                    String[] cb_file = File.ReadAllLines(@"C:\ProgramData\Measurement Computing\DAQ\CB.CFG");
                    // found the VID string, so index of PID is given with 18 offset. The PID gives the board number in hexadecimal, needs
                    // decimal conversion.
                    int misOpt0beginning = 18 + DependentEntry.LastIndexOf("VID_09DB&PID_00E8\\\\");
                    // Default line used if no Misc Option[0] line is found under a USB-1208FS-Plus
                    // block.
                    int misOpt0line = 22;
                    bool board_maker = false;
                    // search and replacement algorithm over the whole file
                    for (int iLine = 0; iLine < cb_file.Length; iLine++)
                    {
                        if (!board_maker)
                        {
                            // Marks being inside a USB-1208FS-Plus board block; "End Board" leaves
                            // it, so Misc Option lines of other boards are skipped.
                            board_maker = cb_file[iLine].Contains("Board Type: USB-1208FS-Plus");
                        }
                        else
                        {
                            if (cb_file[iLine].Contains("Misc Option[0]:"))
                            {
                                misOpt0line = iLine;
                                break;
                            }
                            else if (cb_file[iLine].Contains("End Board"))
                            {
                                board_maker = false;
                            }
                        }
                    }
                    // update board index for any USB-1208FS-Plus board
                    cb_file[misOpt0line] = "   Misc Option[0]: " + Int32.Parse(DependentEntry.Substring(misOpt0beginning + 5, 4), System.Globalization.NumberStyles.HexNumber).ToString();
                    cb_file[misOpt0line + 1] = "   Misc Option[1]: " + Int32.Parse(DependentEntry.Substring(misOpt0beginning + 1, 4), System.Globalization.NumberStyles.HexNumber).ToString();
                    // The whole config file is rewritten every time a module is detected.
                    File.WriteAllLines(@"C:\ProgramData\Measurement Computing\DAQ\CB.CFG", cb_file);
                    return true;
                }
            }
            return false;
        }
    }
}
