/*
 * Sealed MTP Lite view model that keeps its event subscriptions attached except while another
 * model's state is copied into it.
 */
namespace FeatureMtpIndoor.Lite
{
    public sealed class MTPLiteViewModel : MTPLiteViewModelData
    {
        public MTPLiteViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            this.SubscribeEvents();
        }

        public override void Copy(FeatureGenerics.ViewModel.FeatureViewModel model)
        {
            // The base copy runs its own change notification while these subscriptions are
            // detached.
            this.UnsubscribeEvents();
            base.Copy(model);
            this.SubscribeEvents();

            this.InvokeViewModelChanged(false);
        }
    }
}
