using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnIDObjects
{
    public static partial class InternalUtility
    {
        /// <summary>
        /// The drawing's external references, in the order of its xref graph: file name, path, status, and the
        /// drawing that references each (the host drawing's file name).
        /// </summary>
        public static XrefData[] GetXrefFilesInfo(Database db)
        {
            List<XrefData> xrefs = new List<XrefData>();
            XrefGraph graph = db.GetHostDwgXrefGraph(true);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            for (int i = 1; i < graph.NumNodes; i++)
            {
                XrefGraphNode node = graph.GetXrefNode(i);
                BlockTableRecord block = tr.GetObject(node.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
                string path = block == null ? node.Name : block.PathName;
                xrefs.Add(new XrefData
                {
                    msFileName = Path.GetFileName(path),
                    msFilePath = path,
                    msOwnerName = db.Filename,
                    mnXrefStatus = (int)node.XrefStatus,
                    mbResolved = node.XrefStatus == XrefStatus.Resolved,
                    mnNodeGraphIndex = i
                });
            }
            return xrefs.ToArray();
        }
    }
}
