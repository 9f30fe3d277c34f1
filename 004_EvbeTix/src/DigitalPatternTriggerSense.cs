/*
 * Pattern trigger comparisons: above, below, equal or not equal to the pattern.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum DigitalPatternTriggerSense
    {
        AbovePattern = 0,
        BelowPattern = 1,
        EqualPattern = 2,
        NotEqualPattern = 3
    }
}
