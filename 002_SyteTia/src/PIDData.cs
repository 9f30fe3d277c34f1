using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SyteTia
{
    /*
     * this class provide an implmentation of the pid data structure.
     * It also provide utility mathods to access the data
     * in a uniform way trough the usage of enum and switch default methods. This allow
     * for the code to be adapted in the future for any changes in the PIDdata structure
     * without a massive rewirting of the whole application
     */
    [DataContract]
    public class PIDData
    {
        /// <summary>
        /// Selects which of the five buffers getDataList and getCurrentData act on.
        /// </summary>
        [DataContract]
        public enum ElementIDEnum
        {
            [EnumMember] SET_POINT,
            [EnumMember] PROPORTIONAL,
            [EnumMember] INTEGRAL,
            [EnumMember] DERIVATIVE,
            [EnumMember] OUTPUT,
        }

        [DataMember]
        public List<float> Setpoint
        {
            get { return setpoint; }
            set { setpoint = value; }
        }
        [DataMember]
        public List<float> ProportionalOutput
        {
            // Get only: callers append to the returned list rather than replacing it.
            get { return proportionalOutput; }
        }
        [DataMember]
        public List<float> DerivativeOutput
        {
            get { return derivativeOutput; }
        }
        [DataMember]
        public List<float> IntegralOutput
        {
            get { return integralOutput; }
        }
        [DataMember]
        public List<float> OutputValue
        {
            get { return outputValue; }
            set { outputValue = value; }
        }

        // this methods returns a specific data list based on the enumerated value
        // that have been submitted as a paramneter.
        [OperationContract]
        public List<float> getDataList(ElementIDEnum elementID)
        {
            switch (elementID)
            {
                case ElementIDEnum.SET_POINT:
                    return setpoint;

                case ElementIDEnum.PROPORTIONAL:
                    return proportionalOutput;

                case ElementIDEnum.INTEGRAL:
                    return integralOutput;

                case ElementIDEnum.DERIVATIVE:
                    return derivativeOutput;

                case ElementIDEnum.OUTPUT:
                    return outputValue;

                default:
                    return null;

            }
        }
        // this methods returns the last configured data of the parameter submitted.
        // note this method is implemented only in a float version but it could easily
        // implemented in a generic version :)
        [OperationContract]
        public float getCurrentData(ElementIDEnum elementID)
        {
            switch (elementID)
            {
                case ElementIDEnum.SET_POINT:
                    return setpoint[setpoint.Count - 1];

                case ElementIDEnum.PROPORTIONAL:
                    return proportionalOutput[proportionalOutput.Count - 1];

                case ElementIDEnum.INTEGRAL:
                    return integralOutput[integralOutput.Count - 1];

                case ElementIDEnum.DERIVATIVE:
                    return derivativeOutput[derivativeOutput.Count - 1];

                case ElementIDEnum.OUTPUT:
                    return outputValue[outputValue.Count - 1];

                default:
                    return float.NaN;

            }
        }

        private List<float> proportionalOutput;
        private List<float> integralOutput;
        private List<float> derivativeOutput;
        private List<float> setpoint;
        private List<float> outputValue;

        /*
         * this constructor will simply initalize all the lists to a valid list 
         * instead of the null reference
         */
        public PIDData()
        {
            proportionalOutput = new List<float>();
            integralOutput = new List<float>();
            derivativeOutput = new List<float>();
            setpoint = new List<float>();
            outputValue = new List<float>();
        }
        /*
         * Clear all the internal buffer containing the data
         */
        public void clearAllBuffers()
        {
            this.setpoint.Clear();
            this.proportionalOutput.Clear();
            this.integralOutput.Clear();
            this.derivativeOutput.Clear();
            this.outputValue.Clear();
        }
    }
}
