/*
 * Checks and corrects the start-dim, stop-dim and turn-off points of an indoor dimming schedule
 * held in a view model. ProcessModel only marks bad entries, setting their status to Empty with a
 * message; the one value it changes is a clip of the turn-off. ApplyModel first applies resistance
 * limits and then rewrites values until they fit, before calling Validate. Both methods branch the
 * same way: with LED light engines enabled, start and stop must equal fixed values. Otherwise the
 * resistances are converted to temperatures, which must rise from start to stop to turn-off, each
 * gap at least MinValueDistance.
 */
using FeatureMtpIndoor;
using FeatureGenerics.ViewModel;
using System;
using Utility;
using FeatureGenerics;

internal static class MtpIndoorDimensionValidator
{
    private const int DEFAULT_LLE_START_DIM = 2263;
    private const int DEFAULT_LLE_STOP_DIM = 1757;

    /// <summary>
    /// Throws ArgumentException when the model is not an MTPIndoorViewModelData, and returns
    /// silently when the model is already invalid.
    /// </summary>
    internal static void ProcessModel(FeatureViewModel viewModel)
    {
        MTPIndoorViewModelData model = viewModel as MTPIndoorViewModelData;
        
        if (model == null)
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, nameof(MTPIndoorViewModelData)));
        }
        
        if (!model.IsValid)
        {
            return;
        }

        if (model.HasLedLightEngines && model.LightEnginesEnabled.Value)
        {
            ValidateFullActive(model);
            return;
        }

        ValidateFullSuspended(model);
    }

    /// <summary>
    /// Has the same type check and early return as ProcessModel, but changes values instead of only
    /// reporting them.
    /// </summary>
    internal static void ApplyModel(FeatureViewModel viewModel)
    {
        MTPIndoorViewModelData tempModel = viewModel as MTPIndoorViewModelData;

        if (tempModel == null)
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Validator_IncorrectModelProvided, nameof(MTPIndoorViewModelData)));
        }

        if (!tempModel.IsValid)
        {
            return;
        }

        // Runs before either branch, so the clipping below starts from the schedule as this helper
        // leaves it.
        MtpIndoorResistanceHelper.ApplyResistanceLimits(tempModel.Schedule, MtpIndoorResistanceHelper.BuildResistanceFromModel(tempModel));

        if (tempModel.HasLedLightEngines && tempModel.LightEnginesEnabled.Value)
        {
            ValidateClipActive(tempModel);
        }
        else
        {
            ValidateClipSuspended(tempModel);
        }
        
        // Is called after every correction, so it sees the final values.
        tempModel.Validate();
    }

    /// <summary>
    /// Compares start and stop to fixed expected values rather than to each other; any difference
    /// marks the entry with its own message.
    /// </summary>
    private static void ValidateFullActive(MTPIndoorViewModelData model)
    {
        if (model.Schedule.RStartDim.Value != Constants.GetInt32(8))
        {
            model.Schedule.RStartDim.Status = ParameterStatus.Empty;
            model.Schedule.RStartDim.StatusMessage = Strings.ResourceText19;
        }
        
        if (model.Schedule.RStopDim.Value != Constants.GetInt32(9))
        {
            model.Schedule.RStopDim.Status = ParameterStatus.Empty;
            model.Schedule.RStopDim.StatusMessage = Strings.ResourceText20;
        }

        if (model.HasTurnOffPoint.Value)
        {
            model.Schedule.RTurnOff.Clip();
        }
    }

    private static void ValidateFullSuspended(MTPIndoorViewModelData model)
    {
        var resistance = MtpIndoorResistanceHelper.BuildResistanceFromModel(model);
        // The thermistor parameters come from the model, so the same resistance gives a different
        // temperature when beta or the series resistor changes.
        var rStart = Calculation.ResistanceToTemperature(model.Schedule.RStartDim.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        var rStop = Calculation.ResistanceToTemperature(model.Schedule.RStopDim.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        var rTurnOff = Calculation.ResistanceToTemperature(model.Schedule.RTurnOff.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        var minDist = model.MinValueDistance.Value;

        // In temperature terms start must not exceed stop; both entries receive the same warning
        // text.
        if (rStart > rStop)
        {
            model.Schedule.RStartDim.Status = ParameterStatus.Empty;
            model.Schedule.RStartDim.StatusMessage = Strings.StartDimMaxWarning;

            model.Schedule.RStopDim.StatusMessage = model.Schedule.RStartDim.StatusMessage;
        }
        else if (rStop - rStart < minDist)
        {
            model.Schedule.RStartDim.Status = ParameterStatus.Empty;
            model.Schedule.RStartDim.StatusMessage = $"{Strings.DistanceToStartDimWarning}{minDist}{Strings.DistanceWarningDegree}";

            model.Schedule.RStopDim.Status = ParameterStatus.Empty;
            model.Schedule.RStopDim.StatusMessage = model.Schedule.RStartDim.StatusMessage;
        }

        // Without a turn-off point its checks are skipped and its status is forced to Ok, clearing
        // any earlier flag.
        if (!model.HasTurnOffPoint.Value)
        {
            model.Schedule.RTurnOff.Status = ParameterStatus.Ok;
            return;
        }

        if (rStop > rTurnOff)
        {
            model.Schedule.RStopDim.Status = ParameterStatus.Empty;
            model.Schedule.RTurnOff.Status = ParameterStatus.Empty;
            // The chained assignment gives stop and turn-off the same message, replacing any
            // start/stop message already set on stop.
            model.Schedule.RTurnOff.StatusMessage = model.Schedule.RStopDim.StatusMessage = Strings.StopDimMaxWarning;
        }
        else if (rTurnOff - rStop < minDist)
        {
            model.Schedule.RStopDim.Status = ParameterStatus.Empty;
            model.Schedule.RTurnOff.Status = ParameterStatus.Empty;
            model.Schedule.RTurnOff.StatusMessage = model.Schedule.RStopDim.StatusMessage = $"{Strings.DistanceToTurnOffWarning}{minDist}{Strings.DistanceWarningDegree}";
        }
    }

    private static void ValidateClipActive(MTPIndoorViewModelData tempModel)
    {
        tempModel.Schedule.RStartDim.Value = Constants.GetInt32(8);
        tempModel.Schedule.RStopDim.Value = Constants.GetInt32(9);

        if (tempModel.HasTurnOffPoint.Value)
        {
            tempModel.Schedule.RTurnOff.Clip();
        }
    }

    /// <summary>
    /// Works in full-precision temperatures so the gap is rounded only once, below.
    /// </summary>
    private static void ValidateClipSuspended(MTPIndoorViewModelData tempModel)
    {
        var resistance = MtpIndoorResistanceHelper.BuildResistanceFromModel(tempModel);
        var doubleRStart = Calculation.ResistanceToTemperatureDouble(tempModel.Schedule.RStartDim.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        var doubleRStop = Calculation.ResistanceToTemperatureDouble(tempModel.Schedule.RStopDim.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);

        // If either temperature is below this bound, the method returns at once and nothing is
        // corrected, including the turn-off.
        if (doubleRStart < Constants.GetDouble(0) || doubleRStop < Constants.GetDouble(0))
        {
            return;
        }

        // Raises start to the lower bound; doubleRStart is updated as well, so the gap check below
        // uses the corrected value.
        if (doubleRStart < Constants.GetDouble(1))
        {
            doubleRStart = Constants.GetDouble(1);
            tempModel.Schedule.RStartDim.Value = Calculation.TemperatureToResistance(doubleRStart, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        }

        if (doubleRStart > Constants.GetDouble(2))
        {
            // A start above the upper bound is moved to a point MinValueDistance below a separate
            // limit, leaving room for stop.
            doubleRStart = Constants.GetInt32(10) - tempModel.MinValueDistance.Value;
            tempModel.Schedule.RStartDim.Value = Calculation.TemperatureToResistance(doubleRStart, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        }

        if (doubleRStop > Constants.GetDouble(2))
        {
            doubleRStop = Constants.GetDouble(2);
            tempModel.Schedule.RStopDim.Value = Calculation.TemperatureToResistance(doubleRStop, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        }

        // This is how far start and stop are short of the required gap, for example start 20, stop
        // 22, minimum 3 gives 1. A value of zero or less needs no change.
        double dist = (doubleRStart - doubleRStop) + tempModel.MinValueDistance.Value;
        // Math.Round rounds halves to even by default, so a shortfall of 0.5 becomes 0 and nothing
        // is moved.
        dist = Math.Round(dist);

        if (dist > Constants.GetDouble(0))
        {
            // The example above lowers start to 19 when that stays at or above the lower bound;
            // otherwise stop is raised by the full gap instead.
            if (doubleRStart - Constants.GetDouble(1) >= dist)
            {
                tempModel.Schedule.RStartDim.Value = Calculation.TemperatureToResistance(doubleRStart - dist, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
            }
            else
            {
                tempModel.Schedule.RStopDim.Value = Calculation.TemperatureToResistance(doubleRStop + dist, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
            }
        }

        // The turn-off is aligned only after start and stop are settled, because its spacing is
        // measured from the corrected stop value; it is clipped into its range first.
        if (tempModel.HasTurnOffPoint.Value)
        {
            tempModel.Schedule.RTurnOff.Clip();
            ValidateClipTurnOff(tempModel, resistance);
        }
        else
        {
            // Without a turn-off point the value is still clipped to its range, but it is not
            // spaced against stop.
            tempModel.Schedule.RTurnOff.Clip();
        }
    }

    /// <summary>
    /// Reads stop back from the schedule, so it uses the value ValidateClipSuspended has just
    /// corrected.
    /// </summary>
    private static void ValidateClipTurnOff(MTPIndoorViewModelData tempModel, MtpIndoorResistance resistance)
    {
        var doubleRStop = Calculation.ResistanceToTemperatureDouble(tempModel.Schedule.RStopDim.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        var doubleRTurnOff = Calculation.ResistanceToTemperatureDouble(tempModel.Schedule.RTurnOff.Value, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        // Gives the shortfall of the stop to turn-off gap, for example stop 25, turn-off 26,
        // minimum 3 gives 2.
        double turnOffDelta = doubleRStop - doubleRTurnOff + tempModel.MinValueDistance.Value;
        
        if (turnOffDelta > Constants.GetDouble(0))
        {
            // The turn-off is raised by the shortfall only when that stays within the upper bound;
            // otherwise stop is lowered by it instead.
            if (Constants.GetDouble(2) - doubleRTurnOff >= turnOffDelta)
            {
                tempModel.Schedule.RTurnOff.Value = Calculation.TemperatureToResistance(doubleRTurnOff + turnOffDelta, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
            }
            else
            {
                tempModel.Schedule.RStopDim.Value = Calculation.TemperatureToResistance(doubleRStop - turnOffDelta, resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
            }
        }
    }
}
