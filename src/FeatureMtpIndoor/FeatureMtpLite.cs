/*
 * Connects the MTP lite feature to the feature framework. GetViewModel creates an MTPLiteViewModel
 * tagged with FeatureSet.MtpLite's id and short name, GetDataHandler wraps it in an
 * MtpLiteDataHandler, and GetScript offers a single MtpLiteScript. Unlike the indoor plugin, no
 * member is virtual and no device properties are copied into the view model.
 */
using FeatureGenerics.DataHandler;

using FeatureGenerics.Interfaces;

using global::FeatureMtpIndoor.Lite;
using Utility;

namespace FeatureMtpIndoor
{
    public class FeatureMtpLite : IFeaturePlugin
    {
        public string FeatureId => FeatureSet.MtpLite.FeatureId;

        public FeatureDataHandlerBase GetDataHandler(
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            IFeatures featureSet,
            PrivilegesData privilegesData = null)
        {
            // The as cast gives null for any other view model type; featureSet and privilegesData
            // are not used.
            return new MtpLiteDataHandler(viewModel as MTPLiteViewModel);
        }

        public FeatureGenerics.Scripts.FeatureScript GetScript(
            string scriptId,
            CommLayer.ICommunicationManager commManager,
            object specialParametersObject = null)
        {
            if (scriptId == Encryption.DecryptString("LMne14jfes4Kf99XsojU0KlQfuI/DO8eWwbriL/4y8Q="))
            {
                return new MtpLiteScript(commManager);
            }

            // Any identifier other than the single decrypted constant gives null, which callers
            // must handle.
            return null;
        }

        public FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(
            int featureVersion,
            string featureId,
            string readableName,
            object specialParametersObject = null)
        {
            // The featureId and readableName arguments are ignored in favour of
            // FeatureSet.MtpLite's values.
            var viewModel = new MTPLiteViewModel(
                FeatureSet.MtpLite.FeatureId,
                FeatureSet.MtpLite.ShortName,
                featureVersion);

            return viewModel;
        }


        /// <summary>
        /// The body is empty, so a lite view model keeps only what its constructor set.
        /// </summary>
        public void InitializeViewModel(
            DeviceLayerInterface.IDeviceProperties properties,
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            NetworkLayout.NetworkNode readNode = null)
        {
        }
    }
}
