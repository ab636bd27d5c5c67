/*
 * Opens each of the four feature plugins on its script with one shared DeviceProperties. It checks
 * that the model and handler carry the plugin's FeatureId, that a script exists, that the
 * validated model is valid, that feature data has items, and that no errors were logged.
 */
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using Xunit;

namespace FeatureMtpIndoor.Tests
{
    public class PluginTests
    {
        public static TheoryData<IFeaturePlugin, string> Plugins => new TheoryData<IFeaturePlugin, string>
        {
            { new FeatureMtpIndoor(), ScriptIds.NtcSettingFeature },
            { new FeatureNtcOnLedSet(), ScriptIds.DimmingDeviceA },
            { new FeatureMtpOutdoor(), ScriptIds.MtpOutdoor },
            { new FeatureMtpLite(), ScriptIds.MtpLite },
        };

        [Theory]
        [MemberData(nameof(Plugins))]
        public void HostGetsAWorkingSetFromEachPlugin(IFeaturePlugin plugin, string scriptId)
        {
            // One property set serves all four plugins, including the LED set range used by
            // FeatureNtcOnLedSet.
            var properties = new DeviceProperties { Ntc1Selectable = true, MtpEnabled = true, LedSetMinResistorValue = 3000, LedSetMaxResistorValue = 40000 };

            var host = Host.Open(plugin, scriptId, 4, properties);
            host.Model.Validate();

            Assert.Equal(plugin.FeatureId, host.Model.FeatureId);
            Assert.Equal(plugin.FeatureId, host.Handler.FeatureId);
            Assert.NotNull(host.Handler.Script);
            Assert.True(host.Model.IsValid);
            Assert.NotEmpty(host.Files.GetFeatureData(true).ItemData);
            Assert.Empty(host.Errors);
        }
    }
}
