/*
 * Declares the WCF operations a client uses to drive a basic simulator or USB acquisition module.
 * Clients pick the I/O source, start and stop acquisition, and read data. They also configure
 * channels, functions, the function generator, two PID controllers, simulation models and
 * totalizers. Settings and results travel as ModuleType, PIDControllerEnum, DigitalOutputEnum,
 * Acquisition, generatorSettings and SimParams values.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace SyteTia
{
    /// <summary>
    /// XmlSerializerFormat on the contract and on each operation makes every message use
    /// XmlSerializer instead of the data-contract serializer.
    /// </summary>
    [ServiceContract]
    [XmlSerializerFormat]
    public interface IProSimService
    {
        /// <summary>
        /// Returns the ModuleType values a caller can then pass to setIOType or startAcquisition.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        List<ModuleType> getIOAvailable();

        [OperationContract]
        [XmlSerializerFormat]
        Boolean isServiceInUse();

        [OperationContract]
        [XmlSerializerFormat]
        void setIOType(ModuleType source);

        [OperationContract]
        [XmlSerializerFormat]
        ModuleType getIOType();

        [OperationContract]
        [XmlSerializerFormat]
        void initialiseService();

        /// <summary>
        /// Takes the module to acquire from and returns an int result, as restartAcquisition does.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        int startAcquisition(ModuleType mt);

        [OperationContract]
        [XmlSerializerFormat]
        int restartAcquisition();

        [OperationContract]
        [XmlSerializerFormat]
        void stopAcquisition();

        [OperationContract]
        [XmlSerializerFormat]
        void emergencyStop();

        [OperationContract]
        [XmlSerializerFormat]
        Acquisition getData();

        /// <summary>
        /// Configures one input channel by number with a unit label, a minimum and maximum value,
        /// and a filter interval; unsetAcqChannel takes the same channel number.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        void setAcqChannel(int aChannel, String aUnit, float aMinValue, float aMaxValue, float filterInterval);

        [OperationContract]
        [XmlSerializerFormat]
        void unsetAcqChannel(int aChannel);

        [OperationContract]
        [XmlSerializerFormat]
        void clearAllChannels();

        [OperationContract]
        [XmlSerializerFormat]
        void setFunction(int functID, String functionRepresentation);

        [OperationContract]
        [XmlSerializerFormat]
        void setFunctionGenerator(generatorSettings.GeneratedFunctionMode mode, float amplitude, float offset, float period);

        [OperationContract]
        [XmlSerializerFormat]
        generatorSettings getFunctionGeneratorSettings();

        [OperationContract]
        [XmlSerializerFormat]
        void unsetFunctionGenerator();

        [OperationContract]
        [XmlSerializerFormat]
        void deleteFunction(int functID);

        /// <summary>
        /// Configures one of the two controllers in a single call: three gains, setpoint, process
        /// channel and output passed as strings, and five flags.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        void setPID(PIDControllerEnum controller, float proportional, float integral, float derivative, string setpoint, string processChannel, string outputValue, bool isManual, bool isReverseAction, bool isDerivativeOnError, bool isDEnabled, bool isIEnabled);

        [OperationContract]
        [XmlSerializerFormat]
        void setIContributionValue(PIDControllerEnum controller, float iVal);

        [OperationContract]
        [XmlSerializerFormat]
        void toggleDigitalOutout(DigitalOutputEnum digOut, bool outVal);

        [OperationContract]
        [XmlSerializerFormat]
        void setSimParams(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime,
            float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime,
            string disturbSourceInput, int primaryPID);

        /// <summary>
        /// The MD variants take one disturbmanualValue in place of the disturbance time constants,
        /// gain, dead time and source input.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        void setSimParamsMD(float processTimeConst1, float processTimeConst2, float processGain, float processDeadTime,
            float disturbmanualValue, int primaryPID);

        /// <summary>
        /// The cascade variants describe two process stages, each with two time constants, a gain
        /// and a dead time.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        void setSimCascadeParams(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime,
                    float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime,
                    float disturbTimeConst1, float disturbTimeConst2, float disturbGain, float disturbDeadTime,
                    string disturbSourceInput, int primaryPID);

        [OperationContract]
        [XmlSerializerFormat]
        void setSimCascadeParamsMD(float process1TimeConst1, float process1TimeConst2, float process1Gain, float process1DeadTime,
            float process2TimeConst1, float process2TimeConst2, float process2Gain, float process2DeadTime,
            float disturbmanualValue, int primaryPID);

        /// <summary>
        /// Here primaryPID is a PIDControllerEnum, while the setSim*Params operations take it as an
        /// int.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        void setSimPrimaryPID(PIDControllerEnum primaryPID);

        [OperationContract]
        [XmlSerializerFormat]
        SimParams getSimParams();

        [OperationContract]
        [XmlSerializerFormat]
        void setSimulatorCascadeMode(bool isCascade);

        [OperationContract]
        [XmlSerializerFormat]
        void setSimulatorManualMode(bool isManual);

        /// <summary>
        /// totalizerID is the key that deleteTotalizer and resetTotalizer later use to address the
        /// same totalizer.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        void setTotalizer(int totalizerID, String processID, int rate);

        [OperationContract]
        [XmlSerializerFormat]
        void deleteTotalizer(int totalizerID);

        [OperationContract]
        [XmlSerializerFormat]
        void resetTotalizer(int totalizerID);



    }
}
