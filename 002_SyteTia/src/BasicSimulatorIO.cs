/*
 * Simulates a plant in software behind the InterfaceIO contract, with no hardware access. A
 * background thread wakes every PROCCESS_BUSY milliseconds. Each step it pushes the current
 * SimParams into second-order and dead-time blocks and runs one step of the disturbance path and
 * of either a single-loop or a cascade process path. It then raises dataReady. Callers feed the
 * PID output through setOutputs and read the simulated signals as voltages through getInputs. The
 * setters at the bottom change the held SimParams, and the loop picks the change up on its next
 * step.
 */
using System;
using System.Threading;
using MccDaq;

namespace SyteTia
{
    /// <summary>
    /// Process state lives only in the block objects and the float fields. Nothing here touches the
    /// MccDaq hardware even though the namespace is imported.
    /// </summary>
    public class BasicSimulatorIO : InterfaceIO
    {

        private Thread acqThread;
        private SimParams basicParams;
        private SecondOrderBlock disturbanceSecondorder;
        private SecondOrderBlock processSecondorder;
        private SecondOrderBlock processSecondorderSec;
        private DeadTimeBlock deadtime1;
        private DeadTimeBlock deadtime2;
        private DeadTimeBlock deadtimeSec;
        /// <summary>
        /// Serves both as the sleep between loop steps (ms) and as every block's interval_time.
        /// Each simulated step therefore advances 90 ms of model time, since speed_up_fact stays at
        /// the blocks' default of 1.
        /// </summary>
        private const int PROCCESS_BUSY = 90;

        /// <summary>
        /// simOutput0 is the primary process value and simOutput1 the secondary (cascade) value.
        /// Both are normalised and clamped to 0..1 by min0Max1.
        /// </summary>
        private float simOutput0;
        private float simOutput1;
        private float disturbanceblockoutputvalue;
        /// <summary>
        /// Raw disturbance source, set from outside through setDisturbanceSourceValue and read by
        /// the loop thread.
        /// </summary>
        private float disturbanceInput;
        /// <summary>
        /// Written by setOutputs on the caller's thread and read by acqLoop on the acquisition
        /// thread. It holds the controller output divided by 5.
        /// </summary>
        public float pidControllerOutput;

        /// <summary>
        /// All gains, time constants and dead times start at zero and cascade mode starts off. The
        /// thread is created here but only started by startProcess.
        /// </summary>
        public BasicSimulatorIO()
        {
            basicParams = new SimParams(new SimParamsComponent(0,0,0,0), new SimParamsComponent(0,0,0,0),
                new SimParamsComponent(0, 0, 0, 0), null, false, 0);

            disturbanceSecondorder = new SecondOrderBlock();
            processSecondorder = new SecondOrderBlock();
            processSecondorderSec = new SecondOrderBlock();
            deadtime1 = new DeadTimeBlock();
            deadtime2 = new DeadTimeBlock();
            deadtimeSec = new DeadTimeBlock();

            acqThread = new Thread(acqLoop);
        }


        public override bool startProcess()
        {
            // A running loop is stopped first so two loop threads never share the blocks.
            if (acqThread.IsAlive)
                stopProcess();
            
            // A fresh Thread is needed because a .NET Thread object cannot be started a second
            // time.
            acqThread = new Thread(acqLoop);
            // Must be set before Start: acqLoop checks processRunning on entry and would exit at
            // once if it were still false.
            processRunning = true;
            acqThread.Start();

            return true;
        }

        public override void stopProcess()
        {
            processRunning = false;
            // The flag is cleared first so the loop would end on its own, then the thread is
            // aborted.
            acqThread.Abort();
        }



        

        /// <summary>
        /// Boucle d'acquisition en thread. Accède au matériel et envoie des signaux à des evenements
        /// </summary>
        private void acqLoop()
        {
            // Runs until stopProcess clears processRunning. The dataReady event fires on this
            // thread, after the sleep, once per step.
            while(processRunning)
            {
                if(basicParams!=null)
                {
                    // Parameters are recopied into the blocks on every step, so edits made through
                    // the setters take effect within one step. Dead times are truncated to whole
                    // seconds by the int casts below.
                    processSecondorder.proc_gain = basicParams.Process1.Gain;
                    processSecondorder.tim_con_1 = basicParams.Process1.TimeConst1;
                    processSecondorder.tim_con_2 =   basicParams.Process1.TimeConst2;

                    processSecondorder.interval_time = PROCCESS_BUSY;


                    deadtime1.d_time = (int)basicParams.Process1.DeadTime;
                    deadtime1.interval_time = PROCCESS_BUSY;

                    processSecondorderSec.proc_gain = basicParams.Process2.Gain;
                    processSecondorderSec.tim_con_1 = basicParams.Process2.TimeConst1;
                    processSecondorderSec.tim_con_2 = basicParams.Process2.TimeConst2;
                    processSecondorderSec.interval_time = PROCCESS_BUSY;

                    deadtimeSec.d_time = (int)basicParams.Process2.DeadTime;
                    deadtimeSec.interval_time = PROCCESS_BUSY;


                    // disturbance
                    disturbanceSecondorder.proc_gain = basicParams.Disturbance.Gain;
                    disturbanceSecondorder.tim_con_1 = basicParams.Disturbance.TimeConst1;
                    disturbanceSecondorder.tim_con_2 = basicParams.Disturbance.TimeConst2;
                    disturbanceSecondorder.interval_time = PROCCESS_BUSY;

                    deadtime2.d_time =(int)basicParams.Disturbance.DeadTime;
                    deadtime2.interval_time = PROCCESS_BUSY;

                    // In manual mode the disturbance blocks are not stepped, so their state
                    // freezes. ManualValue is used as is, without the 0..1 clamp.
                    if (!basicParams.Disturbance.IsManual)
                    {
                        disturbanceSecondorder.block_in = disturbanceInput;
                        disturbanceSecondorder.computeOrder();

                        deadtime2.block_in = disturbanceSecondorder.getOrder();
                        deadtime2.computeOrder();

                        disturbanceblockoutputvalue = deadtime2.getOrder();
                    }
                    else
                        disturbanceblockoutputvalue = basicParams.Disturbance.ManualValue;

                    // Cascade: PID output feeds the secondary process and its dead time. The
                    // disturbance is added there and clamped to give simOutput1, which then drives
                    // the primary process and its dead time to give simOutput0.
                    if (basicParams.IsCascade)
                    {
                        processSecondorderSec.block_in = pidControllerOutput;
                        processSecondorderSec.computeOrder();

                        deadtimeSec.block_in = processSecondorderSec.getOrder();
                        deadtimeSec.computeOrder();

                        float sortieSecondOrderSec =deadtimeSec.getOrder();
                        simOutput1 = min0Max1(sortieSecondOrderSec + disturbanceblockoutputvalue);

                        processSecondorder.block_in = simOutput1;
                        processSecondorder.computeOrder();

                        deadtime1.block_in = processSecondorder.getOrder();
                        deadtime1.computeOrder();
                        simOutput0 = min0Max1(deadtime1.getOrder());
                    
                    }
                    else
                    {
                        // Single loop: PID output drives only the primary process. The disturbance
                        // is added after the dead time, and the sum is clamped again. For example,
                        // 0.8 plus 0.3 gives 1.0. simOutput1 is forced to 0.
                        processSecondorder.block_in = pidControllerOutput;
                        processSecondorder.computeOrder();

                        deadtime1.block_in = processSecondorder.getOrder();
                        deadtime1.computeOrder();
                        simOutput0 = min0Max1(deadtime1.getOrder());

                        simOutput0 = min0Max1(simOutput0 + disturbanceblockoutputvalue);
                        simOutput1 = 0;
                    }
                }

                // Sleep then notify: subscribers see values that are already up to date when
                // dataReady fires.
                Thread.Sleep(PROCCESS_BUSY);

                onDataReady(EventArgs.Empty);


            }
        }




        /// <summary>
        /// renvoie les entrées de la simulation en fonction de la simulation
        /// </summary>
        /// <returns></returns>
        public override float[] getInputs()
        {
            // Maps each normalised 0..1 value to -MAX_VOLTAGE..+MAX_VOLTAGE. With 2.5 V, 0 maps to
            // -2.5, 0.5 to 0 and 1 to +2.5. The fourth channel is always 0.
            float[] retour = new float[] { (simOutput0 * (2 * MAX_VOLTAGE)) - MAX_VOLTAGE, 
                                            (simOutput1 * (2 * MAX_VOLTAGE))- MAX_VOLTAGE,
                                            (disturbanceblockoutputvalue * (2 * MAX_VOLTAGE)) - MAX_VOLTAGE,
                                            0};
            return retour;
        }

        /// <summary>
        /// Scales the chosen output by 1/5, so 2.5 becomes 0.5. Single loop uses
        /// outputs[PrimaryPIDcontroller] directly. Cascade swaps the index: ControllerPID1 reads
        /// outputs[1], ControllerPID2 reads outputs[0], and any other value reads outputs[0].
        /// </summary>
        public override void setOutputs(float[] outputs)
        {
            if (!basicParams.IsCascade)
                pidControllerOutput = outputs[basicParams.PrimaryPIDcontroller] / 5; 
            else
            {
                int index = 0;
                switch (basicParams.PrimaryPIDcontroller)
                {
                    case (int)PIDControllerEnum.ControllerPID1:
                        index = 1;
                        break;
                    case (int)PIDControllerEnum.ControllerPID2:
                        index = 0;
                        break;
                }
                pidControllerOutput = outputs[index] / 5; 
            }
        }

        public override void toggleDigitalOutput(int indexDO, bool digitalOutput)
        {
            // nothing
        }



        /// <summary>
        /// Always six entries, all false: the simulator has no digital signals.
        /// </summary>
        public override bool[] getDigitalInputs()
        {
            bool[] retour = new bool[4+2];
            for (int i = 0; i < retour.Length;i++)
                retour[i] = false;
            return retour;
        }


        public override MineNoFlagEnum getFlags()
        {
            return MineNoFlagEnum.NO_ERROR;
        }

        /// <summary>
        /// Replaces the held parameters with a new SimParams built from sp, rather than keeping sp
        /// itself.
        /// </summary>
        public void setSimParams(SimParams sp)
        {
            this.basicParams = new SimParams(sp);
        }

        /// <summary>
        /// Returns the same instance acqLoop reads, so changes made through it reach the loop.
        /// </summary>
        public SimParams getCurrentParams()
        {
            return basicParams;
        }

        /// <summary>
        /// These setters mutate the held SimParams in place. acqLoop applies the change on its next
        /// step.
        /// </summary>
        public void setSimulatorCascadeMode(bool isCascade)
        {
            this.basicParams.IsCascade = isCascade;
        }

        public void setSimulatorManualMode(bool isManual)
        {
            this.basicParams.Disturbance.IsManual = isManual;
        }

        public void setPrimaryPID(PIDControllerEnum primaryPID)
        {
            this.basicParams.PrimaryPIDcontroller = (int)primaryPID;
        }

        internal void setDisturbanceSourceValue(float p)
        {
            this.disturbanceInput = p;
        }
    }
}
