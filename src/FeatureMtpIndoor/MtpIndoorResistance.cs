namespace FeatureMtpIndoor
{
  /// <summary>
  /// Class that holds the NTC configuration that can be done with MTPs.
  /// </summary>
  public class MtpIndoorResistance
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MtpIndoorResistance" /> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="betaValue">The beta value.</param>
    /// <param name="resistanceValue">The resistance value.</param>
    /// <param name="seriesResistor">The series resistor value.</param>
    /// <param name="readOnly">if set to <c>true</c> [read only].</param>
    public MtpIndoorResistance(MTPIndoorViewModelData.NtcOptions name, int betaValue, int resistanceValue, int seriesResistor, bool readOnly)
    {
      // Plain data holder with no range checks; any integers, including zero or negatives, are
      // accepted.
      Name = name;
      BetaValue = betaValue;
      ResistanceValue = resistanceValue;
      SeriesResistor = seriesResistor;
      // Set only here, since the setter is private; the other values can still be changed after
      // construction.
      ReadOnly = readOnly;
    }

    #region Properties

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public MTPIndoorViewModelData.NtcOptions Name { get; set; }

    /// <summary>
    /// Gets or sets the beta value.
    /// </summary>
    public int BetaValue { get; set; }

    /// <summary>
    /// Gets or sets the resistance value.
    /// </summary>
    public int ResistanceValue { get; set; }

    /// <summary>
    /// Gets or sets the series resistor.
    /// </summary>
    public int SeriesResistor { get; set; }

    /// <summary>
    /// Gets a value indicating whether the NTC can't be modified.
    /// </summary>
    public bool ReadOnly { get; private set; }

    #endregion
  }
}
