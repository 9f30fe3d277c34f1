/*
 * Reference point an encoder angle is counted from: zero or the maximum count.
 */
namespace EvbeTix
{
    public enum EncoderAngleReference
    {
        FromZero = 0,
        FromMaxCount = 1
    }
}
