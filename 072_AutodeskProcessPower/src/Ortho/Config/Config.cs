/*
 * Contracts for configuration items that expose a name or a filter string.
 */
namespace Autodesk.ProcessPower.Ortho.Config
{
    public interface INamedItem
    {
        string Name { get; }
    }

    public interface IFilterDefinition
    {
        string Filter { get; }
    }
}
