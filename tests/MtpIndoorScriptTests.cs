/*
 * Runs the MTP indoor plug-in's scripts against the driver. Each value written through the handler
 * is checked twice: as raw bytes in bank 0x34, and as the value a second host on the same driver
 * reads back. The refusal tests show that out-of-range values throw before any register is
 * written. Some tests call the script directly to queue a request, execute the queue and read its
 * data table.
 */
using System;
using System.Data;
using System.Linq;
using DeviceLayerInterface;
using FeatureGenerics;
using Xunit;

namespace FeatureMtpIndoor.Tests
{
    public class MtpIndoorScriptTests
    {
        /// <summary>
        /// All three NTCs are selectable, so selection indices 0 to 2 are valid.
        /// </summary>
        private static readonly DeviceProperties AllNtcs = new DeviceProperties { Ntc1Selectable = true, Ntc2Selectable = true, Ntc3Selectable = true };

        /// <summary>
        /// Always opens at feature version 4; with writtenBy, the new host shares that host's
        /// driver and memory.
        /// </summary>
        private static Host Open(string scriptId, DeviceProperties properties = null, Host writtenBy = null)
        {
            return Host.Open(new FeatureMtpIndoor(), scriptId, 4, properties, writtenBy?.Driver);
        }

        /// <summary>
        /// A new host has its own model, so whatever it returns must come from the driver's memory.
        /// </summary>
        private static MTPIndoorViewModelData ReadBack(Host host, string scriptId, DeviceProperties properties = null)
        {
            return (MTPIndoorViewModelData)Open(scriptId, properties, host).Read();
        }

        /// <summary>
        /// For example, 3402 is 0x0D4A, which gives {0x0D, 0x4A} big-endian and {0x4A, 0x0D}
        /// little-endian.
        /// </summary>
        private static byte[] Register(int value, bool bigEndian)
        {
            return bigEndian ? new[] { (byte)(value >> 8), (byte)value } : new[] { (byte)value, (byte)(value >> 8) };
        }

        /// <summary>
        /// DimmingDeviceA stores the thresholds low byte first and DimmingDeviceB high byte first.
        /// The thresholds sit at offsets 6, 8 and 10, and the dim level is one byte at offset 5.
        /// </summary>
        [Theory]
        [InlineData(ScriptIds.DimmingDeviceA, false)]
        [InlineData(ScriptIds.DimmingDeviceB, true)]
        public void ThresholdsAndDimLevelComeBackInTheScriptsByteOrder(string scriptId, bool bigEndian)
        {
            // With a configurable shutdown temperature, the turn-off register at offset 10 takes
            // part. The reading host needs the same properties.
            var turnOffPoint = new DeviceProperties { ShutdownTemperatureMtpConfigurable = true };
            var host = Open(scriptId, turnOffPoint);
            var model = (MTPIndoorViewModelData)host.Model;
            model.Schedule.RStartDim.Value = 3402;
            model.Schedule.RStopDim.Value = 2591;
            model.Schedule.RTurnOff.Value = 2001;
            model.Schedule.DimLevel.Value = 70;

            host.Write();
            var read = ReadBack(host, scriptId, turnOffPoint);

            Assert.Equal(Register(3402, bigEndian), host.Memory(Host.IndoorBank, 6, 2));
            Assert.Equal(Register(2591, bigEndian), host.Memory(Host.IndoorBank, 8, 2));
            Assert.Equal(Register(2001, bigEndian), host.Memory(Host.IndoorBank, 10, 2));
            Assert.Equal(new byte[] { 70 }, host.Memory(Host.IndoorBank, 5, 1));
            Assert.Equal((3402, 2591, 2001, 70), (read.Schedule.RStartDim.Value, read.Schedule.RStopDim.Value, read.Schedule.RTurnOff.Value, read.Schedule.DimLevel.Value));
        }

        [Fact]
        public void WithoutTurnOffPointTheSwitchOffRegisterIsNeitherWrittenNorRead()
        {
            var host = Open(ScriptIds.DimmingDeviceA);
            // These bytes read as 0x1234 = 4660 little-endian. Finding them unchanged after Write
            // shows the register was skipped.
            host.Poke(Host.IndoorBank, 10, 0x34, 0x12);
            ((MTPIndoorViewModelData)host.Model).Schedule.RStartDim.Value = 3402;

            host.Write();
            var read = ReadBack(host, ScriptIds.DimmingDeviceA);

            Assert.Equal(new byte[] { 0x34, 0x12 }, host.Memory(Host.IndoorBank, 10, 2));
            Assert.Equal(3402, read.Schedule.RStartDim.Value);
            // The read model keeps the default turn-off value rather than 4660, so the register
            // was not read either.
            Assert.Equal(((MTPIndoorViewModelData)host.Model).Schedule.RTurnOff.Value, read.Schedule.RTurnOff.Value);
        }

        [Fact]
        public void ModelReadFromTheDriverEqualsTheWrittenOneUntilASettingDiffers()
        {
            var host = Open(ScriptIds.NtcSettingFeature, AllNtcs);
            var model = (MTPIndoorViewModelData)host.Model;

            host.Write();
            var read = host.Read();
            // Right after the round trip, the model read from the driver must equal the written
            // one; one changed dim level must make them differ.
            var same = model.EqualsViewModelFromDevice(read, true, true);
            model.Schedule.DimLevel.Value = 40;

            Assert.True(same);
            Assert.False(model.EqualsViewModelFromDevice(read, true, true));
        }

        [Theory]
        [InlineData(ScriptIds.ResistanceDevice)]
        [InlineData(ScriptIds.EnabledFeature)]
        public void BetaValueAndResistanceComeBack(string scriptId)
        {
            var host = Open(scriptId);
            var model = (MTPIndoorViewModelData)host.Model;
            model.BetaValue.Value = 3977;
            model.ResistanceValue.Value = 10000;

            host.Write();
            var read = ReadBack(host, scriptId);

            // Beta at offset 12 and resistance at offset 14 are big-endian for both scripts here.
            // For example, 3977 = 0x0F89 gives {0x0F, 0x89}.
            Assert.Equal(Register(3977, true), host.Memory(Host.IndoorBank, 12, 2));
            Assert.Equal(Register(10000, true), host.Memory(Host.IndoorBank, 14, 2));
            Assert.Equal((3977, 10000), (read.BetaValue.Value, read.ResistanceValue.Value));
        }

        [Theory]
        [InlineData(ScriptIds.EnabledFeature, true)]
        [InlineData(ScriptIds.EnabledFeature, false)]
        [InlineData(ScriptIds.NtcSettingFeature, true)]
        public void EnabledFlagComesBack(string scriptId, bool enabled)
        {
            var host = Open(scriptId, AllNtcs);
            // The opposite byte is poked first, so the test only passes if Write changed it: 1 for
            // enabled, 0 for disabled.
            host.Poke(Host.IndoorBank, 0xA0, (byte)(enabled ? 0 : 1));
            host.Model.FeatureEnabled = enabled;

            host.Write();

            Assert.Equal(new[] { (byte)(enabled ? 1 : 0) }, host.Memory(Host.IndoorBank, 0xA0, 1));
            Assert.Equal(enabled, ReadBack(host, scriptId, AllNtcs).FeatureEnabled);
        }

        /// <summary>
        /// NTC index i is written as bit i + 1: index 0 gives 0x02, 1 gives 0x04 and 2 gives 0x08.
        /// </summary>
        [Theory]
        [InlineData(0, 0x02)]
        [InlineData(1, 0x04)]
        [InlineData(2, 0x08)]
        public void EachAvailableNtcIsWrittenAsItsBitAndReadBack(int index, byte selection)
        {
            var host = Open(ScriptIds.NtcSettingFeature, AllNtcs);
            ((MTPIndoorViewModelData)host.Model).SelectedResistanceIndex.Value = index;

            host.Write();

            Assert.Equal(new[] { selection }, host.Memory(Host.IndoorBank, 0xA1, 1));
            Assert.Equal(index, ReadBack(host, ScriptIds.NtcSettingFeature, AllNtcs).SelectedResistanceIndex.Value);
        }

        [Fact]
        public void EnabledLedLightEnginesAreWrittenInsteadOfTheNtcAndReadBack()
        {
            var engines = new DeviceProperties { Ntc1Selectable = true, HasLedLightEngines = true };
            var host = Open(ScriptIds.NtcSettingFeature, engines);
            // A driver with LED light engines starts the model with them enabled.
            Assert.True(((MTPIndoorViewModelData)host.Model).LightEnginesEnabled.Value);

            host.Write();
            // The reading host claims no light engines, yet still reads them as enabled. That
            // shows the value comes from the 0x10 byte, not from the properties.
            var read = ReadBack(host, ScriptIds.NtcSettingFeature, new DeviceProperties { Ntc1Selectable = true, HasLedLightEngines = false });

            Assert.Equal(new byte[] { 0x10 }, host.Memory(Host.IndoorBank, 0xA1, 1));
            Assert.True(read.LightEnginesEnabled.Value);
        }

        /// <summary>
        /// A byte with no bit set (0x00) or with two bits set (0x06) reads as Unknown. Bit 0x01
        /// reads as Custom and 0x20 as Disabled.
        /// </summary>
        [Theory]
        [InlineData(0x00, "Unknown")]
        [InlineData(0x06, "Unknown")]
        [InlineData(0x01, "Custom")]
        [InlineData(0x20, "Disabled")]
        public void SelectionByteReadsAsTheSettingOfItsOneBit(byte selection, string expected)
        {
            var host = Open(ScriptIds.NtcSettingFeature, AllNtcs);
            host.Poke(Host.IndoorBank, 0xA1, selection);
            var script = (NtcSettingFeature)host.Handler.Script;

            // The request is only queued here; ExecuteQueue performs the read that fills the data
            // table.
            script.RequestNtcSetting(host.Handler.ReadNode);
            script.ExecuteQueue();

            DataTable table = script.GetData("SelectedNtcSetting");
            Assert.Equal(expected, ((NtcSetting)Assert.Single(table.Rows.Cast<DataRow>())[0]).ToString());
        }

        [Fact]
        public void DisabledCannotBeWrittenAsTheSelection()
        {
            var host = Open(ScriptIds.NtcSettingFeature, AllNtcs);

            // Disabled can be read back but not written.
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => ((NtcSettingFeature)host.Handler.Script).SetNtcSetting(NtcSetting.Disabled, host.Handler.WriteNode));

            Assert.Equal("setting", error.ParamName);
        }

        /// <summary>
        /// 70000 is above 65535, and -1 for the stop threshold is below zero. The expected message
        /// uses the names and range text as they stand.
        /// </summary>
        [Theory]
        [InlineData(ScriptIds.DimmingDeviceA, 70000, 1757, "37924")]
        [InlineData(ScriptIds.DimmingDeviceB, 2263, -1, "37939")]
        public void ThresholdOutsideTheRegisterIsRefusedAndNothingIsWritten(string scriptId, int start, int stop, string name)
        {
            var host = Open(scriptId);
            var model = (MTPIndoorViewModelData)host.Model;
            // Without the model's handlers, the out-of-range values stay as set until the write.
            model.UnsubscribeEvents();
            model.Schedule.RStartDim.Value = start;
            model.Schedule.RStopDim.Value = stop;

            var error = Assert.Throws<ArgumentException>(() => host.Handler.WriteConfiguration());

            Assert.Equal(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, name, "37949"), error.Message);
            // The driver memory stays empty, so the check runs before any register is written,
            // valid ones included.
            Assert.Empty(host.Driver.Memory);
        }

        [Fact]
        public void DimLevelAbovePercentIsRefusedAndNotWritten()
        {
            var host = Open(ScriptIds.DimmingDeviceA);
            var model = (MTPIndoorViewModelData)host.Model;
            model.UnsubscribeEvents();
            // 101 is above the 100 percent maximum.
            model.Schedule.DimLevel.Value = 101;

            var error = Assert.Throws<ArgumentException>(() => host.Handler.WriteConfiguration());

            Assert.Equal(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, "37889", "37910"), error.Message);
            Assert.Equal(new byte[] { 0 }, host.Memory(Host.IndoorBank, 5, 1));
        }

        [Theory]
        [InlineData(70000, 3895, "\"resistance\"")]
        [InlineData(47000, -5, "\"betaValue\"")]
        public void ResistanceOrBetaOutsideTheRegisterIsRefusedAndNotWritten(int resistance, int beta, string name)
        {
            var host = Open(ScriptIds.ResistanceDevice);
            var model = (MTPIndoorViewModelData)host.Model;
            model.UnsubscribeEvents();
            model.ResistanceValue.Value = resistance;
            model.BetaValue.Value = beta;

            var error = Assert.Throws<ArgumentException>(() => host.Handler.WriteConfiguration());

            Assert.Equal(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, name, "not less than 0 and not more than 65535"), error.Message);
            // All four bytes at offsets 12 to 15 stay zero, so the valid value of the pair is not
            // written either.
            Assert.Equal(new byte[4], host.Memory(Host.IndoorBank, 12, 4));
        }

        [Fact]
        public void NtcIndexPastTheListIsRefusedAndTheSelectionIsNotWritten()
        {
            var host = Open(ScriptIds.NtcSettingFeature, AllNtcs);
            var model = (MTPIndoorViewModelData)host.Model;
            model.UnsubscribeEvents();
            // Index 3 lies past the three selectable NTCs; the selection byte must stay 0.
            model.SelectedResistanceIndex.Value = 3;

            var error = Assert.Throws<ArgumentOutOfRangeException>(() => host.Handler.WriteConfiguration());

            Assert.Equal("37340", error.ParamName);
            Assert.Equal(new byte[] { 0 }, host.Memory(Host.IndoorBank, 0xA1, 1));
        }

        [Fact]
        public void UnknownScriptIdGivesNoScript()
        {
            // An unknown id gives null rather than an exception.
            Assert.Null(new FeatureMtpIndoor().GetScript("no such script", new CommLayer.StandInDriver()));
        }
    }
}
