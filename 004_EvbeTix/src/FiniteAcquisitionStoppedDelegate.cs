/*
 * Handler signature for a finite acquisition stopping, carrying plain EventArgs.
 */
using System;

namespace EvbeTix
{

    public delegate void FiniteAcquisitionStoppedDelegate(object sender, EventArgs e);
}
