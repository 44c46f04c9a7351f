/*
 * Maps the drawing settings onto a row of the PnPDwg2d_Settings table. CreateSchema adds no
 * columns beyond what NewTable creates, and Erase deletes this object's row.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using System;

#pragma warning disable CS0168,CS0219

namespace Autodesk.ProcessPower.Drawings2d
{
  internal partial class DwgSettings : BusinessObject, IDwgSettings
  {
    #region Implementation

    protected static string m_DwgSettingsTBLNAME =
      "PnPDwg2d_Settings";

    /// <returns></returns>
    protected override string GetTableName()
    {
      string tableName = (string)m_DwgSettingsTBLNAME.Clone();
      GC.KeepAlive(this);
      return tableName;
    }

    /// <param name="db"></param>
    /// <returns></returns>
    protected override PnPTable CreateSchema(PnPDatabase db)
    {
      // No column schemas are added here, unlike the other tables, so the table holds only what
      // NewTable itself defines.
      PnPTable schemaTable = NewTable(
        db,
        m_DwgSettingsTBLNAME);
      GC.KeepAlive(this);
      return schemaTable;
    }

    /// <summary>
    /// Only this object's row is deleted, because settings have no related rows to remove first.
    /// </summary>
    public virtual void Erase()
    {
      Delete();

      return;
    }
    #endregion
  }
}
