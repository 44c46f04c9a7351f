/*
 * String constants shared by the plant services: keys used in JSON payloads, project-id and URN
 * prefixes, response messages, status words, notification keys, and the names and keys of
 * isometric style files. The class holds no state and no logic. Every member is a C# const, so its
 * value is compiled into each assembly that uses it, and a change reaches a consumer only after
 * that consumer is rebuilt.
 */
using System;
using System.Linq;

namespace Autodesk.Plant.Common
{
    /// <summary>
    /// Static and holding only const fields, so it cannot be instantiated and members are read as
    /// Constants.Name. Because they are compile-time constants, they can serve as case labels in a
    /// switch on a received key.
    /// </summary>
    public static class Constants
    {
        public const string JsonApiHealth = "health-status";
        public const string JsonApiHealthStatusBuild = "build-version";
        public const string JsonApiHealthStatusDate = "build-date";
        public const string JsonApiHealthUpTime = "server-up";
        public const string JsonApiHealthStatusName = "name";
        /// <summary>
        /// Same value as JsonApiStatus further down, so both constants name one and the same key.
        /// </summary>
        public const string JsonApiHealthStatus = "status";
        public const string JsonApiHealthServiceId = "service-id";
        public const string JsonApiHealthActionJobs = "active-jobs";
        public const string JsonApiHealthMemoryUsage = "memory-usage";
        public const string JsonApiHealthEnvironment = "environment";
        /// <summary>
        /// Unlike the lowercase hyphenated keys around it, this value is camelCase. Anything that
        /// builds or reads the key from this constant gets exactly that spelling.
        /// </summary>
        public const string JsonApiHealthActiveUsers = "activeUsers";

        /// <summary>
        /// Neither prefix is a prefix of the other, so an id can begin with at most one of them.
        /// For example, an id starting with "plant." cannot also start with "b.".
        /// </summary>
        public const string PlantProjectIdPrefix = "plant.";
        public const string BIMProjectIdPrefix = "b.";

        /// <summary>
        /// FileStorageObjectPrefix itself begins with "urn:", so every storage-object URN also
        /// matches FolderUrnPrefix. Code that tells the two apart has to test the longer prefix
        /// first.
        /// </summary>
        public const string FolderUrnPrefix = "urn:";
        public const string FileStorageObjectPrefix = "urn:adsk.objects:os.object:";

        // Json Api property names
        public const string PlantProjectIdProperty = "plant-project-id";
        /// <summary>
        /// Type names come in singular and plural pairs, plant-file/plant-files and
        /// plant-folder/plant-folders, while the project type has only a singular form.
        /// </summary>
        public const string JsonApiPlantProjectType = "plant-project";
        public const string JsonApiPlantFileType = "plant-file";
        public const string JsonApiPlantFilesType = "plant-files";
        public const string JsonApiPlantFolderType = "plant-folder";
        public const string JsonApiPlantFoldersType = "plant-folders";
        public const string JsonApiProject = "project";
        public const string JsonApiProjectName = "project-name";
        public const string JsonApiProjectRootFolderUrn = "project-root-folder-urn";
        public const string JsonApiProjectHubId = "project-hub-id";
        public const string JsonApiProjectFolderUrn = "project-folder-urn";
        public const string JsonApiProjectId = "project-id";
        public const string JsonApiProjectStructure = "project-structure";

        public const string JsonApiAcmNamespace = "acm-namespace";
        public const string JsonApiBucket = "bucket";

        /// <summary>
        /// File keys; the folder block below mirrors them with folders, folder, name, title, urn,
        /// urns and hidden.
        /// </summary>
        public const string JsonApiFiles = "files";
        public const string JsonApiFile = "file";
        public const string JsonApiFileStorageObject = "file-storage-object";
        public const string JsonApiFileStorageObjects = "file-storage-objects";
        public const string JsonApiFileSize = "file-size";
        public const string JsonApiFileName = "file-name";
        public const string JsonApiDisplayName = "display-name";
        public const string JsonApiFileTitle = "file-title";
        public const string JsonApiFileUrn = "file-urn";
        /// <summary>
        /// Cross-reference keys: a list of version URNs, the two directions, and a type in both
        /// plural and singular form.
        /// </summary>
        public const string JsonApiXrefVersionUrns = "xref-version-urns";
        public const string JsonApiXrefsFrom = "xrefs-from";
        public const string JsonApiXrefsTo = "xrefs-to";
        public const string JsonApiXrefTypes = "xref-types";
        public const string JsonApiXrefType = "xref-type";
        /// <summary>
        /// Item, version and storage URNs are three distinct keys, so a payload can carry each one
        /// separately.
        /// </summary>
        public const string JsonApiItemUrn = "item-urn";
        public const string JsonApiVersionUrn = "version-urn";
        public const string JsonApiStorageUrn = "storage-urn";
        public const string JsonApiFileUrns = "file-urns";
        public const string JsonApiFileHidden = "file-hidden";

        public const string JsonApiFolders = "folders";
        public const string JsonApiFolder = "folder";
        public const string JsonApiFolderName = "folder-name";
        public const string JsonApiFolderTitle = "folder-title";
        public const string JsonApiFolderUrn = "folder-urn";
        public const string JsonApiFolderUrns = "folder-urns";
        public const string JsonApiFolderHidden = "folder-hidden";
        /// <summary>
        /// parent-urn carries no folder- prefix, unlike the other keys in this block.
        /// </summary>
        public const string JsonApiParentUrn = "parent-urn";

        public const string JsonApiStatus = "status";
        public const string JsonApiStatusMessage = "status-message";

        /// <summary>
        /// Check-out details: the holding user, that user's email, and the check-out time.
        /// </summary>
        public const string JsonApiCheckOutUser = "check-out-user";
        public const string JsonApiCheckOutUserEmail = "check-out-user-email";
        public const string JsonApiCheckOutTime = "check-out-time";

        /// <summary>
        /// Hub and project keys all start with a360-. The display-region value is written
        /// displayregion with no hyphen between its words. The project root key ends in root-urn,
        /// not root-folder-urn as in JsonApiProjectRootFolderUrn.
        /// </summary>
        public const string JsonApiA360HubId = "a360-hub-id";
        public const string JsonApiA360HubName = "a360-hub-name";
        public const string JsonApiA360HubEdition = "a360-hub-edition";
        public const string JsonApiA360HubRegion = "a360-hub-region";
        public const string JsonApiA360HubDisplayRegion = "a360-hub-displayregion";
        public const string JsonApiA360HubIsSupported = "a360-hub-is-supported";
        public const string JsonApiA360Projects = "a360-projects";
        public const string JsonApiA360HubType = "a360-hub";
        public const string JsonApiA360ProjectType = "a360-project";
        public const string JsonApiA360ProjectRootFolderUrn = "a360-project-root-urn";
        public const string JsonApiA360ProjectOwnerId = "a360-project-owner-id";
        public const string JsonApiA360BimProjectType = "a360-bim-project-type";

        public const string JsonApiVersionComment = "version-comment";
        public const string JsonApiBumpVersion = "bump-version";

        public const string JsonApiHostProjectId = "host-project-id";
        public const string JsonApiHostProjectType = "host-project-type";
        public const string JsonApiHostProjectName = "host-project-name";
        public const string JsonApiHostTypeA360 = "host-type-a360";
        public const string JsonApiHostTypeBim360 = "host-type-bim360";
        public const string JsonApiHonorCheckedOutStatus = "honor-checkedout-status";

        public const string JsonApiPermissions = "permissions";
        /// <summary>
        /// Version check keys: a minimal required product version, a flag saying whether the
        /// version is acceptable, and the plant product version.
        /// </summary>
        public const string JsonApiMinimalRequiredVersion = "minimal-required-product-version";
        public const string JsonApiProductVersionIsOK = "product-version-is-ok";
        public const string JsonApiPlantProductVersion = "plant-product-version";

        // Message
        public const string MessageFileNotPartOfProject = "File is not part of the requested project";
        public const string MessageFileAlreadyCheckedOut = "File is already checked out";
        public const string MessageFileCheckedOutByOtherUser = "File is checked out by another user";
        public const string MessageFileAlreadyCheckedIn = "File is already checked in";
        public const string MessageFileCheckedOutSuccessful = "File was checked out successfully";
        public const string MessageFileCheckedInSuccessful = "File was checked in successfully";
        public const string MessageFileNotFound = "File was not found";
        public const string MessageUserDoesNotHaveAccessToProject = "Current user does not have access to the requested project";
        public const string MessageFileDeletedSuccessfully = "File deleted successfully";
        public const string MessageFolderDeletedSucccessfully = "Folder deleted successfuly";

        /// <summary>
        /// The only two status words defined here, both lowercase.
        /// </summary>
        public const string StatusFailed = "failed";
        public const string StatusComplete = "complete";

        // shared microservice constants
        public const string NotificationId = "notification-id";
        /// <summary>
        /// The parent id value is notification-job-parent-id, which contains job even though the
        /// constant name does not.
        /// </summary>
        public const string NotificationJobId = "notification-job-id";
        public const string NotificationParentId = "notification-job-parent-id";
        public const string NotificationStatus = "notification-status";
        public const string NotficationType = "notification-type";
        public const string NotificationData = "notification-data";

        public const string NotificationResponse = "notification-response";
        /// <summary>
        /// Same value as NotificationStatus above, so request and response use a single key for
        /// status.
        /// </summary>
        public const string NotificationResponseStatus = "notification-status";
        public const string NotificationResponseJobs = "notification-jobs";
        public const string NotificationResponseJobIds = "notification-job-ids";

        public const string NotificationExpiry = "notification-expiry";

        public const string NotificationRequest = "notification-request";
        public const string NotificationListRequest = "notification-list-request";

        /// <summary>
        /// These depart from the lowercase hyphenated style: ArgumentName is PascalCase and the
        /// error code is upper case.
        /// </summary>
        public const string ArgumentName = "ArgumentName";
        public const string UnhandledExceptionErrorCode = "ERROR";
        public const string UnhandledExceptionDetail = "Unhandled Exception";

        /// <summary>
        /// Inside this class the simple name Environment resolves to this constant and hides
        /// System.Environment, so code added here must write System.Environment to reach that type.
        /// Its value differs only in case from JsonApiHealthEnvironment.
        /// </summary>
        public const string Environment = "Environment";

        // Iso and Pcf - Json properties
        public const string JsonApiIsoManifest = "iso-manifest";
        public const string JsonApiIsoPCFFileUrns = "iso-pcf-file-urns";
        public const string JsonApiIsoPCFFileUrn = "iso-pcf-file-urn";
        public const string JsonApiIsoOutputUrn = "iso-pcf-output-urn";
        public const string JsonApiIsoManifestUrn = "iso-manifest-urn";
        public const string JsonApiIsoManifestSubUrns = "iso-manifest-sub-urns";
        public const string JsonApiIsoManifestSuccess = "iso-manifest-success";
        public const string JsonApiIsoManifestStatus = "iso-manifest-status";
        public const string JsonApiIsoManifestProgress = "iso-manifest-progress";
        public const string JsonApiIsoUnit = "iso-unit";
        public const string JsonApiIsoStyleName = "iso-style-name";
        public const string JsonApiIsoProcessPCF = "iso-process-pcf";
        /// <summary>
        /// The value is iso-process-success, not iso-process-pcf-success, so it cannot be built by
        /// appending to JsonApiIsoProcessPCF.
        /// </summary>
        public const string JsonApiIsoProcessPCFSuccess = "iso-process-success";
        
        /// <summary>
        /// References that tie a PCF file to its source file, its project style folder and a
        /// request id; the plural key for a list of them follows.
        /// </summary>
        public const string JsonApiPcfFileRefSourceFileUrn = "iso-pcf-ref-source-file-urn";
        public const string JsonApiPcfFileRefProjectStyleFolderUrn = "iso-pcf-ref-project-style-folder-urn";
        public const string JsonApiPcfFileRefRequestId = "iso-pcf-ref-request-id";
        public const string JsonApiIsoPCFFileRefs = "iso-pcf-file-refs";
        public const string JsonApiIsoIsProjectHosted = "iso-is-project-hosted";
        public const string JsonApiIsoSendNotifications = "iso-send-notifications";
        public const string JsonApiIsoNotificationConnectionId = "iso-notification-connection-id";

        public const string JsonApiIsoLocalSourceFile = "iso-local-source-file";
        public const string JsonApiIsoDownloadContent = "iso-download-content";
        public const string JsonApiIsoDownloadUrn = "iso-download-urn";
        /// <summary>
        /// The value is iso-download-stream, matching the two keys above it.
        /// </summary>
        public const string JsonApiIsonDownloadStream = "iso-download-stream";

        public const string JsonApiIsoConfig = "iso-config";
        /// <summary>
        /// The value names a URN and request-id pair under iso-pcf-response-, as the acm and bucket
        /// keys after it do.
        /// </summary>
        public const string JsonApiIsoResponsePair = "iso-pcf-response-urn-reqestid";
        public const string JsonApiIsoResponseAcm = "iso-pcf-response-acm";
        public const string JsonApiIsoResponseBucket = "iso-pcf-response-bucket";

        /// <summary>
        /// Each file name is followed by its key. The key is iso-style-file- plus the file name in
        /// lowercase with its dot turned into a hyphen. For example, IsoConfig.xml gives
        /// iso-style-file-isoconfig-xml and Iso.atr gives iso-style-file-iso-atr.
        /// </summary>
        public const string IsoAttributesFileName = "Iso.atr";
        public const string JsonApiStyleFileIsoAttributes = "iso-style-file-iso-atr";
        public const string IsoDrawingTemplateFileName = "Iso.dwt";
        public const string JsonApiStyleFileIsoDrawingTemplate = "iso-style-file-iso-dwt";
        public const string IsoConfigFileName = "IsoConfig.xml";
        public const string JsonApiStyleFileIsoConfig = "iso-style-file-isoconfig-xml";
        public const string IsoBoltSizeMappingsFileName = "BoltSizeMappings.xml";
        public const string JsonApiStyleFileBoltSizeMappings = "iso-style-file-boltsizemappings-xml";
        public const string IsoSKeyFileName = "IsoSkeyAcadBlockMap.xml";
        public const string JsonApiStyleFileSKey = "iso-style-file-isoskeyacadblockmap-xml";
        public const string IsoSymbolStylesFileName = "IsoSymbolStyles.dwg";
        public const string JsonApiStyleFileSymbolStyles = "iso-style-file-isosymbolstyles-dwg";
        public const string IsoPlant3DSymbolsFileName = "Plant3dIsoSymbols.dwg";
        public const string JsonApiStyleFilePlant3DSymbols = "iso-style-file-plant3disosymbols-dwg";
        public const string IsoPropertyTranslationMappingFileName = "PropertyTranslationMapping.xml";
        public const string JsonApiStyleFilePropertyTranslationMapping = "iso-style-file-propertytranslationmapping-xml";

        /// <summary>
        /// Storage keys: namespace, bucket, URN, the storage entry itself and its allocation.
        /// </summary>
        public const string JsonApiIsoStorageAcmNamespace = "iso-storage-acm-namespace";
        public const string JsonApiIsoStorageOssBucket = "iso-storage-oss-bucket";
        public const string JsonApiIsoStorageUrn = "iso-storage-urn";
        public const string JsonApiIsoStorage = "iso-storage";
        public const string JsonApiIsoStorageAllocation = "iso-storage-allocation";
        
        /// <summary>
        /// One style key and two lists, for standard and for user styles.
        /// </summary>
        public const string JsonApiIsoStyle = "iso-style";
        public const string JsonApiIsoStandardStyles = "iso-standard-styles";
        public const string JsonApiIsoUserStyles = "iso-user-styles";
        
        public const string JsonApiIsoLineNumber = "iso-line-number";
        public const string JsonApiIsoDrawing = "iso-drawing";
        public const string JsonApiIsoDrawingFolderUrn = "iso-drawing-folder";
        public const string JsonApiIsoDrawingNumber = "iso-drawing-number";
        public const string JsonApiIsoFileName = "iso-file-name";

        /// <summary>
        /// These use isomessage with no hyphen after iso, so they do not share the iso- prefix of
        /// the rest of the block.
        /// </summary>
        public const string JsonApiIsoMessage = "isomessage";
        public const string JsonApiIsoMessageUser = "isomessage-user";
        public const string JsonApiIsoMessageProjectId = "isomessage-projectid";
        public const string JsonApiIsoMessageHubId = "isomessage-hubid";
        public const string JsonApiIsoMessageFiles = "isomessage-files";

        /// <summary>
        /// The value ends in .json, unlike every other key here, so it reads as a file name; the
        /// next constant is the key for that file's URN.
        /// </summary>
        public const string JsonApiIsoAdvancedFile = "iso-advanced-file.json";
        public const string JsonApiIsoAdvancedFileUrn = "iso-advanced-file-urn";

        /// <summary>
        /// Options for adding results to a project: whether to add them, whether to overwrite
        /// existing files, and which creation mode to use.
        /// </summary>
        public const string JsonApiIsoAddFilesToProject = "iso-add-files-to-project";
        public const string JsonApiIsoOverwriteExistingFiles = "iso-overwrite-existing-files";
        public const string JsonApiIsoCreationMode = "iso-creation-mode";
    }
}
