/*
 * Which counter input edge is detected, rising by default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CounterEdgeDetection
    {
        Rising = 0,
        Falling = 1
    }
}
