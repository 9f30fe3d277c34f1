using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SyteTia
{
    /// <summary>
    /// XmlSerializerFormat makes operations serialize with XmlSerializer instead of
    /// DataContractSerializer.
    /// </summary>
    [ServiceContract]
    [XmlSerializerFormat]
    public interface IProSimService
    {
        [OperationContract]
        List<ModuleType> getIOAvailable();

        [OperationContract]
        Boolean isServiceInUse();

        [OperationContract]
        void setIOType(ModuleType source);

        [OperationContract]
        ModuleType getIOType();

        [OperationContract]
        void initialiseService();

        /// <summary>
        /// The int returned reports the result of starting acquisition on the chosen module.
        /// </summary>
        [OperationContract]
        int startAcquisition(ModuleType mt);

        [OperationContract]
        int restartAcquisition();

        [OperationContract]
        void stopAcquisition();

        [OperationContract]
        void emergencyStop();

        [OperationContract]
        Acquisition getData();

        /// <summary>
        /// Maps one input channel to engineering units between aMinValue and aMaxValue, filtered
        /// over filterInterval.
        /// </summary>
        [OperationContract]
        void setAcqChannel(int aChannel, String aUnit, float aMinValue, float aMaxValue, float filterInterval);

        [OperationContract]
        void unsetAcqChannel(int aChannel);

        [OperationContract]
        void clearAllChannels();

        /// <summary>
        /// functionRepresentation refers to elements by FunctionElementPrefix names such as c16,
        /// p1, f1, g or m1.
        /// </summary>
        [OperationContract]
        void setFunction(int functID, String functionRepresentation);

        [OperationContract]
        void setFunctionGenerator(generatorSettings.GeneratedFunctionMode mode, float amplitude, float offset, float period);

        [OperationContract]
        generatorSettings getFunctionGeneratorSettings();

        [OperationContract]
        void unsetFunctionGenerator();

        [OperationContract]
        void deleteFunction(int functID);

        /// <summary>
        /// setpoint, processChannel and outputValue are element names using the same prefixes as
        /// functions.
        /// </summary>
        [OperationContract]
        void setPID(PIDControllerEnum controller, float proportional, float integral, float derivative, string setpoint, string processChannel, string outputValue, bool isManual, bool isReverseAction, bool isDerivativeOnError, bool isDEnabled, bool isIEnabled);

        [OperationContract]
        void setIContributionValue(PIDControllerEnum controller, float iVal);

        /// <summary>
        /// Switches DO0 or DO1 on the active module.
        /// </summary>
        [OperationContract]
        void toggleDigitalOutout(DigitalOutputEnum digOut, bool outVal);

        [OperationContract]
        void setSimParams(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime,
            float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime,
            string disturbSourceInput, int primaryPID);

        /// <summary>
        /// The MD variants take a manual disturbance value in place of a disturbance process and
        /// source input.
        /// </summary>
        [OperationContract]
        void setSimParamsMD(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime,
            float disturbmanualValue, int primaryPID);

        /// <summary>
        /// Cascade mode takes two process models, one per controller, plus a disturbance model.
        /// </summary>
        [OperationContract]
        void setSimCascadeParams(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime,
                    float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime,
                    float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime,
                    string disturbSourceInput, int primaryPID);

        [OperationContract]
        void setSimCascadeParamsMD(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime,
            float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime,
            float disturbmanualValue, int primaryPID);

        [OperationContract]
        void setSimPrimaryPID(PIDControllerEnum primaryPID);

        [OperationContract]
        SimParams getSimParams();

        [OperationContract]
        void setSimulatorCascadeMode(bool isCascade);

        [OperationContract]
        void setSimulatorManualMode(bool isManual);

        /// <summary>
        /// processID names the element to integrate over time at the given rate.
        /// </summary>
        [OperationContract]
        void setTotalizer(int totalizerID, String processID, int rate);

        [OperationContract]
        void deleteTotalizer(int totalizerID);

        [OperationContract]
        void resetTotalizer(int totalizerID);



    }
}
