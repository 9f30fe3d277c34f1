/*
 * Start trigger kinds for composite operations; None is 0, and it offers more choices than the
 * stop trigger.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CompositeStartTriggerType
    {
        None = 0,
        ExtTTL = 1,
        AnalogHW = 2,
        AnalogSW = 3,
        DigitalPattern = 4,
        Counter = 5
    }
}
