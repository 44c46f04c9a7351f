/*
 * Settable cell state: acquisite flags, bound class and property names, owning project part, and
 * bound-column read-only flag.
 */
namespace Autodesk.ProcessPower.DataGrid
{
    public interface IPnPAcquisiteCell
    {
        bool IsAquisite { get; set; }
        bool IsAquisiteMode { get; set; }
        string ClassName { get; set; }
        string PropertyName { get; set; }
        ProcessPower.ProjectManager.Project ProjectPart { get; set; }
        bool IsBoundColumnReadOnly { get; set; }
    }
}
