/*
 * Runs the EvbeTix counter tasks end to end and checks the counts, rates and error codes they
 * answer. Pulses come from a COTask on Dev0/Co0 and are counted or measured by a CITask on
 * Dev0/Ci0. Edges for Dev0/Ci1 come from DOTask writes to FirstPortB through WritePortB. Each test
 * creates a task and sets its channel properties and timing before Start, then reads, and then
 * stops and clears every task it made. The collection attribute keeps these tests from running in
 * parallel with others that share the device, since counter totals carry on from one test into the
 * next.
 */
using System.Diagnostics;
using System.Linq;
using EvbeTix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The counter jobs of 004_EvbeTix (CI, CO) as a caller of the library runs them, over the
    /// device stand-in (stubs/ul): Dev0/Co0 generates pulses that Dev0/Ci0 counts; Dev0/Ci1 counts
    /// line 0 of Dev0/FirstPortB and reads lines 0/1 as an encoder's A/B.
    /// </summary>
    [Collection("EvbeTix device")]
    public class EvbeTixCounterTests
    {
        /// <summary>
        /// Creates a frequency-form output on Dev0/Co0 and writes one frequency and duty-cycle
        /// pair. No Start call follows, because the write itself starts the pulses. Both the
        /// returned code and the task's stored ErrorCode must be 0. The caller owns the running
        /// task and must pass it to Stop.
        /// </summary>
        private static COTask StartPulses(double frequency, double dutyCycle)
        {
            COTask co = new COTask();
            uint written;
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency));
            Assert.Equal(0, co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { frequency, dutyCycle } }, out written));
            Assert.Equal(0, co.ErrorCode);
            return co;
        }

        /// <summary>
        /// Stops the task before clearing it, so a running output or scan ends before the task is
        /// released.
        /// </summary>
        private static void Stop(IOTask task)
        {
            task.Stop();
            task.ClearTask();
        }

        /// <summary>Writes each value on Dev0/FirstPortB in turn.</summary>
        private static void WritePortB(params byte[] values)
        {
            DOTask port = new DOTask();
            uint written;
            Assert.Equal(0, port.CreateChannels("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines));
            foreach (byte value in values)
                Assert.Equal(0, port.WriteNChanNSamp2DU8Port(1, true, new byte[,] { { value } }, out written));
            port.ClearTask();
        }

        /// <summary>
        /// All three rows describe one 2000 Hz train. Frequency gives 2000 Hz at duty 0.25. Time
        /// gives 0.0002 s high plus 0.0003 s low, a 0.0005 s period. Ticks gives 2000 + 3000 ticks,
        /// which the shared 200-per-sample check requires to make one 0.5 ms period.
        /// </summary>
        [Theory]
        [InlineData(RateGenerationType.Frequency, 2000, 0.25)]
        [InlineData(RateGenerationType.Time, 0.0002, 0.0003)]
        [InlineData(RateGenerationType.Ticks, 2000, 3000)]
        public void PulsesWrittenInEachFormAreCountedAtTheirRate(RateGenerationType form, double first, double second)
        {
            COTask co = new COTask();
            uint written;
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", form));
            // The write call must match the form the channel was created with. Tick counts are
            // passed as uint.
            if (form == RateGenerationType.Frequency)
                Assert.Equal(0, co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { first, second } }, out written));
            else if (form == RateGenerationType.Time)
                Assert.Equal(0, co.WriteNChan1SampCtrTime(10, true, new double[,] { { first, second } }, out written));
            else
                Assert.Equal(0, co.WriteNChan1SampCtrTicks(10, true, new uint[,] { { (uint)first, (uint)second } }, out written));
            Assert.Equal(0, co.ErrorCode);
            // One pair was written for the one channel, so exactly one sample is reported.
            Assert.Equal(1u, written);

            // A scan of the counter at 10 Hz: 200 pulses between samples.
            CITask ci = new CITask();
            double[] counts;
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci0", CounterMeasurement.CountEdges));
            // Five finite samples, at the 10 Hz given by the third argument.
            Assert.Equal(0, ci.SetTiming(SampleMode.FiniteSamples, 5, 10, ClockSource.OnboardClock));
            Assert.Equal(0, ci.Start());
            Assert.Equal(0, ci.Read1ChanNSamp1DF64(5, 20, out counts));
            Stop(ci);
            Stop(co);

            // Only the differences between successive cumulative counts are checked, so the count
            // left by earlier tests does not matter. 2000 Hz × 0.1 s = 200, and ±1 allows an edge
            // to fall on either side of a sample.
            Assert.Equal(5, counts.Length);
            for (int i = 1; i < counts.Length; i++)
                Assert.InRange(counts[i] - counts[i - 1], 199, 201);
        }

        /// <summary>
        /// Each bad setting must be answered with the library's own error code, both as the return
        /// value and in ErrorCode.
        /// </summary>
        [Fact]
        public void PulseSettingsOutOfRangeAnswerTheCodesOwnErrors()
        {
            COTask co = new COTask();
            uint written;
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency));
            // A duty cycle of 1.5 is refused with 10158, nothing is written, and the message for
            // that code mentions the duty cycle.
            Assert.Equal(10158, co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { 1000, 1.5 } }, out written));
            Assert.Equal(0u, written);
            Assert.Equal(10158, co.ErrorCode);
            Assert.Contains("duty cycle", co.GetErrorMessage(10158));
            co.ClearTask();

            co = new COTask();
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency));
            // The return value is ignored here, and only the stored ErrorCode is checked for the 5
            // MHz request.
            co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { 5e6, 0.5 } }, out written);
            Assert.Equal(10144, co.ErrorCode);
            co.ClearTask();

            // The composite device has counters but no counter output.
            Assert.Equal(10133, new COTask().CreateChannels("Dev1/Co0", RateGenerationType.Frequency));

            // Timing set before any channel is created, then after a refused mode.
            Assert.Equal(10031, new COTask().SetTimingImplicit(SampleMode.ContinuousSamples, 1));
            // After a refused finite mode, the same task still accepts continuous timing, so a
            // refusal leaves the task usable.
            co = new COTask();
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency));
            Assert.Equal(10076, co.SetTimingImplicit(SampleMode.FiniteSamples, 1));
            Assert.Equal(0, co.SetTimingImplicit(SampleMode.ContinuousSamples, 1));
            co.ClearTask();
        }

        /// <summary>Counts the pulses on Dev0/Ci0 while the output given starts, and for the time given after it.</summary>
        private static double PulsesCounted(System.Action output, int milliseconds)
        {
            // The counter starts before output() runs, so the first pulses of the train are
            // counted. One read returns the cumulative edge count after the wait. Only the counter
            // is stopped here, so the caller must stop the output.
            CITask ci = new CITask();
            double count;
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci0", CounterMeasurement.CountEdges));
            Assert.Equal(0, ci.Start());
            output();
            System.Threading.Thread.Sleep(milliseconds);
            Assert.Equal(0, ci.Read1Chan1SampF64(1, out count));
            Stop(ci);
            return count;
        }

        [Fact]
        public void AFinitePulseTrainKeepsItsCountWhenItsFrequencyChangesWhileRunning()
        {
            // 50 pulses, restarted at 1 kHz: at most 100 in all, not 1 kHz without end.
            COTask co = new COTask();
            uint written;
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency));
            // The finite pulse count is set on the channel before either write, so both the 2000
            // Hz and the 1000 Hz trains are limited to 50.
            co.Channel.CO.Pulse.Count = 50;
            double count = PulsesCounted(() =>
            {
                Assert.Equal(0, co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { 2000, 0.5 } }, out written));
                Assert.Equal(0, co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { 1000, 0.5 } }, out written));
            }, 500);
            Stop(co);

            // At least the first train of 50 must be counted, and at most two full trains.
            Assert.InRange(count, 50, 100);
        }

        [Fact]
        public void APulseStartedOnTheControllerBeforeAnyWriteRuns()
        {
            COTask co = new COTask();
            Assert.Equal(0, co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency));
            double count = PulsesCounted(() =>
            {
                // The pulse is started directly on the task's Controller, with no channel write,
                // and the controller's own ErrorCode is checked.
                co.Controller.PulseOutStart(0, 1000, 0.5);
                Assert.Equal(0, co.Controller.ErrorCode);
            }, 200);
            // The output is stopped through CbwApi.Instance rather than through Stop(co), because
            // it was started on the controller. The task is then only cleared.
            CbwApi.Instance.PulseOutStop(0, 0);
            co.ClearTask();

            // 1 kHz for about 200 ms gives about 200 pulses. The range allows for sleep and
            // start-up jitter.
            Assert.InRange(count, 150, 300);
        }

        [Theory]
        [InlineData(CounterMeasurement.Frequency)]
        [InlineData(CounterMeasurement.Period)]
        public void FrequencyAndPeriodAreMeasuredFromTheCountedPulses(CounterMeasurement measurement)
        {
            COTask co = StartPulses(2000, 0.5);
            CITask ci = new CITask();
            double[] data;
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci0", measurement));
            if (measurement == CounterMeasurement.Period)
            {
                // Seconds are set so the expected period is 1 / 2000 = 0.0005 s.
                ci.Channel.CI.Period.Units = PeriodUnits.Seconds;
                ci.Channel.CI.Period.MeasurementTime = 0.2;
            }
            else
                ci.Channel.CI.Frequency.MeasurementTime = 0.2;
            // Implicit timing is used: each of the 3 samples is one measurement, taken over the
            // 0.2 s window set above.
            Assert.Equal(0, ci.SetTimingImplicit(SampleMode.FiniteSamples, 3));
            Assert.Equal(0, ci.Start());
            Assert.Equal(0, ci.Read1ChanNSamp1DF64(3, 20, out data));
            Stop(ci);
            Stop(co);

            Assert.Equal(3, data.Length);
            double expected = measurement == CounterMeasurement.Frequency ? 2000 : 1 / 2000.0;
            // Every value must fall within ±20% of the expected value, for example 1600 to 2400 Hz
            // for frequency.
            Assert.All(data, value => Assert.InRange(value, 0.8 * expected, 1.2 * expected));
        }

        [Fact]
        public void AReadWithoutTimingWaitsForEachMeasurementWhenTheTimeoutIsOff()
        {
            COTask co = StartPulses(2000, 0.5);
            CITask ci = new CITask();
            double[] data;
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci0", CounterMeasurement.Frequency));
            ci.Channel.CI.Frequency.MeasurementTime = 0.1;
            // No SetTiming or Start is called. A timeout of -1 turns the timeout off, so the read
            // waits out both 0.1 s measurements.
            Assert.Equal(0, ci.Read1ChanNSamp1DF64(2, -1, out data));
            Stop(ci);
            Stop(co);
            Assert.All(data, value => Assert.InRange(value, 1600, 2400));
        }

        [Fact]
        public void EdgesAreCountedDownFromTheInitialCount()
        {
            CITask ci = new CITask();
            double count;
            WritePortB(0);
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci1", CounterMeasurement.CountEdges));
            ci.Channel.CI.CountEdges.InitialCount = 1000;
            ci.Channel.CI.CountEdges.CountDirection = CountDirection.CountDown;
            Assert.Equal(0, ci.Start());

            // Seven 0-to-1 steps, so counting down from 1000 gives 993. The seven falling edges
            // are not counted.
            WritePortB(1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0);
            Assert.Equal(0, ci.Read1Chan1SampF64(1, out count));
            ci.ClearTask();

            Assert.Equal(993, count);
        }

        [Fact]
        public void AnEncoderScanFollowsTheQuadratureStepsInBothDirections()
        {
            CITask ci = new CITask();
            WritePortB(0);
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci1", CounterMeasurement.Encoder));
            ci.Channel.CI.AngularEncoder.DecodingType = QuadratureDecodingType.X4;
            // In X4 decoding, 100 pulses per revolution give 400 steps, so each step is 0.9
            // degrees.
            ci.Channel.CI.AngularEncoder.PulsesPerRevolution = 100;
            ci.Channel.CI.AngularEncoder.Units = EncoderUnits.Degrees;
            ci.Channel.CI.AngularEncoder.DataFormat = EncoderDataFormat.Signed;
            // Continuous scan, with 50 as the rate by the argument order of the other SetTiming
            // calls.
            Assert.Equal(0, ci.SetTiming(SampleMode.ContinuousSamples, 100, 50, ClockSource.OnboardClock));
            Assert.Equal(0, ci.Start());

            // A and B (lines 0 and 1) step through 00, 01, 11, 10: 10 steps forward, then 30 back,
            // -20 steps of the 400 a revolution takes in X4.
            byte[] cycle = { 0, 1, 3, 2 };
            WritePortB(Enumerable.Range(1, 10).Concat(Enumerable.Range(0, 30).Select(k => 9 - k))
                .Select(position => cycle[(position % 4 + 4) % 4]).ToArray());

            double last = double.NaN;
            Stopwatch watch = Stopwatch.StartNew();
            // The scan is polled until the last angle reaches -18 degrees (-20 × 0.9), or until 20
            // s pass, because samples may lag the port writes.
            while (last != -18 && watch.Elapsed.TotalSeconds < 20)
            {
                double[] data;
                Assert.Equal(0, ci.Read1ChanNSamp1DF64(5, 10, out data));
                last = data[data.Length - 1];
            }
            Stop(ci);

            Assert.Equal(-18, last);
        }

        [Theory]
        [InlineData("Dev0/Ci1", "Dev0/Ci0")]
        [InlineData("Dev0/Ci1", "Dev0/Ci1")]
        public void CountersAddedInTwoCallsAreScannedInTheOrderFirstAdded(string first, string second)
        {
            CITask ci = new CITask();
            double[] data;
            int channels, samples;
            WritePortB(0);
            Assert.Equal(0, ci.CreateChannels(first, CounterMeasurement.CountEdges));
            // Adding the same counter a second time must not add a second channel, so the second
            // row yields one channel.
            Assert.Equal(0, ci.CreateChannels(second, CounterMeasurement.CountEdges));
            Assert.Equal(0, ci.SetTiming(SampleMode.FiniteSamples, 10, 10, ClockSource.OnboardClock));
            Assert.Equal(0, ci.Start());
            WritePortB(Enumerable.Repeat(new byte[] { 1, 0 }, 10).SelectMany(pulse => pulse).ToArray());
            Assert.Equal(0, ci.ReadNChanNSamp1DF64(10, 20, out data, out channels, out samples));
            Stop(ci);

            // Ci1 counts the 10 pulses on line 0 of FirstPortB, Ci0 (no pulse output) none; the
            // 32-bit counts go on from earlier jobs.
            int expected = first == second ? 1 : 2;
            Assert.Equal(expected, channels);
            Assert.Equal(expected * 10, data.Length);
            // Subtracting as uint keeps the difference right even if a 32-bit count wraps between
            // samples.
            Assert.Equal(10u, (uint)data[9] - (uint)data[0]);
            // With one channel, data.Skip(10) is empty and this check passes trivially. With two,
            // every sample from Ci0 must equal its first sample.
            Assert.All(data.Skip(10), count => Assert.Equal(data[10], count));
        }

        [Fact]
        public void CounterMistakesAnswerTheCodesOwnErrors()
        {
            // A counter the device lacks.
            CITask ci = new CITask();
            Assert.Equal(10002, ci.CreateChannels("Dev0/Ci5", CounterMeasurement.CountEdges));
            // The message for 10002 embeds the channel name that was refused.
            Assert.Contains("Channel Name: </B>Ci5", ci.GetErrorMessage(10002));

            // A clocked pulse-width scan on counters that do not time.
            ci = new CITask();
            Assert.Equal(0, ci.CreateChannels("Dev0/Ci0", CounterMeasurement.PulseWidth));
            // Creating a pulse-width channel succeeds, and the refusal comes only when clocked
            // timing is set.
            Assert.Equal(10148, ci.SetTiming(SampleMode.FiniteSamples, 10, 100, ClockSource.OnboardClock));
            ci.ClearTask();
        }
    }
}
