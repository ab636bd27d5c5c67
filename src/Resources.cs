/// <summary>
/// Column names of the indoor scripts' tables. The first temperature column, which holds the value
/// written from RStartDim, is named "DimEnd", and the second "DimStart": the data handler and the
/// saved files use the same crossed names.
/// </summary>
internal static class Resources
{
    internal static class ColumnId
    {
        internal const string DimStart = "DimEnd";
        internal const string DimStop = "DimStart";
        internal const string SwitchOff = "SwitchOff";
        internal const string DimLevel = "DimLevel";
    }
}
