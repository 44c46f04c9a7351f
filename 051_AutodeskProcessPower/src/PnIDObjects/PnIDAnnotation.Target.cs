using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDObjects
{
  // The P&ID annotation's target as its base class (093's Annotation, read by id) asks for it.
  public partial class PnIDAnnotation
  {
    protected override ObjectId GetTargetId() => TargetId;
  }
}
