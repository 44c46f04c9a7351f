using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.VaultService
{
    /// <summary>
    /// Registers the vault document server's factory as "Vault" when the host loads this assembly, so that the
    /// project manager and its create-project wizard find the vault.
    /// </summary>
    public class VaultServiceApplication : IExtensionApplication
    {
        public void Initialize()
        {
            PnPDocumentServerFactoryRegistry.RegisterFactory("Vault", new VaultDocumentServiceFactory());
        }

        public void Terminate()
        {
        }
    }
}
