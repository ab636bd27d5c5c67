using System.Collections.Generic;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

/// <summary>
/// Accesses a single memory bank. Every write is wrapped in an unlock/lock pair, and read replies
/// are matched to fields by address.
/// </summary>
internal class MtpOutdoorScript : MtpOutdoorScriptBase
{
    #region Constants
    private const ushort FEATURE_MB = 0xCB5A;

    private const byte ENABLED_ADDR = 0x1A;

    private const byte NTC_WARN_ADDR = 0x1B;

    private const byte NTC_MAX_ADDR = 0x1C;

    private const byte DIMLEVEL_ADDR = 0x1D;

    private const byte SELECTED_RESISTANCE_ADDR = 0x20;

    private const byte NTC_EXTEND_ADDR = 0x22;

    /// <summary>
    /// When this value is stored at NTC_EXTEND_ADDR together with resistance 1, it represents
    /// resistance index 2.
    /// </summary>
    private const byte NTC_EXTEND_LIGHT_ENGINE_VALUE = 10;
    #endregion

    #region Fields

    /// <summary>
    /// Read results arrive one address at a time and are held here until the final reply completes
    /// a row.
    /// </summary>
    private int _dimStart;
    private int _dimStop;
    private int _highTempPerc;

    private int _selectedResistance;

    /// <summary>
    /// Set by the read and write calls. OnResistanceRead uses it to decide whether a row is added
    /// on the resistance reply or only after the extend reply.
    /// </summary>
    private bool _hasMtpExtend;
    #endregion

    #region Constructors

    internal MtpOutdoorScript(ICommunicationManager commManager)
        : base(commManager)
    {
    }
    #endregion

    #region Public Methods

    #region Abstract Method Overrides
    /// <summary>
    /// Returns a list of the memory banks that this script will access.
    /// </summary>
    /// <returns>List of referenced memory banks</returns>
    public override List<ushort> UsedMemoryBanks()
    {
        return new List<ushort> { FEATURE_MB };
    }
    #endregion
    #endregion

    #region Private method implementations

    /// <summary>
    /// <see cref="MtpOutdoorScriptBase.QueueReadSettings"/> implementation
    /// </summary>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected override void ReadDimmingSettings(NetworkNode node)
    {
        // The three reads are queued in this order, and the DIMLEVEL reply is the one that adds
        // the row. If replies arrive in another order, or one is missing, the row holds stale or
        // zero values.
        ReadMemoryBank(FEATURE_MB, NTC_WARN_ADDR, 1, message => OnSettingsRead(message), node);
        ReadMemoryBank(FEATURE_MB, NTC_MAX_ADDR, 1, message => OnSettingsRead(message), node);
        ReadMemoryBank(FEATURE_MB, DIMLEVEL_ADDR, 1, message => OnSettingsRead(message), node);
    }

    /// <summary>
    /// <see cref="MtpOutdoorScriptBase.QueueReadEnabled"/> implementation
    /// </summary>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected override void ReadEnabledState(NetworkNode node)
    {
        ReadMemoryBank(FEATURE_MB, ENABLED_ADDR, 1, message => OnEnabledRead(message), node);
    }

    /// <summary>
    /// <see cref="MtpOutdoorScriptBase.QueueReadSelectedResistance"/> implementation
    /// </summary>
    /// <param name="hasMtpExtend">Represents whether or not the MTP output device supports the extend setting</param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected override void ReadSelectedResistance(bool hasMtpExtend, NetworkNode node)
    {
        // The flag must be stored before the reads are issued, because OnResistanceRead checks it
        // when the replies come back.
        _hasMtpExtend = hasMtpExtend;
        ReadMemoryBank(FEATURE_MB, SELECTED_RESISTANCE_ADDR, 1, message => OnResistanceRead(message), node);
        if (_hasMtpExtend)
        {
            ReadMemoryBank(FEATURE_MB, NTC_EXTEND_ADDR, 1, message => OnResistanceRead(message), node);
        }
    }

    /// <summary>
    /// <see cref="MtpOutdoorScriptBase.QueueWriteDimmingSettings"/> implementation
    /// </summary>
    /// <param name="highTempPercentage"><see cref="FeatureSet.MtpOutdoor.TempLtOnPerc"/></param>
    /// <param name="dimStart"><see cref="FeatureSet.MtpOutdoor.TempLtOff"/></param>
    /// <param name="dimStop"><see cref="FeatureSet.MtpOutdoor.TempLtMax"/></param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected override void WriteDimmingSettings(int highTempPercentage, int dimStart, int dimStop, NetworkNode node)
    {
        // The bank is unlocked before the writes and locked again afterwards. Any write added here
        // must stay between these two calls.
        UnlockMemoryBank(FEATURE_MB, node);
        // Each value is cast to byte without a check, so only values that fit in a byte are stored
        // unchanged.
        WriteMemoryBank(FEATURE_MB, NTC_MAX_ADDR, new byte[] { (byte)dimStart }, node);
        WriteMemoryBank(FEATURE_MB, DIMLEVEL_ADDR, new byte[] { (byte)dimStop }, node);
        WriteMemoryBank(FEATURE_MB, NTC_WARN_ADDR, new byte[] { (byte)highTempPercentage }, node);
        LockMemoryBank(FEATURE_MB, node);
    }

    /// <summary>
    /// <see cref="MtpOutdoorScriptBase.QueueWriteEnabledState"/> implementation
    /// </summary>
    /// <param name="enabled">True if enabled, false if disabled</param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected override void WriteEnabledState(bool enabled, NetworkNode node)
    {
        UnlockMemoryBank(FEATURE_MB, node);
        {
            // A bool is stored as 1 or 0. OnEnabledRead reads any nonzero byte as true.
            WriteMemoryBank(FEATURE_MB, ENABLED_ADDR, new byte[] { System.Convert.ToByte(enabled) }, node);
            LockMemoryBank(FEATURE_MB, node);
        }
    }

    /// <summary>
    /// <see cref="MtpOutdoorScriptBase.QueueWriteSelectedResistance"/> implementation
    /// </summary>
    /// <param name="selectedResistance">The selected resistance index</param>
    /// <param name="hasMtpExtend">Represents whether or not the MTP output device supports the extend setting</param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected override void WriteSelectedResistance(int selectedResistance, bool hasMtpExtend, NetworkNode node)
    {
        _hasMtpExtend = hasMtpExtend;
        // Index 2 is stored as resistance 1 plus the light-engine extend value. Indices 0 and 1
        // are stored directly, with an extend value of 0.
        byte extendValue = selectedResistance == 2 ? NTC_EXTEND_LIGHT_ENGINE_VALUE : (byte)0;
        byte resistance = selectedResistance == 2 ? (byte)1 : (byte)selectedResistance;

        UnlockMemoryBank(FEATURE_MB, node);
        WriteMemoryBank(FEATURE_MB, SELECTED_RESISTANCE_ADDR, new byte[] { resistance }, node);
        // Without extend support, index 2 is written only as resistance 1, so reading it back
        // returns 1.
        if (_hasMtpExtend)
        {
            WriteMemoryBank(FEATURE_MB, NTC_EXTEND_ADDR, new byte[] { extendValue }, node);
        }
        LockMemoryBank(FEATURE_MB, node);
    }
    #endregion

    #region Device Callbacks

    /// <summary>
    /// Called by MtpOutdoorScript.ReadDimmingSettings
    /// Executed when the read values action returns.
    /// </summary>
    /// <param name="message">The message sent in response to the request/action.</param>
    protected override void OnSettingsRead(CommunicationMessage message)
    {
        switch (message.Addr)
        {
            case NTC_WARN_ADDR:
                // This reverses the scaling done in QueueWriteDimmingSettings, rounding to the
                // nearest integer.
                _highTempPerc = (int)(System.Math.Round(message.Data[0] / Constants.GetDouble(3)));
                break;
            case NTC_MAX_ADDR:
                _dimStart = message.Data[0];
                break;
            case DIMLEVEL_ADDR:
                _dimStop = message.Data[0];
                // Only the DIMLEVEL reply adds a row. Replies from any other address just update
                // the fields.
                AddDimmingRow(_highTempPerc, _dimStart, _dimStop);
                break;
        }
    }

    /// <summary>
    /// Called by MtpOutdoorScript.ReadEnabledState
    /// Executed when the read enabled action returns.
    /// </summary>
    /// <param name="message">The message sent in response to the request/action.</param>
    protected override void OnEnabledRead(CommunicationMessage message)
    {
        // Only the first data byte is used. Zero means false; any other value means true.
        AddEnabledRow(System.Convert.ToBoolean(message.Data[0]));
    }

    /// <summary>
    /// Called by MtpOutdoorScript.ReadSelectedResistance
    /// Executed when the read selected resistance action returns.
    /// </summary>
    /// <param name="message">The message sent in response to the request/action.</param>
    protected override void OnResistanceRead(CommunicationMessage message)
    {
        switch (message.Addr)
        {
            case SELECTED_RESISTANCE_ADDR:
                _selectedResistance = message.Data[0];
                // With extend support, the row is added after the extend reply, because that reply
                // can still turn index 1 into 2.
                if (!_hasMtpExtend)
                {
                    AddResistanceRow(_selectedResistance);
                }
                break;

            case NTC_EXTEND_ADDR:
                // Index 2 is reported only when the extend byte equals the light-engine value and
                // the resistance is 1. This relies on the resistance reply being handled first.
                if ((message.Data[0] == NTC_EXTEND_LIGHT_ENGINE_VALUE) && (_selectedResistance == 1))
                {
                    _selectedResistance = 2;
                }
                AddResistanceRow(_selectedResistance);
                break;
        }
    }
    #endregion
}
