using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIdProjectParts
{
    /// <summary>
    /// Registers the P&amp;ID part factory by its part name when the host loads this assembly, so
    /// that a plant project finds it when it opens its "PnId" part.
    /// </summary>
    public class PnIdProjectPartsApplication : IExtensionApplication
    {
        public void Initialize()
        {
            PnPProjectPartFactoryRegistry.RegisterFactory("PnId", new PnIdPartFactory());
        }

        public void Terminate()
        {
        }
    }
}
