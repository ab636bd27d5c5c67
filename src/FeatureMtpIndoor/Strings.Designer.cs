namespace FeatureMtpIndoor
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Strings
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceLookup
        {
            get
            {
                if (resourceMan == null)
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager(StringLookup.je(38003), typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo ResourceCulture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ResourceText01
        {
            get { return ResourceLookup.GetString(StringLookup.je(37976), resourceCulture); }
        }

        internal static string ResourceText02
        {
            get { return ResourceLookup.GetString(StringLookup.je(38059), resourceCulture); }
        }

        internal static string ResourceText03
        {
            get { return ResourceLookup.GetString(StringLookup.je(38071), resourceCulture); }
        }

        internal static string ResourceText04
        {
            get { return ResourceLookup.GetString(StringLookup.je(38029), resourceCulture); }
        }

        internal static string ResourceText05
        {
            get { return ResourceLookup.GetString(StringLookup.je(38019), resourceCulture); }
        }

        internal static string ResourceText06
        {
            get { return ResourceLookup.GetString(StringLookup.je(38041), resourceCulture); }
        }

        internal static string ResourceText07
        {
            get { return ResourceLookup.GetString(StringLookup.je(38120), resourceCulture); }
        }

        internal static string ResourceText08
        {
            get { return ResourceLookup.GetString(StringLookup.je(38136), resourceCulture); }
        }

        internal static string ResourceText09
        {
            get { return ResourceLookup.GetString(StringLookup.je(38091), resourceCulture); }
        }

        internal static string ResourceText10
        {
            get { return ResourceLookup.GetString(StringLookup.je(37674), resourceCulture); }
        }

        internal static string ResourceText11
        {
            get { return ResourceLookup.GetString(StringLookup.je(37644), resourceCulture); }
        }

        internal static string ResourceText12
        {
            get { return ResourceLookup.GetString(StringLookup.je(37737), resourceCulture); }
        }

        internal static string ResourceText13
        {
            get { return ResourceLookup.GetString(StringLookup.je(37725), resourceCulture); }
        }

        internal static string ResourceText14
        {
            get { return ResourceLookup.GetString(StringLookup.je(37815), resourceCulture); }
        }

        internal static string ResourceText15
        {
            get { return ResourceLookup.GetString(StringLookup.je(37776), resourceCulture); }
        }

        internal static string ResourceText16
        {
            get { return ResourceLookup.GetString(StringLookup.je(37875), resourceCulture); }
        }

        internal static string ResourceText17
        {
            get { return ResourceLookup.GetString(StringLookup.je(37845), resourceCulture); }
        }

        internal static string ResourceText18
        {
            get { return ResourceLookup.GetString(StringLookup.je(37431), resourceCulture); }
        }

        internal static string ResourceText19
        {
            get { return ResourceLookup.GetString(StringLookup.je(37487), resourceCulture); }
        }

        internal static string ResourceText20
        {
            get { return ResourceLookup.GetString(StringLookup.je(37459), resourceCulture); }
        }

        internal static string ResourceText21
        {
            get { return ResourceLookup.GetString(StringLookup.je(37526), resourceCulture); }
        }

        internal static string ResourceText22
        {
            get { return ResourceLookup.GetString(StringLookup.je(37625), resourceCulture); }
        }

        internal static string ResourceText23
        {
            get { return ResourceLookup.GetString(StringLookup.je(37592), resourceCulture); }
        }

        internal static string ResourceText24
        {
            get { return ResourceLookup.GetString(StringLookup.je(37179), resourceCulture); }
        }

        internal static string ResourceText25
        {
            get { return ResourceLookup.GetString(StringLookup.je(37148), resourceCulture); }
        }

        internal static string ResourceText26
        {
            get { return ResourceLookup.GetString(StringLookup.je(37243), resourceCulture); }
        }

        internal static string ResourceText27
        {
            get { return ResourceLookup.GetString(StringLookup.je(37209), resourceCulture); }
        }

        internal static string ResourceText28
        {
            get { return ResourceLookup.GetString(StringLookup.je(37258), resourceCulture); }
        }

        internal static string ResourceText29
        {
            get { return ResourceLookup.GetString(StringLookup.je(37368), resourceCulture); }
        }

        internal static string ResourceText30
        {
            get { return ResourceLookup.GetString(StringLookup.je(37340), resourceCulture); }
        }

        internal static string ResourceText31
        {
            get { return ResourceLookup.GetString(StringLookup.je(36923), resourceCulture); }
        }

        internal static string ResourceText32
        {
            get { return ResourceLookup.GetString(StringLookup.je(36884), resourceCulture); }
        }

        internal static string ResourceText33
        {
            get { return ResourceLookup.GetString(StringLookup.je(36943), resourceCulture); }
        }

        internal static string ResourceText34
        {
            get { return ResourceLookup.GetString(StringLookup.je(37029), resourceCulture); }
        }

        internal static string StartDimMaxWarning
        {
            get { return ResourceLookup.GetString("StartDimMaxWarning", resourceCulture); }
        }

        internal static string DistanceToStartDimWarning
        {
            get { return ResourceLookup.GetString("DistanceToStartDimWarning", resourceCulture); }
        }

        internal static string DistanceWarningDegree
        {
            get { return ResourceLookup.GetString("DistanceWarningDegree", resourceCulture); }
        }

        internal static string StopDimMaxWarning
        {
            get { return ResourceLookup.GetString("StopDimMaxWarning", resourceCulture); }
        }

        internal static string DistanceToTurnOffWarning
        {
            get { return ResourceLookup.GetString("DistanceToTurnOffWarning", resourceCulture); }
        }
    }
}
