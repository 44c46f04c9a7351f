namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// How many relationships of a type one row may take part in through a role.
    /// </summary>
    public enum RoleCardinality
    {
        One,
        Many
    }
}
