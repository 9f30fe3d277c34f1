/*
 * Wraps the native data-acquisition calls reached through CbwApi.Instance and
 * DaqDevInfoApi.Instance in internal methods that each return an int status code. The status
 * starts as NoErrors and is then replaced by whatever the native call returns. The one exception
 * is ReadByteFromRegister, which returns the register value itself. Callers get the shared object
 * from GetULSynchronizer; it has no instance fields, so it adds no state between calls. Several
 * methods widen or narrow the native output types before copying them to the caller's out or ref
 * parameter. Scan methods pass memory handles and rate variables straight through.
 */
using System;
using System.Runtime.InteropServices;

namespace EvbeTix
{
    /// <summary>
    /// This class is to synchronize the thread-safe external function in UL.NET.
    /// </summary>
    public class ULSynchronizer
    {
        ///<summary>Instance variable of the ULSynchronizer class.</summary>
        internal static ULSynchronizer m_ulSyncronizer;

        ///<summary>Constructs an object for the ULSynchronizer class.</summary>
        protected ULSynchronizer()
        {
            
        }

        /// <summary>Gets the function APIs by a managed class.</summary> 
        /// <returns>A ULSynchronizer instance reference for the caller to call external functions.</returns>      
        public static ULSynchronizer GetULSynchronizer()
        {
            // The first call creates the object and stores it in the static field; every later
            // call returns that same object. The field is internal, so other code in the assembly
            // can also read or replace it.
            if (m_ulSyncronizer == null)
            {
                m_ulSyncronizer = new ULSynchronizer();
            }
            return m_ulSyncronizer;
        }

        #region P/Invokes of cbw.dll

        /// <summary>
        /// The native call fills a ushort, and this method widens it to long. A reading of 65535
        /// comes back as 65535, never negative. The NoErrors start value here and in the methods
        /// below is always overwritten by the native return value.
        /// </summary>
        internal int AIn(int deviceID, int channelNumber, int gain, out long value)
         {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            ushort dataValue = 0;

            retVal = CbwApi.Instance.AIn(deviceID, channelNumber, gain, out dataValue);
            value = dataValue;
            return retVal;
        }

        /// <summary>
        /// The native call fills a uint, which widens to long without losing sign. For example,
        /// 4294967295 stays 4294967295. The options enum is cast to int for the call.
        /// </summary>
        internal int AIn32(int deviceID, int channelNumber, int gain, out long value, GalsarenDaq.Options options)
        {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            uint dataValue;

            retVal = CbwApi.Instance.AIn32(deviceID, channelNumber, gain, out dataValue, (int)options);
            value = dataValue;
            return retVal;
        }

        /// <summary>
        /// Reads a port into a ushort and widens it to int, so the caller's value always falls
        /// between 0 and 65535 when the call fills it.
        /// </summary>
        internal int DIn(int deviceID, int portNum, ref int value)
        {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            ushort dataValue = 0;

            retVal = CbwApi.Instance.DIn(deviceID, portNum, ref dataValue);
            value = dataValue;
            return retVal;
        }

        /// <summary>
        /// The uint result is cast to int, which is unchecked by default. Port values above
        /// int.MaxValue therefore come back negative: 0xFFFFFFFF becomes -1. Code that masks bits
        /// should reinterpret the value as uint.
        /// </summary>
        internal int DIn32(int deviceID, int portNum, ref int value)
        {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            uint dataValue = 0;
           
            retVal = CbwApi.Instance.DIn32(deviceID, portNum, ref dataValue);
            value = (int)dataValue;
            return retVal;            
        }
        
        /// <summary>
        /// A single bit is read into a ushort and copied to the caller's int. Any nonzero value the
        /// native side writes is passed on unchanged.
        /// </summary>
        internal int DBitIn(int deviceID, int portNum, int bitNum, ref int value)
        {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            ushort dataValue = 0;

            retVal = CbwApi.Instance.DBitIn(deviceID, portNum, bitNum, ref dataValue);
            value = dataValue;
            return retVal;
        }

        /// <summary>
        /// Despite the short name, this calls the 32-bit counter read, and the int result is copied
        /// into the caller's ref parameter.
        /// </summary>
        internal int CIn(int deviceID, int counterNumber, ref int value)
        {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            int dataValue = 0;

            retVal = CbwApi.Instance.CIn32(deviceID, counterNumber, out dataValue);
            value = dataValue;
            return retVal;
        }

        /// <summary>
        /// Reads a 64-bit counter, and the value passes through as long with no narrowing.
        /// </summary>
        internal int CIn64(int deviceID, int counterNumber, ref long value)
        {
            int retVal = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            long dataValue = 0;

            retVal = CbwApi.Instance.CIn64(deviceID, counterNumber, out dataValue);
            value = dataValue;
            return retVal;
        }

		/// <summary>
		/// Both out parameters are filled directly by the native call, with no conversion in
		/// between.
		/// </summary>
		internal int CFreqIn(int deviceID, int signalSource, int gateInterval, out ushort count, out int frequency)
		{
			int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
			errorCode = (int)CbwApi.Instance.CFreqIn(deviceID, signalSource, gateInterval, out count, out frequency);
			return errorCode;
		}
        
        /// <summary>
        /// This is the only wrapper that casts its options enum to uint instead of int before the
        /// call. daqScanRate is passed by ref, so the caller's variable holds whatever rate the
        /// native call writes back.
        /// </summary>
        internal int CiScan(int deviceID, int firstChannel, int lastChannel, int count, ref int daqScanRate, IntPtr memoryHandle, GalsarenDaq.Options options)
        {
			int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.CInScan(deviceID, firstChannel, lastChannel, count, ref daqScanRate,
				memoryHandle, (uint)options);
			return errorCode;
        }

        /// <summary>
        /// The caller's float array is handed to the native call as is. There is no copy and no
        /// length check here, so its size must suit the channel range firstChannel..lastChannel.
        /// </summary>
        internal int TiScan(int deviceID, int firstChannel, int lastChannel, int scale, float[] values, GalsarenDaq.TinOptions options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.TInScan(deviceID, firstChannel, lastChannel, scale, values, (int)options);
            return errorCode;
        }

        /// <summary>
        /// The temperature is written straight into the out parameter, and the TinOptions enum is
        /// cast to int.
        /// </summary>
        internal int Tin(int deviceID, int channel, int scale, out float value, GalsarenDaq.TinOptions options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.TIn(deviceID, channel, scale, out value, (int)options);
            return errorCode;
        }

        /// <summary>
        /// The native call returns a double, which is narrowed to float. Precision beyond about
        /// seven significant digits is lost. For example, 1.23456789 V is returned as roughly
        /// 1.234568 V.
        /// </summary>
        internal int Vin(int deviceID, int channel, int scale, out float value, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            double voltageValue = 0;
            errorCode = (int)CbwApi.Instance.VIn32(deviceID, channel, scale, out voltageValue, (int)options);
            value = (float)voltageValue;
            return errorCode;
        }

        /// <summary>
        /// Casts the direction enum to int so it can be passed to the native port configuration.
        /// </summary>
        internal int DConfigPort(int deviceID, int port, GalsarenDaq.Direction direction)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DConfigPort(deviceID, port, (int)direction);
            return errorCode;
        }

        /// <summary>
        /// Works like DConfigPort but for a single bit within the port.
        /// </summary>
        internal int DConfigBit(int deviceID, int port, int bit, GalsarenDaq.Direction direction)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DConfigBit(deviceID, port, bit, (int)direction);
            return errorCode;
        }

        /// <summary>
        /// Writes a 16-bit value to a port. The return code is the only sign of success.
        /// </summary>
        internal int DOut(int deviceID, int portNum, ushort portValue)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DOut(deviceID, portNum, (ushort)portValue);
            return errorCode;
        }

        /// <summary>
        /// Writes a 32-bit value to a port and passes the uint through unchanged.
        /// </summary>
        internal int DOut32(int deviceID, int portNum, uint portValue)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DOut32(deviceID, portNum, (uint)portValue);
            return errorCode;
        }

        /// <summary>
        /// Sets one bit of a port, using the bit index and the value given.
        /// </summary>
        internal int DBitOut(int deviceID, int portNum, int bitNum, ushort portValue)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DBitOut(deviceID, portNum, bitNum, (ushort)portValue);
            return errorCode;
        }

        /// <summary>
        /// Passes the memory handle and scale through and casts options to int. daqScanRate comes
        /// back through ref with whatever the native side writes.
        /// </summary>
        internal int AiScan(int deviceID, int firstChannel, int lastChannel, int count, ref int daqScanRate, int scale, IntPtr memoryHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.AInScan(deviceID, firstChannel, lastChannel, count, ref daqScanRate, scale, memoryHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// preTrigCount, totalCount and daqScanRate are all passed by ref, so the caller's three
        /// variables may all be changed by the native call.
        /// </summary>
        internal int APretrig(int deviceID, int firstChannel, int lastChannel, ref int preTrigCount, ref int totalCount, ref int daqScanRate, int scale, IntPtr memoryHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.APretrig(deviceID, firstChannel, lastChannel, ref preTrigCount, ref totalCount, ref daqScanRate, scale, memoryHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// Output counterpart of AiScan. channelCount is passed in the count position of AOutScan.
        /// </summary>
        internal int AoScan(int deviceID, int firstChannel, int lastChannel, int channelCount, ref int daqScanRate, int scale, IntPtr memoryHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.AOutScan(deviceID, firstChannel, lastChannel, channelCount, ref daqScanRate, scale, memoryHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// Writes a single ushort DAC code to one channel at the given scale.
        /// </summary>
        internal int AoOut(int deviceID, int channel, int scale, ushort dacValue)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.AOut(deviceID, channel, scale, dacValue);
            return errorCode;
        }

        /// <summary>
        /// Digital input scan into the buffer behind memoryHandle, with the rate passed back by
        /// ref.
        /// </summary>
        internal int DiScan(int deviceID, int portNum, int count, ref int daqScanRate, IntPtr memoryHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DInScan(deviceID, portNum, count, ref daqScanRate, memoryHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// Digital output scan from the buffer behind memoryHandle, with the same ref rate handling
        /// as DiScan.
        /// </summary>
        internal int DoScan(int deviceID, int portNum, int count, ref int daqScanRate, IntPtr memoryHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DOutScan(deviceID, portNum, count, ref daqScanRate, memoryHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// status, currentCount and currentIndex all come back through ref from GetIOStatus. The
        /// functionType enum selects which background operation is queried and is cast to int.
        /// </summary>
        internal int GetStatus(int deviceID, ref GalsarenDaq.Status status, ref int currentCount, ref int currentIndex, GalsarenDaq.FunctionType functionType)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.GetIOStatus(deviceID, ref status, ref currentCount, ref currentIndex, (int)functionType);
            int unused = currentCount;  // for suppressing compiler warning

			return errorCode;
        }

        /// <summary>
        /// Loads a counter register with an unsigned value. The native return is assigned without a
        /// cast because it is already int.
        /// </summary>
        internal int CLoad(int deviceID, int regNum, uint loadValue)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = CbwApi.Instance.CLoad(deviceID, regNum, loadValue);
            return errorCode;
        }

        /// <summary>
        /// Writes a byte value to the register at the given offset and returns the native status.
        /// </summary>
        internal int WriteByteToRegister(int deviceID, int regOffset, int regValue)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = CbwApi.Instance.OutByte(deviceID, regOffset, regValue);
            return errorCode;
        }

        /// <summary>
        /// Unlike every other wrapper, this returns the byte read from the register, not an error
        /// code. A caller cannot tell a read failure apart from a register that holds a valid
        /// value.
        /// </summary>
        internal int ReadByteFromRegister(int deviceID, int regOffset)
        {
            int registerValue = 0;
            registerValue = CbwApi.Instance.InByte(deviceID, regOffset);
            return registerValue;
        }

        /// <summary>
        /// Copies count points, starting at startPoint, from the buffer behind memHandle into
        /// dataArray. The array is passed without a length check here.
        /// </summary>
        internal int WinBufToArray(IntPtr memHandle, ushort[] dataArray, int startPoint, int count)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = CbwApi.Instance.WinBufToArray_noncls(memHandle, dataArray, startPoint, count);
            return errorCode;
        }

        /// <summary>
        /// pretrigCount and totalCount are passed by value here, so any counts changed by APretrig
        /// must already be in the caller's variables.
        /// </summary>
        internal int ConvertPretrigData(int deviceID, int pretrigCount, int totalCount, ushort[] pretrigData, ushort[] chanTags)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = CbwApi.Instance.AConvertPretrigData_noncls(deviceID, pretrigCount, totalCount, pretrigData, chanTags);
            return errorCode;
        }

        /// <summary>
        /// frequency is passed by ref, so the caller's variable holds whatever frequency the native
        /// call writes back.
        /// </summary>
        internal int TimerOutStart(int deviceID, int timerNum, ref double frequency)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.TimerOutStart(deviceID, timerNum, ref frequency);
            return errorCode;
        }

        /// <summary>
        /// Stops the timer numbered timerNum that TimerOutStart started.
        /// </summary>
        internal int TimerOutStop(int deviceID, int timerNum)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.TimerOutStop(deviceID, timerNum);
            return errorCode;
        }
        #endregion P/Invokes of cbw.dll

        #region P/Invokes of DaqDeviceIAp.dll

        /// <summary>
        /// This and the boolean Config9513 overload go to DaqDevInfoApi instead of CbwApi. The
        /// seven arguments are forwarded in order.
        /// </summary>
        internal int Init9513(int deviceID, int chipNum, int foutDiv, int foutSrc, int compate1, int compare2, int tod)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)DaqDevInfoApi.Instance.Init9513Counter(deviceID, chipNum, foutDiv, foutSrc, compate1, compare2, tod);
            return errorCode;
        }

        /// <summary>
        /// Overload resolution decides the target: this five-argument form with two bools reaches
        /// DaqDevInfoApi, and the eleven-argument form below reaches CbwApi.C9513Config.
        /// </summary>
        internal int Config9513(int deviceID, int counterNum, int countSource, bool outputEnabled, bool recycle)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)DaqDevInfoApi.Instance.Config9513Counter(deviceID, counterNum, countSource, outputEnabled, recycle);
            return errorCode;
        }

        #endregion P/Invokes of DaqDeviceIAp.dll

        #region P/Invokes of cbDaqPlus.dll

        /// <summary>
        /// Each mode setting is forwarded positionally to C9513Config, so the argument order must
        /// match that call exactly.
        /// </summary>
        internal int Config9513(int deviceID, int counterNumber, int gateControl, int counterEdge, int countSource, int specialGate,
                   int reload, int recycleMode, int BCDMode, int countDirection, int outputControl)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
			errorCode = (int)CbwApi.Instance.C9513Config(deviceID, counterNumber, gateControl,
				counterEdge, countSource, specialGate, reload, recycleMode, BCDMode,
				countDirection, outputControl);
            return errorCode;
        }

        /// <summary>
        /// All nine settings are passed as plain ints, in this order, to C7266Config, with no range
        /// checking here.
        /// </summary>
        internal int Config7266(
            int deviceID,
            int counterNumber,
            int quadMode,
            int countingMode,
            int dataEncoding,
            int indexMode,
            int invertIndex,
            int flagPins,
            int gating)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.C7266Config(deviceID, counterNumber, quadMode, countingMode,
                dataEncoding, indexMode, invertIndex, flagPins, gating);
			return errorCode;
        }

        /// <summary>
        /// status is a ref UInt32 and receives the value the native call writes.
        /// </summary>
        internal int CStatus(int deviceID, int counterNumber, ref UInt32 status)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.CStatus(deviceID, counterNumber, ref status);
            return errorCode;
        }

        #endregion P/Invokes of cbDaqPlus.dll

        #region P/Invokes of cbDOx.dll

        /// <summary>
        /// The three 8254 wrappers all go to DaqDevInfoApi, each taking only a device and counter
        /// number.
        /// </summary>
        internal int Config8254(int deviceID, int counterNum)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)DaqDevInfoApi.Instance.Config8254Counter(deviceID, counterNum);
            return errorCode;
        }

        /// <summary>
        /// Differs from Config8254 only in which DaqDevInfoApi method it calls.
        /// </summary>
        internal int Config8254ForSquareWave(int deviceID, int counterNum)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)DaqDevInfoApi.Instance.Config8254CounterForSquareWave(deviceID, counterNum);
            return errorCode;
        }

        /// <summary>
        /// Calls DaqDevInfoApi's stop routine for the counter numbered counterNum.
        /// </summary>
        internal int Stop8254Counter(int deviceID, int counterNum)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)DaqDevInfoApi.Instance.Stop8254Counter(deviceID, counterNum);
            return errorCode;
        }

        #endregion P/Invokes of cbDOx.dll

        #region P/Invokes of cbw32.dll

        /// <summary>
        /// channQueue and scaleQueue are paired by index, and count says how many entries the
        /// native call uses.
        /// </summary>
        internal int LoadQueue(int deviceID, short[] channQueue, short[] scaleQueue, int count)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.ALoadQueue(deviceID, channQueue, scaleQueue, count);
            return errorCode;
        }

        /// <summary>
        /// Both thresholds are passed as ushort codes, not as engineering units.
        /// </summary>
        internal int SetTrigger(int deviceID, int trigType, ushort lowThreshold, ushort highThreshold)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.SetTrigger(deviceID, trigType, lowThreshold, highThreshold);
            return errorCode;
        }

        /// <summary>
        /// level and variance are passed as floats, and every other setting is passed as an int.
        /// </summary>
        internal int SetDaqTrigger(int deviceID, int trigSource, int trigSense, int trigChan, int chanType, int gain, float level, float variance, int trigEvent)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DaqSetTrigger(
				deviceID, trigSource, trigSense, trigChan, chanType, gain, level, variance, trigEvent);
            return errorCode;
        }

        /// <summary>
        /// The Direction and Signal enums are cast to int before being passed to SelectSignal.
        /// </summary>
        internal int SelectSignal(int deviceID,
			[MarshalAs(UnmanagedType.I4)]GalsarenDaq.Direction direction,
			[MarshalAs(UnmanagedType.I4)]GalsarenDaq.Signal signal, int connection,
			int polarity)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.SelectSignal(deviceID, (int)direction, (int)signal, connection, polarity);
            return errorCode;
        }

        /// <summary>
        /// connection and polarity are passed by ref, so the caller's variables receive the values
        /// the native call writes for the given index.
        /// </summary>
        internal int GetSignal(int deviceID,
			[MarshalAs(UnmanagedType.I4)]GalsarenDaq.Direction direction,
            [MarshalAs(UnmanagedType.I4)]GalsarenDaq.Signal signal, int index, ref int connection, ref int polarity)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.GetSignal(deviceID, (int)direction, (int)signal, index, ref connection, ref polarity);
            return errorCode;
        }

        /// <summary>
        /// functionType selects which background operation to stop, and the enum is cast to int.
        /// </summary>
        internal int StopBackground(int deviceID, [MarshalAs(UnmanagedType.I4)] GalsarenDaq.FunctionType functionType)
		{
			int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.StopIOBackground(deviceID, (int)functionType);
			return errorCode;
		}

        /// <summary>
        /// Clears the counter numbered counterNumber through CClear.
        /// </summary>
        internal int CClear(int deviceID, int counterNumber)
        {
			int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
			errorCode = (int)CbwApi.Instance.CClear(deviceID, counterNumber);
			return errorCode;
        }

        /// <summary>
        /// The three short arrays are matched by index over channelCount entries. rate,
        /// preTrigCount and totalCount can all be rewritten by the native call.
        /// </summary>
        internal int DaqInScan(int deviceID, short[] channelArray, short[] channelTypeArray, short[] channelGainArray,
            int channelCount, ref int rate, ref int preTrigCount, ref int totalCount, IntPtr memHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DaqInScan(deviceID, channelArray, channelTypeArray,
                channelGainArray, channelCount, ref rate, ref preTrigCount, ref totalCount,
                memHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// Unlike DaqInScan, totalCount is passed by value here, and only rate comes back by ref.
        /// </summary>
        internal int DaqOutScan(int deviceID, short[] channelArray, short[] channelTypeArray, short[] channelGainArray,
            int channelCount, ref int rate, int totalCount, IntPtr memHandle, GalsarenDaq.Options options)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.DaqOutScan(deviceID, channelArray, channelTypeArray,
                channelGainArray, channelCount, ref rate, totalCount, memHandle, (int)options);
            return errorCode;
        }

        /// <summary>
        /// counterNumber is a short in this signature. The remaining settings are forwarded as ints
        /// in the order CConfigScan expects.
        /// </summary>
        internal int CConfigScan(int deviceID, short counterNumber, int mode, int debounceTime, int debounceTrigger,
            int edge, int tickSize, int mapCounter)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.CConfigScan(deviceID, counterNumber, mode, debounceTime, debounceTrigger, edge, tickSize, mapCounter);
            return errorCode;
        }

        /// <summary>
        /// Reads count points from the buffer behind memHandle, starting at firstPoint, and writes
        /// the results into tempValueArray. Channel layout comes from the two short arrays.
        /// </summary>
        internal int GetTCValues(int deviceID, short[] channelArray, short[] channelTypeArray,
                  int channelCount, IntPtr memHandle, int firstPoint, int count, int scale, float[] tempValueArray)
        {
            int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
            errorCode = (int)CbwApi.Instance.GetTCValues(deviceID, channelArray, channelTypeArray,
                channelCount, memHandle, firstPoint, count, scale, tempValueArray);
            return errorCode;
        }

        /// <summary>
        /// frequency, dutyCycle and initialDelay are all passed by ref. options is already an int
        /// here, not an enum like in the other wrappers.
        /// </summary>
        internal int PulseOutStart(int deviceID, int timerNum, ref Double frequency, ref Double dutyCycle, uint pulseCount, ref Double initialDelay, int idleState, int options)
		{
			int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
			errorCode = (int)CbwApi.Instance.PulseOutStart(deviceID, timerNum, ref frequency, ref  dutyCycle, pulseCount, ref initialDelay,
				idleState, options);
			return errorCode;
		}

		/// <summary>
		/// Stops pulse output on the timer numbered timerNum.
		/// </summary>
		internal int PulseOutStop(int deviceID, int timerNum)
		{
			int errorCode = (int)MccDaq.ErrorInfo.ErrorCode.NoErrors;
			errorCode = (int)CbwApi.Instance.PulseOutStop(deviceID, timerNum);
			return errorCode;
		}
		#endregion P/Invokes of cbw32.dll
    }
}
