/*
 * Output choices for the FLG pin, four codes from 0 to 3.
 */
namespace EvbeTix
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum FLGPinSettings
    {
        CarryBorrow = 0,
        CompareBorrow = 1,
        CarryBorrowUpDown = 2,
        IndexError = 3
    }
}
