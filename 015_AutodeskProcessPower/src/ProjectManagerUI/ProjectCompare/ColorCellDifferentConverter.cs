/*
 * Decides whether a cell in the project-compare grid should be highlighted as different, returning
 * a bool. It takes the DataGridCell itself, finds the ConflictSource behind its row, and chooses
 * by conflict type and by the column's SortMemberPath. Added rows are highlighted in every column.
 * In Modified rows, the Value column is always highlighted, while the Color and Fading columns are
 * highlighted only when the source and target objects in the ObjectConflict really differ.
 * Conversion runs one way only.
 */
namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectCompare;

using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.ProjectManager;

public class ColorCellDifferentConverter : IValueConverter
{
    public object Convert(object value, 
        Type targetType, object parameter, CultureInfo culture)
    {
        // The binding must pass the cell itself, not a cell value; any other input yields false,
        // meaning no highlight.
        if (!(value is DataGridCell cell))
        {
            return false;
        }

        var row = DataGridRow.GetRowContainingElement(cell);
        if (row == null) { return false; }
        // Rows whose item is not a ConflictSource, including rows not yet attached to a container,
        // are never highlighted.
        if (!(row.Item is ConflictSource source)) { return false;}

        if (source.Type == ConflictType.Added)
        {
            return true;
        }

        if (source.Type == ConflictType.Modified)
        {
            // Columns are identified by their SortMemberPath string, so renaming a column's sort
            // path silently turns off its highlight.
            if (cell.Column.SortMemberPath == "Value")
            {
                return true;
            }

            if (cell.Column.SortMemberPath == "Color")
            {
                ObjectConflict? conflict = source._conflict as ObjectConflict;
                if (conflict != null)
                {
                    Color? sourceColor = conflict.SourceObject as Color;
                    Color? targetColor;
                    // If the source is a Color but the target is not, this block does not return,
                    // and the ColorSetting check below then finds no ColorSetting.
                    if (sourceColor != null)
                    {
                        targetColor = conflict.TargetObject as Color;
                        if (targetColor != null && sourceColor != targetColor)
                        {
                            return true;
                        }
                    }

                    // A ColorSetting pair counts as different in this column only when
                    // PropertyColor differs; transparency is left to the Fading column.
                    ColorSetting? sourceSetting = conflict.SourceObject as ColorSetting;
                    if (sourceSetting != null)
                    {
                        ColorSetting? targetSetting = conflict.TargetObject as ColorSetting;
                        if (targetSetting != null && sourceSetting.PropertyColor != targetSetting.PropertyColor)
                        {
                            return true;
                        }
                    }
                }
            }

            if (cell.Column.SortMemberPath == "Fading")
            {
                var conflict = source._conflict as ObjectConflict;
                if (conflict != null)
                {
                    // Only ColorSetting pairs can differ in fading; plain Color conflicts never
                    // highlight this column.
                    var sourceSetting = conflict.SourceObject as ColorSetting;
                    if (sourceSetting != null)
                    {
                        var targetSetting = conflict.TargetObject as ColorSetting;
                        if (targetSetting != null && sourceSetting.TransparenceyValue != targetSetting.TransparenceyValue)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        // Reached for other conflict types, unmatched columns, non-ObjectConflict conflicts, or
        // equal values.
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
