using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// Registers the cloud document server's factory as "P360" (the project manager's cloud service name) and under
    /// its servers' name, "Cloud", when the host loads this assembly.
    /// </summary>
    public class CloudServiceApplication : IExtensionApplication
    {
        public void Initialize()
        {
            CloudDocumentServiceFactory factory = new CloudDocumentServiceFactory();
            PnPDocumentServerFactoryRegistry.RegisterFactory("P360", factory);
            // A project's Project.xml names its server by the server's own name ("Cloud"), which LoadProject looks up.
            PnPDocumentServerFactoryRegistry.RegisterFactory("Cloud", factory);
        }

        public void Terminate()
        {
        }
    }

    /// <summary>Makes the cloud document server as the project manager sees it (the service behind its wrapper).</summary>
    public class CloudDocumentServiceFactory : PnPDocumentServerFactory
    {
        public DocumentServer CreateInstance()
        {
            return new DocumentServerWrap(new CloudDocumentService());
        }

        /// <summary>The server of the cloud project with that id.</summary>
        public DocumentServer CreateInstance(string projectId)
        {
            return new DocumentServerWrap(new CloudDocumentService { ProjectId = projectId });
        }

        /// <summary>The server of the cloud project whose settings file (written by Serialize) is given.</summary>
        public DocumentServer Load(string fname)
        {
            return new DocumentServerWrap(CloudDocumentService.Deserialize(fname));
        }
    }
}
