/*
 * Moves an outdoor dimming feature's settings between its view model, saved DataTables and a
 * device script. GetFeatureData packs the enabled flag, the three dimming values and the selected
 * resistance into three single-row tables keyed by FeatureSet.MtpOutdoor names, and SetFeatureData
 * reads those same tables back into a clone of the model. The Read and Write overrides queue
 * script calls through ExecuteReadWriteFunction, and HandleFeatureDataReceived copies each
 * returned table into TempModel. The columns "OffTempPerc", "OffTempStartDim" and "OffTempStopDim"
 * are read and written by name in several places, so the names must agree everywhere.
 */
using System.Data;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using FeatureMtpIndoor.Outdoor;
using Utility;

internal class MtpOutdoorDataHandler : FeatureDataHandlerBase, IFileDataHandler
{
    public MtpOutdoorDataHandler(MTPOutdoorViewModel model) : base(model, FeatureSet.MtpOutdoor)
    {
    }
    /// <summary>
    /// Direct casts, so a Model or TempModel of any other type throws InvalidCastException on first
    /// use.
    /// </summary>
    MTPOutdoorViewModelData ModelData => (MTPOutdoorViewModelData)Model;
    MTPOutdoorViewModelData TempModelData => (MTPOutdoorViewModelData)TempModel;

    public bool IsDataValidForSaving()
    {
        return Model.IsValid;
    }

    public FeatureData GetFeatureData(bool allowSaving)
    {
        var data = new FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);
        // On invalid data an error is raised and the FeatureData is returned with only its id,
        // extension and version and no items.
        if (!ModelData.IsValid)
        {
            var title = string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId);
            InvokeErrorMessage(title, null);
            return data;
        }

        // With allowSaving false the result is likewise just the header, even for a valid model.
        if (allowSaving)
        {
            var enabled = CreateEnabledTable();
            var values = GetValuesTable();
            var stateResistance = CreateResistanceTable();
            var itemEnabled = new FeatureItemData { FeatureData = enabled };
            var itemValues = new FeatureItemData { FeatureData = values };
            var itemStateResistance = new FeatureItemData { FeatureData = stateResistance };

            itemEnabled.ItemName = FeatureSet.MtpOutdoor.Enabled;
            itemValues.ItemName = FeatureSet.MtpOutdoor.Values;
            itemStateResistance.ItemName = FeatureSet.MtpOutdoor.SelectedResistance;
            
            data.ItemData.Add(itemEnabled.ItemName, itemEnabled);
            data.ItemData.Add(itemValues.ItemName, itemValues);
            data.ItemData.Add(itemStateResistance.ItemName, itemStateResistance);
        }

        return data;
    }

    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled,
        bool allowLoadingConfiguration)
    {
        // All three items must be present even when only one load flag is set; any missing item
        // gives null rather than a partial model.
        if (!data.ItemData.ContainsKey(FeatureSet.MtpOutdoor.Values) ||
            !data.ItemData.ContainsKey(FeatureSet.MtpOutdoor.Enabled) ||
            !data.ItemData.ContainsKey(FeatureSet.MtpOutdoor.SelectedResistance))
        {
            var eventTitle = string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues,
                FeatureId);
            InvokeErrorMessage(eventTitle, null);
            return null;
        }

        // Values are loaded into the clone returned by Model.Clone(), which is what the caller
        // receives, not into Model itself.
        var model = (MTPOutdoorViewModelData)Model.Clone();

        if (allowLoadingEnabled)
        {
            var itemEnabled = data.ItemData[FeatureSet.MtpOutdoor.Enabled];
            // Only row 0 is read, so an empty table throws, and the unboxing cast needs a stored
            // bool.
            var enabled = (bool)itemEnabled.FeatureData.Rows[0][FeatureSet.MtpOutdoor.Enabled];
            model.FeatureEnabled = enabled;
        }

        if (allowLoadingConfiguration)
        {
            var itemValues = data.ItemData[FeatureSet.MtpOutdoor.Values];
            var dtValues = itemValues.FeatureData;
            
            var itemStateResistance = data.ItemData[FeatureSet.MtpOutdoor.SelectedResistance];
            var dtStateResistance = itemStateResistance.FeatureData;

            // These unboxing casts need values stored as int exactly; a long or string in the
            // column throws InvalidCastException.
            model.Schedule.DimLevel.Value = (int)dtValues.Rows[0]["OffTempPerc"];
            model.Schedule.TempStartDim.Value = (int)dtValues.Rows[0]["OffTempStartDim"];
            model.Schedule.TempStopDim.Value = (int)dtValues.Rows[0]["OffTempStopDim"];
            model.SelectedResistance.Value = (int)dtStateResistance.Rows[0][FeatureSet.MtpOutdoor.SelectedResistance];
            
            // Runs after the raw value is set, the same order HandleFeatureDataReceived uses.
            model.InitSelectedResistance();
        }
        
        // Validation runs whatever the flags were, so a clone with nothing loaded is still
        // revalidated.
        model.Validate();
        return model;
    }

    public override void ReadEnabled()
    {
        ExecuteReadWriteFunction(MTPReadEnabled, FeatureSet.MtpOutdoor.Enabled);
    }

    public override void ReadConfiguration()
    {
        var mtpScript = (MtpOutdoorScriptBase)Script;

        // Settings and resistance are queued as two operations, each tagged with a name that
        // HandleFeatureDataReceived dispatches on.
        ExecuteReadWriteFunction(() => mtpScript.QueueReadSettings(ReadNode), FeatureSet.MtpOutdoor.Values);

        ExecuteReadWriteFunction(() => mtpScript.QueueReadSelectedResistance(ModelData.HasMTPExtend, ReadNode),
            FeatureSet.MtpOutdoor.SelectedResistance);
    }

    public override void WriteEnabled()
    {
        var script = (MtpOutdoorScriptBase)Script;
        ExecuteReadWriteFunction(() => script.QueueWriteEnabledState(Model.FeatureEnabled, WriteNode), FeatureSet.MtpOutdoor.Enabled);
    }

    public override void WriteConfiguration()
    {
        var script = (MtpOutdoorScriptBase)Script;

        // The dimming values are copied into locals when WriteConfiguration runs, while the
        // resistance lambda below reads ModelData when it is invoked.
        var highTempPerc = ModelData.Schedule.DimLevel.Value;
        var dimStart = ModelData.Schedule.TempStartDim.Value;
        var dimStop = ModelData.Schedule.TempStopDim.Value;

        ExecuteReadWriteFunction(() => script.QueueWriteDimmingSettings(highTempPerc, dimStart, dimStop, WriteNode), FeatureSet.MtpOutdoor.Values);

        ExecuteReadWriteFunction(() => script.QueueWriteSelectedResistance(ModelData.SelectedResistance.Value,
            ModelData.HasMTPExtend, WriteNode), FeatureSet.MtpOutdoor.SelectedResistance);
    }

    /// <summary>
    /// Results go into TempModel, not Model; a name matching none of the three is ignored.
    /// </summary>
    public override void HandleFeatureDataReceived(string featureName)
    {
        if (featureName == FeatureSet.MtpOutdoor.Values)
        {
            var dt = Script.GetData(featureName);
            // Same row-0 and int-cast rules as SetFeatureData, here applied to the table the
            // script returns.
            TempModelData.Schedule.DimLevel.Value = (int)dt.Rows[0]["OffTempPerc"];
            TempModelData.Schedule.TempStartDim.Value = (int)dt.Rows[0]["OffTempStartDim"];
            TempModelData.Schedule.TempStopDim.Value = (int)dt.Rows[0]["OffTempStopDim"];
        }
        else if (featureName == FeatureSet.MtpOutdoor.Enabled)
        {
            var dt = Script.GetData(featureName);
            TempModelData.FeatureEnabled = (bool)dt.Rows[0][FeatureSet.MtpOutdoor.Enabled];
        }
        else if (featureName == FeatureSet.MtpOutdoor.SelectedResistance)
        {
            var dt = Script.GetData(featureName);
            TempModelData.SelectedResistance.Value = (int) dt.Rows[0][FeatureSet.MtpOutdoor.SelectedResistance];
            TempModelData.InitSelectedResistance();
        }
    }

    /// <summary>
    /// One int column and one row, matching the row 0 that SetFeatureData reads.
    /// </summary>
    public DataTable CreateResistanceTable()
    {
        var table = new DataTable();
        table.Columns.Add(FeatureSet.MtpOutdoor.SelectedResistance, typeof(int));
        table.Rows.Add(ModelData.SelectedResistance.Value);
        return table;
    }

    public DataTable CreateEnabledTable()
    {
        var table = new DataTable();
        table.Columns.Add(FeatureSet.MtpOutdoor.Enabled, typeof(bool));
        table.Rows.Add(Model.FeatureEnabled);
        return table;
    }

    /// <summary>
    /// For DimLevel 40, TempStartDim 25 and TempStopDim 35 this yields one row (40, 25, 35) in that
    /// column order.
    /// </summary>
    private DataTable GetValuesTable()
    {
        var table = new DataTable();
        table.Columns.Add("OffTempPerc", typeof(int));
        table.Columns.Add("OffTempStartDim", typeof(int));
        table.Columns.Add("OffTempStopDim", typeof(int));
        AddValuesToTable(table);
        return table;
    }

    private void AddValuesToTable(DataTable table)
    {
        // Values are positional, so their order must follow the column order in GetValuesTable.
        table.Rows.Add(ModelData.Schedule.DimLevel.Value,
            ModelData.Schedule.TempStartDim.Value,
            ModelData.Schedule.TempStopDim.Value);
    }

    /// <summary>
    /// Named-method counterpart of the lambdas passed to ExecuteReadWriteFunction elsewhere; it
    /// only queues the read.
    /// </summary>
    void MTPReadEnabled()
    {
        var mtpScript = (MtpOutdoorScriptBase)Script;
        mtpScript.QueueReadEnabled(ReadNode);
    }
}
