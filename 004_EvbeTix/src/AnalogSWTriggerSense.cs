/*
 * Software analog trigger conditions; unlike the hardware sense it adds equal and not-equal tests,
 * so RisingEdge is 4 here but 2 there.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum AnalogSWTriggerSense
    {
        AboveLevel = 0,
        BelowLevel = 1,
        EqualLevel = 2,
        NotEqualLevel = 3,
        RisingEdge = 4,
        FallingEdge = 5
    }
}
