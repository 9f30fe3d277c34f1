/*
 * Hysteresis direction, negative (0) or positive (1).
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum Hysteresis
    {
        Negative = 0,
        Positive = 1
    }
}
