/*
 * Encoder kind, angular or linear; Angular is the zero default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum EncoderType
    {
        Angular = 0,
        Linear = 1
    }
}
