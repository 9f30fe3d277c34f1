/*
 * Exposes the edge-counting settings of an IOTask's counter input channels as typed properties.
 * Each property is backed by a named field of ExtendedCiInfo on the active channels. Each getter
 * requires the controller's function type to be Ci or Compi and every counter input channel in
 * ChannelInfoList to measure CountEdges, then reads the field through GetActiveChannelsProperty.
 * Setters apply a looser, group-aware channel check and write through SetActiveChannelsProperty;
 * four of them then call ConfigureScanCounters(true). Failures are never thrown: the code goes
 * into the shared ErrorInfo with the property path in StrErr[0], and a getter then returns its
 * default.
 */
using System;
using System.Reflection;
using static EvbeTix.GalsarenDaq;

namespace EvbeTix
{
    /// <summary>
    /// A hierarchical class structure is used for EvbeTix counter input (CI)
    /// channel properties and methods.  The block diagram below illustrates
    /// the class hierarchy:
    ///
    /// CI
    /// CountEdges Freq Prd PW TM Enc
    ///
    /// where CountEdges, Frq, Prd, PW, TM, and Enc are the next
    /// level of the hierarchy.
    ///
    /// Example:  EvbeTix.CI.CountEdges.Edge
    /// The above code sets the edge that is counted for each active
    /// counter input channel to the rising or falling edge if Edge
    /// is set to <enCounterEdgeDetection>Rising or <enCounterEdgeDetection>Falling, respectively.
    /// It also queries the rising or falling edge property if the Edge
    /// property is read.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class CountEdges
    {
        #region "Private declarations"
        /// <summary>
        /// Same IOTask that CIChan hands to its other measurement objects and that this class
        /// passes to Register. Every check, read, write and error report goes through it, so an
        /// error code stored here can be seen by any of those objects.
        /// </summary>
        private IOTask m_ioTask;                 // Reference to the IOTask object
        /// <summary>
        /// Built once in the constructor and never reassigned, so Registers always returns this one
        /// instance.
        /// </summary>
        private Register m_registers;            // Reference to the EvbeTix.CI.CountEdges.Registers object
        
        #endregion

        /// <summary>
        /// Internal, so outside callers reach this object only through CIChan.CountEdges. ioTask is
        /// stored without a null check, so a null argument only fails with a NullReferenceException
        /// on the first property access that touches the controller.
        /// </summary>
        internal CountEdges(IOTask ioTask)
        {
            m_ioTask = ioTask;
            // Register gets the IOTask itself rather than this object, so it reaches the
            // controller and ErrorInfo directly.
            m_registers = new Register(ioTask);
        }
        
        /// <summary>
        /// This property defines the counter input register for
        /// meashuring edges
        /// </summary>
        public Register Registers
        {
            // Plain accessor: no function-type check, channel scan or ErrorInfo update, unlike
            // every other property in this class.
            get
            {
                return m_registers;
            }
        }

        /// <summary>
        /// This property is used to set/get counter input channel
        /// edge detection (rising or falling)
        /// </summary>
        public CounterEdgeDetection Edge
        {
            // Steps run in a fixed order: check the function type, scan every counter channel,
            // read EdgeDetection only if nothing failed, then either record the error or cast the
            // result.
            get
            {
                int err = 0;
                // Returned unchanged on any recorded failure, so a Rising result alone does not
                // prove success; the caller must also check ErrorInfo.ErrorCode.
                CounterEdgeDetection edge = CounterEdgeDetection.Rising;
                // Filled only when GetActiveChannelsProperty actually runs; on the early-failure
                // paths it stays null, and those paths never reach the cast.
                object retVal = null;

                // Any function type other than Ci or Compi skips the channel scan and the read
                // entirely and goes straight to code 10049.
                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    // Walks the whole ChannelInfoList, not only the active channels, so a non-edge
                    // counter channel that is not active still blocks this read.
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Non-counter entries are skipped. For example, a list with one analog
                        // channel and one CountEdges counter channel passes; adding a counter
                        // channel set to Frequency sets 10049.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            // The loop does not stop here; later channels can only set the same
                            // code again, so the result is the same as breaking early.
                            err = 10049;
                        }
                    }
                    // Guarded so a failed scan never reaches the device read and retVal stays
                    // null.
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "EdgeDetection", out retVal);
                }
                else
                    err = 10049;

                // Only these two codes are recorded; err of 0, or any other code from the read,
                // takes the else branch and casts retVal to the enum.
                if ((err == 10049) || (err == 10052))
                {
                    // Overwrites whatever code an earlier property left in the shared ErrorInfo.
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    // Property path identifying which of the many identical checks in this class
                    // failed.
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Edge";
                    // Cleared so detail text left by an earlier failure is not reported with this
                    // one.
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1]= "";
                }
                else
                    edge = (CounterEdgeDetection)retVal;

                return edge;
            }
            // Mirrors the getter, but the channel check allows group matches and the second
            // recorded code is 10050 instead of 10052. Setters return nothing, so ErrorInfo is the
            // caller's only signal of failure.
            set
            {
                // Stays 0 when the write succeeds, so no ErrorInfo field is touched and any
                // earlier error code is left in place.
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    // Like the getter, scans every entry of ChannelInfoList, active or not.
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Looser than the getter: a counter channel that is not CountEdges still
                        // passes if its type equals the measurementType of the group at its
                        // GroupNumber. A Period channel in a Period group passes, while a Period
                        // channel in a CountEdges group sets 10049. GroupNumber indexes
                        // GroupInfoList directly, so it must be a valid index for every counter
                        // channel.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }    

                    // The write happens only after a clean scan; on failure nothing is written and
                    // err stays 10049.
                    if(err == 0)
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "EdgeDetection", value);
                }
                else
                    err = 10049;

                // Only 10049 and 10050 are recorded; other nonzero codes from
                // SetActiveChannelsProperty leave ErrorInfo untouched.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Edge";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// This property defines the counter input count direction
        /// for measuring edges.
        /// </summary>
        public CountDirection CountDirection
        {
            // Same pattern as Edge, reading the CountDirection field of ExtendedCiInfo.
            get
            {
                int err = 0;
                // CountUp is returned when the function type, the channel scan or the read fails.
                CountDirection countDir = EvbeTix.CountDirection.CountUp;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    // A single counter channel not set to CountEdges anywhere in the list fails
                    // the whole read with 10049.
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "CountDirection", out retVal);
                }
                else
                    err = 10049;

                // A 10052 from the read is reported under this property's path, so the caller sees
                // which property failed.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.CountDirection";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    countDir = (CountDirection)retVal;

                return countDir;
            }
            // Passes value through unchanged; the enum value is not range-checked in this setter.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Same group-aware rule as the Edge setter: a counter channel fails only
                        // when it matches neither CountEdges nor its group's measurementType.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }    


                    // No ConfigureScanCounters call follows this write, unlike the OutputOn,
                    // RangeLimitOn, InvertGate and GateFunction setters.
                    if(err == 0)
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "CountDirection", value);
                }
                else
                    err = 10049;

                // Stored under CI.CountEdges.CountDirection, overwriting any earlier code in the
                // shared ErrorInfo.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.CountDirection";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }                    
            }
        }

        /// <summary>
        /// This property defines the counter setting for measuring edges.
        /// The EvbeTix counters are normally reset to 0 after downloading a
        /// count task.  You can set an initial value to any 32 bit count
        /// value you wish with this counter.
        /// </summary>
        [CLSCompliant(false)]
        public UInt32 InitialCount
        {
            // Converts with Convert.ToUInt32 rather than a cast, so a boxed int or other numeric
            // type is accepted. A negative or too-large value makes the conversion throw an
            // OverflowException instead of recording an error.
            get
            {
                int err = 0;
                // 0 is both the failure default and a legal count, so ErrorInfo.ErrorCode is the
                // only way to tell them apart.
                UInt32 initCount = 0; 
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    // Same all-channels scan as the other getters; an inactive non-edge counter
                    // channel still blocks the read.
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "InitialCount", out retVal);
                }
                else
                    err = 10049;

                // On these two codes the conversion is skipped and 0 is returned.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.InitialCount";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    initCount = System.Convert.ToUInt32(retVal);
                
                return initCount;
            }
            // value can be any UInt32 from 0 to 4294967295 and is passed through with no range
            // check here.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Group-aware check as in the Edge setter.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }
                    // Written only when the scan left err at 0.
                    if(err == 0)
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "InitialCount", value);
                }
                else
                    err = 10049;

                // Failure is reported only through ErrorInfo; the stored count is left as it was.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.InitialCount";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// This property is used to set/get the condition for clearing the count
        /// (True / False) for measuring edges
        /// </summary>
        public bool ClearOnRead
        {
            // Uses Convert.ToBoolean, which turns a null retVal into false and accepts any boxed
            // type that implements IConvertible.
            get
            {
                int err = 0;
                // False is both the failure default and a real setting, so ErrorInfo must be
                // checked.
                bool opt = false;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Any counter channel in the list not measuring CountEdges fails the read
                        // with 10049.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "ClearOnRead", out retVal);
                }
                else
                    err = 10049;

                // Only these two codes skip the conversion; any other code still converts retVal.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.ClearOnRead";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    opt = Convert.ToBoolean(retVal);
                
                return opt;
            }
            // Same group-aware check and SetActiveChannelsProperty write as the Edge setter, on
            // the ClearOnRead field.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // A channel passes if it counts edges or matches its group's
                        // measurementType.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    // No scan-counter reconfiguration follows this write.
                    if(err == 0)
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "ClearOnRead", value);
                }
                else
                    err = 10049;

                // Recorded under CI.CountEdges.ClearOnRead with StrErr[1] cleared.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.ClearOnRead";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }                    
            }
        }

        /// <summary>
        /// This property is used to set/get the recycle value for measuring edges
        /// (True / False).  When this value is set to On, the count will carryover
        /// to the next scan.  The count will not be carried over if the Off
        /// condition is selected.
        /// </summary>
        public bool Recycle
        {
            // Reads Recycle with the same function-type check and all-channels scan as the other
            // getters.
            get
            {
                int err = 0;
                // Returned as false whenever a check or the read fails.
                bool rec = false;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // One non-edge counter channel anywhere in ChannelInfoList is enough to
                        // fail.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "Recycle", out retVal);
                }
                else
                    err = 10049;

                // Codes 10049 and 10052 are recorded; the Boolean conversion runs only outside
                // this branch.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Recycle";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    rec = Convert.ToBoolean(retVal);

                return rec;
            }
            // Writes Recycle with the group-aware check; like ClearOnRead, it does not call
            // ConfigureScanCounters.
            set
            {
                int err = 0;                

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Fails only for a counter channel that is neither CountEdges nor its
                        // group's measurementType.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    // Skipped entirely after a failed scan.
                    if(err == 0)
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "Recycle", value);
                }
                else
                    err = 10049;

                // The setter gives no return value, so this ErrorInfo entry is the only failure
                // signal.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.Recycle";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// This property is used to set/get the output pulse enable for scan counting
        /// (True / False) for measuring edges. 
        /// </summary>
        public bool OutputOn
        {
            // Reads OutputOn; the steps and defaults match the other Boolean getters.
            get
            {
                int err = 0;
                // False on failure, the same as a real off setting.
                bool outOn = false;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Checked across every counter channel, active or not.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "OutputOn", out retVal);
                }
                else
                    err = 10049;

                // Recorded under CI.CountEdges.OutputOn.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.OutputOn";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    outOn = Convert.ToBoolean(retVal);

                return outOn;
            }
            // Besides storing OutputOn, this setter calls ConfigureScanCounters(true);
            // RangeLimitOn, InvertGate and GateFunction do the same.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // The same group-aware rule decides whether the write and the
                        // reconfiguration run at all.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    // Both calls sit inside this guard, so a failed scan skips the reconfiguration
                    // as well as the write.
                    if (err == 0)
                    {
                        // Its result goes into err, but the next line runs whether or not this
                        // write succeeded.
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "OutputOn", value);
                        // Runs after every passing scan, even when SetActiveChannelsProperty
                        // returned an error code.
                        this.m_ioTask.Controller.ConfigureScanCounters(true);
                    }
                }
                else
                    err = 10049;

                // A 10050 from the write is recorded here, after ConfigureScanCounters has already
                // run.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.OutputOn";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }                    
            }
        }

        /// <summary>
        /// This property is used to set/get the count limit detection
        /// enable for measuring edges (True / False).
        /// </summary>
        public bool RangeLimitOn
        {
            // Reads RangeLimitOn with the same checks and Boolean conversion as OutputOn.
            get
            {
                int err = 0;
                // False is returned on failure.
                bool rangeLimitOn = false;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // An inactive non-edge counter channel still fails this read.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "RangeLimitOn", out retVal);
                }
                else
                    err = 10049;

                // Only these two codes are recorded.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.RangeLimitOn";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    rangeLimitOn = Convert.ToBoolean(retVal);

                return rangeLimitOn;
            }
            // Stores RangeLimitOn and then reconfigures the scan counters, in that order.
            set
            {
                int err = 0;
                
                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Group-aware check, same as the other setters.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    if (err == 0)
                    {
                        // The write's error code is kept for the check below but does not stop the
                        // next call.
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "RangeLimitOn", value);
                        // Skipped only when the channel scan fails, not when the write itself
                        // fails.
                        this.m_ioTask.Controller.ConfigureScanCounters(true);
                    }
                }
                else
                    err = 10049;

                // Recorded under CI.CountEdges.RangeLimitOn.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.RangeLimitOn";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// This property is used to instruct the A/D to interpret a low TTL
        /// level as a gate ON level when enabled (True / False)
        /// </summary>
        public bool InvertGate
        {
            // Reads InvertGate; the failure default is false.
            get
            {
                int err = 0;
                bool invGate = false;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Any non-edge counter channel in the list fails the read.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "InvertGate", out retVal);
                }
                else
                    err = 10049;

                // 10049 and 10052 are stored with this property's path.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.InvertGate";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    invGate = Convert.ToBoolean(retVal);

                return invGate;
            }
            // Stores InvertGate, then calls ConfigureScanCounters(true) when the scan passed.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // A channel passes if it counts edges or matches its group's
                        // measurementType.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    if (err == 0)
                    {
                        // The result is kept in err, but the reconfiguration below still runs.
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "InvertGate", value);
                        // Runs even if the write returned 10050.
                        this.m_ioTask.Controller.ConfigureScanCounters(true);
                    }
                }
                else
                    err = 10049;

                // Recorded under CI.CountEdges.InvertGate.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.InvertGate";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }                    
            }
        }

        /// <summary>
        /// This property is used to set/get the gate function
        /// for measuring edges.
        /// </summary>
        public GateFunction GateFunction
        {
            // Reads GateFunction and casts the boxed result to the enum.
            get
            {
                int err = 0;
                // Disabled is returned on failure, so a Disabled result needs ErrorInfo to confirm
                // it.
                GateFunction gf = EvbeTix.GateFunction.Disabled;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Same all-channels rule as the other getters.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "GateFunction", out retVal);
                }
                else
                    err = 10049;

                // Only these codes skip the cast; err of 0 casts retVal.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.GateFunction";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    gf = (GateFunction)retVal;

                return gf;
            }
            // Stores GateFunction, then calls ConfigureScanCounters(true), like OutputOn,
            // RangeLimitOn and InvertGate.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Group-aware check; GroupNumber must be a valid index into GroupInfoList.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    if (err == 0)
                    {
                        // The enum value is passed unchecked to SetActiveChannelsProperty.
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "GateFunction", value);
                        // Called after the write within the same guard, even if the write failed.
                        this.m_ioTask.Controller.ConfigureScanCounters(true);
                    }
                }
                else
                    err = 10049;

                // Recorded under CI.CountEdges.GateFunction.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.GateFunction";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }                   
            }
        }

        /// <summary>
        /// This property is used to set/get the OutputInitialState
        /// for measuring edges.
        /// </summary>
        public OutputInitialState OutputInitialState
        {
            // Reads OutputInitialState and casts it to the enum.
            get
            {
                int err = 0;
                // Low is the failure default.
                OutputInitialState ois = EvbeTix.OutputInitialState.Low;
                object retVal = null;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // One non-edge counter channel anywhere in the list fails the read.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges))
                        {
                            err = 10049;
                        }
                    }
                    if (err == 0)
                        err = this.m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "OutputInitialState", out retVal);
                }
                else
                    err = 10049;

                // 10049 and 10052 are recorded; other codes reach the cast.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.OutputInitialState";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    ois = (OutputInitialState)retVal;

                return ois;
            }
            // Stores OutputInitialState with the group-aware check; unlike OutputOn, it does not
            // call ConfigureScanCounters.
            set
            {
                int err = 0;

                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (ChannelInfo channelInfo in this.m_ioTask.Controller.ChannelInfoList)
                    {
                        // Fails only for a counter channel that matches neither CountEdges nor its
                        // group's measurementType.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) && 
                            (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.CountEdges) &&
                            (channelInfo.ExtendedCiInfo.MeasurementType != this.m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                                {
                                    err = 10049;
                                }
                    }

                    // Written only after a clean scan.
                    if (err == 0)
                        err = this.m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "OutputInitialState", value);
                }
                else
                    err = 10049;

                // Recorded under CI.CountEdges.OutputInitialState with StrErr[1] cleared.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.CountEdges.OutputInitialState";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }                    
            }
        }
    } // end class CountEdges
}
