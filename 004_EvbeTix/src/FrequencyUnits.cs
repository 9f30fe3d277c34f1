/*
 * Units for frequency results: hertz or raw ticks, hertz by default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum FrequencyUnits
    {
        Hz = 0,
        Ticks = 1
    }
}
