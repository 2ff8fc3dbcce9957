using System;

namespace DraleLia.CZLPBase
{
    /// <summary>
    /// Caller types; ChkLic answers caller type 83.
    /// </summary>
    public enum CTypes
    {
        eSWM = 83
    }
}
