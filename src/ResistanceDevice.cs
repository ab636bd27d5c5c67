/*
 * Adds a beta value and resistance pair to the DimmingDeviceB behaviour, kept in a two-column
 * table registered under MtpIndoor.Resistance. The public read and write methods clear that table
 * and queue the bank work through QueueAction, so the node is accessed later rather than inside
 * the call. A read sends two register requests whose replies both go to
 * HandleReducerResistanceBank. That handler keeps the beta value in a field and adds one row when
 * the resistance reply arrives. A write reverses both 16-bit buffers and writes them between an
 * unlock and a lock of the bank.
 */
using System;
using System.Data;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics;
using NetworkLayout;
using static Utility.FeatureSet;

#pragma warning disable 1591

/// <summary>
/// Implements the resistance version of MtpIndoor feature.
/// </summary>
internal class ResistanceDevice : DimmingDeviceB
{
    /// <summary>
    /// Holds the beta value from its reply until the resistance reply arrives and the row is built.
    /// </summary>
    private int _betaValue;

    #region Constructors

    /// <summary>
    /// The table columns are beta first, then resistance. HandleReducerResistanceBank fills rows by
    /// position, so both must change together.
    /// </summary>
    internal ResistanceDevice(ICommunicationManager commManager)
        : base(commManager)
    {
        var dataTable = new DataTable(MtpIndoor.FeatureId);
        dataTable.Columns.Add("betaValue", typeof(int));
        dataTable.Columns.Add("Resistance", typeof(int));

        FeatureData.Add(MtpIndoor.Resistance, dataTable);
    }

    #endregion

    #region FeatureMtpIndoor implementations

    /// <summary>
    /// Clearing before queueing removes rows from an earlier read before the new replies start
    /// arriving.
    /// </summary>
    internal void ReadResistance(NetworkNode node)
    {
        FeatureData[MtpIndoor.Resistance].Clear();
        QueueAction(() => ReadFullReducerResistanceBank(node),
            MtpIndoor.Resistance, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Each argument is checked against the Constants.GetInt32(2) and Constants.GetInt32(25)
    /// bounds. An ArgumentException is thrown before anything is cleared or queued.
    /// </summary>
    internal void WriteResistance(int resistance, int betaValue, NetworkNode node)
    {
        if (resistance < Constants.GetInt32(2))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange,
                "\"resistance\"", "not less than 0 and not more than 65535"));
        }

        if (resistance > Constants.GetInt32(25))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange,
                "\"resistance\"", "not less than 0 and not more than 65535"));
        }

        if (betaValue < Constants.GetInt32(2))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange,
                "\"betaValue\"", "not less than 0 and not more than 65535"));
        }

        if (betaValue > Constants.GetInt32(25))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange,
                "\"betaValue\"", "not less than 0 and not more than 65535"));
        }

        // Clears the table as ReadResistance does; the write itself adds no rows, because only the
        // read handler fills the table.
        FeatureData[MtpIndoor.Resistance].Clear();
        QueueAction(() => WriteReducerResistanceBank(resistance, betaValue, node),
            MtpIndoor.Resistance, ReadWriteStatus.Write, node);
    }

    private void ReadFullReducerResistanceBank(NetworkNode node)
    {
        // Requests beta first, then resistance; the handler adds a row only on the resistance
        // reply, so this order matters.
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(28), (byte)Constants.GetInt32(3), HandleReducerResistanceBank, node);
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(29), (byte)Constants.GetInt32(3), HandleReducerResistanceBank, node);
    }

    private void WriteReducerResistanceBank(int resistance, int betaValue, NetworkNode node)
    {
        var buffer = BitConverter.GetBytes(Convert.ToUInt16(betaValue));
        var resistanceBuffer = BitConverter.GetBytes(Convert.ToUInt16(resistance));

        // On a little-endian host the reversal makes each buffer high byte first, the order
        // HandleReducerResistanceBank decodes, e.g. beta 300 becomes {0x01, 0x2C}.
        Array.Reverse(buffer);
        Array.Reverse(resistanceBuffer);

        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(28), buffer, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(29), resistanceBuffer, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    /// <summary>
    /// Replies from any address other than the two requested ones are ignored.
    /// </summary>
    private void HandleReducerResistanceBank(CommunicationMessage message)
    {
        var addr = message.Addr;

        // Beta Value
        if (addr == Constants.GetInt32(28))
        {
            _betaValue = (message.Data[Constants.GetInt32(2)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(0)];
            return;
        }

        // Resistance
        if (message.Addr != Constants.GetInt32(29))
        {
            return;
        }

        // Decodes the value with the same byte pairing as the beta value above and the
        // DimmingDeviceB handlers.
        var resistance = (message.Data[Constants.GetInt32(2)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(0)];

        // Beta and resistance are placed by index into an array sized by Constants.GetInt32(3),
        // and the table takes them in that positional order.
        var row = new object[Constants.GetInt32(3)];
        row[Constants.GetInt32(2)] = _betaValue;
        row[Constants.GetInt32(0)] = resistance;
        FeatureData[MtpIndoor.Resistance].Rows.Add(row);
    }

    #endregion FeatureMtpIndoor implementations
}
