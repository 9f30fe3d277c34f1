/*
 * Sample format choice: raw or scaled values, raw by default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum DataFormat
    {
        Raw = 0,
        Scaled = 1
    }
}
