/*
 * Pacing clock choice for an operation: onboard, external, or none at all.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ClockSource
    {
        OnboardClock = 0,
        ExternalClock = 1,
        NoClock = 2
    }
}
