using System.Reflection;
using MccDaq;

namespace EvbeTix
{
    /// <summary>
    /// A hierarchical class structure is used for EvbeTix analog input (AI),
    /// analog output (AO), digital input (DI), and digital output (DO)
    /// channel properties and methods.  The block diagram below illustrates
    /// the class hierarchy:
    ///
    ///             Channel
    ///       AI          AO        CI        CO        DI        DO
    ///   Temp Bridge Volt  Tach  Frq Prd Pwm QD
    ///
    /// where Temp, Bridge, Volt, RTD, Tach, Frq, Prd, Pwm, and QD are the next
    /// level of the heirarchy.
    ///
    /// Example:  EvbeTix.AI.Temp.Units
    /// The above code sets the temperature measurement units for the active
    /// analog input channels.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class TempChan
    {
        #region "Private declarations"
        private IOTask m_ioTask;  // Reference to the IOTask object
        #endregion

        internal TempChan(IOTask ioTask)
        {
            m_ioTask = ioTask;
        }

        /// <summary>
        /// This property is used to set/get units for the temperature analog
        /// input channels
        /// </summary>
        public TIUnits Units
        {
            get
            {
                int err = 0;
                TIUnits units = TIUnits.DegC;
                object retVal = null;

                // Units only apply when the controller is in Ti or Compi mode; any other function
                // type reports 10049 without touching the channels.
                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ti) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    // Reads the Scale field across the active channels; the null second argument
                    // means Scale is read directly rather than as a sub-field.
                    err = this.m_ioTask.GetActiveChannelsProperty("Scale", null, out retVal);
                }
                else
                    err = 10049;

                // Only 10049 and 10052 are treated as failures here; any other nonzero code still
                // falls through to the cast of retVal.
                if ((err == 10049) || (err == 10052))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "AI.Temp.Units";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";
                }
                else
                    units = (TIUnits)retVal;

                // On failure the caller gets DegC together with the error code, so the code must
                // be checked before the value is trusted.
                return units;
            }
            set
            {
                int err = 0;

                // The setter applies the same Ti or Compi gate as the getter.
                if ((this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Ti) ||
                    (this.m_ioTask.Controller.FunctionType == GalsarenDaq.FunctionType.Compi))
                {
                    err = this.m_ioTask.SetActiveChannelsProperty("Scale", null, value);
                }
                else
                    err = 10049;

                // The setter checks 10050 where the getter checks 10052, so each direction reports
                // its own failure code.
                if ((err == 10049) || (err == 10050))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "AI.Temp.Units";
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[1] = "";                    
                }
            }
        }
    } // end class TempChan
}
