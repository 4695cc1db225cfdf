/*
 * Flag enum of contexts; All adds the three power-of-two values, giving 7.
 */
#region using

using System;

#endregion

namespace Precision.Common.Data
{
    [Flags]
    public enum PimContexts
    {
        AppConfig = 1,
        ShortTermData = 2,
        ExtractHistory = 4,

        All = AppConfig + ShortTermData + ExtractHistory
    }
}
