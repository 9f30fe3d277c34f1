/*
 * Drives the counter/timer outputs of one device. It turns per-channel frequency, duty-cycle, time
 * or tick settings into counter load values and programs them through ulSynchronizer. AddChannel
 * fills channelInfoList, and ProcessChannels derives rate limits, the five-counter chip groupings
 * and the task mutex. Start validates the channels, builds scan data through PostProcessChannels,
 * ProcessScanData and SetNextScanData, programs each channel according to its Mask, arms the
 * grouped chips and starts the pacer thread. dataBufferOutXfer, filled by SetNextScanData, is the
 * buffer that Start, Stop and on-the-fly updates read. SingleIO is a one-shot variant with its own
 * buffer and is refused while a task runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using static EvbeTix.GalsarenDaq;
using System.Reflection;

namespace EvbeTix
{
   /// <summary>
   /// Controller for counter output support.
   /// </summary>
   [Obfuscation(Exclude = true, ApplyToMembers = true)]
   public class CoDaqController : MccDaqController
   {
      /// <summary>
      /// Set only around the Stop and Start pair that ProcessScanData issues for a running
      /// frequency-mode task. While it is set, Start skips PostProcessChannels and ProcessScanData
      /// and programs the device from the dataBufferOutXfer values that were just computed.
      /// </summary>
      private bool m_restarting;

      /// <summary>
      /// Constructs a CoDaqController object.
      /// </summary>
      public CoDaqController(int deviceID) : base(deviceID, FunctionType.Co)
      {
         // A nonzero ErrorCode from the base constructor ends construction early, so no counter
         // index, rate limits, duty-cycle limits or clock information are set.
         if (this.ErrorCode != 0)
         {
            return;
         }

         // firstCounterIndex is the number in the name of the device's first counter resource.
         // Channel numbers are offset by it to index the per-counter arrays in
         // counterOutputClockInfo.
         for (int i = 0; i < this.resourceInfos.Length; i++)
         {
            if (this.resourceInfos[i].type == GalsarenDaq.ResourceType.CoChannel &&
                this.resourceInfos[i].deviceID == deviceID)
            {
               // Removes the first "Co" from the name and parses what remains, so a name such as
               // "Co3" gives 3. The loop stops at the first counter resource of this device, so
               // later ones are not looked at.
               this.firstCounterIndex = Convert.ToInt32(
                  this.resourceInfos[i].name.Remove(this.resourceInfos[i].name.IndexOf("Co"), 2));
               break;
            }
         }

         // When the device reports no maximum paced rate, 10,000,000 is assumed and the minimum is
         // that rate divided by maxCount.
         if (this.functionInfo.maxHWPacedRate == 0)
         {
            this.functionInfo.maxHWPacedRate = 10000000;
            this.functionInfo.minHWPacedRate = this.functionInfo.maxHWPacedRate / this.functionInfo.maxCount;
         }

         // With duty-cycle support the limits are kept within 0.01 to 0.99. For example, maxCount
         // 65535 gives 2 / 65535, which rounds to 0 at one decimal, so the minimum is 0.01. The
         // maximum is then min(0.99, round(0.99, 1) = 1.0) = 0.99.
         if (this.functionInfo.dutyCycleSupport == true)
         {
            this.minDutyCycle = Math.Max(0.01, Math.Round(2 / (double)this.functionInfo.maxCount, 1));
            this.maxDutyCycle = Math.Min(0.99, Math.Round(1 - this.minDutyCycle, 1));

            // Each time limit is half of one period at the limiting rate, so 10,000,000 Hz gives 1
            // / 10,000,000 / 2 = 50 ns.
            this.minDutyCycleTime = 1d / this.functionInfo.maxHWPacedRate / 2d;
            this.maxDutyCycleTime = 1d / this.functionInfo.minHWPacedRate / 2d;

            this.minDutyCycleTicks = 2;
            this.maxDutyCycleTicks = this.functionInfo.maxCount;
         }
         else
         {
            // Without duty-cycle support the output is symmetric. Each half may then be one tick
            // long at the least and at most half the counter range, so maxCount 65535 gives (65535
            // + 1) / 2 = 32768.
            this.minDutyCycleTime = 1d / this.functionInfo.maxHWPacedRate / 2d;
            this.maxDutyCycleTime = 1d / this.functionInfo.minHWPacedRate / 2d;

            this.minDutyCycleTicks = 1;
            this.maxDutyCycleTicks = (functionInfo.maxCount + 1) / 2;
         }

         // The per-counter base clocks and paced-rate arrays are read once here. They are indexed
         // by channel minus firstCounterIndex in ProcessChannels, ProcessScanData and
         // SetNextScanData.
         DaqDevInfoApi.Instance.GetCounterOutputClockInfo(deviceID, ref this.counterOutputClockInfo);
      }

      /// <summary>
      /// Gets the counter output clock information.
      /// </summary>
      public CounterOutputClockInfo CounterOutputClockInfo
      {
         get { return this.counterOutputClockInfo; }
      }

      /// <summary>
      /// Gets the maximum rate at which data channels are to be scanned.
      /// </summary>
      public override float MaxScanRate
      {
         get
         {
            // When the first channel runs on an external clock, the cap follows that clock. Mask
            // 0x7 and 0x9 channels take the full external rate, and other channels take half of
            // it, so a 1 MHz external clock gives 500 kHz. The field is updated before the base
            // getter is read.
            if (this.channelInfoList.Count > 0)
            {
               if (this.channelInfoList[0].ExtendedCoInfo.CounterClockSource == CounterClockSource.ExternalClock)
               {
                  if (this.channelInfoList[0].Mask == 0x7 || this.channelInfoList[0].Mask == 0x9)
                  {
                     this.maxScanRate = (float)this.channelInfoList[0].ExtendedCoInfo.ExternalClockRate;
                  }
                  else
                  {
                     this.maxScanRate = (float)this.channelInfoList[0].ExtendedCoInfo.ExternalClockRate / 2.0f;
                  }
               }
            }

            return base.MaxScanRate;
         }
      }

      /// <summary>
      /// Gets the minimum rate at which data channels are to be scanned.
      /// </summary>
      public override float MinScanRate
      {
         get
         {
            return base.MinScanRate;
         }
      }

      /// <summary>
      /// Prepares the channels in the channel list for output by establishing
      /// the scan rate limits and the chipset masks.
      /// </summary>
      public override void ProcessChannels()
      {
         // Nothing is recomputed when CheckChannelList fails.
         if (!this.CheckChannelList())
         {
            return;
         }

         this.ErrorCode = 0;

         // The device-wide paced limits are the starting values. Each channel in the loop then
         // replaces them: external-clock channels from their clock rate, onboard-clock channels
         // from counterOutputClockInfo.
         this.maxScanRate = this.functionInfo.maxHWPacedRate;
         this.minScanRate = this.functionInfo.minHWPacedRate;

         this.channelCount = this.channelInfoList.Count;
         for (int i = 0; i < this.channelCount; i++)
         {
            if (this.channelCount > 0)
            {
               if (this.channelInfoList[i].ExtendedCoInfo.CounterClockSource ==
                 CounterClockSource.ExternalClock)
               {
                  if ((this.channelInfoList[i].Mask == 0x7) || (this.channelInfoList[i].Mask == 0x9))
                  {
                     this.maxScanRate = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate;
                  }
                  else
                  {
                     this.maxScanRate = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate / 2.0f;
                  }
                  // The slowest rate is the fastest one divided by the whole counter range, so
                  // 500,000 Hz over maxCount 65535 gives about 7.6 Hz.
                  this.minScanRate = this.maxScanRate / (float)this.functionInfo.maxCount;
               }
               else
               {
                  // The per-counter arrays are zero-based from the first counter, so channel 5
                  // with firstCounterIndex 4 reads element 1.
                  int index = this.channelInfoList[i].Channel - this.firstCounterIndex;
                  this.maxScanRate = this.counterOutputClockInfo.coMaxHWPacedRate[index];
                  this.minScanRate = this.counterOutputClockInfo.coMinHWPacedRate[index];
               }
            }

            // Mask 0x02 channels are grouped five to a chip. Math.Ceiling(Channel / 5.0) maps
            // channels 1 to 5 to chip code 1 and channels 6 to 10 to chip code 2. A code is added
            // only if it is not already present, with a zero mask at the same index of
            // chipsetMaskList, so the two lists stay parallel.
            if (this.channelInfoList[i].Mask == 0x02)
            {
               int chipsetCode = (int)Math.Ceiling(this.channelInfoList[i].Channel / 5.0);

               if (!this.chipsetCodeList.Contains(chipsetCode))
               {
                  this.chipsetCodeList.Add(chipsetCode);
                  this.chipsetMaskList.Add(0);
               }
            }

            // The limits stored on each channel are the device-wide paced rates, not the
            // per-channel rates found above. Scale records duty-cycle support as 1 or 0.
            this.channelInfoList[i].UpperLimit = this.functionInfo.maxHWPacedRate;
            this.channelInfoList[i].LowerLimit = this.functionInfo.minHWPacedRate;
            this.channelInfoList[i].Scale = this.functionInfo.dutyCycleSupport ? 1 : 0;
         }

         // This second pass runs after every chip code is known. Each Mask 0x02 channel sets bit
         // (Channel - 1) % 5 in its chip's mask. Channels 1 and 3, for example, give 1 | 4 = 5,
         // which Start later writes as 32 + 5 to arm both counters with one write.
         for (int i = 0; i < this.channelCount; i++)
         {
            if (this.channelInfoList[i].Mask == 0x02)
            {
               int chipsetCode = (int)Math.Ceiling(this.channelInfoList[i].Channel / 5.0);

               for (int j = 0; j < this.chipsetCodeList.Count; j++)
               {
                  if (this.chipsetCodeList[j] == chipsetCode)
                  {
                     this.chipsetMaskList[j] |= 1 << ((this.channelInfoList[i].Channel - 1) % 5);
                     break;
                  }
               }
            }
         }

         // The first channel in the list decides the tick cap and the mutex name for the whole
         // list.
         if ((this.channelInfoList[0].Mask == 0x7) || (this.channelInfoList[0].Mask == 0x9))
         {
            this.maxDutyCycleTicks = 65535;
         }

         if ((this.channelInfoList[0].Mask == 0x7) || (this.channelInfoList[0].Mask == 0x9))
         {
            // The device ID is formatted with the invariant culture, so the same device and output
            // kind always produce the same mutex name.
            this.taskMutex = new TaskMutex("MCC-Daq CoScan Dev#" + this.deviceID.ToString(CultureInfo.InvariantCulture));
         }
         else
         {
            this.taskMutex = new TaskMutex("MCC-Daq CioScan Dev#" + this.deviceID.ToString(CultureInfo.InvariantCulture));
         }

         // The base processing runs last, after the rates, chip masks and mutex above are in
         // place.
         base.ProcessChannels();
      }

      /// <summary>
      /// Prepares the set of scan data for output by computing the
      /// frequency, duty cycle and pulse settings of each rate-generating
      /// channel.
      /// </summary>
      public override void ProcessScanData()
      {
         // Holds one row per channel in list order, with the 11 columns that SetNextScanData
         // reads. Column 0 enables the output and columns 1 and 2 hold frequency and duty cycle.
         // Column 3 holds the edge order or idle state, and for Mask 0x09 channels columns 7 to 9
         // hold delay, pulse count and options.
         float[,] scanData = new float[this.channelInfoList.Count, 11];
         // Any Mask 0x09 or 0x07 channel clears this flag. A running task is restarted below only
         // when the flag stays true.
         bool frequencyMode = true;
         float temp;
         float actualDutyCycle;
         float baseClockFrequency;
         for (int i = 0; i < this.channelInfoList.Count; i++)
         {
            actualDutyCycle = 0.5f;

            // The onboard base clock is used only when it is positive and no external clock rate
            // is set. Otherwise the external rate is taken, even when it is zero.
            float edgeFrequency = this.counterOutputClockInfo.coBaseClock[this.channelInfoList[i].Channel
               - this.firstCounterIndex];
            if ((edgeFrequency > 0) && (
               this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0))
            {
               baseClockFrequency = edgeFrequency;
            }
            else
            {
               baseClockFrequency = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate;
            }

            // With no clock, no frequency can be derived, so the method ends with 3130 before any
            // data reaches SetNextScanData.
            if (baseClockFrequency == 0)
            {
               this.ErrorCode = 3130;
               return;
            }

            if (this.m_rateGenerationType == RateGenerationType.Frequency)
            {
               // Frequency mode passes the requested frequency and duty cycle through unchanged.
               temp = (float)(this.channelInfoList[i].ExtendedCoInfo.Frequency);
               actualDutyCycle = (float)(this.channelInfoList[i].ExtendedCoInfo.PulseDutyCycle);
            }
            else if (this.m_rateGenerationType == RateGenerationType.Time)
            {
               // In Time mode one period is the low time plus the high time. For example, 1 ms low
               // and 3 ms high give 1 / 0.004 = 250 Hz at a duty cycle of 3 / 4 = 0.75.
               temp = (float)(1d / (this.channelInfoList[i].ExtendedCoInfo.PulseLowTime +
                  this.channelInfoList[i].ExtendedCoInfo.PulseHighTime));
               actualDutyCycle = (float)(this.channelInfoList[i].ExtendedCoInfo.PulseHighTime /
                  (this.channelInfoList[i].ExtendedCoInfo.PulseLowTime +
                  this.channelInfoList[i].ExtendedCoInfo.PulseHighTime));
            }
            else
            {
               // In Ticks mode the total period in ticks is capped: at twice maxDutyCycleTicks for
               // Mask 0x7 channels and at maxCount for other channels.
               int highLowTicks;
               if (this.channelInfoList[i].Mask == 0x7)
               {
                  highLowTicks = Math.Min(2 * this.maxDutyCycleTicks,
                     this.channelInfoList[i].ExtendedCoInfo.PulseLowTicks +
                     this.channelInfoList[i].ExtendedCoInfo.PulseHighTicks);
               }
               else
               {
                  highLowTicks = Math.Min(this.functionInfo.maxCount,
                     this.channelInfoList[i].ExtendedCoInfo.PulseLowTicks +
                     this.channelInfoList[i].ExtendedCoInfo.PulseHighTicks);
               }
               // Mask 0x9 channels divide the clock by the tick total, and other channels divide
               // twice the clock by it. With a 10 MHz clock and 100 + 100 ticks, Mask 0x9 gives 50
               // kHz and other channels give 100 kHz.
               if (this.channelInfoList[i].Mask == 0x9)
               {
                  temp = (float)(baseClockFrequency / highLowTicks);
               }
               else
               {
                  temp = (float)(2.0f * baseClockFrequency / highLowTicks);
               }
               // The duty cycle uses the uncapped tick counts, converted to float so that the
               // division is not an integer one. For example, 30 high ticks and 70 low ticks give
               // 0.3.
               actualDutyCycle = (float)(this.channelInfoList[i].ExtendedCoInfo.PulseHighTicks /
                  ((float)this.channelInfoList[i].ExtendedCoInfo.PulseLowTicks +
                  (float)this.channelInfoList[i].ExtendedCoInfo.PulseHighTicks));
            }

            // Rows are filled only for Mask 0x02, 0x09, 0x07 and 0x01 channels. A channel with any
            // other mask keeps an all-zero row, so column 0 stays 0.
            if (this.channelInfoList[i].Mask == 0x02)
            {
               scanData[i, 0] = 1;
               scanData[i, 1] = temp;
               scanData[i, 2] = actualDutyCycle;
               scanData[i, 3] = 0;
            }
            if (this.channelInfoList[i].Mask == 0x09)
            {
               frequencyMode = false;
               scanData[i, 0] = 1;
               scanData[i, 1] = temp;
               scanData[i, 2] = actualDutyCycle;
               scanData[i, 3] = (int)this.channelInfoList[i].ExtendedCoInfo.PulseIdleState;
               scanData[i, 7] = (float)this.channelInfoList[i].ExtendedCoInfo.PulseInitialDelay;
               scanData[i, 8] = this.channelInfoList[i].ExtendedCoInfo.PulseCount;
               scanData[i, 9] = this.channelInfoList[i].ExtendedCoInfo.PulseOptions;
            }
            else if (this.channelInfoList[i].Mask == 0x07)
            {
               frequencyMode = false;
               scanData[i, 0] = 1;
               scanData[i, 1] = temp;
               // Mask 0x07 and 0x01 rows always get a 0.5 duty cycle and a zero column 3, whatever
               // was requested.
               scanData[i, 2] = 0.5f;
               scanData[i, 3] = 0;
            }
            else if (this.channelInfoList[i].Mask == 0x1)
            {
               scanData[i, 0] = 1;
               scanData[i, 1] = temp;
               scanData[i, 2] = 0.5f;
               scanData[i, 3] = 0;
            }
         }

         // SetNextScanData receives 0 as its scan-rate argument.
         float startValue = 0;
         this.SetNextScanData(scanData, startValue);

         // A running task whose channels are all frequency-style is stopped and restarted at its
         // current daqScanRate so that the new values take effect. With any Mask 0x09 or 0x07
         // channel the task keeps running, because SetNextScanData has already reprogrammed the
         // outputs while TaskRunning was set.
         if (this.TaskRunning == true)
         {
            if (frequencyMode)
            {
               // Keeps the Start call below from recomputing the data that was just written.
               this.m_restarting = true;
               float rate = this.daqScanRate;
               this.Stop();
               this.Start(ref rate, 0);
               this.m_restarting = false;
            }
         }
      }


      /// <summary>
      /// Checks that the low and high times or ticks are equal for channels
      /// that only support a symmetric output.
      /// </summary>
      public override void PostProcessChannels()
      {
         // The loop runs over channelCount as set by ProcessChannels, and skips Mask 0x02 and 9
         // channels. In Time mode, unequal low and high times set 3090. In Ticks mode, unequal
         // tick counts set 3091. The loop does not stop on an error, and Frequency mode passes
         // every channel.
         for (int i = 0; i < this.channelCount; i++)
         {
            if (this.channelInfoList[i].Mask != 0x02 &&
                this.channelInfoList[i].Mask != 9)
            {
               if (this.m_rateGenerationType == RateGenerationType.Time)
               {
                  if (this.channelInfoList[i].ExtendedCoInfo.PulseLowTime !=
                     this.channelInfoList[i].ExtendedCoInfo.PulseHighTime)
                  {
                     this.ErrorCode = 3090;
                  }
               }
               else if (this.m_rateGenerationType == RateGenerationType.Ticks)
               {
                  if (this.channelInfoList[i].ExtendedCoInfo.PulseLowTicks !=
                     this.channelInfoList[i].ExtendedCoInfo.PulseHighTicks)
                  {
                     this.ErrorCode = 3091;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Starts the background operation of the Co process.
      /// </summary>
      /// <param name="scanRate">The requested scan rate in Hz.</param>
      public override void Start(ref float scanRate, int numberOfScans)
      {
         // The checks run in this order: OkToStart, the channel list, then base.Start. A failure
         // at any step returns before any counter is programmed.
         if (!this.OkToStart())
         {
            return;
         }

         if (!this.CheckChannelList())
         {
            return;
         }
         base.Start(ref scanRate, numberOfScans);
         if (this.ErrorCode != 0)
         {
            return;
         }

         // PostProcessChannels does not end Start on its own error. ProcessScanData does not clear
         // ErrorCode, so the check after it catches failures from both calls.
         if (this.m_restarting == false)
         {
            // validate the channel settings
            this.PostProcessChannels();

            // post channel list processing
            this.ProcessScanData();
            if (this.ErrorCode != 0)
            {
               return;
            }
         }

         this.TaskRunning = true;
         // Without a transfer buffer there are no values to load, so Start ends with Error status
         // and 1273.
         if (null == this.dataBufferOutXfer)
         {
            this.Status = Status.Error;
            this.ErrorCode = 1273;
            return;
         }

         // The device's base clock is what scanRate reports back to the caller at the end.
         this.scanRate = this.functionInfo.baseClock;

         // create the scan pacer thread
         this.scanPacer = new Thread(new ThreadStart(this.ScanPacerThread));

         int chipsetBaseAddress = 0;

         // Each channel is programmed according to its Mask. For Mask 0x02 channels the chip's
         // register base address is 4 * chip + 1 on devices with at most 10 channels and 2 * chip
         // + 1 otherwise, where chip is (Channel - 1) / 5. Channel 7 therefore gives 5 or 3.
         for (int i = 0; i < this.channelCount; i++)
         {
            if (this.channelInfoList[i].Mask == 0x02)
            {
               if (functionInfo.numberOfChannels <= 10)
               {
                  chipsetBaseAddress = 4 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
               }
               else
               {
                  chipsetBaseAddress = 2 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
               }

               // CONFIGURE COUNTER SOURCE AND MODE...
               int divideCode = (int)this.dataBufferOutXfer[i, 6];
               // After SetNextScanData, column 6 holds the number of divide passes. Adding 10 for
               // the onboard clock gives 11 after one pass and 12 after two. External-clock
               // channels pass column 6 unchanged, which is 1 after their single pass.
               if (this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0)
               {
                  divideCode += 10;
               }

               // Config9513 takes the enable flag from column 0 and a second flag that is true
               // when numberOfScans is 0. A nonzero result ends Start with Error status, and
               // channels programmed before it stay as they are.
               this.ErrorCode = this.ulSynchronizer.Config9513(this.deviceID,
                                                               this.channelInfoList[i].Channel,
                                                               divideCode,
                                                               (this.dataBufferOutXfer[i, 0] == 0) ? false : true,
                                                               (numberOfScans == 0) ? true : false);
               if (this.ErrorCode != 0)
               {
                  this.Status = Status.Error;
                  return;
               }

               // LOAD COUNTERS...
               this.ulSynchronizer.CLoad(this.deviceID, 100 +
                  this.channelInfoList[i].Channel, (UInt32)this.dataBufferOutXfer[i, 5]);
               // Counter 100 + Channel has just been loaded with column 5. The channel itself now
               // gets column 4, so together they hold the two parts of the period computed in
               // SetNextScanData.
               this.ulSynchronizer.CLoad(this.deviceID, this.channelInfoList[i].Channel, (UInt32)this.dataBufferOutXfer[i, 4]);
               // LOAD CHIPSET 9513.....
               this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                  192 + (1 << ((this.channelInfoList[i].Channel - 1) % 5)));
               // Each register write adds either the counter's single bit or its 1-based position
               // in the chip to a fixed value. For channel 7, 2 is added to 192 and to 64, and 1 +
               // 1 is added to 224 or 232.
               this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                  64 + (1 << ((this.channelInfoList[i].Channel - 1) % 5)));

               // Column 3 picks the final register value. Zero is the high-low order used by the
               // count split in SetNextScanData.
               if (this.dataBufferOutXfer[i, 3] == 0)
               {
                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                     224 + (this.channelInfoList[i].Channel - 1) % 5 + 1);
               }
               else
               {
                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                     232 + ((this.channelInfoList[i].Channel - 1) % 5) + 1);
               }
            }
            else if (this.channelInfoList[i].Mask == 0x07)
            {
               // Mask 0x07 outputs start only when column 0 is nonzero. The frequency is rounded
               // to two decimals before TimerOutStart receives it by reference.
               if (this.dataBufferOutXfer[i, 0] != 0)
               {
                  // Round the frequency desired to be in line with what will be programmed.
                  double frequency = Math.Round(this.dataBufferOutXfer[i, 1], 2);
                  this.ErrorCode = this.ulSynchronizer.TimerOutStart(this.deviceID,
                                                      this.channelInfoList[i].Channel, ref frequency);
               }

               if (this.ErrorCode != 0)
               {
                  this.Status = Status.Error;
                  return;
               }
            }
            else if (this.channelInfoList[i].Mask == 0x09)
            {
               if (this.dataBufferOutXfer[i, 0] != 0)
               {
                  // Round the frequency desired to be in line with what will be programmed.
                  double frequency = Math.Round(this.dataBufferOutXfer[i, 1], 2);
                  double dutyCycle = this.dataBufferOutXfer[i, 2];
                  // Only bit 0 of column 3 is passed as the idle state. Column 8 is cast to uint
                  // for the pulse count.
                  int idleState = (int)this.dataBufferOutXfer[i, 3] & 1;
                  double initialDelay = this.dataBufferOutXfer[i, 7];
                  int pulseOptions = (int)this.dataBufferOutXfer[i, 9];

                  uint pulseCount = (uint)this.dataBufferOutXfer[i, 8];

                  // A trigger is armed only for pulse outputs that have a trigger configured. If
                  // it cannot be armed, the output is not started and its error is kept.
                  if ((this.m_triggerMode == TriggerMode.Basic && this.m_basicTrigger.Type != BasicTriggerType.None) ||
                     (this.m_triggerMode == TriggerMode.Gated && this.m_gatedTrigger.Type != GatedTriggerType.None))
                  {
                     this.ErrorCode = this.SetTrigger();
                  }

                  if (this.ErrorCode == 0)
                  {
                     this.ErrorCode = this.ulSynchronizer.PulseOutStart(this.deviceID,
                                                         this.channelInfoList[i].Channel,
                                                         ref frequency,
                                                         ref dutyCycle,
                                                         pulseCount,
                                                         ref initialDelay,
                                                         idleState,
                                                         pulseOptions);
                  }
               }
               // A failed trigger, or a failed PulseOutStart after it, ends Start here with Error
               // status.
               if (this.ErrorCode != 0)
               {
                  this.Status = Status.Error;
                  return;
               }
            }
            else if (this.channelInfoList[i].Mask == 0x01)
            {
               // Mask 0x01 channels are put into square-wave mode and loaded with column 5, the
               // clock divisor that SetNextScanData derived.
               this.ulSynchronizer.Config8254ForSquareWave(this.deviceID, this.channelInfoList[i].Channel);
               this.ulSynchronizer.CLoad(this.deviceID, this.channelInfoList[i].Channel, (uint)this.dataBufferOutXfer[i, 5]);
            }
         }

         // Grouped chips are armed only when the first channel has Mask 0x02. Each chip gets one
         // write of 32 plus the bits of all its channels, collected in ProcessChannels.
         if (this.channelInfoList[0].Mask == 0x02)
         {
            // ARM ALL CHIPSET 9513s
            for (int i = 0; i < this.chipsetCodeList.Count; i++)
            {
               if (functionInfo.numberOfChannels <= 10)
               {
                  chipsetBaseAddress = 4 * (this.chipsetCodeList[i] - 1) + 1;
               }
               else
               {
                  chipsetBaseAddress = 2 * (this.chipsetCodeList[i] - 1) + 1;
               }
               this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                  32 + this.chipsetMaskList[i]);
            }
         }

         // The caller gets back the base clock set earlier, not the rate it asked for.
         scanRate = this.scanRate;

         this.TaskRunning = true;
         this.Status = Status.Running;

         // The start time is taken just before the pacer thread starts. Every early return above
         // leaves the thread created but not started.
         this.scanStartTime = Utility.GetCurrentTime();
         this.scanPacer.Start();
         this.initialized = true;
         
      }

      /// <summary>
      /// Programs the device with the needed trigger type.
      /// </summary>
      [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
      public override int SetTrigger()
      {
         // Only Basic mode is programmed. Edge, level and pattern triggers each map to a code that
         // is passed to ulSynchronizer.SetTrigger, and its result is returned. Any other mode, and
         // any other Basic trigger type, falls through to 3015.
         int triggerCode = 0;

         if (this.m_triggerMode == TriggerMode.Basic)
         {
            if (this.m_basicTrigger.Type == BasicTriggerType.DigitalEdge)
            {
               if (this.m_basicTrigger.Edge == TriggerEdge.Rising)
               {
                  triggerCode = 12;
               }
               else
               {
                  triggerCode = 13;
               }

               return this.ulSynchronizer.SetTrigger(this.deviceID, triggerCode, 0, 0);
            }
            else if (this.m_basicTrigger.Type == BasicTriggerType.DigitalLevel)
            {
               // Any level other than Low maps to 10.
               if (this.m_basicTrigger.DigitalLevel == DigitalLevel.Low)
               {
                  triggerCode = 11;
               }
               else
               {
                  triggerCode = 10;
               }
               return this.ulSynchronizer.SetTrigger(this.deviceID, triggerCode, 0, 0);
            }
            else if (this.m_basicTrigger.Type == BasicTriggerType.DigitalPattern)
            {
               // set trigger configuration based on the pattern sense
               if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.EqualPattern)
               {
                  // A sense that matches none of the four leaves triggerCode at 0, and 0 is sent
                  // as it is.
                  triggerCode = 16;
               }
               else if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.NotEqualPattern)
               {
                  triggerCode = 17;
               }
               else if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.AbovePattern)
               {
                  triggerCode = 18;
               }
               else if (this.m_basicTrigger.DigitalPatternTriggerSense == DigitalPatternTriggerSense.BelowPattern)
               {
                  triggerCode = 19;
               }

               // set up the digital port used for the trigger pattern
               CbwApi.Instance.SetConfig(2, (int)this.deviceID, 0, 345, this.m_basicTrigger.TriggerChannel);

               // The trigger channel's port is configured as an input before SetTrigger runs.
               // SetTrigger then receives the port mask and pattern cast to ushort.
               this.ulSynchronizer.DConfigPort(
                  this.deviceID,
                  this.m_basicTrigger.TriggerChannel,
                  GalsarenDaq.Direction.SignalIn);

               return this.ulSynchronizer.SetTrigger(this.deviceID, triggerCode,
                  (ushort)this.m_basicTrigger.PortMask, (ushort)this.m_basicTrigger.Pattern);
            }
         }
         return 3015;
      }

      /// <summary>
      /// Stops the background operation of the Co process.
      /// </summary>
      public override void Stop()
      {
         // Does nothing unless a task is running. TaskRunning is cleared before base.Stop is
         // called.
         if (this.TaskRunning)
         {
            this.TaskRunning = false;
            base.Stop();

            int chipsetBaseAddress = 0;

            // When the first channel has Mask 0x02, every grouped chip is disarmed first with 192
            // plus its mask. Each Mask 0x02 counter then gets its own final write in the loop
            // below.
            if (this.channelInfoList[0].Mask == 0x02)
            {
               // disarm ALL CHIPSET 9513s
               for (int i = 0; i < this.chipsetCodeList.Count; i++)
               {
                  if (functionInfo.numberOfChannels <= 10)
                  {
                     chipsetBaseAddress = 4 * (this.chipsetCodeList[i] - 1) + 1;
                  }
                  else
                  {
                     chipsetBaseAddress = 2 * (this.chipsetCodeList[i] - 1) + 1;
                  }

                  // synchronizeULCalls chooses between ulSynchronizer and direct calls to the same
                  // operations, and every branch in this method follows it.
                  if (this.synchronizeULCalls == true)
                  {
                     this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                        192 + this.chipsetMaskList[i]);
                  }
                  else
                  {
                     CbwApi.Instance.OutByte(this.deviceID, chipsetBaseAddress,
                        192 + this.chipsetMaskList[i]);
                  }
               }
            }

            // stop all counter output(s)
            for (int i = 0; i < this.channelCount; i++)
            {
               // Each kind of output is stopped by its own call: Mask 0x07 by TimerOutStop, 0x09
               // by PulseOutStop and 0x01 by Stop8254Counter. Channels with any other mask get no
               // call.
               if (this.channelInfoList[i].Mask == 0x02)
               {
                  if (functionInfo.numberOfChannels <= 10)
                  {
                     chipsetBaseAddress = 4 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
                  }
                  else
                  {
                     chipsetBaseAddress = 2 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
                  }

                  if (this.synchronizeULCalls == true)
                  {
                     this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                        224 + ((this.channelInfoList[i].Channel - 1) % 5) + 1);
                  }
                  else
                  {
                     CbwApi.Instance.OutByte(this.deviceID, chipsetBaseAddress,
                        224 + ((this.channelInfoList[i].Channel - 1) % 5) + 1);
                  }
               }
               else if (this.channelInfoList[i].Mask == 0x07)
               {
                  if (this.synchronizeULCalls == true)
                  {
                     this.ulSynchronizer.TimerOutStop(this.deviceID, this.channelInfoList[i].Channel);
                  }
                  else
                  {
                     CbwApi.Instance.TimerOutStop(this.deviceID, this.channelInfoList[i].Channel);
                  }
               }
               else if (this.channelInfoList[i].Mask == 0x09)
               {
                  if (this.synchronizeULCalls == true)
                  {
                      this.ulSynchronizer.PulseOutStop(this.deviceID, this.channelInfoList[i].Channel);
                  }
                  else
                  {
                     CbwApi.Instance.PulseOutStop(this.deviceID, this.channelInfoList[i].Channel);
                  }
               }
               else if (this.channelInfoList[i].Mask == 0x01)
               {
                  if (this.synchronizeULCalls == true)
                  {
                     this.ulSynchronizer.Stop8254Counter(this.deviceID, this.channelInfoList[i].Channel);
                  }
                  else
                  {
                     DaqDevInfoApi.Instance.Stop8254Counter(this.deviceID, this.channelInfoList[i].Channel);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Outputs a pulse for a timer/counter channel.
      /// </summary>
      /// <param name="channelNumber">The channel number of the timer/counter.</param>
      /// <param name="frequency">The requested frequency in Hertz.</param>
      /// <param name="dutyCycle">The requested duty cycle.</param>
      public override void PulseOutStart(int channelNumber, double frequency, double dutyCycle)
      {
         // Finds the list position of channelNumber. A channel that is not in the list sets 3007,
         // and nothing is started.
         int index = -1;
         for (int i = 0; i < this.channelInfoList.Count; i++)
         {
            if (channelNumber == this.channelInfoList[i].Channel)
            {
               index = i;
               break;
            }
         }
         if (index == -1)
         {
            this.ErrorCode = 3007;
            return;
         }

         // Only bit 0 of the channel's idle state is used as the idle level. It is taken from
         // the channel, as the scan's transfer buffer is null before any scan.
         int idleState = (int)this.channelInfoList[index].ExtendedCoInfo.PulseIdleState & 1;
         // The pulse output runs with no initial delay, with options 0 and a pulse count of 0. The
         // adjusted frequency and duty cycle come back through the ref arguments but are not
         // stored.
         double intialDelay = 0;
         int pulseOptions = 0;
         this.ErrorCode = this.ulSynchronizer.PulseOutStart(this.deviceID, channelNumber,
            ref frequency, ref dutyCycle, 0, ref intialDelay, idleState, pulseOptions);
      }

      /// <summary>
      /// Releases host PC resources that are associated with a particular 
      /// background operation.
      /// </summary>
      protected override void ReleaseResourcesForFiniteScan()
      {
         // For a finite scan, only the task mutex is released.
         this.ReleaseTaskMutex(this.taskMutex);
      }

      /// <summary>
      /// Updates the status of the buffered process.
      /// </summary>
      public override void UpdateStatus()
      {
         // A nonzero ErrorCode takes precedence over TaskRunning when the status is chosen.
         if (!this.CheckChannelList())
         {
            return;
         }

         if (this.ErrorCode != 0)
         {
            this.Status = GalsarenDaq.Status.Error;
         }
         else
         {
            this.Status = this.TaskRunning ? GalsarenDaq.Status.Running : GalsarenDaq.Status.Idle;
         }

         base.UpdateStatus();
      }

      /// <summary>
      /// Sets the next set of output scan data.
      /// </summary>
      /// <param name="scanData">The next set of output scan data.</param>
      /// <param name="scanRate">The scan rate.</param>
      public override void SetNextScanData(float[,] scanData, float scanRate)
      {
         // An empty channel list is an error here, raised before any buffer is touched.
         if (this.channelInfoList.Count == 0)
         {
            this.ErrorCode = 3001;
            this.Status = GalsarenDaq.Status.Error;
            return;
         }

         // The transfer buffer is kept across calls and reallocated only when its row count
         // differs from channelCount. When scanData has fewer than 11 columns, the columns beyond
         // its width keep their earlier values.
         if (this.dataBufferOutXfer == null || this.dataBufferOutXfer.GetLength(0) != this.channelCount)
         {
            this.dataBufferOutXfer = new float[channelCount, 11];
         }

         float edgeFrequency;
         for (int i = 0; i < this.channelCount; i++)
         {
            // Row i takes the scanData row at the channel's DataIndex. At most 11 columns are
            // copied, and fewer when scanData is narrower.
            for (int j = 0; j < 11 && j < scanData.GetLength(1); j++)
            {
               this.dataBufferOutXfer[i, j] = scanData[this.channelInfoList[i].DataIndex, j];
            }

            edgeFrequency = 0;

            if (this.channelInfoList[i].Mask == 0x02)
            {
               // Column 6 holds the decade exponent for the source divider. Each pass of the loop
               // divides the onboard clock by ten more, until both counts fit in maxCount. An
               // external clock cannot be divided, so it takes one pass.
               this.dataBufferOutXfer[i, 6] = 0;
               float divideCode = 4;

               // handle sample clock configuration
               // configure to divide by 4 control code first
               float actualDutyCycle = 0;
               float baseClockFrequency;
               string baseClockUnit = string.Empty;

               float requestedDutyCycle;
               requestedDutyCycle = scanData[this.channelInfoList[i].DataIndex, 2];
               // The requested duty cycle is rounded to hundredths, so 0.736 becomes 0.74.
               requestedDutyCycle = (float)Math.Round(100 * requestedDutyCycle) / 100;

               float dutyCycleIncrement;
               do
               {
                  if (this.channelInfoList[i].ExtendedCoInfo.CounterClockSource == CounterClockSource.OnBoardClock)
                  {
                     baseClockFrequency = this.counterOutputClockInfo.coBaseClock[this.channelInfoList[i].Channel - this.firstCounterIndex] /
                        (float)Math.Pow(10, this.dataBufferOutXfer[i, 6]);
                  }
                  else
                  {
                     baseClockFrequency = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate;
                  }

                  // The total counts per period are the base clock over the requested frequency,
                  // but at least 4. With a 1 MHz onboard clock and 5 Hz requested, the first pass
                  // gives 200,000 counts, split 100,000 each, which exceeds maxCount 65535. The
                  // second pass divides the clock by 10 and gives 20,000 counts, split 10,000
                  // each.
                  divideCode = (float)Math.Max(4,
                     Math.Round(baseClockFrequency) / this.dataBufferOutXfer[i, 1]);
                  // A duty step is one count expressed as a percentage, but never below 1 percent.
                  // With 20 counts a step is 5 percent, and with 7 counts it is round(14.3) = 14.
                  // At the minimum of 4 counts the duty cycle is forced to 0.5.
                  if (divideCode > 4)
                  {
                     // calculate increment based on data counter load value
                     dutyCycleIncrement = (float)Math.Max(1,
                        100 * (1 / divideCode));
                     dutyCycleIncrement = (float)Math.Round(dutyCycleIncrement);

                     requestedDutyCycle = GetActualDutyCycle(requestedDutyCycle, dutyCycleIncrement);
                  }
                  else
                  {
                     dutyCycleIncrement = 0;
                     requestedDutyCycle = 0.5f;
                  }
                  // With column 3 at zero, column 4 takes (1 - duty) of the counts; otherwise it
                  // takes duty of them, and column 5 gets the rest. Both are held at 2 or more.
                  // For example, 10 counts at 0.9 with column 3 at zero give 1, which is raised to
                  // 2, leaving 8.
                  if (this.dataBufferOutXfer[i, 3] == 0)
                  {
                     // High-low (leading edge high)
                     this.dataBufferOutXfer[i, 4] = divideCode * (1 - requestedDutyCycle);

                  }
                  else
                  {
                     // Low-High (leading edge low)
                     this.dataBufferOutXfer[i, 4] = divideCode * requestedDutyCycle;
                  }

                  if (this.dataBufferOutXfer[i, 4] < 2)
                  {
                     this.dataBufferOutXfer[i, 4] = 2;
                  }
                  this.dataBufferOutXfer[i, 5] = divideCode - this.dataBufferOutXfer[i, 4];

                  if (this.dataBufferOutXfer[i, 5] < 2)
                  {
                     this.dataBufferOutXfer[i, 5] = 2;
                     this.dataBufferOutXfer[i, 4] = divideCode - this.dataBufferOutXfer[i, 5];
                  }
                  this.dataBufferOutXfer[i, 6]++; // establish divide ratio

               } while (this.channelInfoList[i].ExtendedCoInfo.CounterClockSource == CounterClockSource.OnBoardClock &&
                        (this.dataBufferOutXfer[i, 4] > this.functionInfo.maxCount ||
                        this.dataBufferOutXfer[i, 5] > this.functionInfo.maxCount));

               // round the counter load values
               this.dataBufferOutXfer[i, 4] = (float)Math.Round(this.dataBufferOutXfer[i, 4]);
               this.dataBufferOutXfer[i, 5] = (float)Math.Round(this.dataBufferOutXfer[i, 5]);
               // After rounding, a requested duty cycle of 0.5 with unequal counts adds one count
               // to the smaller part. For example, 2 and 3 become 3 and 3, so both halves match
               // and the period grows by one count.
               if (this.dataBufferOutXfer[i, 2] == 0.5 && this.dataBufferOutXfer[i, 4] != this.dataBufferOutXfer[i, 5])
               {
                  if (this.dataBufferOutXfer[i, 4] < this.dataBufferOutXfer[i, 5])
                  {
                     this.dataBufferOutXfer[i, 4]++;
                  }
                  else
                  {
                     this.dataBufferOutXfer[i, 5]++;
                  }
               }

               // actualDutyCycle is set to the total counts per period. Column 1 then becomes the
               // frequency those counts really produce, so 100,000 Hz over 20,000 counts gives 5
               // Hz.
               actualDutyCycle = this.dataBufferOutXfer[i, 4] + this.dataBufferOutXfer[i, 5];
               this.dataBufferOutXfer[i, 1] = baseClockFrequency / actualDutyCycle;

               // adjust desired frequency based on above clock freq
               float dummyFrequency;
               // Utility.AdjustScaleValue supplies the value stored in column 1 through its out
               // argument.
               Utility.AdjustScaleValue(this.dataBufferOutXfer[i, 1], out dummyFrequency, ref baseClockUnit);
               this.dataBufferOutXfer[i, 1] = dummyFrequency;

               // update Co data for storage
               for (int j = 0; j < 4 && j < scanData.GetLength(1); j++)
               {
                  // Columns 0 to 3 are written back to scanData so that the caller sees the
                  // achieved frequency and the duty value in use.
                  scanData[this.channelInfoList[i].DataIndex, j] = this.dataBufferOutXfer[i, j];
               }

               // Columns 5 and 6 hold the frequencies for a period two counts longer and two
               // counts shorter. At 100,000 Hz with 20,000 counts that is 100,000 / 20,002 ≈
               // 4.9995 Hz and 100,000 / 19,998 ≈ 5.0005 Hz. At 65534 or more counts, or at 4 or
               // fewer, the achieved frequency is used instead.
               if (actualDutyCycle < 65534)
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = baseClockFrequency / (actualDutyCycle + 2);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = scanData[this.channelInfoList[i].DataIndex, 1];
               }
               if (actualDutyCycle > 4)
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = baseClockFrequency / (actualDutyCycle - 2);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = scanData[this.channelInfoList[i].DataIndex, 1];
               }
               // Column 4 of scanData reports the duty step in percent. Column 2 of both arrays
               // gets the snapped duty cycle, clamped to 0.01 to 0.99.
               scanData[this.channelInfoList[i].DataIndex, 4] = dutyCycleIncrement;

               float actualCounts0;

               actualCounts0 = Math.Min(0.99f, Math.Max(0.01f, requestedDutyCycle));
               scanData[this.channelInfoList[i].DataIndex, 2] = dataBufferOutXfer[i, 2] = actualCounts0;
            }
            else if (this.channelInfoList[i].Mask == 0x09)
            {
               // Get the clock frequency
               float divideXFreq = this.counterOutputClockInfo.coBaseClock[this.channelInfoList[i].Channel - this.firstCounterIndex];
               // The onboard clock is used only when it is positive and no external rate is set,
               // as in ProcessScanData.
               if ((divideXFreq > 0) && (this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0))
               {
                  edgeFrequency = divideXFreq;
               }
               else
               {
                  edgeFrequency = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate;
               }

               // maxF is the clock divided by maxCount, the lowest frequency the counter can
               // reach, and serves as the floor below. maxBinaryCountedFreq, half the clock, is
               // the ceiling.
               float maxF = edgeFrequency / (uint)this.functionInfo.maxCount;

               ClockSource cs;
               float maxBinaryCountedFreq = edgeFrequency / 2;
               if (this.channelInfoList[i].ExtendedCoInfo.CounterClockSource ==
                 CounterClockSource.ExternalClock)
               {
                  cs = ClockSource.ExternalClock;
               }
               else
               {
                  cs = ClockSource.OnboardClock;
               }

               this.ValidateRateGenerationFrequency(
                  scanData[this.channelInfoList[i].DataIndex, 1], 
                  cs, 
                  maxBinaryCountedFreq);

               // The divisor is rounded to the nearest count. A 10 MHz clock gives 10,000 for 1
               // kHz requested. For 3 MHz requested it gives round(3.33) = 3, an achieved 3.33
               // MHz, which stays under the 5 MHz ceiling.
               int divideCode = (int)Math.Round(edgeFrequency / scanData[this.channelInfoList[i].DataIndex, 1]);
               float actualFrequency;
               actualFrequency = (float)Math.Min(maxBinaryCountedFreq, edgeFrequency / divideCode);
               actualFrequency = Math.Max(maxF, actualFrequency);

               // pulseWidth is the period in clock counts minus one, and a duty step is 100
               // divided by it, but never below 1 percent. A width of 9,999 gives 1, and a width
               // of 19 gives round(5.26) = 5.
               uint pulseWidth = (uint)(edgeFrequency / actualFrequency) - 1;
               float dutyCycleIncrement = (float)Math.Max(1,
                  100 * (1d / pulseWidth));
               dutyCycleIncrement = (float)Math.Round(dutyCycleIncrement);
               float requestedDutyCycle;
               requestedDutyCycle = scanData[this.channelInfoList[i].DataIndex, 2];

               this.dataBufferOutXfer[i, 1] = scanData[this.channelInfoList[i].DataIndex, 1] = actualFrequency;
               // Columns 5 and 6 hold the frequencies for a period one count longer and one count
               // shorter, such as 10 MHz / 10,001 and 10 MHz / 9,999 around 1 kHz. At the floor or
               // the ceiling they hold the achieved frequency instead.
               if (actualFrequency > maxF)
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = edgeFrequency / (divideCode + 1);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = actualFrequency;
               }
               if (actualFrequency < maxBinaryCountedFreq)
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = edgeFrequency / (divideCode - 1);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = actualFrequency;
               }
               scanData[this.channelInfoList[i].DataIndex, 4] = dutyCycleIncrement;
               // The requested duty cycle is stored unchanged in both arrays.
               scanData[this.channelInfoList[i].DataIndex, 2] = dataBufferOutXfer[i, 2] = requestedDutyCycle;
            }
            else if (this.channelInfoList[i].Mask == 0x07)
            {
               // only a 50% duty cycle is supported
               if(scanData[ i, 2 ] != 0.5f)
               {
                   // Any other duty cycle ends the whole update with 3107. Later channels are not
                   // processed, and the hardware block below is not reached.
                   this.ErrorCode = 3107;
                   return;
               }

               float minF = functionInfo.minHWPacedRate; // timer in rate generator mode
               float maxF = functionInfo.maxHWPacedRate; // timer in rate generator mode

               // Get the clock frequency
               float divideXFreq = this.counterOutputClockInfo.coBaseClock[this.channelInfoList[i].Channel - this.firstCounterIndex];
               // With the onboard clock, the range runs from that clock down to clock / maxCount.
               // When an external rate is set, the device-wide paced limits apply.
               if ((divideXFreq > 0) && (this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0))
               {
                  minF = divideXFreq / this.functionInfo.maxCount;
                  maxF = divideXFreq;
                  edgeFrequency = divideXFreq;
               }
               else
               {
                  minF = functionInfo.minHWPacedRate;
                  maxF = functionInfo.maxHWPacedRate;
                  edgeFrequency = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate;
               }

               ClockSource cs;

               if (this.channelInfoList[i].ExtendedCoInfo.CounterClockSource ==
                 CounterClockSource.ExternalClock)
               {
                  cs = ClockSource.ExternalClock;
               }
               else
               {
                  cs = ClockSource.OnboardClock;
               }

               this.ValidateRateGenerationFrequency(
                  scanData[this.channelInfoList[i].DataIndex, 1],
                  cs,
                  edgeFrequency);

               // Here the divisor is truncated, not rounded, so 10 MHz over 3 MHz gives 3 and an
               // achieved 3.33 MHz, which is then kept within the range above.
               int divideCode = (int)(edgeFrequency / scanData[this.channelInfoList[i].DataIndex, 1]);
               float actualFrequency = Math.Min(maxF, edgeFrequency / divideCode);
               actualFrequency = Math.Max(minF, actualFrequency);
               this.dataBufferOutXfer[i, 1] = scanData[this.channelInfoList[i].DataIndex, 1] = actualFrequency;
               // Columns 5 and 6 hold the frequencies one count slower and one count faster, or
               // the achieved frequency when it sits at the limit.
               if (actualFrequency > minF)
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = edgeFrequency / (divideCode + 1);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = actualFrequency;
               }
               if (actualFrequency < maxF)
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = edgeFrequency / (divideCode - 1);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = actualFrequency;
               }
            }
            else if (this.channelInfoList[i].Mask == 0x01)
            {
               float frequency;
               // Bit (Channel - firstCounterIndex) of extClockOnlyFlags is tested. With an offset
               // of 2, that is the bit worth 4.
               bool is8253 = (functionInfo.extClockOnlyFlags & (long)Math.Pow(2, this.channelInfoList[i].Channel - this.firstCounterIndex)) != 0;
               ClockSource cs;

               // With no device base clock, or when that bit is set, the external clock rate is
               // the source.
               if ((functionInfo.baseClock == 0) ||
                  is8253)
               {
                  edgeFrequency = (float)this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate;
                  cs = ClockSource.ExternalClock;
               }
               else
               {
                  edgeFrequency = functionInfo.baseClock;
                  cs = ClockSource.OnboardClock;
               }

               // maxF, the clock over maxCount, is the floor here, and the clock itself is the
               // ceiling.
               float maxF = edgeFrequency / functionInfo.maxCount; // timer in rate generator mode
               float maxBinaryCountedFreq = edgeFrequency;

               this.ValidateRateGenerationFrequency(scanData[
                  this.channelInfoList[i].DataIndex, 1], cs, edgeFrequency);

               // A validation error leaves the for loop. Later channels are not processed, and the
               // on-the-fly block below is skipped because ErrorCode is nonzero.
               if (this.ErrorCode != (int)ErrorInfo.ErrorCode.NoErrors)
                  break;

               // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one.
               // For example, 1 MHz over 400 kHz is 2.5, which becomes 2 and gives 500 kHz.
               int divideCode = Convert.ToInt32( edgeFrequency / scanData[this.channelInfoList[i].DataIndex, 1] );
               float actualFrequency = Math.Min(maxBinaryCountedFreq, edgeFrequency / divideCode);
               actualFrequency = Math.Max(maxF, actualFrequency);
               if (actualFrequency > maxF)
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = edgeFrequency / (divideCode + 1);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 5] = actualFrequency;
               }

               if (actualFrequency < maxBinaryCountedFreq)
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = edgeFrequency / (divideCode - 1);
               }
               else
               {
                  scanData[this.channelInfoList[i].DataIndex, 6] = actualFrequency;
               }

               // Column 5 gets the divisor, clock over achieved frequency. A divisor above
               // maxCount sets 3110 and leaves column 5 as it was.
               frequency = edgeFrequency / actualFrequency;
               if ( frequency <= functionInfo.maxCount)
               {
                  this.dataBufferOutXfer[i, 5] = edgeFrequency / actualFrequency;
               }
               else
               {
                  this.ErrorCode = 3110;
               }
            }

         }

         // only reprogram clock if on-the-fly updating (we have already established scan rate)
         if (this.TaskRunning && this.ErrorCode == 0)
         {
            // Reprogramming happens only while a task runs and no error has been recorded. Before
            // Start this block is skipped, and Start does the programming.
            int chipsetBaseAddress = 0;

            for (int i = 0; i < this.channelCount; i++)
            {
               if (this.channelInfoList[i].Mask == 0x02)
               {
                  if (functionInfo.numberOfChannels <= 10)
                  {
                     chipsetBaseAddress = 4 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
                  }
                  else
                  {
                     chipsetBaseAddress = 2 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
                  }

                  // CONFIGURE COUNTER SOURCE AND MODE...
                  if (this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0)
                  {
                     // The onboard source here uses code 11. External-clock channels use their
                     // 1-based position in the chip, so channel 7 gives 7 - 5 * 1 = 2.
                     int divideCode = 11;
                     this.ulSynchronizer.Config9513(this.deviceID,
                        this.channelInfoList[i].Channel,
                        divideCode,
                        (this.dataBufferOutXfer[i, 0] == 0) ? false : true,
                        (numberOfScans == 0) ? true : false);
                  }
                  else
                  {
                     int chipNum = (int)Math.Ceiling(this.channelInfoList[i].Channel / 5.0);
                     int divideCode = this.channelInfoList[i].Channel - 5 * (chipNum - 1);

                     this.ulSynchronizer.Config9513(this.deviceID,
                        this.channelInfoList[i].Channel,
                        divideCode,
                        (this.dataBufferOutXfer[i, 0] == 0) ? false : true,
                        (numberOfScans == 0) ? true : false);
                  }

                  // LOAD COUNTERS...
                  this.ulSynchronizer.CLoad(this.deviceID, 100 +
                     this.channelInfoList[i].Channel, (UInt32)this.dataBufferOutXfer[i, 5]);
                  this.ulSynchronizer.CLoad(this.deviceID, this.channelInfoList[i].Channel,
                     (UInt32)this.dataBufferOutXfer[i, 4]);

                  // LOAD CHIPSET 9513.....
                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                     192 + (1 << ((this.channelInfoList[i].Channel - 1) % 5)));
                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                     64 + (1 << ((this.channelInfoList[i].Channel - 1) % 5)));

                  if (this.dataBufferOutXfer[i, 3] == 0)
                  {
                     this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                        224 + (this.channelInfoList[i].Channel - 1) % 5 + 1);
                  }
                  else
                  {
                     this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                        232 + ((this.channelInfoList[i].Channel - 1) % 5) + 1);
                  }
               }
               else if (this.channelInfoList[i].Mask == 0x07)
               {
                  if (this.dataBufferOutXfer[i, 0] != 0)
                  {
                     // Mask 0x07 and 0x09 outputs are restarted with the values in
                     // dataBufferOutXfer when column 0 is nonzero.
                     double frequency = this.dataBufferOutXfer[i, 1];
                     this.ulSynchronizer.TimerOutStart(this.deviceID,
                                                         this.channelInfoList[i].Channel, ref frequency);
                  }
               }
               else if (this.channelInfoList[i].Mask == 0x09)
               {
                  if (this.dataBufferOutXfer[i, 0] != 0)
                  {
                     double frequency = this.dataBufferOutXfer[i, 1];
                     double dutyCycle = this.dataBufferOutXfer[i, 2];
                     int idleState = (int)this.dataBufferOutXfer[i, 3];
                     double initialDelay = this.dataBufferOutXfer[i, 7];
                     int pulseOptions = (int)this.dataBufferOutXfer[i, 9];

                     this.ulSynchronizer.PulseOutStart(this.deviceID,
                                                          this.channelInfoList[i].Channel,
                                                          ref frequency,
                                                          ref dutyCycle,
                                                          (uint)this.dataBufferOutXfer[i, 8], ref initialDelay,
                                                          idleState,
                                                          pulseOptions);

                  }
               }
            }

            // Grouped chips are armed again with the collected masks, as Start does.
            if (this.channelInfoList[0].Mask == 0x02)
            {
               // arm all chipset 9513s...
               for (int i = 0; i < this.chipsetCodeList.Count; i++)
               {
                  if (functionInfo.numberOfChannels <= 10)
                  {
                     chipsetBaseAddress = 4 * (this.chipsetCodeList[i] - 1) + 1;
                  }
                  else
                  {
                     chipsetBaseAddress = 2 * (this.chipsetCodeList[i] - 1) + 1;
                  }

                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                     32 + this.chipsetMaskList[i]);
               }
            }
         }

      }


      /// <summary>
      /// Moves a duty cycle toward 50 percent in steps of dutyCycleIncrement percent and takes the
      /// first step within one increment of the target. For 0.73 with steps of 5 it tries 50, 55
      /// and so on and stops at 70, giving 0.70, while 0.27 gives 0.30. Exactly 50 comes back as
      /// 0.5. A target the steps never reach, such as 99 with step 1, comes back unchanged.
      /// SetNextScanData calls it only with an increment of at least 1.
      /// </summary>
      protected float GetActualDutyCycle(float desiredDutyCycle, float dutyCycleIncrement)
      {
         int dummyDutyCycle = (int)Math.Round(100 * desiredDutyCycle);

         if (dummyDutyCycle > 50)
         {
            for (int i = 50; i < 99; i += (int)dutyCycleIncrement)
            {
               if (dummyDutyCycle - i < dutyCycleIncrement)
               {
                  dummyDutyCycle = i;
                  break;
               }
            }
         }
         else if (dummyDutyCycle < 50)
         {
            for (int i = 50; i > 1; i -= (int)dutyCycleIncrement)
            {
               if (i - dummyDutyCycle < dutyCycleIncrement)
               {
                  dummyDutyCycle = i;
                  break;
               }
            }
         }
         return (float)Math.Round((double)dummyDutyCycle) / 100;
      }

      /// <summary>
      /// Performs a single update of the counter outputs.
      /// </summary>
      /// <param name="scanData">Data buffer for timer/counter values.</param>
      public override void SingleIO(float[,] scanData)
      {
         if (this.CheckChannelList() == false)
         {
            return;
         }

         // A single update is refused with 2007 while a task is running.
         if (this.TaskRunning)
         {
            this.Status = GalsarenDaq.Status.Error;
            this.ErrorCode = 2007;
            return;
         }

         int chipsetBaseAddress = 0;

         if (this.singleScanData2 == null || this.singleScanData2.GetLength(0) != this.channelCount)
         {
            // The buffer is reallocated whenever the channel count changes, so row i always
            // matches channel i.
            this.singleScanData2 = new float[this.channelCount, 7];
         }

         for (int i = 0; i < this.channelCount; i++)
         {
            // Only columns 0 to 3 are copied: enable, frequency, duty cycle and edge order.
            // Columns 4 to 6 are computed below.
            for (int j = 0; j < 4 && j < scanData.GetLength(1); j++)
            {
               this.singleScanData2[i, j] = scanData[this.channelInfoList[i].DataIndex, j];
            }

            if (this.channelInfoList[i].Mask == 0x02)
            {
               // Splits the counts as SetNextScanData does, but without snapping the duty cycle,
               // and column 4 is truncated to an int. With a 1 MHz clock, 1 kHz and a duty of 0.25
               // with column 3 at zero, this gives 1000 counts, 750 in column 4 and 250 in column
               // 5. Column 6 counts the passes.
               this.singleScanData2[i, 6] = 0;
               float divideCode = 4;
               // handle sample clock configuration
               // configure to divide by 4 control code first
               do
               {
                  // Single updates use the device base clock, or the external clock rate when one
                  // is set, as the counter source below does. An external clock cannot be
                  // divided, so it takes one pass.
                  divideCode = (float)Math.Max(4, Math.Round(
                     ((this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0) ? this.functionInfo.baseClock :
                     this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate) /
                     (Math.Pow(10, this.singleScanData2[i, 6]) * this.singleScanData2[i, 1])));

                  if (this.singleScanData2[i, 3] == 0)
                  {
                     // High-low (leading edge high)
                     this.singleScanData2[i, 4] = (int)(divideCode * (1 - this.singleScanData2[i, 2]));
                  }
                  else
                  {
                     // low-hi (leading edge low)
                     this.singleScanData2[i, 4] = (int)(divideCode * this.singleScanData2[i, 2]);
                  }

                  if (this.singleScanData2[i, 4] < 2)
                  {
                     this.singleScanData2[i, 4] = 2;
                  }
                  this.singleScanData2[i, 5] = divideCode - this.singleScanData2[i, 4];

                  if (this.singleScanData2[i, 5] < 2)
                  {
                     this.singleScanData2[i, 5] = 2;
                     this.singleScanData2[i, 4] = divideCode - this.singleScanData2[i, 5];
                  }
                  this.singleScanData2[i, 6]++; // establish divide ratio

               } while (this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0 &&
                        (this.singleScanData2[i, 4] > this.functionInfo.maxCount ||
                        this.singleScanData2[i, 5] > this.functionInfo.maxCount));
            }
         }

         for (int i = 0; i < this.channelCount; i++)
         {
            if (this.channelInfoList[i].Mask == 0x02)
            {
               if (functionInfo.numberOfChannels <= 10)
               {
                  chipsetBaseAddress = 4 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
               }
               else
               {
                  chipsetBaseAddress = 2 * ((this.channelInfoList[i].Channel - 1) / 5) + 1;
               }

               if (this.channelInfoList[i].ExtendedCoInfo.ExternalClockRate == 0)
               {
                  // CONFIGURE COUNTER SOURCE AND MODE...
                  // As in Start, 10 plus column 6 selects the onboard source divided as the counts
                  // above were computed.
                  int divideCode = 10 + (int)this.singleScanData2[i, 6];
                  this.ErrorCode = this.ulSynchronizer.Config9513(this.deviceID,
                                                                  this.channelInfoList[i].Channel,
                                                                  divideCode,
                                                                  (this.singleScanData2[i, 0] == 0) ? false : true,
                                                                  (numberOfScans == 0) ? true : false);
               }
               else
               {
                  // External-clock channels use their 1-based position in the chip as the code, so
                  // channel 7 gives 2.
                  int chipNum = (int)Math.Ceiling(this.channelInfoList[i].Channel / 5.0);
                  int divideCode = this.channelInfoList[i].Channel - 5 * (chipNum - 1);
                  this.ErrorCode = this.ulSynchronizer.Config9513(this.deviceID,
                                                                  this.channelInfoList[i].Channel,
                                                                  divideCode,
                                                                  (this.singleScanData2[i, 0] == 0) ? false : true,
                                                                  (numberOfScans == 0) ? true : false);
               }

               // A Config9513 failure ends SingleIO with Error status, and channels programmed
               // before it stay as they are.
               if (this.ErrorCode != 0)
               {
                  this.Status = Status.Error;
                  return;
               }

               // LOAD DUTY HIGH COUNTER (A) and PERIOD COUNTER (B)...
               this.ulSynchronizer.CLoad(this.deviceID, 100 +
                  this.channelInfoList[i].Channel, (UInt32)this.singleScanData2[i, 5]);
               this.ulSynchronizer.CLoad(this.deviceID, this.channelInfoList[i].Channel, (UInt32)this.singleScanData2[i, 4]);

               // LOAD CHIPSET 9513.....
               this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress, 192 + (1 << ((this.channelInfoList[i].Channel - 1) % 5)));
               this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress, 64 + (1 << ((this.channelInfoList[i].Channel - 1) % 5)));

               if (this.singleScanData2[i, 3] == 0)
               {
                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress, 224 + (this.channelInfoList[i].Channel - 1) % 5 + 1);
               }
               else
               {
                  this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress, 232 + ((this.channelInfoList[i].Channel - 1) % 5) + 1);
               }
            }
            else if (this.channelInfoList[i].Mask == 0x07)
            {
               this.ulSynchronizer.TimerOutStop(this.deviceID, this.channelInfoList[i].Channel);

               if (this.singleScanData2[i, 0] != 0)
               {
                  double frequency = this.singleScanData2[i, 1];
                  this.ErrorCode = this.ulSynchronizer.TimerOutStart(this.deviceID,
                                                      this.channelInfoList[i].Channel,
                                                      ref frequency);
               }

               if (this.ErrorCode != 0)
               {
                  this.Status = Status.Error;
                  return;
               }

               this.ulSynchronizer.TimerOutStop(this.deviceID, this.channelInfoList[i].Channel);
            }
         }

         // When the first channel has Mask 0x02, every grouped chip is armed with 32 plus its
         // collected mask.
         if (this.channelInfoList[0].Mask == 0x02)
         {
            // ARM ALL CHIPSET 9513s
            for (int i = 0; i < this.chipsetCodeList.Count; i++)
            {
               if (functionInfo.numberOfChannels <= 10)
               {
                  chipsetBaseAddress = 4 * (this.chipsetCodeList[i] - 1) + 1;
               }
               else
               {
                  chipsetBaseAddress = 2 * (this.chipsetCodeList[i] - 1) + 1;
               }

               this.ulSynchronizer.WriteByteToRegister(this.deviceID, chipsetBaseAddress,
                  32 + this.chipsetMaskList[i]);
            }
         }

         // ScanCount 1 and Idle status mark the single update as finished.
         this.ScanCount = 1;
         this.Status = Status.Idle;
      }

      /// <summary>
      /// Adds a channel to the channel list.
      /// </summary>
      /// <param name="channelInfo">ChannelInfo object containing information regarding
      /// the channel to be added.</param>
      public override void AddChannel(GalsarenDaq.ChannelInfo channelInfo)
      {
         // ErrorCode is cleared first, so each call reports only its own failure. base.AddChannel
         // runs before the checks below. Each failing check sets its code and Error status and
         // returns before this method adds the channel.
         this.ErrorCode = 0;
         base.AddChannel(channelInfo);

         if (!this.FunctionSupported(SupportMask.CoSupport))
         {
            this.ErrorCode = 3008;
            this.Status = GalsarenDaq.Status.Error;
            return;
         }

         if (!this.IsValidDevice(channelInfo.DeviceID))
         {
            this.ErrorCode = 3013;
            this.Status = GalsarenDaq.Status.Error;
            return;
         }

         if (!GalsarenDaq.DeviceDetected(this.deviceID, false))
         {
            this.ErrorCode = 3000;
            this.Status = GalsarenDaq.Status.Error;
            return;
         }

         if (channelInfo.Type != GalsarenDaq.ResourceType.CoChannel)
         {
            this.ErrorCode = 3007;
            this.Status = GalsarenDaq.Status.Error;
            return;
         }

         if (!this.ValidateChannel(channelInfo))
         {
            this.Status = GalsarenDaq.Status.Error;
            return;
         }

         // A channel number already in the list is rejected with 3002.
         for (int i = 0; i < this.channelInfoList.Count; i++)
         {
            if (this.channelInfoList[i].Channel == channelInfo.Channel)
            {
               this.ErrorCode = 3002;
               this.Status = GalsarenDaq.Status.Error;
               return;
            }
         }

         // DataIndex is the channel's position at the moment it is added, so the first channel
         // reads scanData row 0. ProcessScanData builds its rows in list order to match.
         channelInfo.DataIndex = this.channelInfoList.Count;
         channelInfo.ControllerRef = this;
         this.channelInfoList.Add(channelInfo);
         this.taskDone = true;
      }

      /// <summary>
      /// Validates the type portion of the channel name.
      /// </summary>
      /// <param name="type">The resource type of the channel.</param>
      /// <param name="channelInfo">The specified ChannelInfo.</param>
      /// <returns>true if the channel type matches, false otherwise.</returns>
      [Obfuscation(Exclude = false, Feature = "default", StripAfterObfuscation = false)]
      protected override bool ValidateChannelType(GalsarenDaq.ResourceType type, GalsarenDaq.ChannelInfo channelInfo)
      {
         // The name is accepted when removing its first "co", found without regard to case, leaves
         // an integer; "CO2", for example, gives 2. A name without "co" makes IndexOf return -1
         // and Remove throw. The catch turns that into false, as it does for a remainder that is
         // not a number.
         string channelName = channelInfo.Name;

         try
         {
            Convert.ToInt32(channelName.Remove(channelName.ToLower().IndexOf("co"), 2));
            return true;
         }
         catch (Exception)
         {
            return false;
         }
      }
   }
}
