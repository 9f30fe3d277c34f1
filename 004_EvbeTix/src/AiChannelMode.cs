/*
 * Analog input channel wiring mode; Default (0) is the value an unset field holds.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum AiChannelMode
    {
        Default = 0,
        SingleEnded = 1,
        Differential = 2
    }
}
