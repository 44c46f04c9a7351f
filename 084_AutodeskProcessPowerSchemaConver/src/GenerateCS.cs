/*
 * Reads an XSD file, compiles it through an XmlSchemaSet and writes a C# partial class declaration
 * for each complex type it reaches in the compiled schema. DoIt prepares the output writer and two
 * lookup tables, then WriteClasses walks the schema's object graph by reflection and calls
 * WriteClass for each complex type it finds. WriteClass records each class's attributes and
 * sequence elements under its name. PropertyExists and ElementExists use those records so that a
 * derived class can skip fields its base already declares. This only works when the base class is
 * written before the class derived from it.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace Autodesk.ProcessPower.SchemaConverter
{
    public class GenerateCS
    {
        private string m_strXSD;
        private string m_strLogFile;
        /// <summary>
        /// Opened and closed within DoIt; WriteClass writes through it, so it only works during a
        /// DoIt call.
        /// </summary>
        private TextWriter m_tw;

        /// <summary>
        /// Maps each written class name to its attribute-use table, which PropertyExists reads for
        /// base-class lookups.
        /// </summary>
        private Hashtable m_oHashTable;
        /// <summary>
        /// Maps each written class name to its sequence items, which may be null when the content
        /// is not a sequence.
        /// </summary>
        private Hashtable m_oHashTableElements;

        // Constructor
        public GenerateCS(string xsd, string csFile)
        {
            m_strLogFile = csFile;
            m_strXSD = xsd;
        }

        // Reads an XSD file.
        public int DoIt()
        {
            // Returns -1 before the output file is touched.
            if (m_strXSD == null)
                return -1;

            // Delete the output file
            if (File.Exists(m_strLogFile))
            {
                // Deleting first makes AppendText start from an empty file, so each run replaces
                // earlier output.
                File.Delete(m_strLogFile);
            }

            m_tw  = File.AppendText(m_strLogFile);

            // The tables are recreated on every call. WriteClass uses Add, so a repeated class
            // name throws ArgumentException, which the SystemException handler turns into -1.
            m_oHashTable = new Hashtable();
            m_oHashTableElements = new Hashtable();

            FileStream fs = null;  // Initially null

            int succeed = -1;
            try
            {
                fs = new FileStream(m_strXSD, FileMode.Open, FileAccess.Read, FileShare.Read);
                XmlSchema myXSD;
                myXSD = XmlSchema.Read(fs, ShowCompileError);

                // Create the XmlSchemaSet
                XmlSchemaSet xmlschemaset = new XmlSchemaSet();

                // Add the schema to the collection
                xmlschemaset.ValidationEventHandler += ShowCompileError;

                xmlschemaset.Add(myXSD);
                // Compilation fills in AttributeUses, ContentTypeParticle and BaseXmlSchemaType,
                // which WriteClasses reads.
                xmlschemaset.Compile();

                XmlSchema playboxXSD = null;

                // After this loop only the last schema enumerated is kept.
                foreach (XmlSchema schema in xmlschemaset.Schemas())
                {
                    playboxXSD = schema;
                }

                myXSD = playboxXSD;

                // If the schema is not compiled, nothing is written but the method still returns
                // 0.
                if (myXSD.IsCompiled)
                {
                    WriteClasses(myXSD);
                }

                succeed = 0;
            }
            catch (XmlSchemaException e)
            {
                Console.WriteLine("LineNumber = {0}", e.LineNumber);
                Console.WriteLine("LinePosition = {0}", e.LinePosition);
                Console.WriteLine("Message = {0}", e.Message);
                Console.WriteLine("Source = {0}", e.Source);

                succeed = -1;
            }
            catch (SystemException)
            {
                succeed = -1;
            }
            finally
            {
                if (fs != null)
                    fs.Close();

                // Closing in finally flushes whatever was written, even after a failure.
                m_tw.Close();
            }
            return succeed;
        }

        private void WriteClasses(Object o)
        {
            WriteClasses(o, "");
        }

        /// <summary>
        /// Recurses into every member of each public property typed exactly
        /// XmlSchemaObjectCollection. Complex types are written only when they can be reached
        /// through such collections.
        /// </summary>
        private void WriteClasses(Object o, string indent)
        {
            // The exact runtime type name is compared, so subclasses of the type do not match.
            if (o.GetType().ToString() == "System.Xml.Schema.XmlSchemaComplexType")
            {
                XmlSchemaComplexType type = (XmlSchemaComplexType)o;
                XmlSchemaObjectTable atts = type.AttributeUses;
                XmlSchemaObjectCollection objects = null;

                XmlSchemaParticle part = type.ContentTypeParticle;

                // Only sequence content supplies element fields; other particles leave objects
                // null.
                if (part.GetType().ToString() == "System.Xml.Schema.XmlSchemaSequence")
                {
                    XmlSchemaSequence sequence = (XmlSchemaSequence)part;
                    if(sequence != null)
                        objects = sequence.Items;
                }

                // The base type's name becomes the inheritance clause; a null or empty name gives
                // no clause.
                WriteClass(type.Name, atts, objects, type.BaseXmlSchemaType.Name);
            }

            System.Reflection.PropertyInfo[] props = o.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo pi in props)
            {
                if (pi.PropertyType.FullName == "System.Xml.Schema.XmlSchemaObjectCollection")
                {
                    foreach (System.Xml.Schema.XmlSchemaObject xmlschemaobject in (System.Xml.Schema.XmlSchemaObjectCollection)pi.GetValue(o, null))
                    {
                        WriteClasses(xmlschemaobject, indent + "\t");
                    }
                }
            }
        }

        //display any validation errors
        private void ShowCompileError(object sender, ValidationEventArgs e)
        {
            // Write the error to the Console
            Console.WriteLine(Autodesk.ProcessPower.SchemaConverter.Properties.Resources.IDS_Schema_ValidateError, e.Message);
        }

        private void WriteClass(String sName, XmlSchemaObjectTable atts, XmlSchemaObjectCollection objects, String sBase)
        {
            m_oHashTable.Add(sName, atts);
            m_oHashTableElements.Add(sName, objects);

            // Example: for type Pipe with base Part, this writes "public partial class Pipe :
            // Part{".
            string sBaseString = string.Format("public partial class {0}", sName);

            if (!String.IsNullOrEmpty(sBase))
                sBaseString += " : " + sBase;

            sBaseString += "{";

            m_tw.WriteLine(sBaseString);

            // Write out the elements
            if (objects != null)
            {
                foreach (XmlSchemaObject item in objects)
                {
                    if (item.GetType().ToString() == "System.Xml.Schema.XmlSchemaElement")
                    {
                        XmlSchemaElement schemaElement = (XmlSchemaElement)item;
                        // Only the direct base's recorded elements are checked, not those of its
                        // ancestors.
                        if (!ElementExists(sBase, schemaElement.Name))
                        {
                            // The field type is the element's qualified type name as text, which
                            // includes its namespace when it has one.
                            string str = string.Format(" public {0} {1};", schemaElement.SchemaTypeName, schemaElement.Name);
                            m_tw.WriteLine(str);
                        }
                    }
                }
            }

            // Write out the properties
            foreach (DictionaryEntry de in atts)
            {
                string str = ((System.Xml.XmlQualifiedName)de.Key).Name;

                if (!PropertyExists(sBase, str))
                {
                    string dataType = ((System.Xml.Schema.XmlSchemaAttribute)de.Value).AttributeSchemaType.Datatype.ToString();
                    // Example: a type text of "System.Xml.Schema.Datatype_boolean" becomes
                    // "boolean" here, and then "bool" below.
                    dataType = dataType.Substring("System.Xml.Schema.Datatype_".Length);

                    // Only boolean and the four unsigned types are mapped; any other name, such as
                    // "string", is written as it is.
                    if (string.Compare(dataType, "boolean", StringComparison.OrdinalIgnoreCase) == 0)
                        dataType = "bool";
                    else if (
                        string.Compare(dataType, "unsignedInt", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(dataType, "unsignedLong", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(dataType, "unsignedShort", StringComparison.OrdinalIgnoreCase) == 0 || 
                        string.Compare(dataType, "unsignedByte", StringComparison.OrdinalIgnoreCase) == 0)
                        dataType = "uint";

                    string strDT = string.Format("    public {0} {1};", dataType, str);
                    m_tw.WriteLine(strDT);
                }
            }

            m_tw.WriteLine("}");
        }

        /// <summary>
        /// Matches attributes by local name in the direct base's table. Returns false for a null
        /// name or a base that has not been written yet.
        /// </summary>
        private bool PropertyExists(string classname, string sKey)
        {
            if (classname == null)
                return false;

            XmlSchemaObjectTable atts = (XmlSchemaObjectTable)m_oHashTable[classname];
            if (atts == null)
                return false;

            foreach (DictionaryEntry de in atts)
            {
                string str = ((System.Xml.XmlQualifiedName)de.Key).Name;

                if (sKey == str)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches elements by name in the direct base's recorded sequence items. Returns false
        /// when the base is unknown or had no sequence.
        /// </summary>
        private bool ElementExists(string classname, string sKey)
        {
            if (classname == null)
                return false;

            object objects = m_oHashTableElements[classname];
            if (objects == null)
                return false;

            foreach (XmlSchemaObject item in (XmlSchemaObjectCollection)objects)
            {
                if (item.GetType().ToString() == "System.Xml.Schema.XmlSchemaElement")
                {
                    XmlSchemaElement schemaElement = (XmlSchemaElement)item;
                    if (sKey == schemaElement.Name)
                        return true;
                }
            }

            return false;
        }
    }
}
