/*
 * Digital level with High as 0 and Low as 1.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum DigitalLevel
    {
        High = 0,
        Low = 1
    }
}
