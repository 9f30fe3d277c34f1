using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;

namespace EvbeTix
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class GalsarenDaq
    {
        private const string deviceString = "Dev";

        private GalsarenDaq()
        {
        }

        /// <summary>
        /// Finds the driver's install path in HKEY_LOCAL_MACHINE and loads "cb.cfg" from it. If the
        /// company name is null or the key is missing, nothing is loaded and no error is raised.
        /// </summary>
        internal static void LoadConfig()
        {

            string strSubKey = string.Empty;
            string strCfgPath = string.Empty;
            string strCompany = ULPropsInfo.companyName;
            //try to find cb.cfg first on Universal Library
            //start with vB6 version, the strCompany will be like "xxxxxxxxxxx Corporation"
            if(strCompany != null)
            {
                // Only a company name containing both phrases is trimmed into the registry subkey.
                // Any other name leaves strSubKey empty.
                if (strCompany.Contains("Measurement Computing") &&
                    strCompany.Contains("Corporation") )
                {
                    // Removing from one character before "Corporation" also drops the separating
                    // space. For example, "Foo Corporation" becomes "Foo".
                    strSubKey = strCompany.Remove(strCompany.IndexOf("Corporation") - 1);
                }
                //version above V6.3, the company will be "xxxxxxxxxxx, Inc." 
                string strGalsarenRegPath = String.Format("SOFTWARE\\{0}\\Instacal & Universal Library", strSubKey);
                RegistryKey key = Registry.LocalMachine.OpenSubKey(strGalsarenRegPath);
                if (key != null)
                {
                    // The "Path" value is joined directly to "cb.cfg", so it must end with a path
                    // separator. If the value is absent, GetValue returns null and ToString
                    // throws.
                    strCfgPath = key.GetValue("Path").ToString();
                    // Get the OS information.
                   Version verOS = Environment.OSVersion.Version;
                   //Vista to Win7 check
                   if (verOS.Major == 6)
                   {
                       strCfgPath = strCfgPath.Replace("Program Files", "ProgramData");
                   }
                    // The key stays open until after the driver load and is closed only on this
                    // success path.
                    CbwApi.Instance.LoadConfig(strCfgPath + "cb.cfg");
                    key.Close();
                }
            }
        }

        /// <summary>
        /// With refresh set, the configuration file is reloaded before the resources are
        /// enumerated, and the driver count is refreshed too.
        /// </summary>
        internal static bool DeviceDetected(int boardNumber, bool refresh)
        {
            if (refresh)
            {
                LoadConfig();
            }

            // This overload does not catch exceptions, so a driver failure reaches the caller
            // instead of returning false.
            ResourceInfo[] resArray = GetResourceInfos(refresh);

            foreach (ResourceInfo resInfo in resArray)
            {
                // A board counts as present only when a Device-type resource carries its number.
                // Channel entries alone do not count.
                if (resInfo.type == ResourceType.Device && resInfo.deviceID == boardNumber)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the resources of the matching channel type for one board. The count comes from
        /// the cached enumeration, not a refreshed one.
        /// </summary>
        internal static int GetDeviceChannels(int boardNumber, FunctionType functionType)
        {
            ResourceInfo[] resArray = GetResourceInfos();
            ResourceType chType;

            switch (functionType)
            {
                case FunctionType.Ai:
                    chType = ResourceType.AiChannel;
                    break;
                case FunctionType.Ao:
                    chType = ResourceType.AoChannel;
                    break;
                case FunctionType.Ci:
                    chType = ResourceType.CiChannel;
                    break;
                case FunctionType.Co:
                    chType = ResourceType.CoChannel;
                    break;
                case FunctionType.Di:
                    chType = ResourceType.DiChannel;
                    break;
                case FunctionType.Do:
                    chType = ResourceType.DoChannel;
                    break;
                case FunctionType.Ti:
                    chType = ResourceType.TiChannel;
                    break;
                // None, Compi, Compo and Cjc have no channel resource type here, so they always
                // return 0.
                default:
                    return 0;
            }
            int channels = 0;
            foreach (ResourceInfo resInfo in resArray)
            {
                if (resInfo.type == chType && resInfo.deviceID == boardNumber)
                    channels++;
            }
            return channels;
        }

        /// <summary>
        /// The device name comes from the first Device resource with this board number. If none
        /// matches, the result is false and the registry is not read.
        /// </summary>
        public static bool IsCompositeInputDevice(int boardNumber)
        {
            string deviceName = string.Empty;
            //check to see if this device supports the Presto composite interface
            if (string.IsNullOrEmpty(ULPropsInfo.companyName))
                ULPropsInfo.ReadULPropsFile();
            string strCompany = ULPropsInfo.companyName;
            // Trims the company name the same way LoadConfig does, but the per-device key is read
            // from HKEY_CURRENT_USER, not the local machine.
            if (strCompany.Contains("Measurement Computing") &&
                strCompany.Contains("Corporation"))
            {
                strCompany = strCompany.Remove(strCompany.IndexOf("Corporation") - 1);
            }
            //version above V6.3, the company will be "xxxxxxxxxxx, Inc." 
            // Use current user's registry
            ResourceInfo[] resArray = GetResourceInfos();
            for (int i = 0; i < resArray.Length; i++)
            {
                if (resArray[i].type == ResourceType.Device && resArray[i].deviceID == boardNumber)
                {
                    deviceName = resArray[i].name;
                    break;
                }
            }

            if (deviceName != string.Empty)
            {
                //using device name to search the registry
                RegistryKey key = Registry.CurrentUser.OpenSubKey(
                    "SOFTWARE\\" + strCompany + "\\Daq Device\\Hardware Info\\" + deviceName);

                if (key == null)
                    return false;

                // The value is read as a byte array, and only its first byte decides the result:
                // any nonzero byte gives true.
                byte[] temp = (byte[])key.GetValue("compositeInputSupport");
                return Convert.ToBoolean(temp[0]);
            }
            else
                return false;
        }

        /// <summary>
        /// Mirrors IsCompositeInputDevice, but reads "compositeOutputSupport" instead.
        /// </summary>
        public static bool IsCompositeOutputDevice(int boardNumber)
        {
            string deviceName = string.Empty;
            //check to see if this device supports the Presto composite interface
            if (string.IsNullOrEmpty(ULPropsInfo.companyName))
                ULPropsInfo.ReadULPropsFile();
            string strCompany = ULPropsInfo.companyName;
            if (strCompany.Contains("Measurement Computing") &&
                strCompany.Contains("Corporation"))
            {
                strCompany = strCompany.Remove(strCompany.IndexOf("Corporation") - 1);
            }
            //version above V6.3, the company will be "xxxxxxxxxxx, Inc." 
            // Use current user's registry
            ResourceInfo[] resArray = GetResourceInfos();
            for (int i = 0; i < resArray.Length; i++)
            {
                if (resArray[i].type == ResourceType.Device && resArray[i].deviceID == boardNumber)
                {
                    deviceName = resArray[i].name;
                    break;
                }
            }

            if (deviceName != string.Empty)
            {
                //using device name to search the registry
                RegistryKey key = Registry.CurrentUser.OpenSubKey(
                    "SOFTWARE\\" + strCompany + "\\Daq Device\\Hardware Info\\" + deviceName);

                if (key == null)
                    return false;

                // Only the first byte decides the result, as in the input check.
                byte[] temp = (byte[])key.GetValue("compositeOutputSupport");
                return Convert.ToBoolean(temp[0]);
            }
            else
                return false;
        }

        /// <summary>
        /// Returns a snapshot of the list built by the last GetResourceInfos call. The list is
        /// empty if that call has not run yet.
        /// </summary>
        internal static string[] GetDevices()
        {
            return deviceList.ToArray();
        }

        public static ResourceInfo[] GetResourceInfos()
        {
            // Any exception here, including one from the resource count or from the copy, returns
            // null instead of an array. Callers that loop over the result must handle null.
            try
            {
                bool isCurrentDaqDevinfoDll = true;
                // The device list is cleared and rebuilt on every call, so GetDevices reflects
                // only the most recent enumeration.
                deviceList.Clear();
                // Passing false asks the driver for its current resource count without a refresh.
                ResourceInfo[] resArray = new ResourceInfo[DaqDevInfoApi.Instance.GetNumberOfResources(false)];

                // The call at index 0 is only a probe. If the loaded daqdevinfo library does not
                // provide the pointer entry point, the call throws, and the code falls back to the
                // older by-ref GetResourceInfo for every index.
                try
                {
                    // Check if the current daqdevinfo.dll supports the following ---
                    // IntPtr CbGetResourceInfoPointer(byte index), 
                    // int CbGetNumberOfResources(byte refresh), CopyUnmangedResourceInfoToManagedResourceInfo.
                    DaqDevInfoApi.Instance.GetResourceInfoPointer(0);
                }
                catch (Exception)
                {
                    isCurrentDaqDevinfoDll = false;
                }

                for (int index = 0; index < resArray.Length; index++)
                {
                    resArray[index] = new ResourceInfo();
                    if (isCurrentDaqDevinfoDll)
                    {
                        IntPtr resInfoPtr = DaqDevInfoApi.Instance.GetResourceInfoPointer(index);
                        CopyUnmangedResourcesToManagedResources(resInfoPtr, ref resArray[index]);
                    }
                    else
                    {
                        DaqDevInfoApi.Instance.GetResourceInfo(index, ref resArray[index]);
                    }

                    // Only Device entries go into the list, as "dev {id} : {name}". For example,
                    // device 3 named "X" becomes "dev 3 : X".
                    if (resArray[index].type == ResourceType.Device)
                        deviceList.Add(string.Format("dev {0} : {1}", resArray[index].deviceID, resArray[index].name));
                }
               
                return resArray;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This overload matches the public one except for two points: the caller chooses whether
        /// the driver refreshes its count, and exceptions are not caught, so they reach the caller.
        /// </summary>
        internal static ResourceInfo[] GetResourceInfos(bool refresh)
        {
            bool isCurrentDaqDevinfoDll = true;
            deviceList.Clear();
            // The array is sized once from the count. Each slot is then filled by index from 0 up
            // to count - 1.
            ResourceInfo[] resArray = new ResourceInfo[DaqDevInfoApi.Instance.GetNumberOfResources(refresh)];
 
            // Same probe as in the public overload. It must run before the loop so that every
            // element is read through one path.
            try
            {
                // Check if the current daqdevinfo.dll supports the following ---
                // IntPtr CbGetResourceInfoPointer(byte index),  
                // int CbGetNumberOfResources(byte refresh), CopyUnmangedResourceInfoToManagedResourceInfo.
                DaqDevInfoApi.Instance.GetResourceInfoPointer(0);
            }
            catch (Exception)
            {
                isCurrentDaqDevinfoDll = false;
            }

            for (int index = 0; index < resArray.Length; index++)
            {
                resArray[index] = new ResourceInfo();
                if (isCurrentDaqDevinfoDll)
                {
                    IntPtr resInfoPtr = DaqDevInfoApi.Instance.GetResourceInfoPointer(index);
                    CopyUnmangedResourcesToManagedResources(resInfoPtr, ref resArray[index]);
                }
                else
                {
                    DaqDevInfoApi.Instance.GetResourceInfo(index, ref resArray[index]);
                }

                if (resArray[index].type == ResourceType.Device)
                    deviceList.Add(string.Format("dev {0} : {1}", resArray[index].deviceID, resArray[index].name));
            }
            return resArray;
        }

        internal static unsafe void CopyUnmangedResourcesToManagedResources(IntPtr unmanagedResourceInfo,
                                                                            ref ResourceInfo managedResourceInfo)
        {
            // The driver block is read at fixed offsets: four 4-byte ints at 0, 4, 8 and 12, two
            // 4-byte floats at 16 and 20, four 1-byte flags at 24 to 27, and a 36-byte name at 28,
            // so 64 bytes in all. Any change to ResourceInfo must keep this order and these sizes.
            byte* unManagedResourceByte = (byte*)(void*)unmanagedResourceInfo;
            // Each flag byte is written straight into the storage of this bool rather than
            // compared with zero, so the raw byte value becomes the bool.
            bool tempBool;
            bool* tempBoolPtr = &tempBool;
       
            // The int at offset 0 is cast to ResourceType without a range check, so values outside
            // the enum pass through unchanged.
            managedResourceInfo.type = (ResourceType)(*((int*)unManagedResourceByte));
            unManagedResourceByte += 4;

            managedResourceInfo.deviceID = (*((int*)unManagedResourceByte));
            unManagedResourceByte += 4;

            managedResourceInfo.mask = (*((int*)unManagedResourceByte));
            unManagedResourceByte += 4;

            managedResourceInfo.code = (*((int*)unManagedResourceByte));
            unManagedResourceByte += 4;

            managedResourceInfo.upperLimit = (*((float*)unManagedResourceByte));
            unManagedResourceByte += 4;

            managedResourceInfo.lowerLimit = (*((float*)unManagedResourceByte));
            unManagedResourceByte += 4;

            *((byte*)tempBoolPtr) = *(unManagedResourceByte)++;
            managedResourceInfo.compositeChannel = tempBool;

            *((byte*)tempBoolPtr) = *(unManagedResourceByte)++;
            managedResourceInfo.compositeTrigger = tempBool;

            *((byte*)tempBoolPtr) = *(unManagedResourceByte)++;
            managedResourceInfo.bitwiseConfigurable = tempBool;

            *((byte*)tempBoolPtr) = *(unManagedResourceByte)++;
            managedResourceInfo.extClock = tempBool;

            // name is read from c style string array (null terminated).
            char[] charArray = new char[36];
            bool isCharZero = false;
            int length = 0;
            // The loop always advances over all 36 bytes, even after the terminator. This keeps
            // the pointer arithmetic fixed whatever the name length.
            for (int i = 0; i < charArray.Length; i++)
            {
                // Once a zero byte is seen, every later byte is ignored, even a nonzero one. For
                // the bytes "AB\0C" the name is "AB".
                if (*unManagedResourceByte != 0 && !isCharZero)
                {
                    charArray[i] = (char)*unManagedResourceByte;
                    length++;
                }
                else
                {
                    isCharZero = true;
                }
                unManagedResourceByte++;
            }
            // Only the counted characters are used. A name that fills all 36 bytes with no
            // terminator gives a 36-character string, and a leading zero gives an empty name.
            managedResourceInfo.name = new string(charArray, 0, length);
        }


        /// <summary>
        /// Error code 1 gets a fixed connection message without calling the driver. Every other
        /// code is looked up through the driver.
        /// </summary>
        internal static string GetErrorMessage(int deviceID, int errorcode)
        {
            string ret;

            if (errorcode == 1)
            {
                ret = deviceString + deviceID.ToString(CultureInfo.InvariantCulture) +
                    " Error: Device connection error.";
            }
            else
            {
                //The string buffer, .Net will guarantee it
                //will be freed, user don't need to free explicitly
                ret = new string('\0', 256);
                CbwApi.Instance.GetErrMsg(errorcode, ref ret);
                // The result always starts with "Dev" and the device number in invariant culture.
                // For device 2 the message reads "Dev2 Error: <text>.".
                ret = deviceString + deviceID.ToString(CultureInfo.InvariantCulture) +
                      " Error: " + ret.TrimEnd('\0');
                // A period is added only when the driver text lacks one, so the message never ends
                // with two periods.
                if (!ret.EndsWith("."))
                    ret += ".";
            }
            return ret;
        }

        /// <summary>
        /// The inverse of the mapping in GetDeviceChannels. Range, port, trigger and device types
        /// fall through and return None.
        /// </summary>
        internal static FunctionType ChannelToFunctionType(ResourceType channelType)
        {
            FunctionType functionType = FunctionType.None;

            switch (channelType)
            {
                case ResourceType.AiChannel:
                    functionType = FunctionType.Ai;
                    break;
                case ResourceType.TiChannel:
                    functionType = FunctionType.Ti;
                    break;
                case ResourceType.DiChannel:
                    functionType = FunctionType.Di;
                    break;
                case ResourceType.CiChannel:
                    functionType = FunctionType.Ci;
                    break;
                case ResourceType.AoChannel:
                    functionType = FunctionType.Ao;
                    break;
                case ResourceType.DoChannel:
                    functionType = FunctionType.Do;
                    break;
                case ResourceType.CoChannel:
                    functionType = FunctionType.Co;
                    break;
            }
            return functionType;
        }

        /// <summary>
        /// The caller's string sets the buffer size. Its length is passed in, its contents are
        /// replaced by that many null characters, and the driver may update both the string and the
        /// length. The driver's error code is returned unchanged.
        /// </summary>
        public static int GetSerialNumber (int deviceID, ref string serialNumber)
        {
            int err = 0;
            // If a null string is passed, reading its Length throws before the driver is called.
            int serialNumberLength = serialNumber.Length;
            serialNumber = new string('\0', serialNumberLength);
            err = CbwApi.Instance.GetConfigString(2, deviceID,
                                                        0, 272, ref serialNumber, ref serialNumberLength);

            return err;
        }
        /// <summary>
        /// Plain capability record. The bool fields are marshalled as single bytes, so the field
        /// order and types must match the unmanaged layout.
        /// </summary>
        public struct FunctionInfo
        {
            public int numberOfChannels;
            public int numberOfRanges;
            public int maxCount;
            public int minBufferSize;
            public int packetSize;

            public int config;
            public int extClockOnlyFlags;
            public int minOutputSampleCount;
            public int winBufAllocSize;

            public float maxThroughput;
            public float maxHWPacedRate;
            public float minHWPacedRate;
            public float maxSWPacedRate;
            public float minSWPacedRate;
            public float baseClock;

            /// <summary>
            /// Specifies if the analog output supports external clock.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool extClockSupport;

            /// <summary>
            /// Specifies if trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool triggerSupport;

            /// <summary>
            /// Specifies if basic digital edge trigger is supported,
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool basicDigitalEdgeTriggerSupport;

            /// <summary>
            /// Specifies if basic digital level trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool basicDigitalLevelTriggerSupport;

            /// <summary>
            /// Specifies if basic analog edge trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool basicAnalogEdgeTriggerSupport;

            /// <summary>
            /// Specifies if gated digital level trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gatedDigitalLevelTriggerSupport;

            /// <summary>
            /// Specifies if gated analog level trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gatedAnalogLevelTriggerSupport;

            /// <summary>
            /// Specifies if gated analog hysterishs trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gatedAnalogHysteresisTriggerSupport;

            /// <summary>
            /// Specifies if gated analog window trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool gatedAnalogWindowTriggerSupport;

            /// <summary>
            /// Specifies if composite trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool compositeTriggerSupport;

            /// <summary>
            /// Specifies if pre-trigger is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool pretrigSupport;

            /// <summary>
            /// Specifies if the analog output queue supports pacer.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool pacerSupport;

            /// <summary>
            /// Specifies if burst mode is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool burstSupport;

            /// <summary>
            /// Specifies if simultaneous start is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool simultSupport;

            /// <summary>
            /// Specifies if routing is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool routingSupport;

            /// <summary>
            /// Specifies if data reverse is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool dataReverse;

            /// <summary>
            /// Specifies if channel parity is required.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool chanParityRequired;

            /// <summary>
            /// Specifies if the block of memory requires contiguous memory.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool contigMemoryRequired;

            /// <summary>
            /// Specifies if n channels with different channel->gains are supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool channelQueueSupport;

            /// <summary>
            /// Specifies if n channels with different rates are supported. Not Implemented.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool scaleQueueSupport;

            /// <summary>
            /// Specifies if individual scale and calibration operation support
            /// is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool individualScaleSupport;

            /// <summary>
            /// Specifies if Duty cycle is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool dutyCycleSupport;

            /// <summary>
            /// Specifies if Count up is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool countUp;

            /// <summary>
            /// Specifies if input and output digital port configurations
            /// should be configured differently.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool configIsDiff;

            /// <summary>
            /// Specifies if the simultaneous start of an analog input and output is supported.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool singlePtConcurrentSupport;

            /// <summary>
            /// Specifies if time tick and analog inputs share the same channels.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool sharedWithAnalogChannels;

            /// <summary>
            /// Specifies if counter supports change the edge that a counter counts.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool programmableCounterEdgeSupport;

            /// <summary>
            /// Specifies if the analog input and time inputs share the channels.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool supportsAiAndTiRanges;

            /// <summary>
            /// Specifies if the analog inputs support High resolution rate.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool supportsHiResRate;

            /// <summary>
            /// Specifies if the analog inputs support TEDS.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool supportsTEDs;

            /// <summary>
            /// Specifies if the board supports queue requires contiguous channels.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool queueRequiresContiguousChannels;

            /// <summary>
            /// Specifies if the device supports single ended
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool supportsSingleEnded;

            /// <summary>
            /// Specifies if the device supports differential
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool supportsDifferential;

            /// <summary>
            /// Specifies if the device supports individual channel config for AIn
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool individualChannelConfigSupport;

            /// <summary>
            /// Specifies if basic digital pattern trigger is supported,
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool basicDigitalPatternTriggerSupport;

            /// <summary>
            /// Specifies if basic analog slope trigger is supported,
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool basicAnalogSlopeTriggerSupport;

            /// <summary>
            /// This field identifies the first value in the enum that belongs to the
            /// trigger constants.
            /// </summary>
            public int firstTcEnumValue;
        }

        /// <summary>
        /// Function type.
        /// </summary>
        public enum FunctionType
        {
            /// <summary>
            /// Not specified.
            /// </summary>
            None = 0,

            /// <summary>
            /// Analog input.
            /// </summary>
            Ai = 1,

            /// <summary>
            /// Analog output.
            /// </summary>
            Ao = 2,

            /// <summary>
            /// Digital input.
            /// </summary>
            Di = 3,

            /// <summary>
            /// Digital output.
            /// </summary>
            Do = 4,

            /// <summary>
            /// Counter input.
            /// </summary>
            Ci = 5,

            /// <summary>
            /// Composite digital input.
            /// </summary>
            Compi = 6,

            /// <summary>
            /// Composite digital output.
            /// </summary>
            Compo = 7,

            /// <summary>
            /// Counter output.
            /// </summary>
            Co = 8,

            /// <summary>
            /// Timer input.
            /// </summary>
            Ti = 9,

            /// <summary>
            /// CJC.
            /// </summary>
            Cjc = 10
        }

        /// <summary>
        /// Resource type.
        /// </summary>
        public enum ResourceType
        {
            /// <summary>
            /// The values are single bits, so types can be combined as masks.
            /// </summary>
            None = 0,
            Device = 1,
            TriggerSource = 2,
            TrigRange = 4,
            AiRange = 8,
            TiRange = 16,
            AoRange = 32,
            DiRange = 64,
            DoRange = 128,
            CiRange = 256,
            AiChannel = 512,
            TiChannel = 1024,
            DiChannel = 2048,
            CiChannel = 4096,
            AoChannel = 8192,
            DoChannel = 16384,
            CoChannel = 32768,
            DiPort = 65536,
            DoPort = 131072,
            CompositeChannel = 262144,
            CompositeTrigger = 524288,
            /// <summary>
            /// 7680 is AiChannel + TiChannel + DiChannel + CiChannel (512 + 1024 + 2048 + 4096).
            /// </summary>
            AllInputChannels = 7680,
            /// <summary>
            /// 24576 is AoChannel + DoChannel (8192 + 16384). CoChannel is not included.
            /// </summary>
            AllOutputChannels = 24576
        }

        /// <summary>
        /// Direction of signal.
        /// </summary>
        internal enum Direction
        {
            /// <summary>
            /// DigitalIn and SignalIn share the value 2, so the two names cannot be told apart at
            /// run time.
            /// </summary>
            DigitalIn = 2,
            DigitalOut = 1,
            SignalIn = 2,
            SignalOut = 4
        }

        /// <summary>
        /// Digital port info
        /// </summary>
        public struct PortInfo
        {
            /// <summary>
            /// This port number.
            /// </summary>
            public int portNumber;

            /// <summary>
            /// Starting bit index.
            /// </summary>
            public int startingBit;
        }

        /// <summary>
        /// Shared, static device-name list, rebuilt by both GetResourceInfos overloads.
        /// </summary>
        private static List<string> deviceList = new List<string>();

        /// <summary>
        /// The field order, the 4-byte enum and the 1-byte bools must match both the driver's
        /// by-ref fill and the manual copy in CopyUnmangedResourcesToManagedResources.
        /// </summary>
        public struct ResourceInfo
        {
            private const string deviceString = "Dev";

            /// <summary>
            /// Resource Type, Device, Trigger Source, TrigRange, AInRange, TmrRange, AOutRange, 
            /// DInRange, DOutRange, CtrRange, AInChannel, TInChannel, DInChannel, CInChannel, AOutChannel,
            /// DOutChannel, COutChannel, DInPort, DOutPort 
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public ResourceType type;

            /// <summary>
            /// Device number (1 - MAXBOARDS)
            /// </summary>
            public int deviceID;

            /// <summary>
            /// Hardware Resource Mask.
            /// </summary>
            public int mask;

            /// <summary>
            /// Single Mode Value matching board resource
            /// </summary>
            public int code;

            /// <summary>
            /// The maximum value of the range.
            /// </summary>
            public float upperLimit;

            /// <summary>
            /// The minimum value of the range.
            /// </summary>
            public float lowerLimit;

            /// <summary>
            /// Specifies if this is a composite channel.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool compositeChannel;

            /// <summary>
            /// Specifies if this is a composite trigger.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool compositeTrigger;

            /// <summary>
            /// Specifies if direction of digital ports can be configured
            /// bitwise.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool bitwiseConfigurable;

            /// <summary>
            /// Specifies if the device supports an external logic level
            /// for its clock.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool extClock;

            /// <summary>
            /// Fixed 36-character field, the same size the manual copy reads.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string name;

            public override string ToString()
            {
                if (type == ResourceType.Device)
                {
                    // The device number is padded to four characters before the name. Device 3
                    // named "X" prints as "Dev3   X".
                    return deviceString + deviceID.ToString(CultureInfo.InvariantCulture).PadRight(4) + name;
                }
                else
                    return name;
            }
        }


        /// <summary>
        /// Each array is marshalled inline as exactly 20 floats, so managed arrays of any other
        /// length do not match the layout.
        /// </summary>
        public struct CounterOutputClockInfo
        {

            /// <summary>
            /// Base clock frequencies for counter output
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20,
                        ArraySubType = UnmanagedType.R4)]
            public float[] coBaseClock;

            /// <summary>
            /// Maximum Hardwared Frequency for Counter output base clocks
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20,
                        ArraySubType = UnmanagedType.R4)]
            public float[] coMaxHWPacedRate;

            /// <summary>
            /// Minimum Hardwared Frequency for Counter output base clocks
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20,
                        ArraySubType = UnmanagedType.R4)]
            public float[] coMinHWPacedRate;
        }

        /// <summary>
        /// Per-channel settings. Each instance owns its four extended-info objects, created with it
        /// and exposed read-only.
        /// </summary>
        public class ChannelInfo
        {
            /// <summary>
            /// Channel resource type, Device, Trigger Source, TrigRange, AInRange, TmrRange, AOutRange, 
            /// DInRange, DOutRange, CtrRange, AInChannel, TInChannel, DInChannel, CInChannel, AOutChannel,
            /// DOutChannel, COutChannel, DInPort, DOutPort .
            /// </summary>
            private ResourceType type;

            /// <summary>
            /// Device number (1 - MAXBOARDS).
            /// </summary>
            private int deviceID;

            /// <summary>
            /// Resource mask.
            /// </summary>
            private int mask;

            /// <summary>
            /// Channel number (0 - MAXRESOURCES).
            /// </summary>
            private int channel;

            /// <summary>
            /// Data index used by API.
            /// </summary>
            private int dataIndex;

            /// <summary>
            /// Specifies if data needs to be scaled.
            /// </summary>
            private int scale;

            /// <summary>
            /// The maximum value of the range.
            /// </summary>
            private float upperLimit;

            /// <summary>
            /// The minimum value of the range.
            /// </summary>
            private float lowerLimit;

            /// <summary>
            /// Specifies if this structure contains valid data.
            /// </summary>
            private bool valid;

            /// <summary>
            /// Extra info to be passed to analog input configuration
            /// functions if the type returned is of type aiChannel.
            /// </summary>
            private AioInfo extendedAioInfo = new AioInfo();

            /// <summary>
            /// Extra info to be passed to digital input configuration
            /// functions if the type returned is of type diChannel.
            /// </summary>
            private DioInfo extendedDioInfo = new DioInfo();

            /// <summary>
            /// Extra info to be passed to counter input configuration
            /// functions if the type returned is of type ciChannel or teChannel.
            /// </summary>
            private CiInfo extendedCiInfo = new CiInfo();

            /// <summary>
            /// Extra info to be passed to counter output configuration
            /// functions if the type returned is of type coChannel.
            /// </summary>
            private CoInfo extendedCoInfo = new CoInfo();

            /// <summary>
            /// Group number that this channel belongs to.
            /// </summary>
            private int groupNumber = -1;

            /// <summary>
            /// Free-form name with no link to ResourceInfo.name.
            /// </summary>
            private string name;

            private int m_errorCode;

            public ChannelInfo()
            {
            }

            public ResourceType Type
            {
                get { return type; }
                set { type = value; }
            }

            public int DeviceID
            {
                get { return deviceID; }
                set { deviceID = value; }
            }

            public int Mask
            {
                get { return mask; }
                set { mask = value; }
            }

            public int Channel
            {
                get { return channel; }
                set { channel = value; }
            }

            public int DataIndex
            {
                get { return dataIndex; }
                set { dataIndex = value; }
            }

            public int Scale
            {
                get { return scale; }
                set { scale = value; }
            }

            public float UpperLimit
            {
                get { return upperLimit; }
                set { upperLimit = value; }
            }

            public float LowerLimit
            {
                get { return lowerLimit; }
                set { lowerLimit = value; }
            }

            public bool Valid
            {
                get { return valid; }
                set { valid = value; }
            }

            public int GroupNumber
            {
                get { return groupNumber; }
                set { groupNumber = value; }
            }


            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public AioInfo ExtendedAioInfo
            {
                get { return extendedAioInfo; }
            }

            public DioInfo ExtendedDioInfo
            {
                get { return extendedDioInfo; }
            }

            public CiInfo ExtendedCiInfo
            {
                get { return extendedCiInfo; }
            }

            public CoInfo ExtendedCoInfo
            {
                get { return extendedCoInfo; }
            }

            public int ErrorCode
            {
                get { return m_errorCode; }
            }

            /// <summary>
            /// Write-only. It hands one controller to all four extended-info objects, so their
            /// validated setters check against that controller from then on.
            /// </summary>
            public MccDaqController ControllerRef
            {
                set
                {
                    extendedAioInfo.ControllerRef =
                    extendedCiInfo.ControllerRef =
                    extendedCoInfo.ControllerRef =
                    extendedDioInfo.ControllerRef = value;
                }
            }

        }

        /// <summary>
        /// Base for the extended-info classes. While m_controllerRef is null, derived setters
        /// accept any value.
        /// </summary>
        public class ExtendedInfo
        {
            protected MccDaqController m_controllerRef;
            public ExtendedInfo()
            {
            }

            internal MccDaqController ControllerRef
            {
                set { m_controllerRef = value; }
                get { return m_controllerRef; }
            }
        }

        public class AioInfo : ExtendedInfo
        {
            /// <summary>
            /// Specifies the initial value of the range for
            /// the specified channel.
            /// </summary>
            private float requestedUpperLimit;

            /// <summary>
            /// Specifies the final value of the range for
            /// the specified channel.
            /// </summary>
            private float requestedLowerLimit;

            /// <summary>
            ///  Determines if the measurement is for a strain gage, a 
            /// potentiometer, a resolver, an LVDT or a rheostat.
            /// </summary>
            private AnalogMeasurementType measurementType;

            /// <summary>
            /// Determines if hardware support 4800 channels and if ai of 
            /// scanning mode should use single ended mode.
            /// </summary>
            private AiChannelMode aiChannelMode;

            public AioInfo()
            {
            }

            public float RequestedUpperLimit
            {
                get { return requestedUpperLimit; }
                set { requestedUpperLimit = value; }
            }

            public float RequestedLowerLimit
            {
                get { return requestedLowerLimit; }
                set { requestedLowerLimit = value; }
            }

            /// <summary>
            /// With a controller set, a value that fails validation is silently dropped and the old
            /// value stays. Without one, every value is stored.
            /// </summary>
            public AnalogMeasurementType MeasurementType
            {
                get { return measurementType; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateMeasurementType(value))
                            measurementType = value;
                    }
                    else
                        measurementType = value;
                }
            }

            /// <summary>
            /// Follows the same rule: a rejected value is ignored.
            /// </summary>
            public AiChannelMode AiChannelMode
            {
                get { return aiChannelMode; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateAiChannelMode(value))
                            aiChannelMode = value;
                    }
                    else
                        aiChannelMode = value;
                }
            }

        }

        public class DioInfo : ExtendedInfo
        {
            /// <summary>
            /// Specifies the total number of bits in the digital Port.
            /// </summary>
            private int bitCount;

            /// <summary>
            /// Specifies the port width.
            /// </summary>
            private int portWidth = 8;

            /// <summary>
            /// Specifies the bit grouping.
            /// </summary>
            private LineGroupingType bitGrouping =
                LineGroupingType.OneChannelForAllLines;

            /// <summary>
            /// Shift index of which bits will correspond to 0 on this port.
            /// </summary>
            private int shiftIndex;

            /// <summary>
            /// Configured.
            /// </summary>
            private bool configured;

            public DioInfo()
            {

            }

            /// <summary>
            /// The same validate-or-keep rule applies to every validated DioInfo setter.
            /// </summary>
            public int BitCount
            {
                get { return bitCount; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateBitCount(value))
                            bitCount = value;
                    }
                    else
                        bitCount = value;
                }
            }

            /// <summary>
            /// The default width is 8 until a value is set and accepted.
            /// </summary>
            public int PortWidth
            {
                get { return portWidth; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidatePortWidth(value))
                            portWidth = value;
                    }
                    else
                        portWidth = value;
                }
            }

            public LineGroupingType BitGrouping
            {
                get { return bitGrouping; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateBitGrouping(value))
                            bitGrouping = value;
                    }
                    else
                        bitGrouping = value;
                }
            }

            public int ShiftIndex
            {
                get { return shiftIndex; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateShiftIndex(value))
                            shiftIndex = value;
                    }
                    else
                        shiftIndex = value;
                }
            }

            public bool Configured
            {
                get { return configured; }
                set { configured = value; }
            }

        }

        /// <summary>
        /// One record per group. The first constructor is for digital grouping, the second for
        /// counter measurement. Each leaves the other's fields at their defaults.
        /// </summary>
        public class GroupInfo
        {
            /// <summary>
            /// Group number.
            /// </summary>
            public int groupNumber;

            /// <summary>
            /// Specifies how many channels reference this group info struct.
            /// </summary>
            public int channelRefCount;

            /// <summary>
            /// Specifies the port width of the group.
            /// </summary>
            public int groupPortWidth;

            /// <summary>
            /// Specifies the bit count of the group.
            /// </summary>
            public int groupBitCount;

            /// <summary>
            /// Digital port bit grouping.
            /// </summary>
            public LineGroupingType bitGrouping =
                LineGroupingType.OneChannelForAllLines;

            public CounterMeasurement measurementType;

            public GroupInfo(int groupNumber, LineGroupingType bitGrouping, int initialWidth)
            {
                this.groupNumber = groupNumber;
                this.bitGrouping = bitGrouping;
                groupPortWidth = initialWidth;
            }

            public GroupInfo(int groupNumber, CounterMeasurement measurementType)
            {
                this.groupNumber = groupNumber;
                this.measurementType = measurementType;
            }
        }

        /// <summary>
        /// Counter-input settings. A validated setter keeps the old value on rejection. The
        /// register setters below also write to hardware.
        /// </summary>
        public class CiInfo : ExtendedInfo
        {
            /// <summary>
            /// Specifies the measurement type.
            /// </summary>
            private CounterMeasurement measurementType;

            /// <summary>
            /// Debounce mode for the board.
            /// </summary>
            private CounterDebounceMode debounceMode =
                CounterDebounceMode.TriggerAfterStable;

            /// <summary>
            /// Debounce time for the board.
            /// </summary>
            private CounterDebounceTime debounceTime =
                CounterDebounceTime.None;

            /// <summary>
            /// Count direction.
            /// </summary>
            private CountDirection countDirection;

            /// <summary>
            /// Initial count.
            /// </summary>
            private long initialCount;

            /// <summary>
            /// Specifies whether the range of the count is
            /// configured.
            /// </summary>
            private bool configured;

            /// <summary>
            /// Counter registers to clear when clearing the counter.
            /// </summary>
            private bool clearOnRead;

            /// <summary>
            /// Counter recycle when counter is full.
            /// </summary>
            private bool recycle = true;

            /// <summary>
            /// Specifies if the output will turn on when limit is reached.
            /// </summary>
            private bool outputOn;

            /// <summary>
            /// Specifies if a counter's counting is limited by settings in its maxlimit and minlimit registers.
            /// </summary>
            private bool rangeLimitOn;

            /// <summary>
            /// Specifies if the outputted clock, gate, or control output should be inverted.
            /// </summary>
            private bool invertGate;

            /// <summary>
            /// Specifies what the gating source should do to a counter when its gate is high or
            /// low counter.
            /// </summary>
            private GateFunction gateFunction;

            /// <summary>
            /// Specifies the units to use when setting up the pulse width measurement.
            /// </summary>
            private PulseWidthUnits _pulseWidthUnits;

            /// <summary>
            /// Specifies the units to use for the outgoing clock signal. Used exclusively with Quad
            /// output counters.
            /// </summary>
            private TimingModeUnits _timingModeUnits;

            /// <summary>
            /// Specifies how a counter's gate signal will affect its period measurements.
            /// </summary>
            private PeriodGateFunction _periodGateFunction;

            /// <summary>
            /// Specifies how a counter's gate input should affect its pulse width measurement.
            /// </summary>
            private PulseWidthGateFunction _pulseWidthGateFunction;

            /// <summary>
            /// Specifies how a counter's gate input should affect its frequency measurement.
            /// </summary>
            private FrequencyGateFunction _frequencyGateFunction;

            /// <summary>
            /// Specifies the initial output value before counter is started.
            /// Only applicable to counter output.
            /// </summary>
            private OutputInitialState outputInitialState;

            /// <summary>
            /// Sets value to be counted down by when configuring counter in C8254.
            /// As counter counts down, counter value wraps around to maximum at 0.
            /// </summary>
            private ulong minLimitReg;

            /// <summary>
            /// Sets value that counter will count up to before resetting to zero.
            /// </summary>
            private ulong maxLimitReg = 0xFFFFFFFF;

            /// <summary>
            /// This register sets the initial count after
            /// configuration and when a count reaches terminal count.
            /// </summary>
            private ulong outputVal0Reg;            
            
            /// <summary>
            /// This register sets output in SQUARE_WAVE
            /// configuration.
            /// </summary>          
            private ulong outputVal1Reg;

            /// <summary>
            /// Measurement time when measurement type is frequency, period, and pulse width
            /// </summary>
            private double measurementTime = 0.1; //seconds

            /// <summary>
            /// Specifies the timing resolution (timers only).
            /// </summary>
            private MeasurementTickSizes measurementTickSize;

            /// <summary>
            /// Specifies the units to use when setting up the frequency measurement.
            /// </summary>
            private FrequencyUnits frequencyUnits;

            /// <summary>
            /// Specifies the units to use when setting up the period measurement.
            /// </summary>
            private PeriodUnits periodUnits;

            /// <summary>
            /// Specifies the edge that counter uses for counting.
            /// </summary>
            private CounterEdgeDetection edgeDetection;

            /// <summary>
            /// Specifies the channel to count when global counting.
            /// </summary>
            private int mapChannel;

            /// <summary>
            /// Specifies the encoder configuration to be used with 
            /// TMR2_ENCODER and TMR3_ENCODER.
            /// </summary>
            private EncoderType encoderType;

            /// <summary>
            /// Selects the decoding mode for quadrature inputs.
            /// </summary>
            private QuadratureDecodingType decodingType;

            /// <summary>
            /// Selects the Z Index mode for quadrature inputs.
            /// </summary>
            private ZIndexMode zIndexMode;

            /// <summary>
            /// Selects the counting mode for quadrature inputs.
            /// </summary>
            private EncoderCountingMode encoderCountingMode;

            /// <summary>
            /// Max Rev limit register in Encoder counter is used for Modulo N limit,
            /// user provide Modulo N value if encoder counter configured with Modulo N
            /// or user provide range limit value if encoder counter configured
            /// with Range limit.
            /// </summary>
            private int rangeLimitValue = 0x8000;
            /// <summary>
            /// Default Modulo N value, kept separate from rangeLimitValue.
            /// </summary>
            private int moduloNValue = 0x1FA0;

            /// <summary>
            /// Specifies the units to use for linearizing and measuring encoder channels.
            /// </summary>
            private EncoderUnits encoderUnits;

            /// <summary>
            /// Identifies the number of encoder counts for one revolution.
            /// This is used to measure encoder channels in Revolutions.
            /// Also used in linearization. Leave it 0 if not used.
            /// </summary>
            private int pulsesPerRevolution = 256;

            /// <summary>
            /// Identifies the position difference between any two encoder counts.
            /// Used to measure encoder channels in Distance Per pulse order to
            /// get useful readings. This value must be in the same units as minPosition
            /// and maxPosition. Leave it 0 if not used. Must be non-zero if
            /// DistancePerPulseOn is set.
            /// </summary>
            private double distancePerPulse = 0.001;

            /// <summary>
            /// Identifies the number of pulses per unit of whatever units you
            /// want in order to get useful readings.
            /// </summary>
            private float pulsesPerUnit = 100;

            /// <summary>
            /// Identifies the minimum amount of whatever units the encoder is
            /// measuring. Used in linearization and when scaling the encoder's
            /// reading.
            /// </summary>
            private float minPosition = -12;

            /// <summary>
            /// identifies the amount of whatever units the encoder is measuring,
            /// that correspond to the counter's maximum register value. Used in
            /// linearization and when scaling the encoder's reading
            /// </summary>
            private float maxPosition = 12;

            /// <summary>
            /// Set initial event counter value when counter is set up for measuring encoder position
            /// </summary>
            private double initialPosition;

            /// <summary>
            /// Specifies whether or not an encoder counter uses its FLT/GATE pin, and how.
            /// </summary>
            private FLGPinSettings flgPinSettings;

            /// <summary>
            /// Selects the output format for quadrature data.
            /// </summary>
            private EncoderDataFormat encoderDataFormat;

            public CiInfo()
            {

            }

            /// <summary>
            /// With a controller set, the tick size is overwritten for the listed device types even
            /// when the new measurement type is rejected.
            /// </summary>
            public CounterMeasurement MeasurementType
            {
                get
                {
                    return measurementType;
                }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterMeasurementType(value))
                            measurementType = value;

                        //timer interface boards its internal timer clock source ticket frequency 
                        //is changed with input measurement type 
                        if (m_controllerRef.DeviceType == 302
                            || m_controllerRef.DeviceType == 295)
                            measurementTickSize = MeasurementTickSizes.CtrTick20Pt83ns;
                        else if (m_controllerRef.DeviceType == 317
                            || m_controllerRef.DeviceType == 318)
                            measurementTickSize = MeasurementTickSizes.CtrTick20ns;
                    }
                    else
                        measurementType = value;
                }
            }

            public CounterDebounceMode DebounceMode
            {
                get { return debounceMode; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterDebounceMode(value))
                            debounceMode = value;
                    }
                    else
                        debounceMode = value;
                }
            }

            public CounterDebounceTime DebounceTime
            {
                get { return debounceTime; }
                set
                {

                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterDebounceTime(value))
                            debounceTime = value;
                    }
                    else
                        debounceTime = value;
                }
            }

            public CounterEdgeDetection EdgeDetection
            {
                get { return edgeDetection; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterEdgeDetection(value))
                            edgeDetection = value;
                    }
                    else
                        edgeDetection = value;
                }
            }

            public int MapChannel
            {
                get { return mapChannel; }
                set { mapChannel = value; }
            }

            public CountDirection CountDirection
            {
                get { return countDirection; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterCountDirection(value))
                            countDirection = value;
                    }
                    else
                        countDirection = value;

                }
            }

            public long InitialCount
            {
                get { return initialCount; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterIntialCount(value))
                            initialCount = value;
                    }
                    else
                        initialCount = value;
                }
            }

            public bool Configured
            {
                get { return configured; }
                set { configured = value; }
            }

            public double MeasurementTime
            {
                get { return measurementTime; }
                set { measurementTime = value; }
            }

            /// <summary>
            /// The value is stored unchecked in both branches.
            /// </summary>
            public EncoderType EncoderType
            {
                set
                {
                    if (m_controllerRef != null)
                        encoderType = value;
                    else
                        encoderType = value;
                }
                get { return encoderType; }
            }

            public QuadratureDecodingType DecodingType
            {
                get { return decodingType; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateQuadratureDecodingType(value))
                            decodingType = value;
                    }
                    else
                        decodingType = value;
                }
            }

            public ZIndexMode ZIndexMode
            {
                get { return zIndexMode; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateEncoderZIndexMode(value))
                            zIndexMode = value;
                    }
                    else
                        zIndexMode = value;
                }
            }

            /// <summary>
            /// Stored without validation, whether or not a controller is set.
            /// </summary>
            public EncoderCountingMode EncoderCountingMode
            {
                get { return encoderCountingMode; }
                set
                {
                    if (m_controllerRef != null)
                        encoderCountingMode = value;
                    else
                        encoderCountingMode = value;
                }
            }

            public int RangeLimitValue
            {
                get { return rangeLimitValue; }
                set { rangeLimitValue = value; }
            }

            public int ModuloNValue
            {
                get { return moduloNValue; }
                set { moduloNValue = value; }
            }

            public FrequencyUnits FrequencyUnits
            {
                get { return frequencyUnits; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateFrequencyUnits(value))
                            frequencyUnits = value;
                    }
                    else
                        frequencyUnits = value;
                }
            }

            public PeriodUnits PeriodUnits
            {
                get { return periodUnits; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidatePeriodUnits(value))
                            periodUnits = value;
                    }
                    else
                        periodUnits = value;
                }
            }

            public EncoderUnits EncoderUnits
            {
                get { return encoderUnits; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateEncoderUnits(value))
                            encoderUnits = value;
                    }
                    else
                        encoderUnits = value;
                }
            }

            public int PulsesPerRevolution
            {
                get { return pulsesPerRevolution; }
                set { pulsesPerRevolution = value; }
            }

            public float PulsesPerUnit
            {
                get { return pulsesPerUnit; }
                set { pulsesPerUnit = value; }
            }

            public float MinPosition
            {
                get { return minPosition; }
                set { minPosition = value; }
            }

            public float MaxPosition
            {
                get { return maxPosition; }
                set { maxPosition = value; }
            }

            public double DistancePerPulse
            {
                get { return distancePerPulse; }
                set { distancePerPulse = value; }
            }

            public double InitialPosition
            {
                get { return initialPosition; }
                set { initialPosition = value; }
            }

            public EncoderDataFormat DataFormat
            {
                get { return encoderDataFormat; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateEncoderDataFormat(value))
                            encoderDataFormat = value;
                    }
                    else
                        encoderDataFormat = value;
                }
            }

            /// <summary>
            /// Stored without validation, whether or not a controller is set.
            /// </summary>
            public FLGPinSettings FLGPinSettings
            {
                get { return flgPinSettings; }
                set
                {
                    if (m_controllerRef != null)
                        flgPinSettings = value;
                    else
                        flgPinSettings = value;
                }
            }

            #region

            public bool ClearOnRead
            {
                get
                {
                    return clearOnRead;
                }
                set
                {
                    clearOnRead = value;
                }
            }

            public bool Recycle
            {
                get
                {
                    return recycle;
                }
                set
                {
                    recycle = value;
                }
            }

            public bool OutputOn
            {
                get
                {
                    return outputOn;
                }
                set
                {
                    outputOn = value;
                }
            }

            public bool RangeLimitOn
            {
                get
                {
                    return rangeLimitOn;
                }
                set
                {
                    rangeLimitOn = value;
                }
            }

            public bool InvertGate
            {
                get
                {
                    return invertGate;
                }
                set
                {
                    invertGate = value;
                }
            }

            public GateFunction GateFunction
            {
                get
                {
                    return gateFunction;
                }
                set
                {
                    gateFunction = value;
                }
            }

            public PulseWidthUnits PulseWidthUnits
            {
                get
                {
                    return _pulseWidthUnits;
                }
                set
                {
                    _pulseWidthUnits = value;
                }
            }

            public TimingModeUnits TimingModeUnits
            {
                get
                {
                    return _timingModeUnits;
                }
                set
                {
                    _timingModeUnits = value;
                }
            }

            public PeriodGateFunction PeriodGateFunction
            {
                get
                {
                    return _periodGateFunction;
                }
                set
                {
                    _periodGateFunction = value;
                }
            }

            public FrequencyGateFunction FrequencyGateFunction
            {
                get
                {
                    return _frequencyGateFunction;
                }
                set
                {
                    _frequencyGateFunction = value;
                }
            }

            public PulseWidthGateFunction PulseWidthGateFunction
            {
                get
                {
                    return _pulseWidthGateFunction;
                }
                set
                {
                    _pulseWidthGateFunction = value;
                }
            }

            public OutputInitialState OutputInitialState
            {
                set
                {
                    outputInitialState = value;
                }
                get
                {
                    return outputInitialState;
                }
            }

            /// <summary>
            /// The setter stores the value, then loads it into the hardware register, truncated to
            /// 32 bits. ControllerRef must be set first.
            /// </summary>
            public ulong MinLimitReg
            {
                get
                {
                    return minLimitReg;
                }
                set
                {
                    minLimitReg = value;
                    ControllerRef.LoadCounterRegister32(this, CounterRegisterType.MinLimitReg, (uint)minLimitReg);
                }
            }

            /// <summary>
            /// The default 0xFFFFFFFF is the largest value that survives the 32-bit truncation
            /// unchanged.
            /// </summary>
            public ulong MaxLimitReg
            {
                get
                {
                    return maxLimitReg;
                }
                set
                {
                    maxLimitReg = value;
                    ControllerRef.LoadCounterRegister32(this, CounterRegisterType.MaxLimitReg, (uint)maxLimitReg);
                }
            }

            /// <summary>
            /// Also written to hardware on set, with the same 32-bit truncation and ControllerRef
            /// requirement.
            /// </summary>
            public ulong OutputVal0Reg
            {
                set
                {
                    outputVal0Reg = value;
                    ControllerRef.LoadCounterRegister32(this, CounterRegisterType.OutputVal0Reg, (uint)outputVal0Reg);
                }
                get
                {
                    return outputVal0Reg;
                }
            }

            /// <summary>
            /// Also written to hardware on set, with the same 32-bit truncation and ControllerRef
            /// requirement.
            /// </summary>
            public ulong OutputVal1Reg
            {
                get
                {
                    return outputVal1Reg;
                }
                set
                {
                    outputVal1Reg = value;
                    ControllerRef.LoadCounterRegister32(this, CounterRegisterType.OutputVal1Reg, (uint)outputVal1Reg);
                }
            }

            public MeasurementTickSizes MeasurementTickSize
            {
                get
                {
                    return measurementTickSize;
                }
                set
                {
                    measurementTickSize = value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Counter-output and pulse settings. The validated setters keep the old value when a
        /// controller rejects the new one.
        /// </summary>
        public class CoInfo : ExtendedInfo
        {
            /// <summary>
            /// The frequency of the internal clock.
            /// </summary>
            private double frequency = 100;

            /// <summary>
            /// Specifies the external clock rate (Hz).
            /// </summary>
            private double externalClockRate;

            /// <summary>
            /// Specifies the type of rate generation to use.
            /// </summary>
            private RateGenerationType rateGenerationType;

            /// <summary>
            /// Specifies the Counter clock source.
            /// </summary>
            private CounterClockSource counterClockSource;

            /// <summary>
            /// The duty cycle of the internal clock. 
            /// Specify a value between 0,0 and 1,0.
            /// </summary>
            private double pulseDutyCycle = 0.5;

            /// <summary>
            /// The initial delay in seconds before the
            /// pulse train generation begins.
            /// </summary>
            private double pulseInitialDelay;

            /// <summary>
            /// Specifies the output value of the counter between pulses.
            /// </summary>
            private IdleState pulseIdleState;

            /// <summary>
            /// The number of pulses to generate. -1 means continuous.
            /// </summary>
            private int pulseCount;

            /// <summary>
            /// Specifies the options for rate generation.
            /// </summary>
            private int pulseOptions;

            #region Private Fields

            /// <summary>
            /// The low time of the pulse.
            /// </summary>
            private double pulseLowTime = 0.1; //seconds

            /// <summary>
            /// The high time of the pulse.
            /// </summary>
            private double pulseHighTime = 0.1;

            /// <summary>
            /// The low clock ticks of the pulse.
            /// </summary>
            private int pulseLowTicks = 100;

            /// <summary>
            /// The high clock ticks of the pulse.
            /// </summary>
            private int pulseHighTicks = 100;

            #endregion

            public CoInfo()
            {

            }

            /// <summary>
            /// The default is 100. A rejected value leaves the previous frequency in place.
            /// </summary>
            public double Frequency
            {
                get { return frequency; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateRateGenerationFrequency(value))
                            frequency = value;
                    }
                    else
                        frequency = value;
                }
            }

            public double ExternalClockRate
            {
                get { return externalClockRate; }
                set { externalClockRate = value; }
            }

            public RateGenerationType RateGenerationType
            {
                get { return rateGenerationType; }
                set { rateGenerationType = value; }
            }
            public CounterClockSource CounterClockSource
            {
                get { return counterClockSource; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateCounterClockSource(value))
                            counterClockSource = value;
                    }
                    else
                        counterClockSource = value;
                }
            }

            /// <summary>
            /// The default 0.5 is half of each period.
            /// </summary>
            public double PulseDutyCycle
            {
                get { return pulseDutyCycle; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateRateGenerationDutyCycle(value))
                            pulseDutyCycle = value;
                    }
                    else
                        pulseDutyCycle = value;
                }
            }

            public double PulseInitialDelay
            {
                get { return pulseInitialDelay; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateRateGenerationMaxDelay(value))
                            pulseInitialDelay = value;
                    }
                    else
                        pulseInitialDelay = value;

                }
            }

            public IdleState PulseIdleState
            {
                set { pulseIdleState = value; }
                get { return pulseIdleState; }
            }

            public int PulseCount
            {
                get { return pulseCount; }
                set { pulseCount = value; }
            }

            public int PulseOptions
            {
                get { return pulseOptions; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateRateGenerationOptions(value))
                            pulseOptions = value;
                    }
                    else
                        pulseOptions = value;
                }
            }

            public double PulseLowTime
            {
                get { return pulseLowTime; }
                set { pulseLowTime = value; }
            }

            public double PulseHighTime
            {
                get { return pulseHighTime; }
                set { pulseHighTime = value; }
            }

            /// <summary>
            /// The tick defaults are 100 low and 100 high, each validated separately.
            /// </summary>
            public int PulseLowTicks
            {
                get { return pulseLowTicks; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateRateGenerationLowTicks(value))
                            pulseLowTicks = value;
                    }
                    else
                        pulseLowTicks = value;
                }
            }

            public int PulseHighTicks
            {
                get { return pulseHighTicks; }
                set
                {
                    if (m_controllerRef != null)
                    {
                        if (m_controllerRef.ValidateRateGenerationHighTicks(value))
                            pulseHighTicks = value;
                    }
                    else
                        pulseHighTicks = value;
                }
            }
        }

        /// <summary>
        /// Counter type.
        /// </summary>
        public enum CounterType
        {
            /// <summary>
            /// 8254 counter.
            /// </summary>
            Ctr8254 = 1,

            /// <summary>
            /// 9513 counter.
            /// </summary>
            Ctr9513 = 2,

            /// <summary>
            /// 8536 counter.
            /// </summary>
            Ctr8536 = 3,

            /// <summary>
            /// 7266 counter.
            /// </summary>
            Ctr7266 = 4,

            /// <summary>
            /// Event counter.
            /// </summary>
            CtrEvent = 5,

            /// <summary>
            /// Scan counter.
            /// </summary>
            CtrScan = 6,

            /// <summary>
            /// Time counter.
            /// </summary>
            CtrTimer = 7,

            /// <summary>
            /// Encoder and scan counter.
            /// </summary>
            CtrScanEncoder = 8,

            /// <summary>
            /// No summary exists for this value. It continues the sequence at 9.
            /// </summary>
            PulseTimer = 9
        }

        /// <summary>
        /// Specifies a status of the background operation, Idle, Running, Error (Complete with errors).
        /// </summary>
        public enum Status : short
        {
            /// <summary>
            /// Always returned by ULStat to indicate an error while polling. No background operation running.
            /// </summary>
            Error = -1,

            /// <summary>
            /// No background operation running.
            /// </summary>
            Idle = 0,

            /// <summary>
            /// Background operation running (or paused between blocks).
            /// </summary>
            Running = 1
        }


        /// <summary>
        /// Options for analog input and analog output.
        /// </summary>
        public enum Options
        {
            /// <summary>
            /// Blocking operation with trigger and start pulse.
            /// </summary>
            Default = 0,

            /// <summary>
            /// Background operation.
            /// </summary>
            Background = 1,

            /// <summary>
            /// Continuous, cycling operation with trigger and start pulse.
            /// </summary>
            Continuous = 2,

            /// <summary>
            /// Convert data to voltage prior to returning.
            /// </summary>
            ConvertData = 8,

            /// <summary>
            /// Scale the data to the current resolution of the data conversion
            /// parameter (Ai) or the D/A conversion parameter (Ao).
            /// </summary>
            ScaleData = 16,

            /// <summary>
            /// External trigger input.
            /// </summary>
            ExtTrigger = 16384,

            /// <summary>
            /// Simultaneous mode used with analog input or analog output or
            /// simultaneous start mode with PMD-1208LS.
            /// </summary>
            Simultaneous = 512,

            /// <summary>
            /// Burstmode.
            /// </summary>
            BurstMode = 4096,

            /// <summary>
            /// External clock input.
            /// </summary>
            ExtClock = 4,

            /// <summary>
            /// UlCTrInit 32-bit event counter mode.
            /// </summary>
            Ctr32Bit = 256,

            /// <summary>
            /// UlCTrInit 64-bit timer mode.
            /// </summary>
            Ctr64Bit = 1024,

            /// <summary>
            /// Transfer in 16-bit words.
            /// </summary>
            WordXfer = 256,

            /// <summary>
            /// Transfer in 32-bit words.
            /// </summary>
            DWordXfer = 512,

            /// <summary>
            /// Use ADC clock to clock channel and trigger external acquisition.
            /// </summary>
            AdcClockTrig = 524288,

            /// <summary>
            /// Use ADC clock to clock channel.
            /// </summary>
            AdcClock = 1048576,

            /// <summary>
            /// Specifies buffered I/O Operation.
            /// </summary>
            NonStreamedIO = 262144,

            /// <summary>
            /// Specifies burst I/O Operation.
            /// </summary>
            BurstIO = 65536,

            /// <summary>
            /// Specifies retrigger mode.
            /// </summary>
            Retrigger = 131072,

            /// <summary>
            /// Use the hi-resolution sampling rate.
            /// </summary>
            HiResRate = 2097152,

            /// <summary>
            /// Perform measurement and apply calibration before final analog input data,
            /// only used with SSR_AIn().
            /// </summary>
            ShuntCal = 4194304,

            /// <summary>
            /// Perform measurement and null adjustment before final analog input data,
            /// only used with SSR_AIn().
            /// </summary>
            OffsetNull = 8388608,

            /// <summary>
            /// Does not clear register on reading timer in UlDTOutScan.
            /// </summary>
            NoClear = 2048,

            /// <summary>
            /// Configures advanced functionality timer register.
            /// </summary>
            EncoderModeBit32 = 4
        }

        /// <summary>
        /// Specifies how counter decodes quadrature inputs.
        /// </summary>
        public enum TinOptions
        {
            /// <summary>
            /// Only two options: 0 applies the filter, 1024 turns it off.
            /// </summary>
            Filter = 0,
            NoFilter = 1024
        }

        /// <summary>
        /// Specifies the TC(Temperature Input) conversion mode.
        /// </summary>
        public enum TemperatureInputUnits
        {
            DegC = 0,
            DegF = 1,
            Kelvins = 2,
            Volts = 4
        }


        /// <summary>
        /// Support Mask.
        /// </summary>
        internal enum SupportMask
        {
            None = 0,
            TrigSupport = 1 << 0, //0x1
            AiSupport = 1 << 1,   //0x2
            TiSupport = 1 << 2,   //0x4
            DiSupport = 1 << 3,   //0x8
            CiSupport = 1 << 4,   //0x10
            AoSupport = 1 << 5,   //0x20
            DoSupport = 1 << 6,   //0x40
            CoSupport = 1 << 7,   //0x80
            MultiFunctionSupport = 1 << 8, //0x100
            AllInputSupport = AiSupport | TiSupport | DiSupport | CiSupport, // 0x1E
            AllOutputSupport = AoSupport | DoSupport //0x60
        }

        /// <summary>
        /// Specifies the signal to drive out the counter output.
        /// </summary>
        internal enum Signal
        {
            AdcConvert = 1,
            StartTrig = 4
        }

        /// <summary>
        /// ANY_IFC is the OR of all three bits, giving 7.
        /// </summary>
        [FlagsAttribute]
        public enum DaqDeviceInterface
        {
            USB_IFC = 1,
            BLUETOOTH_IFC = 2,
            ETHERNET_IFC = 4,
            ANY_IFC = USB_IFC | ETHERNET_IFC | BLUETOOTH_IFC
        }

        /// <summary>
        /// The UL data buffer that a controller's scans fill or drain, through Handle. Allocate
        /// holds 16-bit samples, Allocate32 32-bit samples and Allocate64 64-bit samples. Each
        /// call first frees the block held before, so Handle is the last block allocated, and is
        /// IntPtr.Zero before the first call, after Dispose, or when the allocation failed. The
        /// block comes from DaqDevInfoApi.StdBufAlloc (size in bytes) and goes back through
        /// StdBufFree.
        /// </summary>
        public class Memory : IDisposable
        {
            private IntPtr handle = IntPtr.Zero;
            private bool isContiguous;

            public IntPtr Handle
            {
                get { return handle; }
            }

            /// <summary>
            /// Set when the device needs the samples in one contiguous block
            /// (FunctionInfo.contigMemoryRequired or chanParityRequired). StdBufAlloc always
            /// returns a single block, so the flag only records the request.
            /// </summary>
            public bool IsContiguous
            {
                get { return isContiguous; }
                set { isContiguous = value; }
            }

            public void Allocate(int sampleCount)
            {
                Allocate(sampleCount, sizeof(ushort));
            }

            public void Allocate32(int sampleCount)
            {
                Allocate(sampleCount, sizeof(uint));
            }

            public void Allocate64(int sampleCount)
            {
                Allocate(sampleCount, sizeof(double));
            }

            private void Allocate(int sampleCount, int sampleSize)
            {
                Dispose();
                handle = DaqDevInfoApi.Instance.StdBufAlloc(sampleCount * sampleSize);
            }

            /// <summary>
            /// Frees the block, if any. A controller calls it when it is disposed.
            /// </summary>
            public void Dispose()
            {
                if (handle != IntPtr.Zero)
                {
                    DaqDevInfoApi.Instance.StdBufFree(handle);
                    handle = IntPtr.Zero;
                }
            }
        }
    }
}
