using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>The model object link of a 2D (ortho) entity: the model object it was drawn for, read and rewritten.</summary>
    public static class PnPDwg2dUtil
    {
        /// <summary>The model object the entity was drawn for (a null id when it was drawn for none).</summary>
        public static MdObjectId GetModelObjectId(Entity entity)
        {
            return DwgView.ModelIdOf(entity.ObjectId);
        }

        /// <summary>Points the entity (open for write) at the model object, keeping the view it was drawn for.</summary>
        public static void AddModelObjectLink(Entity entity, MdObjectId id)
        {
            ResultBuffer data = entity.GetXDataForApplication(Dwg2dDbx.RepApplication);
            TypedValue[] rep = data == null ? new TypedValue[0] : data.AsArray();
            string viewName = rep.Length > 1 ? (string)rep[1].Value : string.Empty;
            entity.XData = DwgView.RepData(viewName, id);
        }
    }

    public partial struct MdObjectId
    {
        /// <summary>
        /// The id of an object of a project part's drawing: the object as the part's links name it, the part, the
        /// transform, and the drawing's guid (which gives the drawing's id in the part when the part is open).
        /// </summary>
        public MdObjectId(PpObjectId prjObjectId, string prjPartType, Matrix3d xform, string dwgGuid)
        {
            DbId = prjObjectId.DwgId;
            DbHandle = prjObjectId.DwgHandle;
            SubIndex = prjObjectId.SubIndex;
            PrjName = prjPartType;
            NonPrjDwg = string.Empty;
            Xform = xform;
            Project project = GetProject();
            if (!string.IsNullOrEmpty(dwgGuid) && project != null && project.DataLinksManager != null)
            {
                int dwgId = project.DataLinksManager.GetDrawingId(dwgGuid);
                if (dwgId > 0)
                    DbId = dwgId;
            }
        }

        /// <summary>The project part (by its name) the model drawing belongs to.</summary>
        public string PrjPartType
        {
            get { return PrjName; }
        }
    }
}
