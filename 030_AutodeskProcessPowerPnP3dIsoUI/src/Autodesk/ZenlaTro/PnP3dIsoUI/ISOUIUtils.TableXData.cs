/*
 * Maps north-arrow directions to and from block attribute strings, view vectors, view-scheme names
 * and keywords. It also links drawing tables to the hatch "table areas" that hold them, using
 * XData and extension-dictionary Xrecords. PopulateTableDatas scans model space in one
 * transaction: hatches whose XData has the table-template application entry become TableArea
 * rectangles. Tables with such an entry are attached to the area whose index their Xrecord stores.
 * AddXDataToTableArea, UpdateXDataOfTableArea and CreateExtensionDictionary write the values those
 * readers parse. Each database method commits on success, and on any exception aborts and returns
 * without reporting it.
 */
using Table = Autodesk.AutoCAD.DatabaseServices.Table;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.PnP3dIsoUI;

public partial class ISOUIUtils
{
	/// <summary>
	/// Finds the first scheme whose NorthArrowDirection equals value, ignoring case, and whose
	/// Direction has three elements, and returns that array as a vector. A match with another
	/// length is skipped and the search goes on. No schemes or no match yields the X axis, which
	/// GetDirectionFromValue treats as "not found".
	/// </summary>
	public static Vector3d GetVectorFromBlockValue(string value)
	{
		Collection<IsoScheme>? schemes = NorthArrowData.ViewSchemes;

		if(schemes != null && schemes.Count > 0)
		{
			foreach(IsoScheme scheme in schemes)
			{
				if(string.Compare(scheme.NorthArrowDirection, value, StringComparison.OrdinalIgnoreCase) is 0)
				{
					double[] direction = scheme.Direction;

					if(direction.Length is 3)
						return new Vector3d(direction[0], direction[1], direction[2]);
				}
			}
		}
		return Vector3d.XAxis;
	}


	public static string GetBlockValueFromDirection(NorthArrowDirection direction)
	{
		// The vector lookup is tried first; only a null or empty result falls back to the resource
		// string for the direction, and unlisted values get the UpperLeft string.
		string value = GetBlockValueFromVector(GetVectorFromDirection(direction));

		if(string.IsNullOrEmpty(value))
		{
			switch(direction)
			{
				case NorthArrowDirection.UpperLeft:
					value = Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_UPPERLEFT;
					break;

				case NorthArrowDirection.UpperRight:
					value = Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_UPPERRIGHT;
					break;

				case NorthArrowDirection.LowerLeft:
					value = Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_LOWERLEFT;
					break;

				case NorthArrowDirection.LowerRight:
					value = Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_LOWERRIGHT;
					break;

				default:
					value = Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_UPPERLEFT;
					break;
			}
		}
		return value;
	}
	public static string GetSchemeValueFromDirection(NorthArrowDirection direction)
	{
		// Upper directions map to SW and SE isometric views and lower ones to NW and NE; any
		// unlisted value gives the same scheme as UpperLeft.
		switch(direction)
		{
			case NorthArrowDirection.UpperLeft:     return "SWIsometric";
			case NorthArrowDirection.UpperRight:    return "SEIsometric";
			case NorthArrowDirection.LowerLeft:     return "NWIsometric";
			case NorthArrowDirection.LowerRight:    return "NEIsometric";
			default:                                return "SWIsometric";
		}
	}

	public static NorthArrowDirection GetDirectionFromValue(string value)
	{
		Vector3d vec = GetVectorFromBlockValue(value);
		NorthArrowDirection direction = NorthArrowDirection.UpperLeft;

		// Because the X axis is also the lookup's fallback, the value is compared here against the
		// four resource strings. For example, a value equal to the LOWERRIGHT resource, ignoring
		// case, with no matching scheme gives LowerRight. A value matching none of the strings
		// gives UpperLeft.
		if(vec == Vector3d.XAxis)
		{
			if(string.Compare(value, Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_LOWERLEFT, StringComparison.OrdinalIgnoreCase) is 0)
			{
				direction = NorthArrowDirection.LowerLeft;
			}
			else if(string.Compare(value, Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_LOWERRIGHT, StringComparison.OrdinalIgnoreCase) is 0)
			{
				direction = NorthArrowDirection.LowerRight;
			}
			else if(string.Compare(value, Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_UPPERLEFT, StringComparison.OrdinalIgnoreCase) is 0)
			{
				direction = NorthArrowDirection.UpperLeft;
			}
			else if(string.Compare(value, Properties.Resources.IDS_ISO_NORTH_ARROW_DBLOCK_VALUE_UPPERRIGHT, StringComparison.OrdinalIgnoreCase) is 0)
			{
				direction = NorthArrowDirection.UpperRight;
			}
			else
			{
				direction = NorthArrowDirection.UpperLeft;
			}
		}
		else
		{
			direction = GetDirectionFromVector(vec);
		}

		return direction;
	}
	public static string GetDefaultKeyword(NorthArrowDirection direction)
	{
		// Unlisted directions return the same keyword as UpperLeft.
		switch(direction)
		{
			case NorthArrowDirection.UpperLeft:		return "upperLeft";
			case NorthArrowDirection.UpperRight:	return "upperRight";
			case NorthArrowDirection.LowerLeft:		return "lowerleFt";
			case NorthArrowDirection.LowerRight:	return "lowerrighT";
			default:					return "upperLeft";
		}
	}

	public static void PopulateTableDatas(Document doc)
	{
		Database db = doc.Database;

		// One transaction covers the whole scan, so an exception that reaches the outer catch
		// aborts every change made so far, including layer moves and new dictionaries.
		using(Transaction trans = db.TransactionManager.StartTransaction())
		{
			BlockTableRecordEnumerator? btrEnum = null;

			try
			{
				BlockTable? bt = (BlockTable?)trans.GetObject(db.BlockTableId, OpenMode.ForRead, false);

				if(bt == null)
					return;

				BlockTableRecord? btr = (BlockTableRecord?)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

				if(btr == null)
					return;

				btrEnum = btr.GetEnumerator();

				while(btrEnum.MoveNext())
				{
					// The fourth argument opens entities even on locked layers; ForWrite is needed
					// because hatches may get a new layer and both kinds may get a new extension
					// dictionary.
					Entity? temp = (Entity?)trans.GetObject(btrEnum.Current, OpenMode.ForWrite, false, true);
					if(temp == null)
						continue;

					if(temp is Hatch)
					{
						Hatch areaObj = temp as Hatch;
						ResultBuffer? xdata = areaObj.XData;

						List<TableType>? types = null;

						// A hatch counts as a table area whenever the table-template application
						// entry is present in its XData, even if it lists no table types.
						if(GetTableAreaDataFromXData(xdata, out types))
						{
							int indexValue = 0;

							ObjectId id = GetLayerId(AreaType.TableArea, db);

							if(id != ObjectId.Null)
								areaObj.LayerId = id;

							// A missing dictionary or key is created before GetAt reads the key
							// below, so a new entry starts with index 0.
							if(areaObj.ExtensionDictionary == ObjectId.Null)
							{
								CreateExtensionDictionary(areaObj, indexValue, trans);
							}

							DBDictionary areadict = (DBDictionary)trans.GetObject(areaObj.ExtensionDictionary, OpenMode.ForRead);

							if(!areadict.Contains(ISOTABLEAREAKEYNAME))
							{
								CreateExtensionDictionary(areaObj, indexValue, trans);
							}

							Xrecord areaRecord = (Xrecord)trans.GetObject(areadict.GetAt(ISOTABLEAREAKEYNAME), OpenMode.ForRead);

							if(areaRecord == null)
								continue;

							TypedValue[] areaData = areaRecord.Data.AsArray();

							if(areaData != null && areaData.Length > 0)
							{
								try
								{
									// The area index is the first value in the Xrecord. A bad
									// value or any exception in this block is swallowed, so one
									// faulty hatch does not stop the scan.
									indexValue = Convert.ToInt32(areaData[0].Value);
									TableArea? area = GetTableAreaFromIndex(indexValue);

									if(area != null)
									{
										AreaData data = new AreaData();

										data.m_AreaId = btrEnum.Current;

										Extents3d extents = areaObj.GeometricExtents;
										// The area rectangle spans the hatch's geometric extents,
										// from minimum to maximum corner.
										data.m_AreaRec = CreateRectangle(extents.MinPoint, extents.MaxPoint);

										area.TableAreaData = data;
									}
								}
								catch
								{ }
							}
						}
					}
					else if(temp is Table)
					{
						Table table = temp as Table;

						TableType info = TableType.BOM;

						if(GetTableDataFromXData(table.XData, out info))
						{
							// A table without the dictionary or key gets one holding area index 0,
							// which is then read back below as its area.
							if(table.ExtensionDictionary == ObjectId.Null)
							{
								CreateExtensionDictionary(table, 0, trans);
							}

							DBDictionary tableDict = (DBDictionary)trans.GetObject(table.ExtensionDictionary, OpenMode.ForRead);

							if(!tableDict.Contains(ISOTABLEKEYNAME))
							{
								CreateExtensionDictionary(table, 0, trans);
							}

							Xrecord record = (Xrecord)trans.GetObject(tableDict.GetAt(ISOTABLEKEYNAME), OpenMode.ForRead);

							if(record == null)
								continue;

							TypedValue[] data = record.Data.AsArray();

							if(data != null && data.Length > 0)
							{
								// This conversion has no local catch, so a non-integer value
								// reaches the outer catch and aborts the whole scan.
								int index = Convert.ToInt32(data[0].Value);
								TableData tableData = new TableData();

								tableData.Position = table.Position;
								tableData.TableId = btrEnum.Current;
								tableData.Height = table.Height;
								tableData.TableType = info;
								tableData.Direction = GetTableDirection(table.FlowDirection);

								TableArea area = GetTableAreaFromIndex(index);

								if(area != null)
								{
									area.TableDatas.Add(tableData);
								}

								// TableArea is set even when no area matched the index, leaving it
								// null.
								tableData.TableArea = area;
							}
						}
					}
				}

				trans.Commit();
				return;
			}
			catch
			{
				trans.Abort();
				return;
			}
			finally
			{
				if(btrEnum != null)
					btrEnum.Dispose();
			}
		}
	}

	private static TableDirection GetTableDirection(FlowDirection flowDirection)
	{
		// TopToBottom flow maps to Right; every other flow maps to Left.
		if(flowDirection != FlowDirection.TopToBottom)
			return TableDirection.Left;
		return TableDirection.Right;
	}

	/// <summary>
	/// Skips null input. A hatch without XData gets the application name followed by the type
	/// string; otherwise the type string is appended after the existing entries. The readers only
	/// see it if the last 1001 group in the buffer is the table-template application.
	/// </summary>
	public static void AddXDataToTableArea(Database db, ObjectId tableAreaId, TableType tt)
	{
		if(db == null || tableAreaId == ObjectId.Null)
			return;

		using(Transaction trans = db.TransactionManager.StartTransaction())
		{
			try
			{
				Hatch? area = trans.GetObject(tableAreaId, OpenMode.ForWrite) as Hatch;

				if(area == null)
					return;

				if(area.XData == null)
				{
					area.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, TableTemplateRegAppName),
												  new TypedValue((int)DxfCode.ExtendedDataAsciiString, tt.ToString()));
				}
				else
				{
					ResultBuffer? data = area.XData;
					data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, tt.ToString()));
					area.XData = data;
				}

				trans.Commit();
				return;
			}
			catch
			{
				trans.Abort();
				return;
			}
		}
	}

	/// <summary>
	/// Rewrites the hatch XData as the application name followed by one string per table type from
	/// area.TableDatas. If no types are found, it returns before touching the hatch, so the old
	/// XData stays.
	/// </summary>
	public static void UpdateXDataOfTableArea(TableArea area)
	{
		Database? db = HostApplicationServices.WorkingDatabase;

		if(db == null)
			return;

		List<TableType>? types = GetAllTableTypes(area.TableDatas);
		if(types == null || types.Count <= 0)
			return;

		using(Transaction trans = db.TransactionManager.StartTransaction())
		{
			try
			{
				ObjectId id = area.TableAreaData.m_AreaId;

				if(id == ObjectId.Null)
					return;

				Hatch? hatch = trans.GetObject(id, OpenMode.ForWrite) as Hatch;
				if(hatch == null)
					return;

				ResultBuffer? rb = hatch.XData;
				// REset the XData of the table area

				rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, TableTemplateRegAppName));

				foreach(TableType type in types)
				{
					rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, type.ToString()));
				}

				hatch.XData = rb;

				trans.Commit();
				return;
			}
			catch
			{
				trans.Abort();
				return;
			}
		}
	}

	/// <summary>
	/// A 1001 code starts an application group, and regMatch records whether the following strings
	/// belong to the table-template application. The first 1000 string under it that parses as a
	/// TableType, ignoring case, wins. For example, [1001 app, 1000 "x", 1000 "weld"] gives Weld if
	/// "weld" parses. With no match, it returns false and leaves BOM.
	/// </summary>
	private static bool GetTableDataFromXData(ResultBuffer xdata, out TableType type)
	{
		type = TableType.BOM;

		if(xdata == null)
			return false;

		TypedValue[] data = xdata.AsArray();

		if(data == null || data.Length == 0)
			return false;

		bool regMatch = false;
		bool xdataMatch = false;
		string typeName = string.Empty;

		foreach(TypedValue value in data)
		{
			if(value.TypeCode == 1001)
			{
				regMatch = string.Equals(value.Value as string, TableTemplateRegAppName, StringComparison.OrdinalIgnoreCase);
			}
			else if(regMatch && !xdataMatch && value.TypeCode == 1000 && Enum.TryParse(value.Value.ToString(), true, out TableType parsed))
			{
				typeName = value.Value.ToString();
				xdataMatch = true;
			}
		}

		if(xdataMatch)
		{
			// The type is parsed from the first valid type string found under the table template
			// app entry.
			type = (TableType)Enum.Parse(typeof(TableType), typeName, true);
		}

		return xdataMatch;
	}

	/// <summary>
	/// Collects every 1000 string under the table-template application as a TableType. The first
	/// string that fails to parse throws, and the empty catch ends the scan, keeping the types
	/// already read.
	/// </summary>
	private static bool GetTableAreaDataFromXData(ResultBuffer xdata, out List<TableType>? tableTypes)
	{
		tableTypes = null;

		if(xdata == null)
			return false;

		TypedValue[] data = xdata.AsArray();

		if(data == null || data.Length == 0)
			return false;

		bool regMatch = false;
		bool appFound = false;
		tableTypes = new List<TableType>();

		try
		{
			foreach(TypedValue value in data)
			{
				if(value.TypeCode == 1001)
				{
					regMatch = string.Equals(value.Value as string, TableTemplateRegAppName, StringComparison.OrdinalIgnoreCase);
					appFound |= regMatch;
				}
				else if(regMatch && value.TypeCode == 1000)
				{
					TableType type = (TableType)Enum.Parse(typeof(TableType), value.Value.ToString(), true);
					tableTypes.Add(type);
				}
			}
		}
		catch
		{
		}

		// The result reflects only whether the table template 1001 entry exists, not whether any
		// table type was read, so an area with no types still counts as a table area.
		return appFound;
	}

	/// <summary>
	/// Creates the controller once and caches it. The config path is relative, so the process
	/// working directory is switched to the config file's folder before Init and is not restored.
	/// If that throws, the controller is still cached and returned, so Init is not retried.
	/// </summary>
	private static Controller? CurrentController
	{
		get
		{
			if(m_currentController == null)
			{
				m_currentController = new DefaultController();
				m_currentController.Config.ConfigFilePath = "IsoConfig.xml";
				
                try
				{

					Directory.SetCurrentDirectory(Path.GetDirectoryName(GetConfigFilePath()));
					m_currentController.Init();

				}
				catch(Exception)
				{

				}
			}
			return m_currentController;
		}
	}

	/// <summary>
	/// Clearing the field lets the next CurrentController access build a new controller; if
	/// Terminate throws, the field keeps the old one.
	/// </summary>
	public static void TerminateController()
	{
		try
		{
			if(m_currentController != null)
			{
				m_currentController.Terminate();
				m_currentController = null;
			}
		}
		catch(Exception)
		{

		}
	}

	public static string GetTableTitleFromType(TableType type)
	{
		// Unlisted types return an empty title.
		string titleName = string.Empty;

		switch(type)
		{
			case TableType.BOM:
				titleName = Properties.Resources.IDS_ISO_TABLE_TITLE_BOM;
				break;

			case TableType.CutPiece:
				titleName = Properties.Resources.IDS_ISO_TABLE_TITLE_CUTPIECE;
				break;

			case TableType.Weld:
				titleName = Properties.Resources.IDS_ISO_TABLE_TITLE_WELD;
				break;

			case TableType.Spool:
				titleName = Properties.Resources.IDS_ISO_TABLE_TITLE_SPOOL;
				break;

			case TableType.ShopBOM:
				titleName = Properties.Resources.IDS_ISO_TABLE_TITLE_SHOP_BOM;
				break;

			case TableType.FieldBOM:
				titleName = Properties.Resources.IDS_ISO_TABLE_TITLE_FIELD_BOM;
				break;

			default:
				break;
		}

		return titleName;
	}

	public static string GetTableSchemaNameFromType(TableType type)
	{
		// ShopBOM and FieldBOM share the "BOM" schema with BOM; only GetTableNameFromType tells
		// the three apart. Unlisted types return an empty string.
		string schemaName = string.Empty;

		switch(type)
		{
			case TableType.BOM:
				schemaName = "BOM";
				break;

			case TableType.CutPiece:
				schemaName = "CutPieceList";
				break;

			case TableType.Weld:
				schemaName = "WeldSummary";
				break;

			case TableType.Spool:
				schemaName = "SpoolList";
				break;

			case TableType.ShopBOM:
				schemaName = "BOM";
				break;

			case TableType.FieldBOM:
				schemaName = "BOM";
				break;

			default:
				break;
		}

		return schemaName;
	}

	public static string GetTableNameFromType(TableType type)
	{
		string tableName = string.Empty;

		switch(type)
		{
			case TableType.BOM:
				tableName = "AllItems";
				break;

			case TableType.CutPiece:
				tableName = "CutPieceList";
				break;

			case TableType.Weld:
				tableName = "WeldSummary";
				break;

			case TableType.Spool:
				tableName = "SpoolList";
				break;

			case TableType.ShopBOM:
				tableName = "ShopItems";
				break;

			case TableType.FieldBOM:
				tableName = "FieldItems";
				break;

			default:
				break;
		}

		return tableName;
	}

	/// <summary>
	/// Makes sure the table has an extension dictionary and stores a new Xrecord under
	/// ISOTABLEKEYNAME. SetAt replaces any existing entry, so repeated calls just rewrite the area
	/// index. It runs inside the caller's transaction and is committed or aborted with it.
	/// </summary>
	private static void CreateExtensionDictionary(Table table, int areaIndex, Transaction trans)
	{
		ObjectId id = table.ExtensionDictionary;
		Xrecord record = new Xrecord();

		if(id == ObjectId.Null)
		{
			table.CreateExtensionDictionary();
			(trans.GetObject(table.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary).SetAt(ISOTABLEKEYNAME, record);
			trans.AddNewlyCreatedDBObject(record, true);
		}
		else
		{
			(trans.GetObject(table.ExtensionDictionary, OpenMode.ForWrite) as DBDictionary).SetAt(ISOTABLEKEYNAME, record);
			trans.AddNewlyCreatedDBObject(record, true);
		}

		// This single Int32 is the value that PopulateTableDatas reads back as the table's area
		// index.
		record.Data = new ResultBuffer(new TypedValue((int)DxfCode.Int32, areaIndex));
	}

	/// <summary>
	/// Tags each table with the area index and adds a TableData of the given type to the area. Null
	/// ids and non-table objects are skipped. direction takes the flow direction of the first table
	/// processed and stays Right when none is.
	/// </summary>
	private static void UpdateTables(Database db, List<ObjectId> tableIds, TableType type, TableArea area, out TableDirection direction)
	{
		direction = TableDirection.Right;

		if(db == null || tableIds == null || tableIds.Count <= 0)
			return;

		bool firstDirection = false;

		using(Transaction trans = db.TransactionManager.StartTransaction())
		{
			try
			{
				foreach(ObjectId id in tableIds)
				{
					if(id == ObjectId.Null)
						continue;

					Table? table = trans.GetObject(id, OpenMode.ForWrite) as Table;
					if(table == null)
						continue;

					CreateExtensionDictionary(table, area.index, trans);

					TableData temp = new TableData();
					temp.Position = table.Position;
					temp.TableId = id;
					temp.TableArea = area;
					temp.TableType = type;
					temp.Height = table.Height;
					temp.Direction = GetTableDirection(table.FlowDirection);

					if(!firstDirection)
					{
						direction = temp.Direction;
						firstDirection = true;
					}

					// area.TableDatas changes in memory as the loop runs, so entries added before
					// an exception remain after the abort.
					area.TableDatas.Add(temp);
				}

				trans.Commit();
				return;
			}
			catch
			{
				trans.Abort();
				return;
			}
		}
	}

	/// <summary>
	/// Registers the tables with the area and moves them into place, returning the new TableData
	/// records, possibly partial after an exception. With several tables, all of them are recorded
	/// and sequenced first. One displacement matrix is then computed from info and the first table
	/// in the list. With exactly one table, its position comes straight from
	/// GetUpdatedTablePosition.
	/// </summary>
	private static List<TableData>? UpdateTables(Database db, List<ObjectId> tableIds, TableData info, TableArea area)
	{
		if(db == null || tableIds == null || tableIds.Count <= 0)
			return null;

		List<TableData> tables = new List<TableData>();
		using(Transaction trans = db.TransactionManager.StartTransaction())
		{
			try
			{
				Matrix3d delta = Matrix3d.Identity;

				if(tableIds.Count > 1)
				{
					List<TableData> updatedTables = new List<TableData>();

					foreach(ObjectId id in tableIds)
					{
						if(id == ObjectId.Null)
							continue;

						Table? table = trans.GetObject(id, OpenMode.ForWrite) as Table;
						if(table == null)
							continue;

						CreateExtensionDictionary(table, area.index, trans);

						TableData newTable = new TableData();
						newTable.Position = table.Position;
						newTable.TableId = id;
						newTable.TableArea = area;
						newTable.TableType = info.TableType;
						newTable.Height = table.Height;
						newTable.Direction = GetTableDirection(table.FlowDirection);

						updatedTables.Add(newTable);
						area.TableDatas.Add(newTable);
					}

					UpdateTableSequenceInTableDatas(updatedTables);

					tables.AddRange(updatedTables);

					TableData baseTable = updatedTables[0];

					// Applying one matrix to every table keeps their layout relative to each
					// other, since only the first table's position decides the move.
					delta = GetTableDisplacementMatrix(info, baseTable, trans);

					foreach(TableData t in updatedTables)
					{
						ObjectId id = t.TableId;
						Table? table = trans.GetObject(id, OpenMode.ForWrite) as Table;
						if(table == null)
							continue;

						Point3d newPositon = table.Position;

						// For example, if delta is a translation by (5,0,0), a table at (10,20,0)
						// moves to (15,20,0), and its TableData records the same point.
						Point3d temp = newPositon.TransformBy(delta);
						table.Position = temp;

						t.Position = temp;
					}
				}
				else
				{
					ObjectId id = tableIds[0];

					Table? table = trans.GetObject(id, OpenMode.ForWrite) as Table;

					Point3d newPositon = GetUpdatedTablePosition(info, table);

					table.Position = newPositon;

					CreateExtensionDictionary(table, area.index, trans);

					TableData newTable = new TableData();
					newTable.Position = table.Position;
					newTable.TableId = id;
					newTable.TableArea = area;
					newTable.TableType = info.TableType;
					newTable.Height = table.Height;
					newTable.Direction = GetTableDirection(table.FlowDirection);

					area.TableDatas.Add(newTable);
					tables.Add(newTable);
				}

				// Resequences the whole area, including tables it held before, now that the new
				// ones have been added.
				UpdateTableSequenceInTableDatas(area);
				trans.Commit();
				return tables;
			}
			catch
			{
				trans.Abort();
				return tables;
			}
		}
	}
}
