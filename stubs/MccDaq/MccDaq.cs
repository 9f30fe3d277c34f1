// Stand-in for the DAQ board's .NET driver library (namespace MccDaq), which this machine
// does not have. It holds only the members that SyteTia's USBIO and EvbeTix call, over a
// simulated board: an analog output written by VOut reads back, through AInScan, on the analog
// input of the same number (the other inputs read 0 V); a digital bit written by DBitOut reads
// back through DBitIn. The installed boards are the "Board N" blocks of the driver's
// configuration file CB.CFG (the file USBIO also reads); any other board number answers
// BadBoardNumber.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace MccDaq
{
    public enum Range { Bip2Pt5Volts = 2, Uni5Volts = 100 }
    public enum DigitalPortType { FirstPortA = 10, FirstPortB = 11 }
    public enum DigitalPortDirection { DigitalOut = 1, DigitalIn = 2 }
    public enum DigitalLogicState { Low = 0, High = 1 }
    [Flags]
    public enum ScanOptions { Default = 0, Background = 1 }
    public enum FunctionType { AiFunction = 1 }
    public enum VOutOptions { Default = 0 }

    public class ErrorInfo
    {
        /// <summary>
        /// The driver's numeric error codes. EvbeTix compares them, cast to int, with the codes
        /// that the native driver stand-in (stubs/ul) returns, so both use these values.
        /// </summary>
        public enum ErrorCode
        {
            NoErrors = 0,
            NoError = 0,
            BadBoardNumber = 1,
            BadChannel = 6,
            BadPortDirection = 19,
            OutOfRangeSampleValue = 30,
            SampleTriggerNotReceived = 46,
            ScanRateNotSupported = 60,
            BufferEmpty = 75,
            StopByCallerError = 77,
            ClippedToMaxValue = 124,
            BadUlBufferSize = 140,
            ValueWillOverflow = 170,
            InspficientWriteBufferData = 171,
            BadDeviceIDError = 300,
            ConfigChMappingInconsistent = 310,
            ConfigCntChActivityDisabled = 311,
            ConfigCntChNotOutputOnly = 312,
        }

        private readonly ErrorCode value;

        public ErrorInfo(ErrorCode value)
        {
            this.value = value;
        }

        public ErrorCode Value
        {
            get { return value; }
        }

        public string Message
        {
            get
            {
                switch (value)
                {
                    case ErrorCode.NoErrors: return "No error has occurred.";
                    case ErrorCode.BadBoardNumber: return "Invalid board number.";
                    case ErrorCode.BadChannel: return "Invalid channel.";
                    default: return "Error " + (int)value + ".";
                }
            }
        }
    }

    /// <summary>Unused by the callers beyond its name (EvbeTix aliases it).</summary>
    public class MccBoardUnofficial
    {
    }

    public class MccBoard
    {
        private const string ConfigFile = @"C:\ProgramData\Measurement Computing\DAQ\CB.CFG";
        private const int Resolution = 65535;

        /// <summary>State of one simulated board, shared by every MccBoard of that number.</summary>
        private class Board
        {
            public float[] AnalogOut = new float[2];
            public bool[] Bits = new bool[16];
            public DateTime ScanEnd;
            public int ScanCount;
        }

        private static readonly Dictionary<int, Board> boards = new Dictionary<int, Board>();
        private readonly int boardNum;
        private readonly bool installed;

        public MccBoard(int boardNum)
        {
            this.boardNum = boardNum;
            installed = IsInstalled(boardNum);
        }

        private Board GetBoard()
        {
            if (!installed) return null;
            lock (boards)
            {
                Board board;
                if (!boards.TryGetValue(boardNum, out board))
                {
                    board = new Board();
                    boards[boardNum] = board;
                }
                return board;
            }
        }

        private static bool IsInstalled(int boardNum)
        {
            try
            {
                foreach (string line in File.ReadAllLines(ConfigFile))
                {
                    if (line.Trim() == "Board " + boardNum) return true;
                }
            }
            catch (IOException)
            {
            }
            return false;
        }

        private static ErrorInfo Error(ErrorInfo.ErrorCode code)
        {
            return new ErrorInfo(code);
        }

        private static int BitOffset(DigitalPortType port)
        {
            return port == DigitalPortType.FirstPortB ? 8 : 0;
        }

        public ErrorInfo DConfigPort(DigitalPortType portType, DigitalPortDirection direction)
        {
            // The port and direction are never stored, so DBitOut and DBitIn later work on any bit
            // whatever direction was set; the library sets the port's direction on the board
            // itself.
            return Error(GetBoard() == null ? ErrorInfo.ErrorCode.BadBoardNumber : ErrorInfo.ErrorCode.NoErrors);
        }

        public ErrorInfo DBitOut(DigitalPortType portType, int bitNum, DigitalLogicState bitValue)
        {
            Board board = GetBoard();
            if (board == null) return Error(ErrorInfo.ErrorCode.BadBoardNumber);
            int bit = BitOffset(portType) + bitNum;
            if (bit < 0 || bit >= board.Bits.Length) return Error(ErrorInfo.ErrorCode.BadChannel);
            board.Bits[bit] = bitValue == DigitalLogicState.High;
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        public ErrorInfo DBitIn(DigitalPortType portType, int bitNum, out DigitalLogicState bitValue)
        {
            bitValue = DigitalLogicState.Low;
            Board board = GetBoard();
            if (board == null) return Error(ErrorInfo.ErrorCode.BadBoardNumber);
            int bit = BitOffset(portType) + bitNum;
            if (bit < 0 || bit >= board.Bits.Length) return Error(ErrorInfo.ErrorCode.BadChannel);
            bitValue = board.Bits[bit] ? DigitalLogicState.High : DigitalLogicState.Low;
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        public ErrorInfo VOut(int channel, Range range, float dataValue, VOutOptions options)
        {
            Board board = GetBoard();
            if (board == null) return Error(ErrorInfo.ErrorCode.BadBoardNumber);
            if (channel < 0 || channel >= board.AnalogOut.Length) return Error(ErrorInfo.ErrorCode.BadChannel);
            board.AnalogOut[channel] = dataValue;
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        /// <summary>
        /// Writes count samples, cycling over lowChan..highChan, into the buffer as counts of the
        /// given range; a background scan then reports running until count / rate has passed.
        /// </summary>
        public ErrorInfo AInScan(int lowChan, int highChan, int count, ref int rate, Range range, IntPtr memHandle, ScanOptions options)
        {
            Board board = GetBoard();
            if (board == null) return Error(ErrorInfo.ErrorCode.BadBoardNumber);
            if (lowChan < 0 || highChan < lowChan) return Error(ErrorInfo.ErrorCode.BadChannel);
            if (rate <= 0) return Error(ErrorInfo.ErrorCode.ScanRateNotSupported);
            int channels = highChan - lowChan + 1;
            // All count samples are written into the buffer at once, even for a background scan,
            // and rate is left as given; the library fills the buffer as the board acquires and
            // can hand back the rate it actually used.
            short[] data = new short[count];
            for (int i = 0; i < count; i++)
            {
                int channel = lowChan + i % channels;
                float volts = channel < board.AnalogOut.Length ? board.AnalogOut[channel] : 0f;
                data[i] = unchecked((short)FromEngUnits(range, volts));
            }
            Marshal.Copy(data, 0, memHandle, count);
            lock (board)
            {
                board.ScanCount = count;
                board.ScanEnd = (options & ScanOptions.Background) != 0
                    ? DateTime.Now.AddSeconds((double)count / (rate * channels))
                    : DateTime.Now;
            }
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        public ErrorInfo GetStatus(out short status, out int curCount, out int curIndex, FunctionType functionType)
        {
            status = 0;
            curCount = 0;
            curIndex = -1;
            Board board = GetBoard();
            if (board == null) return Error(ErrorInfo.ErrorCode.BadBoardNumber);
            lock (board)
            {
                // curCount and curIndex give the whole scan from its start, not the samples
                // acquired so far as the library reports them.
                status = (short)(DateTime.Now < board.ScanEnd ? 1 : 0);
                curCount = board.ScanCount;
                curIndex = board.ScanCount - 1;
            }
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        public ErrorInfo StopBackground(FunctionType functionType)
        {
            Board board = GetBoard();
            if (board == null) return Error(ErrorInfo.ErrorCode.BadBoardNumber);
            lock (board)
            {
                board.ScanEnd = DateTime.MinValue;
            }
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        public ErrorInfo ToEngUnits(Range range, ushort dataVal, out float engUnits)
        {
            float min, max;
            Span(range, out min, out max);
            // Every board is taken as 16-bit here, whereas the library converts with the board's
            // own A/D resolution.
            engUnits = min + (max - min) * dataVal / Resolution;
            return Error(ErrorInfo.ErrorCode.NoErrors);
        }

        private static ushort FromEngUnits(Range range, float volts)
        {
            float min, max;
            Span(range, out min, out max);
            float counts = (volts - min) / (max - min) * Resolution;
            return (ushort)Math.Round(Math.Max(0, Math.Min(Resolution, counts)));
        }

        private static void Span(Range range, out float min, out float max)
        {
            min = range == Range.Bip2Pt5Volts ? -2.5f : 0f;
            max = range == Range.Bip2Pt5Volts ? 2.5f : 5f;
        }
    }

    public static class MccService
    {
        private const float Revision = 6.7f;

        public static ErrorInfo GetRevision(out float revNum, out float vxdRevNum)
        {
            // A fixed revision, not the revisions of the installed library and driver that the
            // library reports.
            revNum = Revision;
            vxdRevNum = Revision;
            return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
        }

        public static ErrorInfo DeclareRevision(ref float revNum)
        {
            // revNum is ignored and nothing is declared, unlike the library.
            return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
        }

        /// <summary>Allocates a buffer of numPoints 16-bit samples.</summary>
        public static IntPtr WinBufAllocEx(int numPoints)
        {
            return Marshal.AllocHGlobal(numPoints * sizeof(ushort));
        }

        public static ErrorInfo WinBufToArray(IntPtr memHandle, ushort[] dataArray, int firstPoint, int count)
        {
            short[] data = new short[count];
            Marshal.Copy(IntPtr.Add(memHandle, firstPoint * sizeof(ushort)), data, 0, count);
            for (int i = 0; i < count; i++) dataArray[i] = unchecked((ushort)data[i]);
            return new ErrorInfo(ErrorInfo.ErrorCode.NoErrors);
        }
    }
}
