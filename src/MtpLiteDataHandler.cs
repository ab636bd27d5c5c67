/*
 * Bridges the MTP Lite view model with file storage and the device script for a single boolean
 * enabled value. Saving packs Model.FeatureEnabled into a one-column, one-row DataTable under the
 * MtpLite enabled item. Loading clones the model, applies that table and validates the clone.
 * Device reads go through MtpLiteScript, and received tables are applied to the temporary model
 * rather than to Model.
 */
using System;
using System.Data;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.Lite;
using Utility;

internal class MtpLiteDataHandler : FeatureDataHandlerBase, IFileDataHandler
{
    public MtpLiteDataHandler(MTPLiteViewModel model)
        : base(model, FeatureSet.MtpLite)
    {

    }

    private MTPLiteViewModelData TempModelData => (MTPLiteViewModelData)TempModel;

    public bool IsDataValidForSaving()
    {
        return Model.IsValid;
    }

    public FeatureData GetFeatureData(bool allowSaving)
    {
        FeatureData data = new FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);

        // An invalid model reports an error and returns data with no items. When saving is
        // disallowed, the same empty data is returned without an error.
        if (Model.IsValid == false)
        {
            string message = String.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId);
            InvokeErrorMessage(message);
            return data;
        }
        else if (allowSaving == false)
        {
            return data;
        }

        DataTable table = GetEnabledFeatureDataTable();

        FeatureItemData item = new FeatureItemData
        {
            ItemName = FeatureSet.MtpLite.Enabled,
            FeatureData = table,
        };

        data.ItemData.Add(item.ItemName, item);

        return data;
    }

    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration)
    {
        // A file without the enabled item is rejected with null rather than a partial model.
        if (data.ItemData.ContainsKey(FeatureSet.MtpLite.Enabled) == false)
        {
            string message = String.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId);
            InvokeErrorMessage(message);
            return null;
        }

        // Works on a clone so Model stays untouched. When enabled loading is off, the clone is
        // returned with only validation applied.
        MTPLiteViewModelData model = (MTPLiteViewModelData)Model.Clone();

        if (allowLoadingEnabled)
        {
            var table = data.ItemData[FeatureSet.MtpLite.Enabled].FeatureData;
            SetEnabledFeatureDataTable(table, model);
        }

        model.Validate();
        return model;
    }

    public override void ReadEnabled()
    {
        var script = (MtpLiteScript)Script;
        ExecuteReadWriteFunction(() => script.ReadEnabledFromNode(ReadNode), FeatureSet.MtpLite.Enabled);
    }

    public override void WriteEnabled()
    {
        var script = (MtpLiteScript)Script;
        ExecuteReadWriteFunction(() => script.WriteEnabledToNode(Model.FeatureEnabled, WriteNode), FeatureSet.MtpLite.Enabled);
    }

    public override void HandleFeatureDataReceived(string featureName)
    {
        // Only the enabled table is applied to the temporary model; tables for other feature names
        // are fetched but ignored.
        DataTable table = Script.GetData(featureName);

        if (featureName == FeatureSet.MtpLite.Enabled)
        {
            SetEnabledFeatureDataTable(table, TempModelData);
        }
    }

    private DataTable GetEnabledFeatureDataTable()
    {
        DataTable table = new DataTable(FeatureSet.MtpLite.Enabled);
        table.Columns.Add(FeatureSet.MtpLite.Enabled, typeof(Boolean));
        DataRowCollection rows = table.Rows;
        rows.Add(Model.FeatureEnabled);
        return table;
    }

    private void SetEnabledFeatureDataTable(DataTable table, MTPLiteViewModelData model)
    {
        // A table without the column, or without exactly one row, leaves the model unchanged. For
        // example, a cleared table with zero rows keeps the previous value.
        if (table.Columns.Contains(FeatureSet.MtpLite.Enabled))
        {

            if (table.Rows.Count == 1)
            {
                var enabled = (Boolean)table.Rows[0][FeatureSet.MtpLite.Enabled];
                model.FeatureEnabled = enabled;
            }
        }
    }
}
