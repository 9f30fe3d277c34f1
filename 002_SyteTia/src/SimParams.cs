using System;
using System.Linq;
using System.Runtime.Serialization;

namespace SyteTia
{
    /*
     * This class contains all the simulation parameters for the whole
     * process. It contains a instance for all the process simulation equation
     * parameters for two process and one disturber simulation.
     */
    [DataContract]
    public class SimParams
    {
        [DataMember]
        public SimParamsComponent Process1
        {
            get { return process1; }
            set { process1 = value; }
        }
        [DataMember]
        public SimParamsComponent Process2
        {
            get { return process2; }
            set { process2 = value; }
        }
        [DataMember]
        public SimParamsComponent Disturbance
        {
            get { return disturbance; }
            set { disturbance = value; }
        }

        [DataMember]
        public ExternalSource DisturbanceES
        {
            get { return disturbanceES; }
            set { disturbanceES = value; }
        }
        [DataMember]
        public int PrimaryPIDcontroller
        {
            get { return primaryPIDcontroller; }
            set { primaryPIDcontroller = value; }
        }
        [DataMember]
        public bool IsCascade
        {
            get { return isCascade; }
            set { isCascade = value; }
        }

        private SimParamsComponent process1;
        private SimParamsComponent process2;
        private SimParamsComponent disturbance;
        private bool isCascade;
        private ExternalSource disturbanceES;
        private int primaryPIDcontroller;

        /*
         * This constructor will initalize the data sample to sample equation's
         * parameters to 0 for all the variable. Note that also the object containing
         * the equation parameters for process 1 and 2 and the disturbance are initalized
         */
        public SimParams()
        {
            process1 = new SimParamsComponent();
            process2 = new SimParamsComponent();
            disturbance = new SimParamsComponent();
            isCascade = false;
            disturbanceES = null;
            primaryPIDcontroller = 0;
        }
        /*
         * This constructor will accept a valid instance of a simulation parameter object
         * for process 1.
         */
        public SimParams(SimParamsComponent p1, SimParamsComponent p2, SimParamsComponent d, ExternalSource dis, bool isCascade, int pce)
        {
            process1 = p1;
            process2 = p2;
            disturbance = d;
            this.isCascade = isCascade;
            disturbanceES = dis;
            primaryPIDcontroller = pce;
        }

        /// <summary>
        /// Copies references only: the components and source are shared with sp, so changing a
        /// component through either object changes both.
        /// </summary>
        public SimParams(SimParams sp)
        {
            process1 = sp.Process1;
            process2 = sp.Process2;
            disturbance = sp.Disturbance;
            isCascade = sp.isCascade;
            disturbanceES = sp.disturbanceES;
            primaryPIDcontroller = sp.primaryPIDcontroller;
        }
    }
    /*
     * This class contain the parameters for ONE instance/component of the simulation, so, either process
     * one, process two or disturber. It contains the parameters for expanded equation result and a parameter
     * in case that a manual value is going to be used instead of the equation.
     */
    [DataContract]
    public class SimParamsComponent
    {
        // bellow all the component of the equation are here given
        // a DataMember attribute and a Valid Property is bounded to them in order to allow the
        // WCF service to serialize / deserialize correctly this object and access the members throught them 
        [DataMember]
        public float TimeConst1
        {
            get { return timeConst1; }
            set { timeConst1 = value; }
        }
        [DataMember]
        public float TimeConst2
        {
            get { return timeConst2; }
            set { timeConst2 = value; }
        }
        [DataMember]
        public float Gain
        {
            get { return gain; }
            set { gain = value; }
        }
        [DataMember]
        public float DeadTime
        {
            get { return deadTime; }
            set { deadTime = value; }
        }
        [DataMember]
        public float ManualValue
        {
            get { return manualValue; }
            // Manual value is clamped to 0..1; 1.5 becomes 1 and -0.2 becomes 0.
            set { manualValue = Math.Max(0, Math.Min(1, value)); }
        }
        [DataMember]
        public bool IsManual
        {
            get { return isManual; }
            set { isManual = value; }
        }

        private float timeConst1;
        private float timeConst2;
        private float gain;
        private float deadTime;
        private float manualValue;
        private bool isManual;

        /*
         * This method initialize the the variable to generic invalid value, since no values have
         * been passed ass paramters
         */
        public SimParamsComponent()
        {
            timeConst1 = 0;
            timeConst2 = 0;
            gain = 0;
            deadTime = 0;
            manualValue = 0;
        }
        /*
         * This method initialize the parameter of the equation, but takes also take into consideration
         * the possibility to have a manual value instead of the equation
         */
        public SimParamsComponent(float timeConst1, float timeConst2, float gain, float deadTime)
        {
            this.timeConst1 = timeConst1;
            this.timeConst2 = timeConst2;
            this.gain = gain;
            this.deadTime = deadTime;
            this.manualValue = 0;
            this.isManual = false;
        }
        /*
         * This method initialize the a manual value for the process, limited between 0 and 1,
         * and initarialize the variable of the equations.
         */
        public SimParamsComponent(float manualValue)
        {
            timeConst1 = 0;
            timeConst2 = 0;
            gain = 0;
            deadTime = 0;
            this.manualValue = Math.Max(0, Math.Min(1, manualValue));
            this.isManual = true;
        }

        /// <summary>
        /// Field-by-field copy, so the new component is independent of spc.
        /// </summary>
        public SimParamsComponent(SimParamsComponent spc)
        {
            this.timeConst1 = spc.TimeConst1;
            this.timeConst2 = spc.TimeConst2;
            this.gain = spc.Gain;
            this.deadTime = spc.DeadTime;
            this.manualValue = spc.ManualValue;
            this.isManual = spc.isManual;
        }
    }
}
