using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.DevPortal;


namespace Autodesk.Plant.Notification.Client
{


    /// <summary>
    /// Provides options for built-in tree logged Notification client configuration.
    /// </summary>
    /// <seealso cref="PlantNotificationSharedOptions" />
    public class PlantNotificationTreeLoggedOptions : PlantNotificationSharedOptions
    {
        /// <summary>
        /// A delegate that provides a way for the network client to obtain an access token from the desktop.
        /// </summary>
        public Func<CancellationToken, Task<String>> DesktopTokenProvider
        {
            // Unset by default, so callers must assign it before use. The network client passes
            // its CancellationToken through, letting a desktop token fetch be abandoned when the
            // request is cancelled.
            get;
            set;
        }
 /// <summary>
        /// A delegate that provides a way for the network client to invalidate the desktop token.
        /// </summary>
        public Action DesktopTokenInvalidate
        {
            // Unset by default; no token-clearing is done unless the desktop assigns this
            // callback.
            get;
            set;
        }
    }
}
