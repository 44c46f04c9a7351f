// Stand-in for the host's reloading of external references (Autodesk.AutoCAD.DatabaseServices.Database.ReloadXrefs):
// each reference block given is resolved again against its file.
using System.IO;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class Database
    {
        public void ReloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds)
                if (id.Object is BlockTableRecord block && !string.IsNullOrEmpty(block.PathName))
                    block.XrefStatus = File.Exists(block.PathName) ? XrefStatus.Resolved : XrefStatus.FileNotFound;
        }
    }
}
