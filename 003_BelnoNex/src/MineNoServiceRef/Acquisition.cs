using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace BelnoNex.MineNoServiceRef
{
    [Serializable]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "Acquisition", Namespace = "http://tempuri.org/")]
    public class Acquisition : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private AcqData[] DatasField;

        [OptionalField]
        private PIDData[] PIDDatasField;

        [OptionalField]
        private ArrayOfFloat GeneratedFunctionDatasField;

        [OptionalField]
        private ArrayOfFloat[] FunctionDatasField;

        [OptionalField]
        private ArrayOfFloat[] TotalizerDatasField;

        [OptionalField]
        private ArrayOfBoolean[] DigitDatasField;

        private MineNoFlagEnum FlagField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public AcqData[] Datas
        {
            get { return this.DatasField; }
            set
            {
                if (!ReferenceEquals(this.DatasField, value))
                {
                    this.DatasField = value;
                    this.RaisePropertyChanged("Datas");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public PIDData[] PIDDatas
        {
            get { return this.PIDDatasField; }
            set
            {
                if (!ReferenceEquals(this.PIDDatasField, value))
                {
                    this.PIDDatasField = value;
                    this.RaisePropertyChanged("PIDDatas");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public ArrayOfFloat GeneratedFunctionDatas
        {
            get { return this.GeneratedFunctionDatasField; }
            set
            {
                if (!ReferenceEquals(this.GeneratedFunctionDatasField, value))
                {
                    this.GeneratedFunctionDatasField = value;
                    this.RaisePropertyChanged("GeneratedFunctionDatas");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public ArrayOfFloat[] FunctionDatas
        {
            get { return this.FunctionDatasField; }
            set
            {
                if (!ReferenceEquals(this.FunctionDatasField, value))
                {
                    this.FunctionDatasField = value;
                    this.RaisePropertyChanged("FunctionDatas");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public ArrayOfFloat[] TotalizerDatas
        {
            get { return this.TotalizerDatasField; }
            set
            {
                if (!ReferenceEquals(this.TotalizerDatasField, value))
                {
                    this.TotalizerDatasField = value;
                    this.RaisePropertyChanged("TotalizerDatas");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 5)]
        public ArrayOfBoolean[] DigitDatas
        {
            get { return this.DigitDatasField; }
            set
            {
                if (!ReferenceEquals(this.DigitDatasField, value))
                {
                    this.DigitDatasField = value;
                    this.RaisePropertyChanged("DigitDatas");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 6)]
        public MineNoFlagEnum Flag
        {
            get { return this.FlagField; }
            set
            {
                if (!this.FlagField.Equals(value))
                {
                    this.FlagField = value;
                    this.RaisePropertyChanged("Flag");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [Serializable]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "AcqData", Namespace = "http://tempuri.org/")]
    public class AcqData : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private ArrayOfFloat DataValueField;

        private float MinValueField;

        private float MaxValueField;

        [OptionalField]
        private string UnitField;

        private int ChannelField;

        private float FilterIntervalField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public ArrayOfFloat DataValue
        {
            get { return this.DataValueField; }
            set
            {
                if (!ReferenceEquals(this.DataValueField, value))
                {
                    this.DataValueField = value;
                    this.RaisePropertyChanged("DataValue");
                }
            }
        }

        [DataMember(IsRequired = true)]
        public float MinValue
        {
            get { return this.MinValueField; }
            set
            {
                if (!this.MinValueField.Equals(value))
                {
                    this.MinValueField = value;
                    this.RaisePropertyChanged("MinValue");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 2)]
        public float MaxValue
        {
            get { return this.MaxValueField; }
            set
            {
                if (!this.MaxValueField.Equals(value))
                {
                    this.MaxValueField = value;
                    this.RaisePropertyChanged("MaxValue");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string Unit
        {
            get { return this.UnitField; }
            set
            {
                if (!ReferenceEquals(this.UnitField, value))
                {
                    this.UnitField = value;
                    this.RaisePropertyChanged("Unit");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 4)]
        public int Channel
        {
            get { return this.ChannelField; }
            set
            {
                if (!this.ChannelField.Equals(value))
                {
                    this.ChannelField = value;
                    this.RaisePropertyChanged("Channel");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 5)]
        public float FilterInterval
        {
            get { return this.FilterIntervalField; }
            set
            {
                if (!this.FilterIntervalField.Equals(value))
                {
                    this.FilterIntervalField = value;
                    this.RaisePropertyChanged("FilterInterval");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
