/*
 * Holds the two parameters of the outdoor feature, a resistance choice and a dimming schedule, and
 * keeps their limits in line with the extension flag and the selected resistance. The constructor
 * builds the parameter dictionary, then derives the limits, then fills in defaults.
 * InitSelectedResistance recomputes the minimum start–stop gap and the maximum temperature from
 * the resistance and reapplies the limits. Validation and correction are handed to the static
 * schedule validators through the base delegates. Correction edits a Clone that is written back
 * with Copy, so both must carry the extension flag and MinValueDistance as well as the parameter
 * values.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using FeatureGenerics.Validator;

namespace FeatureMtpIndoor.Outdoor
{
    public class MTPOutdoorViewModelData : FeatureViewModel
    {
        private const int MIN_TEMPERATURE = 50;
        private bool _hasMTPExtend;
        /// <summary>
        /// Upper bound for the stop temperature. InitSelectedResistance resets it, and UpdateLimits
        /// also derives the start maximum from it.
        /// </summary>
        private int _maxTemperature = Constants.GetInt32(32);

        /// <summary>
        /// Smallest gap allowed between the start and stop temperatures. It sets the schedule
        /// limits and the validator's gap check, and Clone and Copy carry it over.
        /// </summary>
        public int MinValueDistance { get; set; } = Constants.GetInt32(6);
        public static readonly int RDIM_START = Constants.GetInt32(8);
        public static readonly int RDIM_STOP = Constants.GetInt32(9);
        
        #region Parameters collection
        public Parameter<int> SelectedResistance => (Parameter<int>)Parameters[MTPOutdoorParameters.SelectedResistance];
        public MTPOutdoorSchedule Schedule => (MTPOutdoorSchedule)Parameters[MTPOutdoorParameters.Schedule];
        #endregion

        public bool HasMTPExtend
        {
            get => _hasMTPExtend;
            set
            {
                // Returning on an unchanged value keeps the resistance limits and value from being
                // reset needlessly.
                if (_hasMTPExtend == value)
                {
                    return;
                }

                _hasMTPExtend = value;
                SelectedResistance.Max = _hasMTPExtend ? Constants.GetInt32(3) : Constants.GetInt32(0);
                SelectedResistance.Min = Constants.GetInt32(2);
                // Only switching the extension on forces a resistance value; switching it off
                // leaves the current value as it is.
                if (_hasMTPExtend)
                {
                    SelectedResistance.Value = Constants.GetInt32(3);
                }
            }
        }

        /// <summary>
        /// The clone is built by the copy constructor, so it carries the extension flag and
        /// MinValueDistance along with the parameter values.
        /// </summary>
        public override object Clone()
        {
            return new MTPOutdoorViewModelData(this);
        }

        #region Construction and destruction
        /// <summary>
        /// Constructor requires additional information about feature - readable name, feature version extension.
        /// FeatureId will be used for internal library logic.
        /// ReadableName will be displayed on UI so user can identify that he or she is looking at proper feature.
        /// FeatureVersion (default 1) is used to synchronize feature's configuration inside subsystems and assemblies.
        /// FeatureIdExtension may or may not exist - in this case feature doesn't support extensions at all.
        /// </summary>
        /// <param name="featureId">Feature Id.</param>
        /// <param name="readableName">Readable Name.</param>
        /// <param name="featureVersion">Feature version.</param>
        /// <param name="featureIdExtension">Feature Id extension.</param>
        public MTPOutdoorViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
                : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            // Validation and correction run through these delegates, which point at the static
            // schedule validators.
            ValidateModelDelegate = MtpScheduleValidators.ValidateSchedule;
            CorrectModelDelegate = MtpScheduleValidators.CorrectSchedule;

            // The dictionary must exist before UpdateLimits and SetDefaultValues, which reach both
            // parameters through it.
            InitializeParameterDictionary();
            UpdateLimits();
            SetDefaultValues();
        }

        // Private copy constructor required for Clone method.
        private MTPOutdoorViewModelData(MTPOutdoorViewModelData model)
                : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            ValidateModelDelegate = MtpScheduleValidators.ValidateSchedule;
            CorrectModelDelegate = MtpScheduleValidators.CorrectSchedule;

            InitializeParameterDictionary();
            // The field is set directly, not through HasMTPExtend, so the setter does not change
            // the resistance limits or value before the copy.
            _hasMTPExtend = model.HasMTPExtend;
            MinValueDistance = model.MinValueDistance;
            // base.Copy is called rather than this class's override, which would assign the two
            // fields again.
            base.Copy(model);
        }
        #endregion
		
		#region ViewModel methods
        /// <summary>
        /// Builds a new map from resistance value to display text on each call. The extended entry
        /// is present only while HasMTPExtend is set.
        /// </summary>
        public Dictionary<int, string> GetAvailableResistances()
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            dictionary.Add(Constants.GetInt32(2), Strings.ResourceText03);
            dictionary.Add(Constants.GetInt32(0), Strings.ResourceText04);
            if (HasMTPExtend)
            {
                dictionary.Add(Constants.GetInt32(3), Strings.ResourceText02);
            }
            return dictionary;
        }

        public string GetDisplayableSelectedResistanceName()
        {
            // The dictionary indexer throws KeyNotFoundException when the current value is not
            // among the available resistances, such as the extended value while the flag is off.
            return GetAvailableResistances()[SelectedResistance.Value];
        }

        /// <summary><see cref="FeatureViewModel.EqualsViewModelFromDevice(FeatureViewModel, bool, bool)"/></summary>
        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            var otherData = other as MTPOutdoorViewModelData;
            // Models of another type never match; otherwise the base EqualsWithParams does the
            // comparison.
            if (otherData == null) return false;

            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        // Called after resistance was changed.
        public void InitSelectedResistance()
        {
            // Derives MinValueDistance and the maximum temperature from the selected resistance,
            // then recomputes the limits. A value that matches none of the checks changes nothing.
            int selectedResistance = SelectedResistance.Value;
            if (selectedResistance == 0)
            {
                MinValueDistance = Constants.GetInt32(6);
                _maxTemperature = Constants.GetInt32(32);
                UpdateLimits();
                return;
            }

            if (SelectedResistance.Value == Constants.GetInt32(0))
            {
                MinValueDistance = _hasMTPExtend ? Constants.GetInt32(19) : Constants.GetInt32(6);
                _maxTemperature = _hasMTPExtend ? Constants.GetInt32(33) : Constants.GetInt32(32);
                UpdateLimits();
                return;
            }

            if (SelectedResistance.Value == Constants.GetInt32(3))
            {
                _maxTemperature = _hasMTPExtend ? Constants.GetInt32(33) : Constants.GetInt32(32);
                // For this resistance the start and stop temperatures are also overwritten with
                // fixed values before the limits are applied.
                Schedule.TempStopDim.Value = Constants.GetInt32(34);
                Schedule.TempStartDim.Value = Constants.GetInt32(35);
                UpdateLimits();
            }
        }
		
		/// <inheritdoc />
        /// <summary><see cref="FeatureViewModel.Copy(FeatureViewModel)"/></summary>
        public override void Copy(FeatureViewModel model)
        {
            MTPOutdoorViewModelData mtpOutdoorData = model as MTPOutdoorViewModelData;
            // Copying from any other view model type throws an ArgumentException before anything
            // changes.
            if (mtpOutdoorData == null) throw new System.ArgumentException("This cast is invalid (passed ViewModel must be of MTPOutdoorViewModelData type)");
            
            // The flag is written to the field, so the setter's resistance changes do not run
            // during the copy.
            _hasMTPExtend = mtpOutdoorData.HasMTPExtend;
            MinValueDistance = mtpOutdoorData.MinValueDistance;
            
            base.Copy(model);
        }
		
		/// <summary><see cref="FeatureViewModel.ExtendedEquals(FeatureViewModel)"/></summary>
        public override bool ExtendedEquals(FeatureViewModel other)
        {
            var otherData = other as MTPOutdoorViewModelData;
            if (otherData == null) return false;
            
            // Only the extension flag is compared; parameter values play no part here.
            return HasMTPExtend == otherData.HasMTPExtend;
        }
        
        /// <summary><see cref="FeatureViewModel.InitializeParameterDictionary()"/></summary>
        public sealed override void InitializeParameterDictionary()
        {
            // The method is sealed so the constructors' call cannot run a derived override. Each
            // call replaces Parameters with new default parameter objects.
            Parameters = new Dictionary<string, Parameter>{
                    { MTPOutdoorParameters.Schedule, new MTPOutdoorSchedule() },
                    { MTPOutdoorParameters.SelectedResistance, new Parameter<int>(MTPOutdoorParameters.SelectedResistance, Strings.ResourceText24) }
            };
        }
		#endregion

        #region Protected methods
        private void UpdateLimits()
        {
            // Start may range from its fixed minimum up to the maximum less MinValueDistance. Stop
            // may range from that minimum plus MinValueDistance up to the maximum. Every allowed
            // start therefore leaves room for a stop the required gap above it. For example, a
            // start minimum of 10, a maximum of 40 and a distance of 6 give start 10–34 and stop
            // 16–40.
            SelectedResistance.Max = _hasMTPExtend ? Constants.GetInt32(3) : Constants.GetInt32(0);
            SelectedResistance.Min = Constants.GetInt32(2);
            Schedule.TempStartDim.Min = Constants.GetInt32(36);
            Schedule.TempStartDim.Max = _maxTemperature - MinValueDistance;
            Schedule.TempStopDim.Min = Constants.GetInt32(36) + MinValueDistance;
            Schedule.TempStopDim.Max = _maxTemperature;
            Schedule.DimLevel.Min = Constants.GetInt32(19);
            Schedule.DimLevel.Max = Constants.GetInt32(11);
        }

        /// <summary>
        /// Sets predefined data on initialization.
        /// </summary>
        private void SetDefaultValues()
        {
            // The enable flag comes from comparing a constant with zero. The schedule then gets
            // its initial temperatures and dim level.
            _enabled = Constants.GetInt32(0) != 0;
            Schedule.TempStartDim.Value = Constants.GetInt32(37);
            Schedule.TempStopDim.Value = Constants.GetInt32(38);
            Schedule.DimLevel.Value = Constants.GetInt32(19);
        }
        #endregion
    }
}
