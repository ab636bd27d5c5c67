/*
 * Reads and writes the MTP Lite enabled flag as one byte at address 17 of memory bank 0xCF06 on a
 * network node. Read and write requests are queued as actions, and each request first empties the
 * shared enabled DataTable. Read replies are decoded and appended as a row to that table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using Utility;
using NetworkLayout;

internal class MtpLiteScript : MtpLiteScriptBase
{
    private const UInt16 FEATURE_MB = 0xCF06;

    private const Byte ENABLED_ADDR = 17;

    internal MtpLiteScript(ICommunicationManager commManager)
        : base(commManager) { }

    public override List<UInt16> UsedMemoryBanks()
    {
        return new List<UInt16>() { FEATURE_MB };
    }

    internal override void ReadEnabledFromNode(NetworkNode node)
    {
        // ensure data is clean
        DataTable table = FeatureData[FeatureSet.MtpLite.Enabled];
        table.Clear();

        QueueAction(() =>
            {
                ReadEnabled(node);
            }, FeatureSet.MtpLite.Enabled, ReadWriteStatus.Pending, node);
    }

    internal override void WriteEnabledToNode(Boolean enabled, NetworkNode node)
    {
        DataTable data = FeatureData[FeatureSet.MtpLite.Enabled];
        // clear feature data, because we ignore written data, except for errors
        data.Rows.Clear();

        QueueAction(() =>
            {
                WriteEnabled(enabled, node);
            }, FeatureSet.MtpLite.Enabled, ReadWriteStatus.Old, node);
    }

    protected void HandleEnabledReadMessage(CommunicationMessage message)
    {
        // Only a first byte of exactly 1 counts as enabled, so 0, 2 or any other value reads as
        // disabled.
        Boolean enabled = message.Data[0] == 1;
        StoreEnabledValue(enabled);
    }

    protected void StoreEnabledValue(Boolean enabled)
    {
        DataRowCollection rows = FeatureData[FeatureSet.MtpLite.Enabled].Rows;
        // Rows accumulate if several replies arrive with no clear in between.
        rows.Add(enabled);
    }

    private void ReadEnabled(NetworkNode node)
    {
        ReadMemoryBank(FEATURE_MB, ENABLED_ADDR, 1, HandleEnabledReadMessage, node);
    }

    private void WriteEnabled(Boolean enabled, NetworkNode node)
    {
        var data = new[] { (Byte)(enabled ? 1 : 0) };

        // The bank is unlocked only around the single-byte write and locked again right after it.
        UnlockMemoryBank(FEATURE_MB, node);
        WriteMemoryBank(FEATURE_MB, ENABLED_ADDR, data, node);
        LockMemoryBank(FEATURE_MB, node);
    }
}
