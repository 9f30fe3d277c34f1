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
    /// Example:  EvbeTix.AI.Bridge.ShuntCalEnable
    /// The above code enables or disables shunt calibration for the
    /// bridge-based analog input channels.  It also queries whether shunt
    /// calibration is enabled if the ShuntCalEnable property is read.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class BridgeChan
    {
        #region "Private declarations"
        private IOTask m_ioTask;  // Reference to the IOTask object
        #endregion

        internal BridgeChan(IOTask ioTask)
        {
            m_ioTask = ioTask;
        }


        /// <summary>
        /// This property is used to set/get whether shunt calibration is
        /// enabled (True / False)
        /// </summary>
        public bool ShuntCalEnable
        {
            get
            {
                int err = 0;
                bool shuntCalEnable = false;

                // Shunt calibration is only available when the controller function type is Ai.
                if(this.m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ai)
                    err = 10049;

                if (err == 10049)
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "AI.Bridge.ShuntCalEnable";
                }
                else
                    shuntCalEnable = this.m_ioTask.Controller.ShuntCal;

                // Returns false with error 10049 when the function type is not Ai.
                return shuntCalEnable;
            }
            set
            {
                int err = 0;

                // Outside Ai mode nothing is written and only the error code is set.
                if (this.m_ioTask.Controller.FunctionType != GalsarenDaq.FunctionType.Ai)
                    err = 10049;

                if (err == 10049)
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = err;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = "AI.Bridge.ShuntCalEnable";
                }
                else
                    this.m_ioTask.Controller.ShuntCal = value;
            }
        }
    } // end class BridgeChan
}
