// Stand-in for the grid library's hidden string table. The strings stay hidden: none is decoded
// here, and each id comes back as its own number, so every hidden name stays distinct and the
// code runs.
using System.Globalization;

namespace lcdgv
{
	internal static class ResourceStrings
	{
		public static string w(int id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
	}
}
