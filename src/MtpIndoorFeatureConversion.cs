/*
 * Converts stored MTP indoor feature data between versions 1.00 and 1.03, one step at a time.
 * ConvertData picks a direction by comparing the stored version with the target, then UpgradeData
 * or DowngradeData runs a chain of single-step converters. Each step changes the FeatureData in
 * place and sets its FeatureVersion, so the next check in the chain sees the new version. The 1.00
 * to 1.01 steps change only the version number, the 1.01 to 1.02 steps add or drop the Device info
 * column of the Values table, and the 1.02 to 1.03 steps add or remove the LedLightEnginesEnabled
 * item.
 */
using System.Collections.Generic;
using System.Data;

using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureMtpIndoor;
using Utility;

internal class
    MtpIndoorFeatureConversion:
        IFeatureConversion
{
    #region Methods

    /// <summary>
    /// Both the stored and the target version must lie between Version_1_00 and Version_1_03
    /// inclusive; the comparisons rely on those enum values rising in order.
    /// </summary>
    public bool ConversionPossible(FeatureData data, int targetVersion)
    {
        return data.FeatureVersion >= (int)Versions.Version_1_00
            && data.FeatureVersion <= (int)Versions.Version_1_03
            && targetVersion >= (int)Versions.Version_1_00
            && targetVersion <= (int)Versions.Version_1_03;
    }

    public void ConvertData(
        FeatureData data,
        int targetVersion,
        List<string> warnings)
    {
        // When the versions are equal, neither branch runs and the data is left unchanged;
        // warnings is never written to.
        if (data.FeatureVersion < targetVersion)
        {
            UpgradeData(data, targetVersion);
        }
        else if (data.FeatureVersion > targetVersion)
        {
            DowngradeData(data, targetVersion);
        }
    }

    /// <summary>
    /// The checks run in rising order and each step raises data.FeatureVersion, so one call can
    /// chain steps. For example, from 1.00 to 1.03, the first step sets 1.01, the second sees 1.01
    /// with a higher target and sets 1.02, and the third sets 1.03.
    /// </summary>
    private static void UpgradeData(FeatureData data, int targetVersion)
    {
        if (data.FeatureVersion == (int)Versions.Version_1_00)
        {
            UpgradeData_1_0_1_1(data);
        }

        if (data.FeatureVersion == (int)Versions.Version_1_01 && targetVersion > (int)Versions.Version_1_01)
        {
            UpgradeData_1_1_1_2(data);
        }

        if (data.FeatureVersion == (int)Versions.Version_1_02 && targetVersion > (int)Versions.Version_1_02)
        {
            UpgradeData_1_2_1_3(data);
        }
    }

    /// <summary>
    /// This mirrors UpgradeData in falling order. For example, from 1.03 to 1.01, the first step
    /// sets 1.02, the second sees a target below 1.02 and sets 1.01, and the third stops because
    /// the target is not below 1.01.
    /// </summary>
    private static void DowngradeData(FeatureData data, int targetVersion)
    {
        if (data.FeatureVersion == (int)Versions.Version_1_03)
        {
            DowngradeData_1_3_1_2(data);
        }

        if (data.FeatureVersion == (int)Versions.Version_1_02 && targetVersion < (int)Versions.Version_1_02)
        {
            DowngradeData_1_2_1_1(data);
        }

        if (data.FeatureVersion == (int)Versions.Version_1_01 && targetVersion < (int)Versions.Version_1_01)
        {
            DowngradeData_1_1_1_0(data);
        }
    }

    /// <summary>
    /// No data changes in this step; only the version number moves.
    /// </summary>
    private static void UpgradeData_1_0_1_1(FeatureData data)
    {
        data.FeatureVersion = (int)Versions.Version_1_01;
    }

    private static void UpgradeData_1_1_1_2(FeatureData data)
    {
        data.FeatureVersion = (int)Versions.Version_1_02;

        // The Values item must exist, and row 0 of its table must hold int values in the columns
        // Channel 1 to Channel 6, or the lookups and casts throw. Only row 0 is carried over;
        // other rows and columns are dropped.
        var oldDataTable = data.ItemData[FeatureSet.MtpIndoor.Values].FeatureData;

        var newTable = new DataTable();
        newTable.Columns.Add("Channel 1", typeof(int));
        newTable.Columns.Add("Channel 2", typeof(int));
        newTable.Columns.Add("Channel 3", typeof(int));
        newTable.Columns.Add("Channel 4", typeof(int));
        newTable.Columns.Add("Channel 5", typeof(int));
        newTable.Columns.Add("Channel 6", typeof(int));
        newTable.Columns.Add("Device info", typeof(bool));

        var channel1 = (int) oldDataTable.Rows[0]["Channel 1"];
        var channel2 = (int) oldDataTable.Rows[0]["Channel 2"];
        var channel3 = (int) oldDataTable.Rows[0]["Channel 3"];
        var channel4 = (int) oldDataTable.Rows[0]["Channel 4"];
        var channel5 = (int) oldDataTable.Rows[0]["Channel 5"];
        var channel6 = (int) oldDataTable.Rows[0]["Channel 6"];

        // Values follow column order, and Device info starts as true for upgraded data.
        newTable.Rows.Add(
            channel1,
            channel2,
            channel3,
            channel4,
            channel5, 
            channel6, 
            true);

        // The rebuilt table replaces the old one outright.
        data.ItemData[FeatureSet.MtpIndoor.Values].FeatureData = newTable;
    }

    private static void UpgradeData_1_2_1_3(FeatureData data)
    {
        data.FeatureVersion = (int)Versions.Version_1_03;

        // The table, its column and the item all use the LedLightEnginesEnabled name. The 0 added
        // as the row value is converted to false by the bool column.
        var dataTable = new DataTable(FeatureSet.MtpIndoor.LedLightEnginesEnabled);
        dataTable.Columns.Add(FeatureSet.MtpIndoor.LedLightEnginesEnabled, typeof(bool));
        dataTable.Rows.Add(0);

        var newItem = new FeatureItemData {ItemName = FeatureSet.MtpIndoor.LedLightEnginesEnabled, FeatureData = dataTable};
        // The item is keyed by ItemName, the same key DowngradeData_1_3_1_2 removes.
        data.ItemData.Add(newItem.ItemName, newItem);
    }

    private static void DowngradeData_1_3_1_2(FeatureData data)
    {
        data.FeatureVersion = (int)Versions.Version_1_02;

        // The whole item is dropped, so the stored flag is lost and a later upgrade recreates it
        // as false.
        data.ItemData.Remove(FeatureSet.MtpIndoor.LedLightEnginesEnabled);
    }

    private static void DowngradeData_1_2_1_1(FeatureData data)
    {
        data.FeatureVersion = (int)Versions.Version_1_01;

        // Only the column is removed; the channel values and the row stay. A later upgrade
        // rebuilds the table with Device info reset to true. DataColumnCollection.Remove throws if
        // the column is absent.
        data.ItemData[FeatureSet.MtpIndoor.Values].FeatureData.Columns.Remove("Device info");
    }

    private static void DowngradeData_1_1_1_0(FeatureData data)
    {
        // No data changes in this step; only the version number moves.
        data.FeatureVersion = (int)Versions.Version_1_00;
    }

    #endregion
}
