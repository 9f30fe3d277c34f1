/*
 * Exposes the pulse high and low settings of the task's active channels as properties: PulseTime
 * reads and writes them as doubles under the names PulseHighTime and PulseLowTime, and PulseTicks
 * as uint values under PulseHighTicks and PulseLowTicks. Each accessor first checks that the
 * task's Controller is in FunctionType Co with the matching RateGenerationType (Time or Ticks). It
 * then calls the task's GetActiveChannelsProperty or SetActiveChannelsProperty with the
 * ExtendedCoInfo group. Failures are reported by writing the error code and a property label into
 * the task's shared ErrorInfo, and getters return 0 in that case, so callers must inspect
 * ErrorInfo after each access.
 */
using System;
using System.Reflection;

namespace EvbeTix {
    //===================================================================================================
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PulseTime {
        //===================================================================================================
        //===================================================================================================

        private IOTask m_ioTask;
        //===================================================================================================
        //===================================================================================================
        internal PulseTime(IOTask ioTask) {
            // Keeps only the task reference. Every accessor reads Controller and ErrorInfo from it
            // at call time, so a change of function type or rate generation mode on the task takes
            // effect on the next access without rebuilding this object.
            m_ioTask = ioTask;
        }
        //===================================================================================================
        //===================================================================================================

        //===================================================================================================
        //===================================================================================================
        public double HighTime {
            get {
                int errorCode = 0;
                double outputValue = 0;
                object outputData = null;

                // The property is used only for a Co controller generating by Time. In any other
                // mode the wrapper is not called at all and 10049 is set locally, which then goes
                // through the same error branch as a code returned by the wrapper.
                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Time)) {
                    // The wrapper is addressed by group and property name strings, so these must
                    // match the names it looks up exactly; its return code decides the branch
                    // below.
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo" , "PulseHighTime" , out outputData);
                } else {
                    errorCode = 10049;
                }

                // Only 10049 and 10052 are treated as failures here: the code and the label
                // CO.Pulse.Time.HighTime go into ErrorInfo and the getter returns the initial 0.
                // Any other return code takes the read path.
                if ((errorCode == 10049) ||
                    (errorCode == 10052)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Time.HighTime";
                } else {
                    // This is an unboxing cast, so it succeeds only when outputData holds a boxed
                    // double; a boxed float or int would throw InvalidCastException rather than
                    // convert.
                    outputValue = (double)outputData;
                }
                return outputValue;
            }
            set {
                int errorCode = 0;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Time)) {
                    // The new value is passed to the wrapper unchanged; this setter does no range
                    // check of its own before the call.
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo" , "PulseHighTime" , value);
                } else {
                    errorCode = 10049;
                }

                // The setter treats 10049 and 10050 as failures, not 10052 as the getter does, and
                // records the code and label for the caller to read.
                if ((errorCode == 10049) ||
                    (errorCode == 10050)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Time.HighTime";

                    // For 10050 a second detail line is added, but only when the value lies
                    // outside the controller's MinDutyCycleTime to MaxDutyCycleTime range; an
                    // in-range value leaves StrErr[1] as it was.
                    if (errorCode == 10050) {
                        if ((value < m_ioTask.Controller.MinDutyCycleTime) ||
                            (value > m_ioTask.Controller.MaxDutyCycleTime)) {
                            // The detail text embeds <B> tags and newlines for display. Example:
                            // value 12 with bounds 2 and 10 gives the lines 'You Have Requested:
                            // 12', 'Valid Values Begin with: 2' and 'Valid Values End with: 10'
                            // after two leading newlines.
                            m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] =
                                "\n\n<B>You Have Requested: </B>" + value.ToString() +
                                "\n<B>Valid Values Begin with: </B>" + m_ioTask.Controller.MinDutyCycleTime +
                                "\n<B>Valid Values End with: </B>" + m_ioTask.Controller.MaxDutyCycleTime;
                        }
                    }
                }
            }
        }
        //===================================================================================================
        //===================================================================================================

        //===================================================================================================
        //===================================================================================================
        public double LowTime {
            get {
                int errorCode = 0;
                double outputValue = 0;
                object outputData = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Time)) {
                    // LowTime mirrors HighTime exactly except for the wrapper name PulseLowTime
                    // and the label CO.Pulse.Time.LowTime, so changes to the mode checks or error
                    // codes should be made to both.
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo" , "PulseLowTime" , out outputData);
                } else {
                    errorCode = 10049;
                }

                if ((errorCode == 10049) ||
                    (errorCode == 10052)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Time.LowTime";
                } else {
                    // Same unboxing cast as HighTime: outputData must be a boxed double.
                    outputValue = (double)outputData;
                }
                return outputValue;
            }
            set {
                int errorCode = 0;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Time)) {
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo" , "PulseLowTime" , value);
                } else {
                    errorCode = 10049;
                }

                if ((errorCode == 10049) ||
                    (errorCode == 10050)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Time.LowTime";

                    if (errorCode == 10050) {
                        // The low time is checked against the same MinDutyCycleTime and
                        // MaxDutyCycleTime bounds as the high time; there is no separate low-time
                        // range.
                        if ((value < m_ioTask.Controller.MinDutyCycleTime) ||
                            (value > m_ioTask.Controller.MaxDutyCycleTime)) {
                            m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] =
                                "\n\n<B>You Have Requested: </B>" + value.ToString() +
                                "\n<B>Valid Values Begin with: </B>" + m_ioTask.Controller.MinDutyCycleTime +
                                "\n<B>Valid Values End with: </B>" + m_ioTask.Controller.MaxDutyCycleTime;
                        }
                    }
                }
            }
        }
        //===================================================================================================
        //===================================================================================================
    }
    //===================================================================================================

    //===================================================================================================
    //===================================================================================================
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PulseTicks {
        //===================================================================================================
        //===================================================================================================

        private IOTask m_ioTask;
        //===================================================================================================
        //===================================================================================================
        internal PulseTicks(IOTask ioTask) {
            // Same pattern as PulseTime: the task is the only state and is read afresh on each
            // access.
            m_ioTask = ioTask;
        }
        //===================================================================================================
        //===================================================================================================

        //===================================================================================================
        //===================================================================================================
        [CLSCompliant(false)]
        public uint HighTicks {
            get {
                int errorCode = 0;
                uint outputValue = 0;
                object outputData = null;

                // The tick properties require RateGenerationType.Ticks, the counterpart of the
                // Time check in PulseTime, so in a given controller mode at most one of the two
                // classes gets past this check.
                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Ticks)) {
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo" , "PulseHighTicks" , out outputData);
                } else {
                    errorCode = 10049;
                }

                if ((errorCode == 10049) ||
                    (errorCode == 10052)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.PulseTicks.HighTicks";
                    // Unlike PulseTime, the error path returns 0 immediately, so outputData is
                    // never converted after a failure.
                    return 0;
                }

                try {
                    // Convert.ToUInt32 returns 0 for null. A negative or too-large value throws
                    // OverflowException, and a non-convertible object throws InvalidCastException;
                    // both are caught below. Example: a boxed long 4294967296 overflows and the
                    // getter returns 0.
                    outputValue = Convert.ToUInt32(outputData);
                } catch (Exception) {
                    // A conversion failure yields 0 without touching ErrorInfo, so it cannot be
                    // told apart from a real tick count of 0.
                    outputValue = 0;
                }
                return outputValue;
            }
            set {
                int errorCode = 0;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Ticks)) {
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo" , "PulseHighTicks" , value);
                } else {
                    errorCode = 10049;
                }

                if ((errorCode == 10049) ||
                    (errorCode == 10050)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.PulseTicks.HighTicks";

                    if (errorCode == 10050) {
                        // The range check in ticks uses MinDutyCycleTicks and MaxDutyCycleTicks.
                        // Example: with bounds 2 and 100, a requested 1 gets the detail text,
                        // while an in-range 50 that still returned 10050 gets only the code and
                        // label.
                        if ((value < m_ioTask.Controller.MinDutyCycleTicks) ||
                            (value > m_ioTask.Controller.MaxDutyCycleTicks)) {
                            m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] =
                                "\n\n<B>You Have Requested: </B>" + value.ToString() +
                                "\n<B>Valid Values Begin with: </B>" + m_ioTask.Controller.MinDutyCycleTicks +
                                "\n<B>Valid Values End with: </B>" + m_ioTask.Controller.MaxDutyCycleTicks;
                        }
                    }
                }
            }
        }
        //===================================================================================================
        //===================================================================================================

        //===================================================================================================
        //===================================================================================================
        [CLSCompliant(false)]
        public uint LowTicks {
            get {
                int errorCode = 0;
                uint outputValue = 0;
                object outputData = null;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Ticks)) {
                    // LowTicks differs from HighTicks only in the wrapper name PulseLowTicks and
                    // the label CO.PulseTicks.LowTicks.
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo" , "PulseLowTicks" , out outputData);
                } else {
                    errorCode = 10049;
                }

                if ((errorCode == 10049) ||
                    (errorCode == 10052)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.PulseTicks.LowTicks";
                    return 0;
                }

                try {
                    // Same guarded conversion as HighTicks: null gives 0, and an overflow or a bad
                    // type is swallowed to 0.
                    outputValue = Convert.ToUInt32(outputData);
                } catch (Exception) {
                    outputValue = 0;
                }
                return outputValue;
            }
            set {
                int errorCode = 0;

                if ((m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Co) &&
                    (m_ioTask.Controller.RateGenerationType == RateGenerationType.Ticks)) {
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo" , "PulseLowTicks" , value);
                } else {
                    errorCode = 10049;
                }

                if ((errorCode == 10049) ||
                    (errorCode == 10050)) {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.PulseTicks.LowTicks";

                    if (errorCode == 10050) {
                        // Low ticks share the high-tick bounds; a value outside them adds the
                        // detail text to StrErr[1].
                        if ((value < m_ioTask.Controller.MinDutyCycleTicks) ||
                            (value > m_ioTask.Controller.MaxDutyCycleTicks)) {
                            m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] =
                                "\n\n<B>You Have Requested: </B>" + value.ToString() +
                                "\n<B>Valid Values Begin with: </B>" + m_ioTask.Controller.MinDutyCycleTicks +
                                "\n<B>Valid Values End with: </B>" + m_ioTask.Controller.MaxDutyCycleTicks;
                        }
                    }
                }
            }
        }
        //===================================================================================================
        //===================================================================================================
    }
    //===================================================================================================
}
