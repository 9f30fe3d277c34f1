/*
 * Runs a hardware-paced composite scan that mixes analog, temperature, digital and counter inputs
 * on one device, and turns its raw buffer into per-channel values. AddChannel validates each
 * channel and gives it a DataIndex. ProcessChannels then expands the channel list into parallel
 * number, type and gain slot arrays, grouped as analog, temperature, digital and counter, and
 * derives the rate limits. Start configures counters, triggers and ports, sizes the circular
 * buffer and launches the background scan, while UpdateStatus counts the scans that arrive. The
 * readers walk the buffer slot by slot through the shared scanIndex, and Stop or SoftStop end the
 * run and release the task mutex.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static EvbeTix.GalsarenDaq;

// disable "No documentation comment" warnings
#pragma warning disable 1591

namespace EvbeTix
{
	// ---------------------------------------------------
	// Type for daq input task that uses the composite API
	// ---------------------------------------------------

    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
	public class CompiDaqController : MccDaqController
	{
        // device types that use the 32 bit counter scan type
        private const int Usb3101DeviceType = 317;
        private const int Usb3102DeviceType = 318;
        // range of device types that share one data index for the encoder counters
        private const int FirstEncoderScanDeviceType = 177;
        /// <summary>
        /// Both bounds are inclusive. SetDataIndexForEncoderChannels acts on device types 177
        /// through 180 and leaves all others alone.
        /// </summary>
        private const int LastEncoderScanDeviceType = 180;

        // trigger types passed to the driver
        private const int TrigTypeNone = 0;
        /// <summary>
        /// Only SetStartTrigger sends TrigTypeExtTTL and TrigTypeAnalogHW. SetStopTrigger uses
        /// TrigTypeStopNone for "no trigger", where the start side sends TrigTypeNone.
        /// </summary>
        private const int TrigTypeExtTTL = 1;
        private const int TrigTypeAnalogHW = 2;
        private const int TrigTypeAnalogSW = 3;
        private const int TrigTypeDigitalPattern = 4;
        private const int TrigTypeCounter = 5;
        private const int TrigTypeStopNone = 6;

        // trigger senses passed to the driver
        private const int TrigSenseRisingEdge = 0;
        /// <summary>
        /// Both trigger methods map every sense enum onto these shared codes. Analog, counter and
        /// pattern triggers all reuse them, so a counter AboveCount and an analog AboveLevel both
        /// send TrigSenseAboveLevel.
        /// </summary>
        private const int TrigSenseFallingEdge = 1;
        private const int TrigSenseAboveLevel = 2;
        private const int TrigSenseBelowLevel = 3;
        private const int TrigSenseEqualLevel = 4;
        private const int TrigSenseNotEqualLevel = 5;
        /// <summary>
        /// TrigSenseHighLevel and TrigSenseLowLevel come only from the external TTL start trigger.
        /// </summary>
        private const int TrigSenseHighLevel = 6;
        private const int TrigSenseLowLevel = 7;

		/// <summary>
		/// These are the slot arrays handed as a set to DaqInScan: entry k of each array describes
		/// scan slot k. ProcessChannels fills them grouped as analog, temperature, digital,
		/// counter. The readers and the trigger setup look slots up by position, so all three
		/// arrays must keep the same length and stay in step.
		/// </summary>
		protected short[] channelNumberArray;
		protected short[] channelTypeArray;
		protected short[] channelGainArray;
        /// <summary>
        /// Working lists built by ProcessChannels in channel-list order, before regrouping. A
        /// counter or temperature channel can take two entries, and each distinct digital port
        /// number takes one.
        /// </summary>
        protected List<short> channelNumberWorkingList = new List<short>();
        protected List<short> channelTypeWorkingList = new List<short>();
        protected List<short> channelGainWorkingList = new List<short>();
        /// <summary>
        /// Scaled temperatures from GetTCValues, one per ThermistorEx slot per scan read. The block
        /// readers resize the array to tiChannelCount * numberOfScans.
        /// </summary>
        protected float[] scaledTempValues;
        /// <summary>
        /// Scan position in the buffer where the next GetTCValues call starts. Start resets it to
        /// 0, and the readers wrap it to 0 once it reaches totalCount / channelCount scans.
        /// </summary>
        protected int tiFirstPoint;
        /// <summary>
        /// Composite input type cached by the constructor. The value 1 makes
        /// CanDoInternalHardwareMeasurements true when the pacer is not overridden, and it routes
        /// counter high words through ConvertTicksToCounterMeasurement in the double block reader.
        /// </summary>
        protected int isCompositeInputType;
        /// <summary>
        /// Holds one ChannelInfo per working-list slot, in the same order, so
        /// channelInfos[channelIndexes[j]] gives the channel behind sorted slot j. A two-slot
        /// counter or temperature channel appears twice.
        /// </summary>
        protected List<ChannelInfo> channelInfos = new List<ChannelInfo>();
        /// <summary>
        /// The CiChannel entries of channelInfoList, rebuilt by ProcessChannels. It is used for the
        /// shared encoder data indexes, the encoder configuration and the counter count in Start.
        /// </summary>
        protected List<ChannelInfo> counterChannelInfoList = new List<ChannelInfo>();

		// locking object for updating status
		protected object updateStatusLock = new object();

		/// <summary>
		/// The base constructor opens the device for the composite function. Everything below runs
		/// only when that left ErrorCode at 0; a failed open leaves the function-info list, trigger
		/// info and task mutex unset.
		/// </summary>
		public CompiDaqController(int deviceID)
            : base(deviceID, FunctionType.Compi)
		{
            // if we still have a valid device handle
            if (ErrorCode == 0)
            {
                FunctionInfo analogFunctionInfo = new FunctionInfo();
                FunctionInfo tempFunctionInfo = new FunctionInfo();
                FunctionInfo diFunctionInfo = new FunctionInfo();
                FunctionInfo counterFunctionInfo = new FunctionInfo();

                // Analog, temperature, digital and counter capabilities are each queried into
                // their own record, because one composite scan can mix all four.
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, FunctionType.Ai, ref analogFunctionInfo);
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, FunctionType.Ti, ref tempFunctionInfo);
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, FunctionType.Di, ref diFunctionInfo);
                DaqDevInfoApi.Instance.GetFunctionInfo(deviceID, FunctionType.Ci, ref counterFunctionInfo);

                // Adding the records in the order Ai, Ti, Di, Ci puts the counter record at index
                // 3. The readers pass index 3 of CompositeFunctionInfoList to GetVirtualCount.
                compositeFunctionInfoList.Add(analogFunctionInfo);
                compositeFunctionInfoList.Add(tempFunctionInfo);
                compositeFunctionInfoList.Add(diFunctionInfo);
                compositeFunctionInfoList.Add(counterFunctionInfo);

                // Reads the device's trigger capabilities into triggerInfo and fixes this
                // controller to composite triggering, the only mode SetTrigger accepts.
                DaqDevInfoApi.Instance.GetTriggerInfo(deviceID, ref triggerInfo);
                m_triggerMode = TriggerMode.Composite;
                // register mutex for this device
                taskMutex = new TaskMutex("MCC-Daq CompiScan Dev#" + deviceID.ToString(System.Globalization.CultureInfo.InvariantCulture));
                canUsePacer = true;
                // default to 32 bit counter until we are getting counter info
                virtualCounterSize = VirtualCounterSize.ThirtyTwoBits;

                // Cached for CanDoInternalHardwareMeasurements and the double block reader.
                // ProcessChannels, Start and SetTrigger query GetCompositeInputType again on their
                // own.
                isCompositeInputType = DaqDevInfoApi.Instance.GetCompositeInputType(deviceType);
                // Devices reported as supporting hardware counter measurements set the inherited
                // flag; any other device leaves that flag as it was.
                if (DaqDevInfoApi.Instance.SupportsHardwareCounterMeasurements(deviceType))
                {
                    _supportsInternalHardwareMeasurements = true;
                }
            }
		}

		/// <summary>
		/// Turns channelInfoList into the driver slot arrays and the scan-rate limits. It must run
		/// after the channels are added and before Start. Start, the trigger setup and every reader
		/// index into channelNumberArray, channelTypeArray, channelGainArray, channelIndexes and
		/// channelInfos. Returns with nothing changed when CheckChannelList fails.
		/// </summary>
		public override void ProcessChannels()
		{
            if (!CheckChannelList())
            {
                return;
            }

            // Override generic setting that got set into Daq Measurement Controller base class
            // This is to override generic
            channelQueueRequired = true;
            scaleQueueRequired = true;

            // A lone analog channel takes a short path: one single-ended slot at its own channel
            // number, using the channel's gain.
            if (channelInfoList.Count == 1 && channelInfoList[0].Type == GalsarenDaq.ResourceType.AiChannel)
            {
                // The lone analog path also builds channelIndexes and channelInfos with one entry
                // each. This way the readers' channelInfos[channelIndexes[0]] lookup works exactly
                // as in the general path.
                channelNumberArray = new short[1];
                channelTypeArray = new short[1];
                channelGainArray = new short[1];
                channelIndexes = new int[1];
                channelInfos.Clear();
                channelNumberArray[0] = (short)channelInfoList[0].Channel;
                channelTypeArray[0] = (short)AnalogInputMode.Single;
                channelGainArray[0] = (short)channelInfoList[0].Scale;
                channelIndexes[0] = 0;
                aiChannelCount = 1;
                channelInfos.Add(channelInfoList[0]);

            }
            else
            {
                // All counts are rebuilt from scratch. aiChannelCount and tiChannelCount drive the
                // rate limits below, and tiChannelCount also sizes scaledTempValues.
                aiChannelCount = 0;
                diChannelCount = 0;
                ciChannelCount = 0;
                tiChannelCount = 0;

                // Placeholder written into every non-digital slot on the first pass and
                // overwritten on the second. During the first pass those slots still hold it, so
                // the Contains check below only matches digital port numbers added earlier.
                const short invalid = 9999;
                // Positions of the placeholder slots, in order. The second pass walks them with
                // index, taking two positions for each counter with a high word and for each
                // temperature channel.
                List<int> channelsToProcess = new List<int>();
                // Lookup table for the RTD slot number of a temperature channel, read with channel
                // % 4; see the worked mapping in the temperature branch.
                short[] someArray = { 0, 1, 1, 2 };

                channelNumberWorkingList.Clear();
                channelTypeWorkingList.Clear();
                channelGainWorkingList.Clear();
                channelInfos.Clear();

                // The first pass reserves slots. Each analog channel gets one slot. A counter gets
                // two (low and high word), except on the Usb3101DeviceType and Usb3102DeviceType
                // devices, where it gets one. A temperature channel gets two.
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    channelInfo = channelInfoList[i];
                    if (channelInfo.Type != GalsarenDaq.ResourceType.DiChannel && channelInfo.Type != GalsarenDaq.ResourceType.DiPort)
                    {
                        channelNumberWorkingList.Add(invalid);
                        channelTypeWorkingList.Add(invalid);
                        channelGainWorkingList.Add(invalid);
                        channelsToProcess.Add(channelNumberWorkingList.Count - 1);
                        // channelInfos gets one entry per reserved slot, which keeps it parallel
                        // to the working lists.
                        channelInfos.Add(channelInfo);

                        if (deviceType != Usb3101DeviceType && deviceType != Usb3102DeviceType && channelInfoList[i].Type == GalsarenDaq.ResourceType.CiChannel)
                        {
                            channelNumberWorkingList.Add(invalid);
                            channelTypeWorkingList.Add(invalid);
                            channelGainWorkingList.Add(invalid);
                            channelsToProcess.Add(channelNumberWorkingList.Count - 1);
                            channelInfos.Add(channelInfo);
                        }

                        if (channelInfoList[i].Type == GalsarenDaq.ResourceType.TiChannel)
                        {
                            channelNumberWorkingList.Add(invalid);
                            channelTypeWorkingList.Add(invalid);
                            channelGainWorkingList.Add(invalid);
                            channelsToProcess.Add(channelNumberWorkingList.Count - 1);
                            channelInfos.Add(channelInfo);

                        }
                    }
                    else
                    {
                        // diChannelCount counts every digital entry, but only the first entry for
                        // a given port number reserves a slot. Bit channels on one port share that
                        // slot and are told apart by mask when read; for example, two bits on
                        // channel 1 with masks 0x01 and 0x02 produce one slot.
                        diChannelCount++;
                        if (!channelNumberWorkingList.Contains((short)channelInfo.Channel))
                        {
                            channelNumberWorkingList.Add((short)channelInfo.Channel);
                            // All digital slots take their width from digitalWidth: FourBits gives
                            // Nibble, EightBits gives Byte, and anything else gives Word. Gain is
                            // 0.
                            if (digitalWidth == PortWidth.FourBits)
                                channelTypeWorkingList.Add((short)ScanDigitalInputMode.Nibble);
                            else if (digitalWidth == PortWidth.EightBits)
                                channelTypeWorkingList.Add((short)ScanDigitalInputMode.Byte);
                            else
                                channelTypeWorkingList.Add((short)ScanDigitalInputMode.Word);
                            channelGainWorkingList.Add((short)0);
                            channelInfos.Add(channelInfo);
                        }
                    }
                }
                // index walks channelsToProcess in step with the first pass. The second pass must
                // therefore visit channels in the same order and consume the same number of slots
                // per type.
                int index = 0;

                int channelIndex;
                int compositeInputType = DaqDevInfoApi.Instance.GetCompositeInputType(DeviceType);
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    if (channelInfoList[i].Type != GalsarenDaq.ResourceType.DiChannel && channelInfoList[i].Type != GalsarenDaq.ResourceType.DiPort)
                    {
                        channelIndex = channelsToProcess[index];
                        if (channelInfoList[i].Type == GalsarenDaq.ResourceType.AiChannel)
                        {
                            channelNumberWorkingList[channelIndex] = (short)channelInfoList[i].Channel;
                            // An unset mode falls back to plain single-ended; the later ordering
                            // and read loops take all three analog types.
                            if (channelInfoList[i].ExtendedAioInfo.AiChannelMode == default(AiChannelMode))
                                channelTypeWorkingList[channelIndex] = (short)AnalogInputMode.Single;
                            else if (channelInfoList[i].ExtendedAioInfo.AiChannelMode == AiChannelMode.SingleEnded)
                                channelTypeWorkingList[channelIndex] = (short)AnalogInputMode.SingleRTDEx;
                            else if (channelInfoList[i].ExtendedAioInfo.AiChannelMode == AiChannelMode.Differential)
                                channelTypeWorkingList[channelIndex] = (short)AnalogInputMode.Differential;
                            // The gain is the range code that AddChannel stored in Scale from
                            // GetRangeInfoFromLimits.
                            channelGainWorkingList[channelIndex] = (short)channelInfoList[i].Scale;
                            aiChannelCount++;
                        }
                        else if (channelInfoList[i].Type == GalsarenDaq.ResourceType.CiChannel)
                        {
                            channelNumberWorkingList[channelIndex] = (short)channelInfoList[i].Channel;
                            channelGainWorkingList[channelIndex] = (short)0;
                            // Counter slot types depend on the composite input type. Type 0 gives
                            // Counter plus CounterHiWord. Other types give one Quad slot on
                            // Usb3101DeviceType and Usb3102DeviceType, and Priority plus
                            // PriorityCounterHiWord on other devices.
                            if (compositeInputType == 0)
                                channelTypeWorkingList[channelIndex] = (short)ScanCounterInputMode.Counter;
                            else if (deviceType == Usb3101DeviceType || deviceType == Usb3102DeviceType)
                                channelTypeWorkingList[channelIndex] = (short)ScanCounterInputMode.Quad;
                            else
                                channelTypeWorkingList[channelIndex] = (short)ScanCounterInputMode.Priority;
                            // The high-word slot reuses the counter's channel number with gain 0.
                            // The readers rebuild the value as low + 0x10000 * high.
                            if (deviceType != Usb3101DeviceType && deviceType != Usb3102DeviceType)
                            {
                                index++;
                                channelIndex = channelsToProcess[index];
                                channelGainWorkingList[channelIndex] = (short)0;
                                channelNumberWorkingList[channelIndex] = (short)channelInfoList[i].Channel;
                                if (compositeInputType == 0)
                                    channelTypeWorkingList[channelIndex] = (short)ScanCounterInputMode.CounterHiWord;
                                else
                                    channelTypeWorkingList[channelIndex] = (short)ScanCounterInputMode.PriorityCounterHiWord;
                            }
                            ciChannelCount++;
                        }
                        else // temperature channel
                        {
                            // A temperature channel gets an RTD slot at a computed number and a
                            // ThermistorEx slot at its own number. Traced through the formula:
                            // channels 0, 1, 2, 3 give 0, 1, 1, 2. Channels 4 to 7 repeat that
                            // pattern plus 3, giving 3, 4, 4, 5. Channel 8 or above gives channel
                            // / 4 + 4, so 8 gives 6 and 12 gives 7.
                            short channel = (short)channelInfoList[i].Channel;
                            int channelNo;
                            if (channel < 4)
                                channelNo = ((channel / 4) + 1) * someArray[channel % 4] + channel / 4 * 3;
                            else if (channel < 8)
                            {
                                channelNo = ((channel - 4) / 4 + 1) * someArray[(channel - 4) % 4] + (channel - 4) / 4 * 3;
                                channelNo += 3;
                            }
                            else
                                channelNo = channel / 4 + 4;
                            channelNumberWorkingList[channelIndex] = (short)channelNo;
                            channelTypeWorkingList[channelIndex] = (short)AnalogInputMode.RTD;
                            channelGainWorkingList[channelIndex] = (short)0;
                            // Moves to this channel's second reserved slot; the increment at the
                            // end of the branch then steps past it.
                            index++;
                            channelIndex = channelsToProcess[index];
                            channelNumberWorkingList[channelIndex] = channel;
                            channelTypeWorkingList[channelIndex] = (short)AnalogInputMode.ThermistorEx;
                            channelGainWorkingList[channelIndex] = (short)0;
                            tiChannelCount++;
                        }
                        // One increment per non-digital channel, plus the extra one taken inside
                        // each two-slot branch.
                        index++;
                    }
                }
                // The final arrays are sized to all working slots. The four passes below copy
                // slots group by group, and channelIndexes records each slot's working-list
                // position so the readers can find its ChannelInfo.
                channelIndexes = new int[channelNumberWorkingList.Count];
                channelNumberArray = new short[channelNumberWorkingList.Count];
                channelTypeArray = new short[channelNumberWorkingList.Count];
                channelGainArray = new short[channelNumberWorkingList.Count];
                // One angle reference per slot. The double block reader indexes it by counter
                // number for encoder angles.
                m_encoderAngleReference = new EncoderAngleReference[channelNumberWorkingList.Count];
                int counter = 0;
                // Add in the analog channels first
                for (int i = 0; i < channelNumberWorkingList.Count; i++)
                {
                    if (channelTypeWorkingList[i] == (short)AnalogInputMode.Single || channelTypeWorkingList[i] == (short)AnalogInputMode.SingleRTDEx ||
                        channelTypeWorkingList[i] == (short)AnalogInputMode.Differential)
                    {
                        channelIndexes[counter] = i;
                        channelNumberArray[counter] = channelNumberWorkingList[i];
                        channelTypeArray[counter] = channelTypeWorkingList[i];
                        channelGainArray[counter] = channelGainWorkingList[i];
                        counter++;
                    }
                }
                // Next add in the temperature channels since TC varies with last analog channel performed
                for (int i = 0; i < channelNumberWorkingList.Count; i++)
                {
                    if (channelTypeWorkingList[i] == (short)AnalogInputMode.RTD ||
                        channelTypeWorkingList[i] == (short)AnalogInputMode.ThermistorEx)
                    {
                        channelIndexes[counter] = i;
                        channelNumberArray[counter] = channelNumberWorkingList[i];
                        channelTypeArray[counter] = channelTypeWorkingList[i];
                        channelGainArray[counter] = channelGainWorkingList[i];
                        counter++;
                    }
                }
                // Next add in the digital channels
                for (int i = 0; i < channelNumberWorkingList.Count; i++)
                {
                    if (channelTypeWorkingList[i] == (short)ScanDigitalInputMode.Nibble ||
                        channelTypeWorkingList[i] == (short)ScanDigitalInputMode.Byte ||
                        channelTypeWorkingList[i] == (short)ScanDigitalInputMode.Word)
                    {
                        channelIndexes[counter] = i;
                        channelNumberArray[counter] = channelNumberWorkingList[i];
                        channelTypeArray[counter] = channelTypeWorkingList[i];
                        channelGainArray[counter] = channelGainWorkingList[i];
                        counter++;
                    }
                }
                // Next add in the counter channels since a counter reading varies with the last analog or digital channel read
                for (int i = 0; i < channelNumberWorkingList.Count; i++)
                {
                    // Each group keeps working-list order, so a counter's low-word slot always
                    // lands directly before its high-word slot. The readers rely on this when they
                    // combine the two words.
                    if (channelTypeWorkingList[i] == (short)ScanCounterInputMode.Counter16 ||
                        channelTypeWorkingList[i] == (short)ScanCounterInputMode.Counter ||
                        channelTypeWorkingList[i] == (short)ScanCounterInputMode.CounterHiWord ||
                        channelTypeWorkingList[i] == (short)ScanCounterInputMode.Priority ||
                        channelTypeWorkingList[i] == (short)ScanCounterInputMode.PriorityCounterHiWord ||
                        channelTypeWorkingList[i] == (short)ScanCounterInputMode.Quad)
                    {
                        channelNumberArray[counter] = channelNumberWorkingList[i];
                        channelTypeArray[counter] = channelTypeWorkingList[i];
                        channelGainArray[counter] = channelGainWorkingList[i];
                        channelIndexes[counter] = i;
                        counter++;
                    }
                }
            }

			// channelCount is the slot count, not the channel count. For example, two analog
			// channels, one counter with a high word and one temperature channel give 2 + 2 + 2 =
			// 6.
			channelCount = channelNumberArray.Length;

			if (tiChannelCount > 0) // one or more temp. channels
			{
				scaledTempValues = new float[tiChannelCount];
                // Each temperature channel costs two conversions, so throughput is split over 2 *
                // ti + ai slots. For example, maxThroughput 100000 with two temperature channels
                // and one analog channel gives 100000 / 5 = 20000, then capped by maxHWPacedRate.
                maxScanRate = Math.Min(functionInfo.maxHWPacedRate, functionInfo.maxThroughput / (2 * tiChannelCount + aiChannelCount));
                // When float rounding makes the rate times the slot count exceed the cap, the rate
                // is floored to a whole number.
                if ((double)(2 * tiChannelCount + aiChannelCount) * maxScanRate > Math.Min(functionInfo.maxHWPacedRate, functionInfo.maxThroughput))
                    maxScanRate = (float)Math.Floor(maxScanRate);
                minScanRate = functionInfo.minHWPacedRate;

                // The maximum rate is divided by the value this GetConfig query writes into
                // rateDivisor.
                int rateDivisor = -1;
                CbwApi.Instance.GetConfig(2, deviceID, 0, 166, ref rateDivisor);
                maxScanRate /= rateDivisor;

                int rateSetting = -1;
                CbwApi.Instance.GetConfig(2, deviceID, 0, 270, ref rateSetting);
                // Reported settings 2, 3 and 4 divide the maximum by 5, 10 and 1000; any other
                // value leaves it unchanged.
                if (rateSetting == 2)
                    maxScanRate /= 5f;
                else if (rateSetting == 3)
                    maxScanRate /= 10f;
                else if (rateSetting == 4)
                    maxScanRate /= 1000f;

                // run a short scan without triggers or external clock to get the rate the device actually supports
                float testRate = maxScanRate;
                // The start and stop trigger types and the external clock are saved and cleared,
                // so the probe scan starts at once on the internal clock. They are restored after
                // Stop.
                CompositeStartTriggerType savedStartType = m_compositeTrigger.Start.Type;
                CompositeStopTriggerType savedStopType = m_compositeTrigger.Stop.Type;
                m_compositeTrigger.Start.Type = CompositeStartTriggerType.None;
                m_compositeTrigger.Stop.Type = CompositeStopTriggerType.None;
                bool savedExternalClock = externalClock;
                externalClock = false;
                // numberOfScans 0 makes Start run continuously. Start writes the rate the driver
                // accepted back into testRate, which becomes maxScanRate.
                Start(ref testRate, 0);
                Stop();
                maxScanRate = testRate;
                externalClock = savedExternalClock;
                m_compositeTrigger.Start.Type = savedStartType;
                m_compositeTrigger.Stop.Type = savedStopType;
			}
			else if (aiChannelCount > 0)
			{
                // Without temperature channels each analog slot costs one conversion. For example,
                // maxThroughput 100000 over 4 analog channels gives 25000, capped by
                // maxHWPacedRate.
                maxScanRate = Math.Min(functionInfo.maxHWPacedRate, functionInfo.maxThroughput / aiChannelCount);
                minScanRate = functionInfo.minHWPacedRate;

                int rateSetting = -1;
                CbwApi.Instance.GetConfig(2, deviceID, 0, 270, ref rateSetting);
                if (rateSetting == 2)
                    maxScanRate /= 5f;
                else if (rateSetting == 3)
                    maxScanRate /= 10f;
                else if (rateSetting == 4)
                    maxScanRate /= 1000f;
            }
            else
            {
                // only digital & counter channels, use the digital input rates
                using (DiDaqController diController = new DiDaqController(deviceID))
                {
                    // The temporary DiDaqController is disposed by the using block as soon as its
                    // rates are read.
                    maxScanRate = diController.FunctionInfo.maxHWPacedRate;
                    minScanRate = diController.FunctionInfo.minHWPacedRate;
                }
            }

            // Rebuilt on every call so it matches the current channel list before
            // SetDataIndexForEncoderChannels and Start use it.
            counterChannelInfoList.Clear();
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                if (channelInfoList[i].Type == GalsarenDaq.ResourceType.CiChannel)
                    counterChannelInfoList.Add(channelInfoList[i]);
            }


            // The encoder DataIndex values are adjusted before base.ProcessChannels runs.
            SetDataIndexForEncoderChannels();
            // Make sure to call base's ProcessChannels() after any updates to various arrays like channelCount, channelList, etc.
            // Also sets group count, number of bits in each group, etc.
            base.ProcessChannels();

            // Creates the underlying named mutex, not initially owned, under the same per-device
            // name the constructor gave the TaskMutex.
            taskMutex.Mutex = new System.Threading.Mutex(
                false,
                "MCC-Daq CompiScan Dev#" + deviceID.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

        /// <summary>
        /// Checks the counter configuration only in encoder mode with at least one counter channel;
        /// otherwise it does nothing.
        /// </summary>
        public override void PostProcessChannels()
        {
            if (counterMeasurement == CounterMeasurement.Encoder && counterChannelInfoList.Count > 0)
                CheckScanCounterConfiguration(counterChannelInfoList);
        }

        /// <summary>
        /// Within the device-type range and in encoder mode, counters are folded onto shared data
        /// indexes. Two or three counters all write index 0, and four counters write 0, 0, 1, 1. A
        /// single counter, or five or more, keeps the DataIndex that AddChannel gave it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected void SetDataIndexForEncoderChannels()
		{
            if (deviceType >= FirstEncoderScanDeviceType && deviceType <= LastEncoderScanDeviceType)
            {
                if (counterMeasurement == CounterMeasurement.Encoder && counterChannelInfoList.Count > 0)
                {
                    if (counterChannelInfoList.Count == 2)
                    {
                        counterChannelInfoList[0].DataIndex = 0;
                        counterChannelInfoList[1].DataIndex = 0;
                    }
                    if (counterChannelInfoList.Count == 3)
                    {
                        counterChannelInfoList[0].DataIndex = 0;
                        counterChannelInfoList[1].DataIndex = 0;
                        counterChannelInfoList[2].DataIndex = 0;
                    }
                    if (counterChannelInfoList.Count == 4)
                    {
                        counterChannelInfoList[0].DataIndex = 0;
                        counterChannelInfoList[1].DataIndex = 0;
                        counterChannelInfoList[2].DataIndex = 1;
                        counterChannelInfoList[3].DataIndex = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the background scan. Each guard (OkToStart, CheckChannelList, the mutex) returns
        /// early. After the mutex is taken, any failure sets Status to Error, stops the background
        /// call and releases the mutex. ProcessChannels must have run first, because the slot
        /// arrays, counterChannelInfoList and channelCount come from it.
        /// </summary>
        public override void Start(ref float scanRate, int numberOfScans)
		{
            if (!OkToStart())
                return;

            GalsarenDaq.Status status = GalsarenDaq.Status.Idle;

            // check the group list
			if (!CheckChannelList())
				return;

            base.Start(ref scanRate, numberOfScans); // sets up for pass into the background task (current readposition, triggerdone, etc.)

            // get the mutex (if we can't get it this function will return)
            if (!AcquireTaskMutex(taskMutex))
				return;

            this.scanRate = scanRate;

            // if we're using the pacer
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                // Rates below 1 Hz are passed in thousandths, so 0.5 Hz becomes daqScanRate 500.
                // The HiResRate option is added for that case further down.
                usingPacer = true;
                if (this.scanRate < 1.0)
                    daqScanRate = (int)Math.Round(1000 * this.scanRate);
                else
                    daqScanRate = (int)Math.Round(this.scanRate);

                // ciChannelCount is replaced by GetCounterChannelsCount's result for the current
                // counter list. The three-array and four-array single-scan readers cap their
                // ciData writes at this value.
                ciChannelCount = GetCounterChannelsCount(counterChannelInfoList);

                if (numberOfScans > 0) // finite acq
                {
                    options = GalsarenDaq.Options.Background;
                    // A finite scan buffers exactly numberOfScans * channelCount samples; for
                    // example, 100 scans of 5 slots gives 500.
                    totalCount = numberOfScans * channelCount;
                }
                else
                {
                    options = GalsarenDaq.Options.Background | GalsarenDaq.Options.Continuous;

                    // Continuous buffers are four times a packet-aligned size. At or below
                    // minBufferSize the size is about 4 * minBufferSize. Above it, daqScanRate
                    // 1000 with packetSize 32 and 4 slots gives ceil(1000 / 128) = 8, so 4 * 8 *
                    // 128 = 4096.
                    if (daqScanRate <= functionInfo.minBufferSize)
                        totalCount = 4 * (int)(functionInfo.minBufferSize / ((float)functionInfo.packetSize * channelCount) * ((float)functionInfo.packetSize * channelCount));
                    else
                    {
                        int nTimes = (int)Math.Ceiling((double)(daqScanRate / ((float)functionInfo.packetSize * channelCount)));
                        totalCount = 4 * (nTimes * (functionInfo.packetSize * channelCount));
                    }
                    // Doubles until the buffer holds at least two seconds of data. At 1000 scans/s
                    // with 4 slots it needs 8000, so 4096 becomes 8192.
                    while (totalCount < 2 * scanRate * channelCount)
                        totalCount *= 2;
                }


                // Trims to a whole number of scans so the readers' wrap at totalCount falls on a
                // scan boundary; 8192 with 6 slots becomes 8190.
                totalCount -= (totalCount % channelCount);

                // Stops any earlier background operation of this function before the buffer is
                // allocated. The element width then follows maxCount: Allocate64 for the 24-bit
                // setting, Allocate32 for the 18-bit setting, and Allocate otherwise.
                ErrorCode = ulSynchronizer.StopBackground(deviceID, functionType);

                // allocate memory for the scan
                if (functionInfo.maxCount == ProductSettings.MaxCount24bitBoards)
                    memory.Allocate64(totalCount);
                else if (functionInfo.maxCount == ProductSettings.MaxCount18bitBoards)
                    memory.Allocate32(totalCount);
                else
                    memory.Allocate(totalCount);

                m_maxVirtualCount = (long)Math.Pow(2, (int)virtualCounterSize) - 1; // used later on for counter input

                // Counter state arrays are sized by the number of CiChannel entries. Each
                // counter's running virtual count then starts from its
                // ExtendedCiInfo.InitialCount.
                int channelNumber = 0;
                foreach (ChannelInfo ci in channelInfoList)
                {
                    if (ci.Type == GalsarenDaq.ResourceType.CiChannel)
                        channelNumber++;
                };
                if (channelNumber > 0)
                {
                    m_virtualCount = new long[channelNumber];
                    m_currentULCount = new int[channelNumber];
                    m_previousULCount = new int[channelNumber];
                }

                // set the initial counts for the counter channels
                if (m_virtualCount != null)
                {
                    int i = 0;
                    foreach (ChannelInfo ci in channelInfoList)
                    {
                        if (ci.Type == GalsarenDaq.ResourceType.CiChannel)
                            m_virtualCount[i++] = ci.ExtendedCiInfo.InitialCount;
                    }
                }

                // configure any CI channels
                for (int i = 0; i < channelInfoList.Count && ErrorCode == 0; i++)
                {
                    // The loop condition stops configuration at the first error. An encoder
                    // channel sets up quadrature decoding for the whole counter list and loads its
                    // initial position. Any other counter channel gets its own scan configuration.
                    if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.Encoder)
                    {
                        ConfigureScanCountersForQuadratureDecoding(counterChannelInfoList);
                        ErrorCode = LoadEncoderInitialPosition(channelInfoList[i]);
                    }
                    else if (channelInfoList[i].Type == GalsarenDaq.ResourceType.CiChannel)
                    {
                        int debounceMode = 0;
                        if (DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                        {
                            // if countedges is selected with the scan, the max limit is set to maxuint32 and range limit is on
                            // because counter range limiting doesn't work with only a counter enabled...
                            if (channelInfoList[i].ExtendedCiInfo.MeasurementType == CounterMeasurement.CountEdges &&
                                !channelInfoList[i].ExtendedCiInfo.Recycle && !channelInfoList[i].ExtendedCiInfo.RangeLimitOn)
                            {
                                channelInfoList[i].ExtendedCiInfo.RangeLimitOn = true;
                                channelInfoList[i].ExtendedCiInfo.MaxLimitReg = Convert.ToUInt64(Math.Pow(2, 32) - 1); //0xffffffff
                            }

                            // Both branches derive CConfigScan's mode argument from the counter
                            // settings through GetScanCounterConfigMode; only the range-limit
                            // adjustment above differs.
                            debounceMode = GetScanCounterConfigMode(channelInfoList[i].ExtendedCiInfo);
                        }
                        else
                        {
                            debounceMode = GetScanCounterConfigMode(channelInfoList[i].ExtendedCiInfo);
                        }
                        ErrorCode = ulSynchronizer.CConfigScan(deviceID, (short)channelInfoList[i].Channel, debounceMode,
                            (int)channelInfoList[i].ExtendedCiInfo.DebounceTime, (int)channelInfoList[i].ExtendedCiInfo.DebounceMode,
                            (int)channelInfoList[i].ExtendedCiInfo.EdgeDetection, (int)channelInfoList[i].ExtendedCiInfo.MeasurementTickSize,
                            channelInfoList[i].ExtendedCiInfo.MapChannel);
                        // On composite input type 1, CLoad32 writes MinLimitReg, MaxLimitReg,
                        // OutputVal0Reg, OutputVal1Reg and InitialCount. Each is addressed by a
                        // base of 900, 1000, 1100, 1200 or 0 plus the counter's channel number.
                        if (ErrorCode == 0 && DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 1)
                        {
                            CbwApi.Instance.CLoad32(deviceID, 900 + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MinLimitReg);
                            CbwApi.Instance.CLoad32(deviceID, 1000 + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.MaxLimitReg);
                            CbwApi.Instance.CLoad32(deviceID, 1100 + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal0Reg);
                            CbwApi.Instance.CLoad32(deviceID, 1200 + channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.OutputVal1Reg);
                            CbwApi.Instance.CLoad32(deviceID, channelInfoList[i].Channel, (uint)channelInfoList[i].ExtendedCiInfo.InitialCount);

                            // if counts are preloaded, bit to indicate not to clear them so clear event doesn't overwrite them when started
                            if (channelInfoList[i].ExtendedCiInfo.InitialCount != 0) // don't really need this check, but harmless
                                options |= GalsarenDaq.Options.NoClear;
                        }

                        // An error here marks Error, stops the background call and releases the
                        // mutex. The loop condition then ends configuration, and the later steps
                        // are skipped through their ErrorCode checks.
                        if (ErrorCode != 0)
                        {
                            this.Status = GalsarenDaq.Status.Error;
                            ulSynchronizer.StopBackground(deviceID, functionType);
                            ReleaseTaskMutex(taskMutex);
                        }
                    }
                }

                // The trigger is set only after the counters were configured without error.
                if (ErrorCode == 0)
					ErrorCode = SetTrigger();

                // The ExtTrigger option depends on the start trigger type alone, while ExtClock
                // also needs ErrorCode to be 0.
                if (m_compositeTrigger.Start.Type != CompositeStartTriggerType.None)
                    options |= GalsarenDaq.Options.ExtTrigger;
                if (ErrorCode == 0 && this.externalClock)
					options |= GalsarenDaq.Options.ExtClock;

				// don't forget to configure DI ports
                if (ErrorCode == 0)
                {
                    // The port number of every Nibble, Byte or Word slot is configured as input
                    // before DaqInScan starts.
                    for (int i = 0; i < channelTypeArray.Length; i++)
                    {
                        if (channelTypeArray[i] == (short)ScanDigitalInputMode.Nibble ||
                            channelTypeArray[i] == (short)ScanDigitalInputMode.Byte)
                        {
                            ErrorCode = ulSynchronizer.DConfigPort(deviceID, channelNumberArray[i], GalsarenDaq.Direction.SignalIn);
                        }
                        if (channelTypeArray[i] == (short)ScanDigitalInputMode.Word)
                        {
                            // a word spans two ports
                            ErrorCode = ulSynchronizer.DConfigPort(deviceID, channelNumberArray[i], GalsarenDaq.Direction.SignalIn);
                            ErrorCode = ulSynchronizer.DConfigPort(deviceID, channelNumberArray[i] + 1, GalsarenDaq.Direction.SignalIn);
                        }
                    }
                }

                if (ErrorCode == 0)
                {
                    // HiResRate goes with the thousandths value that daqScanRate holds for
                    // requests below 1 Hz.
                    if (functionInfo.supportsHiResRate && scanRate < 1)
                        options |= GalsarenDaq.Options.HiResRate;

                    // set temperature channel return values to read out at the beginning
                    tiFirstPoint = 0;
                    int pretrigCount = 0;
                    // Passes the sorted slot arrays and the buffer handle. daqScanRate,
                    // pretrigCount and totalCount are passed by reference, so the driver can
                    // update the rate and count it actually uses.
                    ErrorCode = ulSynchronizer.DaqInScan(deviceID, channelNumberArray, channelTypeArray, 
                        channelGainArray, channelNumberArray.Length, ref daqScanRate, ref pretrigCount,
                        ref totalCount, memory.Handle, options);
                }

				if (ErrorCode != 0)
				{
					this.Status = GalsarenDaq.Status.Error;
                    ulSynchronizer.StopBackground(deviceID, functionType);
					ReleaseTaskMutex(taskMutex);
				}
                else
                {
                    #region added for 4.0.4 to set sampleScanTime at proper place
                    // Time stamps are kept in seconds relative to lvDateTimeSeconds. The readers
                    // add one scan interval to m_sampleScanTime per scan.
                    scanStartTime = Utility.GetCurrentTime();
                    m_sampleScanTime = (decimal)System.DateTime.Now.Ticks
                                        / TimeSpan.TicksPerSecond;
                    m_sampleScanTime = m_sampleScanTime - lvDateTimeSeconds;
                    #endregion

                    // Converts the driver's rate back for the caller: 500 from a 0.5 Hz hi-res
                    // request returns 0.5; otherwise the integer rate is returned through the ref
                    // parameter.
                    if (scanRate < 1.0f)
                        scanRate = daqScanRate / 1000f; // actual rate back from hi-res call
                    else
                        scanRate = daqScanRate;

                    // Seconds per scan; for example, 1000 scans/s gives 0.001.
                    if (daqScanRate > 0)
                        m_intervalTicks = 1.0 / (double)daqScanRate;
                    else
                        m_intervalTicks = 1.0 / (double)scanRate;
                    m_lastScanTime = m_sampleScanTime;

                    // Takes an initial status and buffer index. previousIndex is set from it
                    // below, so UpdateStatus counts only the scans that arrive after this point.
                    ErrorCode = ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                    this.Status = status; 

                    // flag that the task is running
                    TaskRunning = true;

                    // start the thread to update status between scans
                    if (AutoStatus)
                        StartAutoStatus();

                    previousIndex = currentIndex;
                }
            }
            else
            {
                // don't start...
                this.Status = GalsarenDaq.Status.Idle;
            }

            // set the state of the acquisition to initialized
            initialized = true;
		}

		/// <summary>
		/// Only a running task is stopped. Its counters are set back to scan mode 0 with their
		/// existing debounce, edge and tick settings, the background operation is stopped, and
		/// status is polled until it leaves Running. The task mutex is released on every call,
		/// running or not.
		/// </summary>
		public override void Stop()
		{
			if (TaskRunning)
			{
                TaskRunning = false;

                base.Stop();

                this.Status = GalsarenDaq.Status.Running; // assume we're running

                foreach (ChannelInfo ci in channelInfoList)
                {
                    if (ci.Type == GalsarenDaq.ResourceType.CiChannel)
                    {
                        CbwApi.Instance.CConfigScan(deviceID, ci.Channel, 0, (int)ci.ExtendedCiInfo.DebounceTime, (int)ci.ExtendedCiInfo.DebounceMode,
                            (int)ci.ExtendedCiInfo.EdgeDetection, (int)ci.ExtendedCiInfo.MeasurementTickSize, ci.ExtendedCiInfo.MapChannel);
                    }
                }

                if (functionInfo.pacerSupport && !pacerOverride)
                {
                    GalsarenDaq.Status status = GalsarenDaq.Status.Idle;
                    int curCount = 0, curIndex = 0;

                    int localErrorCode = 0;
                    // synchronizeULCalls chooses between the ulSynchronizer wrapper and direct
                    // CbwApi calls, both for this stop and for the status polls below.
                    if (synchronizeULCalls)
                        localErrorCode = ulSynchronizer.StopBackground(deviceID, functionType);
                    else
                        localErrorCode = CbwApi.Instance.StopIOBackground(deviceID, (int)functionType);

                    // Busy-waits until the device reports something other than Running. A
                    // dead-device error code from the stop call forces Idle, so the loop ends
                    // without querying that device.
                    do
                    {
                        // need now bacause of the reset above
                        if (IsDeadDeviceErrorCode(localErrorCode))
                            status = GalsarenDaq.Status.Idle;
                        else if (synchronizeULCalls)
                            ulSynchronizer.GetStatus(deviceID, ref status, ref curCount, ref curIndex, functionType);
                        else
                            CbwApi.Instance.GetIOStatus(deviceID, ref status, ref curCount, ref curIndex,  (int)functionType); 


                        this.Status = status; 

                    } while (Status == GalsarenDaq.Status.Running);

                    // A failed stop call overrides whatever status the polling loop ended with.
                    if (localErrorCode != 0)
                        this.Status = GalsarenDaq.Status.Error;
                }
                else
                    this.Status = GalsarenDaq.Status.Idle;
            }

            ReleaseTaskMutex(taskMutex);
		}

		/// <summary>
		/// Marks the task stopped and Idle and releases the mutex without any driver call; the
		/// background operation itself is not stopped here.
		/// </summary>
		public override void SoftStop()
		{
			if (TaskRunning)
			{
				TaskRunning = false;
				Status = GalsarenDaq.Status.Idle;
				ReleaseTaskMutex(taskMutex);
			}
		}

		/// <summary>
		/// For finite scans, only the task mutex is released here.
		/// </summary>
		protected override void ReleaseResourcesForFiniteScan()
		{
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// Refreshes Status, currentCount, currentIndex and ScanCount from the driver under
        /// updateStatusLock, so concurrent calls do not interleave their ScanCount and
        /// previousIndex updates. It ends with base.UpdateStatus for the time stamp.
        /// </summary>
        public override void UpdateStatus()
		{
			GalsarenDaq.Status status;

            lock (updateStatusLock)
            {
                if (!CheckChannelList())
                    return;

                // if we're using the pacer
                if (functionInfo.pacerSupport && !pacerOverride)
                {
                    status = GalsarenDaq.Status.Idle;

                    // With an earlier error, only DaqAborted still queries the driver. ErrorCode
                    // stays nonzero in that case, so Status still ends as Error below.
                    if (ErrorCode == 0)
                    {
                        ErrorCode = ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                        this.Status = status;
                    }
                    else if (ErrorCode == (int)ErrorInfo.ErrorCode.DaqAborted)  
                    {
                        // user stopped background operation...
                        ulSynchronizer.GetStatus(deviceID, ref status, ref currentCount, ref currentIndex, functionType);
                        this.Status = status;
                    }

                    // Finite scan: once the status value is 0 and there is no error, currentCount
                    // is capped at totalCount. For example, totalCount 500, currentCount 505 and 5
                    // slots give 100 scans. Otherwise the result is currentCount / channelCount.
                    if ((options & GalsarenDaq.Options.Continuous) == 0)
                    {
                        if ((short)Status == 0 && ErrorCode == 0)
                            ScanCount = (Math.Min(totalCount, currentCount)) / channelCount;
                        else
                            ScanCount = currentCount / channelCount;
                    }
                    else
                    {
                        // Continuous scan: ScanCount grows by the scans between previousIndex and
                        // currentIndex. After a wrap, for example with totalCount 4096, 4 slots,
                        // previousIndex 4000 and currentIndex 96, it grows by (96 - 4000 + 4096) /
                        // 4 = 48 scans.
                        if (currentIndex != previousIndex)
                        {
                            if (!this.scanPostSync && currentIndex != -1) // -1 is error from driver
                            {
                                // previousIndex -1 means there was no earlier index, so every
                                // sample up to currentIndex counts; index 39 with 4 slots adds 39
                                // / 4 + 1 = 10.
                                if (previousIndex == -1)
                                    ScanCount += (currentIndex) / channelCount + 1;
                                else if (currentIndex < previousIndex) // rollover...
                                    ScanCount += (currentIndex - previousIndex + totalCount) / channelCount;
                                else
                                    ScanCount += (currentIndex - previousIndex) / channelCount;
                            }
                            else
                            {
                                // scanCount is being set in the synchronize call to the current index so skip adding to it
                                scanPostSync = false;
                            }

                            // save for next time
                            previousIndex = currentIndex;
                        }
                    }

                    if (ErrorCode != 0)
                        this.Status = GalsarenDaq.Status.Error;
                }
                else
                    this.Status = GalsarenDaq.Status.Idle;

                base.UpdateStatus(); // for time stamp
            } // lock
        }

		/// <summary>
		/// Reads one scan from the circular buffer into scanData by DataIndex, and reads nothing
		/// when the pacer is not in use. scanIndex advances once per slot and wraps at totalCount,
		/// so each call consumes exactly channelCount samples. Counter state in m_currentULCount
		/// and m_previousULCount carries over between calls.
		/// </summary>
		public unsafe override void GetNextScanData(float[] scanData, ref bool bufferOverrun)
		{
            bufferOverrun = false;

            // if we're using the pacer
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                int tempIndex = 0;
                int cIndex = 0;
                int currentULCount = 0;

                // The buffer is read as 16-bit words. Usb3101DeviceType and Usb3102DeviceType
                // counter slots read it as 32-bit ints at the same scanIndex.
                ushort* lpData16 = (ushort*)memory.Handle; // ptr to data

                // Temperatures for this scan are fetched up front for every ThermistorEx slot,
                // starting at scan tiFirstPoint. tempIndex then hands them out in slot order.
                if (tiChannelCount > 0)
                {
                    // Use the composite call to get cjc values, one value if each necessary
                    ulSynchronizer.GetTCValues(deviceID, channelNumberArray, channelTypeArray, 
                        channelCount, memory.Handle, tiFirstPoint, 1, 0, scaledTempValues);

                    tempIndex = 0; //reset the temp section of the temperature array
                    tiFirstPoint += numberOfScans;

                    if (tiFirstPoint >= (totalCount / channelCount))
                    {
                        tiFirstPoint = 0;
                    }
                }

                // iterate through group targets to fill in buffer from memory
                for (int j = 0; j < (int)channelCount; j++)
                {
                    // for AI channels
                    if (channelTypeArray[j] == (int)AnalogInputMode.Single || channelTypeArray[j] == (int)AnalogInputMode.SingleRTDEx ||
                        channelTypeArray[j] == (int)AnalogInputMode.Differential)
                    {
                        channelInfo = channelInfos[channelIndexes[j]];
                        if (channelInfo.DataIndex >= 0)
                        {
                            if (dataFormat == DataFormat.Scaled)
                            {
                                // Linear scaling over the channel's range. With limits -10 to 10,
                                // maxCount 65535 and raw value 49151, 20 * 49151 / 65535 - 10
                                // gives about 5.0.
                                scanData[channelInfo.DataIndex] = (channelInfo.UpperLimit - channelInfo.LowerLimit) * lpData16[scanIndex] / functionInfo.maxCount
                                                                    + channelInfo.LowerLimit;
                            }
                            else
                            {
                                scanData[channelInfo.DataIndex] = lpData16[scanIndex];
                            }
                        }
                    }
                    // for DI channels
                    else if ((channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble) || (channelTypeArray[j] == (int)ScanDigitalInputMode.Byte) ||
                        (channelTypeArray[j] == (int)ScanDigitalInputMode.Word))
                    {
                        channelInfo = channelInfos[channelIndexes[j]];

                        // A port with Scale 1 returns the raw word. Otherwise it returns the
                        // inverted word masked to the port; for example, raw 0x00F0 with Mask 0xFF
                        // gives 0x0F.
                        if (channelInfo.Type == GalsarenDaq.ResourceType.DiPort)
                        {
                            if (channelInfo.DataIndex >= 0)
                            {
                                if (channelInfo.Scale == 1) // active high
                                    scanData[channelInfo.DataIndex] = lpData16[scanIndex];
                                else // active low
                                    scanData[channelInfo.DataIndex] = (~lpData16[scanIndex]) & channelInfo.Mask;
                            }
                        }
                        else
                        {
                            // When the slot's entry is a bit rather than a port, every bit entry
                            // on this port number is found by channel number. Each gets 1 or 0
                            // from its own mask, inverted when Scale is not 1.
                            for (int ci = 0; ci < channelInfoList.Count; ci++)
                            {
                                if (channelInfoList[ci].Type == GalsarenDaq.ResourceType.DiChannel && (int)channelInfoList[ci].Channel == channelNumberArray[j])
                                {
                                    channelInfo = channelInfoList[ci];
                                    if (channelInfo.DataIndex >= 0)
                                    {
                                        // active high
                                        if (channelInfo.Scale == 1)
                                            scanData[channelInfo.DataIndex] = (lpData16[scanIndex] & channelInfo.Mask) > 0 ? 1 : 0;
                                        else // active low
                                            scanData[channelInfo.DataIndex] = (lpData16[scanIndex] & channelInfo.Mask) > 0 ? 0 : 1;
                                    }
                                }
                            }
                        }
                    }
                    // for low word of counter channels
                    else if (channelTypeArray[j] == (int)ScanCounterInputMode.Quad || channelTypeArray[j] == (int)ScanCounterInputMode.Counter ||
                        channelTypeArray[j] == (int)ScanCounterInputMode.Priority)
                    {
                        // On Usb3101DeviceType and Usb3102DeviceType the counter is complete in
                        // one 32-bit slot. GetVirtualCount receives the counter record and the
                        // current and previous raw counts, and cIndex counts counters in slot
                        // order. Other devices only hold the low word for the high-word slot that
                        // follows.
                        if (deviceType == Usb3101DeviceType || deviceType == Usb3102DeviceType)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            if (channelInfo.DataIndex >= 0)
                            {
                                m_currentULCount[cIndex] = ((int*)lpData16)[scanIndex];
                                scanData[channelInfo.DataIndex] = (float)GetVirtualCount(cIndex, CompositeFunctionInfoList[3],
                                    m_currentULCount[cIndex], m_previousULCount[cIndex]);
                                m_previousULCount[cIndex] = m_currentULCount[cIndex];
                            }
                            cIndex++;
                        }
                        else
                            currentULCount = lpData16[scanIndex];
                    }
                    // for high word of counter channels
                    else if (channelTypeArray[j] == (int)ScanCounterInputMode.CounterHiWord || channelTypeArray[j] == (int)ScanCounterInputMode.PriorityCounterHiWord)
                    {
                        channelInfo = channelInfos[channelIndexes[j]];
                        // Combines the high word with the preceding low word; low 0x1234 and high
                        // 2 give 0x21234 = 135732.
                        currentULCount += 0x10000 * lpData16[scanIndex];
                        // In encoder mode only counter 0 writes a value, as ticks or as an angle,
                        // and cIndex is not advanced. Otherwise the combined count goes through
                        // GetVirtualCount.
                        if (counterMeasurement == CounterMeasurement.Encoder)
                        {
                            if (channelInfo.Channel == 0) // counter 0 contains X and Y for TC/Quad mode
                            {
                                if (channelInfo.DataIndex >= 0)
                                {
                                    if (channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                                        scanData[channelInfo.DataIndex] = currentULCount;
                                    else
                                        scanData[channelInfo.DataIndex] = (float)GetEncoderAngle(channelInfo, currentULCount);
                                }
                            }
                        }
                        else
                        {
                            if (channelInfo.DataIndex >= 0)
                            {
                                m_currentULCount[cIndex] = currentULCount;
                                scanData[channelInfo.DataIndex] = (float)GetVirtualCount(cIndex, CompositeFunctionInfoList[3],
                                    m_currentULCount[cIndex], m_previousULCount[cIndex]);
                                m_previousULCount[cIndex] = m_currentULCount[cIndex];
                            }
                            cIndex++;
                        }

                    }
                    // for thermcouple channels
                    else if (channelTypeArray[j] == (int)AnalogInputMode.ThermistorEx)
                    {
                        // Temperatures arrive in Celsius. Scale 1 converts to Fahrenheit, and any
                        // other nonzero Scale adds 273, so 25 gives 77 or 298.
                        channelInfo = channelInfos[channelIndexes[j]];
                        if (channelInfo.DataIndex >= 0)
                        {
                            if (channelInfo.Scale == 0) // Celsius
                            {
                                scanData[channelInfo.DataIndex] = scaledTempValues[tempIndex];
                            }
                            else if (channelInfo.Scale == 1) // Fahrenheit
                            {
                                scanData[channelInfo.DataIndex] = scaledTempValues[tempIndex] * (float)1.8 + 32;
                            }
                            else // Kelvin
                            {
                                scanData[channelInfo.DataIndex] = scaledTempValues[tempIndex] + 273;
                            }
                        }
                        // tempIndex advances even when DataIndex is negative, which keeps later
                        // ThermistorEx slots on their own values.
                        tempIndex++;
                    }

                    // if on last element, reset back to zero, otherwise increment
                    if ((scanIndex = scanIndex + 1) >= (totalCount))
                        scanIndex = 0;
                }

                // One scan has been read, so the time stamp advances by one scan interval.
                CurrentReadPosition += 1;

                // need higher precision for time stamps 
                m_sampleScanTime += (decimal)m_intervalTicks;

                #region Adding Overrun checking
                // Overrun is checked only when there is no pretrigger count.
                if (preTriggerCount == 0)
                {
                    bufferOverrun = CheckOverrun();
                }
                #endregion
            }
		}

        /// <summary>
        /// Reads through the float version into a temporary array and widens each value to double,
        /// so the values carry float precision.
        /// </summary>
        public unsafe override void GetNextScanData(double[] scanData, ref bool bufferOverrun)
        {
            float[] tmpScanData = new float[scanData.Length];

            GetNextScanData(tmpScanData, ref bufferOverrun); // done as floats

            // convert floats to doubles
            fixed (double* destPtr = scanData)
            fixed (float* srcPtr = tmpScanData)
            {
                double* dest = destPtr;
                float* src = srcPtr;
                for (int i = 0; i < scanData.Length; i++)
                    *dest++ = *src++;
            }
        }

        /// <summary>
        /// Splits one scan by channel type. The combined array is sized to the sum of the given
        /// arrays, and element i is taken for channelInfoList entry i, the position AddChannel also
        /// used as that entry's DataIndex. Temperature channels go to tiData. A null array skips
        /// its type, and ciData stops at ciChannelCount entries.
        /// </summary>
        public override void GetNextScanData(double[] aiData, double[] diData, double[] ciData, double[] tiData, ref bool bufferOverrun)
        {
            int aiCount = 0;
            int diCount = 0;
            int ciCount = 0;
            int tiCount = 0;

            int dataArraySize = 0;
            if (aiData != null)
                dataArraySize += aiData.Length;

            if (diData != null)
                dataArraySize += diData.Length;

            if (ciData != null)
                dataArraySize += ciData.Length;

            if (tiData != null)
                dataArraySize += tiData.Length;

            double[] dataArray = new double[dataArraySize];

            GetNextScanData(dataArray, ref bufferOverrun);
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                GalsarenDaq.ResourceType channelInfoType = channelInfoList[i].Type;

                if ((aiData != null) && (channelInfoType == GalsarenDaq.ResourceType.AiChannel))
                {
                    aiData[aiCount] = dataArray[i];
                    aiCount++;
                }
                if (diData != null)
                {
                    if (channelInfoType == GalsarenDaq.ResourceType.DiChannel || channelInfoType == GalsarenDaq.ResourceType.DiPort)
                    {
                        diData[diCount] = dataArray[i];
                        diCount++;
                    }
                }
                if ((ciData != null) && (channelInfoType == GalsarenDaq.ResourceType.CiChannel) && (ciCount < ciChannelCount))
                {
                    ciData[ciCount] = dataArray[i];
                    ciCount++;
                }
                if ((tiData != null) && (channelInfoType == GalsarenDaq.ResourceType.TiChannel))
                {
                    tiData[tiCount] = dataArray[i];
                    tiCount++;
                }
            }
        }

        /// <summary>
        /// Same split without a temperature array: temperature channels are placed in aiData
        /// alongside the analog channels, in list order.
        /// </summary>
        public override void GetNextScanData(double[] aiData, double[] diData, double[] ciData, ref bool bufferOverrun)
        {
            int aiCount = 0;
            int diCount = 0;
            int ciCount = 0;

            int dataArraySize = 0;
            if (aiData != null)
                dataArraySize += aiData.Length;

            if (diData != null)
                dataArraySize += diData.Length;

            if (ciData != null)
                dataArraySize += ciData.Length;

            double[] dataArray = new double[dataArraySize];

            GetNextScanData(dataArray, ref bufferOverrun);
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                GalsarenDaq.ResourceType channelInfoType = channelInfoList[i].Type;

                if (aiData != null)
                {
                    if (channelInfoType == GalsarenDaq.ResourceType.AiChannel || channelInfoType == GalsarenDaq.ResourceType.TiChannel)
                    {
                        aiData[aiCount] = dataArray[i];
                        aiCount++;
                    }
                }
                if (diData != null)
                {
                    if (channelInfoType == GalsarenDaq.ResourceType.DiChannel || channelInfoType == GalsarenDaq.ResourceType.DiPort)
                    {
                        diData[diCount] = dataArray[i];
                        diCount++;
                    }
                }
                if ((ciData != null) && (channelInfoType == GalsarenDaq.ResourceType.CiChannel) && (ciCount < ciChannelCount))
                {
                    ciData[ciCount] = dataArray[i];
                    ciCount++;
                }
            }
        }

        /// <summary>
        /// Block form of the split. It reads numberOfScans scans into a channels-by-scans array
        /// through the double block reader, then copies each channel's row into the next row of its
        /// type's array, in list order.
        /// </summary>
        public override void GetNextScanBlock(double[,] aiData, double[,] diData, double[,] ciData, double[,] tiData,
			int numberOfScans, ref bool bufferOverrun)
		{
			int aiCount = 0;
			int diCount = 0;
			int ciCount = 0;
			int tiCount = 0;

			double[,] dataArray = new double[channelInfoList.Count, numberOfScans];
            GetNextScanBlock(dataArray, numberOfScans, ref bufferOverrun);

			for (int i = 0; i < channelInfoList.Count; i++)
			{
                GalsarenDaq.ResourceType channelInfoType = channelInfoList[i].Type;
				if ((aiData != null) && (channelInfoType == GalsarenDaq.ResourceType.AiChannel))
				{
					for (int j = 0; j < numberOfScans; j++)
					{
						aiData[aiCount, j] = dataArray[i, j];
					}
					aiCount++;
				}
                if (diData != null)
				{
                    if (channelInfoType == GalsarenDaq.ResourceType.DiChannel || channelInfoType == GalsarenDaq.ResourceType.DiPort)
					{
						for (int j = 0; j < numberOfScans; j++)
						{
							diData[diCount, j] = dataArray[i, j];
						}
						diCount++;
					}
				}
				if ((ciData != null) && (channelInfoType == GalsarenDaq.ResourceType.CiChannel))
				{
					for (int j = 0; j < numberOfScans; j++)
					{
						ciData[ciCount, j] = dataArray[i, j];
					}
					ciCount++;
				}
				if ((tiData != null) && (channelInfoType == GalsarenDaq.ResourceType.TiChannel))
				{
					for (int j = 0; j < numberOfScans; j++)
					{
						tiData[tiCount, j] = dataArray[i, j];
					}
					tiCount++;
				}
			}
		}

		/// <summary>
		/// Three-array block split; temperature rows join aiData in list order.
		/// </summary>
		public override void GetNextScanBlock(double[,] aiData, double[,] diData, double[,] ciData, int numberOfScans, ref bool bufferOverrun)
		{
			int aiCount = 0;
			int diCount = 0;
			int ciCount = 0;

			double[,] dataArray = new double[channelInfoList.Count, numberOfScans];
            
            GetNextScanBlock(dataArray, numberOfScans, ref bufferOverrun);

			for (int i = 0; i < channelInfoList.Count; i++)
			{
                GalsarenDaq.ResourceType channelInfoType = channelInfoList[i].Type;
                if (aiData != null)
				{
                    if (channelInfoType == GalsarenDaq.ResourceType.AiChannel || channelInfoType == GalsarenDaq.ResourceType.TiChannel)
					{
						for (int j = 0; j < numberOfScans; j++)
						{
							aiData[aiCount, j] = dataArray[i, j];
						}
						aiCount++;
					}
				}
                if (diData != null)
				{
                    if (channelInfoType == GalsarenDaq.ResourceType.DiChannel || channelInfoType == GalsarenDaq.ResourceType.DiPort)
					{
						for (int j = 0; j < numberOfScans; j++)
						{
							diData[diCount, j] = dataArray[i, j];
						}
						diCount++;
					}
				}
				if ((ciData != null) && (channelInfoType == GalsarenDaq.ResourceType.CiChannel))
				{
					for (int j = 0; j < numberOfScans; j++)
					{
						ciData[ciCount, j] = dataArray[i, j];
					}
					ciCount++;
				}
			}
		}

		/// <summary>
		/// Reads numberOfScans scans into scanData[DataIndex, scan]. Unlike the single-scan reader,
		/// the analog width follows winBufAllocSize; 16 or 32 bits are read, and any other value
		/// leaves the entry unset. Digital slots are resolved by searching channelInfoList.
		/// counterIndex restarts at 0 each scan, so each counter keeps its own state slot.
		/// </summary>
		public unsafe override void GetNextScanBlock(float[,] scanData, int numberOfScans, ref bool bufferOverrun)
        {
            bufferOverrun = false;

            // if we're using the pacer
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                int tempIndex = 0;
                int currentULCount = 0;

                ushort* lpData16 = (ushort*)memory.Handle; // ptr to data

                if (tiChannelCount > 0)
                {
                    // One GetTCValues call covers the whole block. tempIndex, reset only once,
                    // runs through the array in slot order across all scans; with 2 temperature
                    // channels and 10 scans it reads entries 0 to 19.
                    if (scaledTempValues.Length != tiChannelCount * numberOfScans)
                        scaledTempValues = new float[tiChannelCount * numberOfScans];

                    // Use the composite call to get cjc values, one value if each necessary
                    ulSynchronizer.GetTCValues(deviceID, channelNumberArray, channelTypeArray, 
                        channelCount, memory.Handle, tiFirstPoint, numberOfScans, 0, scaledTempValues);

                    tempIndex = 0; //reset the temp section of the temperature array
                    // tiFirstPoint moves by the block size and wraps to 0 once it reaches the
                    // buffer's scan capacity, totalCount / channelCount.
                    tiFirstPoint += numberOfScans;

                    if (tiFirstPoint >= (totalCount / channelCount))
                    {
                        tiFirstPoint = 0;
                    }
                }

                // iterate through group targets to fill in buffer from memory
                for (int i = 0; i < numberOfScans; i++)
                {
                    int counterIndex = 0;
                    for (int j = 0; j < (int)channelCount; j++)
                    {
                        // for AI channels
                        if (channelTypeArray[j] == (int)AnalogInputMode.Single || channelTypeArray[j] == (int)AnalogInputMode.SingleRTDEx ||
                            channelTypeArray[j] == (int)AnalogInputMode.Differential)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            if (channelInfo.DataIndex >= 0)
                            {
                                if (FunctionInfo.winBufAllocSize == 16)
                                {
                                    if (dataFormat == DataFormat.Scaled)
                                        scanData[channelInfo.DataIndex, i] = (channelInfo.UpperLimit - channelInfo.LowerLimit) * lpData16[scanIndex] /
                                            functionInfo.maxCount + channelInfo.LowerLimit;
                                    else
                                        scanData[channelInfo.DataIndex, i] = lpData16[scanIndex];
                                }
                                else if (FunctionInfo.winBufAllocSize == 32)
                                {
                                    if (dataFormat == DataFormat.Scaled)
                                        scanData[channelInfo.DataIndex, i] = (channelInfo.UpperLimit - channelInfo.LowerLimit) * (((int*)lpData16)[scanIndex]) /
                                            functionInfo.maxCount + channelInfo.LowerLimit;
                                    else
                                        scanData[channelInfo.DataIndex, i] = ((int*)lpData16)[scanIndex];
                                }
                            }
                        }
                        // for digital input channels
                        else if ((channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble) ||
                            (channelTypeArray[j] == (int)ScanDigitalInputMode.Byte) ||
                            (channelTypeArray[j] == (int)ScanDigitalInputMode.Word))
                        {
                            // Searches the list for entries on this slot's port number. A port
                            // entry fills in its value and ends the search, while bit entries each
                            // get 1 or 0 from their own mask. Nibble slots are read as 32-bit
                            // ints, and Byte and Word slots as 16-bit words.
                            for (int ci = 0; ci < channelInfoList.Count; ci++)
                            {
                                if (channelInfoList[ci].Type == GalsarenDaq.ResourceType.DiPort && (int)channelInfoList[ci].Channel == channelNumberArray[j])
                                {
                                    channelInfo = channelInfoList[ci];
                                    if (channelInfo.DataIndex < 0)
                                        break;

                                    if (channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble)
                                    {
                                        // active high
                                        if (channelInfo.Scale == 1)
                                            scanData[channelInfo.DataIndex, i] = ((int*)lpData16)[scanIndex];
                                        else // active low
                                            scanData[channelInfo.DataIndex, i] = (~((int*)lpData16)[scanIndex]) & channelInfo.Mask;
                                    }
                                    else
                                    {
                                        // active high
                                        if (channelInfo.Scale == 1)
                                            scanData[channelInfo.DataIndex, i] = lpData16[scanIndex];
                                        else // active low
                                            scanData[channelInfo.DataIndex, i] = (~lpData16[scanIndex]) & channelInfo.Mask;
                                    }
                                    break;
                                }
                                else if (channelInfoList[ci].Type == GalsarenDaq.ResourceType.DiChannel && (int)channelInfoList[ci].Channel == channelNumberArray[j])
                                {
                                    channelInfo = channelInfoList[ci];
                                    if (channelInfo.DataIndex >= 0)
                                    {
                                        if (channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble)
                                        {
                                            // active high
                                            if (channelInfo.Scale == 1)
                                                scanData[channelInfo.DataIndex, i] = (((int*)lpData16)[scanIndex] & channelInfo.Mask) > 0 ? 1 : 0;
                                            else // active low
                                                scanData[channelInfo.DataIndex, i] = (((int*)lpData16)[scanIndex] & channelInfo.Mask) > 0 ? 0 : 1;
                                        }
                                        else
                                        {
                                            // active high
                                            if (channelInfo.Scale == 1)
                                                scanData[channelInfo.DataIndex, i] = (lpData16[scanIndex] & channelInfo.Mask) > 0 ? 1 : 0;
                                            else // active low
                                                scanData[channelInfo.DataIndex, i] = (lpData16[scanIndex] & channelInfo.Mask) > 0 ? 0 : 1;
                                        }
                                    }
                                }
                            }
                        }
                        // for low word of counter channels
                        else if (channelTypeArray[j] == (int)ScanCounterInputMode.Quad || channelTypeArray[j] == (int)ScanCounterInputMode.Counter ||
                            channelTypeArray[j] == (int)ScanCounterInputMode.Priority)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            // On Usb3101DeviceType and Usb3102DeviceType the counter is complete
                            // in this slot, and counterIndex advances only when DataIndex is
                            // valid. Other devices hold the low word for the high-word slot that
                            // follows.
                            if (deviceType == Usb3101DeviceType || deviceType == Usb3102DeviceType)
                            {
                                if (channelInfo.DataIndex >= 0)
                                {
                                    currentULCount = ((int*)lpData16)[scanIndex];
                                    m_currentULCount[counterIndex] = currentULCount;
                                    scanData[channelInfo.DataIndex, i] = (float)GetVirtualCount(counterIndex, CompositeFunctionInfoList[3],
                                        m_currentULCount[counterIndex], m_previousULCount[counterIndex]);
                                    m_previousULCount[counterIndex] = m_currentULCount[counterIndex];

                                    counterIndex++;
                                }
                            }
                            else
                                currentULCount = lpData16[scanIndex];
                        }
                        // for high word of counter channels
                        else if (channelTypeArray[j] == (int)ScanCounterInputMode.CounterHiWord || channelTypeArray[j] == (int)ScanCounterInputMode.PriorityCounterHiWord)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];

                            // Adds the high word to the held low word; low 0xFFFF and high 1 give
                            // 0x1FFFF = 131071.
                            currentULCount += 0x10000 * lpData16[scanIndex];

                            if (channelInfo.DataIndex >= 0)
                            {
                                m_currentULCount[counterIndex] = currentULCount;
                                scanData[channelInfo.DataIndex, i] = (float)GetVirtualCount(counterIndex, CompositeFunctionInfoList[3],
                                    m_currentULCount[counterIndex], m_previousULCount[counterIndex]);
                                m_previousULCount[counterIndex] = m_currentULCount[counterIndex];
                                counterIndex++;
                            }
                        }
                        // for thermcouple channels
                        else if (channelTypeArray[j] == (int)AnalogInputMode.ThermistorEx)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            if (channelInfo.DataIndex >= 0)
                            {
                                if (channelInfo.Scale == 0) // Celsius
                                {
                                    scanData[channelInfo.DataIndex, i] = scaledTempValues[tempIndex];
                                }
                                else if (channelInfo.Scale == 1) // Fahrenheit
                                {
                                    scanData[channelInfo.DataIndex, i] = scaledTempValues[tempIndex] * (float)1.8 + 32;
                                }
                                else // Kelvin
                                {
                                    scanData[channelInfo.DataIndex, i] = scaledTempValues[tempIndex] + 273;
                                }
                            }
                            tempIndex++;
                        }

                        // if on last element, reset back to zero, otherwise increment
                        if ((scanIndex = scanIndex + 1) >= (totalCount))
                            scanIndex = 0;
                    }
                }

                CurrentReadPosition += numberOfScans;

                // need higher precision for time stamps for more robust DateTime function
                m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);

                #region Adding Overrun checking
                if (preTriggerCount == 0)
                {
                    bufferOverrun = CheckOverrun();
                } 
                #endregion
            }
        }

        /// <summary>
        /// Double version of the block reader, and the one the split overloads call. When
        /// CanDoInternalHardwareMeasurements holds, low-word slots go through
        /// ConvertTicksToCounterMeasurement. High words are converted as measurements on composite
        /// type 1, as ticks, angle or distance in encoder mode, and through the tick conversion
        /// otherwise.
        /// </summary>
        unsafe public override void GetNextScanBlock(double[,] scanData, int numberOfScans, ref bool bufferOverrun)
        {
            bufferOverrun = false;

            // if we're using the pacer
            if (functionInfo.pacerSupport && !pacerOverride)
            {
                int tempIndex = 0;
                int currentULCount = 0;

                ushort* lpData16 = (ushort*)memory.Handle; // ptr to data

                if (tiChannelCount > 0)
                {
                    if (scaledTempValues.Length != tiChannelCount * numberOfScans)
                        scaledTempValues = new float[tiChannelCount * numberOfScans];

                    // Use the composite call to get cjc values, one value if each necessary
                    ulSynchronizer.GetTCValues(deviceID, channelNumberArray, channelTypeArray, 
                        channelCount, memory.Handle, tiFirstPoint, numberOfScans, 0, scaledTempValues);

                    tempIndex = 0; //reset the temp section of the temperature array
                    tiFirstPoint += numberOfScans;

                    if (tiFirstPoint >= (totalCount / channelCount))
                    {
                        tiFirstPoint = 0;
                    }
                }

                // iterate through group targets to fill in buffer from memory
                for (int i = 0; i < numberOfScans; i++)
                {
                    int counterIndex = 0;
                    for (int j = 0; j < (int)channelCount; j++)
                    {
                        // for AI channels
                        if (channelTypeArray[j] == (int)AnalogInputMode.Single || channelTypeArray[j] == (int)AnalogInputMode.SingleRTDEx ||
                            channelTypeArray[j] == (int)AnalogInputMode.Differential)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            if (channelInfo.DataIndex >= 0)
                            {
                                if (FunctionInfo.winBufAllocSize == 16)
                                {
                                    if (dataFormat == DataFormat.Scaled)
                                        scanData[channelInfo.DataIndex, i] = (channelInfo.UpperLimit - channelInfo.LowerLimit) * lpData16[scanIndex] /
                                            functionInfo.maxCount + channelInfo.LowerLimit;
                                    else
                                        scanData[channelInfo.DataIndex, i] = (float)lpData16[scanIndex];
                                }
                                else if (FunctionInfo.winBufAllocSize == 32)
                                {
                                    if (dataFormat == DataFormat.Scaled)
                                        scanData[channelInfo.DataIndex, i] = (channelInfo.UpperLimit - channelInfo.LowerLimit) * (((int*)lpData16)[scanIndex]) /
                                            functionInfo.maxCount + channelInfo.LowerLimit;
                                    else
                                        scanData[channelInfo.DataIndex, i] = (float)((int*)lpData16)[scanIndex];
                                }
                            }
                        }
                        // for digital input channels
                        else if ((channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble) || (channelTypeArray[j] == (int)ScanDigitalInputMode.Byte)
                            || (channelTypeArray[j] == (int)ScanDigitalInputMode.Word))
                        {
                            for (int ci = 0; ci < channelInfoList.Count; ci++)
                            {
                                if (channelInfoList[ci].Type == GalsarenDaq.ResourceType.DiPort && (int)channelInfoList[ci].Channel == channelNumberArray[j])
                                {
                                    channelInfo = channelInfoList[ci];
                                    if (channelInfo.DataIndex < 0)
                                        break;

                                    if (channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble)
                                    {
                                        // active high
                                        if (channelInfo.Scale == 1)
                                            scanData[channelInfo.DataIndex, i] = (float)((int*)lpData16)[scanIndex];
                                        else // active low
                                            scanData[channelInfo.DataIndex, i] = (float)((~((int*)lpData16)[scanIndex]) & channelInfo.Mask);
                                    }
                                    else
                                    {
                                        // active high
                                        if (channelInfo.Scale == 1)
                                            scanData[channelInfo.DataIndex, i] = (float)lpData16[scanIndex];
                                        else // active low
                                            scanData[channelInfo.DataIndex, i] = (float)((~lpData16[scanIndex]) & channelInfo.Mask);
                                    }
                                    break;
                                }
                                else if (channelInfoList[ci].Type == GalsarenDaq.ResourceType.DiChannel && (int)channelInfoList[ci].Channel == channelNumberArray[j])
                                {
                                    channelInfo = channelInfoList[ci];
                                    if (channelInfo.DataIndex >= 0)
                                    {
                                        if (channelTypeArray[j] == (int)ScanDigitalInputMode.Nibble)
                                        {
                                            // active high
                                            if (channelInfo.Scale == 1)
                                                scanData[channelInfo.DataIndex, i] = (((int*)lpData16)[scanIndex] & channelInfo.Mask) > 0 ? 1 : 0;
                                            else // active low
                                                scanData[channelInfo.DataIndex, i] = (((int*)lpData16)[scanIndex] & channelInfo.Mask) > 0 ? 0 : 1;
                                        }
                                        else
                                        {
                                            // active high
                                            if (channelInfo.Scale == 1)
                                                scanData[channelInfo.DataIndex, i] = (lpData16[scanIndex] & channelInfo.Mask) > 0 ? 1 : 0;
                                            else // active low
                                                scanData[channelInfo.DataIndex, i] = (lpData16[scanIndex] & channelInfo.Mask) > 0 ? 0 : 1;
                                        }
                                    }
                                }
                            }
                        }
                        // for low word of counter channels
                        else if (channelTypeArray[j] == (int)ScanCounterInputMode.Quad || channelTypeArray[j] == (int)ScanCounterInputMode.Counter ||
                            channelTypeArray[j] == (int)ScanCounterInputMode.Priority)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];

                            if (CanDoInternalHardwareMeasurements)
                            {
                                // counterMeasurement is set from this channel first, because the
                                // conversion reads that field and the channelInfo field rather
                                // than parameters.
                                counterMeasurement = channelInfo.ExtendedCiInfo.MeasurementType;
                                int priorityTicks = 0;
                                if (deviceType == Usb3101DeviceType || deviceType == Usb3102DeviceType)
                                    priorityTicks = ((int*)lpData16)[scanIndex];
                                else
                                    priorityTicks = lpData16[scanIndex];
                                currentULCount = priorityTicks;
                                // The conversion writes to the channelInfo field's DataIndex for
                                // scan i. counterIndex selects the counter state and angle
                                // reference.
                                ConvertTicksToCounterMeasurement(scanData, counterIndex, i, j, currentULCount);
                            }
                            else
                            {
                                channelInfo = channelInfos[channelIndexes[j]];
                                if (deviceType == Usb3101DeviceType || deviceType == Usb3102DeviceType)
                                {
                                    if (channelInfo.DataIndex >= 0)
                                    {
                                        currentULCount = ((int*)lpData16)[scanIndex];
                                        m_currentULCount[counterIndex] = currentULCount;
                                        scanData[channelInfo.DataIndex, i] = GetVirtualCount(counterIndex, CompositeFunctionInfoList[3],
                                            m_currentULCount[counterIndex], m_previousULCount[counterIndex]);
                                        m_previousULCount[counterIndex] = m_currentULCount[counterIndex];

                                        counterIndex++;
                                    }
                                }
                                else
                                    currentULCount = lpData16[scanIndex];

                            }
                        }
                        // for high word of counter channels
                        else if (channelTypeArray[j] == (int)ScanCounterInputMode.CounterHiWord || channelTypeArray[j] == (int)ScanCounterInputMode.PriorityCounterHiWord)
                        {
                            counterMeasurement = channelInfo.ExtendedCiInfo.MeasurementType;
                            channelInfo = channelInfos[channelIndexes[j]];

                            currentULCount += 0x10000 * lpData16[scanIndex];

                            if (channelInfo.DataIndex >= 0)
                            {
                                // Since all of the timer or pulse measurement types will use a tick synchronous rate, the counts are changed to the appropriate values for the channel
                                m_currentULCount[counterIndex] = currentULCount;
                                if (isCompositeInputType == 1)
                                {
                                    ConvertTicksToCounterMeasurement(scanData, counterIndex, i, channelInfo.Channel, currentULCount);
                                }
                                else if (counterMeasurement == CounterMeasurement.Encoder)
                                {
                                    if (channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                                        scanData[channelInfo.DataIndex, i] = currentULCount;
                                    else if ((channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Degrees) ||
                                            (channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Radians))
                                    {
                                        // Degree and radian output use the per-slot angle
                                        // reference allocated in ProcessChannels, indexed by
                                        // counterIndex.
                                        scanData[channelInfo.DataIndex, i] = GetEncoderAngle(channelInfo, m_encoderAngleReference[counterIndex], currentULCount);
                                    }
                                    else
                                    {
                                        scanData[channelInfo.DataIndex, i] = GetEncoderLinearDistance(channelInfo, currentULCount);
                                    }
                                }
                                else
                                {
                                    ConvertTicksToCounterMeasurement(scanData, counterIndex, i, channelInfo.Channel, currentULCount);
                                }

                                m_previousULCount[counterIndex] = m_currentULCount[counterIndex];
                                counterIndex++;
                            }
                        }
                        // for thermcouple channels
                        else if (channelTypeArray[j] == (int)AnalogInputMode.ThermistorEx)
                        {
                            channelInfo = channelInfos[channelIndexes[j]];
                            if (channelInfo.DataIndex >= 0)
                            {
                                if (channelInfo.Scale == 0) // Celsius
                                {
                                    scanData[channelInfo.DataIndex, i] = scaledTempValues[tempIndex];
                                }
                                else if (channelInfo.Scale == 1) // Fahrenheit
                                {
                                    scanData[channelInfo.DataIndex, i] = scaledTempValues[tempIndex] * (float)1.8 + 32;
                                }
                                else // Kelvin
                                {
                                    scanData[channelInfo.DataIndex, i] = scaledTempValues[tempIndex] + 273;
                                }
                            }
                            tempIndex++;
                        }

                        // if on last element, reset back to zero, otherwise increment
                        if ((scanIndex = scanIndex + 1) >= (totalCount))
                            scanIndex = 0;
                    }
                }

                // The read position and the time stamp advance by the whole block at once.
                CurrentReadPosition += numberOfScans;

                // need higher precision for time stamps for more robust DateTime function
                m_sampleScanTime += (decimal)(m_intervalTicks * numberOfScans);

                #region Checking for overruns
                if (preTriggerCount == 0)
                {
                    bufferOverrun = CheckOverrun();
                }
                #endregion
            }
        }

        /// <summary>
        /// Converts a raw tick count for the counter in the channelInfo field, according to the
        /// counterMeasurement field, and writes scanData[channelInfo.DataIndex, scanNumber]; the
        /// caller must set both fields first. counterNumber selects the angle reference and the
        /// running-count state. Period, pulse width and timing write only for the units checked
        /// below.
        /// </summary>
        private void ConvertTicksToCounterMeasurement(double[,] scanData, int counterNumber, int scanNumber, int channel, int numTicks)
        {
            int c = counterNumber; //directly use counterNumber to align with scanData

            double tickSize = GetTickSize(channelInfo);
            if (counterMeasurement == CounterMeasurement.Frequency)
            {
                double period = 0;
                if (channelInfo.ExtendedCiInfo.FrequencyUnits == FrequencyUnits.Hz)
                {
                    // Frequency is the reciprocal of ticks times tick size. For example, 48000
                    // ticks of 20.83 ns is about 0.001 s, or about 1000 Hz.
                    period = numTicks * tickSize;
                }
                scanData[channelInfo.DataIndex, scanNumber] = 1.0 / (double)period;
            }
            else if (counterMeasurement == CounterMeasurement.Period)
            {
                if (channelInfo.ExtendedCiInfo.PeriodUnits == PeriodUnits.Seconds)
                {
                    // Seconds are ticks times tick size; 100 ticks of 20 ns give 2 microseconds.
                    scanData[channelInfo.DataIndex, scanNumber] = numTicks * tickSize;
                }
            }
            else if (counterMeasurement == CounterMeasurement.PulseWidth)
            {
                if (channelInfo.ExtendedCiInfo.PulseWidthUnits == PulseWidthUnits.Seconds)
                {
                    scanData[channelInfo.DataIndex, scanNumber] = numTicks * tickSize;
                }
            }
            else if (counterMeasurement == CounterMeasurement.Timing)
            {
                if (channelInfo.ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Ticks)
                {
                    scanData[channelInfo.DataIndex, scanNumber] = numTicks;
                }
                else if (channelInfo.ExtendedCiInfo.TimingModeUnits == TimingModeUnits.Seconds)
                {
                    scanData[channelInfo.DataIndex, scanNumber] = numTicks * tickSize;
                }
            }
            else if (counterMeasurement == CounterMeasurement.Encoder)
            {
                if (channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Ticks)
                {
                    scanData[channelInfo.DataIndex, scanNumber] = numTicks;
                }
                else if (channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Degrees ||
                        channelInfo.ExtendedCiInfo.EncoderUnits == EncoderUnits.Radians)
                {
                    scanData[channelInfo.DataIndex, scanNumber] = GetEncoderAngle(channelInfo, m_encoderAngleReference[c], numTicks);
                }
                else
                {
                    scanData[channelInfo.DataIndex, scanNumber] = GetEncoderLinearDistance(channelInfo, numTicks);
                }
            }
            else // countedges, one edge
            {
                // Count-edges and any other measurement fall through to a running count.
                // GetVirtualCount gets this counter's current and previous raw counts with the
                // functionInfo record, and the current count is saved as previous for the next
                // scan.
                m_currentULCount[c] = numTicks;
                scanData[channelInfo.DataIndex, scanNumber] =
                    GetVirtualCount(c, functionInfo, m_currentULCount[c], m_previousULCount[c]);

                m_previousULCount[c] = m_currentULCount[c];
            }
        }

		/// <summary>
		/// Validates one requested channel and appends it to channelInfoList. Each failed check
		/// sets ErrorCode and Status to Error and returns without adding. On success the channel's
		/// DataIndex is its list position. A digital channel also updates its shift index, the
		/// group count and the group info, and its group must equal the last digital group or the
		/// one after it.
		/// </summary>
		public override void AddChannel(ChannelInfo channelInfo)
        {
            bool found = false;
            // ErrorCode is cleared first, so the test after GetRangeInfoFromLimits reflects only
            // what happened during this call.
            ErrorCode = 0;

            // call the base class first
            base.AddChannel(channelInfo);

            if (!IsValidDevice(channelInfo.DeviceID))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.NotValidForDevice;
                this.Status = GalsarenDaq.Status.Error;
                return;
            }
            if (!GalsarenDaq.DeviceDetected(deviceID, false))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.DiscoveredDeviceNotInUse;
                Status = GalsarenDaq.Status.Error;
                return;
            }
            if ((channelInfo.Type != GalsarenDaq.ResourceType.AiChannel) && (channelInfo.Type != GalsarenDaq.ResourceType.TiChannel) &&
                (channelInfo.Type != GalsarenDaq.ResourceType.DiChannel) && (channelInfo.Type != GalsarenDaq.ResourceType.DiPort) && (channelInfo.Type != GalsarenDaq.ResourceType.CiChannel))
            {
                ErrorCode = (int)ErrorInfo.ErrorCode.ItemNotSupportedInThisRelease;
                this.Status = GalsarenDaq.Status.Error;
                return;
            }
			// validate the specified channel number 
			if (!ValidateChannel(channelInfo))
			{
                this.Status = GalsarenDaq.Status.Error;
				return;
            }

            // A digital channel whose mask covers a whole port, as IsPort decides, is treated as a
            // port from here on.
            if (channelInfo.Type == GalsarenDaq.ResourceType.DiChannel && IsPort(channelInfo.Mask))
            {
                channelInfo.Type = GalsarenDaq.ResourceType.DiPort;
            }

            if (channelInfo.Type == GalsarenDaq.ResourceType.AiChannel)
            {
                // Requested limits are matched to a device range. The range's code becomes Scale,
                // which ProcessChannels uses as the slot gain, and its actual limits replace the
                // channel's limits for scaling.
                ResourceInfo resInfo = GetRangeInfoFromLimits(channelInfo.ExtendedAioInfo.RequestedUpperLimit,
                    channelInfo.ExtendedAioInfo.RequestedLowerLimit, channelInfo.ExtendedAioInfo.MeasurementType);

                channelInfo.Scale = resInfo.code;
                channelInfo.LowerLimit = resInfo.lowerLimit;
                channelInfo.UpperLimit = resInfo.upperLimit;

                if (ErrorCode != 0)
                {
                    this.Status = GalsarenDaq.Status.Error;
                    return;
                }
            }
            else if (channelInfo.Type == GalsarenDaq.ResourceType.TiChannel)
            {
                // Temperature and counter channels keep their requested limits, and digital
                // channels are fixed at 0 to 1.
                channelInfo.LowerLimit = channelInfo.ExtendedAioInfo.RequestedLowerLimit;
                channelInfo.UpperLimit = channelInfo.ExtendedAioInfo.RequestedUpperLimit;
            }
            else if (channelInfo.Type == GalsarenDaq.ResourceType.DiChannel || channelInfo.Type == GalsarenDaq.ResourceType.DiPort)
            {
                channelInfo.LowerLimit = 0;
                channelInfo.UpperLimit = 1;
            }
            else if (channelInfo.Type == GalsarenDaq.ResourceType.CiChannel)
            {
                channelInfo.LowerLimit = channelInfo.ExtendedAioInfo.RequestedLowerLimit;
                channelInfo.UpperLimit = channelInfo.ExtendedAioInfo.RequestedUpperLimit;
            }
            // For digital entries, a duplicate needs both channel and mask to match, so different
            // bits of one port can be added. Other types clash on type and channel number.
            if (channelInfo.Type == GalsarenDaq.ResourceType.DiChannel || channelInfo.Type == GalsarenDaq.ResourceType.DiPort)
            {
                // channels cannot be in this list more than once
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    if (channelInfoList[i].Channel == channelInfo.Channel && channelInfoList[i].Mask == channelInfo.Mask)
                    {
                        ErrorCode = (int)ErrorInfo.ErrorCode.ChannelInUse;
                        this.Status = GalsarenDaq.Status.Error;
                        return;
                    }
                }
            }
            else
            {
                // channels cannot be in this list more than once
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    if (channelInfoList[i].Type == channelInfo.Type && channelInfoList[i].Channel == channelInfo.Channel)
                    {
                        ErrorCode = (int)ErrorInfo.ErrorCode.ChannelInUse;
                        this.Status = GalsarenDaq.Status.Error;
                        return;
                    }
                }
            }

            // Find an existing DI port or channel that this DI port or channel can attach to
            int lastDIIndexInList = 0;
            // lastDIIndexInList ends at the last digital entry in the list, or stays 0 if there is
            // none.
            for (int i = 0; i < channelInfoList.Count; i++)
            {
                if (channelInfoList[i].Type == GalsarenDaq.ResourceType.DiChannel || channelInfoList[i].Type == GalsarenDaq.ResourceType.DiPort)
                    lastDIIndexInList = i;
            }
            if (channelInfo.Type == GalsarenDaq.ResourceType.DiChannel || channelInfo.Type == GalsarenDaq.ResourceType.DiPort)
            {
                // add port width here since we have info here from the stringstack of the selected resource
                for (int i = 0; i < resourceInfos.Length; i++)
                {
                    // Port width comes from the first resource on the same device whose name
                    // appears in this channel's name and contains no '/'. Mask 0xFFFF gives 16,
                    // 0xFF gives 8, 0x0F gives 4, and any other mask gives 0.
                    if (channelInfo.DeviceID == resourceInfos[i].deviceID && channelInfo.Name.Contains(resourceInfos[i].name) &&
                        !resourceInfos[i].name.Contains("/"))
                    {
                        if (resourceInfos[i].mask == 0xFFFF)
                        {
                            channelInfo.ExtendedDioInfo.PortWidth = 16;
                            break;
                        }
                        else if (resourceInfos[i].mask == 0xFF)
                        {
                            channelInfo.ExtendedDioInfo.PortWidth = 8;
                            break;
                        }
                        else if (resourceInfos[i].mask == 0x0F)
                        {
                            channelInfo.ExtendedDioInfo.PortWidth = 4;
                            break;
                        }
                        else // only port bit
                        {
                            channelInfo.ExtendedDioInfo.PortWidth = 0;
                            break;
                        }
                    }
                }

                // If channel is a DIO channel and the DIO bits / bit range are being used by one of the currently added DIO channels, Error #3026
                // this checks last to make sure it's the last entered that fails...
                if (channelInfoList.Count > 0 && channelInfo.GroupNumber >= 0 && channelInfo.GroupNumber != channelInfoList[lastDIIndexInList].GroupNumber
                    && channelInfo.GroupNumber != (channelInfoList[lastDIIndexInList].GroupNumber + 1))
                {
                    // With the last digital entry in group 1, a new group 1 or 2 passes. Group 3
                    // ends here and its group is removed. A negative group number skips the check.
                    ErrorCode = 3026;
                    this.Status = GalsarenDaq.Status.Error;
                    RemoveChannelGroup(channelInfo.GroupNumber);
                    return;
                }

                // for either line grouping, determine the shift index of this channel within its group word
                if (channelInfoList.Count == 0)
                {
                    channelInfo.ExtendedDioInfo.ShiftIndex = 0;
                }
                else
                {
                    // The shift index is this channel's bit offset in its group word. A channel
                    // number already in the group reuses that entry's shift; otherwise the channel
                    // goes after the highest shift in use, so an 8-bit port at shift 0 puts a new
                    // port at 0 + 8 = 8. An empty group gives Max(0, -1) + 0 = 0.
                    int largestShiftIndex = -1;
                    int largestShiftIndexPortWidth = 0;
                    bool foundChannelExists = false;
                    for (int i = 0; i < channelInfoList.Count; i++)
                    {
                        if (channelInfoList[i].Type == GalsarenDaq.ResourceType.DiChannel || channelInfoList[i].Type == GalsarenDaq.ResourceType.DiPort)
                        {
                            // find highest shift used for a DIO channel that's in the same group as new DIO channel
                            if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                            {
                                if (largestShiftIndex < channelInfoList[i].ExtendedDioInfo.ShiftIndex)
                                {
                                    largestShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex;
                                    largestShiftIndexPortWidth = channelInfoList[i].ExtendedDioInfo.PortWidth;
                                }
                                // used a previous sharaed shift since it's being reused
                                if (channelInfoList[i].Channel == channelInfo.Channel)
                                {
                                    channelInfo.ExtendedDioInfo.ShiftIndex = channelInfoList[i].ExtendedDioInfo.ShiftIndex; // wasn't needed... but to be safe...
                                    foundChannelExists = true;
                                    break;
                                }
                            }
                        }
                    }
                    // set based on highest shift used by another with the group
                    if (foundChannelExists == false)
                        channelInfo.ExtendedDioInfo.ShiftIndex = Math.Max(0, largestShiftIndex) + largestShiftIndexPortWidth;
                }

                // if the group is alreay added, OK to add channel
                // need to find a DIO channel associated with the group number, so that group number can be added to use case       
                for (int i = 0; i < channelInfoList.Count; i++)
                {
                    // found records whether the group already has a digital entry; when it does
                    // not, groupCount is increased after the add.
                    if (channelInfoList[i].Type == GalsarenDaq.ResourceType.DiChannel || channelInfoList[i].Type == GalsarenDaq.ResourceType.DiPort)
                    {
                        if (channelInfoList[i].GroupNumber == channelInfo.GroupNumber)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }

            // set the data index into the return array for this channel
            channelInfo.DataIndex = channelInfoList.Count;
            // add this channel to the list

            channelInfoList.Add(channelInfo);
			taskDone = true;

           
            if (channelInfo.Type == GalsarenDaq.ResourceType.DiChannel || channelInfo.Type == GalsarenDaq.ResourceType.DiPort)
            {
                if (!found)
                    groupCount++;
                CalculateBitCounts();
                // A GroupInfo is created only when the group number equals the current count, so
                // groups are numbered 0, 1, 2 in order of first use.
                if (groupInfoList.Count == channelInfo.GroupNumber)
                    groupInfoList.Add(new GroupInfo(channelInfo.GroupNumber, channelInfo.ExtendedDioInfo.BitGrouping, channelInfo.ExtendedDioInfo.PortWidth));

                // The newest group counts each channel added and sums their bit counts. Port width
                // is added only when the channel number differs from the previous digital entry's,
                // so bits on one port count that port once.
                if (groupInfoList.Count > 0 && (channelInfo.GroupNumber == groupInfoList[groupInfoList.Count - 1].groupNumber))
                {
                    groupInfoList[groupInfoList.Count - 1].channelRefCount += 1;
                    groupInfoList[groupInfoList.Count - 1].groupBitCount += channelInfo.ExtendedDioInfo.BitCount;

                    // Add up port widths for bits and bit ranges if port is shared (so channel isn't counted multiple times)
                    if (channelInfoList.Count > 1)
                    {
                        if (channelInfoList[lastDIIndexInList].Type == GalsarenDaq.ResourceType.DiChannel || channelInfoList[lastDIIndexInList].Type == GalsarenDaq.ResourceType.DiPort)
                        {
                            if (channelInfo.GroupNumber == channelInfoList[lastDIIndexInList].GroupNumber && channelInfo.Channel != channelInfoList[lastDIIndexInList].Channel)
                            {
                                groupInfoList[groupInfoList.Count - 1].groupPortWidth += channelInfo.ExtendedDioInfo.PortWidth; 
                            }
                        }
                    }// these are never added to the groupInfo group count for ports and bit range channels
                }
            }
        }

        /// <summary>
        /// Checks that the resource name fits the channel type. For analog, counter and temperature
        /// names, the first 'ai', 'ci' or 'ti' (any case) is cut out and the rest must parse as an
        /// integer, so 'Ai3' gives '3'. A missing tag makes Remove throw, which returns false.
        /// Digital names without '/' are checked as ports and must contain 'Port'. Other digital
        /// names must parse after the first 'di' and contain 'Port'.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, ChannelInfo channelInfo)
		{
            string resourceName = channelInfo.Name;
            if (type == GalsarenDaq.ResourceType.DiChannel && !resourceName.Contains("/"))
            {
                type = GalsarenDaq.ResourceType.DiPort;
            }

            if (type == GalsarenDaq.ResourceType.AiChannel)
            {
                try
                {
                    int c = Convert.ToInt32(resourceName.Remove(resourceName.ToLower().IndexOf("ai"), 2), System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.CiChannel)
            {
                try
                {
                    int c = Convert.ToInt32(resourceName.Remove(resourceName.ToLower().IndexOf("ci"), 2), System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.TiChannel)
            {
                try
                {
                    int c = Convert.ToInt32(resourceName.Remove(resourceName.ToLower().IndexOf("ti"), 2), System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.DiChannel)
            {
                try
                {
                    int diLoc = resourceName.ToLower().IndexOf("di");
                    int c = Convert.ToInt32(resourceName.Remove(0, diLoc + 2), System.Globalization.CultureInfo.InvariantCulture);
                    if (resourceName.Contains("Port"))
                        return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
            else if (type == GalsarenDaq.ResourceType.DiPort)
            {
                if (resourceName.Contains("/"))
                    return false;
                if (resourceName.Contains("Port"))
                    return true;
            }
            return false;
		}

        /// <summary>
        /// Returns the channel of an analog software start trigger, or else of an analog software
        /// stop trigger, with the limits of the first list entry on that channel number. Returns -1
        /// and zero limits when neither applies or the inherited device flag tested first is false.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected override int GetTriggerChannel(out float lowerLimit, out float upperLimit)
		{
			// default return values
			int triggerChannel = -1;
			lowerLimit = 0;
			upperLimit = 0;

			if (IOtechDesigned)
			{
				// get the trigger channel
                if (CompositeTrigger.Start.Type == CompositeStartTriggerType.AnalogSW)
                {
                    triggerChannel = CompositeTrigger.Start.TriggerChannel;
                }
                else if (CompositeTrigger.Stop.Type == CompositeStopTriggerType.AnalogSW)
                {
                    triggerChannel = CompositeTrigger.Stop.TriggerChannel;
                }

                if (triggerChannel >= 0)
                {
                    // Determine if any channels have the same channel number as the triggerChannel
                    for (int i = 0; i < channelCount; i++)
                    {
                        if (channelInfoList[i].Channel == triggerChannel)
                        {
                            lowerLimit = channelInfoList[i].LowerLimit;
                            upperLimit = channelInfoList[i].UpperLimit;
                            break;
                        }
                    }
                }
            }

			return triggerChannel;
		}

        /// <summary>
        /// Composite mode only. The start trigger is always sent; the stop trigger is sent only
        /// when the start trigger succeeded and the composite input type is 0. Any other mode
        /// returns NotSupported without a driver call.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        public override int SetTrigger()
		{
            int fcErrorCode = 0;

			if (TriggerMode == TriggerMode.Composite)
			{
                // set start trigger
                fcErrorCode = SetStartTrigger();

                // can only HW monitor one stop trigger...
                if (fcErrorCode == 0 && DaqDevInfoApi.Instance.GetCompositeInputType(deviceType) == 0)
                {
                    fcErrorCode = SetStopTrigger();
                }

                return fcErrorCode;
			}
			else
			{
                return (int)ErrorInfo.ErrorCode.NotSupported;
			}
        }

         /// <summary>
         /// Translates the start trigger into one SetDaqTrigger call by mapping its sense enum onto
         /// the shared sense codes. The last argument is 0 here, and SetStopTrigger passes 1. A
         /// start type of None, or any type not handled below, sends type 0 with all other values
         /// at 0.
         /// </summary>
         [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
         protected int SetStartTrigger()
        {
            int trigType = 0;
            int trigMode = 0;
            int trigChan = 0;
            int counterType = 0;
            int analogGain = 0;
            float trigLevel = 0;
            float varLevel = 0;

            if (m_compositeTrigger.Start.Type == CompositeStartTriggerType.None)
            {
                trigType = TrigTypeNone;
                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, analogGain, trigLevel, varLevel, 0);
            }

            if (m_compositeTrigger.Start.Type == CompositeStartTriggerType.AnalogHW)
            {
                trigType = TrigTypeAnalogHW;

                if (m_compositeTrigger.Start.AnalogHWTriggerSense == AnalogHWTriggerSense.AboveLevel)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Start.AnalogHWTriggerSense == AnalogHWTriggerSense.BelowLevel)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Start.AnalogHWTriggerSense == AnalogHWTriggerSense.FallingEdge)
                {
                    trigMode = TrigSenseFallingEdge;
                }
                else if (m_compositeTrigger.Start.AnalogHWTriggerSense == AnalogHWTriggerSense.RisingEdge)
                {
                    trigMode = TrigSenseRisingEdge;
                }

                // The gain comes from the first single-ended slot with the trigger channel's
                // number; without such a slot the gain stays 0.
                trigChan = m_compositeTrigger.Start.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Start.Level;
                counterType = 0;
                // find the gain for this analog channel
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    if (trigChan == channelNumberArray[i] && channelTypeArray[i] == (short)AnalogInputMode.Single) // currently only single-ended AI trigger channels are supported
                    {
                        analogGain = channelGainArray[i];
                        break;
                    }
                }
                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, analogGain, trigLevel, varLevel, 0);

            }

            if (m_compositeTrigger.Start.Type == CompositeStartTriggerType.AnalogSW)
            {
                trigType = TrigTypeAnalogSW;

                if (m_compositeTrigger.Start.AnalogSWTriggerSense == AnalogSWTriggerSense.AboveLevel)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Start.AnalogSWTriggerSense == AnalogSWTriggerSense.BelowLevel)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Start.AnalogSWTriggerSense == AnalogSWTriggerSense.FallingEdge)
                {
                    trigMode = TrigSenseFallingEdge;
                }
                else if (m_compositeTrigger.Start.AnalogSWTriggerSense == AnalogSWTriggerSense.RisingEdge)
                {
                    trigMode = TrigSenseRisingEdge;
                }
                else if (m_compositeTrigger.Start.AnalogSWTriggerSense == AnalogSWTriggerSense.EqualLevel)
                {
                    trigMode = TrigSenseEqualLevel;
                }
                else if (m_compositeTrigger.Start.AnalogSWTriggerSense == AnalogSWTriggerSense.NotEqualLevel)
                {
                    trigMode = TrigSenseNotEqualLevel;
                }
                trigChan = m_compositeTrigger.Start.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Start.Level;
                // The software trigger also sends Variance as varLevel, which the hardware analog
                // case leaves at 0.
                varLevel = (float)m_compositeTrigger.Start.Variance;
                counterType = 0;
                // find the gain for this analog channel
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    if (trigChan == channelNumberArray[i] && channelTypeArray[i] == (int)AnalogInputMode.Single) // currently only single-ended AI trigger channels are supported
                    {
                        analogGain = channelGainArray[i];
                        break;
                    }
                }

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, analogGain, trigLevel, varLevel, 0);
            }

            if (m_compositeTrigger.Start.Type == CompositeStartTriggerType.Counter)
            {
                trigType = TrigTypeCounter;

                if (m_compositeTrigger.Start.CounterChannelTriggerSense == CounterChannelTriggerSense.AboveCount)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Start.CounterChannelTriggerSense == CounterChannelTriggerSense.BelowCount)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Start.CounterChannelTriggerSense == CounterChannelTriggerSense.FallingCount)
                {
                    trigMode = TrigSenseFallingEdge;
                }
                else if (m_compositeTrigger.Start.CounterChannelTriggerSense == CounterChannelTriggerSense.RisingCount)
                {
                    trigMode = TrigSenseRisingEdge;
                }
                else if (m_compositeTrigger.Start.CounterChannelTriggerSense == CounterChannelTriggerSense.EqualCount)
                {
                    trigMode = TrigSenseEqualLevel;
                }
                else if (m_compositeTrigger.Start.CounterChannelTriggerSense == CounterChannelTriggerSense.NotEqualCount)
                {
                    trigMode = TrigSenseNotEqualLevel;
                }
                trigChan = m_compositeTrigger.Start.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Start.Level;
                varLevel = (float)m_compositeTrigger.Start.Variance;
                // find the counter type for this counter channel
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    // counterType takes the slot type of the first listed counter slot on the
                    // trigger channel, so a two-slot counter sends its low-word type.
                    if (trigChan == channelNumberArray[i] && (channelTypeArray[i] == (int)ScanCounterInputMode.Counter16 ||
                        channelTypeArray[i] == (int)ScanCounterInputMode.Counter || channelTypeArray[i] == (int)ScanCounterInputMode.CounterHiWord ||
                        channelTypeArray[i] == (int)ScanCounterInputMode.Priority || channelTypeArray[i] == (int)ScanCounterInputMode.PriorityCounterHiWord))
                    {
                        counterType = channelTypeArray[i];
                        break;
                    }
                }
                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType,
                    analogGain, trigLevel, varLevel, 0);
            }

            if (m_compositeTrigger.Start.Type == CompositeStartTriggerType.DigitalPattern)
            {
                trigType = TrigTypeDigitalPattern;

                if (m_compositeTrigger.Start.DigitalPatternTriggerSense == DigitalPatternTriggerSense.AbovePattern)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Start.DigitalPatternTriggerSense == DigitalPatternTriggerSense.BelowPattern)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Start.DigitalPatternTriggerSense == DigitalPatternTriggerSense.EqualPattern)
                {
                    trigMode = TrigSenseEqualLevel;
                }
                else if (m_compositeTrigger.Start.DigitalPatternTriggerSense == DigitalPatternTriggerSense.NotEqualPattern)
                {
                    trigMode = TrigSenseNotEqualLevel;
                }
                trigChan = m_compositeTrigger.Start.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Start.Level;
                varLevel = (float)m_compositeTrigger.Start.Variance;
                // find the trigger channel type
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    // Pattern triggers record the Byte or Word type of the matching slot in
                    // counterType.
                    if (trigChan == channelNumberArray[i]
                        && (channelTypeArray[i] == (int)ScanDigitalInputMode.Byte || channelTypeArray[i] == (int)ScanDigitalInputMode.Word))
                    {
                        counterType = channelTypeArray[i];
                        break;
                    }
                }

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType,
                    analogGain, trigLevel, varLevel, 0);
            }

            // External TTL sends only the type and sense; channel, level and gain stay 0.
            if (m_compositeTrigger.Start.Type == CompositeStartTriggerType.ExtTTL)
            {
                trigType = TrigTypeExtTTL;

                if (m_compositeTrigger.Start.ExtTTLTriggerSense == ExtTTLTriggerSense.FallingEdge)
                {
                    trigMode = TrigSenseFallingEdge;
                }
                else if (m_compositeTrigger.Start.ExtTTLTriggerSense == ExtTTLTriggerSense.RisingEdge)
                {
                    trigMode = TrigSenseRisingEdge;
                }
                else if (m_compositeTrigger.Start.ExtTTLTriggerSense == ExtTTLTriggerSense.HighLevel)
                {
                    trigMode = TrigSenseHighLevel;
                }
                else if (m_compositeTrigger.Start.ExtTTLTriggerSense == ExtTTLTriggerSense.LowLevel)
                {
                    trigMode = TrigSenseLowLevel;
                }

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, 
                    analogGain, trigLevel, varLevel, 0);
            }

            // default to none
            return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType,
                    analogGain, trigLevel, varLevel, 0);
        }

        /// <summary>
        /// Stop-trigger counterpart, sent with 1 as the last argument. It handles None, analog
        /// software, counter and digital pattern; any other stop type returns 0 without a driver
        /// call. SetTrigger calls it only for composite input type 0.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
        protected int SetStopTrigger()
        {
            int trigType = 0;
            int trigMode = 0;
            int trigChan = 0;
            int counterType = 0;
            int analogGain = 0;
            float trigLevel = 0;
            float varLevel = 0;

            if (m_compositeTrigger.Stop.Type == CompositeStopTriggerType.None)
            {
                // "No stop trigger" is sent as TrigTypeStopNone, not TrigTypeNone.
                trigType = TrigTypeStopNone;

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, analogGain, trigLevel, varLevel, 1);
            }

            if (m_compositeTrigger.Stop.Type == CompositeStopTriggerType.AnalogSW)
            {
                trigType = TrigTypeAnalogSW;

                if (m_compositeTrigger.Stop.AnalogSWTriggerSense == AnalogSWTriggerSense.AboveLevel)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Stop.AnalogSWTriggerSense == AnalogSWTriggerSense.BelowLevel)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Stop.AnalogSWTriggerSense == AnalogSWTriggerSense.FallingEdge)
                {
                    trigMode = TrigSenseFallingEdge;
                }
                else if (m_compositeTrigger.Stop.AnalogSWTriggerSense == AnalogSWTriggerSense.RisingEdge)
                {
                    trigMode = TrigSenseRisingEdge;
                }
                else if (m_compositeTrigger.Stop.AnalogSWTriggerSense == AnalogSWTriggerSense.EqualLevel)
                {
                    trigMode = TrigSenseEqualLevel;
                }
                else if (m_compositeTrigger.Stop.AnalogSWTriggerSense == AnalogSWTriggerSense.NotEqualLevel)
                {
                    trigMode = TrigSenseNotEqualLevel;
                }
                trigChan = m_compositeTrigger.Stop.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Stop.Level;
                varLevel = (float)m_compositeTrigger.Stop.Variance;
                counterType = 0;
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    if (trigChan == channelNumberArray[i] && channelTypeArray[i] == (int)AnalogInputMode.Single) // currently only single-ended AI trigger channels are supported
                    {
                        analogGain = channelGainArray[i];
                        break;
                    }
                }

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, 
                    analogGain, trigLevel, varLevel, 1);
            }

            if (m_compositeTrigger.Stop.Type == CompositeStopTriggerType.Counter)
            {
                trigType = TrigTypeCounter;

                if (m_compositeTrigger.Stop.CounterChannelTriggerSense == CounterChannelTriggerSense.AboveCount)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Stop.CounterChannelTriggerSense == CounterChannelTriggerSense.BelowCount)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Stop.CounterChannelTriggerSense == CounterChannelTriggerSense.FallingCount)
                {
                    trigMode = TrigSenseFallingEdge;
                }
                else if (m_compositeTrigger.Stop.CounterChannelTriggerSense == CounterChannelTriggerSense.RisingCount)
                {
                    trigMode = TrigSenseRisingEdge;
                }
                else if (m_compositeTrigger.Stop.CounterChannelTriggerSense == CounterChannelTriggerSense.EqualCount)
                {
                    trigMode = TrigSenseEqualLevel;
                }
                else if (m_compositeTrigger.Stop.CounterChannelTriggerSense == CounterChannelTriggerSense.NotEqualCount)
                {
                    trigMode = TrigSenseNotEqualLevel;
                }
                trigChan = m_compositeTrigger.Stop.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Stop.Level;
                varLevel = (float)m_compositeTrigger.Stop.Variance;
                // find the counter type for this counter channel
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    if (trigChan == channelNumberArray[i] && (channelTypeArray[i] == (int)ScanCounterInputMode.Counter16 ||
                        channelTypeArray[i] == (int)ScanCounterInputMode.Counter || channelTypeArray[i] == (int)ScanCounterInputMode.CounterHiWord ||
                        channelTypeArray[i] == (int)ScanCounterInputMode.Priority || channelTypeArray[i] == (int)ScanCounterInputMode.PriorityCounterHiWord))
                    {
                        counterType = channelTypeArray[i];
                        break;
                    }
                }

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, 
                    analogGain, trigLevel, varLevel, 1);
            }

            if (m_compositeTrigger.Stop.Type == CompositeStopTriggerType.DigitalPattern)
            {
                trigType = TrigTypeDigitalPattern;

                if (m_compositeTrigger.Stop.DigitalPatternTriggerSense == DigitalPatternTriggerSense.AbovePattern)
                {
                    trigMode = TrigSenseAboveLevel;
                }
                else if (m_compositeTrigger.Stop.DigitalPatternTriggerSense == DigitalPatternTriggerSense.BelowPattern)
                {
                    trigMode = TrigSenseBelowLevel;
                }
                else if (m_compositeTrigger.Stop.DigitalPatternTriggerSense == DigitalPatternTriggerSense.EqualPattern)
                {
                    trigMode = TrigSenseEqualLevel;
                }
                else if (m_compositeTrigger.Stop.DigitalPatternTriggerSense == DigitalPatternTriggerSense.NotEqualPattern)
                {
                    trigMode = TrigSenseNotEqualLevel;
                }
                trigChan = m_compositeTrigger.Stop.TriggerChannel;
                trigLevel = (float)m_compositeTrigger.Stop.Level;
                varLevel = (float)m_compositeTrigger.Stop.Variance;
                for (int i = 0; i < channelNumberArray.Length; i++)
                {
                    if (trigChan == channelNumberArray[i]
                        && (channelTypeArray[i] == (int)ScanDigitalInputMode.Byte || channelTypeArray[i] == (int)ScanDigitalInputMode.Word))
                    {
                        counterType = channelTypeArray[i];
                        break;
                    }
                }

                return ulSynchronizer.SetDaqTrigger(deviceID, trigType, trigMode, trigChan, counterType, 
                    analogGain, trigLevel, varLevel, 1);
            }

            return 0;
        }

        /// <summary>
        /// Checks that the start trigger channel is scanned by searching the sorted slot arrays for
        /// a slot of the matching kind and number. None always passes. A type with no branch here,
        /// such as external TTL, finds nothing and ends with ChannelInTrigRange and false.
        /// </summary>
        public override bool IsStartTriggerChannelInChannelInfoList(CompositeStartTriggerType channelType, int triggerChannel)
        {
            if (channelType == CompositeStartTriggerType.None)
                return true;
            for (int i = 0; i < channelTypeArray.Length; i++)
            {
                if (channelType == CompositeStartTriggerType.AnalogHW || channelType == CompositeStartTriggerType.AnalogSW)
                {
                    if ((channelTypeArray[i] == (int)AnalogInputMode.Single || channelTypeArray[i] == (int)AnalogInputMode.Differential
                        || channelTypeArray[i] == (int)AnalogInputMode.SingleRTDEx) && channelNumberArray[i] == triggerChannel)
                        return true;
                }
                else if (channelType == CompositeStartTriggerType.DigitalPattern)
                {
                    if ((channelTypeArray[i] == (int)ScanDigitalInputMode.Byte || channelTypeArray[i] == (int)ScanDigitalInputMode.Word))
                    {
                        if (channelNumberArray[i] == triggerChannel)
                            return true;
                    }
                }
                else if (channelType == CompositeStartTriggerType.Counter)
                {
                    if (channelTypeArray[i] == (int)ScanCounterInputMode.Counter16
                        || channelTypeArray[i] == (int)ScanCounterInputMode.CounterHiWord || channelTypeArray[i] == (int)ScanCounterInputMode.Counter
                        || channelTypeArray[i] == (int)ScanCounterInputMode.Priority || channelTypeArray[i] == (int)ScanCounterInputMode.PriorityCounterHiWord)
                    {
                        if (channelNumberArray[i] == triggerChannel)
                            return true;
                    }
                }
            }

            ErrorCode = (int)ErrorInfo.ErrorCode.ChannelInTrigRange;
            return false;
        }

        /// <summary>
        /// Stop version: analog software, pattern and counter stop triggers are looked up the same
        /// way, and None always passes.
        /// </summary>
        public override bool IsStopTriggerChannelInChannelInfoList(CompositeStopTriggerType channelType, int triggerChannel)
        {
            if (channelType == CompositeStopTriggerType.None)
                return true;
            for (int i = 0; i < channelTypeArray.Length; i++)
            {
                if (channelType == CompositeStopTriggerType.AnalogSW)
                {
                    if ((channelTypeArray[i] == (int)AnalogInputMode.Single || channelTypeArray[i] == (int)AnalogInputMode.Differential ||
                        channelTypeArray[i] == (int)AnalogInputMode.SingleRTDEx) && channelNumberArray[i] == triggerChannel)
                        return true;
                }
                else if (channelType == CompositeStopTriggerType.DigitalPattern)
                {
                    if ((channelTypeArray[i] == (int)ScanDigitalInputMode.Byte || channelTypeArray[i] == (int)ScanDigitalInputMode.Word))
                    {
                        if (channelNumberArray[i] == triggerChannel)
                            return true;
                    }
                }
                else if (channelType == CompositeStopTriggerType.Counter)
                {
                    if (channelTypeArray[i] == (int)ScanCounterInputMode.Counter16 || channelTypeArray[i] == (int)ScanCounterInputMode.CounterHiWord
                        || channelTypeArray[i] == (int)ScanCounterInputMode.Counter || channelTypeArray[i] == (int)ScanCounterInputMode.Priority
                        || channelTypeArray[i] == (int)ScanCounterInputMode.PriorityCounterHiWord)
                    {
                        if (channelNumberArray[i] == triggerChannel)
                            return true;
                    }
                }
            }
            ErrorCode = (int)ErrorInfo.ErrorCode.ChannelInTrigRange;
            return false;
        }

        /// <summary>
        /// Produces one reading by running a short finite acquisition of 10 scans at maxScanRate,
        /// so ProcessChannels must have set maxScanRate first. It polls UpdateStatus until 10 scans
        /// arrive, an error occurs or timeOutValue milliseconds pass. It then reads all 10 scans
        /// into scanData in turn, leaving the last scan's values.
        /// </summary>
        public override void SingleIO(float[] scanData, double timeOutValue, out bool timedOut)
		{
			timedOut = false;

			if (!CheckChannelList())
				return;

            if (!AcquireTaskMutex(taskMutex))
				return;

            // singleScanData is reallocated to channelCount entries when it is missing or has
            // another length.
            if (singleScanData == null || singleScanData.Length != channelCount)
            {
                singleScanData = new float[channelCount];
            }

            bool overrunDummy = false;

            float scanrate = maxScanRate;
            Start(ref scanrate, 10);

            // spin while loop until scan is complete, or until timeOutValue milliseconds have
            // passed (0 or less: no limit)
            m_SingleIoStopWatch.Reset();
            m_SingleIoStopWatch.Start();
            while ((ScanCount < 10) && (ErrorCode == 0) && !timedOut)
            {
                UpdateStatus();
                timedOut = ScanCount < 10 && timeOutValue > 0 && m_SingleIoStopWatch.ElapsedMilliseconds > timeOutValue;
            }
            m_SingleIoStopWatch.Stop();

            #region added for 4.0.4 to set sampleScanTime at proper place
            // The time stamp is reset to the present after the wait, in seconds since
            // lvDateTimeSeconds.
            m_sampleScanTime = (decimal)System.DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            m_sampleScanTime = m_sampleScanTime - lvDateTimeSeconds;
            #endregion

            // check for an error
            if (ErrorCode != 0)
            {
                this.Status = GalsarenDaq.Status.Error;
            }
            else if (!timedOut)
            {
                ScanCount = 0;

                // grab the data; each scan is counted before it is read, so the overrun check
                // sees it acquired
                for (int i = 0; i < 10; i++)
                {
                    ScanCount++;
                    GetNextScanData(scanData, ref overrunDummy);
                }
            }

			// Stop ends the acquisition, and the mutex is released again even when an error or
			// timeout skipped the read.
			Stop();
            ReleaseTaskMutex(taskMutex);
        }

        /// <summary>
        /// True only for composite input type 1 with the pacer not overridden. The double block
        /// reader then converts counter low words into measurements.
        /// </summary>
        public bool CanDoInternalHardwareMeasurements
        {
            get
            {
                return isCompositeInputType == 1 && !PacerOverride;
            }
        }

        /// <summary>
        /// Maps the channel's tick-size setting to seconds; any value not listed falls back to 20
        /// microseconds. Multiplied by a tick count this gives a duration, so 500 ticks of 200 ns
        /// is 100 microseconds.
        /// </summary>
        private double GetTickSize(ChannelInfo ci)
        {
            if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick20Pt83ns)
                return 20.83e-9;
            else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick208Pt3ns)
                return 208.3e-9;
            else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick2083Pt3ns)
                return 2083.3e-9;
            else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick20833Pt3ns)
                return 20833.3e-9;
            else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick20ns)
                return 20e-9;
            else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick200ns)
                return 200e-9;
            else if (ci.ExtendedCiInfo.MeasurementTickSize == MeasurementTickSizes.CtrTick2000ns)
                return 2000e-9;
            else
                return 20000e-9; // Ctr20uS
        }
	}
}
