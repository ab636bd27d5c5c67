/*
 * Base class for the indoor MTP feature script, which exchanges temperature range and dim level
 * values with a network node. The constructor registers two DataTables in FeatureData, under the
 * TempValues and DimLevel keys. Each Submit method range-checks its input, clears the matching
 * table, and queues a read or write action for the node. Derived classes implement the queued read
 * and apply methods and the reply handlers, and store results through AddTempValueRow and
 * AddDimLevelRow. Because the table is cleared at submit time, before the queued action runs, its
 * rows only ever reflect the most recent request.
 */
using System;
using System.Data;
using Utility;
using CommLayerInterface;
using NetworkLayout;
using FeatureMtpIndoor;

internal abstract class MtpIndoorScriptBase : FeatureGenerics.Scripts.FeatureScript
{
    // The values of the temperature replies that came before the switch-off reply.
    protected int _dimStart, _dimStop, _switchOff;

    #region <AbstractMembers>

    /// <summary>
    /// Reads the temperature values of a node once the queued action runs.
    /// </summary>
    protected abstract void ReadTempValuesFromNode(NetworkNode node);

    /// <summary>
    /// Reads the dim level of a node once the queued action runs.
    /// </summary>
    protected abstract void ReadDimLevelFromNode(NetworkNode node);

    /// <summary>
    /// The queued action built by SubmitTempRangeSwitch calls this only after all three range
    /// checks have passed.
    /// </summary>
    protected abstract void ApplyDimRangeSwitch(int dimStart, int dimStop, int switchOff, NetworkNode node);

    protected abstract void ApplyDimRangeNode(int dimStart, int dimStop, NetworkNode node);

    protected abstract void ApplyDimLevelNode(int dimLevel, NetworkNode node);

    /// <summary>
    /// Derived classes parse incoming replies here; the protected row helpers at the end of the
    /// class are available to store what they read.
    /// </summary>
    protected abstract void HandleTempValueMessage(CommunicationMessage message);

    protected abstract void HandleDimLevelMessage(CommunicationMessage message);

    #endregion <AbstractMembers>

    #region <Constructors>

    /// <summary>
    /// This is the constructor for the <see cref="MtpIndoorScriptBase"/> class.
    /// </summary>
    /// <param name="commManager">The communication manager to use when communicating with nodes in the network.</param>
    protected MtpIndoorScriptBase(CommLayer.ICommunicationManager commManager)
        : base(commManager, null)
    {
        #region <DeclarationSection>

        // Both tables use the feature id as their table name but are kept under different
        // FeatureData keys. The column order set here also fixes the argument order of
        // AddTempValueRow.
        DataTable tempTable = new DataTable(Utility.FeatureSet.MtpIndoor.FeatureId);
        tempTable.Columns.Add(Resources.ColumnId.DimStart, typeof(int));
        tempTable.Columns.Add(Resources.ColumnId.DimStop, typeof(int));
        tempTable.Columns.Add(Resources.ColumnId.SwitchOff, typeof(int));
        FeatureData.Add(Utility.FeatureSet.MtpIndoor.TempValues, tempTable);

        //DataTable for the dim level
        DataTable dimLevelTable = new DataTable(Utility.FeatureSet.MtpIndoor.FeatureId);

        dimLevelTable.Columns.Add(Resources.ColumnId.DimLevel, typeof(int));
        FeatureData.Add(Utility.FeatureSet.MtpIndoor.DimLevel, dimLevelTable);

        #endregion <DeclarationSection>           
    }
    #endregion <Constructors>

    #region <BaseClassImplementation>

    /// <summary>
    /// Clears the temperature values and queues the temperature handling for the node.
    /// </summary>
    /// <param name="node">The node to communicate with</param>
    internal void SubmitTempValuesNode(NetworkLayout.NetworkNode node)
    {
        // Clearing before queueing means old rows are gone even if the queued read never delivers
        // new ones.
        FeatureData[Utility.FeatureSet.MtpIndoor.TempValues].Clear();
        QueueAction(()=>ReadTempValuesFromNode(node), Utility.FeatureSet.MtpIndoor.TempValues, ReadWriteStatus.Read, node);                        
    }

    /// <summary>
    /// Clears the dim level and queues the dim level handling for the node.
    /// </summary>
    /// <param name="node">The node to communicate with</param>
    internal void SubmitDimLevelNode(NetworkLayout.NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.MtpIndoor.DimLevel].Clear();
        QueueAction(()=>ReadDimLevelFromNode(node), Utility.FeatureSet.MtpIndoor.DimLevel, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Each value must lie between 0 and the bound from Constants.GetInt32(25), inclusive: a value
    /// equal to the bound passes, while -1 throws. The checks run before the clear, so rejected
    /// input leaves the stored table untouched and queues nothing.
    /// </summary>
    internal void SubmitTempRangeSwitch(int dimStart, int dimStop, int switchOff, NetworkLayout.NetworkNode node)
    {
        if (dimStart > Constants.GetInt32(25) || dimStart < 0)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, StringLookup.je(37924), StringLookup.je(37949)));
        }

        if (dimStop > Constants.GetInt32(25) || dimStop < 0)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, StringLookup.je(37939), StringLookup.je(37949)));
        }

        if (switchOff > Constants.GetInt32(25) || switchOff < 0)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, StringLookup.je(37899), StringLookup.je(37949)));
        }

        // A write also clears the temperature table, so readers see no stale values until a
        // handler adds new rows.
        FeatureData[Utility.FeatureSet.MtpIndoor.TempValues].Clear();
        QueueAction(()=>ApplyDimRangeSwitch(dimStart, dimStop, switchOff, node), Utility.FeatureSet.MtpIndoor.TempValues, ReadWriteStatus.Write, node);
    }

    /// <summary>
    /// Runs the same two checks as SubmitTempRangeSwitch but takes no switch-off value; what the
    /// node gets for it is left to ApplyDimRangeNode.
    /// </summary>
    internal void SubmitTempRange(int dimStart, int dimStop, NetworkLayout.NetworkNode node)
    {
        if (dimStart > Constants.GetInt32(25) || dimStart < 0)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, StringLookup.je(37924), StringLookup.je(37949)));
        }

        if (dimStop > Constants.GetInt32(25) || dimStop < 0)
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, StringLookup.je(37939), StringLookup.je(37949)));
        }

        FeatureData[Utility.FeatureSet.MtpIndoor.TempValues].Clear();
        QueueAction(()=>ApplyDimRangeNode(dimStart, dimStop, node), Utility.FeatureSet.MtpIndoor.TempValues, ReadWriteStatus.Write, node);
    }

    internal void SubmitDimLevel(int dimLevel, NetworkLayout.NetworkNode node)
    {
        // Accepts 0 through the bound from Constants.GetInt32(11), inclusive; the dim level has
        // its own limit and its own label strings in the error message.
        if (dimLevel < 0 || dimLevel > Constants.GetInt32(11))
        {
            throw new ArgumentException(string.Format(FeatureGenerics.FeatureGenericStrings.Script_FeatureValueNotWithinRange, StringLookup.je(37889), StringLookup.je(37910)));
        }

        FeatureData[Utility.FeatureSet.MtpIndoor.DimLevel].Clear();
        QueueAction(() => ApplyDimLevelNode(dimLevel, node),
            Utility.FeatureSet.MtpIndoor.DimLevel, ReadWriteStatus.Write, node);
    }
    #endregion <BaseClassImplementation>    
    
    #region <PrivateImplementation>
    /// <summary>
    /// Values are added by position, so they must follow the column order DimStart, DimStop,
    /// SwitchOff set in the constructor.
    /// </summary>
    protected void AddTempValueRow(int dimStart, int dimStop, int switchOff)
    {
        FeatureData[Utility.FeatureSet.MtpIndoor.TempValues].Rows.Add(dimStart, dimStop, switchOff);
    }

    protected void AddDimLevelRow(int dimLevel)
    {
        FeatureData[Utility.FeatureSet.MtpIndoor.DimLevel].Rows.Add(dimLevel);
    }
    #endregion <PrivateImplementation>
}
