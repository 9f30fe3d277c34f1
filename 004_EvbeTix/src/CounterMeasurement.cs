/*
 * Counter measurement kinds numbered from 1, so a zero value matches no member.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterMeasurement
    {
        CountEdges = 1,
        Encoder = 2,
        Frequency = 3,
        Period = 4,
        PulseWidth = 5,
        Timing = 6
    }
}
