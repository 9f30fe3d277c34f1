// The singleton P/Invoke layer to the driver library: cbw64.dll in a 64-bit process, cbw32.dll
// in a 32-bit one. Each method returns the driver's int error code (0 = no error), except InByte,
// which returns the register value. The native exports return int and take C types: ref/out and
// arrays are pointers, IntPtr a buffer from DaqDevInfoApi.StdBufAlloc, StringBuilder a char buffer
// that the driver fills with a NUL-terminated text, GalsarenDaq.Status a short. Each binds the
// driver's C name, "cb" plus the method's name (without "_noncls", which only marks the managed
// ushort[] overloads). Exports:
//   cbAConvertPretrigData, cbAIn, cbAIn32, cbAInScan, cbALoadQueue, cbAOut, cbAOutScan, cbAPretrig,
//   cbC7266Config, cbC9513Config, cbCClear, cbCConfigScan, cbCFreqIn, cbCIn32, cbCIn64, cbCInScan,
//   cbCLoad, cbCLoad32, cbCStatus, cbDBitIn, cbDBitOut, cbDConfigBit, cbDConfigPort, cbDIn, cbDIn32,
//   cbDInScan, cbDOut, cbDOut32, cbDOutScan, cbDaqInScan, cbDaqOutScan, cbDaqSetTrigger,
//   cbGetConfig, cbGetConfigString, cbGetErrMsg, cbGetIOStatus, cbGetSignal, cbGetTCValues,
//   cbInByte, cbLoadConfig, cbOutByte, cbPulseOutStart, cbPulseOutStop, cbSelectSignal,
//   cbSetConfig, cbSetTrigger, cbStopIOBackground, cbTIn, cbTInScan, cbTimerOutStart,
//   cbTimerOutStop, cbVIn32, cbWinBufToArray
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EvbeTix
{
	/// <summary>
	/// Routes every driver call through one shared object so that callers never deal with which of
	/// two identically declared native libraries is loaded. Apart from the two string calls, each
	/// public method tests m_is64Bit and hands its arguments unchanged to the matching extern in
	/// the nested Cbw64 or Cbw32 class, then returns that call's result as it is. GetConfigString
	/// and GetErrMsg each build a StringBuilder sized from the caller's string, let the driver fill
	/// it, and write its text back into the ref string. All state is static, and the lock in
	/// Instance guards only the creation of the object.
	/// </summary>
	internal class CbwApi
	{
		/// <summary>
		/// Created once by Instance and never reset, so it is null only until Instance is first
		/// read.
		/// </summary>
		private static CbwApi m_instance;
		/// <summary>
		/// Lock object used only by Instance; being private, no other code can lock on it and delay
		/// creation.
		/// </summary>
		private static object m_syncRoot = new Object();

		/// <summary>
		/// As with DaqDevInfoApi, the library follows the bitness of the process: IntPtr.Size is 8
		/// only in a 64-bit process.
		/// </summary>
		private static readonly bool m_is64Bit = IntPtr.Size == 8;

		/// <summary>
		/// Returns the single shared CbwApi and creates it on first use.
		/// </summary>
		public static CbwApi Instance
		{
			get
			{
				// The lock is taken on every read, not just the first, so two threads reading
				// Instance at the same moment still create only one object. Callers that use it
				// often can keep the returned reference.
				lock (m_syncRoot)
				{
					// Only the first caller through the lock sees null; every later caller skips
					// creation.
					if (m_instance == null)
					{
						m_instance = new CbwApi();
					}
				}

				// Read after the lock is released; by then the field is set, and nothing assigns
				// it again.
				return m_instance;
			}
		}

		/// <summary>
		/// Private, so Instance is the only way to obtain an object; there is nothing to set up
		/// because all state is static.
		/// </summary>
		private CbwApi()
		{
		}

		/// <summary>
		/// Both arrays go to the driver as ushort buffers, and the [In, Out] on the extern makes
		/// any values the driver writes into them visible to the caller afterwards.
		/// </summary>
		public int AConvertPretrigData_noncls(int boardNum, int preTrigCount, int totalCount, ushort[] adData, ushort[] chanTags)
		{
			// The conditional evaluates only the chosen branch, so in a 64-bit process no Cbw32
			// method is ever called and the runtime never has to load cbw32.dll, and the reverse
			// holds in a 32-bit process.
			return m_is64Bit ? Cbw64.AConvertPretrigData_noncls(boardNum, preTrigCount, totalCount, adData, chanTags) : Cbw32.AConvertPretrigData_noncls(boardNum, preTrigCount, totalCount, adData, chanTags);
		}

		/// <summary>
		/// dataValue is passed straight through and the returned code is not examined here, so the
		/// caller must check the code before using the reading.
		/// </summary>
		public int AIn(int boardNum, int chan, int range, out ushort dataValue)
		{
			return m_is64Bit ? Cbw64.AIn(boardNum, chan, range, out dataValue) : Cbw32.AIn(boardNum, chan, range, out dataValue);
		}

		/// <summary>
		/// Same pattern as AIn, but the result is a 32-bit uint and an options word is passed
		/// through untouched.
		/// </summary>
		public int AIn32(int boardNum, int chan, int range, out uint dataValue, int options)
		{
			return m_is64Bit ? Cbw64.AIn32(boardNum, chan, range, out dataValue, options) : Cbw32.AIn32(boardNum, chan, range, out dataValue, options);
		}

		/// <summary>
		/// rate is passed by ref, so the native side gets a pointer to the caller's variable and
		/// any value it writes replaces the requested rate. memHandle travels as a raw pointer that
		/// this class neither checks nor frees.
		/// </summary>
		public int AInScan(int boardNum, int lowChan, int highChan, int count, ref int rate, int range, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.AInScan(boardNum, lowChan, highChan, count, ref rate, range, memHandle, options) : Cbw32.AInScan(boardNum, lowChan, highChan, count, ref rate, range, memHandle, options);
		}

		/// <summary>
		/// The short arrays are passed as pointers to their first elements. count tells the driver
		/// how many entries to read and is not compared with the array lengths here.
		/// </summary>
		public int ALoadQueue(int boardNum, short[] chanArray, short[] gainArray, int count)
		{
			return m_is64Bit ? Cbw64.ALoadQueue(boardNum, chanArray, gainArray, count) : Cbw32.ALoadQueue(boardNum, chanArray, gainArray, count);
		}

		/// <summary>
		/// Nothing comes back except the error code, since dataValue is passed by value.
		/// </summary>
		public int AOut(int boardNum, int chan, int range, ushort dataValue)
		{
			return m_is64Bit ? Cbw64.AOut(boardNum, chan, range, dataValue) : Cbw32.AOut(boardNum, chan, range, dataValue);
		}

		/// <summary>
		/// Output counterpart of AInScan with the same argument layout, including rate by ref.
		/// </summary>
		public int AOutScan(int boardNum, int lowChan, int highChan, int count, ref int rate, int range, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.AOutScan(boardNum, lowChan, highChan, count, ref rate, range, memHandle, options) : Cbw32.AOutScan(boardNum, lowChan, highChan, count, ref rate, range, memHandle, options);
		}

		/// <summary>
		/// preTrigCount, totalCount and rate all go out by pointer, so any of the caller's three
		/// variables can be changed by the call.
		/// </summary>
		public int APretrig(int boardNum, int lowChan, int highChan, ref int preTrigCount, ref int totalCount, ref int rate, int range, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.APretrig(boardNum, lowChan, highChan, ref preTrigCount, ref totalCount, ref rate, range, memHandle, options) : Cbw32.APretrig(boardNum, lowChan, highChan, ref preTrigCount, ref totalCount, ref rate, range, memHandle, options);
		}

		/// <summary>
		/// Every setting is a plain int passed by value, and the wrapper gives none of them a
		/// meaning.
		/// </summary>
		public int C7266Config(int boardNum, int counterNum, int quadrature, int countingMode, int dataEncoding, int indexMode, int invertIndex, int flagPins, int gating)
		{
			return m_is64Bit ? Cbw64.C7266Config(boardNum, counterNum, quadrature, countingMode, dataEncoding, indexMode, invertIndex, flagPins, gating) : Cbw32.C7266Config(boardNum, counterNum, quadrature, countingMode, dataEncoding, indexMode, invertIndex, flagPins, gating);
		}

		/// <summary>
		/// Eleven ints are passed in the order the extern declares. Because they all share one
		/// type, a swapped pair would still compile, so take care with argument order when editing
		/// calls.
		/// </summary>
		public int C9513Config(int boardNum, int counterNum, int gateControl, int counterEdge, int countSource, int specialGate, int reload, int recycleMode, int bcdMode, int countDirection, int outputControl)
		{
			return m_is64Bit ? Cbw64.C9513Config(boardNum, counterNum, gateControl, counterEdge, countSource, specialGate, reload, recycleMode, bcdMode, countDirection, outputControl) : Cbw32.C9513Config(boardNum, counterNum, gateControl, counterEdge, countSource, specialGate, reload, recycleMode, bcdMode, countDirection, outputControl);
		}

		/// <summary>
		/// Takes only a board number and a counter number; the error code is the only result.
		/// </summary>
		public int CClear(int boardNum, int counterNum)
		{
			return m_is64Bit ? Cbw64.CClear(boardNum, counterNum) : Cbw32.CClear(boardNum, counterNum);
		}

		/// <summary>
		/// As with the other configuration calls, all eight values are ints passed through
		/// unchanged.
		/// </summary>
		public int CConfigScan(int boardNum, int counterNum, int mode, int debounceTime, int debounceMode, int edgeDetection, int tickSize, int mapCounter)
		{
			return m_is64Bit ? Cbw64.CConfigScan(boardNum, counterNum, mode, debounceTime, debounceMode, edgeDetection, tickSize, mapCounter) : Cbw32.CConfigScan(boardNum, counterNum, mode, debounceTime, debounceMode, edgeDetection, tickSize, mapCounter);
		}

		/// <summary>
		/// The two out results differ in width: count is a 16-bit ushort and freq is a 32-bit int.
		/// </summary>
		public int CFreqIn(int boardNum, int sigSource, int gateInterval, out ushort count, out int freq)
		{
			return m_is64Bit ? Cbw64.CFreqIn(boardNum, sigSource, gateInterval, out count, out freq) : Cbw32.CFreqIn(boardNum, sigSource, gateInterval, out count, out freq);
		}

		/// <summary>
		/// count is a signed 32-bit int, so a native value with the top bit set reads back
		/// negative; for example, 0x80000000 appears as -2147483648.
		/// </summary>
		public int CIn32(int boardNum, int counterNum, out int count)
		{
			return m_is64Bit ? Cbw64.CIn32(boardNum, counterNum, out count) : Cbw32.CIn32(boardNum, counterNum, out count);
		}

		/// <summary>
		/// The 64-bit variant: out long gives the native side an eight-byte slot to write into.
		/// </summary>
		public int CIn64(int boardNum, int counterNum, out long count)
		{
			return m_is64Bit ? Cbw64.CIn64(boardNum, counterNum, out count) : Cbw32.CIn64(boardNum, counterNum, out count);
		}

		/// <summary>
		/// options is uint here, whereas most other scan calls take int. The extern matches, so
		/// flag values with the top bit set need no cast.
		/// </summary>
		public int CInScan(int boardNum, int firstCtr, int lastCtr, int count, ref int rate, IntPtr memHandle, uint options)
		{
			return m_is64Bit ? Cbw64.CInScan(boardNum, firstCtr, lastCtr, count, ref rate, memHandle, options) : Cbw32.CInScan(boardNum, firstCtr, lastCtr, count, ref rate, memHandle, options);
		}

		/// <summary>
		/// CLoad and CLoad32 have the same managed signature and differ only in the export they
		/// bind.
		/// </summary>
		public int CLoad(int boardNum, int regNum, uint loadValue)
		{
			return m_is64Bit ? Cbw64.CLoad(boardNum, regNum, loadValue) : Cbw32.CLoad(boardNum, regNum, loadValue);
		}

		/// <summary>
		/// loadValue is uint, so any value from 0 to 4294967295 passes without a sign change.
		/// </summary>
		public int CLoad32(int boardNum, int regNum, uint loadValue)
		{
			return m_is64Bit ? Cbw64.CLoad32(boardNum, regNum, loadValue) : Cbw32.CLoad32(boardNum, regNum, loadValue);
		}

		/// <summary>
		/// statusBits is ref, not out, so C# requires the caller to assign it before the call;
		/// afterwards it holds whatever the driver wrote.
		/// </summary>
		public int CStatus(int boardNum, int counterNum, ref uint statusBits)
		{
			return m_is64Bit ? Cbw64.CStatus(boardNum, counterNum, ref statusBits) : Cbw32.CStatus(boardNum, counterNum, ref statusBits);
		}

		/// <summary>
		/// bitValue is also ref, so the caller must initialise it even though the result arrives
		/// through it.
		/// </summary>
		public int DBitIn(int boardNum, int portType, int bitNum, ref ushort bitValue)
		{
			return m_is64Bit ? Cbw64.DBitIn(boardNum, portType, bitNum, ref bitValue) : Cbw32.DBitIn(boardNum, portType, bitNum, ref bitValue);
		}

		/// <summary>
		/// The bit value is a ushort passed by value, and the wrapper does not limit it to 0 or 1.
		/// </summary>
		public int DBitOut(int boardNum, int portType, int bitNum, ushort bitValue)
		{
			return m_is64Bit ? Cbw64.DBitOut(boardNum, portType, bitNum, bitValue) : Cbw32.DBitOut(boardNum, portType, bitNum, bitValue);
		}

		/// <summary>
		/// Direction is an int code passed straight through, alongside the port type and bit
		/// number.
		/// </summary>
		public int DConfigBit(int boardNum, int portType, int bitNum, int direction)
		{
			return m_is64Bit ? Cbw64.DConfigBit(boardNum, portType, bitNum, direction) : Cbw32.DConfigBit(boardNum, portType, bitNum, direction);
		}

		/// <summary>
		/// Port-wide form of DConfigBit, with no bit number.
		/// </summary>
		public int DConfigPort(int boardNum, int portType, int direction)
		{
			return m_is64Bit ? Cbw64.DConfigPort(boardNum, portType, direction) : Cbw32.DConfigPort(boardNum, portType, direction);
		}

		/// <summary>
		/// 16-bit port read into a ref ushort; DIn32 below follows the same pattern with a uint.
		/// </summary>
		public int DIn(int boardNum, int portType, ref ushort dataValue)
		{
			return m_is64Bit ? Cbw64.DIn(boardNum, portType, ref dataValue) : Cbw32.DIn(boardNum, portType, ref dataValue);
		}

		/// <summary>
		/// The caller's uint must be assigned before the call because it is ref.
		/// </summary>
		public int DIn32(int boardNum, int portType, ref uint dataValue)
		{
			return m_is64Bit ? Cbw64.DIn32(boardNum, portType, ref dataValue) : Cbw32.DIn32(boardNum, portType, ref dataValue);
		}

		/// <summary>
		/// Unlike AInScan there is no channel range: the port type alone is passed, followed by the
		/// same count, ref rate, memHandle and options pattern.
		/// </summary>
		public int DInScan(int boardNum, int portType, int count, ref int rate, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.DInScan(boardNum, portType, count, ref rate, memHandle, options) : Cbw32.DInScan(boardNum, portType, count, ref rate, memHandle, options);
		}

		/// <summary>
		/// DOut sends a ushort and DOut32 a uint; the value is otherwise passed on untouched.
		/// </summary>
		public int DOut(int boardNum, int portType, ushort dataValue)
		{
			return m_is64Bit ? Cbw64.DOut(boardNum, portType, dataValue) : Cbw32.DOut(boardNum, portType, dataValue);
		}

		/// <summary>
		/// 32-bit form of DOut; the uint is passed by value, so values above int.MaxValue need no
		/// cast.
		/// </summary>
		public int DOut32(int boardNum, int portType, uint dataValue)
		{
			return m_is64Bit ? Cbw64.DOut32(boardNum, portType, dataValue) : Cbw32.DOut32(boardNum, portType, dataValue);
		}

		/// <summary>
		/// Output counterpart of DInScan with an identical parameter list.
		/// </summary>
		public int DOutScan(int boardNum, int portType, int count, ref int rate, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.DOutScan(boardNum, portType, count, ref rate, memHandle, options) : Cbw32.DOutScan(boardNum, portType, count, ref rate, memHandle, options);
		}

		/// <summary>
		/// Three parallel short arrays hold one entry per channel, and chanCount tells the driver
		/// how many entries to read; their lengths are not checked here. preTrigCount and
		/// totalCount go by ref next to rate.
		/// </summary>
		public int DaqInScan(int boardNum, short[] chanArray, short[] chanTypeArray, short[] gainArray, int chanCount, ref int rate, ref int preTrigCount, ref int totalCount, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.DaqInScan(boardNum, chanArray, chanTypeArray, gainArray, chanCount, ref rate, ref preTrigCount, ref totalCount, memHandle, options) : Cbw32.DaqInScan(boardNum, chanArray, chanTypeArray, gainArray, chanCount, ref rate, ref preTrigCount, ref totalCount, memHandle, options);
		}

		/// <summary>
		/// Unlike DaqInScan, the point count is passed by value, so only rate can come back
		/// changed.
		/// </summary>
		public int DaqOutScan(int boardNum, short[] chanArray, short[] chanTypeArray, short[] gainArray, int chanCount, ref int rate, int count, IntPtr memHandle, int options)
		{
			return m_is64Bit ? Cbw64.DaqOutScan(boardNum, chanArray, chanTypeArray, gainArray, chanCount, ref rate, count, memHandle, options) : Cbw32.DaqOutScan(boardNum, chanArray, chanTypeArray, gainArray, chanCount, ref rate, count, memHandle, options);
		}

		/// <summary>
		/// level and variance are 32-bit floats, so a double argument needs an explicit cast at the
		/// call site because C# has no implicit conversion from double to float.
		/// </summary>
		public int DaqSetTrigger(int boardNum, int trigSource, int trigSense, int trigChan, int chanType, int gain, float level, float variance, int trigEvent)
		{
			return m_is64Bit ? Cbw64.DaqSetTrigger(boardNum, trigSource, trigSense, trigChan, chanType, gain, level, variance, trigEvent) : Cbw32.DaqSetTrigger(boardNum, trigSource, trigSense, trigChan, chanType, gain, level, variance, trigEvent);
		}

		/// <summary>
		/// Four ints are passed by value, in this order, ahead of the ref int that receives the
		/// result.
		/// </summary>
		public int GetConfig(int infoType, int boardNum, int devNum, int configItem, ref int configVal)
		{
			return m_is64Bit ? Cbw64.GetConfig(infoType, boardNum, devNum, configItem, ref configVal) : Cbw32.GetConfig(infoType, boardNum, devNum, configItem, ref configVal);
		}

		/// <summary>
		/// configVal is both input and output: its length on entry sets the buffer size, and on
		/// return it is replaced by the driver's text. A null configVal throws
		/// NullReferenceException at .Length before the driver is called. The +1 leaves room for
		/// the terminating NUL, so a caller string of 63 characters gives a 64-char buffer.
		/// </summary>
		public int GetConfigString(int infoType, int boardNum, int devNum, int configItem, ref string configVal, ref int maxConfigLen)
		{
			// The driver fills a buffer as long as the caller's string.
			StringBuilder configValBuffer = new StringBuilder(configVal.Length + 1);
			// With no CharSet set, the StringBuilder is marshaled as an ANSI char buffer.
			// maxConfigLen is passed by ref beside it, so its value can also change.
			int errorCode = m_is64Bit ? Cbw64.GetConfigString(infoType, boardNum, devNum, configItem, configValBuffer, ref maxConfigLen) : Cbw32.GetConfigString(infoType, boardNum, devNum, configItem, configValBuffer, ref maxConfigLen);
			// ToString returns the text up to the NUL the driver wrote, so none of the padding
			// from the caller's original string remains.
			configVal = configValBuffer.ToString();
			// The caller's string has already been replaced at this point, whether the call
			// succeeded or not.
			return errorCode;
		}

		/// <summary>
		/// errCode is the code to describe, and the returned int is a separate code for this call.
		/// As with GetConfigString, errMsg's length on entry sets the buffer size, and a null
		/// errMsg throws before the driver is reached.
		/// </summary>
		public int GetErrMsg(int errCode, ref string errMsg)
		{
			// The driver fills a buffer as long as the caller's string.
			StringBuilder errMsgBuffer = new StringBuilder(errMsg.Length + 1);
			// Only the buffer goes to the driver, and the caller's string sets its size; for
			// example, a string of 255 characters gives 256 chars of capacity.
			int errorCode = m_is64Bit ? Cbw64.GetErrMsg(errCode, errMsgBuffer) : Cbw32.GetErrMsg(errCode, errMsgBuffer);
			// Copies back the text up to the NUL and replaces the caller's string, whether or not
			// the call succeeded.
			errMsg = errMsgBuffer.ToString();
			return errorCode;
		}

		/// <summary>
		/// status is passed by ref as the enum's underlying short, so that type must keep its size
		/// for the native write to fit. curCount and curIndex come back through ref ints.
		/// </summary>
		public int GetIOStatus(int boardNum, ref GalsarenDaq.Status status, ref int curCount, ref int curIndex, int functionType)
		{
			return m_is64Bit ? Cbw64.GetIOStatus(boardNum, ref status, ref curCount, ref curIndex, functionType) : Cbw32.GetIOStatus(boardNum, ref status, ref curCount, ref curIndex, functionType);
		}

		/// <summary>
		/// Four ints go in by value and two ref ints carry the results; SelectSignal below is the
		/// by-value counterpart without index.
		/// </summary>
		public int GetSignal(int boardNum, int direction, int signal, int index, ref int connection, ref int polarity)
		{
			return m_is64Bit ? Cbw64.GetSignal(boardNum, direction, signal, index, ref connection, ref polarity) : Cbw32.GetSignal(boardNum, direction, signal, index, ref connection, ref polarity);
		}

		/// <summary>
		/// tempValArray is marked [In, Out] on the extern, so the floats the driver writes end up
		/// in the caller's array. The two short arrays carry no direction attribute.
		/// </summary>
		public int GetTCValues(int boardNum, short[] chanArray, short[] chanTypeArray, int chanCount, IntPtr memHandle, int firstPoint, int count, int scale, float[] tempValArray)
		{
			return m_is64Bit ? Cbw64.GetTCValues(boardNum, chanArray, chanTypeArray, chanCount, memHandle, firstPoint, count, scale, tempValArray) : Cbw32.GetTCValues(boardNum, chanArray, chanTypeArray, chanCount, memHandle, firstPoint, count, scale, tempValArray);
		}

		/// <summary>
		/// The driver's int is returned unchanged; any narrowing to a byte is left to the caller.
		/// </summary>
		public int InByte(int boardNum, int portNum)
		{
			return m_is64Bit ? Cbw64.InByte(boardNum, portNum) : Cbw32.InByte(boardNum, portNum);
		}

		/// <summary>
		/// The file name is marshaled as an ANSI LPStr copy, so characters outside the system code
		/// page can be altered on the way to the driver.
		/// </summary>
		public int LoadConfig(string cfgFileName)
		{
			return m_is64Bit ? Cbw64.LoadConfig(cfgFileName) : Cbw32.LoadConfig(cfgFileName);
		}

		/// <summary>
		/// portVal is a full int rather than a byte, and no masking is done here.
		/// </summary>
		public int OutByte(int boardNum, int portNum, int portVal)
		{
			return m_is64Bit ? Cbw64.OutByte(boardNum, portNum, portVal) : Cbw32.OutByte(boardNum, portNum, portVal);
		}

		/// <summary>
		/// frequency, dutyCycle and initialDelay are ref doubles, so the caller's variables can
		/// hold different values after the call. pulseCount is a uint passed by value.
		/// </summary>
		public int PulseOutStart(int boardNum, int timerNum, ref double frequency, ref double dutyCycle, uint pulseCount, ref double initialDelay, int idleState, int options)
		{
			return m_is64Bit ? Cbw64.PulseOutStart(boardNum, timerNum, ref frequency, ref dutyCycle, pulseCount, ref initialDelay, idleState, options) : Cbw32.PulseOutStart(boardNum, timerNum, ref frequency, ref dutyCycle, pulseCount, ref initialDelay, idleState, options);
		}

		/// <summary>
		/// Takes only board and timer numbers; this class keeps no state from PulseOutStart.
		/// </summary>
		public int PulseOutStop(int boardNum, int timerNum)
		{
			return m_is64Bit ? Cbw64.PulseOutStop(boardNum, timerNum) : Cbw32.PulseOutStop(boardNum, timerNum);
		}

		/// <summary>
		/// Five ints passed by value, with no result besides the error code.
		/// </summary>
		public int SelectSignal(int boardNum, int direction, int signal, int connection, int polarity)
		{
			return m_is64Bit ? Cbw64.SelectSignal(boardNum, direction, signal, connection, polarity) : Cbw32.SelectSignal(boardNum, direction, signal, connection, polarity);
		}

		/// <summary>
		/// Write counterpart of GetConfig: the same four leading ints, then configVal by value
		/// instead of by ref.
		/// </summary>
		public int SetConfig(int infoType, int boardNum, int devNum, int configItem, int configVal)
		{
			return m_is64Bit ? Cbw64.SetConfig(infoType, boardNum, devNum, configItem, configVal) : Cbw32.SetConfig(infoType, boardNum, devNum, configItem, configVal);
		}

		/// <summary>
		/// The thresholds are 16-bit ushorts, so each can only be 0 to 65535.
		/// </summary>
		public int SetTrigger(int boardNum, int trigType, ushort lowThreshold, ushort highThreshold)
		{
			return m_is64Bit ? Cbw64.SetTrigger(boardNum, trigType, lowThreshold, highThreshold) : Cbw32.SetTrigger(boardNum, trigType, lowThreshold, highThreshold);
		}

		/// <summary>
		/// functionType is a plain int, as in GetIOStatus.
		/// </summary>
		public int StopIOBackground(int boardNum, int functionType)
		{
			return m_is64Bit ? Cbw64.StopIOBackground(boardNum, functionType) : Cbw32.StopIOBackground(boardNum, functionType);
		}

		/// <summary>
		/// tempValue is a 32-bit float out, unlike the double that VIn32 returns.
		/// </summary>
		public int TIn(int boardNum, int chan, int scale, out float tempValue, int options)
		{
			return m_is64Bit ? Cbw64.TIn(boardNum, chan, scale, out tempValue, options) : Cbw32.TIn(boardNum, chan, scale, out tempValue, options);
		}

		/// <summary>
		/// dataBuffer is a managed float array, not a memHandle buffer, and [In, Out] on the extern
		/// brings the driver's values back into it. No length is passed, so the array's size is not
		/// checked here.
		/// </summary>
		public int TInScan(int boardNum, int lowChan, int highChan, int scale, float[] dataBuffer, int options)
		{
			return m_is64Bit ? Cbw64.TInScan(boardNum, lowChan, highChan, scale, dataBuffer, options) : Cbw32.TInScan(boardNum, lowChan, highChan, scale, dataBuffer, options);
		}

		/// <summary>
		/// frequency is ref, so the caller's variable can come back changed.
		/// </summary>
		public int TimerOutStart(int boardNum, int timerNum, ref double frequency)
		{
			return m_is64Bit ? Cbw64.TimerOutStart(boardNum, timerNum, ref frequency) : Cbw32.TimerOutStart(boardNum, timerNum, ref frequency);
		}

		/// <summary>
		/// Takes the same board and timer numbers as TimerOutStart; no state is kept between the
		/// two calls.
		/// </summary>
		public int TimerOutStop(int boardNum, int timerNum)
		{
			return m_is64Bit ? Cbw64.TimerOutStop(boardNum, timerNum) : Cbw32.TimerOutStop(boardNum, timerNum);
		}

		/// <summary>
		/// Like AIn32, but the reading comes back as a double through out.
		/// </summary>
		public int VIn32(int boardNum, int chan, int range, out double dataValue, int options)
		{
			return m_is64Bit ? Cbw64.VIn32(boardNum, chan, range, out dataValue, options) : Cbw32.VIn32(boardNum, chan, range, out dataValue, options);
		}

		/// <summary>
		/// Copies from a native memHandle buffer into a managed ushort array. firstPoint and count
		/// are passed on without being checked against dataArray.Length.
		/// </summary>
		public int WinBufToArray_noncls(IntPtr memHandle, ushort[] dataArray, int firstPoint, int count)
		{
			return m_is64Bit ? Cbw64.WinBufToArray_noncls(memHandle, dataArray, firstPoint, count) : Cbw32.WinBufToArray_noncls(memHandle, dataArray, firstPoint, count);
		}

		/// <summary>
		/// Bindings to cbw64.dll, reached only when m_is64Bit is true. Its declarations must match
		/// Cbw32 one for one, because a signature changed in only one class would make the program
		/// behave differently depending on process bitness.
		/// </summary>
		private static class Cbw64
		{
			/// <summary>
			/// A bare file name, so the runtime looks for the library on the normal Windows DLL
			/// search path the first time any method here is called.
			/// </summary>
			private const string DllName = "cbw64.dll";

			/// <summary>
			/// EntryPoint names the export exactly, which lets the managed name carry the _noncls
			/// suffix while still binding cbAConvertPretrigData.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbAConvertPretrigData")]
			internal static extern int AConvertPretrigData_noncls(int boardNum, int preTrigCount, int totalCount, [In, Out] ushort[] adData, [In, Out] ushort[] chanTags);

			/// <summary>
			/// No CallingConvention is set, so the default Winapi applies; on 64-bit Windows that
			/// means the single x64 convention.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbAIn")]
			internal static extern int AIn(int boardNum, int chan, int range, out ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbAIn32")]
			internal static extern int AIn32(int boardNum, int chan, int range, out uint dataValue, int options);

			[DllImport(DllName, EntryPoint = "cbAInScan")]
			internal static extern int AInScan(int boardNum, int lowChan, int highChan, int count, ref int rate, int range, IntPtr memHandle, int options);

			/// <summary>
			/// Blittable short arrays are pinned for the call and passed as pointers without being
			/// copied.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbALoadQueue")]
			internal static extern int ALoadQueue(int boardNum, short[] chanArray, short[] gainArray, int count);

			[DllImport(DllName, EntryPoint = "cbAOut")]
			internal static extern int AOut(int boardNum, int chan, int range, ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbAOutScan")]
			internal static extern int AOutScan(int boardNum, int lowChan, int highChan, int count, ref int rate, int range, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbAPretrig")]
			internal static extern int APretrig(int boardNum, int lowChan, int highChan, ref int preTrigCount, ref int totalCount, ref int rate, int range, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbC7266Config")]
			internal static extern int C7266Config(int boardNum, int counterNum, int quadrature, int countingMode, int dataEncoding, int indexMode, int invertIndex, int flagPins, int gating);

			[DllImport(DllName, EntryPoint = "cbC9513Config")]
			internal static extern int C9513Config(int boardNum, int counterNum, int gateControl, int counterEdge, int countSource, int specialGate, int reload, int recycleMode, int bcdMode, int countDirection, int outputControl);

			[DllImport(DllName, EntryPoint = "cbCClear")]
			internal static extern int CClear(int boardNum, int counterNum);

			[DllImport(DllName, EntryPoint = "cbCConfigScan")]
			internal static extern int CConfigScan(int boardNum, int counterNum, int mode, int debounceTime, int debounceMode, int edgeDetection, int tickSize, int mapCounter);

			[DllImport(DllName, EntryPoint = "cbCFreqIn")]
			internal static extern int CFreqIn(int boardNum, int sigSource, int gateInterval, out ushort count, out int freq);

			[DllImport(DllName, EntryPoint = "cbCIn32")]
			internal static extern int CIn32(int boardNum, int counterNum, out int count);

			[DllImport(DllName, EntryPoint = "cbCIn64")]
			internal static extern int CIn64(int boardNum, int counterNum, out long count);

			[DllImport(DllName, EntryPoint = "cbCInScan")]
			internal static extern int CInScan(int boardNum, int firstCtr, int lastCtr, int count, ref int rate, IntPtr memHandle, uint options);

			[DllImport(DllName, EntryPoint = "cbCLoad")]
			internal static extern int CLoad(int boardNum, int regNum, uint loadValue);

			[DllImport(DllName, EntryPoint = "cbCLoad32")]
			internal static extern int CLoad32(int boardNum, int regNum, uint loadValue);

			[DllImport(DllName, EntryPoint = "cbCStatus")]
			internal static extern int CStatus(int boardNum, int counterNum, ref uint statusBits);

			[DllImport(DllName, EntryPoint = "cbDBitIn")]
			internal static extern int DBitIn(int boardNum, int portType, int bitNum, ref ushort bitValue);

			[DllImport(DllName, EntryPoint = "cbDBitOut")]
			internal static extern int DBitOut(int boardNum, int portType, int bitNum, ushort bitValue);

			[DllImport(DllName, EntryPoint = "cbDConfigBit")]
			internal static extern int DConfigBit(int boardNum, int portType, int bitNum, int direction);

			[DllImport(DllName, EntryPoint = "cbDConfigPort")]
			internal static extern int DConfigPort(int boardNum, int portType, int direction);

			[DllImport(DllName, EntryPoint = "cbDIn")]
			internal static extern int DIn(int boardNum, int portType, ref ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbDIn32")]
			internal static extern int DIn32(int boardNum, int portType, ref uint dataValue);

			[DllImport(DllName, EntryPoint = "cbDInScan")]
			internal static extern int DInScan(int boardNum, int portType, int count, ref int rate, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDOut")]
			internal static extern int DOut(int boardNum, int portType, ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbDOut32")]
			internal static extern int DOut32(int boardNum, int portType, uint dataValue);

			[DllImport(DllName, EntryPoint = "cbDOutScan")]
			internal static extern int DOutScan(int boardNum, int portType, int count, ref int rate, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDaqInScan")]
			internal static extern int DaqInScan(int boardNum, short[] chanArray, short[] chanTypeArray, short[] gainArray, int chanCount, ref int rate, ref int preTrigCount, ref int totalCount, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDaqOutScan")]
			internal static extern int DaqOutScan(int boardNum, short[] chanArray, short[] chanTypeArray, short[] gainArray, int chanCount, ref int rate, int count, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDaqSetTrigger")]
			internal static extern int DaqSetTrigger(int boardNum, int trigSource, int trigSense, int trigChan, int chanType, int gain, float level, float variance, int trigEvent);

			[DllImport(DllName, EntryPoint = "cbGetConfig")]
			internal static extern int GetConfig(int infoType, int boardNum, int devNum, int configItem, ref int configVal);

			/// <summary>
			/// With no CharSet given, the StringBuilder is marshaled as ANSI: the driver writes
			/// single-byte text, which the runtime converts back into a .NET string.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbGetConfigString")]
			internal static extern int GetConfigString(int infoType, int boardNum, int devNum, int configItem, StringBuilder configVal, ref int maxConfigLen);

			[DllImport(DllName, EntryPoint = "cbGetErrMsg")]
			internal static extern int GetErrMsg(int errCode, StringBuilder errMsg);

			/// <summary>
			/// The ref enum is passed as a pointer to its underlying value.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbGetIOStatus")]
			internal static extern int GetIOStatus(int boardNum, ref GalsarenDaq.Status status, ref int curCount, ref int curIndex, int functionType);

			[DllImport(DllName, EntryPoint = "cbGetSignal")]
			internal static extern int GetSignal(int boardNum, int direction, int signal, int index, ref int connection, ref int polarity);

			[DllImport(DllName, EntryPoint = "cbGetTCValues")]
			internal static extern int GetTCValues(int boardNum, short[] chanArray, short[] chanTypeArray, int chanCount, IntPtr memHandle, int firstPoint, int count, int scale, [In, Out] float[] tempValArray);

			[DllImport(DllName, EntryPoint = "cbInByte")]
			internal static extern int InByte(int boardNum, int portNum);

			/// <summary>
			/// LPStr makes the ANSI conversion explicit for this one string argument.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbLoadConfig")]
			internal static extern int LoadConfig([MarshalAs(UnmanagedType.LPStr)] string cfgFileName);

			[DllImport(DllName, EntryPoint = "cbOutByte")]
			internal static extern int OutByte(int boardNum, int portNum, int portVal);

			[DllImport(DllName, EntryPoint = "cbPulseOutStart")]
			internal static extern int PulseOutStart(int boardNum, int timerNum, ref double frequency, ref double dutyCycle, uint pulseCount, ref double initialDelay, int idleState, int options);

			[DllImport(DllName, EntryPoint = "cbPulseOutStop")]
			internal static extern int PulseOutStop(int boardNum, int timerNum);

			[DllImport(DllName, EntryPoint = "cbSelectSignal")]
			internal static extern int SelectSignal(int boardNum, int direction, int signal, int connection, int polarity);

			[DllImport(DllName, EntryPoint = "cbSetConfig")]
			internal static extern int SetConfig(int infoType, int boardNum, int devNum, int configItem, int configVal);

			[DllImport(DllName, EntryPoint = "cbSetTrigger")]
			internal static extern int SetTrigger(int boardNum, int trigType, ushort lowThreshold, ushort highThreshold);

			[DllImport(DllName, EntryPoint = "cbStopIOBackground")]
			internal static extern int StopIOBackground(int boardNum, int functionType);

			[DllImport(DllName, EntryPoint = "cbTIn")]
			internal static extern int TIn(int boardNum, int chan, int scale, out float tempValue, int options);

			[DllImport(DllName, EntryPoint = "cbTInScan")]
			internal static extern int TInScan(int boardNum, int lowChan, int highChan, int scale, [In, Out] float[] dataBuffer, int options);

			[DllImport(DllName, EntryPoint = "cbTimerOutStart")]
			internal static extern int TimerOutStart(int boardNum, int timerNum, ref double frequency);

			[DllImport(DllName, EntryPoint = "cbTimerOutStop")]
			internal static extern int TimerOutStop(int boardNum, int timerNum);

			[DllImport(DllName, EntryPoint = "cbVIn32")]
			internal static extern int VIn32(int boardNum, int chan, int range, out double dataValue, int options);

			/// <summary>
			/// The managed array is marshaled as a pointer to its elements, and [In, Out] makes the
			/// driver's writes visible after the call.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbWinBufToArray")]
			internal static extern int WinBufToArray_noncls(IntPtr memHandle, [In, Out] ushort[] dataArray, int firstPoint, int count);
		}

		/// <summary>
		/// The same exports bound from cbw32.dll, used only in a 32-bit process.
		/// </summary>
		private static class Cbw32
		{
			/// <summary>
			/// Only this constant differs from Cbw64; every declaration below must stay in step
			/// with that class.
			/// </summary>
			private const string DllName = "cbw32.dll";

			/// <summary>
			/// With no CallingConvention set, the default Winapi applies, which on 32-bit Windows
			/// is stdcall; an export built with a different convention would need that set here.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbAConvertPretrigData")]
			internal static extern int AConvertPretrigData_noncls(int boardNum, int preTrigCount, int totalCount, [In, Out] ushort[] adData, [In, Out] ushort[] chanTags);

			[DllImport(DllName, EntryPoint = "cbAIn")]
			internal static extern int AIn(int boardNum, int chan, int range, out ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbAIn32")]
			internal static extern int AIn32(int boardNum, int chan, int range, out uint dataValue, int options);

			[DllImport(DllName, EntryPoint = "cbAInScan")]
			internal static extern int AInScan(int boardNum, int lowChan, int highChan, int count, ref int rate, int range, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbALoadQueue")]
			internal static extern int ALoadQueue(int boardNum, short[] chanArray, short[] gainArray, int count);

			[DllImport(DllName, EntryPoint = "cbAOut")]
			internal static extern int AOut(int boardNum, int chan, int range, ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbAOutScan")]
			internal static extern int AOutScan(int boardNum, int lowChan, int highChan, int count, ref int rate, int range, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbAPretrig")]
			internal static extern int APretrig(int boardNum, int lowChan, int highChan, ref int preTrigCount, ref int totalCount, ref int rate, int range, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbC7266Config")]
			internal static extern int C7266Config(int boardNum, int counterNum, int quadrature, int countingMode, int dataEncoding, int indexMode, int invertIndex, int flagPins, int gating);

			[DllImport(DllName, EntryPoint = "cbC9513Config")]
			internal static extern int C9513Config(int boardNum, int counterNum, int gateControl, int counterEdge, int countSource, int specialGate, int reload, int recycleMode, int bcdMode, int countDirection, int outputControl);

			[DllImport(DllName, EntryPoint = "cbCClear")]
			internal static extern int CClear(int boardNum, int counterNum);

			[DllImport(DllName, EntryPoint = "cbCConfigScan")]
			internal static extern int CConfigScan(int boardNum, int counterNum, int mode, int debounceTime, int debounceMode, int edgeDetection, int tickSize, int mapCounter);

			[DllImport(DllName, EntryPoint = "cbCFreqIn")]
			internal static extern int CFreqIn(int boardNum, int sigSource, int gateInterval, out ushort count, out int freq);

			[DllImport(DllName, EntryPoint = "cbCIn32")]
			internal static extern int CIn32(int boardNum, int counterNum, out int count);

			[DllImport(DllName, EntryPoint = "cbCIn64")]
			internal static extern int CIn64(int boardNum, int counterNum, out long count);

			/// <summary>
			/// options is uint here too, matching the CInScan wrapper.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbCInScan")]
			internal static extern int CInScan(int boardNum, int firstCtr, int lastCtr, int count, ref int rate, IntPtr memHandle, uint options);

			[DllImport(DllName, EntryPoint = "cbCLoad")]
			internal static extern int CLoad(int boardNum, int regNum, uint loadValue);

			[DllImport(DllName, EntryPoint = "cbCLoad32")]
			internal static extern int CLoad32(int boardNum, int regNum, uint loadValue);

			[DllImport(DllName, EntryPoint = "cbCStatus")]
			internal static extern int CStatus(int boardNum, int counterNum, ref uint statusBits);

			[DllImport(DllName, EntryPoint = "cbDBitIn")]
			internal static extern int DBitIn(int boardNum, int portType, int bitNum, ref ushort bitValue);

			[DllImport(DllName, EntryPoint = "cbDBitOut")]
			internal static extern int DBitOut(int boardNum, int portType, int bitNum, ushort bitValue);

			[DllImport(DllName, EntryPoint = "cbDConfigBit")]
			internal static extern int DConfigBit(int boardNum, int portType, int bitNum, int direction);

			[DllImport(DllName, EntryPoint = "cbDConfigPort")]
			internal static extern int DConfigPort(int boardNum, int portType, int direction);

			[DllImport(DllName, EntryPoint = "cbDIn")]
			internal static extern int DIn(int boardNum, int portType, ref ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbDIn32")]
			internal static extern int DIn32(int boardNum, int portType, ref uint dataValue);

			[DllImport(DllName, EntryPoint = "cbDInScan")]
			internal static extern int DInScan(int boardNum, int portType, int count, ref int rate, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDOut")]
			internal static extern int DOut(int boardNum, int portType, ushort dataValue);

			[DllImport(DllName, EntryPoint = "cbDOut32")]
			internal static extern int DOut32(int boardNum, int portType, uint dataValue);

			[DllImport(DllName, EntryPoint = "cbDOutScan")]
			internal static extern int DOutScan(int boardNum, int portType, int count, ref int rate, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDaqInScan")]
			internal static extern int DaqInScan(int boardNum, short[] chanArray, short[] chanTypeArray, short[] gainArray, int chanCount, ref int rate, ref int preTrigCount, ref int totalCount, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDaqOutScan")]
			internal static extern int DaqOutScan(int boardNum, short[] chanArray, short[] chanTypeArray, short[] gainArray, int chanCount, ref int rate, int count, IntPtr memHandle, int options);

			[DllImport(DllName, EntryPoint = "cbDaqSetTrigger")]
			internal static extern int DaqSetTrigger(int boardNum, int trigSource, int trigSense, int trigChan, int chanType, int gain, float level, float variance, int trigEvent);

			[DllImport(DllName, EntryPoint = "cbGetConfig")]
			internal static extern int GetConfig(int infoType, int boardNum, int devNum, int configItem, ref int configVal);

			/// <summary>
			/// An ANSI StringBuilder buffer, as in the Cbw64 declaration.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbGetConfigString")]
			internal static extern int GetConfigString(int infoType, int boardNum, int devNum, int configItem, StringBuilder configVal, ref int maxConfigLen);

			[DllImport(DllName, EntryPoint = "cbGetErrMsg")]
			internal static extern int GetErrMsg(int errCode, StringBuilder errMsg);

			[DllImport(DllName, EntryPoint = "cbGetIOStatus")]
			internal static extern int GetIOStatus(int boardNum, ref GalsarenDaq.Status status, ref int curCount, ref int curIndex, int functionType);

			[DllImport(DllName, EntryPoint = "cbGetSignal")]
			internal static extern int GetSignal(int boardNum, int direction, int signal, int index, ref int connection, ref int polarity);

			[DllImport(DllName, EntryPoint = "cbGetTCValues")]
			internal static extern int GetTCValues(int boardNum, short[] chanArray, short[] chanTypeArray, int chanCount, IntPtr memHandle, int firstPoint, int count, int scale, [In, Out] float[] tempValArray);

			[DllImport(DllName, EntryPoint = "cbInByte")]
			internal static extern int InByte(int boardNum, int portNum);

			/// <summary>
			/// As in Cbw64, the file name is converted to an ANSI copy that lasts for the duration
			/// of the call.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbLoadConfig")]
			internal static extern int LoadConfig([MarshalAs(UnmanagedType.LPStr)] string cfgFileName);

			[DllImport(DllName, EntryPoint = "cbOutByte")]
			internal static extern int OutByte(int boardNum, int portNum, int portVal);

			[DllImport(DllName, EntryPoint = "cbPulseOutStart")]
			internal static extern int PulseOutStart(int boardNum, int timerNum, ref double frequency, ref double dutyCycle, uint pulseCount, ref double initialDelay, int idleState, int options);

			[DllImport(DllName, EntryPoint = "cbPulseOutStop")]
			internal static extern int PulseOutStop(int boardNum, int timerNum);

			[DllImport(DllName, EntryPoint = "cbSelectSignal")]
			internal static extern int SelectSignal(int boardNum, int direction, int signal, int connection, int polarity);

			[DllImport(DllName, EntryPoint = "cbSetConfig")]
			internal static extern int SetConfig(int infoType, int boardNum, int devNum, int configItem, int configVal);

			[DllImport(DllName, EntryPoint = "cbSetTrigger")]
			internal static extern int SetTrigger(int boardNum, int trigType, ushort lowThreshold, ushort highThreshold);

			[DllImport(DllName, EntryPoint = "cbStopIOBackground")]
			internal static extern int StopIOBackground(int boardNum, int functionType);

			[DllImport(DllName, EntryPoint = "cbTIn")]
			internal static extern int TIn(int boardNum, int chan, int scale, out float tempValue, int options);

			[DllImport(DllName, EntryPoint = "cbTInScan")]
			internal static extern int TInScan(int boardNum, int lowChan, int highChan, int scale, [In, Out] float[] dataBuffer, int options);

			[DllImport(DllName, EntryPoint = "cbTimerOutStart")]
			internal static extern int TimerOutStart(int boardNum, int timerNum, ref double frequency);

			[DllImport(DllName, EntryPoint = "cbTimerOutStop")]
			internal static extern int TimerOutStop(int boardNum, int timerNum);

			[DllImport(DllName, EntryPoint = "cbVIn32")]
			internal static extern int VIn32(int boardNum, int chan, int range, out double dataValue, int options);

			/// <summary>
			/// Last export: like its Cbw64 twin, it binds cbWinBufToArray under the _noncls managed
			/// name.
			/// </summary>
			[DllImport(DllName, EntryPoint = "cbWinBufToArray")]
			internal static extern int WinBufToArray_noncls(IntPtr memHandle, [In, Out] ushort[] dataArray, int firstPoint, int count);
		}
	}
}
