/*
 * Tells a DataGrid cell style whether a cell's value differs between source and target in a
 * property conflict row. It returns true for every cell of a Missing conflict and false for the
 * Name column. For the DisplayName and Description columns it compares the source and target
 * PropertyMetadata values. Any other column, or a cell it cannot resolve to a row, RowConflict,
 * ObjectConflict and two PropertyMetadata objects, gives false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare
{
    public class PropertyCellDifferentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            DataGridCell cell = value as DataGridCell;
            if (cell == null)
                return false;
            DataGridRow row = DataGridRow.GetRowContainingElement(cell);
            if (row == null)
                return false;
            CategoriesControl.RowConflict rowData = row.Item as CategoriesControl.RowConflict;
            if (rowData == null)
                return false;
            if (rowData._conflict.Type == ProjectManager.ConflictType.Missing)
                return true;

            // The column is identified by its SortMemberPath, so a column must set it to Name,
            // DisplayName or Description to be matched here.
            string propName = cell.Column.SortMemberPath;
            if (propName == "Name")
                return false;

            ProjectManager.ObjectConflict objConflict = rowData._conflict as ProjectManager.ObjectConflict;
            if (objConflict == null)
                return false;
            ProjectManager.PropertyMetadata sourceProp = objConflict.SourceObject as ProjectManager.PropertyMetadata;
            ProjectManager.PropertyMetadata targetProp = objConflict.TargetObject as ProjectManager.PropertyMetadata;
            if (sourceProp == null || targetProp == null)
                return false;
            if (propName == "DisplayName")
            {
                if (sourceProp.DisplayName != targetProp.DisplayName)
                    return true;
            }
            else if (propName == "Description")
            {
                if (sourceProp.Description != targetProp.Description)
                    return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter is one-way only; binding back throws.
            throw new NotSupportedException();
        }
    }
}
