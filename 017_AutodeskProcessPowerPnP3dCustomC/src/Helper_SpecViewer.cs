/*
 * Builds and caches WPF GridView columns for the spec family list and the spec size list, and
 * restores a saved column order and set of widths. NewColumn picks the family or size path; each
 * path cuts the menu item tag at '|' to get a property name, then reuses the cached column for
 * that name or binds a new cell template and hands it to CreateColumn. OrderAndSizeColumns parses
 * a saved string and rebuilds a column collection from it. All state is static and shared per list
 * type until Clear resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary;

public static class Helper_SpecViewer
{
    /// <summary>
    /// Column caches per list type, keyed by property name; once a name is built, later requests
    /// for it return the same column instance.
    /// </summary>
    private static Dictionary<string, GridViewColumn> cacheFamilyColumns = [];
    private static Dictionary<string, GridViewColumn> cacheSizeColumns = [];
    /// <summary>
    /// Last parsed name/width pairs per list type, set as a side effect of ParseCacheStr.
    /// </summary>
    private static IEnumerable<(string name, double width)> familydata;
    private static IEnumerable<(string name, double width)> sizedata;

    /// <summary>
    /// Empties both caches and the parsed data, so the next NewColumn call creates fresh columns.
    /// </summary>
    public static void Clear ()
    {
        cacheFamilyColumns.Clear();
        cacheSizeColumns.Clear();
        familydata = null;
        sizedata = null;
    }

    /// <summary>
    /// Yields one entry per column: its index when the header text or the header content equals
    /// name, else -1; e.g. headers A, B, A with name A give [0, -1, 2].
    /// </summary>
    public static List<int> GetColumnIndex(this GridViewColumnCollection columns, string name) =>
        columns.Select((c) => {
            if (c.Header.ToString() == name)
                return columns.IndexOf(c);
            else if (c.Header is GridViewColumnHeader cHeader && cHeader.Content != null && cHeader.Content.ToString() == name)
                return columns.IndexOf(c);

            return -1;
        }).ToList();

    public static string GetColumnName (GridViewColumn col)
    {
        string name = col.Header.ToString ();

        if (col.Header is GridViewColumnHeader cHeader && cHeader.Content != null)
            name = cHeader.Content.ToString ();

        return name;
    }

    public static GridViewColumn NewColumn (MenuItem mitem, SpecPart pType = SpecPart.SpecSizeList)
    {
        return pType == SpecPart.SpecFamilyList ? NewColumnForFamily(mitem) : NewColumnForSize(mitem);
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when the name was never cached.
    /// </summary>
    public static GridViewColumn GetColumn (string name, SpecPart pType = SpecPart.SpecSizeList) =>
        GetCurrentCache(pType)[name];

    public static void AddColumn (string name, GridViewColumn col, SpecPart pType = SpecPart.SpecSizeList)
    {
        var cache = GetCurrentCache(pType);
        // The first column registered under a name wins; later ones with the same name are
        // ignored.
        if (!cache.ContainsKey(name))
            cache.Add(name, col);
    }

    public static void OrderAndSizeColumns (this GridViewColumnCollection columns, string lastColStr,
        Action<string, List<GridViewColumn>> failedAction, SpecPart pType = SpecPart.SpecSizeList)
    {
        if (string.IsNullOrEmpty(lastColStr))
            return;

        var cache = GetCurrentCache(pType);

        // Retrieve the last user selected column names and widths
        var lastColData = ParseCacheStr(lastColStr, pType);

        // Creates a new list of the columns using the last selection
        var newColumns = new List<GridViewColumn>();
        foreach (var (name, width) in lastColData)
        {
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    // First throws when no column matches the name; the catch then passes the name
                    // and the columns gathered so far to failedAction.
                    var index = columns.GetColumnIndex(name).First(c => c >= 0);
                    var col = columns.ElementAt(index);
                    col.Width = width;
                    newColumns.Add(col);
                }
                catch (Exception){
                    failedAction.Invoke(name, newColumns);
                }
            }
        }

        // Only change the columns if all the columns data was retrieved
        if (newColumns.Count == lastColData.Count() - 1) {
            columns.Clear();
            foreach(var col in newColumns)
                columns.Add(col);
        }
    }

    private static GridViewColumn NewColumnForFamily (MenuItem mitem)
    {
        var cp = new FrameworkElementFactory(typeof(ContentControl));
        var mb = new MultiBinding();
        var name = mitem.Tag.ToString();
        var idx = name.IndexOf('|');
        // Keeps the text before the first '|', so a tag of "Size|mm" gives "Size"; a tag without
        // '|' is used whole.
        name = idx >= 0 ? name.Substring(0, idx) : name;

        if (!cacheFamilyColumns.TryGetValue(name, out var col)) {
            // The cell content combines the row's additional data value for this property with the
            // SearchBox text through the converter.
            mb.Bindings.Add(new Binding($"SpecViewerAdditionalData[{name}].PropValue"));
            mb.Bindings.Add(new Binding("Text") { ElementName = "SearchBox" });
            mb.Converter = new TestConverter();
            cp.SetBinding(ContentControl.ContentProperty, mb);

            col = CreateColumn(mitem, cp);
            cacheFamilyColumns.Add(name, col);
        }

        return col;
    }

    private static GridViewColumn NewColumnForSize (MenuItem mitem)
    {
        var cp = new FrameworkElementFactory(typeof(ContentControl));
        var name = mitem.Tag.ToString();
        var idx = name.IndexOf('|');
        name = idx >= 0 ? name.Substring(0, idx) : name;

        if (!cacheSizeColumns.TryGetValue(name, out var col)) {
            // Binds the cell content to the row's Part indexer with the property name.
            var bind = new Binding("Part[" + name + "]");

            cp.SetBinding(ContentControl.ContentProperty, bind);
            col = CreateColumn(mitem, cp);
            cacheSizeColumns.Add(name, col);
        }

        return col;
    }

    private static GridViewColumn CreateColumn (MenuItem mitem, FrameworkElementFactory cp)
    {
        var header = new GridViewColumnHeader {
            Content = mitem.Header
        };

        // Keep the column from shrinking below a minimum width
        header.SizeChanged += (sender, e) => {
            // A header at 50 or narrower is set back to 50, so the user cannot drag a column below
            // that width.
            if (e.NewSize.Width <= 50.0) {
                e.Handled = true;
                ((GridViewColumnHeader)sender).Column.Width = 50.0;
            }
        };

        // A NaN width lets the GridView size the column to its content.
        return new () {
            Width = double.NaN,
            Header = header,
            CellTemplate = new DataTemplate {
                VisualTree = cp
            }
        };
    }

    /// <summary>
    /// Any SpecPart other than SpecFamilyList uses the size cache.
    /// </summary>
    private static Dictionary<string, GridViewColumn> GetCurrentCache (SpecPart specPart) =>
        specPart == SpecPart.SpecFamilyList ? cacheFamilyColumns : cacheSizeColumns;

    /// <summary>
    /// Parses the string and also stores the result in familydata or sizedata for the matching
    /// list.
    /// </summary>
    private static IEnumerable<(string name, double width)> ParseCacheStr(string str, SpecPart specPart) =>
        specPart == SpecPart.SpecFamilyList ? (familydata = Helper_Column.Parse (str)) : (sizedata = Helper_Column.Parse (str));

    /// <summary>
    /// Returns the width saved for name, or NaN when no data has been parsed or no entry matches;
    /// on a miss the default tuple's null name fails the check.
    /// </summary>
    private static double GetWidth(string name, IEnumerable<(string name, double width)> data)
    {
        var width = double.NaN;
        if (data != null) {
            var tuple = data.FirstOrDefault(c => c.name == name);
            if (!string.IsNullOrEmpty(tuple.name))
                width = tuple.width;
            }

        return width;
    }
}
