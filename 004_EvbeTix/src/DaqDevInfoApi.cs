/*
 * Loads the native device-information library once per process and exposes its exports as instance
 * methods on a lazily created singleton. The private constructor picks the 64-bit or 32-bit
 * library file from the process pointer size. It then looks up each export by name with
 * GetProcAddress and wraps it in a typed delegate kept in a private field. Each public method
 * forwards its arguments to one of those delegates and returns the native result unchanged.
 * Exports bound without a check must exist, or construction fails. Exports bound under a check may
 * be absent, and their wrappers then return a fixed fallback instead of calling native code.
 */
using System;
using System.Runtime.InteropServices;
using static EvbeTix.GalsarenDaq;

namespace EvbeTix
{
	public class DaqDevInfoApi
	{
		/// <summary>
		/// Imported from kernel32 so the library is loaded at run time by file name rather than
		/// bound through a static DllImport, which lets the constructor choose between two file
		/// names.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
		static extern IntPtr LoadLibrary(string dllName);

		/// <summary>
		/// Returns IntPtr.Zero when the module has no export with the given name; the constructor's
		/// optional bindings depend on that to detect absent functions.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
		static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

		/// <summary>
		/// Assigned only inside the lock in Instance, and only after the constructor returns; if
		/// construction throws, it stays null and the next access attempts construction again.
		/// </summary>
		private static DaqDevInfoApi m_instance;
		/// <summary>
		/// Private lock object, so no code outside this class can lock on it and interfere with
		/// singleton creation.
		/// </summary>
		private static object m_syncRoot = new Object();
		/// <summary>
		/// Module handle for the loaded library, or IntPtr.Zero if loading failed. No FreeLibrary
		/// call appears in this class, so once loaded the library stays loaded for the life of the
		/// process.
		/// </summary>
		static IntPtr m_daqDevInfoDll;

		/// <summary>
		/// Delegates bound to native exports. Fields assigned without a GetProcAddress check are
		/// non-null whenever construction succeeded. The fields bound under a check (inventory by
		/// interface, device creation, temperature, trigger, counter measurement, block size, DIO
		/// width, encoder, timer and Ethernet queries) stay null when the export is missing.
		/// </summary>
		private RefreshFunctionInfoP _RefreshFunctionInfo;
		private EnableExtendedULConfigItemsP _EnableExtendedULConfigItems;
		private GetDaqDeviceInventoryP _GetDaqDeviceInventory;
		private GetDeviceInventoryP _GetDeviceInventory;
		private LoadConfigP _LoadConfig;
		private SaveConfigP _SaveConfig;
		private AddBoardP _AddBoard;
		private CreateDaqDeviceP _CreateDaqDevice;
		private DeleteBoardP _DeleteBoard;
		private GetNumberOfResourcesP _GetNumberOfResources;
		private GetDiPortInfoP _GetDiPortInfo;
		private GetDoPortInfoP _GetDoPortInfo;
		private GetResourceInfoP _GetResourceInfo;
		private GetResourceInfoPointerP _GetResourceInfoPointer;
		private GetFunctionInfoP _GetFunctionInfo;
		private GetCounterOutputClockInfoP _GetCounterOutputClockInfo;
		private GetTriggerInfoP _GetTriggerInfo;
		private StdBufAllocP _StdBufAlloc;
		private StdBufFreeP _StdBufFree;
		private RequiresScanRateCalculationP _RequiresScanRateCalculation;
		private SupportsTemperatureNoFilterP _SupportsTemperatureNoFilter;
		private SupportsNoScaleTemperatureRangeP _SupportsNoScaleTemperatureRange;
		private IsRangeIgnoredP _IsRangeIgnored;
		private GetCalculatedScanRateP _GetCalculatedScanRate;
		private PortConfigurationP _PortConfiguration;
		private GetWidthOfHighSpeedPortP _GetWidthOfHighSpeedPort;
		private GetMaxBurstRateP _GetMaxBurstRate;
		private ULDetectedP _ULDetected;
		private Init9513CounterP _Init9513Counter;
		private Config9513CounterP _Config9513Counter;
		private Config8254CounterP _Config8254Counter;
		private Config8254CounterForSquareWaveP _Config8254CounterForSquareWave;
		private Stop8254CounterP _Stop8254Counter;
		private IsFPGA3000DesignP _IsFPGA3000Design;
		private RefreshBurstIOScanRateLimitsP _RefreshBurstIOScanRateLimits;
		private GetBurstIOFifoSizeP _GetBurstIOFifoSize;
		private GetDynamicPacketSizeP _GetDynamicPacketSize;
		private VoltsSupportedByTempDeviceP _VoltsSupportedByTempDevice;
		private SupportsTriggerChannelWithoutAuxSignalRoutingP _SupportsTriggerChannelWithoutAuxSignalRouting;
		private RequiresScanRateLimitLookUpTableP _RequiresScanRateLimitLookUpTable;
		private GetScanRateLookupValuesP _GetScanRateLookupValues;
		private GetDACFifoSizeP _GetDACFifoSize;
		private GetScanRateBlocksizeP _GetScanRateBlocksize;
		private GetScanRateBlocksizeDlabP _GetScanRateBlocksizeDlab;
		private GetCompositeInputDeviceTypeP _getCompositeInputDeviceType;
		private SupportsHardwareCounterMeasurementsP _SupportsHardwareCounterMeasurements;
		private Supports16BitDioTransfersP _Supports16BitDioTransfers;
		private Supports32BitDioTransfersP _Supports32BitDioTransfers;
		private SupportsAnalogInputChannelTriggerP _SupportsAnalogInputChannelTrigger;
		private SupportsEncodersP _SupportsEncoders;
		private EncoderRequiresMultipleChannelsP _EncoderRequiresMultipleChannels;
		private GetNumberOfValidEncoderChannelsP _GetNumberOfValidEncoderChannels;
		private ValidEncoderChannelsP _ValidEncoderChannels;
		private GetTimerOutputMinPulseWidthP _GetTimerOutputMinPulseWidth;
		private GetTimerOutputMaxDelayP _GetTimerOutputMaxDelay;
		private IsEthernetDeviceP _IsEthernetDevice;

		/// <summary>
		/// Creates the single instance lazily under m_syncRoot, so concurrent first calls construct
		/// only one object and load the library only once. Later calls still take the lock before
		/// returning the cached instance.
		/// </summary>
		public static DaqDevInfoApi Instance
		{
			get 
			{
				lock (m_syncRoot) 
				{
					if (m_instance == null)
					{
						m_instance = new DaqDevInfoApi();
					}
				}

				return m_instance;
			}
		}

		/// <summary>
		/// No access modifier makes this constructor private, so Instance is the only way to obtain
		/// an object of this class.
		/// </summary>
		DaqDevInfoApi()
		{
			// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, and a process can only
			// load a library of its own bitness; hence the two file names.
			if (IntPtr.Size == 8)
			{
				m_daqDevInfoDll = LoadLibrary("daqdevinfo64.dll");
			}
			else
			{
				m_daqDevInfoDll = LoadLibrary("daqdevinfo.dll");
			}


			// When loading fails, every delegate field stays null. Wrappers that test for null
			// then return their fallback, while the others throw NullReferenceException when
			// called, because they invoke a null delegate.
			if (m_daqDevInfoDll != IntPtr.Zero)
			{
				// The GetProcAddress result goes straight into GetDelegateForFunctionPointer. A
				// missing export therefore yields IntPtr.Zero, the marshal call throws
				// ArgumentNullException, and construction is aborted with Instance left unset.
				// Every unchecked binding below behaves the same way, so their order does not
				// matter for success, only for which missing name throws first.
				_RefreshFunctionInfo = (RefreshFunctionInfoP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "RefreshFunctionInfo"), typeof(RefreshFunctionInfoP));

				_EnableExtendedULConfigItems = (EnableExtendedULConfigItemsP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "EnableExtendedULConfigItems"), typeof(EnableExtendedULConfigItemsP));
				
				_GetDaqDeviceInventory = (GetDaqDeviceInventoryP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetDaqDeviceInventory"), typeof(GetDaqDeviceInventoryP));

				_LoadConfig = (LoadConfigP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "LoadConfig"), typeof(LoadConfigP));
				_SaveConfig = (SaveConfigP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "SaveConfig"), typeof(SaveConfigP));
				_AddBoard = (AddBoardP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "AddBoard"), typeof(AddBoardP));
				_DeleteBoard = (DeleteBoardP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "DeleteBoard"), typeof(DeleteBoardP));

				_GetNumberOfResources = (GetNumberOfResourcesP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetNumberOfResources"), typeof(GetNumberOfResourcesP));
				
				_GetDiPortInfo = (GetDiPortInfoP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetDiPortInfo"), typeof(GetDiPortInfoP));
				
				_GetDoPortInfo = (GetDoPortInfoP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetDoPortInfo"), typeof(GetDoPortInfoP));
				
				_GetResourceInfo = (GetResourceInfoP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetResourceInfo"), typeof(GetResourceInfoP));
				
				_GetResourceInfoPointer = (GetResourceInfoPointerP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetResourceInfoPointer"), typeof(GetResourceInfoPointerP));
				
				_GetFunctionInfo = (GetFunctionInfoP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetFunctionInfo"), typeof(GetFunctionInfoP));

				_GetCounterOutputClockInfo = (GetCounterOutputClockInfoP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetCounterOutputClockInfo"), typeof(GetCounterOutputClockInfoP));

				_GetTriggerInfo = (GetTriggerInfoP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetTriggerInfo"), typeof(GetTriggerInfoP));

				// StdBufAlloc and StdBufFree are bound next to each other; memory returned by the
				// first is unmanaged, and this class keeps no record of it.
				_StdBufAlloc = (StdBufAllocP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "StdBufAlloc"), typeof(StdBufAllocP));
				_StdBufFree = (StdBufFreeP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "StdBufFree"), typeof(StdBufFreeP));

				_RequiresScanRateCalculation = (RequiresScanRateCalculationP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "RequiresScanRateCalculation"), typeof(RequiresScanRateCalculationP));

				// Optional export: the pointer is tested before it is wrapped, so an absent
				// function leaves the field null instead of throwing. fptr is reused for each
				// optional lookup that follows.
				IntPtr fptr = GetProcAddress(m_daqDevInfoDll, "SupportsTemperatureNoFilter");
				if (fptr != IntPtr.Zero)
				{
					_SupportsTemperatureNoFilter = (SupportsTemperatureNoFilterP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(SupportsTemperatureNoFilterP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "SupportsNoScaleTemperatureRange");
				if (fptr != IntPtr.Zero)
				{
					_SupportsNoScaleTemperatureRange = (SupportsNoScaleTemperatureRangeP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(SupportsNoScaleTemperatureRangeP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "GetDeviceInventory");
				if (fptr != IntPtr.Zero)
				{
					_GetDeviceInventory = (GetDeviceInventoryP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(GetDeviceInventoryP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "CreateDaqDevice");
				if (fptr != IntPtr.Zero)
				{
					_CreateDaqDevice = (CreateDaqDeviceP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(CreateDaqDeviceP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "SupportsAnalogInputChannelTrigger");
				if (fptr != IntPtr.Zero)
				{
					_SupportsAnalogInputChannelTrigger = (SupportsAnalogInputChannelTriggerP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(SupportsAnalogInputChannelTriggerP));
				}

				// Back to required exports; each of these throws during construction if the
				// library lacks it.
				_IsRangeIgnored = (IsRangeIgnoredP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "IsRangeIgnored"), typeof(IsRangeIgnoredP));

				_GetCalculatedScanRate = (GetCalculatedScanRateP) Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetCalculatedScanRate"), typeof(GetCalculatedScanRateP));

				_PortConfiguration = (PortConfigurationP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "PortConfiguration"), typeof(PortConfigurationP));

				_GetWidthOfHighSpeedPort = (GetWidthOfHighSpeedPortP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetWidthOfHighSpeedPort"), typeof(GetWidthOfHighSpeedPortP));

				_GetMaxBurstRate = (GetMaxBurstRateP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetMaxBurstRate"), typeof(GetMaxBurstRateP));

				_ULDetected = (ULDetectedP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "ULDetected"), typeof(ULDetectedP));

				_Init9513Counter = (Init9513CounterP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "Init9513Counter"), typeof(Init9513CounterP));
				_Config9513Counter = (Config9513CounterP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "Config9513Counter"), typeof(Config9513CounterP));
				_Config8254Counter = (Config8254CounterP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "Config8254Counter"), typeof(Config8254CounterP));
				_Config8254CounterForSquareWave = (Config8254CounterForSquareWaveP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "Config8254CounterForSquareWave"), typeof(Config8254CounterForSquareWaveP));
				_Stop8254Counter = (Stop8254CounterP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "Stop8254Counter"), typeof(Stop8254CounterP));

				_IsFPGA3000Design = (IsFPGA3000DesignP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "IsFPGA3000Design"), typeof(IsFPGA3000DesignP));

				_RefreshBurstIOScanRateLimits = (RefreshBurstIOScanRateLimitsP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "RefreshBurstIOScanRateLimits"), typeof(RefreshBurstIOScanRateLimitsP));

				_GetBurstIOFifoSize = (GetBurstIOFifoSizeP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetBurstIOFifoSize"), typeof(GetBurstIOFifoSizeP));

				_GetDynamicPacketSize = (GetDynamicPacketSizeP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetDynamicPacketSize"), typeof(GetDynamicPacketSizeP));

				_VoltsSupportedByTempDevice = (VoltsSupportedByTempDeviceP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "VoltsSupportedByTempDevice"), typeof(VoltsSupportedByTempDeviceP));
				
				_SupportsTriggerChannelWithoutAuxSignalRouting = (SupportsTriggerChannelWithoutAuxSignalRoutingP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "SupportsTriggerChannelWithoutAuxSignalRouting"), typeof(SupportsTriggerChannelWithoutAuxSignalRoutingP));

				_RequiresScanRateLimitLookUpTable = (RequiresScanRateLimitLookUpTableP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "RequiresScanRateLimitLookUpTable"), typeof(RequiresScanRateLimitLookUpTableP));

				_GetScanRateLookupValues = (GetScanRateLookupValuesP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetScanRateLookupValues"), typeof(GetScanRateLookupValuesP));

				_GetDACFifoSize = (GetDACFifoSizeP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetDACFifoSize"), typeof(GetDACFifoSizeP));

				_getCompositeInputDeviceType = (GetCompositeInputDeviceTypeP)Marshal.GetDelegateForFunctionPointer(GetProcAddress(m_daqDevInfoDll, "GetCompositeInputDeviceType"), typeof(GetCompositeInputDeviceTypeP));

                // Optional, like the block below; the wrapper returns false when this is not
                // bound.
                fptr = GetProcAddress(m_daqDevInfoDll, "SupportsHardwareCounterMeasurements");
                if (fptr != IntPtr.Zero)
                {
                    _SupportsHardwareCounterMeasurements = (SupportsHardwareCounterMeasurementsP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(SupportsHardwareCounterMeasurementsP));
                }


				// Both block-size exports are optional and checked on their own, so either one can
				// be present without the other.
				fptr = GetProcAddress(m_daqDevInfoDll, "GetScanRateBlocksize");
				if (fptr != IntPtr.Zero)
				{
					_GetScanRateBlocksize = (GetScanRateBlocksizeP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(GetScanRateBlocksizeP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "GetScanRateBlocksizeDlab");
				if (fptr != IntPtr.Zero)
				{
					_GetScanRateBlocksizeDlab = (GetScanRateBlocksizeDlabP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(GetScanRateBlocksizeDlabP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "Supports16BitDioTransfers");
				if (fptr != IntPtr.Zero)
				{
					_Supports16BitDioTransfers = (Supports16BitDioTransfersP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(Supports16BitDioTransfersP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "Supports32BitDioTransfers");
				if (fptr != IntPtr.Zero)
				{
					_Supports32BitDioTransfers = (Supports32BitDioTransfersP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(Supports32BitDioTransfersP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "SupportsEncoders");
				if (fptr != IntPtr.Zero)
				{
					_SupportsEncoders = (SupportsEncodersP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(SupportsEncodersP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "EncoderRequiresMultipleChannels");
				if (fptr != IntPtr.Zero)
				{
					_EncoderRequiresMultipleChannels = (EncoderRequiresMultipleChannelsP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(EncoderRequiresMultipleChannelsP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "GetNumberOfValidEncoderChannels");
				if (fptr != IntPtr.Zero)
				{
					_GetNumberOfValidEncoderChannels = (GetNumberOfValidEncoderChannelsP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(GetNumberOfValidEncoderChannelsP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "ValidEncoderChannels");
				if (fptr != IntPtr.Zero)
				{
					_ValidEncoderChannels = (ValidEncoderChannelsP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(ValidEncoderChannelsP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "GetTimerOutputMinPulseWidth");
				if (fptr != IntPtr.Zero)
				{
					_GetTimerOutputMinPulseWidth = (GetTimerOutputMinPulseWidthP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(GetTimerOutputMinPulseWidthP));
				}

				fptr = GetProcAddress(m_daqDevInfoDll, "GetTimerOutputMaxDelay");
				if (fptr != IntPtr.Zero)
				{
					_GetTimerOutputMaxDelay = (GetTimerOutputMaxDelayP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(GetTimerOutputMaxDelayP));
				}

                fptr = GetProcAddress(m_daqDevInfoDll, "IsEthernetDevice");
                if (fptr != IntPtr.Zero)
                {
                    _IsEthernetDevice = (IsEthernetDeviceP)Marshal.GetDelegateForFunctionPointer(fptr, typeof(IsEthernetDeviceP));
                }
			}
		}

        /// <summary>
        /// Wrappers without a null check assume that the library loaded and the export was bound.
        /// They pass arguments through unchanged and add no validation. FunctionType crosses as a
        /// four-byte integer, matching the delegate signature.
        /// </summary>
        public void RefreshFunctionInfo(int deviceID, [MarshalAs(UnmanagedType.I4)] FunctionType functionType)
        {
            _RefreshFunctionInfo(deviceID, functionType);
        }

        public void EnableExtendedULConfigItems(bool newState)
        {
            _EnableExtendedULConfigItems(newState);
        }

        /// <summary>
        /// devInvInfo is an unmanaged buffer supplied by the caller. numberOfDevices is passed by
        /// reference, so the native side can read it and write a value back. The int result is
        /// returned as is.
        /// </summary>
        public int GetDaqDeviceInventory(IntPtr devInvInfo, ref int numberOfDevices)
        {
            return _GetDaqDeviceInventory(devInvInfo, ref numberOfDevices);
        }

		/// <summary>
		/// Returns 0 without touching devInvInfo or numberOfDevices when the export was not found,
		/// so a result of 0 alone does not tell a missing export apart from a native result of 0.
		/// </summary>
		public int GetDeviceInventory(DaqDeviceInterface interfaceType, IntPtr devInvInfo, ref int numberOfDevices)
		{
			if (_GetDeviceInventory == null)
			{
				return 0;
			}
			else
			{
				return _GetDeviceInventory(interfaceType, devInvInfo, ref numberOfDevices);
			}
		}

		public int LoadConfig(string configFile)
		{
			return _LoadConfig(configFile);
		}

		public int SaveConfig(string configFile)
		{
			return _SaveConfig(configFile);
		}

		public int AddBoard(int BdNum, int BdType, int BaseAddr, int IRQ, int DMA, int ClkFreq, int SE, int BIP_UNI)
		{
			return _AddBoard(BdNum, BdType, BaseAddr, IRQ, DMA, ClkFreq, SE, BIP_UNI);
		}

		/// <summary>
		/// Returns 0 when the loaded library does not export CreateDaqDevice, as
		/// GetDeviceInventory does.
		/// </summary>
		public int CreateDaqDevice(int boardNumber, DaqDeviceDescriptor descriptor)
		{
			if (_CreateDaqDevice == null)
			{
				return 0;
			}
			// descriptor is a struct passed by value, so the marshaler copies it into its packed
			// native layout for the duration of the call.
			return _CreateDaqDevice(boardNumber, descriptor);
		}

		public int DeleteBoard(int BdNum)
		{
			return _DeleteBoard(BdNum);
		}

		public int GetNumberOfResources(bool refresh)
		{
			return _GetNumberOfResources(refresh);
		}

		public int GetDiPortInfo(int deviceID, int index, ref PortInfo portInfo)
		{
			return _GetDiPortInfo(deviceID, index, ref portInfo);
		}

		public int GetDoPortInfo(int deviceID, int index, ref PortInfo portInfo)
		{
			return _GetDoPortInfo(deviceID, index, ref portInfo);
		}

		/// <summary>
		/// Fills the caller's ResourceInfo through ref. The native function returns nothing, so
		/// there is no status to check here.
		/// </summary>
		public void GetResourceInfo(int index, ref ResourceInfo mccDaqInfo)
		{
			_GetResourceInfo(index, ref mccDaqInfo);
		}

		/// <summary>
		/// Returns a raw native pointer for the given index without copying any data. This class
		/// does not manage whatever the pointer refers to.
		/// </summary>
		public IntPtr GetResourceInfoPointer(int index)
		{
			return _GetResourceInfoPointer(index);
		}

		/// <summary>
		/// Like GetResourceInfo, results arrive only through the ref argument; nothing is returned.
		/// </summary>
		public void GetFunctionInfo(int deviceID, [MarshalAs(UnmanagedType.I4)] FunctionType functionType, ref FunctionInfo functionInfo)
		{
			_GetFunctionInfo(deviceID, functionType, ref functionInfo);
		}

		public void GetCounterOutputClockInfo(int deviceID, ref CounterOutputClockInfo counterOutputClockInfo)
		{
			_GetCounterOutputClockInfo(deviceID, ref counterOutputClockInfo);
		}

		public void GetTriggerInfo(int deviceID, ref FunctionInfo functionInfo)
		{
			_GetTriggerInfo(deviceID, ref functionInfo);
		}

		/// <summary>
		/// The returned handle is unmanaged and is not tracked by this class, so releasing it is
		/// the caller's responsibility. StdBufFree forwards a handle to the other bound export.
		/// </summary>
		public IntPtr StdBufAlloc(int bufferSize)
		{
			return _StdBufAlloc(bufferSize);
		}

		public void StdBufFree(IntPtr memoryHandle)
		{
			_StdBufFree(memoryHandle);
		}

		public bool RequiresScanRateCalculation(int deviceType)
		{
			return _RequiresScanRateCalculation(deviceType);
		}

		/// <summary>
		/// Returns false when the export is absent, so a library lacking the function reports the
		/// feature as unsupported rather than failing. The other optional bool queries below follow
		/// the same rule.
		/// </summary>
		public bool SupportsNoScaleTemperatureRange(int deviceType)
		{
			if (_SupportsNoScaleTemperatureRange != null)
			{
				return _SupportsNoScaleTemperatureRange(deviceType);
			}
			else
			{
				return false;
			}
		}

		public bool SupportsTemperatureNoFilter(int deviceType)
		{
			if (_SupportsTemperatureNoFilter != null)
			{
				return _SupportsTemperatureNoFilter(deviceType);
			}
			else
			{
				return false;
			}
		}

		public bool SupportsAnalogInputChannelTrigger(int deviceType)
		{
			if (_SupportsAnalogInputChannelTrigger != null)
			{
				return _SupportsAnalogInputChannelTrigger(deviceType);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Required export; there is no fallback, so this throws if the library failed to load.
		/// </summary>
		public bool IsRangeIgnored(int deviceType)
		{
			return _IsRangeIgnored(deviceType);
		}

		/// <summary>
		/// channels is marshaled as a pointer to the array's first element. channelCount is passed
		/// separately and is not checked against channels.Length here, so the two must agree.
		/// </summary>
		public double GetCalculatedScanRate(int deviceType, int deviceID, int[] channels, int channelCount)
		{
			return _GetCalculatedScanRate(deviceType, deviceID, channels, channelCount);
		}

		public int PortConfiguration(int deviceID, int portNumber, int controllerType)
		{
			return _PortConfiguration(deviceID, portNumber, controllerType);
		}

		public int GetWidthOfHighSpeedPort(int deviceType, int portNumber)
		{
			return _GetWidthOfHighSpeedPort(deviceType, portNumber);
		}

		/// <summary>
		/// The result is a single-precision float, matching the delegate's native return type.
		/// </summary>
		public float GetMaxBurstRate(int deviceType, int channelCount)
		{
			return _GetMaxBurstRate(deviceType, channelCount);
		}

		/// <summary>
		/// Takes no arguments; the result is read back as a single byte and converted to bool.
		/// </summary>
		public bool ULDetected()
		{
			return _ULDetected();
		}

		/// <summary>
		/// All seven arguments are forwarded by position with the parameter names as they stand;
		/// the int result is returned unchanged.
		/// </summary>
		public int Init9513Counter(int deviceID, int chipNum, int foutDiv, int foutSrc, int compate1, int compare2, int tod)
		{
			return _Init9513Counter(deviceID, chipNum, foutDiv, foutSrc, compate1, compare2, tod);
		}

		/// <summary>
		/// The two bool arguments use default bool marshaling, which differs from the one-byte
		/// treatment of bool return values.
		/// </summary>
		public int Config9513Counter(int deviceID, int counterNumber, int countSource, bool outputEnabled, bool recycleEnabled)
		{
			return _Config9513Counter(deviceID, counterNumber, countSource, outputEnabled, recycleEnabled);
		}

		public int Config8254Counter(int deviceID, int counterNumber)
		{
			return _Config8254Counter(deviceID, counterNumber);
		}

		public int Config8254CounterForSquareWave(int deviceID, int counterNumber)
		{
			return _Config8254CounterForSquareWave(deviceID, counterNumber);
		}

		public int Stop8254Counter(int deviceID, int counterNumber)
		{
			return _Stop8254Counter(deviceID, counterNumber);
		}

		public bool IsFPGA3000Design(int deviceID)
		{
			return _IsFPGA3000Design(deviceID);
		}

		/// <summary>
		/// float arguments cross as 32-bit floats and the float result is returned unchanged; the
		/// int arguments are forwarded as they are.
		/// </summary>
		public float RefreshBurstIOScanRateLimits(int deviceType, int mode, int channelCount, float maxBoardScanRate, int samples)
		{
			return _RefreshBurstIOScanRateLimits(deviceType, mode, channelCount, maxBoardScanRate, samples);
		}

		public int GetBurstIOFifoSize(int deviceType, int channelCount, int numberOfScans)
		{
			return _GetBurstIOFifoSize( deviceType, channelCount, numberOfScans);
		}
		/// <summary>
		/// rate is a float here, while the block-size queries below take doubles.
		/// </summary>
		public int GetDynamicPacketSize(int deviceType, float rate)
		{
			return _GetDynamicPacketSize(deviceType, rate);
		}

		public bool VoltsSupportedByTempDevice(int deviceType)
		{
			return _VoltsSupportedByTempDevice(deviceType);
		}

		public bool SupportsTriggerChannelWithoutAuxSignalRouting(int deviceType)
		{
			return _SupportsTriggerChannelWithoutAuxSignalRouting(deviceType);
		}

		public bool RequiresScanRateLimitLookUpTable(int deviceType)
		{
			return _RequiresScanRateLimitLookUpTable(deviceType);
		}

		/// <summary>
		/// The native side writes into lookupValues through a pointer to its first element. No
		/// length is passed, so the caller must size the array before calling.
		/// </summary>
		public void GetScanRateLookupValues(int deviceType, int[] lookupValues)
		{
			_GetScanRateLookupValues(deviceType, lookupValues);
		}

		public int GetDACFifoSize(int deviceType)
		{
			return _GetDACFifoSize(deviceType);
		}

		/// <summary>
		/// With no export bound, the result is 4096 whatever the arguments: for example, deviceType
		/// 5 with chanCount 8, ulBufferSize 1000 and any rates still gives 4096.
		/// </summary>
		public int GetScanRateBlocksize(int deviceType, int chanCount, int ulBufferSize, double scanRate, double stageRate)
		{
			if (_GetScanRateBlocksize != null)
			{
				return _GetScanRateBlocksize(deviceType, chanCount, ulBufferSize, scanRate, stageRate);
			}
			else
			{
				return (4096);
			}
		}

		/// <summary>
		/// Same 4096 fallback as GetScanRateBlocksize, but tied to the separate Dlab export.
		/// </summary>
		public int GetScanRateBlocksizeDlab(int deviceType, int chanCount, int ulBufferSize, double scanRate, double stageRate)
		{
			if (_GetScanRateBlocksizeDlab != null)
			{
				return _GetScanRateBlocksizeDlab(deviceType, chanCount, ulBufferSize, scanRate, stageRate);
			}
			else
			{
				return (4096);
			}
		}


		/// <summary>
		/// The public name differs from the native export GetCompositeInputDeviceType. This export
		/// is required, so there is no fallback.
		/// </summary>
		public int GetCompositeInputType(int deviceType)
		{
			return _getCompositeInputDeviceType(deviceType);
		}

        public bool SupportsHardwareCounterMeasurements(int deviceType)
        {
            if (_SupportsHardwareCounterMeasurements != null)
            {
                return _SupportsHardwareCounterMeasurements(deviceType);
            }
            return false;
        }

		/// <summary>
		/// Both DIO-width queries return false when their exports are missing; each is checked
		/// independently.
		/// </summary>
		public bool Supports16BitDioTransfers(int deviceType)
		{
			if (_Supports16BitDioTransfers != null)
			{
				return _Supports16BitDioTransfers(deviceType);
			}
			return false;
		}
		public bool Supports32BitDioTransfers(int deviceType)
		{
			if (_Supports32BitDioTransfers != null)
			{
				return (_Supports32BitDioTransfers(deviceType));
			}
			return false;
		}

		public bool SupportsEncoders(int deviceType)
		{
			if (_SupportsEncoders != null)
			{
				return _SupportsEncoders(deviceType);
			}
			return false;
		}

		public bool EncoderRequiresMultipleChannels(int deviceType)
		{
			if (_EncoderRequiresMultipleChannels != null)
			{
				return _EncoderRequiresMultipleChannels(deviceType);
			}
			return false;
		}

		/// <summary>
		/// Returns 0 when the export is missing, which a caller cannot distinguish from a native
		/// answer of zero channels.
		/// </summary>
		public int GetNumberOfValidEncoderChannels(int deviceType)
		{
			if (_GetNumberOfValidEncoderChannels != null)
			{
				return _GetNumberOfValidEncoderChannels(deviceType);
			}
			return (0);
		}

		/// <summary>
		/// Does nothing when the export is missing, leaving validEncoderChannels exactly as the
		/// caller passed it. Otherwise the native side writes into it with no length passed, so the
		/// array must already be large enough.
		/// </summary>
		public void ValidEncoderChannels(int deviceType, int[] validEncoderChannels)
		{
			if (_ValidEncoderChannels != null)
			{
				_ValidEncoderChannels(deviceType, validEncoderChannels);
			}
		}

		/// <summary>
		/// Both timer queries fall back to 0 when their exports are absent.
		/// </summary>
		public double GetTimerOutputMinPulseWidth(int deviceType)
		{
			if (_GetTimerOutputMinPulseWidth != null)
			{
				return _GetTimerOutputMinPulseWidth(deviceType);
			}
			return (0);
		}
		public double GetTimerOutputMaxDelay(int deviceType)
		{
			if (_GetTimerOutputMaxDelay != null)
			{
				return _GetTimerOutputMaxDelay(deviceType);
			}
			return (0);
		}

        /// <summary>
        /// Returns false without calling native code when the export is missing.
        /// </summary>
        public bool IsEthernetDevice(int deviceType)
        {
            if (_IsEthernetDevice != null)
            {
                return _IsEthernetDevice(deviceType);
            }
            return (false);
        }

		/// <summary>
		/// Sequential layout with Pack = 1 leaves no padding: 64 + 4 + 4 + 64 + 64 + 8 + 512 = 720
		/// bytes. Each ByValTStr is stored inline as ANSI characters, the struct default. A string
		/// longer than SizeConst - 1 is cut short to leave room for the terminator.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct DaqDeviceDescriptor
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string ProductName;
			public uint ProductId;
			public uint InterfaceType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string DeviceString;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string UniqueId;
			/// <summary>
			/// long is 64 bits in C#, so this field takes eight bytes at offset 64 + 4 + 4 + 64 +
			/// 64 = 200.
			/// </summary>
			public long NUID;
			/// <summary>
			/// Occupies the last 512 bytes of the layout; nothing in this class reads or writes it.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
			public string Reserved;
		}

		/// <summary>
		/// Delegate types giving the native signatures. None carries UnmanagedFunctionPointer, so
		/// the runtime's default calling convention for function-pointer delegates applies, which
		/// is stdcall on 32-bit Windows.
		/// </summary>
		private delegate int AddBoardP(int BdNum, int BdType, int BaseAddr, int IRQ, int DMA, int ClkFreq, int SE, int BIP_UNI);
		private delegate int Config8254CounterForSquareWaveP(int deviceID, int counterNumber);
		private delegate int Config8254CounterP(int deviceID, int counterNumber);
		private delegate int Config9513CounterP(int deviceID, int counterNumber, int countSource, bool outputEnabled, bool recycleEnabled);
		private delegate int CreateDaqDeviceP(int BdNum, DaqDeviceDescriptor deviceDescriptor);
		private delegate int DeleteBoardP(int BdNum);
		/// <summary>
		/// bool parameters without MarshalAs use the default four-byte Win32 BOOL marshaling.
		/// </summary>
		private delegate void EnableExtendedULConfigItemsP(bool newState);
		/// <summary>
		/// U1 reads the return value as a single byte; without it the runtime would read a
		/// four-byte BOOL. Every bool-returning delegate here carries the same attribute.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool EncoderRequiresMultipleChannelsP(int deviceType);
		private delegate int GetBurstIOFifoSizeP(int deviceType, int channelCount, int numberOfScans);
		/// <summary>
		/// int[] is passed as a pointer to the array's elements, not as a copy with a length.
		/// </summary>
		private delegate double GetCalculatedScanRateP(int deviceType, int deviceID, int[] channels, int channelCount);
		private delegate int GetCompositeInputDeviceTypeP(int deviceType);
		private delegate void GetCounterOutputClockInfoP(int deviceID, ref CounterOutputClockInfo counterOutputClockInfo);
		private delegate int GetDACFifoSizeP(int deviceType);
		/// <summary>
		/// IntPtr keeps the inventory buffer opaque; its layout is left to the caller and the
		/// native side.
		/// </summary>
		private delegate int GetDaqDeviceInventoryP(IntPtr devInvInfo, ref int numberOfDevices);
		private delegate int GetDeviceInventoryP(DaqDeviceInterface interfaceType, IntPtr devInvInfo, ref int numberOfDevices);
		private delegate int GetDiPortInfoP(int deviceID, int index, ref PortInfo portInfo);
		private delegate int GetDoPortInfoP(int deviceID, int index, ref PortInfo portInfo);
		private delegate int GetDynamicPacketSizeP(int deviceType, float rate);
		private delegate void GetFunctionInfoP(int deviceID, [MarshalAs(UnmanagedType.I4)] FunctionType functionType, ref FunctionInfo functionInfo);
		private delegate float GetMaxBurstRateP(int deviceType, int channelCount);
		private delegate int GetNumberOfResourcesP(bool refresh);
		private delegate int GetNumberOfValidEncoderChannelsP(int deviceType);
		private delegate void GetResourceInfoP(int index, ref ResourceInfo mccDaqInfo);
		private delegate IntPtr GetResourceInfoPointerP(int index);
		private delegate int GetScanRateBlocksizeDlabP(int deviceType, int chanCount, int ulBufferSize, double scanRate, double stageRate);
		private delegate int GetScanRateBlocksizeP(int deviceType, int chanCount, int ulBufferSize, double scanRate, double stageRate);
		private delegate void GetScanRateLookupValuesP(int deviceType, int[] lookupValues);
		private delegate double GetTimerOutputMaxDelayP(int deviceType);
		private delegate double GetTimerOutputMinPulseWidthP(int deviceType);
		private delegate void GetTriggerInfoP(int deviceID, ref FunctionInfo functionInfo);
		private delegate int GetWidthOfHighSpeedPortP(int deviceType, int portNumber);
		private delegate int Init9513CounterP(int deviceID, int chipNum, int foutDiv, int foutSrc, int compate1, int compare2, int tod);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool IsEthernetDeviceP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool IsFPGA3000DesignP(int deviceID);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool IsRangeIgnoredP(int deviceType);
		/// <summary>
		/// string arguments reach native code as null-terminated ANSI strings, the default for
		/// delegates without a CharSet.
		/// </summary>
		private delegate int LoadConfigP(string configFile);
		private delegate int PortConfigurationP(int deviceID, int portNumber, int controllerType);
		private delegate float RefreshBurstIOScanRateLimitsP(int deviceType, int mode, int channelCount, float maxBoardScanRate, int samples);
		private delegate void RefreshFunctionInfoP(int deviceID, [MarshalAs(UnmanagedType.I4)] FunctionType functionType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool RequiresScanRateCalculationP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool RequiresScanRateLimitLookUpTableP(int deviceType);
		private delegate int SaveConfigP(string configFile);
		private delegate IntPtr StdBufAllocP(int bufferSize);
		private delegate void StdBufFreeP(IntPtr memoryHandle);
		private delegate int Stop8254CounterP(int deviceID, int counterNumber);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool Supports16BitDioTransfersP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool Supports32BitDioTransfersP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool SupportsAnalogInputChannelTriggerP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool SupportsEncodersP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool SupportsHardwareCounterMeasurementsP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool SupportsNoScaleTemperatureRangeP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool SupportsTemperatureNoFilterP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool SupportsTriggerChannelWithoutAuxSignalRoutingP(int deviceType);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool ULDetectedP();
		/// <summary>
		/// As with the lookup-values delegate, the array goes out as a pointer with no element
		/// count.
		/// </summary>
		private delegate void ValidEncoderChannelsP(int deviceType, int[] validEncoderChannels);
		[return: MarshalAs(UnmanagedType.U1)]
		private delegate bool VoltsSupportedByTempDeviceP(int deviceType);
	}
}
