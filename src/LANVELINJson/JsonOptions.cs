using System;

namespace LANVELIN.Json
{
    /// <summary>
    /// How Node.ToJson writes a tree.
    /// </summary>
    [Flags]
    public enum JsonOptions
    {
        None = 0,
        Pretty = 1,
        DropNulls = 2,
        EscapeSolidus = 4,
        SortMembers = 8
    }
}
