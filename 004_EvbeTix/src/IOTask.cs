/*
 * Runs one data-acquisition task on a single board: it builds a controller object for the task
 * type, validates and stores sample-clock timing, sets triggers on that controller, starts, waits
 * on and stops the scan, and maps controller error numbers to task error numbers. The expected
 * call order is constructor, CreateIOController, SetTiming or SetTimingWfm (whose success sets
 * m_hardwareTimingSet, which most trigger setters require), trigger setters, Start, WaitUntilDone
 * or IsTaskDone, Stop, then ClearTask. Most calls overwrite one shared m_errorInfo.ErrorCode,
 * which GetLastError and ErrorCode read and clear. Helpers expand channel strings, resize and
 * repack arrays, and keep an encoded trial record in the registry.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Microsoft.Win32;
using sys = System;
using ma = System.Math;
using System.Reflection;
using ir = System.Runtime.InteropServices;

#endregion Using directives

//CLSCompliantAttribute is false so that properties can return
//unsigned types.

namespace EvbeTix
{
    /// <summary>
    /// Public methods are virtual and the state fields are internal or protected, so derived task
    /// classes and other types in this assembly can read and change this state directly, outside
    /// the checks that SetTiming and Start make.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class IOTask
    {
        #region constructors / destructors

        /// <summary>
        /// Builds a task with no controller yet; CreateIOController must run before timing, trigger
        /// or start calls, and the trigger setters use the controller without testing for it.
        /// </summary>
        public IOTask()
        {
            try
            {
                // Any exception from the detection call is swallowed, leaving m_ulDetected at its
                // default false, so CreateIOController later reports 10140 instead of the
                // constructor throwing.
                m_ulDetected = DaqDevInfoApi.Instance.ULDetected();
            }
            catch
            {
            }
            // The error holder is built whether or not detection succeeded, because later methods
            // write their results into it.
            m_errorInfo = new TaskErrorInfo(this);

            // Defaults and the properties file are set up only when the library was found;
            // otherwise m_timing stays null and the timing fields keep their type defaults.
            if (m_ulDetected)
            {
                //Check if the product version file has been loaded and load if necessary
                if (ULPropsInfo.companyName == null || ULPropsInfo.companyName == string.Empty)
                {
                    // The file is read only while companyName is null or empty, and companyName is
                    // reached through the type, so once one task has loaded it, later tasks skip
                    // the read.
                    ULPropsInfo.ReadULPropsFile();
                }

                // Runs after the properties check so that a newly built task starts with finite,
                // unclocked timing.
                SetDefaults();
            }
        }

        #endregion constructors / destructors

        #region private methods

        /// <summary>
        /// Returns 0 after building the controller for TaskType on board BoardNumber, 10140 when
        /// the library was not detected, or 10001 when the board is not detected; on either failure
        /// m_taskController is left null.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int CreateIOController(int BoardNumber, IOTaskType TaskType)
        {
            //Set default error code to 0.
            m_errorInfo.ErrorCode = 0;
            // Any earlier controller reference is dropped here without Stop or Dispose; ClearTask
            // is the method that releases one.
            m_taskController = null;

            if (!m_ulDetected)
            {
                m_errorInfo.ErrorCode = 10140;
            }
            else
            {
                // Board presence is asked of GalsarenDaq on each call rather than cached, and the
                // answer is kept in m_boardDetected.
                m_boardDetected = GalsarenDaq.DeviceDetected(BoardNumber, false);
                //Create controller if device is detected.
                if (m_boardDetected)
                {
                    switch (TaskType)
                    {
                        case IOTaskType.AnalogInput:
                            // An analog input controller is created first so its DeviceType can be
                            // read; for device types 187 and 188 it is replaced by a
                            // ViTiDaqController on the same board.
                            m_taskController = new AiDaqController(BoardNumber);
                            if (m_taskController.DeviceType == 188 ||
                                m_taskController.DeviceType == 187)
                            {
                                m_taskController = new ViTiDaqController(BoardNumber);
                            }
                            break;
                        case IOTaskType.AnalogOutput:
                            m_taskController = new AoDaqController(BoardNumber);
                            break;
                        case IOTaskType.DigitalInput:
                            m_taskController = new DiDaqController(BoardNumber);
                            break;
                        case IOTaskType.DigitalOutput:
                            m_taskController = new DoDaqController(BoardNumber);
                            break;
                        case IOTaskType.CounterInput:
                            m_taskController = new CiDaqController(BoardNumber);
                            break;
                        case IOTaskType.CounterOutput:
                            m_taskController = new CoDaqController(BoardNumber);
                            break;
                        case IOTaskType.CompositeInput:
                            m_taskController = new CompiDaqController(BoardNumber);
                            break;
                        case IOTaskType.CompositeOutput:
                            m_taskController = new CompoDaqController(BoardNumber);
                            break;
                        // Nine task types are handled here, each getting a controller bound to the
                        // same board number.
                        case IOTaskType.TemperatureInput:
                            m_taskController = new TiDaqController(BoardNumber);
                            break;
                    }
                    
                    //Initialize nodes that are exposed to the user.
                    //These nodes are Channel, Trigger, Timing, Read, and Write.
                    InitPropertyNodes(m_taskController);

                    //Start the autostatus thread.
                    m_taskController.AutoStatus = true;

                    //Register for events.
                    m_taskController.controllerErrorOccurredEvent += new ControllerErrorOccurredEventDelegate(ControllerErrorOccurred);
                    // Both handlers are detached again in ClearTask; ControllerErrorOccurred maps
                    // controller error events into m_errorInfo and FiniteAcqusitionStopped clears
                    // m_startedFromRead.
                    m_taskController.finiteAcquisitionStoppedEvent += new FiniteAcquisitionStoppedDelegate(FiniteAcqusitionStopped);
                }
                else
                {
                    m_errorInfo.ErrorCode = 10001;
                }
            }
            // Returning the stored code keeps the caller's value and a later GetLastError in
            // agreement.
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Builds the user-facing Channel, Trigger, Read and Write nodes; Channel is bound to this
        /// task while the other three are bound directly to the controller, so they are rebuilt
        /// whenever CreateIOController replaces the controller.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal void InitPropertyNodes(MccDaqController TaskController)
        {
            m_channel = new Channel(this);
            m_trigger = new Trigger(TaskController);
            m_read = new Read(TaskController);
            m_write = new Write(TaskController);
        }

        /// <summary>
        /// Resets run state and timing to finite mode, 1000 samples per channel at 1000 samples per
        /// second, with no clock; with ClockSource.NoClock and sample-clock timing Start begins no
        /// scan, so SetTiming or SetTimingWfm must pick a clock first. A fresh Timing node replaces
        /// any earlier one, and m_firstSampleTime is set to -1.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal void SetDefaults()
        {
            m_started = false;
            m_startedFromRead = false;
            m_clkSrc = ClockSource.NoClock;
            m_sampleMode = SampleMode.FiniteSamples;
            m_sampleRate = 1000.0;
            m_samplePerChannel = 1000;
            m_timingType = TimingType.SampleClock;
            m_timing = new Timing(this);
            m_firstSampleTime = -1;
        }

        /// <summary>
        /// <para>This method parses a device channel string and extratcs the device number.
        /// Expected format is like "Dev#/port##/bit##" , or "Dev#/ai##" ,
        /// or "Dev#/ao##".  "Dev#" must match for all channels.  The number after "Dev"
        /// in the string is the device number.</para>
        ///
        /// <para>This is useful for setting triggers.  Rule is: if there is a device
        /// mismatch, return an error.</para>
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int GetDevNum(string DevChanStr, out int devNum)
        {
            m_errorInfo.ErrorCode = 0;
            // Callers should read devNum only when the return is 0: a failed TryParse sets it to
            // 0, and a device mismatch leaves the later entry's number in it.
            devNum = -1;

            // An empty string gives 10023 with devNum -1; a non-empty string is checked entry by
            // entry.
            if (DevChanStr != "")
            {
                //Separate string into multiple "device/channel" strings if it contains commas.
                string[] s = DevChanStr.Split(',');
                string devStr;
                string numStr;
                // -1 marks that no device number has been parsed yet, so the first parsed entry
                // sets it and each later one must equal it.
                int firstDevNum = -1;
                for (int i = 0; i < s.GetLength(0); i++)
                {
                    // Only the text before the first slash is examined, trimmed and lower-cased;
                    // for example " Dev2/ai0" gives "dev2", then 2, and a following "Dev3/ai1"
                    // gives 3 and error 10005.
                    devStr = s[i].Split('/')[0].Trim().ToLower();  //device part
                    if (devStr.Contains("dev"))
                    {
                        // Every occurrence of "dev" is removed and Contains rather than a prefix
                        // test is used, so text such as "xdev2" leaves "x2", fails TryParse, and
                        // gives 10022.
                        numStr = devStr.Replace("dev", "");
                        if (Int32.TryParse(numStr, out devNum))
                        {
                            if (firstDevNum != -1 && firstDevNum != devNum)
                            {
                                m_errorInfo.ErrorCode = 10005;
                            }
                            else
                            {
                                firstDevNum = devNum;
                            }
                        }
                        else
                        {
                            m_errorInfo.ErrorCode = 10022;
                        }
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10022;
                    }

                    // The loop stops at the first failing entry, so the code reported is for that
                    // entry and later entries are not checked.
                    if (m_errorInfo.ErrorCode != 0)
                    {
                        break;
                    }
                }
            }
            else
            {
                m_errorInfo.ErrorCode = 10023;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Returns true when channel numbers strictly increase through the list; equal neighbours
        /// count as out of order, and an empty list returns true. For example 0, 1, 3 passes and 0,
        /// 2, 2 fails at the third entry.
        /// </summary>
        protected internal bool ValidateAscendingOrderOfChanels(List<GalsarenDaq.ChannelInfo> ChannelInfoList)
        {
            // Starting at -1 lets channel 0 pass as the first entry; a first channel below 0
            // fails.
            int lastChanNum = -1;
            int currentChanNum;

            foreach (GalsarenDaq.ChannelInfo ci in ChannelInfoList)
            {
                currentChanNum = ci.Channel;
                if (lastChanNum < currentChanNum)
                {
                    lastChanNum = currentChanNum;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method separates a LabVIEW string of device/channel pairs into 2 arrays.
        /// One array holds the full "device/channel" strings required for the DAQ platform.
        /// The other array just holds the channels in order. 
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        protected internal int ExpandChannels(string DevChanStr, ref List<string> DevChanList, ref List<string> ChanList)
        {
            // Entries are appended to DevChanList and ChanList, which are not cleared here, so
            // callers pass empty lists when they want only this string's channels; each index in
            // one list matches the same index in the other.
            m_errorInfo.ErrorCode = 0;
            string s, r;
            int startChan = -1;
            int endChan = -1;
            int j;
            int p;

            // Comma splitting keeps surrounding spaces; single entries are trimmed only in
            // DevChanList, while range entries keep any leading space in their device prefix.
            string[] DevChanStrA = DevChanStr.Split(',');
            for (int i = 0; i < DevChanStrA.GetLength(0); i++)
            {
                // A colon marks a range such as "Dev2/ai0:3", whose end is written as a bare
                // channel number.
                if (DevChanStrA[i].Contains(":"))
                {
                    // The start is the trailing integer of the left side found by GetChanNum, e.g.
                    // 0 from "Dev2/ai0"; the end is the text after the first colon and must parse
                    // as a plain integer, so "Dev2/ai0:Dev2/ai3" does not qualify.
                    startChan = GetChanNum(DevChanStrA[i].Split(':')[0]);
                    if (Int32.TryParse(DevChanStrA[i].Split(':')[1], out p))
                    {
                        endChan = p;
                    }

                    // Both ends must have been found; otherwise the entry is reported as an
                    // invalid range.
                    if (startChan != -1 && endChan != -1)
                    {
                        r = DevChanStrA[i].Split(':')[0];
                        // Cutting at the last occurrence of the start number's digits leaves the
                        // device and channel prefix: for "Dev10/ai1" the last "1" is at index 8,
                        // leaving "Dev10/ai".
                        r = r.Remove(r.LastIndexOf(startChan.ToString()));  //r = "Dev2/ai"
                        // Keeps the text up to and including the first slash as the device part,
                        // e.g. "Dev10/".
                        s = r.Remove(r.IndexOf('/') + 1);  //s = "Dev2/"
                        r = r.Remove(0, r.IndexOf('/') + 1);  //r = channel prefix

                        // A descending range counts down and includes both ends: "Dev2/ai3:1"
                        // yields ai3, ai2, ai1 in ChanList and Dev2/ai3, Dev2/ai2, Dev2/ai1 in
                        // DevChanList.
                        if (startChan > endChan)
                        {
                            for (j = startChan; j >= endChan; j--)
                            {
                                ChanList.Add(r + j.ToString());
                                // The full name is built from the channel just added, so both
                                // lists stay aligned entry for entry.
                                DevChanList.Add(s + ChanList[ChanList.Count - 1]);
                            }
                        }
                        else
                        {
                            // An ascending or single-point range counts up; "Dev2/ai0:0" yields
                            // the one channel ai0.
                            for (j = startChan; j <= endChan; j++)
                            {
                                ChanList.Add(r + j.ToString());
                                DevChanList.Add(s + ChanList[ChanList.Count - 1]);
                            }
                        }
                    }
                    else
                    {
                        // The offending entry goes into the first extended-error string and the
                        // loop stops; channels expanded from earlier entries remain in both lists.
                        m_errorInfo.ErrorCode = 10024;  //10024 is invalid channel range.
                        m_errorInfo.ExtErrInfo.StrErr[0] = DevChanStrA[i];
                        break;
                    }
                }
                else
                {
                    // A plain entry contributes the text after its first slash to ChanList, or the
                    // whole entry when it has no slash, since IndexOf then returns -1 and
                    // Remove(0, 0) removes nothing.
                    ChanList.Add(DevChanStrA[i].Remove(0, DevChanStrA[i].IndexOf('/') + 1));
                    DevChanList.Add(DevChanStrA[i].Trim());
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Finds the integer at the end of a channel string by dropping characters from the front
        /// until the remainder parses: "Dev2/ai12" tries "Dev2/ai12", "ev2/ai12" and so on, fails
        /// on "i12", then succeeds on "12". Returns -1 when nothing parses, including for an empty
        /// string.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int GetChanNum(string ChanString)
        {
            int channel = -1;
            int tryChannel = 0;

            while (ChanString.Length > 0)
            {
                if (Int32.TryParse(ChanString, out tryChannel))
                {
                    channel = tryChannel;
                    break;
                }
                ChanString = ChanString.Remove(0, 1);
            }
            return channel;
        }

        /// <summary>
        /// Public form of ExpandChannels that returns only the full device/channel names;
        /// "Dev1/ai0:2" becomes Dev1/ai0, Dev1/ai1, Dev1/ai2. On error the array still holds the
        /// names expanded before the bad entry.
        /// </summary>
        public int UnflattenChannelString(string namesIn, out string[] namesOut)
        {
            m_errorInfo.ErrorCode = 0;
            List<string> dontCareList = new List<string>();
            List<string> expandedList = new List<string>();

            m_errorInfo.ErrorCode = ExpandChannels(namesIn, ref expandedList, ref dontCareList);
            namesOut = expandedList.ToArray();
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up IO related timing for the task.
        /// </summary>
        /// <param name="SampMode"></param>
        /// <param name="SampPerChan"></param>
        /// <param name="SampClkRate"></param>
        /// <param name="SampClkSrc"></param>
        /// <returns></returns>
        public virtual int SetTiming(SampleMode SampMode, int SampPerChan,
                                    double SampClkRate, ClockSource SampClkSrc)
        {
            // Checks run in a fixed order: a controller with channels (10031) and a task not
            // started (10014) return at once, then the sample count is handed to the controller,
            // and only after that are rate, pacer and count checks made. Later checks overwrite
            // earlier codes, so the returned code comes from the last failing check, and stored
            // timing changes only when all checks pass.
            m_errorInfo.ErrorCode = 0;

            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }

            if (m_started)
            {
                m_errorInfo.ErrorCode = 10014;
                return m_errorInfo.ErrorCode;
            }

            // Clearing the controller's code first makes the 3133 test below reflect only
            // SetTimingSampleCount.
            m_taskController.ResetErrorCode();
            // The controller receives the new count and mode before the rate checks, so it holds
            // them even if a later check rejects this call.
            m_taskController.SetTimingSampleCount(SampPerChan, SampMode);
            if (m_taskController.ErrorCode == 3133)
            {
                m_errorInfo.ErrorCode = 20006;
                // The first extended string is the total sample count across channels, e.g. 4
                // channels at 250 samples each gives "1000"; the second is the controller's
                // minimum initial write count.
                m_errorInfo.ExtErrInfo.StrErr[0] = string.Format("{0}",
                    m_taskController.ChannelInfoList.Count * SampPerChan);
                m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                return m_errorInfo.ErrorCode;
            }

            
            // Rate limits are refreshed for the requested mode and count before comparing, since
            // RefreshScanRateLimits takes both and the Min and Max scan rates are read only
            // afterwards.
            if (SampClkSrc == ClockSource.OnboardClock)
            {
                m_taskController.RefreshScanRateLimits((int)SampMode, SampPerChan);
                if (SampClkRate > m_taskController.MaxScanRate)
                {
                    // When the rate exceeds the maximum, 10012 is given only if the device has a
                    // pacer that is not overridden; otherwise 10143, the same code as when the
                    // pacer cannot be used.
                    if (m_taskController.PacerSupport && !m_taskController.PacerOverride)
                    {
                        m_errorInfo.ErrorCode = 10012;
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10143;
                    }
                }
                else if (!m_taskController.CanUsePacer)
                {
                    m_errorInfo.ErrorCode = 10143;
                }
                else
                if ((decimal)SampClkRate < (decimal)m_taskController.MinScanRate)
                {
                    m_errorInfo.ErrorCode = 10011;
                }
                else if (SampClkRate > 1.0 && SampClkRate > m_taskController.MaxScanRate)
                {
                    m_errorInfo.ErrorCode = 10013;
                }
            }
            else if (SampClkSrc == ClockSource.NoClock)
            {
                // Without a clock only the upper limit applies, and the limits are not refreshed
                // on this path, so they are whatever the controller last computed.
                if (SampClkRate > m_taskController.MaxScanRate)
                {
                    m_errorInfo.ErrorCode = 10012;
                }
            }

            //Pacer Check
            if (SampClkSrc != ClockSource.NoClock && !m_taskController.PacerSupport)
            {
                // A pacer is required for onboard and external clocks alike, and this code
                // overwrites any rate error found above.
                m_errorInfo.ErrorCode = 10015;
            }

            // Zero passes here; in finite mode StartScan later rejects a count of zero or less
            // with 10061.
            if (SampPerChan < 0)
            {
                m_errorInfo.ErrorCode = 10026;
            }

            if (m_taskType == IOTaskType.DigitalInput || m_taskType == IOTaskType.DigitalOutput)
            {
                if (SampClkSrc != ClockSource.NoClock)
                {
					if (m_taskController.DeviceType != 307 &&
                        m_taskController.DeviceType <= 177 && m_taskController.DeviceType >= 180)
                        for (int i = 0; i < m_taskController.ChannelInfoList.Count; i++)
                        {
                            if (m_taskController.ChannelInfoList[0].Channel !=
                                m_taskController.ChannelInfoList[i].Channel)
                            {
                                m_errorInfo.ErrorCode = 10039;
                            }
                        }
                }
            }

            // Stored timing and the controller's external-clock flag change only when no check
            // failed.
            if (m_errorInfo.ErrorCode == 0)
            {
                if (SampClkSrc == ClockSource.ExternalClock)
                {
                    m_taskController.ExternalClock = true;
                }
                else
                {
                    m_taskController.ExternalClock = false;
                }
                m_clkSrc = SampClkSrc;
                m_sampleRate = SampClkRate;
                m_sampleMode = SampMode;
                m_samplePerChannel = SampPerChan;
                m_timingType = TimingType.SampleClock;
                // Onboard and external clocks count as hardware timing; NoClock does not, so
                // trigger setters that need it return 10141 after a NoClock setup.
                if (SampClkSrc != ClockSource.NoClock)
                {
                    m_hardwareTimingSet = true;
                }
                else
                {
                    m_hardwareTimingSet = false;
                }
                // The controller is told the stored rate last, after all task fields are updated.
                m_taskController.UpdateScanRateDependencies(m_sampleRate);
            }
            else
            {
                // A failed call clears the flag even if an earlier call had set it, so the trigger
                // setters refuse with 10141 until timing is set successfully again.
                m_hardwareTimingSet = false;
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// <para>This function sets up timing for analog or digital waveform
        /// generation.  Arrays of analog or digital values representing a
        /// single period of a waveform are passed in to the Write function.
        /// </para>
        ///
        /// <para>* * * Notes on Timing for Waveform Generation * * * </para>
        ///
        /// <para>If the same waveform is generated repeatedly:
        /// You should use Continuous Mode.  To make sure you get at least
        /// 2 channels/period, you must make the Write Size at least twice
        /// the period size in samples. (the period size is Interval/SampleRate,
        /// where Interval and Timeout are arguments you specify.) LabWindows/CVI
        /// users should use the InitWrite function instead of the WriteWfFile functions
        /// do not need to call this function because InitWrite does the same timing setup.
        /// LabVIEW users don't need to call this function either because they specify the coninuous
        /// write mode.</para>
        ///
        /// <para>If a different waveform is generated each time:
        /// You can use either Finite or Continuous mode.  Setup the timing using this
        /// method. (You can also use SetTimingImplicit with Finite mode
        /// (and not Continuous Mode) - software does minimal timeouts on the write and creates an
        /// SW Paced task.) No minimum write size applies to this mode.</para>
        /// </summary>
        public virtual int SetTimingWfm(SampleMode SampMode, int SampPerChan, double Interval)
        {
            //Reset hardwareTimingSet to false.  This will be set to true only if there
            //are no errors.
            m_hardwareTimingSet = false;

            //Initialize the task controller and check the pre-state.
            m_errorInfo.ErrorCode = 0;
            // The pacing rate is the reciprocal of Interval, e.g. an Interval of 0.002 seconds
            // gives 500 samples per second.
            double pacerRate = 0.0;

            // This early return leaves m_hardwareTimingSet false, as set at the top, and does not
            // reset the controller's code.
            if (m_taskController == null || m_taskController.ChannelInfoList.Count < 1)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }
            // Unlike SetTiming, the sample count is not sent to the controller until all checks
            // have passed.
            m_taskController.ResetErrorCode();

            //Check to see if the task is already running.
            if (m_started)
            {
                // The checks form one else-if chain, so only the first failing condition sets the
                // code.
                m_errorInfo.ErrorCode = 10014; //Task already running.
            }
            else
                //Make sure timing is supported before proceeding.
                if (!m_taskController.PacerSupport)
                {
                    m_errorInfo.ErrorCode = 10015; //No Pacer.
                }
                else
                    //Check if Interval is valid.
                    if (Interval <= 0.0 || Double.IsInfinity(Interval))
                    {
                        m_errorInfo.ErrorCode = 10060; //Invalid Interval.
                    }
                    else
                    {
                        //Refresh the min and max scan rate limits due to possible change in sample mode or count
                        m_taskController.RefreshScanRateLimits((int)SampMode, SampPerChan);

                        // With a controller minimum of 1 sample per second, an Interval of 2
                        // seconds gives a rate of 0.5 and fails the lower-limit test below.
                        pacerRate = 1.0 / Interval;
                        //Check to make sure pacing rate is in range.
                        if (pacerRate > m_taskController.MaxScanRate)
                        {
                            m_errorInfo.ErrorCode = 10012; //Rate too high.
                        }
                        else if (pacerRate > m_taskController.MaxScanRate)
                        {
                            m_errorInfo.ErrorCode = 10013; //Interval too small for some chans.
                        }
                        else if (pacerRate < m_taskController.MinScanRate)
                        {
                            m_errorInfo.ErrorCode = 10011; //Interval too big.
                        }
                    }

            // On success the onboard clock is chosen whatever clock source an earlier call stored,
            // and external clocking is switched off.
            if (m_errorInfo.ErrorCode == 0)
            {
                m_taskController.ExternalClock = false;

                m_clkSrc = ClockSource.OnboardClock;
                m_sampleRate = 1.0 / Interval;
                m_sampleMode = SampMode;
                m_samplePerChannel = SampPerChan;
                m_timingType = TimingType.SampleClock;
                m_hardwareTimingSet = true;
                // Any error the controller records while taking the count stays in its own code;
                // this method does not read it, but the ErrorCode property translates it when the
                // task's own code is 0.
                m_taskController.SetTimingSampleCount(SampPerChan, SampMode);
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up IO related Implicit timing for the task.  The
        /// software can do limited timeouts using Implicit timing.  ONLY USE THIS IN
        /// FINITE MODE 
        /// </summary>
        public virtual int SetTimingImplicit(SampleMode SampMode, int SampPerChan)
        {
            //Reset hardwareTimingSet to false since we are not using the h/w for this timing.

            m_hardwareTimingSet = false;
            // The method returns 10069 and stores it as the task error, leaving m_timingType and
            // the other timing fields unchanged; only the hardware-timing flag is cleared, so the
            // trigger setters that need it refuse afterwards.
            return m_errorInfo.ErrorCode = 10069;
        }

        /// <summary>
        /// This method sets up the trigger for no triggering.
        /// Only AnalogInput and CounterInput tasks can use this method.
        /// </summary>
        /// <returns></returns>
        public virtual int SetBasicTriggerNone()
        {
            // Clearing the basic trigger does not require hardware timing. The controller's code
            // is reset first so the translated result reflects only these property sets; a
            // controller code of 0 translates to 0.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            m_taskController.TriggerMode = TriggerMode.Basic;
            m_taskController.BasicTrigger.Type = BasicTriggerType.None;
            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);

            // For device type 153 the settings are also pushed with SetTrigger, and its return
            // value is stored as the task code as returned.
            if (m_errorInfo.ErrorCode == 0 &&
                m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Thid method sets up trigger for no triggering.
        /// Only AnalogInput and CounterInput tasks can use this method.
        /// </summary>
        /// <returns></returns>
        public virtual int SetGatedTriggerNone()
        {
            // Same sequence as SetBasicTriggerNone, applied to the gated trigger object and gated
            // mode; a later basic setter switches the mode back.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            m_taskController.TriggerMode = TriggerMode.Gated;
            m_taskController.GatedTrigger.Type = GatedTriggerType.None;
            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);

            if (m_errorInfo.ErrorCode == 0 &&
                m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up trigger for no triggering.
        /// Only AnalogInput and CounterInput tasks can use this method.
        /// </summary>
        /// <returns></returns>
        public virtual int SetCompositeStartTriggerNone()
        {
            // The composite start is cleared without a timing check, and unlike the composite
            // setters that take a source, this one also calls SetTrigger for device type 153.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            m_taskController.TriggerMode = TriggerMode.Composite;
            m_taskController.CompositeTrigger.Start.Type = CompositeStartTriggerType.None;
            m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);

            if (m_errorInfo.ErrorCode == 0 &&
                m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up trigger for no triggering.
        /// Only AnalogInput and CounterInput tasks can use this method.
        /// </summary>
        /// <returns></returns>
        public virtual int SetCompositeStopTriggerNone()
        {
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            // Unlike the other three None setters, clearing the composite stop trigger requires
            // hardware timing and otherwise returns 10141 without touching the controller's
            // trigger settings.
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Stop.Type = CompositeStopTriggerType.None;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 &&
                m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        ///  Sepcifies digital input trigger conditions for a Basic Trigger.
        /// </summary>
        /// <param name="edge"></param>
        /// <param name="pretriggerCount"></param>
        /// <returns></returns>
        public virtual int SetBasicTriggerDigitalEdge(TriggerEdge edge, int pretriggerCount)
        {
            // The setters that take trigger parameters share one pattern: reset the controller's
            // code, and only if SetTiming or SetTimingWfm succeeded set the mode, type and
            // parameters, then translate the controller's code; without timing they return 10141
            // and change no trigger setting. pretriggerCount is passed through without a range
            // check here.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Basic;
                m_taskController.BasicTrigger.Type = BasicTriggerType.DigitalEdge;
                m_taskController.BasicTrigger.Edge = edge;
                m_taskController.BasicTrigger.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            // SetTrigger runs only when translation gave 0, so a setting the controller rejected
            // is not pushed to the device.
            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Happens when digital level is at the sleected polarity.
        /// Can only use AND, CI, TI tasks.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="pretriggerCount"></param>
        /// <returns></returns>
        public virtual int SetBasicTriggerDigitalLevel(DigitalLevel level, int pretriggerCount)
        {
            // Stores the DigitalLevel polarity and pretrigger count on the basic trigger, with the
            // same timing gate and device-153 step as the edge setter.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Basic;
                m_taskController.BasicTrigger.Type = BasicTriggerType.DigitalLevel;
                m_taskController.BasicTrigger.DigitalLevel = level;
                m_taskController.BasicTrigger.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Setups a basic edge trigger on analog input.
        /// </summary>
        /// <param name="slope"></param>
        /// <param name="level"></param>
        /// <param name="pretriggerCount"></param>
        /// <returns></returns>
        public virtual int SetBasicTriggerAnalogEdge(TriggerSlope slope, double level, int pretriggerCount)
        {
            // Slope, level and pretrigger count are stored as given; the level is not compared
            // with any channel range here, so any rejection shows up only through the controller's
            // code.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Basic;
                m_taskController.BasicTrigger.Type = BasicTriggerType.AnalogEdge;
                m_taskController.BasicTrigger.Slope = slope;
                m_taskController.BasicTrigger.AnalogLevel = level;
                m_taskController.BasicTrigger.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This trigger can be either Basic or Composite.  Port number is specified as part
        /// of the trigger channel string.  Mask specifies any bit mask to apply on the
        /// port.  Only the bits with mask 1 are assigned to the pattern.
        /// </summary>
        /// <returns></returns>
        public virtual int SetBasicTriggerDigitalPattern(string triggerChannel,
            DigitalPatternTriggerSense sense, ulong pattern, ulong mask, int pretriggerCount)
        {
            // The pattern and mask are stored as given and the mode is set to TriggerMode.Basic,
            // so this call configures the basic trigger; triggerChannel is passed as a string for
            // the controller to resolve.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Basic;
                m_taskController.BasicTrigger.Type = BasicTriggerType.DigitalPattern;
                m_taskController.BasicTrigger.TriggerChannelStr = triggerChannel;
                m_taskController.BasicTrigger.DigitalPatternTriggerSense = sense;
                m_taskController.BasicTrigger.Pattern = pattern;
                m_taskController.BasicTrigger.PortMask = mask;
                m_taskController.BasicTrigger.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This gated trigger allows samples to be aquired only when a digital
        /// signal is at polarity specified in the call.  Samples are aquired into
        /// the sample buffer when the gate condition exists; when the gate condition
        /// does not exist, samples are ignored.
        /// </summary>
        public virtual int SetGatedTriggerDigitalLevel(GatedDigitalTriggerSense level)
        {
            // Stores only the polarity; like the other gated setters it switches the controller to
            // gated mode, replacing any basic or composite mode.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Gated;
                m_taskController.GatedTrigger.Type = GatedTriggerType.DigitalLevel;
                m_taskController.GatedTrigger.DigitalLevel = level;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This gated trigger allows samples to be aquired only when the trigger
        /// channel analog signal is Above or Below a Level voltage.
        /// </summary>
        public virtual int SetGatedTriggerAnalogLevel(Position position, double level)
        {
            // The position and level are stored as given, without comparing the level with any
            // channel range.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Gated;
                m_taskController.GatedTrigger.Type = GatedTriggerType.AnalogLevel;
                m_taskController.GatedTrigger.Position = position;
                m_taskController.GatedTrigger.AnalogLevel = level;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This gated trigger allows samples to be aquired only when the trigger
        /// analog signal is Within or Outside a Window.
        /// </summary>
        public virtual int SetGatedTriggerAnalogWindow(TriggerWhen when,
                                                       double windowBottom, double windowTop)
        {
            // windowBottom and windowTop are stored in that order without checking that the bottom
            // is below the top; for example 2.0 and 1.0 are passed through unchanged.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Gated;
                m_taskController.GatedTrigger.Type = GatedTriggerType.AnalogWindow;
                m_taskController.GatedTrigger.When = when;
                m_taskController.GatedTrigger.WindowBottom = windowBottom;
                m_taskController.GatedTrigger.WindowTop = windowTop;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This gated trigger causes analog samples to be aquired while the
        /// trigger channel signal is at levels such that there is Hysteresis
        /// present (ON), and conversely, no acquistions when the signal does not
        /// meet the Hysteresis criteria (OFF).
        /// </summary>
        public virtual int SetGatedTriggerAnalogHysteresis(Hysteresis hysteresis,
                                                           double lowThreshold, double highThreshold)
        {
            // The thresholds are stored as given; a lowThreshold above highThreshold is not
            // rejected here.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Gated;
                m_taskController.GatedTrigger.Type = GatedTriggerType.AnalogHysteresis;
                m_taskController.GatedTrigger.Hysteresis = hysteresis;
                m_taskController.GatedTrigger.LowThreshold = lowThreshold;
                m_taskController.GatedTrigger.HighThreshold = highThreshold;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }

            if (m_errorInfo.ErrorCode == 0 && m_taskController.DeviceType == 153)
            {
                m_errorInfo.ErrorCode = m_taskController.SetTrigger();
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Setup a start trigger for a composite task.
        /// </summary>
        public virtual int SetCompositeStartTriggerExtTTL(ExtTTLTriggerSense sense)
        {
            // The composite setters that take a source use the same timing gate but do not call
            // SetTrigger, even for device type 153; their settings stay on the controller's
            // composite objects.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Start.Type = CompositeStartTriggerType.ExtTTL;
                m_taskController.CompositeTrigger.Start.ExtTTLTriggerSense = sense;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a hardware analog start trigger for a composite task.
        /// </summary>
        public virtual int SetCompositeStartTriggerAnalogHW(AnalogHWTriggerSense sense, double level, double variance)
        {
            // Level and variance are both stored on the start object; no relation between them is
            // checked.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Start.Type = CompositeStartTriggerType.AnalogHW;
                m_taskController.CompositeTrigger.Start.AnalogHWTriggerSense = sense;
                m_taskController.CompositeTrigger.Start.Level = level;
                m_taskController.CompositeTrigger.Start.Variance = variance;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a Composite Start Trigger type analog software trigger.
        /// </summary>
        public virtual int SetCompositeStartTriggerAnalogSW(string triggerChannel,
            AnalogSWTriggerSense sense, double level, double variance, int pretriggerCount)
        {
            // The software analog start names its trigger channel and carries a pretrigger count,
            // which the hardware analog start does not.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Start.Type = CompositeStartTriggerType.AnalogSW;
                m_taskController.CompositeTrigger.Start.TriggerChannelStr = triggerChannel;
                m_taskController.CompositeTrigger.Start.AnalogSWTriggerSense = sense;
                m_taskController.CompositeTrigger.Start.Level = level;
                m_taskController.CompositeTrigger.Start.Variance = variance;
                m_taskController.CompositeTrigger.Start.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a Composite Start Trigger type digtial software trigger.
        /// </summary>
        public virtual int SetCompositeStartTriggerDigitalPattern(string triggerChannel,
            DigitalPatternTriggerSense sense, double pattern, double variance, int pretriggerCount)
        {
            // The pattern arrives as a double and is stored in the shared Level field, the same
            // field the analog and counter forms use.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Start.Type = CompositeStartTriggerType.DigitalPattern;
                m_taskController.CompositeTrigger.Start.TriggerChannelStr = triggerChannel;
                m_taskController.CompositeTrigger.Start.DigitalPatternTriggerSense = sense;
                m_taskController.CompositeTrigger.Start.Level = pattern;
                m_taskController.CompositeTrigger.Start.Variance = variance;
                m_taskController.CompositeTrigger.Start.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a Composite Start Trigger type counter software trigger.
        /// </summary>
        public virtual int SetCompositeStartTriggerCounter(string triggerChannel,
            CounterChannelTriggerSense sense, double count, double variance, int pretriggerCount)
        {
            // The count is likewise stored in Level, so what Level holds depends on the Start type
            // set just before it.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Start.Type = CompositeStartTriggerType.Counter;
                m_taskController.CompositeTrigger.Start.TriggerChannelStr = triggerChannel;
                m_taskController.CompositeTrigger.Start.CounterChannelTriggerSense = sense;
                m_taskController.CompositeTrigger.Start.Level = count;
                m_taskController.CompositeTrigger.Start.Variance = variance;
                m_taskController.CompositeTrigger.Start.PretriggerCount = pretriggerCount;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a Composite Stop Trigger type analog software trigger.
        /// </summary>
        public virtual int SetCompositeStopTriggerAnalogSW(string triggerChannel,
            AnalogSWTriggerSense sense, double level, double variance)
        {
            // Stop triggers take no pretrigger count; the source, sense, level and variance are
            // stored on the Stop object.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Stop.Type = CompositeStopTriggerType.AnalogSW;
                m_taskController.CompositeTrigger.Stop.TriggerChannelStr = triggerChannel;
                m_taskController.CompositeTrigger.Stop.AnalogSWTriggerSense = sense;
                m_taskController.CompositeTrigger.Stop.Level = level;
                m_taskController.CompositeTrigger.Stop.Variance = variance;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a Composite Stop Trigger type analog digital trigger.
        /// </summary>
        public virtual int SetCompositeStopTriggerDigitalPattern(string triggerChannel,
            DigitalPatternTriggerSense sense, double pattern, double variance)
        {
            // As with the start form, the pattern is stored in Stop.Level.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Stop.Type = CompositeStopTriggerType.DigitalPattern;
                m_taskController.CompositeTrigger.Stop.TriggerChannelStr = triggerChannel;
                m_taskController.CompositeTrigger.Stop.DigitalPatternTriggerSense = sense;
                m_taskController.CompositeTrigger.Stop.Level = pattern;
                m_taskController.CompositeTrigger.Stop.Variance = variance;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method sets up a Composite Stop Trigger type counter software trigger.
        /// </summary>
        public virtual int SetCompositeStopTriggerCounter(string triggerChannel,
            CounterChannelTriggerSense sense, double count, double variance)
        {
            // The count goes into Stop.Level; setting any composite stop trigger switches the mode
            // to Composite, replacing a basic or gated mode.
            m_errorInfo.ErrorCode = 0;

            m_taskController.ResetErrorCode();
            if (m_hardwareTimingSet)
            {
                m_taskController.TriggerMode = TriggerMode.Composite;
                m_taskController.CompositeTrigger.Stop.Type = CompositeStopTriggerType.Counter;
                m_taskController.CompositeTrigger.Stop.TriggerChannelStr = triggerChannel;
                m_taskController.CompositeTrigger.Stop.CounterChannelTriggerSense = sense;
                m_taskController.CompositeTrigger.Stop.Level = count;
                m_taskController.CompositeTrigger.Stop.Variance = variance;
                m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
            }
            else
            {
                m_errorInfo.ErrorCode = 10141;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This method updates a task's Resource allocation.
        /// </summary>
        public void RefreshResources()
        {
            // Nothing happens when no controller exists.
            if (m_taskController != null)
            {
                m_taskController.RefreshResources(true);
            }
        }

        /// <summary>
        /// This method is called by Read methods when certain conditions are met.
        /// </summary>
        /// <returns></returns>
        protected int AutoStart()
        {
            // Used when a read begins the task: a successful start is marked with
            // m_startedFromRead, which Stop and the finite-stop handler clear. Start has already
            // stored its code, so the assignment on failure repeats the same value.
            int errorCode = 0;

            errorCode = Start();
            if (errorCode != 0)  //Error starting.
            {
                m_errorInfo.ErrorCode = errorCode;
            }
            else  //Started without error.
            {
                m_startedFromRead = true;
            }
            return errorCode;
        }

        /// <summary>
        /// This method starts the task.
        /// </summary>
        public virtual int Start()
        {
            // Start takes one of three paths: a clock source or implicit timing leads to
            // StartScan; NoClock with sample-clock timing starts no scan, leaves m_started false
            // and returns 0, only setting PacerOverride for device type 307; and an already
            // started task gives 10014.
            m_errorInfo.ErrorCode = 0;

            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }
            if (!m_started)
            {
                if (m_clkSrc != ClockSource.NoClock || m_timingType == TimingType.Implicit)
                {
                    if (m_timingType == TimingType.Implicit)
                    {
                        // Implicit timing switches to buffered software pacing and replaces the
                        // stored rate with the controller's maximum software-paced rate,
                        // discarding any rate set earlier.
                        m_taskController.PacerOverride = true;
                        m_taskController.SoftwarePacingMode = SoftwarePacingMode.Buffered;
                        m_sampleRate = m_taskController.MaxSWPacedRate;
                    }
                    else
                    {
                        // Clocked starts clear PacerOverride so a value left by an earlier
                        // implicit or device-307 NoClock start does not carry over.
                        m_taskController.PacerOverride = false;
                    }
                    m_errorInfo.ErrorCode = StartScan();
                }
                else if (m_clkSrc == ClockSource.NoClock)
                {
					if (m_taskController.DeviceType == 307)
                    {
                        m_taskController.PacerOverride = true;
                    }
                }
            }
            else
            {
                m_errorInfo.ErrorCode = 10014;  //Already started.
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Starts the controller and maps its result. The rate is passed as a float by reference,
        /// keeping about seven significant digits, and the controller may change it; on success the
        /// value it leaves there is written to Timing.ActualRate.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        private int StartScan()
        {
            float sampleRate;
            sampleRate = (float)m_sampleRate;
            if (m_clkSrc != ClockSource.NoClock || m_timingType == TimingType.Implicit)
            {
                // Continuous mode passes a sample count of 0; finite mode passes the stored
                // samples per channel.
                if (m_sampleMode == SampleMode.ContinuousSamples)
                {
                    m_taskController.Start(ref sampleRate, 0);
                }
                else
                {
                    // CheckBurstIO receives the count and rate before the positive-count test, so
                    // it runs even when the count is then rejected.
                    m_taskController.CheckBurstIO(m_samplePerChannel, sampleRate);
                    if (m_samplePerChannel > 0)
                    {
                        m_taskController.Start(ref sampleRate, m_samplePerChannel);
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = 10061;  //Not enough samples for finite O/P.
                    }
                }

                // Six controller codes get start-specific task codes (2007, 3114, 3012, 3010,
                // 3133, 3118); any other non-zero code goes through TranslateEvbeTixErrorCodes.
                if (m_taskController.ErrorCode != 0)
                {
                    if (m_taskController.ErrorCode == 2007)
                    {
                        m_errorInfo.ErrorCode = 10075;
                    }
                    else if (m_taskController.ErrorCode == 3114)
                    {
                        m_errorInfo.ErrorCode = 10128; //not enough samples in buffer.
                    }
                    else if (m_taskController.ErrorCode == 3012)
                    {
                        m_errorInfo.ErrorCode = 10129; //resource already in use.
                    }
                    else if (m_taskController.ErrorCode == 3010)
                    {
                        m_errorInfo.ErrorCode = 10012; //rate too high.
                    }
                    else if (m_taskController.ErrorCode == 3133)
                    {
                        // The extended strings give the requested samples per channel and the
                        // controller's minimum initial write count, e.g. "100" and "512" when 100
                        // samples were asked for against a minimum of 512.
                        m_errorInfo.ErrorCode = 20005;
                        m_errorInfo.ExtErrInfo.StrErr[0] = m_samplePerChannel.ToString();
                        m_errorInfo.ExtErrInfo.StrErr[1] = m_taskController.MinimumInitialWriteCount.ToString();
                    }
                    else if (m_taskController.ErrorCode == 3118)
                    {
                        m_errorInfo.ErrorCode = 10152;
                    }
                    else
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                    }
                }
                else
                {
                    // m_started is set only here, after the controller reports no error, so
                    // Start's 10014 check and the waiting methods see a started task only after a
                    // clean controller start.
                    m_timing.ActualRate = sampleRate;  //Update actual rate in Timing node.
                    m_started = true;
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Waits until all the samples have been acquired or generated or
        /// until a specified timeout occurs.
        /// </summary>
        public virtual int WaitUntilDone(double Timeout)
        {
            // Timeout is in seconds: -1 waits with no limit, 0 checks once, and a positive value
            // waits up to that long, polling the controller's status in a loop. Tasks with neither
            // a clock nor implicit timing, or not yet started, return 0 at once.
            m_errorInfo.ErrorCode = 0;
            // Converted to milliseconds for comparison with the elapsed time, e.g. 2.5 seconds
            // gives 2500.
            Double dTimeout = Timeout * 1000.0;
            int timeElapsed = 0;

            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }
            // Values between -1 and 0, such as -0.5, pass this check and behave like -1, since
            // neither the positive nor the zero branch of the loop applies to them.
            if (Timeout < -1.0 || Timeout > MAX_TIMEOUT)
            {
                m_errorInfo.ErrorCode = 10032;
                return m_errorInfo.ErrorCode;
            }
            if (m_clkSrc != ClockSource.NoClock || m_timingType == TimingType.Implicit)
            {
                if (m_started)
                {
                    long startTime, endTime;
                    // DateTime ticks are 100 nanoseconds each, so dividing the difference by
                    // 10,000 below gives elapsed milliseconds.
                    startTime = DateTime.Now.Ticks;
                    m_taskController.UpdateStatus();
                    // Status is refreshed before the first test, so a task that has already
                    // finished exits without looping.
                    while (m_taskController.Status == GalsarenDaq.Status.Running)  //task running.
                    {
                        if (Timeout > 0.0)  //finite timeout specified.
                        {
                            endTime = DateTime.Now.Ticks;
                            timeElapsed = (int)((endTime - startTime) / 10000);
                            if (timeElapsed >= dTimeout)
                            {
                                m_errorInfo.ErrorCode = 10046;  //not complete within timeout.
                                break;
                            }
                        }
                        else if (Timeout == 0.0)  //no timeout specified, just check.
                        {
                            // With a zero timeout a task still running after one status refresh
                            // reports 10046 straight away.
                            m_errorInfo.ErrorCode = 10046;  //not complete within timeout.
                            break;
                        }

                        //Check status again.
                        m_taskController.UpdateStatus();

                        // Sleep(0) gives up the rest of the time slice to other ready threads
                        // without adding a fixed delay, so the loop polls as fast as status
                        // updates allow.
                        System.Threading.Thread.Sleep(0);
                    }
                    // A controller error found while waiting replaces 10046 or 0 with its
                    // translated code.
                    if (m_taskController.ErrorCode != 0)
                    {
                        m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                    }
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// <para>Returns whether or not the current task has completed.</para>
        ///
        /// <para>Notes:</para>
        ///
        /// <para>Not all Daq Boards support this functionality.  For boards which do not
        /// support it, this function will return an error.</para>
        ///
        /// <para>The preferred method to determine when a task has completed is by calling the
        /// WaitUntilDone function.</para>
        /// </summary>
        public int IsTaskDone(out Boolean Done)
        {
            // Done starts true, so a task with neither a clock nor implicit timing, or one not
            // started, reports done; only a started clocked or implicit task asks the controller.
            // Returns 10031 without a controller.
            m_errorInfo.ErrorCode = 0;
            Done = true;

            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }
            if (m_clkSrc != ClockSource.NoClock || m_timingType == TimingType.Implicit)
            {
                if (m_started)
                {
                    m_taskController.UpdateStatus();
                    Done = !m_taskController.TaskRunning;
                }
                // The controller's code is translated even when the task has not started, but only
                // on the clocked or implicit path.
                if (m_taskController.ErrorCode != 0)
                {
                    m_errorInfo.ErrorCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// This methods stops a task.
        /// </summary>
        public virtual int Stop()
        {
            // The controller is stopped even if the task was not started, and both started flags
            // are cleared. Of the controller's codes only 3115 is reported, as -10000, the same
            // mapping TranslateEvbeTixErrorCodes uses; other codes stay in the controller for the
            // ErrorCode property.
            m_errorInfo.ErrorCode = 0;
            if (m_taskController == null)
            {
                m_errorInfo.ErrorCode = 10031;
                return m_errorInfo.ErrorCode;
            }
            m_taskController.Stop();
            m_started = false;
            m_startedFromRead = false;
            int lastCode = m_taskController.ErrorCode;
            if (lastCode == 3115)
            {
                m_errorInfo.ErrorCode = -10000;
            }

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Clears both the task code and the controller's code, so the ErrorCode property then
        /// reports 0; this needs a controller to exist.
        /// </summary>
        public void ClearError()
        {
            m_errorInfo.ErrorCode = 0;
            m_taskController.ResetErrorCode();
        }

        /// <summary>
        /// Stops, detaches both handlers, disposes and forgets the controller; afterwards the
        /// methods that test for a controller return 10031.
        /// </summary>
        public void ClearTask()
        {
            if (m_taskController != null)
            {
                m_taskController.Stop();

                if (m_taskController.controllerErrorOccurredEvent != null)
                {
                    // Removing a newly built delegate works because delegates compare equal when
                    // they wrap the same method on the same target.
                    m_taskController.controllerErrorOccurredEvent -= new ControllerErrorOccurredEventDelegate(ControllerErrorOccurred);
                }

                if (m_taskController.finiteAcquisitionStoppedEvent != null)
                {
                    m_taskController.finiteAcquisitionStoppedEvent -= new FiniteAcquisitionStoppedDelegate(FiniteAcqusitionStopped);
                }

                m_taskController.Dispose();
                m_taskController = null;
            }
        }

        /// <summary>
        /// Reads and clears the task code, so a second call right after returns 0; the controller's
        /// own code is not consulted, unlike the ErrorCode property.
        /// </summary>
        public int GetLastError()
        {
            int errorCode = m_errorInfo.ErrorCode;
            m_errorInfo.ErrorCode = 0;
            return errorCode;
        }

        /// <summary>
        /// A separate TaskErrorInfo turns any code into its message without touching this task's
        /// current error.
        /// </summary>
        public string GetErrorMessage(int ErrorCode)
        {
            TaskErrorInfo errInfo = new TaskErrorInfo(this);
            errInfo.ErrorCode = ErrorCode;
            return errInfo.ErrorMessage;
        }

        /// <summary>
        /// Compares the requested type with m_taskType and gives 10006 on a mismatch.
        /// </summary>
        public int ValidateTask(IOTaskType TaskType)
        {
            m_errorInfo.ErrorCode = 0;

            if (m_taskType != TaskType)
            {
                m_errorInfo.ErrorCode = 10006;
            }
            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Returns true for any deviceID.
        /// </summary>
        internal bool IsDeviceSupported(int deviceID)
        {
            bool supported = true;
            return supported;
        }

        /// <summary>
        /// Builds "Dev" + device ID + "/" + channel name for each controller channel in list order,
        /// e.g. ID 1 and "ai0" give "Dev1/ai0"; without a controller the array is empty.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal string[] GetChanNames()
        {
            string[] names;
            if (m_taskController != null)
            {
                names = new string[m_taskController.ChannelInfoList.Count];
                for (int i = 0; i < m_taskController.ChannelInfoList.Count; i++)
                {
                    names[i] = "Dev" + m_taskController.ChannelInfoList[i].DeviceID + "/" +
                        m_taskController.ChannelInfoList[i].Name;
                }
            }
            else
            {
                names = new string[0];
            }
            return names;
        }

        /// <summary>
        /// The array is sized from the controller's count for the requested type, then filled with
        /// names of ChannelInfoList entries of that exact type in list order; if fewer entries
        /// match than the count, the tail stays null. DiChannel and DiPort both use DiChannelCount,
        /// and any other type gives length 0.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal string[] GetChanNames(GalsarenDaq.ResourceType ResourceType)
        {
            string[] names = new string[0];
            if (m_taskController != null)
            {
                int numChans = 0;
                switch (ResourceType)
                {
                    case GalsarenDaq.ResourceType.AiChannel:
                        numChans = m_taskController.AiChannelCount;
                        break;
                    case GalsarenDaq.ResourceType.DiChannel:
                    case GalsarenDaq.ResourceType.DiPort:
                        numChans = m_taskController.DiChannelCount;
                        break;
                    case GalsarenDaq.ResourceType.CiChannel:
                        numChans = m_taskController.CiChannelCount;
                        break;
                    case GalsarenDaq.ResourceType.TiChannel:
                        numChans = m_taskController.TiChannelCount;
                        break;
                }
                names = new string[numChans];
                int chanCount = 0;
                for (int i = 0; i < m_taskController.ChannelInfoList.Count; i++)
                {
                    if (m_taskController.ChannelInfoList[i].Type == ResourceType)
                    {
                        names[chanCount] = "Dev" + m_taskController.ChannelInfoList[i].DeviceID + "/" +
                            m_taskController.ChannelInfoList[i].Name;
                        chanCount++;
                    }
                }
            }
            return names;
        }

        #endregion private methods

        #region internal & protected methods

        /// <summary>
        /// Null before CreateIOController succeeds and after ClearTask.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal MccDaqController Controller { get { return m_taskController; } }

        /// <summary>
        /// Returns the task code without clearing it, unlike GetLastError.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int Err() { return m_errorInfo.ErrorCode; }

        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal TaskErrorInfo ErrorInfo { get { return m_errorInfo; } }

        /// <summary>
        /// Timeout bounds in seconds; WaitUntilDone rejects values above MAX_TIMEOUT with 10032.
        /// </summary>
        internal const double MIN_TIMEOUT = -1.0;
        internal const double MAX_TIMEOUT = 4.294967E6;

        /// <summary>
        /// Lists the trigger types the controller supports for its current mode, one per line;
        /// composite mode lists five fixed entries, the last without a newline, when composite
        /// triggering is supported. With no supported type the string is empty; the controller must
        /// exist.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal string GetValidTriggerTypesStr()
        {
            string validTrigTypes = "";

            if (Controller.TriggerMode == TriggerMode.Basic)
            {
                if (Controller.TriggerInfo.basicAnalogEdgeTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "AnalogEdge\n";
                }
                if (Controller.TriggerInfo.basicDigitalEdgeTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "DigitalEdge\n";
                }
                if (Controller.TriggerInfo.basicDigitalLevelTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "DigitalLevel\n";
                }
                if (Controller.TriggerInfo.basicDigitalPatternTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "DigitalPattern\n";
                }
            }
            else if (Controller.TriggerMode == TriggerMode.Gated)
            {
                if (Controller.TriggerInfo.gatedAnalogHysteresisTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "AnalogHysteresis\n";
                }
                if (Controller.TriggerInfo.gatedAnalogLevelTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "AnalogLevel\n";
                }
                if (Controller.TriggerInfo.gatedAnalogWindowTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "AnalogWindow\n";
                }
                if (Controller.TriggerInfo.gatedDigitalLevelTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "DigitalLevel\n";
                }
            }
            else if (Controller.TriggerMode == TriggerMode.Composite)
            {
                if (Controller.FunctionInfo.compositeTriggerSupport)
                {
                    validTrigTypes = validTrigTypes + "Ext TTL (Start)\n";
                    validTrigTypes = validTrigTypes + "Analog HW (Start)\n";
                    validTrigTypes = validTrigTypes + "Analog SW (Start or Stop)\n";
                    validTrigTypes = validTrigTypes + "Digital Pattern (Start or Stop)\n";
                    validTrigTypes = validTrigTypes + "Counter (Start or Stop)";
                }
            }
            return validTrigTypes;
        }
        #endregion internal methods

        #region public properties
        [CLSCompliant(false)]
        public uint NumberOfChannels
        {
            // Digital tasks count per group: a group with bitGrouping 0 adds its channelRefCount
            // and any other group adds 1, so a group with grouping 0 and 8 references plus one
            // other group gives 9. Other task types count ChannelInfoList entries; no controller
            // gives 0.
            get
            {
                int totalChans = 0;
                if (m_taskController != null)
                {
                    if (m_taskType == IOTaskType.DigitalInput || m_taskType == IOTaskType.DigitalOutput)
                    {
                        for (int i = 0; i < m_taskController.GroupInfoList.Count; i++)
                        {
                            totalChans += (int)m_taskController.GroupInfoList[i].bitGrouping == 0 ?
                                m_taskController.GroupInfoList[i].channelRefCount : 1;
                        }
                    }
                    else
                    {
                        totalChans = m_taskController.ChannelInfoList.Count;
                    }
                }
                return (uint)totalChans;
            }
        }

        [CLSCompliant(false)]
        public string DeviceName
        {
            // An empty string is returned when no controller exists.
            get
            {
                string devName = "";

                if (m_taskController != null)
                {
                    devName = m_taskController.DeviceName;
                }
                return devName;
            }
        }

        public string DeviceFactoryID
        {
            // The buffer is 256 NUL characters passed by reference to GetSerialNumber; without a
            // controller that buffer is returned unchanged, not an empty string.
            get
            {
                string sn = new string('\0', 256);
                if (m_taskController != null)
                {
                    MccDaqController.GetSerialNumber(m_taskController.DeviceID, ref sn);
                }
                return sn;
            }
        }

        public Boolean Done
        {
            // Reads the controller's TaskDone directly without refreshing status first, unlike
            // IsTaskDone, and needs a controller.
            get
            {
                return m_taskController.TaskDone;
            }
        }

        /// <summary>
        /// Timing is created by SetDefaults and the other four nodes by InitPropertyNodes, so each
        /// is null until its creator has run.
        /// </summary>
        public Timing Timing { get { return m_timing; } }
        public Trigger Trigger { get { return m_trigger; } }
        public Channel Channel { get { return m_channel; } }
        public Read Read { get { return m_read; } }
        public Write Write { get { return m_write; } }

        #endregion public properties

        #region IOTask events

        /// <summary>
        /// Only the read-started flag is cleared; m_started stays set, so Start keeps reporting
        /// 10014 until Stop is called.
        /// </summary>
        internal void FiniteAcqusitionStopped(object sender, EventArgs e)
        {
            m_startedFromRead = false;
        }

        #endregion IOTask events

        #region DaqX events and page callbacks

        /// <summary>
        /// Handles the controller's error event: clears the first extended string, then maps the
        /// event's code to a task code, adding the trigger channel's name for some trigger-related
        /// codes. Shared codes map as in TranslateEvbeTixErrorCodes, but unlisted codes become
        /// 99999 here instead of passing the controller's code through.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal void ControllerErrorOccurred(object sender, ControllerErrorOccurredEventArgs e)
        {
            m_errorInfo.ExtErrInfo.StrErr[0] = "";

            switch (e.ErrorCode)
            {
                case 3015:
                    m_errorInfo.ErrorCode = 10047;
                    break;
                case 3054:
                    m_errorInfo.ErrorCode = 10081;
                    // The extended text carries bold markup tags and a trailing newline, and it
                    // reads Controller.TriggerChannel, which must exist when these codes arrive.
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3055:
                    m_errorInfo.ErrorCode = 10082;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3064:
                    m_errorInfo.ErrorCode = 10083;
                    break;
                case 3065:
                    m_errorInfo.ErrorCode = 10084;
                    break;
                case 3050:
                    m_errorInfo.ErrorCode = 10085;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3051:
                    m_errorInfo.ErrorCode = 10086;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3060:
                    m_errorInfo.ErrorCode = 10087;
                    break;
                case 3061:
                    m_errorInfo.ErrorCode = 10088;
                    break;
                case 3052:
                    m_errorInfo.ErrorCode = 10089;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3053:
                    m_errorInfo.ErrorCode = 10090;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3062:
                    m_errorInfo.ErrorCode = 10091;
                    break;
                case 3063:
                    m_errorInfo.ErrorCode = 10092;
                    break;
                case 3046:
                    m_errorInfo.ErrorCode = 10093;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3047:
                    m_errorInfo.ErrorCode = 10094;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3056:
                    m_errorInfo.ErrorCode = 10095;
                    break;
                case 3057:
                    m_errorInfo.ErrorCode = 10096;
                    break;
                case 3048:
                    m_errorInfo.ErrorCode = 10097;
                    m_errorInfo.ExtErrInfo.StrErr[0] = " <B>Trigger channel: </B>" + Controller.TriggerChannel.Name + "\n";
                    break;
                case 3049:
                    m_errorInfo.ErrorCode = 10098;
                    break;
                case 3058:
                    m_errorInfo.ErrorCode = 10099;
                    break;
                case 3059:
                    m_errorInfo.ErrorCode = 10100;
                    break;
                case 3027:
                    m_errorInfo.ErrorCode = 10103;
                    break;
                case 3029:
                    m_errorInfo.ErrorCode = 10104;
                    break;
                case 3030:
                    m_errorInfo.ErrorCode = 10105;
                    break;
                case 3031:
                    m_errorInfo.ErrorCode = 10106;
                    break;
                case 3032:
                    m_errorInfo.ErrorCode = 10107;
                    break;
                case 3033:
                    m_errorInfo.ErrorCode = 10108;
                    break;
                case 3034:
                    m_errorInfo.ErrorCode = 10109;
                    break;
                case 3035:
                    m_errorInfo.ErrorCode = 10110;
                    break;
                case 3036:
                    m_errorInfo.ErrorCode = 10111;
                    break;
                case 3037:
                    m_errorInfo.ErrorCode = 10112;
                    break;
                case 3038:
                    m_errorInfo.ErrorCode = 10113;
                    break;
                case 3039:
                    m_errorInfo.ErrorCode = 10114;
                    break;
                case 3040:
                    m_errorInfo.ErrorCode = 10115;
                    break;
                case 3041:
                    m_errorInfo.ErrorCode = 10116;
                    break;
                case 3042:
                    m_errorInfo.ErrorCode = 10117;
                    break;
                case 3043:
                    m_errorInfo.ErrorCode = 10118;
                    break;
                case 3092:
                    m_errorInfo.ErrorCode = 10119;
                    break;
                case 3093:
                    m_errorInfo.ErrorCode = 10120;
                    break;
                case 3094:
                    m_errorInfo.ErrorCode = 10121;
                    break;
                case 3095:
                    m_errorInfo.ErrorCode = 10122;
                    break;
                case 3096:
                    m_errorInfo.ErrorCode = 10123;
                    break;
                case 3097:
                    m_errorInfo.ErrorCode = 10124;
                    break;
                case 3099:
                    m_errorInfo.ErrorCode = 10057;
                    // This code stores a fixed property name in the extended text instead of a
                    // channel name.
                    m_errorInfo.ExtErrInfo.StrErr[0] = "RegenerationMode";
                    break;
                case 3098:
                    m_errorInfo.ErrorCode = 10058;
                    break;
                case 3016:
                    m_errorInfo.ErrorCode = 10101;
                    break;
                case 3017:
                    m_errorInfo.ErrorCode = 10102;
                    break;
                case 3044:
                    m_errorInfo.ErrorCode = 10126;
                    break;
                case 3045:
                    m_errorInfo.ErrorCode = 10127;
                    break;
                case 3084:
                    m_errorInfo.ErrorCode = 10144;
                    break;
                case 3085:
                    m_errorInfo.ErrorCode = 10158;
                    break;
                default:
                    m_errorInfo.ErrorCode = 99999; //DevDep error.
                    break;
            }
        }

        /// <summary>
        /// Maps a controller code to a task code, stores it and returns it. Codes from 1 to 3157
        /// are looked up; 0, negatives and 3158 or more store 0. Unlisted codes in range store
        /// m_taskController.ErrorCode rather than the argument: 3013 gives 10005, while an unlisted
        /// 3003 gives the controller's current code. The first extended string is cleared first,
        /// and 3106 fills it with the minimum counter measurement time.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int TranslateEvbeTixErrorCodes(int evbetixError)
        {
            if (evbetixError > 0 && evbetixError < 3158)
            {
                m_errorInfo.ExtErrInfo.StrErr[0] = "";
                switch (evbetixError)
                {
                    case 3013:
                        m_errorInfo.ErrorCode = 10005;
                        break;
                    case 3002:
                        m_errorInfo.ErrorCode = 10007;
                        break;
                    case 3005:
                        m_errorInfo.ErrorCode = 10008;
                        break;
                    case 3004:
                        m_errorInfo.ErrorCode = 10009;
                        break;
                    case 3006:
                        m_errorInfo.ErrorCode = 10002;
                        break;
                    case 3008:
                        m_errorInfo.ErrorCode = 10133;
                        break;
                    case 3007:
                        m_errorInfo.ErrorCode = 10025;
                        break;
                    case 3009:
                        m_errorInfo.ErrorCode = 10062;
                        break;
                    case 3019:
                        m_errorInfo.ErrorCode = 10029;
                        break;
                    case 3020:
                        m_errorInfo.ErrorCode = 10028;
                        break;
                    case 3028:
                        m_errorInfo.ErrorCode = 10048;
                        break;
                    case 3018:
                        m_errorInfo.ErrorCode = 10030;
                        break;
                    case 3024:
                        m_errorInfo.ErrorCode = 10033;
                        break;
                    case 3082:
                        m_errorInfo.ErrorCode = 10070;
                        break;
                    case 3106:
                        m_errorInfo.ErrorCode = 10072;
                        m_errorInfo.ExtErrInfo.StrErr[0] = m_taskController.MinimumCounterMeasurementTime.ToString();
                        break;
                    case 3123:
                        m_errorInfo.ErrorCode = 10017;
                        break;
                    case 3115:
                        m_errorInfo.ErrorCode = -10000;
                        break;
                    case 3015:
                        m_errorInfo.ErrorCode = 10047;
                        break;
                    case 3054:
                        m_errorInfo.ErrorCode = 10081;
                        break;
                    case 3055:
                        m_errorInfo.ErrorCode = 10082;
                        break;
                    case 3064:
                        m_errorInfo.ErrorCode = 10083;
                        break;
                    case 3065:
                        m_errorInfo.ErrorCode = 10084;
                        break;
                    case 3050:
                        m_errorInfo.ErrorCode = 10085;
                        break;
                    case 3051:
                        m_errorInfo.ErrorCode = 10086;
                        break;
                    case 3060:
                        m_errorInfo.ErrorCode = 10087;
                        break;
                    case 3061:
                        m_errorInfo.ErrorCode = 10088;
                        break;
                    case 3052:
                        m_errorInfo.ErrorCode = 10089;
                        break;
                    case 3053:
                        m_errorInfo.ErrorCode = 10090;
                        break;
                    case 3062:
                        m_errorInfo.ErrorCode = 10091;
                        break;
                    case 3063:
                        m_errorInfo.ErrorCode = 10092;
                        break;
                    case 3046:
                        m_errorInfo.ErrorCode = 10093;
                        break;
                    case 3047:
                        m_errorInfo.ErrorCode = 10094;
                        break;
                    case 3056:
                        m_errorInfo.ErrorCode = 10095;
                        break;
                    case 3057:
                        m_errorInfo.ErrorCode = 10096;
                        break;
                    case 3048:
                        m_errorInfo.ErrorCode = 10097;
                        break;
                    case 3049:
                        m_errorInfo.ErrorCode = 10098;
                        break;
                    case 3058:
                        m_errorInfo.ErrorCode = 10099;
                        break;
                    case 3059:
                        m_errorInfo.ErrorCode = 10100;
                        break;
                    case 3027:
                        m_errorInfo.ErrorCode = 10103;
                        break;
                    case 3029:
                        m_errorInfo.ErrorCode = 10104;
                        break;
                    case 3030:
                        m_errorInfo.ErrorCode = 10105;
                        break;
                    case 3031:
                        m_errorInfo.ErrorCode = 10106;
                        break;
                    case 3032:
                        m_errorInfo.ErrorCode = 10107;
                        break;
                    case 3033:
                        m_errorInfo.ErrorCode = 10108;
                        break;
                    case 3034:
                        m_errorInfo.ErrorCode = 10109;
                        break;
                    case 3035:
                        m_errorInfo.ErrorCode = 10110;
                        break;
                    case 3036:
                        m_errorInfo.ErrorCode = 10111;
                        break;
                    case 3037:
                        m_errorInfo.ErrorCode = 10112;
                        break;
                    case 3038:
                        m_errorInfo.ErrorCode = 10113;
                        break;
                    case 3039:
                        m_errorInfo.ErrorCode = 10114;
                        break;
                    case 3040:
                        m_errorInfo.ErrorCode = 10115;
                        break;
                    case 3041:
                        m_errorInfo.ErrorCode = 10116;
                        break;
                    case 3042:
                        m_errorInfo.ErrorCode = 10117;
                        break;
                    case 3043:
                        m_errorInfo.ErrorCode = 10118;
                        break;
                    case 3092:
                        m_errorInfo.ErrorCode = 10119;
                        break;
                    case 3093:
                        m_errorInfo.ErrorCode = 10120;
                        break;
                    case 3094:
                        m_errorInfo.ErrorCode = 10121;
                        break;
                    case 3095:
                        m_errorInfo.ErrorCode = 10122;
                        break;
                    case 3096:
                        m_errorInfo.ErrorCode = 10123;
                        break;
                    case 3097:
                        m_errorInfo.ErrorCode = 10124;
                        break;
                    case 3099:
                        m_errorInfo.ErrorCode = 10057;
                        break;
                    case 3098:
                        m_errorInfo.ErrorCode = 10058;
                        break;
                    case 3016:
                        m_errorInfo.ErrorCode = 10101;
                        break;
                    case 3017:
                        m_errorInfo.ErrorCode = 10102;
                        break;
                    case 3044:
                        m_errorInfo.ErrorCode = 10126;
                        break;
                    case 3045:
                        m_errorInfo.ErrorCode = 10127;
                        break;
                    case 3100:
                        m_errorInfo.ErrorCode = 10132;
                        break;
                    case 3125:
                        m_errorInfo.ErrorCode = 10134;
                        break;
                    case 3119:
                        m_errorInfo.ErrorCode = 10135;
                        var ch = Controller.ChannelInfoList[Controller.OverRangeChannel];
                        break;
                    case 3084:
                        m_errorInfo.ErrorCode = 10144;
                        break;
                    case 3091:
                        m_errorInfo.ErrorCode = 10137;
                        break;
                    case 3090:
                        m_errorInfo.ErrorCode = 10138;
                        break;
                    case 3130:
                        m_errorInfo.ErrorCode = 10139;
                        break;
                    case 3136:
                        m_errorInfo.ErrorCode = 10147;
                        break;
                    case 3150:
                        m_errorInfo.ErrorCode = 10150;
                        break;
                    case 3151:
                        m_errorInfo.ErrorCode = 10151;
                        break;
                    case 3154:
                        m_errorInfo.ErrorCode = 10154;
                        break;
                    case 3155:
                        m_errorInfo.ErrorCode = 10155;
                        break;
                    case 3156:
                        m_errorInfo.ErrorCode = 10156;
                        break;
                    case 3157:
                        m_errorInfo.ErrorCode = 10157;
                        break;
                    case 3085:
                        m_errorInfo.ErrorCode = 10158;
                        break;
                    // Codes below 3000 are mapped too: 28, 145 and 1035 to negative task codes and
                    // 176 to 10104, the same task code as 3029.
                    case 28:
                        m_errorInfo.ErrorCode = -10002;
                        break;
                    case 145:
                        m_errorInfo.ErrorCode = -10001;
						break;
					case 176:
						m_errorInfo.ErrorCode = 10104;
						break;
					case 1035:
						m_errorInfo.ErrorCode = -10003;
						break;
                    default:
                        m_errorInfo.ErrorCode = m_taskController.ErrorCode;
                        break;
                }
            }
            else
                m_errorInfo.ErrorCode = 0;

            return m_errorInfo.ErrorCode;
        }

        /// <summary>
        /// Reading has side effects. A non-zero task code is returned and cleared; otherwise the
        /// controller's code is translated, which also stores the result. With controller code 3013
        /// and task code 0, the first read returns 10005 and stores it, the second returns 10005
        /// and clears it, and a third translates 3013 again until the controller's code is reset.
        /// The fallback needs a controller.
        /// </summary>
        public int ErrorCode
        {
            get
            {
                //Internal error has precedence over DaqX errors.

                int errCode = m_errorInfo.ErrorCode;
                if (errCode != 0)
                {
                    m_errorInfo.ErrorCode = 0;
                }
                else
                {
                    errCode = TranslateEvbeTixErrorCodes(m_taskController.ErrorCode);
                }
                return errCode;
            }
        }

        /// <summary>
        /// Returns a new, empty list on each call; the task keeps no reference to it.
        /// </summary>
        public DigWfmDataList CreateDigWfwDataList()
        {
            DigWfmDataList dwdl = new DigWfmDataList();
            return dwdl;
        }

        /// <summary>
        /// Sets a property by name on every ChannelInfoList entry named in the active channel
        /// array, using reflection. Returns the controller's code untranslated if it is already
        /// non-zero, 10049 when there is no active array or the property is not found, 10050 when
        /// the controller reports an error after a set, and 0 otherwise.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int SetActiveChannelsProperty(string PropertyName,
            string ExtPropertyName, object Value)
        {
            if (m_taskController.ErrorCode != 0)
            {
                return m_taskController.ErrorCode;
            }
            // An absent active channel array gives 10049, the same code as a property that is not
            // found.
            if (this.Channel.ActiveChannelsArray == null)
            {
                return 10049;
            }
            PropertyInfo prop;
            object info;

            foreach (string chanStr in this.Channel.ActiveChannelsArray)
            {
                for (int i = 0; i < Controller.ChannelInfoList.Count; i++)
                {
                    // Names are matched exactly, so each active name sets every entry with that
                    // name, and active names with no matching entry are skipped without error.
                    if (Controller.ChannelInfoList[i].Name == chanStr)
                    {
                        // With no ExtPropertyName the property is looked up on the channel entry
                        // itself; otherwise PropertyName names a property holding a nested object,
                        // and ExtPropertyName is set on that object.
                        if (ExtPropertyName == null)
                        {
                            //Get ChanelInfoList node object and property.
                            info = Controller.ChannelInfoList[i];
                            prop = info.GetType().GetProperty(PropertyName);
                        }
                        else
                        {
                            //Get extInfo node object and property.
                            info = Controller.ChannelInfoList[i].GetType().GetProperty(
                                PropertyName).GetValue(Controller.ChannelInfoList[i], null);
                            prop = info.GetType().GetProperty(ExtPropertyName);
                        }

                        if (prop == null)
                        {
                            return 10049;   //Property not found.
                        }
                        // Value is converted to the property's type and the converted value is
                        // reused for the next channel; Convert.ChangeType throws when the value
                        // cannot be converted.
                        Value = Convert.ChangeType(Value, prop.PropertyType);
                        prop.SetValue(info, Value, null);
                        // The controller's code is checked after each set, so the method stops at
                        // the first channel it rejects; channels set before that keep their new
                        // value.
                        if (Controller.ErrorCode != 0)
                        {
                            return 10050;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads a property through the same lookup and returns it in Value only when all matched
        /// active channels agree. Differing values give 10052, which is also stored as the task
        /// error; if no active name matches, Value stays null and 0 is returned. Unlike the setter,
        /// the controller's code is not checked first.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal int GetActiveChannelsProperty(string PropertyName,
            string ExtPropertyName, out object Value)
        {
            // Value is an out parameter, so it is set before any early return.
            Value = null;
            PropertyInfo prop;
            object info;
            object val = null;

            if (this.Channel.ActiveChannelsArray == null)
            {
                return 10049;
            }

            foreach (string chanStr in this.Channel.ActiveChannelsArray)
            {
                for (int i = 0; i < Controller.ChannelInfoList.Count; i++)
                {
                    if (Controller.ChannelInfoList[i].Name == chanStr)
                    {
                        if (ExtPropertyName == null)
                        {
                            //Get ChanelInfoList node object and property.
                            info = Controller.ChannelInfoList[i];
                            prop = info.GetType().GetProperty(PropertyName);
                        }
                        else
                        {
                            //Get extInfo node object and property.
                            info = Controller.ChannelInfoList[i].GetType().GetProperty(
                                PropertyName).GetValue(Controller.ChannelInfoList[i], null);
                            prop = info.GetType().GetProperty(ExtPropertyName);
                        }

                        if (prop == null)
                        {
                            return 10049;   //Property not found.
                        }
                        Value = prop.GetValue(info, null);
                        Value = Convert.ChangeType(Value, prop.PropertyType);
                        // Comparison uses Object.Equals on boxed values; after ChangeType both
                        // sides have the property's type, so equal settings compare equal.
                        if (val != null && !val.Equals(Value))
                        {
                            //Value is already initialized from the last iteration of this loop, and is
                            //different from the current one.
                            return this.ErrorInfo.ErrorCode = 10052;  //Property exists on multiple ports and settings are not all the same.
                        }
                        val = Value;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns a new dim1 by dim2 array holding the overlap of the old one: shrinking drops
        /// rows or columns and growing leaves zeros. For example a 3 by 4 array resized to 2 by 6
        /// copies rows 0 to 1 and columns 0 to 3, and columns 4 and 5 stay 0.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal double[,] ReDim(double[,] currentArray, int dim1, int dim2)
        {
            System.Double[,] destinationArray = new System.Double[dim1, dim2];
            int dim1Max = 0;
            int dim2Max = 0;

            // GetUpperBound plus one is the length of a zero-based dimension, so the copy covers
            // the smaller of the old and new length in each dimension.
            if (currentArray.GetUpperBound(0) < dim1 - 1)
            {
                dim1Max = currentArray.GetUpperBound(0) + 1;
            }
            else
            {
                dim1Max = dim1;
            }

            if (currentArray.GetUpperBound(1) < dim2 - 1)
            {
                dim2Max = currentArray.GetUpperBound(1) + 1;
            }
            else
            {
                dim2Max = dim2;
            }
            for (int ix1 = 0; ix1 < dim1Max; ix1++)
            {
                for (int ix2 = 0; ix2 < dim2Max; ix2++)
                {
                    destinationArray[ix1, ix2] = currentArray[ix1, ix2];
                }
            }

            return destinationArray;
        }

        /// <summary>
        /// Same overlap-copy resize as the double overload, for byte arrays; new cells are 0.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal byte[,] ReDim(byte[,] currentArray, int dim1, int dim2)
        {
            byte[,] destinationArray = new byte[dim1, dim2];
            int dim1Max = 0, dim2Max = 0;
            if (currentArray.GetUpperBound(0) < dim1 - 1)
                dim1Max = currentArray.GetUpperBound(0) + 1;
            else
                dim1Max = dim1;
            if (currentArray.GetUpperBound(1) < dim2 - 1)
                dim2Max = currentArray.GetUpperBound(1) + 1;
            else
                dim2Max = dim2;
            for (int ix1 = 0; ix1 < dim1Max; ix1++)
            {
                for (int ix2 = 0; ix2 < dim2Max; ix2++)
                    destinationArray[ix1, ix2] = currentArray[ix1, ix2];
            }

            return destinationArray;
        }

        /// <summary>
        /// Same overlap-copy resize for ushort arrays.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal ushort[,] ReDim(ushort[,] currentArray, int dim1, int dim2)
        {
            ushort[,] destinationArray = new ushort[dim1, dim2];
            int dim1Max = 0, dim2Max = 0;
            if (currentArray.GetUpperBound(0) < dim1 - 1)
                dim1Max = currentArray.GetUpperBound(0) + 1;
            else
                dim1Max = dim1;
            if (currentArray.GetUpperBound(1) < dim2 - 1)
                dim2Max = currentArray.GetUpperBound(1) + 1;
            else
                dim2Max = dim2;
            for (int ix1 = 0; ix1 < dim1Max; ix1++)
            {
                for (int ix2 = 0; ix2 < dim2Max; ix2++)
                    destinationArray[ix1, ix2] = currentArray[ix1, ix2];
            }

            return destinationArray;
        }

        /// <summary>
        /// Same overlap-copy resize for uint arrays.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal UInt32[,] ReDim(UInt32[,] currentArray, int dim1, int dim2)
        {
            uint[,] destinationArray = new uint[dim1, dim2];
            int dim1Max = 0, dim2Max = 0;
            if (currentArray.GetUpperBound(0) < dim1 - 1)
                dim1Max = currentArray.GetUpperBound(0) + 1;
            else
                dim1Max = dim1;
            if (currentArray.GetUpperBound(1) < dim2 - 1)
                dim2Max = currentArray.GetUpperBound(1) + 1;
            else
                dim2Max = dim2;
            for (int ix1 = 0; ix1 < dim1Max; ix1++)
            {
                for (int ix2 = 0; ix2 < dim2Max; ix2++)
                    destinationArray[ix1, ix2] = currentArray[ix1, ix2];
            }

            return destinationArray;
        }

        /// <summary>
        /// Repacks channel-blocked data: the source is read as channelCount equal blocks of Length
        /// / channelCount samples, and the first samplePerChan of each block are copied into a
        /// contiguous array of channelCount times samplePerChan. The division drops any remainder,
        /// samplePerChan must not exceed the block length, and a channelCount of 0 causes a
        /// division by zero.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal double[] ShiftData(double[] currentArray, int channelCount, int samplePerChan)
        {
            double[] destinationArray = new double[channelCount * samplePerChan];

            //Board behavior is such that the packet size retreived
            // from has an overwrittent array if the number of requested actual samples is
            // greater than the packet.  The numbers there is trashed.  This can happen in
            // cont mode with regen turned on and the actual buffer size being larger than
            // the array being passed in.  To prevent this, we are just using the array
            // sizer based on how much we are transfering.
            int tempSamplePerChan = currentArray.Length / channelCount;

            for (int i = 0; i < channelCount; i++)
            {
                // The source start uses the derived block length and the destination start the
                // requested length; for 2 channels, a source of 12 and samplePerChan 4, channel 1
                // copies source 6 to 9 into destination 4 to 7.
                int packetTempStart = i * tempSamplePerChan;
                int packetDestinationStart = i * samplePerChan;

                for (int j = 0; j < samplePerChan; j++)
                {
                    destinationArray[packetDestinationStart + j] = currentArray[packetTempStart + j];
                }
            }

            return destinationArray;
        }

        /// <summary>
        /// Same block repacking as the double overload, for uint data.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal UInt32[] ShiftData(UInt32[] currentArray, int channelCount, int samplePerChan)
        {
            uint[] destinationArray = new uint[channelCount * samplePerChan];

            //Board behavior is such that the packet size retreived
            // from has an overwrittent array if the number of requested actual samples is
            // greater than the packet.  The numbers there is trashed.  This can happen in
            // cont mode with regen turned on and the actual buffer size being larger than
            // the array being passed in.  To prevent this, we are just using the array
            // sizer based on how much we are transfering.
            int tempSamplePerChan = currentArray.Length / channelCount;

            for (int i = 0; i < channelCount; i++)
            {
                int packetTempStart = i * tempSamplePerChan;
                int packetDestinationStart = i * samplePerChan;

                for (int j = 0; j < samplePerChan; j++)
                {
                    destinationArray[packetDestinationStart + j] = currentArray[packetTempStart + j];
                }
            }

            return destinationArray;
        }

        /// <summary>
        /// Empty virtual hook that derived tasks may override; the base does nothing.
        /// </summary>
        protected virtual void InitializeScan()
        {
        }

        /// <summary>
        /// Casts each element to uint, which drops the fraction (3.9 becomes 3); in an unchecked
        /// context negative or too-large values give an unspecified result rather than an error.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal uint[,] ConvertToU32(double[,] F64Array)
        {
            int n1 = F64Array.GetUpperBound(0) + 1;
            int n2 = F64Array.GetUpperBound(1) + 1;
            uint[,] retdata = new uint[n1,n2];
            for (int i=0;i<n1;i++)
            {
                for (int j=0;j<n2;j++)
                {
                    retdata[i,j] = (uint)F64Array[i, j];
                }
            }
            return retdata;
        }

        #endregion internal & protected methods

        #region private members

        /// <summary>
        /// Static, so one value is shared by all task instances rather than kept per task.
        /// </summary>
        protected static bool m_scanInitialized;
        /// <summary>
        /// Set once in the constructor; CreateIOController refuses with 10140 while it is false.
        /// </summary>
        internal bool m_ulDetected;
        /// <summary>
        /// Single error slot for the task: most methods overwrite it on entry,
        /// ControllerErrorOccurred can change it between calls, and GetLastError and ErrorCode
        /// clear it when read.
        /// </summary>
        internal TaskErrorInfo m_errorInfo;
        /// <summary>
        /// Result of the last board detection made in CreateIOController.
        /// </summary>
        internal bool m_boardDetected;
        /// <summary>
        /// Null until CreateIOController succeeds and again after ClearTask.
        /// </summary>
        internal MccDaqController m_taskController;
        /// <summary>
        /// Compared by ValidateTask, and used by SetTiming and NumberOfChannels to treat digital
        /// tasks differently.
        /// </summary>
        internal IOTaskType m_taskType;
        /// <summary>
        /// Set to -1 by SetDefaults.
        /// </summary>
        internal decimal m_firstSampleTime;
        /// <summary>
        /// SampleClock after SetDefaults and after successful timing calls; Implicit sends Start
        /// into buffered software pacing.
        /// </summary>
        internal TimingType m_timingType;
        protected SampleMode m_sampleMode;
        protected int m_samplePerChannel;
        protected double m_sampleRate;
        protected ClockSource m_clkSrc;
        /// <summary>
        /// True only between a clean controller start in StartScan and Stop.
        /// </summary>
        protected bool m_started;
        protected bool m_startedFromRead;
        protected Channel m_channel;
        protected Trigger m_trigger;
        protected Timing m_timing;
        protected Read m_read;
        protected Write m_write;
        /// <summary>
        /// Gate for the trigger setters; true only after SetTiming succeeds with a clock or
        /// SetTimingWfm succeeds.
        /// </summary>
        protected bool m_hardwareTimingSet;

        /// <summary>
        /// Decides whether a trial period has run out, using values under the local machine
        /// registry hive. With no product code present it returns true at once; otherwise it
        /// compares the current time with an encoded first-run time and an encoded last-check time
        /// kept in two values.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        private bool TrialTimeExpired()
        {
            bool expired = true;
            // CreateSubKey opens the key or creates it if absent, and it needs write access to the
            // local machine hive.
            RegistryKey computerKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\RentaZa\\EvbeTix for LabVIEW");
            string activeCode = (string)computerKey.GetValue("ProductCode", null);
            computerKey.Close();
            if (activeCode != null)
            {
                //A lock is present for the currently active version of
                //EvbeTix, so lets check for trial expiration.
                computerKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\DirectConfig");
                String installData = (string)computerKey.GetValue("SystemData", null);
                String supportData = (string)computerKey.GetValue("SupportData", null);
                // Ticks divided by ten million give whole seconds counted from DateTime's zero
                // tick, the unit kept in both stored values.
                long currentTime = DateTime.Now.Ticks / 10000000; //Get seconds

                // If the registry keys don't exist, these values are the
                // encrypted key followed by the current time in seconds
                // when this was ran for the first time.
                string key = "TRIAL_KEY_PLACEHOLDER";
                // Each stored value is the marker string followed by the seconds count, passed
                // through Encrypt.
                string newTime = Encrypt(key + currentTime.ToString());

                // First run: both values are written with the current time and the trial counts as
                // not expired.
                if (installData == null && supportData == null)
                {
                    computerKey.SetValue("SystemData", newTime.ToString());
                    computerKey.SetValue("SupportData", newTime.ToString());

                    expired = false;
                }
                else
                {
                    //Decrypt the info from the registry
                    string decInstallData = Decrypt(installData);
                    // Both decoded values must contain the marker, otherwise the trial stays
                    // expired and nothing is written.
                    string decSupportData = Decrypt(supportData);

                    //Check to make sure we have properly decrypted data
                    if (decInstallData.Contains(key) && decSupportData.Contains(key))
                    {
                        //Strip key from values
                        decInstallData = decInstallData.Replace(key, "");
                        decSupportData = decSupportData.Replace(key, "");

                        //Convert strings to ints for calculation
                        long installTime = 0;
                        long supportTime = 0;
                        if (long.TryParse(decInstallData, out installTime) && long.TryParse(decSupportData, out supportTime))
                        {
                            //Calculate time since first run
                            long diff = currentTime - installTime;

                            //If we haven't exceeded 28 days and we haven't traveled back
                            //in time, we're OK to use the driver
                            if (diff < 60 * 60 * 24 * 28 && diff >= 0 && currentTime >= supportTime)
                            {
                                // The limit 60*60*24*28 is 2,419,200 seconds, so a first run
                                // 1,000,000 seconds ago passes and one 2,500,000 seconds ago does
                                // not; the current time must also be no earlier than the
                                // last-check time, and passing refreshes that time.
                                expired = false;
                                computerKey.SetValue("SupportData", newTime.ToString());
                            }
                            else if ((supportTime - installTime) < 60 * 60 * 24 * 28)
                            {
                                // Once expired, the last-check time is still refreshed while the
                                // recorded gap between first run and last check is under the
                                // limit.
                                computerKey.SetValue("SupportData", newTime.ToString());
                            }
                        }
                    }
                }
                computerKey.Close();
            }
            return expired;
        }

        /// <summary>
        /// Encodes each character through its low eight bits: the byte is rotated right by one bit,
        /// then XORed with one of seven constants chosen by position. For example the byte 00000011
        /// rotates to 10000001 before the XOR. Characters above 255 lose their high byte, so only
        /// 8-bit text survives a round trip through Decrypt.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal string Encrypt(String txt)
        {
            //This is a pretty basic xor encryption, but its not really meant to be robust
            char[] txtChars = txt.ToCharArray();
            int i, c, l;
            int key = 0;

            for (i = 0; i < txt.Length; i++)
            {
                // The mask keeps only the low byte of the character.
                c = txtChars[i] & 255;

                //Rotate bits
                l = (c & 1);
                l <<= 7;
                c >>= 1;
                c |= l;

                switch (key)
                {
                    case 0: c ^= 68; break;
                    case 1: c ^= 65; break;
                    case 2: c ^= 84; break;
                    case 3: c ^= 65; break;
                    case 4: c ^= 76; break;
                    case 5: c ^= 79; break;
                    case 6: c ^= 71; break;
                }
                // The result fits in one byte, so each output character is below 256.
                txtChars[i] = (char)c;
                // The position counter wraps to 0 after 6, so characters 0, 7, 14 and so on use
                // the same constant.
                key++;
                if (key > 6) key = 0;
            }
            return new string(txtChars);
        }

        /// <summary>
        /// Reverses Encrypt by applying its steps in the opposite order: XOR with the same
        /// position's constant first, then rotate left by one bit within eight bits. Continuing the
        /// example, 10000001 rotates back to 00000011.
        /// </summary>
        [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)] 
        internal string Decrypt(String txt)
        {
            //This is a pretty basic xor decryption, but its not really meant to be robust
            char[] txtChars = txt.ToCharArray();
            int i, c, l;
            int key = 0;

            for (i = 0; i < txt.Length; i++)
            {
                c = txtChars[i] & 255;

                switch (key)
                {
                    case 0: c ^= 68; break;
                    case 1: c ^= 65; break;
                    case 2: c ^= 84; break;
                    case 3: c ^= 65; break;
                    case 4: c ^= 76; break;
                    case 5: c ^= 79; break;
                    case 6: c ^= 71; break;
                }

                //Rotate bits
                l = c & 128;
                l >>= 7;
                c <<= 1;
                // Masking after the shift drops the bit pushed past bit 7, whose value the next
                // line puts back at bit 0.
                c &= 255;
                c |= l;

                txtChars[i] = (char)c;
                key++;
                if (key > 6) key = 0;
            }
            return new string(txtChars);
        }

        #endregion private members
    }
}
