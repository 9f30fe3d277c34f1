/*
 * Names the two digital outputs, DO0 and DO1, as data-contract values.
 */
using System.Runtime.Serialization;

namespace SyteTia
{
    [DataContract]
    public enum DigitalOutputEnum
    {
        [EnumMember]
        DO0 = 0,
        [EnumMember]
        DO1 = 1
    }
}
