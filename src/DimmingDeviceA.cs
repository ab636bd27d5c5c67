/*
 * Reads and writes a node's dim start, dim stop, switch-off and dim level settings in one memory
 * bank, storing 16-bit values low byte first. Reads are sent as requests, and the replies come
 * back through the two handler callbacks. Those callbacks decode the bytes and add rows through
 * AddTempValueRow and AddDimLevelRow. The range handler keeps start and stop in fields between
 * calls and adds a row only once the switch-off reply arrives. Each write unlocks the bank, writes
 * each register, then locks it again.
 */
using System;
using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;


#pragma warning disable 1591

/// <summary>
/// Implements the little-endian version of MtpIndoor feature.
/// </summary>
internal class DimmingDeviceA : MtpIndoorScriptBase
{
    #region Constructors

    internal DimmingDeviceA(ICommunicationManager commManager)
        : base(commManager)
    {
    }

    #endregion

    /// <summary>
    /// Lists the one memory bank that each read and write in this class addresses, the same
    /// Constants.GetInt32(26) value passed to every bank call.
    /// </summary>
    public override List<ushort> UsedMemoryBanks()
    {
        return new List<ushort> { (ushort)Constants.GetInt32(26) };
    }

    #region FeatureMtpIndoor implementations

    /// <summary>
    /// These three reads are answered one by one through HandleTempValueMessage. It only adds
    /// a row when the third reply arrives, so this order of requests matters.
    /// </summary>
    protected override void ReadTempValuesFromNode(NetworkNode node)
    {
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(7), (byte)Constants.GetInt32(3), HandleTempValueMessage, node);
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(27), (byte)Constants.GetInt32(3), HandleTempValueMessage, node);
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(19), (byte)Constants.GetInt32(3), HandleTempValueMessage, node);
    }

    /// <summary>
    /// Dispatches on the reply's register address, which matches one of the three addresses
    /// requested by ReadTempValuesFromNode; a reply from any other address is ignored.
    /// </summary>
    protected override void HandleTempValueMessage(CommunicationMessage message)
    {
        var addr = message.Addr;

        // DIM Start
        if (addr == Constants.GetInt32(7))
        {
            // Rebuilds the 16-bit value from two reply bytes: the byte at index GetInt32(0) is
            // shifted up and the byte at index GetInt32(2) is added. DimmingDeviceB uses the same
            // two indexes the other way round, and this pairing is the only difference between
            // their read handlers.
            _dimStart = (message.Data[Constants.GetInt32(0)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(2)];
            return;
        }

        // DIM Stop
        if (addr == Constants.GetInt32(27))
        {
            _dimStop = (message.Data[Constants.GetInt32(0)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(2)];
            return;
        }

        // SWITCH OFF / ON AFTER
        if (message.Addr != Constants.GetInt32(19))
        {
            return;
        }

        // The row pairs this value with the start and stop that the fields hold from the preceding
        // replies.
        _switchOff = (message.Data[Constants.GetInt32(0)] << Constants.GetInt32(27)) + message.Data[Constants.GetInt32(2)];
        AddTempValueRow(_dimStart, _dimStop, _switchOff);
    }

    /// <summary>
    /// Reads the single dim level register and routes the reply to HandleDimLevelMessage instead
    /// of HandleTempValueMessage.
    /// </summary>
    protected override void ReadDimLevelFromNode(NetworkNode node)
    {
        ReadMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(6), (byte)Constants.GetInt32(0), HandleDimLevelMessage, node);
    }

    protected override void HandleDimLevelMessage(CommunicationMessage message)
    {
        // Takes a single byte of the reply as the level, so the stored level lies between 0 and
        // 255.
        AddDimLevelRow(Convert.ToInt32(message.Data[Constants.GetInt32(2)]));
    }

    #endregion FeatureMtpIndoor implementations

    #region FeatureMtpIndoor implementations

    /// <summary>
    /// Convert.ToUInt16 throws OverflowException for any value below 0 or above 65535 before the
    /// bank is touched, so a bad argument leaves the node unchanged.
    /// </summary>
    protected override void ApplyDimRangeSwitch(int dimStart, int dimStop, int switchOff, NetworkNode node)
    {
        var dimStartArray = BitConverter.GetBytes(Convert.ToUInt16(dimStart));
        var dimStopArray = BitConverter.GetBytes(Convert.ToUInt16(dimStop));
        var switchOffArray = BitConverter.GetBytes(Convert.ToUInt16(switchOff));

        // BitConverter.GetBytes follows host byte order. Reversing only on a big-endian host makes
        // the buffers low byte first on every host, e.g. 300 (0x012C) becomes {0x2C, 0x01}.
        if (!BitConverter.IsLittleEndian)
        {
            Array.Reverse(dimStartArray);
            Array.Reverse(dimStopArray);
            Array.Reverse(switchOffArray);
        }

        // The three writes sit between an unlock and a relock of the same bank, so the bank ends
        // up locked again after the writes are issued.
        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(7), dimStartArray, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(27), dimStopArray, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(19), switchOffArray, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    /// <summary>
    /// Works like ApplyDimRangeSwitch but without the switch-off register, which keeps its current
    /// value on the node.
    /// </summary>
    protected override void ApplyDimRangeNode(int dimStart, int dimStop, NetworkNode node)
    {
        var dimStartArray = BitConverter.GetBytes(Convert.ToUInt16(dimStart));
        var dimStopArray = BitConverter.GetBytes(Convert.ToUInt16(dimStop));

        if (!BitConverter.IsLittleEndian)
        {
            Array.Reverse(dimStartArray);
            Array.Reverse(dimStopArray);
        }

        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(7), dimStartArray, node);
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(27), dimStopArray, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    /// <summary>
    /// Convert.ToByte throws OverflowException for levels outside 0 to 255, before the bank is
    /// unlocked.
    /// </summary>
    protected override void ApplyDimLevelNode(int dimLevel, NetworkNode node)
    {
        var dimLevelArray = Convert.ToByte(dimLevel);

        UnlockMemoryBank((ushort)Constants.GetInt32(26), node);

        // The level goes into a fresh buffer at the same index HandleDimLevelMessage reads from,
        // so writing a value and reading it back uses one layout.
        var array = new byte[Constants.GetInt32(0)];
        array[Constants.GetInt32(2)] = dimLevelArray;
        WriteMemoryBank((ushort)Constants.GetInt32(26), (byte)Constants.GetInt32(6), array, node);

        LockMemoryBank((ushort)Constants.GetInt32(26), node);
    }

    #endregion FeatureMtpIndoor implementations
}
