using System;
using System.Windows.Forms;

namespace EvbeTix
{
    /**
     * @brief   Implementation of a Data Acquisition Task. 
     */

    public class DaqTask
    {
        private IOTask m_ioTask;
        private ErrorInfo m_errInfo;
        /**
         * @brief   Default constructor.
         */
        public DaqTask()
        {
            m_ioTask = null;
            // Shares the single ErrorInfo instance rather than owning a new one.
            m_errInfo = ErrorInfo.Instance();
        }
        /**
         * @brief   Destructor.
         */

        ~DaqTask()
        {
        }
        /**
         * @brief   Creates a channel for the DaqTask.
         * 
         * @param   Channels    The channels to be added.
         * @param   TaskType    Type of the task.
         * 
         * @return  A value indicating the status of the CreateChannels method. Returns 0 if OK, otherwise a error code is specified.
         */

        public int CreateChannels(string Channels, IOTaskType TaskType)
        {
            // Always returns 0; no channels are added here.
            int err = 0;
            return err;
        }
        /**
         * @brief   Creates the IO task.
         * 
         * @param   TaskType    Type of the task.
         * 
         * @return  A value indicating the status of the CreateIOTask method. Returns 0 if OK, otherwise a error code is specified.
         */

        public int CreateIOTask(IOTaskType TaskType)
        {
            int err = 0;
                // A task is created only once; later calls keep the existing task, even one of a
                // different type, and still return 0.
                if (m_ioTask == null)
                {
                    switch (TaskType)
                    {
                        case IOTaskType.AnalogInput:
                            m_ioTask = new AITask();
                            break;
                        // Task types other than analog input create nothing and still return 0, so
                        // a later SetTiming will report 10021.
                        default:
                            break;
                    }
                }

            return err;
        }
        /**
         * @brief   Sets the timing.
         * 
         * @param   SampMode    The sample mode.
         * @param   SampPerChan Sample per channel.
         * @param   SampRate    The sample rate.
         * @param   ClkSrc      Source for the CLK.
         * 
         * @return  Returns 0 if OK, otherwise an error code is specified. 
         */

        public int SetTiming(SampleMode SampMode, int SampPerChan, double SampRate, ClockSource ClkSrc)
        {
            int err = 0;
            if (m_ioTask == null)
            {
                // 10021 is the code returned when no task exists yet; call CreateIOTask first.
                err = 10021;
            }
            else
            {
                m_ioTask.SetTiming(SampMode, SampPerChan, SampRate, ClkSrc);
                // The task records its own status; read it right after SetTiming so the code
                // reflects this call.
                err = m_ioTask.Err();
            }
            return err;
        }
        /**
         * @brief   Get the error message for the given error code.
         * 
         * @param   errCode The error code.
         * 
         * @return  The error message. 
         */

        public string GetErrMsg(int errCode)
        {
            string err;
            if (m_ioTask == null)
            {
                err = m_errInfo.GetErrMsg(errCode);
            }
            else
            {
                // Extended detail needs a task, so it is appended only once one exists.
                err = m_errInfo.GetErrMsg(errCode) + m_errInfo.GetExtendedErrMsg(m_ioTask, errCode);
            }
            return err;
        }
    }
}
