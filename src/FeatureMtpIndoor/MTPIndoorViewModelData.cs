using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using FeatureGenerics.Validator;

namespace FeatureMtpIndoor
{
    /// <summary>
    /// The settings of the MTP indoor feature: the schedule's thresholds in ohms of the NTC, the NTC
    /// (one of AvailableResistances, or its beta value and resistance) and what the driver offers.
    /// </summary>
    public class MTPIndoorViewModelData : FeatureViewModel
    {
        /// <summary>
        /// The NTCs that a model can select.
        /// </summary>
        public enum NtcOptions
        {
            Custom,
            Ntc1,
            Ntc2,
            Ntc3
        }

        /// <summary>
        /// The defaults: an NTC of beta 3895 and 47000 ohms at 25 degrees C, dimming from 115 to
        /// 125 degrees C (2263 and 1757 ohms) to half the light, and turning off at 135 (1390 ohms).
        /// </summary>
        private const int DEFAULT_BETA_VALUE = 3895;
        private const int DEFAULT_RESISTANCE_VALUE = 47000;
        private const int DEFAULT_TURN_OFF = 1390;
        private const int DEFAULT_DIM_LEVEL = 50;
        private const int DEFAULT_MIN_VALUE_DISTANCE = 5;

        public MTPIndoorViewModelData(string featureId, string readableName, ViewModelValidator.ValidateModel modelValidator, ViewModelValidator.CorrectModel modelCorrector, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            ValidateModelDelegate = modelValidator;
            CorrectModelDelegate = modelCorrector;
            InitializeParameterDictionary();

            BetaValue.Value = DEFAULT_BETA_VALUE;
            ResistanceValue.Value = DEFAULT_RESISTANCE_VALUE;
            MinValueDistance.Value = DEFAULT_MIN_VALUE_DISTANCE;
            Schedule.RStartDim.Value = Constants.GetInt32(8);
            Schedule.RStopDim.Value = Constants.GetInt32(9);
            Schedule.RTurnOff.Value = DEFAULT_TURN_OFF;
            Schedule.DimLevel.Value = DEFAULT_DIM_LEVEL;

            // Without the driver's NTCs the model's own beta value and resistance are the one
            // choice, so that a model can be written and saved.
            AvailableResistances = new List<MtpIndoorResistance>
            {
                new MtpIndoorResistance(NtcOptions.Custom, BetaValue.Value, ResistanceValue.Value, 0, false)
            };
            InitMinMaxDefaults();
        }

        private MTPIndoorViewModelData(MTPIndoorViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            ValidateModelDelegate = model.ValidateModelDelegate;
            CorrectModelDelegate = model.CorrectModelDelegate;
            InitializeParameterDictionary();
            Copy(model);
        }

        public MTPIndoorSchedule Schedule => (MTPIndoorSchedule)Parameters[MTPIndoorParameters.Schedule];

        public Parameter<int> BetaValue => (Parameter<int>)Parameters[MTPIndoorParameters.Betavalue];

        public Parameter<int> ResistanceValue => (Parameter<int>)Parameters[MTPIndoorParameters.Resistancevalue];

        public Parameter<int> MinValueDistance => (Parameter<int>)Parameters[MTPIndoorParameters.MinValueDistance];

        public Parameter<bool> HasTurnOffPoint => (Parameter<bool>)Parameters[MTPIndoorParameters.HasTurnOffPoint];

        public Parameter<bool> LightEnginesEnabled => (Parameter<bool>)Parameters[MTPIndoorParameters.LedLightEnginesEnabled];

        /// <summary>
        /// The index of the selected NTC in AvailableResistances.
        /// </summary>
        public Parameter<int> SelectedResistanceIndex => (Parameter<int>)Parameters[MTPIndoorParameters.SelectedResistance];

        public bool HasLedLightEngines { get; set; }

        public List<MtpIndoorResistance> AvailableResistances { get; set; }

        public override object Clone()
        {
            return new MTPIndoorViewModelData(this);
        }

        public override void Copy(FeatureViewModel model)
        {
            var other = (MTPIndoorViewModelData)model;
            HasLedLightEngines = other.HasLedLightEngines;
            AvailableResistances = new List<MtpIndoorResistance>(other.AvailableResistances);
            base.Copy(model);
        }

        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return other is MTPIndoorViewModelData && EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        public override void InitializeParameterDictionary()
        {
            Parameters = new Dictionary<string, Parameter>
            {
                { MTPIndoorParameters.Schedule, new MTPIndoorSchedule() },
                { MTPIndoorParameters.Betavalue, new Parameter<int>(MTPIndoorParameters.Betavalue, MTPIndoorParameters.Betavalue) { Min = Constants.GetInt32(2), Max = Constants.GetInt32(25) } },
                { MTPIndoorParameters.Resistancevalue, new Parameter<int>(MTPIndoorParameters.Resistancevalue, MTPIndoorParameters.Resistancevalue) { Min = Constants.GetInt32(2), Max = Constants.GetInt32(25), Unit = FeatureGenerics.FeatureGenericStrings.ViewModel_Ohm } },
                { MTPIndoorParameters.MinValueDistance, new Parameter<int>(MTPIndoorParameters.MinValueDistance, MTPIndoorParameters.MinValueDistance) },
                { MTPIndoorParameters.HasTurnOffPoint, new Parameter<bool>(MTPIndoorParameters.HasTurnOffPoint, MTPIndoorParameters.HasTurnOffPoint) },
                { MTPIndoorParameters.LedLightEnginesEnabled, new Parameter<bool>(MTPIndoorParameters.LedLightEnginesEnabled, MTPIndoorParameters.LedLightEnginesEnabled) },
                { MTPIndoorParameters.SelectedResistance, new Parameter<int>(MTPIndoorParameters.SelectedResistance, MTPIndoorParameters.SelectedResistance) },
            };
            Schedule.DimLevel.Min = Constants.GetInt32(2);
            Schedule.DimLevel.Max = Constants.GetInt32(11);
        }

        /// <summary>
        /// Sets the thresholds' limits from the selected NTC. An editable NTC first takes the
        /// model's beta value and resistance.
        /// </summary>
        internal void InitMinMaxDefaults()
        {
            var index = SelectedResistanceIndex.Value;
            if (index >= 0 && index < AvailableResistances.Count && !AvailableResistances[index].ReadOnly)
            {
                AvailableResistances[index].BetaValue = BetaValue.Value;
                AvailableResistances[index].ResistanceValue = ResistanceValue.Value;
            }

            MtpIndoorResistanceHelper.ApplyResistanceLimits(Schedule, MtpIndoorResistanceHelper.BuildResistanceFromModel(this));
        }
    }
}
