#if !WindowsCE
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
#endif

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
    public class Channel
    {
        #region "Private declarations"
        private IOTask m_ioTask;  // Reference to the IOTask object
        private AIChan m_ai;      // Reference to the EvbeTix.AI object
        private CIChan m_ci;      // Reference to the EvbeTix.CI object
        private COChan m_co;      // Reference to the EvbeTix.CO object
        private string[] m_activeChannels; // Active channels
        #endregion

        internal Channel(IOTask ioTask)
        {
            m_ioTask = ioTask;
            m_ai = new AIChan(m_ioTask);
            m_ci = new CIChan(m_ioTask);
            m_co = new COChan(m_ioTask);
            m_activeChannels = null;
        }

        /// <summary>
        /// This property is used to set/get analog input (AI) channel
        /// attributes.
        /// </summary>
        public AIChan AI
        {
            get
            {
                return m_ai;
            }
        }

        /// <summary>
        /// This property is used to set/get counter input (CI) channel
        /// attributes.
        /// </summary>
        public CIChan CI
        {
            get
            {
                return m_ci;
            }
        }

        /// <summary>
        /// This property is used to set/get counter output (CO) channel
        /// attributes.
        /// </summary>
        public COChan CO
        {
            get
            {
                return m_co;
            }
        }

        /// <summary>
        /// This internal property is used to set/get the ActiveChannelsArray array.
        /// </summary>
        internal string[] ActiveChannelsArray
        {
            get
            {
                return m_activeChannels;
            }
            set
            {
                m_activeChannels = value;
            }
        }

        /// <summary>
        /// This property is used to set the channels to be used in the
        /// acquisition/update.  The list shorthand notation
        /// (i.e.[dev#:]type[chan#:chan#],...) is supported.  More than one
        /// active channel must be of the same type.
        ///
        /// Examples:  0:aichan0:3 sets analog input channels 0,1,2, and 3
        ///             diport0,diport1,diport2 sets digital input ports 0, 1, and 2
        ///             dichan0:3 sets digital input bits 0,1,2, and 3
        /// </summary>
        public string ActiveChannels
        {
            set
            {
                bool goodDevNum = false;
                int devNum;
                int i = 0;
                string badChannel = "";
                List<string> shortList = new List<string>();
                List<string> fullList = new List<string>();

                this.m_ioTask.ErrorInfo.ErrorCode = this.m_ioTask.GetDevNum(value, out devNum);
                if ((this.m_ioTask.ErrorInfo.ErrorCode == 0) && (this.m_ioTask.Controller != null))
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = this.m_ioTask.ExpandChannels(value, ref fullList, ref shortList);
                    
                    foreach (string channel in shortList)
                    {
                        goodDevNum = false;
                        badChannel = fullList[i];
                        for (int j = 0; j < this.m_ioTask.Controller.ChannelInfoList.Count; j++)
                        {
                            if ((this.m_ioTask.Controller.ChannelInfoList[j].Name == channel) &&
                                (this.m_ioTask.Controller.ChannelInfoList[j].DeviceID == devNum))
                            {
                                goodDevNum = true;
                                break;
                            }
                        }
                        if (!goodDevNum) 
                            break;
                        i++;
                    }
                }

                if (!goodDevNum)
                {
                    this.m_ioTask.ErrorInfo.ErrorCode = 10051;
                    this.m_ioTask.ErrorInfo.ExtErrInfo.StrErr[0] = badChannel;
                    return;
                }

                List<string> overallList = new List<string>();
                if (m_activeChannels != null)
                    overallList.AddRange(m_activeChannels);

                foreach (string channel in shortList)
                {
                    if (!overallList.Contains(channel))
                        overallList.Add(channel);
                }
                m_activeChannels = overallList.ToArray();
            }
        }
    } // end class Channel
}
