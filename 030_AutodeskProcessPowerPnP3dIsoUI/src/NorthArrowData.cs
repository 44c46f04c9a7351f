/*
 * Holds the settings for one north arrow: its direction, position, scale, rotation and the drawing
 * object it refers to. The constructor fills in defaults, and a static list of iso schemes is
 * shared by all instances.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using System.Collections.ObjectModel;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class NorthArrowData
    {

        public NorthArrowData()
        {
            Dirction = NorthArrowDirection.UpperLeft;
            Position = Point3d.Origin;
            Rotation = 0;
            NorthArrowId = ObjectId.Null;
        }

        public NorthArrowDirection Dirction { get; set; }
        public Point3d Position { get; set; }
        public Scale3d ScaleFactors { get; set; }

        [UnitType(UnitType.Angle)]
        public double Rotation { get; set; }
        public ObjectId NorthArrowId { get; set; }

        /// <summary>
        /// Static, so every NorthArrowData instance reads and writes the same collection.
        /// </summary>
        public static Collection<IsoScheme> ViewSchemes;
    }
}
