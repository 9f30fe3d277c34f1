/*
 * Whether encoder data is unsigned or signed, unsigned by default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum EncoderDataFormat
    {
        Unsigned = 0,
        Signed = 1
    }
}
