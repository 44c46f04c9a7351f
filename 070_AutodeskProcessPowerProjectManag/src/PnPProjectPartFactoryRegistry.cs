using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PlantInstance
{
  /// <summary>
  /// The part factories by part name ("PnId", "Piping", "Ortho", ...), names compared without case.
  /// Each part's assembly registers its factories when it loads; a plant project finds the factory
  /// of each part it opens by the part's name. (Kept in this assembly, beside PlantProject that
  /// reads it, under the name its callers use.)
  /// </summary>
  public static class PnPProjectPartFactoryRegistry
  {
    private static readonly Dictionary<string, PnPProjectPartFactory> s_factories = new Dictionary<string, PnPProjectPartFactory>(StringComparer.OrdinalIgnoreCase);

    public static void RegisterFactory(string partName, PnPProjectPartFactory factory)
    {
      s_factories[partName] = factory;
    }

    /// <summary>The factory registered for the part name, or null.</summary>
    public static PnPProjectPartFactory GetFactory(string partName)
    {
      PnPProjectPartFactory factory;
      return s_factories.TryGetValue(partName, out factory) ? factory : null;
    }
  }
}
