namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>How an equal join keeps the rows of its left side (callers use both spellings).</summary>
    public enum JoinType
    {
        /// <summary>Only left rows that have a matching right row.</summary>
        InnerJoin = 0,
        /// <summary>Every left row; those without a match get empty right values.</summary>
        LeftOuterJoin = 1,
        jtInner = InnerJoin,
        jtLeftOuter = LeftOuterJoin,
        Inner = InnerJoin,
        /// <summary>Every right row; those without a match get empty left values.</summary>
        Right = 2,
    }
}
