namespace Autodesk.Plant.PubNub;

/// <summary>
/// PlantPubnubStatus enum definition
/// </summary>
public enum PlantPubnubStatus
{
    /// <summary>
    /// Reports only whether the call completed or failed.
    /// </summary>
    Completed,
    Failed
}
