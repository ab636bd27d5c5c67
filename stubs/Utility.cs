// Stand-in for the host program's Utility library: the feature sets and their item keys, the file
// versions, the NTC calculation and the string decryption.
using System;

namespace Utility
{
    public interface IFeatures
    {
        string FeatureId { get; }

        string ShortName { get; }
    }

    public enum Versions
    {
        Version_1_00 = 1,
        Version_1_01 = 2,
        Version_1_02 = 3,
        Version_1_03 = 4
    }

    /// <summary>
    /// The feature sets, each with its id, its short name and the keys of its items: the names of
    /// the scripts' tables and of the items in saved files.
    /// </summary>
    public static class FeatureSet
    {
        public static readonly MtpIndoorFeatures MtpIndoor = new MtpIndoorFeatures();
        public static readonly NtcOnLedSetFeatures NtcOnLedSet = new NtcOnLedSetFeatures();
        public static readonly MtpOutdoorFeatures MtpOutdoor = new MtpOutdoorFeatures();
        public static readonly MtpLiteFeatures MtpLite = new MtpLiteFeatures();

        public class MtpIndoorFeatures : IFeatures
        {
            public string FeatureId => "MtpIndoor";
            public string ShortName => "MTP indoor";
            public string Values => "Values";
            public string TempValues => "TempValues";
            public string DimLevel => "DimLevel";
            public string Resistance => "Resistance";
            public string Enabled => "Enabled";
            public string SelectedNtcSetting => "SelectedNtcSetting";
            public string LedLightEnginesEnabled => "LedLightEnginesEnabled";
        }

        public class NtcOnLedSetFeatures : IFeatures
        {
            public string FeatureId => "NtcOnLedSet";
            public string ShortName => "NTC on LED set";
        }

        public class MtpOutdoorFeatures : IFeatures
        {
            public string FeatureId => "MtpOutdoor";
            public string ShortName => "MTP outdoor";
            public string Values => "Values";
            public string Enabled => "Enabled";
            public string SelectedResistance => "SelectedResistance";
            public string TempLtOnPerc => "OffTempPerc";
            public string TempLtOff => "OffTempStartDim";
            public string TempLtMax => "OffTempStopDim";
        }

        public class MtpLiteFeatures : IFeatures
        {
            public string FeatureId => "MtpLite";
            public string ShortName => "MTP lite";
            public string Enabled => "Enabled";
        }
    }

    /// <summary>
    /// The NTC's beta equation, R = R25 * exp(B * (1/T - 1/T25)), with a series resistor added to
    /// the NTC's resistance.
    /// </summary>
    public static class Calculation
    {
        private const double ZeroCelsius = 273.15;
        private const double ReferenceTemperature = ZeroCelsius + 25.0;

        public static double ResistanceToTemperatureDouble(int resistance, int betaValue, int resistanceValue, int seriesResistor)
        {
            var ntcResistance = (double)(resistance - seriesResistor);
            return 1.0 / (1.0 / ReferenceTemperature + Math.Log(ntcResistance / resistanceValue) / betaValue) - ZeroCelsius;
        }

        public static int ResistanceToTemperature(int resistance, int betaValue, int resistanceValue, int seriesResistor)
        {
            return (int)Math.Round(ResistanceToTemperatureDouble(resistance, betaValue, resistanceValue, seriesResistor));
        }

        public static int TemperatureToResistance(double temperature, int betaValue, int resistanceValue, int seriesResistor)
        {
            var exponent = betaValue * (1.0 / (temperature + ZeroCelsius) - 1.0 / ReferenceTemperature);
            return (int)Math.Round(resistanceValue * Math.Exp(exponent)) + seriesResistor;
        }
    }

    /// <summary>
    /// Decodes nothing: it hands its argument back, so a script id is the text the plug-in holds.
    /// </summary>
    public static class Encryption
    {
        public static string DecryptString(string text) => text;
    }
}
