/*
 * Defines WCF contracts: IIsoService accepts jobs over a duplex channel and sends progress back
 * through IIsoServiceCallbackContract, while IIsoEngine applies a configuration and processes
 * input into output. One-way operations return at once, with no result and no faults sent back;
 * the rest block the caller until a reply arrives.
 */
using Autodesk.ProcessPower.Iso.Config;
using System.ServiceModel;

namespace Autodesk.ProcessPower.Iso.Common
{
    /// <summary>
    /// WCF-Contract between Isomean and the Isoengine
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IIsoServiceCallbackContract))]
    public interface IIsoService
    {
        [OperationContract]
        bool EnqueueJob(Job job);

        [OperationContract(IsOneWay = true)]
        void CancelCurrentJob();

        [OperationContract(IsOneWay = true)]
        void Shutdown();
    }

    /// <summary>
    /// WCF-Contract between Isoengine and Isomean
    /// </summary>
    public interface IIsoEngineMessageCallback
    {
        /// <summary>
        /// WCF names the message parts after these parameters, so renaming one changes the wire
        /// contract for both sides.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyMessage(string mane, string status);

        [OperationContract(IsOneWay = true)]
        void Subscribe(string name);
    }

    /// <summary>
    /// WCF-Contract between Isomean and the Isoengine
    /// </summary>
    [ServiceContract]
    public interface IIsoEngine
    {
        [OperationContract]
        OperationResult SetConfig(string configPath, IsoConfigOverrides overrides);

        [OperationContract]
        GenerationResult ProcessInput(string inputPath, string outputPath);

        [OperationContract(IsOneWay = true)]
        void Shutdown();
    }

    /// <summary>
    /// WCF-Callbackcontract between Isomean (Client) and Isoengine (Server)
    /// </summary>
    public interface IIsoServiceCallbackContract
    {
        [OperationContract(IsOneWay = true)]
        void OnJobComplete(Job job);

        [OperationContract(IsOneWay = true)]
        void UpdateProcessingStatus(string name, string status);

        [OperationContract(IsOneWay = true)]
        void UpdatePCFUploadStatus(int status, int successCount);

        [OperationContract(IsOneWay = true)]
        void UpdateIsoDownloadedStatus(string name);

        /// <summary>
        /// Unlike the other callbacks, these two are request-reply, so the service waits until the
        /// client returns the token or job id.
        /// </summary>
        [OperationContract]
        string GetAccessToken();

        [OperationContract]
        string GetCurrentJobId();
    }
}
