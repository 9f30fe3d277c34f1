/*
 * Condition for a hardware analog trigger: level tests at 0 and 1, edges at 2 and 3.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum AnalogHWTriggerSense
    {
        AboveLevel = 0,
        BelowLevel = 1,
        RisingEdge = 2,
        FallingEdge = 3
    }
}
