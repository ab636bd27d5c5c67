/*
 * Keeps an indoor MTP feature model consistent by reacting to changes on seven of its parameters.
 * Each handler reruns ValidateAndCorrect, some also rebuild dependent ranges and defaults with
 * InitMinMaxDefaults, and then it raises a property change for its own parameter. SubscribeEvents
 * and UnsubscribeEvents attach and detach all seven handlers as one set, and the shared
 * _subscribed flag keeps the set from being attached twice. Handlers that may rewrite parameters,
 * and Copy, detach the set first and reattach it afterwards.
 */
using System;
using FeatureGenerics.ViewModel;
using FeatureGenerics.Validator;

namespace FeatureMtpIndoor
{
    public class MTPIndoorViewModel : MTPIndoorViewModelData
    {
        /// <summary>
        /// True while all seven handlers are attached; it keeps += and -= in step, so a repeated
        /// SubscribeEvents cannot attach a handler twice and run it twice per change.
        /// </summary>
        private bool _subscribed;

        public MTPIndoorViewModel( string featureId, string readableName, ViewModelValidator.ValidateModel modelValidator, ViewModelValidator.CorrectModel modelCorrector, int featureVersion = 1, int? featureIdExtension = null )
            : base( featureId, readableName, modelValidator, modelCorrector, featureVersion, featureIdExtension )
        {
            // Needs the base constructor to have filled Parameters with all seven keys that
            // SubscribeEvents indexes.
            SubscribeEvents();
        }

        public override void Copy(FeatureViewModel model)
        {
            // Detaching before base.Copy stops the copy from firing one handler per changed
            // parameter; after reattaching, the single InvokeViewModelChanged reports the whole
            // copy at once.
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();
            InvokeViewModelChanged(false);
        }

        public override void SubscribeEvents()
        {
            if (_subscribed) return;
            Parameters[MTPIndoorParameters.Schedule].ParameterChanged += ScheduleChanged;
            Parameters[MTPIndoorParameters.Betavalue].ParameterChanged += BetavalueChanged;
            Parameters[MTPIndoorParameters.Resistancevalue].ParameterChanged += ResistancevalueChanged;
            Parameters[MTPIndoorParameters.MinValueDistance].ParameterChanged += MinValueDistanceChanged;
            Parameters[MTPIndoorParameters.HasTurnOffPoint].ParameterChanged += HasTurnOffPointChanged;
            Parameters[MTPIndoorParameters.LedLightEnginesEnabled].ParameterChanged += LedLightEnginesEnabledChanged;
            Parameters[MTPIndoorParameters.SelectedResistance].ParameterChanged += SelectedResistanceChanged;
            _subscribed=true;
        }

        public override void UnsubscribeEvents()
        {
            if (!_subscribed) return;
            Parameters[MTPIndoorParameters.Schedule].ParameterChanged -= ScheduleChanged;
            Parameters[MTPIndoorParameters.Betavalue].ParameterChanged -= BetavalueChanged;
            Parameters[MTPIndoorParameters.Resistancevalue].ParameterChanged -= ResistancevalueChanged;
            Parameters[MTPIndoorParameters.MinValueDistance].ParameterChanged -= MinValueDistanceChanged;
            Parameters[MTPIndoorParameters.HasTurnOffPoint].ParameterChanged -= HasTurnOffPointChanged;
            Parameters[MTPIndoorParameters.LedLightEnginesEnabled].ParameterChanged -= LedLightEnginesEnabledChanged;
            Parameters[MTPIndoorParameters.SelectedResistance].ParameterChanged -= SelectedResistanceChanged;
            _subscribed = false;
        }

        private void MinValueDistanceChanged(Object sender, EventArgs e)
        {
            // Handlers stay attached here, so if ValidateAndCorrect changes one of the seven
            // parameters and that raises ParameterChanged, that parameter's handler runs nested
            // inside this one.
            ValidateAndCorrect();
            InvokePropertyChanged(MTPIndoorParameters.MinValueDistance);
        }

        private void ResistancevalueChanged(object sender, EventArgs eventArgs)
        {

			//unsubscribe events
            UnsubscribeEvents();

            // validate and correct min max and default values
            ValidateAndCorrect();

            // update automatic dependent ranges and defaults
            InitMinMaxDefaults();

            //subscribe events
            SubscribeEvents();

            //raise event
            InvokePropertyChanged(MTPIndoorParameters.Resistancevalue);
        }

        private void BetavalueChanged(object sender, EventArgs eventArgs)
        {

			//unsubscribe events
            UnsubscribeEvents();

            // validate and correct min max and default values
            ValidateAndCorrect();

            // Runs after ValidateAndCorrect, so dependent ranges and defaults are built from the
            // state that correction leaves; SelectedResistanceChanged uses the opposite order.
            InitMinMaxDefaults();

            // subscribe events
            SubscribeEvents();

			//raise event
            InvokePropertyChanged(MTPIndoorParameters.Betavalue);
        }

        private void ScheduleChanged(object sender, System.EventArgs eventArgs)
        {
            // Same pattern as MinValueDistanceChanged, with handlers left attached during
            // correction.
            ValidateAndCorrect();
            InvokePropertyChanged(MTPIndoorParameters.Schedule);
        }

        private void HasTurnOffPointChanged(object sender, EventArgs eventArgs)
        {

            ValidateAndCorrect();

            InvokePropertyChanged(MTPIndoorParameters.HasTurnOffPoint);
        }

        private void LedLightEnginesEnabledChanged(object sender, EventArgs eventArgs)
        {
            // Triggers only validation, not InitMinMaxDefaults, but still detaches the set so
            // corrections raise no handler calls until SubscribeEvents runs again.
            UnsubscribeEvents();

            //validate and correct
            ValidateAndCorrect();

            // subscribe events
            SubscribeEvents();

            //raise event
            InvokePropertyChanged(MTPIndoorParameters.LedLightEnginesEnabled);
        }

        private void SelectedResistanceChanged(object sender, EventArgs e)
        {
            // The order is the reverse of BetavalueChanged and ResistancevalueChanged, so the
            // ranges that InitMinMaxDefaults rebuilds are checked and corrected in the same pass.
            UnsubscribeEvents();

            // update automatic dependent ranges and defaults
            InitMinMaxDefaults();

            // validate and correct automatic changed ranges and defaults
            ValidateAndCorrect();

            //subscribe events
            SubscribeEvents();

            //raise event
            InvokePropertyChanged(MTPIndoorParameters.SelectedResistance);
        }
    }
}
