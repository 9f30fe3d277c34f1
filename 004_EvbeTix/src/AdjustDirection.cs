/*
 * Step direction with signed values, Down as -1 and Up as +1, rather than 0 and 1.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum AdjustDirection
    {
        Down = -1,
        Up = 1
    }
}
