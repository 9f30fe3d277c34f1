/*
 * Increment or decrement, with Increment as the zero default.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum Direction
    {
        Increment = 0,
        Decrement = 1
    }
}
