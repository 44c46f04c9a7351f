/*
 * Translates joint match rules between three forms: MatchString entries, MatchCondition objects
 * and a query string that compares two rows named E1 and E2. MatchConditionList holds the
 * conditions. Its ToQueryString joins each condition's query with AND, and ToMatchStrings and
 * FromMatchStrings convert to and from MatchStrings. MatchConditionUtils runs the reverse path. It
 * parses a query with PnPQryParser and walks the tree recursively. Each property reference is
 * merged into one condition per column name, and that list feeds the display text and the rebuilt
 * MatchStrings.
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
    /// Ordered collection of conditions that can be enumerated with foreach; conditions are stored
    /// by reference, so edits made through MatchConditions or the enumerator change the list's
    /// contents.
    /// </summary>
    public class MatchConditionList : System.Collections.IEnumerable
    {
        public MatchConditionList(){ m_lstMatch = new List<MatchCondition>();}

        public List<MatchCondition> MatchConditions
        {
            get { return m_lstMatch; }
        }


        public int Count { get { return m_lstMatch.Count; } }

        public void Add(MatchCondition match)
        {
            // Nulls are dropped here, which is how FromMatchStrings skips entries whose text is
            // empty (MatchCondition.FromMatchString returns null for those).
            if(null != match)
                m_lstMatch.Add(match);
        }

        public string ToQueryString()
        {
            // An empty list yields an empty string rather than a query, so callers must treat ""
            // as no condition.
            if (null == m_lstMatch || m_lstMatch.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach (MatchCondition match in m_lstMatch)
            {
                // The separator goes only between conditions, so conditions A and B give "A AND
                // B"; each part brings its own parentheses when it has several alternatives.
                if(sb.Length != 0)
                    sb.Append(" AND ");
                sb.Append(match.ToQueryString());
            }
            return sb.ToString();
        }

        public MatchStrings ToMatchStrings()
        {
            MatchStrings ms = new MatchStrings();
            if (null == m_lstMatch || m_lstMatch.Count == 0)
                return ms;
            foreach (MatchCondition match in m_lstMatch)
            {
                ms.Add(match.ToMatchString());
            }
            return ms;
        }

        public static MatchConditionList FromMatchStrings(MatchStrings mslist,Autodesk.ProcessPower.DataObjects.PnPDatabase db, bool bAddDefaultValue = false)
        {
            // Returns null instead of an empty list for null or empty input, which
            // ComposeMatchQueryString checks for.
            if(null == mslist || mslist.Count == 0) return null;
            MatchConditionList matchlist = new MatchConditionList();
            foreach(MatchString ms in mslist)
            {
                MatchCondition match = MatchCondition.FromMatchString(ms, db, bAddDefaultValue);
                matchlist.Add(match);
            }
            return matchlist;
        }

        // Declare the IEnumerator getter that's
        // required for IEnumerable.
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return m_lstMatch.GetEnumerator();
        }

        private List<MatchCondition> m_lstMatch;
    }

    public class MatchConditionUtils
    {
        public static string ComposeMatchQueryString(MatchStrings sInput, PnPDatabase db)
        {
            if (null == sInput) return string.Empty;

            // The true flag adds an empty value after each bracketed value list, and ToQueryString
            // turns that empty value into an E1.x=E2.x alternative. For example, "[2]" becomes
            // "(E1.x IN (...) AND E2.x IN (...)) OR E1.x=E2.x" inside parentheses.
            MatchConditionList lstMatch = MatchConditionList.FromMatchStrings(sInput, db, true);

            if (null == lstMatch) return string.Empty;

            return lstMatch.ToQueryString();
        }

        public static string ComposeMatchDisplayTextFromQueryString(string sQueryString, PnPDatabase db, out MatchStrings mslist)
        {
            mslist = null;
            // The out list stays null whenever the parse fails or finds no conditions, and the
            // method then returns an empty string.
            MatchConditionList lstMatch = GetMatchConditionListFromQueryString(sQueryString, db);
            if (null == lstMatch || lstMatch.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            mslist = new MatchStrings();
            foreach (MatchCondition match in lstMatch)
            {
                mslist.Add(match.ToMatchString());
                if (sb.Length > 0)
                    sb.Append(", ");
                // Builds text such as "Size[2, (3, 4)], Schedule": each condition's display name,
                // followed by its values in brackets only when it has any.
                sb.Append(match.Prop.DisplayName);
                if (match.Values != null && match.Values.Count != 0)
                {
                    bool bAppend = false;
                    sb.Append("[");
                    foreach (string value in match.Values)
                    {
                        if(bAppend)
                            sb.Append(", ");
                        sb.Append(value);
                        bAppend = true;
                    }
                    sb.Append("]");
                }
            }
            return sb.ToString();
        }

        public static MatchConditionList GetMatchConditionListFromQueryString(string sQuery, PnPDatabase db)
        {
            if (string.IsNullOrEmpty(sQuery))
                return null;
            MatchConditionList lstMatch = new MatchConditionList();
            // Any exception from the parser or from DecomposeQueryString, including the parse
            // error thrown for unsupported nodes, makes the whole result null, never a partial
            // list.
            try
            {
                PnPQryParser parser = new PnPQryParser();
                PnPQryNode qryNode = parser.ParseCondition(sQuery);
                DecomposeQueryString(lstMatch, qryNode, db);
            }
            catch (Exception) { return null; }

            return lstMatch;
        }

        /// <summary>
        /// Accepts only equality, AND, OR and IN nodes, and adds to lstMatch as it recurses. Every
        /// other node shape ends in the parse-error exception at the bottom.
        /// </summary>
        private static void DecomposeQueryString(MatchConditionList lstMatch, PnPQryNode node, PnPDatabase db)
        {
            if (node.Type() == EQryNodeType.EQnEQ)
            {
                PnPQryEq eq = (node as PnPQryCompare) as PnPQryEq;
                PnPQryObjectRef ref1 = eq.Left as PnPQryObjectRef;
                if (null != ref1)
                {
                    // Comparing two references records the column with no value; FindProperty
                    // creates it with Values null, which means plain equality.
                    if (eq.Right is PnPQryObjectRef)
                    {
                        MatchCondition match = FindProperty(lstMatch, ref1.Name.Name.ToString(), db);
                        return;
                    }
                    else if (eq.Right is PnPQryLiteral)
                    {
                        // A literal on the right becomes one value of that column's condition;
                        // AddValue ignores it if the same text is already stored.
                        PnPQryLiteral literal =  eq.Right as PnPQryLiteral;
                        MatchCondition match = FindProperty(lstMatch, ref1.Name.Name.ToString(), db);
                        match.AddValue(literal.Data.ToString());
                        return;
                    }
                    else
                        throw new Exception(LocalResources.IDS_JOINT_PARSE_ERROR);
                }
            }
            else if (node.Type() == EQryNodeType.EQnAnd || node.Type() == EQryNodeType.EQnOr)
            {
                // AND and OR are treated alike: both sides are walked and their columns merged
                // into the same flat list, so the tree's grouping is not kept.
                if (node.Type() == EQryNodeType.EQnAnd)
                {
                    PnPQryAnd and = node as PnPQryAnd;
                    if (null != and)
                    {
                        DecomposeQueryString(lstMatch, and.Left, db);
                        DecomposeQueryString(lstMatch, and.Right, db);
                    }
                }
                else
                {
                    PnPQryOr or = node as PnPQryOr;
                    if (null != or)
                    {
                        DecomposeQueryString(lstMatch, or.Left, db);
                        DecomposeQueryString(lstMatch, or.Right, db);
                    }
                }
                return;
            }
            else if (node.Type() == EQryNodeType.EQnIn)
            {
                PnPQryIn qryIn = node as PnPQryIn;
                if (null != qryIn)
                {
                    PnPQryObjectRef refLeft = qryIn.Left as PnPQryObjectRef;
                    PnPQryValExprList exprList = qryIn.Right as PnPQryValExprList;
                    if (null != refLeft && null != exprList && exprList.Size != 0)
                    {
                        MatchCondition match = FindProperty(lstMatch, refLeft.Name.Name.ToString(), db);
                        // The IN list is rebuilt as one value string such as "(3, 4)". Because sb
                        // starts as "(" with length 1, the separator is added only before the
                        // second and later literals. A non-literal entry aborts with the parse
                        // error.
                        StringBuilder sb = new StringBuilder("(");
                        foreach (Object expr in exprList.Values)
                        {
                            PnPQryLiteral literal = expr as PnPQryLiteral;
                            if (null == literal) 
                                throw new Exception(LocalResources.IDS_JOINT_PARSE_ERROR);
                            if (sb.Length != 1) 
                                sb.Append(", ");
                            sb.Append(literal.Data);
                        }
                        sb.Append(")");
                        match.AddValue(sb.ToString());
                        return;
                    }
                }
            }
            // Reached by an equality whose left side is not an object reference, by an IN with the
            // wrong operand types or an empty list, and by any other node type.
            throw new Exception(LocalResources.IDS_JOINT_PARSE_ERROR);
        }

        private static MatchCondition FindProperty(MatchConditionList lstMatch, string property, PnPDatabase db)
        {
            // Double quotes are stripped before the case-insensitive comparison with PropName,
            // which also strips them, so "Size" and size resolve to the same condition.
            property = property.Trim(new char[] { '"' });
            // The empty-list branch and the search-miss branch both create a condition with Values
            // null and append it.
            if (0 == lstMatch.Count)
            {
                MatchCondition  match = new MatchCondition(db);
                match.Prop = new PnP3dPropNamePair(property);
                match.Values = null;
                lstMatch.Add(match);
                return match;
            }
            else
            {
                foreach (MatchCondition match in lstMatch)
                {
                    if (String.Compare(match.PropName, property, StringComparison.OrdinalIgnoreCase) == 0)
                        return match;
                }
                MatchCondition matchnew = new MatchCondition(db);
                matchnew.Prop = new PnP3dPropNamePair(property);
                matchnew.Values = null;
                lstMatch.Add(matchnew);
                return matchnew;
            }
        }


    }
}
