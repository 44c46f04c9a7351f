// Stands in for the host's COM automation interface of a drawing entity (Autodesk.AutoCAD.Interop.Common.AcadEntity).
// No member is called yet; callers add the ones they use.
namespace Autodesk.AutoCAD.Interop.Common
{
  public interface AcadEntity
  {
  }
}
