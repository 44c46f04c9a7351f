using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Drawings2d
{
	/// <summary>
	/// The other half of BusinessObject: links between this object's row and other rows (the
	/// project database's relationships, this row in the origin role) and the MdObjectId columns.
	/// </summary>
	internal abstract partial class BusinessObject
	{
		/// <summary>
		/// Links this row (origin role) to targetRow (destination role) by a new relationship of the
		/// type; both rows are marked for saving. False when unbound or targetRow is null.
		/// </summary>
		protected bool Connect ( string relTypeName, string originRoleName, string destRoleName, PnPRow targetRow )
		{
			bool bConnected = false;


			if ( IsValid && (targetRow != null) )
			{
				PnPRelationshipType relType = m_projectDb.RelationshipTypes[relTypeName];
				PnPRelationship dbRelationship = new PnPRelationship(relType);
				dbRelationship[originRoleName] = m_rowId;
				dbRelationship[destRoleName] = targetRow.RowId;
				relType.Relationships.Add(dbRelationship);
				m_sheetDefs.AddToSaveSet(m_rowId);
				m_sheetDefs.AddToSaveSet(targetRow.RowId);
				bConnected = true;
			}


			GC.KeepAlive(this);
			return ( bConnected );
		}


		/// <summary>
		/// The relationships of the type that hold this row in originRoleName; null when unbound or
		/// the type is not in the database.
		/// </summary>
		protected PnPRelationship[] GetRelationships ( string relTypeName, string originRoleName )
		{
			PnPRelationship[] dbRelationships = null;


			if ( IsValid && m_projectDb.RelationshipTypes.Contains(relTypeName) )
			{
				PnPRelationshipType relType = m_projectDb.RelationshipTypes[relTypeName];
				dbRelationships = relType.GetRelationships(new KeyValuePair<string, int>(originRoleName, m_rowId));
			}


			return ( dbRelationships );
		}


		/// <summary>
		/// The row ids in destRoleName of the relationships that hold this row in originRoleName.
		/// </summary>
		protected int[] GetAllConnected ( string relTypeName, string originRoleName, string destRoleName )
		{
			int[] connectedRowIds = null;


			if ( IsValid && m_projectDb.RelationshipTypes.Contains(relTypeName) )
			{
				PnPRelationshipType relType = m_projectDb.RelationshipTypes[relTypeName];
				connectedRowIds = relType.FindRelatedRows(new KeyValuePair<string, int>(originRoleName, m_rowId), destRoleName);
			}


			return ( connectedRowIds );
		}


		/// <summary>Writes an MdObjectId into the columns CreateMdObjectIdSchema made.</summary>
		protected static void SetMdObjectIdProperty ( PnPRow row, string mdObjectIdName, ref MdObjectId mdObjectId )
		{
			if ( (row == null) || string.IsNullOrEmpty(mdObjectIdName) )
				throw new System.ArgumentException();
			SetInt32Property(row, mdObjectIdName + "DbId", mdObjectId.DbId);
			SetInt64Property(row, mdObjectIdName + "DbHandle", mdObjectId.DbHandle);
			SetInt32Property(row, mdObjectIdName + "SubIndex", mdObjectId.SubIndex);
			SetStringProperty(row, mdObjectIdName + "PrjName", mdObjectId.PrjName ?? string.Empty);
			SetStringProperty(row, mdObjectIdName + "NonPrjDwg", mdObjectId.NonPrjDwg ?? string.Empty);
			Matrix3d xform = mdObjectId.Xform;
			SetMatrix3dProperty(row, mdObjectIdName + "Xform", ref xform);
		}


		/// <summary>Reads an MdObjectId from the columns CreateMdObjectIdSchema made.</summary>
		protected static void GetMdObjectIdProperty ( PnPRow row, string mdObjectIdName, ref MdObjectId mdObjectId )
		{
			if ( (row == null) || string.IsNullOrEmpty(mdObjectIdName) )
				throw new System.ArgumentException();
			mdObjectId.DbId = GetInt32Property(row, mdObjectIdName + "DbId");
			mdObjectId.DbHandle = GetInt64Property(row, mdObjectIdName + "DbHandle");
			mdObjectId.SubIndex = GetInt32Property(row, mdObjectIdName + "SubIndex");
			mdObjectId.PrjName = GetStringProperty(row, mdObjectIdName + "PrjName");
			mdObjectId.NonPrjDwg = GetStringProperty(row, mdObjectIdName + "NonPrjDwg");
			Matrix3d xform = Matrix3d.Identity;
			GetMatrix3dProperty(row, mdObjectIdName + "Xform", ref xform);
			mdObjectId.Xform = xform;
		}
	}
}
