/*
 * Reads a delimited text file into the import source's rows, one row per line after the header.
 * The header's columns become the property names, translated through the class map named like the
 * sheet. Call Prepare before getPropertyNames, which otherwise returns what the last Prepare left,
 * or an empty list at first.
 */
using System.Collections.Specialized;
using System.Text;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// A delimited text file as an import source: the first line names the columns. Fields are
    /// separated by commas, or by tabs for a tab-delimited file; a field in double quotes may hold
    /// the separator, and a doubled quote stands for a quote.
    /// </summary>
    public class PnPCsvImportSource : PnPImportSource
    {
        private bool m_tabDelimited;
        private StringCollection m_propertyNames = new StringCollection();

        public PnPCsvImportSource(string fileName, string sheetName)
            : this(fileName, sheetName, false)
        {
        }

        public PnPCsvImportSource(string fileName, string sheetName, bool tabDelimited)
            : base(fileName, sheetName)
        {
            m_tabDelimited = tabDelimited;
        }

        public override void Prepare(PnPMap map)
        {
            m_propertyNames.Clear();
            Rows.Clear();
            Reset();
            string header;
            // The reader takes its encoding from a byte order mark. Each physical line is one row,
            // so a quoted field holding a line break would be split across two rows.
            using (StreamReader reader = new StreamReader(FileName, true))
            {
                header = reader.ReadLine();
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    Rows.Add(SplitLine(line, m_tabDelimited ? '\t' : ','));
            }
            // An empty file leaves no property names and no rows.
            if (header == null)
                return;
            PnPClassMap classMap = map == null ? null : map.FindClassPropertyMapByClassName(SheetName);
            foreach (string column in SplitLine(header, m_tabDelimited ? '\t' : ','))
            {
                PnPPropertyPair pair = classMap == null ? null : classMap.FindPairByExternalPropertyName(column);
                // A header column mapped to an external property takes the class property's name;
                // an unmapped column keeps its header text.
                m_propertyNames.Add(pair == null ? column : pair.Name);
            }
        }

        public override StringCollection getPropertyNames()
        {
            return m_propertyNames;
        }

        private static List<string> SplitLine(string line, char separator)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote adds one quote and skips the second, and a
                    // single quote ends quoting. For example, a,"b,""c""" gives a and b,"c".
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            // The last field is added after the loop, so an empty line gives one empty field and a
            // trailing separator gives an empty last field.
            fields.Add(field.ToString());
            return fields;
        }
    }
}
