// Spec types 088 names in using aliases and calls no member of; their members come with their callers.
namespace Autodesk.ProcessPower.PartsRepository.Specification
{
    public enum PlantGeometry { }
    public enum SectionType { }
    public enum PileTType { }
    public interface ISpecificationSection { }
    public class DataLink { }
}

namespace Autodesk.ProcessPower.PartsRepository
{
    public class DynamicPropertyInfo { }
}
