/*
 * Exposes counter-input encoder settings and counter-output pulse settings as typed properties
 * over one shared IOTask. Each accessor first checks the controller's FunctionType, then reads or
 * writes one named field through IOTask.GetActiveChannelsProperty or SetActiveChannelsProperty.
 * Encoder accessors also check the measurement type of the Ci channels, and frequency accessors
 * also check the RateGenerationType. A failed check or a recognised failing write stores an error
 * code and a dotted property tag in the task's ErrorInfo, and a getter then returns its default.
 * COChan owns one Pulse, and Pulse owns one PulseFrequency, PulseTime and PulseTicks, all built on
 * the same IOTask. After a successful write, several setters call Controller.ProcessScanData or
 * PostProcessChannels so the controller recomputes its state from the new value.
 */
using System;
using System.Text;
using static EvbeTix.GalsarenDaq;

namespace EvbeTix
{
    /// <summary>
    /// Encoder settings for tasks whose controller runs as Ci or Compi. Every property checks that
    /// the channels are set up for encoder measurement before it touches the ExtendedCiInfo block
    /// of the active channels.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class AngularEncoder
    {
        /// <summary>
        /// Shared with the rest of the task. Its Controller supplies the function type, channel
        /// list and group list, and its ErrorInfo receives every failure these properties report.
        /// </summary>
        private IOTask m_ioTask;
        private EncoderDataFormat m_EncoderDataFormat;

        /// <summary>
        /// Stores the task. Nothing is read from it until a property is used, so the channel checks
        /// always see the task as it is at the moment of access.
        /// </summary>
        internal AngularEncoder(IOTask ioTask)
        {
            m_ioTask = ioTask;
        }

        /// <summary>
        /// Quadrature decoding mode of the encoder channels. The getter and setter pass the same
        /// "ExtendedCiInfo"/"DecodingType" pair, and every other encoder property in this class
        /// follows the same gate, read or write, then report pattern.
        /// </summary>
        public QuadratureDecodingType DecodingType
        {
            get
            {
                // Starts at NOERRORS so that, when the function-type gate and the channel scan
                // pass, the only remaining source of failure is the property read.
                int errorCode = (int)ULErrors.NOERRORS;
                // Returned unchanged whenever an error is recorded, so callers get X1 rather than
                // an exception and must inspect ErrorInfo to tell a real X1 from a failure.
                QuadratureDecodingType value = QuadratureDecodingType.X1;
                object propertyValue = null;

                // Compi is accepted along with Ci. Any other function type skips the read entirely
                // and is reported as BADCOUNTERTYPE.
                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // Scans every entry, valid or not, with no early exit. Nothing resets
                    // errorCode inside the loop, so one Ci channel whose MeasurementType is not
                    // Encoder is enough to make the whole read fail. Entries of other resource
                    // types are ignored.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                                errorCode = (int)ULErrors.BADCOUNTERTYPE;
                    }

                    // The property is read only when the scan found no offending channel, so
                    // propertyValue stays null on every error path.
                    if (errorCode == (int)ULErrors.NOERRORS)
                       errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "DecodingType", out propertyValue);
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // Only these two codes are written to ErrorInfo. Any other code falls through to
                // the else branch, which unboxes propertyValue. The unbox needs the stored object
                // to be boxed as exactly QuadratureDecodingType.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    // StrErr[0] carries the dotted name of the failing property for the error
                    // message, and StrErr[1] is cleared so that no detail text from an earlier
                    // failure is shown with it.
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.DecodingType";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (QuadratureDecodingType)propertyValue;

                // On success this is the value read from the active channels. On a recorded error
                // it is the default set above.
                return(value);
            }
            // Unlike the getter, this check skips channels whose Valid flag is false. It rejects a
            // Ci channel only when its MeasurementType differs both from Encoder and from its
            // group's measurementType, and it stops at the first such channel.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // Example: a valid Ci channel measuring Period inside a group whose
                    // measurementType is also Period passes this setter check, yet the getter
                    // above would report BADCOUNTERTYPE for the same channel list.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // GroupNumber is used directly as an index into GroupInfoList, so every
                        // valid Ci channel must carry a group number inside that list's range.
                        if (channelInfo.Valid == true && channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder && 
                                channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                            break;
                        }
                    }
                    // The write goes to every active channel through the task. Its return code
                    // decides whether anything is reported below.
                    if (errorCode == (int) ULErrors.NOERRORS)
                       errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "DecodingType", value);
                }

                // When the function type is neither Ci nor Compi, this setter leaves errorCode at
                // NOERRORS and silently writes nothing. A failing write is reported only as
                // BADPROPERTYVALUE. Any other failure code is not stored.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.DecodingType";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// Z-index mode of the encoder channels. The getter matches DecodingType's pattern. The
        /// setter additionally asks the controller to post-process the channels and converts some
        /// of its failures into a message listing encoder channels.
        /// </summary>
        public ZIndexMode ZIndexMode
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                // Disabled is what callers see when the read fails.
                ZIndexMode value = ZIndexMode.Disabled;
                object propertyValue = null;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // Same all-entries scan as in DecodingType: any Ci entry not set up as
                    // Encoder, valid or not, blocks the read.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                                errorCode = (int)ULErrors.BADCOUNTERTYPE;
                    }

                    // Reads the ZIndexMode member of each active channel's ExtendedCiInfo.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "ZIndexMode", out propertyValue);
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // Only BADCOUNTERTYPE and BADPROPERTY are recorded. Other codes fall to the unbox,
                // which expects a boxed ZIndexMode.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.ZIndexMode";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (ZIndexMode)propertyValue;

                // Returns Disabled on a recorded error, otherwise the value that was read.
                return(value);
            }
            // This setter writes the mode, then lets the controller check the channel layout. It
            // reports layout failures with its own code and text.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Same valid-only, group-aware check as the DecodingType setter, stopping
                        // at the first channel that is neither Encoder nor its group's measurement
                        // type.
                        if (channelInfo.Valid == true && channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder && 
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                            break;
                        }
                    }
                    // The write happens only when no channel failed the check above.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "ZIndexMode", value);
                }

                // Reached with NOERRORS also when the function type was neither Ci nor Compi,
                // because this setter has no else branch. In that case control goes on to
                // PostProcessChannels without a write.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.ZIndexMode";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                {
                    // Runs after every path that did not record BADCOUNTERTYPE or
                    // BADPROPERTYVALUE. It sets Controller.ErrorCode, which is inspected next.
                    m_ioTask.Controller.PostProcessChannels();

                    // Controller failures are handled apart from the property write. When the
                    // controller reports NOERRORS, ErrorInfo is left untouched.
                    if (m_ioTask.Controller.ErrorCode != (int)ULErrors.NOERRORS)
                    {                    
                        // Built up below as one "\n(CiN)" line per valid encoder channel.
                        string deviceChanStr = string.Empty;
                        int deviceType = m_ioTask.Controller.DeviceType;
                        // The device-info service supplies the count first, so the array can be
                        // sized before it is filled. A count of zero yields an empty array and an
                        // empty channel list.
                        int noOfValidEncoderChannels = DaqDevInfoApi.Instance.GetNumberOfValidEncoderChannels(deviceType);
                        int[] validEncoderChannels = new int[noOfValidEncoderChannels];
                    
                        // Fills the array in place with the channel numbers that support encoder
                        // mode on this device type.
                        DaqDevInfoApi.Instance.ValidEncoderChannels(deviceType, validEncoderChannels);
                        // Only four controller codes are translated. For any other code the switch
                        // does nothing, and the write's own errorCode, usually NOERRORS, is what
                        // gets stored below.
                        switch (m_ioTask.Controller.ErrorCode)
                        {
                            // Codes 3102 and 3104 both become 10074, with StrErr[0] listing every
                            // valid encoder channel. Example: valid channels {0, 2} give the text
                            // "\n(Ci0)\n(Ci2)".
                            case 3102:
                            case 3104:
                                errorCode = 10074;
                                // string.Format adds a leading newline to each entry, so the list
                                // begins on its own line after whatever precedes it in the
                                // message.
                                foreach(int validEncoderChannel in validEncoderChannels)
                                    deviceChanStr += string.Format("\n(Ci{0})", validEncoderChannel);
                                m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = deviceChanStr;
                                break;
                            // Codes 3103 and 3105 also become 10074, but the channel text is
                            // always the single entry "\n(Ci0)", whatever the device's encoder
                            // channels are.
                            case 3103:
                            case 3105:
                                errorCode = 10074;
                                m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "\n(Ci0)"; 
                                break;
                        }
                        // Overwrites ErrorInfo.ErrorCode whenever the controller reported a
                        // failure. This setter does not clear StrErr[1] on this path.
                        m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    }
                }
            }
        }        

        /// <summary>
        /// Encoder pulses per revolution, stored in each active channel's ExtendedCiInfo. The
        /// gating and error reporting match DecodingType.
        /// </summary>
        public int PulsesPerRevolution
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                // Zero is returned whenever an error is recorded, so callers must not treat a zero
                // here as a configured value without checking ErrorInfo.
                int value = 0;
                object propertyValue = null;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // Any Ci entry, valid or not, whose MeasurementType is not Encoder fails the
                    // read. The loop has no early exit, but the code is never reset.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                    }

                    // On success, the result is unboxed as int just below, so the stored member
                    // must be boxed as exactly int.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "PulsesPerRevolution", out propertyValue);
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // Other codes from the read are neither stored nor returned. They fall through to
                // the unbox.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.PulsesPerRevolution";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (int)propertyValue;

                return(value);
            }
            // Writes the value only when every valid Ci channel is Encoder or matches its group's
            // measurement type. A rejected value shows up as BADPROPERTYVALUE with this property's
            // tag.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // GroupInfoList is indexed by each valid Ci channel's GroupNumber, so each
                        // such number must be a valid index.
                        if (channelInfo.Valid == true && channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder && 
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                            break;
                        }
                    }

                    // Nothing is written when the channel check fails, and the failure is then
                    // reported with BADCOUNTERTYPE.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "PulsesPerRevolution", value);
                }

                // A function type other than Ci or Compi is not reported by this setter. It simply
                // writes nothing.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.PulsesPerRevolution";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// The starting angle of the encoder. Despite its name, it reads and writes the
        /// "InitialPosition" member of ExtendedCiInfo, and the stored value is unboxed as double.
        /// </summary>
        public double InitialAngle
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                // 0.0 is returned when the read fails.
                double value = 0.0;
                object propertyValue = null;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // Same non-encoder scan as the other getters, covering invalid entries too.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                    }

                    // Note the field name: the angle lives in the InitialPosition member, and the
                    // getter and setter must keep using the same name.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "InitialPosition", out propertyValue);
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // Recorded errors are tagged "CI.AngularEncoder.InitialAngle", matching the public
                // property name rather than the stored member name.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.InitialAngle";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (double)propertyValue;

                return(value);
            }
            // Writes InitialPosition on every active channel, after the valid-only, group-aware
            // encoder check.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // The loop breaks at the first offending channel. Later channels are not
                        // checked once one has failed.
                        if (channelInfo.Valid == true && channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder && 
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                            break;
                        }
                    }
                    // The double is passed as object to SetActiveChannelsProperty, so the
                    // receiving member must accept a boxed double.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "InitialPosition", value);
                }

                // BADPROPERTYVALUE here means the task rejected the angle.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.AngularEncoder.InitialAngle";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// Unit in which encoder positions are expressed, read from and written to the EncoderUnits
        /// member. Errors carry the tag "CI.Encoder.Units".
        /// </summary>
        public EncoderUnits Units
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                // Degrees is the value callers see on any recorded error.
                EncoderUnits value = EncoderUnits.Degrees;
                object propertyValue = null;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // Any Ci entry not configured for Encoder measurement fails the read, whether
                    // or not it is marked valid.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                    }

                    // On success the object is unboxed as EncoderUnits, so the stored member must
                    // hold that exact enum type.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "EncoderUnits", out propertyValue);
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // Only these two codes are stored in ErrorInfo. Anything else leads to the unbox.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Encoder.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (EncoderUnits)propertyValue;

                return(value);
            }
            // Same check-then-write sequence as the other encoder setters. No post-processing
            // follows a successful write.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Channels marked invalid are skipped, and a channel whose type matches
                        // its group's measurementType passes even if it is not Encoder.
                        if (channelInfo.Valid == true && channelInfo.Type == GalsarenDaq.ResourceType.CiChannel &&
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder &&
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                            break;
                        }
                    }

                    // The enum value is boxed and written to each active channel.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "EncoderUnits", value);
                }

                // A function type other than Ci or Compi leaves errorCode at NOERRORS, so nothing
                // is written and nothing is reported.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Encoder.Units";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// Whether encoder counts are reported as signed or unsigned values, held in the DataFormat
        /// member. Errors carry the tag "CI.Encoder.DataFormat".
        /// </summary>
        public EncoderDataFormat DataFormat
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                // Unsigned is returned whenever an error is recorded.
                EncoderDataFormat value = EncoderDataFormat.Unsigned;
                object propertyValue = null;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    // The read fails if any Ci entry in the list is not an encoder channel.
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder)
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                    }

                    // The result is unboxed as EncoderDataFormat just below, which requires an
                    // exact type match.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCiInfo", "DataFormat", out propertyValue);
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // Only BADCOUNTERTYPE and BADPROPERTY are stored. They share the tag with the
                // setter's errors.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Encoder.DataFormat";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (EncoderDataFormat)propertyValue;

                return(value);
            }
            // Writes the format to every active channel once the valid-only channel check passes.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if ((m_ioTask.Controller.FunctionType == FunctionType.Ci ||
                    m_ioTask.Controller.FunctionType == FunctionType.Compi))
                {
                    foreach (GalsarenDaq.ChannelInfo channelInfo in m_ioTask.Controller.ChannelInfoList)
                    {
                        // Each valid Ci channel's GroupNumber indexes GroupInfoList directly.
                        if (channelInfo.Valid == true && channelInfo.Type == GalsarenDaq.ResourceType.CiChannel && 
                            channelInfo.ExtendedCiInfo.MeasurementType != CounterMeasurement.Encoder && 
                            channelInfo.ExtendedCiInfo.MeasurementType != m_ioTask.Controller.GroupInfoList[channelInfo.GroupNumber].measurementType)
                        {
                            errorCode = (int)ULErrors.BADCOUNTERTYPE;
                            break;
                        }
                    }

                    // The write is skipped when the check above failed.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCiInfo", "DataFormat", value);
                }

                // A rejected value is reported as BADPROPERTYVALUE with StrErr[1] cleared.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CI.Encoder.DataFormat";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }
    }

    /// <summary>
    /// Entry point for counter-output settings. It only hands out the Pulse object that it builds
    /// along with itself.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class COChan
    {
        /// <summary>
        /// Kept so it can be passed to the Pulse constructor below.
        /// </summary>
        private IOTask m_ioTask;
        /// <summary>
        /// Created once in the constructor and never replaced, so every read of Pulse returns the
        /// same instance.
        /// </summary>
        private Pulse  m_pulse;

        /// <summary>
        /// Building the Pulse here also builds the whole PulseFrequency, PulseTime and PulseTicks
        /// tree, all bound to this task.
        /// </summary>
        internal COChan(IOTask ioTask)
        {
            m_ioTask = ioTask;
            m_pulse = new Pulse(m_ioTask);
        }

        /// <summary>
        /// Returns the single Pulse created at construction, never null after the constructor
        /// completes.
        /// </summary>
        public Pulse Pulse
        {
            get
            {
                return(m_pulse);
            }
        }
    }

    /// <summary>
    /// Pulse-output settings for tasks whose controller runs as Co. Each property reads or writes
    /// one member of ExtendedCoInfo on the active channels, and most setters then ask the
    /// controller to reprocess scan data.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class Pulse
    {
        /// <summary>
        /// The same task instance is passed to all three sub-objects, so they all report into one
        /// ErrorInfo.
        /// </summary>
        private IOTask   m_ioTask;
        /// <summary>
        /// Frequency and duty-cycle settings, usable only when the controller's RateGenerationType
        /// is Frequency.
        /// </summary>
        private PulseFrequency m_pulseFrequency;
        private PulseTime m_pulseTime;
        private PulseTicks m_pulseTicks;

        /// <summary>
        /// All three sub-objects are built eagerly here and kept for the lifetime of this Pulse.
        /// </summary>
        internal Pulse(IOTask ioTask)
        {
            m_ioTask = ioTask;
            m_pulseFrequency = new PulseFrequency(m_ioTask);
            m_pulseTime = new PulseTime(m_ioTask);
            m_pulseTicks = new PulseTicks(m_ioTask);
        }

        /// <summary>
        /// Always the instance created in the constructor. Its own properties enforce the Co and
        /// Frequency checks.
        /// </summary>
        public PulseFrequency Frequency
        {
            get
            {
                return(m_pulseFrequency);
            }
        }        
        
        /// <summary>
        /// Always the same PulseTime instance, built on this Pulse's task.
        /// </summary>
        public PulseTime Time
        {
            get
            {
                return(m_pulseTime);
            }
        }        
        
        /// <summary>
        /// Always the same PulseTicks instance, built on this Pulse's task.
        /// </summary>
        public PulseTicks Ticks
        {
            get
            {
                return(m_pulseTicks);
            }
        }        

        /// <summary>
        /// Internal clock-source setting for pulse output, stored in ExtendedCoInfo. Unlike the
        /// public pulse setters, its setter does not call ProcessScanData after a write.
        /// </summary>
        internal CounterClockSource CounterClockSource
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                CounterClockSource value = CounterClockSource.OnBoardClock;
                object propertyValue = null;

                // Only the Co function type is checked. There is no channel scan as in the encoder
                // properties.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "CounterClockSource", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    // Failures are tagged "CO.Pulse.CounterClockSource", and StrErr[1] is cleared.
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.CounterClockSource";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (CounterClockSource)propertyValue;

                return(value);
            }
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                // Any function type other than Co is reported as BADCOUNTERTYPE, unlike the
                // encoder setters, which stay silent.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "CounterClockSource", value);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.CounterClockSource";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// Internal external-clock rate, stored as a boxed double in ExtendedCoInfo. The read and
        /// write follow the CounterClockSource pattern, with no scan-data reprocessing.
        /// </summary>
        internal double ExternalClockRate
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                double value = 0.0;
                object propertyValue = null;

                // The read happens only for Co tasks. Otherwise 0.0 is returned and BADCOUNTERTYPE
                // is recorded.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "ExternalClockRate", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.ExternalClockRate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    value = (double)propertyValue;

                return(value);
            }
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "ExternalClockRate", value);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // A rejected rate is reported as BADPROPERTYVALUE with this property's tag.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.ExternalClockRate";
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
            }
        }

        /// <summary>
        /// Delay before the first pulse, in the PulseInitialDelay member. From here on, the failure
        /// paths set only StrErr[0], so StrErr[1] keeps any text left by an earlier failure.
        /// </summary>
        public double InitialDelay
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                double value = 0.0;
                object propertyValue = null;

                // 0.0 is returned whenever the gate or the read fails with a recorded code.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "PulseInitialDelay", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.InitialDelay";
                }
                else
                    value = (double)propertyValue;

                return(value);
            }
            // Writes the delay, reprocesses scan data on success, and turns a rejected value into
            // the more specific BADPULSEINITIALDELAY.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                {
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "PulseInitialDelay", value);
                    // ProcessScanData runs only after a successful write, so a rejected delay
                    // never triggers reprocessing.
                    if (errorCode == (int)ULErrors.NOERRORS)
                        m_ioTask.Controller.ProcessScanData();
                    // Because of this remap, a rejected delay reaches the check below as
                    // BADPULSEINITIALDELAY rather than BADPROPERTYVALUE.
                    if (errorCode == (int)ULErrors.BADPROPERTYVALUE)
                        errorCode = (int)ULErrors.BADPULSEINITIALDELAY;
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // BADPULSEINITIALDELAY is listed here so the remapped code is still stored.
                // Failure codes outside these three are not recorded.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE ||
                    errorCode == (int)ULErrors.BADPULSEINITIALDELAY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.InitialDelay";
                }
            }
        }

        /// <summary>
        /// Output level between pulses, stored in PulseIdleState. IdleLow is the fallback returned
        /// on error.
        /// </summary>
        public IdleState IdleState
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                IdleState value = IdleState.IdleLow;
                object propertyValue = null;

                // Reads PulseIdleState only for Co tasks and records BADCOUNTERTYPE for any other
                // function type.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "PulseIdleState", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.IdleState";
                }
                else
                    value = (IdleState)propertyValue;

                return(value);
            }
            // A successful write is followed by ProcessScanData. A rejected value keeps the
            // generic BADPROPERTYVALUE code.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                {
                    // The enum is boxed and sent to each active channel's ExtendedCoInfo.
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "PulseIdleState", value);
                    if (errorCode == (int)ULErrors.NOERRORS)
                        m_ioTask.Controller.ProcessScanData();
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.IdleState";
                }
            }
        }

        /// <summary>
        /// Number of pulses to generate, stored as a boxed int in PulseCount. It is returned as 0
        /// when the read fails.
        /// </summary>
        public int Count
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                int value = 0;
                object propertyValue = null;

                // The gate is the same Co-only check as the other pulse properties.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "PulseCount", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Count";
                }
                else
                    value = (int)propertyValue;

                return(value);
            }
            // Writes the count and reprocesses scan data on success. A rejected count is reported
            // as BADPROPERTYVALUE with the tag "CO.Pulse.Count".
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                {
                    // The value is boxed as int. Any range check happens inside the task's write,
                    // not here.
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "PulseCount", value);
                    if (errorCode == (int)ULErrors.NOERRORS)
                        m_ioTask.Controller.ProcessScanData();
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Count";
                }
            }
        }

        /// <summary>
        /// Option bits for pulse output, stored as a boxed int in the PulseOptions member. The
        /// setter maps results per device type, as described in its comments.
        /// </summary>
        public int PulseOptions
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                int value = 0;
                object propertyValue = null;

                // On success the value is unboxed as int, so the stored member must be boxed as
                // exactly int.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "PulseOptions", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Options";
                }
                else
                    value = (int)propertyValue;

                return(value);
            }
            // Only the Co check and the device-type mapping decide what is reported. For device
            // types other than 317 and 318, a Co task never records an error from this setter.
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                if (m_ioTask.Controller.FunctionType == FunctionType.Co)
                {
                    // The write and ProcessScanData run before the device-type check, so the new
                    // options are applied, and scan data is reprocessed on success, whatever code
                    // is reported afterwards.
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "PulseOptions", value);
                    if (errorCode == (int)ULErrors.NOERRORS)
                        m_ioTask.Controller.ProcessScanData();

                    // * This test is because the EvbeTix driver no longer requires Pulse output to have Event Samples programmed, 
                    // * but it is a requirement for other products.
                    
                    if (m_ioTask.Controller.DeviceType == 317 ||
                        m_ioTask.Controller.DeviceType == 318)
                    {
                        // For device types 317 and 318 a rejected value becomes BADPULSEOPTIONS,
                        // and every other result is cleared to NOERRORS. For all other devices any
                        // error from the write is discarded.
                        if (errorCode == (int)ULErrors.BADPROPERTYVALUE)
                            errorCode = (int)ULErrors.BADPULSEOPTIONS;
                        else
                            errorCode = (int)ULErrors.NOERRORS;
                    }
                    else
                        errorCode = (int)ULErrors.NOERRORS;
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // BADPROPERTYVALUE can no longer arrive here from a Co task, because the mapping
                // above has replaced it. It is matched only by the shared pattern.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE ||
                    errorCode == (int)ULErrors.BADPULSEOPTIONS)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Options";
                }
            }
        }
    }

    /// <summary>
    /// Frequency-based pulse settings. Every accessor requires both a Co task and a controller
    /// whose RateGenerationType is Frequency.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class PulseFrequency
    {
        /// <summary>
        /// The same task as the owning Pulse, so errors here land in the same ErrorInfo.
        /// </summary>
        private IOTask m_ioTask;

        internal PulseFrequency(IOTask ioTask)
        {
            m_ioTask = ioTask;
        }

        /// <summary>
        /// Pulse frequency, stored as a boxed double in the Frequency member of ExtendedCoInfo.
        /// </summary>
        public double Frequency
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                double value = 0.0;
                object propertyValue = null;

                // Either condition failing, such as a Co task set to another rate-generation type,
                // is reported as BADCOUNTERTYPE and yields 0.0.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co && m_ioTask.Controller.RateGenerationType == RateGenerationType.Frequency)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "Frequency", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    // The getter's failures are tagged "CO.PulseFrequency.Frequency". The setter
                    // below uses "CO.Pulse.Frequency.Frequency".
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.PulseFrequency.Frequency";
                }
                else
                    value = (double)propertyValue;

                return(value);
            }
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                // Writes the frequency, reprocesses scan data on success, and reports a rejected
                // value as BADPULSEFREQRANGE.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co && m_ioTask.Controller.RateGenerationType == RateGenerationType.Frequency)
                {
                    // Any range check happens inside the task's write. This class passes the
                    // double through unchanged.
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "Frequency", value);
                    if (errorCode == (int)ULErrors.NOERRORS)
                        m_ioTask.Controller.ProcessScanData();
                    // After this remap the check below sees BADPULSEFREQRANGE instead of
                    // BADPROPERTYVALUE for a rejected frequency.
                    if (errorCode == (int)ULErrors.BADPROPERTYVALUE)
                        errorCode = (int)ULErrors.BADPULSEFREQRANGE;
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // StrErr[1] is not set for frequency errors, so only the tag in StrErr[0] is
                // updated.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE ||
                    errorCode == (int)ULErrors.BADPULSEFREQRANGE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Frequency.Frequency";
                }
            }
        }

        /// <summary>
        /// Duty cycle of the pulse, stored in the PulseDutyCycle member. Its setter adds the
        /// requested value and the controller's limits to the error text.
        /// </summary>
        public double DutyCycle
        {
            get
            {
                int errorCode = (int)ULErrors.NOERRORS;
                double value = 0.0;
                object propertyValue = null;

                // Uses the same Co-plus-Frequency gate as Frequency. A failure returns 0.0.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co && m_ioTask.Controller.RateGenerationType == RateGenerationType.Frequency)
                    errorCode = m_ioTask.GetActiveChannelsProperty("ExtendedCoInfo", "PulseDutyCycle", out propertyValue);
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || 
                    errorCode == (int)ULErrors.BADPROPERTY)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Frequency.DutyCycle";
                }
                else
                    value = (double)propertyValue;

                return(value);
            }
            set
            {
                int errorCode = (int)ULErrors.NOERRORS;

                // A rejected duty cycle becomes BADPULSEDUTYCYCLE, and scan data is reprocessed
                // only after a successful write.
                if (m_ioTask.Controller.FunctionType == FunctionType.Co && m_ioTask.Controller.RateGenerationType == RateGenerationType.Frequency)
                {
                    errorCode = m_ioTask.SetActiveChannelsProperty("ExtendedCoInfo", "PulseDutyCycle", value);
                    if (errorCode == (int)ULErrors.NOERRORS)
                        m_ioTask.Controller.ProcessScanData();

                    // After this remap, the range text below is built only for values the task
                    // rejected.
                    if (errorCode == (int)ULErrors.BADPROPERTYVALUE)
                        errorCode = (int)ULErrors.BADPULSEDUTYCYCLE;
                }
                else
                    errorCode = (int)ULErrors.BADCOUNTERTYPE;

                // The three codes listed are the only ones stored. Other write failures leave
                // ErrorInfo unchanged.
                if (errorCode == (int)ULErrors.BADCOUNTERTYPE || errorCode == (int)ULErrors.BADPROPERTYVALUE ||
                    errorCode == (int)ULErrors.BADPULSEDUTYCYCLE)
                {
                    m_ioTask.ErrorInfo.ErrorCode = errorCode;
                    m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "CO.Pulse.Frequency.DutyCycle";
                    // Detail text is added only for the duty-cycle code, not for BADCOUNTERTYPE.
                    if (errorCode == (int)ULErrors.BADPULSEDUTYCYCLE)
                    {
                        // The limits come from the controller. When the task rejects a value that
                        // still lies inside them, StrErr[1] is left as it was. Example: value 0.95
                        // with MinDutyCycle 0.1 and MaxDutyCycle 0.9 gives text reporting 0.95 as
                        // requested and 0.1 and 0.9 as the bounds, each label wrapped in <B> tags.
                        if (value < m_ioTask.Controller.MinDutyCycle || value > m_ioTask.Controller.MaxDutyCycle)
                            m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "\n\n<B>You Have Requested: </B>" + value.ToString() +
                                "\n<B>Valid Values Begin with: </B>" + m_ioTask.Controller.MinDutyCycle +
                                "\n<B>Valid Values End with: </B>" + m_ioTask.Controller.MaxDutyCycle;
                    }
                }
            }
        }
    }
}
