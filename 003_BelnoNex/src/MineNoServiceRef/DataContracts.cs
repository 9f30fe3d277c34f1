using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace BelnoNex.MineNoServiceRef
{
    [Serializable]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PIDData", Namespace = "http://tempuri.org/")]
    public class PIDData : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private ArrayOfFloat SetpointField;

        [OptionalField]
        private ArrayOfFloat ProportionalOutputField;

        [OptionalField]
        private ArrayOfFloat DerivativeOutputField;

        [OptionalField]
        private ArrayOfFloat IntegralOutputField;

        [OptionalField]
        private ArrayOfFloat OutputValueField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public ArrayOfFloat Setpoint
        {
            get { return this.SetpointField; }
            set
            {
                if (!ReferenceEquals(this.SetpointField, value))
                {
                    this.SetpointField = value;
                    this.RaisePropertyChanged("Setpoint");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 1)]
        public ArrayOfFloat ProportionalOutput
        {
            get { return this.ProportionalOutputField; }
            set
            {
                if (!ReferenceEquals(this.ProportionalOutputField, value))
                {
                    this.ProportionalOutputField = value;
                    this.RaisePropertyChanged("ProportionalOutput");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public ArrayOfFloat DerivativeOutput
        {
            get { return this.DerivativeOutputField; }
            set
            {
                if (!ReferenceEquals(this.DerivativeOutputField, value))
                {
                    this.DerivativeOutputField = value;
                    this.RaisePropertyChanged("DerivativeOutput");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public ArrayOfFloat IntegralOutput
        {
            get { return this.IntegralOutputField; }
            set
            {
                if (!ReferenceEquals(this.IntegralOutputField, value))
                {
                    this.IntegralOutputField = value;
                    this.RaisePropertyChanged("IntegralOutput");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public ArrayOfFloat OutputValue
        {
            get { return this.OutputValueField; }
            set
            {
                if (!ReferenceEquals(this.OutputValueField, value))
                {
                    this.OutputValueField = value;
                    this.RaisePropertyChanged("OutputValue");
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
    [DataContract(Name = "generatorSettings", Namespace = "http://tempuri.org/")]
    public class generatorSettings : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        private GeneratedFunctionMode ModeField;

        private float AmplitudeField;

        private float OffsetField;

        private float PeriodField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(IsRequired = true)]
        public GeneratedFunctionMode Mode
        {
            get { return this.ModeField; }
            set
            {
                if (!this.ModeField.Equals(value))
                {
                    this.ModeField = value;
                    this.RaisePropertyChanged("Mode");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 1)]
        public float Amplitude
        {
            get { return this.AmplitudeField; }
            set
            {
                if (!this.AmplitudeField.Equals(value))
                {
                    this.AmplitudeField = value;
                    this.RaisePropertyChanged("Amplitude");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 2)]
        public float Offset
        {
            get { return this.OffsetField; }
            set
            {
                if (!this.OffsetField.Equals(value))
                {
                    this.OffsetField = value;
                    this.RaisePropertyChanged("Offset");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 3)]
        public float Period
        {
            get { return this.PeriodField; }
            set
            {
                if (!this.PeriodField.Equals(value))
                {
                    this.PeriodField = value;
                    this.RaisePropertyChanged("Period");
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
    [DataContract(Name = "SimParams", Namespace = "http://tempuri.org/")]
    public class SimParams : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        [OptionalField]
        private SimParamsComponent Process1Field;

        [OptionalField]
        private SimParamsComponent Process2Field;

        [OptionalField]
        private SimParamsComponent DisturbanceField;

        [OptionalField]
        private ExternalSource DisturbanceESField;

        private int PrimaryPIDcontrollerField;

        private bool IsCascadeField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(EmitDefaultValue = false)]
        public SimParamsComponent Process1
        {
            get { return this.Process1Field; }
            set
            {
                if (!ReferenceEquals(this.Process1Field, value))
                {
                    this.Process1Field = value;
                    this.RaisePropertyChanged("Process1");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public SimParamsComponent Process2
        {
            get { return this.Process2Field; }
            set
            {
                if (!ReferenceEquals(this.Process2Field, value))
                {
                    this.Process2Field = value;
                    this.RaisePropertyChanged("Process2");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public SimParamsComponent Disturbance
        {
            get { return this.DisturbanceField; }
            set
            {
                if (!ReferenceEquals(this.DisturbanceField, value))
                {
                    this.DisturbanceField = value;
                    this.RaisePropertyChanged("Disturbance");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public ExternalSource DisturbanceES
        {
            get { return this.DisturbanceESField; }
            set
            {
                if (!ReferenceEquals(this.DisturbanceESField, value))
                {
                    this.DisturbanceESField = value;
                    this.RaisePropertyChanged("DisturbanceES");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 4)]
        public int PrimaryPIDcontroller
        {
            get { return this.PrimaryPIDcontrollerField; }
            set
            {
                if (!this.PrimaryPIDcontrollerField.Equals(value))
                {
                    this.PrimaryPIDcontrollerField = value;
                    this.RaisePropertyChanged("PrimaryPIDcontroller");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 5)]
        public bool IsCascade
        {
            get { return this.IsCascadeField; }
            set
            {
                if (!this.IsCascadeField.Equals(value))
                {
                    this.IsCascadeField = value;
                    this.RaisePropertyChanged("IsCascade");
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
    [DataContract(Name = "SimParamsComponent", Namespace = "http://tempuri.org/")]
    public class SimParamsComponent : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        private float TimeConst1Field;

        private float TimeConst2Field;

        private float GainField;

        private float DeadTimeField;

        private float ManualValueField;

        private bool IsManualField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(IsRequired = true)]
        public float TimeConst1
        {
            get { return this.TimeConst1Field; }
            set
            {
                if (!this.TimeConst1Field.Equals(value))
                {
                    this.TimeConst1Field = value;
                    this.RaisePropertyChanged("TimeConst1");
                }
            }
        }

        [DataMember(IsRequired = true)]
        public float TimeConst2
        {
            get { return this.TimeConst2Field; }
            set
            {
                if (!this.TimeConst2Field.Equals(value))
                {
                    this.TimeConst2Field = value;
                    this.RaisePropertyChanged("TimeConst2");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 2)]
        public float Gain
        {
            get { return this.GainField; }
            set
            {
                if (!this.GainField.Equals(value))
                {
                    this.GainField = value;
                    this.RaisePropertyChanged("Gain");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 3)]
        public float DeadTime
        {
            get { return this.DeadTimeField; }
            set
            {
                if (!this.DeadTimeField.Equals(value))
                {
                    this.DeadTimeField = value;
                    this.RaisePropertyChanged("DeadTime");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 4)]
        public float ManualValue
        {
            get { return this.ManualValueField; }
            set
            {
                if (!this.ManualValueField.Equals(value))
                {
                    this.ManualValueField = value;
                    this.RaisePropertyChanged("ManualValue");
                }
            }
        }

        [DataMember(IsRequired = true, Order = 5)]
        public bool IsManual
        {
            get { return this.IsManualField; }
            set
            {
                if (!this.IsManualField.Equals(value))
                {
                    this.IsManualField = value;
                    this.RaisePropertyChanged("IsManual");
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
    [DataContract(Name = "ExternalSource", Namespace = "http://tempuri.org/")]
    public class ExternalSource : IExtensibleDataObject, INotifyPropertyChanged
    {
        [NonSerialized]
        private ExtensionDataObject extensionDataField;

        private float CurrentPercentageValueField;

        private FunctionElementPrefix PrefixField;

        [OptionalField]
        private string SourceIDField;

        [OptionalField]
        private string FullIDField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get { return this.extensionDataField; }
            set { this.extensionDataField = value; }
        }

        [DataMember(IsRequired = true)]
        public float CurrentPercentageValue
        {
            get { return this.CurrentPercentageValueField; }
            set
            {
                if (!this.CurrentPercentageValueField.Equals(value))
                {
                    this.CurrentPercentageValueField = value;
                    this.RaisePropertyChanged("CurrentPercentageValue");
                }
            }
        }

        [DataMember(IsRequired = true)]
        public FunctionElementPrefix Prefix
        {
            get { return this.PrefixField; }
            set
            {
                if (!this.PrefixField.Equals(value))
                {
                    this.PrefixField = value;
                    this.RaisePropertyChanged("Prefix");
                }
            }
        }

        [DataMember(EmitDefaultValue = false)]
        public string SourceID
        {
            get { return this.SourceIDField; }
            set
            {
                if (!ReferenceEquals(this.SourceIDField, value))
                {
                    this.SourceIDField = value;
                    this.RaisePropertyChanged("SourceID");
                }
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public string FullID
        {
            get { return this.FullIDField; }
            set
            {
                if (!ReferenceEquals(this.FullIDField, value))
                {
                    this.FullIDField = value;
                    this.RaisePropertyChanged("FullID");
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

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [CollectionDataContract(Name = "ArrayOfFloat", Namespace = "http://tempuri.org/", ItemName = "float")]
    public class ArrayOfFloat : List<float>
    {
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [CollectionDataContract(Name = "ArrayOfBoolean", Namespace = "http://tempuri.org/", ItemName = "boolean")]
    public class ArrayOfBoolean : List<bool>
    {
    }
}
