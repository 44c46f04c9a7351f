/*
 * Builds, moves, copies and erases AutoCAD table entities for isometric output, and supplies the
 * lookups that size and style them: header labels, table schemes, combination heights, row styles
 * and table style ids. The data-based methods each open their own transaction on the database
 * passed in and report success as a bool. The stacking helpers work on tables already in memory
 * and advance the shared `_startPoint` field as each table is placed, so calls to them build on
 * one another. Sub-table index walking uses `SubTableIndices` cursors bounded by a `TableInfo`'s
 * first and last sub-table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acdb = Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Presenter;

namespace Autodesk.ProcessPower.Iso.Factory
{
  public partial class TableEntityFactory : BaseEntityFactory
  {
    /// <summary>
    /// Passes true as the last argument to OnSeparationChange; the SemiComplex and Complex variants
    /// both pass false, so those two behave the same here.
    /// </summary>
    public bool OnSeparationChangeSimple( Acdb.Database db, TableType tt, List<Acdb.ObjectId> orderedIdList, bool tableDirectionDown, TableSeparationStatus tss )
    {
      return OnSeparationChange( db, tt, orderedIdList, tableDirectionDown, tss, true );
    }

    public bool OnSeparationChangeSemiComplex( Acdb.Database db, TableType tt, List<Acdb.ObjectId> orderedIdList, bool tableDirectionDown, TableSeparationStatus tss )
    {
      return OnSeparationChange( db, tt, orderedIdList, tableDirectionDown, tss, false );
    }

    public bool OnSeparationChangeComplex( Acdb.Database db, TableType tt, List<Acdb.ObjectId> orderedIdList, bool tableDirectionDown, TableSeparationStatus tss )
    {
      return OnSeparationChange( db, tt, orderedIdList, tableDirectionDown, tss, false );
    }

    /// <summary>
    /// Returns true without opening for write when the table already sits at the target point, so
    /// no undo record or modification is made. It returns false for a null database or id, a
    /// non-table object or an erased table.
    /// </summary>
    private static bool MoveTable(Acdb.Database db, Acdb.ObjectId objId, Point3d position)
    {
      if (db == null || objId.IsNull)
        return false;

      using (Acdb.Transaction tr = db.TransactionManager.StartTransaction())
      {
        Acdb.Table tbl = tr.GetObject(objId, Acdb.OpenMode.ForRead) as Acdb.Table;
        if (tbl == null || tbl.IsErased)
          return false;

        if (tbl.Position.IsEqualTo(position))
          return true;

        tbl.UpgradeOpen();
        tbl.Position = position;

        tr.Commit();
      }
      return true;
    }

    /// <summary>
    /// Adds a copy of the table refId to model space at position and returns the new id through
    /// objId, which is assigned only when the copy succeeds. With singleRow the copy has one row
    /// taken from row 0 of the source; otherwise it has every row.
    /// </summary>
    private static bool InsertTable(Acdb.Database db, Acdb.ObjectId refId, Point3d position, ref Acdb.ObjectId objId, bool singleRow)
    {
      if (db == null || refId.IsNull)
        return false;

      const Acdb.TableCopyOptions singleRowOptions = (Acdb.TableCopyOptions)0x3000000;

      using (Acdb.Transaction tr = db.TransactionManager.StartTransaction())
      {
        Acdb.Table tbl = tr.GetObject(refId, Acdb.OpenMode.ForRead) as Acdb.Table;
        if (tbl == null || tbl.IsErased)
          return false;

        Acdb.BlockTable bt = (Acdb.BlockTable)tr.GetObject(db.BlockTableId, Acdb.OpenMode.ForRead);
        Acdb.BlockTableRecord btr = (Acdb.BlockTableRecord)tr.GetObject(bt[Acdb.BlockTableRecord.ModelSpace], Acdb.OpenMode.ForWrite);

        Acdb.Table newTbl = new Acdb.Table();
        newTbl.Normal = tbl.Normal;
        newTbl.TableStyle = tbl.TableStyle;
        // The size must be set before CopyFrom, because the single-row branch addresses
        // newTbl.Rows[0], which only exists once the table has at least one row.
        newTbl.SetSize(singleRow ? 1 : tbl.Rows.Count, tbl.Columns.Count);
        newTbl.Width = tbl.Width;
        newTbl.Height = tbl.Height;
        if (!singleRow)
        {
          newTbl.CopyFrom(tbl);
        }
        else
        {
          newTbl.CopyFrom(tbl, singleRowOptions, tbl.Rows[0], newTbl.Rows[0]);
        }
        // The position is set after the copy so that the copied content cannot overwrite it.
        newTbl.Position = position;

        objId = btr.AppendEntity(newTbl);
        newTbl.SetDatabaseDefaults();
        tr.AddNewlyCreatedDBObject(newTbl, true);

        tr.Commit();
      }
      return true;
    }

    /// <summary>
    /// Returns false when the object is not a table or is already erased, so erasing twice reports
    /// failure rather than throwing.
    /// </summary>
    private static bool DeleteTable(Acdb.Database db, Acdb.ObjectId objId)
    {
      if (db == null || objId.IsNull)
        return false;

      using (Acdb.Transaction tr = db.TransactionManager.StartTransaction())
      {
        Acdb.Table tbl = tr.GetObject(objId, Acdb.OpenMode.ForWrite) as Acdb.Table;
        if (tbl == null || tbl.IsErased)
          return false;

        tbl.Erase();

        tr.Commit();
      }
      return true;
    }

    /// <summary>
    /// Returns true when no cell holds a group title as configured. It also returns true for a
    /// table with no rows.
    /// </summary>
    private bool IsNonGroupTable(Acdb.Database db, Acdb.ObjectId objId)
    {
      if (db == null || objId.IsNull)
        return false;

      using (Acdb.Transaction tr = db.TransactionManager.StartTransaction())
      {
        Acdb.Table tbl = tr.GetObject(objId, Acdb.OpenMode.ForRead) as Acdb.Table;
        if (tbl == null || tbl.IsErased)
          return false;

        IsoConfigDefinition config = Controller.Config.Settings;
        for (int i = 0; i < tbl.Rows.Count; ++i)
        {
          for (int j = 0; j < tbl.Columns.Count; ++j)
          {
            // An empty cell ends the scan of that row, so a title placed after a blank cell in the
            // same row is not detected.
            if (tbl.Cells[i, j].Contents == null || tbl.Cells[i, j].Contents.Count == 0)
              break;

            string text = tbl.Cells[i, j].Contents[0].Value.ToString();
            if (IsGroupTitle(config, text))
              return false;
          }
        }
      }
      return true;
    }

    /// <summary>
    /// For example, with Y=100 and a height of 25, the next position is at Y=75 going down and at
    /// Y=125 going up; X and Z are kept.
    /// </summary>
    private Point3d GetNextTablePosition(Point3d curPos, double tableHeight, bool tableDirectionDown)
    {
      return new Point3d(curPos.X, curPos.Y + (tableDirectionDown ? -tableHeight : tableHeight), curPos.Z);
    }

    /// <summary>
    /// Returns the texts of the first header row found. It returns null if no header row exists, or
    /// if any cell in that row is empty or holds empty text, so callers never receive a partial
    /// list.
    /// </summary>
    public IEnumerable<String> GetColumnHeaderList(Acdb.Database db, Acdb.ObjectId id)
    {
      if (db == null || id.IsNull)
        return null;

      List<String> list = new List<String>();

      using (Acdb.Transaction tr = db.TransactionManager.StartTransaction())
      {
        Acdb.Table tbl = tr.GetObject(id, Acdb.OpenMode.ForRead) as Acdb.Table;
        if (tbl == null || tbl.IsErased)
          return null;

        for (int i = 0; i < tbl.Rows.Count; ++i)
        {
          if (IsHeaderRow(tbl, i))
          {
            for (int j = 0; j < tbl.Columns.Count; ++j)
            {
              Acdb.Cell c = tbl.Cells[i, j];
              if (c.Contents == null || c.Contents.Count == 0)
                return null;

              String text = c.Contents[0].Value.ToString();
              if (String.IsNullOrEmpty(text))
                return null;

              list.Add(text);
            }
            return list;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Fills the `_headerLabels` cache once from the Normal table type's composite groups. A cache
    /// that is already filled returns true at once, without checking the config again.
    /// </summary>
    private bool InitHeaderLabels(IsoConfigDefinition config)
    {
      if (config == null)
        return false;

      if (_headerLabels == null)
      {
        _headerLabels = new List<String>();
      }
      else if (_headerLabels.Count != 0) 
      {
        return true;
      }

      IsoCompositeDataListConfig cdc = Util.OnTableTypeFindDataListConfig( config, TableType.Normal ) as IsoCompositeDataListConfig;
      if (cdc == null)
        return false;

      foreach (IsoGeneralDataListConfig gen in cdc.Groups)
      {
        if (gen.Labels != null)
          _headerLabels.AddRange(gen.Labels.Select(label => label.Name));
      }

      return _headerLabels.Count != 0;
    }

    /// <summary>
    /// Unlike the cached overload, this always clears and rebuilds `_headerLabels` for the given
    /// type. It returns false, leaving the list empty, when the type has no composite data list
    /// config.
    /// </summary>
    public bool InitHeaderLabels( IsoConfigDefinition config, TableType type )
    {
      if ( config == null )
        return false;

      if ( _headerLabels == null )
      {
        _headerLabels = new List<String>();
      }
      else
      {
        _headerLabels.Clear();
      }

      IsoCompositeDataListConfig cdc = Util.OnTableTypeFindDataListConfig( config, type ) as IsoCompositeDataListConfig;
      if ( cdc == null )
        return false;

      foreach ( IsoGeneralDataListConfig gen in cdc.Groups )
      {
        if ( gen.Labels != null )
          _headerLabels.AddRange( gen.Labels.Select( label => label.Name ) );
      }

      return _headerLabels.Count != 0;
    }

    #region Existing table support

    /// <summary>
    /// Matches scheme names exactly and case-sensitively, and returns the first match or null when
    /// none matches. A null tabletype, a null scheme list or an empty name or scheme name throws
    /// ArgumentNullException.
    /// </summary>
    public static TableScheme OnIsoTableTypeGetScheme( IsoTableConfig tableConfig, IsoTableType tabletype )
    {
      if ( tabletype == null || tableConfig.TableSchemes == null || String.IsNullOrEmpty( tabletype.Name ) || String.IsNullOrEmpty( tabletype.SchemeName ) )
        throw new ArgumentNullException();

      IEnumerable<TableScheme> schemes = tableConfig.TableSchemes.Where( scheme => scheme.Name == tabletype.SchemeName );
      if ( schemes.Count() == 0 )
        return null;

      return schemes.First();
    }

    /// <summary>
    /// A scheme with no combination name uses its own MaxHeight. Otherwise the combined height of
    /// the matching combination is used.
    /// </summary>
    public static double GetTableMaxHeight( IsoTableConfig config, TableScheme scheme )
    {
      if ( String.IsNullOrEmpty( scheme.CombinationName ) )
        return scheme.MaxHeight;

      // When the combination list exists but has no case-insensitive match, comb is set to null
      // and FindTableCombination is not called, so this lookup does not add a new empty
      // combination to the config.
      IsoTableCombination comb = config != null && config.Combinations != null && !config.Combinations.Any( c => String.Compare( c.Name, scheme.CombinationName, true ) == 0 ) ? null : FindTableCombination( config, scheme.CombinationName );
      if ( comb != null )
        return comb.CombinedHeight;

      return scheme.MaxHeight;
    }

    /// <summary>
    /// Names are compared case-insensitively and the first match wins. A null config or combination
    /// list throws, and an empty name returns null without changing the config.
    /// </summary>
    public static IsoTableCombination FindTableCombination( IsoTableConfig config, String combName )
    {
      if ( config == null || config.Combinations == null )
        throw new ArgumentNullException();

      if ( String.IsNullOrEmpty( combName ) )
        return null;

      IEnumerable<IsoTableCombination> comp = config.Combinations.Where( comb => String.Compare( comb.Name, combName, true ) == 0 );
      if ( comp.Count() != 0 )
        return comp.First();

      // We don't find the combination, so we need to create a new one.
      IsoTableCombination combination = new IsoTableCombination {Name = combName};
      // An unknown name adds an empty combination to config, so this lookup also changes config.
      // Callers then receive the new entry's CombinedHeight.
      config.Combinations.Add( combination );
      return combination;
    }

    /// <summary>
    /// Returns a new list of the given styles that the table style can use. The generic names
    /// Title, Header and Data are replaced by this factory's own row style names when the table
    /// style defines those. Any name still undefined is logged and removed.
    /// </summary>
    private List<TableRowStyle> ValidateRowStyles( Acdb.ObjectId tableStyleId, IEnumerable<TableRowStyle> styles )
    {
      if (styles == null)
        throw new ArgumentNullException();

      List<TableRowStyle> result = new List<TableRowStyle>();
      if (styles.Count() == 0)
        return result;

      result.AddRange(styles);

      Acdb.Database db = tableStyleId.Database;
      using (Acdb.Transaction tr = db.TransactionManager.StartTransaction())
      {
        Acdb.TableStyle ts = (Acdb.TableStyle)tr.GetObject(tableStyleId, Acdb.OpenMode.ForRead);

        System.Collections.ArrayList cellStyles = ts.CellStyles;
        for (int i = 0; i < result.Count; ++i)
        {
          if (String.Compare(result[i].StyleName, "Title", true) == 0 && cellStyles.Contains(TitleRowStyleName))
          {
            result[i].StyleName = TitleRowStyleName;
          }
          else if (String.Compare(result[i].StyleName, "Header", true) == 0 && cellStyles.Contains(HeaderRowStyleName))
          {
            result[i].StyleName = HeaderRowStyleName;
          }
          else if (String.Compare(result[i].StyleName, "Data", true) == 0 && cellStyles.Contains(DataRowStyleName))
          {
            result[i].StyleName = DataRowStyleName;
          }

          if (!cellStyles.Contains(result[i].StyleName))
          {
            _log.MessageFormat( LogLevel.Warning, "Ignoring undefined cell style: '{0}'", result[i].StyleName ); 
            // Decrementing i after RemoveAt makes the loop look again at the element that moved
            // into the freed slot.
            result.RemoveAt(i--);
          }
        }
        // Nothing was changed, so the read-only transaction is aborted instead of committed.
        tr.Abort();
      }
      return result;

    }

    #region Utility Functions
    /// <summary>
    /// Moves the cursor forward one row, wrapping to row 0 of the next sub-table after the last
    /// row. For example, with 3 rows in sub-table Last, EndRow 2 becomes EndRow 0 of Last+1. It
    /// returns false, leaving indices unchanged, at the final row of LastSubTable.
    /// </summary>
    private bool IncreaseIndices( Table table, TableInfo tableInfo, ref SubTableIndices indices )
    {
      // This checks the boundary case
      if (indices.Last == tableInfo.LastSubTable && indices.EndRow == table.SubTables.ElementAt(indices.Last).NumRows - 1)
        return false;

      if (indices.EndRow == table.SubTables.ElementAt(indices.Last).NumRows - 1)
      {
        indices.EndRow = 0;
        indices.Last++;
      }
      else
      {
        indices.EndRow++;
      }
      return true;
    }

    /// <summary>
    /// Mirror of IncreaseIndices: from row 0 it steps back to the last row of the previous
    /// sub-table. It returns false at row 0 of FirstSubTable.
    /// </summary>
    private bool DecreaseIndices( Table table, TableInfo tableInfo, ref SubTableIndices indices )
    {
      // This checks the boundary case
      if (indices.Last == tableInfo.FirstSubTable && indices.EndRow == 0)
        return false;

      if (indices.EndRow == 0)
      {
        indices.Last--;
        indices.EndRow = table.SubTables.ElementAt(indices.Last).NumRows - 1;
      }
      else
      {
        indices.EndRow--;
      }
      return true;
    }

    /// <summary>
    /// Sums the minimum heights, so for tables of 10 and 15 the result is 25. An empty sequence
    /// gives 0.
    /// </summary>
    private double GetTablesHeight(IEnumerable<Acdb.Table> tables)
    {
      double height = 0.0;
      foreach (Acdb.Table table in tables)
      {
        height += table.MinimumTableHeight;
      }
      return height;
    }

    private void TransformTables( Vector3d normal, List<Acdb.Table> tables, bool reverse)
    {
      TransformTables(normal, tables, 0, tables.Count - 1, reverse);
    }

    /// <summary>
    /// Each table is first mapped onto the plane of normal (only for model-space output that is not
    /// flattened) and then moved by the transformed `_startPoint`. After that, `_startPoint` steps
    /// down by the table's minimum height, or up when reverse is set. For example, starting at
    /// Y=100 with heights 10 and 20 going down, the tables are placed from Y=100 and then Y=90, and
    /// `_startPoint` ends at Y=70.
    /// </summary>
    private void TransformTables( Vector3d normal, List<Acdb.Table> tables, int startIndex, int endIndex, bool reverse)
    {
      // Only do the transfers if we aren't outputting in plan view
      IsoOutputConfig config = Controller.Config.Settings.Output;
      bool useTransformations = config.AllInModelSpace && !config.Flatten; 
      
      Matrix3d transmatrix = useTransformations ? Matrix3d.PlaneToWorld(normal) : Matrix3d.Identity;
      for (int i = startIndex; i <= endIndex; ++i)
      {
        // Transform to flat before translating in order to get the appropriate position
        tables[i].TransformBy(transmatrix);

        Vector3d vector3d = _startPoint.GetAsVector().TransformBy(transmatrix);
        Matrix3d transmat = Matrix3d.Displacement(vector3d);
        tables[i].TransformBy(transmat);

        _startPoint = new Point3d(_startPoint.X, reverse ? _startPoint.Y + tables[i].MinimumTableHeight : _startPoint.Y - tables[i].MinimumTableHeight, _startPoint.Z);
      }
    }

    /// <summary>
    /// Restacks the tables upward from a base computed from the first table. For example, with the
    /// first Y=50, yDiff=30, tableMaxHeight=40 and `_upYOffset`=2, the base is 42; tables of height
    /// 10 and 15 are then placed at 42 and 52. Each table's flow is set to Down.
    /// </summary>
    private void ReverseTableDirection( IEnumerable<Acdb.Table> tables, double yDiff, double tableMaxHeight )
    {
      if (tables == null || tables.Count() == 0)
        return;

      Point3d position = tables.First().Position;
      position = new Point3d(position.X, position.Y + yDiff - tableMaxHeight + _upYOffset, position.Z);
      for (int i = 0; i < tables.Count(); ++i)
      {
        Acdb.Table table = tables.ElementAt(i);
        table.Position = position;
        table.FlowDirection = Acdb.FlowDirection.Down;

        position = new Point3d(position.X, position.Y + table.MinimumTableHeight, position.Z);
      }
    }

    private bool GetSubTableIndices(Table table, TableInfo tableInfo, ref SubTableIndices indices)
    {
      bool found = false;
      return GetSubTableIndices(table, tableInfo, ref indices, ref found);
    }

    /// <summary>
    /// Sets indices to span FirstSubTable through LastSubTable, covering all rows of the last
    /// sub-table. found reports whether that sub-table exists, and the return value is false both
    /// when it does not exist and when it has no data.
    /// </summary>
    private bool GetSubTableIndices(Table table, TableInfo tableInfo, ref SubTableIndices indices, ref bool found)
    {
      if (table == null || tableInfo == null)
        throw new ArgumentNullException();

      found = false;
      if (table.SubTables == null || table.SubTables.Count() == 0 || tableInfo.LastSubTable >= table.SubTables.Count())
        return false;

      SubTable st = table.SubTables.ElementAt(tableInfo.LastSubTable);
      indices.SetIndices(tableInfo.FirstSubTable, tableInfo.LastSubTable, 0, st.NumRows - 1);

      found = true;
      return !st.NoData;
    }

    #endregion


    #region AutoCad Tables

    /// <summary>
    /// Returns whatever the dictionary lookup returns for styleName under the table style entry; a
    /// null database throws before the lookup.
    /// </summary>
    public static Acdb.ObjectId GetTableStyleId( Acdb.Database db, String styleName )
    {
      if (db == null)
        throw new ArgumentNullException();

      return Util.FindDictEntry( db, TableStyleEntry, styleName );
    }

    #endregion
    #endregion


    #region Update AutoCad Tables

    public bool UpdateAcadTables( Acdb.Database db, IsoTableTemplate oldTemplate, IsoTableTemplate newTemplate )
    {
      return true;
    }

    #endregion
  }
}
