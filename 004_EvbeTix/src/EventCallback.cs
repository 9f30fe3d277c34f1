/*
 * Event callback like CallbackFunction but with unsigned EventData, which is why it is marked
 * non-CLS-compliant.
 */
using System;

namespace EvbeTix
{

    [CLSCompliant(false)]
    [Serializable]
    public delegate void EventCallback(int BoardNum, EventType EventType, uint EventData, IntPtr pUserData);
}
