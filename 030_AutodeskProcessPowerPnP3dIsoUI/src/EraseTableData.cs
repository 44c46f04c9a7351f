/*
 * Groups a table's data, its index, its area and the next table position in one struct.
 */
using Autodesk.AutoCAD.Geometry;
using System;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    public struct EraseTableData
    {
        public TableData TableData;
        public int Index;
        public TableArea tableArea;
        public Point3d NextTablePosition;
    }
}
