using System;

namespace DB
{
    /// <summary>
    /// Base of the items a Database holds.
    /// </summary>
    [Serializable]
    public class Data
    {
    }
}
