/*
 * Holds the settings of one PID controller: the three tuning gains, three ExternalSource
 * references for the setpoint, the manual output and the process channel, and five on/off mode
 * flags. The constructor fills every field and each property then reads or replaces one field
 * directly. No value is checked or clamped, so zero, negative or null inputs are stored as given.
 */
using System;

namespace SyteTia
{
    public class PIDSetting
    {
        private float tuneProp;
        private float tuneInteg;
        private float tuneDeriv;
        /// <summary>
        /// Process input of the loop; stored and returned without any check.
        /// </summary>
        private ExternalSource processChannel;

        private ExternalSource setPoint;
        private ExternalSource manualOutput;

        // Controller settings
        private Boolean AUTOMANMODE;
        private Boolean REVERSEACTION;
        private Boolean DERIVATIVEACTION;
        private Boolean INTEGREALACTION;
        private Boolean DERIVATIVEONERROR;
        /// <summary>
        /// The parameter order differs from the field order: the three gains come between setPoint
        /// and manualOutput, and the two last flags are isDEnabled then isIEnabled, so swapping
        /// positional arguments silently switches derivative and integral action.
        /// </summary>
        public PIDSetting(ExternalSource  setPoint,
                            float     proportional,
                            float     integral,
                            float     derivative,
                            ExternalSource manualOutput,
                            ExternalSource processChannel,
                            Boolean isManual,
                            Boolean isReverseAction,
                            Boolean isDerivativeOnError,
                            Boolean isDEnabled,
                            Boolean isIEnabled
                            
            )
        {

            // Gains are copied unchanged; a zero or negative value is accepted.
            this.tuneProp = proportional;
            this.tuneInteg = integral;
            this.tuneDeriv = derivative;
            this.processChannel = processChannel;
            this.manualOutput = manualOutput;
            this.setPoint = setPoint;

            this.REVERSEACTION = isReverseAction;
            this.AUTOMANMODE = isManual;
            this.DERIVATIVEONERROR = isDerivativeOnError;
            this.DERIVATIVEACTION = isDEnabled;
            this.INTEGREALACTION = isIEnabled;
        }

        public ExternalSource SetPoint
        {
            get { return setPoint; }
            set { setPoint = value; }
        }
        public float TuneProp
        {
            get { return tuneProp; }
            set { tuneProp = value; }
        }
        public float TuneDeriv
        {
            get { return tuneDeriv; }
            set { tuneDeriv = value; }
            
        }
        public float TuneInteg
        {
            get { return tuneInteg; }
            set { tuneInteg = value; }
        }
        public ExternalSource ProcessChannel
        {
            get { return processChannel; }
            set { processChannel = value; }
        }
        public ExternalSource ManualOutput
        {
            get { return manualOutput; }
            set { manualOutput = value; }
        }

        /// <summary>
        /// Maps to DERIVATIVEACTION, which the constructor sets from isDEnabled.
        /// </summary>
        public Boolean IsDerivativeAction
        {
            get
            {
                return this.DERIVATIVEACTION;
            }

            set
            {
                this.DERIVATIVEACTION = value;
            }
        }
        public Boolean IsReverseAction
        {
            get
            {
                return this.REVERSEACTION;
            }

            set
            {
                this.REVERSEACTION = value;
            }
        }
        public Boolean IsManualMode
        {
            get
            {
                return this.AUTOMANMODE;
            }

            set
            {
                this.AUTOMANMODE = value;
            }
        }
        /// <summary>
        /// Maps to INTEGREALACTION, which the constructor sets from isIEnabled.
        /// </summary>
        public Boolean IsIntegralAction
        {
            get
            {
                return this.INTEGREALACTION;
            }

            set
            {
                this.INTEGREALACTION = value;
            }
        }
        /// <summary>
        /// Maps to DERIVATIVEONERROR; it holds the flag only, no computation here reads it.
        /// </summary>
        public Boolean IsDerivativeOnError
        {
            get
            {
                return this.DERIVATIVEONERROR;
            }

            set
            {
                this.DERIVATIVEONERROR = value;
            }
        }
    }
}
