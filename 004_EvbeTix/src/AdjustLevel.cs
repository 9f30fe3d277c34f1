/*
 * Internal three-step granularity for adjustments, ordered Coarse 0, Medium 1, Fine 2.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum AdjustLevel
    {
        Coarse = 0,
        Medium = 1,
        Fine = 2
    }
}
