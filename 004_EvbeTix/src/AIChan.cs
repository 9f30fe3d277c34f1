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
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class AIChan
    {
        #region "Private declarations"
        private IOTask m_ioTask;    // Reference to the IOTask object
        private TempChan m_temp;    // Reference to the EvbeTix.AI.Temp object
        private BridgeChan m_bridge;// Reference to the EvbeTix.AI.Bridge object
        #endregion

        /// <summary>
        /// Builds the Temp and Bridge children once, sharing the same IOTask, so every AI property
        /// reads and writes through one controller and one ErrorInfo.
        /// </summary>
        internal AIChan(IOTask ioTask)
        {
            m_ioTask = ioTask;
            m_temp = new TempChan(m_ioTask);
            m_bridge = new BridgeChan(m_ioTask);
        }

        /// <summary>
        /// This property defines properties and methods for the temperature
        /// analog input channels.
        /// </summary>
        public TempChan Temp
        {
            // Always returns the same TempChan instance; it holds no state of its own beyond the
            // IOTask reference.
            get
            {
                return m_temp;
            }
        }

        /// <summary>
        /// This property defines properties and methods for the bridge-based
        /// analog input channels.
        /// </summary>
        public BridgeChan Bridge
        {
            // Always returns the same BridgeChan instance created in the constructor.
            get
            {
                return m_bridge;
            }
        }
    } // end class AIChan
}
