using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;

namespace Autodesk.Plant.PubNub;

/// <summary>
/// Options for user sign-in, where the app supplies the desktop token through callbacks rather than
/// a stored credential.
/// </summary>
public class PlantPubnubThreeLeggedOptions : ForgeNotificationSharedOptions
{
    /// <summary>
    /// Callback to the App to provide desktop token
    /// </summary>        
    public Func<CancellationToken, Task<string>> DesktopTokenProvider { get; set; }

    /// <summary>
    /// Desktop token invalidation and refresh callback 
    /// </summary>        
    [CLSCompliant(false)]
    public Action DesktopTokenInvalidate { get; set; }
}
