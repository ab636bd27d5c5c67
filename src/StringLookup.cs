using System.Globalization;

/// <summary>
/// Stand-in for the hidden string table: it decodes nothing and hands the key back as text, which
/// keeps each key distinct.
/// </summary>
internal static class StringLookup
{
    internal static string je(int key)
    {
        return key.ToString(CultureInfo.InvariantCulture);
    }
}
