/*
 * Static helpers for a WPF DataGrid. The header helpers expect a column's Header to be a
 * DataGridColumnHeader object whose Content is a Grid, and they return its Tag or the first
 * Polygon or ComboBox among that Grid's direct children. The navigation helpers turn a
 * DataGridCellInfo into its on-screen DataGridCell. They do this by getting the row container for
 * the item, finding the column's index, and then locating the DataGridCellsPresenter inside the
 * row through a depth-first visual tree search. The header lookups return null as soon as any link
 * in that chain is missing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    class DataGridHelper
    {
        #region Header
        public static object getColumnHeaderTagPPP(DataGridColumn dgc)
        {
            if ((dgc == null) || (dgc.Header == null))
                return null;

            // A header that is a plain string or any other non-header object casts to null here,
            // so the result is null rather than an exception.
            return getColumnHeaderTagPPP(dgc.Header as DataGridColumnHeader);
        }

        public static object getColumnHeaderTagPPP(DataGridColumnHeader dgch)
        {
            if (dgch == null)
                return null;

            return dgch.Tag;
        }

        /// <summary>
        /// Content that is not a Grid, such as a text header, gives null.
        /// </summary>
        public static Grid getColumnHeaderGrid(DataGridColumnHeader header)
        {
            Grid result = null;
            if (header != null)
                result = header.Content as Grid;

            return result;
        }

        /// <summary>
        /// Get the '<see cref="Grid"/>' component of the column header.
        /// </summary>
        /// <param name="gridViewColumn">Column where find the grid.</param>
        /// <returns>The grid found. Otherwise return <c>null</c>.</returns>
        public static Grid getColumnHeaderGrid(DataGridColumn gridViewColumn)
        {
            if (gridViewColumn == null)
                return null;

            DataGridColumnHeader tmpDGCH = gridViewColumn.Header as DataGridColumnHeader;
            if (tmpDGCH == null)
                return null;

            return getColumnHeaderGrid(tmpDGCH);
        }

        /// <summary>
        /// Get the '<see cref="Polygon"/>' component of the column header.
        /// </summary>
        /// <param name="dataGridCol">Column where find the polygon.</param>
        /// <returns>The polygon found. Otherwise return <c>null</c>.</returns>
        public static Polygon getColumnHeaderPoly(DataGridColumn dataGridCol)
        {
            Grid tmpGrid = getColumnHeaderGrid(dataGridCol);
            if (tmpGrid == null)
                return null;

            // Only direct children of the header grid are checked, not nested ones, and the first
            // Polygon in child order wins.
            foreach (UIElement tmpElem in tmpGrid.Children)
            {
                Polygon tmpPoly = tmpElem as Polygon;
                if (tmpPoly != null)
                    return tmpPoly;
            }
            return null;
        }

        /// <summary>
        /// Get the '<see cref="ComboBox"/>' component of the column header.
        /// </summary>
        /// <param name="dataGridCol">Column where find the '<see cref="ComboBox"/>$'.</param>
        /// <returns>The '<see cref="ComboBox"/>' found. Otherwise return <c>null</c>.</returns>
        public static ComboBox getColumnHeaderComboBox(DataGridColumn dataGridCol)
        {
            Grid tmpGrid = getColumnHeaderGrid(dataGridCol);
            if (tmpGrid == null)
                return null;

            // As with the polygon lookup, only the grid's direct children are searched, and the
            // first ComboBox found is returned.
            foreach (UIElement tmpElem in tmpGrid.Children)
            {
                ComboBox tmpCB = tmpElem as ComboBox;
                if (tmpCB != null)
                    return tmpCB;
            }
            return null;
        }
        #endregion

        #region Navigate
        public static DataGridCell TryToFindGridCell(DataGrid grid, DataGridCellInfo cellInfo)
        {
            DataGridCell cell = null;

            // ContainerFromItem gives null when the row has not been generated, for example when
            // it is scrolled out of view under virtualization, and the cast then leaves
            // rowContainer null.
            DataGridRow rowContainer = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
            if (rowContainer != null)
            {
                // A column that does not belong to this grid gives -1, and the method then returns
                // null.
                int columnIndex = grid.Columns.IndexOf(cellInfo.Column);
                if (columnIndex > -1)
                {
                    DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                    if (presenter != null)
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                }
            }

            return cell;
        }

        /// <summary>
        /// Searches depth-first in pre-order: each child is tested, then its whole subtree is
        /// searched before the next sibling is tried, and the first match is returned. The parent
        /// itself is never tested, and when nothing matches the result is default(T), which is
        /// null.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                    child = GetVisualChild<T>(v);

                if (child != null)
                    break;
            }

            return child;
        }
        #endregion
    }
}
