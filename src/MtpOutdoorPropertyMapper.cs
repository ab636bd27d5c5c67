/*
 * Copies device-reported flags onto an outdoor multi-tap view model. The public overload rejects a
 * null or wrongly typed model with an exception, then hands the properties to the private
 * overload, which writes only the flags the device actually reported.
 */
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.Outdoor;
using System;

internal static class MtpOutdoorPropertyMapper
{
    internal static void MapDeviceProperties(DeviceLayerInterface.IDeviceProperties properties, FeatureViewModel model)
    {
        if (model == null)
        {
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        var mtpModel = model as MTPOutdoorViewModelData;
        if (mtpModel == null)
        {
            throw new InvalidCastException(string.Format(FeatureGenericStrings.Validator_ViewModelTypeIncorrect, model.FeatureId));
        }

        // When the properties do not implement IPropertiesMtpOutdoor, the cast yields null and the
        // model is left unchanged.
        MapDeviceProperties(properties as IPropertiesMtpOutdoor, mtpModel);
    }

    private static void MapDeviceProperties(IPropertiesMtpOutdoor properties, MTPOutdoorViewModelData model)
    {
        if (properties != null)
        {
            // A null flag means no value was reported, so the model keeps its current setting.
            if (properties.HasLedLightEngines != null)
            {
                model.HasMTPExtend = (bool)properties.HasLedLightEngines;
            }

            if (properties.MtpEnabled != null)
            {
                model.FeatureEnabled = (bool)properties.MtpEnabled;
            }
        }
    }
}
