using System;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureGenerics.Validator;


namespace FeatureMtpIndoor.NtcOnLedSet
{
    /// <summary>
    /// The basic view model for the NtcOnLedSet feature of the MTP-Indoor.
    /// </summary>
    public class NtcOnLedSetViewModelData : MTPIndoorViewModel
    {
        /// <summary>
        /// Guards against attaching the same handlers twice; SubscribeEvents and UnsubscribeEvents
        /// both check it, so repeated calls are harmless.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Passes the NtcOnLedSet validate and correct routines to the base, so Validate and
        /// correction on this model run the checks in NtcOnLedSetValidation.
        /// </summary>
        public NtcOnLedSetViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, NtcOnLedSetValidation.ValidateResistanceModel, NtcOnLedSetValidation.CorrectResistanceModel, featureVersion, featureIdExtension)
        {
            // Ranges and defaults are set here, after the base has built the parameters; the
            // turn-off point is set on at 60 within 50 to 100, and the dim level is 80 within 0 to
            // 100. Resistancevalue and Betavalue keep the base's 0 to 65535.
            SetDefaultOfParameters();
        }

        /// <summary>
        /// Copy Constructor, creates a new instance of the <see cref="NtcOnLedSetViewModelData"/> class 
        /// from the passed view model.
        /// </summary>
        /// <param name="model">The concrete view model.</param>
        private NtcOnLedSetViewModelData(NtcOnLedSetViewModelData model)
            : base(model.FeatureId, model.ReadableName, NtcOnLedSetValidation.ValidateResistanceModel, NtcOnLedSetValidation.CorrectResistanceModel, model.FeatureVersion, model.FeatureIdExtension)
        {
            // The copy starts with enabling off and then takes every parameter from the source
            // through base.Copy, after the parameter dictionary has been built.
            HasEnabled = false;
            ShowAocWarning = model.ShowAocWarning;
            // Must run before base.Copy so the copied values have parameters to land in.
            InitializeParameterDictionary();
            base.Copy(model);
        }

        /// <summary>
        /// Gets the resistance start point.
        /// </summary>
        public Parameter<int> ResistanceStartDim
        {
            get
            {
                return Schedule.RStartDim;
            }
        }

        /// <summary>
        /// Gets the resistance stop point.
        /// </summary>
        public Parameter<int> ResistanceStopDim
        {
            get
            {
                return Schedule.RStopDim;
            }
        }

        /// <summary>
        /// Gets the dimlevel which should be used during the resistance measurement.
        /// </summary>
        public Parameter<int> DimLevel
        {
            get
            {
                return Schedule.DimLevel;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the aoc warning is shown or not.
        /// </summary>
        public bool ShowAocWarning { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            return new NtcOnLedSetViewModelData(this);
        }

        /// <summary>
        /// Equals the view model from device.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="compareEnable">If set to <c>true</c> [compare enable].</param>
        /// <param name="compareConfiguration">If set to <c>true</c> [compare configuration].</param>
        /// <returns></returns>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // Any other model type, or null, counts as unequal instead of throwing.
            NtcOnLedSetViewModelData concreteModel = other as NtcOnLedSetViewModelData;

            if (concreteModel == null)
            {
                return false;
            }

            bool result = true;

            // ShowAocWarning only takes part when the configuration is compared; otherwise only
            // the base and parameter checks decide.
            if (compareConfiguration)
            {
                result =
                    ShowAocWarning.Equals(concreteModel.ShowAocWarning);
            }

            // Each later check is combined with &=, so one mismatch anywhere keeps the result
            // false.
            result &= base.EqualsViewModelFromDevice(concreteModel, compareEnable, compareConfiguration);

            result &= base.EqualsWithParams(concreteModel, compareEnable, compareConfiguration);

            return result;
        }

        /// <summary>
        /// Copy the content of the targetModel to this concrete view model.
        /// </summary>
        /// <param name="model">The target model.</param>
        public override void Copy(FeatureViewModel model)
        {
            NtcOnLedSetViewModelData concreteModel = model as NtcOnLedSetViewModelData;

            if (concreteModel == null)
            {
                // Copy, unlike the equality checks, throws on a null or foreign model.
                throw new ArgumentException("Concrete Model was null!");
            }

            ShowAocWarning = concreteModel.ShowAocWarning;
            // Every parameter, Betavalue and Resistancevalue included, carries over from the source
            // model.
            base.Copy(model);

            // Raised last so listeners see the copied values.
            InvokeViewModelChanged(false);
        }

        /// <summary>
        /// Subscribes the events.
        /// </summary>
        public override void SubscribeEvents()
        {
            if (_subscribed)
            {
                return;
            }

            // Set before attaching, so a nested call during subscription returns early.
            _subscribed = true;
            Parameters[MTPIndoorParameters.Schedule].ParameterChanged += OnParameterChanged;
            Parameters[MTPIndoorParameters.MinValueDistance].ParameterChanged += OnParameterChanged;
        }

        /// <summary>
        /// Unsubscribes the events.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            if (!_subscribed)
            {
                return;
            }

            Parameters[MTPIndoorParameters.Schedule].ParameterChanged -= OnParameterChanged;
            Parameters[MTPIndoorParameters.MinValueDistance].ParameterChanged -= OnParameterChanged;
            _subscribed = false;
        }

        /// <summary>
        /// Compares what the parameters don't hold: the AOC warning flag.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public override bool ExtendedEquals(FeatureViewModel other)
        {
            NtcOnLedSetViewModelData concreteModel = other as NtcOnLedSetViewModelData;
            return concreteModel != null && ShowAocWarning.Equals(concreteModel.ShowAocWarning);
        }

        /// <summary>
        /// Has no subscriber; MinValueDistance changes go to OnParameterChanged.
        /// </summary>
        private void OnMinValueDistanceChanged(object sender, EventArgs e)
        {
            Validate();
            InvokePropertyChanged(MTPIndoorParameters.MinValueDistance);
        }

        private void OnParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
        {
            // Changes of the two properties compared here raise the Schedule notification without
            // a new validation run.
            if ((int)eventArgs.PropertyThatChanged != Constants.GetInt32(4)
                && (int)eventArgs.PropertyThatChanged != Constants.GetInt32(1))
            {
                // Handlers are detached while validating, because Validate sets Status and
                // StatusMessage on schedule parameters, which would raise ParameterChanged and
                // call back in here.
                UnsubscribeEvents();
                Validate();
                SubscribeEvents();
            }

            // Raised for every change, whether or not validation ran.
            InvokePropertyChanged(MTPIndoorParameters.Schedule);
        }

        private void SetDefaultOfParameters()
        {
            HasEnabled = false;
            ShowAocWarning = false;
            HasTurnOffPoint.Value = true;
            Schedule.RTurnOff.Min = 50;
            Schedule.RTurnOff.Max = 100;
            Schedule.RTurnOff.Value = 60;
            Schedule.DimLevel.Max = 100;
            Schedule.DimLevel.Min = 0;
            Schedule.DimLevel.Value = 80;
        }
    }
}
