/*
 * Callback receiving a pending error as a plain integer code.
 */
namespace EvbeTix
{
    public delegate void ErrorPendingDelegate(int pendingError);
}
