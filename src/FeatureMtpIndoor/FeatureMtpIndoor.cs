/*
 * Connects the MTP indoor feature to the feature framework. GetViewModel builds an
 * MTPIndoorViewModel that carries MtpIndoorDimensionValidator's process and apply callbacks, and
 * InitializeViewModel fills it from device properties through MtpIndoorPropertyMapper.
 * GetDataHandler wraps the view model in an MtpIndoorDataHandler, and GetScript maps script
 * identifiers to script objects that share the caller's communication manager. Every member except
 * GetScript is virtual, so a derived plugin such as FeatureNtcOnLedSet can replace the feature
 * set, view model and property binding while inheriting the same script lookup.
 */
namespace FeatureMtpIndoor
{
    using Utility;

    public class FeatureMtpIndoor : FeatureGenerics.Interfaces.IFeaturePlugin
    {
        public virtual string FeatureId => FeatureSet.MtpIndoor.FeatureId;

        public virtual FeatureGenerics.DataHandler.FeatureDataHandlerBase GetDataHandler(
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            IFeatures featureSet,
            FeatureGenerics.DataHandler.PrivilegesData privilegesData = null)
        {
            // The as cast gives null for any view model that is not an MTPIndoorViewModel, so
            // callers should pass the object GetViewModel created. FeatureSet.MtpIndoor is used no
            // matter what featureSet holds, and privilegesData is ignored.
            return new MtpIndoorDataHandler(viewModel as MTPIndoorViewModel, FeatureSet.MtpIndoor);
        }

        public FeatureGenerics.Scripts.FeatureScript GetScript(string scriptId, CommLayer.ICommunicationManager commManager, object specialParametersObject = null)
        {
            // Each branch compares scriptId by ordinal string equality with one decrypted constant
            // and returns the first match. Every call decrypts again until a branch matches.
            if (scriptId == Encryption.DecryptString("CFHXtq8pPOz6Wn7qKgMywZlQfuI/DO8eWwbriL/4y8Q="))
            {
                return new DimmingDeviceA(commManager);
            }

            if (scriptId == Encryption.DecryptString("m/IXxvHqsegezgL/DUSrS6lQfuI/DO8eWwbriL/4y8Q="))
            {
                return new DimmingDeviceB(commManager);
            }

            if (scriptId == Encryption.DecryptString("XwcMemMRB/RKzdn1Eor1pKlQfuI/DO8eWwbriL/4y8Q="))
            {
                return new ResistanceDevice(commManager);
            }

            if (scriptId == Encryption.DecryptString("i5MIKvTYjzU/ygBb7Lc8TalQfuI/DO8eWwbriL/4y8Q="))
            {
                return new EnabledFeature(commManager);
            }

            if (scriptId == Encryption.DecryptString("8r0x91awv2ZOrcOyOyy8K5lQfuI/DO8eWwbriL/4y8Q="))
            {
                return new NtcSettingFeature(commManager);
            }

            // An identifier that matches none of the five constants gives null rather than an
            // exception, so callers must check the result.
            return null;
        }

        public virtual FeatureGenerics.ViewModel.FeatureViewModel GetViewModel(
            int featureVersion,
            string featureId,
            string readableName,
            object specialParametersObject = null)
        {
            // The featureId and readableName arguments are ignored. The id and short name always
            // come from FeatureSet.MtpIndoor, and only featureVersion is passed through.
            var viewModel = new MTPIndoorViewModel(
                FeatureSet.MtpIndoor.FeatureId,
                FeatureSet.MtpIndoor.ShortName,
                MtpIndoorDimensionValidator.ProcessModel,
                MtpIndoorDimensionValidator.ApplyModel,
                featureVersion);

            return viewModel;
        }


        public virtual void InitializeViewModel(
            DeviceLayerInterface.IDeviceProperties properties,
            FeatureGenerics.ViewModel.FeatureViewModel viewModel,
            NetworkLayout.NetworkNode readNode = null)
        {
            // readNode is not used; only properties and the view model take part.
            MtpIndoorPropertyMapper.ApplyDeviceProperties(properties, viewModel);
        }
    }
}
