/*
 * Holds the plug-ins' numbers in two fixed tables, one of int and one of double, each read by an
 * integer key. The tables are built once and never changed. Some int entries are cast from
 * ParameterChangedEventArgs.PropertyName, so their values follow that enum's member order and
 * change if the enum is reordered.
 */
using System.Collections.Generic;
using FeatureGenerics.ViewModel;

/// <summary>
/// The plug-ins' numbers, looked up by index: registers, limits, defaults and sizes.
/// </summary>
internal static class Constants
{
    /// <summary>
    /// Keys are sparse: 5, 12 to 18 and 20 to 24, 30 and 31 have no entry. MTPIndoorViewModelData
    /// reads key 8 (2263) and key 9 (1757) as the schedule's default RStartDim and RStopDim, and
    /// keys 2, 11 and 25 as parameter limits.
    /// </summary>
    private static readonly Dictionary<int, int> Int32Values = new Dictionary<int, int>
    {
        { 0, 1 },
        { 1, (int)ParameterChangedEventArgs.PropertyName.Status },
        { 2, 0 },
        { 3, 2 },
        { 4, (int)ParameterChangedEventArgs.PropertyName.StatusMessage },
        { 6, 5 },
        { 7, (int)ParameterChangedEventArgs.PropertyName.All },
        { 8, 2263 },
        { 9, 1757 },
        { 10, 150 },
        { 11, 100 },
        { 19, 10 },
        { 25, 65535 },
        { 26, 0x34 },
        { 27, 8 },
        { 28, 12 },
        { 29, 14 },
        { 32, 100 },
        { 33, 110 },
        { 34, 105 },
        { 35, 95 },
        { 36, 50 },
        { 37, 75 },
        { 38, 90 },
        { 39, 55 },
    };

    private static readonly Dictionary<int, double> DoubleValues = new Dictionary<int, double>
    {
        { 0, 0.0 },
        { 1, 50.0 },
        { 2, 150.0 },
        { 3, 2.55 },
    };

    /// <summary>
    /// The key must exist. A gap such as 5 throws KeyNotFoundException from the dictionary indexer
    /// rather than giving a default.
    /// </summary>
    internal static int GetInt32(int index)
    {
        return Int32Values[index];
    }

    internal static double GetDouble(int index)
    {
        return DoubleValues[index];
    }
}
