/*
 * Gives typed access to the period-measurement settings of counter input channels, leaving storage
 * to an IOTask. Every accessor checks the controller's function type (Ci or Compi) and checks the
 * channel list against CounterMeasurement.Period. It then reads or writes one named ExtendedCiInfo
 * field through the task's GetActiveChannelsProperty or SetActiveChannelsProperty. Three names,
 * "EdgeDetection", "MeasurementTime" and "InvertGate", are the ones Frequency also passes, while
 * units and gate function use "PeriodUnits" and "PeriodGateFunction". Errors 10049 and 10052 on
 * reads, or 10049 and 10050 on writes, go into the task's ErrorInfo with a "CI.Period" path, and
 * getters then return a fallback value.
 */
using System;
namespace EvbeTix
{
    /// <summary>
    /// Built only within the assembly through the internal constructor. Each instance wraps one
    /// IOTask and caches nothing, so every read reflects the task's current channels.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class Period
    {
        /// <summary>
        /// The shared task whose controller and ErrorInfo every property uses. It is assigned once
        /// and never changed here.
        /// </summary>
        private IOTask m_ioTask;

        /// <summary>
        /// A null task is accepted here and would only fail on the first property access.
        /// </summary>
        internal Period(IOTask ioTask)
        {
            m_ioTask = ioTask;
        }

        /// <summary>
        /// The starting edge uses the "EdgeDetection" name, the same one Frequency.StartingEdge
        /// passes, so the two properties read and write the same named field.
        /// </summary>
        public CounterEdgeDetection StartingEdge
        {
            get
            {
                int errorCode = 0;
                // Rising is just the fallback returned after a recorded error.
                CounterEdgeDetection edge = CounterEdgeDetection.Rising;
                object value = null;

                // Function types other than Ci and Compi are refused with 10049 before any channel
                // is looked at.
                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Every CiChannel must measure Period, and other resource types are
                        // skipped. With no channels at all the loop passes and the read is
                        // attempted. Example: one Period channel plus one Frequency channel gives
                        // 10049.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // The string names are resolved by the task at run time, not by the
                        // compiler.
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "EdgeDetection",
                                                                        out value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // Codes other than these two, 0 included, fall through to the cast.
                if (errorCode == 10049 ||
                    errorCode == 10052)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    // The path identifies the Period edge property. The second slot is reset so
                    // that it holds no earlier text.
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.StartingEdge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // An unbox that throws InvalidCastException if the stored object is neither
                    // CounterEdgeDetection nor its underlying integer type.
                    edge = (CounterEdgeDetection)value;
                }

                return edge;
            }
            set
            {
                // On success nothing is written to ErrorInfo, so callers check it only for the
                // codes below.
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // A channel also passes when its measurement type equals
                        // GroupInfoList[GroupNumber].measurementType. Example: a Frequency channel
                        // in a Frequency group is accepted here but rejected by the getter. The
                        // group is looked up only for CI channels not already measuring Period.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // The caller's boxed edge value goes to the active channels under
                        // "EdgeDetection".
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "EdgeDetection",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // Write failures are recorded as 10050, read failures as 10052.
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.StartingEdge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The same "MeasurementTime" name is used by Frequency.MeasurementTime. No range or sign
        /// check is applied in this class.
        /// </summary>
        public double MeasurementTime
        {
            get
            {
                int errorCode = 0;
                // 0 is returned on any recorded error, so the caller checks ErrorInfo to tell it
                // from a real zero.
                double time = 0;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // This uses the same strict Period-only rule as the other getters.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "MeasurementTime",
                                                                        out value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                if (errorCode == 10049 ||
                    errorCode == 10052)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.MeasurementTime";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // The unbox requires a boxed double; a boxed int stored in the field would
                    // throw instead of widening.
                    time = (double)value;
                }

                return time;
            }
            set
            {
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Relies on a valid GroupNumber index for each CI channel whose type is
                        // not Period.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // The double is passed on boxed, without scaling.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "MeasurementTime",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }


                // Only the check failure and the write failure codes are recorded; any other code
                // returned by SetActiveChannelsProperty is left out of ErrorInfo.
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.MeasurementTime";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The units are read and written under "PeriodUnits", a name distinct from Frequency's
        /// "FrequencyUnits".
        /// </summary>
        public PeriodUnits Units
        {
            get
            {
                int errorCode = 0;
                // Seconds is the fallback returned after an error, not a value read from the
                // channel.
                PeriodUnits periodUnits = PeriodUnits.Seconds;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // On success, value holds what the task keeps under "PeriodUnits" for the
                        // active channels.
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "PeriodUnits",
                                                                        out value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                if (errorCode == 10049 ||
                    errorCode == 10052)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // An enum cast does no range check, so an undefined integer in the field is
                    // returned as it is.
                    periodUnits = (PeriodUnits)value;
                }

                return periodUnits;
            }
            set
            {
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // No check that value is a defined PeriodUnits member is made before the
                        // write.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "PeriodUnits",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // The same path, "CI.Period.Units", is used for failures on both the read side and
                // the write side.
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The gate inversion flag uses the "InvertGate" name shared with Frequency, and its setter
        /// also reconfigures scan counters.
        /// </summary>
        public bool InvertGate
        {
            get
            {
                int errorCode = 0;
                // After an error this false is returned, which is indistinguishable from a real
                // false without checking ErrorInfo.
                bool invertGate = false;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // Read only when every CiChannel measures Period.
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "InvertGate",
                                                                        out value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                if (errorCode == 10049 ||
                    errorCode == 10052)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Convert.ToBoolean converts rather than unboxes: 1 gives true, 0 gives false,
                    // "True" parses, and null gives false.
                    invertGate = Convert.ToBoolean(value);
                }

                return invertGate;
            }
            set
            {
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Same group-based allowance as the other setters, with the group lookup
                        // done only for CI channels not already measuring Period.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "InvertGate",
                                                                        value);

                        // Called after the write whatever code it returned. It is not reached when
                        // the function-type or channel check fails.
                        m_ioTask.Controller.ConfigureScanCounters(true);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // When ConfigureScanCounters has run, the code recorded here is still only the one
                // SetActiveChannelsProperty returned.
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The gate function uses the name "PeriodGateFunction". Its getter and setter both report
        /// under "CI.Period.GatingFunction".
        /// </summary>
        public PeriodGateFunction GateFunction
        {
            get
            {
                int errorCode = 0;
                // Disabled is returned after any recorded error.
                PeriodGateFunction periodGateFunction = PeriodGateFunction.Disabled;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    // Any CiChannel measuring something other than Period blocks the read with
                    // 10049.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // Reads the gate function stored for the active channels.
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "PeriodGateFunction",
                                                                        out value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                if (errorCode == 10049 ||
                    errorCode == 10052)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.GatingFunction";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // An unbox to PeriodGateFunction. As with the other enum casts, the value is
                    // not checked against the defined members.
                    periodGateFunction = (PeriodGateFunction)value;
                }

                return periodGateFunction;
            }
            set
            {
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // The setter again accepts channels that match their group's measurement
                        // type.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Period &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // Passes the caller's boxed PeriodGateFunction to the active channels.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "PeriodGateFunction",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // Only 10049 from the checks and 10050 from the write are copied into ErrorInfo.
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.GatingFunction";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }
    }
}
