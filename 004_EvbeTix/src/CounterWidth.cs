/*
 * Counter width selection: 16-bit, low or high 32-bit half, or full 32-bit.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterWidth
    {
        Sixteen = 0,
        ThirtyTwoLow = 1,
        ThirtyTwoHigh = 2,
        ThirtyTwo = 3
    }
}
