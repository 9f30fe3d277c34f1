using System.Runtime.Serialization;

namespace SyteTia
{
    /// <summary>
    /// Describes all the possible prefixes than can start math function element names
    /// </summary>
    [DataContract]
    public enum FunctionElementPrefix
    {
        /// <summary>
        /// Invalid prefix
        /// </summary>
        [EnumMember(Value = "x")]
        INVALID = 'x',
        /// <summary> 
        /// c for <i>channel</i>
        /// Item starting with prefix c can be called with "c16" for channel 16
        /// </summary>
        [EnumMember(Value = "c")]
        CHANNEL = 'c',
        /// <summary> 
        /// p for <i>PID controller</i>
        /// Item starting with prefix p can be called with "p1" for PID controller #1
        /// </summary>
        [EnumMember(Value = "p")]
        PID = 'p',
        /// <summary> 
        /// f for <i>function</i>
        /// Item starting with prefix f can be called with "f1" for function #1
        /// </summary>
        [EnumMember(Value = "f")]
        FUNCTION = 'f',
        /// <summary>
        /// g for <i>generator function</i>
        /// Item starting with prefix g can be called with "g" since there is only one of this entity that is possible
        /// </summary>
        [EnumMember(Value = "g")]
        GEN_FUNCTION = 'g',
        /// <summary> 
        /// m for <i>manual value</i>
        /// Item starting with prefix m can be called with "m1" for manual value number 1
        /// </summary>
        [EnumMember(Value = "m")]
        MANUAL_VALUE = 'm'
    }
}
