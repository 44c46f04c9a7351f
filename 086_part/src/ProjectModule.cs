/// <summary>
/// Forwards project start-up and shutdown to PnIDCIPProject's Initialize and Terminate.
/// </summary>
internal static class ProjectModule
{
    internal static void InitializeProject()
    {
        PnIDCIPProject.Initialize();
    }

    internal static void TerminateProject()
    {
        PnIDCIPProject.Terminate();
    }
}
