/// <summary>
/// Holds one IsoServiceClient in a static field that every caller shares.
/// </summary>
public class CurrentIsoService
{
    public static IsoServiceClient currentSvc;
}
