namespace FeatureMtpIndoor.Outdoor
{
    /// <summary>
    /// Static class containing the parameter names used for the Multi Tap Outdoor feature.
    /// </summary>
    public static class MTPOutdoorParameters
    {
        /// <summary>Gets the selected resistance.</summary>
        public static string SelectedResistance
        {
            // Every name is looked up again on each access; the values serve as dictionary keys in
            // MTPOutdoorSchedule, so each must stay distinct from the others.
            get { return StringLookup.je(38360); }
        }

        /// <summary>Gets the temp start dim.</summary>
        public static string TempStartDim
        {
            get { return StringLookup.je(37079); }
        }

        /// <summary>Gets the temp stop dim.</summary>
        public static string TempStopDim
        {
            get { return StringLookup.je(40737); }
        }

        /// <summary>Gets the schedule.</summary>
        public static string Schedule
        {
            get { return StringLookup.je(38319); }
        }

        /// <summary>Gets the dim level.</summary>
        public static string DimLevel
        {
            get { return StringLookup.je(40714); }
        }
    }
}
