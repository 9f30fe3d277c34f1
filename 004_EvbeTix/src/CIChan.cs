using System.Reflection;
using MccDaq;

namespace EvbeTix
{
    /// <summary>
    /// A hierarchical class structure is used for EvbeTix counter input (CI)
    /// channel properties and methods.  The block diagram below illustrates
    /// the class hierarchy:
    ///
    /// CI
    /// CountEdges Freq Prd PW TM Enc
    ///
    /// where CountEdges, Frq, Prd, PW, TM, and Enc are the next
    /// level of the hierarchy.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = true)]
    public class CIChan
    {
        #region "Private declarations"
        private IOTask m_ioTask;        // Reference to the IOTask object
        private CountEdges m_countEdges;// Reference to the EvbeTix.CI.CountEdges object
        private Frequency m_frequency;  // Reference to the EvbeTix.CI.Frq object
        private Period m_period;        // Reference to the EvbeTix.CI.Prd object
        private PulseWidth m_pulseWidth;// Reference to the EvbeTix.CI.PW object
        private TimingMode m_timingMode;// Reference to the EvbeTix.CI.TM object
        private AngularEncoder m_angularEncoder; // Reference to the EvbeTix.CI.Enc object
        #endregion

        /// <summary>
        /// All six counter input children share one IOTask, so settings made through any of them
        /// land on the same controller and ErrorInfo.
        /// </summary>
        internal CIChan(IOTask ioTask)
        {
            m_ioTask = ioTask;
            m_countEdges = new CountEdges(m_ioTask);
            m_frequency = new Frequency(m_ioTask);
            m_period = new Period(m_ioTask);
            m_pulseWidth = new PulseWidth(m_ioTask);
            m_timingMode = new TimingMode(m_ioTask);
            m_angularEncoder = new AngularEncoder(m_ioTask);
        }

        /// <summary>
        /// This property defines the counter input properties and methods to be
        /// used when maeasuring edges
        /// </summary>
        public CountEdges CountEdges
        {
            get
            {
                // Always returns the CountEdges instance created in the constructor.
                return m_countEdges;
            }
        }

        /// <summary>
        /// This property defines the counter input properties and methods to be
        /// used when measuring frequency
        /// </summary>
        public Frequency Frequency
        {
            get
            {

                // Always returns the Frequency instance created in the constructor.
                return m_frequency;
            }
        }

        /// <summary>
        /// This property defines the counter input properties and methods to be
        /// used when measuring period
        /// </summary>
        public Period Period
        {
            get
            {

                // Always returns the Period instance created in the constructor.
                return m_period;
            }
        }

        /// <summary>
        /// This property defines the counter input properties and methods to be
        /// used when measuring pluse width
        /// </summary>
        public PulseWidth PulseWidth
        {
            get
            {

                // Always returns the PulseWidth instance created in the constructor.
                return m_pulseWidth;
            }
        }

        /// <summary>
        /// This property defines the counter input properties and methods to be
        /// used when measuring total time
        /// </summary>
        public TimingMode TimingMode
        {
            get
            {

                // Always returns the TimingMode instance created in the constructor.
                return m_timingMode;
            }
        }

        /// <summary>
        /// This property defines the counter input properties and methods to be
        /// used with for angular encoder applications
        /// </summary>
        public AngularEncoder AngularEncoder
        {
            get
            {

                // Always returns the AngularEncoder instance created in the constructor.
                return m_angularEncoder;
            }
        }
    } // end class CIChan
}
