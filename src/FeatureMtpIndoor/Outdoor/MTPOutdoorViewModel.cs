using System;
using FeatureGenerics.ViewModel;

namespace FeatureMtpIndoor.Outdoor
{
    /// <summary>
    /// <para> ViewModel representing state of MTP Outdoor feature. </para>
    /// <para>
    ///     Constructor requires additional information about feature - readable name, feature version extension.
    ///     FeatureId will be used for internal library logic.
    ///     ReadableName will be displayed on UI so user can identify that he or she is looking at proper feature.
    ///     FeatureVersion (default 1) is used to synchronize feature's configuration inside subsystems and assemblies.
    ///     FeatureIdExtension may or may not exist - in this case feature doesn't support extensions at all.
    /// </para>
    /// </summary>
    public sealed class MTPOutdoorViewModel : MTPOutdoorViewModelData
    {
        #region Construction and destruction
        /// <summary>
        /// Subscribes only after the base constructor has built the parameter dictionary, so both
        /// handlers attach to the parameters this instance owns.
        /// </summary>
        public MTPOutdoorViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            SubscribeEvents();
        }
        #endregion
		
		#region Overridden methods
        /// <inheritdoc />
        /// <summary><see cref="FeatureViewModel.Copy(FeatureViewModel)"/></summary>
        public override void Copy(FeatureViewModel model)
        {
            // Detaching first means the parameter writes made by base.Copy fire neither handler,
            // so no validation or PropertyChanged runs against a half-copied state.
            UnsubscribeEvents(); // we don't want to send multiple ViewModelChanged events
            
            base.Copy(model);
            
            SubscribeEvents();
            // Handlers are attached again before this single notification, so changes made after
            // the copy are tracked again.
            InvokeViewModelChanged(false); // here we DO send one ViewModelChanged event!
        }

        /// <inheritdoc />
        /// <summary><see cref="MTPOutdoorViewModelData.SubscribeEvents"/></summary>
        public override void SubscribeEvents()
        {
            // Attach and detach must name the same parameters and handlers. Otherwise a copy
            // leaves a handler attached twice or never detaches it.
            Parameters[MTPOutdoorParameters.SelectedResistance].ParameterChanged += OnSelectedResistanceChangedHandler;
            Parameters[MTPOutdoorParameters.Schedule].ParameterChanged += OnScheduleChangedHandler;
        }

        /// <inheritdoc />
        /// <summary><see cref="MTPOutdoorViewModelData.UnsubscribeEvents"/></summary>
        public override void UnsubscribeEvents()
        {
            Parameters[MTPOutdoorParameters.SelectedResistance].ParameterChanged -= OnSelectedResistanceChangedHandler;
            Parameters[MTPOutdoorParameters.Schedule].ParameterChanged -= OnScheduleChangedHandler;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Event handler for changes receiving via underlying parameters.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="eventArgs">Arguments.</param>
        private void OnSelectedResistanceChangedHandler(object sender, EventArgs eventArgs)
        {
            // Limits are rebuilt for the new probe before ValidateAndCorrect, so start and stop
            // are clipped against that probe's range and not the previous one's.
            InitSelectedResistance();
            ValidateAndCorrect();
            InvokePropertyChanged(MTPOutdoorParameters.SelectedResistance);
        }

        /// <summary>
        /// Event handler for changes receiving via underlying parameters.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Arguments.</param>
        private void OnScheduleChangedHandler(object sender, EventArgs e)
        {
            // A schedule edit keeps the current limits and only validates and corrects against
            // them.
            ValidateAndCorrect();
            InvokePropertyChanged(MTPOutdoorParameters.Schedule);
        }
        #endregion
    }
}
