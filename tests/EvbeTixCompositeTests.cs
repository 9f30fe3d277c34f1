/*
 * Runs CompOTask and CompITask end to end on Dev1. Outputs written as one scan of analog and
 * digital data are read back on the inputs, digital lines are checked packed into one word, and
 * digital-pattern start and stop triggers bound a mixed acquisition. MccDaqController's SingleIO,
 * rate-zero updates and error codes are also checked directly. WriteOutputs and ReadBack each
 * create, run and clear their own task, and the written values stay on the outputs for the next
 * read. The shared collection keeps these tests from running alongside the analog tests on the
 * same device.
 */
using System.Linq;
using System.Threading;
using EvbeTix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The composite jobs of 004_EvbeTix (composite input and output) as a caller of
    /// the library does them, through CompITask and CompOTask over the device stand-in (stubs/ul),
    /// whose composite device Dev1 reads its analog and digital outputs back on its inputs.
    /// </summary>
    [Collection("EvbeTix device")]
    public class EvbeTixCompositeTests
    {
        /// <summary>
        /// Puts the scans out on Dev1/Ao0.. and the digital channels given, written first and then
        /// started, and waits for their end.
        /// </summary>
        private static void WriteOutputs(double[,] ao, string digital, uint[,] dout)
        {
            CompOTask task = new CompOTask();
            uint written;
            // The AO range is built from the row count, so two rows give "Dev1/Ao0:1" and one row
            // gives "Dev1/Ao0:0". With autostart false the write only loads the buffer, written
            // counts scans, and Start then plays them at 1000 Hz.
            Assert.Equal(0, task.CreateAOChannels("Dev1/Ao0:" + (ao.GetLength(0) - 1), AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, task.CreateDOChannels(digital, LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, task.SetTiming(SampleMode.FiniteSamples, ao.GetLength(1), 1000, ClockSource.OnboardClock));
            Assert.Equal(0, task.WriteNChanNSamp2D(10, false, ao, dout, out written));
            Assert.Equal((uint)ao.GetLength(1), written);
            Assert.Equal(0, task.Start());
            Assert.Equal(0, task.WaitUntilDone(20));
            task.ClearTask();
        }

        /// <summary>Reads 5 scans of Dev1/Ai0:1 (Ai0 in the input mode given) and the digital channels given.</summary>
        private static void ReadBack(string digital, out double[] ai, out uint[] di, LineGroupingType grouping = LineGroupingType.OneChannelForAllLines,
            AiChannelMode ai0Mode = AiChannelMode.Default)
        {
            CompITask task = new CompITask();
            double[] ci;
            int aiCount, diCount, ciCount, read;
            Assert.Equal(0, task.CreateAIChannels("Dev1/Ai0:1", AnalogMeasurementType.Voltage, -10, 10));
            // The mode is set through ChannelInfoList[0] right after the AI channels exist, while
            // index 0 is still Ai0. The DI channels are added after it.
            task.Controller.ChannelInfoList[0].ExtendedAioInfo.AiChannelMode = ai0Mode;
            Assert.Equal(0, task.CreateDIChannels(digital, grouping));
            Assert.Equal(0, task.SetTiming(SampleMode.FiniteSamples, 5, 1000, ClockSource.OnboardClock));
            Assert.Equal(0, task.Start());
            Assert.Equal(0, task.ReadNChanNSamp1D(5, 20, out ai, out aiCount, out di, out diCount, out ci, out ciCount, out read));
            task.ClearTask();
            // However the lines are grouped, the digital side reads as one channel, and ai holds
            // Ai0's 5 samples followed by Ai1's.
            Assert.Equal(new[] { 2, 1, 5 }, new[] { aiCount, diCount, read });
        }

        [Fact]
        public void CompositeOutputWritesAnalogAndDigitalAsOneScanThatReadsBack()
        {
            const int n = 40;
            double[,] ao = new double[2, n];
            uint[,] dout = new uint[1, n];
            for (int i = 0; i < n; i++)
            {
                // Ao0 ramps from 0 to 4 V across 40 scans and the port counts up from 0x30. The
                // outputs hold their final scan, 4.0 V and 0x30 + 39 = 0x57, which is what every
                // readback sample shows.
                ao[0, i] = 4.0 * i / (n - 1);
                ao[1, i] = -1.5;
                dout[0, i] = (uint)(0x30 + i);
            }

            WriteOutputs(ao, "Dev1/FirstPortA", dout);

            double[] ai;
            uint[] di;
            ReadBack("Dev1/FirstPortA", out ai, out di);
            Assert.All(ai.Take(5), v => Assert.Equal(4.0, v, 3));
            Assert.All(ai.Skip(5), v => Assert.Equal(-1.5, v, 3));
            Assert.All(di, v => Assert.Equal(0x30u + n - 1, v));

            // With no timeout a read takes the scans that are there and reports the timeout.
            CompITask task = new CompITask();
            double[] ci;
            int aiCount, diCount, ciCount, read;
            Assert.Equal(0, task.CreateAIChannels("Dev1/Ai0:1", AnalogMeasurementType.Voltage, -10, 10));
            // 1000 scans at 1000 Hz need 1 s. A zero-timeout read after 200 ms returns 10003 with
            // between 100 and 999 scans, and Ai1's block, starting at index read, still shows -1.5
            // V.
            Assert.Equal(0, task.SetTiming(SampleMode.FiniteSamples, 1000, 1000, ClockSource.OnboardClock));
            Assert.Equal(0, task.Start());
            Thread.Sleep(200);
            Assert.Equal(10003, task.ReadNChanNSamp1D(1000, 0, out ai, out aiCount, out di, out diCount, out ci, out ciCount, out read));
            task.ClearTask();
            Assert.InRange(read, 100, 999);
            Assert.All(ai.Skip(read), v => Assert.Equal(-1.5, v, 3));
        }

        [Fact]
        public void AnAnalogChannelSetToSingleEndedOrAloneIsReadFromItsOwnInput()
        {
            WriteOutputs(new double[,] { { 1.25, 1.25 }, { -2.0, -2.0 } }, "Dev1/FirstPortA", new uint[,] { { 0x3C, 0x3C } });

            double[] ai, ci;
            uint[] di;
            // With Ai0 set single-ended, each input reads its own output: 1.25 V and -2.0 V.
            ReadBack("Dev1/FirstPortA", out ai, out di, ai0Mode: AiChannelMode.SingleEnded);
            Assert.All(ai.Take(5), v => Assert.Equal(1.25, v, 3));
            Assert.All(ai.Skip(5), v => Assert.Equal(-2.0, v, 3));
            Assert.All(di, v => Assert.Equal(0x3Cu, v));

            CompITask task = new CompITask();
            int aiCount, diCount, ciCount, read;
            // Ai1 created alone also reads -2.0 V.
            Assert.Equal(0, task.CreateAIChannels("Dev1/Ai1", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, task.SetTiming(SampleMode.FiniteSamples, 5, 1000, ClockSource.OnboardClock));
            Assert.Equal(0, task.Start());
            Assert.Equal(0, task.ReadNChanNSamp1D(5, 20, out ai, out aiCount, out di, out diCount, out ci, out ciCount, out read));
            task.ClearTask();
            Assert.All(ai, v => Assert.Equal(-2.0, v, 3));
        }

        [Fact]
        public void ANewBlockAtRateZeroKeepsTheRunningCompositeOutputAtItsRate()
        {
            CompOTask task = new CompOTask();
            uint written;
            Assert.Equal(0, task.CreateAOChannels("Dev1/Ao0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, task.CreateDOChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, task.SetTiming(SampleMode.ContinuousSamples, 100, 1000, ClockSource.OnboardClock));
            // 100 zero scans at 1000 Hz, with one AO row and one DO row, and the rate-0 block has
            // the same two rows. 200 ms at 1000 Hz is about 200 scans, so at least 100 shows the
            // rate held.
            Assert.Equal(0, task.WriteNChanNSamp2D(10, false, new double[1, 100], new uint[1, 100], out written));
            Assert.Equal(0, task.Start());
            MccDaqController controller = task.Controller;
            controller.SetNextScanData(new float[2, 100], 0);
            int scans = EvbeTixAnalogTests.SamplesGeneratedIn(controller, 200);
            task.ClearTask();
            Assert.True(scans >= 100, "scans in 200 ms: " + scans);
        }

        [Fact]
        public void DigitalLinesOfCompositeTasksArePackedIntoOnePortWord()
        {
            WriteOutputs(new double[,] { { 0.5, 0.5 } }, "Dev1/FirstPortA/Do0:3", new uint[,] { { 0x5, 0xD } });

            double[] ai;
            uint[] di;
            ReadBack("Dev1/FirstPortA/Di0:3", out ai, out di);
            Assert.All(di, v => Assert.Equal(0xDu, v));
            // Per-line grouping still returns one packed word per scan with the same value, 0xD.
            ReadBack("Dev1/FirstPortA/Di0:3", out ai, out di, LineGroupingType.OneChannelForEachLine);
            Assert.All(di, v => Assert.Equal(0xDu, v));

            // Lines of a second port follow the first port's bits in the word, one channel per line too.
            DOTask portB = new DOTask();
            uint written;
            Assert.Equal(0, portB.CreateChannels("Dev1/FirstPortB", LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, portB.WriteNChanNSamp2DU8Port(10, true, new byte[,] { { 0x6 } }, out written));
            // Port B's lines start at bit 8 of the word, after a full 8-bit port, so 0x6 << 8 |
            // 0xD = 0x60D.
            ReadBack("Dev1/FirstPortA/Di0:3,Dev1/FirstPortB/Di0:3", out ai, out di, LineGroupingType.OneChannelForEachLine);
            // Port B is set back to 0 before the assertion, so a failure does not leave it driven.
            Assert.Equal(0, portB.WriteNChanNSamp2DU8Port(10, true, new byte[,] { { 0 } }, out written));
            portB.ClearTask();
            Assert.All(di, v => Assert.Equal(0x60Du, v));
        }

        [Fact]
        public void CompositeInputReadsEachKindBetweenItsStartAndStopTriggers()
        {
            const int pulses = 3;
            // The port starts at 0 rather than the 0xA5 start pattern, so the acquisition waits
            // after Start.
            WriteOutputs(new double[,] { { 1.5, 1.5 } }, "Dev1/FirstPortA", new uint[,] { { 0, 0 } });

            CompITask task = new CompITask();
            Assert.Equal(0, task.CreateAIChannels("Dev1/Ai0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, task.CreateDIChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, task.CreateCIChannels("Dev1/Ci0", CounterMeasurement.CountEdges));
            Assert.Equal(0, task.CreateTIChannels("Dev1/Ti0"));
            // 100000 scans at 1000 Hz would take 100 s, but the 0x0F stop pattern ends the
            // acquisition far sooner. The port holds 0xA5 for the whole acquisition, which is why
            // every di value is 0xA5.
            Assert.Equal(0, task.SetTiming(SampleMode.FiniteSamples, 100000, 1000, ClockSource.OnboardClock));
            Assert.Equal(0, task.SetCompositeStartTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.EqualPattern, 0xA5, 0, 0));
            Assert.Equal(0, task.SetCompositeStopTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.EqualPattern, 0x0F, 0));
            Assert.Equal(0, task.Start());

            // Nothing is acquired before the start pattern is on the port.
            Thread.Sleep(100);
            Assert.Equal(0u, task.Read.AvailableSamplePerChannel);

            WriteOutputs(new double[,] { { 1.5, 1.5 } }, "Dev1/FirstPortA", new uint[,] { { 0xA5, 0xA5 } });
            Thread.Sleep(50);
            DOTask line = new DOTask();
            uint written;
            Assert.Equal(0, line.CreateChannels("Dev1/FirstPortB/Do0", LineGroupingType.OneChannelForAllLines));
            for (int i = 0; i < 2 * pulses; i++)
                Assert.Equal(0, line.WriteNChan1SampNLine2DBool(10, true, new bool[,] { { i % 2 == 0 } }, out written));
            line.ClearTask();
            Thread.Sleep(50);
            WriteOutputs(new double[,] { { 1.5, 1.5 } }, "Dev1/FirstPortA", new uint[,] { { 0x0F, 0x0F } });
            Assert.Equal(0, task.WaitUntilDone(20));

            decimal start;
            double interval;
            double[] ai, ci;
            uint[] di;
            string[] aiNames, ciNames;
            int[] widths;
            int aiCount, diCount, ciCount, read;
            // ReadAllAvailableData together with -1 takes every scan acquired between the two
            // triggers.
            task.Read.ReadAllAvailableData = true;
            Assert.Equal(0, task.ReadNChanNSamp1DWfm(-1, 20, out start, out interval, out ai, out aiCount, out aiNames,
                out di, out diCount, out widths, out ci, out ciCount, out ciNames, out read));
            task.ClearTask();

            Assert.InRange(read, 2, 99999);
            // Temperature channels come back with the analog ones, so ai holds Ai0's samples and
            // then Ti0's, which read 1.5 V as 150 degC. widths gives the port's 8 bits, and
            // interval is 1/1000 s.
            Assert.Equal(new[] { "Dev1/Ai0", "Dev1/Ti0" }, aiNames);
            Assert.Equal(new[] { "Dev1/Ci0" }, ciNames);
            Assert.Equal(new[] { 8 }, widths);
            Assert.Equal(0.001, interval, 9);
            Assert.All(ai.Take(read), v => Assert.Equal(1.5, v, 3));
            Assert.All(ai.Skip(read), v => Assert.Equal(150.0, v, 1));
            Assert.All(di, v => Assert.Equal(0xA5u, v));
            Assert.Equal(pulses, ci[read - 1] - ci[0]);
        }

        [Fact]
        public void EachCounterOfASingleCompositeScanKeepsItsOwnCount()
        {
            CompITask task = new CompITask();
            float[] scan = new float[2];
            bool timedOut;
            Assert.Equal(0, task.CreateCIChannels("Dev1/Ci0", CounterMeasurement.CountEdges));
            // InitialCount goes to the channel created last, Ci0. Ci1, created after it, starts at
            // 0, so the single scan reads [1000, 0].
            task.Channel.CI.CountEdges.InitialCount = 1000;
            Assert.Equal(0, task.CreateCIChannels("Dev1/Ci1", CounterMeasurement.CountEdges));
            task.Controller.SingleIO(scan, 1000, out timedOut);
            int error = task.Controller.ErrorCode;
            task.ClearTask();
            Assert.Equal(new float[] { 1000, 0 }, scan);
            Assert.Equal(0, error);
        }

        [Fact]
        public void ASingleCompositeScanWhoseStartTriggerNeverComesEndsAtItsTimeout()
        {
            DOTask port = new DOTask();
            uint written;
            bool timedOut;
            Assert.Equal(0, port.CreateChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, port.WriteNChanNSamp2DU8Port(10, true, new byte[,] { { 0 } }, out written));
            CompITask task = new CompITask();
            Assert.Equal(0, task.CreateDIChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, task.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.OnboardClock));
            // The port is at 0, so the 0xA5 start pattern does not arrive within SingleIO's 200 ms
            // timeout.
            Assert.Equal(0, task.SetCompositeStartTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.EqualPattern, 0xA5, 0, 0));

            // The start pattern comes only if the call is still waiting after 3 s.
            ManualResetEvent returned = new ManualResetEvent(false);
            // If SingleIO ignored its timeout, this write would still end the wait after 3 s, so
            // the test fails on elapsed instead of hanging.
            Thread late = new Thread(() => { if (!returned.WaitOne(3000)) port.WriteNChanNSamp2DU8Port(10, true, new byte[,] { { 0xA5 } }, out written); });
            late.Start();
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            task.Controller.SingleIO(new float[1], 200, out timedOut);
            long elapsed = watch.ElapsedMilliseconds;
            returned.Set();
            late.Join();
            task.ClearTask();
            // The port is set back to 0 for the tests that follow.
            Assert.Equal(0, port.WriteNChanNSamp2DU8Port(10, true, new byte[,] { { 0 } }, out written));
            port.ClearTask();
            Assert.True(timedOut);
            Assert.InRange(elapsed, 200, 2000);
        }

        [Fact]
        public void CompositeMistakesAnswerTheCodesOwnErrorNumberAndMessage()
        {
            CompOTask output = new CompOTask();
            uint written;
            Assert.Equal(0, output.CreateAOChannels("Dev1/Ao0", AnalogMeasurementType.Voltage, -10, 10));
            Assert.Equal(0, output.CreateDOChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines));
            Assert.Equal(0, output.SetTiming(SampleMode.FiniteSamples, 3, 1000, ClockSource.OnboardClock));
            // 3 AO samples against 2 DO samples per channel are refused with 10080, and the
            // message quotes both counts.
            Assert.Equal(10080, output.WriteNChanNSamp2D(10, true, new double[,] { { 1, 2, 3 } }, new uint[,] { { 1, 2 } }, out written));
            string message = output.GetErrorMessage(10080);
            output.ClearTask();
            Assert.StartsWith("Measurements: Write cannot be performed, because the number of analog output channels in the data does not match", message);
            Assert.Contains("Analog Output Data: </B> 3", message);
            Assert.Contains("Digital Output Data: </B> 2", message);

            CompITask input = new CompITask();
            Assert.Equal(0, input.CreateAIChannels("Dev1/Ai0", AnalogMeasurementType.Voltage, -10, 10));
            // NoClock is refused with 10125, and GetLastError returns that same code for the
            // message lookup.
            Assert.Equal(10125, input.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.NoClock));
            Assert.Equal("No Clock mode is not supported for the specified task.", input.GetErrorMessage(input.GetLastError()));
            input.ClearTask();
        }

        [Fact]
        public void CompositeSupportIsReadFromTheInstallationDataBeforeAnyTask()
        {
            // The static companyName is set to null first, so the queries below answer with it
            // unset. Dev1 reports composite input and output, and Dev0 reports no composite
            // output.
            ULPropsInfo.companyName = null;

            Assert.True(GalsarenDaq.IsCompositeInputDevice(1));
            Assert.True(GalsarenDaq.IsCompositeOutputDevice(1));
            Assert.False(GalsarenDaq.IsCompositeOutputDevice(0));
        }
    }
}
