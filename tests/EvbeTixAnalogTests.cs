/*
 * Drives AITask, TITask, AOTask and DaqTask end to end on Dev0 and Dev1 and checks the values,
 * error codes and message texts they return, then reaches into MccDaqController, SwPacerTimer and
 * AiDaqController directly for the rules the tasks rest on. Most tests put known voltages on the
 * outputs with one task, read them back with another and compare within two codes of the ±10 V
 * range. Helpers create and clear their own task on each call, so no helper leaves a task running.
 * The shared xUnit collection keeps these tests from running in parallel with the composite tests,
 * which use the same device.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using EvbeTix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The analog jobs of 004_EvbeTix (AI with timing and triggers, TI, AO) as a caller
    /// of the library runs them, over the device stand-in (stubs/ul), whose analog input k reads
    /// analog output k mod 2 and temperature input k reads that output at 100 degC per volt; then
    /// the rules of MccDaqController that these tasks rest on. The finite one-channel output
    /// reaches Application.DoEvents, so the tests run under xvfb-run (see .ci/run).
    /// </summary>
    [Collection("EvbeTix device")]
    public class EvbeTixAnalogTests
    {
        /// <summary>
        /// 2 * Lsb ≈ 0.00061 V is AllNear's default tolerance, so an expected 1.5 V must read back
        /// between about 1.49939 and 1.50061 V.
        /// </summary>
        private const double Lsb = 20.0 / 65535;   // one code of the 16-bit +-10 V range

        /// <summary>
        /// Puts ao0 on Dev0/Ao0 and ao1 on Dev0/Ao1 as one autostarted sample. The tests rely on
        /// these levels staying on the outputs after ClearTask when they read them back later.
        /// </summary>
        private static void SetOutputs(double ao0, double ao1)
        {
            AOTask ao = new AOTask();
            uint written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao0:1", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ao.WriteNChanNSamp2DF64(1, true, new double[,] { { ao0 }, { ao1 } }, out written));
            ao.ClearTask();
        }

        /// <summary>
        /// With samples 0 it returns one value per channel, [Ai0, Ai1]. Otherwise it runs a finite
        /// acquisition of that many samples at the given rate and reads all of it (-1) channel by
        /// channel, so Ai0 fills data[0..samples-1] and Ai1 follows.
        /// </summary>
        private static double[] ReadBack(int samples, double rate)
        {
            AITask ai = new AITask();
            double[] data;
            int channels, read;
            Assert.Equal(0, ai.CreateChannels("Dev0/Ai0:1", AnalogMeasurementType.Voltage, -10, 10));
            if (samples == 0)
                Assert.Equal(0, ai.ReadNChan1Samp1DF64(1, out data));
            else
            {
                Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, samples, rate, ClockSource.OnboardClock));
                Assert.Equal(0, ai.ReadNChanNSamp1DF64(-1, 30, out data, out channels, out read));
            }
            ai.ClearTask();
            return data;
        }

        /// <summary>
        /// Index i runs from 0 to samples-1, so the last point stops one step short of a full
        /// cycle. For Sine(3, 2000, 10) a period is 200 samples, sine[0] = 0 and sine[50] = 3.
        /// </summary>
        private static double[] Sine(double amplitude, int samples, int periods)
        {
            return Enumerable.Range(0, samples).Select(i => amplitude * Math.Sin(2 * Math.PI * periods * i / samples)).ToArray();
        }

        /// <summary>
        /// Copies jagged rows into a rectangular [row, sample] array sized by the first row. A
        /// shorter later row leaves zeros, and a longer one throws IndexOutOfRangeException.
        /// </summary>
        private static double[,] Rows(params double[][] rows)
        {
            double[,] data = new double[rows.Length, rows[0].Length];
            for (int row = 0; row < rows.Length; row++)
                for (int i = 0; i < rows[row].Length; i++)
                    data[row, i] = rows[row][i];
            return data;
        }

        /// <summary>
        /// Assert.All checks every element, so an empty array passes.
        /// </summary>
        private static void AllNear(double expected, double[] values, double tolerance = 2 * Lsb)
        {
            Assert.All(values, v => Assert.InRange(v, expected - tolerance, expected + tolerance));
        }

        /// <summary>Waits up to 2 s for the controller's scan to end.</summary>
        private static void WaitUntilStopped(MccDaqController controller)
        {
            // Returns quietly after 2 s even if the scan is still running, so callers assert
            // TaskRunning themselves afterwards.
            Stopwatch watch = Stopwatch.StartNew();
            while (controller.TaskRunning && watch.ElapsedMilliseconds < 2000)
                Thread.Sleep(5);
        }

        /// <summary>The samples per channel an output controller generates in the given time.</summary>
        internal static int SamplesGeneratedIn(MccDaqController controller, int milliseconds)
        {
            // UpdateStatus refreshes TotalSamplesPerChannelReceivedByDevice, which is why it is
            // called before each reading. At 4096 scans/s, 200 ms should give about 819.
            controller.UpdateStatus();
            int before = controller.TotalSamplesPerChannelReceivedByDevice;
            Thread.Sleep(milliseconds);
            controller.UpdateStatus();
            return controller.TotalSamplesPerChannelReceivedByDevice - before;
        }

        [Fact]
        public void AnalogInputReadsTheOutputsInEveryReadForm()
        {
            SetOutputs(1.5, -3);
            AITask ai = new AITask();
            double[] data;
            decimal start;
            double interval, value;
            string[] names;
            int channels, samples;
            bool done;

            // Four inputs over two outputs, so Ai0 and Ai2 see 1.5 V while Ai1 and Ai3 see -3 V.
            Assert.Equal(0, ai.CreateChannels("Dev0/Ai0:3", AnalogMeasurementType.Voltage, -10, 10));
            // A single-sample waveform has no sample interval, hence 0.0, and data holds one value
            // per channel in the order of names.
            Assert.Equal(0, ai.ReadNChan1Samp1DWfm(1, out start, out interval, out data, out names));
            Assert.Equal(new[] { "Dev0/Ai0", "Dev0/Ai1", "Dev0/Ai2", "Dev0/Ai3" }, names);
            Assert.Equal(0.0, interval);
            AllNear(1.5, new[] { data[0], data[2] });
            AllNear(-3, new[] { data[1], data[3] });

            // 100 samples at 1000 Hz take 0.1 s, well inside the 10 s read timeout. Data comes
            // back channel by channel, so Skip(300) leaves Ai3's 100 samples.
            Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, 100, 1000, ClockSource.OnboardClock));
            Assert.Equal(0, ai.Start());
            Assert.Equal(0, ai.ReadNChanNSamp1DF64(100, 10, out data, out channels, out samples));
            Assert.Equal(0, ai.WaitUntilDone(10));
            Assert.Equal(0, ai.IsTaskDone(out done));
            Assert.True(done);
            Assert.Equal(0, ai.Stop());
            Assert.Equal(new[] { 4, 100 }, new[] { channels, samples });
            AllNear(-3, data.Skip(300).ToArray());

            // With no timeout a read takes the samples that are there and reports the timeout.
            Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, 1000, 1000, ClockSource.OnboardClock));
            // 1000 samples at 1000 Hz need 1 s, so after 200 ms only part are in. That puts
            // samples between 100 and 999, and the last channel's block starts at 3 * samples.
            Assert.Equal(0, ai.Start());
            Thread.Sleep(200);
            Assert.Equal(10003, ai.ReadNChanNSamp1DF64(1000, 0, out data, out channels, out samples));
            Assert.Equal(0, ai.Stop());
            Assert.InRange(samples, 100, 999);
            AllNear(-3, data.Skip(3 * samples).ToArray());

            // At 2000 Hz each 500-sample block takes 0.25 s. The waveform interval is 1/2000 =
            // 0.0005 s, and Take(500) is Ai0's block.
            Assert.Equal(0, ai.SetTiming(SampleMode.ContinuousSamples, 1000, 2000, ClockSource.OnboardClock));
            Assert.Equal(0, ai.Start());
            for (int block = 0; block < 3; block++)
            {
                Assert.Equal(0, ai.ReadNChanNSamp1DWfm(500, 10, out start, out interval, out data, out channels, out samples, out names));
                Assert.Equal(500, samples);
                AllNear(1.5, data.Take(500).ToArray());
            }
            Assert.Equal(0.0005, interval);
            Assert.InRange((double)start, 3.0e9, 5.0e9);   // seconds since 1904
            Assert.Equal(0, ai.Stop());
            // After ClearTask, Start fails with 10031, the same code that an AnalogInput facade
            // below gives for SetTiming before any channel exists.
            ai.ClearTask();
            Assert.Equal(10031, ai.Start());

            // A ±5 V channel on Ai1 reads -3 V both as one sample and as all 50 samples of a
            // finite acquisition.
            AITask one = new AITask();
            Assert.Equal(0, one.CreateChannels("Dev0/Ai1", AnalogMeasurementType.Voltage, -5, 5));
            Assert.Equal(0, one.Read1Chan1SampF64(1, out value));
            Assert.Equal(0, one.SetTiming(SampleMode.FiniteSamples, 50, 500, ClockSource.OnboardClock));
            Assert.Equal(0, one.Read1ChanNSamp1DF64(-1, 10, out data));   // started by the read
            one.ClearTask();
            AllNear(-3, data.Concat(new[] { value }).ToArray());
            Assert.Equal(50, data.Length);

            // A DaqTask with no IO task yet refuses timing with 10021, and the message for that
            // code names the empty task.
            DaqTask facade = new DaqTask();
            Assert.Equal(10021, facade.SetTiming(SampleMode.FiniteSamples, 10, 100, ClockSource.OnboardClock));
            Assert.Contains("empty task", facade.GetErrMsg(10021));
            Assert.Equal(0, facade.CreateIOTask(IOTaskType.AnalogInput));
            Assert.Equal(10031, facade.SetTiming(SampleMode.FiniteSamples, 10, 100, ClockSource.OnboardClock));
        }

        [Fact]
        public void TemperatureInputReadsTheOutputInTheUnitsAsked()
        {
            // At 100 degC per volt, 0.25 V reads 25 degC, 77 degF and 298.15 K on Ti0. Ti1 sees
            // 0.5 V, which is 50 degC.
            SetOutputs(0.25, 0.5);
            TITask ti = new TITask();
            double celsius, fahrenheit, kelvins;
            double[] both;

            Assert.Equal(0, ti.CreateChannels("Dev0/Ti0"));
            // Units default to DegC, and each assignment takes effect on the next read of the same
            // task.
            Assert.Equal(TIUnits.DegC, ti.Channel.AI.Temp.Units);
            Assert.Equal(0, ti.Read1Chan1SampF64(1, out celsius));
            ti.Channel.AI.Temp.Units = TIUnits.DegF;
            Assert.Equal(TIUnits.DegF, ti.Channel.AI.Temp.Units);
            Assert.Equal(0, ti.Read1Chan1SampF64(1, out fahrenheit));
            ti.Channel.AI.Temp.Units = TIUnits.Kelvins;
            Assert.Equal(0, ti.Read1Chan1SampF64(1, out kelvins));
            ti.ClearTask();

            Assert.InRange(celsius, 24.95, 25.05);
            Assert.Equal(celsius * 1.8 + 32, fahrenheit, 3);
            Assert.Equal(celsius + 273.15, kelvins, 3);

            // Channels added out of order each keep their own units.
            ti = new TITask();
            // Units set right after Ti1 is created apply to Ti1 only, so Ti0, added second, keeps
            // DegC. The array both follows creation order: both[0] is Ti1 at 50 * 1.8 + 32 = 122
            // degF, and both[1] is Ti0 at about 25 degC.
            Assert.Equal(0, ti.CreateChannels("Dev0/Ti1"));
            ti.Channel.AI.Temp.Units = TIUnits.DegF;
            Assert.Equal(0, ti.CreateChannels("Dev0/Ti0"));
            Assert.Equal(0, ti.ReadNChan1Samp1DF64(1, out both));
            ti.ClearTask();
            Assert.Equal(50 * 1.8 + 32, both[0], 0);
            Assert.Equal(celsius, both[1], 1);
            // Ti7 gets 10002 here, the same code that Ai9 gets in the limits test below.
            Assert.Equal(10002, new TITask().CreateChannels("Dev0/Ti7"));
        }

        [Fact]
        public void AnalogOutputWaveformsReadBackOnTheInputs()
        {
            AOTask ao = new AOTask();
            uint written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao0:1", AnalogMeasurementType.Voltage, -10, 10));
            // A one-sample autostarted write sets DC levels, which ReadBack(0, 0) returns as [Ai0,
            // Ai1].
            Assert.Equal(0, ao.WriteNChanNSamp2DF64(1, true, new double[,] { { 3 }, { -3 } }, out written));
            double[] back = ReadBack(0, 0);
            AllNear(3, new[] { back[0] });
            AllNear(-3, new[] { back[1] });

            // Finite on one channel (hardware regeneration, its status thread): the inputs see the
            // sine while it runs, and the output holds its last sample afterwards.
            AOTask finite = new AOTask();
            // 2000 samples at 2000 Hz run for 1 s with 10 periods, so one period is 200 samples.
            // ReadBack(200, 2000) covers 0.1 s, and back.Take(200) is Ai0's view of that period.
            double[] sine = Sine(3, 2000, 10);
            Assert.Equal(0, finite.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, finite.SetTiming(SampleMode.FiniteSamples, 2000, 2000, ClockSource.OnboardClock));
            Assert.Equal(0, finite.WriteNChanNSamp2DF64(10, true, Rows(sine), out written));
            back = ReadBack(200, 2000);   // one period
            Assert.Equal(0, finite.WaitUntilDone(10));
            finite.ClearTask();
            // written counts samples per channel, here all 2000. A maximum and minimum within 10
            // mV of ±3 V show the sine was running while the inputs read.
            Assert.Equal(2000u, written);
            AllNear(3, new[] { back.Take(200).Max() }, 0.01);
            AllNear(-3, new[] { back.Take(200).Min() }, 0.01);
            // sine[1999] = 3·sin(2π·10·1999/2000) ≈ -0.094 V is the level left on Ao0 once the
            // finite output ends.
            AllNear(sine[1999], new[] { ReadBack(0, 0)[0] });

            // Regenerated: the 4096-sample block repeats for as long as the output runs.
            Assert.Equal(0, ao.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock));
            Assert.True(ao.Write.Regenerate);
            // Ao0 gets 8 periods of 3 V per 4096-sample block, 512 samples each. Ao1 gets 2
            // periods of 1.5 V, 2048 samples or 0.5 s each. The 1.5 s read at 1000 Hz therefore
            // sees full swings on both.
            Assert.Equal(0, ao.WriteNChanNSamp2DF64(10, true, Rows(Sine(3, 4096, 8), Sine(1.5, 4096, 2)), out written));
            back = ReadBack(1500, 1000);
            // Only one 4096-sample block was written, so more than 5000 samples generated per
            // channel show the block repeating. The 1.5 s read at 4096 Hz allows for about 6100.
            Assert.InRange(ao.Write.TotalSamplePerChannelGenerated, 5000u, uint.MaxValue);
            Assert.Equal(0, ao.Stop());
            AllNear(3, new[] { back.Take(1500).Max() }, 0.01);
            AllNear(-1.5, new[] { back.Skip(1500).Min() }, 0.01);

            // Unscaled: codes of the 16-bit range go out as they are.
            Assert.Equal(0, ao.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.OnboardClock));
            // Codes map onto the range as -10 + 20 * code / 65535, so 49152 gives 5.0 V and 16384
            // gives -5.0 V.
            Assert.Equal(0, ao.WriteNChanNSamp2DU16Unscaled(10, true, new ushort[,] { { 49152 }, { 16384 } }, out written));
            Assert.Equal(0, ao.WaitUntilDone(10));
            ao.Stop();
            back = ReadBack(0, 0);
            // 65535 and 0 are the ends of the range, 10 V and -10 V.
            Assert.Equal(0, ao.WriteNChanNSamp2DI32Unscaled(10, true, new int[,] { { 65535 }, { 0 } }, out written));
            Assert.Equal(0, ao.WaitUntilDone(10));
            ao.Stop();
            back = back.Concat(ReadBack(0, 0)).ToArray();
            // The same mapping gives -0.00015 V for 32767, rounded to 0.0, and -7.5 V for 8192.
            Assert.Equal(0, ao.WriteNChanNSamp2DI16Unscaled(10, true, new short[,] { { 32767 }, { 8192 } }, out written));
            Assert.Equal(0, ao.WaitUntilDone(10));
            ao.Stop();
            back = back.Concat(ReadBack(0, 0)).ToArray();
            ao.ClearTask();
            // Each ReadBack(0, 0) appends [Ai0, Ai1], so the six values are the three writes'
            // pairs in order.
            Assert.Equal(new[] { 5.0, -5.0, 10.0, -10.0, 0.0, -7.5 }, back.Select(v => Math.Round(v, 2)));
        }

        [Fact]
        public void TriggersStartOrGateTheScanWhereTheDeviceHasThem()
        {
            // 4096 steps at 4096 Hz climb 10 V per second, or 10 mV per ms, then jump back to -5
            // V.
            AOTask ramp = new AOTask();   // -5 V to 5 V each second on Ao0, read by Ai0
            uint written;
            Assert.Equal(0, ramp.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ramp.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock));
            Assert.Equal(0, ramp.WriteNChanNSamp2DF64(10, true, Rows(Enumerable.Range(0, 4096).Select(i => -5 + 10.0 * i / 4096).ToArray()), out written));
            AITask ai = new AITask();
            double[] data;
            try
            {
                Assert.Equal(0, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10));
                Assert.Equal(10141, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, 2, 0));   // no timing yet
                Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, 100, 1000, ClockSource.OnboardClock));

                // The read starts at the first rising crossing of 2 V on Ai0. data[0] therefore
                // sits just above 2 V, and 100 samples at 1000 Hz add about 1 V.
                Assert.Equal(0, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, 2, 0));
                Assert.Equal(0, ai.Read1ChanNSamp1DF64(-1, 10, out data));
                ai.Stop();
                Assert.InRange(data[0], 2 - 2 * Lsb, 3);   // the ramp rises 1 V in 100 ms
                Assert.True(data[99] > data[0]);

                // 500 samples take 0.5 s of open gate, which the ramp gives in two or more pieces.
                Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, 500, 1000, ClockSource.OnboardClock));
                // The gate is open while the ramp is above 2 V, which is 0.3 s of each second. The
                // lower bound of 2 - 0.3 V leaves room for samples taken at the gate's edge.
                Assert.Equal(0, ai.SetGatedTriggerAnalogLevel(Position.GateAbove, 2));
                Assert.Equal(0, ai.Read1ChanNSamp1DF64(-1, 10, out data));
                ai.Stop();
                Assert.Equal(500, data.Length);
                Assert.InRange(data.Min(), 2 - 0.3, 5);

                DOTask line = new DOTask();   // FirstPortB line 7 is the external trigger input
                // The line is driven low first, so that writing true later makes a rising edge.
                Assert.Equal(0, line.CreateChannels("Dev0/FirstPortB/Do7", LineGroupingType.OneChannelForEachLine));
                Assert.Equal(0, line.WriteNChan1SampNLine2DBool(1, true, new bool[,] { { false } }, out written));
                // The digital edge trigger keeps the 500-sample timing from the gated case.
                // Nothing arrives in the 200 ms before the edge, and afterwards the read returns
                // all 500 samples.
                Assert.Equal(0, ai.SetBasicTriggerDigitalEdge(TriggerEdge.Rising, 0));
                Assert.Equal(0, ai.Start());
                Thread.Sleep(200);
                Assert.Equal(0u, ai.Read.AvailableSamplePerChannel);
                Assert.Equal(0, line.WriteNChan1SampNLine2DBool(1, true, new bool[,] { { true } }, out written));
                Assert.Equal(0, ai.Read1ChanNSamp1DF64(-1, 10, out data));
                Assert.Equal(500, data.Length);
                line.ClearTask();

                // Composite triggers belong to the composite tasks.
                Assert.Equal(10121, ai.SetCompositeStartTriggerExtTTL(ExtTTLTriggerSense.RisingEdge));
            }
            finally
            {
                // ClearTask runs in finally, so the continuously regenerating ramp stops even when
                // an assertion fails.
                ai.ClearTask();
                ramp.ClearTask();
            }
        }

        [Fact]
        public void ChannelsAndLimitsTheDeviceCannotTakeAreRefusedWithTheCodesMessage()
        {
            AITask ai = new AITask();
            // A refused CreateChannels call leaves the task usable. Ai9 gives 10002, a maximum of
            // 20 gives 10029, a minimum of -20 gives 10028, both out of range gives 10030 and a
            // minimum above the maximum gives 10048; a valid range still succeeds afterwards.
            Assert.Equal(10002, ai.CreateChannels("Dev0/Ai9", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(10029, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 20));
            Assert.Contains("Maximum Value must be less than or equal: </B> 10.000", ai.GetErrorMessage(10029));
            Assert.Equal(10028, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -20, 10));
            Assert.Contains("Minimum Value must be greater than or equal: </B> -10.000", ai.GetErrorMessage(10028));
            Assert.Equal(10030, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -20, 20));
            Assert.Equal(10048, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, 5, -5));
            Assert.Equal(0, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10));
            // Adding a Dev1 channel to a task already on Dev0 is refused with 10005.
            Assert.Equal(10005, ai.CreateChannels("Dev1/Ai1", AnalogMeasurementType.Voltage, -10, 10));
            ai.ClearTask();

            AOTask ao = new AOTask();
            uint written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao1", AnalogMeasurementType.Voltage, -10, 10));
            // 12 V is past the channel's ±10 V range, and the message quotes the value inside its
            // markup.
            Assert.Equal(10135, ao.WriteNChanNSamp2DF64(1, true, new double[,] { { 12 } }, out written));
            Assert.Contains("<B>Data:</B> 12", ao.GetErrorMessage(10135));
            ao.ClearTask();

            Assert.Equal(10133, new COTask().CreateChannels("Dev1/Co0", RateGenerationType.Frequency));
        }
    
        // ---- MccDaqController's rules, through the tasks where the program joins them ----

        [Fact]
        public void AFiniteScanEndsOnItsOwnOnceAndFreesTheFunctionForTheNextTask()
        {
            // Both tasks use Dev0's analog input, which holds one scan at a time. While first
            // runs, second.Start gets 10075.
            AITask first = new AITask(), second = new AITask();
            bool done;
            int stopped = 0;
            Assert.Equal(0, first.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, second.CreateChannels("Dev0/Ai1", AnalogMeasurementType.Voltage, -10, 10));
            // The handler counts finiteAcquisitionStoppedEvent. Two IsTaskDone calls after the end
            // still leave the count at 1.
            first.Controller.finiteAcquisitionStoppedEvent += (sender, e) => stopped++;
            Assert.Equal(0, first.SetTiming(SampleMode.FiniteSamples, 500, 1000, ClockSource.OnboardClock));
            Assert.Equal(0, second.SetTiming(SampleMode.FiniteSamples, 50, 1000, ClockSource.OnboardClock));

            Assert.Equal(0, first.Start());
            Assert.Equal(10075, second.Start());
            Assert.Equal(0, first.WaitUntilDone(10));
            Assert.Equal(0, first.IsTaskDone(out done));
            Assert.True(done);
            Assert.Equal(0, first.IsTaskDone(out done));
            Assert.Equal(1, stopped);
            Assert.Equal(0, second.Start());   // the first task was never stopped
            Assert.Equal(0, second.WaitUntilDone(10));
            first.ClearTask();
            second.ClearTask();
        }

        [Fact]
        public void AContinuousScanLeftUnreadPastItsBufferReportsTheOverwrite()
        {
            AITask ai = new AITask();
            double[] data;
            int channels, samples;
            Assert.Equal(0, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ai.SetTiming(SampleMode.ContinuousSamples, 1000, 5120, ClockSource.OnboardClock));
            Assert.Equal(0, ai.Start());   // a buffer of two seconds
            // 2.6 s without reads is longer than the two seconds of buffer, so the next read
            // reports 10017.
            Thread.Sleep(2600);
            // The code is captured before ClearTask and asserted afterwards, so the scan is
            // cleared even if the check fails.
            int err = ai.ReadNChanNSamp1DF64(100, 10, out data, out channels, out samples);
            ai.ClearTask();
            Assert.Equal(10017, err);
        }

        [Fact]
        public void AnalogTriggerValuesOutsideTheRangeAreRefusedWithTheLimits()
        {
            AITask ai = new AITask();
            // Trigger levels are checked against the channel's -5..5 V range: 6 gives 10081 and -6
            // gives 10082. The hysteresis and window calls given 3 then 1 fail with 10101 and
            // 10102.
            Assert.Equal(0, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -5, 5));
            Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.OnboardClock));
            Assert.Equal(10081, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, 6, 0));
            // The message is fetched before the configuration change and checked only after the
            // finally block has restored it.
            string message = ai.GetErrorMessage(10081);
            Assert.Equal(10082, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Falling, -6, 0));
            Assert.Equal(10101, ai.SetGatedTriggerAnalogHysteresis(Hysteresis.Positive, 3, 1));
            Assert.Equal(10102, ai.SetGatedTriggerAnalogWindow(TriggerWhen.InsideWindow, 3, 1));
            try
            {
                // A trigger source that is no channel of the scan is the external trigger input (+-10 V).
                CbwApi.Instance.SetConfig(2, 0, 0, 209, 7);
                Assert.Equal(0, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, 6, 0));
                Assert.Equal(10083, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, 11, 0));
                Assert.Equal(10084, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, -11, 0));
            }
            finally
            {
                // Runs even when an assertion fails, writing the config item back with 1024 so
                // later tests in the collection do not inherit the value 7.
                CbwApi.Instance.SetConfig(2, 0, 0, 209, 1024);
                ai.ClearTask();
            }
            Assert.Contains("requested: </B>6<B>\nValid Values Begin with: </B>-5<B>\nValid Values End with: </B>5", message);
        }

        [Fact]
        public void AContinuousOutputNeedsItsMinimumBlockAndKeepsRegenerateWhileRunning()
        {
            AOTask ao = new AOTask();
            uint written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao0:1", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ao.SetTiming(SampleMode.ContinuousSamples, 1000, 1000, ClockSource.OnboardClock));
            // 1000 samples per channel are below the 4096-sample minimum that the message names,
            // so the start fails with 20005.
            Assert.Equal(20005, ao.WriteNChanNSamp2DF64(10, true, new double[2, 1000], out written));
            Assert.Contains("<B>Minimum initial output buffer size: </B>4096", ao.GetErrorMessage(20005));
            SetOutputs(0, 0);   // the start that failed holds no output of the device
            Assert.Equal(0, ao.Stop());

            // The same task, stopped, takes a block of the minimum size.
            Assert.Equal(0, ao.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock));
            Assert.Equal(0, ao.WriteNChanNSamp2DF64(10, true, new double[2, 4096], out written));
            // While the output runs, turning regeneration off is refused: 10057 is recorded and
            // Regenerate still reads true.
            ao.Write.Regenerate = false;
            Assert.Equal(10057, ao.GetLastError());
            Assert.True(ao.Write.Regenerate);
            ao.ClearTask();
        }

        [Fact]
        public void ANewBlockAtRateZeroKeepsTheRunningOutputAtItsRate()
        {
            AOTask ao = new AOTask();
            uint written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ao.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock));
            Assert.Equal(0, ao.WriteNChanNSamp2DF64(10, true, new double[1, 4096], out written));
            MccDaqController controller = ao.Controller;
            // Rate 0 replaces the data without changing the clock. At 4096 Hz, 200 ms is about 819
            // scans, so the 400 bound fails only if the rate dropped far below that.
            controller.SetNextScanData(new float[1, 4096], 0);
            int scans = SamplesGeneratedIn(controller, 200);
            ao.ClearTask();
            Assert.True(scans >= 400, "scans in 200 ms: " + scans);
        }

        [Fact]
        public void SoftwarePacingDeliversTheScansAskedForAtTheRate()
        {
            SetOutputs(2, 0);
            foreach (SoftwarePacingMode mode in new[] { SoftwarePacingMode.Buffered, SoftwarePacingMode.NonBuffered })
            {
                AITask ai = new AITask();   // no task chooses software pacing for analog input
                Assert.Equal(0, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10));
                Assert.Equal(0, ai.SetTiming(SampleMode.FiniteSamples, 50, 200, ClockSource.OnboardClock));
                MccDaqController controller = ai.Controller;
                // PacerOverride makes the controller pace the scan in software using the mode set
                // next. Start takes the rate by reference and a count of 50 scans.
                controller.PacerOverride = true;
                controller.SoftwarePacingMode = mode;
                float rate = 200;
                Stopwatch watch = Stopwatch.StartNew();
                controller.Start(ref rate, 50);
                Assert.Equal(0, controller.ErrorCode);
                // UpdateStatus is polled every 5 ms until the scan ends, with a 10 s cap. 50 scans
                // at 200 Hz take about 250 ms, inside the 200..5000 ms window.
                while (controller.TaskRunning && watch.ElapsedMilliseconds < 10000)
                {
                    controller.UpdateStatus();
                    Thread.Sleep(5);
                }
                watch.Stop();
                Assert.Equal(50, controller.ScanCount);
                Assert.InRange(watch.ElapsedMilliseconds, 200, 5000);
                if (mode == SoftwarePacingMode.Buffered)
                {
                    float[,] data = new float[1, 50];
                    bool overrun = false;
                    // Only the buffered mode is checked for data here. All 50 scans must read 2 V
                    // with no overrun.
                    controller.GetNextScanBlock(data, 50, ref overrun);
                    Assert.False(overrun);
                    AllNear(2, data.Cast<float>().Select(v => (double)v).ToArray());
                }
                ai.ClearTask();
            }
        }

        [Fact]
        public void ASoftwarePacedOutputEndsOnAValueOutsideItsRange()
        {
            AOTask ao = new AOTask();   // no task chooses software pacing for analog output
            bool timedOut, underRun;
            long written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -5, 5));
            Assert.Equal(0, ao.SetTiming(SampleMode.FiniteSamples, 4, 100, ClockSource.OnboardClock));
            MccDaqController controller = ao.Controller;
            controller.PacerOverride = true;
            // The third value, 7, lies outside the channel's -5..5 V range. The paced output ends
            // there with ErrorCode 3119 instead of finishing all four samples.
            controller.SetNextScanData(new double[,] { { 1, 2, 7, 3 } }, 10, out timedOut, out underRun, out written);
            float rate = 100;
            controller.Start(ref rate, 4);
            WaitUntilStopped(controller);
            Assert.False(controller.TaskRunning);
            Assert.Equal(3119, controller.ErrorCode);
            ao.ClearTask();
        }

        [Fact]
        public void APacedOutputWrittenAsFloatsRestartsWithItsData()
        {
            AOTask ao = new AOTask();
            bool timedOut, underRun;
            long written;
            Assert.Equal(0, ao.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ao.SetTiming(SampleMode.FiniteSamples, 100, 1000, ClockSource.OnboardClock));
            float[,] data = new float[1, 100];
            for (int i = 0; i < 100; i++)
                data[0, i] = 2.5f;
            // The block goes in through the controller as floats before Start. The second Start
            // after Stop replays it, replacing the 0 V that SetOutputs put on Ao0 in between.
            ao.Controller.SetNextScanData(data, 10, out timedOut, out underRun, out written);
            Assert.Equal(0, ao.Start());
            Assert.Equal(0, ao.WaitUntilDone(10));
            Assert.Equal(0, ao.Stop());
            SetOutputs(0, 0);
            Assert.Equal(0, ao.Start());   // again, from the block last written
            Assert.Equal(0, ao.WaitUntilDone(10));
            ao.ClearTask();
            AllNear(2.5, new[] { ReadBack(0, 0)[0] });
        }

        [Fact]
        public void TheSoftwarePacerTimerCountsTheCallersWorkInItsPeriod()
        {
            // The first Delay sets the reference point and the 60 ms sleep stands for the caller's
            // work. The 60..140 ms window holds only if the second Delay counts the time already
            // spent toward its wait.
            SwPacerTimer pacer = new SwPacerTimer(100, 0);
            pacer.Delay();
            Stopwatch watch = Stopwatch.StartNew();
            Thread.Sleep(60);   // the caller's work between two calls
            pacer.Delay();
            Assert.InRange(watch.ElapsedMilliseconds, 60, 140);
        }

        [Fact]
        public void ANonBufferedSoftwarePacedScanThatFailsLeavesItsDataToTheReader()
        {
            AITask ai = new AITask();
            Assert.Equal(0, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, ai.SetTiming(SampleMode.ContinuousSamples, 50, 200, ClockSource.OnboardClock));
            MccDaqController controller = ai.Controller;
            controller.PacerOverride = true;
            controller.SoftwarePacingMode = SoftwarePacingMode.NonBuffered;
            float rate = 200;
            controller.Start(ref rate, 0);
            Assert.Equal(0, controller.ErrorCode);
            // While the scan runs, the channel is switched to 8 so that its reads fail and the
            // scan ends on its own.
            controller.ChannelInfoList[0].Channel = 8;   // a channel the device has not: its reads fail
            WaitUntilStopped(controller);
            Assert.False(controller.TaskRunning);
            Exception failure = null;
            // The read runs on its own thread, so a read that blocks shows up as Join timing out
            // after 2 s instead of hanging the test. failure records any exception the read
            // throws.
            Thread reader = new Thread(() =>
            {
                float[] scan = new float[1];
                bool overrun = false;
                try { controller.GetNextScanData(scan, ref overrun); }
                catch (Exception e) { failure = e; }
            });
            reader.Start();
            Assert.True(reader.Join(2000));
            Assert.Null(failure);
            controller.ChannelInfoList[0].Channel = 0;
            ai.ClearTask();
        }

        [Fact]
        public void AControllerWithoutItsDeviceOrChannelsSaysWhy()
        {
            float rate = 100;
            // Board 0 with no channels: ProcessChannels sets 3001, and Start leaves it there.
            // Board 7 already gives 3000 from the constructor.
            AiDaqController empty = new AiDaqController(0);
            empty.ProcessChannels();
            Assert.Equal(3001, empty.ErrorCode);
            empty.Start(ref rate, 10);
            Assert.Equal(3001, empty.ErrorCode);
            empty.Dispose();
            Assert.Equal(3000, new AiDaqController(7).ErrorCode);
        }
    }
}
