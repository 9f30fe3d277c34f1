/*
 * Counter clock choice declared as flags, with the onboard clock as zero.
 */
using System;

namespace EvbeTix
{

    [System.Flags]
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterClockSource
    {
        OnBoardClock = 0,
        ExternalClock = 1
    }
}
