namespace BelnoNex.MineNoServiceRef {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PIDControllerEnum", Namespace="http://tempuri.org/")]
    public enum PIDControllerEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ControllerPID1 = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ControllerPID2 = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ModuleType", Namespace="http://tempuri.org/")]
    public enum ModuleType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NONE = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BASIC_SIMULATOR = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        USB_DEVICE = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneratedFunctionMode", Namespace="http://tempuri.org/")]
    public enum GeneratedFunctionMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SINUS = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SQUARE = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TRIANGULAR = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        STEP = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NONE = 4,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FunctionElementPrefix", Namespace="http://tempuri.org/")]
    public enum FunctionElementPrefix : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        INVALID = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CHANNEL = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PID = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FUNCTION = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GEN_FUNCTION = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MANUAL_VALUE = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="MineNoFlagEnum", Namespace="http://tempuri.org/")]
    public enum MineNoFlagEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NO_ERROR = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NO_USB_DEVICE_DETECTED = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UNKNOWN_ERROR = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PROCESS_CANT_REACH_DEVICE = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NO_ACTIVITY_TIMEOUT = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PROCESS_AS_STOPPED = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BAD_BOARD_NUMBER = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        COMM_DROP_ERROR = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        COM_ERROR = 8,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="DigitalOutputEnum", Namespace="http://tempuri.org/")]
    public enum DigitalOutputEnum : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DO0 = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DO1 = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MineNoServiceRef.IProSimService")]
    public interface IProSimService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/getIOAvailable", ReplyAction="http://tempuri.org/IProSimService/getIOAvailableResponse")]
        BelnoNex.MineNoServiceRef.getIOAvailableResponse getIOAvailable(BelnoNex.MineNoServiceRef.getIOAvailableRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/isServiceInUse", ReplyAction="http://tempuri.org/IProSimService/isServiceInUseResponse")]
        bool isServiceInUse();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setIOType", ReplyAction="http://tempuri.org/IProSimService/setIOTypeResponse")]
        void setIOType(BelnoNex.MineNoServiceRef.ModuleType source);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/getIOType", ReplyAction="http://tempuri.org/IProSimService/getIOTypeResponse")]
        BelnoNex.MineNoServiceRef.ModuleType getIOType();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/initialiseService", ReplyAction="http://tempuri.org/IProSimService/initialiseServiceResponse")]
        void initialiseService();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/startAcquisition", ReplyAction="http://tempuri.org/IProSimService/startAcquisitionResponse")]
        int startAcquisition(BelnoNex.MineNoServiceRef.ModuleType mt);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/restartAcquisition", ReplyAction="http://tempuri.org/IProSimService/restartAcquisitionResponse")]
        int restartAcquisition();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/stopAcquisition", ReplyAction="http://tempuri.org/IProSimService/stopAcquisitionResponse")]
        void stopAcquisition();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/emergencyStop", ReplyAction="http://tempuri.org/IProSimService/emergencyStopResponse")]
        void emergencyStop();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/getData", ReplyAction="http://tempuri.org/IProSimService/getDataResponse")]
        BelnoNex.MineNoServiceRef.getDataResponse getData(BelnoNex.MineNoServiceRef.getDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setAcqChannel", ReplyAction="http://tempuri.org/IProSimService/setAcqChannelResponse")]
        BelnoNex.MineNoServiceRef.setAcqChannelResponse setAcqChannel(BelnoNex.MineNoServiceRef.setAcqChannelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/unsetAcqChannel", ReplyAction="http://tempuri.org/IProSimService/unsetAcqChannelResponse")]
        void unsetAcqChannel(int aChannel);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/clearAllChannels", ReplyAction="http://tempuri.org/IProSimService/clearAllChannelsResponse")]
        void clearAllChannels();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setFunction", ReplyAction="http://tempuri.org/IProSimService/setFunctionResponse")]
        BelnoNex.MineNoServiceRef.setFunctionResponse setFunction(BelnoNex.MineNoServiceRef.setFunctionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setFunctionGenerator", ReplyAction="http://tempuri.org/IProSimService/setFunctionGeneratorResponse")]
        void setFunctionGenerator(BelnoNex.MineNoServiceRef.GeneratedFunctionMode mode, float amplitude, float offset, float period);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/getFunctionGeneratorSettings", ReplyAction="http://tempuri.org/IProSimService/getFunctionGeneratorSettingsResponse")]
        BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsResponse getFunctionGeneratorSettings(BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/unsetFunctionGenerator", ReplyAction="http://tempuri.org/IProSimService/unsetFunctionGeneratorResponse")]
        void unsetFunctionGenerator();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/deleteFunction", ReplyAction="http://tempuri.org/IProSimService/deleteFunctionResponse")]
        void deleteFunction(int functID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setPID", ReplyAction="http://tempuri.org/IProSimService/setPIDResponse")]
        BelnoNex.MineNoServiceRef.setPIDResponse setPID(BelnoNex.MineNoServiceRef.setPIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setIContributionValue", ReplyAction="http://tempuri.org/IProSimService/setIContributionValueResponse")]
        void setIContributionValue(BelnoNex.MineNoServiceRef.PIDControllerEnum controller, float iVal);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/toggleDigitalOutout", ReplyAction="http://tempuri.org/IProSimService/toggleDigitalOutoutResponse")]
        void toggleDigitalOutout(BelnoNex.MineNoServiceRef.DigitalOutputEnum digOut, bool outVal);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimParams", ReplyAction="http://tempuri.org/IProSimService/setSimParamsResponse")]
        BelnoNex.MineNoServiceRef.setSimParamsResponse setSimParams(BelnoNex.MineNoServiceRef.setSimParamsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimParamsMD", ReplyAction="http://tempuri.org/IProSimService/setSimParamsMDResponse")]
        void setSimParamsMD(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime, float disturbmanualValue, int primaryPID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimCascadeParams", ReplyAction="http://tempuri.org/IProSimService/setSimCascadeParamsResponse")]
        BelnoNex.MineNoServiceRef.setSimCascadeParamsResponse setSimCascadeParams(BelnoNex.MineNoServiceRef.setSimCascadeParamsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimCascadeParamsMD", ReplyAction="http://tempuri.org/IProSimService/setSimCascadeParamsMDResponse")]
        void setSimCascadeParamsMD(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime, float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime, float disturbmanualValue, int primaryPID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimPrimaryPID", ReplyAction="http://tempuri.org/IProSimService/setSimPrimaryPIDResponse")]
        void setSimPrimaryPID(BelnoNex.MineNoServiceRef.PIDControllerEnum primaryPID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/getSimParams", ReplyAction="http://tempuri.org/IProSimService/getSimParamsResponse")]
        BelnoNex.MineNoServiceRef.getSimParamsResponse getSimParams(BelnoNex.MineNoServiceRef.getSimParamsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimulatorCascadeMode", ReplyAction="http://tempuri.org/IProSimService/setSimulatorCascadeModeResponse")]
        void setSimulatorCascadeMode(bool isCascade);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setSimulatorManualMode", ReplyAction="http://tempuri.org/IProSimService/setSimulatorManualModeResponse")]
        void setSimulatorManualMode(bool isManual);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/setTotalizer", ReplyAction="http://tempuri.org/IProSimService/setTotalizerResponse")]
        BelnoNex.MineNoServiceRef.setTotalizerResponse setTotalizer(BelnoNex.MineNoServiceRef.setTotalizerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/deleteTotalizer", ReplyAction="http://tempuri.org/IProSimService/deleteTotalizerResponse")]
        void deleteTotalizer(int totalizerID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProSimService/resetTotalizer", ReplyAction="http://tempuri.org/IProSimService/resetTotalizerResponse")]
        void resetTotalizer(int totalizerID);
    }
}
