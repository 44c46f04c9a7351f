using System.Collections.Generic;
using Autodesk.ProcessPower.ReportCreatorUtils;
using Autodesk.ProcessPower.ReportCreatorUtils.Database;

namespace Autodesk.ProcessPower.ReportCreator
{
    /// <summary>
    /// A class a report query reads, with the filters and sort orders of its columns.
    /// </summary>
    public class QueryDefinitionItem
    {
        public QueryDefinitionItem()
        {
            ColumnInfos = new List<ColumnInfo>();
        }

        public string ClassName { get; set; }

        public List<ColumnInfo> ColumnInfos { get; set; }

        /// <summary>Sets the column's filter and sort order; a column not yet listed is added last.</summary>
        public void SetColumnInfo(string columnName, string filter, SortOrderType sortOrder)
        {
            ColumnInfo columnInfo = ColumnInfos.Find(ci => ci != null && ci.ColumnName == columnName);
            if (columnInfo == null)
            {
                columnInfo = new ColumnInfo();
                columnInfo.ColumnName = columnName;
                ColumnInfos.Add(columnInfo);
            }
            columnInfo.Filter = filter;
            columnInfo.SortOrder = sortOrder;
        }

        public void RemoveAllColumnInfo()
        {
            ColumnInfos.Clear();
        }
    }

    /// <summary>
    /// What a report configuration reads: the query type and the classes, in order. Stored in the
    /// report configuration file (XML serialized).
    /// </summary>
    public class QueryDefinition
    {
        public QueryDefinition()
        {
            Items = new List<QueryDefinitionItem>();
        }

        public QueryType QueryType { get; set; }

        public List<QueryDefinitionItem> Items { get; set; }

        public bool IsValid()
        {
            return Items.Count > 0;
        }

        public bool IsClassAdded(string className)
        {
            return Items.Exists(item => item.ClassName == className);
        }

        /// <summary>Adds the class last, once; returns its item.</summary>
        public QueryDefinitionItem AddClassDefinition(string className)
        {
            QueryDefinitionItem item = Items.Find(i => i.ClassName == className);
            if (item == null)
            {
                item = new QueryDefinitionItem();
                item.ClassName = className;
                Items.Add(item);
            }
            return item;
        }

        public void RemoveClassDefinition(string className)
        {
            Items.RemoveAll(item => item.ClassName == className);
        }

        /// <summary>Swaps the places of the two classes in the order.</summary>
        public void SwitchClassDefOrder(string className1, string className2)
        {
            int index1 = Items.FindIndex(item => item.ClassName == className1);
            int index2 = Items.FindIndex(item => item.ClassName == className2);
            if (index1 < 0 || index2 < 0)
            {
                return;
            }
            QueryDefinitionItem item1 = Items[index1];
            Items[index1] = Items[index2];
            Items[index2] = item1;
        }

        /// <exception cref="ValidationException">Thrown when no class is included.</exception>
        public void Validate()
        {
            if (!IsValid())
            {
                ValidationException exc = new ValidationException();
                exc.AddValidationExceptionInfo(new ValidationExceptionInfo(
                    Resources.ReportCreator.QueryDef_IncludedClassesField, Resources.ReportCreator.Msg_EmptyField));
                throw exc;
            }
        }

        public QueryDefinition Clone()
        {
            QueryDefinition clone = new QueryDefinition();
            clone.QueryType = QueryType;
            foreach (QueryDefinitionItem item in Items)
            {
                QueryDefinitionItem itemClone = clone.AddClassDefinition(item.ClassName);
                foreach (ColumnInfo ci in item.ColumnInfos)
                {
                    itemClone.SetColumnInfo(ci.ColumnName, ci.Filter, ci.SortOrder);
                }
            }
            return clone;
        }
    }
}
