/*
 * Counter input debounce behaviour; TriggerDisable (0) is the default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterDebounceMode
    {
        TriggerDisable = 0,
        TriggerAfterStable = 1,
        TriggerBeforeStable = 2
    }
}
