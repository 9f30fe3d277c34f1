using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyteTia
{
    /*
     * This class represents a data structure containing the acquired values of a channel
     * together with their minimum, maximum, unit and filter interval.
     */
    [DataContract]
    public class AcqData
    {
        [DataMember]
        public List<float> DataValue
        {
            get { return dataValue; }
            set { dataValue = value; }
        }
        [DataMember]
        public float MinValue
        {
            get { return minValue; }
            // The clamp compares against the current maxValue, so setting MinValue before MaxValue
            // on a fresh object with max 0 caps a positive minimum at 0; order of assignment
            // matters.
            set { minValue = maxValue > value ? value : maxValue; }
        }
        [DataMember]
        public float MaxValue
        {
            get { return maxValue; }
            // Never lets the maximum fall below the current minimum; a value below it is replaced
            // by minValue.
            set { maxValue = value > minValue ? value : minValue; }
        }
        [DataMember]
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }
        [DataMember]
        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }
        [DataMember]
        public float FilterInterval
        {
            get { return filterInterval; }
            // A negative interval is stored as its magnitude, so -0.5 becomes 0.5.
            set { filterInterval = Math.Abs(value); }
        }

        private float minValue;
        private float maxValue;
        private int channel;
        private float filterInterval;
        private List<float> dataValue = new List<float>();
        private string unit = "";
        /*
         * This method set the content of the parameter passed into the internal variable of the class, 
         * in case the parameters passed are not valids values (negative value is provided as a filter) 
         * standard values are used instead.
         */
        public AcqData() 
        {
            channel = 0;
            minValue = 0;
            maxValue = 0;
            unit = "";
            filterInterval = 0;
        }
        /// <summary>
        /// Only the maximum is forced to be at least the minimum; with min 10 and max 5 both end as
        /// 10.
        /// </summary>
        public AcqData(int aChannel, string aUnit, float aMinValue, float aMaxValue, float aFilterInterval)
        {
            channel = aChannel;
            minValue = aMinValue;
            maxValue = (aMaxValue > minValue) ? aMaxValue : aMinValue;
            unit = aUnit;
            filterInterval = Math.Abs(aFilterInterval);
        }
    }
}
