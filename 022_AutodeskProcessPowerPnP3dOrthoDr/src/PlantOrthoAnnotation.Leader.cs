using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
   public partial class PlantOrthoAnnotation
   {
      /// <summary>
      /// Whether an annotation of the style is placed with a leader: a BOM balloon (a style whose block labels a BOM
      /// item) points at its part; a tag sits on the object.
      /// </summary>
      static bool NeedLeader(Database dwg2dDb, ObjectId annotStyleId)
      {
         return dwg2dDb != null && !annotStyleId.IsNull && OrthoAnnotationUtils.StyleContainsBOM(annotStyleId);
      }
   }
}
