/*
 * Mirrors DimmingDeviceA register for register but stores its 16-bit values high byte first.
 * Writes reverse the BitConverter output on little-endian hosts, and reads take the two reply
 * bytes in swapped positions. The bank, the addresses and the callback flow are the same. Three
 * range reads feed one handler that keeps start and stop and adds a row on the switch-off reply,
 * and each write is wrapped in an unlock and a lock of the bank. ResistanceDevice derives from
 * this class and reuses its bank and read decoding.
 */
using System;
using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;


#pragma warning disable 1591

/// <summary>
/// Implements the big-endian version of MtpIndoor feature.
/// </summary>
internal class DimmingDeviceB : MtpIndoorScriptBase
{
    #region Constructors

    internal DimmingDeviceB(ICommunicationManager commManager)
        : base(commManager)
    {
    }

    #endregion

    public override List<ushort> UsedMemoryBanks()
    {
        return new List<ushort> { (ushort)Constants.GetInt32(26) };
    }

    #region FeatureMtpIndoor implementations

    protected override void ReadTempValuesFromNode(NetworkNode node)
    {
        // Issues the three range reads in the order the handler expects: start, then stop, then
        // switch-off, whose reply triggers the row.
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(7), (byte)Constants.GetInt32(3), HandleTempValueMessage, node);
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(27), (byte)Constants.GetInt32(3), HandleTempValueMessage, node);
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(19), (byte)Constants.GetInt32(3), HandleTempValueMessage, node);
    }

    /// <summary>
    /// Each reply is matched by its address; the first two addresses only update the cached fields
    /// and return.
    /// </summary>
    protected override void HandleTempValueMessage(CommunicationMessage message)
    {
        var addr = message.Addr;

        // DIM Start
        if (addr == Constants.GetInt32(7))
        {
            // Here the byte at index GetInt32(2) is the shifted one, the reverse of
            // DimmingDeviceA. This matches the high-byte-first order the write methods produce.
            _dimStart = (message.Data[Constants.GetInt32(2)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(0)];
            return;
        }

        // DIM Stop
        if (message.Addr == Constants.GetInt32(27))
        {
            _dimStop = (message.Data[Constants.GetInt32(2)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(0)];
            return;
        }

        // SWITCH OFF / ON AFTER
        if (message.Addr != Constants.GetInt32(19))
        {
            return;
        }

        _switchOff = (message.Data[Constants.GetInt32(2)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(0)];
        // Adds a row from the switch-off value and the start and stop cached by the earlier
        // replies.
        AddTempValueRow(_dimStart, _dimStop, _switchOff);
    }

    protected override void ReadDimLevelFromNode(NetworkNode node)
    {
        // Requests only the dim level register; its reply goes to HandleDimLevelMessage.
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(6), (byte)Constants.GetInt32(0), HandleDimLevelMessage, node);
    }

    protected override void HandleDimLevelMessage(CommunicationMessage message)
    {
        // The level is a single byte read from the same index that ApplyDimLevelNode writes, so
        // the byte order used for the range values does not affect it.
        AddDimLevelRow(Convert.ToInt32(message.Data[Constants.GetInt32(2)]));
    }

    #endregion FeatureMtpIndoor implementations

    #region FeatureMtpIndoor implementations

    /// <summary>
    /// Convert.ToUInt16 throws for values outside 0 to 65535 before the bank is unlocked.
    /// </summary>
    protected override void ApplyDimRangeSwitch(int dimStart, int dimStop, int switchOff, NetworkNode node)
    {
        var dimStartArray = BitConverter.GetBytes(Convert.ToUInt16(dimStart));
        var dimStopArray = BitConverter.GetBytes(Convert.ToUInt16(dimStop));
        var switchOffArray = BitConverter.GetBytes(Convert.ToUInt16(switchOff));

        // Reversing on a little-endian host gives high byte first on every host, e.g. 300 (0x012C)
        // becomes {0x01, 0x2C}.
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(dimStartArray);
            Array.Reverse(dimStopArray);
            Array.Reverse(switchOffArray);
        }

        // The writes go between an unlock and a lock of the bank, in the same address order as the
        // reads.
        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(7), dimStartArray, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(27), dimStopArray, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(19), switchOffArray, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    /// <summary>
    /// Writes start and stop only, so the switch-off register on the node keeps its value.
    /// </summary>
    protected override void ApplyDimRangeNode(int dimStart, int dimStop, NetworkNode node)
    {
        var dimStartArray = BitConverter.GetBytes(Convert.ToUInt16(dimStart));
        var dimStopArray = BitConverter.GetBytes(Convert.ToUInt16(dimStop));

        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(dimStartArray);
            Array.Reverse(dimStopArray);
        }

        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(7), dimStartArray, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(27), dimStopArray, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    protected override void ApplyDimLevelNode(int dimLevel, NetworkNode node)
    {
        var dimLevelArray = Convert.ToByte(dimLevel);

        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        // The level goes into a fresh buffer at the index HandleDimLevelMessage reads from;
        // Convert.ToByte above has already rejected levels outside 0 to 255.
        var array = new byte[Constants.GetInt32(0)];
        array[Constants.GetInt32(2)] = dimLevelArray;
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(6), array, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    #endregion FeatureMtpIndoor implementations
}
