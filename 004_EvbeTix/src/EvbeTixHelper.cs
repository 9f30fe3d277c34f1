using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace EvbeTix
   {
   //
   // This"data bag" class is an internal structure that can be used
   // to hold task (analog or digital) error information while the
   // task is running. This is necessary because the error information
   // is located in a background thread. 
   //
   // The internal class has been created such that it has the same
   // public structure as DaqException to avoid having to create
   // distinct exception handling logic.
   //
   internal class TaskErrorInfo
      {
      public TaskErrorInfo(
         IOTask task
         )
         {
         m_task = task;
         m_ErrorCode = 0;
         }


      public int ErrorCode
         {
         get
            {
            return m_ErrorCode;
            }
         set
            {
            m_ErrorCode = value;
            }
         }

      public ExtendedErrorInfo ExtErrInfo
         {
         get
            {
            // return error information for last function that experienced 
            // an error (according to the error code).
            return ErrorInfo.Instance().ExtErrInfo;
            }
         }

      public void Clear()
         {
         m_ErrorCode = 0;
         }


      public string ErrorMessage
         {
         get
            {
            ErrorInfo ei = ErrorInfo.Instance();
            m_ErrorMessage = 
               ei.GetErrMsg(m_ErrorCode) + 
               ei.GetExtendedErrMsg(m_task, m_ErrorCode);
            return m_ErrorMessage;
            }
         }


      private IOTask m_task;
      private int m_ErrorCode;
      private string m_ErrorMessage;
      }

   //
   // Data structure to hold Digital Waveform Data.
   // 
   public class DigWfmDataList
      {
      public DigWfmDataList()
         {
         m_DataList = 
            new List<Byte[,]>();
         }

      internal void
         SetDataList(List<Byte[,]> dataList)
         {
         m_DataList = dataList;
         }

      internal List<Byte[,]> 
         GetDataList()
         {
         return m_DataList;
         }

      public Int32 Count
         {
         get
            {
            return m_DataList.Count;
            }
         }

      public Byte[,]
         GetItem(Int32 index)
         {
         return m_DataList[index];
         }

      public void AddItem(Byte[,] data)
         {
         m_DataList.Add(data);
         }

      private List<Byte[,]> m_DataList;
      }

   //
   // Helper class used to store resource strings.
   //
   [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
   class EvbeTixResources
      {

      private static global::System.Resources.ResourceManager resourceMan;

      private static global::System.Globalization.CultureInfo resourceCulture;

      internal EvbeTixResources()
         {
         }
        
      [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Resources.ResourceManager ResourceManager
         {
         get
            {
            if (object.ReferenceEquals(resourceMan, null))
               {
               global::System.Resources.ResourceManager temp = 
                  new global::System.Resources.ResourceManager("EvbeTix.EvbeTixSharedFiles.Properties.EvbeTixResources", typeof(EvbeTixResources).Assembly);
               resourceMan = temp;
               }
            return resourceMan;
            }
         }
      
      /// <summary>
      ///   Overrides the current thread's CurrentUICulture property for all
      ///   resource lookups using this strongly typed resource class.
      /// </summary>
      [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Globalization.CultureInfo Culture
         {
         get
            {
            return resourceCulture;
            }
         set
            {
            resourceCulture = value;
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Error: The analog and digital samples are unequal..
      /// </summary>
      internal static string AnalogAndDigitalSamplesNotEqual
         {
         get
            {
            return ResourceManager.GetString("AnalogAndDigitalSamplesNotEqual", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to run and stop cannot be called before setting connection properties..
      /// </summary>
      internal static string AttemptToSetRegeneratePropertyWhileRunning
         {
         get
            {
            return ResourceManager.GetString("AttemptToSetRegeneratePropertyWhileRunning", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The controller does not support the selected basic trigger type..
      /// </summary>
      internal static string BasicTriggerNotSupportedByController
         {
         get
            {
            return ResourceManager.GetString("BasicTriggerNotSupportedByController", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The selected basic trigger type is not supported by this device..
      /// </summary>
      internal static string BasicTriggerNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("BasicTriggerNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Block I/O not supported for non-buffered acquisition..
      /// </summary>
      internal static string BlockIONotSupportedForNonBufferedAcquistion
         {
         get
            {
            return ResourceManager.GetString("BlockIONotSupportedForNonBufferedAcquistion", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Bottom Trigger Window: it must be a maximum value less than or equal to the value for Top Trigger Window..
      /// </summary>
      internal static string BottomTriggerWindowGreaterThanTopTriggerWindow
         {
         get
            {
            return ResourceManager.GetString("BottomTriggerWindowGreaterThanTopTriggerWindow", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Bottom Window: it must be less than or equal to channel&apos;s upper limit for gain setting..
      /// </summary>
      internal static string BottomWindowGreaterThanChannelUpperLimit
         {
         get
            {
            return ResourceManager.GetString("BottomWindowGreaterThanChannelUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Bottom Window: it must be less than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string BottomWindowGreaterThanExtTriggerUpperLimit
         {
         get
            {
            return ResourceManager.GetString("BottomWindowGreaterThanExtTriggerUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Bottom Window: it must be greater than or equal to the channel&apos;s lower limit for gain setting..
      /// </summary>
      internal static string BottomWindowLessThanChannelLowerLimit
         {
         get
            {
            return ResourceManager.GetString("BottomWindowLessThanChannelLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Bottom Window: it must be greater than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string BottomWindowLessThanExtTriggerLowerLimit
         {
         get
            {
            return ResourceManager.GetString("BottomWindowLessThanExtTriggerLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Can&apos;t write more data while task is idle..
      /// </summary>
      internal static string CantWriteMoreDataWhileIdle
         {
         get
            {
            return ResourceManager.GetString("CantWriteMoreDataWhileIdle", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Rows or columns of ChannelCount don&apos;t match rows of Data[row,col] array..
      /// </summary>
      internal static string ChannelCountArrayDimensionMismatch
         {
         get
            {
            return ResourceManager.GetString("ChannelCountArrayDimensionMismatch", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Channel list is empty..
      /// </summary>
      internal static string ChannelListIsEmpty
         {
         get
            {
            return ResourceManager.GetString("ChannelListIsEmpty", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The controller does not support the selected composite trigger type..
      /// </summary>
      internal static string CompositeTriggerNotSupportedByController
         {
         get
            {
            return ResourceManager.GetString("CompositeTriggerNotSupportedByController", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The selected composite trigger type is not supported by this device..
      /// </summary>
      internal static string CompositeTriggerNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("CompositeTriggerNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Falling edge not supported by device..
      /// </summary>
      internal static string CounterFallingEdgeNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("CounterFallingEdgeNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to No sample returned - measurement time is less than 1/TimebaseClockRate..
      /// </summary>
      internal static string CounterMeasurementTimeIsTooSmall1
         {
         get
            {
            return ResourceManager.GetString("CounterMeasurementTimeIsTooSmall1", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to No sample returned - measurement time is less than 1/TimebaseClockRate.
      ///Measurement times of less than 1/TimebaseClockRate are not supported for RateAndPeriod or RateAndPulseWidth measurements..
      /// </summary>
      internal static string CounterMeasurementTimeIsTooSmall2
         {
         get
            {
            return ResourceManager.GetString("CounterMeasurementTimeIsTooSmall2", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to No samples returned - measurement time is less than PeriodMode&apos;s period..
      /// </summary>
      internal static string CounterMeasurementTimeIsTooSmall3
         {
         get
            {
            return ResourceManager.GetString("CounterMeasurementTimeIsTooSmall3", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Counter measurement types must be consistent for scan operations..
      /// </summary>
      internal static string CounterMeasurementTypesMustBeConsistentForScanOperations
         {
         get
            {
            return ResourceManager.GetString("CounterMeasurementTypesMustBeConsistentForScanOperations", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Rising edge not supported by device..
      /// </summary>
      internal static string CounterRisingEdgeNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("CounterRisingEdgeNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Data Overrun..
      /// </summary>
      internal static string DataOverrun
         {
         get
            {
            return ResourceManager.GetString("DataOverrun", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to No data returned. Data Overrun has occurred..
      /// </summary>
      internal static string DataOverrunZeroSamples
         {
         get
            {
            return ResourceManager.GetString("DataOverrunZeroSamples", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Output UnderRun has occurred..
      /// </summary>
      internal static string DataUnderRunOccurred
         {
         get
            {
            return ResourceManager.GetString("DataUnderRunOccurred", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Specified device is not detected..
      /// </summary>
      internal static string DeviceNotDetected
         {
         get
            {
            return ResourceManager.GetString("DeviceNotDetected", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Error: Device&apos;s resources file not found..
      /// </summary>
      internal static string DeviceResourcesNotFound
         {
         get
            {
            return ResourceManager.GetString("DeviceResourcesNotFound", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Dissimilar DeviceNumbers specified for channels..
      /// </summary>
      internal static string DisimilarDeviceNumberSpecified
         {
         get
            {
            return ResourceManager.GetString("DisimilarDeviceNumberSpecified", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Duplicate channel specified..
      /// </summary>
      internal static string DuplicateChannel
         {
         get
            {
            return ResourceManager.GetString("DuplicateChannel", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to List contains duplicate items..
      /// </summary>
      internal static string DuplicateItemsInControllerList
         {
         get
            {
            return ResourceManager.GetString("DuplicateItemsInControllerList", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Selected duty cycle is not supported by device..
      /// </summary>
      internal static string DutyCycleNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("DutyCycleNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Gain queue is not supported for the Synchronous I/O Mode..
      /// </summary>
      internal static string GainQueueNotSupported
         {
         get
            {
            return ResourceManager.GetString("GainQueueNotSupported", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The controller does not support the selected gated trigger type..
      /// </summary>
      internal static string GatedTriggerNotSupportedByController
         {
         get
            {
            return ResourceManager.GetString("GatedTriggerNotSupportedByController", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The selected gated trigger type is not supported by this device..
      /// </summary>
      internal static string GatedTriggerNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("GatedTriggerNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Specified hardware resource is in use by another operation by the same EvbeTix application ..
      /// </summary>
      internal static string HardwareResourceAlreadyInUse
         {
         get
            {
            return ResourceManager.GetString("HardwareResourceAlreadyInUse", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Specified hardware resource is in use by another EvbeTix application..
      /// </summary>
      internal static string HardwareResourceAlreadyInUseByAnotherApp
         {
         get
            {
            return ResourceManager.GetString("HardwareResourceAlreadyInUseByAnotherApp", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for High Threshold: it must be less than or equal to channel&apos;s upper limit for gain setting..
      /// </summary>
      internal static string HighThresholdGreaterThanChannelUpperLimit
         {
         get
            {
            return ResourceManager.GetString("HighThresholdGreaterThanChannelUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for High Threshold: it must be less than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string HighThresholdGreaterThanExtTriggerUpperLimit
         {
         get
            {
            return ResourceManager.GetString("HighThresholdGreaterThanExtTriggerUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for High Threshold: it must be greater than or equal to the channel&apos;s lower limit for gain setting..
      /// </summary>
      internal static string HighThresholdLessThanChannelLowerLimit
         {
         get
            {
            return ResourceManager.GetString("HighThresholdLessThanChannelLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for High Threshold: it must be greater than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string HighThresholdLessThanExtTriggerLowerLimit
         {
         get
            {
            return ResourceManager.GetString("HighThresholdLessThanExtTriggerLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Synchronous I/O mode is not supported for encoder operations. Use asynchronous I/O instead..
      /// </summary>
      internal static string HWPacerRequiredForEncoderMode
         {
         get
            {
            return ResourceManager.GetString("HWPacerRequiredForEncoderMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Gain on channel(s) {0} are inconsistent with gain on other channels. All analog input channels must have  the same gain in the MC device family..
      /// </summary>
      internal static string InconsistentGains1
         {
         get
            {
            return ResourceManager.GetString("InconsistentGains1", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to All analog input channels must have the same gain in the MC device family..
      /// </summary>
      internal static string InconsistentGains2
         {
         get
            {
            return ResourceManager.GetString("InconsistentGains2", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Xfer channel count for Basic encoder mode. The count must be 2, 4, or 8..
      /// </summary>
      internal static string IncorrectChannelCountForBasicEncoderMode
         {
         get
            {
            return ResourceManager.GetString("IncorrectChannelCountForBasicEncoderMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Only one channel is allowed for the Z index encoder mode..
      /// </summary>
      internal static string IncorrectChannelCountForZIndexedEncoderMode
         {
         get
            {
            return ResourceManager.GetString("IncorrectChannelCountForZIndexedEncoderMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to To read counts, the Xfer channel list must include 2, 4, or 8 consecutive channels,  starting on a multiple of 2..
      /// </summary>
      internal static string IncorrectChannelNumbersForBasicEncoderMode
         {
         get
            {
            return ResourceManager.GetString("IncorrectChannelNumbersForBasicEncoderMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Depending on the specified Z index mode, to read counts, the Xfer channel list must include 3 or less channels, starting on a multiple of 4..
      /// </summary>
      internal static string IncorrectChannelNumbersForZIndexedEncoderMode
         {
         get
            {
            return ResourceManager.GetString("IncorrectChannelNumbersForZIndexedEncoderMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Physical Channel Number.
      ///Analog Input: valid values are from {0} to {1}.
      ///Counter Input: valid values are from {2} to {3}.
      ///Digital I/O: valid values are from {4} to {5} for bit-oriented ports and {6} to {7} for byte- and word-oriented ports..
      /// </summary>
      internal static string InvalidChannel
         {
         get
            {
            return ResourceManager.GetString("InvalidChannel", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The specified channel number is not valid for the operation..
      /// </summary>
      internal static string InvalidChannelForOperation
         {
         get
            {
            return ResourceManager.GetString("InvalidChannelForOperation", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The specified channel number is not valid for the selected grouping option..
      /// </summary>
      internal static string InvalidChannelForSpecifiedGrouping
         {
         get
            {
            return ResourceManager.GetString("InvalidChannelForSpecifiedGrouping", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Counter group number. Group number must be from {0} to {1}..
      /// </summary>
      internal static string InvalidGroupNumber
         {
         get
            {
            return ResourceManager.GetString("InvalidGroupNumber", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid group number specified for the encoder mode..
      /// </summary>
      internal static string InvalidGroupNumberForEncoderMode
         {
         get
            {
            return ResourceManager.GetString("InvalidGroupNumberForEncoderMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Lower Limit: it can&apos;t be greater than Upper Limit..
      /// </summary>
      internal static string InvalidLowerLimit
         {
         get
            {
            return ResourceManager.GetString("InvalidLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid measurementTime. It must be {0} (1/TimebaseClockRate) or greater..
      /// </summary>
      internal static string InvalidMeasurementTime1
         {
         get
            {
            return ResourceManager.GetString("InvalidMeasurementTime1", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid measurementTime. It must be {0} or greater..
      /// </summary>
      internal static string InvalidMeasurementTime2
         {
         get
            {
            return ResourceManager.GetString("InvalidMeasurementTime2", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid measurement type for the device. EvbeTix devices do not currently support this operation..
      /// </summary>
      internal static string InvalidMeasurementTypeForDevice
         {
         get
            {
            return ResourceManager.GetString("InvalidMeasurementTypeForDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid operation for device. EvbeTix devices do not currently support this operation..
      /// </summary>
      internal static string InvalidOperationForDevice
         {
         get
            {
            return ResourceManager.GetString("InvalidOperationForDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to A starting port with all 8 bits in the same direction must be specified..
      /// </summary>
      internal static string InvalidPortForWordXfer
         {
         get
            {
            return ResourceManager.GetString("InvalidPortForWordXfer", resourceCulture);
            }
         }
      
      /// <summary>
      /// Looks up a localized string similar to Illegal value for pretrigger count. The value must be greater than zero. (Also, the value must be smaller than half of the Xfer buffer size, which depends on the controller type)..
      /// </summary>
      internal static string InvalidPretriggerCount
         {
         get
            {
            return ResourceManager.GetString("InvalidPretriggerCount", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Device doesn&apos;t support the specified range type..
      /// </summary>
      internal static string InvalidRangeType
         {
         get
            {
            return ResourceManager.GetString("InvalidRangeType", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Pretrigger mode only allows an infinite scan count..
      /// </summary>
      internal static string InvalidScanCountForPretriggerMode
         {
         get
            {
            return ResourceManager.GetString("InvalidScanCountForPretriggerMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to There is an invalid signal connection from {0} to {1}.
      ///{2}. Check the specified channel numbers..
      /// </summary>
      internal static string InvalidSignalConnection
         {
         get
            {
            return ResourceManager.GetString("InvalidSignalConnection", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to EvbeTix devices don&apos;t support specified trigger type..
      /// </summary>
      internal static string InvalidTriggerType
         {
         get
            {
            return ResourceManager.GetString("InvalidTriggerType", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The selected trigger mode is not supported by Pretrigger mode.
      ///Valid trigger types are Disabled, Pretrigger, or TrackAndHold..
      /// </summary>
      internal static string InvalidTriggerTypeForPretriggerMode
         {
         get
            {
            return ResourceManager.GetString("InvalidTriggerTypeForPretriggerMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal values for Upper and Lower Limits: Upper can&apos;t be smaller or equal to Lower..
      /// </summary>
      internal static string InvalidUpperAndLowerLimit
         {
         get
            {
            return ResourceManager.GetString("InvalidUpperAndLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Upper Limit: it can&apos;t be smaller or equal to Lower Limit..
      /// </summary>
      internal static string InvalidUpperLimit
         {
         get
            {
            return ResourceManager.GetString("InvalidUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for AiChannelMode parameter: valid values are Single or Differential..
      /// </summary>
      internal static string InvalidValueForAiChannelMode
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForAiChannelMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Valid sense values for an analog HW trigger are AboveHighLevel, BelowLowLevel, or InsideWindow..
      /// </summary>
      internal static string InvalidValueForAnalogHWTriggerSense
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForAnalogHWTriggerSense", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Valid sense values for an analog SW trigger are AboveHighLevel, BelowLowLevel, or InsideWindow..
      /// </summary>
      internal static string InvalidValueForAnalogSWTriggerSense
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForAnalogSWTriggerSense", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid BitCount value. BitCount must have a value of 1..
      /// </summary>
      internal static string InvalidValueForBitCount
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForBitCount", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid bit groping value. Valid values are None or ByThree..
      /// </summary>
      internal static string InvalidValueForBitGrouping
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForBitGrouping", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid count direction. Valid values are CountDown or CountUp..
      /// </summary>
      internal static string InvalidValueForCountDirection
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForCountDirection", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The specified counter input channel Trigger Sense value isn&apos;t valid for the controller..
      /// </summary>
      internal static string InvalidValueForCounterChannelTriggerSense
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForCounterChannelTriggerSense", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The specified counter input channel Debounce Mode value isn&apos;t valid for the device..
      /// </summary>
      internal static string InvalidValueForCounterDebounceMode
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForCounterDebounceMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The value of the counter input channel Debounce Time parameter must be the same for all counter channels, and isn&apos;t valid for the device..
      /// </summary>
      internal static string InvalidValueForCounterDebounceTime
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForCounterDebounceTime", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The specified Edge Detection value isn&apos;t valid on this device..
      /// </summary>
      internal static string InvalidValueForCounterEdgeDetection
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForCounterEdgeDetection", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The value of the counter input channel Trigger Level parameter must be the same for all counter channels, and isn&apos;t valid for the device..
      /// </summary>
      internal static string InvalidValueForCounterTriggerLevel
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForCounterTriggerLevel", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Valid Sense values for a Digital Pattern HW trigger are PatternRecognized or PatternNotRecognized..
      /// </summary>
      internal static string InvalidValueForDigitalPatternTriggerSense
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForDigitalPatternTriggerSense", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Digital Trigger Pattern, please verify the pattern and port width values..
      /// </summary>
      internal static string InvalidValueForDigitalTriggerPattern
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForDigitalTriggerPattern", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Digital Trigger Pattern Mask. The device doesn&apos;t allow a pattern mask..
      /// </summary>
      internal static string InvalidValueForDigitalTriggerPatternMask
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForDigitalTriggerPatternMask", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Encoder data format. Valid values are CountAndStatus or AngleAndStatus..
      /// </summary>
      internal static string InvalidValueForEncoderDataFormat
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForEncoderDataFormat", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Encoder units. Valid values are ErrDegrees, ErrDegreesAbsolute, ErrRadians, or ErrRadiansAbsolute..
      /// </summary>
      internal static string InvalidValueForEncoderUnits
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForEncoderUnits", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for External TTL HW trigger sense parameter..
      /// </summary>
      internal static string InvalidValueForExtTTLTriggerSense
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForExtTTLTriggerSense", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid frequency units. Valid values are ErrHertz or ErrKiloHertz..
      /// </summary>
      internal static string InvalidValueForFrequencyUnits
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForFrequencyUnits", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Gated Digital HW trigger sense parameter..
      /// </summary>
      internal static string InvalidValueForGatedDigitalTriggerSense
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForGatedDigitalTriggerSense", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Idle state. Valid values are Hi or Lo..
      /// </summary>
      internal static string InvalidValueForIdleState
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForIdleState", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid measurement Type. Valid values are Undefined, CountEvents, RateAndPeriod, RateAndPulseWidth, PeriodWithFirstPulseBack, DutyCycle, QuadratureDecoding, EventCountingGatedByOtherSignal, EventCountingGatedBySwitch, or InputEventSynchronization..
      /// </summary>
      internal static string InvalidValueForMeasurementType
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForMeasurementType", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid period units. Valid values are ErrHasStarted, ErrMilliseconds, ErrNanoseconds, or ErrSeconds..
      /// </summary>
      internal static string InvalidValueForPeriodUnits
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForPeriodUnits", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for PortWidth parameter..
      /// </summary>
      internal static string InvalidValueForPortWidth
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForPortWidth", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid pulse width units. Valid values are ErrDutyCyclePercentage, ErrFractionalDutyCycle, ErrMilliseconds, ErrNanoseconds, or ErrSeconds..
      /// </summary>
      internal static string InvalidValueForPulseWidthUnits
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForPulseWidthUnits", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Quadrature Decoding type. Valid values are X1 or X4..
      /// </summary>
      internal static string InvalidValueForQuadratureDecodingType
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForQuadratureDecodingType", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The specified Rate Generation Duty Cycle is not valid..
      /// </summary>
      internal static string InvalidValueForRateGenerationDutyCycle
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForRateGenerationDutyCycle", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for rate generation Frequency. Valid range is from {0} Hz to {1} Hz..
      /// </summary>
      internal static string InvalidValueForRateGenerationFrequency
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForRateGenerationFrequency", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for rate generation high ticks. Valid range is from {0} ticks to {1} ticks..
      /// </summary>
      internal static string InvalidValueForRateGenerationHighTicks
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForRateGenerationHighTicks", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for rate generation high time. Valid range is from {0} seconds to {1} seconds..
      /// </summary>
      internal static string InvalidValueForRateGenerationHighTime
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForRateGenerationHighTime", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for rate generation low ticks. Valid range is from {0} ticks to {1} ticks..
      /// </summary>
      internal static string InvalidValueForRateGenerationLowTicks
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForRateGenerationLowTicks", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for rate generation low time. Valid range is from {0} seconds to {1} seconds..
      /// </summary>
      internal static string InvalidValueForRateGenerationLowTime
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForRateGenerationLowTime", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for index, valid indexes are {0} or {1}..
      /// </summary>
      internal static string InvalidValueForShiftIndex
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForShiftIndex", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Timer Output Delay. The device doesn&apos;t support the selected delay..
      /// </summary>
      internal static string InvalidValueForTimerOutputDelay
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTimerOutputDelay", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Timer Output Option..
      /// </summary>
      internal static string InvalidValueForTimerOutputOption
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTimerOutputOption", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid timing mode units. Valid values are ErrHertz or ErrKiloHertz..
      /// </summary>
      internal static string InvalidValueForTimingModeUnits
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTimingModeUnits", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Trigger Channel..
      /// </summary>
      internal static string InvalidValueForTriggerChannel
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerChannel", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Valid sense values for a Digital Level HW trigger are High or Low..
      /// </summary>
      internal static string InvalidValueForTriggerDigitalLevel
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerDigitalLevel", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid trigger edge. Valid values are RisingEdge or FallingEdge..
      /// </summary>
      internal static string InvalidValueForTriggerEdge
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerEdge", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The Trigger Hysteresis parameter is not supported by this device..
      /// </summary>
      internal static string InvalidValueForTriggerHysteresis
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerHysteresis", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Trigger Position. For this device, Trigger Position must be less than or equal to the scan count..
      /// </summary>
      internal static string InvalidValueForTriggerPosition
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerPosition", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Valid sense values for an analog SW trigger are PositiveSlope or NegativeSlope..
      /// </summary>
      internal static string InvalidValueForTriggerSlope
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerSlope", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for trigger type parameter..
      /// </summary>
      internal static string InvalidValueForTriggerType
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerType", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Trigger When..
      /// </summary>
      internal static string InvalidValueForTriggerWhen
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForTriggerWhen", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid value for Z index mode. Valid modes are ResetOnZ or TransferOnZ..
      /// </summary>
      internal static string InvalidValueForZIndexMode
         {
         get
            {
            return ResourceManager.GetString("InvalidValueForZIndexMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal values for Upper and Lower limits: Upper can&apos;t be smaller than Lower..
      /// </summary>
      internal static string LowerLimitGreaterThanUpperLimit
         {
         get
            {
            return ResourceManager.GetString("LowerLimitGreaterThanUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid Lower Trigger Threshhold (Lower Trigger Threshhold can&apos;t be greater than Upper Trigger Threshold)..
      /// </summary>
      internal static string LowerTriggerThresholdGreaterThanUpperTriggerThreshold
         {
         get
            {
            return ResourceManager.GetString("LowerTriggerThresholdGreaterThanUpperTriggerThreshold", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Low Threshold: it must be less than or equal to channel&apos;s upper limit for gain setting..
      /// </summary>
      internal static string LowThresholdGreaterThanChannelUpperLimit
         {
         get
            {
            return ResourceManager.GetString("LowThresholdGreaterThanChannelUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Low Thresholds: it must be less than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string LowThresholdGreaterThanExtTriggerUpperLimit
         {
         get
            {
            return ResourceManager.GetString("LowThresholdGreaterThanExtTriggerUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Low Threshold: it must be greater than or equal to the channel&apos;s lower limit for gain setting..
      /// </summary>
      internal static string LowThresholdLessThanChannelLowerLimit
         {
         get
            {
            return ResourceManager.GetString("LowThresholdLessThanChannelLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Low Threshold: it must be greater than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string LowThresholdLessThanExtTriggerLowerLimit
         {
         get
            {
            return ResourceManager.GetString("LowThresholdLessThanExtTriggerLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Max scan rate exceeded..
      /// </summary>
      internal static string MaxScanRateExceeded
         {
         get
            {
            return ResourceManager.GetString("MaxScanRateExceeded", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The Measurement Type parameter isn&apos;t used with the TimingVI module..
      /// </summary>
      internal static string MeasurementTypeNotSupportedWithTimingVI
         {
         get
            {
            return ResourceManager.GetString("MeasurementTypeNotSupportedWithTimingVI", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Minimum output sample count exceeded..
      /// </summary>
      internal static string MinOutputSampleCountExceeded
         {
         get
            {
            return ResourceManager.GetString("MinOutputSampleCountExceeded", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Minimum scan rate not readable or not specified..
      /// </summary>
      internal static string MinScanRateExceeded
         {
         get
            {
            return ResourceManager.GetString("MinScanRateExceeded", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to No data specified..
      /// </summary>
      internal static string NoDataSpecified
         {
         get
            {
            return ResourceManager.GetString("NoDataSpecified", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to No Error..
      /// </summary>
      internal static string NoErrors
         {
         get
            {
            return ResourceManager.GetString("NoErrors", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Specified analog input channels are not contiguous..
      /// </summary>
      internal static string NonContiguousChannels
         {
         get
            {
            return ResourceManager.GetString("NonContiguousChannels", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Specified counter input channels are not within the same counter group..
      /// </summary>
      internal static string NonContiguousGroupNumbers
         {
         get
            {
            return ResourceManager.GetString("NonContiguousGroupNumbers", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Selected non-streamed I/O operation isn&apos;t supported by this device..
      /// </summary>
      internal static string NonStreamedIONotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("NonStreamedIONotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Scan count requested by analog input non-streamed I/O operation is too large..
      /// </summary>
      internal static string NonStreamedIOScanCountTooLarge
         {
         get
            {
            return ResourceManager.GetString("NonStreamedIOScanCountTooLarge", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The E-series encoder modes do not support a non-zero Encoder Initial Angle..
      /// </summary>
      internal static string NonZeroEncoderInitialAngleNotSupported
         {
         get
            {
            return ResourceManager.GetString("NonZeroEncoderInitialAngleNotSupported", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Operation did not complete before time-out..
      /// </summary>
      internal static string OperationDidNotComplete
         {
         get
            {
            return ResourceManager.GetString("OperationDidNotComplete", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Out buffer is null or contains no data..
      /// </summary>
      internal static string OutputBufferIsNullOrEmpty
         {
         get
            {
            return ResourceManager.GetString("OutputBufferIsNullOrEmpty", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Output Operation was started with no buffer defined..
      /// </summary>
      internal static string OutputOperationStartedWithEmptyBuffer
         {
         get
            {
            return ResourceManager.GetString("OutputOperationStartedWithEmptyBuffer", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Output value(s) out of range..
      /// </summary>
      internal static string OutputValueOutOfRange
         {
         get
            {
            return ResourceManager.GetString("OutputValueOutOfRange", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The controller being used with this device doesn&apos;t support pacer override..
      /// </summary>
      internal static string PacerOverrideNotSupportedByController
         {
         get
            {
            return ResourceManager.GetString("PacerOverrideNotSupportedByController", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Pretrigger mode isn&apos;t supported on this device..
      /// </summary>
      internal static string PretriggerModeNotSupported
         {
         get
            {
            return ResourceManager.GetString("PretriggerModeNotSupported", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Selected quadrature decoding type is not supported by device..
      /// </summary>
      internal static string QuadratureDecodingNotSupportedByDevice
         {
         get
            {
            return ResourceManager.GetString("QuadratureDecodingNotSupportedByDevice", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid rate generation. For this device, High Ticks must equal Low Ticks..
      /// </summary>
      internal static string RateGenerationHighTicksLowTicksNotEqual
         {
         get
            {
            return ResourceManager.GetString("RateGenerationHighTicksLowTicksNotEqual", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Invalid rate generation. For this device, High Time must equal Low Time..
      /// </summary>
      internal static string RateGenerationHighTimeLowTimeNotEqual
         {
         get
            {
            return ResourceManager.GetString("RateGenerationHighTimeLowTimeNotEqual", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Single I/O operation isn&apos;t supported for the selected counter measurement type..
      /// </summary>
      internal static string SingleIONotSupportedForSelectedCounterMode
         {
         get
            {
            return ResourceManager.GetString("SingleIONotSupportedForSelectedCounterMode", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Output frequency too low..
      /// </summary>
      internal static string TimerOutputFrequencyTooLow
         {
         get
            {
            return ResourceManager.GetString("TimerOutputFrequencyTooLow", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Top Window: it must be less than or equal to channel&apos;s upper limit for gain setting..
      /// </summary>
      internal static string TopWindowGreaterThanChannelUpperLimit
         {
         get
            {
            return ResourceManager.GetString("TopWindowGreaterThanChannelUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Top Window: it must be less than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string TopWindowGreaterThanExtTriggerUpperLimit
         {
         get
            {
            return ResourceManager.GetString("TopWindowGreaterThanExtTriggerUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Top Window: it must be greater than or equal to the channel&apos;s lower limit for gain setting..
      /// </summary>
      internal static string TopWindowLessThanChannelLowerLimit
         {
         get
            {
            return ResourceManager.GetString("TopWindowLessThanChannelLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal value for Top Window: it must be greater than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string TopWindowLessThanExtTriggerLowerLimit
         {
         get
            {
            return ResourceManager.GetString("TopWindowLessThanExtTriggerLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to The trigger channel isn&apos;t part of the specified channel list..
      /// </summary>
      internal static string TriggerChannelNotInChannelList
         {
         get
            {
            return ResourceManager.GetString("TriggerChannelNotInChannelList", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal Trigger Threshhold (must be less than or equal to channel&apos;s upper limit for gain setting)..
      /// </summary>
      internal static string TriggerLevelGreaterThanChannelUpperLimit
         {
         get
            {
            return ResourceManager.GetString("TriggerLevelGreaterThanChannelUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Illegal Trigger Threshold: it must be less than or equal to the upper limit for an external trigger input..
      /// </summary>
      internal static string TriggerLevelGreaterThanExtTriggerUpperLimit
         {
         get
            {
            return ResourceManager.GetString("TriggerLevelGreaterThanExtTriggerUpperLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Trigger threshold must be greater than or equal to the channel&apos;s lower limit for gain setting..
      /// </summary>
      internal static string TriggerLevelLessThanChannelLowerLimit
         {
         get
            {
            return ResourceManager.GetString("TriggerLevelLessThanChannelLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Trigger Threshold must be greater than or equal to the lower limit for an external trigger input..
      /// </summary>
      internal static string TriggerLevelLessThanExtTriggerLowerLimit
         {
         get
            {
            return ResourceManager.GetString("TriggerLevelLessThanExtTriggerLowerLimit", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Device&apos;s UL is not defined. Be sure to call IsDevicePresent first..
      /// </summary>
      internal static string ULNotDetected
         {
         get
            {
            return ResourceManager.GetString("ULNotDetected", resourceCulture);
            }
         }
      
      /// <summary>
      ///   Looks up a localized string similar to Word (16-bit) xfer not supported on Port {0}..
      /// </summary>
      internal static string WordXferNotSupported
         {
         get
            {
            return ResourceManager.GetString("WordXferNotSupported", resourceCulture);
            }
         }
      }
   }
