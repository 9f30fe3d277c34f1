/*
 * Checks the behaviour the service relies on, both through a running MineNoService and by driving
 * its blocks directly. xUnit builds a new instance for each test, so each service test starts with
 * a fresh acquisition on the basic simulator, and Dispose stops it afterwards. Collect polls
 * getData and gathers one channel's samples. Several tests call getData once first to discard
 * earlier samples. The PID, lag, dead-time, generator and function tests create their objects
 * directly and use the service only through the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SyteTia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the service jobs rest on, through MineNoService running the basic simulator.
    /// </summary>
    public class ServiceRulesTests : IDisposable
    {
        private readonly MineNoService service = new MineNoService();

        public ServiceRulesTests()
        {
            service.initialiseService();
            // The constructor asserts 100 as the answer of a successful start. Every test relies
            // on this, including those that never touch the service.
            Assert.Equal(100, service.startAcquisition(ModuleType.BASIC_SIMULATOR));
            // Process 1 without lag or dead time and with gain 1: channel 0 follows the PID output.
            service.setSimParams(0, 0, 1, 0, 0, 0, 0, 0, "", 0);
        }

        public void Dispose()
        {
            // Dispose runs after each test, failed or not, so no acquisition outlives its test.
            service.stopAcquisition();
        }

        private void SetManualOutput(string output)
        {
            // Holds PID 1 at the given manual output. With the simulator gain of 1, channel 0 then
            // reads that fraction of its range; for example, 0.3 reads as 30 on 0..100.
            service.setPID(PIDControllerEnum.ControllerPID1, 1, 3600, 0, "0.5", "c0", output, true, true, false, false, false);
        }

        /// <summary>Polls getData for the given time and returns every value of the channel.</summary>
        internal static List<float> Collect(MineNoService service, Func<Acquisition, IEnumerable<float>> select, int milliseconds)
        {
            // Sleeps 50 ms before each poll and appends whatever that getData call returned, so
            // the list may hold several samples per poll.
            List<float> values = new List<float>();
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Thread.Sleep(50);
                values.AddRange(select(service.getData()).ToArray());
            }
            return values;
        }

        private static IEnumerable<float> Totalizer0(Acquisition a)
        {
            // Returns an empty list until a totalizer has reported, so early polls add nothing
            // instead of failing on the index.
            return a.TotalizerDatas.Count > 0 ? a.TotalizerDatas[0] : new List<float>();
        }

        [Fact]
        public void ChannelsAreScaledFromVoltsToTheirRange()
        {
            service.setAcqChannel(0, "%", 0, 100, 0);
            // The same 0 V maps to the middle of each range, for example 0 on -50..50.
            service.setAcqChannel(3, "bar", -50, 50, 0);
            SetManualOutput("0.3");
            Assert.Equal(30f, Collect(service, a => a.Datas[0].DataValue, 500).Last(), 2);
            // Channel 3 of the simulator is always 0 V, the middle of the range.
            Assert.Equal(0f, Collect(service, a => a.Datas[3].DataValue, 200).Last(), 3);
        }

        [Fact]
        public void FilterAveragesTheSamplesOfItsInterval()
        {
            // A filter of 0.5 at the simulator's 100 ms step averages 5 samples. For example, 30,
            // 30, 30, 30, 80 gives 40.
            service.setAcqChannel(0, "%", 0, 100, 0.5f);
            SetManualOutput("0.3");
            // The first second lets the filter settle at 30 before the step.
            Collect(service, a => a.Datas[0].DataValue, 1000);
            SetManualOutput("0.8");
            List<float> values = Collect(service, a => a.Datas[0].DataValue, 1500);
            // A step from 30 to 80 passes through the means of 5 samples: 40, 50, 60, 70.
            foreach (float mean in new float[] { 40, 50, 60, 70 })
            {
                Assert.Contains(values, v => Math.Abs(v - mean) < 0.01);
            }
            Assert.Equal(80f, values.Last(), 2);
        }

        [Fact]
        public void PidOutputIsBumplessClampedAndFollowsTheAction()
        {
            // The 100 gives the 0.1 s step that the integral test below uses.
            ControllerPID pid = new ControllerPID(100);
            pid.Manualoutput = 0.4f;
            // A new controller starts in manual mode and answers its manual output.
            Assert.Equal(0.4f, pid.CalcControllerOut(), 4);
            pid.IsManualMode = false;
            pid.Proportional = 2;
            pid.Setpoint = 0.5f;
            pid.Process = 0.5f;
            // The first automatic step keeps the last manual output.
            Assert.Equal(0.4f, pid.CalcControllerOut(), 4);
            pid.Process = 0.4f;
            // The error 0.5 - 0.4 = 0.1 times the proportional 2 adds 0.2 to the held 0.4, giving
            // 0.6.
            Assert.Equal(0.6f, pid.CalcControllerOut(), 4);
            pid.Process = 0f;
            // 0.4 + 2 × 0.5 = 1.4, clamped to 1.
            Assert.Equal(1f, pid.CalcControllerOut(), 4);
            pid.IsReverseAction = false;
            pid.Process = 0.6f;
            // In direct action the sign flips: (0.6 - 0.5) × 2 + 0.4 = 0.6, and (0.2 - 0.5) × 2 +
            // 0.4 = -0.2, clamped to 0.
            Assert.Equal(0.6f, pid.CalcControllerOut(), 4);
            pid.Process = 0.2f;
            Assert.Equal(0f, pid.CalcControllerOut(), 4);
            // Derivative action adds to the output only while it is on.
            pid.IsDerivativeAction = true;
            pid.Process = 0.25f;
            pid.CalcControllerOut();
            // The process moved from 0.2 to 0.25, so the derivative term is non-zero.
            Assert.NotEqual(0f, pid.ContribDeriv);
            pid.IsDerivativeAction = false;
            pid.CalcControllerOut();
            Assert.Equal(0f, pid.ContribDeriv);
        }

        [Fact]
        public void PidIntegralAddsTheMeanErrorOfEachStep()
        {
            ControllerPID pid = new ControllerPID(100);
            pid.Manualoutput = 0.2f;
            pid.CalcControllerOut();
            pid.IsManualMode = false;
            pid.IsIntegralAction = true;
            pid.Proportional = 1;
            pid.Integral = 1;
            pid.Setpoint = 0.5f;
            pid.Process = 0.4f;
            // Bumpless preset 0.2 - 0.1, then 1/1 * 0.1 * 0.1 s; plus the proportional 0.1.
            Assert.Equal(0.21f, pid.CalcControllerOut(), 4);
            // The error stays at 0.1, so the integral adds another 0.01 on the second step.
            Assert.Equal(0.22f, pid.CalcControllerOut(), 4);
        }

        [Fact]
        public void SecondOrderBlockLagsTwiceAndSettlesAtTheGain()
        {
            SecondOrderBlock block = new SecondOrderBlock();
            block.tim_con_1 = 1;
            block.tim_con_2 = 1;
            block.proc_gain = 2;
            block.interval_time = 100;
            block.block_in = 1;
            block.computeOrder();
            // Each lag takes 0.1 / (1 + 0.1) of its input on the first step from rest, applied
            // twice, then scaled by the gain 2.
            Assert.Equal(2 * (0.1f / 1.1f) * (0.1f / 1.1f), block.getOrder(), 5);
            for (int i = 0; i < 300; i++) block.computeOrder();
            // After 301 steps of 0.1 s, both 1 s lags have settled at the gain 2.
            Assert.Equal(2f, block.getOrder(), 3);
        }

        [Fact]
        public void DeadTimeBlockDelaysByItsTimeOnceFilled()
        {
            DeadTimeBlock block = new DeadTimeBlock();
            block.d_time = 1;
            // A 1 s dead time at 100 ms steps is a buffer of 10 samples.
            block.interval_time = 100;
            List<float> output = new List<float>();
            for (int i = 0; i < 25; i++)
            {
                block.block_in = i;
                block.computeOrder();
                output.Add(block.getOrder());
            }
            // Ten samples of 100 ms pass through while the buffer fills, then each comes out
            // ten samples later.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => (float)i), output.Take(10));
            // Outputs 10..24 are the inputs 0..14, each delayed by ten steps.
            Assert.Equal(Enumerable.Range(0, 15).Select(i => (float)i), output.Skip(10));
        }

        [Fact]
        public void FunctionGeneratorShapesFollowThePhase()
        {
            FunctionGenerator generator = new FunctionGenerator();
            // setFunction is called again before each evaluation, so each value is taken that many
            // seconds after a fresh setting.
            Func<generatorSettings.GeneratedFunctionMode, double, float> at = (mode, seconds) =>
            {
                generator.setFunction(mode, 2, 1, 4);
                return generator.evaluate(DateTime.Now.AddSeconds(seconds));
            };
            // With arguments 2, 1 and 4 the sine expected is 1 + 2·sin(2π·t/4): 3 at 1 s and -1 at
            // 3 s.
            Assert.Equal(3f, at(generatorSettings.GeneratedFunctionMode.SINUS, 1), 2);
            Assert.Equal(-1f, at(generatorSettings.GeneratedFunctionMode.SINUS, 3), 2);
            Assert.Equal(3f, at(generatorSettings.GeneratedFunctionMode.SQUARE, 0.5), 4);
            Assert.Equal(-1f, at(generatorSettings.GeneratedFunctionMode.SQUARE, 2.5), 4);
            Assert.Equal(2f, at(generatorSettings.GeneratedFunctionMode.TRIANGULAR, 0.5), 2);
            Assert.Equal(-1f, at(generatorSettings.GeneratedFunctionMode.TRIANGULAR, 3), 2);
            // The step answers 2 at 3 s, and the mode NONE answers 0.
            Assert.Equal(2f, at(generatorSettings.GeneratedFunctionMode.STEP, 3), 4);
            Assert.Equal(0f, at(generatorSettings.GeneratedFunctionMode.NONE, 3), 4);
        }

        [Fact]
        public void TotalizerSumsFlowOverTimeDividedByRate()
        {
            // Channel 3 reads 50: at rate 1000 the sum grows by 50 a second, at 2000 by half that.
            service.setAcqChannel(3, "l/s", 0, 100, 0);
            // The 300 ms wait lets channel 3 report before the totalizers are set.
            Collect(service, a => a.Datas[3].DataValue, 300);
            service.setTotalizer(0, "c3", 1000);
            service.setTotalizer(1, "c3", 2000);
            DateTime start = DateTime.Now;
            List<float> sums = Collect(service, Totalizer0, 1000);
            double seconds = (DateTime.Now - start).TotalSeconds;
            // 50 a second over the measured time. The lower margin of 0.6 s allows for the
            // totalizer starting after the clock.
            Assert.InRange(sums.Last(), 50 * (seconds - 0.6), 50 * (seconds + 0.1));
            Acquisition data = service.getData();
            Thread.Sleep(250);
            // The last index both lists hold, so both totalizers are compared at the same step.
            int step = Math.Min(data.TotalizerDatas[0].Count, data.TotalizerDatas[1].Count) - 1;
            Assert.Equal(data.TotalizerDatas[0][step] / 2, data.TotalizerDatas[1][step], 1);
            service.resetTotalizer(0);
            // After the reset, 300 ms at 50 a second adds about 15, well under 20.
            Assert.InRange(Collect(service, Totalizer0, 300).Last(), 0, 20);
        }

        [Fact]
        public void FunctionsParseNestedOperationsAndCombineRanges()
        {
            ProcessControlFunction function = ProcessControlFunction.stringToPCF("((c0+c1)x(2))");
            function.setVariableCurrentValue("c0", 3, 0, 10);
            function.setVariableCurrentValue("c1", 4, 0, 10);
            // (3 + 4) × 2 = 14. The maximum is (10 + 10) × 2 = 40, so the percentage is 14 / 40 =
            // 0.35.
            Assert.Equal(14f, function.evaluateFunction());
            Assert.Equal(40f, function.MaxValue);
            Assert.Equal(0.35f, function.getLastCurrentPercentageValue(), 4);

            ProcessControlFunction high = ProcessControlFunction.stringToPCF("((c0Hc1)/(c2))");
            high.setVariableCurrentValue("c0", 3, 0, 10);
            high.setVariableCurrentValue("c1", 4, 0, 10);
            high.setVariableCurrentValue("c2", 2, 1, 5);
            // (c0Hc1) must equal 4, the larger of 3 and 4, since 4 / 2 = 2.
            Assert.Equal(2f, high.evaluateFunction());
            high.setVariableCurrentValue("c2", 0, 1, 5);
            // A zero divisor raises DivideByZeroException instead of returning a value.
            Assert.Throws<DivideByZeroException>(() => high.evaluateFunction());

            // Without the enclosing parentheses, parsing is refused.
            Assert.Throws<InvalidOperationException>(() => ProcessControlFunction.stringToPCF("c0+c1"));
        }

        [Fact]
        public void RestartReplacesTheRunningModule()
        {
            service.setIOType(ModuleType.BASIC_SIMULATOR);
            service.setAcqChannel(3, "%", 0, 100, 0);
            // Restarting while running must answer the same 100 as the first start.
            Assert.Equal(100, service.restartAcquisition());
            // One module steps every 100 ms: about ten samples a second, not twice as many.
            service.getData();
            int samples = 0;
            for (int i = 0; i < 4; i++)
            {
                Thread.Sleep(250);
                samples += service.getData().Datas[3].DataValue.Count;
            }
            // About 1 s of polling must give about ten samples. Two modules running side by side
            // would give about twenty.
            Assert.InRange(samples, 5, 13);
        }

        [Fact]
        public void AcquisitionStopsWhenTheClientStopsAskingForData()
        {
            // The request timer's tick, called as it fires every TIMEOUT_REQUEST: the first one after
            // a getData only clears the request, the next one with no getData between stops.
            System.Reflection.MethodInfo tick = typeof(MineNoService).GetMethod("requestTimer_Elapsed",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            service.getData();
            tick.Invoke(service, new object[] { null, null });
            Assert.True(service.isServiceInUse());
            // The 300 ms gap has no getData call, so the second tick sees no request.
            Thread.Sleep(300);
            tick.Invoke(service, new object[] { null, null });
            Assert.False(service.isServiceInUse());
        }

        [Fact]
        public void TwoPidsThatTakeAnInputFromEachOtherAreBothCalculated()
        {
            service.setAcqChannel(0, "%", 0, 100, 0);
            // PID 1's set point is PID 2's output, and PID 2's manual output is PID 1's output.
            service.setPID(PIDControllerEnum.ControllerPID1, 1, 3600, 0, "p14", "c0", "0.3", true, true, false, false, false);
            service.setPID(PIDControllerEnum.ControllerPID2, 1, 3600, 0, "0.5", "c0", "p04", true, true, false, false, false);
            // Both PIDs need several cycles to pass values back and forth before the outputs are
            // read.
            Thread.Sleep(300);
            service.getData();
            Thread.Sleep(300);
            Acquisition data = service.getData();
            // PID 1 holds its manual 0.3, and PID 2's manual output takes PID 1's output, so both
            // read 0.3.
            Assert.Equal(0.3f, data.PIDDatas[0].OutputValue.Last(), 3);
            Assert.Equal(0.3f, data.PIDDatas[1].OutputValue.Last(), 3);
        }

        [Fact]
        public void TheDataAnsweredStaysAsItWasWhileTheAcquisitionGoesOn()
        {
            service.setAcqChannel(3, "%", 0, 100, 0);
            service.getData();
            Thread.Sleep(600);
            Acquisition data = service.getData();
            // A copy is taken now, so the list inside the answer can be compared with it after the
            // service has run on.
            float[] answered = data.Datas[3].DataValue.ToArray();
            // The next steps clear and fill the service's buffers, while the answer is still being sent.
            Thread.Sleep(300);
            Assert.Equal(answered, data.Datas[3].DataValue);
            // 600 ms at one sample per 100 ms gives about six samples.
            Assert.InRange(answered.Length, 4, 8);
        }

        [Fact]
        public void TotalizersSumTheGeneratorAndPidElements()
        {
            service.setAcqChannel(0, "%", 0, 100, 0);
            // The step level 10 makes totalizer 0 grow by 10 a second at rate 1000.
            service.setFunctionGenerator(generatorSettings.GeneratedFunctionMode.STEP, 10, 0, 1);
            SetManualOutput("0.5");
            Thread.Sleep(300);
            service.setTotalizer(0, "g", 1000);
            // PID 1's output of 0.5 makes totalizer 1 grow by 0.5 a second.
            service.setTotalizer(1, "p04", 1000);
            DateTime start = DateTime.Now;
            List<float> generator = new List<float>(), output = new List<float>();
            while (DateTime.Now < start.AddSeconds(1))
            {
                Thread.Sleep(50);
                Acquisition data = service.getData();
                // Polls where both totalizers have not yet reported are skipped.
                if (data.TotalizerDatas.Count < 2) continue;
                generator.AddRange(data.TotalizerDatas[0].ToArray());
                output.AddRange(data.TotalizerDatas[1].ToArray());
            }
            double seconds = (DateTime.Now - start).TotalSeconds;
            Assert.InRange(generator.Last(), 10 * (seconds - 0.3), 10 * (seconds + 0.1));
            Assert.InRange(output.Last(), 0.5 * (seconds - 0.3), 0.5 * (seconds + 0.1));
        }

        [Fact]
        public void FunctionsSubtractAndTakeRoots()
        {
            service.setAcqChannel(0, "%", 0, 100, 0);
            service.setAcqChannel(3, "%", 0, 100, 0);
            SetManualOutput("0.36");
            // With manual output 0.36, c0 reads 36 and c3 reads 50, so (c0-c3) is -14 and √36 is
            // 6.
            service.setFunction(0, "(c0-c3)");
            service.setFunction(1, "(√c0)");
            Thread.Sleep(600);
            Acquisition data = service.getData();
            Assert.Equal(-14f, data.FunctionDatas[0].Last(), 3);
            Assert.Equal(6f, data.FunctionDatas[1].Last(), 3);
        }
    }
}
