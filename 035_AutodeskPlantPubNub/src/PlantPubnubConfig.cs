using PubnubApi;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// The realtime channel's settings: the subscribe and cipher keys and the user the client subscribes as.
/// </summary>
public class PlantPubnubConfig
{
    public PNConfiguration PubnubConfiguration { get; set; }

    /// <summary>
    /// Path of the projects service the channel belongs to.
    /// </summary>
    public string ProjectsServicePath { get; set; }
}
