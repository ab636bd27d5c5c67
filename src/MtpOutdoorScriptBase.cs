using System;
using System.Data;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics;
using FeatureGenerics.Scripts;
using NetworkLayout;
using Utility;

/// <summary>
/// Base for the outdoor thermal-protection feature script. It owns the three result tables and
/// validates input before queuing device actions; derived classes do the memory-bank access and
/// fill the tables through the Add*Row helpers.
/// </summary>
internal abstract class MtpOutdoorScriptBase : FeatureScript
{
    #region Constructors

    internal MtpOutdoorScriptBase(ICommunicationManager commManager)
        : base(commManager, null)
    {
        // One table per feature key, each named after that key. The Queue methods look tables up
        // by the same key, so a key added here must match the one used there.
        var enabledTable = new DataTable(FeatureSet.MtpOutdoor.Enabled);
        enabledTable.Columns.Add(FeatureSet.MtpOutdoor.Enabled, typeof(bool));
        FeatureData.Add(FeatureSet.MtpOutdoor.Enabled, enabledTable);

        var selectedResistanceTable = new DataTable(FeatureSet.MtpOutdoor.SelectedResistance);
        selectedResistanceTable.Columns.Add(FeatureSet.MtpOutdoor.SelectedResistance, typeof(int));
        FeatureData.Add(FeatureSet.MtpOutdoor.SelectedResistance, selectedResistanceTable);

        // The values table holds one row of three columns, and AddDimmingRow passes its arguments
        // in this column order, so the columns must not be reordered.
        var valuesTable = new DataTable(FeatureSet.MtpOutdoor.Values);
        valuesTable.Columns.Add(FeatureSet.MtpOutdoor.TempLtOnPerc, typeof(int));
        valuesTable.Columns.Add(FeatureSet.MtpOutdoor.TempLtOff, typeof(int));
        valuesTable.Columns.Add(FeatureSet.MtpOutdoor.TempLtMax, typeof(int));
        FeatureData.Add(FeatureSet.MtpOutdoor.Values, valuesTable);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Read the feature values.
    /// </summary>
    /// <param name="node">Network node on which to execute the requested feature.</param>
    internal void QueueReadSettings(NetworkNode node)
    {
        // The table is cleared before queuing, so after a read it holds only the rows that read
        // produced and stays empty if no reply arrives.
        FeatureData[FeatureSet.MtpOutdoor.Values].Clear();
        QueueAction(() => ReadDimmingSettings(node), FeatureSet.MtpOutdoor.Values, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Reads the enabled state.
    /// </summary>
    /// <param name="node">Network node on which to execute the requested feature.</param>
    internal void QueueReadEnabled(NetworkNode node)
    {
        FeatureData[FeatureSet.MtpOutdoor.Enabled].Clear();
        QueueAction(() => ReadEnabledState(node), FeatureSet.MtpOutdoor.Enabled, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Reads the <see cref="FeatureSet.MtpOutdoor.SelectedResistance"/> of the output device.
    /// </summary>
    /// <param name="hasMtpExtend">Represents whether or not the MTP output device supports the extend setting.</param>
    /// <param name="node">Network node on which to execute the requested feature.</param>
    internal void QueueReadSelectedResistance(bool hasMtpExtend, NetworkNode node)
    {
        // Reads the extend value too when hasMtpExtend is true.
        FeatureData[FeatureSet.MtpOutdoor.SelectedResistance].Clear();
        QueueAction(() => ReadSelectedResistance(hasMtpExtend, node), FeatureSet.MtpOutdoor.SelectedResistance, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Writes the <see cref="FeatureSet.MtpOutdoor.SelectedResistance"/>.
    /// </summary>
    /// <param name="selectedResistance">The selected resistance index.</param>
    /// <param name="hasMtpExtend">Represents whether or not the MTP output device supports the extend setting.</param>
    /// <param name="node">Network node on which to execute the requested feature.</param>
    internal void QueueWriteSelectedResistance(int selectedResistance, bool hasMtpExtend, NetworkNode node)
    {
        // The table is cleared before the range check, so an out-of-range index also discards any
        // earlier read result.
        FeatureData[FeatureSet.MtpOutdoor.SelectedResistance].Clear();
        // The accepted indices are 0, 1 and 2. The derived script stores index 2 on the device as
        // resistance 1 plus a nonzero extend value.
        if ((selectedResistance < 0) || (selectedResistance > 2))
        {
            // The range text shown to the caller is built from the MtpResistances names, not from
            // the numeric bounds tested above.
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, FeatureSet.MtpOutdoor.SelectedResistance, MtpResistances.retRes12K + " - " + MtpResistances.retRes43K));
        }
        QueueAction(() => WriteSelectedResistance(selectedResistance, hasMtpExtend, node), FeatureSet.MtpOutdoor.SelectedResistance, ReadWriteStatus.Write, node);
    }
    
    /// <summary>
    /// Writes the <see cref="FeatureSet.MtpOutdoor.Values"/> to the device.
    /// </summary>
    /// <param name="highTempPerc"><see cref="FeatureSet.MtpOutdoor.TempLtOnPerc"/></param>
    /// <param name="dimStart"><see cref="FeatureSet.MtpOutdoor.TempLtOff"/></param>
    /// <param name="dimStop"><see cref="FeatureSet.MtpOutdoor.TempLtMax"/></param>
    /// <param name="node">Network node on which to execute the requested feature.</param>
    internal void QueueWriteDimmingSettings(int highTempPerc, int dimStart, int dimStop, NetworkNode node)
    {
        // As with the other writes, the table is cleared first and stays cleared if validation
        // throws.
        FeatureData[FeatureSet.MtpOutdoor.Values].Clear();

        //Validate ranges
        if ((highTempPerc < Constants.GetInt32(19)) || (highTempPerc > Constants.GetInt32(11)))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, FeatureSet.MtpOutdoor.TempLtOnPerc, (int)HighTempPerc.Min + " - " + (int)HighTempPerc.Max));
        }
        if ((dimStart < Constants.GetInt32(36)) || (dimStart > Constants.GetInt32(11)))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, FeatureSet.MtpOutdoor.TempLtOff, (int)MtpDimLevels.DimLevelMin + " - " + (int)MtpDimLevels.DimLevelMax));
        }
        if ((dimStop < Constants.GetInt32(39)) || (dimStop > Constants.GetInt32(33)))
        {
            // This message lists the range as max - min, the reverse of the order used for
            // TempLtOff.
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, FeatureSet.MtpOutdoor.TempLtMax, (int)MtpDimLevels.DimLevelMax + " - " + (int)MtpDimLevels.DimLevelMin));
        }

        // The percentage is scaled to the device's stored form before queuing. OnSettingsRead
        // divides by the same constant to convert it back, so both sides must keep using the same
        // factor.
        highTempPerc = (int)(Math.Round(highTempPerc * Constants.GetDouble(3)));

        // The lambda captures the already-scaled highTempPerc, not the value the caller passed in.
        QueueAction(() => WriteDimmingSettings(highTempPerc, dimStart, dimStop, node), FeatureSet.MtpOutdoor.Values, ReadWriteStatus.Write, node);
    }

    /// <summary>
    /// Writes the enabled state.
    /// </summary>
    /// <param name="enabled">True if enabled, false if disabled.</param>
    /// <param name="node">Network node on which to execute the requested feature.</param>
    internal void QueueWriteEnabledState(bool enabled, NetworkNode node)
    {
        FeatureData[FeatureSet.MtpOutdoor.Enabled].Clear();
        QueueAction(() => WriteEnabledState(enabled, node), FeatureSet.MtpOutdoor.Enabled, ReadWriteStatus.Write, node);
    }

    #endregion

    #region Device Methods

    /// <summary>
    /// Read dimming values implementation
    /// </summary>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected abstract void ReadDimmingSettings(NetworkNode node);

    /// <summary>
    /// Read enabled state implementation
    /// </summary>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected abstract void ReadEnabledState(NetworkNode node);

    /// <summary>
    /// Read <see cref="FeatureSet.MtpOutdoor.SelectedResistance"/> implementation
    /// </summary>
    /// <param name="hasMtpExtend">Represents whether or not the MTP output device supports the extend setting</param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected abstract void ReadSelectedResistance(bool hasMtpExtend, NetworkNode node);

    /// <summary>
    /// Write dimming values implementation
    /// </summary>
    /// <param name="highTempPercentage"><see cref="FeatureSet.MtpOutdoor.TempLtOnPerc"/></param>
    /// <param name="dimStart"><see cref="FeatureSet.MtpOutdoor.TempLtOff"/></param>
    /// <param name="dimStop"><see cref="FeatureSet.MtpOutdoor.TempLtMax"/></param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected abstract void WriteDimmingSettings(int highTempPercentage, int dimStart, int dimStop, NetworkNode node);

    /// <summary>
    /// Write enabled/disabled implementation
    /// </summary>
    /// <param name="enabled">True if enabled, false if disabled</param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected abstract void WriteEnabledState(bool enabled, NetworkNode node);

    /// <summary>
    /// Write <see cref="FeatureSet.MtpOutdoor.SelectedResistance"/> implementation
    /// </summary>
    /// <param name="selectedResistance">The selected resistance index</param>
    /// <param name="hasMtpExtend">Represents whether or not the MTP output device supports the extend setting</param>
    /// <param name="node">The network node on which to execute the requested feature</param>
    protected abstract void WriteSelectedResistance(int selectedResistance, bool hasMtpExtend, NetworkNode node);

    /// <summary>
    /// Executed when a read of the dimming values returns.
    /// </summary>
    /// <param name="message">The message sent in response to the request/action.</param>
    protected abstract void OnSettingsRead(CommunicationMessage message);

    /// <summary>
    /// Executed when a read of the enabled state returns.
    /// </summary>
    /// <param name="message">The message sent in response to the request/action.</param>
    protected abstract void OnEnabledRead(CommunicationMessage message);

    /// <summary>
    /// Executed when a read of the selected resistance returns.
    /// </summary>
    /// <param name="message">The message sent in response to the request/action.</param>
    protected abstract void OnResistanceRead(CommunicationMessage message);

    #endregion

    #region Protected Methods

    /// <summary>
    /// Used by derived classes to add the value(s) of <see cref="FeatureSet.MtpOutdoor.Values"/> to the data table.
    /// </summary>
    protected void AddDimmingRow(int highTempPerc, int dimStart, int dimStop)
    {
        // The argument order must match the column order set up in the constructor.
        FeatureData[FeatureSet.MtpOutdoor.Values].Rows.Add(highTempPerc, dimStart, dimStop);
    }

    /// <summary>
    /// Used by derived classes to add the value(s) of <see cref="FeatureSet.MtpOutdoor.Enabled"/> to the data table.
    /// </summary>
    protected void AddEnabledRow(bool enabled)
    {
        FeatureData[FeatureSet.MtpOutdoor.Enabled].Rows.Add(enabled);
    }

    /// <summary>
    /// Used by derived classes to add the value(s) of <see cref="FeatureSet.MtpOutdoor.SelectedResistance"/> to the data table.
    /// </summary>
    protected void AddResistanceRow(int selectedResistance)
    {
        FeatureData[FeatureSet.MtpOutdoor.SelectedResistance].Rows.Add(selectedResistance);
    }
    #endregion
}
