// Stand-in for the host program's FeatureGenerics library: its messages and units.
namespace FeatureGenerics
{
    public static class FeatureGenericStrings
    {
        public const string DataHandler_Error_FeatureDataIsInvalid = "The data of feature {0} is not valid.";
        public const string DataHandler_Error_LoadedDataIsNotValid = "The loaded data of feature {0} is not valid.";
        public const string DataHandler_Error_WhileLoadingFeatureValues = "The values of feature {0} could not be loaded.";
        public const string Script_FeatureValueNotWithinRange = "The value of {0} must be {1}.";
        public const string Validator_IncorrectModelProvided = "The validator needs a view model of type {0}.";
        public const string Validator_ViewModelIsNull = "The view model is null.";
        public const string Validator_ViewModelTypeIncorrect = "The view model of feature {0} has the wrong type.";
        public const string ViewModel_Ohm = "Ohm";
        public const string ViewModel_Percentage = "%";
    }
}

namespace FeatureGenerics.Parameter
{
    public static class ParameterConstants
    {
        public const string PARTIAL_REQUEST = "PartialRequest";
    }
}

namespace FeatureGenerics.Validator
{
    using FeatureGenerics.ViewModel;

    public static class ViewModelValidator
    {
        public delegate void ValidateModel(FeatureViewModel viewModel);

        public delegate void CorrectModel(FeatureViewModel viewModel);
    }
}

namespace FeatureGenerics.Interfaces
{
    using System.Collections.Generic;
    using CommLayer;
    using DeviceLayerInterface;
    using FeatureGenerics.DataHandler;
    using FeatureGenerics.Scripts;
    using FeatureGenerics.ViewModel;
    using NetworkLayout;
    using Utility;

    /// <summary>
    /// What the host asks of a feature plug-in.
    /// </summary>
    public interface IFeaturePlugin
    {
        string FeatureId { get; }

        FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet, PrivilegesData privilegesData = null);

        FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object specialParametersObject = null);

        FeatureViewModel GetViewModel(int featureVersion, string featureId, string readableName, object specialParametersObject = null);

        void InitializeViewModel(IDeviceProperties properties, FeatureViewModel viewModel, NetworkNode readNode = null);
    }

    public interface IFeatureConversion
    {
        bool ConversionPossible(FeatureData data, int targetVersion);

        void ConvertData(FeatureData data, int targetVersion, List<string> warnings);
    }
}
