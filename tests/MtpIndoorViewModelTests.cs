/*
 * Checks the MTP indoor view model. It covers how driver properties and the feature version shape
 * the model, how threshold limits follow the NTC, how validation and correction act on the
 * schedule, and how feature data is saved, loaded and converted between versions. Detached builds
 * a model with its handlers unsubscribed, so values stay exactly as set until Validate or
 * ValidateAndCorrect runs. The Theory cases give resistances in ohms together with the results
 * expected from them.
 */
using System;
using System.Data;
using System.Linq;
using DeviceLayerInterface;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Xunit;

namespace FeatureMtpIndoor.Tests
{
    public class MtpIndoorViewModelTests
    {
        private static readonly DeviceProperties TwoNtcs = new DeviceProperties { Ntc1Selectable = true, Ntc2Selectable = true, Ntc3Selectable = false };

        private static MTPIndoorViewModelData Model(Host host) => (MTPIndoorViewModelData)host.Model;

        /// <summary>
        /// A model of the default NTC (beta 3895, 47000 ohms) whose values the test sets without
        /// the view model's handlers, to validate or correct them at once.
        /// </summary>
        private static MTPIndoorViewModelData Detached(int start, int stop, int turnOff = 0, bool hasTurnOffPoint = false)
        {
            // IndoorProperties is not a DeviceProperties, so the model keeps its own NTC and
            // limits.
            var model = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4, new IndoorProperties()));
            // Unsubscribing stops each assignment below from being corrected at once.
            model.UnsubscribeEvents();
            model.HasTurnOffPoint.Value = hasTurnOffPoint;
            model.Schedule.RStartDim.Value = start;
            model.Schedule.RStopDim.Value = stop;
            // Without a turn-off point, the turn-off value stays at the schedule's default of
            // 1390.
            model.Schedule.RTurnOff.Value = hasTurnOffPoint ? turnOff : 1390;
            return model;
        }

        /// <summary>
        /// A driver without the MTP indoor properties, which leaves the model's own NTC in place.
        /// </summary>
        private sealed class IndoorProperties : IDeviceProperties
        {
        }

        [Fact]
        public void DriverPropertiesShapeTheModel()
        {
            // NTC2 is not selectable, so only Ntc1 and Ntc3 are offered. The shutdown flag gives a
            // turn-off point, the delta gives MinValueDistance, and the minimum dim level becomes
            // DimLevel's minimum.
            var properties = new DeviceProperties
            {
                Ntc1Selectable = true, Ntc2Selectable = false, Ntc3Selectable = true, ShutdownTemperatureMtpConfigurable = true,
                DimStartStopDelta = 8, HasLedLightEngines = true, MinimumDimLevel = 20, MtpEnabled = true,
            };

            var model = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.NtcSettingFeature, 3, properties));

            Assert.Equal(new[] { MTPIndoorViewModelData.NtcOptions.Ntc1, MTPIndoorViewModelData.NtcOptions.Ntc3 }, model.AvailableResistances.Select(ntc => ntc.Name));
            Assert.True(model.HasTurnOffPoint.Value);
            Assert.Equal(8, model.MinValueDistance.Value);
            // Here the driver's HasLedLightEngines brings light engines even at feature version 3.
            Assert.True(model.HasLedLightEngines && model.LightEnginesEnabled.Value);
            Assert.Equal(20, model.Schedule.DimLevel.Min);
            Assert.True(model.FeatureEnabled && model.HasEnabled);
        }

        [Fact]
        public void ScheduleSerializesItsFourItemsInOrder()
        {
            // The defaults come back as strings in this order: dim level 50 %, then start 2263,
            // stop 1757 and turn-off 1390 Ohm.
            var schedule = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4)).Schedule;

            var items = schedule.Serialize().ItemValues.Select(item => (item.Name, item.Value, item.Unit));

            Assert.Equal(
                new[]
                {
                    (schedule.DimLevel.ReadableName, "50", "%"), (schedule.RStartDim.ReadableName, "2263", "Ohm"),
                    (schedule.RStopDim.ReadableName, "1757", "Ohm"), (schedule.RTurnOff.ReadableName, "1390", "Ohm"),
                },
                items);
        }

        /// <summary>
        /// With TwoNtcs, which has no light engine property, version 2 gets neither, 3 gets the
        /// enabled flag and 4 gets both.
        /// </summary>
        [Theory]
        [InlineData(2, false, false)]
        [InlineData(3, true, false)]
        [InlineData(4, true, true)]
        public void FeatureVersionDecidesEnabledAndLedLightEngines(int version, bool hasEnabled, bool hasLedLightEngines)
        {
            var model = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, version, TwoNtcs));

            Assert.Equal((hasEnabled, hasLedLightEngines), (model.HasEnabled, model.HasLedLightEngines));
        }

        [Fact]
        public void ViewModelOfAnotherTypeOrNoneIsRefused()
        {
            var plugin = new FeatureMtpIndoor();
            var outdoor = new FeatureMtpOutdoor().GetViewModel(1, null, null);

            // A view model of another feature throws InvalidCastException, and null throws
            // ArgumentException, each with a message from FeatureGenericStrings.
            var wrongType = Assert.Throws<InvalidCastException>(() => plugin.InitializeViewModel(TwoNtcs, outdoor));
            var none = Assert.Throws<ArgumentException>(() => plugin.InitializeViewModel(TwoNtcs, null));

            Assert.Equal(string.Format(FeatureGenericStrings.Validator_ViewModelTypeIncorrect, outdoor.FeatureId), wrongType.Message);
            Assert.Equal(FeatureGenericStrings.Validator_ViewModelIsNull, none.Message);
        }

        /// <summary>
        /// With beta 3977, NTC index 1 gives limits 1014 to 16847 and index 2 gives 914 to 16747.
        /// Start and turn-off share the same limits.
        /// </summary>
        [Theory]
        [InlineData(1, 1014, 16847)]
        [InlineData(2, 914, 16747)]
        public void SelectingAnNtcSetsTheThresholdLimitsFromIt(int index, int min, int max)
        {
            var properties = new DeviceProperties { Ntc1Selectable = true, Ntc2Selectable = true, Ntc3Selectable = true };
            var model = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.NtcSettingFeature, 4, properties));
            model.BetaValue.Value = 3977;

            model.SelectedResistanceIndex.Value = index;

            Assert.Equal((min, max), (model.Schedule.RStartDim.Min, model.Schedule.RStartDim.Max));
            Assert.Equal((min, max), (model.Schedule.RTurnOff.Min, model.Schedule.RTurnOff.Max));
        }

        [Fact]
        public void EditingTheOwnNtcsBetaValueSetsTheThresholdLimitsFromIt()
        {
            var model = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4, new IndoorProperties()));
            // The model's own NTC starts with limits 991 to 17107; a beta of 3977 moves them to
            // 914 to 16747.
            Assert.Equal((991, 17107), (model.Schedule.RStopDim.Min, model.Schedule.RStopDim.Max));

            model.BetaValue.Value = 3977;

            Assert.Equal((914, 16747), (model.Schedule.RStopDim.Min, model.Schedule.RStopDim.Max));
        }

        [Fact]
        public void EditingAThresholdCorrectsTheSchedule()
        {
            var model = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4, new IndoorProperties()));

            // With handlers subscribed, setting 1903 is corrected at once to 2001, and the model
            // stays valid.
            model.Schedule.RStartDim.Value = 1903;

            Assert.Equal(2001, model.Schedule.RStartDim.Value);
            Assert.True(model.IsValid);
        }

        /// <summary>
        /// Each case breaks one rule, and the stop threshold's message starts with the named
        /// warning. The stop status is Ok only in the first case. The turn-off threshold is Empty
        /// exactly when the schedule has a turn-off point.
        /// </summary>
        [Theory]
        [InlineData(1766, 2273, 0, false, "StartDimMaxWarning", ParameterStatus.Ok)]
        [InlineData(2273, 2104, 0, false, "DistanceToStartDimWarning", ParameterStatus.Empty)]
        [InlineData(2273, 1766, 2001, true, "StopDimMaxWarning", ParameterStatus.Empty)]
        [InlineData(2273, 1766, 1682, true, "DistanceToTurnOffWarning", ParameterStatus.Empty)]
        public void ThresholdsAreCheckedAsTemperatures(int start, int stop, int turnOff, bool hasTurnOffPoint, string message, ParameterStatus stopStatus)
        {
            var model = Detached(start, stop, turnOff, hasTurnOffPoint);

            model.Validate();

            // The warning texts are static non-public properties of Strings, so they are read by
            // reflection.
            var text = (string)typeof(Strings).GetProperty(message, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            Assert.False(model.IsValid);
            Assert.StartsWith(text, model.Schedule.RStopDim.StatusMessage);
            Assert.Equal(stopStatus, model.Schedule.RStopDim.Status);
            Assert.Equal(hasTurnOffPoint, model.Schedule.RTurnOff.Status == ParameterStatus.Empty);
        }

        [Fact]
        public void EnabledLedLightEnginesNeedTheirOwnThresholds()
        {
            // With light engines enabled, the detached values get the warnings given here as they
            // stand.
            var model = Detached(2273, 1766);
            model.HasLedLightEngines = true;
            model.LightEnginesEnabled.Value = true;

            model.Validate();
            Assert.Equal(("37487", "37459"), (model.Schedule.RStartDim.StatusMessage, model.Schedule.RStopDim.StatusMessage));

            var edited = Model(Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4, new IndoorProperties()));
            // On a subscribed model, enabling light engines puts start and stop back to 2263 and
            // 1757.
            edited.Schedule.RStartDim.Value = 2273;
            edited.LightEnginesEnabled.Value = true;
            Assert.Equal((2263, 1757), (edited.Schedule.RStartDim.Value, edited.Schedule.RStopDim.Value));
            Assert.True(edited.IsValid);
        }

        /// <summary>
        /// Values outside 991 to 17107 are clamped: 20675 becomes 17107 and 890 becomes 991. Gaps
        /// are restored by moving one side. The gap is not a fixed number of ohms: 2001/1903
        /// becomes 2159/1903, a gap of 256, while 17107/15884 becomes 17107/14236, a gap of 2871.
        /// </summary>
        [Theory]
        [InlineData(20675, 2273, 0, false, 17107, 2273, 1390)]
        [InlineData(2273, 890, 0, false, 2273, 991, 1390)]
        [InlineData(2001, 1903, 0, false, 2159, 1903, 1390)]
        [InlineData(17107, 15884, 0, false, 17107, 14236, 1390)]
        [InlineData(2273, 1766, 1682, true, 2273, 1766, 1564)]
        [InlineData(2273, 1035, 1013, true, 2273, 1131, 1013)]
        [InlineData(2273, 1766, 800, true, 2273, 1766, 991)]
        public void CorrectionRestoresTheRangesAndGaps(int start, int stop, int turnOff, bool hasTurnOffPoint, int newStart, int newStop, int newTurnOff)
        {
            var model = Detached(start, stop, turnOff, hasTurnOffPoint);

            model.ValidateAndCorrect();

            Assert.Equal((newStart, newStop, newTurnOff), (model.Schedule.RStartDim.Value, model.Schedule.RStopDim.Value, model.Schedule.RTurnOff.Value));
            Assert.True(model.IsValid);
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            var host = Host.Open(new FeatureMtpIndoor(), ScriptIds.NtcSettingFeature, 4, TwoNtcs);
            var model = Model(host);
            model.FeatureEnabled = true;
            model.SelectedResistanceIndex.Value = 1;
            model.Schedule.DimLevel.Value = 30;
            model.LightEnginesEnabled.Value = true;
            // The data is saved before the model changes, so loading must restore index 1, dim
            // level 30 and light engines on.
            var data = host.Files.GetFeatureData(true);
            model.SelectedResistanceIndex.Value = 0;
            model.LightEnginesEnabled.Value = false;
            model.Schedule.DimLevel.Value = 60;
            model.FeatureEnabled = false;

            // The two flags choose what loads: enabled only, configuration only, or both. Whatever
            // is not loaded keeps the model's current value.
            var configurationOnly = (MTPIndoorViewModelData)host.Files.SetFeatureData(data, false, true);
            var enabledOnly = (MTPIndoorViewModelData)host.Files.SetFeatureData(data, true, false);
            Assert.Equal((false, 30), (configurationOnly.FeatureEnabled, configurationOnly.Schedule.DimLevel.Value));
            Assert.Equal((true, 60), (enabledOnly.FeatureEnabled, enabledOnly.Schedule.DimLevel.Value));
            var loaded = (MTPIndoorViewModelData)host.Files.SetFeatureData(data, true, true);

            // The saved data holds only these two items, in this order.
            Assert.Equal(new[] { "Values", "LedLightEnginesEnabled" }, data.ItemData.Keys);
            Assert.True(loaded.FeatureEnabled);
            Assert.Equal((1, 30, true), (loaded.SelectedResistanceIndex.Value, loaded.Schedule.DimLevel.Value, loaded.LightEnginesEnabled.Value));
            Assert.True(loaded.IsValid);
            Assert.Empty(host.Errors);
        }

        [Fact]
        public void InvalidModelSavesNoItems()
        {
            var host = Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4, TwoNtcs);
            // Unsubscribing keeps 101; Validate then marks the model invalid, so saving gives no
            // items and exactly one error.
            host.Model.UnsubscribeEvents();
            Model(host).Schedule.DimLevel.Value = 101;
            host.Model.Validate();

            Assert.Empty(host.Files.GetFeatureData(true).ItemData);
            Assert.Equal(string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, host.Model.FeatureId), Assert.Single(host.Errors));
        }

        [Fact]
        public void LoadingWithoutTheValuesItemGivesNothing()
        {
            var host = Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 4, TwoNtcs);

            // Data without a Values item loads as null.
            Assert.Null(host.Files.SetFeatureData(new FeatureData(host.Model.FeatureId, null, 4), true, true));
        }

        [Theory]
        [InlineData(1, 2)]
        [InlineData(3, 4)]
        [InlineData(4, 3)]
        [InlineData(2, 1)]
        public void DataOfAnotherVersionIsConvertedOnLoad(int savedVersion, int modelVersion)
        {
            var saved = Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, savedVersion, TwoNtcs);
            Model(saved).Schedule.DimLevel.Value = 30;
            var host = Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, modelVersion, TwoNtcs);

            // Loading converts data saved at one version into a model of another, both upward and
            // downward, and the dim level survives.
            var loaded = (MTPIndoorViewModelData)host.Files.SetFeatureData(saved.Files.GetFeatureData(true), true, true);

            Assert.Equal(30, loaded.Schedule.DimLevel.Value);
            Assert.Empty(host.Errors);
        }

        [Theory]
        [InlineData(5, "DataHandler_Error_WhileLoadingFeatureValues")]
        [InlineData(2, "DataHandler_Error_LoadedDataIsNotValid")]
        public void DataThatCannotBeConvertedIsRefused(int savedVersion, string error)
        {
            // A version 3 model gets data saved at version 2, whose version is then set as given.
            // Each case loads as null and reports one error built from the named format with the
            // feature id and that version.
            var host = Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 3, TwoNtcs);
            var data = Host.Open(new FeatureMtpIndoor(), ScriptIds.DimmingDeviceA, 2, TwoNtcs).Files.GetFeatureData(true);
            data.FeatureVersion = savedVersion;

            Assert.Null(host.Files.SetFeatureData(data, true, true));

            // The error formats are public static fields of FeatureGenericStrings, so they are
            // looked up by name.
            var format = (string)typeof(FeatureGenericStrings).GetField(error).GetValue(null);
            Assert.Equal(string.Format(format, host.Model.FeatureId, savedVersion), Assert.Single(host.Errors));
        }

        [Fact]
        public void ConversionStepsUpAndDownOneVersionAtATime()
        {
            var conversion = new MtpIndoorFeatureConversion();
            var values = new DataTable();
            // Version 1 data holds six channel columns in one row.
            for (var channel = 1; channel <= 6; channel++)
            {
                values.Columns.Add("Channel " + channel, typeof(int));
            }

            values.Rows.Add(1, 2, 3, 4, 5, 6);
            var data = new FeatureData("MtpIndoor", null, 1);
            data.ItemData.Add("Values", new FeatureItemData { ItemName = "Values", FeatureData = values });

            // Stepping up to version 4 adds a seventh column set to true, and a
            // LedLightEnginesEnabled item set to false.
            conversion.ConvertData(data, 4, null);
            var upgraded = data.ItemData["Values"].FeatureData;
            Assert.Equal(4, data.FeatureVersion);
            Assert.Equal(new object[] { 1, 2, 3, 4, 5, 6, true }, upgraded.Rows[0].ItemArray);
            Assert.False((bool)data.ItemData["LedLightEnginesEnabled"].FeatureData.Rows[0][0]);

            // Stepping down to 2 removes that item and the seventh column again.
            conversion.ConvertData(data, 2, null);
            Assert.Equal(2, data.FeatureVersion);
            Assert.False(data.ItemData.ContainsKey("LedLightEnginesEnabled"));
            Assert.Equal(6, data.ItemData["Values"].FeatureData.Columns.Count);

            conversion.ConvertData(data, 1, null);
            Assert.Equal(1, data.FeatureVersion);
            // No conversion to version 5 is possible.
            Assert.False(conversion.ConversionPossible(data, 5));
        }
    }
}
