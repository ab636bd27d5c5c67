namespace FeatureMtpIndoor
{
  /// <summary>
  /// An enumerator for all the static settings available in the MTP indoors ViewModel.
  /// </summary>
  public class MTPIndoorParameters
  {
    /// <summary>
    /// Beta value parameter name.
    /// </summary>
    public static string Betavalue
    {
      get { return "Betavalue"; }
    }

    /// <summary>
    /// Resistance value parameter name.
    /// </summary>
    public static string Resistancevalue
    {
      get { return "Resistancevalue"; }
    }

    /// <summary>
    /// MTP schedule parameter name.
    /// </summary>
    public static string Schedule
    {
      get { return "Schedule"; }
    }

    /// <summary>
    /// Start and stop dim minium value distance parameter name.
    /// </summary>
    public static string MinValueDistance
    {
      get { return "MinValueDistance"; }
    }

    /// <summary>
    /// Has turn off point parameter name.
    /// </summary>
    public static string HasTurnOffPoint
    {
      get { return "HasTurnOffPoint"; }
    }

    /// <summary>
    /// The dim resistance start threshold parameter name.
    /// </summary>
    public static string RStartDim
    {
      // The key text uses underscores ("R_StartDim") and so differs from the property name;
      // lookups must go through this property, not the name.
      get { return "R_StartDim"; }
    }

    /// <summary>
    /// The dim resistance stop threshold parameter name.
    /// </summary>
    public static string RStopDim
    {
      get { return "R_StopDim"; }
    }

    /// <summary>
    /// The turn off resistance parameter name.
    /// </summary>
    public static string RTurnOff
    {
      get { return "R_TurnOff"; }
    }

    /// <summary>
    /// The dim level parameter name.
    /// </summary>
    public static string DimLevel
    {
      get { return "DimLevel"; }
    }

    /// <summary>
    /// Has LED light engines parameter.
    /// </summary>
    public static string LedLightEnginesEnabled
    {
      // The key "LightEngineEnabled" differs from the property name LedLightEnginesEnabled.
      get { return "LightEngineEnabled"; }
    }

    /// <summary>
    /// The selected resistance parameter name.
    /// </summary>
    public static string SelectedResistance
    {
      get { return "SelectedResistance"; }
    }
  }
}
