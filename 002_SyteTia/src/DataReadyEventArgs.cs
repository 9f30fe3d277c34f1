using System;

namespace SyteTia
{
    /// <summary>
    /// Defines the delegate for the DataReady event
    /// </summary>
    /// <param name="sender">The source of the event</param>
    /// <param name="e">No data associated</param>
    public delegate void DataReadyEventHandler(Object sender, EventArgs e);
}
