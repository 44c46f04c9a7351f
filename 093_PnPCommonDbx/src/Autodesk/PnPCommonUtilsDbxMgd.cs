using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.PnPCommonDbx
{
    /// <summary>Common drawing-side helpers of the plant parts: wildcard matching and the drawing's plant variables.</summary>
    public static class PnPCommonUtilsDbxMgd
    {
        /// <summary>The dictionary, below Autodesk_PNP, that holds the drawing's plant variables (one Xrecord each).</summary>
        public const string VariablesDictionary = "PNP_VARIABLES";

        /// <summary>
        /// Whether the text matches the host's wildcard pattern: comma-separated alternatives, '*' any
        /// characters, '?' one, '#' a digit, '@' a letter, '.' a character neither letter nor digit,
        /// [...] / [~...] a set or not, '~' at the start negates, '`' takes the next character as is.
        /// </summary>
        public static bool wcMatchEx(string text, string pattern, bool ignoreCase)
        {
            if (text == null || pattern == null)
                return false;
            foreach (string alternative in pattern.Split(','))
            {
                bool negate = alternative.StartsWith("~");
                Regex regex = new Regex("^" + ToRegex(negate ? alternative.Substring(1) : alternative) + "$", ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
                if (regex.IsMatch(text) != negate)
                    return true;
            }
            return false;
        }

        /// <summary>Keeps a system variable's value in the drawing (an Xrecord of that name in its plant variables dictionary).</summary>
        public static void SetVarToPnPDictionary(Database db, string name, object value)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary root = GetOrAdd(tr, (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite), DictionaryUtils.RootDictionary);
                DBDictionary vars = GetOrAdd(tr, root, VariablesDictionary);
                Xrecord record;
                if (vars.Contains(name))
                {
                    record = (Xrecord)tr.GetObject(vars.GetAt(name), OpenMode.ForWrite);
                }
                else
                {
                    record = new Xrecord();
                    vars.SetAt(name, record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                DxfCode code = value is short ? DxfCode.Int16 : value is int ? DxfCode.Int32 : value is double ? DxfCode.Real : DxfCode.Text;
                record.Data = new ResultBuffer(new TypedValue((int)code, code == DxfCode.Text ? Convert.ToString(value) : value));
                tr.Commit();
            }
        }

        private static DBDictionary GetOrAdd(Transaction tr, DBDictionary owner, string name)
        {
            if (owner.Contains(name))
                return (DBDictionary)tr.GetObject(owner.GetAt(name), OpenMode.ForWrite);
            owner.UpgradeOpen();
            DBDictionary dict = new DBDictionary();
            owner.SetAt(name, dict);
            tr.AddNewlyCreatedDBObject(dict, true);
            return dict;
        }

        private static string ToRegex(string pattern)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                switch (c)
                {
                    case '`':
                        if (i + 1 < pattern.Length)
                            sb.Append(Regex.Escape(pattern[++i].ToString()));
                        break;
                    case '*': sb.Append(".*"); break;
                    case '?': sb.Append('.'); break;
                    case '#': sb.Append("[0-9]"); break;
                    case '@': sb.Append("[A-Za-z]"); break;
                    case '.': sb.Append("[^A-Za-z0-9]"); break;
                    case '[':
                        int end = pattern.IndexOf(']', i + 1);
                        if (end < 0)
                        {
                            sb.Append(Regex.Escape("["));
                            break;
                        }
                        string set = pattern.Substring(i + 1, end - i - 1);
                        sb.Append(set.StartsWith("~") ? "[^" + Regex.Escape(set.Substring(1)) + "]" : "[" + Regex.Escape(set) + "]");
                        i = end;
                        break;
                    default: sb.Append(Regex.Escape(c.ToString())); break;
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>Writes a color out as bytes and reads it back (the drawing file's form of a color).</summary>
    public static class mgColorUtils
    {
        /// <summary>Adds the color's bytes to bytes: method, color index (2 bytes, low first), red, green, blue.</summary>
        public static void serializeOutColor(Color color, ArrayList bytes)
        {
            bytes.Add((byte)color.ColorMethod);
            bytes.Add((byte)(color.ColorIndex & 0xFF));
            bytes.Add((byte)((color.ColorIndex >> 8) & 0xFF));
            bytes.Add(color.Red);
            bytes.Add(color.Green);
            bytes.Add(color.Blue);
        }

        /// <summary>Reads the color from the bytes serializeOutColor wrote.</summary>
        public static void serializeInColor(Color color, ArrayList bytes)
        {
            if (bytes.Count < 6)
                throw new ArgumentException("Not a serialized color.", "bytes");
            color.SetFrom((ColorMethod)(byte)bytes[0], (short)((byte)bytes[1] | ((byte)bytes[2] << 8)), (byte)bytes[3], (byte)bytes[4], (byte)bytes[5]);
        }
    }
}
