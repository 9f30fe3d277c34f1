/*
 * Gated trigger kinds; None is 0 and the three analog gates differ as level, hysteresis or window.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum GatedTriggerType
    {
        None = 0,
        AnalogLevel = 1,
        DigitalLevel = 2,
        AnalogHysteresis = 3,
        AnalogWindow = 4
    }
}
