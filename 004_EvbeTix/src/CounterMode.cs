/*
 * Counter options as flags: ClearOnRead through DecrementOn are single bits that can be OR-ed, and
 * Default (0) means none are set.
 */
using System;

namespace EvbeTix
{

    [System.Reflection.Obfuscation(Exclude = true)]
    [System.Flags]
    public enum CounterMode
    {
        Default = 0,
        ClearOnRead = 1,
        StopAtMax = 2,
        LatchOnMap = 8,
        GatingOn = 16,
        DecrementOn = 32,
        EncoderEnabled = 1280,
        EncoderX1 = 0x0,
        EncoderX2 = 0x1,
        EncoderX4 = 0x2,
        ClearOnZOn = 32
    }
}
