/*
 * Writes an XSD schema and a matching XML data file, then has
 * PnIdSchemaConverter.CreateCacheSchema build tables from them in a new SQLite cache database. The
 * database is closed and reopened to check what was saved: table inheritance, column types,
 * attributes taken from the data file, and defaults for columns it does not mention. The
 * constructor creates the temp folder and Dispose removes it.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.SchemaConverter;
using Xunit;

public class SchemaConverterTests : IDisposable
{
    private readonly string m_folder = Path.Combine(Path.GetTempPath(), "schemaconverter-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Pump extends EngineeringItems and adds a double FlowRate. Valve holds an element of the
    /// complex type ValveBody.
    /// </summary>
    private const string Schema = @"<?xml version='1.0' encoding='utf-8'?>
<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'>
  <xs:complexType name='PnPStringType'><xs:attribute name='value' type='xs:string'/></xs:complexType>
  <xs:complexType name='PnPDoubleType'><xs:attribute name='value' type='xs:double'/></xs:complexType>
  <xs:complexType name='PnPClassStringType'><xs:attribute name='value' type='xs:string'/></xs:complexType>
  <xs:complexType name='EngineeringItems'><xs:sequence>
    <xs:element name='Tag' type='PnPStringType'/><xs:element name='DisplayName' type='PnPClassStringType'/>
  </xs:sequence></xs:complexType>
  <xs:complexType name='Pump'><xs:complexContent><xs:extension base='EngineeringItems'><xs:sequence>
    <xs:element name='FlowRate' type='PnPDoubleType'/>
  </xs:sequence></xs:extension></xs:complexContent></xs:complexType>
  <xs:complexType name='Valve'><xs:sequence><xs:element name='Body' type='ValveBody'/></xs:sequence></xs:complexType>
  <xs:complexType name='ValveBody'><xs:sequence><xs:element name='Size' type='PnPDoubleType'/></xs:sequence></xs:complexType>
</xs:schema>";

    /// <summary>
    /// Gives the Pump class a display name and gives FlowRate a display name and a hidden flag. The
    /// flag's 'TRUE' is read back as "true".
    /// </summary>
    private const string Data = @"<Plant>
  <Pump><DisplayName value='Pump'/><FlowRate displayName='Flow Rate' isHidden='TRUE'/></Pump>
</Plant>";

    public SchemaConverterTests()
    {
        Directory.CreateDirectory(m_folder);
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    [Fact]
    public void CreateCacheSchemaSavesTheSchemaClassesAsTables()
    {
        // A GUID keeps the name unique. ChangeExtension writes the data file beside the schema
        // under the same base name, and the attribute checks below show that the converter reads
        // it.
        string xsd = Path.Combine(m_folder, "Plant" + Guid.NewGuid().ToString("N") + ".xsd");
        File.WriteAllText(xsd, Schema);
        File.WriteAllText(Path.ChangeExtension(xsd, ".xml"), Data);
        PnPDatabaseLink link = new PnPDatabaseLink();
        link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", Path.Combine(m_folder, "cache.dcf"));
        // The database is created, converted and accepted, then disposed before being opened again
        // by path, so the assertions see only saved state.
        using (PnPDatabase db = PnPDatabase.Create(link))
        {
            Assert.True(PnIdSchemaConverter.CreateCacheSchema(xsd, "", db, true));
            db.AcceptChanges();
        }

        using (PnPDatabase db = PnPDatabase.Open(Path.Combine(m_folder, "cache.dcf")))
        {
            PnPTable pump = db.Tables["Pump"];
            Assert.Equal("EngineeringItems", pump.BaseTableName);
            // The base chain runs Pump → EngineeringItems → PnPBase.
            Assert.Equal(PnPDatabase.PnPBase, pump.BaseTable.BaseTableName);
            Assert.Equal(typeof(double), pump.Columns["FlowRate"].ColumnType);
            Assert.Equal("Pump", pump.GetTableAttributeValue(PnPDatabase.DisplayNameAttribute));
            Assert.Equal("Flow Rate", pump.GetColumnAttribute("FlowRate", "displayName"));
            Assert.Equal("true", pump.GetColumnAttribute("FlowRate", "isHidden"));
            // No data-file entry: a new column gets the defaults, and the class its flag.
            Assert.Equal("PnPStringType", pump.GetColumnAttribute("Tag", "type"));
            Assert.Equal("true", pump.GetColumnAttribute("Tag", "isRemovable"));
            Assert.Equal("1", pump.GetTableAttributeValue("BitwiseFlagValue"));
            // A class with a field of another schema class makes no table; ValveBody itself does.
            Assert.False(db.Tables.Contains("Valve"));
            Assert.True(db.Tables.Contains("ValveBody"));
            // The LineNozzle relationship type exists with two roles even though the schema text
            // never names it.
            Assert.Equal(2, db.RelationshipTypes["LineNozzle"].RoleTypes.Count);
        }
    }
}
