/*
 * Identifies the two PID controllers, numbered from zero, as data-contract values.
 */
using System.Runtime.Serialization;

namespace SyteTia
{
    [DataContract]
    public enum PIDControllerEnum
    {
        [EnumMember]
        ControllerPID1 = 0,
        [EnumMember]
        ControllerPID2 = 1
    }
}
