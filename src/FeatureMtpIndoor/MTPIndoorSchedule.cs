using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics;
using FeatureGenerics.ViewModel;

namespace FeatureMtpIndoor
{
  /// <summary>
  /// Class that holds the content for one schedule parameter for the MTP indoor.
  /// </summary>
  public class MTPIndoorSchedule : Parameter
  {
    /// <summary>
    /// Keyed by the MTPIndoorParameters names; validation, equality, serialisation and event wiring
    /// all walk this map, so a parameter missing from it is skipped by all of them.
    /// </summary>
    private readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();
    private readonly Parameter<int> _rStartDim = new Parameter<int>(MTPIndoorParameters.RStartDim, Strings.ResourceText15) { Unit = FeatureGenericStrings.ViewModel_Ohm };
    private readonly Parameter<int> _rStopDim = new Parameter<int>(MTPIndoorParameters.RStopDim, Strings.ResourceText16) { Unit = FeatureGenericStrings.ViewModel_Ohm };
    private readonly Parameter<int> _rTurnOff = new Parameter<int>(MTPIndoorParameters.RTurnOff, Strings.ResourceText17) { Unit = FeatureGenericStrings.ViewModel_Ohm };
    private readonly Parameter<int> _dimLevel = new Parameter<int>(MTPIndoorParameters.DimLevel, Strings.ResourceText10) { Unit = FeatureGenericStrings.ViewModel_Percentage };

    /// <summary>
    /// Instantiates a new instance of the <see cref="MTPIndoorSchedule" /> class.
    /// </summary>
    public MTPIndoorSchedule()
      :
        base(Strings.ResourceText21, string.Empty)
    {
      InitParameters();
      SubscribeToEvents();
    }

    /// <summary>
    /// Instantiates a new instance of the <see cref="MTPIndoorSchedule" /> class. By doing a 
    /// "deep copy" of the <paramref name="schedule"/>.
    /// </summary>
    /// <param name="schedule">The schedule to copy from.</param>
    public MTPIndoorSchedule(MTPIndoorSchedule schedule)
      :
        base(schedule.Name, string.Empty)
    {
      // The map is still empty at this point, so this unsubscribes nothing; the subscriptions are
      // made after InitParameters has filled the map below.
      UnsubscribeToEvents();
      // The fields are assigned clones, so the copy and the source never share a parameter object
      // and edits to one do not reach the other.
      _rStartDim = (Parameter<int>)schedule.RStartDim.Clone();
      _rStopDim = (Parameter<int>)schedule.RStopDim.Clone();
      _rTurnOff = (Parameter<int>)schedule.RTurnOff.Clone();
      _status = schedule.Status;
      _message = schedule.StatusMessage;
      _dimLevel = (Parameter<int>)schedule.DimLevel.Clone();

      // Runs after the clones are assigned so that the map holds the cloned parameters, not the
      // field initialiser instances.
      InitParameters();
      SubscribeToEvents();
    }

    #region Properties

    /// <summary>
    /// The start dim resistance threshold value.
    /// </summary>
    public Parameter<int> RStartDim
    {
      get
      {
        return _rStartDim;
      }
    }

    /// <summary>
    /// The stop dim resistance threshold value.
    /// </summary>
    public Parameter<int> RStopDim
    {
      get
      {
        return _rStopDim;
      }
    }

    /// <summary>
    /// The turn off resistance threshold value.
    /// </summary>
    public Parameter<int> RTurnOff
    {
      get
      {
        return _rTurnOff;
      }
    }

    /// <summary>
    /// The dim level of the indoor schedule.
    /// </summary>
    public Parameter<int> DimLevel
    {
      get
      {
        return _dimLevel;
      }
    }

    public override bool IsValid
    {
      get
      {
        var returnValue = true;
        foreach (var value in _parameters.Values)
        {
          // Every parameter is checked with no early exit; the schedule is valid only when all of
          // them are, and an empty map counts as valid.
          returnValue &= value.IsValid;
        }

        return returnValue;
      }
    }

    public override string StatusMessage
    {
      get
      {
        // Each parameter message ends with a newline, including the last one and any empty
        // message, so four parameters always give four lines.
        return _parameters.Aggregate(string.Empty, (current, parameter) => current + parameter.Value.StatusMessage + Environment.NewLine);
      }
    }

    #endregion

    /// <summary>
    /// The parameters of this schedule, by parameter name.
    /// </summary>
    internal Dictionary<string, Parameter> ParameterMap
    {
      get { return _parameters; }
    }

    /// <summary>
    /// Returns the <see cref="ToString" /> value for this object as a string.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      var returnValue = string.Empty;

      returnValue += string.Format("{0}: {1}{2}", RStartDim.Name, RStartDim.Value, Environment.NewLine);
      returnValue += string.Format("{0}: {1}{2}", RStopDim.Name, RStopDim.Value, Environment.NewLine);
      returnValue += string.Format("{0}: {1}{2}", RTurnOff.Name, RTurnOff.Value, Environment.NewLine);
      returnValue += string.Format("{0}: {1}{2}", DimLevel.Name, DimLevel.Value, Environment.NewLine);

      return returnValue;
    }

    /// <summary>
    /// Determines whether the specified <see cref="object" />, is equal to this instance.
    /// </summary>
    /// <param name="other">The <see cref="object" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(Parameter other)
    {
      var otherSchedule = other as MTPIndoorSchedule;
      if (otherSchedule == null)
      {
        return false;
      }

      var returnValue = true;

      foreach (var parameterPair in _parameters)
      {
        // The other schedule is expected to have the same keys; a key missing from its map makes
        // the indexer throw KeyNotFoundException instead of returning false.
        returnValue &= parameterPair.Value.Equals(otherSchedule.ParameterMap[parameterPair.Key]);
      }

      return returnValue;
    }

    /// <summary>
    /// Clones this instance to another instance.
    /// </summary>
    /// <returns>A "deep" copy of this instance.</returns>
    public override object Clone()
    {
      return new MTPIndoorSchedule(this);
    }

    /// <summary>
    /// Copies the other model to this instance.
    /// </summary>
    /// <param name="other">The model to copy from.</param>
    public override void Copy(Parameter other)
    {
      // A direct cast, so an argument of another type throws InvalidCastException instead of being
      // ignored.
      var otherParameter = (MTPIndoorSchedule)other;
      // Unsubscribing first keeps the four copies from raising one change event each; a single
      // combined event is raised after resubscribing.
      UnsubscribeToEvents();
      _rStartDim.Copy(otherParameter.RStartDim);
      _rStopDim.Copy(otherParameter.RStopDim);
      _rTurnOff.Copy(otherParameter.RTurnOff);
      _dimLevel.Copy(otherParameter.DimLevel);

      SubscribeToEvents();
      InvokeParameterChanged((ParameterChangedEventArgs.PropertyName)Constants.GetInt32(7));
    }

    /// <summary>
    /// Clip this parameter.
    /// </summary>
    public override void Clip()
    {
      foreach (var value in _parameters.Values)
      {
        value.Clip();
      }
      // The combined status and message are refreshed after every parameter has been clipped, so
      // they describe the clipped values.
      _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
    }
    
    /// <summary>
    /// Validates this parameter.
    /// </summary>
    public override void Validate()
    {
      foreach (var value in _parameters.Values)
      {
        value.Validate();
      }
      // Same order as Clip: validate every parameter first, then combine their statuses into this
      // schedule's status and message.
      _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
    }

    /// <summary>
    /// This method will prepare the used strings for an update.
    /// </summary>
    /// <returns>Used strings.</returns>
    public override SerializedFeatureItemData Serialize()
    {
      var data = new SerializedFeatureItemData(ReadableName, string.Empty, string.Empty, null);
      foreach (var value in _parameters.Values)
      {
        // Values are added in dictionary enumeration order, which for this map follows the
        // insertion order used in InitParameters.
        data.ItemValues.Add(value.Serialize());
      }

      return data;
    }

    private void SubscribeToEvents()
    {
      foreach (var parameter in _parameters.Values)
      {
        parameter.ParameterChanged += SchedulesParameterChanged;
      }
    }

    private void UnsubscribeToEvents()
    {
      foreach (var parameter in _parameters.Values)
      {
        parameter.ParameterChanged -= SchedulesParameterChanged;
      }
    }

    /// <summary>
    /// Forwards a child's change as a change of this schedule, keeping the property that changed.
    /// </summary>
    private void SchedulesParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
    {
      InvokeParameterChanged(eventArgs.PropertyThatChanged);
    }

    private void InitParameters()
    {
      // Dictionary.Add throws on a duplicate key, so this must run only once per instance; both
      // constructors call it exactly once.
      _parameters.Add(MTPIndoorParameters.DimLevel, _dimLevel);
      _parameters.Add(MTPIndoorParameters.RStartDim, _rStartDim);
      _parameters.Add(MTPIndoorParameters.RStopDim, _rStopDim);
      _parameters.Add(MTPIndoorParameters.RTurnOff, _rTurnOff);
    }
  }
}
