namespace Autodesk.Plant.PubNub;

/// <summary>
/// Indicates the authentication method the PUBNUB service is using
/// </summary>
public enum PlantPubnubType
{
    /// <summary>
    /// Two-legged uses app sign-in and three-legged uses user sign-in, matching the two options
    /// classes.
    /// </summary>
    TwoLegged,
    ThreeLegged
}
