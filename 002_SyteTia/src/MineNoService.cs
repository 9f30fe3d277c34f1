using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Timers;
using System.Collections;

namespace SyteTia
{
    /// <summary>
    /// Creates a sigleton object so each new instance
    /// return always the same instance.
    /// </summary>
    /// <see cref="IProSimService"/>
    /// <seealso cref="ProcessControlFunction"/>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MineNoService : IProSimService
    {
        /// <summary>
        /// Current data for all the channels. 
        /// They are in Voltage.
        /// </summary>
        private float[] currentVoltDatas;

        /// <summary>
        /// Type of IO module selected by the user.
        /// </summary>
        private ModuleType chosenType;

        /// <summary>
        /// The IO module currently in use.
        /// </summary>
        private InterfaceIO ioModule;

        /// <summary>
        /// The function generator.
        /// </summary>
        private FunctionGenerator functionsGen;

        /// <summary>
        /// Timer that stops the acquisition when the client does not request any data.
        /// </summary>
        private System.Timers.Timer requestTimer;

        /// <summary>
        /// Timeout (in milliseconds) without any client request.
        /// </summary>
        private const int TIMEOUT_REQUEST = 900000;

        private bool requestHappened;
        private bool dataAreBuffered;
        private bool bufferNeedClearing;
        private readonly object dataLock = new object();

        private AcqData[] acqDatas = new AcqData[4];
        private PIDData[] pidDatas = new PIDData[2];
        private List<List<float>> functDatas = new List<List<float>>();
        private List<float> genFunctDatas = new List<float>();
        private List<List<float>> totaDatas = new List<List<float>>();
        private List<List<bool>> digitDatas = new List<List<bool>>();
        private PIDSetting[] pidSettings = new PIDSetting[2];
        private ControllerPID[] ctrlPID = new ControllerPID[2];
        private List<ProcessControlFunction> functionsPC = new List<ProcessControlFunction>();
        private List<Totalizer> totalizers = new List<Totalizer>();
        private ArrayList[] filteredDataBuffer = new ArrayList[4];
        
        /// <summary>
        /// Returns the IO that are available on the computer.
        /// </summary>
        /// <returns></returns>
        public List<ModuleType> getIOAvailable()
        {
            if (USBIO.moduleDetected())
            {
                return new List<ModuleType>{
                    ModuleType.BASIC_SIMULATOR, 
                    ModuleType.USB_DEVICE};
            }
            else
            {
                return new List<ModuleType> { ModuleType.BASIC_SIMULATOR };
            }
        }

        /// <summary>
        /// Verify if the service is already acquiring
        /// </summary>
        /// <returns>If is already in use</returns>
        public bool isServiceInUse()
        {
            return ioModule != null;
        }

        /// <summary>
        /// Sets the type of IO module that user selected
        /// </summary>
        /// <param name="source">Type of the new module selected</param>
        public void setIOType(ModuleType source)
        {
            chosenType = source;
        }

        /// <summary>
        /// Gets the current type of IO module that user selected
        /// </summary>
        /// <returns>The current type of IO module that user selected</returns>
        public ModuleType getIOType()
        {
            return chosenType;
        }

        /// <summary>
        /// This method does all the service's initial settings.
        /// </summary>
        public void initialiseService()
        {
            requestTimer = null;

            stopAcquisition();
            clearAllChannels();
            ioModule = null;
            for (int i = 0; i < 2; i++)
            {
                ctrlPID[i] = new ControllerPID(100);
            }
            dataAreBuffered = false;
            functionsPC = new List<ProcessControlFunction>();
            functionsGen = new FunctionGenerator();
            totalizers = new List<Totalizer>();
            genFunctDatas = new List<float>();
            functDatas = new List<List<float>>();
            digitDatas = new List<List<bool>>();
            acqDatas = new AcqData[4];
            pidDatas = new PIDData[2];
            pidSettings = new PIDSetting[2];
            for (int i = 0; i < 4; i++)
            {
                filteredDataBuffer[i] = new ArrayList();
            }
        }

        /// <summary>
        /// This method starts the acquisition of the IO module selected.
        /// </summary>
        public int startAcquisition(ModuleType mt)
        {
            if (ioModule != null) return 0;
            switch (mt)
            {
                case ModuleType.BASIC_SIMULATOR:
                    ioModule = new BasicSimulatorIO();
                    break;
                case ModuleType.USB_DEVICE:
                    ioModule = new USBIO();
                    break;
                default:
                    throw new NotSupportedException();
            }
            if (ioModule.startProcess())
            {
                dataAreBuffered = false;
                ioModule.dataReady += new DataReadyEventHandler(manageData);
                for (int i = 0; i < 2; i++)
                {
                    ctrlPID[i] = new ControllerPID(100);
                }
                functionsPC = new List<ProcessControlFunction>();
                functionsGen = new FunctionGenerator();
                totalizers = new List<Totalizer>();
                genFunctDatas = new List<float>();
                functDatas = new List<List<float>>();
                totaDatas = new List<List<float>>();
                digitDatas = new List<List<bool>>();
                for (int i = 0; i < 4; i++)
                {
                    filteredDataBuffer[i] = new ArrayList();
                }
                if (requestTimer == null)
                {
                    requestTimer = new System.Timers.Timer(TIMEOUT_REQUEST);
                    requestTimer.Elapsed += new ElapsedEventHandler(requestTimer_Elapsed);
                }
                requestTimer.Enabled = true;
                return 100;
            }
            ioModule = null;
            return 0;
        }

        /// <summary>
        /// Starts the acquisition with the last module used.
        /// </summary>
        /// <returns></returns>
        public int restartAcquisition()
        {
            if (ioModule == null)
            {
                return chosenType == ModuleType.NONE ? 0 : startAcquisition(chosenType);
            }
            ioModule.dataReady -= new DataReadyEventHandler(manageData);
            ioModule.stopProcess();
            switch (chosenType)
            {
                case ModuleType.BASIC_SIMULATOR:
                    ioModule = new BasicSimulatorIO();
                    break;
                case ModuleType.USB_DEVICE:
                    ioModule = new USBIO();
                    break;
                default:
                    throw new NotSupportedException();
            }
            bool sucess = ioModule.startProcess();
            ioModule.dataReady += new DataReadyEventHandler(manageData);
            if (!sucess) ioModule = null;
            return (sucess) ? 100 : 0;
        }

        /// <summary>
        /// This method stops the acquisition of the IO module. 
        /// If the IO module is not started, it does nothing.
        /// </summary>
        public void stopAcquisition()
        {
            if (ioModule != null)
            {
                ioModule.stopProcess();
                ioModule = null;
                dataAreBuffered = false;
                if (requestTimer != null)
                {
                    requestTimer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Process the emergency stop
        /// </summary>
        public void emergencyStop()
        {
            foreach (PIDSetting pit in pidSettings)
            {
                if (pit == null)
                {
                    continue;
                }
                pit.IsManualMode = true;
                pit.ManualOutput = new ExternalSource(FunctionElementPrefix.MANUAL_VALUE, "");
                pit.ManualOutput.CurrentPercentageValue = 0.0f;
            }
            foreach (DigitalOutputEnum digOut in (DigitalOutputEnum[])Enum.GetValues(typeof(DigitalOutputEnum)))
            {
                toggleDigitalOutout(digOut, false);
            }
        }

        /// <summary>
        /// This method return the data of all the channels acquired and sent.
        /// If the IO module is not started, it returns null
        /// </summary>
        /// <returns>
        /// An Acquisition object containing the data.
        /// </returns>
        public Acquisition getData()
        {
            lock (dataLock)
            {
                requestHappened = true;
                dataAreBuffered = true;
                bufferNeedClearing = true;
                // The answer is sent after this returns, while manageData clears and fills the buffers, so it holds copies of them.
                return (ioModule != null) ? new Acquisition(
                    acqDatas.Select(acqD => acqD == null ? null : new AcqData(acqD.Channel, acqD.Unit, acqD.MinValue, acqD.MaxValue, acqD.FilterInterval) { DataValue = acqD.DataValue.ToList() }).ToArray(),
                    pidDatas.Select(pidD => copyOf(pidD)).ToArray(),
                    genFunctDatas.ToList(),
                    functDatas.Select(fD => fD.ToList()).ToList(),
                    totaDatas.Select(tD => tD.ToList()).ToList(),
                    digitDatas.Select(dD => dD.ToList()).ToList(),
                    ioModule.getFlags()) : null;
            }
        }

        private static PIDData copyOf(PIDData pidD)
        {
            if (pidD == null)
            {
                return null;
            }
            PIDData copy = new PIDData();
            foreach (PIDData.ElementIDEnum elementID in (PIDData.ElementIDEnum[])Enum.GetValues(typeof(PIDData.ElementIDEnum)))
            {
                copy.getDataList(elementID).AddRange(pidD.getDataList(elementID));
            }
            return copy;
        }

        /// <summary>
        /// Set the configurations of the Channel
        /// </summary>
        /// <param name="aChannel">the channel object</param>
        /// <param name="filterInterval">The interval (in seconds) in which the data will be averaged</param>
        public void setAcqChannel(int aChannel, string aUnit, float aMinValue, float aMaxValue, float filterInterval)
        {
            if (acqDatas.Length > aChannel && aChannel >= 0)
            {
                acqDatas[aChannel] = new AcqData(aChannel, aUnit, aMinValue, aMaxValue, filterInterval);
            }
        }

        /// <summary>
        /// Unset the configurations of the channel, making the object null
        /// </summary>
        /// <param name="aChannel">the channel object</param>
        public void unsetAcqChannel(int aChannel)
        {
            if (acqDatas.Length > aChannel && aChannel >= 0)
            {
                acqDatas[aChannel] = null;
            }
        }

        /// <summary>
        /// This method makes all channels null, clearing all datas about it.
        /// </summary>
        public void clearAllChannels()
        {
            acqDatas = new AcqData[4];
            pidDatas = new PIDData[2];
            pidSettings = new PIDSetting[2];
        }

        /// <summary>
        /// Adds a new function with the id and the syntax defined by the user, 
        /// each time it is executed it creates a new Function with new syntax
        /// </summary>
        /// <param name="functID">the function id</param>
        /// <param name="functionRepresentation">the function syntax</param>
        public void setFunction(int functID, string functionRepresentation)
        {
            if (functID < functionsPC.Count)
            {
                functionsPC[functID] = ProcessControlFunction.stringToPCF(functionRepresentation);
            }
            else
            {
                functionsPC.Add(ProcessControlFunction.stringToPCF(functionRepresentation));
            }
        }

        /// <summary>
        /// Deletes the function with the given id
        /// </summary>
        public void deleteFunction(int functID)
        {
            functionsPC.RemoveAt(functID);
        }

        /// <summary>
        /// Sets the function generator with the mode, amplitude, offset and period defined by the user.
        /// </summary>
        /// <param name="mode">The kind of function generated</param>
        /// <param name="amplitude">The amplitude of the function</param>
        /// <param name="offset">The offset of the function</param>
        /// <param name="period">The period of the function</param>
        public void setFunctionGenerator(generatorSettings.GeneratedFunctionMode mode, float amplitude, float offset, float period)
        {
            functionsGen.setFunction(mode, amplitude, offset, period);
        }

        /// <summary>
        /// Gets the datas of the current function generated.
        /// </summary>
        /// <returns>The datas of the current function generated</returns>
        public generatorSettings getFunctionGeneratorSettings()
        {
            return functionsGen.getSettings();
        }

        /// <summary>
        /// Unset the datas of the current function generated, 
        /// setting the function mode to NONE and all the datas to zero.
        /// </summary>
        public void unsetFunctionGenerator()
        {
            functionsGen = new FunctionGenerator();
        }

        /// <summary>
        /// Sets a totalizer and calculates it according with a process execution algorithm
        /// </summary>
        /// <param name="totalizerID">The id of the totalizer</param>
        /// <param name="processID">A string containing the prefix and the ID of the process that will be totalized</param>
        /// <param name="rate">The rate time used to calculate the new point in the totalizer function</param>
        public void setTotalizer(int totalizerID, string processID, int rate)
        {
            totalizers.Insert(totalizerID, new Totalizer(processID, rate));
        }

        /// <summary>
        /// Deletes a totalizer
        /// </summary>
        /// <param name="totalizerID">The id of the totalizer</param>
        public void deleteTotalizer(int totalizerID)
        {
            totalizers.RemoveAt(totalizerID);
        }

        /// <summary>
        /// Resets a totalizer setting its current value as 0
        /// </summary>
        /// <param name="totalizerID">The id of the totalizer</param>
        public void resetTotalizer(int totalizerID)
        {
            totalizers[totalizerID].reset();
        }

        /// <summary>
        /// This method sets the parameters and the sources of the PID.
        /// </summary>
        public void setPID(PIDControllerEnum controller, float proportional, float integral, float derivative, string setPoint, string processChannel, string outputValue, bool isManual, bool isReverseAction, bool isDerivativeOnError, bool isDEnabled, bool isIEnabled)
        {
            if (setPoint == null || processChannel == null || outputValue == null)
            {
                throw new ArgumentNullException("The Set Point, output or ProcessChannel should not be null");
            }
            if (pidSettings[(int)controller] == null)
            {
                pidSettings[(int)controller] = new PIDSetting(new ExternalSource(setPoint),
                                                               proportional,
                                                               integral,
                                                               derivative,
                                                               new ExternalSource(outputValue),
                                                               new ExternalSource(processChannel),
                                                               isManual,
                                                               isReverseAction,
                                                               isDerivativeOnError,
                                                               isDEnabled,
                                                               isIEnabled);
            }
            else
            {
                if (!float.IsNaN(proportional))
                {
                    pidSettings[(int)controller].TuneProp = proportional;
                }
                if (!float.IsNaN(integral))
                {
                    pidSettings[(int)controller].TuneInteg = integral;
                }
                if (!float.IsNaN(derivative))
                {
                    pidSettings[(int)controller].TuneDeriv = derivative;
                }
                pidSettings[(int)controller].ManualOutput = new ExternalSource(outputValue);
                pidSettings[(int)controller].SetPoint = new ExternalSource(setPoint);
                pidSettings[(int)controller].ProcessChannel = new ExternalSource(processChannel);
                pidSettings[(int)controller].IsManualMode = isManual;
                pidSettings[(int)controller].IsReverseAction = isReverseAction;
                pidSettings[(int)controller].IsDerivativeAction = isDEnabled;
                pidSettings[(int)controller].IsDerivativeOnError = isDerivativeOnError;
                pidSettings[(int)controller].IsIntegralAction = isIEnabled;
            }
        }

        /// <summary>
        /// This method set the value of the integral contribution of the PID.
        /// </summary>
        public void setIContributionValue(PIDControllerEnum controller, float iVal)
        {
            if (pidSettings[(int)controller] != null)
            {
                iVal = Math.Min(1.0f, iVal);
                iVal = Math.Max(0.0f, iVal);
                ctrlPID[(int)controller].ContribInteg = iVal;
            }
        }

        /// <summary>
        /// This method handles the request of toggle one of the Digital Outputs
        /// </summary>
        /// <param name="digOut">Digital Output ID that will be toggled</param>
        /// <param name="outVal">The new value of the digital output</param>
        public void toggleDigitalOutout(DigitalOutputEnum digOut, bool outVal)
        {
            ioModule.toggleDigitalOutput((int)digOut, outVal);
        }

        /// <summary>
        /// This method sets the simulation params.
        /// </summary>
        /// <param name="processTimeConst1">The first time constant of the process</param>
        /// <param name="processTimeConst2">The second time constant of the process</param>
        /// <param name="processGain">The gain of the process</param>
        /// <param name="processDeadTime">The dead time of the process</param>
        /// <param name="disturbTimeConst1">The first time constant of the disturbance</param>
        /// <param name="disturbTimeConst2">The second time constant of the disturbance</param>
        /// <param name="disturbGain">The gain of the disturbance</param>
        /// <param name="disturbDeadTime">The dead time of the disturbance</param>
        /// <param name="disturbInput">External Source that will be a disturbance input</param>
        /// <param name="primaryPID">Primary pid (for cascades)</param>
        public void setSimParams(
            float processTimeConst1, 
            float processTimeConst2, 
            float processGain, 
            float processDeadTime, 
            float disturbTimeConst1, 
            float disturbTimeConst2,
            float disturbGain,
            float disturbDeadTime,
            string disturbInput,
            int primaryPID)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setSimParams(new SimParams(new SimParamsComponent(processTimeConst1, 
                                                                                               processTimeConst2, 
                                                                                               processGain, 
                                                                                               processDeadTime),
                                                                        new SimParamsComponent(),
                                                                        new SimParamsComponent(disturbTimeConst1, 
                                                                                               disturbTimeConst2, 
                                                                                               disturbGain, 
                                                                                               disturbDeadTime),
                                                                        new ExternalSource(disturbInput),
                                                                        false, 
                                                                        primaryPID));
            }
        }

        /// <summary>
        /// This method sets the simulation params.
        /// </summary>
        /// <param name="processTimeConst1">The first time constant of the process</param>
        /// <param name="processTimeConst2">The second time constant of the process</param>
        /// <param name="processGain">The gain of the process</param>
        /// <param name="processDeadTime">The dead time of the process</param>
        /// <param name="disturbmanualValue">The disturbance value in manual mode</param>
        /// <param name="primaryPID">Primary pid (for cascades)</param>
        public void setSimParamsMD(
            float processTimeConst1,
            float processTimeConst2,
            float processGain,
            float processDeadTime,
            float disturbmanualValue,
            int primaryPID)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setSimParams(new SimParams(new SimParamsComponent(processTimeConst1,
                                                                                               processTimeConst2,
                                                                                               processGain,
                                                                                               processDeadTime),
                                                                        new SimParamsComponent(),
                                                                        new SimParamsComponent(disturbmanualValue),
                                                                        null,
                                                                        false,
                                                                        primaryPID));
            }
        }

        /// <summary>
        /// This method sets the simulation params.
        /// </summary>
        /// <param name="process1TimeConst1">The first time constant of the process 1</param>
        /// <param name="process1TimeConst2">The second time constant of the process 1</param>
        /// <param name="process1Gain">The gain of the process 1</param>
        /// <param name="process1DeadTime">The dead time of the process 1</param>
        /// <param name="process2TimeConst1">The first time constant of the process 2</param>
        /// <param name="process2TimeConst2">The second time constant of the process 2</param>
        /// <param name="process2Gain">The gain of the process 2</param>
        /// <param name="process2DeadTime">The dead time of the process 2</param>
        /// <param name="disturbTimeConst1">The first time constant of the disturbance</param>
        /// <param name="disturbTimeConst2">The second time constant of the disturbance</param>
        /// <param name="disturbGain">The gain of the disturbance</param>
        /// <param name="disturbDeadTime">The dead time of the disturbance</param>
        /// <param name="disturbInput">External Source that will be a disturbance input</param>
        /// <param name="primaryPID">Primary pid (for cascades)</param>
        public void setSimCascadeParams(
            float process1TimeConst1,
            float process1TimeConst2,
            float process1Gain,
            float process1DeadTime,
            float process2TimeConst1,
            float process2TimeConst2,
            float process2Gain,
            float process2DeadTime,
            float disturbTimeConst1,
            float disturbTimeConst2,
            float disturbGain,
            float disturbDeadTime,
            string disturbInput,
            int primaryPID)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setSimParams(new SimParams(new SimParamsComponent(process1TimeConst1,
                                                                                               process1TimeConst2,
                                                                                               process1Gain,
                                                                                               process1DeadTime),
                                                                        new SimParamsComponent(process2TimeConst1,
                                                                                               process2TimeConst2,
                                                                                               process2Gain,
                                                                                               process2DeadTime),
                                                                        new SimParamsComponent(disturbTimeConst1,
                                                                                               disturbTimeConst2,
                                                                                               disturbGain,
                                                                                               disturbDeadTime),
                                                                        new ExternalSource(disturbInput),
                                                                        true,
                                                                        primaryPID));
            }
        }

        /// <summary>
        /// This method sets the simulation params.
        /// </summary>
        /// <param name="process1TimeConst1">The first time constant of the process 1</param>
        /// <param name="process1TimeConst2">The second time constant of the process 1</param>
        /// <param name="process1Gain">The gain of the process 1</param>
        /// <param name="process1DeadTime">The dead time of the process 1</param>
        /// <param name="process2TimeConst1">The first time constant of the process 2</param>
        /// <param name="process2TimeConst2">The second time constant of the process 2</param>
        /// <param name="process2Gain">The gain of the process 2</param>
        /// <param name="process2DeadTime">The dead time of the process 2</param>
        /// <param name="disturbmanualValue">The disturbance value in manual mode</param>
        /// <param name="primaryPID">Primary pid (for cascades)</param>
        public void setSimCascadeParamsMD(
            float process1TimeConst1,
            float process1TimeConst2,
            float process1Gain,
            float process1DeadTime,
            float process2TimeConst1,
            float process2TimeConst2,
            float process2Gain,
            float process2DeadTime,
            float disturbmanualValue,
            int primaryPID)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setSimParams(new SimParams(new SimParamsComponent(process1TimeConst1,
                                                                                               process1TimeConst2,
                                                                                               process1Gain,
                                                                                               process1DeadTime),
                                                                        new SimParamsComponent(process2TimeConst1,
                                                                                               process2TimeConst2,
                                                                                               process2Gain,
                                                                                               process2DeadTime),
                                                                        new SimParamsComponent(disturbmanualValue),
                                                                        null,
                                                                        true,
                                                                        primaryPID));
            }
        }

        public void setSimulatorCascadeMode(bool isCascade)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setSimulatorCascadeMode(isCascade);
            }
        }

        public void setSimulatorManualMode(bool isManual)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setSimulatorManualMode(isManual);
            }
        }

        /// <summary>
        /// Sets the Primary Pid(only in Simulator)
        /// </summary>
        /// <param name="primaryPID"></param>
        public void setSimPrimaryPID(PIDControllerEnum primaryPID)
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                ((BasicSimulatorIO)ioModule).setPrimaryPID(primaryPID);
            }
        }

        /// <summary>
        /// This method return the params of the simulation.
        /// </summary>
        /// <returns>The params of the simulation</returns>
        public SimParams getSimParams()
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                return ((BasicSimulatorIO)ioModule).getCurrentParams();
            }
            return null;
        }

        /// <summary>
        /// Calculates the disturbance input of the simulator.
        /// </summary>
        public void calculateSimDisturbance()
        {
            if (ioModule.GetType() == typeof(BasicSimulatorIO))
            {
                if (((BasicSimulatorIO)ioModule).getCurrentParams().DisturbanceES != null)
                {
                    ((BasicSimulatorIO)ioModule).setDisturbanceSourceValue(getExternalSourceData(((BasicSimulatorIO)ioModule).getCurrentParams().DisturbanceES));
                }
                else
                {
                    ((BasicSimulatorIO)ioModule).setDisturbanceSourceValue(0.0f);
                }
            }
        }

        /// <summary>
        /// This method handles the timeout when the client does not request any data.
        /// </summary>
        private void requestTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (requestHappened)
            {
                requestHappened = false;
            }
            else
            {
                stopAcquisition();
            }
        }

        /// <summary>
        /// This method handles the dataready event of the IO Module.
        /// All the datas are compared and the outputs are sent.
        /// </summary> 
        private void manageData(object sender, EventArgs e)
        {
            if (ioModule.getFlags() == MineNoFlagEnum.NO_ERROR && ioModule.isProcessRunning())
            {
                currentVoltDatas = ioModule.getInputs();
                if (currentVoltDatas != null)
                {
                    lock (dataLock)
                    {
                        if (!dataAreBuffered || bufferNeedClearing)
                        {
                            clearAllBuffers();
                        }
                        foreach (AcqData acqD in acqDatas)
                        {
                            if (acqD != null)
                            {
                                acqD.DataValue.Add(ConvertFromVoltageToData(
                                    filterData(
                                        filteredDataBuffer[acqD.Channel],
                                        currentVoltDatas[acqD.Channel],
                                        acqD.FilterInterval),
                                    acqD.MinValue,
                                    acqD.MaxValue));
                            }
                        }
                        getGeneratedFunction();
                        calculateFunctions();
                        doPID();
                        sendOutputs();
                        calculateTotalizer();
                        if (ioModule.GetType() == typeof(BasicSimulatorIO))
                        {
                            calculateSimDisturbance();
                        }
                        bool[] dInputs = ioModule.getDigitalInputs();
                        if (dInputs != null)
                        {
                            for (int n = 0; n < 6; n++)
                            {
                                if (n == digitDatas.Count())
                                {
                                    digitDatas.Add(new List<bool>());
                                }
                                digitDatas[n].Add(dInputs[n]);
                            }
                            bufferNeedClearing = false;
                        }
                    }
                }
            }
            else
            {
                ioModule.stopProcess();
            }
        }

        /// <summary>
        /// This method converts the voltage value inserted to the data value (according to min and max)
        /// </summary>
        /// <param name="rawData">The raw data value, giving in voltage</param>
        /// <param name="minValue">The value that represents 0V</param>
        /// <param name="maxValue">The value that represents 5V</param>
        /// <returns>The value in EGU</returns>
        private float ConvertFromVoltageToData(float rawData, float minValue, float maxValue)
        {
            return ((rawData + 2.5f) / 5.0f) * (maxValue - minValue) + minValue;
        }

        /// <summary>
        /// This method does the Average Filter for the incoming datas
        /// </summary>
        /// <param name="filteredDataBuffer">The filtered data buffer</param>
        /// <param name="rawData">The data just acquired of it</param>
        /// <param name="filterInterval">The interval (in seconds) in which the data will be averaged</param>
        /// <returns></returns>
        private float filterData(ArrayList filteredDataBuffer, float rawData, float filterInterval)
        {
            float newData = rawData;
            float timeInterval = filterInterval / 0.1f;
            if (timeInterval != 0.0f)
            {
                while (filteredDataBuffer.Count >= timeInterval)
                {
                    filteredDataBuffer.RemoveAt(0);
                }
                filteredDataBuffer.Add(rawData);
                float newFilteredData = 0.0f;
                for (int i = 0; i < filteredDataBuffer.Count; i++)
                {
                    newFilteredData += (float)filteredDataBuffer[i];
                }
                newData = newFilteredData / filteredDataBuffer.Count;
            }
            return newData;
        }

        /// <summary>
        /// This method converts the pid value inserted to the voltage value
        /// </summary>
        /// <param name="data">The value in PID units</param>
        /// <returns>The value in Voltage</returns>
        private float ConvertFromPIDDataToVoltage(float data)
        {
            return data * 5.0f;
        }

        /// <summary>
        /// This method clears all the buffers datas for the new acquisition
        /// </summary>
        private void clearAllBuffers()
        {
            foreach (AcqData acqD in acqDatas)
            {
                if (acqD != null && acqD.DataValue != null)
                {
                    acqD.DataValue.Clear();
                }
            }
            foreach (PIDData pidD in pidDatas)
            {
                if (pidD != null)
                {
                    pidD.clearAllBuffers();
                }
            }
            foreach (List<bool> dD in digitDatas)
            {
                dD.Clear();
            }
            genFunctDatas.Clear();
            functDatas.Clear();
            totaDatas.Clear();
        }

        /// <summary>
        /// This method gets the function of the function generator.
        /// </summary>
        private void getGeneratedFunction()
        {
            DateTime timeNow = DateTime.Now;
            genFunctDatas.Add(functionsGen.evaluate(timeNow));
        }

        /// <summary>
        /// This method does all the functions created and saves the values.
        /// </summary>
        private void calculateFunctions()
        {
            for (int i = 0; i < functionsPC.Count(); i++)
            {
                if (genFunctDatas != null)
                {
                    functionsPC[i].setVariableCurrentValue("g", genFunctDatas[genFunctDatas.Count - 1], 0.0f, 0.0f);
                }
                for (int j = 0; j < acqDatas.Length; j++)
                {
                    if (acqDatas[j] != null)
                    {
                        functionsPC[i].setVariableCurrentValue(
                            "c" + j,
                            acqDatas[j].DataValue[acqDatas[j].DataValue.Count - 1],
                            acqDatas[j].MinValue,
                            acqDatas[j].MaxValue);
                    }
                }
                for (int j = 0; j < pidDatas.Length; j++)
                {
                    if (pidDatas[j] != null)
                    {
                        foreach (PIDData.ElementIDEnum elementID in (PIDData.ElementIDEnum[])Enum.GetValues(typeof(PIDData.ElementIDEnum)))
                        {
                            if (pidDatas[j].getDataList(elementID).Count > 0)
                            {
                                functionsPC[i].setVariableCurrentValue("p" + j + ((int)elementID).ToString(), pidDatas[j].getCurrentData(elementID), 0.0f, 0.0f);
                            }
                        }
                    }
                }
                if (functDatas.Count() <= i)
                {
                    functDatas.Add(new List<float>());
                }
                try
                {
                    functDatas[i].Add(functionsPC[i].evaluateFunction());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// This method does all the totalizers created and saves the values.
        /// </summary>
        private void calculateTotalizer()
        {
            for (int i = 0; i < totalizers.Count(); i++)
            {
                float totaCurrentValue = totalizers[i].CurrentValue;
                int index = totalizers[i].ProcessID.Length > 1 ? Convert.ToInt32(totalizers[i].ProcessID[1].ToString()) : 0;
                switch(totalizers[i].ProcessID[0])
                {
                    case 'c':
                        if (acqDatas[index] != null)
                        {
                            totaCurrentValue = totalizers[i].totalize(acqDatas[index].DataValue[acqDatas[index].DataValue.Count - 1]);
                        }
                    break;
                    case 'f':
                        if (functDatas[index] != null)
                        {
                            totaCurrentValue = totalizers[i].totalize(functDatas[index][functDatas[index].Count - 1]);
                        }
                    break;
                    case 'g':
                        if (genFunctDatas != null)
                        {
                            totaCurrentValue = totalizers[i].totalize(genFunctDatas[genFunctDatas.Count - 1]);
                        }
                    break;
                    case 'p':
                        if (pidDatas[index] != null)
                        {
                            totaCurrentValue = totalizers[i].totalize(pidDatas[index].getCurrentData((PIDData.ElementIDEnum)Convert.ToInt32(totalizers[i].ProcessID[2].ToString())));
                        }
                    break;
                    default:
                        throw new NotSupportedException("This Prefix do not exist for Totalizer");
                }
                if (totaDatas.Count() <= i)
                {
                    totaDatas.Add(new List<float>());
                    totaDatas[i].Add(totaCurrentValue);
                }
                else
                {
                    totaDatas[i].Add(totaCurrentValue);
                }
            }
        }

        /// <summary>
        /// This method calculates the PID Output and save its datas.
        /// </summary>
        private void doPID()
        {
            Queue<int> mustBeCalculatedQueue = new Queue<int>();
            float[] outputs = new float[2];
            for (int i = 0; i < 2; i++)
            {
                mustBeCalculatedQueue.Enqueue(i);
            }
            // A PID waits for another only until each PID in the queue has waited once: two that take an input from each other are calculated anyway.
            int waited = 0;
            while (mustBeCalculatedQueue.Count() > 0)
            {
                int currentIndex = mustBeCalculatedQueue.Dequeue();
                if (ctrlPID[currentIndex] != null && pidSettings[currentIndex] != null)
                {
                    ControllerPID currentCtrlPID = ctrlPID[currentIndex];
                    if (waited <= mustBeCalculatedQueue.Count() && ((pidSettings[currentIndex].ProcessChannel.Prefix == FunctionElementPrefix.PID && mustBeCalculatedQueue.Contains(Convert.ToInt32(pidSettings[currentIndex].ProcessChannel.SourceID.Substring(0, 1)))) ||
                        (pidSettings[currentIndex].SetPoint.Prefix == FunctionElementPrefix.PID && mustBeCalculatedQueue.Contains(Convert.ToInt32(pidSettings[currentIndex].SetPoint.SourceID.Substring(0, 1)))) ||
                        (pidSettings[currentIndex].ManualOutput.Prefix == FunctionElementPrefix.PID && mustBeCalculatedQueue.Contains(Convert.ToInt32(pidSettings[currentIndex].ManualOutput.SourceID.Substring(0, 1))))))
                    {
                        mustBeCalculatedQueue.Enqueue(currentIndex);
                        currentIndex = -1;
                        waited++;
                    }
                    else
                    {
                        waited = 0;
                        pidSettings[currentIndex].ProcessChannel.CurrentPercentageValue = getExternalSourceData(pidSettings[currentIndex].ProcessChannel);
                        pidSettings[currentIndex].SetPoint.CurrentPercentageValue = getExternalSourceData(pidSettings[currentIndex].SetPoint);
                        pidSettings[currentIndex].ManualOutput.CurrentPercentageValue = getExternalSourceData(pidSettings[currentIndex].ManualOutput);
                        if (currentIndex >= 0)
                        {
                            currentCtrlPID.Process = pidSettings[currentIndex].ProcessChannel.CurrentPercentageValue;
                            currentCtrlPID.Setpoint = pidSettings[currentIndex].SetPoint.CurrentPercentageValue;
                            currentCtrlPID.Proportional = pidSettings[currentIndex].TuneProp;
                            currentCtrlPID.Integral = pidSettings[currentIndex].TuneInteg;
                            currentCtrlPID.Derivative = pidSettings[currentIndex].TuneDeriv;
                            currentCtrlPID.Manualoutput = pidSettings[currentIndex].ManualOutput.CurrentPercentageValue;
                            currentCtrlPID.IsManualMode = pidSettings[currentIndex].IsManualMode;
                            currentCtrlPID.IsReverseAction = pidSettings[currentIndex].IsReverseAction;
                            currentCtrlPID.IsDerivativeAction = pidSettings[currentIndex].IsDerivativeAction;
                            currentCtrlPID.IsDerivativeOnError = pidSettings[currentIndex].IsDerivativeOnError;
                            currentCtrlPID.IsIntegralAction = pidSettings[currentIndex].IsIntegralAction;
                            float newOutputVal = currentCtrlPID.CalcControllerOut();
                            if (pidDatas[currentIndex] == null)
                            {
                                pidDatas[currentIndex] = new PIDData();
                            }
                            pidDatas[currentIndex].OutputValue.Add(newOutputVal);
                            pidDatas[currentIndex].DerivativeOutput.Add(currentCtrlPID.ContribDeriv);
                            pidDatas[currentIndex].IntegralOutput.Add(currentCtrlPID.ContribInteg);
                            pidDatas[currentIndex].ProportionalOutput.Add(currentCtrlPID.ContribProp);
                            pidDatas[currentIndex].Setpoint.Add(currentCtrlPID.Setpoint);
                            outputs[currentIndex] = ConvertFromPIDDataToVoltage(newOutputVal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current value of the External Source
        /// </summary>
        /// <param name="externalSource">The External Source</param>
        /// <returns>The current value</returns>
        private float getExternalSourceData(ExternalSource externalSource)
        {
            float data = 0.0f;
            switch (externalSource.Prefix)
            {
                case FunctionElementPrefix.CHANNEL:
                    float acqRawData = acqDatas[Convert.ToInt32(externalSource.SourceID)].DataValue.Last();
                    float acqrawMin = acqDatas[Convert.ToInt32(externalSource.SourceID)].MinValue;
                    float acqrawMax = acqDatas[Convert.ToInt32(externalSource.SourceID)].MaxValue;
                    data = (acqRawData - acqrawMin) / (acqrawMax - acqrawMin);
                    break;

                case FunctionElementPrefix.PID:
                    int pidID = Convert.ToInt32(externalSource.SourceID.Substring(0, 1));
                    PIDData.ElementIDEnum elementID = (PIDData.ElementIDEnum)Convert.ToInt32(externalSource.SourceID.Substring(1));
                    // A PID not yet calculated in this buffer (one of two that take an input from each other) gives the value last read.
                    data = (pidDatas[pidID] != null && pidDatas[pidID].getDataList(elementID).Count > 0) ? pidDatas[pidID].getCurrentData(elementID) : externalSource.CurrentPercentageValue;
                    break;

                case FunctionElementPrefix.FUNCTION:
                    if (functionsPC.Count > Convert.ToInt32(externalSource.SourceID))
                    {
                        data = functionsPC[Convert.ToInt32(externalSource.SourceID)].getLastCurrentPercentageValue();
                    }
                    break;

                case FunctionElementPrefix.GEN_FUNCTION:
                    if (functionsGen == null ||
                        functionsGen.getSettings().Mode == generatorSettings.GeneratedFunctionMode.NONE ||
                       functionsGen.getLastCurrentValue() < 0.0f)
                    {
                        data = 0.0f;
                    }
                    else
                    {
                        data = functionsGen.getLastCurrentValue();
                    }
                    break;

                case FunctionElementPrefix.MANUAL_VALUE:
                    data = externalSource.CurrentPercentageValue;
                    break;

                default:
                    break;
            }
            return data;
        }

        /// <summary>
        /// This method sends the outputs to the IO Module.
        /// </summary>
        private void sendOutputs()
        {
            float[] outputs = new float[2];
            for (int i = 0; i < 2; i++)
            {
                if (ctrlPID[i] != null && pidDatas[i] != null)
                {
                    outputs[i] = ConvertFromPIDDataToVoltage(pidDatas[i].OutputValue[pidDatas[i].OutputValue.Count - 1]);
                }
            }
            ioModule.setOutputs(outputs);
        }
    }
}
