using System.Runtime.Serialization;
using System.ServiceModel;

namespace BelnoNex.MineNoServiceRef
{

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setPIDRequestBody", Namespace="http://tempuri.org/")]
public class setPIDRequestBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
    public BelnoNex.MineNoServiceRef.PIDControllerEnum controller;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
    public float proportional;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public float integral;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
    public float derivative;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
    public string setpoint;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
    public string processChannel;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
    public string outputValue;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
    public bool isManual;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
    public bool isReverseAction;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
    public bool isDerivativeOnError;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
    public bool isDEnabled;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
    public bool isIEnabled;
    
    public setPIDRequestBody()
    {
    }
    
    public setPIDRequestBody(BelnoNex.MineNoServiceRef.PIDControllerEnum controller, float proportional, float integral, float derivative, string setpoint, string processChannel, string outputValue, bool isManual, bool isReverseAction, bool isDerivativeOnError, bool isDEnabled, bool isIEnabled)
    {
        this.controller = controller;
        this.proportional = proportional;
        this.integral = integral;
        this.derivative = derivative;
        this.setpoint = setpoint;
        this.processChannel = processChannel;
        this.outputValue = outputValue;
        this.isManual = isManual;
        this.isReverseAction = isReverseAction;
        this.isDerivativeOnError = isDerivativeOnError;
        this.isDEnabled = isDEnabled;
        this.isIEnabled = isIEnabled;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setSimParamsRequestBody", Namespace="http://tempuri.org/")]
public class setSimParamsRequestBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
    public float processTimeConst1;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
    public float processTimeConst2;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public float processGain;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
    public float processDeadTime;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
    public float disturbTimeConst1;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
    public float disturbTimeConst2;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
    public float disturbGain;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
    public float disturbDeadTime;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
    public string disturbSourceInput;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
    public int primaryPID;
    
    public setSimParamsRequestBody()
    {
    }
    
    public setSimParamsRequestBody(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime, float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime, string disturbSourceInput, int primaryPID)
    {
        this.processTimeConst1 = processTimeConst1;
        this.processTimeConst2 = processTimeConst2;
        this.processGain = processGain;
        this.processDeadTime = processDeadTime;
        this.disturbTimeConst1 = disturbTimeConst1;
        this.disturbTimeConst2 = disturbTimeConst2;
        this.disturbGain = disturbGain;
        this.disturbDeadTime = disturbDeadTime;
        this.disturbSourceInput = disturbSourceInput;
        this.primaryPID = primaryPID;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setSimCascadeParamsRequestBody", Namespace="http://tempuri.org/")]
public class setSimCascadeParamsRequestBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
    public float process1TimeConst1;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
    public float process1TimeConst2;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public float process1Gain;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
    public float process1DeadTime;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
    public float process2TimeConst1;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
    public float process2TimeConst2;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
    public float process2Gain;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
    public float process2DeadTime;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=8)]
    public float disturbTimeConst1;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=9)]
    public float disturbTimeConst2;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=10)]
    public float disturbGain;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=11)]
    public float disturbDeadTime;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
    public string disturbSourceInput;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=13)]
    public int primaryPID;
    
    public setSimCascadeParamsRequestBody()
    {
    }
    
    public setSimCascadeParamsRequestBody(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime, float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime, float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime, string disturbSourceInput, int primaryPID)
    {
        this.process1TimeConst1 = process1TimeConst1;
        this.process1TimeConst2 = process1TimeConst2;
        this.process1Gain = process1Gain;
        this.process1DeadTime = process1DeadTime;
        this.process2TimeConst1 = process2TimeConst1;
        this.process2TimeConst2 = process2TimeConst2;
        this.process2Gain = process2Gain;
        this.process2DeadTime = process2DeadTime;
        this.disturbTimeConst1 = disturbTimeConst1;
        this.disturbTimeConst2 = disturbTimeConst2;
        this.disturbGain = disturbGain;
        this.disturbDeadTime = disturbDeadTime;
        this.disturbSourceInput = disturbSourceInput;
        this.primaryPID = primaryPID;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
public class ProSimServiceClient : System.ServiceModel.ClientBase<BelnoNex.MineNoServiceRef.IProSimService>, BelnoNex.MineNoServiceRef.IProSimService
{
    
    public ProSimServiceClient()
    {
    }
    
    public ProSimServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName)
    {
    }
    
    public ProSimServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
    {
    }
    
    public ProSimServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
    {
    }
    
    public ProSimServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress)
    {
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.getIOAvailableResponse BelnoNex.MineNoServiceRef.IProSimService.getIOAvailable(BelnoNex.MineNoServiceRef.getIOAvailableRequest request)
    {
        return base.Channel.getIOAvailable(request);
    }
    
    public BelnoNex.MineNoServiceRef.ModuleType[] getIOAvailable()
    {
        BelnoNex.MineNoServiceRef.getIOAvailableRequest inValue = new BelnoNex.MineNoServiceRef.getIOAvailableRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.getIOAvailableRequestBody();
        BelnoNex.MineNoServiceRef.getIOAvailableResponse retVal = ((BelnoNex.MineNoServiceRef.IProSimService)(this)).getIOAvailable(inValue);
        return retVal.Body.getIOAvailableResult;
    }
    
    public bool isServiceInUse()
    {
        return base.Channel.isServiceInUse();
    }
    
    public void setIOType(BelnoNex.MineNoServiceRef.ModuleType source)
    {
        base.Channel.setIOType(source);
    }
    
    public BelnoNex.MineNoServiceRef.ModuleType getIOType()
    {
        return base.Channel.getIOType();
    }
    
    public void initialiseService()
    {
        base.Channel.initialiseService();
    }
    
    public int startAcquisition(BelnoNex.MineNoServiceRef.ModuleType mt)
    {
        return base.Channel.startAcquisition(mt);
    }
    
    public int restartAcquisition()
    {
        return base.Channel.restartAcquisition();
    }
    
    public void stopAcquisition()
    {
        base.Channel.stopAcquisition();
    }
    
    public void emergencyStop()
    {
        base.Channel.emergencyStop();
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.getDataResponse BelnoNex.MineNoServiceRef.IProSimService.getData(BelnoNex.MineNoServiceRef.getDataRequest request)
    {
        return base.Channel.getData(request);
    }
    
    public BelnoNex.MineNoServiceRef.Acquisition getData()
    {
        BelnoNex.MineNoServiceRef.getDataRequest inValue = new BelnoNex.MineNoServiceRef.getDataRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.getDataRequestBody();
        BelnoNex.MineNoServiceRef.getDataResponse retVal = ((BelnoNex.MineNoServiceRef.IProSimService)(this)).getData(inValue);
        return retVal.Body.getDataResult;
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.setAcqChannelResponse BelnoNex.MineNoServiceRef.IProSimService.setAcqChannel(BelnoNex.MineNoServiceRef.setAcqChannelRequest request)
    {
        return base.Channel.setAcqChannel(request);
    }
    
    public void setAcqChannel(int aChannel, string aUnit, float aMinValue, float aMaxValue, float filterInterval)
    {
        BelnoNex.MineNoServiceRef.setAcqChannelRequest inValue = new BelnoNex.MineNoServiceRef.setAcqChannelRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.setAcqChannelRequestBody();
        inValue.Body.aChannel = aChannel;
        inValue.Body.aUnit = aUnit;
        inValue.Body.aMinValue = aMinValue;
        inValue.Body.aMaxValue = aMaxValue;
        inValue.Body.filterInterval = filterInterval;
        ((BelnoNex.MineNoServiceRef.IProSimService)(this)).setAcqChannel(inValue);
    }
    
    public void unsetAcqChannel(int aChannel)
    {
        base.Channel.unsetAcqChannel(aChannel);
    }
    
    public void clearAllChannels()
    {
        base.Channel.clearAllChannels();
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.setFunctionResponse BelnoNex.MineNoServiceRef.IProSimService.setFunction(BelnoNex.MineNoServiceRef.setFunctionRequest request)
    {
        return base.Channel.setFunction(request);
    }
    
    public void setFunction(int functID, string functionRepresentation)
    {
        BelnoNex.MineNoServiceRef.setFunctionRequest inValue = new BelnoNex.MineNoServiceRef.setFunctionRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.setFunctionRequestBody();
        inValue.Body.functID = functID;
        inValue.Body.functionRepresentation = functionRepresentation;
        ((BelnoNex.MineNoServiceRef.IProSimService)(this)).setFunction(inValue);
    }
    
    public void setFunctionGenerator(BelnoNex.MineNoServiceRef.GeneratedFunctionMode mode, float amplitude, float offset, float period)
    {
        base.Channel.setFunctionGenerator(mode, amplitude, offset, period);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsResponse BelnoNex.MineNoServiceRef.IProSimService.getFunctionGeneratorSettings(BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequest request)
    {
        return base.Channel.getFunctionGeneratorSettings(request);
    }
    
    public BelnoNex.MineNoServiceRef.generatorSettings getFunctionGeneratorSettings()
    {
        BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequest inValue = new BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequestBody();
        BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsResponse retVal = ((BelnoNex.MineNoServiceRef.IProSimService)(this)).getFunctionGeneratorSettings(inValue);
        return retVal.Body.getFunctionGeneratorSettingsResult;
    }
    
    public void unsetFunctionGenerator()
    {
        base.Channel.unsetFunctionGenerator();
    }
    
    public void deleteFunction(int functID)
    {
        base.Channel.deleteFunction(functID);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.setPIDResponse BelnoNex.MineNoServiceRef.IProSimService.setPID(BelnoNex.MineNoServiceRef.setPIDRequest request)
    {
        return base.Channel.setPID(request);
    }
    
    public void setPID(BelnoNex.MineNoServiceRef.PIDControllerEnum controller, float proportional, float integral, float derivative, string setpoint, string processChannel, string outputValue, bool isManual, bool isReverseAction, bool isDerivativeOnError, bool isDEnabled, bool isIEnabled)
    {
        BelnoNex.MineNoServiceRef.setPIDRequest inValue = new BelnoNex.MineNoServiceRef.setPIDRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.setPIDRequestBody();
        inValue.Body.controller = controller;
        inValue.Body.proportional = proportional;
        inValue.Body.integral = integral;
        inValue.Body.derivative = derivative;
        inValue.Body.setpoint = setpoint;
        inValue.Body.processChannel = processChannel;
        inValue.Body.outputValue = outputValue;
        inValue.Body.isManual = isManual;
        inValue.Body.isReverseAction = isReverseAction;
        inValue.Body.isDerivativeOnError = isDerivativeOnError;
        inValue.Body.isDEnabled = isDEnabled;
        inValue.Body.isIEnabled = isIEnabled;
        ((BelnoNex.MineNoServiceRef.IProSimService)(this)).setPID(inValue);
    }
    
    public void setIContributionValue(BelnoNex.MineNoServiceRef.PIDControllerEnum controller, float iVal)
    {
        base.Channel.setIContributionValue(controller, iVal);
    }
    
    public void toggleDigitalOutout(BelnoNex.MineNoServiceRef.DigitalOutputEnum digOut, bool outVal)
    {
        base.Channel.toggleDigitalOutout(digOut, outVal);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.setSimParamsResponse BelnoNex.MineNoServiceRef.IProSimService.setSimParams(BelnoNex.MineNoServiceRef.setSimParamsRequest request)
    {
        return base.Channel.setSimParams(request);
    }
    
    public void setSimParams(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime, float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime, string disturbSourceInput, int primaryPID)
    {
        BelnoNex.MineNoServiceRef.setSimParamsRequest inValue = new BelnoNex.MineNoServiceRef.setSimParamsRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.setSimParamsRequestBody();
        inValue.Body.processTimeConst1 = processTimeConst1;
        inValue.Body.processTimeConst2 = processTimeConst2;
        inValue.Body.processGain = processGain;
        inValue.Body.processDeadTime = processDeadTime;
        inValue.Body.disturbTimeConst1 = disturbTimeConst1;
        inValue.Body.disturbTimeConst2 = disturbTimeConst2;
        inValue.Body.disturbGain = disturbGain;
        inValue.Body.disturbDeadTime = disturbDeadTime;
        inValue.Body.disturbSourceInput = disturbSourceInput;
        inValue.Body.primaryPID = primaryPID;
        ((BelnoNex.MineNoServiceRef.IProSimService)(this)).setSimParams(inValue);
    }
    
    public void setSimParamsMD(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime, float disturbmanualValue, int primaryPID)
    {
        base.Channel.setSimParamsMD(processTimeConst1, processTimeConst2, processGain, processDeadTime, disturbmanualValue, primaryPID);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.setSimCascadeParamsResponse BelnoNex.MineNoServiceRef.IProSimService.setSimCascadeParams(BelnoNex.MineNoServiceRef.setSimCascadeParamsRequest request)
    {
        return base.Channel.setSimCascadeParams(request);
    }
    
    public void setSimCascadeParams(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime, float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime, float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime, string disturbSourceInput, int primaryPID)
    {
        BelnoNex.MineNoServiceRef.setSimCascadeParamsRequest inValue = new BelnoNex.MineNoServiceRef.setSimCascadeParamsRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.setSimCascadeParamsRequestBody();
        inValue.Body.process1TimeConst1 = process1TimeConst1;
        inValue.Body.process1TimeConst2 = process1TimeConst2;
        inValue.Body.process1Gain = process1Gain;
        inValue.Body.process1DeadTime = process1DeadTime;
        inValue.Body.process2TimeConst1 = process2TimeConst1;
        inValue.Body.process2TimeConst2 = process2TimeConst2;
        inValue.Body.process2Gain = process2Gain;
        inValue.Body.process2DeadTime = process2DeadTime;
        inValue.Body.disturbTimeConst1 = disturbTimeConst1;
        inValue.Body.disturbTimeConst2 = disturbTimeConst2;
        inValue.Body.disturbGain = disturbGain;
        inValue.Body.disturbDeadTime = disturbDeadTime;
        inValue.Body.disturbSourceInput = disturbSourceInput;
        inValue.Body.primaryPID = primaryPID;
        ((BelnoNex.MineNoServiceRef.IProSimService)(this)).setSimCascadeParams(inValue);
    }
    
    public void setSimCascadeParamsMD(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime, float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime, float disturbmanualValue, int primaryPID)
    {
        base.Channel.setSimCascadeParamsMD(process1TimeConst1, process1TimeConst2, process1Gain, process1DeadTime, process2TimeConst1, process2TimeConst2, process2Gain, process2DeadTime, disturbmanualValue, primaryPID);
    }
    
    public void setSimPrimaryPID(BelnoNex.MineNoServiceRef.PIDControllerEnum primaryPID)
    {
        base.Channel.setSimPrimaryPID(primaryPID);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.getSimParamsResponse BelnoNex.MineNoServiceRef.IProSimService.getSimParams(BelnoNex.MineNoServiceRef.getSimParamsRequest request)
    {
        return base.Channel.getSimParams(request);
    }
    
    public BelnoNex.MineNoServiceRef.SimParams getSimParams()
    {
        BelnoNex.MineNoServiceRef.getSimParamsRequest inValue = new BelnoNex.MineNoServiceRef.getSimParamsRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.getSimParamsRequestBody();
        BelnoNex.MineNoServiceRef.getSimParamsResponse retVal = ((BelnoNex.MineNoServiceRef.IProSimService)(this)).getSimParams(inValue);
        return retVal.Body.getSimParamsResult;
    }
    
    public void setSimulatorCascadeMode(bool isCascade)
    {
        base.Channel.setSimulatorCascadeMode(isCascade);
    }
    
    public void setSimulatorManualMode(bool isManual)
    {
        base.Channel.setSimulatorManualMode(isManual);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    BelnoNex.MineNoServiceRef.setTotalizerResponse BelnoNex.MineNoServiceRef.IProSimService.setTotalizer(BelnoNex.MineNoServiceRef.setTotalizerRequest request)
    {
        return base.Channel.setTotalizer(request);
    }
    
    public void setTotalizer(int totalizerID, string processID, int rate)
    {
        BelnoNex.MineNoServiceRef.setTotalizerRequest inValue = new BelnoNex.MineNoServiceRef.setTotalizerRequest();
        inValue.Body = new BelnoNex.MineNoServiceRef.setTotalizerRequestBody();
        inValue.Body.totalizerID = totalizerID;
        inValue.Body.processID = processID;
        inValue.Body.rate = rate;
        ((BelnoNex.MineNoServiceRef.IProSimService)(this)).setTotalizer(inValue);
    }
    
    public void deleteTotalizer(int totalizerID)
    {
        base.Channel.deleteTotalizer(totalizerID);
    }
    
    public void resetTotalizer(int totalizerID)
    {
        base.Channel.resetTotalizer(totalizerID);
    }
}
}
