/*
 * Counter gate input roles numbered 0 to 4, with Disabled as the zero default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum GateFunction
    {
        Disabled = 0,
        GateCounter = 1,
        TriggerCounter = 2,
        CountDirection = 3,
        ClearCount = 4
    }
}
