// Stand-in for the CAD host's prompt options and results (Autodesk.AutoCAD.EditorInput.Prompt*): what a prompt asks
// and what the answer was.
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        Modeless = 5027,
        Other = 5028,
        OK = 5100,
        Keyword = -5005,
        Cancel = -5002,
        Error = -5001,
    }

    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName)
        {
            GlobalName = globalName;
            LocalName = localName;
            DisplayName = displayName;
        }

        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> m_keywords = new List<Keyword>();

        public void Add(string globalAndLocalName) => Add(globalAndLocalName, globalAndLocalName, globalAndLocalName);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName);
        public void Add(string globalName, string localName, string displayName) => m_keywords.Add(new Keyword(globalName, localName, displayName));
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) =>
            m_keywords.Add(new Keyword(globalName, localName, displayName) { Visible = visible, Enabled = enabled });
        public void Clear() => m_keywords.Clear();
        public int Count => m_keywords.Count;
        public Keyword this[int index] => m_keywords[index];
        public string Default { get; set; }
        public string GetDisplayString(bool showNoDefault) => m_keywords.Count == 0 ? string.Empty : " [" + string.Join("/", m_keywords.Where(k => k.Visible).Select(k => k.DisplayName)) + "]";

        /// <summary>The global name of the keyword an answer matches: whole name or unambiguous start, any case.</summary>
        internal string Match(string answer)
        {
            if (string.IsNullOrEmpty(answer))
                return null;
            Keyword exact = m_keywords.FirstOrDefault(k => k.Enabled && (string.Equals(k.LocalName, answer, StringComparison.OrdinalIgnoreCase) || string.Equals(k.GlobalName, answer, StringComparison.OrdinalIgnoreCase)));
            if (exact != null)
                return exact.GlobalName;
            var starts = m_keywords.Where(k => k.Enabled && k.LocalName.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0].GlobalName : null;
        }

        public IEnumerator<Keyword> GetEnumerator() => m_keywords.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool IsReadOnly => false;

        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            Keywords.Clear();
            foreach (string keyword in globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Keywords.Add(keyword);
            AppendKeywordsToMessage = false;
        }

        internal virtual string Text => (Message ?? string.Empty) + (AppendKeywordsToMessage ? Keywords.GetDisplayString(true) : string.Empty);
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = string.Empty;
        public bool UseDefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public abstract class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
        public bool UseDefaultValue { get; set; }
    }

    public class PromptIntegerOptions : PromptNumericalOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public int DefaultValue { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        private readonly List<Type> m_allowed = new List<Type>();

        public PromptEntityOptions(string message) : base(message) { }
        public PromptEntityOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        internal string RejectMessage { get; private set; } = "Invalid selection.";
        public void SetRejectMessage(string message) => RejectMessage = message;
        /// <summary>
        /// exactMatch is ignored: Allows accepts the type and any type derived from it, whereas
        /// AutoCAD with exactMatch true accepts only that class. AutoCAD also throws when no reject
        /// message was set first; this stub does not.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => m_allowed.Add(type);
        internal bool Allows(DBObject obj) => m_allowed.Count == 0 || m_allowed.Any(t => t.IsInstanceOfType(obj));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
        public string MessageForRemoval { get; set; } = "Remove objects";
        public bool SingleOnly { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool AllowSubSelections { get; set; }
        public bool ForceSubSelections { get; set; }
        public bool SinglePickInSpace { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }

    public sealed class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, string text, int value) : base(status, text) { Value = value; }
        public int Value { get; }
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string text, double value) : base(status, text) { Value = value; }
        public double Value { get; }
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string text, Point3d value) : base(status, text) { Value = value; }
        public Point3d Value { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string text, ObjectId id, Point3d pickedPoint) : base(status, text)
        {
            ObjectId = id;
            PickedPoint = pickedPoint;
        }

        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public sealed class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public partial class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly List<ObjectId> m_ids;

        internal SelectionSet(IEnumerable<ObjectId> ids) { m_ids = ids.ToList(); }

        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);

        public int Count => m_ids.Count;
        public SelectedObject this[int index] => new SelectedObject(m_ids[index]);
        public ObjectId[] GetObjectIds() => m_ids.ToArray();
        internal void RemoveAt(int index) => m_ids.RemoveAt(index);
        public IEnumerator<SelectedObject> GetEnumerator() => m_ids.Select(id => new SelectedObject(id)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A DXF-code filter for selections: type (0), layer (8), block name (2); each value may list alternatives with commas and use * and ?.</summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] m_values;

        public SelectionFilter(TypedValue[] value) { m_values = value ?? new TypedValue[0]; }

        public TypedValue[] GetFilter() => m_values;

        internal bool Accepts(Entity entity)
        {
            foreach (TypedValue value in m_values)
            {
                string pattern = Convert.ToString(value.Value);
                // Codes other than 0, 8 and 2, including the -4 grouping operators such as <OR,
                // are skipped and so pass every entity; AutoCAD filters on all of them.
                switch (value.TypeCode)
                {
                    case 0:
                        if (!Matches(DxfTypeName(entity), pattern)) return false;
                        break;
                    case 8:
                        if (!Matches(entity.Layer, pattern)) return false;
                        break;
                    case 2:
                        if (!(entity is BlockReference reference) || !Matches(reference.Name, pattern)) return false;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Any other entity is named by its class name in upper case, which is not always the DXF
        /// name AutoCAD filters on: a class named Polyline gives POLYLINE, where AutoCAD filters a
        /// Polyline as LWPOLYLINE.
        /// </summary>
        internal static string DxfTypeName(Entity entity) => entity switch
        {
            BlockReference _ => "INSERT",
            AttributeReference _ => "ATTRIB",
            AttributeDefinition _ => "ATTDEF",
            DBText _ => "TEXT",
            _ => entity.GetType().Name.ToUpperInvariant(),
        };

        /// <summary>
        /// Only * and ? are wildcards here; AutoCAD's other wildcard characters, such as # and @,
        /// match only themselves. Example: "A*, B?" splits into A* and B?, so "b1" matches ^B.$
        /// ignoring case.
        /// </summary>
        private static bool Matches(string text, string pattern) =>
            pattern.Split(',').Any(p => System.Text.RegularExpressions.Regex.IsMatch(text ?? string.Empty,
                "^" + System.Text.RegularExpressions.Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase));
    }
}
