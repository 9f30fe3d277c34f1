// The library's start: a short program that does a caller's part of 004_EvbeTix, one command per
// job, over the device stand-in (stubs/ul). Run under Mono: mono example.exe <command>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using EvbeTix;

namespace EvbeTixExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "devices":
                    return Devices();
                case "ai":
                    return Ai(args) == 0 ? 0 : 1;
                case "ai-trigger":
                    return AiTrigger(args) == 0 ? 0 : 1;
                case "ao":
                    return Ao(args) == 0 ? 0 : 1;
                case "ti":
                    return Ti(args) == 0 ? 0 : 1;
                default:
                    Console.Error.WriteLine("usage: mono example.exe devices");
                    return 2;
            }
        }

        /// <summary>
        /// Lists each device (number, name and type) with the number of its resources of each type,
        /// in the order the device library lists them.
        /// </summary>
        private static int Devices()
        {
            GalsarenDaq.ResourceInfo[] resources = GalsarenDaq.GetResourceInfos();
            if (resources == null)
            {
                Console.Error.WriteLine("The device library could not be read.");
                return 1;
            }
            foreach (GalsarenDaq.ResourceInfo device in resources)
            {
                if (device.type != GalsarenDaq.ResourceType.Device)
                    continue;
                List<GalsarenDaq.ResourceType> types = new List<GalsarenDaq.ResourceType>();
                Dictionary<GalsarenDaq.ResourceType, int> counts = new Dictionary<GalsarenDaq.ResourceType, int>();
                foreach (GalsarenDaq.ResourceInfo resource in resources)
                {
                    if (resource.deviceID != device.deviceID || resource.type == GalsarenDaq.ResourceType.Device)
                        continue;
                    if (!counts.ContainsKey(resource.type))
                    {
                        types.Add(resource.type);
                        counts[resource.type] = 0;
                    }
                    counts[resource.type]++;
                }
                List<string> parts = types.ConvertAll(type => counts[type] + " " + type);
                Console.WriteLine("{0} (type {1}): {2}", device, device.code, string.Join(", ", parts));
            }
            return 0;
        }

        // ---- analog jobs: AI, AO, TI. Analog input k of the stand-in reads analog output k mod 2,
        // and temperature input k reads that output at 100 degC per volt. ----

        private static double Number(string[] args, int index, double fallback)
        {
            return args.Length > index ? double.Parse(args[index], CultureInfo.InvariantCulture) : fallback;
        }

        /// <summary>Prints the library's error number and message for a failed call; returns err.</summary>
        private static int Failed(IOTask task, int err)
        {
            if (err != 0)
                Console.WriteLine("error {0}: {1}", err, task.GetErrorMessage(err));
            return err;
        }

        private static string Values(IEnumerable<double> values)
        {
            return string.Join(" ", values.Select(v => v.ToString("0.000", CultureInfo.InvariantCulture).PadLeft(7)));
        }

        /// <summary>The mean of each channel's samples in data grouped by channel.</summary>
        private static double[] Means(double[] data, int channels)
        {
            int n = data.Length / channels;
            return Enumerable.Range(0, channels).Select(c => data.Skip(c * n).Take(n).Average()).ToArray();
        }

        /// <summary>Sets Dev0/Ao0:1 to the two values, one point each.</summary>
        private static int SetOutputs(double ao0, double ao1)
        {
            AOTask ao = new AOTask();
            uint written;
            int err = Failed(ao, ao.CreateChannels("Dev0/Ao0:1", AnalogMeasurementType.Voltage, -10, 10));
            if (err == 0)
                err = Failed(ao, ao.WriteNChanNSamp2DF64(1, true, new double[,] { { ao0 }, { ao1 } }, out written));
            ao.ClearTask();
            return err;
        }

        /// <summary>
        /// ai V0 V1 [channels]: puts V0 and V1 on Dev0/Ao0 and Ao1, then reads them back on the
        /// analog inputs (default Dev0/Ai0:3) one sample per channel, as a finite scan, as a
        /// continuous scan (waveform reads), and on the first channel alone.
        /// </summary>
        private static int Ai(string[] args)
        {
            int err = SetOutputs(Number(args, 1, 1.0), Number(args, 2, -2.5));
            if (err != 0)
                return err;
            AITask ai = new AITask();
            double[] data;
            decimal start;
            double interval;
            string[] names;
            int channels, samples;
            if ((err = Failed(ai, ai.CreateChannels(args.Length > 3 ? args[3] : "Dev0/Ai0:3", AnalogMeasurementType.Voltage, -10, 10))) != 0
                || (err = Failed(ai, ai.ReadNChan1Samp1DWfm(1, out start, out interval, out data, out names))) != 0)
                return err;
            Console.WriteLine("{0}", string.Join(" ", names.Select(n => n.PadLeft(7))));
            Console.WriteLine("{0}   one sample each", Values(data));

            if ((err = Failed(ai, ai.SetTiming(SampleMode.FiniteSamples, 100, 1000, ClockSource.OnboardClock))) != 0
                || (err = Failed(ai, ai.Start())) != 0
                || (err = Failed(ai, ai.ReadNChanNSamp1DF64(100, 10, out data, out channels, out samples))) != 0
                || (err = Failed(ai, ai.WaitUntilDone(10))) != 0)
                return err;
            ai.Stop();
            Console.WriteLine("{0}   mean of a finite scan, {1} samples at 1000 Hz", Values(Means(data, channels)), samples);

            if ((err = Failed(ai, ai.SetTiming(SampleMode.ContinuousSamples, 1000, 2000, ClockSource.OnboardClock))) != 0
                || (err = Failed(ai, ai.Start())) != 0)
                return err;
            List<double[]> blocks = new List<double[]>();
            for (int block = 0; block < 4 && err == 0; block++)
            {
                err = Failed(ai, ai.ReadNChanNSamp1DWfm(500, 10, out start, out interval, out data, out channels, out samples, out names));
                blocks.Add(Means(data, channels));
            }
            ai.Stop();
            ai.ClearTask();
            if (err != 0)
                return err;
            Console.WriteLine("{0}   mean of a continuous scan at 2000 Hz, 4 reads of 500 samples, {1} s apart",
                Values(Enumerable.Range(0, channels).Select(c => blocks.Average(b => b[c]))), interval);

            AITask one = new AITask();
            double value;
            if ((err = Failed(one, one.CreateChannels(names[0], AnalogMeasurementType.Voltage, -10, 10))) != 0
                || (err = Failed(one, one.Read1Chan1SampF64(1, out value))) != 0
                || (err = Failed(one, one.SetTiming(SampleMode.FiniteSamples, 50, 500, ClockSource.OnboardClock))) != 0
                || (err = Failed(one, one.Read1ChanNSamp1DF64(-1, 10, out data))) != 0)
                return err;
            one.ClearTask();
            Console.WriteLine("{0} alone: one sample {1}, {2} samples at 500 Hz (started by the read) mean {3}",
                names[0], Values(new[] { value }).Trim(), data.Length, Values(new[] { data.Average() }).Trim());
            return 0;
        }

        /// <summary>
        /// ti VOLTS [DegC|DegF|Kelvins] [channel]: puts VOLTS on Dev0/Ao0 and reads the temperature
        /// input (default Dev0/Ti0) in the units asked for.
        /// </summary>
        private static int Ti(string[] args)
        {
            double volts = Number(args, 1, 0.25);
            TIUnits units = args.Length > 2 ? (TIUnits)Enum.Parse(typeof(TIUnits), args[2], true) : TIUnits.DegC;
            int err = SetOutputs(volts, 0);
            if (err != 0)
                return err;
            TITask ti = new TITask();
            string channel = args.Length > 3 ? args[3] : "Dev0/Ti0";
            double value;
            if ((err = Failed(ti, ti.CreateChannels(channel))) != 0)
                return err;
            ti.Channel.AI.Temp.Units = units;
            if ((err = Failed(ti, ti.GetLastError())) != 0 || (err = Failed(ti, ti.Read1Chan1SampF64(1, out value))) != 0)
                return err;
            Console.WriteLine("{0} V on Dev0/Ao0 -> {1} reads {2} {3}", volts.ToString(CultureInfo.InvariantCulture),
                channel, value.ToString("0.00", CultureInfo.InvariantCulture), ti.Channel.AI.Temp.Units);
            ti.ClearTask();
            return 0;
        }

        /// <summary>Samples per channel of amplitude * sin over the given number of periods.</summary>
        private static double[] Sine(double amplitude, int samples, int periods)
        {
            return Enumerable.Range(0, samples).Select(i => amplitude * Math.Sin(2 * Math.PI * periods * i / samples)).ToArray();
        }

        private static T[,] Rows<T>(params T[][] rows)
        {
            T[,] data = new T[rows.Length, rows[0].Length];
            for (int row = 0; row < rows.Length; row++)
                for (int i = 0; i < rows[row].Length; i++)
                    data[row, i] = rows[row][i];
            return data;
        }

        /// <summary>Reads Dev0/Ai0:1 (which read back Dev0/Ao0:1): samples at rate, or one sample when 0.</summary>
        private static double[] ReadBack(int samples, double rate, out int err)
        {
            AITask ai = new AITask();
            double[] data = null;
            int channels, read;
            if ((err = Failed(ai, ai.CreateChannels("Dev0/Ai0:1", AnalogMeasurementType.Voltage, -10, 10))) == 0)
            {
                if (samples == 0)
                    err = Failed(ai, ai.ReadNChan1Samp1DF64(1, out data));
                else if ((err = Failed(ai, ai.SetTiming(SampleMode.FiniteSamples, samples, rate, ClockSource.OnboardClock))) == 0)
                    err = Failed(ai, ai.ReadNChanNSamp1DF64(-1, 30, out data, out channels, out read));
            }
            ai.ClearTask();
            return data;
        }

        /// <summary>
        /// ao AMPLITUDE: writes to Dev0/Ao0:1 a single point, a finite waveform, a regenerated
        /// waveform and unscaled codes, and reads each back on Dev0/Ai0:1.
        /// </summary>
        private static int Ao(string[] args)
        {
            double a = Number(args, 1, 4.0);
            AOTask ao = new AOTask();
            uint written;
            int err;
            double[] back;
            if ((err = Failed(ao, ao.CreateChannels("Dev0/Ao0:1", AnalogMeasurementType.Voltage, -10, 10))) != 0
                || (err = Failed(ao, ao.WriteNChanNSamp2DF64(1, true, new double[,] { { a }, { -a } }, out written))) != 0
                || (back = ReadBack(0, 0, out err)) == null)
                return err;
            Console.WriteLine("single point {0} {1} -> read back {2}", Values(new[] { a }).Trim(), Values(new[] { -a }).Trim(), Values(back));

            // Finite, on Ao0 alone (its status thread polls with Application.DoEvents): 1000
            // samples at 2000 Hz, 5 sine periods; Ao0 then holds the last sample.
            AOTask finite = new AOTask();
            double[] sine = Sine(a, 1000, 5);
            if ((err = Failed(finite, finite.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10))) != 0
                || (err = Failed(finite, finite.SetTiming(SampleMode.FiniteSamples, 1000, 2000, ClockSource.OnboardClock))) != 0
                || (err = Failed(finite, finite.WriteNChanNSamp2DF64(10, true, Rows(sine), out written))) != 0
                || (back = ReadBack(400, 2000, out err)) == null
                || (err = Failed(finite, finite.WaitUntilDone(10))) != 0)
                return err;
            finite.ClearTask();
            double[] held = ReadBack(0, 0, out err);
            if (held == null)
                return err;
            Console.WriteLine("finite waveform, {0} samples at 2000 Hz on Ao0: Ai0 min {1} max {2}; afterwards Ao0 holds {3}, its last sample {4}",
                written, Values(new[] { back.Take(400).Min() }).Trim(), Values(new[] { back.Take(400).Max() }).Trim(),
                Values(new[] { held[0] }).Trim(), Values(new[] { sine[999] }).Trim());

            // Regenerated: 4096 samples at 4096 Hz, 8 sine periods on Ao0 and 2 on Ao1, read for 2 s.
            ao.Write.Regenerate = true;
            if ((err = Failed(ao, ao.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock))) != 0
                || (err = Failed(ao, ao.WriteNChanNSamp2DF64(10, true, Rows(Sine(a, 4096, 8), Sine(a / 2, 4096, 2)), out written))) != 0
                || (back = ReadBack(2000, 1000, out err)) == null)
                return err;
            Console.WriteLine("regenerated waveform, {0} samples at 4096 Hz, read for 2 s: Ai0 min {1} max {2}, Ai1 min {3} max {4}; {5} samples generated",
                written, Values(new[] { back.Take(2000).Min() }).Trim(), Values(new[] { back.Take(2000).Max() }).Trim(),
                Values(new[] { back.Skip(2000).Min() }).Trim(), Values(new[] { back.Skip(2000).Max() }).Trim(), ao.Write.TotalSamplePerChannelGenerated);
            ao.Stop();

            // Unscaled: 16-bit codes of the +-10 V range (0 = -10 V, 65535 = +10 V).
            ushort code = (ushort)Math.Round((a + 10) * 65535 / 20);
            if ((err = Failed(ao, ao.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.OnboardClock))) != 0
                || (err = Failed(ao, ao.WriteNChanNSamp2DU16Unscaled(10, true, new ushort[,] { { code }, { (ushort)(65535 - code) } }, out written))) != 0
                || (err = Failed(ao, ao.WaitUntilDone(10))) != 0)
                return err;
            ao.Stop();
            double[] u16 = ReadBack(0, 0, out err);
            if (u16 == null
                || (err = Failed(ao, ao.WriteNChanNSamp2DI32Unscaled(10, true, new int[,] { { 65535 - code }, { code } }, out written))) != 0
                || (err = Failed(ao, ao.WaitUntilDone(10))) != 0)
                return err;
            ao.Stop();
            double[] i32 = ReadBack(0, 0, out err);
            if (i32 == null
                || (err = Failed(ao, ao.WriteNChanNSamp2DI16Unscaled(10, true, new short[,] { { 32767 }, { 0 } }, out written))) != 0
                || (err = Failed(ao, ao.WaitUntilDone(10))) != 0)
                return err;
            ao.Stop();
            double[] i16 = ReadBack(0, 0, out err);
            if (i16 == null)
                return err;
            ao.ClearTask();
            Console.WriteLine("unscaled: U16 codes {0} {1} -> {2}; I32 codes {1} {0} -> {3}; I16 codes 32767 0 -> {4}",
                code, 65535 - code, Values(u16).Trim(), Values(i32).Trim(), Values(i16).Trim());
            return 0;
        }

        /// <summary>
        /// ai-trigger LEVEL: Dev0/Ao0 regenerates a ramp from -5 V to 5 V each second; Dev0/Ai0
        /// (reading it) takes 100 samples at 1000 Hz after an analog edge trigger rising through
        /// LEVEL, then 500 while gated above LEVEL, then 500 after a digital rising edge on the external
        /// trigger input (Dev0/FirstPortB line 7, driven by a digital output task).
        /// </summary>
        private static int AiTrigger(string[] args)
        {
            double level = Number(args, 1, 2.0);
            AOTask ramp = new AOTask();
            uint written;
            int err;
            if ((err = Failed(ramp, ramp.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10))) != 0)
                return err;
            ramp.Write.Regenerate = true;
            if ((err = Failed(ramp, ramp.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock))) != 0
                || (err = Failed(ramp, ramp.WriteNChanNSamp2DF64(10, true, Rows(Enumerable.Range(0, 4096).Select(i => -5 + 10.0 * i / 4096).ToArray()), out written))) != 0)
                return err;
            try
            {
                AITask ai = new AITask();
                double[] data;
                if ((err = Failed(ai, ai.CreateChannels("Dev0/Ai0", AnalogMeasurementType.Voltage, -10, 10))) != 0
                    || (err = Failed(ai, ai.SetTiming(SampleMode.FiniteSamples, 100, 1000, ClockSource.OnboardClock))) != 0
                    || (err = Failed(ai, ai.SetBasicTriggerAnalogEdge(TriggerSlope.Rising, level, 0))) != 0
                    || (err = Failed(ai, ai.Read1ChanNSamp1DF64(-1, 10, out data))) != 0)
                    return err;
                ai.Stop();
                Console.WriteLine("analog edge rising through {0}: first samples {1}", Values(new[] { level }).Trim(), Values(data.Take(3)));

                // 500 samples need 0.5 s of open gate: the ramp is above LEVEL only part of each second.
                if ((err = Failed(ai, ai.SetTiming(SampleMode.FiniteSamples, 500, 1000, ClockSource.OnboardClock))) != 0
                    || (err = Failed(ai, ai.SetGatedTriggerAnalogLevel(Position.GateAbove, level))) != 0
                    || (err = Failed(ai, ai.Read1ChanNSamp1DF64(-1, 10, out data))) != 0)
                    return err;
                ai.Stop();
                Console.WriteLine("gated above {0}: {1} samples from {2} to {3}", Values(new[] { level }).Trim(), data.Length,
                    Values(new[] { data.Min() }).Trim(), Values(new[] { data.Max() }).Trim());

                DOTask line = new DOTask();
                if ((err = Failed(line, line.CreateChannels("Dev0/FirstPortB/Do7", LineGroupingType.OneChannelForEachLine))) != 0
                    || (err = Failed(line, line.WriteNChan1SampNLine2DBool(1, true, new bool[,] { { false } }, out written))) != 0
                    || (err = Failed(ai, ai.SetBasicTriggerDigitalEdge(TriggerEdge.Rising, 0))) != 0
                    || (err = Failed(ai, ai.Start())) != 0)
                    return err;
                Thread.Sleep(300);
                uint before = ai.Read.AvailableSamplePerChannel;
                if ((err = Failed(line, line.WriteNChan1SampNLine2DBool(1, true, new bool[,] { { true } }, out written))) != 0
                    || (err = Failed(ai, ai.Read1ChanNSamp1DF64(-1, 10, out data))) != 0)
                    return err;
                line.ClearTask();
                ai.ClearTask();
                Console.WriteLine("digital edge rising on FirstPortB line 7: {0} samples in the 300 ms before it, {1} after it", before, data.Length);
                return 0;
            }
            finally
            {
                ramp.ClearTask();
            }
        }
    }
}
