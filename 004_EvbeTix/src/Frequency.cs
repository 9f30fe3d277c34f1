/*
 * Exposes the frequency-measurement settings of counter input channels as typed properties over an
 * IOTask, and keeps none of the values itself. Each getter and setter first checks that the task's
 * controller has FunctionType.Ci or FunctionType.Compi and that its channel list suits a frequency
 * measurement. It then reads or writes one named ExtendedCiInfo field through the task's
 * GetActiveChannelsProperty or SetActiveChannelsProperty. Failure is reported by writing the
 * task's ErrorInfo, not by a return status: codes 10049 and 10052 on reads, and 10049 and 10050 on
 * writes, are recorded with a property path, and a getter then returns its fallback value.
 */
using System;

namespace EvbeTix
{
    /// <summary>
    /// The constructor is internal, so instances are only built inside the assembly, each bound to
    /// one IOTask. Every property looks at the task's controller afresh, so results follow whatever
    /// channel list the task holds at the moment of the call.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class Frequency
    {
        /// <summary>
        /// Every member reaches the controller, the channel list, ErrorInfo and the property
        /// accessors through this task. It is set once in the constructor and never replaced in
        /// this class.
        /// </summary>
        private IOTask m_ioTask;

        /// <summary>
        /// There is no null check here, so a null task would only fail with a
        /// NullReferenceException on the first property access.
        /// </summary>
        internal Frequency(IOTask ioTask)
        {
            m_ioTask = ioTask;
        }

        /// <summary>
        /// The edge setting is read and written under ExtendedCiInfo.EdgeDetection.
        /// Period.StartingEdge passes the same "EdgeDetection" name to its task.
        /// </summary>
        public CounterEdgeDetection StartingEdge
        {
            get
            {
                int errorCode = 0;
                // This is returned unchanged whenever an error is recorded, so a result of Rising
                // on its own does not prove the channel's edge is rising.
                CounterEdgeDetection edge = CounterEdgeDetection.Rising;
                object value = null;

                // Only Ci and Compi controllers go on to the channel check; any other function
                // type goes straight to error 10049.
                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    // Every entry is scanned with no early exit, and channels of other resource
                    // types are ignored. An empty list leaves errorCode at 0, so the read still
                    // goes ahead. Example: one CiChannel measuring Frequency plus one measuring
                    // Period gives 10049.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // The field is named by strings, so a misspelling here still compiles and
                        // only shows up at run time in whatever code the task returns.
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "EdgeDetection",
                                                                        out value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // Only these two codes are recorded. Any other code returned by
                // GetActiveChannelsProperty, like 0, takes the cast branch instead.
                if (errorCode == 10049 ||
                    errorCode == 10052)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    // StrErr[0] names the property that was accessed. StrErr[1] is overwritten so
                    // that text from an earlier error does not remain beside the new code.
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.StartingEdge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // This is an unbox, so value must hold a boxed CounterEdgeDetection or a value
                    // of its underlying integer type; anything else throws InvalidCastException.
                    edge = (CounterEdgeDetection)value;
                }

                return edge;
            }
            set
            {
                // Writes the edge to the active channels through the task. On success this setter
                // writes nothing to ErrorInfo.
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // This check is looser than the getter's: a CiChannel also passes when its
                        // measurement type equals its group's measurementType. Example: a Period
                        // channel in a Period group passes here, though the getter rejects it.
                        // Because && short-circuits, GroupInfoList is indexed by GroupNumber only
                        // for CI channels not already measuring Frequency, so only those need a
                        // valid group index.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // value is the boxed CounterEdgeDetection the caller assigned. Any
                        // conversion is left to SetActiveChannelsProperty.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "EdgeDetection",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // Writes record 10050 where reads record 10052. Other codes returned by
                // SetActiveChannelsProperty are not copied into ErrorInfo here.
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.StartingEdge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// A double read and written under the name "MeasurementTime", the same name
        /// Period.MeasurementTime uses. This class does no range check, so zero or negative values
        /// pass straight to the task.
        /// </summary>
        public double MeasurementTime
        {
            get
            {
                int errorCode = 0;
                // Callers get 0 back whenever an error is recorded, so 0 cannot be told apart from
                // a failed read without checking ErrorInfo.
                double time = 0;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // This is the same strict rule as the other getters: every CiChannel must
                        // measure Frequency, with no allowance for the group's measurement type.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency)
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.MeasurementTime";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // (double)value is an unbox, so a boxed int or float in the field throws
                    // InvalidCastException instead of converting. Compare Convert.ToBoolean in
                    // InvertGate, which does convert.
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
                        // The group lookup here relies on GroupNumber being a valid index into
                        // GroupInfoList for any CI channel whose type is not Frequency.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // The double arrives boxed in value. No scaling or rounding happens in
                        // this class.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "MeasurementTime",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // The path written for a failed write matches the one used by the getter,
                // "CI.Frequency.MeasurementTime".
                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.MeasurementTime";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The units are read and written under the name "FrequencyUnits", which is separate from
        /// the "PeriodUnits" name used by Period.Units.
        /// </summary>
        public FrequencyUnits Units
        {
            get
            {
                int errorCode = 0;
                // Hz is only the fallback returned after an error; it is not a value read from the
                // channel.
                FrequencyUnits frequencyUnits = FrequencyUnits.Hz;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // On success, the out value is whatever the task stores for the active
                        // channels under "FrequencyUnits".
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "FrequencyUnits",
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Enum casts are not range-checked, so an integer outside the defined
                    // FrequencyUnits members comes back as it is.
                    frequencyUnits = (FrequencyUnits)value;
                }

                return frequencyUnits;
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
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // Nothing here checks that value is a defined FrequencyUnits member before
                        // it is passed on.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "FrequencyUnits",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// A flag read and written under "InvertGate". Its setter is the only one in this class
        /// that calls into the controller again after the write.
        /// </summary>
        public bool InvertGate
        {
            get
            {
                int errorCode = 0;
                // false doubles as the fallback after an error, so a false result needs an
                // ErrorInfo check to be meaningful.
                bool invertGate = false;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Convert.ToBoolean accepts more than a boxed bool. A nonzero number such as 1
                    // gives true, 0 gives false, the string "True" parses, and null gives false.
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
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency &&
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

                        // ConfigureScanCounters(true) runs whatever code SetActiveChannelsProperty
                        // returned, 10050 included. It is skipped only when the function-type or
                        // channel check has already failed.
                        m_ioTask.Controller.ConfigureScanCounters(true);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                if (errorCode == 10049 ||
                    errorCode == 10050)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Frequency.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The gate function is read and written under the name "FrequencyGateFunction", and the
        /// getter falls back to Disabled on error.
        /// </summary>
        public FrequencyGateFunction GateFunction
        {
            get
            {
                int errorCode = 0;
                // Disabled is what callers see when the function type or channel check fails, or
                // when the read returns 10052.
                FrequencyGateFunction frequencyGateFunction = FrequencyGateFunction.Disabled;
                object value = null;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                        || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // This goes through the same strict Frequency-only channel check as the
                        // other getters before the field is read.
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "FrequencyGateFunction",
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Period.GatingMode";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // An unbox to FrequencyGateFunction, so the stored object must be that enum or
                    // its underlying integer type.
                    frequencyGateFunction = (FrequencyGateFunction)value;
                }

                return frequencyGateFunction;
            }
            set
            {
                int errorCode = 0;

                if (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci
                    || m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Channels whose measurement type matches their group's measurementType
                        // are accepted even when it is not Frequency.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Frequency &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = 10049;
                        }
                    }

                    if (errorCode == 0)
                    {
                        // The boxed gate function goes to every active channel through the task.
                        // Its result decides whether the block below records an error.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo",
                                                                        "FrequencyGateFunction",
                                                                        value);
                    }
                }
                else
                {
                    errorCode = 10049;
                }

                // 10049 comes from the checks above, while 10050 can only come from
                // SetActiveChannelsProperty.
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
