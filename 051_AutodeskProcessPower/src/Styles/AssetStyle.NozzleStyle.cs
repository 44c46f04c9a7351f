using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.Styles {
  public partial class AssetStyle {
    /// <summary>
    /// The style of the nozzles the asset style adds (null when it adds none).
    /// </summary>
    public unsafe ObjectId AutoNozzleStyleId
    {
      get {
        ObjectId result = global::Module1.ToObjectId(GetImpObj()->AutoNozzleStyleId);
        System.GC.KeepAlive(this);
        return result;
      }
    }
  }
}
