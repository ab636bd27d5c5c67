/*
 * Abstract base for MTP Lite scripts that declares the read and write entry points. At
 * construction it registers a one-column boolean enabled table in FeatureData.
 */
using System;
using System.Data;
using CommLayer;
using FeatureGenerics.Scripts;
using NetworkLayout;
using Utility;

internal abstract class MtpLiteScriptBase : FeatureScript
{
    internal abstract void ReadEnabledFromNode(NetworkNode node);
    internal abstract void WriteEnabledToNode(Boolean enabled, NetworkNode node);

    protected MtpLiteScriptBase(ICommunicationManager commManager)
        : base(commManager, null)
    {
        DataTable table = new DataTable(FeatureSet.MtpLite.Enabled);
        table.Columns.Add(FeatureSet.MtpLite.Enabled, typeof(Boolean));
        FeatureData.Add(FeatureSet.MtpLite.Enabled, table);
    }
}
