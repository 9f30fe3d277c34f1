/*
 * Counter trigger conditions in the same order, 0 to 5, as AnalogSWTriggerSense, with counts in
 * place of levels.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterChannelTriggerSense
    {
        AboveCount = 0,
        BelowCount = 1,
        EqualCount = 2,
        NotEqualCount = 3,
        RisingCount = 4,
        FallingCount = 5
    }
}
