/*
 * Output idle level with IdleLow as 0; CounterIdleState orders its levels the other way.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum IdleState
    {
        IdleLow = 0,
        IdleHigh = 1
    }
}
