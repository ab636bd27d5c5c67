/*
 * Tests the MTP Lite feature's enabled flag as it goes to device memory and back, through saved
 * feature data, and through malformed input. Each test opens a Host with FeatureMtpLite. A second
 * Host opened with writtenBy shares the first one's Driver, so whatever the first writes, the
 * second reads.
 */
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using Xunit;

namespace FeatureMtpIndoor.Tests
{
    public class MtpLiteTests
    {
        private const ushort Bank = 0xCF06;

        /// <summary>
        /// With writtenBy null the driver argument is null; otherwise the new host shares the
        /// writer's Driver.
        /// </summary>
        private static Host Open(Host writtenBy = null)
        {
            return Host.Open(new FeatureMtpLite(), ScriptIds.MtpLite, 1, null, writtenBy?.Driver);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EnabledFlagComesBack(bool enabled)
        {
            var host = Open();
            // Presets byte 17 to the opposite of the expected value, so the memory assertion
            // passes only if Write really overwrites it.
            host.Poke(Bank, 17, (byte)(enabled ? 0 : 1));
            host.Model.FeatureEnabled = enabled;

            host.Write();
            var reader = Open(host);
            // The reader starts with the opposite flag, so Read must take the value from memory.
            reader.Model.FeatureEnabled = !enabled;

            // True is stored as 1 and false as 0.
            Assert.Equal(new[] { (byte)(enabled ? 1 : 0) }, host.Memory(Bank, 17, 1));
            Assert.Equal(enabled, reader.Read().FeatureEnabled);
        }

        [Fact]
        public void SavedFlagLoadsBack()
        {
            var host = Open();
            host.Model.FeatureEnabled = false;
            // The data is captured while the flag is false and the model is then set to true, so a
            // false result can only come from the data.
            var data = host.Files.GetFeatureData(true);
            host.Model.FeatureEnabled = true;

            Assert.False(host.Files.SetFeatureData(data, true, true).FeatureEnabled);
        }

        [Fact]
        public void DataWithoutTheEnabledItemIsRefused()
        {
            var host = Open();

            // A FeatureData without the Enabled item must give null and exactly one error,
            // formatted with the feature id.
            Assert.Null(host.Files.SetFeatureData(new FeatureData(host.Model.FeatureId, null, 1), true, true));
            Assert.Equal(string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, host.Model.FeatureId), Assert.Single(host.Errors));
        }

        [Fact]
        public void TableWithOtherThanOneRowKeepsTheCurrentValue()
        {
            var host = Open();
            host.Poke(Bank, 17, 0);
            var script = (MtpLiteScript)host.Handler.Script;
            // Reading the node twice and running the queue leaves two rows in the Enabled table,
            // as asserted below.
            script.ReadEnabledFromNode(host.Handler.ReadNode);
            script.ReadEnabledFromNode(host.Handler.ReadNode);
            script.ExecuteQueue();
            var data = host.Files.GetFeatureData(true);
            data.ItemData["Enabled"].FeatureData.Rows.Add(false);

            host.Handler.HandleFeatureDataReceived("Enabled");

            Assert.Equal(2, script.GetData("Enabled").Rows.Count);
            // Memory holds 0, yet the temporary model stays true, so a table with more than one
            // row leaves the current value in place.
            Assert.True(host.Handler.TempModel.FeatureEnabled);
            Assert.True(host.Files.SetFeatureData(data, true, true).FeatureEnabled);
        }
    }
}
