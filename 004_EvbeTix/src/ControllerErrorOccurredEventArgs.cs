namespace EvbeTix
{
    using System;

    /// <summary>
    /// This class represents the event arg passed to the error handler
    /// when the device driver reports an error condition.
    /// </summary>
    public class ControllerErrorOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new controller error event instance.
        /// </summary>
        public ControllerErrorOccurredEventArgs(int errorcode)
        {
            // The code is stored as the driver gave it; how it is shown is up to the handler.
            this.m_errorCode = errorcode;
        }

        /// <summary>
        /// Error code returned from the driver, code can be reported in decimal or hexadecimal format
        /// </summary>
        public int ErrorCode
        {
            get { return this.m_errorCode; }
        }

        private int m_errorCode;
    }
}
