/*
 * Derives resistance settings for an indoor MTP schedule from a selected list entry.
 * BuildResistanceFromModel turns the chosen entry, or the model's own beta and resistance values,
 * into one resistance record. ApplyResistanceLimits converts two fixed temperatures into
 * resistance bounds and writes them to the schedule's three ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureMtpIndoor;
using Utility;

static class MtpIndoorResistanceHelper
{
    internal static void ApplyResistanceLimits(MTPIndoorSchedule schedule, MtpIndoorResistance resistance)
    {
        // Both bounds come from the same conversion with different temperature constants: the
        // maximum uses constant 1 and the minimum constant 2. StartDim, StopDim and TurnOff all
        // get this identical pair.
        int maxResistanceVal = Calculation.TemperatureToResistance(Constants.GetDouble(1), resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);
        int minResistanceVal = Calculation.TemperatureToResistance(Constants.GetDouble(2), resistance.BetaValue, resistance.ResistanceValue, resistance.SeriesResistor);

        schedule.RStartDim.Min = minResistanceVal;
        schedule.RStartDim.Max = maxResistanceVal;
        schedule.RStopDim.Min = minResistanceVal;
        schedule.RStopDim.Max = maxResistanceVal;
        schedule.RTurnOff.Min = minResistanceVal;
        schedule.RTurnOff.Max = maxResistanceVal;
    }

    internal static MtpIndoorResistance BuildResistanceFromModel(MTPIndoorViewModelData model)
    {
        List<MtpIndoorResistance> resistances = model.AvailableResistances;
        int index = model.SelectedResistanceIndex.Value;

        // A negative or too-large index skips the list and falls through to the model-only record
        // at the end.
        if (index >= 0 && index < resistances.Count)
        {
            MtpIndoorResistance resistance = resistances.ElementAt(index);
            // An entry named Ntc3 takes beta and resistance from the model instead of the entry,
            // and its series resistor is forced to 0.
            bool useModelValues = resistance.Name == MTPIndoorViewModelData.NtcOptions.Ntc3;

            int betaValue = useModelValues ? model.BetaValue.Value : resistance.BetaValue;
            int resistanceValue = useModelValues ? model.ResistanceValue.Value : resistance.ResistanceValue;
            int seriesResistor = useModelValues ? 0 : resistance.SeriesResistor;

            // Whichever entry was chosen, the returned record is named Ntc3 and has its last flag
            // set to true.
            return new MtpIndoorResistance(MTPIndoorViewModelData.NtcOptions.Ntc3, betaValue, resistanceValue, seriesResistor, true);
        }

        return new MtpIndoorResistance(MTPIndoorViewModelData.NtcOptions.Ntc3, model.BetaValue.Value, model.ResistanceValue.Value, 0, true);
    }
}
