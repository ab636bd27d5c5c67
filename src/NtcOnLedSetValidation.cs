/*
 * Checks and repairs the pair of resistance dim points on an NtcOnLedSet view model, which its
 * view model data class passes to its base as the validate and correct delegates.
 * ValidateResistanceModel marks out-of-range or badly ordered points with OutOfMinMax and a
 * message. CorrectResistanceModel acts only when HasErrors finds a broken rule; it then resets
 * both points to their outer limits and runs Validate again. Both entry points take the general
 * view model type and throw ArgumentException for any other concrete type.
 */
using FeatureGenerics.Parameter;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor;
using FeatureMtpIndoor.NtcOnLedSet;
using System;

/// <summary>
/// Validation and correction of the NtcOnLedSet view model.
/// </summary>
internal static class NtcOnLedSetValidation
{
    /// <summary>
    /// Validates the ntc characteristics.
    /// </summary>
    /// <param name="viewModel">The viewModel.</param>
    /// <exception cref="ArgumentException">Wrong view model provided</exception>
    internal static void ValidateResistanceModel(FeatureViewModel viewModel)
    {
        var concreteViewModel = viewModel as NtcOnLedSetViewModelData;

        if (concreteViewModel == null)
        {
            throw new ArgumentException(string.Format(
                FeatureGenerics.FeatureGenericStrings.Validator_IncorrectModelProvided,
                ParameterConstants.PARTIAL_REQUEST));
        }

        // The required gap between start and stop comes from the MinValueDistance parameter and is
        // read once for the distance check below.
        int minDistance = concreteViewModel.MinValueDistance.Value;

        if (concreteViewModel.ResistanceStartDim.Value < concreteViewModel.ResistanceStartDim.Min ||
            concreteViewModel.ResistanceStartDim.Value > concreteViewModel.ResistanceStartDim.Max)
        {
            concreteViewModel.ResistanceStartDim.Status = ParameterStatus.OutOfMinMax;
            // The message is formatted with this parameter's own Min and Max so the user sees the
            // allowed range.
            concreteViewModel.ResistanceStartDim.StatusMessage = string.Format(Strings.ResourceText32,
                concreteViewModel.ResistanceStartDim.Min, concreteViewModel.ResistanceStartDim.Max);
        }

        if (concreteViewModel.ResistanceStopDim.Value < concreteViewModel.ResistanceStopDim.Min ||
            concreteViewModel.ResistanceStopDim.Value > concreteViewModel.ResistanceStopDim.Max)
        {
            concreteViewModel.ResistanceStopDim.Status = ParameterStatus.OutOfMinMax;
            concreteViewModel.ResistanceStopDim.StatusMessage = string.Format(Strings.ResourceText34,
                concreteViewModel.ResistanceStopDim.Min, concreteViewModel.ResistanceStopDim.Max);
        }

        // Start must be strictly greater than stop. For example, start 500 and stop 500 marks both
        // points, and both get the same message.
        if (concreteViewModel.ResistanceStartDim.Value <= concreteViewModel.ResistanceStopDim.Value)
        {
            concreteViewModel.ResistanceStartDim.Status = ParameterStatus.OutOfMinMax;
            concreteViewModel.ResistanceStopDim.Status = ParameterStatus.OutOfMinMax;
            concreteViewModel.ResistanceStartDim.StatusMessage = Strings.ResourceText31;
            concreteViewModel.ResistanceStopDim.StatusMessage = concreteViewModel.ResistanceStartDim.StatusMessage;
            // Returning here skips the distance check, so an ordering error is never overwritten
            // by the distance message.
            return;
        }

        // Start is known to be above stop at this point, so the absolute value equals start minus
        // stop. For example, start 520, stop 500 and a minimum distance of 30 give 20, which is
        // less than 30, so both points are flagged.
        if (Math.Abs(concreteViewModel.ResistanceStopDim.Value - concreteViewModel.ResistanceStartDim.Value) < minDistance)
        {
            concreteViewModel.ResistanceStartDim.Status = ParameterStatus.OutOfMinMax;
            concreteViewModel.ResistanceStopDim.Status = ParameterStatus.OutOfMinMax;
            concreteViewModel.ResistanceStartDim.StatusMessage = string.Format(Strings.ResourceText33, minDistance);
            concreteViewModel.ResistanceStopDim.StatusMessage = concreteViewModel.ResistanceStartDim.StatusMessage;
        }
    }

    /// <summary>
    /// Corrects the ntc characteristics.
    /// </summary>
    /// <param name="viewModel">The viewModel.</param>
    /// <exception cref="ArgumentException">Wrong view model provided</exception>
    internal static void CorrectResistanceModel(FeatureViewModel viewModel)
    {
        var concreteViewModel = viewModel as NtcOnLedSetViewModelData;

        if (concreteViewModel == null)
        {
            throw new ArgumentException(string.Format(
                FeatureGenerics.FeatureGenericStrings.Validator_IncorrectModelProvided,
                ParameterConstants.PARTIAL_REQUEST));
        }
        // HasErrors tests the same range, ordering and distance conditions, so a model that passes
        // validation keeps its values unchanged.
        bool hasErrors = HasErrors(concreteViewModel);

        if (!hasErrors)
        {
            return;
        }

        // Statuses are set back to Ok first because the validation above only ever sets errors and
        // never clears them.
        concreteViewModel.ResistanceStartDim.Status = ParameterStatus.Ok;
        concreteViewModel.ResistanceStartDim.StatusMessage = string.Empty;
        concreteViewModel.ResistanceStopDim.Status = ParameterStatus.Ok;
        concreteViewModel.ResistanceStopDim.StatusMessage = string.Empty;
        // Setting start to its maximum and stop to its minimum gives the widest possible gap.
        // Validate then runs on these corrected values.
        concreteViewModel.ResistanceStartDim.Value = concreteViewModel.ResistanceStartDim.Max;
        concreteViewModel.ResistanceStopDim.Value = concreteViewModel.ResistanceStopDim.Min;
        concreteViewModel.Validate();
    }

    /// <summary>
    /// Tells whether any rule that ValidateResistanceModel checks is broken.
    /// </summary>
    /// <param name="concreteViewModel">The concreteViewModel.</param>
    /// <returns></returns>
    private static bool HasErrors(NtcOnLedSetViewModelData concreteViewModel)
    {
        bool isResistanceStartDimTooSmall = concreteViewModel.ResistanceStartDim.Value <
                                            concreteViewModel.ResistanceStartDim.Min;
        bool isResistanceStartDimTooLarge = concreteViewModel.ResistanceStartDim.Value >
                                            concreteViewModel.ResistanceStartDim.Max;

        // The expression returns true as soon as any one condition fails. The ordering test uses
        // <=, matching the strict ordering rule in the validator.
        return isResistanceStartDimTooSmall
               || isResistanceStartDimTooLarge
               || concreteViewModel.ResistanceStopDim.Value <
               concreteViewModel.ResistanceStopDim.Min
               || concreteViewModel.ResistanceStopDim.Value >
               concreteViewModel.ResistanceStopDim.Max
               || Math.Abs(concreteViewModel.ResistanceStopDim.Value -
                           concreteViewModel.ResistanceStartDim.Value) <
               concreteViewModel.MinValueDistance.Value
               || concreteViewModel.ResistanceStartDim.Value <=
               concreteViewModel.ResistanceStopDim.Value;
    }
}
