/*
 * Models one joint match rule: a property name pair plus a list of value strings, and converts it
 * to and from other forms. ToQueryString emits SQL-like text comparing rows E1 and E2. Each value
 * is parsed to the column's type, found by scanning the database's tables. FromMatchString splits
 * text like "Name[a, (b, c)]" into values. ToMatchString writes them back in the same bracket
 * form. GetValueArray reads one value back as numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Expression;

namespace Autodesk.ProcessPower.P3dConnectionManagerUI
{
    /// <summary>
    /// Values null or empty means the property must simply be equal on both rows. Each non-empty
    /// value adds an IN alternative, and an empty value adds a plain equality alternative.
    /// </summary>
    public class MatchCondition
    {
        public MatchCondition(Autodesk.ProcessPower.DataObjects.PnPDatabase db)
        {
            m_prop = null;
            m_values = null;
            m_db = db;
        }

        public PnP3dPropNamePair Prop 
        {
            get { return m_prop; }
            set 
            {
                // The name is normalized with PnPIdent when assigned, so Prop.Name may differ from
                // the name passed in; PropName later strips any double quotes from it.
                m_prop = value;
                m_prop.SetNamePair(ToIdentString(value.Name), value.DisplayName);
            }
        }

        public List<string> Values 
        {
            get { return m_values; }
            set { m_values = value; }
        }

        public string PropName 
        {
            get { return m_prop.Name.Trim(new char[]{'"'}); }
        }

        private string ToIdentString(string srcStr)
        {
            PnPIdent ident = new PnPIdent(srcStr);
            return ident.ToString();
        }

        public void AddValue(string data)
        {
            // Values are kept in insertion order and exact duplicates are skipped with a
            // case-sensitive comparison, so "A" and "a" are both stored.
            if(null == m_values)
                m_values = new List<string>();

            if (m_values.Count == 0)
                m_values.Add(data);
            else
            {
                if(!m_values.Contains(data))
                    m_values.Add(data);
            }
        }

        public string ToQueryString()
        {
            if (null == m_values || m_values.Count == 0)
                return string.Format("E1.{0}=E2.{0}",m_prop.Name);

            StringBuilder sb = new StringBuilder();
            if(m_values.Count > 1)
                sb.Append("(");

            for(int i = 0; i < m_values.Count; i++)
            {
                if(i != 0)
                    sb.Append(" OR ");
                // An empty value, for example the default added by FromMatchString, becomes the
                // same equality used when there are no values.
                if (string.IsNullOrEmpty(m_values[i]))
                    sb.Append(string.Format("E1.{0}=E2.{0}",m_prop.Name));
                else
                {
                    // The value is split on parentheses, commas and spaces, so "(3, 4)" gives
                    // elements "3" and "4", and a string value containing spaces becomes several
                    // entries.
                    string[] elems = m_values[i].Split(new char[]{'(', ')', ',', ' '}, StringSplitOptions.RemoveEmptyEntries);
                    StringBuilder sbi = new StringBuilder();
                    for(int ei = 0; ei<elems.Length; ei++)
                    {
                        if (sbi.Length == 0)
                            sbi.Append("(");
                        else
                            sbi.Append(", ");

                        object obj = ToPropertyObjectType(PropName, elems[ei]);
                        // If any element cannot be converted to the column's type, the whole query
                        // is abandoned and an empty string is returned.
                        if (obj == null) return string.Empty;
                        sbi.Append(Autodesk.ProcessPower.DataObjects.PnPDatabase.ToSQLLiteral(obj));
                    }
                    sbi.Append(")");
                    // For Size with "(3, 4)" this gives "(E1.Size IN (l3, l4) AND E2.Size IN (l3,
                    // l4))", where l3 and l4 are the literals produced by ToSQLLiteral.
                    sb.Append(string.Format("(E1.{0} IN {1} AND E2.{0} IN {1})",m_prop.Name, sbi));
                }
            }

            if(m_values.Count > 1)
                sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// The first table that has the column decides the type. A column type outside the listed
        /// codes, a parse failure or no matching table all give null.
        /// </summary>
        private object ToPropertyObjectType(string propName, string value)
        {
            try
            {
                foreach (Autodesk.ProcessPower.DataObjects.PnPTable table in m_db.Tables)
                {
                    if (table.AllColumns.Contains(propName))
                    {
                        switch (System.Type.GetTypeCode(table.AllColumns[propName].ColumnType))
                        {
                            case System.TypeCode.Boolean:
                                return bool.Parse(value);
                            case System.TypeCode.Int16:
                                return System.Int16.Parse(value);
                            case System.TypeCode.UInt16:
                                return System.UInt16.Parse(value);
                            case System.TypeCode.Int32:
                                return System.Int32.Parse(value);
                            case System.TypeCode.UInt32:
                                return System.UInt32.Parse(value);
                            case System.TypeCode.Single:
                                return System.Single.Parse(value);
                            case System.TypeCode.Double:
                                return System.Double.Parse(value);
                            case System.TypeCode.String:
                                return value;
                        }
                        return null;
                    }
                }
            }
            catch { }
            return null;
        }

        public MatchString ToMatchString()
        {
            MatchString ms = new MatchString();
            // The stored name has its quotes stripped, and the values are written as "[a, b]", the
            // form FromMatchString reads back.
            ms.Names = new PnP3dPropNamePair(PropName, m_prop.DisplayName, string.Empty);
            if (m_values == null || m_values.Count == 0)
                return ms;
            ms.Append("[");
            for (int i = 0; i < m_values.Count; i++)
            {
                if (i != 0)
                    ms.Append(", ");
                ms.Append(m_values[i]);
            }
            ms.Append("]");
            return ms;
        }

        public double[] GetValueArray(string sValue)
        {
            if (Values == null || Values.Count == 0)
                return null;

            for (int i = 0; i < Values.Count; i++)
            {
                // The match is case-insensitive, unlike AddValue; the first match wins.
                if (0 == String.Compare(Values[i], sValue, StringComparison.OrdinalIgnoreCase))
                    return GetValueArray(i);
            }

            return null;
        }

        public double[] GetValueArray(int valueIndex)
        {
            if (Values == null || Values.Count <= valueIndex)
                return null;

            // "(3, 4)" becomes {3.0, 4.0}. If an entry fails to parse, parsing stops and that
            // entry and the ones after it stay 0 in the returned array.
            string[] valArr = Values[valueIndex].Trim(new char[] { '(', ')' })
                .Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double[] resArr = new double[valArr.Length];
            try
            {
                int idx = 0;
                foreach (string val in valArr)
                {
                    resArr[idx++] = Double.Parse(val);
                }
            }
            catch { }
            return resArr;
        }

        public static MatchCondition FromMatchString(MatchString ms, Autodesk.ProcessPower.DataObjects.PnPDatabase db, bool bAddDefaultValue = false)
        {
            string str = ms.ToString();
            if (str != string.Empty)
            {
                MatchCondition jm = new MatchCondition(db);
                int start = 0;
                bool valueBegin = false;
                bool bInArray = false;
                for (int i = 0; i < str.Length; i++)
                {
                    // Outside parentheses, a comma ends a value; inside "( )" it is kept, so "(3,
                    // 4)" stays one value. A comma before any '[' throws the parse error.
                    if (str[i] == ',')
                    {
                        if (valueBegin)
                        {
                            if (!bInArray)
                            {
                                string v = str.Substring(start, i - start);
                                jm.AddValue(v.Trim());
                                start = i + 1;
                            }
                        }
                        else
                            throw new Exception(LocalResources.IDS_JOINT_PARSE_ERROR);
                    }
                    else if (str[i] == '[')
                    {
                        valueBegin = true;
                        // Prop is assigned only once brackets open or at the end of the scan, so
                        // the setter's name normalization runs on ms.Names.
                        jm.Prop = ms.Names;
                        start = i + 1;
                    }
                    else if (str[i] == ']')
                    {
                        // For "Size[2, (3, 4)]" the comma after 2 adds "2", and this ']' adds "(3,
                        // 4)" and returns. Empty brackets "[]" add nothing and clear valueBegin
                        // instead.
                        if (valueBegin && i > start)
                        {
                            string v = str.Substring(start, i - start);
                            jm.AddValue(v.Trim());
                            if (bAddDefaultValue)
                                jm.AddValue(string.Empty);
                            return jm;
                        }
                        else
                        {
                            valueBegin = false;
                        }
                    }
                    else if(str[i] == '(')
                    {
                        bInArray = true;
                    }
                    else if (str[i] == ')')
                    {
                        bInArray = false;
                    }
                }
                // Reached when no non-empty bracket list was closed; any values added at commas
                // are kept, and no default value is appended.
                jm.Prop = ms.Names;
                return jm;
            }
            return null;
        }

        private PnP3dPropNamePair m_prop;
        private List<string> m_values;
        private Autodesk.ProcessPower.DataObjects.PnPDatabase m_db;
    }
}
