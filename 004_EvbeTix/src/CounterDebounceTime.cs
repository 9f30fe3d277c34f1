/*
 * Counter debounce time codes: the sixteen timed settings use 0 to 15 and None takes 16, so a zero
 * or unset value is DB500nS, not None.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterDebounceTime
    {
        None = 16,
        DB500nS = 0,
        DB1500nS = 1,
        DB3500nS = 2,
        DB7500nS = 3,
        DB15500nS = 4,
        DB31500nS = 5,
        DB63500nS = 6,
        DB127500nS = 7,
        DB100uS = 8,
        DB300uS = 9,
        DB700uS = 10,
        DB1500uS = 11,
        DB3100uS = 12,
        DB6300uS = 13,
        DB12700uS = 14,
        DB25500uS = 15
    }
}
