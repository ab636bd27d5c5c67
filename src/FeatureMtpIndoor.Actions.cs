/*
 * Reads and writes two indoor-mode values of a network node, an enabled flag and a selected NTC
 * setting, through memory bank 0x34 of the base device. Each public call clears its table in
 * FeatureData and queues an inner action on the base class. Reads pass a callback that adds the
 * decoded value as one row when the reply arrives. Writes unlock the bank, write one byte and lock
 * it again, in that order. The NTC setting is stored as a one-hot bit field ordered like
 * _settingLookUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using FeatureMtpIndoor;
using NetworkLayout;
using Utility;

internal class EnabledFeature : ResistanceDevice
{
    #region technical
    internal EnabledFeature(ICommunicationManager commManager) : base(commManager)
    {
        // The table is registered under the Enabled key, so the request, the write and the read
        // callback below all find it by that key; it has one bool column.
        var enabled = new DataTable(FeatureSet.MtpIndoor.FeatureId);
        enabled.Columns.Add(FeatureSet.MtpIndoor.Enabled, typeof(bool));
        this.FeatureData.Add(FeatureSet.MtpIndoor.Enabled, enabled);
    }
    #endregion

    #region indoor mode
    internal void RequestEnabled(NetworkNode node)
    {
        // The table is cleared first, so it stays empty until OnReadModeEnabled adds the new value
        // and an old row is not taken for the reply.
        this.FeatureData[FeatureSet.MtpIndoor.Enabled].Rows.Clear();

        this.QueueAction(() => this.InnerReadIndoorModeEnabled(node), FeatureSet.MtpIndoor.Enabled, ReadWriteStatus.System, node);
    }

    internal void SetEnabled(bool enabled, NetworkNode node)
    {
        // A write clears the table but adds no row, so it stays empty until the next
        // RequestEnabled.
        this.FeatureData[FeatureSet.MtpIndoor.Enabled].Rows.Clear();

        this.QueueAction(() => this.InnerWriteIndoorModeEnabled(enabled, node), FeatureSet.MtpIndoor.Enabled, ReadWriteStatus.User, node);
    }

    private void InnerReadIndoorModeEnabled(NetworkNode node)
    {
        this.ReadMemoryBank(0x34, 0xA0, 0x01, this.OnReadModeEnabled, node);
    }

    private void InnerWriteIndoorModeEnabled(bool enabled, NetworkNode node)
    {
        var data = new byte[1];
        data[0] = enabled ? (byte)0x01 : (byte)0x00;
        this.UnlockMemoryBank(0x34, node);
        this.WriteMemoryBank(0x34, 0xA0, data, node);
        this.LockMemoryBank(0x34, node);
    }

    private void OnReadModeEnabled(CommunicationMessage message)
    {
        // Any byte other than 0x01 decodes as false.
        var enabled = message.Data[0] == 0x01;
        this.FeatureData[FeatureSet.MtpIndoor.Enabled].Rows.Add(enabled);
    }
    #endregion
}

internal partial class NtcSettingFeature : EnabledFeature
{
    #region ntc setting
    internal void RequestNtcSetting(NetworkNode node)
    {
        this.FeatureData[FeatureSet.MtpIndoor.SelectedNtcSetting].Rows.Clear();

        this.QueueAction(() => this.InnerReadSelectedNtcSetting(node), FeatureSet.MtpIndoor.SelectedNtcSetting, ReadWriteStatus.System, node);
    }

    internal void SetNtcSetting(NtcSetting setting, NetworkNode node)
    {
        // Disabled is rejected before the table is cleared or anything is queued.
        if (setting == NtcSetting.Disabled)
            throw new ArgumentOutOfRangeException(nameof(setting), Strings.ResourceText29);

        this.FeatureData[FeatureSet.MtpIndoor.SelectedNtcSetting].Rows.Clear();

        this.QueueAction(() => this.InnerWriteSelectedNtcSetting(setting, node), FeatureSet.MtpIndoor.SelectedNtcSetting, ReadWriteStatus.User, node);
    }

    private void InnerReadSelectedNtcSetting(NetworkNode node)
    {
        this.ReadMemoryBank(0x34, 0xA1, 0x01, this.OnReadSelectedNtcSetting, node);
    }

    private void InnerWriteSelectedNtcSetting(NtcSetting setting, NetworkNode node)
    {
        // Each bit matches one _settingLookUp entry by position, so a setting at index 2 sets only
        // bit 2 and the byte written is 0x04.
        var b = new BitArray(Constants.GetInt32(27));
        var index = 0;
        foreach (var value in _settingLookUp)
        {
            if (value == setting)
                b[index] = true;
            index++;
        }

        var data = new byte[1];
        b.CopyTo(data, 0);
        this.UnlockMemoryBank(0x34, node);
        this.WriteMemoryBank(0x34, 0xA1, data, node);
        this.LockMemoryBank(0x34, node);
    }

    private void OnReadSelectedNtcSetting(CommunicationMessage message)
    {
        var values = new List<NtcSetting>();

        var flags = new BitArray(message.Data);
        for (var i = 0; i < Constants.GetInt32(27); i++)
        {
            var flag = flags[i];
            if (!flag)
                continue;

            values.Add(_settingLookUp[i]);
        }

        // One set bit gives that setting; several or none give Unknown. For example, 0x04 gives
        // _settingLookUp[2], while 0x06 sets bits 1 and 2 and gives Unknown.
        if (values.Count > 1)
        {
            this.FeatureData[FeatureSet.MtpIndoor.SelectedNtcSetting].Rows.Add(NtcSetting.Unknown);
            return;
        }

        if (!values.Any())
        {
            this.FeatureData[FeatureSet.MtpIndoor.SelectedNtcSetting].Rows.Add(NtcSetting.Unknown);
            return;
        }

        this.FeatureData[FeatureSet.MtpIndoor.SelectedNtcSetting].Rows.Add(values.First());
    }
    #endregion
}
