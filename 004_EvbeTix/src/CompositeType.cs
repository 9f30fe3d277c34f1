/*
 * Internal split of composite operations into input only, both, or output only.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    internal enum CompositeType
    {
        InputOnly = 0,
        InputAndOutput = 1,
        OutputOnly = 2
    }
}
