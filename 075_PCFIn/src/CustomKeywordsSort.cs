/*
 * Orders strings so that those containing more of a set of '|'-separated keywords come first,
 * matching no keyword is near the end, and matching only the first keyword is at the very end.
 * Without a keyword the order is plain ordinal. Matching ignores case because both the keywords
 * and the compared strings are lowercased.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PCFIn
{
    public class CustomKeywordsSort : IComparer<string>
    {
        private string mKeyword = string.Empty;

        public CustomKeywordsSort(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                mKeyword = keyword.ToLower();
            }
        }

        public int Compare(string x, string y)
        {
            // Ordinal result of x against y: the whole result when no keyword is set, and negated
            // (reverse ordinal) when both strings have the same factor.
            var strRes = string.Compare(x, y, StringComparison.Ordinal);
            if (string.IsNullOrEmpty(mKeyword) == false)
            {
                var keywords = mKeyword.Split('|');
                var xFactor = GetKeywordsFactor(keywords, x.ToLower());
                var yFactor = GetKeywordsFactor(keywords, y.ToLower());
                // The factor ranks are: exactly 1 last, then 0, then the rest in descending
                // factor. Example: for keywords "flange|weld", the strings "flange weld"(3), "weld
                // neck"(2), "pipe"(0) and "flange"(1) sort in that order.
                if (xFactor == 1 && yFactor != 1)
                {
                    return 1;
                }
                if (yFactor == 1 && xFactor != 1)
                {
                    return -1;
                }
                if (xFactor == 0 && yFactor != 0)
                {
                    return 1;
                }
                if (yFactor == 0 && xFactor != 0)
                {
                    return -1;
                }
                if (xFactor > yFactor)
                {
                    return -1;
                }
                if (xFactor < yFactor)
                {
                    return 1;
                }
                if (xFactor == yFactor)
                {
                    return -strRes;
                }
            }
            return strRes;
        }

        /// <summary>
        /// Sums each matched keyword's 1-based position, so "a|b|c" gives 2 for a string containing
        /// only "b" and 3 for one containing "a" and "b".
        /// </summary>
        private int GetKeywordsFactor(string[] keywords, string str)
        {
            int factorSum = 0;
            for (int i = 0; i < keywords.Length; i++)
            {
                if (str.Contains(keywords[i]))
                {
                    factorSum += i + 1;
                }
            }
            return factorSum;
        }
    }
}
