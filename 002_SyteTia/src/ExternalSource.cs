using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace SyteTia
{
    /// <summary>
    /// This class represents a External Source element that can be an input in a process control function,
    /// it always contains the prefix shows the type of data and the ID of it.
    /// </summary>
    /// <see cref="ProcessControlFunction"/>
    [DataContract]
    public class ExternalSource
    {
        /// <summary>
        /// The value can be 
        /// * Empty => The element does not have any External Source element;
        /// * When numeric => it is a Manual Value;
        /// * Otherwise => represents the type of element (Function, Channel or PID);
        /// </summary>
        private FunctionElementPrefix prefix;

        /// <summary>
        /// The value should contain the ID of the a element (Ex: when Function => F1 or when PID => P2);
        /// </summary>
        private string sourceID;

        /// <summary>
        /// The value should contain the Current Percentage of the element.
        /// if it is a manual value => it should contains the manual value.
        /// </summary>
        private float currentPercentageValue;

        /// <summary>
        /// Fixed to en-US so "." is the decimal separator whatever the host culture is.
        /// </summary>
        IFormatProvider ifp = CultureInfo.GetCultureInfo("en-US").NumberFormat;

        /// <summary>
        /// Creates a new External Source with prefix Invalid (means empty)
        /// </summary>
        public ExternalSource()
        {
            prefix = FunctionElementPrefix.INVALID;
            sourceID = "";
            currentPercentageValue = 0.0f;
        }
              
        /// <summary>
        /// Creates a new External Source with prefix and sourceID
        /// </summary>
        /// <param name="fep">The Prefix</param>
        /// <param name="elementID">The ID</param>
        public ExternalSource(FunctionElementPrefix fep, string elementID)
        {
            prefix = fep;
            sourceID = elementID;
            currentPercentageValue = 0.0f;
        }

        /// <summary>
        /// Creates a new External Source, spliting the full ID in prefix and ID
        /// <para>Empty String => INVALID with no ID</para>
        /// <para>Value => MANUAL_VALUE with no ID</para>
        /// Others => Splits the first char as prefix and rest as the ID
        /// </summary>
        /// <param name="fullID"></param>
        public ExternalSource(string fullID)
        {
            sourceID = "";
            currentPercentageValue = 0.0f;
            if (fullID == "")
            {
                prefix = FunctionElementPrefix.INVALID;
            }
            else if (float.TryParse(fullID, NumberStyles.AllowDecimalPoint, ifp, out currentPercentageValue))
            {
                // Only a decimal point is allowed, so a sign, exponent, space or thousands
                // separator fails the parse and the string is split into prefix and ID. The parsed
                // number goes straight into the field and skips the 0..1 clamp: "2.5" is stored as
                // 2.5.
                prefix = FunctionElementPrefix.MANUAL_VALUE;
            }
            else
            {
                // Enum values are character codes. The first character becomes the prefix
                // unchecked, and FullID casts it back to a char: "c1" gives prefix 'c' and ID "1".
                // A null string also reaches here and throws.
                prefix = (FunctionElementPrefix)fullID[0];
                sourceID = fullID.Substring(1);
            }
        }

        /// <summary>
        /// The current percentage value (Semantics depends on kind of Prefix)
        /// </summary>
        [DataMember]
        public float CurrentPercentageValue
        {
            set
            {
                // Clamps to 0..1: 1.3 becomes 1.0 and -0.2 becomes 0.0. NaN passes through,
                // because Math.Min and Math.Max return NaN for it.
                currentPercentageValue = Math.Min(Math.Max(value,0.0f),1.0f);
            }
            get
            {
                return currentPercentageValue;
            }
        }

        /// <summary>
        /// The prefix that represents the kind of element (MANUAL_VALUE, CHANNEL, PID, FUNCTION)
        /// </summary>
        [DataMember]
        public FunctionElementPrefix Prefix
        {
            get
            {
                return prefix;
            }
            set
            {
                prefix = value;
            }
        }

        /// <summary>
        /// The ID for element (Semantics depends on kind of Prefix)
        /// </summary>
        [DataMember]
        public string SourceID
        {
            set
            {
                sourceID = value;
            }
            get
            {
                return sourceID;
            }
        }

        /// <summary>
        /// The full ID for element (mixes prefix + ID)
        /// </summary>
        [DataMember]
        public string FullID
        {
            // Parses like the string constructor. A failed parse also resets
            // CurrentPercentageValue to 0, since TryParse always writes its out argument.
            set
            {
                if (value == "")
                {
                    prefix = FunctionElementPrefix.INVALID;
                    sourceID = "";
                }
                else if (float.TryParse(value, NumberStyles.AllowDecimalPoint, ifp, out currentPercentageValue))
                {
                    prefix = FunctionElementPrefix.MANUAL_VALUE;
                    sourceID = "";
                }
                else
                {
                    prefix = (FunctionElementPrefix)value[0];
                    sourceID = value.Substring(1);
                }
            }
            get
            {
                // Returns the prefix character plus the ID. For a manual value the number is left
                // out, so this is not the string it was set from.
                return ((char)prefix).ToString() + sourceID;
            }
        }
    }

}
