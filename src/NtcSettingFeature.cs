using System.Collections.Generic;
using System.Data;
using CommLayer;
using Utility;

/// <summary>
/// The NTC that the driver uses, one bit each in the selection byte.
/// </summary>
internal enum NtcSetting
{
    Unknown,
    Disabled,
    Custom,
    Ntc1,
    Ntc2,
    Ntc3,
    LedLightEngines
}

internal partial class NtcSettingFeature
{
    /// <summary>
    /// The setting of each bit of the selection byte, lowest bit first.
    /// </summary>
    private static readonly List<NtcSetting> _settingLookUp = new List<NtcSetting>
    {
        NtcSetting.Custom,
        NtcSetting.Ntc1,
        NtcSetting.Ntc2,
        NtcSetting.Ntc3,
        NtcSetting.LedLightEngines,
        NtcSetting.Disabled,
        NtcSetting.Disabled,
        NtcSetting.Disabled
    };

    internal NtcSettingFeature(ICommunicationManager commManager) : base(commManager)
    {
        var selectedNtcSetting = new DataTable(FeatureSet.MtpIndoor.FeatureId);
        selectedNtcSetting.Columns.Add(FeatureSet.MtpIndoor.SelectedNtcSetting, typeof(NtcSetting));
        this.FeatureData.Add(FeatureSet.MtpIndoor.SelectedNtcSetting, selectedNtcSetting);
    }
}
