/*
 * Tests the MTP outdoor feature: defaults and limits taken from DeviceProperties, and how the
 * selected probe sets the limits and the minimum gap between start and stop dim temperatures. It
 * also covers validation and correction of the schedule, writing and reading settings through a
 * shared driver, and saving and loading feature data. Most tests open a host through Open, where
 * extend turns on HasLedLightEngines. Tests that set values by hand call UnsubscribeEvents first,
 * so that edits are not corrected automatically.
 */
using System;
using DeviceLayerInterface;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.Outdoor;
using Xunit;

namespace FeatureMtpIndoor.Tests
{
    public class MtpOutdoorTests
    {
        /// <summary>
        /// Memory bank passed to Poke and Memory; the settings bytes checked here sit at offsets
        /// 0x1A to 0x22 in it.
        /// </summary>
        private const ushort Bank = 0xCB5A;

        private static Host Open(bool extend = false, Host writtenBy = null)
        {
            return Host.Open(new FeatureMtpOutdoor(), ScriptIds.MtpOutdoor, 1, new DeviceProperties { HasLedLightEngines = extend }, writtenBy?.Driver);
        }

        private static MTPOutdoorViewModelData Model(Host host) => (MTPOutdoorViewModelData)host.Model;

        /// <summary>
        /// Returns the schedule in the order start dim, stop dim, dim level.
        /// </summary>
        private static (int, int, int) Schedule(MTPOutdoorViewModelData model) => (model.Schedule.TempStartDim.Value, model.Schedule.TempStopDim.Value, model.Schedule.DimLevel.Value);

        [Fact]
        public void DefaultsAndLimitsWithoutDriverProperties()
        {
            // Without DeviceProperties the feature is enabled and has no extended probe.
            // Thresholds default to 75/90 with dim level 10, start ranges 50–95, stop ranges
            // 55–100 and the probe index ranges 0–1.
            var model = Model(Host.Open(new FeatureMtpOutdoor(), ScriptIds.MtpOutdoor));

            Assert.True(model.FeatureEnabled);
            Assert.False(model.HasMTPExtend);
            Assert.Equal((75, 90, 10), Schedule(model));
            Assert.Equal((50, 95, 55, 100), (model.Schedule.TempStartDim.Min, model.Schedule.TempStartDim.Max, model.Schedule.TempStopDim.Min, model.Schedule.TempStopDim.Max));
            Assert.Equal((0, 1), (model.SelectedResistance.Min, model.SelectedResistance.Max));
        }

        [Fact]
        public void LedLightEnginesSelectTheExtendedProbeAndMtpEnabledSetsEnabled()
        {
            // With LED light engines a third probe appears, index 2, which is selected and is the
            // maximum. MtpEnabled false clears FeatureEnabled, and the thresholds default to
            // 95/105.
            var model = Model(Host.Open(new FeatureMtpOutdoor(), ScriptIds.MtpOutdoor, 1, new DeviceProperties { HasLedLightEngines = true, MtpEnabled = false }));

            Assert.True(model.HasMTPExtend);
            Assert.False(model.FeatureEnabled);
            Assert.Equal((2, 2), (model.SelectedResistance.Value, model.SelectedResistance.Max));
            Assert.Equal((95, 105), (model.Schedule.TempStartDim.Value, model.Schedule.TempStopDim.Value));
            Assert.Equal(3, model.GetAvailableResistances().Count);
        }

        /// <summary>
        /// With extend, probe 1 gives gap 10 and a maximum of 110; the other rows give 5 and 100.
        /// The start maximum is the stop maximum minus the gap, for example 110 − 10 = 100.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 5, 100)]
        [InlineData(false, 1, 5, 100)]
        [InlineData(true, 1, 10, 110)]
        [InlineData(true, 0, 5, 100)]
        public void SelectingAProbeSetsTheLimitsAndTheGap(bool extend, int probe, int gap, int maxTemperature)
        {
            var model = Model(Open(extend));

            model.SelectedResistance.Value = probe;

            Assert.Equal(gap, model.MinValueDistance);
            Assert.Equal((maxTemperature - gap, maxTemperature), (model.Schedule.TempStartDim.Max, model.Schedule.TempStopDim.Max));
            Assert.True(model.IsValid);
        }

        /// <summary>
        /// Start 85 above stop 80 reports 37209. Start 80 against stop 83 is only 3 apart, under
        /// the gap of 5, and reports 37258.
        /// </summary>
        [Theory]
        [InlineData(85, 80, "37209")]
        [InlineData(80, 83, "37258")]
        public void StartAboveStopOrTooCloseIsAnError(int start, int stop, string message)
        {
            var model = Model(Open());
            model.UnsubscribeEvents();
            model.Schedule.TempStartDim.Value = start;
            model.Schedule.TempStopDim.Value = stop;

            model.Validate();

            Assert.Equal((ParameterStatus.Error, ParameterStatus.Error), (model.Schedule.TempStartDim.Status, model.Schedule.TempStopDim.Status));
            // The schedule message is compared only when the schedule itself is in error;
            // otherwise null meets the expected text and the assertion fails. So the schedule must
            // carry the same error.
            Assert.Equal((message, message), (model.Schedule.TempStartDim.StatusMessage, model.Schedule.Status == ParameterStatus.Error ? model.Schedule.StatusMessage : null));
        }

        /// <summary>
        /// For 80/82 the gap is 2, so start moves down to 82 − 5 = 77. For 70/120, stop is clipped
        /// to its maximum of 100, and start 70 already keeps the gap.
        /// </summary>
        [Theory]
        [InlineData(80, 82, 77, 82)]
        [InlineData(70, 120, 70, 100)]
        public void CorrectionClipsAndMovesStartDownUntilTheGapHolds(int start, int stop, int newStart, int newStop)
        {
            var model = Model(Open());
            model.UnsubscribeEvents();
            model.Schedule.TempStopDim.Value = stop;
            model.Schedule.TempStartDim.Value = start;

            model.ValidateAndCorrect();

            Assert.Equal((newStart, newStop), (model.Schedule.TempStartDim.Value, model.Schedule.TempStopDim.Value));
            Assert.True(model.IsValid);
        }

        [Fact]
        public void EditingAThresholdCorrectsTheSchedule()
        {
            var model = Model(Open());

            // Events stay subscribed here, so setting start to 88 against the default stop of 90
            // corrects start to 90 − 5 = 85 at once.
            model.Schedule.TempStartDim.Value = 88;

            Assert.Equal((85, 90), (model.Schedule.TempStartDim.Value, model.Schedule.TempStopDim.Value));
            Assert.True(model.IsValid);
        }

        [Fact]
        public void SettingsAndEnabledComeBackWithDimLevelScaled()
        {
            var host = Open();
            var model = Model(host);
            model.Schedule.DimLevel.Value = 40;
            model.Schedule.TempStartDim.Value = 70;
            model.FeatureEnabled = false;
            // Presets the enabled byte to 1, so the expected 0 proves Write stored the false flag.
            host.Poke(Bank, 0x1A, 1);

            host.Write();
            var read = (MTPOutdoorViewModelData)Open(writtenBy: host).Read();

            // The bytes are enabled, dim level, start and stop. Dim level 40 is stored as 102 and
            // read back as 40.
            Assert.Equal(new byte[] { 0, 102, 70, 90 }, host.Memory(Bank, 0x1A, 4));
            Assert.Equal((70, 90, 40), Schedule(read));
            Assert.False(read.FeatureEnabled);
        }

        [Theory]
        [InlineData(true, 2, 1, 10, 2)]
        [InlineData(true, 1, 1, 0, 1)]
        [InlineData(false, 1, 1, 7, 1)]
        public void SelectedProbeComesBackThroughResistanceAndExtend(bool extend, int probe, byte resistance, byte extendByte, int readProbe)
        {
            var host = Open(extend);
            // Presets offset 0x22 to 7, to show when Write leaves that byte alone.
            host.Poke(Bank, 0x22, 7);
            Model(host).SelectedResistance.Value = probe;

            host.Write();
            var read = (MTPOutdoorViewModelData)Open(extend, host).Read();

            // With extend, probe 2 writes resistance 1 and 10 at 0x22 and reads back as 2, while
            // probe 1 writes 0 there. Without extend, probe 1 leaves the preset 7 in place.
            Assert.Equal(new[] { resistance, (byte)0, extendByte }, host.Memory(Bank, 0x20, 3));
            Assert.Equal(readProbe, read.SelectedResistance.Value);
        }

        [Theory]
        [InlineData(5, 75, 90, "OffTempPerc", "10 - 100")]
        [InlineData(50, 45, 90, "OffTempStartDim", "50 - 100")]
        [InlineData(50, 75, 111, "OffTempStopDim", "100 - 50")]
        public void ValuesOutOfTheScriptsRangesAreRefused(int dimLevel, int start, int stop, string name, string range)
        {
            var host = Open();
            var model = Model(host);
            model.UnsubscribeEvents();
            (model.Schedule.DimLevel.Value, model.Schedule.TempStartDim.Value, model.Schedule.TempStopDim.Value) = (dimLevel, start, stop);

            var error = Assert.Throws<ArgumentException>(() => host.Handler.WriteConfiguration());

            Assert.Equal(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, name, range), error.Message);
            // When a value is refused, nothing reaches driver memory.
            Assert.Empty(host.Driver.Memory);
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            var host = Open(true);
            var model = Model(host);
            // On an extended host, probe 1 gives a gap of 10, which the loaded model must
            // reproduce.
            model.SelectedResistance.Value = 1;
            model.Schedule.TempStartDim.Value = 60;
            model.FeatureEnabled = false;
            var data = host.Files.GetFeatureData(true);
            model.SelectedResistance.Value = 0;
            model.FeatureEnabled = true;

            var loaded = (MTPOutdoorViewModelData)host.Files.SetFeatureData(data, true, true);

            Assert.Equal((1, 10, 60, false), (loaded.SelectedResistance.Value, loaded.MinValueDistance, loaded.Schedule.TempStartDim.Value, loaded.FeatureEnabled));
            Assert.True(loaded.IsValid);
        }

        /// <summary>
        /// Removing any one of the three items makes SetFeatureData return null and log a single
        /// error.
        /// </summary>
        [Theory]
        [InlineData("Values")]
        [InlineData("Enabled")]
        [InlineData("SelectedResistance")]
        public void DataMissingAnItemIsRefused(string item)
        {
            var host = Open();
            var data = host.Files.GetFeatureData(true);
            data.ItemData.Remove(item);

            Assert.Null(host.Files.SetFeatureData(data, true, true));
            Assert.Equal(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, host.Model.FeatureId), Assert.Single(host.Errors));
        }
    }
}
