/*
 * Basic trigger kinds; None is 0, so an unset value means no trigger.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum BasicTriggerType
    {
        None = 0,
        AnalogEdge = 1,
        DigitalLevel = 2,
        DigitalEdge = 3,
        DigitalPattern = 4,
        AnalogSlope = 5
    }
}
