using System.Runtime.Serialization;

namespace SyteTia
{
    /// <summary>
    /// Selects which source supplies inputs: none, the internal simulator or the Universal Library
    /// board.
    /// </summary>
    [DataContract]
    public enum ModuleType
    {
        /// <summary>
        /// No board detected
        /// </summary>
        [EnumMember]
        NONE = 0,
        /// <summary>
        /// Internal simulator defined as the basic simulator v1.0
        /// </summary>
        [EnumMember]
        BASIC_SIMULATOR = 1,
        /// <summary>
        /// Universal Library driven module
        /// </summary>
        [EnumMember]
        USB_DEVICE = 2,
    }
}
