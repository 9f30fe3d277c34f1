/*
 * Counter output idle level; High is 0 here, the reverse of IdleState.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterIdleState
    {
        High = 0,
        Low = 1
    }
}
