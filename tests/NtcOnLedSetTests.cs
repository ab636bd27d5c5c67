/*
 * Tests the NTC-on-LED-set feature: the start and stop resistance range taken from the LED set
 * driver properties, or a default range when those are incomplete. It also covers validation and
 * correction of edited start and stop values, writing and reading through the resistance device
 * script, and loading saved data into the live model. Hosts come from Open, which uses the shared
 * LedSet properties unless others are given.
 */
using DeviceLayerInterface;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.NtcOnLedSet;
using Xunit;

namespace FeatureMtpIndoor.Tests
{
    public class NtcOnLedSetTests
    {
        /// <summary>
        /// Shared properties: LED set range 3000–40000, with a delta of 500 that becomes
        /// MinValueDistance.
        /// </summary>
        private static readonly DeviceProperties LedSet = new DeviceProperties
        {
            LedSetMinResistorValue = 3000, LedSetMaxResistorValue = 40000, DimStartStopDelta = 500,
            ShutdownTemperatureMtpConfigurable = false, ShowAocWarningOnNtcOnLedSetTab = true,
        };

        /// <summary>
        /// The script defaults to DimmingDeviceA, and null properties fall back to LedSet.
        /// </summary>
        private static Host Open(string scriptId = ScriptIds.DimmingDeviceA, DeviceProperties properties = null, Host writtenBy = null)
        {
            return Host.Open(new FeatureNtcOnLedSet(), scriptId, 1, properties ?? LedSet, writtenBy?.Driver);
        }

        private static NtcOnLedSetViewModelData Model(Host host) => (NtcOnLedSetViewModelData)host.Model;

        [Fact]
        public void DriverPropertiesSetTheLedSetsRange()
        {
            var model = Model(Open());

            // Start defaults to the range maximum and stop to the minimum.
            Assert.Equal((3000, 40000, 40000), (model.ResistanceStartDim.Min, model.ResistanceStartDim.Max, model.ResistanceStartDim.Value));
            Assert.Equal((3000, 40000, 3000), (model.ResistanceStopDim.Min, model.ResistanceStopDim.Max, model.ResistanceStopDim.Value));
            Assert.Equal((false, 500, true), (model.HasTurnOffPoint.Value, model.MinValueDistance.Value, model.ShowAocWarning));
            Assert.True(model.IsValid);
        }

        [Fact]
        public void WithoutBothEndsTheRangeIsTheDefaultOne()
        {
            // Only the maximum is given, so the whole default range of 2500–50000 applies. The
            // turn-off point is then on, at 60 within 50–100, and the dim level defaults to 80.
            var model = Model(Open(properties: new DeviceProperties { LedSetMaxResistorValue = 40000 }));

            Assert.Equal((2500, 50000, 50000), (model.ResistanceStartDim.Min, model.ResistanceStartDim.Max, model.ResistanceStartDim.Value));
            Assert.Equal((2500, 50000, 2500), (model.ResistanceStopDim.Min, model.ResistanceStopDim.Max, model.ResistanceStopDim.Value));
            Assert.Equal((true, 60, 50, 100), (model.HasTurnOffPoint.Value, model.Schedule.RTurnOff.Value, model.Schedule.RTurnOff.Min, model.Schedule.RTurnOff.Max));
            Assert.Equal((80, 0, 100), (model.DimLevel.Value, model.DimLevel.Min, model.DimLevel.Max));
            Assert.False(model.HasEnabled || model.ShowAocWarning);
        }

        [Theory]
        [InlineData(45000, 3000, "36884", ParameterStatus.Ok)]
        [InlineData(40000, 2000, "37029", ParameterStatus.OutOfMinMax)]
        [InlineData(3000, 4000, "36923", ParameterStatus.OutOfMinMax)]
        [InlineData(3400, 3000, "36943", ParameterStatus.OutOfMinMax)]
        public void EditedStartAndStopAreValidatedAndABrokenPairIsCorrected(int start, int stop, string message, ParameterStatus stopStatus)
        {
            var model = Model(Open());

            // Stop is set first, so the start edit comes last and triggers validation of the pair.
            model.ResistanceStopDim.Value = stop;
            model.ResistanceStartDim.Value = start;

            Assert.False(model.IsValid);
            Assert.Equal(stopStatus, model.ResistanceStopDim.Status);
            Assert.Equal(message, stopStatus == ParameterStatus.Ok ? model.ResistanceStartDim.StatusMessage : model.ResistanceStopDim.StatusMessage);

            model.ValidateAndCorrect();

            // Every case is corrected back to the full range of 40000/3000.
            Assert.Equal((40000, 3000), (model.ResistanceStartDim.Value, model.ResistanceStopDim.Value));
            Assert.True(model.IsValid);
        }

        [Fact]
        public void SettingsAreWrittenAndReadThroughTheIndoorScriptsWithoutNtcLimits()
        {
            // Uses the resistance device script instead of the default one.
            var host = Open(ScriptIds.ResistanceDevice);
            Model(host).ResistanceStartDim.Value = 30000;
            Model(host).DimLevel.Value = 40;

            host.Write();
            var read = (NtcOnLedSetViewModelData)Open(ScriptIds.ResistanceDevice, writtenBy: host).Read();

            Assert.Equal((30000, 3000, 40), (read.ResistanceStartDim.Value, read.ResistanceStopDim.Value, read.DimLevel.Value));
            // Beta 3895 and resistance 47000 come back from the read, and the start range stays at
            // LedSet's 3000–40000.
            Assert.Equal((3895, 47000), (read.BetaValue.Value, read.ResistanceValue.Value));
            Assert.Equal((3000, 40000), (read.ResistanceStartDim.Min, read.ResistanceStartDim.Max));
        }

        [Fact]
        public void SavedSettingsLoadBackAndStayValidWhenCopied()
        {
            var host = Open();
            Model(host).ResistanceStartDim.Value = 30000;
            var data = host.Files.GetFeatureData(true);
            Model(host).ResistanceStartDim.Value = 20000;

            // Copies the loaded model into the live one and validates it, checking that a copy
            // stays valid and logs no errors.
            host.Model.Copy(host.Files.SetFeatureData(data, true, true));
            host.Model.Validate();

            Assert.Equal(30000, Model(host).ResistanceStartDim.Value);
            Assert.Equal((3895, 47000), (Model(host).BetaValue.Value, Model(host).ResistanceValue.Value));
            Assert.True(host.Model.IsValid);
            Assert.Empty(host.Errors);
        }
    }
}
