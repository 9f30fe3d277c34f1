/*
 * Counter count direction, with CountUp as the zero default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CountDirection
    {
        CountUp = 0,
        CountDown = 1
    }
}
