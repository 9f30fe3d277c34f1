using System;

namespace EvbeTix
{
    /// <summary>
    /// Bit flags that can be combined. For example, OnDataAvailable | OnEndOfAiScan is 8 + 16 = 24.
    /// </summary>
    [Flags]
    public enum EventType
    {
        // Member Name    Value      Meaning
        // OnScanError    0x0001     An error occurred.
        OnScanError = 1,

        // OnExternalInterrupt    0x0002     External interrupt has occurred.
        OnExternalInterrupt = 2,

        // OnPretrigger    0x0004     Pretrigger is complete.
        OnPretrigger = 4,

        // OnDataAvailable    0x0008     A specified amount of data is available.
        OnDataAvailable = 8,

        // OnEndOfAiScan    0x0010     A scan operation is complete.
        OnEndOfAiScan = 16,

        // OnEndOfAoScan    0x0020     A write operation is caught up to the output buffer.
        OnEndOfAoScan = 32,

        // OnChangeOfDigInput    0x0040      A change of state occurred at the digital input channel.
        OnChangeOfDigInput = 64,

        // AllEventTypes         0xFFFF
        AllEventTypes = 0xFFFF /* 0x0000FFFF */
    }
}
