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
    /// <summary>
    /// Each command builds its own tasks, reports failures through the library's error messages and
    /// returns the process exit code: 0 on success, 1 when a library call fails and 2 for a usage
    /// mistake.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The first argument picks the command; the rest are read by the command itself. The
        /// analog commands return the library's own error number, so Main folds any nonzero result
        /// to 1. This keeps the exit code to 0, 1 or 2.
        /// </summary>
        private static int Main(string[] args)
        {
            // With no arguments the switch sees an empty string and falls through to the usage
            // text without indexing into an empty array.
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "devices":
                    return Devices();
                case "do":
                    return DigitalOut(args);
                case "di":
                    return DigitalIn(args);
                case "compo":
                    return CompositeOut(args);
                case "compi":
                    return CompositeIn(args);
                case "co":
                    return Co(args);
                case "ci":
                    return Ci(args);
                case "ai":
                    return Ai(args) == 0 ? 0 : 1;
                case "ai-trigger":
                    return AiTrigger(args) == 0 ? 0 : 1;
                case "ao":
                    return Ao(args) == 0 ? 0 : 1;
                case "ti":
                    return Ti(args) == 0 ? 0 : 1;
                default:
                    // Unknown or missing commands end here with exit code 2, the same code the
                    // digital commands use for a bad pattern.
                    Console.Error.WriteLine("usage: mono example.exe devices | do <pattern> | di <pattern> | compo [volts] [hexbyte] | compi [volts] [hexbyte] [pulses] | co <form> .. | ci <measurement> .. | ai .. | ai-trigger .. | ao .. | ti ..");
                    return 2;
            }
        }

        /// <summary>
        /// Lists each device (number, name and type) with the number of its resources of each type,
        /// in the order the device library lists them.
        /// </summary>
        private static int Devices()
        {
            // The library returns one flat array in which device entries and their resources are
            // mixed, so grouping is done here; null means the library could not be read at all.
            GalsarenDaq.ResourceInfo[] resources = GalsarenDaq.GetResourceInfos();
            if (resources == null)
            {
                Console.Error.WriteLine("The device library could not be read.");
                return 1;
            }
            // The outer pass keeps only Device entries. For each one the inner pass scans the
            // whole array again and picks that device's resources by deviceID, so the work grows
            // with the square of the entry count.
            foreach (GalsarenDaq.ResourceInfo device in resources)
            {
                if (device.type != GalsarenDaq.ResourceType.Device)
                    continue;
                // The list keeps resource types in first-seen order, because enumerating a
                // Dictionary promises no order; the dictionary only holds the tallies.
                List<GalsarenDaq.ResourceType> types = new List<GalsarenDaq.ResourceType>();
                Dictionary<GalsarenDaq.ResourceType, int> counts = new Dictionary<GalsarenDaq.ResourceType, int>();
                foreach (GalsarenDaq.ResourceInfo resource in resources)
                {
                    // Entries of other devices are skipped, and so are Device entries, including
                    // the device itself.
                    if (resource.deviceID != device.deviceID || resource.type == GalsarenDaq.ResourceType.Device)
                        continue;
                    if (!counts.ContainsKey(resource.type))
                    {
                        types.Add(resource.type);
                        counts[resource.type] = 0;
                    }
                    counts[resource.type]++;
                }
                // Each type prints as "count type". For example, resources Ai, Ai, Do on one
                // device give "2 Ai, 1 Do". A device with no resources prints an empty list after
                // the colon.
                List<string> parts = types.ConvertAll(type => counts[type] + " " + type);
                Console.WriteLine("{0} (type {1}): {2}", device, device.code, string.Join(", ", parts));
            }
            return 0;
        }

        /// <summary>
        /// The pattern argument of the digital commands: a byte, decimal or 0x-hexadecimal.
        /// </summary>
        private static bool Pattern(string[] args, out byte pattern)
        {
            // The out parameter must be assigned on every path; TryParse also resets it to 0 when
            // parsing fails.
            pattern = 0;
            // A missing argument becomes an empty string, which fails to parse and leads to the
            // usage line.
            string text = args.Length > 1 ? args[1].Trim() : string.Empty;
            // A 0x or 0X prefix switches to hexadecimal and is cut off before parsing.
            // NumberStyles.None accepts plain digits only, so signs and separators are rejected.
            // "0xA5" gives 165, "165" gives 165, and "256", "-1" or a bare "0x" fail.
            bool hex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            if (byte.TryParse(hex ? text.Substring(2) : text, hex ? System.Globalization.NumberStyles.HexNumber : System.Globalization.NumberStyles.None, null, out pattern))
                return true;
            // args[0] is the command name, "do" or "di", so the usage line names the command that
            // was typed.
            Console.Error.WriteLine("usage: mono example.exe {0} <pattern 0-255, e.g. 0xA5>", args[0]);
            return false;
        }

        /// <summary>
        /// Prints a failed call's error number and the library's message for it; true when it failed.
        /// </summary>
        private static bool Failed(string call, int code, IOTask task)
        {
            // Zero means success. Any other code is printed with the call's name and the task's
            // message for that code, on standard output.
            if (code != 0)
                Console.WriteLine("{0}: error {1}: {2}", call, code, task.GetErrorMessage(code));
            // Returning true on failure lets callers chain calls with ||, so the chain stops at
            // the first failing call and its caller returns.
            return code != 0;
        }

        private static string Lines(bool[] bits)
        {
            return string.Concat(Array.ConvertAll(bits, bit => bit ? "1" : "0"));
        }

        /// <summary>
        /// A port's value, read back unclocked through a digital input task.
        /// </summary>
        private static string PortValue(string ports)
        {
            // A fresh DI task is made for each read-back, so it sees the port as the preceding
            // write left it.
            DITask task = new DITask();
            uint value;
            // Either failure has already been printed by Failed, so "?" only marks the value as
            // unknown in the output line.
            if (Failed("CreateChannels", task.CreateChannels(ports, LineGroupingType.OneChannelForAllLines), task)
                || Failed("Read1Chan1SampU32Port", task.Read1Chan1SampU32Port(1, out value), task))
                return "?";
            // A comma means two ports were read as one channel, so four hex digits are shown; a
            // single port shows two.
            return "0x" + value.ToString(ports.Contains(",") ? "X4" : "X2");
        }

        /// <summary>
        /// Writes values computed from the pattern through each write form of a DO task, each read
        /// back through a DI task: lines as booleans (one channel for all lines, one channel per
        /// line), ports as U8, U16 and U32 words, a clocked digital waveform; then the mistake of
        /// adding one line twice.
        /// </summary>
        private static int DigitalOut(string[] args)
        {
            // Every value written below is derived from this one byte, so a run can be repeated
            // with any pattern.
            byte p;
            if (!Pattern(args, out p))
                return 2;
            // The inverse flips all eight bits. For example, 0xA5 gives 0x5A.
            byte inverse = (byte)~p;
            uint written;

            DOTask lines = new DOTask();
            bool[,] all = new bool[1, 8];
            for (int line = 0; line < 8; line++)
                all[0, line] = (p >> line & 1) != 0;
            // One channel holding eight lines takes data shaped [1 channel, 8 lines]. The write is
            // one sample with autostart true.
            if (Failed("CreateChannels", lines.CreateChannels("Dev0/FirstPortA/Do0:7", LineGroupingType.OneChannelForAllLines), lines)
                || Failed("WriteNChan1SampNLine2DBool", lines.WriteNChan1SampNLine2DBool(1, true, all, out written), lines))
                return 1;
            Console.WriteLine("WriteNChan1SampNLine2DBool  Dev0/FirstPortA/Do0:7, one channel   [1,8] line 0 first {0} -> FirstPortA reads {1}",
                Lines(Row(all, 0, 8)), PortValue("Dev0/FirstPortA"));

            DOTask each = new DOTask();
            // With one channel for each line the same eight lines become eight channels of one
            // line each, so the data is shaped [8, 1], the transpose of the array above.
            bool[,] perLine = new bool[8, 1];
            for (int line = 0; line < 8; line++)
                perLine[line, 0] = (inverse >> line & 1) != 0;
            if (Failed("CreateChannels", each.CreateChannels("Dev0/FirstPortB/Do0:7", LineGroupingType.OneChannelForEachLine), each)
                || Failed("WriteNChan1SampNLine2DBool", each.WriteNChan1SampNLine2DBool(1, true, perLine, out written), each))
                return 1;
            Console.WriteLine("WriteNChan1SampNLine2DBool  Dev0/FirstPortB/Do0:7, one per line  [8,1] line 0 first {0} -> FirstPortB reads {1}",
                Lines(Column(perLine)), PortValue("Dev0/FirstPortB"));

            DOTask port = new DOTask();
            // This is an eight-bit rotate left: the top bit comes round to bit 0. For example,
            // 0xA5 is 1010 0101; shifted left it is 0x14A, OR 1 gives 0x14B, and the byte cast
            // keeps 0x4B.
            byte rotated = (byte)(p << 1 | p >> 7);
            // A whole-port channel takes one U8 per sample, shaped [1 channel, 1 sample].
            if (Failed("CreateChannels", port.CreateChannels("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines), port)
                || Failed("WriteNChanNSamp2DU8Port", port.WriteNChanNSamp2DU8Port(1, true, new byte[,] { { rotated } }, out written), port))
                return 1;
            Console.WriteLine("WriteNChanNSamp2DU8Port     Dev0/FirstPortA                    0x{0:X2} (pattern rotated left) -> FirstPortA reads {1}",
                rotated, PortValue("Dev0/FirstPortA"));

            DOTask ports = new DOTask();
            // The two ports form one channel written as a 16-bit word. For pattern 0xA5 the word
            // is 0x5AA5, with the inverse in the high byte.
            ushort word = (ushort)(inverse << 8 | p);
            // The bytes are swapped for the U32 write so its read-back differs from the U16 one.
            // For 0xA5 this gives 0xA55A.
            uint swapped = (uint)(p << 8 | inverse);
            if (Failed("CreateChannels", ports.CreateChannels("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines), ports)
                || Failed("WriteNChanNSamp2DU16Port", ports.WriteNChanNSamp2DU16Port(1, true, new ushort[,] { { word } }, out written), ports))
                return 1;
            Console.WriteLine("WriteNChanNSamp2DU16Port    Dev0/FirstPortA,Dev0/FirstPortB    0x{0:X4} -> FirstPortA,FirstPortB read {1}",
                word, PortValue("Dev0/FirstPortA,Dev0/FirstPortB"));
            // The same two-port task is written again, now in the 32-bit form, without creating
            // new channels.
            if (Failed("WriteNChanNSamp2DU32Port", ports.WriteNChanNSamp2DU32Port(1, true, new uint[,] { { swapped } }, out written), ports))
                return 1;
            Console.WriteLine("WriteNChanNSamp2DU32Port    Dev0/FirstPortA,Dev0/FirstPortB    0x{0:X4} -> FirstPortA,FirstPortB read {1}",
                swapped, PortValue("Dev0/FirstPortA,Dev0/FirstPortB"));

            // A clocked waveform on FirstPortA lines 0-3: the pattern's low nibble shifted one line
            // further each sample, read by a faster clocked input started first.
            byte[] samples = { (byte)(p & 0xF), (byte)(p >> 1 & 0xF), (byte)(p >> 2 & 0xF), (byte)(p >> 3 & 0xF) };
            // For pattern 0xA5 the four samples are 0x5, 0x2, 0x9 and 0x4.
            DOTask wave = new DOTask();
            DITask input = new DITask();
            DigWfmDataList waveform = wave.CreateDigWfwDataList();
            // Rows are samples and columns are lines, one byte (0 or 1) per line.
            byte[,] lineValues = new byte[samples.Length, 4];
            for (int sample = 0; sample < samples.Length; sample++)
                for (int line = 0; line < 4; line++)
                    lineValues[sample, 3 - line] = (byte)(samples[sample] >> line & 1);   // line 3 in column 0
            waveform.AddItem(lineValues);
            byte[] read;
            // The order matters. The input task is set up and started before the write, so it is
            // already sampling when the output begins. Four output samples at 20 Hz last 0.2 s,
            // while 500 input samples at 250 Hz last 2 s, so the whole waveform falls inside the
            // capture.
            if (Failed("CreateChannels", wave.CreateChannels("Dev0/FirstPortA/Do0:3", LineGroupingType.OneChannelForAllLines), wave)
                || Failed("SetTiming", wave.SetTiming(SampleMode.FiniteSamples, samples.Length, 20, ClockSource.OnboardClock), wave)
                || Failed("CreateChannels", input.CreateChannels("Dev0/FirstPortA/Di0:3", LineGroupingType.OneChannelForAllLines), input)
                || Failed("SetTiming", input.SetTiming(SampleMode.FiniteSamples, 500, 250, ClockSource.OnboardClock), input)
                || Failed("Start", input.Start(), input)
                || Failed("WriteNChanNSamp1DDigWfm", wave.WriteNChanNSamp1DDigWfm(10, true, waveform, out written), wave)
                || Failed("Read1ChanNSampU8Port", input.Read1ChanNSampU8Port(500, 10, out read), input))
                return 1;
            // Both clocked tasks are stopped once the read has returned.
            wave.Stop();
            input.Stop();
            // Each output sample lasts 250 / 20 = 12.5 input samples. Changes collapses each run
            // of equal reads to one value, so the printed list shows the sequence of port states
            // rather than 500 numbers.
            Console.WriteLine("WriteNChanNSamp1DDigWfm     Dev0/FirstPortA/Do0:3 at 20 Hz     {0} samples 0x{1} -> FirstPortA/Di0:3 at 250 Hz reads 0x{2}",
                written, string.Join(" 0x", Array.ConvertAll(samples, v => v.ToString("X"))), string.Join(" 0x", Changes(read)));

            DOTask twice = new DOTask();
            // Naming the same line twice is done on purpose. The returned code is printed and not
            // passed to Failed, so the command still exits with 0.
            int code = twice.CreateChannels("Dev0/FirstPortA/Do1,Dev0/FirstPortA/Do1", LineGroupingType.OneChannelForEachLine);
            // GetErrorMessage is given the code as returned, whatever it is.
            Console.WriteLine("CreateChannels              Dev0/FirstPortA/Do1,Dev0/FirstPortA/Do1 -> error {0}: {1}", code, twice.GetErrorMessage(code));
            return 0;
        }

        /// <summary>
        /// This copies the first `count` elements of one row into a flat array; `count` must not
        /// exceed the array's second dimension.
        /// </summary>
        private static bool[] Row(bool[,] data, int row, int count)
        {
            bool[] values = new bool[count];
            for (int i = 0; i < count; i++)
                values[i] = data[row, i];
            return values;
        }

        /// <summary>
        /// This takes column 0 of every row, so its length is the first dimension. It is used for
        /// [channels, 1] data.
        /// </summary>
        private static bool[] Column(bool[,] data)
        {
            bool[] values = new bool[data.GetLength(0)];
            for (int i = 0; i < values.Length; i++)
                values[i] = data[i, 0];
            return values;
        }

        /// <summary>
        /// The values of a clocked read in order, each run of equal samples once.
        /// </summary>
        private static List<string> Changes(byte[] samples)
        {
            // Only changes of value are kept, in order. For example, {5, 5, 2, 2, 2, 9, 5} gives
            // "5", "2", "9", "5", because a value that comes back later is listed again. Values
            // print in hexadecimal without padding, and an empty array gives an empty list.
            List<string> values = new List<string>();
            for (int i = 0; i < samples.Length; i++)
                if (i == 0 || samples[i] != samples[i - 1])
                    values.Add(samples[i].ToString("X"));
            return values;
        }

        /// <summary>
        /// A DO task puts the pattern on FirstPortA and its inverse on FirstPortB; DI tasks read
        /// them back through each read form: lines as booleans, ports as U8, U16 and U32 values,
        /// clocked reads with word transfer and a digital waveform; then the mistake of reading
        /// before creating channels.
        /// </summary>
        private static int DigitalIn(string[] args)
        {
            byte p;
            if (!Pattern(args, out p))
                return 2;
            uint written;
            DOTask output = new DOTask();
            // Both ports get their values from one write. For pattern 0xA5 the word is 0x5AA5,
            // with the pattern in the low byte and its inverse in the high byte.
            ushort word = (ushort)((byte)~p << 8 | p);
            if (Failed("CreateChannels", output.CreateChannels("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines), output)
                || Failed("WriteNChanNSamp2DU16Port", output.WriteNChanNSamp2DU16Port(1, true, new ushort[,] { { word } }, out written), output))
                return 1;
            // This line prints the intended split between the ports; it is computed here, not read
            // back.
            Console.WriteLine("DO wrote 0x{0:X4}: FirstPortA 0x{1:X2}, FirstPortB 0x{2:X2}", word, p, (byte)~p);

            DITask line = new DITask();
            bool bit;
            // A channel of one line is read as a single bool.
            if (Failed("CreateChannels", line.CreateChannels("Dev0/FirstPortA/Di7", LineGroupingType.OneChannelForAllLines), line)
                || Failed("Read1Chan1Samp1BitBool", line.Read1Chan1Samp1BitBool(1, out bit), line))
                return 1;
            Console.WriteLine("Read1Chan1Samp1BitBool    Dev0/FirstPortA/Di7                     {0}", bit);

            DITask lines = new DITask();
            bool[] bits;
            if (Failed("CreateChannels", lines.CreateChannels("Dev0/FirstPortA/Di0:7", LineGroupingType.OneChannelForAllLines), lines)
                || Failed("Read1Chan1SampNBit1DBool", lines.Read1Chan1SampNBit1DBool(1, out bits), lines))
                return 1;
            Console.WriteLine("Read1Chan1SampNBit1DBool  Dev0/FirstPortA/Di0:7, one channel      line 0 first {0}", Lines(bits));

            DITask each = new DITask();
            if (Failed("CreateChannels", each.CreateChannels("Dev0/FirstPortB/Di0:7", LineGroupingType.OneChannelForEachLine), each)
                || Failed("ReadNChan1Samp1Bit1DBool", each.ReadNChan1Samp1Bit1DBool(1, out bits), each))
                return 1;
            Console.WriteLine("ReadNChan1Samp1Bit1DBool  Dev0/FirstPortB/Di0:7, one per line     line 0 first {0}", Lines(bits));

            DITask mixed = new DITask();
            bool[,] table;
            // Two CreateChannels calls on one task add to its channels. This gives one four-line
            // channel and two one-line channels: three channels of different widths.
            if (Failed("CreateChannels", mixed.CreateChannels("Dev0/FirstPortA/Di0:3", LineGroupingType.OneChannelForAllLines), mixed)
                || Failed("CreateChannels", mixed.CreateChannels("Dev0/FirstPortB/Di0:1", LineGroupingType.OneChannelForEachLine), mixed)
                || Failed("ReadNChan1SampNBit2DBool", mixed.ReadNChan1SampNBit2DBool(1, out table), mixed))
                return 1;
            List<string> rows = new List<string>();
            // The table has one row per channel. Each row is printed across the table's full
            // width, so the narrower channels print as many columns as the widest.
            for (int row = 0; row < table.GetLength(0); row++)
                rows.Add(Lines(Row(table, row, table.GetLength(1))));
            Console.WriteLine("ReadNChan1SampNBit2DBool  Dev0/FirstPortA/Di0:3 + FirstPortB/Di0:1 each  rows {0}", string.Join(" ", rows));

            DITask port = new DITask();
            byte u8;
            if (Failed("CreateChannels", port.CreateChannels("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines), port)
                || Failed("Read1Chan1SampU8Port", port.Read1Chan1SampU8Port(1, out u8), port))
                return 1;
            Console.WriteLine("Read1Chan1SampU8Port      Dev0/FirstPortB                         0x{0:X2}", u8);

            DITask two = new DITask();
            byte[] perPort;
            // Here the two ports are added with separate calls, so they are two channels and the
            // read returns one byte per channel. Compare the comma-joined single channel used in
            // the clocked read further down.
            if (Failed("CreateChannels", two.CreateChannels("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines), two)
                || Failed("CreateChannels", two.CreateChannels("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines), two)
                || Failed("ReadNChan1Samp1DU8Port", two.ReadNChan1Samp1DU8Port(1, out perPort), two))
                return 1;
            Console.WriteLine("ReadNChan1Samp1DU8Port    Dev0/FirstPortA; Dev0/FirstPortB        0x{0}", string.Join(", 0x", Array.ConvertAll(perPort, v => v.ToString("X2"))));

            DITask wordTask = new DITask();
            ushort[] words;
            // The task is clocked for 4 samples at 1 kHz but not started explicitly; the
            // word-transfer flag is set between SetTiming and the read.
            if (Failed("CreateChannels", wordTask.CreateChannels("Dev0/FirstPortA", LineGroupingType.OneChannelForAllLines), wordTask)
                || Failed("SetTiming", wordTask.SetTiming(SampleMode.FiniteSamples, 4, 1000, ClockSource.OnboardClock), wordTask))
                return 1;
            wordTask.Timing.DI.WordTransfer = true;
            if (Failed("Read1ChanNSampU16Port", wordTask.Read1ChanNSampU16Port(4, 10, out words), wordTask))
                return 1;
            // The clocked task is stopped after its finite read.
            wordTask.Stop();
            Console.WriteLine("Read1ChanNSampU16Port     Dev0/FirstPortA, word transfer, 1 kHz   0x{0}", string.Join(" 0x", Array.ConvertAll(words, v => v.ToString("X4"))));

            DITask clocked = new DITask();
            uint[] values;
            int channels, perChannel;
            // Here both ports are one channel, named with a comma. The read reports how many
            // channels and samples per channel it returned, and those counts are printed.
            if (Failed("CreateChannels", clocked.CreateChannels("Dev0/FirstPortA,Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines), clocked)
                || Failed("SetTiming", clocked.SetTiming(SampleMode.FiniteSamples, 3, 500, ClockSource.OnboardClock), clocked)
                || Failed("ReadNChanNSamp1DU32Port", clocked.ReadNChanNSamp1DU32Port(3, 10, out values, out channels, out perChannel), clocked))
                return 1;
            clocked.Stop();
            Console.WriteLine("ReadNChanNSamp1DU32Port   Dev0/FirstPortA,Dev0/FirstPortB, 500 Hz {0} channel x {1} samples 0x{2}", channels, perChannel,
                string.Join(" 0x", Array.ConvertAll(values, v => v.ToString("X4"))));

            DITask wave = new DITask();
            decimal start;
            double interval;
            byte[,] waveform;
            // This reads a four-line channel as a waveform of 2 samples at 100 Hz. The waveform
            // array is [sample, line], and the printed interval is the time between samples.
            if (Failed("CreateChannels", wave.CreateChannels("Dev0/FirstPortA/Di4:7", LineGroupingType.OneChannelForAllLines), wave)
                || Failed("SetTiming", wave.SetTiming(SampleMode.FiniteSamples, 2, 100, ClockSource.OnboardClock), wave)
                || Failed("Read1ChanNSampDigWfm", wave.Read1ChanNSampDigWfm(2, 10, out start, out interval, out waveform), wave))
                return 1;
            wave.Stop();
            rows.Clear();
            // The row list is reused. Each sample becomes one string of its line bytes in column
            // order, which the label gives as Di7 first.
            for (int sample = 0; sample < waveform.GetLength(0); sample++)
            {
                string text = string.Empty;
                for (int column = 0; column < waveform.GetLength(1); column++)
                    text += waveform[sample, column];
                rows.Add(text);
            }
            Console.WriteLine("Read1ChanNSampDigWfm      Dev0/FirstPortA/Di4:7, 100 Hz           interval {0} s, samples Di7 first {1}", interval, string.Join(" ", rows));

            // Reading a task with no channels is done on purpose. The code is printed rather than
            // passed to Failed, so the command still returns 0.
            DITask empty = new DITask();
            int code = empty.Read1Chan1SampU8Port(1, out u8);
            Console.WriteLine("Read1Chan1SampU8Port      before CreateChannels -> error {0}: {1}", code, empty.GetErrorMessage(code));
            return 0;
        }

        /// <summary>
        /// Composite output: one task puts out a waveform on Dev1/Ao0 (0 V rising to the given volts),
        /// the negated volts on Dev1/Ao1 and the given byte on Dev1/FirstPortA, 100 samples at
        /// 1 kHz; then a composite input task reads the outputs back through the device's wiring.
        /// </summary>
        private static int CompositeOut(string[] args)
        {
            // A bad or localized number such as "2,5" throws here, because parsing is fixed to the
            // invariant culture.
            double volts = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 2.5;
            // The optional byte is parsed as base 16; the default is 0x5A.
            uint pattern = args.Length > 2 ? Convert.ToUInt32(args[2], 16) : 0x5A;
            const int n = 100;
            // The device library is asked whether device 0 and device 1 support composite output.
            Console.WriteLine("composite output device: Dev0 {0}, Dev1 {1}", GalsarenDaq.IsCompositeOutputDevice(0), GalsarenDaq.IsCompositeOutputDevice(1));
            // The analog data is shaped [2 channels, n samples] for Ao0 and Ao1, and the digital
            // data [1 port, n samples].
            double[,] ao = new double[2, n];
            uint[,] dout = new uint[1, n];
            for (int i = 0; i < n; i++)
            {
                // The ramp runs from 0 at i = 0 to exactly `volts` at i = n - 1. With 2.5 V each
                // step is 2.5 / 99, about 0.0253 V. The product is taken in double before
                // dividing, so no integer division occurs.
                ao[0, i] = volts * i / (n - 1);
                ao[1, i] = -volts;
                dout[0, i] = pattern;
            }
            CompOTask task = new CompOTask();
            uint written;
            // A hundred samples at 1 kHz take 0.1 s. The int array gives one entry per digital
            // channel, and there is one here. WaitUntilDone makes sure the whole ramp has gone out
            // before the task is cleared and the read-back starts.
            if (Failed("CreateAOChannels", task.CreateAOChannels("Dev1/Ao0:1", AnalogMeasurementType.Voltage, -10, 10), task)
                || Failed("CreateDOChannels", task.CreateDOChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), task)
                || Failed("SetTiming", task.SetTiming(SampleMode.FiniteSamples, n, 1000, ClockSource.OnboardClock), task)
                || Failed("WriteNChanNSamp1DWfm", task.WriteNChanNSamp1DWfm(10, true, ao, dout, new int[] { 8 }, out written), task)
                || Failed("WaitUntilDone", task.WaitUntilDone(10), task))
                return 1;
            task.ClearTask();
            Console.WriteLine("wrote {0} samples per channel: Ao0 0 -> {1} V, Ao1 {2} V, FirstPortA 0x{3:X2}", written, Fmt(volts), Fmt(-volts), pattern);

            CompITask back = new CompITask();
            double[] ai, ci;
            uint[] di;
            int aiCount, diCount, ciCount, read;
            // The read-back is 10 samples at 1 kHz, started explicitly before the read. The counts
            // of analog, digital and counter channels come back separately, with the number of
            // samples read.
            if (Failed("CreateAIChannels", back.CreateAIChannels("Dev1/Ai0:1", AnalogMeasurementType.Voltage, -10, 10), back)
                || Failed("CreateDIChannels", back.CreateDIChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), back)
                || Failed("SetTiming", back.SetTiming(SampleMode.FiniteSamples, 10, 1000, ClockSource.OnboardClock), back)
                || Failed("Start", back.Start(), back)
                || Failed("ReadNChanNSamp1D", back.ReadNChanNSamp1D(10, 10, out ai, out aiCount, out di, out diCount, out ci, out ciCount, out read), back))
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
            // The device library is asked whether device 0 and device 1 support composite input.
            Console.WriteLine("composite input device: Dev0 {0}, Dev1 {1}", GalsarenDaq.IsCompositeInputDevice(0), GalsarenDaq.IsCompositeInputDevice(1));
            // The port is first set to a value other than the pattern, 0 or 1 when the pattern is
            // 0, so the start trigger cannot fire until the program chooses.
            if (!SetOutputs(volts, pattern == 0 ? 1u : 0u))
                return 1;

            CompITask task = new CompITask();
            // 100000 samples at 1 kHz would take 100 s, so in practice the NotEqual stop trigger
            // ends the scan rather than the sample count. The start trigger waits for the port to
            // equal the pattern.
            if (Failed("CreateAIChannels", task.CreateAIChannels("Dev1/Ai0", AnalogMeasurementType.Voltage, -10, 10), task)
                || Failed("CreateDIChannels", task.CreateDIChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), task)
                || Failed("CreateCIChannels", task.CreateCIChannels("Dev1/Ci0", CounterMeasurement.CountEdges), task)
                || Failed("CreateTIChannels", task.CreateTIChannels("Dev1/Ti0"), task)
                || Failed("SetTiming", task.SetTiming(SampleMode.FiniteSamples, 100000, 1000, ClockSource.OnboardClock), task)
                || Failed("SetCompositeStartTriggerDigitalPattern", task.SetCompositeStartTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.EqualPattern, pattern, 0, 0), task)
                || Failed("SetCompositeStopTriggerDigitalPattern", task.SetCompositeStopTriggerDigitalPattern("Dev1/FirstPortA", DigitalPatternTriggerSense.NotEqualPattern, pattern, 0), task)
                || Failed("Start", task.Start(), task))
                return 1;
            // Before the pattern appears the start trigger has not fired, so this count shows
            // whether any scans were taken too early.
            Thread.Sleep(100);
            Console.WriteLine("scans before FirstPortA shows 0x{0:X2}: {1}", pattern, task.Read.AvailableSamplePerChannel);

            // Putting the pattern on the port fires the start trigger; the short sleep gives scans
            // time to begin before the pulses.
            if (!SetOutputs(volts, pattern))
                return 1;
            Thread.Sleep(50);
            DOTask line = new DOTask();
            uint written;
            if (Failed("CreateChannels", line.CreateChannels("Dev1/FirstPortB/Do0", LineGroupingType.OneChannelForAllLines), line))
                return 1;
            // There are twice as many writes as pulses, alternating high and low. Three pulses
            // give T, F, T, F, T, F: three rising edges, ending low.
            for (int i = 0; i < 2 * pulses; i++)
                if (Failed("WriteNChan1SampNLine2DBool", line.WriteNChan1SampNLine2DBool(10, true, new bool[,] { { i % 2 == 0 } }, out written), line))
                    return 1;
            // The pulse line's task is cleared before the stop trigger, and the sleep lets scans
            // record the final count.
            line.ClearTask();
            Thread.Sleep(50);
            // Changing the port away from the pattern fires the stop trigger; WaitUntilDone then
            // waits for the acquisition to end.
            if (!SetOutputs(volts, pattern == 0 ? 1u : 0u) || Failed("WaitUntilDone", task.WaitUntilDone(10), task))
                return 1;

            decimal start;
            double interval;
            double[] ai, ci;
            uint[] di;
            string[] aiNames, ciNames;
            int[] widths;
            int aiCount, diCount, ciCount, read;
            // With ReadAllAvailableData set, the -1 sample count reads every scan taken between
            // the two triggers.
            task.Read.ReadAllAvailableData = true;
            if (Failed("ReadNChanNSamp1DWfm", task.ReadNChanNSamp1DWfm(-1, 10, out start, out interval, out ai, out aiCount, out aiNames,
                    out di, out diCount, out widths, out ci, out ciCount, out ciNames, out read), task))
                return 1;
            task.ClearTask();
            Console.WriteLine("read {0} scans, {1} s apart, until FirstPortA changed", read, Fmt(interval));
            // Each channel's samples are consecutive in the array, so channel c's mean uses the
            // `read` values starting at c * read.
            for (int c = 0; c < aiCount; c++)
                Console.WriteLine("{0}: mean {1}", aiNames[c], Fmt(Mean(ai, c, read)));
            // The distinct port values seen during the scan are printed; the width is the
            // channel's bit count as the read reported it.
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
            // Two identical samples at 1 kHz are written to Ao0 and the port as [1 channel, 2
            // samples] each, and WaitUntilDone lets them finish.
            CompOTask task = new CompOTask();
            uint written;
            // The && chain stops at the first failing call, and ok records whether every step
            // worked.
            bool ok = !Failed("CreateAOChannels", task.CreateAOChannels("Dev1/Ao0", AnalogMeasurementType.Voltage, -10, 10), task)
                && !Failed("CreateDOChannels", task.CreateDOChannels("Dev1/FirstPortA", LineGroupingType.OneChannelForAllLines), task)
                && !Failed("SetTiming", task.SetTiming(SampleMode.FiniteSamples, 2, 1000, ClockSource.OnboardClock), task)
                && !Failed("WriteNChanNSamp2D", task.WriteNChanNSamp2D(10, true, new double[,] { { volts, volts } }, new uint[,] { { pattern, pattern } }, out written), task)
                && !Failed("WaitUntilDone", task.WaitUntilDone(10), task);
            // The task is cleared on both outcomes, so every call leaves no composite output task
            // behind.
            task.ClearTask();
            return ok;
        }

        /// <summary>The values of channel c's samples in a channel-major array, each once.</summary>
        private static uint[] Distinct(uint[] data, int c, int samples)
        {
            // Channel c occupies data[c * samples] up to data[c * samples + samples - 1]. Values
            // are kept in first-seen order. For samples = 3 and c = 1, indices 3, 4 and 5 are
            // examined.
            List<uint> values = new List<uint>();
            for (int i = 0; i < samples; i++)
                if (!values.Contains(data[c * samples + i]))
                    values.Add(data[c * samples + i]);
            return values.ToArray();
        }

        /// <summary>The mean of channel c's samples in a channel-major array.</summary>
        private static double Mean(double[] data, int c, int samples)
        {
            // This uses the same channel-major layout as Distinct. For example, data {1, 3, 2, 4}
            // with samples = 2 gives 2 for channel 0 and 3 for channel 1.
            double sum = 0;
            for (int i = 0; i < samples; i++)
                sum += data[c * samples + i];
            // Zero samples return 0 instead of the NaN that 0/0 would give in double arithmetic.
            return samples > 0 ? sum / samples : 0;
        }

        private static string Fmt(double value)
        {
            // At most three decimals are shown and trailing zeros are dropped, always with a '.'
            // separator. For example, 2.5 gives "2.5" and 0.025252 gives "0.025".
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// co frequency HZ DUTY | co time HIGH LOW (seconds) | co ticks HIGH LOW (ticks of the
        /// output's 10 MHz clock): starts pulses on Dev0/Co0 in that form, counts them for a second
        /// on Dev0/Ci0 (the counter the device wires to that output) and prints the pulse rate the
        /// count gives.
        /// </summary>
        private static int Co(string[] args)
        {
            // Without arguments the form is frequency, with 1000 Hz and duty cycle 0.25. In the
            // time and ticks forms the two numbers are high and low durations instead.
            string form = args.Length > 1 ? args[1] : "frequency";
            double first = args.Length > 2 ? double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture) : 1000;
            double second = args.Length > 3 ? double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture) : 0.25;
            COTask co = new COTask();
            uint written;
            int err;
            // Any form other than "time" or "ticks" falls through to frequency, including
            // misspellings.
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
            // Even when both calls return 0, the task's ErrorCode is checked too, so a failure the
            // task records only there still stops the command.
            if (err == 0)
                err = co.ErrorCode;
            if (err != 0)
                return Fail(co, err);
            if (form == "time" || form == "ticks")
                Console.WriteLine("Dev0/Co0: pulses {0} {1} high, {2} {1} low", first, form == "time" ? "s" : "ticks", second);
            else
                Console.WriteLine("Dev0/Co0: {0} Hz pulses, duty cycle {1}", first, second);

            CITask ci = new CITask();
            // The counter is read once at the start and once after about a second; the difference
            // is the count of pulses in that interval.
            double start = 0, end = 0;
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            err = ci.CreateChannels("Dev0/Ci0", CounterMeasurement.CountEdges);
            if (err == 0)
                err = ci.Start();
            if (err == 0)
                err = ci.Read1Chan1SampF64(1, out start);
            // Timing begins after the first read returns and ends after the second, so the
            // measured interval covers the sleep and the second read. This matches the span
            // between the two counts better than the sleep length alone.
            double from = watch.Elapsed.TotalSeconds;
            System.Threading.Thread.Sleep(1000);
            if (err == 0)
                err = ci.Read1Chan1SampF64(1, out end);
            double seconds = watch.Elapsed.TotalSeconds - from;
            // Pulse output is stopped and cleared before the counter error is checked, so it does
            // not keep running when counting failed.
            co.Stop();
            co.ClearTask();
            if (err != 0)
                return Fail(ci, err);
            // Rate = counted / seconds. For example, 1002 counts in 1.002 s print 1000.0 Hz.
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
            // The default value depends on the measurement: 10 pulses for edges, 100 steps for
            // encoder, and 1000 Hz for frequency or period.
            double value = args.Length > 2 ? double.Parse(args[2], System.Globalization.CultureInfo.InvariantCulture) : measurement == "edges" ? 10 : measurement == "encoder" ? 100 : 1000;
            // Frequency and period are handled separately, because they need a pulse source on Co0
            // and no port writes. The optional third number is the measurement time, 0.1 s by
            // default.
            if (measurement == "frequency" || measurement == "period")
                return CiTimed(measurement == "frequency" ? CounterMeasurement.Frequency : CounterMeasurement.Period, value,
                    args.Length > 3 ? double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture) : 0.1);

            DOTask port = new DOTask();
            CITask ci = new CITask();
            // Steps and pulses are whole numbers; any fraction in the value is dropped.
            int steps = (int)value;
            string counter = args.Length > 3 ? args[3] : "Dev0/Ci1";
            int err = port.CreateChannels("Dev0/FirstPortB", LineGroupingType.OneChannelForAllLines);
            if (err != 0)
                return Fail(port, err);
            err = ci.CreateChannels(counter, measurement == "encoder" ? CounterMeasurement.Encoder : CounterMeasurement.CountEdges);
            if (err == 0 && measurement == "encoder")
            {
                // The encoder settings are applied after the channel exists and before SetTiming.
                // Twenty samples at 10 Hz span 2 s, enough for the step writes that follow.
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
            // For the encoder each step is one write; for edges each pulse needs two writes, high
            // then low.
            int count = measurement == "encoder" ? Math.Abs(steps) : 2 * steps;
            for (int k = 1; k <= count && err == 0; k++)
            {
                uint written;
                // Edges: k % 2 gives 1, 0, 1, 0 and so on, so the line ends low. Encoder forwards:
                // k % 4 picks 01, 11, 10, 00. Backwards: (4 - k % 4) % 4 picks 10, 11, 01, 00.
                // Both directions leave A and B at 00 after every four steps. With X4 decoding and
                // 100 pulses per revolution, a turn is 400 counts, so 100 steps read as 90
                // degrees.
                byte level = measurement == "encoder" ? quadrature[(steps < 0 ? 4 - k % 4 : k) % 4] : (byte)(k % 2);
                err = port.WriteNChanNSamp2DU8Port(1, true, new byte[,] { { level } }, out written);
            }
            if (err != 0)
                return Fail(port, err);

            double[] data;
            // The encoder reads all 20 clocked samples and reports the last one as the final
            // angle; edge counting reads a single value.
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
            // The pulses always have duty cycle 0.5, at the frequency to be measured.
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
            // Period is set to seconds and given the measurement time; the frequency measurement
            // gets the same measurement time.
            if (err == 0 && measurement == CounterMeasurement.Period)
            {
                ci.Channel.CI.Period.Units = PeriodUnits.Seconds;
                ci.Channel.CI.Period.MeasurementTime = measurementTime;
            }
            else if (err == 0)
                ci.Channel.CI.Frequency.MeasurementTime = measurementTime;
            // Implicit timing means each sample is taken when a measurement completes, so five
            // samples give five measurements.
            if (err == 0)
                err = ci.SetTimingImplicit(SampleMode.FiniteSamples, 5);
            if (err == 0)
                err = ci.Start();
            if (err == 0)
                err = ci.Read1ChanNSamp1DF64(5, 10, out data);
            // The pulse source is stopped and cleared before the counter error is checked, so it
            // never outlives the measurement.
            co.Stop();
            co.ClearTask();
            if (err != 0)
                return Fail(ci, err);
            // Each value is printed with four significant digits. For example, 1000 Hz reads as
            // about 1000 Hz or 0.001 s.
            Console.WriteLine("Dev0/Ci0: {0} of {1} Hz pulses: {2} {3}", measurement, frequency,
                string.Join(" ", Array.ConvertAll(data, v => v.ToString("G4", System.Globalization.CultureInfo.InvariantCulture))),
                measurement == CounterMeasurement.Frequency ? "Hz" : "s");
            ci.ClearTask();
            return 0;
        }

        private static int Fail(IOTask task, int err)
        {
            // This prints to standard error and always returns 1, the exit code for a failed
            // library call in the counter commands.
            Console.Error.WriteLine("error {0}: {1}", err, task.GetErrorMessage(err));
            return 1;
        }

        // ---- analog jobs: AI, AO, TI. Analog input k of the stand-in reads analog output k mod 2,
        // and temperature input k reads that output at 100 degC per volt. ----

        private static double Number(string[] args, int index, double fallback)
        {
            // A missing argument gives the fallback; text that is not an invariant-culture number
            // throws.
            return args.Length > index ? double.Parse(args[index], CultureInfo.InvariantCulture) : fallback;
        }

        /// <summary>Prints the library's error number and message for a failed call; returns err.</summary>
        private static int Failed(IOTask task, int err)
        {
            // Unlike the bool overload, this returns the code itself. Callers can therefore assign
            // and test it in one expression, and the analog commands pass the library's number up
            // to Main.
            if (err != 0)
                Console.WriteLine("error {0}: {1}", err, task.GetErrorMessage(err));
            return err;
        }

        private static string Values(IEnumerable<double> values)
        {
            // Each value has three decimals and is padded to seven characters, so values line up
            // under the channel names, which are padded the same way. For example, -2.5 gives "
            // -2.500".
            return string.Join(" ", values.Select(v => v.ToString("0.000", CultureInfo.InvariantCulture).PadLeft(7)));
        }

        /// <summary>The mean of each channel's samples in data grouped by channel.</summary>
        private static double[] Means(double[] data, int channels)
        {
            // The data is channel-major with n values per channel. For example, 400 values over 4
            // channels average indices 0 to 99, then 100 to 199, and so on.
            int n = data.Length / channels;
            return Enumerable.Range(0, channels).Select(c => data.Skip(c * n).Take(n).Average()).ToArray();
        }

        /// <summary>Sets Dev0/Ao0:1 to the two values, one point each.</summary>
        private static int SetAnalogOutputs(double ao0, double ao1)
        {
            // Ao0 and Ao1 are written as [2 channels, 1 sample] with autostart. The task is
            // cleared whether or not the write succeeded, and the first error number is returned.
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
            // The defaults put 1.0 V on Ao0 and -2.5 V on Ao1, so each input channel shows which
            // output it reads.
            int err = SetAnalogOutputs(Number(args, 1, 1.0), Number(args, 2, -2.5));
            if (err != 0)
                return err;
            AITask ai = new AITask();
            double[] data;
            decimal start;
            double interval;
            string[] names;
            int channels, samples;
            // An optional third argument replaces the default four channels. The unclocked
            // waveform read also returns the channel names used for the header line.
            if ((err = Failed(ai, ai.CreateChannels(args.Length > 3 ? args[3] : "Dev0/Ai0:3", AnalogMeasurementType.Voltage, -10, 10))) != 0
                || (err = Failed(ai, ai.ReadNChan1Samp1DWfm(1, out start, out interval, out data, out names))) != 0)
                return err;
            Console.WriteLine("{0}", string.Join(" ", names.Select(n => n.PadLeft(7))));
            Console.WriteLine("{0}   one sample each", Values(data));

            // One hundred samples at 1 kHz are read after an explicit Start. WaitUntilDone
            // confirms the finite task has ended before the same task is clocked again.
            if ((err = Failed(ai, ai.SetTiming(SampleMode.FiniteSamples, 100, 1000, ClockSource.OnboardClock))) != 0
                || (err = Failed(ai, ai.Start())) != 0
                || (err = Failed(ai, ai.ReadNChanNSamp1DF64(100, 10, out data, out channels, out samples))) != 0
                || (err = Failed(ai, ai.WaitUntilDone(10))) != 0)
                return err;
            ai.Stop();
            Console.WriteLine("{0}   mean of a finite scan, {1} samples at 1000 Hz", Values(Means(data, channels)), samples);

            // The continuous scan runs at 2000 Hz. Four reads of 500 samples cover about 2 s, and
            // the loop stops at the first failed read.
            if ((err = Failed(ai, ai.SetTiming(SampleMode.ContinuousSamples, 1000, 2000, ClockSource.OnboardClock))) != 0
                || (err = Failed(ai, ai.Start())) != 0)
                return err;
            List<double[]> blocks = new List<double[]>();
            for (int block = 0; block < 4 && err == 0; block++)
            {
                err = Failed(ai, ai.ReadNChanNSamp1DWfm(500, 10, out start, out interval, out data, out channels, out samples, out names));
                blocks.Add(Means(data, channels));
            }
            // The task is stopped and cleared before the error is checked, so a failed read does
            // not leave it running.
            ai.Stop();
            ai.ClearTask();
            if (err != 0)
                return err;
            Console.WriteLine("{0}   mean of a continuous scan at 2000 Hz, 4 reads of 500 samples, {1} s apart",
                Values(Enumerable.Range(0, channels).Select(c => blocks.Average(b => b[c]))), interval);

            AITask one = new AITask();
            double value;
            // The first name from the scan above is reused. One unclocked sample is read first;
            // then 50 samples at 500 Hz are read with -1, and the task is not started explicitly
            // first.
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
            // Unit names are matched ignoring case, so "degf" works; a name that is not a TIUnits
            // member throws.
            TIUnits units = args.Length > 2 ? (TIUnits)Enum.Parse(typeof(TIUnits), args[2], true) : TIUnits.DegC;
            // Ao1 is set to 0; only Ao0 matters for the temperature input.
            int err = SetAnalogOutputs(volts, 0);
            if (err != 0)
                return err;
            TITask ti = new TITask();
            string channel = args.Length > 3 ? args[3] : "Dev0/Ti0";
            double value;
            if ((err = Failed(ti, ti.CreateChannels(channel))) != 0)
                return err;
            // Setting a property returns no error code, so GetLastError is checked right after it.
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
            // Index i runs from 0 to samples - 1, so the last sample falls just before a full
            // cycle and a regenerated buffer joins without a jump. For example, 1000 samples and 5
            // periods give 200 samples per period; at 2000 Hz that is a 10 Hz sine, and sample 999
            // equals a * sin(-0.0314), about -0.126 for a = 4.
            return Enumerable.Range(0, samples).Select(i => amplitude * Math.Sin(2 * Math.PI * periods * i / samples)).ToArray();
        }

        private static T[,] Rows<T>(params T[][] rows)
        {
            // Each argument becomes one row, usually one channel, and the width comes from the
            // first row; a shorter later row leaves its remaining cells at default values.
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
            // Either way the result is channel-major: the first half is Ai0 and the second half
            // Ai1.
            if ((err = Failed(ai, ai.CreateChannels("Dev0/Ai0:1", AnalogMeasurementType.Voltage, -10, 10))) == 0)
            {
                // Zero samples means one unclocked sample per channel, two values in all.
                if (samples == 0)
                    err = Failed(ai, ai.ReadNChan1Samp1DF64(1, out data));
                else if ((err = Failed(ai, ai.SetTiming(SampleMode.FiniteSamples, samples, rate, ClockSource.OnboardClock))) == 0)
                    err = Failed(ai, ai.ReadNChanNSamp1DF64(-1, 30, out data, out channels, out read));
            }
            // The task is cleared every time, and data stays null when any step failed, which
            // callers test instead of err.
            ai.ClearTask();
            return data;
        }

        /// <summary>
        /// ao AMPLITUDE: writes to Dev0/Ao0:1 a single point, a finite waveform, a regenerated
        /// waveform and unscaled codes, and reads each back on Dev0/Ai0:1.
        /// </summary>
        private static int Ao(string[] args)
        {
            // The default amplitude is 4.0 V.
            double a = Number(args, 1, 4.0);
            AOTask ao = new AOTask();
            uint written;
            int err;
            double[] back;
            // A single point puts a on Ao0 and -a on Ao1, and an unclocked read-back shows both.
            if ((err = Failed(ao, ao.CreateChannels("Dev0/Ao0:1", AnalogMeasurementType.Voltage, -10, 10))) != 0
                || (err = Failed(ao, ao.WriteNChanNSamp2DF64(1, true, new double[,] { { a }, { -a } }, out written))) != 0
                || (back = ReadBack(0, 0, out err)) == null)
                return err;
            Console.WriteLine("single point {0} {1} -> read back {2}", Values(new[] { a }).Trim(), Values(new[] { -a }).Trim(), Values(back));

            // Finite, on Ao0 alone (its status thread polls with Application.DoEvents): 1000
            // samples at 2000 Hz, 5 sine periods; Ao0 then holds the last sample.
            AOTask finite = new AOTask();
            double[] sine = Sine(a, 1000, 5);
            // The read-back of 400 samples at 2000 Hz covers 0.2 s, which is 2 of the 5 periods,
            // while the 0.5 s output runs. WaitUntilDone then lets the output finish before the
            // hold check.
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
            // Take(400) is exactly Ai0's part of the read. The held value is compared with
            // sine[999], the last sample written.
            Console.WriteLine("finite waveform, {0} samples at 2000 Hz on Ao0: Ai0 min {1} max {2}; afterwards Ao0 holds {3}, its last sample {4}",
                written, Values(new[] { back.Take(400).Min() }).Trim(), Values(new[] { back.Take(400).Max() }).Trim(),
                Values(new[] { held[0] }).Trim(), Values(new[] { sine[999] }).Trim());

            // Regenerated: 4096 samples at 4096 Hz, 8 sine periods on Ao0 and 2 on Ao1, read for 2 s.
            ao.Write.Regenerate = true;
            // The first task, still holding both channels, is reused. One second of buffer is
            // regenerated: 8 Hz on Ao0 and a half-amplitude 2 Hz sine on Ao1. The read-back at
            // 1000 Hz for 2000 samples takes 2 s, so more samples are generated than were written.
            if ((err = Failed(ao, ao.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock))) != 0
                || (err = Failed(ao, ao.WriteNChanNSamp2DF64(10, true, Rows(Sine(a, 4096, 8), Sine(a / 2, 4096, 2)), out written))) != 0
                || (back = ReadBack(2000, 1000, out err)) == null)
                return err;
            // With 2000 samples per channel, Take(2000) is Ai0 and Skip(2000) is Ai1.
            Console.WriteLine("regenerated waveform, {0} samples at 4096 Hz, read for 2 s: Ai0 min {1} max {2}, Ai1 min {3} max {4}; {5} samples generated",
                written, Values(new[] { back.Take(2000).Min() }).Trim(), Values(new[] { back.Take(2000).Max() }).Trim(),
                Values(new[] { back.Skip(2000).Min() }).Trim(), Values(new[] { back.Skip(2000).Max() }).Trim(), ao.Write.TotalSamplePerChannelGenerated);
            ao.Stop();

            // Unscaled: 16-bit codes of the +-10 V range (0 = -10 V, 65535 = +10 V).
            ushort code = (ushort)Math.Round((a + 10) * 65535 / 20);
            // Ten samples at 1 kHz hold the code long enough to finish. The task is then stopped
            // and read back unclocked.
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
            // Only after all three unscaled writes have been read back is the task cleared and one
            // summary line printed.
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
            // The default trigger level is 2.0 V, within the ramp's range of -5 to 5 V.
            double level = Number(args, 1, 2.0);
            AOTask ramp = new AOTask();
            uint written;
            int err;
            if ((err = Failed(ramp, ramp.CreateChannels("Dev0/Ao0", AnalogMeasurementType.Voltage, -10, 10))) != 0)
                return err;
            ramp.Write.Regenerate = true;
            // 4096 samples at 4096 Hz make a one-second ramp that is regenerated continuously.
            // Each step is 10 / 4096, about 0.0024 V, rising from -5 V to just under 5 V.
            if ((err = Failed(ramp, ramp.SetTiming(SampleMode.ContinuousSamples, 4096, 4096, ClockSource.OnboardClock))) != 0
                || (err = Failed(ramp, ramp.WriteNChanNSamp2DF64(10, true, Rows(Enumerable.Range(0, 4096).Select(i => -5 + 10.0 * i / 4096).ToArray()), out written))) != 0)
                return err;
            // The finally block clears the ramp task on every return, including the error returns
            // inside.
            try
            {
                AITask ai = new AITask();
                double[] data;
                // A hundred samples are taken after the input rises through the level, so the
                // first printed samples should sit just above it.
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
                // The line is driven low first, so the later write of true is a rising edge. The
                // task keeps the 500-sample timing set above, and it is started before the edge so
                // it waits armed.
                if ((err = Failed(line, line.CreateChannels("Dev0/FirstPortB/Do7", LineGroupingType.OneChannelForEachLine))) != 0
                    || (err = Failed(line, line.WriteNChan1SampNLine2DBool(1, true, new bool[,] { { false } }, out written))) != 0
                    || (err = Failed(ai, ai.SetBasicTriggerDigitalEdge(TriggerEdge.Rising, 0))) != 0
                    || (err = Failed(ai, ai.Start())) != 0)
                    return err;
                Thread.Sleep(300);
                // Taken 300 ms after Start and before the edge, this count shows whether samples
                // were taken early.
                uint before = ai.Read.AvailableSamplePerChannel;
                // The rising edge fires the trigger, and the -1 read collects all 500 samples.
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
