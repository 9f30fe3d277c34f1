/*
 * Exposes the pulse-width settings of a counter-input task (starting edge, units, gate inversion
 * and gate function) as properties that read and write per-channel fields of the shared IOTask.
 * Each property follows the same sequence: reject the call unless the controller runs a Ci or
 * Compi function, scan the controller's channel list for counter-input channels in an incompatible
 * measurement mode, then hand a container name and field name to GetActiveChannelsProperty or
 * SetActiveChannelsProperty. Failures do not throw; they are written into the task's ErrorInfo
 * together with a property label, and getters then return a fixed default. Callers therefore must
 * inspect ErrorInfo after each access to know whether the returned value or the write is real.
 */
using System;

namespace EvbeTix
{
    /// <summary>
    /// Provides functions and properties related to the Pulsewidth measurement type.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PulseWidth
    {
        /// <summary>
        /// The owning task; every property reads the controller, channel list and error state
        /// through it, so this object holds no settings of its own.
        /// </summary>
        private IOTask m_ioTask;

        /// <summary>
        /// Internal, so only code inside this assembly that already holds the IOTask can create
        /// this view of it.
        /// </summary>
        internal PulseWidth( IOTask ioTask )
        {
            m_ioTask = ioTask;
        }


        /// <summary>
        /// 
        /// Gets or sets the pulse width measurement edge detection property for the
        /// specified counter channel(s).  This property allows you to specify the edge of the
        /// input signal (rising or falling) that should be used to begin the measurement
        /// on the specified counter channel(s).
        /// 
        /// </summary>
        public CounterEdgeDetection StartingEdge
        {
            // Reads EdgeDetection from the active channels, but only when every counter-input
            // channel in the list is in PulseWidth mode; any other state records an error and
            // yields Rising.
            get
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                // Returned unchanged when an error is recorded below, so Rising here does not by
                // itself mean the channels are set to rising.
                CounterEdgeDetection edge = CounterEdgeDetection.Rising;
                object val = null;

                // Channels are only inspected for counter-input (Ci) and Compi function types; for
                // any other function type the whole call fails as a measurement-type mismatch.
                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    // The loop has no early exit and nothing resets errorCode, so one
                    // non-PulseWidth counter-input channel anywhere in the list is enough to fail;
                    // an empty list passes straight to the read.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    // The active-channel read is skipped entirely after a mismatch, which leaves
                    // val null.
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        // Fields are addressed by container and member name strings, so these
                        // names must match ExtendedCiInfo exactly; the returned code is checked
                        // below for mixed values across active channels.
                        errorCode = m_ioTask.GetActiveChannelsProperty( "ExtendedCiInfo", "EdgeDetection", out val );
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                // Only these two codes are reported through ErrorInfo; the error is stored on the
                // task rather than thrown, and the property still returns normally.
                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.MIXED_PROPERTY_VALUES_IN_ACTIVE_CHANS))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    // StrErr[0] carries the user-facing property path used in the error message,
                    // and StrErr[1] is cleared so no text from an earlier error remains.
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.Edge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Reached for every code other than the two above, including NOERRORS, and
                    // unboxes the stored value directly to the enum.
                    edge = (CounterEdgeDetection)val;
                }
                return edge;
            }
            // Writes EdgeDetection to the active channels and, on success, marks every channel as
            // needing reconfiguration.
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Looser than the getter: a channel fails only if it is neither PulseWidth
                        // nor equal to its group's measurementType. Example: a Timing channel
                        // whose group entry is also Timing passes here, while the getter would
                        // reject it. GroupNumber must be a valid index into GroupInfoList for each
                        // counter-input channel that is not PulseWidth.
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        // The value is passed boxed with the field name; whether the field is
                        // writable is reported back as PARAMETER_READ_ONLY.
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "EdgeDetection", value);
                    }
                }
                else
                {
                    errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                }

                // Setters report mismatch and read-only errors; any other code returned by
                // SetActiveChannelsProperty is not written to ErrorInfo here.
                if ((errorCode == ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH) ||
                   (errorCode == ErrorInfo.FunctionError.PARAMETER_READ_ONLY))
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.Edge";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                // Clearing Configured on every channel in the list, not only the active ones,
                // forces a later configuration pass to pick up the new edge; the Units and
                // GateFunction setters do not do this.
                if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        channelInfo.ExtendedCiInfo.Configured = false;
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Gets or sets the pulse width measurement Units property for the
        /// specified counter channel(s).  This property allows you to specify the 
        /// desired Units.
        /// 
        /// </summary>
        public PulseWidthUnits Units
        {
            // Same checks and error handling as StartingEdge, reading the PulseWidthUnits field
            // and falling back to Seconds on error.
            get
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                PulseWidthUnits units = PulseWidthUnits.Seconds;
                object val = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.GetActiveChannelsProperty( "ExtendedCiInfo", "PulseWidthUnits", out val );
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Direct unboxing, so the stored field must hold a PulseWidthUnits value for
                    // this cast to succeed.
                    units = (PulseWidthUnits)val;
                }
                return units;
            }
            // Uses the group-tolerant channel check of the other setters; a successful write
            // leaves the Configured flags untouched.
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "PulseWidthUnits", value);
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }



        /// <summary>
        /// 
        /// Gets or sets whether or not to invert the pulse width measurement gate input
        /// </summary>
        public bool InvertGate
        {
            // Same checks as the other getters, reading the InvertGate field and returning false
            // on error.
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
					    if ( (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
						     (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth) )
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
				    // Converted rather than unboxed, so a stored numeric value is also accepted:
				    // zero gives false and any other number gives true.
				    invert = Convert.ToBoolean(val);
                }
                return invert;
            }
            // Writes InvertGate and then reconfigures the scan counters so the inversion takes
            // effect immediately.
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "InvertGate", value);
                        // Runs whenever the channel check passed, whatever code
                        // SetActiveChannelsProperty returned, so the counters are reconfigured
                        // even if the write reported read-only.
                        m_ioTask.Controller.ConfigureScanCounters( true );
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.InvertGate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }


        /// <summary>
        /// 
        /// Gets or sets the Pulse Width measurement Gate Function property for the
        /// specified counter channel(s).  This property allows you to specify the 
        /// desired Gate Function property.
        /// 
        /// </summary>
        public PulseWidthGateFunction GateFunction
        {
            // Same checks as the other getters, reading PulseWidthGateFunction and returning
            // Disabled when an error is recorded.
            get
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;
                PulseWidthGateFunction gateFunction = PulseWidthGateFunction.Disabled;
                object val = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.GetActiveChannelsProperty( "ExtendedCiInfo", "PulseWidthGateFunction", out val );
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.GateFunction";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Direct unboxing; the stored field must hold a PulseWidthGateFunction value.
                    gateFunction = (PulseWidthGateFunction)val;
                }
                return gateFunction;
            }
            // Writes PulseWidthGateFunction after the group-tolerant channel check; like Units, it
            // neither clears Configured nor reconfigures counters.
            set
            {
                int errorCode = ErrorInfo.FunctionError.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ci) ||
                    (m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if ((channelInfo.Type == GalsarenDaq.ResourceType.CiChannel) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.PulseWidth) &&
                             (channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType))
                        {
                            errorCode = ErrorInfo.FunctionError.MEASUREMENT_TYPE_MISMATCH;
                        }
                    }
                    if (errorCode == ErrorInfo.FunctionError.NOERRORS)
                    {
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "PulseWidthGateFunction", value);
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
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.PulseWidth.GateFunction";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

    }
}
