using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    /// <summary>
    /// Registers this assembly's part factories by part name when the host loads it, so that a
    /// plant project finds them when it opens its "Piping" and "Ortho" parts.
    /// </summary>
    public class P3dProjectPartsApplication : IExtensionApplication
	{
		public void Initialize()
		{
			PnPProjectPartFactoryRegistry.RegisterFactory("Piping", new PipingPartFactory());
			PnPProjectPartFactoryRegistry.RegisterFactory("Ortho", new OrthoPartFactory());
		}

		public void Terminate()
		{
		}
	}
}
