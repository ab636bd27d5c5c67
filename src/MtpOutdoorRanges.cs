/// <summary>
/// The dim level range, in percent, that MtpOutdoorScriptBase accepts.
/// </summary>
internal enum HighTempPerc
{
    Min = 10,
    Max = 100
}

/// <summary>
/// The temperature range named in MtpOutdoorScriptBase's messages.
/// </summary>
internal enum MtpDimLevels
{
    DimLevelMin = 50,
    DimLevelMax = 100
}

/// <summary>
/// The first and last of the outdoor probes that MtpOutdoorScriptBase accepts.
/// </summary>
internal enum MtpResistances
{
    retRes12K = 0,
    retRes43K = 2
}
