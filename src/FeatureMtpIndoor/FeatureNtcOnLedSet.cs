/*
 * Reuses the MTP indoor plugin for the NtcOnLedSet feature. It overrides the id, view model, data
 * handler and property binding so they use FeatureSet.NtcOnLedSet, NtcOnLedSetViewModel and
 * NtcOnLedSetBinder. It inherits GetScript unchanged, so it serves the same five scripts as the
 * indoor plugin.
 */
using global::FeatureMtpIndoor.NtcOnLedSet;

using Utility;

namespace FeatureMtpIndoor
{
    using FeatureGenerics.DataHandler;

    using FeatureGenerics.Interfaces;

    public class FeatureNtcOnLedSet : global::FeatureMtpIndoor.FeatureMtpIndoor
    {
        public override string FeatureId => FeatureSet.NtcOnLedSet.FeatureId;

        public override FeatureDataHandlerBase GetDataHandler(
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            IFeatures featureSet,
            PrivilegesData privilegesData = null)
        {
            // The handler is the indoor one, given the NtcOnLedSet feature set. Because the cast
            // is to MTPIndoorViewModel, the view model reaches the handler only if
            // NtcOnLedSetViewModel is assignable to that type; otherwise null is passed.
            return new MtpIndoorDataHandler(viewModel as MTPIndoorViewModel, FeatureSet.NtcOnLedSet);
        }

        public override FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(
            int featureVersion,
            string featureId,
            string readableName,
            object specialParametersObject = null)
        {
            // The featureId and readableName arguments are ignored; the validator callbacks the
            // indoor view model receives are not passed here.
            return new NtcOnLedSetViewModel(
                FeatureSet.NtcOnLedSet.FeatureId,
                FeatureSet.NtcOnLedSet.ShortName,
                featureVersion);
        }

        public override void InitializeViewModel(
            DeviceLayerInterface.IDeviceProperties properties,
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            NetworkLayout.NetworkNode readNode = null)
        {
            // Replaces MtpIndoorPropertyMapper with NtcOnLedSetBinder; readNode is unused.
            NtcOnLedSetBinder.ApplyDeviceProperties(properties, viewModel);
        }
    }
}
