/*
 * Runs a discrete PID controller whose output is clamped to 0..1. One call to CalcControllerOut
 * per sampling interval computes the error from setpoint and process, adds the three terms, and
 * stores the previous error and process for the next call. It includes trapezoidal integration
 * with anti-windup, a bumpless switch from manual to automatic, and derivative taken either on the
 * error or on the measurement. The Proportional, Integral and Derivative properties expose the
 * tuning values. ContribProp, ContribInteg and ContribDeriv expose the terms computed by the last
 * call.
 */
using System.Linq;

namespace SyteTia
{
    /// <summary>
    /// Objet contrôleur PID
    /// </summary>
    public class ControllerPID
    {

        // entrees/sorties 
        float process;
        float setpoint;
        // tuning
        float tuneProp;
        float tuneInteg;
        float tuneDeriv;
        float manualoutput;
        float interval_time;
        /// <summary>
        /// Multiplies interval_time in every time step. The sample period in seconds is
        /// speed_up_fact * interval_time / 1000.
        /// </summary>
        float speed_up_fact;// speed factor
        // et sorties
        float proportional;
        float integral;
        float derivative;
        // variable.
        bool isManualMode;
        /// <summary>
        /// ACTION true makes error = setpoint - process. DERIVATIVEACTION picks derivative on error
        /// (true) or on process (false). The ENABLE flags switch the integral and derivative terms
        /// on or off.
        /// </summary>
        bool ACTION;
        bool DERIVATIVEACTION;
        bool ENABLEINTEGRAL;
        bool ENABLEDERIVATIVE;
        //Internal variables
        float olderror;
        float controlleroutput;
        float oldprocess;
        bool isOldStatusInManualMode;
        /// <summary>
        /// 1 lets the integral accumulate and 0 freezes it. It is recomputed on every call.
        /// </summary>
        int limiterSwitch;




        /// <summary>
        /// interval is the sample period in milliseconds.
        /// </summary>
        public ControllerPID(int interval)
        {
            defaultInitialisation(interval);

        }

        /// <summary>
        /// reverseAction is stored as ACTION, so true gives error = setpoint - process.
        /// </summary>
        public ControllerPID(bool reverseAction, bool isManual, bool derivativeAction, int interval)
        {
            defaultInitialisation(interval);
            ACTION = reverseAction;
            isManualMode = isManual;
            DERIVATIVEACTION = derivativeAction;
        }

        /// <summary>
        /// Valeurs pas défaut.
        /// </summary>
        /// <param name="interval"></param>
        private void defaultInitialisation(int interval)
        {
            // Starts in manual mode with output 0.5 and both integral and derivative disabled.
            // isOldStatusInManualMode is not set here and stays false. The bumpless step therefore
            // runs only after at least one call made in manual mode.
            olderror = 0;
            limiterSwitch = 1;

            ACTION = true;
            isManualMode = true;
            DERIVATIVEACTION = true;
            ENABLEINTEGRAL = false;
            ENABLEDERIVATIVE = false;
            process = 0.0f;
            setpoint = 0.5f;
            tuneProp = 100;
            tuneInteg = 3600;
            tuneDeriv = 1;
            manualoutput = 0.5f;
            interval_time =interval;
            speed_up_fact = 1;
            proportional = 0;
            integral = 0;
            derivative = 0;
            controlleroutput = 0;
        }

        /// <summary>
        ///  Controller algorithm copie
        /// </summary>
        public float CalcControllerOut()
        {
            //Calculate error
            float error = 0f;

            // ACTION decides the sign, so a positive error always pushes the output up. For
            // example, with setpoint 0.5 and process 0.4, ACTION true gives error 0.1.
            if (ACTION)
                error = setpoint - process;
            else
                error = process - setpoint;

            //Anti-Wind Up for integral action
            if (1.0 <= controlleroutput && error > 0.0)
            {
                // The integral is frozen when the output is stuck at 1 with positive error, or at
                // 0 with negative error. This holds only while integration is enabled.
                if (ENABLEINTEGRAL)
                    limiterSwitch = 0;
                else
                    limiterSwitch = 1;
            }
            else if (0.0 >= controlleroutput && error < 0.0)
            {
                if (ENABLEINTEGRAL)
                    limiterSwitch = 0;
                else
                    limiterSwitch = 1;
            }
            else if (3600 <= tuneInteg)
            {
                // A tuneInteg of 3600 or more also freezes integration, which includes the default
                // value.
                if (ENABLEINTEGRAL)
                    limiterSwitch = 0;
                else
                    limiterSwitch = 1;
            }
            else
                limiterSwitch = 1;

            //Calculate controller output
            if (!isManualMode)
            {
                // The integral is preloaded so proportional plus integral equals the last output.
                // For example, with a previous output of 0.5, tuneProp 2 and error 0.1, integral =
                // 0.3, P = 0.2 and the sum is 0.5. Setting olderror = error also makes
                // derivative-on-error zero for this call.
                if (isOldStatusInManualMode)		//One time after change from manual mode to auto mode (bumpless transfer)
                {
                    olderror = error;
                    integral = controlleroutput - tuneProp * error;
                }

                // Trapezoidal step: with tuneProp 2, tuneInteg 10, errors 0.1 and 0.1 and 100 ms,
                // the integral grows by 0.2 * 0.1 * 0.1 = 0.002. It grows by 0 when limiterSwitch
                // is 0.
                if(ENABLEINTEGRAL)
                    integral = integral + (tuneProp / tuneInteg) * ((error + olderror)/ 2.0f) * ((speed_up_fact * interval_time / 1000.0f) * limiterSwitch);

                // A negative integral is cleared while the output sits at or below 0.
                if (0.0 >= controlleroutput && 0.0 > integral)
                {
                    if (ENABLEINTEGRAL)
                        integral = 0;
                }

                // Derivative on process uses oldprocess - process for ACTION true and the reverse
                // otherwise. This matches the sign of the error's change when the setpoint is
                // constant.
                if (ENABLEDERIVATIVE)
                {
                    if (DERIVATIVEACTION)
                        derivative = tuneProp * tuneDeriv * (error - olderror) / (speed_up_fact * interval_time / 1000.0f);
                    if (!DERIVATIVEACTION && ACTION)
                        derivative = tuneProp * tuneDeriv * (oldprocess - process) / (speed_up_fact * interval_time / 1000.0f);
                    if (!DERIVATIVEACTION && !ACTION)
                        derivative = tuneProp * tuneDeriv * (process - oldprocess) / (speed_up_fact * interval_time / 1000.0f);
                }
                else
                    derivative = 0;
                // In automatic mode the output is the plain sum P + I + D before clamping.
                // olderror and oldprocess are only updated in this branch.
                proportional = tuneProp * error;
                controlleroutput = proportional + integral + derivative;
                olderror = error;
                oldprocess = process;
            }
            else
            {
                // In manual mode the output is manualoutput, and it is still clamped below.
                controlleroutput = manualoutput;
            }

            // The result always lies in 0..1 for both modes. The clamped value is also what the
            // anti-windup checks see on the next call.
            if (1.0 < controlleroutput)
            {
                controlleroutput = 1.0f;
            }
            if (0.0 > controlleroutput)
            {
                controlleroutput = 0.0f;
            }

            // Remembered so the next call can detect a switch from manual to automatic.
            isOldStatusInManualMode = isManualMode;
            return controlleroutput;

        }

        public float Setpoint
        {
            get { return setpoint; }
            set { setpoint = value; }
        }


        public float Process
        {
            get { return process; }
            set { process = value; }
        }

        /// <summary>
        /// These three properties read and write the tuning values (gain, derivative time, integral
        /// time), not the computed terms, which are exposed by the Contrib properties.
        /// </summary>
        public float Proportional
        {
            get { return tuneProp; }
            set { tuneProp = value; }
        }

        public float Derivative
        {
            get { return tuneDeriv; }
            set { tuneDeriv = value; }
        }

        public float Integral
        {
            get { return tuneInteg; }
            set { tuneInteg = value; }
        }

        public float ContribProp
        {
            get { return proportional; }
        }

        public float ContribInteg
        {
            get { return integral; }
            set { integral = value; }
        }

        public float ContribDeriv
        {
            get { return derivative; }
        }

        public float Manualoutput
        {
            get { return manualoutput; }
            set { manualoutput = value; }
        }

        /// <summary>
        /// IsDerivativeAction switches the derivative term on or off. IsDerivativeOnError chooses
        /// what the derivative is taken on.
        /// </summary>
        public bool IsDerivativeAction
        {
            get { return ENABLEDERIVATIVE; }
            set { ENABLEDERIVATIVE = value; }
        }

        public bool IsReverseAction
        {


            get { return ACTION; }
            set { ACTION = value; }


        }

        public bool IsManualMode
        {
            get { return isManualMode; }
            set { isManualMode = value; }
        }

        public bool IsDerivativeOnError
        {
            get { return DERIVATIVEACTION; }
            set { DERIVATIVEACTION = value; }
        }

        public bool IsIntegralAction
        {
            get { return ENABLEINTEGRAL; }
            set { ENABLEINTEGRAL = value; }
        }
    }
}
