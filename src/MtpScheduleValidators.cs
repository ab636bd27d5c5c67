/*
 * Checks and repairs the start and stop dimming temperatures of an outdoor model. ValidateSchedule
 * marks both temperatures and the schedule as errors when start exceeds stop or their gap is below
 * MinValueDistance. CorrectSchedule works on a clone and first re-derives the limits from the
 * clipped resistance. It then clips the schedule, shifts one temperature to widen a gap that is
 * too small, and repeats on the clone before copying the result back.
 */
using System;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor;
using FeatureMtpIndoor.Outdoor;

internal static class MtpScheduleValidators 
{
    #region Validation methods
    // Validates model and - if needed - sets adequate status messages.
    internal static void ValidateSchedule(FeatureViewModel viewModel)
    {
        MTPOutdoorViewModelData model = viewModel as MTPOutdoorViewModelData;
        if (model == null)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Validator_IncorrectModelProvided, typeof(MTPOutdoorViewModelData)));
        }

        // The checks run only while the base reports the model valid; otherwise statuses are left
        // untouched.
        if (model.IsValid)
        {
            // A start above stop puts the same error status and message on both temperatures and
            // on the schedule.
            if (model.Schedule.TempStartDim.Value > model.Schedule.TempStopDim.Value)
            {
                model.Schedule.TempStartDim.Status = ParameterStatus.Error;
                model.Schedule.TempStartDim.StatusMessage = Strings.ResourceText27;
                model.Schedule.TempStopDim.Status = model.Schedule.TempStartDim.Status;
                model.Schedule.TempStopDim.StatusMessage = model.Schedule.TempStartDim.StatusMessage;
                model.Schedule.Status = ParameterStatus.Error;
                model.Schedule.StatusMessage = model.Schedule.TempStartDim.StatusMessage;
            }
            else
            {
                // With start at or below stop, a gap under MinValueDistance is an error. For
                // example, start 20, stop 24 and distance 6 give 4 < 6, and the message is
                // formatted with 6.
                if (model.Schedule.TempStopDim.Value - model.Schedule.TempStartDim.Value < model.MinValueDistance)
                {
                    model.Schedule.TempStartDim.Status = ParameterStatus.Error;
                    model.Schedule.TempStartDim.StatusMessage = string.Format(Strings.ResourceText28, model.MinValueDistance);
                    model.Schedule.TempStopDim.Status = model.Schedule.TempStartDim.Status;
                    model.Schedule.TempStopDim.StatusMessage = model.Schedule.TempStartDim.StatusMessage;
                    model.Schedule.Status = ParameterStatus.Error;
                    model.Schedule.StatusMessage = model.Schedule.TempStartDim.StatusMessage;
                }
                else
                {
                    model.Schedule.Status = ParameterStatus.Normal;
                    model.Schedule.StatusMessage = String.Empty;
                }
            }
        }
    }
    #endregion

    #region Correction methods
    // Clips the values to their limits and moves start or stop temperature so that the minimal distance is kept.
    internal static void CorrectSchedule(FeatureViewModel viewModel)
    {
        MTPOutdoorViewModelData model = viewModel as MTPOutdoorViewModelData;
        if (model == null)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Validator_IncorrectModelProvided, typeof(MTPOutdoorViewModelData)));
        }

        // Corrections are made on a clone so the model changes only once, through the final Copy.
        MTPOutdoorViewModelData clonedData = (MTPOutdoorViewModelData)model.Clone();

        clonedData.SelectedResistance.Clip();
        // Clipping the resistance first means InitSelectedResistance sees an allowed value. Its
        // recomputed limits are then the ones the schedule clip uses.
        clonedData.InitSelectedResistance();
        clonedData.Schedule.Clip();

        // difference is how far stop falls short of start plus MinValueDistance; for example,
        // start 20, stop 24 and distance 6 give 2.
        int difference = clonedData.Schedule.TempStartDim.Value - clonedData.Schedule.TempStopDim.Value + clonedData.MinValueDistance;
        if (difference > Constants.GetInt32(2))
        {
            // When start lacks that much room above its minimum, stop is raised instead. For
            // example, start 20 with minimum 19 has only 1 of room, so stop moves from 24 to 26.
            if (clonedData.Schedule.TempStartDim.Value - clonedData.Schedule.TempStartDim.Min < difference)
            {
                clonedData.Schedule.TempStopDim.Value = clonedData.Schedule.TempStopDim.Value + difference;
            }
            else
            {
                clonedData.Schedule.TempStartDim.Value = clonedData.Schedule.TempStartDim.Value - difference;
            }

            // The recursive call clips the moved value back into its limits, corrects it again and
            // copies the result into the clone.
            CorrectSchedule(clonedData);
        }

        clonedData.Schedule.Status = ParameterStatus.Normal;
        clonedData.Schedule.StatusMessage = String.Empty;
        // Copying back writes all results at once. On MTPOutdoorViewModel, the Copy override
        // detaches the parameter handlers during the copy and raises a single ViewModelChanged.
        model.Copy(clonedData);
    }
    #endregion
}
