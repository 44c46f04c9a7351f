/*
 * Groups a line's ObjectId with a collection of asset ObjectIds and a color; a new instance starts
 * with a null id, an empty collection and no color.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class LineAssetInfo
    {
        public ObjectId LineId
        {
            set;
            get;
        }

        public ObjectIdCollection AssetIds
        {
            set;
            get;
        }

        public Color LineColor
        {
            set;
            get;
        }

        public LineAssetInfo()
        {
            LineId = ObjectId.Null;
            AssetIds = new ObjectIdCollection();
            LineColor = null;
        }
    }
}
