using System;

namespace ValteFen.Reader
{
    public static class Extensions
    {
        public static void CleanUpText(string[] r)
        {
            for (var i = 0; i < r.Length; i++)
            {
                // A null cell is skipped, and the cells after it are still cleaned.
                if (r[i] == null) continue;
                // Only one pass is made, so three or more spaces in a row are not fully collapsed.
                r[i] = r[i].Replace("&nbsp;", " ").Replace("  ", " ").Replace("%", "").Trim();
            }
        }
    }
}
