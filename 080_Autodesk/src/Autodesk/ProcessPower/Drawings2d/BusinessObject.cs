/*
 * Keeps one project database row in step with an object, tying the row id to its PnPDatabase and
 * to a DwgSheetDefs that collects the ids of changed rows. A derived class supplies the table name
 * and schema. It binds once, through NewRow after GetOrCreateTable or through InitializeFromRow,
 * and after that IsValid holds and the typed get/set helpers work on the cached row. Points,
 * vectors, matrices and MdObjectId values are split across several scalar columns whose names come
 * from the column-name helpers, so the schema builders and the accessors must use the same base
 * name. Creating and deleting rows and changing relationships add the affected row ids to the save
 * set; the property setters do not.
 */
using System;
using System.Security.Cryptography;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;


namespace Autodesk.ProcessPower.Drawings2d
{
	internal abstract partial class BusinessObject : System.IDisposable
	{
		/// <summary>
		/// Starts unbound, with -1 as the row id meaning "no row", so IsValid stays false until
		/// NewRow or InitializeFromRow runs.
		/// </summary>
		public BusinessObject()
		{
			m_rowId = -1;
			m_row = null;
			m_projectDb = null;
			m_sheetDefs = null;
			return;
		}


		/// <summary>
		/// True only when a row id and its database are both set; Delete clears both, so a deleted
		/// object reports false again.
		/// </summary>
		public bool IsValid
		{
			get
			{
				bool bValid = false;


				if ((m_rowId != -1) && (m_projectDb != null))
				{
					bValid = true;
				}


				return ( bValid );
			}
		}


		/// <summary>
		/// Returns null while unbound. With no cached row it fetches the row by id and caches it.
		/// With a cached row it first asks the database whether that id is deleted: if so it drops
		/// the cache and returns null, otherwise it returns the cached row.
		/// </summary>
		public PnPRow GetRow()
		{
			PnPRow row = null;
			int rowId = m_rowId;
			if(rowId != -1)
			{
				PnPDatabase database = m_projectDb;
				if(database != null)
				{
					if(m_row == null)
					{
						row = database.GetRow(rowId);
						m_row = row;
					}
					else
					{
						if(database.IsRowDeleted(rowId))
						{
							row = null;
							m_row = null;
						}
						else
						{
							row = m_row;
						}
					}
				}
			}
			return row;
		}


		public int GetRowId()
		{
			return m_rowId;
		}


		/// <summary>
		/// Deletes the bound row and unbinds this object. Returns false and changes nothing when
		/// GetRow yields null, as it does when unbound or when the database reports the row
		/// deleted.
		/// </summary>
		public virtual bool Delete()
		{
			bool bDeleted = false;


			PnPRow row = GetRow();
			if ( row != null )
			{
				row.Delete();
				// This must come before the resets below, because they clear both m_sheetDefs and
				// the id being queued.
				m_sheetDefs.AddToSaveSet(m_rowId);
				m_rowId = (-1);
				m_row = null;
				m_sheetDefs = null;
				m_projectDb = null;
				bDeleted = true;
			}


			return ( bDeleted );
		}


		/// <summary>
		/// Read through the sheet definitions rather than from m_projectDb, so it depends on
		/// m_sheetDefs having been set by NewRow or InitializeFromRow.
		/// </summary>
		public PnPDatabase ProjectDatabase
		{
			get
			{
				PnPDatabase database = m_sheetDefs.ProjectDatabase;
				GC.KeepAlive(this);
				return ( database );
			}
		}


		public DwgSheetDefs SheetDefs
		{
			get
			{
				DwgSheetDefs sheetDefs = m_sheetDefs;
				return ( sheetDefs );
			}
		}


		/// <summary>
		/// The base implementation leaves the array untouched; overriding classes supply their own
		/// collection.
		/// </summary>
		public virtual void CollectRelatedRowIds ( PnPRowIdArray rowids )
		{
		}


		/// <summary>
		/// Looks the table up by the derived class's name and calls the derived CreateSchema only
		/// when it is absent, so later calls reuse the table as long as CreateSchema registers the
		/// table it builds.
		/// </summary>
		protected PnPTable GetOrCreateTable ( PnPDatabase database )
		{
			string tableName = GetTableName();
			PnPTable dbTable = null;


			// Check for the existence of the table
			if (database.Tables.Contains(tableName))
			{
				dbTable = database.Tables[tableName];
			}
			else
			{
				dbTable = CreateSchema(database);
			}


			return ( dbTable );
		}


		/// <summary>
		/// Binds this object to a fresh row and throws InvalidOperationException if it is already
		/// bound, so each object owns at most one row. The database is taken from the table, and
		/// the new id is queued in the save set.
		/// </summary>
		protected void NewRow ( DwgSheetDefs sheetDefs, PnPTable dbTable )
		{
			if (m_rowId != -1)
				throw new System.InvalidOperationException();


			PnPRow row = dbTable.NewRow();
			dbTable.Rows.Add(row);
			m_rowId = row.RowId;
			m_row = row;
			m_projectDb = dbTable.Database;
			m_sheetDefs = sheetDefs;
			sheetDefs.AddToSaveSet(m_rowId);
			// GC.KeepAlive(this) keeps this object reachable up to this point of the method; most
			// methods here end with the same call.
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Binds this object to an existing row without queuing it, since nothing changed, and
		/// overwrites any earlier binding. Throws ArgumentException when the row is null or its
		/// table is not this class's table.
		/// </summary>
		protected void InitializeFromRow ( DwgSheetDefs sheetDefs, PnPRow row )
		{
			if ( row == null )
				throw new System.ArgumentException();


			string tableName = GetTableName();
			string referenceName = row.Table.Name;
			// The names are compared ignoring case, so a row from "SHEET" is accepted when
			// GetTableName returns "Sheet".
			if ( string.Compare(referenceName, tableName, true) == 0 )
			{
				m_rowId = row.RowId;
				m_row = row;
				m_sheetDefs = sheetDefs;
				m_projectDb = row.Table.Database;
				GC.KeepAlive(this);
			}
			else
			{
				throw new System.ArgumentException();
			}


			return;
		}


		/// <summary>
		/// Removes the first relationship of the given type, taken from this object's origin role,
		/// whose destination role holds targetRow's id; the target row itself stays. Both ids are
		/// queued. Returns false when unbound, when targetRow is null, when no relationship array
		/// comes back, or when none points at the target.
		/// </summary>
		protected bool Disconnect ( string relTypeName, string originRoleName, string destRoleName, PnPRow targetRow )
		{
			int arrayIndex;
			bool bDisconnected = false;


			if ( IsValid && (targetRow != null) )
			{
				PnPRelationship[] dbRelationships = GetRelationships(relTypeName, originRoleName);
				if ( dbRelationships != null )
				{
					int targetRowId = targetRow.RowId;
					for ( arrayIndex = 0; arrayIndex < dbRelationships.Length; arrayIndex++ )
					{
						PnPRelationship dbRelationship = dbRelationships[arrayIndex];
						if ( dbRelationship[destRoleName] == targetRowId )
						{
							dbRelationship.Delete();
							bDisconnected = true;
							m_sheetDefs.AddToSaveSet(m_rowId);
							m_sheetDefs.AddToSaveSet(targetRowId);
							break;
						}
					}
				}
			}


			GC.KeepAlive(this);
			return ( bDisconnected );
		}


		/// <summary>
		/// Deletes every relationship of the type from the origin role and leaves the connected
		/// rows in place. Only this object's id is queued. An empty array still queues it but
		/// returns false, because the result is true only when at least one relationship existed.
		/// </summary>
		protected bool DisconnectAll ( string relTypeName, string originRoleName, string destRoleName )
		{
			PnPRelationship[] dbRelationships;
			int arrayIndex;
			bool bDisconnected = false;


			if ( IsValid )
			{
				dbRelationships = GetRelationships(relTypeName, originRoleName);
				if ( dbRelationships != null )
				{
					for ( arrayIndex = 0; arrayIndex < dbRelationships.Length; arrayIndex++ )
					{
						dbRelationships[arrayIndex].Delete();
					}
					m_sheetDefs.AddToSaveSet(m_rowId);
					bDisconnected = (dbRelationships.Length > 0);
				}
			}


			GC.KeepAlive(this);
			return ( bDisconnected );
		}


		/// <summary>
		/// Returns the destination row of the relationship at zero-based position index. For
		/// example, index 1 with three relationships reads the second one's destRoleName id and
		/// fetches that row. It returns null when unbound, when no array comes back, or when index
		/// is at or beyond the count.
		/// </summary>
		protected PnPRow GetConnected ( string relTypeName, string originRoleName, string destRoleName, uint index )
		{
			PnPRelationship[] dbRelationships;
			PnPRow row = null;


			if ( IsValid )
			{
				dbRelationships = GetRelationships(relTypeName, originRoleName);
				if ( (dbRelationships != null) && (index < dbRelationships.Length) )
				{
					PnPDatabase dataBase = m_projectDb;
					int rowId = dbRelationships[(int) index][destRoleName];
					row = dataBase.GetRow(rowId);
				}
			}


			GC.KeepAlive(this);
			return ( row);
		}


		/// <summary>
		/// Counts the ids that GetAllConnected returns for the type and roles; gives 0 when unbound
		/// or when it returns null.
		/// </summary>
		protected uint GetNumConnected ( string relTypeName, string originRoleName, string destRoleName )
		{
			int[] connectedRowIds;
			uint numConnected = 0;


			if ( IsValid )
			{
				connectedRowIds = GetAllConnected(relTypeName, originRoleName, destRoleName);
				if ( connectedRowIds != null )
				{
					numConnected = (uint) connectedRowIds.Length;
				}
			}


			return ( numConnected );
		}


		/// <summary>
		/// Like Disconnect, but it also deletes the target row. The first relationship whose
		/// destination matches targetRow is removed along with that row, and both ids are queued.
		/// Returns false under the same conditions as Disconnect.
		/// </summary>
		protected bool DeleteConnected ( string relTypeName, string originRoleName, string destRoleName, PnPRow targetRow )
		{
			PnPRelationship[] dbRelationships;
			PnPRelationship dbRelationship = null;
			int arrayIndex;
			PnPRow foundRow;
			int targetRowId;
			int destRowId;
			bool bResult = false;


			if ( IsValid && (targetRow != null) )
			{
				dbRelationships = GetRelationships(relTypeName, originRoleName);
				if ( dbRelationships != null )
				{
					dbRelationship = null;
					targetRowId = targetRow.RowId;
					for ( arrayIndex = 0; arrayIndex < dbRelationships.Length; arrayIndex++ )
					{
						PnPRelationship foundRelationship = dbRelationships[arrayIndex];
						if ( foundRelationship[destRoleName] == targetRowId )
						{
							dbRelationship = foundRelationship;
							break;
						}
					}


					if ( dbRelationship != null )
					{
						destRowId = dbRelationship[destRoleName];
						foundRow = m_projectDb.GetRow(destRowId);
						dbRelationship.Delete();
						foundRow.Delete();
						m_sheetDefs.AddToSaveSet(m_rowId);
						m_sheetDefs.AddToSaveSet(destRowId);
						bResult = true;
					}
				}
			}


			GC.KeepAlive(this);
			return ( bResult );
		}


		/// <summary>
		/// Deletes each relationship of the type from the origin role, together with each
		/// destination row the database still returns. This object's id is queued once per
		/// relationship. Returns true whenever a relationship array came back, even an empty one,
		/// so true does not mean anything was deleted.
		/// </summary>
		protected bool DeleteAllConnected ( string relTypeName, string originRoleName, string destRoleName )
		{
			PnPRelationship[] dbRelationships;
			PnPRelationship dbRelationship;
			int numRelationships;
			int arrayIndex;
			int rowId;
			bool bResult = false;


			if ( IsValid )
			{
				dbRelationships = GetRelationships(relTypeName, originRoleName);
				if ( dbRelationships != null )
				{
					numRelationships = dbRelationships.Length;


					for ( arrayIndex = 0; arrayIndex < numRelationships; arrayIndex++ )
					{
						dbRelationship = dbRelationships[arrayIndex];
						rowId = dbRelationship[destRoleName];
						PnPRow row = m_projectDb.GetRow(rowId);
						dbRelationship.Delete();
						// A destination id with no row is skipped; its relationship was already
						// removed above.
						if ( row != null )
						{
							row.Delete();
							m_sheetDefs.AddToSaveSet(rowId);
						}
						m_sheetDefs.AddToSaveSet(m_rowId);
					}
					bResult = true;
				}
			}


			GC.KeepAlive(this);
			return ( bResult );
		}


		/// <summary>
		/// The static setters and getters share one contract: a null row or a null or empty column
		/// name throws ArgumentException. The instance overloads pass the result of GetRow, so on
		/// an unbound or deleted object they throw the same exception instead of returning a
		/// default.
		/// </summary>
		protected static void SetInt32Property ( PnPRow row, string int32Name, int value )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(int32Name)) )
			{
				row[int32Name] = value;
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetInt32Property ( string int32Name, int value )
		{
			PnPRow row = GetRow();
			SetInt32Property(row, int32Name, value);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Goes through Convert.ToInt32, so another numeric type or a numeric string in the column
		/// is accepted, while a value outside the Int32 range throws OverflowException.
		/// </summary>
		protected static int GetInt32Property ( PnPRow row, string int32Name )
		{
			int returnVal;


			if ( (row != null) && (!string.IsNullOrEmpty(int32Name)) )
			{
				returnVal = Convert.ToInt32(row[int32Name]);
			}
			else
			{
				throw new System.ArgumentException();
			}


			return ( returnVal );
		}


		protected int GetInt32Property ( string int32Name )
		{
			PnPRow row = GetRow();
			int returnVal = GetInt32Property(row, int32Name);
			GC.KeepAlive(this);
			return ( returnVal );
		}


		protected static void SetInt64Property ( PnPRow row, string int64Name, long value )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(int64Name)) )
			{
				row[int64Name] = value;
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetInt64Property ( string int64Name, long value )
		{
			PnPRow row = GetRow();
			SetInt64Property(row, int64Name, value);
			GC.KeepAlive(this);
			return;
		}


		protected static long GetInt64Property ( PnPRow row, string int64Name )
		{
			long returnVal;


			if ( (row != null) && (!string.IsNullOrEmpty(int64Name)) )
			{
				returnVal = Convert.ToInt64(row[int64Name]);
			}
			else
			{
				throw new System.ArgumentException();
			}


			return ( returnVal );
		}


		protected long GetInt64Property ( string int64Name )
		{
			PnPRow row = GetRow();
			long returnVal = GetInt64Property(row, int64Name);
			GC.KeepAlive(this);
			return ( returnVal );
		}


		/// <summary>
		/// Null is stored as an empty string, so a later GetStringProperty returns "" rather than
		/// null.
		/// </summary>
		protected static void SetStringProperty ( PnPRow row, string stringName, string value )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(stringName)) )
			{
				row[stringName] = (null == value) ? ("") : ((string) value.Clone());
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetStringProperty ( string stringName, string value )
		{
			PnPRow row = GetRow();
			SetStringProperty(row, stringName, value);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Convert.ToString(object) yields an empty string for a null value.
		/// </summary>
		protected static string GetStringProperty ( PnPRow row, string stringName )
		{
			string returnVal;


			if ( (row != null) && (!string.IsNullOrEmpty(stringName)) )
			{
				returnVal = Convert.ToString(row[stringName]);
			}
			else
			{
				throw new System.ArgumentException();
			}


			return ( returnVal );
		}


		protected string GetStringProperty ( string stringName )
		{
			PnPRow row = GetRow();
			string returnVal = GetStringProperty(row, stringName);
			GC.KeepAlive(this);
			return ( returnVal );
		}


		protected static void SetDoubleProperty ( PnPRow row, string doubleName, double value )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(doubleName)) )
			{
				row[doubleName] = value;
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetDoubleProperty ( string doubleName, double value )
		{
			PnPRow row = GetRow();
			SetDoubleProperty(row, doubleName, value);
			GC.KeepAlive(this);
			return;
		}


		protected static double GetDoubleProperty ( PnPRow row, string doubleName )
		{
			double returnVal;


			if ( (row != null) && (!string.IsNullOrEmpty(doubleName)) )
			{
				returnVal = Convert.ToDouble(row[doubleName]);
			}
			else
			{
				throw new System.ArgumentException();
			}


			return ( returnVal );
		}


		protected double GetDoubleProperty ( string doubleName )
		{
			PnPRow row = GetRow();
			double returnVal = GetDoubleProperty(row, doubleName);
			GC.KeepAlive(this);
			return ( returnVal );
		}


		protected static void SetBooleanProperty ( PnPRow row, string booleanName, bool value )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(booleanName)) )
			{
				row[booleanName] = value;
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetBooleanProperty ( string booleanName, bool value )
		{
			PnPRow row = GetRow();
			SetBooleanProperty(row, booleanName, value);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Convert.ToBoolean also accepts numeric values, where nonzero is true, and the strings
		/// "True" and "False".
		/// </summary>
		protected static bool GetBooleanProperty ( PnPRow row, string booleanName )
		{
			bool returnVal;


			if ( (row != null) && (!string.IsNullOrEmpty(booleanName)) )
			{
				returnVal = Convert.ToBoolean(row[booleanName]);
			}
			else
			{
				throw new System.ArgumentException();
			}


			return ( returnVal );
		}


		protected bool GetBooleanProperty ( string booleanName )
		{
			PnPRow row = GetRow();
			bool returnVal = GetBooleanProperty(row, booleanName);
			GC.KeepAlive(this);
			return ( returnVal );
		}


		/// <summary>
		/// Writes X, Y and Z into three columns named by GetPoint3dCoordColName. For example, "Pos"
		/// gives Pos0, Pos1 and Pos2, which CreatePoint3dSchema must have created under the same
		/// base name.
		/// </summary>
		protected static void SetPoint3dProperty ( PnPRow row, string pointName, ref Point3d point )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(pointName)) )
			{
				for ( uint index = 0; index < 3; index++ )
				{
					double coordinateValue = point[(int) index];
					string coordinateName = GetPoint3dCoordColName(pointName, index);
					row[coordinateName] = coordinateValue;
				}
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetPoint3dProperty ( string pointName, ref Point3d point )
		{
			PnPRow row = GetRow();
			SetPoint3dProperty(row, pointName, ref point);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Reads the three coordinate columns in index order into a new Point3d; the incoming value
		/// of point is ignored and replaced.
		/// </summary>
		protected static void GetPoint3dProperty ( PnPRow row, string pointName, ref Point3d point )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(pointName)) )
			{
				double value0, value1, value2;


				// Each coordinate of the Point3d structure is stored in its own double column.
				value0 = GetDoubleProperty(row, GetPoint3dCoordColName(pointName, 0));
				value1 = GetDoubleProperty(row, GetPoint3dCoordColName(pointName, 1));
				value2 = GetDoubleProperty(row, GetPoint3dCoordColName(pointName, 2));


				// Composite the point together from the values retrieved from the three properties.
				point = new Point3d(value0, value1, value2);
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void GetPoint3dProperty ( string pointName, ref Point3d point )
		{
			PnPRow row = GetRow();
			GetPoint3dProperty(row, pointName, ref point);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Uses the point column naming, so a vector and a point with the same base name would use
		/// the same three columns, and CreatePoint3dSchema builds a vector's columns as well.
		/// </summary>
		protected static void SetVector3dProperty ( PnPRow row, string vectorName, ref Vector3d vectort )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(vectorName)) )
			{
				for ( uint index = 0; index < 3; index++ )
				{
					double coordinateValue = vectort[(int) index];
					string coordinateName = GetPoint3dCoordColName(vectorName, index);
					row[coordinateName] = coordinateValue;
				}
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetVector3dProperty ( string vectorName, ref Vector3d vector )
		{
			PnPRow row = GetRow();
			SetVector3dProperty(row, vectorName, ref vector);
			GC.KeepAlive(this);
			return;
		}


		protected static void GetVector3dProperty ( PnPRow row, string vectorName, ref Vector3d vector )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(vectorName)) )
			{
				double value0, value1, value2;
				string coordinateName;


				// Each coordinate of the Vector3d structure is stored in its own double column.
				coordinateName = GetPoint3dCoordColName(vectorName, 0);
				value0 = GetDoubleProperty(row, coordinateName);
				coordinateName = GetPoint3dCoordColName(vectorName, 1);
				value1 = GetDoubleProperty(row, coordinateName);
				coordinateName = GetPoint3dCoordColName(vectorName, 2);
				value2 = GetDoubleProperty(row, coordinateName);


				// Composite the vector together from the values retrieved from the three properties.
				vector = new Vector3d(value0, value1, value2);
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void GetVector3dProperty ( string vectorName, ref Vector3d vector )
		{
			PnPRow row = GetRow();
			GetVector3dProperty(row, vectorName, ref vector);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Flattens the matrix with ToArray and writes the 16 values with array slot
		/// rowIdx*4+colIdx going to matrixName+rowIdx+"x"+colIdx. For example, slot 6 is row 1,
		/// column 2, stored in "Xform1x2".
		/// </summary>
		protected static void SetMatrix3dProperty ( PnPRow row, string matrixName, ref Matrix3d matrix )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(matrixName)) )
			{
				uint rowIdx;
				uint colIdx;
				uint arrIdx;
				string coordinateName;
				double coordinateValue;
				double[] arrayOfValues = matrix.ToArray();
				arrIdx = 0;
				for ( rowIdx = 0; rowIdx < 4; ++rowIdx )
				{
					for ( colIdx = 0; colIdx < 4; ++colIdx )
					{
						coordinateName = GetMatrix3dElementColName(matrixName, rowIdx, colIdx);
						coordinateValue = arrayOfValues[arrIdx];
						++arrIdx;
						SetDoubleProperty(row, coordinateName, coordinateValue);
					}
				}
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void SetMatrix3dProperty ( string matrixName, ref Matrix3d matrix )
		{
			PnPRow row = GetRow();
			SetMatrix3dProperty(row, matrixName, ref matrix);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Reads the 16 columns in the same row-by-row order the setter uses and rebuilds the
		/// matrix from that array; the round trip holds only while both loops keep this order.
		/// </summary>
		protected static void GetMatrix3dProperty ( PnPRow row, string matrixName, ref Matrix3d matrix )
		{
			if ( (row != null) && (!string.IsNullOrEmpty(matrixName)) )
			{
				uint rowIdx;
				uint colIdx;
				uint arrIdx;
				double arrayValue;
				string coordinateName;
				double[] arrayOfValues = new double[16];
				arrIdx = 0;
				for ( rowIdx = 0; rowIdx < 4; ++rowIdx )
				{
					for ( colIdx = 0; colIdx < 4; ++colIdx )
					{
						coordinateName = GetMatrix3dElementColName(matrixName, rowIdx, colIdx);
						arrayValue = GetDoubleProperty(row, coordinateName);
						arrayOfValues[arrIdx++] = arrayValue;
					}
				}
				matrix = new Matrix3d(arrayOfValues);
				return;
			}
			else
			{
				throw new System.ArgumentException();
			}
		}


		protected void GetMatrix3dProperty ( string matrixName, ref Matrix3d matrix )
		{
			PnPRow row = GetRow();
			GetMatrix3dProperty(row, matrixName, ref matrix);
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Resolves the bound row through GetRow and forwards to the static overload that takes a
		/// row; the getter below does the same.
		/// </summary>
		protected void SetMdObjectIdProperty ( string mdObjectIdName, ref MdObjectId mdObjectId )
		{
			PnPRow row = GetRow();
			SetMdObjectIdProperty(row, mdObjectIdName, ref mdObjectId);
			GC.KeepAlive(this);
			return;
		}


		protected void GetMdObjectIdProperty ( string mdObjectIdName, ref MdObjectId mdObjectId )
		{
			PnPRow row = GetRow();
			GetMdObjectIdProperty(row, mdObjectIdName, ref mdObjectId);
			GC.KeepAlive(this);
			return;
		}


		/// <summary>
		/// Creates a table built on the shared ortho base table, which is created on first use, and
		/// adds it to the database. Returns null for a null database or an empty name. It does not
		/// check whether the name already exists.
		/// </summary>
		protected static PnPTable NewTable ( PnPDatabase database, string tableName )
		{
			PnPTable table = null;


			if ( (database != null) && (!string.IsNullOrEmpty(tableName)) )
			{
				PnPTable OrthoBaseTable = CreateOrGetOrthoBaseTable(database);
				table = new PnPTable(tableName, OrthoBaseTable, false);
				database.Tables.Add(table);
			}


			return ( table );
		}


		/// <summary>
		/// Returns the s_OrthoBaseTable table and creates it only if missing, built on the PNPBASE
		/// table, so every table from NewTable shares it. A null database gives null.
		/// </summary>
		protected static PnPTable CreateOrGetOrthoBaseTable ( PnPDatabase database )
		{
			PnPTable table = null;


			if ( database != null )
			{
				if ( database.Tables.Contains(s_OrthoBaseTable) )
				{
					table = database.Tables[s_OrthoBaseTable];
				}
				else
				{
					PnPTable pnpBaseTable = database.Tables[PnPInformationSchema.PNPBASE];
					table = new PnPTable(s_OrthoBaseTable, pnpBaseTable, false);
					database.Tables.Add(table);
				}
			}


			return ( table );
		}


		/// <summary>
		/// Registers the relationship type with two roles, both on PNPBASE with the given
		/// cardinalities. This happens only if no type of that name exists, so a repeated call with
		/// different roles keeps the first definition.
		/// </summary>
		protected static void CreateRelationshipSchema ( PnPDatabase database, string relTypeName, string role1Name, RoleCardinality role1Cardinality,
			string role2Name, RoleCardinality role2Cardinality )
		{
			if ( !database.RelationshipTypes.Contains(relTypeName) )
			{
				PnPRelationshipType relType = new PnPRelationshipType(relTypeName);
				PnPRoleType roleType;

				roleType = new PnPRoleType(role1Name, PnPInformationSchema.PNPBASE, role1Cardinality);
				relType.RoleTypes.Add(roleType);
				roleType = new PnPRoleType(role2Name, PnPInformationSchema.PNPBASE, role2Cardinality);
				relType.RoleTypes.Add(roleType);

				database.RelationshipTypes.Add(relType);
			}


			return;
		}


		/// <summary>
		/// Each column helper adds columns without checking whether they exist. The third PnPColumn
		/// argument is 0 here and carries the string size in CreateStringSchema.
		/// </summary>
		protected static void CreateInt32Schema ( PnPTable table, string int32Name )
		{
			PnPColumn column = new PnPColumn(int32Name, typeof(int), 0);
			table.Columns.Add(column);
			return;
		}


		protected static void CreateInt64Schema ( PnPTable table, string int64Name )
		{
			PnPColumn column = new PnPColumn(int64Name, typeof(long), 0);
			table.Columns.Add(column);
			return;
		}


		protected static void CreateDoubleSchema ( PnPTable table, string doubleName )
		{
			PnPColumn column = new PnPColumn(doubleName, typeof(double), 0);
			table.Columns.Add(column);
			return;
		}


		protected static void CreateBooleanSchema ( PnPTable table, string booleanName )
		{
			PnPColumn column = new PnPColumn(booleanName, typeof(bool), 0);
			table.Columns.Add(column);
			return;
		}


		/// <summary>
		/// maxStringSize is cast to int, and isUnique is set on the column before it is added to
		/// the table.
		/// </summary>
		protected static void CreateStringSchema ( PnPTable table, string stringName, uint maxStringSize, bool isUnique )
		{
			PnPColumn column = new PnPColumn(stringName, typeof(string), (int) maxStringSize);
			column.IsUnique = isUnique;
			table.Columns.Add(column);
			return;
		}


		protected static void CreateStringSchema ( PnPTable table, string stringName, uint maxStringSize )
		{
			CreateStringSchema(table, stringName, maxStringSize, false);
			return;
		}


		/// <summary>
		/// Adds the three double columns the point accessors expect; the vector accessors use the
		/// same names.
		/// </summary>
		protected static void CreatePoint3dSchema ( PnPTable table, string pointName )
		{
			for ( uint index = 0; index < 3; index++ )
			{
				string columnName = GetPoint3dCoordColName(pointName, index);
				PnPColumn column = new PnPColumn(columnName, typeof(double), 0);
				table.Columns.Add(column);
			}
			return;
		}


		/// <summary>
		/// Adds 16 double columns, from matrixName0x0 through matrixName3x3, matching the matrix
		/// accessors.
		/// </summary>
		protected static void CreateMatrix3dSchema ( PnPTable table, string matrixName )
		{
			for ( uint rowIdx = 0; rowIdx < 4; ++rowIdx )
			{
				for ( uint colIdx = 0; colIdx < 4; ++colIdx )
				{
					string columnName = GetMatrix3dElementColName(matrixName, rowIdx, colIdx);
					PnPColumn column = new PnPColumn(columnName, typeof(double), 0);
					table.Columns.Add(column);
				}
			}
			return;
		}


		/// <summary>
		/// Lays out an MdObjectId as suffixed columns on one base name: DbId and SubIndex as Int32,
		/// DbHandle as Int64, PrjName up to 32 characters, NonPrjDwg up to 255, and a 16-column
		/// Xform matrix. For example, the base "Ref" yields RefDbId through RefXform3x3.
		/// </summary>
		protected static void CreateMdObjectIdSchema ( PnPTable table, string mdObjectIdName )
		{
			string columnName;
			CreateInt32Schema(table, mdObjectIdName + "DbId");
			CreateInt64Schema(table, mdObjectIdName + "DbHandle");
			CreateInt32Schema(table, mdObjectIdName + "SubIndex");
			columnName = mdObjectIdName + "PrjName";
			CreateStringSchema(table, columnName, 32);
			columnName = mdObjectIdName + "NonPrjDwg";
			CreateStringSchema(table, columnName, 255);
			CreateMatrix3dSchema(table, mdObjectIdName + "Xform");
			return;
		}


		/// <summary>
		/// Appends the index to the name, so "Pos" with 2 gives "Pos2"; an index of 3 or more
		/// throws IndexOutOfRangeException.
		/// </summary>
		protected static string GetPoint3dCoordColName ( string pointName, uint coordIndex )
		{
			if ( coordIndex >= 3 )
				throw new System.IndexOutOfRangeException();
			else
				return ((string) pointName.Clone() + coordIndex);
		}


		protected static string GetVector3dCoordColName ( string vectorName, uint coordIndex )
		{
			return ( GetPoint3dCoordColName(vectorName, coordIndex) );
		}


		/// <summary>
		/// Builds name, row index, "x" and column index, so "Xform" with 3 and 0 gives "Xform3x0";
		/// either index at 4 or above throws IndexOutOfRangeException.
		/// </summary>
		protected static string GetMatrix3dElementColName ( string matrixName, uint matrixRowIndex, uint matrixColIndex )
		{
			if ( (matrixRowIndex >= 4) || (matrixColIndex >= 4) )
			{
				throw new System.IndexOutOfRangeException();
			}
			else
			{
				string elementColName = (string) matrixName.Clone();


				elementColName += matrixRowIndex;
				elementColName += "x";
				elementColName += matrixColIndex;


				return ( elementColName );
			}
		}


		/// <summary>
		/// The base does nothing; derived classes override it to release their own resources.
		/// </summary>
		protected virtual void Dispose ( bool disposing )
		{
			return;
		}


		/// <summary>
		/// Runs Dispose(true) and then tells the runtime not to finalize this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);		
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Names the table this object's row lives in; it is used both to find or create the table
		/// and to check rows passed to InitializeFromRow.
		/// </summary>
		protected abstract string GetTableName();


		/// <summary>
		/// GetOrCreateTable calls this only when the table is missing; it must build, register and
		/// return the table with the columns the derived accessors read and write.
		/// </summary>
		protected abstract PnPTable CreateSchema(PnPDatabase database);


		/// <summary>
		/// Id of the bound row, or -1 while unbound.
		/// </summary>
		private int m_rowId;
		/// <summary>
		/// Cached row, filled by binding or by GetRow and dropped once the database reports it
		/// deleted.
		/// </summary>
		private PnPRow m_row;
		private PnPDatabase m_projectDb;
		/// <summary>
		/// Receives the ids of created, deleted or relinked rows through AddToSaveSet.
		/// </summary>
		private DwgSheetDefs m_sheetDefs;


		protected static string m_TagRowId = "RowId";
		/// <summary>
		/// Name of the common base table that CreateOrGetOrthoBaseTable creates on first use.
		/// </summary>
		protected static string s_OrthoBaseTable = "PnP2DwgOrtho";
	}
}
