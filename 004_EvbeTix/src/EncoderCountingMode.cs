/*
 * Encoder counting modes; the non-Normal values are separate high bits 0x2000, 0x4000 and 0x8000.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum EncoderCountingMode
    {
        Normal = 0,
        RangeLimit = 0x2000,
        NoRecycle = 0x4000,
        ModuloN = 0x8000
    }
}
