using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>Which of a merger's two sources a merge writes into.</summary>
    public enum CompareTarget
    {
        PARTSOURCE_ONE,
        PARTSOURCE_TWO
    }

    /// <summary>A column whose value differs between a part of the first source and its match in the second.</summary>
    public class ColumnValueDifference
    {
        public ColumnValueDifference(int partId1, int partId2, string columnName, object value1, object value2)
        {
            PartId1 = partId1;
            PartId2 = partId2;
            ColumnName = columnName;
            Value1 = value1;
            Value2 = value2;
        }

        public int PartId1 { get; private set; }
        public int PartId2 { get; private set; }
        public string ColumnName { get; private set; }
        public object Value1 { get; private set; }
        public object Value2 { get; private set; }
    }

    /// <summary>
    /// Parts of a repository's class to compare: those of the given row ids (PartIds) and passing the filter
    /// (PartsFilter), each known by its key column's value, compared on the given columns.
    /// </summary>
    public class RepositoryPartsSource
    {
        public RepositoryPartsSource(PartsRepository.PartsRepository repository, string className, string keyColumn, bool isCatalog, StringCollection columns)
        {
            Repository = repository;
            ClassName = className;
            KeyColumn = keyColumn;
            IsCatalog = isCatalog;
            Columns = columns ?? new StringCollection();
        }

        public PartsRepository.PartsRepository Repository { get; private set; }
        public string ClassName { get; private set; }
        public string KeyColumn { get; private set; }
        public bool IsCatalog { get; private set; }
        public StringCollection Columns { get; private set; }
        public PnPRowIdArray PartIds { get; set; }
        public string PartsFilter { get; set; }

        /// <summary>The source's parts by their key value (parts without one are left out; the first of a key is kept).</summary>
        public Dictionary<string, Part> PartsByKey()
        {
            Dictionary<string, Part> parts = new Dictionary<string, Part>(StringComparer.OrdinalIgnoreCase);
            if (!Repository.PartTypeExists(ClassName))
                return parts;
            HashSet<int> ids = PartIds == null ? null : new HashSet<int>(PartIds);
            foreach (Part part in Repository.SelectParts(ClassName, string.IsNullOrEmpty(PartsFilter) ? null : PartsFilter))
            {
                if (ids != null && !ids.Contains(part.RowId) || !part.PropertyNames.Contains(KeyColumn))
                    continue;
                string key = Convert.ToString(part[KeyColumn]);
                if (!string.IsNullOrEmpty(key) && !parts.ContainsKey(key))
                    parts.Add(key, part);
            }
            return parts;
        }
    }

    /// <summary>
    /// Compares the parts of two sources matched by key (a spec part and the catalog part it was made from) on the
    /// columns both sources compare, and writes the other source's values into the target source's parts.
    /// </summary>
    public class PartsMerger
    {
        private readonly RepositoryPartsSource m_source1;
        private readonly RepositoryPartsSource m_source2;

        public PartsMerger(RepositoryPartsSource source1, RepositoryPartsSource source2)
        {
            m_source1 = source1;
            m_source2 = source2;
        }

        /// <summary>Every column value that differs between matched parts (text compared; empty and missing are equal).</summary>
        public ColumnValueDifference[] ComparePartsDeep()
        {
            List<ColumnValueDifference> differences = new List<ColumnValueDifference>();
            Dictionary<string, Part> parts2 = m_source2.PartsByKey();
            List<string> columns = m_source1.Columns.Cast<string>().Where(c => m_source2.Columns.Contains(c)).ToList();
            foreach (KeyValuePair<string, Part> pair in m_source1.PartsByKey())
            {
                if (!parts2.TryGetValue(pair.Key, out Part part2))
                    continue;
                Part part1 = pair.Value;
                foreach (string column in columns)
                {
                    if (!part1.PropertyNames.Contains(column) || !part2.PropertyNames.Contains(column))
                        continue;
                    object value1 = part1[column];
                    object value2 = part2[column];
                    if (Text(value1) != Text(value2))
                        differences.Add(new ColumnValueDifference(part1.RowId, part2.RowId, column, value1, value2));
                }
            }
            return differences.ToArray();
        }

        /// <summary>Writes each difference's other value into the target source's part (its repository's AutoAccept decides when it is saved).</summary>
        public void MergeDifferences(ColumnValueDifference[] differences, CompareTarget target)
        {
            RepositoryPartsSource into = target == CompareTarget.PARTSOURCE_ONE ? m_source1 : m_source2;
            foreach (ColumnValueDifference difference in differences)
            {
                Part part = into.Repository.FindPart(target == CompareTarget.PARTSOURCE_ONE ? difference.PartId1 : difference.PartId2);
                if (part != null)
                    part[difference.ColumnName] = target == CompareTarget.PARTSOURCE_ONE ? difference.Value2 : difference.Value1;
            }
            if (into.Repository.AutoAccept)
                into.Repository.AcceptChanges();
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
