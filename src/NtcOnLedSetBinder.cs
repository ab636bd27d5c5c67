/*
 * Copies device properties onto an NtcOnLedSet view model: turn-off point availability, minimum
 * value distance, AOC warning visibility and the resistor ranges of the dim schedule. The public
 * overload checks the model type and forwards to the private one. The private overload ignores
 * properties that do not implement IPropertiesNtcOnLedSet and applies only values that are
 * present.
 */
using System;
using DeviceLayerInterface;
using DeviceLayerInterface.FeatureProperties;
using FeatureGenerics;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor;
using FeatureMtpIndoor.NtcOnLedSet;

internal static class NtcOnLedSetBinder
{
    private const Int32 MIN_RESISTOR_VALUE = 2500;
    private const Int32 MAX_RESISTOR_VALUE = 50000;

    internal static void ApplyDeviceProperties(IDeviceProperties properties, FeatureViewModel model)
    {
        if (model == null)
        {
            throw new ArgumentException(FeatureGenericStrings.Validator_ViewModelIsNull);
        }

        // A model of any other type raises InvalidCastException instead of being skipped.
        if (!(model is NtcOnLedSetViewModelData viewModel))
        {
            throw new InvalidCastException(String.Format(FeatureGenericStrings.Validator_ViewModelTypeIncorrect, model.FeatureId));
        }

        // A failed cast gives null properties, which the private overload treats as nothing to
        // apply.
        ApplyDeviceProperties(properties as IPropertiesNtcOnLedSet, viewModel);
    }

    private static void ApplyDeviceProperties(IPropertiesNtcOnLedSet properties, NtcOnLedSetViewModelData model)
    {
        if (properties == null)
        {
            return;
        }

        if (properties.ShutdownTemperatureMtpConfigurable.HasValue)
        {
            model.HasTurnOffPoint.Value = properties.ShutdownTemperatureMtpConfigurable.Value;
        }

        if (properties.DimStartStopDelta.HasValue)
        {
            model.MinValueDistance.Value = properties.DimStartStopDelta.Value;
        }

        if (properties.ShowAocWarningOnNtcOnLedSetTab.HasValue)
        {
            model.ShowAocWarning = properties.ShowAocWarningOnNtcOnLedSetTab.Value;
        }

        // Device limits are used only when both the minimum and the maximum are present; otherwise
        // both dim resistors fall back to 2500–50000. Start dim is set to the top of the range and
        // stop dim to the bottom, for example 50000 and 2500 with the fallback.
        if (properties.LedSetMinResistorValue.HasValue && properties.LedSetMaxResistorValue.HasValue)
        {
            model.Schedule.RStartDim.Min = properties.LedSetMinResistorValue.Value;
            model.Schedule.RStartDim.Max = properties.LedSetMaxResistorValue.Value;

            model.Schedule.RStopDim.Min = properties.LedSetMinResistorValue.Value;
            model.Schedule.RStopDim.Max = properties.LedSetMaxResistorValue.Value;

            model.Schedule.RStartDim.Value = properties.LedSetMaxResistorValue.Value;
            model.Schedule.RStopDim.Value = properties.LedSetMinResistorValue.Value;
        }
        else
        {
            model.Schedule.RStartDim.Min = MIN_RESISTOR_VALUE;
            model.Schedule.RStartDim.Max = MAX_RESISTOR_VALUE;

            model.Schedule.RStopDim.Min = MIN_RESISTOR_VALUE;
            model.Schedule.RStopDim.Max = MAX_RESISTOR_VALUE;

            model.Schedule.RStartDim.Value = MAX_RESISTOR_VALUE;
            model.Schedule.RStopDim.Value = MIN_RESISTOR_VALUE;
        }
    }
}
