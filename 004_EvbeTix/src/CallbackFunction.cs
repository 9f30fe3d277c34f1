/*
 * Event callback taking a board number, event type, signed event data and a user pointer.
 */
using System;

namespace EvbeTix
{

    public delegate void CallbackFunction(int BoardNum, EventType EventType, int EventData, IntPtr pUserData);
}
