using System.Runtime.Serialization;
using System.ServiceModel;

namespace BelnoNex.MineNoServiceRef
{

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getIOAvailableRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getIOAvailable", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getIOAvailableRequestBody Body;
    
    public getIOAvailableRequest()
    {
    }
    
    public getIOAvailableRequest(BelnoNex.MineNoServiceRef.getIOAvailableRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getIOAvailableRequestBody", Namespace="http://tempuri.org/")]
public class getIOAvailableRequestBody
{
    
    public getIOAvailableRequestBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getIOAvailableResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getIOAvailableResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getIOAvailableResponseBody Body;
    
    public getIOAvailableResponse()
    {
    }
    
    public getIOAvailableResponse(BelnoNex.MineNoServiceRef.getIOAvailableResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getIOAvailableResponseBody", Namespace="http://tempuri.org/")]
public class getIOAvailableResponseBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public BelnoNex.MineNoServiceRef.ModuleType[] getIOAvailableResult;
    
    public getIOAvailableResponseBody()
    {
    }
    
    public getIOAvailableResponseBody(BelnoNex.MineNoServiceRef.ModuleType[] getIOAvailableResult)
    {
        this.getIOAvailableResult = getIOAvailableResult;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getDataRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getData", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getDataRequestBody Body;
    
    public getDataRequest()
    {
    }
    
    public getDataRequest(BelnoNex.MineNoServiceRef.getDataRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getDataRequestBody", Namespace="http://tempuri.org/")]
public class getDataRequestBody
{
    
    public getDataRequestBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getDataResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getDataResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getDataResponseBody Body;
    
    public getDataResponse()
    {
    }
    
    public getDataResponse(BelnoNex.MineNoServiceRef.getDataResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getDataResponseBody", Namespace="http://tempuri.org/")]
public class getDataResponseBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public BelnoNex.MineNoServiceRef.Acquisition getDataResult;
    
    public getDataResponseBody()
    {
    }
    
    public getDataResponseBody(BelnoNex.MineNoServiceRef.Acquisition getDataResult)
    {
        this.getDataResult = getDataResult;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setAcqChannelRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setAcqChannel", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setAcqChannelRequestBody Body;
    
    public setAcqChannelRequest()
    {
    }
    
    public setAcqChannelRequest(BelnoNex.MineNoServiceRef.setAcqChannelRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setAcqChannelRequestBody", Namespace="http://tempuri.org/")]
public class setAcqChannelRequestBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
    public int aChannel;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
    public string aUnit;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public float aMinValue;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
    public float aMaxValue;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
    public float filterInterval;
    
    public setAcqChannelRequestBody()
    {
    }
    
    public setAcqChannelRequestBody(int aChannel, string aUnit, float aMinValue, float aMaxValue, float filterInterval)
    {
        this.aChannel = aChannel;
        this.aUnit = aUnit;
        this.aMinValue = aMinValue;
        this.aMaxValue = aMaxValue;
        this.filterInterval = filterInterval;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setAcqChannelResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setAcqChannelResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setAcqChannelResponseBody Body;
    
    public setAcqChannelResponse()
    {
    }
    
    public setAcqChannelResponse(BelnoNex.MineNoServiceRef.setAcqChannelResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setAcqChannelResponseBody", Namespace="http://tempuri.org/")]
public class setAcqChannelResponseBody
{
    
    public setAcqChannelResponseBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setFunctionRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setFunction", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setFunctionRequestBody Body;
    
    public setFunctionRequest()
    {
    }
    
    public setFunctionRequest(BelnoNex.MineNoServiceRef.setFunctionRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setFunctionRequestBody", Namespace="http://tempuri.org/")]
public class setFunctionRequestBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
    public int functID;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
    public string functionRepresentation;
    
    public setFunctionRequestBody()
    {
    }
    
    public setFunctionRequestBody(int functID, string functionRepresentation)
    {
        this.functID = functID;
        this.functionRepresentation = functionRepresentation;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setFunctionResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setFunctionResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setFunctionResponseBody Body;
    
    public setFunctionResponse()
    {
    }
    
    public setFunctionResponse(BelnoNex.MineNoServiceRef.setFunctionResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setFunctionResponseBody", Namespace="http://tempuri.org/")]
public class setFunctionResponseBody
{
    
    public setFunctionResponseBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getFunctionGeneratorSettingsRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getFunctionGeneratorSettings", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequestBody Body;
    
    public getFunctionGeneratorSettingsRequest()
    {
    }
    
    public getFunctionGeneratorSettingsRequest(BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getFunctionGeneratorSettingsRequestBody", Namespace="http://tempuri.org/")]
public class getFunctionGeneratorSettingsRequestBody
{
    
    public getFunctionGeneratorSettingsRequestBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getFunctionGeneratorSettingsResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getFunctionGeneratorSettingsResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsResponseBody Body;
    
    public getFunctionGeneratorSettingsResponse()
    {
    }
    
    public getFunctionGeneratorSettingsResponse(BelnoNex.MineNoServiceRef.getFunctionGeneratorSettingsResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getFunctionGeneratorSettingsResponseBody", Namespace="http://tempuri.org/")]
public class getFunctionGeneratorSettingsResponseBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public BelnoNex.MineNoServiceRef.generatorSettings getFunctionGeneratorSettingsResult;
    
    public getFunctionGeneratorSettingsResponseBody()
    {
    }
    
    public getFunctionGeneratorSettingsResponseBody(BelnoNex.MineNoServiceRef.generatorSettings getFunctionGeneratorSettingsResult)
    {
        this.getFunctionGeneratorSettingsResult = getFunctionGeneratorSettingsResult;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setPIDRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setPID", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setPIDRequestBody Body;
    
    public setPIDRequest()
    {
    }
    
    public setPIDRequest(BelnoNex.MineNoServiceRef.setPIDRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setPIDResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setPIDResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setPIDResponseBody Body;
    
    public setPIDResponse()
    {
    }
    
    public setPIDResponse(BelnoNex.MineNoServiceRef.setPIDResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setPIDResponseBody", Namespace="http://tempuri.org/")]
public class setPIDResponseBody
{
    
    public setPIDResponseBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setSimParamsRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setSimParams", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setSimParamsRequestBody Body;
    
    public setSimParamsRequest()
    {
    }
    
    public setSimParamsRequest(BelnoNex.MineNoServiceRef.setSimParamsRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setSimParamsResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setSimParamsResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setSimParamsResponseBody Body;
    
    public setSimParamsResponse()
    {
    }
    
    public setSimParamsResponse(BelnoNex.MineNoServiceRef.setSimParamsResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setSimParamsResponseBody", Namespace="http://tempuri.org/")]
public class setSimParamsResponseBody
{
    
    public setSimParamsResponseBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setSimCascadeParamsRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setSimCascadeParams", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setSimCascadeParamsRequestBody Body;
    
    public setSimCascadeParamsRequest()
    {
    }
    
    public setSimCascadeParamsRequest(BelnoNex.MineNoServiceRef.setSimCascadeParamsRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setSimCascadeParamsResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setSimCascadeParamsResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setSimCascadeParamsResponseBody Body;
    
    public setSimCascadeParamsResponse()
    {
    }
    
    public setSimCascadeParamsResponse(BelnoNex.MineNoServiceRef.setSimCascadeParamsResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setSimCascadeParamsResponseBody", Namespace="http://tempuri.org/")]
public class setSimCascadeParamsResponseBody
{
    
    public setSimCascadeParamsResponseBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getSimParamsRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getSimParams", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getSimParamsRequestBody Body;
    
    public getSimParamsRequest()
    {
    }
    
    public getSimParamsRequest(BelnoNex.MineNoServiceRef.getSimParamsRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getSimParamsRequestBody", Namespace="http://tempuri.org/")]
public class getSimParamsRequestBody
{
    
    public getSimParamsRequestBody()
    {
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class getSimParamsResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="getSimParamsResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.getSimParamsResponseBody Body;
    
    public getSimParamsResponse()
    {
    }
    
    public getSimParamsResponse(BelnoNex.MineNoServiceRef.getSimParamsResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="getSimParamsResponseBody", Namespace="http://tempuri.org/")]
public class getSimParamsResponseBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
    public BelnoNex.MineNoServiceRef.SimParams getSimParamsResult;
    
    public getSimParamsResponseBody()
    {
    }
    
    public getSimParamsResponseBody(BelnoNex.MineNoServiceRef.SimParams getSimParamsResult)
    {
        this.getSimParamsResult = getSimParamsResult;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setTotalizerRequest
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setTotalizer", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setTotalizerRequestBody Body;
    
    public setTotalizerRequest()
    {
    }
    
    public setTotalizerRequest(BelnoNex.MineNoServiceRef.setTotalizerRequestBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setTotalizerRequestBody", Namespace="http://tempuri.org/")]
public class setTotalizerRequestBody
{
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
    public int totalizerID;
    
    [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
    public string processID;
    
    [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
    public int rate;
    
    public setTotalizerRequestBody()
    {
    }
    
    public setTotalizerRequestBody(int totalizerID, string processID, int rate)
    {
        this.totalizerID = totalizerID;
        this.processID = processID;
        this.rate = rate;
    }
}

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
public class setTotalizerResponse
{
    
    [System.ServiceModel.MessageBodyMemberAttribute(Name="setTotalizerResponse", Namespace="http://tempuri.org/", Order=0)]
    public BelnoNex.MineNoServiceRef.setTotalizerResponseBody Body;
    
    public setTotalizerResponse()
    {
    }
    
    public setTotalizerResponse(BelnoNex.MineNoServiceRef.setTotalizerResponseBody Body)
    {
        this.Body = Body;
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
[System.Runtime.Serialization.DataContractAttribute(Name="setTotalizerResponseBody", Namespace="http://tempuri.org/")]
public class setTotalizerResponseBody
{
    
    public setTotalizerResponseBody()
    {
    }
}

}
