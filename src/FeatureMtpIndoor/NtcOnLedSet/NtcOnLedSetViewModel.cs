namespace FeatureMtpIndoor.NtcOnLedSet
{
    /// <summary>
    /// The ViewModel of the NtcOnLedSet Feature
    /// </summary>
    public sealed class NtcOnLedSetViewModel : NtcOnLedSetViewModelData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NtcOnLedSetViewModelData" /> class.
        /// </summary>
        /// <param name="featureId">The feature id.</param>
        /// <param name="readableName">The name shown to users.</param>
        /// <param name="featureVersion">The feature version (optional).</param>
        /// <param name="featureIdExtension">The featureId extension (optional).</param>
        public NtcOnLedSetViewModel(string featureId, string readableName, int featureVersion = 1,
            int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            // Only this derived type attaches the handlers at construction; the base class and its
            // clones start without them.
            SubscribeEvents();
        }

        /// <summary>
        /// Copy the content of the model to this concrete view model.
        /// </summary>
        /// <param name="model">The viewModel.</param>
        public override void Copy(FeatureGenerics.ViewModel.FeatureViewModel model)
        {
            // Detaching first keeps the many parameter writes in base.Copy from each starting a
            // validation run; the handlers are reattached afterwards and one change notification
            // follows.
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();
            InvokeViewModelChanged(false);
        }
    }
}
