/*
 * Error flags for the acquisition layer; USBIO maps board error codes onto them, returning
 * UNKNOWN_ERROR for any code it does not map.
 */
using System.Runtime.Serialization;

namespace SyteTia
{
    [DataContract]
    public enum MineNoFlagEnum
    {
        [EnumMember]
        NO_ERROR = 0,
        [EnumMember]
        NO_USB_DEVICE_DETECTED = 1,
        [EnumMember]
        UNKNOWN_ERROR = 2,
        [EnumMember]
        PROCESS_CANT_REACH_DEVICE = 3,
        [EnumMember]
        NO_ACTIVITY_TIMEOUT = 4,
        [EnumMember]
        PROCESS_AS_STOPPED = 5,
        [EnumMember]
        BAD_BOARD_NUMBER = 6
        
    }
}
