namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// How many relationships of a type one row may take part in through a role.
    /// </summary>
    public enum RoleCardinality
    {
        One,
        Many,
        // The same cardinalities under the names 080 uses.
        rcONE = One,
        rcMANY = Many,
        ZeroOrMany = Many
    }
}
