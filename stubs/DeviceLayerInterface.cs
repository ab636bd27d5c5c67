// Stand-in for the host program's device layer: the properties that a driver type reports, which
// the host fills for the driver at hand and hands to the plug-ins. Null means not reported.
using DeviceLayerInterface.FeatureProperties;

namespace DeviceLayerInterface
{
    public interface IDeviceProperties
    {
    }

    public class DeviceProperties : IPropertiesMtpIndoor, IPropertiesNtcOnLedSet, IPropertiesMtpOutdoor
    {
        public bool? Ntc1Selectable { get; set; }
        public bool? Ntc2Selectable { get; set; }
        public bool? Ntc3Selectable { get; set; }
        public bool? ShutdownTemperatureMtpConfigurable { get; set; }
        public int? DimStartStopDelta { get; set; }
        public bool? HasLedLightEngines { get; set; }
        public int? MinimumDimLevel { get; set; }
        public bool? MtpEnabled { get; set; }
        public bool? ShowAocWarningOnNtcOnLedSetTab { get; set; }
        public int? LedSetMinResistorValue { get; set; }
        public int? LedSetMaxResistorValue { get; set; }
    }
}

namespace DeviceLayerInterface.FeatureProperties
{
    public interface IPropertiesMtpIndoor : IDeviceProperties
    {
        bool? Ntc1Selectable { get; }
        bool? Ntc2Selectable { get; }
        bool? Ntc3Selectable { get; }
        bool? ShutdownTemperatureMtpConfigurable { get; }
        int? DimStartStopDelta { get; }
        bool? HasLedLightEngines { get; }
        int? MinimumDimLevel { get; }
        bool? MtpEnabled { get; }
    }

    public interface IPropertiesNtcOnLedSet : IDeviceProperties
    {
        bool? ShutdownTemperatureMtpConfigurable { get; }
        int? DimStartStopDelta { get; }
        bool? ShowAocWarningOnNtcOnLedSetTab { get; }
        int? LedSetMinResistorValue { get; }
        int? LedSetMaxResistorValue { get; }
    }

    public interface IPropertiesMtpOutdoor : IDeviceProperties
    {
        bool? HasLedLightEngines { get; }
        bool? MtpEnabled { get; }
    }
}
