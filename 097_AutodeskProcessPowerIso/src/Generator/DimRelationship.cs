/*
 * Declares an internal enum of ten named cases describing how two spans, labelled left and right,
 * overlap, cover or sit inside each other; no member sets an explicit value.
 */
using System.Drawing;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Data.Db;
using Autodesk.ProcessPower.Iso.Data.Solver;

using IColor = Autodesk.ProcessPower.Iso.Data.Color;
using GPoint = Autodesk.ProcessPower.Iso.Data.Graph.GeometricPoint;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadDocManager = Autodesk.AutoCAD.ApplicationServices.DocumentManager;
using GColor = System.Drawing.Color;

namespace Autodesk.ProcessPower.Iso.Generator
{
    /// <summary>
    /// Values are implicit, so eOverlap is 0 and eOther is 9, and inserting or reordering members
    /// shifts every later integer value.
    /// </summary>
    internal enum DimRelationship
    {
        eOverlap,
        eLeftOutAndRightInside,
        eLeftOnAndRightInside,
        eLeftOnAndRightOutside,
        eRightOutAndLeftInside,
        eRightOnAndLeftInside,
        eRightOnAndLeftOutside,
        eTotalInside,
        eTotalCover,
        eOther,
    }
}
