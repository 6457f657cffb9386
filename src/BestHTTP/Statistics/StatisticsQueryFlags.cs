using System;

namespace BestHTTP.Statistics
{
    /// <summary>
    /// Bitmask for to control what statisticis to query.
    /// </summary>
    [Flags]
    public enum StatisticsQueryFlags : byte
    {
        Connections             = 1 << 0,
        Cache                   = 1 << 1,
        Cookies                 = 1 << 2,

        /// <summary>
        /// 0xFF sets every bit of the byte, including bits no member defines.
        /// </summary>
        All                     = 0xFF
    }
}
