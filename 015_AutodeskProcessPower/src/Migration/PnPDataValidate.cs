/*
 * Describes database schema changes as small command objects that can be read from or written to
 * XML and then applied to a PnPDatabase. Each class keeps its arguments in public properties, most
 * of them marked as XML attributes. Its Execute passes those properties, with the database, to one
 * MigrationAdapter method and returns that method's bool unchanged. The public parameterless
 * constructors let XmlSerializer create the objects before it fills in the properties; the other
 * constructors set the same properties for building changes in code. The Update classes inherit
 * every property from their Add classes and call the same adapter method.
 */
using System;
using System.Data.SqlTypes;

using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.Migration
{
	[Serializable]
	public class AddTable : PnPDbChange
	{
		/// <summary>
		/// Existing table that the new table is based on; together with TableName it is passed to
		/// the adapter unchanged.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public string BaseTableName { get; set;}

		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public bool IsAbstract { get; set; }

        public AddTable()
		{
		}

        public AddTable(string baseTableName, string tableName, bool isAbstract)
        {
            this.BaseTableName = baseTableName;
            this.TableName = tableName;
            this.IsAbstract = isAbstract;
        }

        /// <summary>
        /// Adds a new table derived from the given base table.
        /// </summary>
        public override bool Execute(PnPDatabase db)
		{
            // The adapter takes the new table name first and the base name second, the reverse of
            // the constructor's parameter order, so keep the arguments in this order when editing.
            return MigrationAdapter.SafeAddTable(db, this.TableName, this.BaseTableName, this.IsAbstract);
        }
	}

	[Serializable]
	public class RemoveTable : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		public RemoveTable()
		{
		}

		public RemoveTable(string tableName)
		{
			this.TableName = tableName;
		}

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeRemoveTable(db, this.TableName);
        }
	}

	[Serializable]
	public class AddColumn : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string ColumnName { get; set; }

		/// <summary>
		/// Held as a type-name string rather than a Type so that it can be written as an XML
		/// attribute; Execute turns it back into a Type.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public string ColumnType { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public int ColumnLength { get; set; }

		public AddColumn()
		{
		}

        public AddColumn(string tableName, string columnName, string columnType, int columnLength)
        {
            this.TableName = tableName;
            this.ColumnName = columnName;
            this.ColumnType = columnType;
            this.ColumnLength = columnLength;
        }

        public override bool Execute(PnPDatabase db)
        {
            // Type.GetType resolves a name such as "System.String" without an assembly name only
            // for core-library or calling-assembly types. An unknown name yields null, which is
            // then passed to the adapter instead of failing here.
            return MigrationAdapter.SafeAddColumn(db, this.TableName, this.ColumnName,
                                  Type.GetType(this.ColumnType), this.ColumnLength);
        }
	}

	[Serializable]
	public class RemoveColumn : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string ColumnName { get; set; }

		public RemoveColumn()
		{
		}

        public RemoveColumn(string tableName, string columnName)
        {
            this.TableName = tableName;
            this.ColumnName = columnName;
        }

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeRemoveColumn(db, this.TableName, this.ColumnName);
        }
	}

	[Serializable]
	public class AddTableAttribute : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string AttributeName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string AttributeValue { get; set; }

		/// <summary>
		/// Unlike column attributes, table attributes also carry a type name, which is forwarded to
		/// the adapter as given.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public string AttributeType { get; set; }

		public AddTableAttribute()
		{
		}

        public AddTableAttribute(string tableName, string attrName, string attrValue, string attrType)
        {
            this.TableName = tableName;
            this.AttributeName = attrName;
            this.AttributeValue = attrValue;
            this.AttributeType = attrType;
        }

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeAddTableAttribute(db, this.TableName, this.AttributeName,
                                          this.AttributeValue, this.AttributeType);
        }
	}

	/// <summary>
	/// Adds no properties of its own, and its Execute makes the same SafeAddTableAttribute call as
	/// the base class, so adding and updating a table attribute go through one adapter path.
	/// </summary>
	[Serializable]
	public class UpdateTableAttribute : AddTableAttribute
	{
		public UpdateTableAttribute()
		{
		}

        public UpdateTableAttribute(string tableName, string attrName, string attrValue, string attrType)
            : base(tableName, attrName, attrValue, attrType)
        {
        }

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeAddTableAttribute(db, this.TableName, this.AttributeName, this.AttributeValue, this.AttributeType);
        }
	}

	[Serializable]
	public class RemoveTableAttribute : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string AttributeName { get; set; }

		public RemoveTableAttribute()
		{
		}

        public RemoveTableAttribute(string tableName, string attrName)
        {
            this.TableName = tableName;
            this.AttributeName = attrName;
        }

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeRemoveTableAttribute(db, this.TableName, this.AttributeName);
        }
	}

	/// <summary>
	/// Column attribute changes carry a table, column, attribute name and value but no type. They
	/// are applied through SafeSetColumnAttribute, the same call that UpdateColumnAttribute makes.
	/// </summary>
	[Serializable]
	public class AddColumnAttribute : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string ColumnName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string AttributeName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string AttributeValue { get; set; }

		public AddColumnAttribute()
		{
		}

        public AddColumnAttribute(string tableName, string columnName, string attrName, string attrValue)
        {
            this.TableName = tableName;
            this.ColumnName = columnName;
            this.AttributeName = attrName;
            this.AttributeValue = attrValue;
        }

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeSetColumnAttribute(db, this.TableName, this.ColumnName,
                                          this.AttributeName, this.AttributeValue);
        }
	}

	[Serializable]
	public class UpdateColumnAttribute : AddColumnAttribute
	{
		public UpdateColumnAttribute()
		{
		}

        public UpdateColumnAttribute(string tableName, string columnName, string attrName, string attrValue)
            : base(tableName, columnName, attrName, attrValue)
        {
        }

        public override bool Execute(PnPDatabase db)
        {
            return MigrationAdapter.SafeSetColumnAttribute(db, this.TableName, this.ColumnName,
                                          this.AttributeName, this.AttributeValue);
        }
	}

	[Serializable]
	public class RemoveColumnAttribute : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string ColumnName { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string AttributeName { get; set; }

		public RemoveColumnAttribute()
		{
		}

        public RemoveColumnAttribute(string tableName, string columnName, string attrName)
        {
            this.TableName = tableName;
            this.ColumnName = columnName;
            this.AttributeName = attrName;
        }

        public override bool Execute(PnPDatabase db)
        {
            // Removal identifies the attribute by table, column and attribute name only; no value
            // is needed.
            return MigrationAdapter.SafeRemoveColumnAttribute(db, this.TableName, this.ColumnName, this.AttributeName);
        }
	}

	[Serializable]
	public class AddRow : PnPDbChange
	{
		[System.Xml.Serialization.XmlAttribute]
		public string TableName { get; set; }

		/// <summary>
		/// Has no XmlAttribute because a collection cannot be written as an attribute;
		/// XmlSerializer writes it as a child element that holds each name/value pair.
		/// </summary>
		public PnPPropertyNameValuePairCollection PropertyNameValuePairs { get; set;}

		public AddRow()
		{
		}

        public AddRow(string tableName, PnPPropertyNameValuePairCollection propertyNameValuePairs)
        {
            this.TableName = tableName;
            this.PropertyNameValuePairs = propertyNameValuePairs;
        }

        public override bool Execute(PnPDatabase db)
        {
            // The pairs reach the adapter as strings. If the XML has no pairs element, the
            // property stays null after the parameterless constructor, and that null is passed on
            // unchanged.
            return MigrationAdapter.SafeAddRow(db, this.TableName, this.PropertyNameValuePairs);
        }
	}
}
