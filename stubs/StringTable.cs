// Stand-in for the program's hidden string table. The strings stay hidden: none is decoded here,
// and each id comes back as its own number, so every hidden name stays distinct and the code runs.
using System.Globalization;

internal static class StringTable
{
    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
