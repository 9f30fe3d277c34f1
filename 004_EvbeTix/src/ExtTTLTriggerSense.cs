/*
 * External TTL trigger conditions: edges at 0 and 1, levels at 2 and 3.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ExtTTLTriggerSense
    {
        RisingEdge = 0,
        FallingEdge = 1,
        HighLevel = 2,
        LowLevel = 3
    }
}
