using System;

namespace ValteFen.Reader
{
    public static class Extensions
    {
        public static void CleanUpText(string[] r)
        {
            for (var i = 0; i < r.Length; i++)
            {
                // Stops at the first null, so any later cells are left uncleaned.
                if (r[i] == null) return;
                // Only one pass is made, so three or more spaces in a row are not fully collapsed.
                r[i] = r[i].Replace("&nbsp;", " ").Replace("  ", " ").Replace("%", "").Trim();
            }
        }
    }
}
