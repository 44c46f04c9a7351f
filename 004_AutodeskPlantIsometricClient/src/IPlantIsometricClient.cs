/*
 * Declares what a caller of the isometric service can do: allocate storage for PCF files, read
 * styles and manifests, start and cancel processing, follow progress through notifications, and
 * download results. Each service call returns a Task, and the client is IDisposable, so it is
 * disposed when done.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities.Iso;
using Autodesk.Plant.Isometric.Client.Entities;

namespace Autodesk.Plant.Isometric.Client
{
    /// <summary>
    /// The cloud isometric service as PlantIsometricClient serves it.
    /// </summary>
    public interface IPlantIsometricClient : IDisposable
    {
        event PreIsoProcessEventHandler PreIsoProcessEvent;

        bool IsSubScribedToNotifications { get; }

        /// <summary>
        /// fileExt defaults to "pcf", so passing only a count asks for PCF slots.
        /// </summary>
        Task<IsoStorageResponse> GetIsoStorageAllocation(int fileCount, string fileExt = "pcf");

        Task<IsoStyleResponse> GetIsoStyles();

        Task<IsoStyleResponse> GetIsoProjectStyle(string styleFolderUrn, string unit, CancellationToken ctx);

        Task<IsoManifestResponse> GetManifest(string pcfUrn, bool isProjectHosted = false);

        Task<IsoManifestResponse[]> GetManifests(string[] pcfUrns);

        Task CancelProcess(string requestId);

        Task CancelProcess(IEnumerable<string> jobs);

        Task<IsoProcessPCFResponse> ProcessPcfFiles(IEnumerable<IsoFileRef> isoRefs, bool sendNotifications = false, CancellationToken cancellationToken = default);

        Task<bool> SetupNotificationHandler(Action<IsoProgressMessage> notificationHandlerAction);

        /// <summary>
        /// overWriteIfExists governs an existing local file. Success, path and message come back in
        /// the response object.
        /// </summary>
        Task<DownloadPcfResultsFileResponse> DownloadPcfResultsFile(string derivativeUrn, string location, bool overWriteIfExists, bool isProjectHosted = false, CancellationToken cancellationToken = default);
    }
}
