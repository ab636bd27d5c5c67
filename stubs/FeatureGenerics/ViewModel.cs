// Stand-in for the host program's FeatureGenerics library: view models and their parameters,
// with the validation and change events that the feature view models build on.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using FeatureGenerics.Validator;

namespace FeatureGenerics.ViewModel
{
    public enum ParameterStatus
    {
        Ok,
        Normal,
        Empty,
        Error,
        OutOfMinMax
    }

    public class ParameterChangedEventArgs : EventArgs
    {
        public enum PropertyName
        {
            Value,
            Status,
            Min,
            Max,
            StatusMessage,
            Unit,
            All
        }

        public ParameterChangedEventArgs(PropertyName propertyThatChanged)
        {
            PropertyThatChanged = propertyThatChanged;
        }

        public PropertyName PropertyThatChanged { get; }
    }

    public class SerializedFeatureItemData
    {
        public SerializedFeatureItemData(string name, string value, string unit, List<SerializedFeatureItemData> itemValues)
        {
            Name = name;
            Value = value;
            Unit = unit;
            ItemValues = itemValues ?? new List<SerializedFeatureItemData>();
        }

        public string Name { get; }

        public string Value { get; }

        public string Unit { get; }

        public List<SerializedFeatureItemData> ItemValues { get; }
    }

    public static class ViewModelUtility
    {
        /// <summary>
        /// The status of the first invalid parameter, or Ok; the message joins their messages.
        /// </summary>
        public static ParameterStatus GetCombinedStatus(List<Parameter> parameters, ref string message)
        {
            var invalid = parameters.Where(parameter => !parameter.IsValid).ToList();
            message = string.Join(Environment.NewLine, invalid.Select(parameter => parameter.StatusMessage).Where(text => !string.IsNullOrEmpty(text)));
            return invalid.Count == 0 ? ParameterStatus.Ok : invalid[0].Status;
        }
    }

    /// <summary>
    /// A setting of a view model. Each setter raises ParameterChanged only when the value changes.
    /// </summary>
    public abstract class Parameter : ICloneable
    {
        protected ParameterStatus _status = ParameterStatus.Ok;
        protected string _message = string.Empty;
        private string _unit = string.Empty;

        protected Parameter(string name, string readableName)
        {
            Name = name;
            ReadableName = readableName;
        }

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        public string Name { get; }

        public string ReadableName { get; }

        public string Unit
        {
            get => _unit;
            set
            {
                if (_unit == value) return;
                _unit = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Unit);
            }
        }

        public virtual ParameterStatus Status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Status);
            }
        }

        public virtual string StatusMessage
        {
            get => _message;
            set
            {
                if (_message == value) return;
                _message = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.StatusMessage);
            }
        }

        public virtual bool IsValid => Status == ParameterStatus.Ok || Status == ParameterStatus.Normal;

        public abstract bool Equals(Parameter other);

        public abstract object Clone();

        public abstract void Copy(Parameter other);

        public abstract void Clip();

        public abstract void Validate();

        public abstract SerializedFeatureItemData Serialize();

        protected void InvokeParameterChanged(ParameterChangedEventArgs.PropertyName propertyThatChanged)
        {
            ParameterChanged?.Invoke(this, new ParameterChangedEventArgs(propertyThatChanged));
        }
    }

    /// <summary>
    /// A parameter with a value and, once they are set, limits. One with no limits is always in range.
    /// </summary>
    public class Parameter<T> : Parameter where T : IComparable<T>
    {
        private T _value;
        private T _min;
        private T _max;
        private bool _hasMin;
        private bool _hasMax;

        public Parameter(string name, string readableName)
            : base(name, readableName)
        {
        }

        public T Value
        {
            get => _value;
            set => Set(ref _value, value, ParameterChangedEventArgs.PropertyName.Value);
        }

        public T Min
        {
            get => _min;
            set
            {
                _hasMin = true;
                Set(ref _min, value, ParameterChangedEventArgs.PropertyName.Min);
            }
        }

        public T Max
        {
            get => _max;
            set
            {
                _hasMax = true;
                Set(ref _max, value, ParameterChangedEventArgs.PropertyName.Max);
            }
        }

        private bool BelowMin => _hasMin && _value.CompareTo(_min) < 0;

        private bool AboveMax => _hasMax && _value.CompareTo(_max) > 0;

        public override void Validate()
        {
            var outOfRange = BelowMin || AboveMax;
            Status = outOfRange ? ParameterStatus.OutOfMinMax : ParameterStatus.Ok;
            StatusMessage = outOfRange
                ? string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, ReadableName, $"{_min} - {_max}")
                : string.Empty;
        }

        public override void Clip()
        {
            if (BelowMin)
            {
                Value = _min;
            }
            else if (AboveMax)
            {
                Value = _max;
            }
        }

        public override object Clone()
        {
            var clone = new Parameter<T>(Name, ReadableName);
            clone.Copy(this);
            return clone;
        }

        public override void Copy(Parameter other)
        {
            var source = (Parameter<T>)other;
            Unit = source.Unit;
            _hasMin = source._hasMin;
            _hasMax = source._hasMax;
            Set(ref _min, source._min, ParameterChangedEventArgs.PropertyName.Min);
            Set(ref _max, source._max, ParameterChangedEventArgs.PropertyName.Max);
            Value = source.Value;
            Status = source.Status;
            StatusMessage = source.StatusMessage;
        }

        public override bool Equals(Parameter other)
        {
            return other is Parameter<T> parameter && EqualityComparer<T>.Default.Equals(_value, parameter._value);
        }

        public override SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(ReadableName, Convert.ToString(_value, CultureInfo.InvariantCulture), Unit, null);
        }

        private void Set(ref T field, T value, ParameterChangedEventArgs.PropertyName propertyThatChanged)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            InvokeParameterChanged(propertyThatChanged);
        }
    }

    /// <summary>
    /// The settings of one feature: its parameters by name, the enabled flag, and the feature's own
    /// validation and correction.
    /// </summary>
    public abstract class FeatureViewModel : ICloneable, INotifyPropertyChanged
    {
        protected bool _enabled;
        private bool _correcting;

        protected FeatureViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ViewModelChanged;

        public string FeatureId { get; }

        public string ReadableName { get; }

        public int FeatureVersion { get; }

        public int? FeatureIdExtension { get; }

        public Dictionary<string, Parameter> Parameters { get; protected set; } = new Dictionary<string, Parameter>();

        public ViewModelValidator.ValidateModel ValidateModelDelegate { get; set; }

        public ViewModelValidator.CorrectModel CorrectModelDelegate { get; set; }

        public bool FeatureEnabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                InvokePropertyChanged(nameof(FeatureEnabled));
            }
        }

        /// <summary>
        /// Whether the driver lets the feature be switched on and off.
        /// </summary>
        public bool HasEnabled { get; set; }

        public virtual bool IsValid => Parameters.Values.All(parameter => parameter.IsValid);

        /// <summary>
        /// Validates each parameter against its limits, then the model as a whole.
        /// </summary>
        public void Validate()
        {
            foreach (var parameter in Parameters.Values)
            {
                parameter.Validate();
            }

            ValidateModelDelegate?.Invoke(this);
        }

        /// <summary>
        /// Corrects the model, then validates it. The values and statuses that this sets raise
        /// change events whose handlers call back in here; the outer call finishes the work.
        /// </summary>
        public void ValidateAndCorrect()
        {
            if (_correcting) return;
            _correcting = true;
            try
            {
                CorrectModelDelegate?.Invoke(this);
                Validate();
            }
            finally
            {
                _correcting = false;
            }
        }

        public abstract object Clone();

        public abstract bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration);

        public abstract void InitializeParameterDictionary();

        public virtual void Copy(FeatureViewModel model)
        {
            _enabled = model.FeatureEnabled;
            HasEnabled = model.HasEnabled;
            foreach (var pair in Parameters)
            {
                pair.Value.Copy(model.Parameters[pair.Key]);
            }
        }

        public bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            if (compareEnable && FeatureEnabled != other.FeatureEnabled)
            {
                return false;
            }

            return !compareConfiguration
                || (ExtendedEquals(other) && Parameters.All(pair => other.Parameters.TryGetValue(pair.Key, out var parameter) && pair.Value.Equals(parameter)));
        }

        public virtual bool ExtendedEquals(FeatureViewModel other) => true;

        public virtual void SubscribeEvents()
        {
        }

        public virtual void UnsubscribeEvents()
        {
        }

        protected void InvokeViewModelChanged(bool changedByDevice)
        {
            ViewModelChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void InvokePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
