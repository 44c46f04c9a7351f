/*
 * Runs drawing queries against 3D model files and collects the resulting MdObjectId values in a
 * set. DwgQuery keeps its list of model files as DwgMoniker rows linked to the query's own row
 * through the PnPDwg2d_QueryTo3dDrawing relationship. DwgQueryByBox stores a box as an origin, two
 * scaled axis vectors, a Z length and a selection mask. Its Execute builds a ModelQueryByBox,
 * which makes a transformed Solid3d and caches its extents, and hands it a new DwgSet to fill.
 * DwgSet is a list of DwgSetElement wrappers with linear lookup. The relationship schema is
 * created together with the DwgQueryByBox table, so that table exists before ModelFiles can link
 * any monikers.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

#pragma warning disable CS0168,CS0219

namespace Autodesk.ProcessPower.Drawings2d
{
  internal abstract class DwgQuery : BusinessObject, IDwgQuery
  {
    #region Implementation

    /// <summary>
    /// The relationship name and both role names are used by the ModelFiles setter and getter, by
    /// Erase, by CollectRelatedRowIds and by the schema method, so all of them address the same
    /// links.
    /// </summary>
    protected static string m_QueryTo3dDrawingRELNAME = "PnPDwg2d_QueryTo3dDrawing";
    protected static string m_QTD_o_QueryROLENAME = "QTD_o_Query";
    protected static string m_QTD_d_3dDrawingROLENAME = "QTD_d_3dDrawing";

    protected DwgQuery()
    {
      return;
    }

    public virtual ModelFile[] ModelFiles
    {
      set
      {
        // Every existing link is removed first, so an assignment replaces the whole list instead
        // of adding to it. Assigning null or an empty array leaves the query with no model files.
        DeleteAllConnected(m_QueryTo3dDrawingRELNAME,
                           m_QTD_o_QueryROLENAME,
                           m_QTD_d_3dDrawingROLENAME);
        if (value != null)
        {
          for (int indx = 0;
               indx < value.Length;
               ++indx)
          {
            ModelFile item = value[indx];
            // Entries with a null or empty file name are skipped without error, so the getter can
            // return fewer files than were assigned. For example, {"a.dwg", ""} reads back as one
            // file.
            if (!string.IsNullOrEmpty(item.ModelFileName))
            {
              // Each entry creates a new row in the moniker table from the ModelFile's name,
              // transform, flag and GUID. That row is then linked to this query's row.
              DwgMoniker moniker = new DwgMoniker(
                  SheetDefs,
                  item);
              PnPRow row = moniker.GetRow();
              Connect(
                m_QueryTo3dDrawingRELNAME,
                m_QTD_o_QueryROLENAME,
                m_QTD_d_3dDrawingROLENAME,
                row);
            }
          }
        }
        GC.KeepAlive(this);
        return;
      }
      get
      {
        Matrix3d xform;
        ModelFile modelFile;
        DwgMoniker moniker;
        PnPRow row;
        int rowId;

        int[] connectedRows = GetAllConnected(
          m_QueryTo3dDrawingRELNAME,
          m_QTD_o_QueryROLENAME,
          m_QTD_d_3dDrawingROLENAME);
        int nConnectedRows;
        // A null result from GetAllConnected counts as zero links, so the getter returns an empty
        // array and never null.
        if (connectedRows != null)
          nConnectedRows = connectedRows.Length;
        else
          nConnectedRows = 0;
        ModelFile[] value = new ModelFile[nConnectedRows];
        for (uint indx = 0;
             indx < (uint)nConnectedRows;
             ++indx)
        {
          // Each linked row id is resolved to its row and wrapped in a DwgMoniker so that its
          // stored columns can be read back. The result keeps the order that GetAllConnected
          // returned.
          rowId = connectedRows[(int)indx];
          row = ProjectDatabase.GetRow(rowId);
          moniker = new DwgMoniker(SheetDefs,
                                   row);
          xform = moniker.Xform;
          modelFile = new ModelFile(moniker.Value,
                                    xform,
                                    moniker.IsReferencedDwg,
                                    moniker.Guid);
          value[(int)indx] = modelFile;
        }
        GC.KeepAlive(this);
        return value;
      }
    }

    /// <param name="frozenLayers"></param>
    /// <param name="offLayers"></param>
    /// <returns></returns>
    public abstract IDwgSet Execute(
      StringCollection frozenLayers,
      StringCollection offLayers);

    public virtual void Erase()
    {
      // Linked moniker rows are deleted before the query's own row, while the links that find them
      // still exist.
      DeleteAllConnected(m_QueryTo3dDrawingRELNAME,
                       m_QTD_o_QueryROLENAME,
                       m_QTD_d_3dDrawingROLENAME);
      Delete();

      return;
    }

    /// <param name="rowids"></param>
    public override void CollectRelatedRowIds(PnPRowIdArray rowids)
    {
      // Appends the row id of every linked moniker to rowids, after whatever the array already
      // holds. This query's own row id is not added here.
      int[] relatedRowIds = GetAllConnected(
        m_QueryTo3dDrawingRELNAME,
        m_QTD_o_QueryROLENAME,
        m_QTD_d_3dDrawingROLENAME);
      for (int indx = 0;
           indx < relatedRowIds.Length;
           ++indx)
      {
        rowids.AddLast(relatedRowIds[indx]);
      }

      GC.KeepAlive(this);
      return;
    }

    /// <param name="db"></param>
    protected void CreateQueryTo3dDrawingRelationshipSchema(PnPDatabase db)
    {
      // The query role is ZeroOrMany and the drawing role is One. DwgQueryByBox.CreateSchema calls
      // this method, so the relationship is created along with that table.
      CreateRelationshipSchema(db,
                               m_QueryTo3dDrawingRELNAME,
                               m_QTD_o_QueryROLENAME,
                               RoleCardinality.ZeroOrMany,
                               m_QTD_d_3dDrawingROLENAME,
                               RoleCardinality.One);
      GC.KeepAlive(this);
      return;
    }

    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        { }
        finally
        {
          // The base class is disposed inside finally, so it is released even if the cleanup in
          // try throws.
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    #endregion
  } // DwgQuery

  /// <summary>
  /// Holds the result of one Execute call as an ArrayList of DwgSetElement, together with the query
  /// that produced it. Items keep the order in which they were added.
  /// </summary>
  internal class DwgSet : IDwgSet
  {
    protected DwgQuery m_query;

    #region Implementation

    protected System.Collections.ArrayList m_items;

    /// <param name="query"></param>
    internal DwgSet(DwgQuery query)
    {
      m_query = query;
      m_items = new System.Collections.ArrayList();
      return;
    }

    /// <summary>
    /// The bool is marshalled as a single byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Add(ref MdObjectId mdObjectId)
    {
      bool itsIn = false;
      // A null id is not stored, and Add returns false. No duplicate check is made, so the same id
      // added twice is counted twice by Count.
      if (!mdObjectId.IsNull)
      {
        DwgSetElement element = new DwgSetElement(ref mdObjectId);
        m_items.Add(element);
        itsIn = true;
      }

      GC.KeepAlive(this);
      return itsIn;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Contains(ref MdObjectId mdObjectId)
    {
      bool itsHere;
      // True when LookUpObjectId finds an element whose id compares equal, which takes a linear
      // scan of all items.
      if (null == LookUpObjectId(ref mdObjectId))
        itsHere = false;
      else
        itsHere = true;
      return itsHere;
    }

    public virtual void Clear()
    {
      m_items.Clear();

      GC.KeepAlive(this);
      return;
    }

    public virtual uint Count
    {
      get
      {
        uint itemCount;
        itemCount = (uint)m_items.Count;
        GC.KeepAlive(this);
        return itemCount;
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool GetItem(int nItem,
                                ref MdObjectId mdObjectId)
    {
      // An index outside 0 to Count-1 makes ArrayList throw ArgumentOutOfRangeException. The
      // method returns false only when the stored item is not a DwgSetElement.
      if (m_items[nItem] is DwgSetElement element)
      {
        element.GetMdObjectId(ref mdObjectId);
        GC.KeepAlive(this);
        return true;
      }

      return false;
    }

    protected DwgSetElement LookUpObjectId(
      ref MdObjectId mdObjectId)
    {
      DwgSetElement? element = null;
      // The scan stops at the first element whose id gives CompareTo equal to 0 and returns that
      // element. With no match it returns null.
      foreach (DwgSetElement member in m_items)
      {
        MdObjectId memberId = new MdObjectId();
        member.GetMdObjectId(ref memberId);
        if (0 == mdObjectId.CompareTo(memberId))
        {
          element = member;
          break;
        }
      }

      GC.KeepAlive(this);
      return element;
    }
    #endregion
  } // DwgSet
} // Autodesk.ProcessPower.Drawings2d

internal partial class ModelQueryByBox : ModelQuery
{
  #region Implementation

  /// <summary>
  /// The box's placement, copied from the constructor argument and used to build the transform.
  /// </summary>
  internal Autodesk.AutoCAD.Geometry.CoordinateSystem3d m_coordSys;

  internal double m_xLength;

  internal double m_yLength;

  internal double m_zLength;

  /// <summary>
  /// Stays null until the constructor creates the solid, which is why ReleaseQueryBox checks it
  /// before disposing.
  /// </summary>
  internal Autodesk.AutoCAD.DatabaseServices.Solid3d? m_queryBox = null;

  /// <summary>
  /// Bounds of the box after the transform, read once in the constructor.
  /// </summary>
  internal Autodesk.AutoCAD.DatabaseServices.Extents3d m_boxExtents;

  internal uint m_selectionMask;

  /// <summary>
  /// The set supplied by the caller to receive results. The constructor rejects null.
  /// </summary>
  internal Autodesk.ProcessPower.Drawings2d.IDwgSet? m_setToPopulate;

  /// <param name="coordinateSystem"></param>
  /// <param name="xLength"></param>
  /// <param name="yLength"></param>
  /// <param name="zLength"></param>
  /// <param name="selectionMask"></param>
  /// <param name="modelFiles"></param>
  /// <param name="setToPopulate"></param>
  public ModelQueryByBox(ref Autodesk.AutoCAD.Geometry.CoordinateSystem3d coordinateSystem, double xLength, double yLength, double zLength, uint selectionMask, Autodesk.ProcessPower.Drawings2d.ModelFile[] modelFiles, Autodesk.ProcessPower.Drawings2d.IDwgSet setToPopulate) : base(modelFiles)
  {
    // The fields are assigned before validation, so they already hold the arguments even when the
    // constructor throws below.
    this.m_coordSys = coordinateSystem;
    this.m_xLength = xLength;
    this.m_yLength = yLength;
    this.m_zLength = zLength;
    this.m_selectionMask = selectionMask;
    this.m_setToPopulate = setToPopulate;

    try
    {
      // Only negative lengths are rejected here, so zero passes. DwgQueryByBox.SetGeometry, by
      // contrast, requires a Z length greater than 0.
      if (xLength < 0.0 || yLength < 0.0 || zLength < 0.0)
        throw new System.ArgumentException();
      if (null == setToPopulate)
        throw new System.ArgumentNullException();
      // Create and initialize the query box.
      this.m_queryBox = new Autodesk.AutoCAD.DatabaseServices.Solid3d();
      this.m_queryBox.CreateBox(xLength, yLength, zLength);
      // Transform the solid from the origin to the final coordinate
      // system.
      Autodesk.AutoCAD.Geometry.Vector3d fromZAxis = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
      Autodesk.AutoCAD.Geometry.Vector3d fromYAxis = Autodesk.AutoCAD.Geometry.Vector3d.YAxis;
      Autodesk.AutoCAD.Geometry.Vector3d fromXAxis = Autodesk.AutoCAD.Geometry.Vector3d.XAxis;
      Autodesk.AutoCAD.Geometry.Point3d fromOrigin = Autodesk.AutoCAD.Geometry.Point3d.Origin;
      Autodesk.AutoCAD.Geometry.Vector3d toXAxis = coordinateSystem.Xaxis;
      Autodesk.AutoCAD.Geometry.Vector3d toYAxis = coordinateSystem.Yaxis;
      Autodesk.AutoCAD.Geometry.Vector3d toZAxis = coordinateSystem.Zaxis;
      Autodesk.AutoCAD.Geometry.Point3d toOrigin = coordinateSystem.Origin;
      // The matrix maps the world origin and axes onto those of coordinateSystem. For example, an
      // origin of (10,0,0) with unchanged axes moves the box 10 units along X.
      Autodesk.AutoCAD.Geometry.Matrix3d xform = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(fromOrigin, fromXAxis, fromYAxis, fromZAxis, toOrigin, toXAxis, toYAxis, toZAxis);
      this.m_queryBox.TransformBy(xform);
      // Establish the extents of the query box.
      Autodesk.AutoCAD.DatabaseServices.Extents3d boxExtents = this.m_queryBox.GeometricExtents;
      this.m_boxExtents = boxExtents;
      System.GC.KeepAlive(this);
    }
    catch
    {
      // Dispose releases the solid if it was already created, then the exception is rethrown to
      // the caller.
      this.Dispose();
      throw;
    }
  }

  private void ReleaseQueryBox()
  {
    // The solid is disposed only if the constructor got far enough to create it.
    Autodesk.AutoCAD.DatabaseServices.Solid3d? queryBox = this.m_queryBox;
    if (queryBox is not null)
      queryBox.Dispose();
    System.GC.KeepAlive(this);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      try
      {
        // The query box is released before base disposal, inside try, so the base class is
        // disposed even if this step throws.
        this.ReleaseQueryBox();
      }
      finally
      {
        base.Dispose(true);
      }
    }
    else
    {
      base.Dispose(false);
    }
  }

  #endregion
}

namespace Autodesk.ProcessPower.Drawings2d
{
  /// <summary>
  /// A query stored as a row of the PnPDwg2d_QueryByBox table. The X and Y sizes of the box live in
  /// the lengths of the stored axis vectors, while the Z size has a column of its own.
  /// </summary>
  internal class DwgQueryByBox : DwgQuery, IDwgQueryByBox
  {
    #region Implementation

    protected static string m_DwgQueryByBoxTBLNAME =
      "PnPDwg2d_QueryByBox";

    /// <summary>
    /// The XAxis and YAxis columns each hold one vector that carries both a direction and a length.
    /// The CoordinateSystem and XLength/YLength accessors split these apart and join them again.
    /// </summary>
    protected static string m_OriginCOLNAME = "Origin";
    protected static string m_XAxisCOLNAME = "XAxis";
    protected static string m_YAxisCOLNAME = "YAxis";
    protected static string m_ZLengthCOLNAME = "ZLength";
    protected static string m_SelectionMaskCOLNAME = "SelectionMask";

    /// <param name="sheetDefs"></param>
    /// <param name="row"></param>
    public DwgQueryByBox(DwgSheetDefs sheetDefs,
                         PnPRow row)
    {
      try
      {
        InitializeFromRow(
          sheetDefs,
          row);
      }
      catch
      {
        Dispose();
        throw;
      }
    }

    /// <param name="sheetDefs"></param>
    /// <param name="origin"></param>
    /// <param name="xAxis"></param>
    /// <param name="yAxis"></param>
    /// <param name="zLength"></param>
    /// <param name="selectionMask"></param>
    public DwgQueryByBox(DwgSheetDefs sheetDefs,
                         ref Point3d origin,
                         ref Vector3d xAxis,
                         ref Vector3d yAxis,
                         double zLength,
                         uint selectionMask)
    {
      try
      {
        NewRow(sheetDefs,
               GetOrCreateTable(sheetDefs.ProjectDatabase));
        // SetGeometry writes nothing when it rejects the input. The new row is deleted before the
        // exception, and the catch then disposes the object.
        if (!SetGeometry(ref origin,
                        ref xAxis,
                        ref yAxis,
                        zLength))
        {
          Delete();
          throw new ArgumentException();
        }

        // Set after the geometry, and reduced by the property setter to its three low bits.
        SelectionMask = selectionMask;
      }
      catch
      {
        Dispose();
        throw;
      }
    }

    /// <returns></returns>
    protected override string GetTableName()
    {
      string tableName = (string)m_DwgQueryByBoxTBLNAME.Clone();
      GC.KeepAlive(this);
      return tableName;
    }

    /// <param name="db"></param>
    /// <returns></returns>
    protected override PnPTable CreateSchema(PnPDatabase db)
    {
      PnPTable schemaTable = NewTable(
        db,
        m_DwgQueryByBoxTBLNAME);
      CreatePoint3dSchema(
        schemaTable,
        m_OriginCOLNAME);
      CreatePoint3dSchema(
        schemaTable,
        m_XAxisCOLNAME);
      CreatePoint3dSchema(
        schemaTable,
        m_YAxisCOLNAME);
      CreateDoubleSchema(
        schemaTable,
        m_ZLengthCOLNAME);
      CreateInt32Schema(
        schemaTable,
        m_SelectionMaskCOLNAME);
      // Creates the link to the moniker table together with this table, so ModelFiles can be used
      // on any DwgQueryByBox.
      CreateQueryTo3dDrawingRelationshipSchema(db);
      return schemaTable;
    }

    /// <param name="frozenLayers"></param>
    /// <param name="offLayers"></param>
    /// <returns></returns>
    public override Autodesk.ProcessPower.Drawings2d.IDwgSet Execute(
      System.Collections.Specialized.StringCollection frozenLayers,
      System.Collections.Specialized.StringCollection offLayers)
    {
      // The set is passed to ModelQueryByBox as the set to populate and is returned after
      // QueryModel has run.
      DwgSet resultSet = new DwgSet(this);
      // Copied into a local variable because the ModelQueryByBox constructor takes the coordinate
      // system by ref.
      CoordinateSystem3d coordinateSystem = CoordinateSystem;
      using (global::ModelQueryByBox query = new global::ModelQueryByBox(
        ref coordinateSystem,
        XLength,
        YLength,
        ZLength,
        SelectionMask,
        ModelFiles,
        resultSet))
      {
        // The layer lists are set after construction and before QueryModel. The using block
        // disposes the query and its solid once the query is done.
        query.FrozenLayers = frozenLayers;
        query.OffLayers = offLayers;
        query.QueryModel();
        GC.KeepAlive(this);
      }
      return resultSet;
    }

    #region Implementation

    public virtual CoordinateSystem3d CoordinateSystem
    {
      get
      {
        // The stored axes carry the box lengths, so they are divided by their own lengths here to
        // give unit directions. For example, a stored X axis of (0,4,0) becomes (0,1,0).
        Point3d xPoint = new Point3d();
        Vector3d xAxis = new Vector3d(), yAxis = new Vector3d();
        double length;
        GetPoint3dProperty(m_OriginCOLNAME,
                           ref xPoint);
        GetVector3dProperty(m_XAxisCOLNAME,
                            ref xAxis);
        GetVector3dProperty(m_YAxisCOLNAME,
                            ref yAxis);
        length = xAxis.Length;
        xAxis /= length;
        length = yAxis.Length;
        yAxis /= length;
        CoordinateSystem3d value = new CoordinateSystem3d(
          xPoint, xAxis, yAxis);
        GC.KeepAlive(this);
        return value;
      }
      set
      {
        Point3d xPoint = value.Origin;
        SetPoint3dProperty(m_OriginCOLNAME,
                           ref xPoint);
        // The current lengths are read from the stored vectors before they are overwritten, so
        // changing the coordinate system keeps the box size. For example, with an old X axis of
        // (3,0,0) and a new direction of (0,1,0), the stored vector becomes (0,3,0).
        double xLength = XLength;
        var xAxis = value.Xaxis * xLength;
        SetVector3dProperty(m_XAxisCOLNAME,
                            ref xAxis);
        double yLength = YLength;
        var yAxis = value.Yaxis * yLength;
        SetVector3dProperty(m_YAxisCOLNAME,
                            ref yAxis);
        GC.KeepAlive(this);
      }
    }

    public virtual double XLength
    {
      get
      {
        double xLength;
        Vector3d xAxis = new Vector3d();
        GetVector3dProperty(m_XAxisCOLNAME,
                            ref xAxis);
        xLength = xAxis.Length;
        GC.KeepAlive(this);
        return xLength;
      }
      set
      {
        if (value < 0.0)
          throw new ArgumentOutOfRangeException();

        Vector3d xAxis = new Vector3d();
        GetVector3dProperty(m_XAxisCOLNAME,
                            ref xAxis);
        // The stored vector is rescaled so its length equals value while its direction stays the
        // same. For example, a stored (2,0,0) with value 6 gives a scale of 3 and a new vector of
        // (6,0,0).
        double scale = value / xAxis.Length;
        xAxis = xAxis * scale;
        SetVector3dProperty(m_XAxisCOLNAME,
                            ref xAxis);
        return;
      }
    }

    public virtual double YLength
    {
      get
      {
        double yLength;
        Vector3d yAxis = new Vector3d();
        GetVector3dProperty(m_YAxisCOLNAME,
                            ref yAxis);
        yLength = yAxis.Length;
        GC.KeepAlive(this);
        return yLength;
      }
      set
      {
        if (value < 0.0)
          throw new ArgumentOutOfRangeException();

        Vector3d yAxis = new Vector3d();
        GetVector3dProperty(m_YAxisCOLNAME,
                            ref yAxis);
        // Works the same way as XLength, applied to the stored Y axis vector.
        double scale = value / yAxis.Length;
        yAxis = yAxis * scale;
        SetVector3dProperty(m_YAxisCOLNAME,
                            ref yAxis);
      }
    }

    public virtual double ZLength
    {
      get
      {
        // Unlike X and Y, the Z size is stored as a plain number, not as a vector length.
        return GetDoubleProperty(
          m_ZLengthCOLNAME);
      }
      set
      {
        if (value < 0.0)
          throw new ArgumentOutOfRangeException();
        SetDoubleProperty(m_ZLengthCOLNAME,
                          value);
      }
    }

    public virtual uint SelectionMask
    {
      get
      {
        return (uint)GetInt32Property(
          m_SelectionMaskCOLNAME);
      }
      set
      {
        // Only the three low bits are kept. For example, 13 (binary 1101) is stored as 5 (binary
        // 101).
        value = value & 7u;
        SetInt32Property(m_SelectionMaskCOLNAME,
                         (int)value);
      }
    }

    /// <param name="origin"></param>
    /// <param name="xAxis"></param>
    /// <param name="yAxis"></param>
    /// <param name="zLength"></param>
    /// <returns></returns>
    [return: MarshalAs(UnmanagedType.U1)]
    internal bool SetGeometry(
      ref Point3d origin,
      ref Vector3d xAxis,
      ref Vector3d yAxis,
      double zLength)
    {
      bool success = false;
      // The geometry is written only when both axes are non-zero, they are perpendicular and
      // zLength is greater than 0. Otherwise the method returns false and no column is changed.
      if (!xAxis.IsZeroLength())
      {
        if (!yAxis.IsZeroLength())
        {
          if (xAxis.IsPerpendicularTo(yAxis))
          {
            if (zLength > 0.0)
            {
              SetPoint3dProperty(m_OriginCOLNAME,
                                 ref origin);
              SetVector3dProperty(m_XAxisCOLNAME,
                                  ref xAxis);
              SetVector3dProperty(m_YAxisCOLNAME,
                                  ref yAxis);
              SetDoubleProperty(m_ZLengthCOLNAME,
                                zLength);
              success = true;
            }
          }
        }
      }
      return success;
    }
    #endregion
    #endregion
  } // DwgQueryByBox
} // Autodesk.ProcessPower.Drawings2d

namespace Autodesk.ProcessPower.Drawings2d
{
  /// <summary>
  /// Wraps one MdObjectId so that DwgSet can store it in an ArrayList and hand it back through
  /// GetMdObjectId.
  /// </summary>
  internal class DwgSetElement
  {
    protected MdObjectId m_objId;

    #region Implementation

    /// <param name="mdObjectId"></param>
    public DwgSetElement(
      ref MdObjectId mdObjectId)
    {
      // The ref local aliases the field m_objId, so this assignment writes the stored id.
      ref MdObjectId localId = ref m_objId;
      localId = mdObjectId;
      return;
    }

    /// <param name="mdObjectId"></param>
    public void SetMdObjectId(
      ref MdObjectId mdObjectId)
    {
      ref MdObjectId localId = ref m_objId;
      localId = mdObjectId;
      return;
    }

    /// <param name="mdObjectId"></param>
    public void GetMdObjectId(
      ref MdObjectId mdObjectId)
    {
      // Hands the stored id back through the ref parameter, which is how DwgSet reads each element
      // when it compares or returns items.
      mdObjectId = m_objId;
    }
    #endregion
  } // DwgSetElement
} // Autodesk.ProcessPower.Drawings2d
