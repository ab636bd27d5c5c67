/*
 * Copies device revision properties onto an MTP indoor view model. The public entry checks the
 * model's type, fills the list of selectable NTC resistances, and then sets the version flags and
 * optional values. Properties that are not IPropertiesMtpIndoor reach both helpers as null, so the
 * resistances stay as they were and only the version-based flags change.
 */
using System;
using System.Collections.Generic;
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor;

/// <summary>
/// This class applies the device properties to the MTP indoor view model.
/// </summary>
internal static class MtpIndoorPropertyMapper
{
  /// <summary>
  /// Applies the device revision properties to the view model, so that the model
  /// is eligible to display on.
  /// </summary>
  /// <param name="properties">Device revision properties.</param>
  /// <param name="model">View model to apply the properties to.</param>
  internal static void ApplyDeviceProperties(IDeviceProperties properties, FeatureViewModel model)
  {
    if (model == null)
    {
      throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
    }

    var concreteViewModel = model as MTPIndoorViewModelData;

    if (concreteViewModel == null)
    {
      throw new InvalidCastException(string.Format(FeatureGenericStrings.Validator_ViewModelTypeIncorrect, model.FeatureId));
    }

    // Resistances are applied before the other properties; each helper does its own cast of the
    // same object.
    ApplyAvailableResistances(properties as IPropertiesMtpIndoor, concreteViewModel);
    ApplyProperties(properties as IPropertiesMtpIndoor, concreteViewModel);
  }

  private static void ApplyProperties(IPropertiesMtpIndoor properties, MTPIndoorViewModelData model)
  {
    // HasEnabled is reset first so that it follows FeatureVersion alone: version 2 gives false,
    // version 3 gives true, and version 4 also sets HasLedLightEngines.
    model.HasEnabled = false;

    if (model.FeatureVersion > 2)
    {
      model.HasEnabled = true;

      if (model.FeatureVersion > 3)
      {
        model.HasLedLightEngines = true;
      }
    }

    if (properties != null)
    {
      // Each optional device value is applied only when present; an absent value leaves the
      // model's current setting untouched.
      if (properties.ShutdownTemperatureMtpConfigurable.HasValue)
      {
        model.HasTurnOffPoint.Value = properties.ShutdownTemperatureMtpConfigurable.Value;
      }

      if (properties.DimStartStopDelta.HasValue)
      {
        model.MinValueDistance.Value = properties.DimStartStopDelta.Value;
      }

      if (properties.HasLedLightEngines.HasValue)
      {
        // A device value here overrides the version-based HasLedLightEngines in either direction,
        // and it is mirrored into the LightEnginesEnabled parameter.
        model.HasLedLightEngines = properties.HasLedLightEngines.Value;
        model.LightEnginesEnabled.Value = model.HasLedLightEngines;
      }

      if (properties.MinimumDimLevel.HasValue)
      {
        model.Schedule.DimLevel.Min = properties.MinimumDimLevel.Value;
      }

      if (properties.MtpEnabled.HasValue)
      {
        model.FeatureEnabled = properties.MtpEnabled.Value;
      }
    }
  }

  private static void ApplyAvailableResistances(IPropertiesMtpIndoor properties, MTPIndoorViewModelData model)
  {
    if (properties == null)
    {
      return;
    }

    // The list is rebuilt and assigned whole, so an NTC whose flag is null or false is dropped,
    // and a device with no true flags gets an empty list.
    var resistances = new List<MtpIndoorResistance>();

    if (properties.Ntc1Selectable != null)
    {
      if (properties.Ntc1Selectable.Value)
      {
        // Each entry is created read-only through its last constructor argument.
        resistances.Add(new MtpIndoorResistance(MTPIndoorViewModelData.NtcOptions.Ntc1, 3895, 100000, 0, true));
      }
    }

    if (properties.Ntc2Selectable != null)
    {
      if (properties.Ntc2Selectable.Value)
      {
        resistances.Add(new MtpIndoorResistance(MTPIndoorViewModelData.NtcOptions.Ntc2, 3977, 47000, 100, true));
      }
    }

    if (properties.Ntc3Selectable != null)
    {
      if (properties.Ntc3Selectable.Value)
      {
        resistances.Add(new MtpIndoorResistance(MTPIndoorViewModelData.NtcOptions.Ntc3, 3895, 47000, 0, true));
      }
    }

    model.AvailableResistances = resistances;
  }
}
