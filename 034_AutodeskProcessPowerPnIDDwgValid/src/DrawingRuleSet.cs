using System.Collections.Generic;
using System.Collections.Specialized;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    #region DrawingRuleSet

    /// <summary>
    /// DrawingRuleSet
    /// </summary>
    /// <remarks>
    /// This class provides a set of (drawing guid, rule guid) pairs
    /// of this implementation. This class can be instantiated
    /// just like a general purpose container. Add and Contains are
    /// common methods that are often used.
    /// </remarks>
    public sealed class DrawingRuleSet
    {
        #region members
        /// <summary>
        /// Default constructor
        /// </summary>
        public DrawingRuleSet()
        {
            // Pairs live in a HashSet, so a repeated pair is stored once. Equality compares both
            // strings exactly: ("A","R1") and ("a","R1") are two different pairs.
            m_items = new HashSet<KeyValuePair<string, string>>();
            // This keeps each rule guid once, in the order it was first added.
            m_ruleGuids = new StringCollection();
        }


        /// <summary>
        /// Collection with rule guids
        /// </summary>
        public StringCollection RuleGuids
        {
            // This returns the live collection. Adding to it directly does not add any pair.
            get { return m_ruleGuids; }
        }
        #endregion

        #region helper functions
        /// <summary>
        /// Method used to add a (target guid, rule guid) pair if it doesn't already exist
        /// </summary>
        /// <param name="targetGuid">target guid</param>
        /// <param name="ruleGuid">rule guid</param>
        public void Add(string targetGuid, string ruleGuid)
        {
            m_items.Add(new KeyValuePair<string, string>(targetGuid, ruleGuid));
            // This check keeps RuleGuids free of duplicates even when one rule is paired with many
            // targets.
            if (!m_ruleGuids.Contains(ruleGuid))
            {
                m_ruleGuids.Add(ruleGuid);
            }
        }

        /// <summary>
        /// Method used to add multiple (drawing guid, rule guid) pairs if they doesn't already exist
        /// </summary>
        /// <param name="drawingGuids">target drawing guids</param>
        /// <param name="ruleGuids">rule guids</param>
        public void AddDrawingRulePairs(StringCollection drawingGuids, StringCollection ruleGuids)
        {
            // Every drawing is paired with every rule. For example, 3 drawings and 2 rules give 6
            // pairs, minus any already present.
            foreach (string drawingGuid in drawingGuids)
            {
                foreach (string ruleGuid in ruleGuids)
                {
                    if (!Contains(drawingGuid, ruleGuid))
                    {
                        Add(drawingGuid, ruleGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Method used to clear the contents of the set
        /// </summary>
        public void Clear()
        {
            // Both are cleared together, so RuleGuids never lists a rule left over from cleared
            // pairs.
            m_items.Clear();
            m_ruleGuids.Clear();
        }

        /// <summary>
        /// Method used to determine if the set contains a specified pair
        /// </summary>
        /// <param name="targetGuid">target guid</param>
        /// <param name="ruleGuid">rule guid</param>
        /// <returns>true if the (target guid, rule guid) pair exists</returns>
        public bool Contains(string targetGuid, string ruleGuid)
        {
            return m_items.Contains(new KeyValuePair<string, string>(targetGuid, ruleGuid));
        }
        #endregion

        #region private members
        private HashSet<KeyValuePair<string, string>> m_items;
        private StringCollection m_ruleGuids;
        #endregion
    }
    #endregion
}
