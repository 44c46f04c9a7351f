/*
 * Turns condition text into a tree of nodes and writes a tree back as SQL. PnPQryParser descends
 * recursively over a text and a position that ParseCondition resets, each level handling the next
 * tighter-binding construct: OR, then AND, then NOT, parentheses or one comparison, then operands.
 * Binary nodes hold Left and Right, a NOT holds one Child, and the leaves are literals and
 * property references; ToSQLString walks the tree and leaves the spelling of names and literals to
 * a PnPSQLFormatter.
 */
using System.Globalization;
using System.Text;

namespace Autodesk.ProcessPower.DataObjects.Expression
{
    /// <summary>The kinds of node a parsed condition is made of.</summary>
    public enum EQryNodeType
    {
        ENode_Or,
        ENode_And,
        ENode_Not,
        ENode_Eq,
        ENode_Ne,
        ENode_Gt,
        ENode_Lt,
        ENode_Ge,
        ENode_Le,
        ENode_Like,
        ENode_Literal,
        ENode_ObjectRef,
        // the names the joint dialogs (074) test nodes by
        eQryAnd = ENode_And,
        eQryEq = ENode_Eq
    }

    /// <summary>Writes a parsed condition back as SQL text.</summary>
    public class PnPSQLFormatter
    {
        public virtual string FormatName(string name)
        {
            // Only a name containing a space is wrapped in double quotes, as it stands: Line
            // Number gives "Line Number", while Tag stays Tag.
            return name.IndexOf(' ') >= 0 ? "\"" + name + "\"" : name;
        }

        public virtual string FormatLiteral(object data)
        {
            // Strings are single-quoted with inner quotes doubled, so it's becomes 'it''s';
            // anything else, such as the parser's doubles, is written in the invariant culture, so
            // 2.5 stays 2.5 on any locale and 3.0 prints as 3.
            if (data is string s)
                return "'" + s.Replace("'", "''") + "'";
            return System.Convert.ToString(data, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A node of a condition parsed by <see cref="PnPQryParser.ParseCondition"/>.</summary>
    public abstract class PnPQryNode
    {
        public abstract EQryNodeType Type();

        public abstract string ToSQLString(PnPSQLFormatter formatter);
    }

    /// <summary>A binary node: Left and Right operands.</summary>
    public abstract class PnPQryBinary : PnPQryNode
    {
        private readonly EQryNodeType m_type;
        private readonly string m_operator;

        protected PnPQryBinary(EQryNodeType type, string op, PnPQryNode left, PnPQryNode right)
        {
            m_type = type;
            m_operator = op;
            Left = left;
            Right = right;
        }

        public PnPQryNode Left { get; set; }
        public PnPQryNode Right { get; set; }

        public override EQryNodeType Type() { return m_type; }

        public override string ToSQLString(PnPSQLFormatter formatter)
        {
            // Adds no parentheses, so grouping survives only where PnPQryOr and PnPQryNot add
            // them.
            return Left.ToSQLString(formatter) + " " + m_operator + " " + Right.ToSQLString(formatter);
        }
    }

    public class PnPQryOr : PnPQryBinary
    {
        public PnPQryOr(PnPQryNode left, PnPQryNode right) : base(EQryNodeType.ENode_Or, "OR", left, right) { }

        public override string ToSQLString(PnPSQLFormatter formatter)
        {
            // Parenthesised so an OR under an AND keeps its grouping: (a = 1 OR b = 2) AND c = 3
            // parses to an AND whose Left is this OR, and prints back with the same parentheses.
            return "(" + base.ToSQLString(formatter) + ")";
        }
    }

    public class PnPQryAnd : PnPQryBinary
    {
        public PnPQryAnd(PnPQryNode left, PnPQryNode right) : base(EQryNodeType.ENode_And, "AND", left, right) { }
    }

    /// <summary>A comparison (=, &lt;&gt;, &gt;, &lt;, &gt;=, &lt;=).</summary>
    public class PnPQryCompare : PnPQryBinary
    {
        public PnPQryCompare(EQryNodeType type, string op, PnPQryNode left, PnPQryNode right) : base(type, op, left, right) { }
    }

    public class PnPQryLike : PnPQryBinary
    {
        public PnPQryLike(PnPQryNode left, PnPQryNode right) : base(EQryNodeType.ENode_Like, "LIKE", left, right) { }
    }

    public class PnPQryNot : PnPQryNode
    {
        public PnPQryNot(PnPQryNode child) { Child = child; }

        public PnPQryNode Child { get; }

        public override EQryNodeType Type() { return EQryNodeType.ENode_Not; }

        public override string ToSQLString(PnPSQLFormatter formatter)
        {
            return "NOT (" + Child.ToSQLString(formatter) + ")";
        }
    }

    /// <summary>A literal value: a string or a number.</summary>
    public class PnPQryLiteral : PnPQryNode
    {
        public PnPQryLiteral(object data) { Data = data; }

        public object Data { get; }

        public override EQryNodeType Type() { return EQryNodeType.ENode_Literal; }

        public override string ToSQLString(PnPSQLFormatter formatter) { return formatter.FormatLiteral(Data); }
    }

    /// <summary>A property name.</summary>
    public class PnPQryName
    {
        public PnPQryName(string name) { Name = name; }

        public string Name { get; }

        public override string ToString() { return Name; }
    }

    /// <summary>A reference to a property of the object the condition is tested on.</summary>
    public class PnPQryObjectRef : PnPQryNode
    {
        public PnPQryObjectRef(string name) { Name = new PnPQryName(name); }

        public PnPQryName Name { get; }

        public override EQryNodeType Type() { return EQryNodeType.ENode_ObjectRef; }

        public override string ToSQLString(PnPSQLFormatter formatter) { return formatter.FormatName(Name.Name); }
    }

    public partial class PnPQryParser
    {
        /// <summary>
        /// Parses a condition: comparisons (= &lt;&gt; != &gt; &lt; &gt;= &lt;=) and LIKE between property names and
        /// literals, joined by AND, OR and NOT with parentheses; AND binds tighter than OR, both associate to the left.
        /// Throws PnPExpressionException at the first syntax error.
        /// </summary>
        public PnPQryNode ParseCondition(string condition)
        {
            // A null condition counts as empty and is rejected at index 0; resetting the position
            // lets one parser take several conditions in turn.
            m_text = condition ?? string.Empty;
            m_position = 0;
            SkipWhiteSpace();
            if (m_position == m_text.Length)
                throw new PnPExpressionException("Empty condition", m_position);
            PnPQryNode node = ParseOr();
            SkipWhiteSpace();
            // Text left after a whole condition is an error: in a = 1 b the parse stops before b
            // and throws at index 6.
            if (m_position < m_text.Length)
                throw new PnPExpressionException("Unexpected '" + m_text[m_position] + "'", m_position);
            return node;
        }

        private PnPQryNode ParseOr()
        {
            PnPQryNode node = ParseAnd();
            // Loops rather than recursing, so ORs associate to the left: a OR b OR c becomes
            // Or(Or(a, b), c); each side comes from ParseAnd, which makes AND bind tighter.
            while (TakeKeyword("OR"))
                node = new PnPQryOr(node, ParseAnd());
            return node;
        }

        private PnPQryNode ParseAnd()
        {
            PnPQryNode node = ParseNot();
            while (TakeKeyword("AND"))
                node = new PnPQryAnd(node, ParseNot());
            return node;
        }

        private PnPQryNode ParseNot()
        {
            // NOT recurses into itself, so it covers one comparison or parenthesised group and
            // binds tighter than AND: NOT a = 1 AND b = 2 negates only the first comparison.
            if (TakeKeyword("NOT"))
                return new PnPQryNot(ParseNot());
            SkipWhiteSpace();
            if (m_position < m_text.Length && m_text[m_position] == '(')
            {
                m_position++;
                // The group returns its inner node with no node of its own, and a group cannot be
                // a comparison's operand, so (a) = 1 fails with Comparison expected at index 2.
                PnPQryNode inner = ParseOr();
                SkipWhiteSpace();
                if (m_position >= m_text.Length || m_text[m_position] != ')')
                    throw new PnPExpressionException("')' expected", m_position);
                m_position++;
                return inner;
            }
            PnPQryNode left = ParseConditionOperand();
            if (TakeKeyword("LIKE"))
                return new PnPQryLike(left, ParseConditionOperand());
            SkipWhiteSpace();
            // Two-character operators are tried first, so >= is not read as > followed by an
            // operand starting with =.
            foreach (var op in new[] { ">=", "<=", "<>", "!=", "=", ">", "<" })
            {
                if (string.CompareOrdinal(m_text, m_position, op, 0, op.Length) != 0)
                    continue;
                m_position += op.Length;
                EQryNodeType type = op == "=" ? EQryNodeType.ENode_Eq : op == ">" ? EQryNodeType.ENode_Gt
                    : op == "<" ? EQryNodeType.ENode_Lt : op == ">=" ? EQryNodeType.ENode_Ge
                    : op == "<=" ? EQryNodeType.ENode_Le : EQryNodeType.ENode_Ne;
                if (type == EQryNodeType.ENode_Eq)
                    return new PnPQryEq(left, ParseConditionOperand());
                // Both <> and != fall through to ENode_Ne, and != is written back as <>, so a != 1
                // prints as a <> 1.
                return new PnPQryCompare(type, op == "!=" ? "<>" : op, left, ParseConditionOperand());
            }
            throw new PnPExpressionException("Comparison expected", m_position);
        }

        private PnPQryNode ParseConditionOperand()
        {
            SkipWhiteSpace();
            if (m_position >= m_text.Length)
                throw new PnPExpressionException("Operand expected", m_position);
            char c = m_text[m_position];
            // Single quotes make a string literal and double quotes a property name; inside
            // either, the quote doubled stands for one, so 'it''s' reads it's.
            if (c == '\'' || c == '"')
            {
                var sb = new StringBuilder();
                m_position++;
                while (true)
                {
                    if (m_position >= m_text.Length)
                        throw new PnPExpressionException("Unclosed quote", m_position);
                    if (m_text[m_position] == c)
                    {
                        if (m_position + 1 < m_text.Length && m_text[m_position + 1] == c)
                        {
                            sb.Append(c);
                            m_position += 2;
                            continue;
                        }
                        m_position++;
                        break;
                    }
                    sb.Append(m_text[m_position++]);
                }
                return c == '\'' ? (PnPQryNode)new PnPQryLiteral(sb.ToString()) : new PnPQryObjectRef(sb.ToString());
            }
            int start = m_position;
            // A bare word takes letters, digits, underscores and dots, and hyphens only after its
            // first character when it starts with a letter: Line-No stays one name, -5 is no
            // operand, and 5-3 stops before the hyphen.
            while (m_position < m_text.Length && (char.IsLetterOrDigit(m_text[m_position]) || m_text[m_position] == '_' || m_text[m_position] == '.' || m_text[m_position] == '-' && m_position > start && char.IsLetter(m_text[start])))
                m_position++;
            if (m_position == start)
                throw new PnPExpressionException("Operand expected", m_position);
            string word = m_text.Substring(start, m_position - start);
            double number;
            // A word that parses as an invariant-culture number becomes a double literal, exponent
            // allowed, so 1e3 gives 1000; any other word, such as 2a, is a property reference.
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return new PnPQryLiteral(number);
            return new PnPQryObjectRef(word);
        }

        private bool TakeKeyword(string keyword)
        {
            SkipWhiteSpace();
            int end = m_position + keyword.Length;
            // Matching ignores case, so or and Or work as OR; a keyword that would run past the
            // end of the text cannot match.
            if (end > m_text.Length || string.Compare(m_text, m_position, keyword, 0, keyword.Length, System.StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            // The keyword must end at a word boundary, so names like Notes or Order are not taken
            // as NOT or OR.
            if (end < m_text.Length && (char.IsLetterOrDigit(m_text[end]) || m_text[end] == '_'))
                return false;
            m_position = end;
            return true;
        }
    }
}
