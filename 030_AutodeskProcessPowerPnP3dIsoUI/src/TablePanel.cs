/*
 * Data types that describe where tables sit in an isometric drawing. TableInfo reports the type,
 * direction and area of the first TableData in its list. TableData computes its anchor point from
 * its direction and height. TableArea pairs an AreaData rectangle with the tables placed in it.
 * AreaData derives the origin, size and center from its rectangle.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public class TableInfo
    {
        /// <summary>
        /// With a null or empty Tables list, TableType is ReferenceLeader, Direction is DOWN and
        /// TableArea is null; later entries in the list never affect these three properties.
        /// </summary>
        public TableType TableType
        {
            get
            {
                if (Tables != null && Tables.Count > 0)
                {
                    return Tables[0].TableType;
                }
                return TableType.ReferenceLeader;
            }
        }
        public TableDirection Direction
        {
            get
            {
                if (Tables != null && Tables.Count > 0)
                {
                    return Tables[0].Direction;
                }
                return TableDirection.DOWN;
            }
        }
        public TableArea TableArea
        {
            get
            {
                if (Tables != null && Tables.Count > 0)
                {
                    return Tables[0].TableArea;
                }
                return null;
            }
        }
        public List<TableData> Tables { get; set; }
    }
    public class TableData
    {
        public TableData()
        {
            this.TableId = ObjectId.Null;
            this.Height = 0;
            this.Position = new Point3d();
            this.TableArea = new TableArea();
            this.Direction = TableDirection.DOWN;
        }
        /// <summary>
        /// TableArea is a class, so the copy and the source share the same TableArea object, not a
        /// duplicate.
        /// </summary>
        public TableData(TableData data)
        {
            this.TableId = data.TableId;
            this.TableType = data.TableType;
            this.Height = data.Height;
            this.Position = data.Position;
            this.TableArea = data.TableArea;
            this.Direction = data.Direction;
        }

        /// <summary>
        /// Static, so one spacing value is shared by every table.
        /// </summary>
        public static double VerticalSpacing;

        /// <summary>
        /// Holds the last result of InternalPosition; for a Direction other than UP or DOWN, the
        /// getter returns this stored value, which starts at the origin.
        /// </summary>
        private Point3d m_InternalPosition = Point3d.Origin;
        public ObjectId TableId { get; set; }
        public double Height { get; set; }
        public TableType TableType { get; set; }
        public Point3d Position { get; set; }
        public TableArea TableArea { get; set; }
        public TableDirection Direction { get; set; }

        /// <summary>
        /// For UP, the anchor moves up by Height; for example, Position (10,20,0) with Height 5
        /// gives (10,25,0). For DOWN, it is Position itself.
        /// </summary>
        public Point3d InternalPosition
        {
            get
            {
                switch (this.Direction)
                {
                    case TableDirection.UP:
                        {
                            m_InternalPosition = new Point3d(Position.X, Position.Y + Height, Position.Z);
                            break;
                        }
                    case TableDirection.DOWN:
                        {
                            m_InternalPosition = this.Position;
                            break;
                        }
                    default:
                        break;
                }
                return m_InternalPosition;
            }
        }
    }
    /// <summary>
    /// As a struct, it is copied on assignment; Clear called through a property getter such as
    /// TableArea.TableAreaData changes only that copy.
    /// </summary>
    public struct AreaData
    {
        public ObjectId m_AreaId;
        public Rectangle3d m_AreaRec;

        /// <summary>
        /// Initial position of area
        /// </summary>
        public Point3d Origin
        {
            get
            {
                return this.m_AreaRec.LowerLeft;
            }
        }

        /// <summary>
        /// It's the area's height.
        /// </summary>
        public double Height
        {
            get
            {
                // Abs keeps the height positive whatever the corner order; LowerLeft Y 2 and
                // UpperLeft Y 7 give 5.
                return System.Math.Abs(this.m_AreaRec.LowerLeft.Y - this.m_AreaRec.UpperLeft.Y);
            }
        }

        /// <summary>
        /// It's the area's width.
        /// </summary>
        public double Width
        {
            get
            {
                return System.Math.Abs(this.m_AreaRec.LowerLeft.X - this.m_AreaRec.LowerRight.X);
            }
        }

        /// <summary>
        /// Center of the area. 
        /// </summary>
        public Point3d Center
        {
            get
            {
                // Z is always 0; LowerLeft (0,0) with width 10 and height 4 gives a center of
                // (5,2,0).
                return new Point3d(m_AreaRec.LowerLeft.X + Width / 2, m_AreaRec.LowerLeft.Y + Height / 2, 0);
            }
        }

        public string Name;

        /// <summary>
        /// Resets the id to Null and the rectangle to a default Rectangle3d.
        /// </summary>
        public void Clear()
        {
            if (this.m_AreaId != ObjectId.Null)
            {
                this.m_AreaId = ObjectId.Null;
            }
            this.m_AreaRec = new Rectangle3d();
        }
    }
    public class TableArea
    {
        public TableArea()
        {
            this.TableAreaData = new AreaData();
            this.TableDatas = new List<TableData>();
            // Starts at -1, with an empty TableDatas list.
            this.index = -1;
        }
        public AreaData TableAreaData { get; set; }
        public List<TableData> TableDatas { get; set; }
        public int index { get; set; }
    }
}
