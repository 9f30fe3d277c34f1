// The library's start: a short program that does a caller's part of 004_EvbeTix, one command per
// job, over the device stand-in (stubs/ul). Run under Mono: mono example.exe <command>.
using System;
using System.Collections.Generic;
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
                case "co":
                    return Co(args);
                case "ci":
                    return Ci(args);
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

        /// <summary>
        /// co frequency HZ DUTY | co time HIGH LOW (seconds) | co ticks HIGH LOW (ticks of the
        /// output's 10 MHz clock): starts pulses on Dev0/Co0 in that form, counts them for a second
        /// on Dev0/Ci0 (the counter the device wires to that output) and prints the pulse rate the
        /// count gives.
        /// </summary>
        private static int Co(string[] args)
        {
            string form = args.Length > 1 ? args[1] : "frequency";
            double first = args.Length > 2 ? double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture) : 1000;
            double second = args.Length > 3 ? double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture) : 0.25;
            COTask co = new COTask();
            uint written;
            int err;
            if (form == "time")
            {
                err = co.CreateChannels("Dev0/Co0", RateGenerationType.Time);
                if (err == 0)
                    err = co.WriteNChan1SampCtrTime(10, true, new double[,] { { first, second } }, out written);
            }
            else if (form == "ticks")
            {
                err = co.CreateChannels("Dev0/Co0", RateGenerationType.Ticks);
                if (err == 0)
                    err = co.WriteNChan1SampCtrTicks(10, true, new uint[,] { { (uint)first, (uint)second } }, out written);
            }
            else
            {
                err = co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency);
                if (err == 0)
                    err = co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { first, second } }, out written);
            }
            if (err == 0)
                err = co.ErrorCode;
            if (err != 0)
                return Fail(co, err);
            if (form == "time" || form == "ticks")
                Console.WriteLine("Dev0/Co0: pulses {0} {1} high, {2} {1} low", first, form == "time" ? "s" : "ticks", second);
            else
                Console.WriteLine("Dev0/Co0: {0} Hz pulses, duty cycle {1}", first, second);

            CITask ci = new CITask();
            double start = 0, end = 0;
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            err = ci.CreateChannels("Dev0/Ci0", CounterMeasurement.CountEdges);
            if (err == 0)
                err = ci.Start();
            if (err == 0)
                err = ci.Read1Chan1SampF64(1, out start);
            double from = watch.Elapsed.TotalSeconds;
            System.Threading.Thread.Sleep(1000);
            if (err == 0)
                err = ci.Read1Chan1SampF64(1, out end);
            double seconds = watch.Elapsed.TotalSeconds - from;
            co.Stop();
            co.ClearTask();
            if (err != 0)
                return Fail(ci, err);
            Console.WriteLine("Dev0/Ci0: counted {0} pulses in {1:0.000} s, {2:0.0} Hz", end - start, seconds, (end - start) / seconds);
            ci.ClearTask();
            return 0;
        }

        /// <summary>
        /// ci edges N [COUNTER]: writes N pulses on line 0 of Dev0/FirstPortB, and COUNTER (Dev0/Ci1,
        /// wired to that line) counts them. ci encoder STEPS [COUNTER]: turns an encoder on lines 0
        /// (A) and 1 (B) of Dev0/FirstPortB by STEPS quadrature steps (backwards when negative) while
        /// COUNTER scans it as an angular encoder (X4, 100 pulses per revolution); prints the angle.
        /// ci frequency|period HZ [MEASUREMENT_TIME]: starts pulses at HZ on Dev0/Co0, and Dev0/Ci0
        /// measures them five times.
        /// </summary>
        private static int Ci(string[] args)
        {
            string measurement = args.Length > 1 ? args[1] : "edges";
            double value = args.Length > 2 ? double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture) : measurement == "edges" ? 10 : measurement == "encoder" ? 100 : 1000;
            if (measurement == "frequency" || measurement == "period")
                return CiTimed(measurement == "frequency" ? CounterMeasurement.Frequency : CounterMeasurement.Period, value,
                    args.Length > 3 ? double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture) : 0.1);

            DOTask port = new DOTask();
            CITask ci = new CITask();
            int steps = (int)value;
            string counter = args.Length > 3 ? args[3] : "Dev0/Ci1";
            int err = port.CreateChannels("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines);
            if (err != 0)
                return Fail(port, err);
            err = ci.CreateChannels(counter, measurement == "encoder" ? CounterMeasurement.Encoder : CounterMeasurement.CountEdges);
            if (err == 0 && measurement == "encoder")
            {
                ci.Channel.CI.AngularEncoder.DecodingType = QuadratureDecodingType.X4;
                ci.Channel.CI.AngularEncoder.PulsesPerRevolution = 100;
                ci.Channel.CI.AngularEncoder.Units = EncoderUnits.Degrees;
                ci.Channel.CI.AngularEncoder.DataFormat = EncoderDataFormat.Signed;
                err = ci.SetTiming(SampleMode.FiniteSamples, 20, 10, ClockSource.OnboardClock);
            }
            if (err == 0)
                err = ci.Start();
            if (err != 0)
                return Fail(ci, err);

            // Edges: line 0 goes high and low again for each pulse. Encoder: A and B step through
            // the Gray code 00, 01, 11, 10 forwards, or backwards for a negative count.
            byte[] quadrature = { 0, 1, 3, 2 };
            int count = measurement == "encoder" ? Math.Abs(steps) : 2 * steps;
            for (int k = 1; k <= count && err == 0; k++)
            {
                uint written;
                byte level = measurement == "encoder" ? quadrature[(steps < 0 ? 4 - k % 4 : k) % 4] : (byte)(k % 2);
                err = port.WriteNChanNSamp2DU8Port(1, true, new byte[,] { { level } }, out written);
            }
            if (err != 0)
                return Fail(port, err);

            double[] data;
            err = ci.Read1ChanNSamp1DF64(measurement == "encoder" ? 20 : 1, 10, out data);
            if (err != 0)
                return Fail(ci, err);
            if (measurement == "encoder")
                Console.WriteLine("{0}: {1} steps on Dev0/FirstPortB lines 0/1, angle {2} degrees", counter, steps, data[data.Length - 1]);
            else
                Console.WriteLine("{0}: {1} pulses on Dev0/FirstPortB line 0, {2} edges counted", counter, steps, data[0]);
            ci.ClearTask();
            port.ClearTask();
            return 0;
        }

        private static int CiTimed(CounterMeasurement measurement, double frequency, double measurementTime)
        {
            COTask co = new COTask();
            uint written;
            int err = co.CreateChannels("Dev0/Co0", RateGenerationType.Frequency);
            if (err == 0)
                err = co.WriteNChan1SampCtrFrequency(10, true, new double[,] { { frequency, 0.5 } }, out written);
            if (err == 0)
                err = co.ErrorCode;
            if (err != 0)
                return Fail(co, err);

            CITask ci = new CITask();
            double[] data = null;
            err = ci.CreateChannels("Dev0/Ci0", measurement);
            if (err == 0 && measurement == CounterMeasurement.Period)
            {
                ci.Channel.CI.Period.Units = PeriodUnits.Seconds;
                ci.Channel.CI.Period.MeasurementTime = measurementTime;
            }
            else if (err == 0)
                ci.Channel.CI.Frequency.MeasurementTime = measurementTime;
            if (err == 0)
                err = ci.SetTimingImplicit(SampleMode.FiniteSamples, 5);
            if (err == 0)
                err = ci.Start();
            if (err == 0)
                err = ci.Read1ChanNSamp1DF64(5, 10, out data);
            co.Stop();
            co.ClearTask();
            if (err != 0)
                return Fail(ci, err);
            Console.WriteLine("Dev0/Ci0: {0} of {1} Hz pulses: {2} {3}", measurement, frequency,
                string.Join(" ", Array.ConvertAll(data, v => v.ToString("G4", System.Globalization.CultureInfo.InvariantCulture))),
                measurement == CounterMeasurement.Frequency ? "Hz" : "s");
            ci.ClearTask();
            return 0;
        }

        private static int Fail(IOTask task, int err)
        {
            Console.Error.WriteLine("error {0}: {1}", err, task.GetErrorMessage(err));
            return 1;
        }
    }
}
