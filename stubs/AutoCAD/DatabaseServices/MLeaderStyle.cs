// Stand-in for the CAD host's multileader style (Autodesk.AutoCAD.DatabaseServices.MLeaderStyle): an entry of the
// ACAD_MLEADERSTYLE dictionary, named by its key.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed class MLeaderStyle : DBObject
    {
        public string Name => (OwnerId.Object as DBDictionary)?.NameAt(ObjectId);
    }
}
