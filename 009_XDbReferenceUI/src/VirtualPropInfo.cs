namespace XDbReferenceUI
{
    /// <summary>
    /// changed virtual property info, handed on with DataSourceChangesAppliedEventArgs.SetVInfo
    /// </summary>
    public class VirtualPropInfo
    {
    }
}
