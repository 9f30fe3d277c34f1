/*
 * Exposes the timing-mode settings of a counter-input task: the units and the two edges that bound
 * a period measurement. Units and the first edge are stored directly in per-channel ExtendedCiInfo
 * fields via the IOTask's active-channel accessors. The second edge has no field of its own and is
 * derived from the InvertGate field, where false maps to Rising and true to Falling. Like the
 * pulse-width properties, errors are recorded in the task's ErrorInfo under a property label
 * instead of being thrown, so callers must check it after each access.
 */
using System;

namespace EvbeTix
{
    /// <summary>
    /// Provides functions and properties related to the Timing measurement type.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude=true, ApplyToMembers=true )]
    public class TimingMode
    {
        /// <summary>
        /// The task whose controller, channels and error state back every property here.
        /// </summary>
        private IOTask m_ioTask;

        internal TimingMode( IOTask ioTask )
        {
            m_ioTask = ioTask;
        }


        /// <summary>
        /// 
        /// Gets or sets the units in which counter timing measurements based on input signals
        /// are to be expressed.
        /// 
        /// </summary>
        public TimingModeUnits Units
        {
            // Unlike the other getters in this class, this one accepts a counter-input channel
            // whose type is not Timing as long as it equals its group's measurementType; on error
            // it returns Seconds.
            get
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                TimingModeUnits units = TimingModeUnits.Seconds;
                object val = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Timing) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.GetActiveChannelsProperty( "ExtendedCiInfo", "TimingModeUnits", out val );
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.MIXED_PROPERTY_VALUES_IN_ACTIVE_CHANS))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Timing.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Reached for NOERRORS and for any code other than the two reported ones,
                    // unboxing the stored value to TimingModeUnits.
                    units = (TimingModeUnits)val;
                }
                return units;
            }
            // Writes TimingModeUnits to the active channels; a successful write changes no other
            // channel state.
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // This setter applies the getter's rule: every counter-input channel must
                        // be in timing mode or match its group's measurement type.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Timing) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "TimingModeUnits", value);
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                // Only mismatch and read-only are reported; other codes from
                // SetActiveChannelsProperty are not recorded here.
                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.PARAMETER_READ_ONLY))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Timing.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// 
        /// Gets or sets the edge to pay attention to when starting period measurement.
        /// 
        /// </summary>
        public CounterEdgeDetection FirstEdge
        {
            // FirstEdge is a public pass-through to the private Edge property, so both share the
            // same checks and the same error label.
            get
            {
                return this.Edge;
            }
            set
            {
                this.Edge = value;
            }
        }

        /// <summary>
        /// Backed by the same EdgeDetection field that PulseWidth.StartingEdge uses, distinguished
        /// only by which measurement type the channel check requires and by the CI.Timing.Edge
        /// label.
        /// </summary>
        private CounterEdgeDetection Edge
        {
            get
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                CounterEdgeDetection edge = CounterEdgeDetection.Rising;
                object val = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Strict check: every counter-input channel must be in Timing mode, with
                        // no allowance for the group's measurement type.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Timing))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.GetActiveChannelsProperty( "ExtendedCiInfo", "EdgeDetection", out val );
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.MIXED_PROPERTY_VALUES_IN_ACTIVE_CHANS))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Timing.Edge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Direct unboxing; Rising is returned instead only when an error was recorded.
                    edge = (CounterEdgeDetection)val;
                }
                return edge;
            }
            // Group-tolerant check like the other setters; unlike PulseWidth.StartingEdge, a
            // successful write leaves the Configured flags unchanged.
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Timing) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "EdgeDetection", value);
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.PARAMETER_READ_ONLY))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Timing.Edge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }


        /// <summary>
        /// 
        /// Gets or sets the edge to pay attention to when concluding period measurement.
        /// 
        /// </summary>
        public CounterEdgeDetection SecondEdge
        {
            // Derived from InvertGate: true gives Falling, false gives Rising. If the InvertGate
            // read fails it returns false, so this reports Rising while ErrorInfo holds the error.
            get
            {
                CounterEdgeDetection edge;
                if ( this.InvertGate == true )
                {
                    edge = CounterEdgeDetection.Falling;
                }
                else
                {
                    edge = CounterEdgeDetection.Rising;
                }
                return edge;
            }
            set
            {
                // Rising clears InvertGate and any other value sets it, so every non-Rising edge
                // value is stored as inversion.
                if ( value == CounterEdgeDetection.Rising )
                {
                    this.InvertGate = false;
                }
                else
                {
                    this.InvertGate = true;
                }
            }
        }

        /// <summary>
        /// Shares the InvertGate field with PulseWidth.InvertGate but uses the Timing channel check
        /// and the CI.TimingMode.InvertGate error label.
        /// </summary>
        private bool InvertGate
        {
            get
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                bool invert = false;
                object val = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Timing))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.GetActiveChannelsProperty( "ExtendedCiInfo", "InvertGate", out val );
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.MIXED_PROPERTY_VALUES_IN_ACTIVE_CHANS))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.TimingMode.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Converted rather than unboxed, so zero or false gives false and any nonzero
                    // stored number gives true.
                    invert = Convert.ToBoolean(val);
                }
                return invert;
            }
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Timing) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "InvertGate", value);
                        // Reconfigures the scan counters once the channel check passed, regardless
                        // of the code SetActiveChannelsProperty returned.
                        m_ioTask.Controller.ConfigureScanCounters( true );
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                // Reported under the InvertGate label even when reached through SecondEdge, since
                // that property only forwards to this setter.
                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.PARAMETER_READ_ONLY))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.TimingMode.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }


    }

}
