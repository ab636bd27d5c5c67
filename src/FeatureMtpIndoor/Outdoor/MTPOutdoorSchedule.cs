using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics;
using FeatureGenerics.ViewModel;

namespace FeatureMtpIndoor.Outdoor
{
    /// <summary>
    /// Contains all the parameters for an individual schedule trigger for the Multi Tap Outdoor feature.
    /// </summary>
    public class MTPOutdoorSchedule : Parameter
    {
        #region Parameters

        /// <summary>
        /// Keyed by the names from MTPOutdoorParameters; IsValid, Equals, Clip, Validate and
        /// Serialize all work through this dictionary, so a parameter left out of it is skipped by
        /// every one of them.
        /// </summary>
        private readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();
        private readonly Parameter<int> _tempStartDim = new Parameter<int>(MTPOutdoorParameters.TempStartDim, Strings.ResourceText25) { Unit = FeatureGenericStrings.ViewModel_Ohm };
        private readonly Parameter<int> _tempStopDim = new Parameter<int>(MTPOutdoorParameters.TempStopDim, Strings.ResourceText26) { Unit = FeatureGenericStrings.ViewModel_Ohm };
        private readonly Parameter<int> _dimLevel = new Parameter<int>(MTPOutdoorParameters.DimLevel, Strings.ResourceText22) { Unit = FeatureGenericStrings.ViewModel_Percentage };

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MTPOutdoorSchedule"/> class.
        /// </summary>
        public MTPOutdoorSchedule()
            : base(Strings.ResourceText23, string.Empty)
        {
            // The dictionary must be filled before subscribing, because
            // SubscribeToParameterChanges walks the dictionary and would attach to nothing if it
            // were still empty.
            SetupParametersDictionary();
            SubscribeToParameterChanges();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MTPOutdoorSchedule"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="schedule"> The schedule to copy the values from. </param>
        public MTPOutdoorSchedule(MTPOutdoorSchedule schedule)
            : base(schedule.Name, string.Empty)
        {
            // The dictionary is still empty here, so this unsubscribe touches no parameter.
            UnsubscribeFromParameterChanges();

            // Each sub-parameter is cloned rather than shared, so later edits to the copy never
            // reach the source schedule. A null schedule throws in the base call before reaching
            // this line.
            _tempStartDim = (Parameter<int>)schedule.TempStartDim.Clone();
            _tempStopDim = (Parameter<int>)schedule.TempStopDim.Clone();
            _dimLevel = (Parameter<int>)schedule.DimLevel.Clone();

            // Field initializers have already built fresh parameters; they are replaced by the
            // clones before the dictionary is built, so the dictionary holds only the clones.
            SetupParametersDictionary();
            SubscribeToParameterChanges();
        }

        #region Properties

        /// <summary> Gets the Temp start temperature value. </summary>
        public Parameter<int> TempStartDim => _tempStartDim;

        /// <summary> Gets the Temp Stop temperature value. </summary>
        public Parameter<int> TempStopDim => _tempStopDim;

        /// <summary> Gets the dimming level value. </summary>
        public Parameter<int> DimLevel => _dimLevel;

        /// <summary> Gets a value indicating whether this parameter is valid. </summary>
        public override bool IsValid
        {
            get
            {
                var valid = true;
                foreach (var parameter in _parameters.Values)
                {
                    // Every parameter is checked with no early exit; one invalid parameter makes
                    // the whole schedule invalid.
                    valid &= parameter.IsValid;
                }

                return valid;
            }
        }

        /// <summary> Gets the backing parameters storage dictionary. </summary>
        internal Dictionary<string, Parameter> Parameters => _parameters;

        #endregion

        #region Overrides

        /// <summary>
        /// Equality test on values for IParameter.
        /// </summary>
        /// <param name="other">IParameter to test against.</param>
        /// <returns>Value indicating whether this is an equivalent instance to other.</returns>
        public override bool Equals(Parameter other)
        {
            var otherParam = other as MTPOutdoorSchedule;

            if (otherParam == null)
            {
                return false;
            }

            var res = true;
            foreach (var kvp in _parameters)
            {
                // Relies on both schedules having the same dictionary keys, which holds because
                // every instance fills its dictionary through SetupParametersDictionary.
                res &= kvp.Value.Equals(otherParam.Parameters[kvp.Key]);
            }

            return res;
        }

        /// <summary>
        /// Copy the values in the other into this instance's parameter collection.
        /// </summary>
        /// <param name="schedule"> The parameter to copy from. </param>
        public void CopyValues(MTPOutdoorSchedule schedule)
        {
            // Detaching first keeps the three assignments from raising three separate change
            // events; one Value event is raised once all values are in place.
            UnsubscribeFromParameterChanges();

            TempStartDim.Value = schedule.TempStartDim.Value;
            TempStopDim.Value = schedule.TempStopDim.Value;
            DimLevel.Value = schedule.DimLevel.Value;

            SubscribeToParameterChanges();

            InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Value);
        }

        /// <summary>
        /// Writes values of this instance as human-readable info.
        /// </summary>
        /// <returns>Human-readable value.</returns>
        public override string ToString()
        {
            var returnString = string.Empty;
            returnString += $"{TempStartDim.Name}: {TempStartDim.Value}{Environment.NewLine}";
            returnString += $"{TempStopDim.Name}: {TempStopDim.Value}{Environment.NewLine}";
            returnString += $"{DimLevel.Name}: {DimLevel.Value}{Environment.NewLine}";

            return returnString;
        }

        /// <summary>
        /// Clone this Parameter
        /// </summary>
        /// <returns>Cloned parameter.</returns>
        public override object Clone()
        {
            return new MTPOutdoorSchedule(this);
        }

        /// <summary>
        /// Copy the sub-parameters and the status from the passed in parameter.
        /// </summary>
        /// <param name="other">The parameter being copied.</param>
        public override void Copy(Parameter other)
        {
            // A hard cast: an argument of any other type throws InvalidCastException instead of
            // returning quietly.
            var mtpOutdoorSchedule = (MTPOutdoorSchedule)other;

            // Unlike CopyValues, this raises no change event of its own once copying is done.
            UnsubscribeFromParameterChanges();

            TempStartDim.Copy(mtpOutdoorSchedule.TempStartDim);
            TempStopDim.Copy(mtpOutdoorSchedule.TempStopDim);
            DimLevel.Copy(mtpOutdoorSchedule.DimLevel);

            Status = mtpOutdoorSchedule.Status;
            StatusMessage = mtpOutdoorSchedule.StatusMessage;

            SubscribeToParameterChanges();
        }

        /// <summary>
        /// Clip the parameter values according to its properties.
        /// </summary>
        public override void Clip()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.Clip();
            }

            // Status and message are recomputed after clipping, so they describe the clipped
            // values and not the earlier state.
            _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
        }

        /// <summary>
        /// Perform validation on the sub-parameters contained.
        /// </summary>
        public override void Validate()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.Validate();
            }

            // Combines the sub-parameter statuses into this schedule's status and message, in the
            // same way as Clip.
            _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
        }

        /// <summary>Serializes the current parameter to a propagation friendly representation.
        /// An object consists of a wrapper and its value. If the value is of a custom type that
        /// contains more sub-parameters, the value will be another SerializedFeatureItemData.</summary>
        /// <returns>The serialized current feature.</returns>
        public override SerializedFeatureItemData Serialize()
        {
            // Serialized entries follow the dictionary's enumeration order, which for these three
            // adds with no removals is DimLevel, TempStartDim, TempStopDim.
            var serializedData = new SerializedFeatureItemData(ReadableName, string.Empty, string.Empty, null);
            foreach (var param in _parameters.Values)
            {
                serializedData.ItemValues.Add(param.Serialize());
            }

            return serializedData;
        }
        #endregion

        #region Privates

        /// <summary> Subscribe to parameter change events. </summary>
        private void SubscribeToParameterChanges()
        {
            foreach (var parameter in _parameters.Values)
            {
                // Forwards each sub-parameter change to this schedule's listeners; the matching
                // unsubscribe must use the same handler for removal to take effect.
                parameter.ParameterChanged += OnParameterChanged;
            }
        }

        /// <summary> Unsubscribe from parameter change events. </summary>
        private void UnsubscribeFromParameterChanges()
        {
            foreach (var parameter in _parameters.Values)
            {
                parameter.ParameterChanged -= OnParameterChanged;
            }
        }

        /// <summary>
        /// Invokes this event whenever a parameter changes.
        /// </summary>
        /// <param name="sender">The parameter that raised the event.</param>
        /// <param name="eventArgs">The event data, passed on unchanged.</param>
        private void OnParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
        {
            InvokeParameterChanged(eventArgs.PropertyThatChanged);
        }

        /// <summary> Setup the backing parameter storage dictionary. </summary>
        private void SetupParametersDictionary()
        {
            // Add throws on a duplicate key, so this must run only once per instance, as both
            // constructors do.
            _parameters.Add(MTPOutdoorParameters.DimLevel, _dimLevel);
            _parameters.Add(MTPOutdoorParameters.TempStartDim, _tempStartDim);
            _parameters.Add(MTPOutdoorParameters.TempStopDim, _tempStopDim);
        }
        #endregion
    }
}
