/*
 * Drives digital output and input tasks over the simulated boards and checks the values, table
 * shapes and error codes they return. Output and Input create a task and fail the test at once if
 * CreateChannels does not return 0. PortValue reads ports back through a fresh one-sample input
 * task, and WritePorts sets both ports in one 16-bit write, with FirstPortA taking the low byte
 * and FirstPortB the high one. The boards keep the last value written across tasks and tests, so
 * each test that expects given bits first writes the ports itself. The clocked tests stop every
 * task they start, so that later tasks can claim the same ports.
 */
using System.Collections.Generic;
using EvbeTix;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Digital output and input of 004_EvbeTix through DOTask and DITask, as a
    /// program that loads the library uses them, over the device stand-in (stubs/ul), whose ports
    /// read back what was written to them. The simulated boards are shared by the whole process,
    /// so the tests that drive them share one collection.
    /// </summary>
    [Collection("EvbeTix device")]
    public class EvbeTixDigitalTests
    {
        /// <summary>
        /// Asserting status 0 here makes a bad channel string fail the test where the task is made,
        /// not at its first write; the task comes back unstarted.
        /// </summary>
        private static DOTask Output(string channels, LineGroupingType grouping)
        {
            DOTask task = new DOTask();
            Assert.Equal(0, task.CreateChannels(channels, grouping));
            return task;
        }

        /// <summary>
        /// The input twin of Output, with the same check on CreateChannels.
        /// </summary>
        private static DITask Input(string channels, LineGroupingType grouping)
        {
            DITask task = new DITask();
            Assert.Equal(0, task.CreateChannels(channels, grouping));
            return task;
        }

        private static uint PortValue(string ports)
        {
            uint value;
            Assert.Equal(0, Input(ports, LineGroupingType.OneChannelForAllLines).Read1Chan1SampU32Port(1, out value));
            return value;
        }

        /// <summary>
        /// A digital waveform table of the samples given: one row a sample, the highest of the
        /// lines in column 0.
        /// </summary>
        private static byte[,] WaveformLines(int width, params int[] samples)
        {
            // Bit n of a sample goes to column width-1-n, so with width 4 the sample 0x3 becomes
            // the row {0, 0, 1, 1} and 0x6 becomes {0, 1, 1, 0}.
            byte[,] lines = new byte[samples.Length, width];
            for (int sample = 0; sample < samples.Length; sample++)
                for (int line = 0; line < width; line++)
                    lines[sample, width - 1 - line] = (byte)(samples[sample] >> line & 1);
            return lines;
        }

        private static void WritePorts(ushort word)
        {
            uint written;
            // The two ports form one 16-line channel, so 0x5AA5 leaves 0xA5 on FirstPortA and 0x5A
            // on FirstPortB.
            Assert.Equal(0, Output("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines)
                .WriteNChanNSamp2DU16Port(1, true, new ushort[,] { { word } }, out written));
        }

        [Fact]
        public void DoWritesLinesAndPortsThatReadBack()
        {
            uint written;
            bool[,] lines = new bool[1, 8];
            for (int line = 0; line < 8; line++)
                lines[0, line] = (0xC6 >> line & 1) != 0;
            Assert.Equal(0, Output("Dev0/FirstPortA/Do0:7", LineGroupingType.OneChannelForAllLines).WriteNChan1SampNLine2DBool(1, true, lines, out written));
            Assert.Equal(1u, written);
            Assert.Equal(0xC6u, PortValue("Dev0/FirstPortA"));

            DOTask ports = Output("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines);
            // One sample across both ports: 0x81 lands on FirstPortA and 0x3C on FirstPortB.
            Assert.Equal(0, ports.WriteNChanNSamp2DU32Port(1, true, new uint[,] { { 0x3C81 } }, out written));
            Assert.Equal(0x3C81u, PortValue("Dev0/FirstPortA,Dev0/FirstPortB"));
            // Bytes carry only 8 lines: a 16-line channel is refused.
            Assert.Equal(10064, ports.WriteNChanNSamp2DU8Port(1, true, new byte[,] { { 1 } }, out written));

            // A waveform sample across both ports (line 15 in column 0) sets each port's own lines.
            DigWfmDataList sample = ports.CreateDigWfwDataList();
            // Written without SetTiming, as one sample: the low byte 0xC3 goes to FirstPortA and
            // 0x5A to FirstPortB.
            sample.AddItem(WaveformLines(16, 0x5AC3));
            Assert.Equal(0, ports.WriteNChanNSamp1DDigWfm(5, true, sample, out written));
            Assert.Equal(0x5AC3u, PortValue("Dev0/FirstPortA,Dev0/FirstPortB"));
        }

        [Fact]
        public void DiReadsWhatDoWroteAsLinesAndPorts()
        {
            // Leaves 0xA5 on FirstPortA and 0x5A on FirstPortB; every read below takes its bits
            // from these.
            WritePorts(0x5AA5);
            bool bit;
            bool[] bits;
            byte port;

            Assert.Equal(0, Input("Dev0/FirstPortA/Di2", LineGroupingType.OneChannelForAllLines).Read1Chan1Samp1BitBool(1, out bit));
            Assert.True(bit);
            Assert.Equal(0, Input("Dev0/FirstPortA/Di0:7", LineGroupingType.OneChannelForAllLines).Read1Chan1SampNBit1DBool(1, out bits));
            Assert.Equal(new[] { true, false, true, false, false, true, false, true }, bits);
            Assert.Equal(0, Input("Dev0/FirstPortB/Di0:3", LineGroupingType.OneChannelForEachLine).ReadNChan1Samp1Bit1DBool(1, out bits));
            Assert.Equal(new[] { false, true, false, true }, bits);
            Assert.Equal(0, Input("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines).Read1Chan1SampU8Port(1, out port));
            Assert.Equal(0x5A, port);
        }

        [Fact]
        public void LineGroupingDecidesTheShapeOfTheData()
        {
            // Three groups: lines 0-3 of A as one channel, lines 5 and 6 of B one channel each,
            // lines 6 and 7 of A as one channel.
            string[] groups = { "FirstPortA/{0}0:3", "FirstPortB/{0}5:6", "FirstPortA/{0}6:7" };
            // Both tasks end up with four channels (A0-3, B5, B6, A6-7), the widest having four
            // lines.
            LineGroupingType[] grouping = { LineGroupingType.OneChannelForAllLines, LineGroupingType.OneChannelForEachLine, LineGroupingType.OneChannelForAllLines };
            DOTask output = new DOTask();
            DITask input = new DITask();
            for (int i = 0; i < groups.Length; i++)
            {
                Assert.Equal(0, output.CreateChannels("Dev0/" + string.Format(groups[i], "Do"), grouping[i]));
                Assert.Equal(0, input.CreateChannels("Dev0/" + string.Format(groups[i], "Di"), grouping[i]));
            }
            // Clears both ports so the lines the rows leave unset read back as 0.
            WritePorts(0);

            // One row per all-lines group and per line of a per-line group, as wide as the widest group.
            uint written;
            // Three rows for four channels is refused with 10054; two columns where the widest
            // channel has four lines is refused with 10034.
            Assert.Equal(10054, output.WriteNChan1SampNLine2DBool(1, true, new bool[3, 4], out written));
            Assert.Equal(10034, output.WriteNChan1SampNLine2DBool(1, true, new bool[4, 2], out written));
            // Each row starts at its channel's lowest line and uses only as many columns as the
            // channel has lines: row 0 sets A0 and A3 (0x09), row 2 sets B6 (0x40), row 3 sets A7
            // (0x80), so A holds 0x89 and both ports read 0x4089.
            bool[,] rows = { { true, false, false, true }, { false, false, false, false }, { true, false, false, false }, { false, true, false, false } };
            Assert.Equal(0, output.WriteNChan1SampNLine2DBool(1, true, rows, out written));
            Assert.Equal(0x4089u, PortValue("Dev0/FirstPortA,Dev0/FirstPortB"));

            bool[,] table;
            Assert.Equal(0, input.ReadNChan1SampNBit2DBool(1, out table));
            // The read returns the same four-by-four table, with the unused columns of the
            // narrower channels false.
            Assert.Equal(rows, table);
            // Port values: each channel's lines at their weight in the port.
            byte[] values;
            int channels, perChannel;
            Assert.Equal(0, input.ReadNChanNSamp1DU8Port(1, 1, out values, out channels, out perChannel));
            // A0 and A3 give 0x09, B5 is clear, B6 reads 0x40 and A7 reads 0x80, not shifted down
            // to the channel's first line.
            Assert.Equal(new byte[] { 0x09, 0x00, 0x40, 0x80 }, values);
            Assert.Equal(4, channels);
            // Per-line grouping needs a line range; a whole port with that grouping is refused at
            // creation with 10033.
            Assert.Equal(10033, new DITask().CreateChannels("Dev0/FirstPortA", LineGroupingType.OneChannelForEachLine));
        }

        [Fact]
        public void MistakesAnswerTheLibrarysOwnErrors()
        {
            byte port;
            DITask input = new DITask();
            // A task with no channels cannot read, and GetErrorMessage gives the text for the code
            // it returns.
            Assert.Equal(10031, input.Read1Chan1SampU8Port(1, out port));
            Assert.Contains("No channel is created", input.GetErrorMessage(10031));

            // The controller refuses a line already in the task (3002); each task names it its own way.
            DOTask output = new DOTask();
            Assert.Equal(10007, output.CreateChannels("Dev0/FirstPortA/Do1,Dev0/FirstPortA/Do1", LineGroupingType.OneChannelForEachLine));
            Assert.Contains("same name is already in the task", output.GetErrorMessage(10007));
            // Overlapping ranges also count as a repeated line: Di2 is already inside Di0:3.
            Assert.Equal(10038, new DITask().CreateChannels("Dev0/FirstPortA/Di0:3,Dev0/FirstPortA/Di2", LineGroupingType.OneChannelForAllLines));

            DITask unclocked = Input("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines);
            // Word transfer on a task without SetTiming fails at Start with 10043; the clocked
            // test below sets timing first, and the same flag then works.
            unclocked.Timing.DI.WordTransfer = true;
            Assert.Equal(10043, unclocked.Start());
        }

        /// <summary>
        /// The values of a clocked read in order, each run of equal samples once.
        /// </summary>
        private static List<byte> Changes(byte[] samples)
        {
            // {0, 0, 3, 3, 6} gives {0, 3, 6}; a value that returns after another, as in {3, 6,
            // 3}, is kept each time it returns.
            List<byte> values = new List<byte>();
            for (int i = 0; i < samples.Length; i++)
                if (i == 0 || samples[i] != samples[i - 1])
                    values.Add(samples[i]);
            return values;
        }

        [Fact]
        public void ClockedReadsFollowTheClockedWaveformAndWordTransferJoinsBothPorts()
        {
            // Puts 0x50 on FirstPortA and 0x7E on FirstPortB for the clocked reads that follow.
            WritePorts(0x7E50);
            uint written;
            byte[] read;
            ushort[] words;

            DITask word = Input("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, word.SetTiming(SampleMode.FiniteSamples, 3, 1000, ClockSource.OnboardClock));
            // With word transfer, the channel on FirstPortA alone reads both ports as one 16-bit
            // word, hence 0x7E50 in each of the three samples.
            word.Timing.DI.WordTransfer = true;
            Assert.Equal(0, word.Read1ChanNSampU16Port(3, 10, out words));
            word.Stop();
            Assert.Equal(new ushort[] { 0x7E50, 0x7E50, 0x7E50 }, words);

            // Lines 4-7 of A, clocked, as their port value.
            DITask high = Input("Dev0/FirstPortA/Di4:7", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, high.SetTiming(SampleMode.FiniteSamples, 2, 500, ClockSource.OnboardClock));
            Assert.Equal(0, high.Read1ChanNSampU8Port(2, 10, out read));
            high.Stop();
            Assert.Equal(new byte[] { 0x50, 0x50 }, read);

            // Four samples at 20 Hz on lines 0-3 of A (line 3 in column 0), read at 250 Hz by an
            // input started first.
            int[] samples = { 0x3, 0x6, 0xC, 0x9 };
            // Each sample sets two adjacent lines; 0x3 becomes the row {0, 0, 1, 1}.
            byte[,] lines = WaveformLines(4, samples);
            DOTask wave = Output("Dev0/FirstPortA/Do0:3", LineGroupingType.OneChannelForAllLines);
            DigWfmDataList waveform = wave.CreateDigWfwDataList();
            waveform.AddItem(lines);
            DITask input = Input("Dev0/FirstPortA/Di0:3", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, wave.SetTiming(SampleMode.FiniteSamples, samples.Length, 20, ClockSource.OnboardClock));
            Assert.Equal(0, input.SetTiming(SampleMode.FiniteSamples, 1000, 250, ClockSource.OnboardClock));
            Assert.Equal(0, input.Start());
            Assert.Equal(0, wave.WriteNChanNSamp1DDigWfm(10, true, waveform, out written));
            Assert.Equal(0, input.Read1ChanNSampU8Port(1000, 20, out read));
            Assert.Equal(0, wave.WaitUntilDone(10));
            wave.Stop();
            input.Stop();
            Assert.Equal(4u, written);
            // Folding repeats makes the check depend only on the order of the values, not on how
            // many samples each one lasted.
            Assert.Equal(new byte[] { 0x0, 0x3, 0x6, 0xC, 0x9 }, Changes(read));

            // A clocked sample of two lines, one channel each.
            DOTask perLine = Output("Dev0/FirstPortA/Do0:1", LineGroupingType.OneChannelForEachLine);
            Assert.Equal(0, perLine.SetTiming(SampleMode.FiniteSamples, 1, 100, ClockSource.OnboardClock));
            Assert.Equal(0, perLine.WriteNChan1SampNLine2DBool(5, true, new bool[,] { { true }, { false } }, out written));
            Assert.Equal(0, perLine.WaitUntilDone(3));
            perLine.Stop();
            Assert.Equal(1u, PortValue("Dev0/FirstPortA") & 3);

            // A continuous read longer than one block of its buffer, ending in part of a block.
            decimal start;
            double interval;
            byte[,] table;
            DITask longRead = Input("Dev0/FirstPortA/Di0:3", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, longRead.SetTiming(SampleMode.ContinuousSamples, 100, 1000, ClockSource.OnboardClock));
            // A continuous read gives one table row per sample, 1100 here.
            Assert.Equal(0, longRead.Read1ChanNSampDigWfm(1100, 5, out start, out interval, out table));
            longRead.Stop();
            Assert.Equal(1100, table.GetLength(0));
        }

        [Fact]
        public void AWaveformOnAPortWithoutTheOnboardClockIsPacedBySoftware()
        {
            // One line at a time with 0x8 last, so the poll below can tell when the waveform has
            // finished.
            int[] samples = { 0x1, 0x2, 0x4, 0x8 };
            byte[,] lines = WaveformLines(4, samples);
            // Clearing the ports keeps a 0x8 left on B from ending the wait early.
            WritePorts(0);
            DOTask wave = Output("Dev0/FirstPortB/Do0:3", LineGroupingType.OneChannelForAllLines);
            DigWfmDataList waveform = wave.CreateDigWfwDataList();
            waveform.AddItem(lines);
            Assert.Equal(0, wave.SetTiming(SampleMode.FiniteSamples, samples.Length, 50, ClockSource.ExternalClock));
            uint written;
            Assert.Equal(0, wave.WriteNChanNSamp1DDigWfm(10, true, waveform, out written));
            // 4 samples at 50 Hz take 80 ms.
            uint last = 0;
            for (int wait = 0; wait < 200 && last != 0x8; wait++)
            {
                System.Threading.Thread.Sleep(10);
                last = PortValue("Dev0/FirstPortB") & 0xF;
            }
            wave.Stop();
            Assert.Equal(0x8u, last);
        }

        [Fact]
        public void AStartThatFailsLeavesItsPortsFree()
        {
            uint written, both;
            byte port;
            // A scan that holds FirstPortB makes tasks that also need it fail (2007).
            DITask scan = Input("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, scan.SetTiming(SampleMode.ContinuousSamples, 100, 10, ClockSource.ExternalClock));
            Assert.Equal(0, scan.Start());
            // FirstPortA is free, but this task also needs FirstPortB, which the running scan
            // holds, so the read fails.
            Assert.NotEqual(0, Input("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines).Read1Chan1SampU32Port(1, out both));
            scan.Stop();
            // FirstPortA reads again after the failure, so the failed task did not keep it.
            Assert.Equal(0, Input("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines).Read1Chan1SampU8Port(1, out port));

            DOTask output = Output("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, output.SetTiming(SampleMode.ContinuousSamples, 100, 10, ClockSource.ExternalClock));
            // new byte[1, 100] is one channel of 100 samples; once they are written, the task
            // holds FirstPortB and the write across both ports below fails.
            Assert.Equal(0, output.WriteNChanNSamp2DU8Port(5, true, new byte[1, 100], out written));
            Assert.NotEqual(0, Output("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines)
                .WriteNChanNSamp2DU16Port(1, true, new ushort[,] { { 0x1234 } }, out written));
            output.Stop();
            // A write to FirstPortA alone succeeds after Stop, so the refused task kept neither
            // port.
            Assert.Equal(0, Output("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines).WriteNChanNSamp2DU8Port(1, true, new byte[,] { { 0x11 } }, out written));

            // A software-paced start with nothing written fails and keeps nothing.
            DOTask empty = Output("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines);
            Assert.Equal(0, empty.SetTiming(SampleMode.ContinuousSamples, 100, 10, ClockSource.ExternalClock));
            Assert.NotEqual(0, empty.Start());
            // This write to FirstPortB succeeds while the failed task still exists, before its
            // Stop.
            Assert.Equal(0, Output("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines).WriteNChanNSamp2DU8Port(1, true, new byte[,] { { 0x3C } }, out written));
            empty.Stop();
        }
    }
}
