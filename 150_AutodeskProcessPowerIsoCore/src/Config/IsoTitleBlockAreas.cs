using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>
    /// What a rectangle of the sheet is for.
    /// </summary>
    public enum AreaType
    {
        Drawing,
        Table,
        No_Draw,
        TITLEBLOCK,
        FOR_ISO = Drawing,
        NO_DRAW_AREA = No_Draw
    }

    public partial class IsoTitleBlockArea
    {
        [XmlAttribute] public AreaType AreaType { get; set; }

        public Extents3d Extents => new Extents3d(new Point3d(Origin[0], Origin[1], 0), new Point3d(Origin[0] + Width, Origin[1] + Height, 0));
    }

    /// <summary>
    /// The rectangles of the sheet: where the drawing goes (and where it must not), and where the tables go.
    /// </summary>
    public class IsoTitleBlockAreas
    {
        [XmlArrayItem("Area")]
        public Collection<IsoTitleBlockArea> DrawingAreas { get; set; } = new Collection<IsoTitleBlockArea>();

        [XmlArrayItem("Area")]
        public Collection<IsoTitleBlockArea> TableAreas { get; set; } = new Collection<IsoTitleBlockArea>();
    }

    public partial class IsoViewConfig
    {
        public IsoTitleBlockAreas TitleBlockArea { get; set; } = new IsoTitleBlockAreas();
    }
}
