/*
 * Event handler signature for controller errors, in the usual sender-and-args shape.
 */
namespace EvbeTix
{
    public delegate void ControllerErrorOccurredEventDelegate(object sender, ControllerErrorOccurredEventArgs e);
}
