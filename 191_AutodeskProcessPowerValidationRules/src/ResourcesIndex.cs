namespace Autodesk.ProcessPower.ValidationRules
{
    /// <summary>
    /// The resource strings of the project rules, by index (the interop errors read them through
    /// RuleUtils.ResourceString).
    /// </summary>
    public enum ResourcesIndex
    {
        ErrorTitle,
        CHECK08_RULE_DESCRIPTION,
        Check08DuplicatedDataInformation,
        EXCESSNOZZLES_INFO_ERROR,
        MISSINGNOZZLES_INFO_ERROR,
        GENERIC_NOZZLES_NOTDIFFERENCES
    }
}
