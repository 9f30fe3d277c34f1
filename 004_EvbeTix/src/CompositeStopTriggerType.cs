/*
 * Stop trigger kinds for composite operations; the numbers differ from the start enum, e.g.
 * AnalogSW is 1 here but 3 there.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CompositeStopTriggerType
    {
        None = 0,
        AnalogSW = 1,
        DigitalPattern = 2,
        Counter = 3
    }
}
