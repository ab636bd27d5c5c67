/*
 * Connects the MTP outdoor feature to the feature framework. GetViewModel creates an
 * MTPOutdoorViewModel with FeatureSet.MtpOutdoor's id and short name, and InitializeViewModel
 * fills it through MtpOutdoorPropertyMapper. GetDataHandler wraps that view model in an
 * MtpOutdoorDataHandler, and GetScript returns the one MtpOutdoorScript bound to the caller's
 * communication manager. No member is virtual.
 */
using FeatureGenerics.DataHandler;

using FeatureGenerics.Interfaces;

using global::FeatureMtpIndoor.Outdoor;
using Utility;

namespace FeatureMtpIndoor
{
    public class FeatureMtpOutdoor : IFeaturePlugin
    {
        public string FeatureId => FeatureSet.MtpOutdoor.FeatureId;

        public FeatureDataHandlerBase GetDataHandler(
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            IFeatures featureSet,
            PrivilegesData privilegesData = null)
        {
            // The as cast gives null when the view model is not an MTPOutdoorViewModel; featureSet
            // and privilegesData are ignored.
            return new MtpOutdoorDataHandler(viewModel as MTPOutdoorViewModel);
        }

        public FeatureGenerics.Scripts.FeatureScript GetScript(
            string scriptId,
            CommLayer.ICommunicationManager commManager,
            object specialParametersObject = null)
        {
            if (scriptId == Encryption.DecryptString("7M0AzZCNqmQ6VoyESvjQy6lQfuI/DO8eWwbriL/4y8Q="))
            {
                return new MtpOutdoorScript(commManager);
            }

            // Unknown identifiers give null rather than an exception.
            return null;
        }

        public FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(
            int featureVersion,
            string featureId,
            string readableName,
            object specialParametersObject = null)
        {
            // The featureId and readableName arguments are ignored; only featureVersion comes from
            // the caller.
            var viewModel = new MTPOutdoorViewModel(
                FeatureSet.MtpOutdoor.FeatureId,
                FeatureSet.MtpOutdoor.ShortName,
                featureVersion);

            return viewModel;
        }


        public void InitializeViewModel(
            DeviceLayerInterface.IDeviceProperties properties,
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            NetworkLayout.NetworkNode readNode = null)
        {
            // readNode is not used when mapping properties.
            MtpOutdoorPropertyMapper.MapDeviceProperties(properties, viewModel);
        }
    }
}
