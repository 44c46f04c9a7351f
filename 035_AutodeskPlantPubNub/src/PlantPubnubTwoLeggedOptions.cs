using System;
using Autodesk.Http;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// Options for app sign-in, where the token comes from the pipeline settings instead of app
/// callbacks.
/// </summary>
public class PlantPubnubTwoLeggedOptions : ForgeNotificationSharedOptions
{
    /// <summary>
    /// Options to setup the Two Legged Ingestion pipeline
    /// </summary>        
    [CLSCompliant(false)]
    public PipelineOptions OAuth2Options { get; set; }

}
