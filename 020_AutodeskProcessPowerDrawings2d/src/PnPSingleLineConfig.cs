/*
 * Decides whether a model part of an ortho view is drawn single line and saves that choice as
 * text. MatchConfig tries the criteria in a fixed order and returns true on the first one that
 * matches, so the criteria combine as "any of". The part type, size and line number come from
 * PartField, which opens the part's drawing and reads the part's extended data by position.
 * ToLines writes each criterion as one prefixed line, and FromLines reads those lines back through
 * the same Add methods, so duplicates are dropped again on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.Drawings2d
{
    /// <summary>
    /// Which piping of an ortho view is drawn single line: all piping, or the parts of some line numbers, sizes
    /// (ranges Item1..Item2), property values ("Table.Column" = value) and picked parts. Kept with the view as lines
    /// of text (see ToLines/FromLines).
    /// </summary>
    public class PnPSingleLineConfig
    {
        /// <summary>
        /// Application name of the extended data that PartField reads; the field indexes 1, 2 and 4
        /// refer to positions in that data.
        /// </summary>
        private const string PartApplication = "AcPp3dPart";

        public bool AllPiping { get; set; }
        public HashSet<string> LineNumbers { get; set; } = new HashSet<string>();
        public List<Tuple<double, double>> Sizes { get; set; } = new List<Tuple<double, double>>();
        public Dictionary<string, List<string>> Properties { get; set; } = new Dictionary<string, List<string>>();
        public HashSet<MdObjectId> Selection { get; set; } = new HashSet<MdObjectId>();

        public void Clear()
        {
            AllPiping = false;
            LineNumbers.Clear();
            Sizes.Clear();
            Properties.Clear();
            Selection.Clear();
        }

        public bool IsEmpty() => !AllPiping && !HasLineNumbers() && !HasSizes() && !HasProperties() && !HasSelection();
        public bool HasLineNumbers() => LineNumbers.Count > 0;
        public bool HasSizes() => Sizes.Count > 0;
        /// <summary>
        /// A property name only counts once it has at least one value, so a name mapped to an empty
        /// list does not make the configuration non-empty.
        /// </summary>
        public bool HasProperties() => Properties.Any(p => p.Value.Count > 0);
        public bool HasSelection() => Selection.Count > 0;
        public bool HasProperty(string name, string value) => Properties.TryGetValue(name, out List<string> values) && values.Contains(value);

        public void AddLineNumber(string lineNumber) => LineNumbers.Add(lineNumber);
        public void RemoveLineNumber(string lineNumber) => LineNumbers.Remove(lineNumber);

        /// <summary>
        /// Tuple equality compares the two values, so adding (2, 4) twice keeps one entry; (4, 2)
        /// is kept as a separate entry but covers the same range in MatchConfig.
        /// </summary>
        public void AddSize(Tuple<double, double> size)
        {
            if (!Sizes.Contains(size))
                Sizes.Add(size);
        }

        public void RemoveSize(Tuple<double, double> size) => Sizes.Remove(size);

        public void AddPropery(string name, string value)
        {
            if (!Properties.TryGetValue(name, out List<string> values))
                Properties[name] = values = new List<string>();
            if (!values.Contains(value))
                values.Add(value);
        }

        public void RemoveProperty(string name) => Properties.Remove(name);

        public void AddSelection(IEnumerable<MdObjectId> ids) => Selection.UnionWith(ids);
        public void RemoveSelection(IEnumerable<MdObjectId> ids) => Selection.ExceptWith(ids);

        /// <summary>Whether the model part is drawn single line by this configuration.</summary>
        public bool MatchConfig(MdObjectId id)
        {
            // With all piping chosen, only the part-type test decides: the other criteria,
            // including picked parts, are not consulted.
            if (AllPiping)
                return IsSingleLineClass(id);
            if (Selection.Contains(id))
                return true;
            // A part with no tag is looked up as the empty string, so it matches only when an
            // empty line number has been added.
            if (HasLineNumbers() && LineNumbers.Contains(GetLineNumberTag(id) ?? string.Empty))
                return true;
            if (HasSizes())
            {
                double size = PartSize(id);
                // Ranges are inclusive with a 1e-9 margin, and either order works: a part of size
                // 4 matches (6, 2) because Min gives 2 and Max gives 6. A size that cannot be read
                // (NaN) matches no range.
                if (!double.IsNaN(size) && Sizes.Any(s => size >= Math.Min(s.Item1, s.Item2) - 1e-9 && size <= Math.Max(s.Item1, s.Item2) + 1e-9))
                    return true;
            }
            if (HasProperties())
            {
                Project project = id.GetProject();
                // -1 stands for "no project or no data links"; only positive row ids are looked
                // up.
                int rowId = project == null || project.DataLinksManager == null ? -1 : project.DataLinksManager.FindAcPpRowId(id.PrjObjectId);
                if (rowId > 0)
                {
                    foreach (KeyValuePair<string, List<string>> property in Properties)
                    {
                        // A "Table.Column" key is reduced to the text after its last dot, for
                        // example "A.B.Size" becomes "Size". Only the first returned value is
                        // compared, as an exact string, and one matching property is enough.
                        string column = property.Key.Contains(".") ? property.Key.Substring(property.Key.LastIndexOf('.') + 1) : property.Key;
                        StringCollection values = project.DataLinksManager.GetProperties(rowId, new StringCollection { column }, false);
                        if (values.Count > 0 && property.Value.Contains(values[0]))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Piping parts (objects carrying the 3D part data) can be drawn single line.</summary>
        public static bool IsSingleLineClass(MdObjectId id)
        {
            return PartField(id, 1) != null;
        }

        /// <summary>The part's line number tag; null when it has none.</summary>
        public static string GetLineNumberTag(MdObjectId id)
        {
            string tag = PartField(id, 4);
            return string.IsNullOrEmpty(tag) ? null : tag;
        }

        private static double PartSize(MdObjectId id)
        {
            string size = PartField(id, 2);
            // Keeps the leading digits and dots of the size text: "6\"" gives 6 and "1.5 in" gives
            // 1.5, while "DN50" gives an empty string and so NaN.
            string number = new string((size ?? string.Empty).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
        }

        /// <summary>A field of the model object's part data (1 part type, 2 size, 4 line number); null when it is no part.</summary>
        private static string PartField(MdObjectId id, int index)
        {
            bool close = false;
            // When close comes back true the database belongs to this method, and the finally
            // block disposes it on every path.
            Database db = id.GetDatabase(true, ref close);
            if (db == null)
                return null;
            try
            {
                // A handle that is not found in the database is treated the same as an object that
                // is not a part.
                if (!db.TryGetObjectId(new Handle(id.DbHandle), out ObjectId objectId))
                    return null;
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    DBObject obj = tr.GetObject(objectId, OpenMode.ForRead);
                    ResultBuffer data = obj.GetXDataForApplication(PartApplication);
                    TypedValue[] values = data == null ? new TypedValue[0] : data.AsArray();
                    // An object without this application's data, or with too few fields, gives
                    // null. That null is what IsSingleLineClass reads as "not a part".
                    return values.Length > index ? Convert.ToString(values[index].Value, CultureInfo.InvariantCulture) : null;
                }
            }
            finally
            {
                if (close)
                    db.Dispose();
            }
        }

        /// <summary>The configuration as lines of text: "ALL", "L|tag", "S|a|b", "P|name|value", "M|handle|dbId|part|file".</summary>
        public List<string> ToLines()
        {
            List<string> lines = new List<string>();
            if (AllPiping)
                lines.Add("ALL");
            lines.AddRange(LineNumbers.Select(l => "L|" + l));
            // The "R" format with the invariant culture writes doubles that FromLines parses back
            // to the same values.
            lines.AddRange(Sizes.Select(s => string.Format(CultureInfo.InvariantCulture, "S|{0:R}|{1:R}", s.Item1, s.Item2)));
            lines.AddRange(Properties.SelectMany(p => p.Value.Select(v => "P|" + p.Key + "|" + v)));
            // The transform of a picked part is not written; FromLines rebuilds picked parts with
            // the identity transform.
            lines.AddRange(Selection.Select(m => string.Format(CultureInfo.InvariantCulture, "M|{0}|{1}|{2}|{3}", m.DbHandle, m.DbId, m.PrjName, m.NonPrjDwg)));
            return lines;
        }

        public static PnPSingleLineConfig FromLines(IEnumerable<string> lines)
        {
            PnPSingleLineConfig config = new PnPSingleLineConfig();
            foreach (string line in lines)
            {
                string[] parts = line.Split('|');
                // Lines with an unknown prefix, blank lines included, are skipped without error.
                switch (parts[0])
                {
                    case "ALL": config.AllPiping = true; break;
                    case "L": config.AddLineNumber(parts[1]); break;
                    case "S": config.AddSize(new Tuple<double, double>(double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture))); break;
                    case "P": config.AddPropery(parts[1], parts[2]); break;
                    case "M":
                        // Picked parts are added to the set directly; the set drops an id that is
                        // already present.
                        config.Selection.Add(new MdObjectId { DbHandle = long.Parse(parts[1], CultureInfo.InvariantCulture), DbId = int.Parse(parts[2], CultureInfo.InvariantCulture), PrjName = parts[3], NonPrjDwg = parts[4], Xform = Autodesk.AutoCAD.Geometry.Matrix3d.Identity });
                        break;
                }
            }
            return config;
        }
    }
}
