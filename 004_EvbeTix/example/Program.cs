// The library's start: a short program that does a caller's part of 004_EvbeTix, one command per
// job, over the device stand-in (stubs/ul). Run under Mono: mono example.exe <command>.
using System;
using System.Collections.Generic;
using System.Globalization;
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
                case "compo":
                    return CompositeOut(args);
                case "compi":
                    return CompositeIn(args);
                default:
                    Console.Error.WriteLine("usage: mono example.exe devices | compo [volts] [hexbyte] | compi [volts] [hexbyte] [pulses]");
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

        /// <summary>
        /// Composite output: one task puts out a waveform on Dev1/Ao0 (0 V rising to the given volts),
        /// the negated volts on Dev1/Ao1 and the given byte on Dev1/FirstPortA, 100 samples at
        /// 1 kHz; then a composite input task reads the outputs back through the device's wiring.
        /// </summary>
        private static int CompositeOut(string[] args)
        {
            double volts = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 2.5;
            uint pattern = args.Length > 2 ? Convert.ToUInt32(args[2], 16) : 0x5A;
            const int n = 100;
            Console.WriteLine("composite output device: Dev0 {0}, Dev1 {1}", GalsarenDaq.IsCompositeOutputDevice(0), GalsarenDaq.IsCompositeOutputDevice(1));
            double[,] ao = new double[2, n];
            uint[,] dout = new uint[1, n];
            for (int i = 0; i < n; i++)
            {
                ao[0, i] = volts * i / (n - 1);
                ao[1, i] = -volts;
                dout[0, i] = pattern;
            }
            CompOTask task = new CompOTask();
            uint written;
            if (Failed(task, task.CreateAOChannels("Dev1/Ao0:1", AnalogMeasurementType.Voltage, -10, 10), "CreateAOChannels")
                || Failed(task, task.CreateDOChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), "CreateDOChannels")
                || Failed(task, task.SetTiming(SampleMode.FiniteSamples, n, 1000, ClockSource.OnboardClock), "SetTiming")
                || Failed(task, task.WriteNChanNSamp1DWfm(10, true, ao, dout, new int[] { 8 }, out written), "WriteNChanNSamp1DWfm")
                || Failed(task, task.WaitUntilDone(10), "WaitUntilDone"))
                return 1;
            task.ClearTask();
            Console.WriteLine("wrote {0} samples per channel: Ao0 0 -> {1} V, Ao1 {2} V, FirstPortA 0x{3:X2}", written, Fmt(volts), Fmt(-volts), pattern);

            CompITask back = new CompITask();
            double[] ai, ci;
            uint[] di;
            int aiCount, diCount, ciCount, read;
            if (Failed(back, back.CreateAIChannels("Dev1/Ai0:1", AnalogMeasurementType.Voltage, -10, 10), "CreateAIChannels")
                || Failed(back, back.CreateDIChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), "CreateDIChannels")
                || Failed(back, back.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.OnboardClock), "SetTiming")
                || Failed(back, back.Start(), "Start")
                || Failed(back, back.ReadNChanNSamp1D(10, 10, out ai, out aiCount, out di, out diCount, out ci, out ciCount, out read), "ReadNChanNSamp1D"))
                return 1;
            back.ClearTask();
            Console.WriteLine("read back {0} samples: Ai0 {1} V, Ai1 {2} V, FirstPortA 0x{3:X2}",
                read, Fmt(Mean(ai, 0, read)), Fmt(Mean(ai, 1, read)), di[read - 1]);
            return 0;
        }

        /// <summary>
        /// Composite input: one task scans Dev1/Ai0, FirstPortA, Ci0 and Ti0 at 1 kHz, started when
        /// FirstPortA shows the given byte and stopped when it shows another value. Meanwhile the
        /// program sets Ao0 (which Ai0 and Ti0 measure) to the given volts, puts the byte on
        /// FirstPortA, gives Ci0 the given number of pulses on its input line FirstPortB/Do0 and
        /// clears FirstPortA; then it prints what each channel read.
        /// </summary>
        private static int CompositeIn(string[] args)
        {
            double volts = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 1.5;
            uint pattern = args.Length > 2 ? Convert.ToUInt32(args[2], 16) : 0xA5;
            int pulses = args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : 3;
            Console.WriteLine("composite input device: Dev0 {0}, Dev1 {1}", GalsarenDaq.IsCompositeInputDevice(0), GalsarenDaq.IsCompositeInputDevice(1));
            if (!SetOutputs(volts, pattern == 0 ? 1u : 0u))
                return 1;

            CompITask task = new CompITask();
            if (Failed(task, task.CreateAIChannels("Dev1/Ai0", AnalogMeasurementType.Voltage, -10, 10), "CreateAIChannels")
                || Failed(task, task.CreateDIChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), "CreateDIChannels")
                || Failed(task, task.CreateCIChannels("Dev1/Ci0", CounterMeasurement.CountEdges), "CreateCIChannels")
                || Failed(task, task.CreateTIChannels("Dev1/Ti0"), "CreateTIChannels")
                || Failed(task, task.SetTiming(SampleMode.FiniteSamples, 100000, 1000, ClockSource.OnboardClock), "SetTiming")
                || Failed(task, task.SetCompositeStartTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.EqualPattern, pattern, 0, 0), "SetCompositeStartTriggerDigitalPattern")
                || Failed(task, task.SetCompositeStopTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.NotEqualPattern, pattern, 0), "SetCompositeStopTriggerDigitalPattern")
                || Failed(task, task.Start(), "Start"))
                return 1;
            Thread.Sleep(100);
            Console.WriteLine("scans before FirstPortA shows 0x{0:X2}: {1}", pattern, task.Read.AvailableSamplePerChannel);

            if (!SetOutputs(volts, pattern))
                return 1;
            Thread.Sleep(50);
            DOTask line = new DOTask();
            uint written;
            if (Failed(line, line.CreateChannels("Dev1/FirstPortB/Do0", LineGroupingType.OneChannelForAllLines), "CreateChannels"))
                return 1;
            for (int i = 0; i < 2 * pulses; i++)
                if (Failed(line, line.WriteNChan1SampNLine2DBool(10, true, new bool[,] { { i % 2 == 0 } }, out written), "WriteNChan1SampNLine2DBool"))
                    return 1;
            line.ClearTask();
            Thread.Sleep(50);
            if (!SetOutputs(volts, pattern == 0 ? 1u : 0u) || Failed(task, task.WaitUntilDone(10), "WaitUntilDone"))
                return 1;

            decimal start;
            double interval;
            double[] ai, ci;
            uint[] di;
            string[] aiNames, ciNames;
            int[] widths;
            int aiCount, diCount, ciCount, read;
            task.Read.ReadAllAvailableData = true;
            if (Failed(task, task.ReadNChanNSamp1DWfm(-1, 10, out start, out interval, out ai, out aiCount, out aiNames,
                    out di, out diCount, out widths, out ci, out ciCount, out ciNames, out read), "ReadNChanNSamp1DWfm"))
                return 1;
            task.ClearTask();
            Console.WriteLine("read {0} scans, {1} s apart, until FirstPortA changed", read, Fmt(interval));
            for (int c = 0; c < aiCount; c++)
                Console.WriteLine("{0}: mean {1}", aiNames[c], Fmt(Mean(ai, c, read)));
            for (int c = 0; c < diCount; c++)
                Console.WriteLine("Dev1/FirstPortA ({0} bits): {1}", widths[c],
                    string.Join(", ", Array.ConvertAll(Distinct(di, c, read), v => "0x" + v.ToString("X2"))));
            for (int c = 0; c < ciCount; c++)
                Console.WriteLine("{0}: {1} -> {2}, {3} edges", ciNames[c], ci[c * read], ci[c * read + read - 1], ci[c * read + read - 1] - ci[c * read]);
            return 0;
        }

        /// <summary>Sets Dev1/Ao0 and Dev1/FirstPortA with a short composite output scan.</summary>
        private static bool SetOutputs(double volts, uint pattern)
        {
            CompOTask task = new CompOTask();
            uint written;
            bool ok = !Failed(task, task.CreateAOChannels("Dev1/Ao0", AnalogMeasurementType.Voltage, -10, 10), "CreateAOChannels")
                && !Failed(task, task.CreateDOChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), "CreateDOChannels")
                && !Failed(task, task.SetTiming(SampleMode.FiniteSamples, 2, 1000, ClockSource.OnboardClock), "SetTiming")
                && !Failed(task, task.WriteNChanNSamp2D(10, true, new double[,] { { volts, volts } }, new uint[,] { { pattern, pattern } }, out written), "WriteNChanNSamp2D")
                && !Failed(task, task.WaitUntilDone(10), "WaitUntilDone");
            task.ClearTask();
            return ok;
        }

        /// <summary>The values of channel c's samples in a channel-major array, each once.</summary>
        private static uint[] Distinct(uint[] data, int c, int samples)
        {
            List<uint> values = new List<uint>();
            for (int i = 0; i < samples; i++)
                if (!values.Contains(data[c * samples + i]))
                    values.Add(data[c * samples + i]);
            return values.ToArray();
        }

        /// <summary>Writes the call's error number and message; true when the call failed.</summary>
        private static bool Failed(IOTask task, int code, string call)
        {
            if (code != 0)
                Console.Error.WriteLine("{0}: error {1}: {2}", call, code, task.GetErrorMessage(code));
            return code != 0;
        }

        /// <summary>The mean of channel c's samples in a channel-major array.</summary>
        private static double Mean(double[] data, int c, int samples)
        {
            double sum = 0;
            for (int i = 0; i < samples; i++)
                sum += data[c * samples + i];
            return samples > 0 ? sum / samples : 0;
        }

        private static string Fmt(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
