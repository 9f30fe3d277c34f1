/*
 * Drives analog-input acquisition for one device. AddChannel validates channel records and appends
 * them to the list. ProcessChannels turns that list into slot arrays (channelIndexes, channel and
 * scale queues) and scan-rate limits. Start uses them to launch either a hardware-paced background
 * scan into the driver buffer held by memory, or software-paced threads that fill swPacedBuffer or
 * dataBufferInXfer. UpdateStatus polls the driver and converts count and index movement into
 * ScanCount, while GetNextScanData and the GetNextScanBlock overloads read interleaved samples and
 * scale raw counts with channel limits. Start and SingleIO take taskMutex; Stop,
 * ReleaseResourcesForFiniteScan and the failure paths release it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude=false, ApplyToMembers=true)]
    public class AiDaqController : MccDaqController
    {
        /// <summary>
        /// Trigger-source value that GetTriggerChannel compares with the setting read through
        /// config item BIADTRIGSOURCE; on a match the lowest channel of the scan (firstChannel)
        /// becomes the trigger channel and supplies its limits.
        /// </summary>
        protected const int FIRST_CHANNEL_IN_SCAN = 1024;
        /// <summary>
        /// Config item number passed to CbwApi GetConfig in GetTriggerChannel to read the board's
        /// analog trigger source.
        /// </summary>
        protected const int BIADTRIGSOURCE = 209;
        /// <summary>
        /// Error code that UpdateStatus recognises during pretrigger scans: while the count is
        /// below totalCount it is either accepted with a device status of 0, trimming
        /// actualPreTrigCount, or cleared so the scan continues.
        /// </summary>
        protected const int TOOFEW = 28;

        /// <summary>
        /// Set by ProcessChannels when winBufAllocSize is 64; Start then adds the ScaleData option,
        /// and the 64-bit read paths copy those doubles without further scaling.
        /// </summary>
        protected bool    m_scaleData;
        /// <summary>
        /// Cleared by Start for each pretrigger scan; the first read call that finds it false waits
        /// for the scan to finish, copies and converts the buffer, and then sets it so that work
        /// runs once per scan.
        /// </summary>
        protected bool    pretrigDataConverted;
        /// <summary>
        /// Host copy of the whole driver buffer, totalCount samples, filled after a pretrigger scan
        /// completes and read by GetNextScanData at scanIndex.
        /// </summary>
        protected UInt16[] pretrigData;
        /// <summary>
        /// Per-sample tag array of the same length, handed to ConvertPretrigData together with
        /// pretrigData.
        /// </summary>
        protected UInt16[] pretrigChannelTags;
        /// <summary>
        /// Pretrigger length in samples passed to ConvertPretrigData: Start sets it to channelCount
        /// times the requested pretrigger scans, and UpdateStatus shrinks it when the too-few case
        /// leaves fewer samples than that.
        /// </summary>
        protected Int32   actualPreTrigCount;
        /// <summary>
        /// Device default temperature scale, read in Start when the function supports both AI and
        /// TI ranges; the 64-bit block readers convert temperature slots from it to each slot's
        /// scaleArray entry.
        /// </summary>
        protected Int32 m_tempScale;
        /// <summary>
        /// Serialises UpdateStatus so that concurrent callers, such as the pretrigger wait loops in
        /// the read methods, do not interleave driver polls with count and index updates.
        /// </summary>
        protected object updateStatusLock = new object();

        /// <summary>
        /// The setup below runs only if base construction left ErrorCode at NoErrors; otherwise
        /// trigger info, the rate table, the defaults and the task mutex are not set here and the
        /// error stays for the caller.
        /// </summary>
        public AiDaqController(Int32 deviceID )
        : base( deviceID, GalsarenDaq.FunctionType.Ai )
        {
            if ( this.ErrorCode == (Int32)ErrorInfo.ErrorCode.NoErrors ) {
                
                // Get the trigger sources and limits.
                DaqDevInfoApi.Instance.GetTriggerInfo( deviceID, ref this.triggerInfo );

                // Some devices require a lookup table to provide the AiScan rate limit.
                bool sucess = DaqDevInfoApi.Instance.RequiresScanRateLimitLookUpTable( this.deviceType );
              
                // When a lookup is required the driver supplies one limit per possible channel
                // count, so the array is sized to numberOfChannels.
                if( sucess ) {
                    Int32 [] scanLimitArray = new Int32[this.functionInfo.numberOfChannels];
                    DaqDevInfoApi.Instance.GetScanRateLookupValues( this.deviceType, scanLimitArray );

                    // Build the scan limit table.
                    for ( Int32 channelCount = 0; channelCount < this.functionInfo.numberOfChannels; ++channelCount ) {
                        // Keys start at 1: array element k holds the limit for k+1 channels, so
                        // element 2 becomes the entry for a 3-channel scan, which ProcessChannels
                        // later looks up by channelCount.
                        m_scanRateLookup.Add( channelCount + 1, scanLimitArray[channelCount] );
                    }
                }
                    
                // Scans start in basic trigger mode; SetTrigger and Start branch on this mode.
                this.m_triggerMode    = EvbeTix.TriggerMode.Basic ;
                // Multiplier that Start applies when sizing continuous buffers on devices without
                // the contiguous-memory requirement.
                this.bufferMultiplier = 32;
           
                // Set default limits.
                this.canUsePacer = true;

                
                // Allocate a new task mutex.
                String name = "MCC-Daq AiScan Dev#" + deviceID.ToString( CultureInfo.InvariantCulture );
              
                // The name depends only on the device id, e.g. device 3 gives "MCC-Daq AiScan
                // Dev#3", so every controller built for the same device asks for a task mutex of
                // the same name.
                this.taskMutex = new TaskMutex( name );
            }           
        }



        /// <summary>
        /// Recomputes maxScanRate, a per-scan rate, for the given mode. Mode 0 gets an aggregate
        /// limit from the device info API and divides it by channelCount, e.g. 100000 samples/s
        /// over 4 channels gives 25000 scans/s; any other mode restores the value ProcessChannels
        /// saved in maxScanRate_original, so ProcessChannels must have run first. Ec1608gendef
        /// boards are left unchanged.
        /// </summary>
        public override void RefreshScanRateLimits( Int32	mode, Int32	samples )
        {		
            Single scanRateMax;

            if ( this.deviceType == (Int32)MccBoard.Ec1608gendef.BoardType ) {
                return;
            }

		    // Use the burst mode scan rate max.
		    if ( mode == 0 ) {
			    // Starts from the device's aggregate throughput, which is shared by all channels
			    // in the scan.
			    scanRateMax = this.FunctionInfo.maxThroughput;

                if ( DaqDevInfoApi.Instance.RequiresScanRateCalculation( this.deviceType ) ) {
                    // For devices whose limit is calculated, the aggregate is rebuilt from the
                    // current per-scan limit, e.g. 20000 scans/s times 3 channels gives 60000, so
                    // the API receives an aggregate in both cases.
                    scanRateMax = this.maxScanRate * this.channelCount;
                }

                // The API may lower the aggregate according to mode, channel count and the
                // requested number of samples.
                scanRateMax = DaqDevInfoApi.Instance.RefreshBurstIOScanRateLimits( this.deviceType, mode, this.channelCount, scanRateMax, samples );	
                // Converts back to a per-scan rate; channelCount comes from ProcessChannels, and
                // because the division is in floating point a zero count yields infinity rather
                // than an exception.
                this.maxScanRate = scanRateMax/this.channelCount;
            }

            // Use the original scan rate max calculated from channel count
		    // and max throughput supported by the device.
		    else{
			    // Any non-zero mode undoes an earlier mode-0 refresh by restoring the limit
			    // computed in ProcessChannels.
			    this.maxScanRate = this.maxScanRate_original;		
		    }
        }


        // Determine if the s/w can handle this scan in burst mode.
        public override void CheckBurstIO( Int32   samples, Single rate )
        {
            // Both lookups use the number of listed channels; a returned FIFO size of 0 or less
            // means no burst buffer is available for this scan.
            Int32 bufferSize = DaqDevInfoApi.Instance.GetBurstIOFifoSize( this.deviceType, this.ChannelInfoList.Count, samples );
            // maxBurstRate is stored whatever the decision below; ProcessChannels uses it as
            // maxScanRate when m_burstIO is set.
            this.maxBurstRate = DaqDevInfoApi.Instance.GetMaxBurstRate( this.deviceType, this.ChannelInfoList.Count );
               
            // No buffer size available, don't use Burst IO.
            if ( bufferSize <= 0 ) {
                this.m_burstIO = false;
            }
            // Use burst IO when samples are requested, the rate exceeds the hardware paced
            // rate and the whole scan fits into the burst buffer.
            else if ( (samples > 0)
               && (rate > FunctionInfo.maxHWPacedRate/ this.ChannelInfoList.Count ) 
               && ( (Int32)this.ChannelInfoList.Count * samples <= bufferSize ) ) {
                    // Example: 2 channels, 1000 samples and a 4096-sample FIFO fit (2000 ≤ 4096),
                    // so burst IO is chosen if the rate is above half of maxHWPacedRate.
                    this.m_burstIO = true;
            }
            else {
                // Continuous requests (samples 0), rates at or below the per-channel paced rate,
                // and scans larger than the FIFO all use the normal paced path.
                this.m_burstIO = false;
            }

        }

        /// <summary>
        /// Turns the channel list into the slot layout and rate limits that Start and the read
        /// methods use. It finds firstChannel and lastChannel, flags whether channel numbers or
        /// scales need a driver queue, sizes channelCount as either the list length (queue devices)
        /// or the span of channel numbers, and fills channelIndexes so each slot points at its list
        /// entry or -1. It then loads the queues, picks maxScanRate and minScanRate by device
        /// capability, saves the result and calls the base version.
        /// </summary>
        public override void ProcessChannels()
        {
            // Check channel list.
            if ( !CheckChannelList() ) return;
            
            // Find the low and high channel number
            // Find the channel queue requirement
            // Find the scale queue requirement
            this.firstChannel = Int32.MaxValue;
            // Sentinels: the first listed channel replaces both, so a single channel 5 gives
            // firstChannel = lastChannel = 5.
            this.lastChannel = Int32.MinValue;
            // Expected next channel number; it is pre-incremented at each step and not
            // resynchronised to the actual channel, so after one gap every later entry also
            // mismatches, which only sets the same flag again.
            Int32 lastChannelInList = 0;
            // Scale of the first entry; every later entry is compared with it, not with its
            // neighbour.
            Int32 lastScaleInList   = 0;


            // A 64-bit buffer means the driver returns scaled doubles, so ScaleData is requested;
            // other sizes return raw integer counts that the readers scale.
            if ( this.functionInfo.winBufAllocSize == 64 ) { // send single
                this.m_scaleData = true;
            }
            else {
                this.m_scaleData = false; // send int32
            }
            

            // One pass over the list gathers the bounds and both queue flags.
            for ( Int32 channelIndex = 0; channelIndex < this.ChannelInfoList.Count; ++channelIndex ) {
                if ( this.firstChannel > this.ChannelInfoList[channelIndex].Channel ) {
                    this.firstChannel = this.ChannelInfoList[channelIndex].Channel;
                }

                if ( this.lastChannel < this.ChannelInfoList[channelIndex].Channel ) {
                    this.lastChannel = this.ChannelInfoList[channelIndex].Channel;
                }

                if ( channelIndex == 0 ) {
                    lastChannelInList = this.ChannelInfoList[channelIndex].Channel;
                    lastScaleInList   = this.ChannelInfoList[channelIndex].Scale;
                }
                else {
                    // Example: channels 0, 1, 3 — at index 2 the expected number is 2 but the
                    // entry is 3, so a channel queue is flagged. Both flags are only ever set in
                    // this loop, never cleared.
                    if (this.ChannelInfoList[channelIndex].Channel != ++lastChannelInList) {
                        this.channelQueueRequired = true;
                    }
                    // Any scale differing from the first one requires a scale queue.
                    if ( this.ChannelInfoList[channelIndex].Scale != lastScaleInList ) {
                        this.scaleQueueRequired = true;
                    }
                }
            }

           
            // Check for winbuf format requirements.
            if ( this.functionInfo.chanParityRequired ) {
                // Channel parity and the contiguous-memory requirement both force a contiguous
                // driver buffer.
                this.memory.IsContiguous = true;
            }          
            if ( this.functionInfo.contigMemoryRequired ) {
                this.memory.IsContiguous = true;
            }


            // Determine the channel array size.
            if ( this.functionInfo.channelQueueSupport ||
                  this.functionInfo.scaleQueueSupport && !this.functionInfo.queueRequiresContiguousChannels ) {
                    // Channel-queue devices, or scale-queue devices without the contiguity rule,
                    // scan exactly the listed channels, so there is one slot per entry.
                    this.channelCount = this.ChannelInfoList.Count;
            }
            else {
                // Otherwise the hardware sweeps every channel from firstChannel to lastChannel,
                // e.g. channels 2 and 5 give 4 slots, two of which (3 and 4) are not in the list.
                this.channelCount = this.lastChannel - this.firstChannel + 1;
            }


            // Make room for the channel index array.
            this.channelIndexes = new Int32[this.channelCount];


            // Create the channel queue and scale queue arrays.
            if ( this.functionInfo.channelQueueSupport || this.functionInfo.scaleQueueSupport ) {
                // Both queues get one entry per slot; they exist only for queue-capable devices,
                // and Start loads them only when a queue flag was raised.
                this.channelQueue = new short[this.channelCount];
                this.scaleQueue = new short[this.channelCount];
            }

            for ( Int32 iChan = 0; iChan < this.channelCount; ++iChan ) {
                // -1 marks a slot with no list entry; readers still step over its buffer sample
                // but write nothing for it.
                this.channelIndexes[iChan] = -1;
		
                if ( this.functionInfo.channelQueueSupport
                || (this.functionInfo.scaleQueueSupport && !this.functionInfo.queueRequiresContiguousChannels) ) {

                    // Keep track of locations reserved for queued and non-queued channels.
                    if (this.ChannelInfoList[iChan].DataIndex >= 0 ) {
                        // In queue mode slot i is list entry i itself, provided that entry has a
                        // non-negative data index.
                        this.channelIndexes[iChan] = iChan;
                    }

                    // Load the channel queue array.
                    if ( this.functionInfo.scaleQueueSupport ) {
                        // The channel queue is filled only when scaleQueueSupport is set; with
                        // channelQueueSupport alone its entries stay 0.
                        this.channelQueue[iChan] = (short) this.ChannelInfoList[iChan].Channel;
                    }
                }
                else {	// Contiguous scale queue and non-queue channels.

                    // In sweep mode slot i is physical channel firstChannel + i.
                    Int32 chan = iChan + this.firstChannel;

                    // Linear search for the list entry with that channel; if several match, the
                    // last one wins. Example: firstChannel 2, slot 1 is channel 3, and an unlisted
                    // channel 3 leaves the slot at -1.
                    for ( Int32 index = 0; index < this.ChannelInfoList.Count; index++ ) {
                        if ( this.ChannelInfoList[index].DataIndex >= 0 
                          && this.ChannelInfoList[index].Channel == chan ) {
                            this.channelIndexes[iChan] = index;
                        }
                    }

                    if ( this.functionInfo.scaleQueueSupport ) {
                        // The swept channel number is queued even for unlisted slots, so the queue
                        // matches the hardware sweep.
                        this.channelQueue[iChan] = (short) chan;
                    }
                }

                // Load the scale queue array.
                if ( this.functionInfo.scaleQueueSupport ) {
                    // On Ec1608gendef boards the scale is taken from list entry iChan directly,
                    // without going through channelIndexes.
                    if ( this.deviceType == (Int32)MccBoard.Ec1608gendef.BoardType ) {
                        this.scaleQueue[iChan] = (short)this.ChannelInfoList[iChan].Scale;
                    }
                    else if ( this.channelIndexes[iChan] >= 0 ) { 
                        // When AI and TI ranges are both supported, a positive Mask (copied from
                        // the range lookup in AddChannel) is loaded instead of the scale code.
                        if( this.functionInfo.supportsAiAndTiRanges && this.ChannelInfoList[this.channelIndexes[iChan]].Mask > 0 ) {
                            this.scaleQueue[iChan] = (short) this.ChannelInfoList[this.channelIndexes[iChan]].Mask;
                        }
                        else {
                            this.scaleQueue[iChan] = (short) this.ChannelInfoList[this.channelIndexes[iChan]].Scale;
                        }
                    }
                    else {
                        // Unlisted slots in a swept range still need a scale entry, so they reuse
                        // the first channel's scale.
                        this.scaleQueue[iChan] = (short) this.ChannelInfoList[0].Scale;
                    }
                }
            }

            // Rate limit selection is a priority chain: burst, contiguous memory, lookup table,
            // calculated, hardware pacer, software pacing. Only the first matching branch applies,
            // and only the last two set minScanRate, so the others keep its earlier value.
            if ( this.m_burstIO ) {
                this.maxScanRate = this.maxBurstRate;
            }
            // The maximum scan rates for contigMemoryRequired requiring devices
            //  are device and channel count independent.
            else if ( this.functionInfo.contigMemoryRequired ) {
                // With fewer than 3 channels the aggregate throughput is not divided. With more,
                // e.g. maxHWPacedRate 100000, maxThroughput 500000 and 4 slots, the limit is
                // min(100000, 125000) = 100000.
                if ( this.ChannelInfoList.Count < 3 ) {
                    this.maxScanRate = Math.Min( this.functionInfo.maxHWPacedRate, this.functionInfo.maxThroughput );
                }
                else {
                    this.maxScanRate = Math.Min( this.functionInfo.maxHWPacedRate,(this.functionInfo.maxThroughput / channelCount ));
                }
            }
            // Get scan rate max from the look-up table
            else if ( m_scanRateLookup.Count > 0 ) {
                // TryGetValue writes 0 when channelCount is not a key, which also pulls
                // minScanRate down to 0 at the clamp below.
                m_scanRateLookup.TryGetValue( this.channelCount, out this.maxScanRate );	
            }
            // Get the scan rate limit via a function call.
            else if ( DaqDevInfoApi.Instance.RequiresScanRateCalculation( this.deviceType ) ) {
                // The calculation receives the actual channel numbers of the list, in list order.
                Int32[] chans = new Int32[this.ChannelInfoList.Count]; 
                for ( Int32 i = 0; i< chans.Length; ++i ) {
                    chans[i]= this.ChannelInfoList[i].Channel;
                }

                // The device info API computes the limit from the board type, device and that
                // channel list.
                this.maxScanRate = (Single)DaqDevInfoApi.Instance.GetCalculatedScanRate( this.deviceType, deviceID, chans, chans.Length );
            }

            // Devices which support the hardware pacer.
            else if ( this.FunctionInfo.pacerSupport && !this.pacerOverride ) {
                // Example: maxHWPacedRate 100000, maxThroughput 200000 and 3 slots give
                // min(100000, 66666.67); limits of 1000 or more drop their fraction, so this
                // becomes 66666, while lower limits keep fractions.
                this.maxScanRate = Math.Min( this.functionInfo.maxHWPacedRate,( this.functionInfo.maxThroughput/channelCount ));
                if ( this.maxScanRate >= 1000.0f ) {
                    this.maxScanRate = (float) Math.Truncate( (Double)this.maxScanRate );
                }
                // Hardware-paced scans take their lower bound from the device's minimum paced
                // rate.
                this.minScanRate = this.functionInfo.minHWPacedRate;
            }
            // Devices which only support software paced scans.
            else {
                // For any channelCount of 1 or more the second operand is the smaller, so this is
                // the software rate divided by the slot count, e.g. 1000 over 4 gives 250.
                this.maxScanRate = Math.Min( this.functionInfo.maxSWPacedRate,
                    (this.functionInfo.maxSWPacedRate/this.channelCount) );

                this.minScanRate = this.functionInfo.minSWPacedRate;
            }

            // Keeps the range non-empty: a minimum above the maximum is pulled down to it.
            if ( this.minScanRate > this.maxScanRate ) {
                this.minScanRate = this.maxScanRate;
            }


            // Saved so RefreshScanRateLimits can restore this limit after a burst-mode refresh.
            this.maxScanRate_original = this.maxScanRate;

            // The base class runs after the limits and slot arrays are in place.
            base.ProcessChannels();

        } // ProcessChannels() 

        // Set the trigger conditions & limits (if used).
        public override Int32 SetTrigger()
        {
            // Translates the current basic or gated trigger settings into a driver action code
            // plus lower and upper limit counts, and sends them through ulSynchronizer.SetTrigger;
            // counts come from GetTriggerCount. Limits not needed by a case stay 0. Trigger type
            // None returns NoErrors without programming the driver, and an unknown mode returns
            // BadTriggerChan.
            Int32  chanType         = 0;
            UInt16 upperLimitCount  = 0;
            UInt16 lowerLimitCount  = 0;

            // Usb7204gendef boards skip trigger programming entirely and report success.
            if( this.deviceType == (Int32) MccBoard.Usb7204gendef.BoardType ) {
               return (Int32) ErrorInfo.ErrorCode.NoErrors ;
            }

            // Basic trigger mode
            if( this.m_triggerMode ==  TriggerMode.Basic ) {

                // Digital edge trigger.
                if( this.m_basicTrigger.Type == BasicTriggerType.DigitalEdge ) {

                    // Digital edge triggers need no limits, only the rising or falling action.
                    if( this.m_basicTrigger.Edge == TriggerEdge.Rising ) {
                        chanType = (Int32) ErrorInfo.Action.TrigRising;
                    }
                    else {
                        chanType = (Int32) ErrorInfo.Action.TrigFalling;
                    }
                }
                else if ( this.m_basicTrigger.Type == BasicTriggerType.DigitalLevel ) {

                    // Any digital level other than Low is treated as high.
                    if( this.m_basicTrigger.DigitalLevel == DigitalLevel.Low) {
                        chanType = (Int32) ErrorInfo.Action.TrigLow;
                    }
                    else {
                        chanType = (Int32) ErrorInfo.Action.TrigHigh;
                    }
                }
                
                // Analog edge trigger.
                else if( this.m_basicTrigger.Type == BasicTriggerType.AnalogEdge ) {
                    // PmdMiniDigIoinProductId boards use amplitude triggers with a window. The
                    // width is 1.5 times maxCount/2/100 in counts: with maxCount 4095, 4095/2/100
                    // = 20 in integer division, and 20 + 10 = 30 counts.
                    if ( this.deviceType == (Int32) MccBoard.PmdMiniDigIoinProductId.BoardType ) {
                        UInt16 windowWidthCountDivertHalf = Convert.ToUInt16( (Int32)this.functionInfo.maxCount/2/100 );
                        UInt16 windowWidthCount = (UInt16) (windowWidthCountDivertHalf + (windowWidthCountDivertHalf/2));

                        if( this.m_basicTrigger.Slope == TriggerSlope.Rising ) {
                            chanType = (Int32) ErrorInfo.Action.TrigAboveAmp;
                            // Rising: the window runs from the width (30 counts in that example)
                            // below the level count up to the level count.
                            lowerLimitCount = (UInt16) (this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogLevel ) - windowWidthCount);
                            upperLimitCount = this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogLevel );
                        }
                        else if( this.m_basicTrigger.Slope == TriggerSlope.Falling ) {
                            // Falling: the window starts at the level count and extends the same
                            // width above it.
                            chanType = (Int32) ErrorInfo.Action.TrigBelowAmp;
                            lowerLimitCount = this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogLevel );
                            upperLimitCount = (UInt16) (this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogLevel ) + windowWidthCount);
                        }
                    }
                    else {
                        // Other boards use plain threshold actions: rising sets only the upper
                        // count and falling only the lower, the other staying 0.
                        if( this.m_basicTrigger.Slope == TriggerSlope.Rising ) {
                            chanType = (Int32) ErrorInfo.Action.TrigAbove;
                            lowerLimitCount = 0;
                            upperLimitCount = this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogLevel );
                        }
                        else if( this.m_basicTrigger.Slope == TriggerSlope.Falling ) {
                            chanType = (Int32) ErrorInfo.Action.TrigBelow;
                            lowerLimitCount = this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogLevel );
                        }
                    }
                }

                // Analog slope trigger
                else if( this.m_basicTrigger.Type == BasicTriggerType.AnalogSlope ) {
                    
                    // A slope setting that is neither rising nor falling leaves the action code 0
                    // while the limits are still computed and sent.
                    if( this.m_basicTrigger.AnalogSlopeTriggerSlope == TriggerSlope.Rising ) {
                        chanType = (Int32) ErrorInfo.Action.TrigAboveAmp;
                    }
                    else if( this.m_basicTrigger.AnalogSlopeTriggerSlope == TriggerSlope.Falling ) {
                        chanType = (Int32) ErrorInfo.Action.TrigBelowAmp;
                    }

                    // The low and high slope levels become the lower and upper counts.
                    lowerLimitCount = this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogSlopeTriggerLowLevel );
                    upperLimitCount = this.GetTriggerCount( (Single) this.m_basicTrigger.AnalogSlopeTriggerHighLevel );
                }
                
                // None
                else if ( this.m_basicTrigger.Type == BasicTriggerType.None ) {
                    // No trigger: nothing is sent to the driver.
                    return (Int32) ErrorInfo.ErrorCode.NoErrors;
                }

                // The driver's result is returned unchanged; Start stores it in ErrorCode.
                return this.ulSynchronizer.SetTrigger( this.deviceID, chanType, lowerLimitCount, upperLimitCount );
            }
            // Gated trigger mode.
            else if ( this.m_triggerMode == TriggerMode.Gated ) {


                // Gated digital level: only the action changes, both limits stay 0.
                if ( this.m_gatedTrigger.Type == GatedTriggerType.DigitalLevel ) {
                    if ( this.m_gatedTrigger.DigitalLevel ==  GatedDigitalTriggerSense.GateLow ) {
                        chanType = (Int32) ErrorInfo.Action.GateLow;
                    }
                    else {
                        chanType = (Int32) ErrorInfo.Action.GateHigh;
                    }
                }

                // Above or below an analog level.
                else if ( this.m_gatedTrigger.Type == GatedTriggerType.AnalogLevel ) {
                    // GateAbove sets only the upper count and GateBelow only the lower one.
                    if (this.m_gatedTrigger.Position == Position.GateAbove) {
                        chanType = (Int32)ErrorInfo.Action.GateAbove;

                        // Calculate trigger positions for device
                        upperLimitCount = this.GetTriggerCount( (Single) this.m_gatedTrigger.AnalogLevel  );
                    }
                    else {
                        chanType = (Int32)ErrorInfo.Action.GateBelow;

                        // calc Low for device trig positions
                        lowerLimitCount = this.GetTriggerCount( (Single) this.m_gatedTrigger.AnalogLevel );
                    }
                }

                else if ( this.m_gatedTrigger.Type == GatedTriggerType.AnalogHysteresis ) {

                    // Hysteresis direction picks the action; the low and high thresholds become
                    // the two counts.
                    if ( this.m_gatedTrigger.Hysteresis == Hysteresis.Positive ) {
                        chanType = (Int32)ErrorInfo.Action.TrigGatePos;
                    }
                    else {
                        chanType = (Int32)ErrorInfo.Action.TrigGateNeg;
                    }

                    // Calculate trigger positions for device.
                    lowerLimitCount = this.GetTriggerCount( (Single) this.m_gatedTrigger.LowThreshold );
                    upperLimitCount = this.GetTriggerCount( (Single) this.m_gatedTrigger.HighThreshold );
                }

                else if ( this.m_gatedTrigger.Type == GatedTriggerType.AnalogWindow ) {

                    // Inside or outside the window selects the action; the bottom and top become
                    // the counts.
                    if ( this.m_gatedTrigger.When == TriggerWhen.InsideWindow ) {
                        chanType = (Int32)ErrorInfo.Action.TrigWinIn;
                    }
                    else {
                        chanType = (Int32)ErrorInfo.Action.TrigWinOut;
                    }

                    // Calc bottom & top for device trig positions.
                    lowerLimitCount = this.GetTriggerCount( (Single) this.m_gatedTrigger.WindowBottom);
                    // The window top is clamped to triggerInfo.maxCount, so it cannot exceed the
                    // largest count the trigger accepts.
                    upperLimitCount = (UInt16) Math.Min( (Int32) this.GetTriggerCount( (Single) this.m_gatedTrigger.WindowTop),
                                                    this.triggerInfo.maxCount );
                }

                // No trigger mode not used with gated triggering.
                else if ( this.m_gatedTrigger.Type == GatedTriggerType.None ) {
                    // None under gated mode also programs nothing.
                    return (Int32) ErrorInfo.ErrorCode.NoErrors;
                }

                return this.ulSynchronizer.SetTrigger( this.deviceID, chanType, lowerLimitCount, upperLimitCount );
            }
            
            // Unknown trigger mode.
            else {
                // Neither basic nor gated: reported as a bad trigger channel.
                return (Int32)ErrorInfo.ErrorCode.BadTriggerChan;
            }
        }

        /// <summary>
        /// Finds the analog trigger channel and returns its number with its lower and upper limits,
        /// or -1 with both limits 0 when none applies. IOtechDesigned devices take the channel from
        /// the composite start trigger, or else the stop trigger, when its type is AnalogSW. Other
        /// devices read the trigger source from board config: FIRST_CHANNEL_IN_SCAN selects
        /// firstChannel, and a non-negative source is used only under the GetSignal condition
        /// below.
        /// </summary>
        protected override Int32 GetTriggerChannel( out Single lowerLimit, out Single upperLimit )
        {
		
            // Defaults returned when no trigger channel is found.
            Int32 trigSource = -1;
            Int32 triggerChannel = -1;
            lowerLimit = 0.0f;
            upperLimit = 0.0f;


            if ( IOtechDesigned ) {
                
                // The start trigger takes precedence; the stop trigger is consulted only if the
                // start type is not AnalogSW.
                if ( this.CompositeTrigger.Start.Type == CompositeStartTriggerType.AnalogSW ) {
                    triggerChannel = this.CompositeTrigger.Start.TriggerChannel;
                }
                else if ( this.CompositeTrigger.Stop.Type == CompositeStopTriggerType.AnalogSW ) {
                    triggerChannel = this.CompositeTrigger.Stop.TriggerChannel;
                }

                 // Get the channel limits.
                if ( triggerChannel >= 0) {
                    // Limits come from the first list entry whose channel matches; if none
                    // matches, the channel number is still returned with 0 limits.
                    for ( Int32 channel = 0; channel < (Int32) this.channelCount; ++ channel ) {
                        if ( this.channelInfoList[channel].Channel == triggerChannel ) {
                            lowerLimit = this.channelInfoList[channel].LowerLimit;
                            upperLimit = this.channelInfoList[channel].UpperLimit;
                            break;
                        }
                    }
                }
            }
            else {
                // Get the analog trigger source.
                if(  CbwApi.Instance.GetConfig( (Int32) InfoType.BoardInfo, this.deviceID, 0, BIADTRIGSOURCE, ref trigSource )
                    == (Int32) ErrorInfo.ErrorCode.NoErrors ) {

                        // Trigger on the first channel in the scan.
                        if ( trigSource == FIRST_CHANNEL_IN_SCAN ) {
                            // firstChannel is the lowest listed channel from ProcessChannels, so
                            // this finds its entry and returns that channel with its limits.
                            for ( Int32 channel = 0; channel < (Int32) this.channelCount; ++ channel ) {
                                if ( this.channelInfoList[channel].Channel == this.firstChannel ) {
                                    triggerChannel = (Int32) this.channelInfoList[channel].Channel;
                                    lowerLimit = channelInfoList[channel].LowerLimit;
                                    upperLimit = channelInfoList[channel].UpperLimit;
                                    break;
                                }
                            }
                        }
                        else if ( trigSource >= 0 ) {	// External analog trigger source.
                                Int32 type = 0;
                                Int32 number = 0;
                                // The external source becomes the trigger channel only when
                                // GetSignal returns a non-zero code for the start-trigger input
                                // and the device info API reports support for a trigger channel
                                // without aux routing.
                                if ( 0 != ulSynchronizer.GetSignal( this.deviceID, GalsarenDaq.Direction.SignalIn, GalsarenDaq.Signal.StartTrig, 0, ref type, ref number )
                                    && DaqDevInfoApi.Instance.SupportsTriggerChannelWithoutAuxSignalRouting( this.deviceType ) ) {  // Does not require routing context.

                                    // The source number is kept even if no list entry matches, in
                                    // which case the limits stay 0.
                                    triggerChannel = trigSource;
                                    for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                                        if ( this.channelInfoList[channel].Channel == triggerChannel ) {
                                            triggerChannel = this.channelInfoList[channel].Channel;
                                            lowerLimit = channelInfoList[channel].LowerLimit;
                                            upperLimit = channelInfoList[channel].UpperLimit ;
                                            break;
                                        }
                                    }
                                }
                        }
                }
            }      
            // -1 tells GetTriggerCount to keep its own range limits.
            return triggerChannel;
        }

        /// <summary>
        /// Converts an analog trigger level in volts to a device count. The range comes from the
        /// device's analog TrigRange resource for external triggers, otherwise from the first list
        /// entry, and is replaced by the trigger channel's own limits when GetTriggerChannel finds
        /// one. Resolution is maxCount + 1, or 4096 on IOtechDesigned devices without pretrigger. A
        /// level equal to the upper limit maps to maxCount; if both range limits are 0 the result
        /// is 0.
        /// </summary>
        private UInt16 GetTriggerCount(Single analogLevel)
        {
		Int32	trigChannel;
		Single	upperLimitVoltage=0.0f, lowerLimitVoltage=0.0f;
        UInt16 countValue = 0;
		

        // External triggers use the first TrigRange resource of this device whose mask is the
        // analog discriminator; if none matches both limits stay 0 and no count is computed.
        if ( this.IsExternalTrigger() ) {
            for ( Int32 i = 0; i < resourceInfos.Length; ++i ) {
                if ( resourceInfos[i].deviceID == this.deviceID && resourceInfos[i].type == GalsarenDaq.ResourceType.TrigRange
                    && resourceInfos[i].mask == (Int32) BoardInfo.DiscriminatorMask.Analog ) {  
                    upperLimitVoltage = resourceInfos[i].upperLimit;
                    lowerLimitVoltage = resourceInfos[i].lowerLimit;
                    break;
                }
            }
        }
        else {		
           // Internal triggers start from the first list entry's limits.
           upperLimitVoltage = this.ChannelInfoList[0].UpperLimit;
           lowerLimitVoltage = this.ChannelInfoList[0].LowerLimit;
        }
	    // TrigRange is valid for A/D type devices only
	    if (0.0 != lowerLimitVoltage || 0.0 != upperLimitVoltage ) {

            // get resolution
            Single deviceResolution = (Single) (this.triggerInfo.maxCount + 1);
            // Resolution is the number of distinct counts, e.g. maxCount 4095 gives 4096.
            if ( this.IOtechDesigned && this.preTriggerCount == 0) {
                deviceResolution = 4096;
            }

            // get trigger channel limits
            Single trigLowerLimit, trigUpperLimit;
            // The trigger channel's limits override the ones above whenever a channel is found,
            // including for external triggers.
            trigChannel = GetTriggerChannel(out trigLowerLimit, out trigUpperLimit);
            if (trigChannel >= 0) {
                // use actual trigger channel limits
                lowerLimitVoltage = trigLowerLimit;
                upperLimitVoltage = trigUpperLimit;
            }

		    // Find count value equivalent of given voltage
		    // V = ( (H-L)*N + L*R )/R, N = (V*R - L*R)/(H-L)

		    //Bipolar
		    if (lowerLimitVoltage < 0.0f) {
                // The top of the range would compute to one past maxCount (±10 V: 2048 +
                // 10*4096/20 = 4096), so it is pinned to maxCount.
                if ( analogLevel == upperLimitVoltage ) { // at max scale.
                    countValue = (UInt16) this.TriggerInfo.maxCount;
                }
                else { //calc
                    Single zeroReference = deviceResolution/2;
                    // Bipolar ranges put zero at half the resolution. Example: ±10 V, resolution
                    // 4096, level 2.5 V gives 2048 + 2.5*4096/20 = 2560.
                    countValue = (UInt16)( zeroReference + analogLevel*deviceResolution/(upperLimitVoltage - lowerLimitVoltage));
                }
		   }

            // Unipolar
            else {
                if (analogLevel == upperLimitVoltage) { // at max scale.
                    countValue = (UInt16) this.TriggerInfo.maxCount;
                }
                else { // calc.
                    // Unipolar ranges scale from zero without subtracting the lower limit: 0 to 10
                    // V, resolution 4096, level 5 V gives 5*4096/10 = 2048.
                    countValue = (UInt16)(analogLevel*deviceResolution/(upperLimitVoltage - lowerLimitVoltage));
                }
            }
    	}
        
        // 0 when no usable range was found.
        return countValue;
    }

    /// <summary>
    /// The device info API supplies a rate-dependent packet size; a positive value is used,
    /// otherwise the base class decides.
    /// </summary>
    protected override Int32 GetPacketSize(Single rate) 
    {
	    // Check to see if a look up table is required to retrieve the packet size.
	    Int32 packetSize = DaqDevInfoApi.Instance.GetDynamicPacketSize( this.deviceType, rate );

	    if( packetSize > 0 ) {
		    return packetSize;
        }
	    else {
            return base.GetPacketSize( rate );
        }
    }

    // Start acquiring data.
    public override void Start( ref Single scanRate, Int32 numberOfScans )
    {
          // Starts a scan and writes the rate actually used back through scanRate. Hardware-paced
          // devices check the rate, size and allocate the driver buffer, load queues and trigger,
          // then call APretrig or AiScan and record start times; software-paced devices start
          // scan-loop threads instead. The task mutex taken below stays held on success and is
          // released on each failure return of the paced path. initialized is set only when no
          // early return occurs.
          if ( !this.OkToStart() ) return;
        
        // Check channel list.
        if ( !CheckChannelList() ) return;

        // Becomes true for fractional rates on devices that support high-resolution rates.
        Boolean useHiResRate = false;
        GalsarenDaq.Status currentStatus = GalsarenDaq.Status.Idle;

        // The base start runs first; any error it records stops here, before the mutex is taken,
        // so nothing needs releasing.
        base.Start( ref scanRate, numberOfScans );

        // Check for possible errors.
        if( this.ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) { 
            return; 
        }


        // Try to acquire exclusive access to the task.
        // There is one acquire per instance of the task, an instance
        // may acquire more than one time (Task could be the same as the instance).
        if ( !AcquireTaskMutex( taskMutex ) ) {
                // Without exclusive access the start ends before any state is changed.
                return; 
        }
            
        // Keeps the requested rate; the software path and the high-resolution conversion read it
        // later.
        this.scanRate = scanRate;

      
        // Hardware pacing unless the device lacks a pacer or pacerOverride forces software pacing.
        if( this.FunctionInfo.pacerSupport && !this.pacerOverride) {

            // Example: 12.5 scans/s on a hi-res device takes the hi-res path; otherwise the
            // integer driver rate is the truncated request but at least 1, so 99.9 becomes 99 and
            // 0.4 becomes 1.
            if ( ( this.scanRate%1 ) > 0 
                    && this.FunctionInfo.supportsHiResRate ) {
                useHiResRate = true;
            }
            else {
                 this.daqScanRate = Math.Max( (Int32) (Math.Truncate( (Double) scanRate )), 1 ); 
            }

            usingPacer = true;

            // Learn if this scan is possible in BurstIO mode.
            Int32 bufferSize = DaqDevInfoApi.Instance.GetBurstIOFifoSize( this.deviceType, this.channelCount, numberOfScans );

            // The rate check is skipped in burst mode and on Ec1608gendef boards. When
            // maxThroughput exceeds maxHWPacedRate the request is compared with maxHWPacedRate
            // itself; otherwise with maxHWPacedRate per slot, e.g. 100000 over 4 slots rejects
            // anything above 25000 scans/s.
            if ( !this.m_burstIO && this.deviceType != (Int32) MccBoard.Ec1608gendef.BoardType ) {
                if ( this.functionInfo.maxThroughput > this.functionInfo.maxHWPacedRate ) {
                    if ( scanRate > this.functionInfo.maxHWPacedRate ) {
                        this.ErrorCode = (Int32) ErrorInfo.ErrorCode.RateTooFast; 

                        // The supported per-scan rate is published in maxScanRate before returning
                        // RateTooFast, and the mutex is released because no scan will run.
                        this.maxScanRate = this.functionInfo.maxHWPacedRate / this.channelCount;

                        // Release exclusive task access.
                        this.ReleaseTaskMutex( this.taskMutex );

                        return;
                    }
                }
                else if ( scanRate > (Single) (this.functionInfo.maxHWPacedRate / this.channelCount) ) {
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.RateTooFast; 

                    // Same reporting and release as the branch above.
                    this.maxScanRate = this.functionInfo.maxHWPacedRate / this.channelCount;

                    // Release exclusive task access.
                    this.ReleaseTaskMutex( this.taskMutex );

                    return;
                }
            }


            Int32 packetSize;
            // Packet size for the integer driver rate; it rounds the pretrigger buffer and sizes
            // continuous buffers.
            packetSize = this.GetPacketSize( daqScanRate );

            // Calculate the pretrigger count.
            if ( this.m_triggerMode == TriggerMode.Basic ) {
                // Pretrigger length in samples: 100 pretrigger scans on 4 slots gives 400. Only
                // basic mode sets it; in gated mode preTriggerCount keeps whatever value it
                // already held.
                this.actualPreTrigCount = this.preTriggerCount = this.channelCount * this.m_basicTrigger.PretriggerCount;
            }


            // Every hardware-paced scan runs in the background; the other option bits are OR-ed in
            // below.
            this.options = GalsarenDaq.Options.Background;
          
            // Calculate the total buffer size required.
            if( this.preTriggerCount > 0 ) {
                Int32 packets;
                Single numberOfChannels;

                numberOfChannels = (Single) this.channelCount; 
                // Pretrigger buffers are rounded up to whole packets: 1000 scans on 3 slots with
                // 256-sample packets needs ceil(3000/256) = 12 packets, 3072 samples. The
                // requested scan count is kept separately so UpdateStatus can cap ScanCount at it.
                packets = (Int32) Math.Ceiling( numberOfScans * numberOfChannels/packetSize );
                this.totalCount = packetSize*packets;
                this.m_requestedTotalCountForPretrig = numberOfScans;
            }
            else if ( numberOfScans > 0 ) {
                // Finite scans need exactly scans times slots samples.
                this.totalCount = numberOfScans * this.channelCount;
            }
            else {	// Continuous scan.
                // Continuous scans wrap around the buffer.
                this.options |= GalsarenDaq.Options.Continuous;

                // At the slowest scan rates, allow enough resource
                // to read 10 seconds worth of data without wrapping.
                Int32 packets;

                // Slow continuous scans (rate not above minBufferSize) get enough packets to hold
                // minBufferSize samples, e.g. 10000 over 256-sample packets on 2 slots needs
                // ceil(10000/512) = 20 packets; faster scans start from 10.
                if ( scanRate <= this.functionInfo.minBufferSize ) {
                    packets = (Int32) Math.Ceiling(this.functionInfo.minBufferSize/((Single)packetSize*(Single)this.channelCount));
                }
                else {
                    packets = 10;
                }

	          	if ( this.functionInfo.contigMemoryRequired ) { //1608
                    // Contiguous-memory devices use 8 times the packet total, capped at
                    // channelCount * 4 * 1048576 samples.
                    this.totalCount = 8 * packets * (packetSize * this.channelCount);
 
                    // Reset for Pre scan counter overflow and packetCount being updated once 
                    this.totalCount = Math.Min( 4*this.channelCount*1048576, this.totalCount );
                }
                else {
                    // Other devices use bufferMultiplier times the packet total and double it
                    // until it holds at least 2 s of data: 100000 scans/s on 2 slots needs 400000,
                    // so 32*10*256*2 = 163840 doubles to 327680 and then 655360.
                    this.totalCount = bufferMultiplier * (packets * (packetSize * this.channelCount));					 

                    // Extra buffer space for faster sample rates.
                    while ( this.totalCount < 2* scanRate * channelCount ) { 
                        this.totalCount *= 2;
                    }
                }                          
            }
         
            // Any background operation already running on this function is stopped before the
            // queue, trigger and buffer are reconfigured.
            ulSynchronizer.StopBackground( this.deviceID, this.functionType );

            // Clear the channel list.
            if ( this.functionInfo.channelQueueSupport || this.functionInfo.scaleQueueSupport ) {

                // The queue is cleared first so a queue from an earlier scan cannot apply; a new
                // one is loaded only if ProcessChannels flagged non-sequential channels or mixed
                // scales.
                this.ulSynchronizer.LoadQueue( deviceID, null, null, 0);

                // Load the queue array.
                if ( this.channelQueueRequired || this.scaleQueueRequired ) {
                    this.ulSynchronizer.LoadQueue( this.deviceID, this.channelQueue, this.scaleQueue, this.channelCount);
                }
            }

            if ( functionInfo.supportsAiAndTiRanges ) {
                // The default temperature scale is read only for devices with both AI and TI
                // ranges.
                CbwApi.Instance.GetConfig( (Int32) InfoType.BoardInfo, this.deviceID, 0, (Int32)BoardInfo.ConfigItem.BIAIDEFTEMPSCALE, ref this.m_tempScale );
            }

            // Set the trigger source
            if( (m_triggerMode == TriggerMode.Basic && m_basicTrigger.Type != BasicTriggerType.None )
            || (m_triggerMode == TriggerMode.Gated && m_gatedTrigger.Type != GatedTriggerType.None) ) {
                // BOARD_TYPE_USB_1604HS_2A skips SetTrigger, so ErrorCode keeps its earlier value
                // for that device.
                if ( this.deviceType != BoardInfo.BOARD_TYPE_USB_1604HS_2A ) {
                    this.ErrorCode = this.SetTrigger();
                }
 
                // Do not use the ExtTrigger option when retrigger, gate or pretrig is set, 
                // it will cause the data to overflow.
                if ( this.preTriggerCount == 0 ) {
                    // With no pretrigger the external trigger option is added, and in that case
                    // burst IO is added alongside it.
                    this.options |= GalsarenDaq.Options.ExtTrigger;
                    if ( this.m_burstIO ) {
                        this.options |= GalsarenDaq.Options.BurstIO;
                    }   
                }
            }

            else if ( this.m_burstIO ) {
                // Without a trigger, burst IO is the only option added in this step.
                this.options |= GalsarenDaq.Options.BurstIO;
            }

            if ( this.ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                // A trigger programming error stops before any buffer is allocated.
                this.Status = GalsarenDaq.Status.Error;

                // Release exclusive task access.
                this.ReleaseTaskMutex( this.taskMutex );

                return;
            }

            // Allocate win buf for data transfer.
            if ( this.functionInfo.maxCount == 16777215 ) { // USB-2403
                // Buffer element width follows maxCount: 16777215 gets a 64-bit buffer, 262143 a
                // 32-bit one, anything else the default allocation; the read paths choose the
                // element width from winBufAllocSize instead.
                this.memory.Allocate64( this.totalCount);
            }
            else if ( this.functionInfo.maxCount == 262143 ) { 
                this.memory.Allocate32( this.totalCount );
            }
            else {
                this.memory.Allocate( this.totalCount );
            }

            // Burst mode is requested only when both the caller asked for it and the function
            // supports it.
            if ( burstMode && this.functionInfo.burstSupport ) { // burst mode
                this.options |= GalsarenDaq.Options.BurstMode;
            }

            if ( this.externalClock ) {
                this.options |= GalsarenDaq.Options.ExtClock;
            }

            if ( this.m_scaleData ) {
                this.options |= GalsarenDaq.Options.ScaleData;
            }

            if ( useHiResRate ) {
                this.options |= GalsarenDaq.Options.HiResRate;
                // High-resolution rates are passed in thousandths, e.g. 12.5 scans/s is sent as
                // 12500.
                this.daqScanRate = (Int32) (scanRate*1000);
            }

            if ( this.m_shuntCal ) {
                this.options |= GalsarenDaq.Options.ShuntCal;
            }
            
            if ( this.m_offsetNull ) {
                this.options |= GalsarenDaq.Options.OffsetNull;
            }

            if( this.preTriggerCount > 0 ) {
                // Pretrigger needs a finite scan; the numberOfScans field, not the parameter, is
                // checked, and 0 gives NoContAInPretrig.
                if( this.numberOfScans == 0) {
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.NoContAInPretrig;
                }
                else {
                    // APretrig may adjust preTriggerCount, totalCount and daqScanRate through the
                    // ref arguments; the first list entry's scale is passed for the whole scan.
                    this.ErrorCode = this.ulSynchronizer.APretrig( this.deviceID, this.firstChannel, this.lastChannel,
                               ref this.preTriggerCount, ref this.totalCount, ref this.daqScanRate, this.channelInfoList[0].Scale,
                               this.memory.Handle, this.options ); 
                }
               
                this.pretrigDataConverted = false;
            }
            // Perform the AiScan.
            else {
                // The scan takes one scale argument: the first entry's, except on Ec1608gendef
                // boards where the last entry whose upper limit is at most 60 overrides it.
                Int32 scale = this.channelInfoList[0].Scale;

                if ( this.deviceType == (Int32)MccBoard.Ec1608gendef.BoardType ) {
                    for ( Int32 channel = 0; channel < this.channelInfoList.Count; ++channel ) {
                        if ( this.channelInfoList[channel].UpperLimit <= 60.0f ) {
                            scale = this.channelInfoList[channel].Scale;
                        }
                    }
                }

                this.ErrorCode = this.ulSynchronizer.AiScan( this.deviceID, this.firstChannel, this.lastChannel, this.totalCount, 
                     ref this.daqScanRate, scale,
                     this.memory.Handle, this.options );

                // Driver errors are remapped to the codes callers see: unsupported gain becomes an
                // unsupported channel-type setting and a bad channel count becomes option not
                // supported.
                if ( this.ErrorCode == (Int32) ErrorInfo.ErrorCode.UnsupportedAiAmpGain ) {
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.UnsupportedChanTypeSetting;
                }
                if ( this.ErrorCode == (Int32)ErrorInfo.ErrorCode.BadChannelCount ) {
                    this.ErrorCode = (Int32)ErrorInfo.ErrorCode.OptionNotSupported;
                }
            }

            if( useHiResRate ) {
                // Back from thousandths: a returned 12500 gives scanRate 12.5 and integer
                // daqScanRate 12.
                this.scanRate = this.daqScanRate/1000.0f;
                this.daqScanRate = this.daqScanRate/1000;		
            }

            // On failure the pacer is stopped and the task mutex released before returning with
            // Status Error.
            if ( this.ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                this.Status = GalsarenDaq.Status.Error;

                // Stop pacer.
                this.ulSynchronizer.StopBackground( this.deviceID, this.functionType );

                // Release exclusive task access.
                this.ReleaseTaskMutex( this.taskMutex );

                return;
            }

            // Start time for timestamps: m_sampleScanTime is DateTime.Now in seconds minus the
            // lvDateTimeSeconds offset, and each read adds m_intervalTicks per scan.
            this.scanStartTime = Utility.GetCurrentTime();	
            this.m_sampleScanTime = DateTime.Now.Ticks/(decimal) TimeSpan.TicksPerSecond; 
            this.m_sampleScanTime -= this.lvDateTimeSeconds;
            
            if (!useHiResRate) {
                // The interval is in seconds per scan. Non-hi-res scans use the driver's actual
                // integer rate and report it to the caller through scanRate; hi-res scans use the
                // caller's requested fractional rate.
                this.m_intervalTicks = 1.0 / this.daqScanRate;
                scanRate = this.daqScanRate;
            }					
            else {
                this.m_intervalTicks = 1.0 / scanRate;
            }

            this.m_lastScanTime = this.m_sampleScanTime;

            if ( this.functionInfo.chanParityRequired ) {
                // Parity devices shift the recorded start time by 2 ms.
                this.scanStartTime += 0.002;
            }

            // Set the task state to running.
            this.ErrorCode = this.ulSynchronizer.GetStatus( this.deviceID, ref currentStatus, ref this.currentCount, 
                   ref this.currentIndex, this.functionType );

            // Status comes from the poll above, which also seeded currentCount and currentIndex
            // and replaced ErrorCode with its return code.
            this.Status = currentStatus;
            this.TaskRunning = true;

            // Start the update status thread.
            if ( this.AutoStatus ) {
                this.StartAutoStatus();
            }

            // UpdateStatus counts continuous progress from this index, so its first poll counts
            // only newly written samples.
            this.previousIndex = this.currentIndex;
            
        }

        // Perform a software paced & a_in_scan() w/o pacer sample.
        else {
            // Software pacing: no driver scan, values are read one by one by a thread.
            usingPacer = false;

            // If not setting numberOfSamples, allocate an informal value, which
            // will not be used since data will read as available in Getdata.
            if (numberOfScans == 0) {
            	// Continuous software scans size the buffer from nonPacedSampleSize scans.
            	this.totalCount = nonPacedSampleSize * this.channelCount;
            }
            // Initialize the total count from the requested number of scans. 
            else {
                this.totalCount = numberOfScans * this.channelCount;
            }

            // Holds the latest value per slot for non-buffered reads.
            this.dataBufferInXfer = new Single[this.channelCount];
            

            // Calculate pacer thread sleep period (half the scan period in msec).
            scanRate = this.scanRate;

            if ( !pacerThreadSleepTimeOverride ) { 
              // Sleep is half the scan period in ms, capped at 1000: 10 scans/s gives 50 ms, 0.2
              // scans/s would give 2500 and is capped, and rates above 500 truncate to 0 ms.
              // pacerThreadSleepTimeOverride keeps a value set elsewhere.
              this.pacerThreadSleepTime = Math.Min(1000, (Int32)(1000.0f/(2 * this.scanRate)));
            }
            
            if (this.m_softwarePacingMode == SoftwarePacingMode.NonBuffered ) {
            	// Non-buffered mode runs a read loop plus a separate pacer thread; buffered mode
            	// runs one self-pacing loop writing a ring buffer of totalCount samples, with read
            	// and write indexes starting at 0.
            	this.scanLoop    = new Thread( new ThreadStart( NonBufferedScanLoopThread) );
                this.scanPacer   = new Thread( new ThreadStart( ScanPacerThread) );
            }
            else {
            	this.swPacedBuffer  = new Single[this.totalCount];         
            	this.swPacedWriteIndex = 0;
                this.swPacedReadIndex  = 0;
                this.scanLoop    = new Thread( new ThreadStart( BufferedScanLoopThread) );
            }
    
            // TaskRunning must be true before the threads start, because their loops exit as soon
            // as it is false.
            this.TaskRunning = true;
            this.scanStartTime = Utility.GetCurrentTime();
            this.m_sampleScanTime = DateTime.Now.Ticks/(decimal) TimeSpan.TicksPerSecond; 

            this.m_sampleScanTime -= this.lvDateTimeSeconds;
            
            this.m_intervalTicks = 1.0 / this.scanRate;

            this.m_lastScanTime = this.m_sampleScanTime;

            this.previousSwPacerTicks = 0;
            // Target period in ms for the buffered loop, e.g. 50 scans/s gives 20 ms;
            // previousSwPacerTicks restarts at 0 because the loop resets its stopwatch.
            swPacerTargetTime = 1000.0/this.scanRate;

            this.scanLoop.Start();

            if ( this.m_softwarePacingMode == SoftwarePacingMode.NonBuffered ) {
                this.scanPacer.Start();
            }
        } 
            
        // Reached only when no early return occurred in either branch.
        this.initialized = true;
    }

        // Stop the scan.
        public override void Stop()
        {
            // Only a running task is stopped; the mutex release at the end runs whether or not it
            // was running.
            if (this.TaskRunning == true) {

                GalsarenDaq.Status currentStatus = GalsarenDaq.Status.Idle;

                // Cleared first so the software scan loops leave their while loops.
                this.TaskRunning = false;

                base.Stop();

                // Looping while still running causes setting the watchEvent,
                // before this loops exits, causes dialogs to pop-up.
                this.Status = GalsarenDaq.Status.Running;

                // Wait for status to = idle before continuing in special case of stopping cb funcs
                // because no status thread is used in these cases.
                if ( this.functionInfo.pacerSupport && !this.pacerOverride ) {
                    Int32 junkPortNum = 0;
                    Int32 junkBitNum  = 0;
                    Int32 error       = 0;

                    // Stopping goes through ulSynchronizer when UL calls are synchronised,
                    // otherwise directly through CbwApi; the status polls below use the same
                    // route.
                    if ( this.synchronizeULCalls ) {
                        error = this.ulSynchronizer.StopBackground( this.deviceID, this.functionType );
                    }
                    else {
                        error = CbwApi.Instance.StopIOBackground(  this.deviceID, (Int32) this.functionType );
                    }

                    // Busy-polls the driver with no sleep until the status leaves Running; because
                    // Status was forced to Running above, at least one pass always runs.
                    while ( this.Status == GalsarenDaq.Status.Running ) {

                        // If using cb style calls, the cb will not go back to idle until after initial trig time out.
                        if ( IsDeadDeviceErrorCode( error ) ) {
                            // A dead-device error from the stop call sets Idle directly, ending
                            // the loop without polling.
                            currentStatus = GalsarenDaq.Status.Idle;
                        }
                        else if ( this.synchronizeULCalls ) {
                            this.ulSynchronizer.GetStatus( this.deviceID, ref currentStatus, 
                                ref junkPortNum, ref junkBitNum, this.functionType );
                        }
                        else {
                            CbwApi.Instance.GetIOStatus( this.deviceID, ref currentStatus, 
                                ref junkPortNum, ref junkBitNum, (Int32) this.functionType );

                        }
                        this.Status = currentStatus;
                    }// while loop

                    // A failed stop call leaves the task in Error after the loop, even when the
                    // driver reported idle.
                    if ( error != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                        this.Status = GalsarenDaq.Status.Error;
                    }
                }
                else {
                    // Software-paced tasks have no driver operation to wait for; TaskRunning being
                    // false ends their loops.
                    this.Status = GalsarenDaq.Status.Idle;
                } 
            }

            // Release exclusive task access.
            this.ReleaseTaskMutex( this.taskMutex );
    } // Stop()

    /// <summary>
    /// Finite scans release only the task mutex here; nothing else is freed.
    /// </summary>
    protected override void ReleaseResourcesForFiniteScan()
    {
        // Release exclusive task access.
        this.ReleaseTaskMutex( this.taskMutex );
    }

    /// <summary>
    /// Polls the driver for hardware-paced tasks and converts count and index into ScanCount.
    /// Pretrigger scans compare the count with preTriggerCount and totalCount, finite scans divide
    /// the count by the slot count, and continuous scans add index movement with wrap-around.
    /// Non-buffered software tasks derive Status from ErrorCode and TaskRunning. The base version
    /// runs last unless the channel list check fails.
    /// </summary>
    public override void UpdateStatus()
    {
        // Held for the whole update so count, index and ScanCount are not changed by two callers
        // at once.
        lock( updateStatusLock ) {

            if ( !CheckChannelList() ) return;
        
            GalsarenDaq.Status currentStatus;
            Boolean resumeWatch = false;

            // Check for scan completion, to keep this method very fast
            // insure that ScanCount, >= does not occur for non-continuous scans.

            // Get current scan count & total requested count 

            // The task is running or has a trigger scan pending.
            if ( this.functionInfo.pacerSupport && !this.pacerOverride ) {
                currentStatus = GalsarenDaq.Status.Idle;


                // NOTE:
                // if the app is running auto status always stop it during the time:
                // After inital trigger, #24 Overrun is immediately followed by error
                // 28 too few resource, due to wrap on circular buffer.
                // This happens even if both overrun & too few are trapped and 
                // do nothing during this time.

                resumeWatch = this.AutoStatus;

                if ( resumeWatch ) {
                    // While auto status runs, statusMutex is held around the polls and count
                    // updates and released at the end of this branch.
                    this.statusMutex.WaitOne();
                }

                // In this case the status semaphore is not needed because each case
                // is mutually exclusive. No event handlers or multi-threading occurs
                // in auto status or async setting callbacks.
                if ( this.ErrorCode == (Int32) ErrorInfo.ErrorCode.NoErrors ) {

                    // Normal path: any non-zero poll result becomes the task error.
                    Int32 error = this.ulSynchronizer.GetStatus( this.deviceID, ref currentStatus, ref this.currentCount, 
                            ref this.currentIndex, this.functionType );

                    if ( error != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                        this.ErrorCode = error;
                    }
                    this.Status    = currentStatus;
                } // if ( ErrorCode == (Int32) ErrorInfo.ErrorCode.NoErrors)

                else if ( this.ErrorCode == (Int32) ErrorInfo.ErrorCode.Overrun ) {

                    // After an overrun the counts still advance but the overrun error is kept; any
                    // other error skips polling entirely.
                    this.ulSynchronizer.GetStatus( this.deviceID, ref currentStatus, ref this.currentCount, 
                            ref this.currentIndex, this.functionType );

                    this.Status    = currentStatus;
                }
                    
                // Detect first initial trigger.
                if ( this.preTriggerCount > 0 ) {
                    // With a pretrigger, the trigger has fired once the count passes the
                    // pretrigger samples; without one, any sample at all counts as triggered.
                    if ( this.currentCount > this.preTriggerCount ){
                        this.m_deviceTriggered = true;
                    }
                }
                else if ( currentCount > 0 ) {
                    this.m_deviceTriggered = true;
                }
            
                // Too few resources trapped when there was a trigger.
                if ( this.preTriggerCount > 0 && this.currentCount < this.totalCount ) {
                    // Too-few with a device status of 0 during a pretrigger scan is accepted as
                    // finished: totalCount 3072, preTriggerCount 400 and currentCount 2900 give
                    // ScanCount 2900/channelCount and actualPreTrigCount 400 - 172 = 228.
                    if ( this.ErrorCode == TOOFEW
                       && (Int16)currentStatus == 0 ) { // Continue after trig without error.

                        this.ScanCount  = this.currentCount/this.channelCount;

                        this.actualPreTrigCount = this.preTriggerCount - (this.totalCount - this.currentCount);

                    }
                    else {
                        if ( this.ErrorCode == TOOFEW ) {
                            // Otherwise a too-few error is cleared so the scan carries on, and
                            // ScanCount stays 0 until the count reaches totalCount.
                            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.NoErrors; // Clear the too few resource error and continue scan.
                        }
                        this.ScanCount = 0;
                        this.previousIndex = this.currentIndex;
                    }
                }

                // Update non-continuous
                else if ( ( this.options & GalsarenDaq.Options.Continuous) == 0 ) {

                    // Needed when using external trigger.
                    if ( this.preTriggerCount > 0 && this.currentCount > this.m_requestedTotalCountForPretrig ) {
                        // Once the count passes the requested value, ScanCount is held at
                        // m_requestedTotalCountForPretrig, the scan count Start stored.
                        this.ScanCount = this.m_requestedTotalCountForPretrig;
                    }
                    else if ( ((Int16) this.Status == 0) && ( this.ErrorCode == (Int32) ErrorInfo.ErrorCode.NoErrors ) ) {
                        Int32 error = this.ulSynchronizer.GetStatus( this.deviceID, ref currentStatus, ref this.currentCount, 
                            ref this.currentIndex, this.functionType );


                        if ( error != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                            this.ErrorCode = error;
                        }

                        // Keep track of progress within pretrig before it is complete
                        if ( this.ErrorCode == (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                            this.ScanCount = (Math.Min( this.totalCount, this.currentCount ))/this.channelCount; 
                        }
                    }
                    else {
                        // Keep track of progress within pretrig before it is complete
                        this.ScanCount = this.currentCount/this.channelCount; 
                    }
                }

                // Just keep track of wrapping.
                else if ( this.currentIndex != this.previousIndex ) {


                    // Use this logic when setting up first sample index to 0.
                    if ( !this.scanPostSync && (this.currentIndex != -1 ) ) {
                        // First index after start (previous -1): index 7 on 4 slots means samples
                        // 0 to 7 are written, so 7/4 + 1 = 2 scans.
                        if ( this.previousIndex == -1 ) {
                            this.ScanCount += (this.currentIndex/this.channelCount) + 1;

                            // Harmless init of previous index to 0 below.
                        }
                        else if ( this.currentIndex < this.previousIndex ) {
                            // Wrap: previous 4000, current 100, totalCount 4096 and 4 slots give
                            // (100 - 4000 + 4096)/4 = 49 scans.
                            this.ScanCount += ( this.currentIndex - this.previousIndex + this.totalCount)/this.channelCount;
                        }
                        else {
                            // Forward movement: index 40 to 80 on 4 slots adds 10 scans.
                            this.ScanCount += ( this.currentIndex - this.previousIndex)/this.channelCount;
                        }
                    }
                    else {
                        // When scanPostSync is set, the first index change is absorbed without
                        // counting and the flag is cleared.
                        this.scanPostSync = false;
                    }
                    this.previousIndex = this.currentIndex;
                }         

                if ( ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                    this.Status = GalsarenDaq.Status.Error;
                }

                if ( resumeWatch ) {
                    // Matches the wait taken above when auto status was running.
                    this.statusMutex.ReleaseMutex();
                }
            }

            // Devices that support software paced scans.
            else if ( this.m_softwarePacingMode == SoftwarePacingMode.NonBuffered ) {

                // Have to do this by the error condition because TaskRunning = false
                // at the correct time.
                if ( this.ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {

                    this.Status = GalsarenDaq.Status.Error;
                }
                else {
                    if ( this.TaskRunning ){
                        this.Status = GalsarenDaq.Status.Running;
                    }
                    else {
                        this.Status = GalsarenDaq.Status.Idle;
                    }
                }
            }
            // The base update runs after the counts are current.
            base.UpdateStatus();
        }
    }

    // Get the next sample for each channel while running.
    public override unsafe void GetNextScanData( Single[] scanData, ref Boolean bufferOverrun )
    {
        // Reads one scan into scanData, placing each slot's value at its list entry's DataIndex
        // and skipping -1 slots. Hardware-paced reads walk the driver buffer at scanIndex, which
        // advances once per slot and wraps at totalCount; software-paced reads take swPacedBuffer
        // or dataBufferInXfer under m_swPacedDataMutex. Each call advances CurrentReadPosition by
        // one scan and the timestamp by one interval.
        bufferOverrun = false;
        // Read data from the winbuf - Hardware paced scans.
        if ( this.functionInfo.pacerSupport && !this.pacerOverride ) {
            // Handle pretriggered data.
            if ( this.preTriggerCount > 0 ) {
  
                // Wait until the conversion is complete (conversion occurs post-acquisition)
                if ( !pretrigDataConverted ) {

                    // Allocate memory independent of win_buf_alloc_32 or 64
                    pretrigData        = new UInt16 [this.totalCount];
                    pretrigChannelTags = new UInt16 [this.totalCount];
                    // Pretrigger data is usable only after the scan ends, so this first call polls
                    // UpdateStatus every 1 ms until Status leaves Running, blocking the caller for
                    // the rest of the acquisition.
                    this.UpdateStatus();

                    // Wait for scan complete or error.
                    while (this.Status == GalsarenDaq.Status.Running) {
                        try {
                            this.UpdateStatus();
                            Thread.Sleep( 1 );
                        }
                        catch ( ThreadAbortException ) {
                            // A ThreadAbortException is raised again at the end of the catch block
                            // unless reset, so this only records the abort on the way out.
                            this.autoStatusThreadAborted = true;
                        }
                    }

                    // Move the data from Windows memory to array.
                    this.ulSynchronizer.WinBufToArray( this.memory.Handle, pretrigData, 0, this.totalCount );
                        
                    // Convert the pretrigger data.
                    this.ulSynchronizer.ConvertPretrigData( this.deviceID, actualPreTrigCount, this.totalCount, pretrigData, pretrigChannelTags );
                    // Converted once per scan; later calls go straight to the copy loop below.
                    pretrigDataConverted = true;
                }

               


                Int32 index;
                // Fill the data values array.
                
                for ( index =0; index < this.channelCount; ++index ) {
                    // Skipped slots still consume their buffer sample so scanIndex stays aligned
                    // with the interleaved layout.
                    if ( this.channelIndexes[index] >= 0 ) {
                        this.channelInfo = this.channelInfoList[this.channelIndexes[index]];
                        if ( this.dataFormat == DataFormat.Scaled ) {
                            // Scaled value = (upper - lower) * raw / (maxCount + 1) + lower: ±10
                            // V, maxCount 4095, raw 3072 gives 20*3072/4096 - 10 = 5 V.
                            scanData[this.channelInfo.DataIndex] = (this.channelInfo.UpperLimit - this.channelInfo.LowerLimit)*pretrigData[this.scanIndex]/(this.functionInfo.maxCount+1) + this.channelInfo.LowerLimit;
                        }
                        else {
                            scanData[this.channelInfo.DataIndex] = pretrigData[this.scanIndex];
                        }
                    }

                    // Keep scanIndex in range.
                    if ( ++this.scanIndex >= this.totalCount ) {
                        this.scanIndex = 0;
                    }
                }
            } // preTriggerCount > 0 

            // Scaled double data.
            else if ( this.functionInfo.winBufAllocSize == 64 ) {
                
                // 64-bit buffers hold doubles already scaled by the driver, so they are only
                // narrowed to Single.
                if ( this.m_scaleData == true ) {
                    // Copy values out of Windows buffer.
                    Double* pData = (Double*)(void*)(IntPtr)this.memory.Handle;

                    for ( Int32 iChan = 0; iChan <(Int32) this.channelCount; ++iChan ) {
                        // Fill the data values array.
                        if ( this.channelIndexes[iChan] >= 0 ) {
                            this.channelInfo = this.channelInfoList[this.channelIndexes[iChan]];
                            scanData[this.channelInfo.DataIndex] = (Single) pData[scanIndex];
                        }
                        
                        // Keep scanIndex in range.
                        if ( ++this.scanIndex >= this.totalCount ) {
                            this.scanIndex = 0;
                        }
                    }
                }
            }
            // Handle UShort or Uint data.
            else {
                // Copy values out of Windows buffer.
                if ( this.functionInfo.winBufAllocSize == 32 ) {
                    // memory.Handle is used as the address of the driver buffer, read here as
                    // 32-bit integers.
                    Int32* pData = (Int32*)(void*)(IntPtr)this.memory.Handle;
                    for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                        // Fill the data values array.
                        if ( this.channelIndexes[channel] >= 0 ) {
                            this.channelInfo = this.channelInfoList[this.channelIndexes[channel]];
                            if ( this.dataFormat == DataFormat.Scaled ) {
                                scanData[this.channelInfo.DataIndex] = (this.channelInfo.UpperLimit - this.channelInfo.LowerLimit)*pData[this.scanIndex]/(this.functionInfo.maxCount+1) + this.channelInfo.LowerLimit;
                            }
                            else {
                                scanData[this.channelInfo.DataIndex] = pData[scanIndex];
                            }
                        }

                        // Keep scanIndex in range.
                        if ( ++this.scanIndex >= this.totalCount ) {
                            this.scanIndex = 0;
                        }
                    }
                }
                else {
                    // Any other size is read as 16-bit unsigned counts, with the same scaling as
                    // the 32-bit case.
                    UInt16* pData = (UInt16*)(void*)(IntPtr)this.memory.Handle;
                    for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                        // Fill the data values array.
                        if ( this.channelIndexes[channel] >= 0 ) {
                            this.channelInfo = this.channelInfoList[this.channelIndexes[channel]];
                            if ( this.dataFormat == DataFormat.Scaled ) {

                                scanData[this.channelInfo.DataIndex] = (this.channelInfo.UpperLimit - this.channelInfo.LowerLimit)*pData[this.scanIndex]/(this.functionInfo.maxCount+1) + this.channelInfo.LowerLimit;
                            }
                            else {
                                scanData[this.channelInfo.DataIndex] = pData[this.scanIndex];
                            }
                        }

                        // Keep scanIndex in range.
                        if ( ++this.scanIndex >= this.totalCount ) {
                            this.scanIndex = 0;
                        }
                    }
                }
            }
            // Position and timestamp move by one scan; overrun is checked only without pretrigger,
            // whose buffer is copied whole after the scan.
            ++this.CurrentReadPosition;
            m_sampleScanTime += (decimal)m_intervalTicks;
            if ( this.preTriggerCount == 0 ) {
                bufferOverrun = CheckOverrun();
            }
        }
        // Software paced.
        else {

            // Critical section.
            m_swPacedDataMutex.WaitOne();

            // Buffered reads consume the ring in slot order and wrap at totalCount; non-buffered
            // reads return the latest values the loop thread stored, so consecutive calls can
            // return the same scan.
            for ( Int32 index = 0; index < this.channelCount; ++index ) {
                if ( this.channelIndexes[index] >= 0 ) {
                    if ( this.m_softwarePacingMode == SoftwarePacingMode.Buffered ) {
                        scanData[this.channelInfoList[this.channelIndexes[index]].DataIndex] = 
                            swPacedBuffer[swPacedReadIndex++];
                        if ( swPacedReadIndex >= (Int32)this.totalCount ) {
                            swPacedReadIndex = 0;
                        }
                    }
                    else {
                        scanData[this.channelInfoList[this.channelIndexes[index]].DataIndex] = this.dataBufferInXfer[index];
                    }				
                }
            }
                 
            ++this.CurrentReadPosition;

            this.m_sampleScanTime += (decimal)m_intervalTicks;

            // Checked inside the critical section so the read position and the writer's progress
            // are compared consistently.
            bufferOverrun = CheckOverrun();

            m_swPacedDataMutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Reads numberOfScans scans into scanData[slot, scan]. Hardware-paced data is copied from the
    /// driver buffer in interleaved order (element scan*channelCount + slot) and scaled with the
    /// per-slot limit arrays; buffered software data is read per list entry with a stride.
    /// Non-buffered software mode returns no data and sets TooFewResources.
    /// </summary>
    public override unsafe void GetNextScanBlock( Double[,] scanData, Int32	numberOfScans, ref Boolean	bufferOverrun )
    {
        bufferOverrun = false;
        // Hardware paced.
        if ( this.functionInfo.pacerSupport && !this.pacerOverride ) {

            Single data = 0.0f;

            // Scaling divides by maxCount, not maxCount + 1 as in GetNextScanData, so raw maxCount
            // maps exactly to the upper limit: ±10 V with raw 4095 of 4095 gives 10 V.
            Single resolution = this.functionInfo.maxCount;

            // Scaled double data.
            if ( this.functionInfo.winBufAllocSize == 64 ) {

                Double[] memoryBlock = this.CopyFromULDoubleBuffer( numberOfScans );

                // Unpack the data into the data array.
                for ( Int32 sampleCount = 0; sampleCount < (Int32) numberOfScans; ++sampleCount ) {
                    for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                        // Interleaved layout: scan 2, slot 1 on 4 slots is element 9.
                        data = (Single)memoryBlock[sampleCount*this.channelCount + channel];

                        // Convert any temperature measurements from the 
                        // default scale if required.
                        if ( this.measurementTypeArray[channel] == AnalogMeasurementType.Temperature )	{
                            // Temperature slots are converted from the device default scale read
                            // in Start to the slot's own scale; results here are indexed by slot,
                            // not by DataIndex.
                            scanData[channel, sampleCount] = this.ConvertTemperature( data, this.m_tempScale, this.scaleArray[channel]);
                        } 
                        else {
                            scanData[channel, sampleCount] = data;
                        }
                    } // for channel                   
                } // for sampleCount
            } // if ( WIN_BUF_ALLOC_64)
            // Copy the data from the Windows buffer into the data array.
            else if ( this.functionInfo.winBufAllocSize == 32 ) {

                // Copy the data from driver memory to local data memory.
                Int32[] memoryBlock = this.CopyFromULIntBuffer( (Int32)numberOfScans );

                // Mulitplier for scaling data - constant for all samples.
                Double[]  multiplier = new Double[this.ChannelInfoList.Count];
                // One volts-per-count factor per slot, computed once for the whole block.
                for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                    multiplier[channel] = (this.upperLimitArray[channel] - this.lowerLimitArray[channel])/resolution;
                }

                // Unpack the data into the data array.
                for ( Int32 sampleCount = 0; sampleCount < (Int32) numberOfScans; ++sampleCount ) {
                    for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                        data = memoryBlock[sampleCount*this.channelCount + channel];
                        if ( this.dataFormat == DataFormat.Scaled ) {
                            scanData[channel, sampleCount] =  multiplier[channel]* data + this.lowerLimitArray[channel];
                        }
                        else {
                            scanData[channel, sampleCount] =  data;
                        }
                    } // for channel
                } // for scanCount
            }

            // Copy the data from the Windows buffer into the data array.
            else {
                // The 16-bit path repeats the pretrigger wait and conversion of GetNextScanData
                // before reading the block.
                if ( (this.preTriggerCount > 0 ) && ( this.pretrigDataConverted == false ) ) {

                    // Allocate memory independent of win_buf_alloc_32 or 64
                    pretrigData        = new UInt16 [this.totalCount];
                    pretrigChannelTags = new UInt16 [this.totalCount];

                    this.UpdateStatus();

                    // Wait for scan complete or error.
                    while (this.Status == GalsarenDaq.Status.Running) {
                        try {
                            this.UpdateStatus();
                            Thread.Sleep( 1 );
                        }
                        catch ( ThreadAbortException ) {
                            this.autoStatusThreadAborted = true;
                        }
                    }

                    // Move the data from Windows memory to array.
                    this.ulSynchronizer.WinBufToArray( this.memory.Handle, this.pretrigData, 0, this.totalCount );
                        
                    // Convert the pretrigger data.
                    this.ulSynchronizer.ConvertPretrigData( this.deviceID, actualPreTrigCount, this.totalCount, pretrigData, pretrigChannelTags );
                    pretrigDataConverted = true;
                }

                // The block itself comes from the driver buffer as 16-bit counts.
                UInt16[] memoryBlock = this.CopyFromULUShortBuffer( numberOfScans );

                Double[] multiplier = new Double[ChannelInfoList.Count];

                for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                    multiplier[channel] = (upperLimitArray[channel] - lowerLimitArray[channel])/resolution;
                }

                // Unpack the data into the data array.
                for ( Int32 sampleCount = 0; sampleCount < (Int32) numberOfScans; ++sampleCount ) {
                    for ( Int32 channel = 0; channel < this.channelCount; ++channel ) {
                        data = memoryBlock[sampleCount*this.channelCount + channel];
                        if ( this.dataFormat == DataFormat.Scaled ) {
  
                            scanData[channel, sampleCount] = multiplier[channel]*data + this.lowerLimitArray[channel];
                        }
                        else {
                            scanData[channel, sampleCount] = data;
                        }
                    } // for channel
                } // for scanCount
           
            } // (WIN_BUF_ALLOC_64)
            CurrentReadPosition += numberOfScans;
            this.m_sampleScanTime += (decimal)(m_intervalTicks*numberOfScans);
            if ( this.preTriggerCount == 0 ) {
                bufferOverrun = CheckOverrun();
            }
        }
        // Software paced.
        else {
            // Critical section.
            m_swPacedDataMutex.WaitOne();

            if ( this.m_softwarePacingMode == SoftwarePacingMode.Buffered ) {
                Int32 tempSwPacedReadIndex;
                for ( Int32 channel=0; channel<channelInfoList.Count; ++channel ) {
                    // Each list entry starts at its own offset and steps by the entry count: with
                    // 3 entries, totalCount 30 and read index 27, entry 1 reads 28, then 31
                    // wrapped to 1, then 4.
                    tempSwPacedReadIndex = this.swPacedReadIndex + channel;
                    for ( Int32 samples = 0; samples < (Int32)numberOfScans;  samples++ ) {
                        scanData[channelInfoList[channel].DataIndex, samples] = swPacedBuffer[tempSwPacedReadIndex];
                        tempSwPacedReadIndex += this.channelInfoList.Count;
                        if ( tempSwPacedReadIndex >= this.totalCount ) {
                            tempSwPacedReadIndex -= this.totalCount;
                        }
                    }
                }

                // The shared read index then moves past the whole block: 27 + 3*4 = 39 wraps to 9.
                swPacedReadIndex += this.channelInfoList.Count*(Int32)numberOfScans;
                if ( swPacedReadIndex >= (Int32) totalCount ) {
                    swPacedReadIndex %= totalCount;
                }

                // Keep track for scan complete or overrun.
                CurrentReadPosition += numberOfScans;
                this.m_sampleScanTime += (decimal)(m_intervalTicks*numberOfScans);
                bufferOverrun = CheckOverrun();
        }
        else {
                // Non-buffered software scans keep no history, so block reads are refused.
                this.ErrorCode = (Int32) ErrorInfo.ErrorCode.TooFewResources;
            }
                
            m_swPacedDataMutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// Single-precision counterpart of the overload above, with the same branches, interleaved
    /// layout, pretrigger wait and scaling by maxCount, using Single multipliers.
    /// </summary>
    public override unsafe void GetNextScanBlock( Single[,]	scanData, Int32	numberOfScans, ref Boolean bufferOverrun )
    {
        bufferOverrun = false;
        // Hardware paced
        if ( this.functionInfo.pacerSupport && !this.pacerOverride ) {

            Single data = 0.0f;
            Single resolution = this.functionInfo.maxCount;
            if ( this.functionInfo.winBufAllocSize == 64 ) {
                Double[] memoryBlock = this.CopyFromULDoubleBuffer( numberOfScans );
                for ( Int32 sampleCount = 0; sampleCount < (Int32) numberOfScans; ++sampleCount ) {
                    for ( Int32 channel = 0; channel < channelCount; ++channel ) {
                        data = (Single)memoryBlock[sampleCount*channelCount + channel];
                        if ( this.measurementTypeArray[channel] == AnalogMeasurementType.Temperature ) {
                            scanData[channel, sampleCount] = this.ConvertTemperature( data, this.m_tempScale, this.scaleArray[channel]);
                        } 
                        else {
                            scanData[channel, sampleCount] = data;
                        }
                    } // for channel
                } // for sampleCount
            } // if ( WIN_BUF_ALLOC_64)
            else if ( this.functionInfo.winBufAllocSize == 32 ) {
                Int32[] memoryBlock = this.CopyFromULIntBuffer( numberOfScans );
                Single[]  multiplier = new Single[ChannelInfoList.Count];
                for ( Int32 channel = 0; channel < channelCount; ++channel ) {
                    multiplier[channel] = (upperLimitArray[channel] - lowerLimitArray[channel])/resolution;
                }

                for ( Int32 sampleCount = 0; sampleCount < (Int32) numberOfScans; ++sampleCount ) {
                    for ( Int32 channel = 0; channel < channelCount; ++channel ) {
                        data = memoryBlock[sampleCount*channelCount + channel];
                        if ( this.dataFormat == DataFormat.Scaled ) {
                            scanData[channel, sampleCount] =  multiplier[channel]* data + lowerLimitArray[channel];
                        }
                        else {
                            scanData[channel, sampleCount] =  data;
                        }
                    } // for channel
                } // for scanCount
            }
            else {
                // Same one-time pretrigger wait and conversion as the double overload.
                if ( (this.preTriggerCount > 0 ) && ( this.pretrigDataConverted == false ) ) {

                    // Allocate memory independent of win_buf_alloc_32 or 64
                    pretrigData        = new UInt16 [this.totalCount];
                    pretrigChannelTags = new UInt16 [this.totalCount];

                    this.UpdateStatus();


                    // Wait for scan complete or error.
                    while (this.Status == GalsarenDaq.Status.Running) {
                        try {
                            this.UpdateStatus();
                            Thread.Sleep( 1 );
                        }
                        catch ( ThreadAbortException ) {
                            this.autoStatusThreadAborted = true;
                        }
                    }

                    // Move the data from Windows memory to array.
                    this.ulSynchronizer.WinBufToArray( this.memory.Handle, this.pretrigData, 0, this.totalCount );
                        
                    // Convert the pretrigger data.
                    this.ulSynchronizer.ConvertPretrigData( this.deviceID, actualPreTrigCount, this.totalCount, pretrigData, pretrigChannelTags );
                    pretrigDataConverted = true;
                }


                UInt16[] memoryBlock = this.CopyFromULUShortBuffer( numberOfScans );

                Single[] multiplier = new Single[ChannelInfoList.Count];
                for ( Int32 channel = 0; channel < channelCount; ++channel ) {
                    multiplier[channel] = (upperLimitArray[channel] - lowerLimitArray[channel])/resolution;
                }

                for ( Int32 sampleCount = 0; sampleCount < (Int32) numberOfScans; ++sampleCount ) {
                    for ( Int32 channel = 0; channel < channelCount; ++channel ) {
                        data = memoryBlock[sampleCount*channelCount + channel];
                        if ( this.dataFormat == DataFormat.Scaled ) {
                            scanData[channel, sampleCount] =  multiplier[channel]* data + lowerLimitArray[channel];
                        }
                        else {
                            scanData[channel, sampleCount] =  data;
                        }
                    } // for channel
                } // for scanCount
            }
            CurrentReadPosition += numberOfScans;
            this.m_sampleScanTime += (decimal)(m_intervalTicks*numberOfScans);
            if ( this.preTriggerCount == 0 ) {
                bufferOverrun = CheckOverrun();
            }
        }
        // Software paced.
        else {

            m_swPacedDataMutex.WaitOne();

            // Same stride read, wrap and read-index advance as the double overload.
            if ( this.m_softwarePacingMode == SoftwarePacingMode.Buffered ) {
                Int32 tempSwPacedReadIndex;
                for ( Int32 channel=0; channel<channelInfoList.Count; ++channel ) {
                    tempSwPacedReadIndex = this.swPacedReadIndex + channel;
                    for ( Int32 samples = 0; samples < (Int32)numberOfScans;  samples++ ) {

                        scanData[channelInfoList[channel].DataIndex, samples] = swPacedBuffer[tempSwPacedReadIndex];
                        tempSwPacedReadIndex += this.channelInfoList.Count;
                        if ( tempSwPacedReadIndex >= this.totalCount ) {
                            tempSwPacedReadIndex -= this.totalCount;
                        }
                    }
                }

                swPacedReadIndex += this.channelInfoList.Count*(Int32)numberOfScans;
                if ( swPacedReadIndex >= (Int32) totalCount ) {
                    swPacedReadIndex %= totalCount;
                }

                // Keep track for scan complete or overrun.
                CurrentReadPosition += numberOfScans;
                this.m_sampleScanTime += (decimal)(m_intervalTicks*numberOfScans);
                bufferOverrun = CheckOverrun();
            }
        else {
                this.ErrorCode = (Int32) ErrorInfo.ErrorCode.TooFewResources;
            }
            m_swPacedDataMutex.ReleaseMutex();
        }	
    }


    /// <summary>
    /// Converts between Celsius, Fahrenheit and Kelvin using 273 as the Kelvin offset: 25 °C gives
    /// 77 °F or 298 K. Pairs not listed, including same-scale pairs, return the value unchanged.
    /// </summary>
    private Single ConvertTemperature(Single value, Int32 convertFromScale, Int32 convertToScale)
    {
            if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS 
                && convertToScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT) {

                return ( (Single)((9.0f/5.0f) * value) + 32)  ;

            }
            else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS 
                && convertToScale == (Int32)ErrorInfo.TemperatureScale.KELVIN) {

                return value + 273.0f;

            }
            else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT 
                && convertToScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS) {

                return (Single)((5.0f/9.0f) * (value - 32));
            }
            else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT 
                && convertToScale == (Int32)ErrorInfo.TemperatureScale.KELVIN) {

                return (Single)((5.0f/9.0f) * (value - 32)) + 273;

            }
            else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.KELVIN 
                && convertToScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS) {

                return value - 273.0f;

            }
            else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.KELVIN 
                && convertToScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT) {


                return (9.0f/5.0f) * (value - 273.0f) + 32;
            }

            return value;
    }

    /// <summary>
    /// Double counterpart with the same formulas and the same pass-through for other pairs.
    /// </summary>
    private Double ConvertTemperature( Double value, Int32 convertFromScale, Int32 convertToScale )
    {
        if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS 
            && convertToScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT) {
 
            return ( (9.0/5.0) * value) + 32.0;
        }
        else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS 
            && convertToScale == (Int32)ErrorInfo.TemperatureScale.KELVIN) {

            return value + 273.0;

        }
        else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT 
            && convertToScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS) {

           return ((5.0/9.0) * (value - 32));
        }
        else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT 
            && convertToScale == (Int32)ErrorInfo.TemperatureScale.KELVIN) {

            return ((5.0/9.0) * (value - 32)) + 273;
        }
        else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.KELVIN 
            && convertToScale == (Int32)ErrorInfo.TemperatureScale.CELSIUS) {

            return value - 273.0;
        }
        else if(convertFromScale == (Int32)ErrorInfo.TemperatureScale.KELVIN 
            && convertToScale == (Int32)ErrorInfo.TemperatureScale.FAHRENHEIT) {

            return (   (9.0/5.0)* (value - 273.0) + 32);
        }
        return value;
    }


                
    /// <summary>
    /// Takes one sample of one channel and returns it scaled, raw, or as a temperature.
    /// Ec1608gendef boards run a two-sample scaled scan into memory and return the first double;
    /// devices with AI and TI ranges use Tin for temperature channels and AIn32 otherwise; 32-bit
    /// devices use AIn32 and the rest AIn. The call's result is left in ErrorCode for the caller to
    /// check.
    /// </summary>
    private unsafe Single GetAiValue( GalsarenDaq.ChannelInfo channelInfo )
    {
        Int64 sampleData = 0;
        Single dataValue = 0.0f;
        Boolean temperature = false;
                        
        // Some devices need an a_in_scan call to get volts for range switched channels.
        if ( this.deviceType == (Int32)MccBoard.Ec1608gendef.BoardType ) {
            // The queue is cleared so the two-sample scan reads only this channel, and memory is
            // sized for two doubles.
            this.ulSynchronizer.LoadQueue( this.deviceID, null, null, 0 );

            this.memory.Allocate64( 2 );

            // Tries 50 scans/s and falls back to 1 if the driver rejects that as not a
            // hardware-paced period.
            Int32 scanRate = 50;
            this.ErrorCode = this.ulSynchronizer.AiScan( this.deviceID, channelInfo.Channel, channelInfo.Channel, 2, ref scanRate, 
                    channelInfo.Scale, this.memory.Handle, GalsarenDaq.Options.ScaleData );
            if ( this.ErrorCode == (Int32)ErrorInfo.ErrorCode.NotHardwarePacedPeriod ) {
                scanRate = 1;
                this.ErrorCode = this.ulSynchronizer.AiScan( this.deviceID, channelInfo.Channel, channelInfo.Channel, 2, ref scanRate,
                    channelInfo.Scale, this.memory.Handle, GalsarenDaq.Options.ScaleData );
            }
            if ( this.ErrorCode == (Int32) ErrorInfo.ErrorCode.BadChannelCount ) {
                this.ErrorCode = (Int32) ErrorInfo.ErrorCode.OptionNotSupported;
            }
            // Extract the data from the Windows buffer.
            Double memoryByte = *(Double*)(void*)(IntPtr)this.memory.Handle;
            
            // The first double is returned whatever dataFormat is, since the scan asked for
            // ScaleData.
            return  (Single) memoryByte;
    
        }


        // Single in requested a range with a different resolution than the default,
        // use Tin or AIn32.
        else if ( this.functionInfo.supportsAiAndTiRanges ) { 
            // Request a temperature measurement.
            if ( channelInfo.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Temperature ) {
                // The temperature value comes back converted, so it bypasses the scaling below.
                this.ErrorCode = ulSynchronizer.Tin( this.deviceID, channelInfo.Channel, channelInfo.Scale,
                                     out dataValue, GalsarenDaq.TinOptions.Filter );
                temperature = true;
            }
            else {
                this.ErrorCode = ulSynchronizer.AIn32( this.deviceID, channelInfo.Channel, channelInfo.Scale, out sampleData, GalsarenDaq.Options.Default );
            }
        }
        else if ( this.functionInfo.winBufAllocSize == 32 ) {
            this.ErrorCode = ulSynchronizer.AIn32( this.deviceID, channelInfo.Channel, channelInfo.Scale, out sampleData, GalsarenDaq.Options.Default );
        }
        else {
            this.ErrorCode = ulSynchronizer.AIn( this.deviceID, channelInfo.Channel,  channelInfo.Scale, out sampleData );
        }
                    
        if ( temperature ) {
            return dataValue;
        }
        else if ( this.dataFormat == DataFormat.Scaled ) {
            if ( channelInfo.ExtendedAioInfo.MeasurementType == AnalogMeasurementType.Current && this.deviceType != (Int32)MccBoard.Usb2001gendef.BoardType ) {
                // Scaled = (upper - lower) * raw / maxCount + lower. Current channels, except on
                // Usb2001gendef boards, are also divided by 1000: limits 0 to 20 with raw 32768 of
                // 65535 give about 10.0 and then 0.0100.
                return (Single)((channelInfo.UpperLimit - channelInfo.LowerLimit)*sampleData/functionInfo.maxCount + channelInfo.LowerLimit)/1000.0f;
            }
            else {
                return (Single)(channelInfo.UpperLimit - channelInfo.LowerLimit)*sampleData/functionInfo.maxCount + channelInfo.LowerLimit;
            }
        }
        else {
            // Raw mode returns the count as a Single.
            return sampleData;
        }
    }

    /// <summary>
    /// Software-paced loop for non-buffered mode: while TaskRunning, it reads every slot into
    /// dataBufferInXfer under m_swPacedDataMutex, then sleeps pacerThreadSleepTime. An error sets
    /// Status to Error, releases the mutex and leaves the loop, and the thread ends by clearing
    /// TaskRunning in every case.
    /// </summary>
    private void NonBufferedScanLoopThread()
    {	
        while ( this.TaskRunning ) {

            // Critical section.
            m_swPacedDataMutex.WaitOne();
            
            // The scan also stops mid-way if Stop clears TaskRunning.
            for ( Int32 channel = 0; channel < this.channelCount && this.TaskRunning; ++channel ) {
           
                channelInfo = this.channelInfoList[channel];
                this.dataBufferInXfer[channel] = this.GetAiValue( channelInfo );
                if ( this.ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                    break;
                }
            }

            if ( this.ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
                this.Status    = GalsarenDaq.Status.Error;
                m_swPacedDataMutex.ReleaseMutex();
                break;
            }

            this.Status    = GalsarenDaq.Status.Running;

            m_swPacedDataMutex.ReleaseMutex();
            // Sleeping outside the mutex lets readers take the latest values in the meantime.
            Thread.Sleep(pacerThreadSleepTime) ;
        }

        // Clearing it here ends the task after an error as well as after Stop.
        this.TaskRunning = false;
    } // NonBufferedScanLoopThread

    /// <summary>
    /// Self-paced loop for buffered software mode: each pass reads every list entry into the ring
    /// buffer under m_swPacedDataMutex, increments ScanCount, stops after numberOfScans for finite
    /// scans, then waits until the stopwatch shows the target period has passed since the end of
    /// the previous wait. An error sets Status to Error and exits.
    /// </summary>
    private void BufferedScanLoopThread()
    {
        Double pacerLoopTixTimeOut;
        Double pacerLoopTixCalculated;

        Int64 timeCount;
        Int64 elapsedTicks;

        // Current period target in ms, shortened after a late interval.
        pacerLoopTixTimeOut = this.swPacerTargetTime;
        // Local stop flag for finite scans, so the loop can end without touching TaskRunning.
        Boolean scanResult = TaskRunning;

        try {
            this.swPacerStopWatch.Reset();
            this.swPacerStopWatch.Start();

            while ( scanResult && this.TaskRunning ) {

                // Critical section.
                m_swPacedDataMutex.WaitOne();
            
                // Load up the num channels.
                for ( Int32 channelIndex = 0; channelIndex < channelInfoList.Count && scanResult != false ; ++channelIndex ) {

                    // Update channel info struct for given channel.
                    channelInfo = this.channelInfoList[channelIndex];

                    // Samples are written in list order and wrap at totalCount, matching the
                    // stride the block readers use.
                    this.swPacedBuffer[this.swPacedWriteIndex++] = GetAiValue( channelInfo );

                    if( this.swPacedWriteIndex >= (Int32)this.totalCount ) {
                        this.swPacedWriteIndex = 0;
                    }
                    if ( ErrorCode != (Int32)ErrorInfo.ErrorCode.NoErrors ) {
                        break;
                    }
                }
                m_swPacedDataMutex.ReleaseMutex();

                if ( ErrorCode != (Int32)ErrorInfo.ErrorCode.NoErrors ) {
                    this.Status    = GalsarenDaq.Status.Error;
                    break;
                }

                this.Status    = GalsarenDaq.Status.Running;

                ++this.ScanCount;

                // Finite scans end after numberOfScans; 0 means run until stopped.
                if ( this.numberOfScans != 0 && ( this.ScanCount >= this.numberOfScans ) ) {
                    scanResult = false;
                }

                // Update each time we cross the scan area boundary.
                this.ScanCountOld = this.ScanCount;

                timeCount = 0;
                do {
                    timeCount = this.swPacerStopWatch.ElapsedTicks;

                    elapsedTicks = timeCount - this.previousSwPacerTicks;
                    // Elapsed ms since the previous wait ended, which includes the time spent
                    // reading the channels, using stopWatchResolution per tick.
                    pacerLoopTixCalculated = 1000.0*(this.stopWatchResolution*elapsedTicks);
                    // Sleeps 1 ms while more than 20 ms remain and spins through the last 20 ms to
                    // land closer to the target.
                    if ( ( pacerLoopTixTimeOut - pacerLoopTixCalculated ) > 20.0 ) {
                        Thread.Sleep( 1 );
                    }

                } while((pacerLoopTixCalculated < pacerLoopTixTimeOut) && (scanResult && TaskRunning));


                // Offset the next pace interval by the difference between targeted 
                // and actual time of the previous interval, in milliseconds.
                if (pacerLoopTixCalculated > (1.05 * pacerLoopTixTimeOut)) {
                    // Late by more than 5%: the next period is shortened by the overshoot, e.g.
                    // target 20 ms and actual 23 ms give 17 ms; otherwise it returns to the
                    // target.
                    pacerLoopTixTimeOut = this.swPacerTargetTime - (pacerLoopTixCalculated - pacerLoopTixTimeOut);
                }
                else {
                    pacerLoopTixTimeOut = this.swPacerTargetTime;
                }

                this.previousSwPacerTicks = timeCount;
            }
            this.swPacerStopWatch.Stop();
            this.scanLoopThreadAborted = false;
        }
        catch ( ThreadAbortException ) {
            // An abort is recorded in scanLoopThreadAborted; a normal exit clears it.
            this.scanLoopThreadAborted = true;
        }
    } // BufferedScanLoopThread



    /// <summary>
    /// Reads one value per slot synchronously into scanData[slot], refusing while a scan task is
    /// running. It holds taskMutex for the read and releases it on every path after acquiring it;
    /// the optional timeout is checked after each channel and skips the remaining channels once
    /// exceeded.
    /// </summary>
    public override void SingleIO(Single[] scanData, Double timeOutValue, out Boolean timedOut )
    {
        timedOut = false;

        // Check channel list.
        if ( !CheckChannelList() ) return;  

        // Can't scan while a task is running.
        if ( this.TaskRunning ) {
            // A running scan makes single reads fail with UnAllocatedMemory.
            this.Status = GalsarenDaq.Status.Error;
            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.UnAllocatedMemory;
            return;
        }

        // Try to acquire exclusive access to the task.
        // There is one acquire per instance of the task, an instance
        // may acquire more than one time, (Task could be the same as the instance.
        if ( !AcquireTaskMutex( this.taskMutex ) ) {
                return; 
        }

        // The timeout in ms is converted to stopwatch ticks using the stopwatch frequency. A
        // value of zero or less disables it.
        long timeOutCount = (Int64) timeOutValue * System.Diagnostics.Stopwatch.Frequency / 1000;
        // The stopwatch is started without a reset and stopped at the end, so ElapsedTicks
        // accumulates across calls; the baseline taken here keeps the difference correct. Timeout
        // example: 500 ms at 10,000,000 ticks/s is 5,000,000 ticks, with fractional ms dropped by
        // the cast.
        m_SingleIoStopWatch.Start();
        long elapsedCount = m_SingleIoStopWatch.ElapsedTicks;
        
        Int32 index;	
        for ( index = 0; index < this.channelCount; ++index ) {

            // Update channel info struct for given channel.
            this.channelInfo = this.channelInfoList[this.channelIndexes[index]];

            // Get data based on information set in the AddChannel call.
            Single dataBuffer = this.GetAiValue( this.channelInfo );
            // The timestamp is wall-clock seconds minus lvDateTimeSeconds, overwritten for each
            // channel.
            this.m_sampleScanTime = DateTime.Now.Ticks/(decimal) TimeSpan.TicksPerSecond; 
            this.m_sampleScanTime -= this.lvDateTimeSeconds;

            // Check for errors.
            if ( ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors )	{
                // An error abandons the read: ScanCount 0, Status Error, mutex released.
                this.ScanCount = 0;
                this.Status    = GalsarenDaq.Status.Error;
                this.ReleaseTaskMutex( this.taskMutex );
                return;
            }

            scanData[index] = dataBuffer;

            // Keep scanIndex in range.
            if ( ++this.scanIndex >= this.channelCount ) {
                this.scanIndex = 0;
            }
            this.ScanCount = 1;			
            this.Status    = GalsarenDaq.Status.Idle;

            
            long timerCount = m_SingleIoStopWatch.ElapsedTicks;
            // A timeout of 0 or less disables the check.
            if ( timeOutValue <= 0.0 )  { 
                timedOut = false;
            }
            else if ( timerCount- elapsedCount > timeOutCount) {
                timedOut = true;
            }
            else {
                timedOut = false;
            }

            if ( timedOut )	{
                // Slots after the timeout keep whatever scanData held before.
                break;
            }
        } // for channel count loop
        m_SingleIoStopWatch.Stop();
        // Release exclusive task access.
        this.ReleaseTaskMutex( this.taskMutex );

    }// SingleIO()

    

    /// <summary>
    /// Validates a channel and appends it to the list with DataIndex equal to its position. Checks
    /// run in order: AI support, device number, device detected, resource type, channel validation,
    /// measurement type, range lookup, then device-specific rules on duplicates, contiguity and
    /// matching ranges. Each failure sets ErrorCode and Status Error and returns without adding;
    /// success sets taskDone.
    /// </summary>
    public override void AddChannel( GalsarenDaq.ChannelInfo channelInfo )
    {


        // Reset first so the error check after the range lookup reflects only this call.
        this.ErrorCode = (Int32) ErrorInfo.ErrorCode.NoErrors;

        // Call the base class version.
        base.AddChannel( channelInfo );

        // Check for some possible errors.
        if ( !this.FunctionSupported( GalsarenDaq.SupportMask.AiSupport ) ) {
            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.FunctionNotSupported;
            this.Status    = GalsarenDaq.Status.Error;
            return;
        }

        if ( !this.IsValidDevice( channelInfo.DeviceID ) ) {
            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BadDevNum;
            this.Status    = GalsarenDaq.Status.Error;
            return ; 
        }

        if ( !GalsarenDaq.DeviceDetected( this.deviceID, false ) ) {
            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.NotDaqDevice;
            this.Status    = GalsarenDaq.Status.Error;
            return; 
        }

        if ( channelInfo.Type != GalsarenDaq.ResourceType.AiChannel ) {
            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BoardIsNotAnalog;
            this.Status    = GalsarenDaq.Status.Error;
            return; 
        }

        if ( !this.ValidateChannel( channelInfo ) ) {
            this.Status = GalsarenDaq.Status.Error;
            return;
        }

        if ( !MeasurementTypeSupported( channelInfo ) ) {
            this.ErrorCode = (Int32) ErrorInfo.ErrorCode.NotSupported;
            this.Status    = GalsarenDaq.Status.Error;
            return; 
        }

        // Handle temperature measurement.
        Int32 scale = 0;
        GalsarenDaq.ResourceInfo resourceInfo;

        // Temperature channels on AI/TI devices take their scale from IsAiControllerTempChannel
        // and their range info from the channel's scale before it is replaced; the lookup's code
        // is forced to NoErrors.
        if ( functionInfo.supportsAiAndTiRanges &&  IsAiControllerTempChannel( channelInfo.Channel, ref scale ) ) {
            resourceInfo = this.GetRangeInfoFromScale( channelInfo );
            channelInfo.Scale = scale;
            channelInfo.ExtendedAioInfo.MeasurementType = AnalogMeasurementType.Temperature;
            resourceInfo.code = (Int32) ErrorInfo.ErrorCode.NoErrors;
        }
        else {
            // Other channels get the range that fits the requested limits, and its code becomes
            // the scale.
            resourceInfo = this.GetRangeInfoFromLimits( channelInfo.ExtendedAioInfo.RequestedUpperLimit, 
                channelInfo.ExtendedAioInfo.RequestedLowerLimit, channelInfo.ExtendedAioInfo.MeasurementType ); 
            channelInfo.Scale = resourceInfo.code;
        }
      
        // Mask, lower and upper limits come from the chosen range, not the requested values; the
        // readers scale with these.
        channelInfo.Mask       = (Int32) resourceInfo.mask;
        channelInfo.LowerLimit = resourceInfo.lowerLimit;
        channelInfo.UpperLimit = resourceInfo.upperLimit;
      
        // ErrorCode was reset at the top, so any other value here came from one of the calls made
        // since.
        if ( ErrorCode != (Int32) ErrorInfo.ErrorCode.NoErrors ) {
            this.Status = GalsarenDaq.Status.Error;
            return;
        }

    
        // Some devices only allow certain combinations of scales/ranges scan_A_In
        // For example, cio_DAS16Jr only allows combining 0 to 10V or +/-10V
        // OK to mix 0 to 5V and +/- 5V  because a win_buf value of 2048 or 32767
        // for the respecive ranges represents an endpoint in both cases.

        // Channel Queues - different scales allowed.
        if( this.FunctionInfo.channelQueueSupport ) {

            // Can't have duplicate channels.
            for ( Int32 chan = 0; chan < this.ChannelInfoList.Count; ++chan ) {
                // Channel-queue devices accept any order and mixed ranges but not the same channel
                // twice.
                if ( this.ChannelInfoList[chan].Channel == channelInfo.Channel ) {
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BadChannel;
                    this.Status = GalsarenDaq.Status.Error;
                    return;
                }
            }

            // Some channel queue requirements require channels be numerically contigous.
            if( this.functionInfo.queueRequiresContiguousChannels ) {

                // Contiguity means each new channel is exactly one above the last added: 4, 5 then
                // 7 fails with ChannelsNotContiguous.
                if ( this.ChannelInfoList.Count >= 1 ) {
                    Int32 lastChannelNum = this.ChannelInfoList[this.ChannelInfoList.Count-1].Channel;
                    if ( lastChannelNum+1 != channelInfo.Channel ) {
                        this.ErrorCode = (Int32) ErrorInfo.ErrorCode.ChannelsNotContiguous;
                        this.Status = GalsarenDaq.Status.Error;
                        return;
                    }
                }
            }
            channelInfo.DataIndex = this.channelInfoList.Count;
            this.channelInfoList.Add( channelInfo );
        }

        // Some devices support a scale queue. 
        else if ( this.FunctionInfo.scaleQueueSupport ) {

            // Some channel queue requirements require channels be numerically contigous.
            if( this.functionInfo.queueRequiresContiguousChannels ) {

                // Scale-queue devices check contiguity only when required; no duplicate check is
                // made in this branch.
                if ( this.ChannelInfoList.Count >= 1 )	{
                    Int32 lastChannelNum = this.ChannelInfoList[this.ChannelInfoList.Count-1].Channel;
                    if ( lastChannelNum+1 != channelInfo.Channel ) {
                        this.ErrorCode = (Int32) ErrorInfo.ErrorCode.ChannelsNotContiguous;
                        this.Status = GalsarenDaq.Status.Error;
                        return;
                    }
                }
            }
            channelInfo.DataIndex = this.channelInfoList.Count;
            this.channelInfoList.Add( channelInfo );
        }

        // Channels must be contiguous, single range & resolution only.
        else {
            // Devices without queues need distinct channels that all share one requested range.
            for ( Int32 chan = 0; chan < this.ChannelInfoList.Count; ++chan ) {
                if ( this.ChannelInfoList[chan].Channel == channelInfo.Channel )	{
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BadChannel;
                    this.Status = GalsarenDaq.Status.Error;
                    return;
                }
                if( this.ChannelInfoList[chan].ExtendedAioInfo.RequestedUpperLimit != channelInfo.ExtendedAioInfo.RequestedUpperLimit ) {
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BadDataRange;
                    this.Status = GalsarenDaq.Status.Error;
                    return;
                }
                if( this.ChannelInfoList[chan].ExtendedAioInfo.RequestedLowerLimit != channelInfo.ExtendedAioInfo.RequestedLowerLimit ) {
                    this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BadDataRange;
                    this.Status = GalsarenDaq.Status.Error;
                    return;
                }
            }
            // Contiguous check.
            if ( this.channelInfoList.Count > 0	&& 
                (channelInfo.Channel - this.channelInfoList[this.channelInfoList.Count-1].Channel) != 1 ) {
                // Sweep-only devices need each new channel to be one above the last: list 2, 3
                // then 5 fails with BadAChan.
                this.ErrorCode = (Int32) ErrorInfo.ErrorCode.BadAChan;
                this.Status = GalsarenDaq.Status.Error;
                return;
            }
            channelInfo.DataIndex = this.channelInfoList.Count;
            this.channelInfoList.Add( channelInfo );
        }
        if ( ErrorCode == (Int32) ErrorInfo.ErrorCode.NoErrors ) {
            this.taskDone = true;
        }
    }

        /// <summary>
        /// Accepts a channel whose name, after removing the first "ai" found case-insensitively,
        /// parses as an Int32: "ai3" and "AI12" pass. A name without "ai" makes Remove throw, "ai"
        /// alone leaves an empty string that fails to parse, and a null name throws too; each of
        /// these exceptions returns false.
        /// </summary>
        protected override Boolean ValidateChannelType( GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo )
        {
            String resourceName  = channelInfo.Name;
            
            try {
                // The resource name without "ai" must be a channel number.
                Convert.ToInt32( resourceName.Remove( resourceName.ToLower().IndexOf( "ai"), 2 ) );
                return true;
            }
            catch ( Exception ) {
                return false;
            }
        }
    }
}
