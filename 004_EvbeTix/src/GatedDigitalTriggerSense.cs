/*
 * Gate polarity for a gated digital trigger: high or low.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum GatedDigitalTriggerSense
    {
        GateHigh = 0,
        GateLow = 1
    }
}
