/*
 * Temperature input task built on AITask. Its CreateChannels follows the same sequence as the
 * analog output task's: it resolves the device, creates the controller once with the
 * TemperatureInput type, adds each expanded channel as a TiChannel, and calls ProcessChannels only
 * if every add succeeded. Unlike that version it sets no measurement type or limits, and on
 * success it records the caller's channel string as the active channels.
 */
using static EvbeTix.GalsarenDaq;
using System;
using System.Collections.Generic;

namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class TITask : AITask
    {
        #region Constructor/Destructor
        public TITask()
            : base()
        {
            this.m_taskType = IOTaskType.TemperatureInput;
            this.SetDefaultValues();
        }

        /// <summary>
        /// Releases the task controller when the object is finalized, and clears the reference so
        /// it is not disposed twice.
        /// </summary>
        ~TITask()
        {
            if (this.m_taskController != null)
            {
                this.m_taskController.Dispose();
                this.m_taskController = null;
            }
        }

        #endregion Constructors/Destructor

        #region Public Functions

        /// <summary>
        /// Returns the last code stored. The device, creation and started checks run in order, each
        /// able to overwrite the previous one, so a running task reports AlreadyStarted.
        /// </summary>
        public virtual int CreateChannels(string DevChanStr)
        {
            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors;

            int board_num;
            this.m_errorInfo.ErrorCode = this.GetDevNum(DevChanStr, out board_num);
            if (this.m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }

            if (this.m_taskController == null)
            {
                this.m_errorInfo.ErrorCode = this.CreateIOController(board_num, IOTaskType.TemperatureInput);
            }

            if (this.m_taskController != null && !this.IsDeviceSupported(this.m_taskController.DeviceType))
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.DeviceNotSupported;
            }

            if (this.m_started)
            {
                this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.AlreadyStarted;
            }

            if (this.m_errorInfo.ErrorCode != 0)
            {
                return m_errorInfo.ErrorCode;
            }

            List<string> sortedChanStrList = new List<string>();
            List<string> unsortedChanStrList = new List<string>();

            // Only the sorted list drives the channel adds below.
            this.m_errorInfo.ErrorCode = this.ExpandChannels(DevChanStr, ref unsortedChanStrList, ref sortedChanStrList);

            if (this.m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors)
            {
                foreach (string chanStr in sortedChanStrList)
                {
                    ChannelInfo chanInfo = new ChannelInfo();
                    chanInfo.Type = GalsarenDaq.ResourceType.TiChannel;
                    chanInfo.DeviceID = board_num;
                    chanInfo.Channel = -1;
                    chanInfo.Mask = 0;
                    chanInfo.Valid = true;
                    chanInfo.Name = chanStr;

                    chanInfo.ControllerRef = this.m_taskController;
                    this.m_taskController.AddChannel(chanInfo);

                    // Only duplicate and type-mismatch statuses put the channel name in StrErr[0];
                    // other statuses are translated without extra detail.
                    switch (this.m_taskController.ErrorCode)
                    {
                        case (int)ULStat.DUPCHAN:
                            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.DuplicateChannels;
                            this.m_errorInfo.ExtErrInfo.StrErr[0] = chanStr;
                            break;

                        case (int)ULStat.BADCHANTYPE:
                            this.m_errorInfo.ErrorCode = (int)EvbeTix.ErrorInfo.ErrorCode.ChannelTypeMismatch;
                            this.m_errorInfo.ExtErrInfo.StrErr[0] = chanStr;
                            break;

                        default:
                            this.m_errorInfo.ErrorCode = this.TranslateEvbeTixErrorCodes(this.m_taskController.ErrorCode);
                            break;
                    }

                    // The loop stops at the first failing channel, leaving earlier channels on the
                    // controller.
                    if (this.m_taskController.ErrorCode != (int)ULStat.NOERRORS)
                    {
                        break;
                    }
                }

                if (this.m_errorInfo.ErrorCode == (int)EvbeTix.ErrorInfo.ErrorCode.NoErrors)
                {
                    this.m_taskController.ProcessChannels();
                    // ActiveChannels receives DevChanStr as written rather than the expanded list,
                    // and only when all channels were added.
                    this.m_channel.ActiveChannels = DevChanStr;
                }
            }

            return this.m_errorInfo.ErrorCode;
        }

        #endregion Public Functions
    }
}
