using System;
using System.Collections;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// The spec list's rows and selection as the spec sheet editor (018) keeps them across a refresh: rows of the new
    /// list are selected when they show the same row (kind, family, class, category and text) as the given ones.
    /// </summary>
    public partial class SpecListView
    {
        public SpecListView(ref SnCManager manager)
            : this(ref manager, ParentType.Spec, false)
        {
        }

        public ArrayList GetAllRows()
        {
            return DataContext as ArrayList ?? new ArrayList();
        }

        public int GetSelectedIndex()
        {
            return m_list.SelectedIndex;
        }

        public void SetSelectedIndex(int index)
        {
            m_list.SelectedIndex = index;
        }

        /// <summary>Selects the rows showing the given ones; false when none is shown.</summary>
        public bool SetSelectedItems(ArrayList rows)
        {
            m_list.SelectedItems.Clear();
            if (rows == null)
                return false;
            foreach (object row in GetAllRows())
            {
                if (rows.Cast<object>().Any(wanted => SameRow(wanted, row)))
                    m_list.SelectedItems.Add(row);
            }
            return m_list.SelectedItems.Count > 0;
        }

        public void ScrollToSelectedItems()
        {
            if (m_list.SelectedItem != null)
                m_list.ScrollIntoView(m_list.SelectedItem);
        }

        /// <summary>The class separator row above the row at that index for its class; null when there is none.</summary>
        public SpecSheetEditorRow GetClassSeperatorRowForPartRow(int index, string className)
        {
            ArrayList rows = GetAllRows();
            for (int i = Math.Min(index, rows.Count - 1); i >= 0; i--)
            {
                if (rows[i] is SpecSheetEditorRow row && row.SpecialRow == SpecialRowType.eClassSeperator
                    && string.Equals(row.ClassName, className, StringComparison.OrdinalIgnoreCase))
                    return row;
            }
            return null;
        }

        private static bool SameRow(object wanted, object row)
        {
            if (ReferenceEquals(wanted, row))
                return true;
            return wanted is SpecSheetEditorRow a && row is SpecSheetEditorRow b && a.SpecialRow == b.SpecialRow && a.PartFamilyId == b.PartFamilyId
                && a.ClassName == b.ClassName && a.CategoryName == b.CategoryName && a.Text == b.Text;
        }
    }
}
