/*
 * Stores one reference to a 3D model file as a row of the PnPDwg2d_Moniker table, with columns for
 * the file name, a transform, a referenced-drawing flag and a GUID. One constructor wraps an
 * existing row. The other creates a new row and copies a ModelFile into it. Both constructors
 * dispose the partly built object and rethrow if anything fails. CreateSchema defines the columns,
 * and the property accessors reach them by the same name fields, so a renamed column must change
 * in one place only.
 */
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using System;

#pragma warning disable CS0219

namespace Autodesk.ProcessPower.Drawings2d
{
  internal partial class DwgMoniker : BusinessObject
  {
    /// <param name="sheetDefs"></param>
    /// <param name="row"></param>
    public DwgMoniker(DwgSheetDefs sheetDefs,
                      PnPRow row)
    {
      try
      {
        // Wraps a row that already exists and creates no new row, so nothing needs removing if
        // this throws.
        InitializeFromRow(
          sheetDefs,
          row);
      }
      catch
      {
        // Dispose runs before the rethrow so a half-built object does not keep its resources until
        // finalization.
        Dispose();
        throw;
      }
    }

    /// <param name="sheetDefs"></param>
    /// <param name="modelfile"></param>
    public DwgMoniker(DwgSheetDefs sheetDefs,
                      ModelFile modelfile)
    {
      try
      {
        // The row must exist before any property is set, because each setter writes into this
        // object's current row.
        NewRow(sheetDefs,
               GetOrCreateTable(sheetDefs.ProjectDatabase));
        Value = modelfile.ModelFileName;
        Matrix3d xform = modelfile.Xform;
        Xform = xform;
        IsReferencedDwg = modelfile.IsReferencedDwg;
        Guid = modelfile.ModelFileGuid;
        GC.KeepAlive(this);
      }
      catch
      {
        Dispose();
        throw;
      }
    }

    /// <summary>
    /// These names are used both by CreateSchema and by the property accessors, so the two always
    /// refer to the same columns.
    /// </summary>
    protected static string m_DwgMonikerTBLNAME = "PnPDwg2d_Moniker";
    protected static string m_ValueCOLNAME = "Value";
    protected static string m_XformCOLNAME = "Xform";
    protected static string m_DwgReferenceCOLNAME = "ReferencedDwg";
    protected static string m_GuidCOLNAME = "Guid";

    /// <returns></returns>
    protected override string GetTableName()
    {
      return m_DwgMonikerTBLNAME;
    }

    /// <param name="db"></param>
    /// <returns></returns>
    protected override PnPTable CreateSchema(PnPDatabase db)
    {
      PnPTable schemaTable = NewTable(
        db,
        m_DwgMonikerTBLNAME);
      CreateStringSchema(
        schemaTable,
        m_ValueCOLNAME,
        255);
      CreateMatrix3dSchema(
        schemaTable,
        m_XformCOLNAME);
      CreateBooleanSchema(
        schemaTable,
        m_DwgReferenceCOLNAME);
      CreateStringSchema(
        schemaTable,
        m_GuidCOLNAME,
        255);
      GC.KeepAlive(this);
      return schemaTable;
    }

    #region Implementation

    public virtual string Value
    {
      set
      {
        // A null name is stored as an empty string, so the getter never sees a missing value that
        // came from this setter.
        if (null == value)
          value = string.Empty;
        SetStringProperty(m_ValueCOLNAME,
                          value);
        return;
      }
      get
      {
        return GetStringProperty(m_ValueCOLNAME);
      }
    }
    #endregion

    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          // The base class is disposed inside finally so it is released even if cleanup in the try
          // block throws.
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
