namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// How a property's value is got (flags): acquired from a source property or overridden by the user, and the
    /// state of the acquired value.
    /// </summary>
    [Flags]
    public enum AcquisitionStatus
    {
        NotAcquisition = 0,
        Aucquisition = 0x1,
        Acquired = Aucquisition,
        Overridden = 0x2,
        NoDataSource = 0x4,
        MultipleSource = 0x8,
        ValueSet = 0x10,
        ValueMissing = 0x20,
        ValueChanged = 0x40,
        ValueOverridden = 0x80,
        ValueMissedAll = 0x100,
        NotIncludedInProject = 0x200,
        LockedBySet = 0x400,
        AS_Transferred_into_PnID_Tools = 0x800,
        // The Data Manager's names for the same states.
        Defined = Aucquisition,
        Local = Overridden,
        ForcedOverride = Overridden,
        // 006's names: a property acquired from another; no status could be read.
        Acquiring = Aucquisition,
        Error = 0x1000,
    }
}
