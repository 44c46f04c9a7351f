/*
 * Keeps the symbol picklists of a project in step with a class hierarchy stored in a PnPDatabase,
 * where each table lists its child tables in DerivedTables. A picklist is always found by the name
 * PnPSymbolPicklistHelper.GetPicklistName builds from a table name and a property (column) name.
 * Each public entry point hands its work to a private worker inside a try/catch that discards
 * every exception, so callers get no error signal and any changes made before a failure stay in
 * place. Copying fills new picklists from a source list and falls back to the target table's first
 * graphical style for items with no symbol. Removal, style updates and the symbol-list check walk
 * down DerivedTables recursively.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    using Autodesk.ProcessPower.DataObjects;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.ProjectManager.SymbolPicklists;
    using System;
    using System.Collections.Specialized;

    /// <summary>
    /// Stateless: every member is static and all state lives in the Project and PnPDatabase passed
    /// in.
    /// </summary>
    public class SymbolListUtility
    {
        /// <summary>
        /// Called after property sSymbolListName has been added to class sClassName; gives derived
        /// tables their own copies of the class's symbol picklist.
        /// </summary>
        public static void copySymbolsList_NewProperty(Project prj, PnPDatabase pnpDB, string sClassName, string sSymbolListName)
        {
            try
            {
                copySymbolsList_NewPropertyImpl(prj, pnpDB, sClassName, sSymbolListName);
            }
            catch (Exception)
            {
            }
        }

        private static void copySymbolsList_NewPropertyImpl(Project prj, PnPDatabase pnpDB, string sClassName, string sSymbolListName)
        {
            string picklistName;
            PnPTable baseTable = pnpDB.Tables[sClassName];
            PnPSymbolPicklist sourcePicklist = null;
            // A failed lookup or cast is absorbed here and leaves sourcePicklist null.
            try
            {
                picklistName = PnPSymbolPicklistHelper.GetPicklistName(baseTable.Name, sSymbolListName);
                sourcePicklist = (PnPSymbolPicklist)prj.Picklists[picklistName];
            }
            catch
            {
                sourcePicklist = null;
            }
            // Only direct children are visited here. A child that already has a picklist under its
            // built name is skipped together with its whole subtree, because the recursive call
            // sits inside this if.
            foreach (string sTableName in baseTable.DerivedTables)
            {
                PnPTable table = pnpDB.Tables[sTableName];
                string derivedPicklistName = PnPSymbolPicklistHelper.GetPicklistName(table.Name, sSymbolListName);
                if (!prj.Picklists.Contains(derivedPicklistName))
                {
                    PnPSymbolPicklist targetPicklist = null;
                    try
                    {
                        // Add is given the table and property names rather than a picklist name.
                        // If it throws, the continue skips this child and all of its descendants.
                        targetPicklist = prj.Picklists.Add(table.Name, sSymbolListName, string.Empty);
                    }
                    catch
                    {
                        targetPicklist = null;
                        continue;
                    }
                    StringCollection graphicalStyleNames = null;
                    // The derived table's own graphical styles supply the fallback symbol, not the
                    // source table's.
                    PnPPropertyUtil.GetGraphicalStyles(table, out graphicalStyleNames);
                    foreach (PnPSymbolPicklistItem item in sourcePicklist)
                    {
                        string symbolName = string.Empty;
                        // Example: a source item with Value "A" and an empty SymbolName, where the
                        // table's styles are ["S1","S2"], is added as ("A","S1"). With no styles
                        // it is added with an empty symbol.
                        if (string.IsNullOrEmpty(item.SymbolName))
                        {
                            if (graphicalStyleNames.Count > 0)
                            {
                                symbolName = graphicalStyleNames[0];
                            }
                        }
                        else
                        {
                            symbolName = item.SymbolName;
                        }
                        try
                        {
                            // A failing Add here drops only this one item; the rest of the list is
                            // still copied.
                            targetPicklist.Add(item.Value, symbolName);
                        }
                        catch
                        {
                        }
                    }
                    // The child becomes the new base. Its freshly filled picklist is looked up by
                    // name again and serves as the source for its own children.
                    copySymbolsList_NewPropertyImpl(prj, pnpDB, sTableName, sSymbolListName);
                }
            }
        }

        /// <summary>
        /// Called when class sClassName has been created from sBaseClassName; gives the new class
        /// its own copy of every symbol picklist column of the base.
        /// </summary>
        public static void copySymbolsList_NewClass(Project prj, PnPDatabase pnpDB, string sClassName, string sBaseClassName)
        {
            try
            {
                copySymbolsList_NewClassImpl(prj, pnpDB, sClassName, sBaseClassName);
            }
            catch (Exception)
            {
            }
        }

        private static void copySymbolsList_NewClassImpl(Project prj, PnPDatabase pnpDB, string sClassName, string sBaseClassName)
        {
            PnPTable baseTable = pnpDB.Tables[sBaseClassName];
            // The loop walks AllColumns by index and treats null entries as absent.
            for (int i = 0; i < baseTable.AllColumns.Count; i++)
            {
                string columnName = string.Empty;
                string picklistType = string.Empty;
                PnPColumn column = null;
                column = baseTable.AllColumns[i];
                if (column != null)
                {
                    columnName = column.Name;
                    // A column qualifies only when its "type" attribute is PnPPickListType and its
                    // "pickListType" equals Project.PicklistSymbol, both compared
                    // case-insensitively. The same test recurs throughout this class.
                    if ((!string.IsNullOrEmpty(columnName) && (string.Compare(baseTable.GetColumnAttribute(columnName, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)) && (string.Compare(baseTable.GetColumnAttribute(columnName, "pickListType"), Autodesk.ProcessPower.ProjectManager.Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        baseTable.GetColumnAttribute(columnName, "pickListName");
                        string picklistName;
                        PnPSymbolPicklist sourcePicklist = null;
                        PnPTable table = null;
                        PnPSymbolPicklist targetPicklist = null;
                        // Lookup, creation and relinking share one try, so a failure at any step
                        // skips this column. Unlike the property copy above, there is no Contains
                        // check before Add.
                        try
                        {
                            picklistName = PnPSymbolPicklistHelper.GetPicklistName(baseTable.Name, columnName);
                            sourcePicklist = (PnPSymbolPicklist)prj.Picklists[picklistName];
                            table = pnpDB.Tables[sClassName];
                            targetPicklist = prj.Picklists.Add(table.Name, columnName, string.Empty);
                            if ((targetPicklist != null) && !string.IsNullOrEmpty(targetPicklist.Name))
                            {
                                // Points the new class's column at its own picklist, so the column
                                // no longer refers to the base class's list.
                                table.SetColumnAttribute(columnName, "pickListName", targetPicklist.Name);
                            }
                        }
                        catch
                        {
                            sourcePicklist = null;
                            table = null;
                            targetPicklist = null;
                            continue;
                        }
                        StringCollection graphicalStyleNames = null;
                        PnPPropertyUtil.GetGraphicalStyles(table, out graphicalStyleNames);
                        // Item copying and the symbol fallback match the property copy above. This
                        // method does not recurse into derived tables.
                        foreach (PnPSymbolPicklistItem item in sourcePicklist)
                        {
                            string symbolName = string.Empty;
                            if (string.IsNullOrEmpty(item.SymbolName))
                            {
                                if (graphicalStyleNames.Count > 0)
                                {
                                    symbolName = graphicalStyleNames[0];
                                }
                            }
                            else
                            {
                                symbolName = item.SymbolName;
                            }
                            try
                            {
                                targetPicklist.Add(item.Value, symbolName);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after property sDeletedProperty was deleted; removes its symbol picklist from
        /// sClassName and from every descendant that still has the column.
        /// </summary>
        public static void removeSymbolsList(Project prj, PnPDatabase pnpDB, string sClassName, string sDeletedProperty)
        {
            try
            {
                removeSymbolsListImpl(prj, pnpDB, sClassName, sDeletedProperty);
            }
            catch (Exception)
            {
            }
        }

        private static void removeSymbolsListImpl(Project prj, PnPDatabase pnpDB, string sClassName, string sDeletedProperty)
        {
            PnPTable table = pnpDB.Tables[sClassName];
            // The walk stops at any table lacking the column, so its descendants are not visited.
            if (table.AllColumns.Contains(sDeletedProperty))
            {
                string picklistName;
                string columnName = string.Empty;
                PnPColumn column = table.AllColumns[sDeletedProperty];
                if (column != null)
                {
                    columnName = column.Name;
                    if (!string.IsNullOrEmpty(columnName))
                    {
                        // Only symbol picklist columns lose a picklist, but the recursion below
                        // runs for a column of any type with this name.
                        if ((string.Compare(table.GetColumnAttribute(columnName, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0) && (string.Compare(table.GetColumnAttribute(columnName, "pickListType"), Autodesk.ProcessPower.ProjectManager.Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            picklistName = PnPSymbolPicklistHelper.GetPicklistName(table.Name, columnName);
                            prj.Picklists.Remove(picklistName);
                        }
                        foreach (string sTableName in table.DerivedTables)
                        {
                            removeSymbolsListImpl(prj, pnpDB, sTableName, sDeletedProperty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after graphical style sDeletedStyle was deleted; repoints every symbol item that
        /// used it in sClassName and all descendants.
        /// </summary>
        public static void updateSymbolsList(Project prj, PnPDatabase pnpDB, string sClassName, string sDeletedStyle)
        {
            try
            {
                updateSymbolsListImpl(prj, pnpDB, sClassName, sDeletedStyle);
            }
            catch (Exception)
            {
            }
        }

        private static void updateSymbolsListImpl(Project prj, PnPDatabase pnpDB, string sClassName, string sDeletedStyle)
        {
            PnPTable table = pnpDB.Tables[sClassName];
            int columnCount = table.AllColumns.Count;
            // The column count is read once, before the loop starts.
            for (int i = 0; i < columnCount; i++)
            {
                string columnName = string.Empty;
                string picklistType = string.Empty;
                PnPColumn column = null;
                column = table.AllColumns[i];
                if (column != null)
                {
                    columnName = column.Name;
                    if (!string.IsNullOrEmpty(columnName) && ((string.Compare(table.GetColumnAttribute(columnName, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0) && (string.Compare(table.GetColumnAttribute(columnName, "pickListType"), Autodesk.ProcessPower.ProjectManager.Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0)))
                    {
                        table.GetColumnAttribute(columnName, "pickListName");
                        string picklistName;
                        PnPSymbolPicklist picklist = null;
                        try
                        {
                            picklistName = PnPSymbolPicklistHelper.GetPicklistName(table.Name, columnName);
                            picklist = (PnPSymbolPicklist)prj.Picklists[picklistName];
                        }
                        catch
                        {
                            picklist = null;
                        }
                        // Columns with no picklist under the built name are skipped.
                        if (picklist == null)
                        {
                            continue;
                        }
                        StringCollection graphicalStyleNames = null;
                        PnPPropertyUtil.GetGraphicalStyles(table, out graphicalStyleNames);
                        foreach (PnPSymbolPicklistItem item in picklist)
                        {
                            // Plain ordinal string equality. Example: with style "V1" deleted and
                            // the table's styles ["V2"], a matching item gets "V2". If the table
                            // has no styles, it gets "".
                            if (item.SymbolName == sDeletedStyle)
                            {
                                item.SymbolName = "";
                                if (graphicalStyleNames.Count > 0)
                                {
                                    item.SymbolName = graphicalStyleNames[0];
                                }
                                // The item has already been changed in place. This call looks the
                                // picklist up by name again and writes the same symbol to the item
                                // with this value; its bool result is ignored.
                                UpdateSymbolPicklistValue(prj, table.Name, columnName, item.Value, item.SymbolName);
                            }
                        }
                    }
                }
            }
            // Every descendant is visited unconditionally, after all of this table's columns are
            // done.
            foreach (string sTableName in table.DerivedTables)
            {
                updateSymbolsListImpl(prj, pnpDB, sTableName, sDeletedStyle);
            }
        }

        /// <summary>
        /// Sets bhasSymbolList to true if sBaseTableName or any descendant has a symbol picklist
        /// column. It never sets false, so the caller must initialize the flag.
        /// </summary>
        public static void checkForSymbolLists(ref bool bhasSymbolList, string sBaseTableName, PnPDatabase pnpDB)
        {
            try
            {
                checkForSymbolListsImpl(ref bhasSymbolList, sBaseTableName, pnpDB, true);
            }
            catch (Exception)
            {
            }
        }

        private static void checkForSymbolListsImpl(ref bool bhasSymbolList, string sBaseTableName, PnPDatabase pnpDB, bool bCheckInheritedColumns)
        {
            string picklistType;
            PnPTable baseTable = pnpDB.Tables[sBaseTableName];
            // The top-level call scans AllColumns. Recursive calls pass false and scan only each
            // descendant's Columns.
            foreach (PnPColumn column in bCheckInheritedColumns ? baseTable.AllColumns : baseTable.Columns)
            {
                string columnName = string.Empty;
                picklistType = string.Empty;
                columnName = column.Name;
                if ((!string.IsNullOrEmpty(columnName) && (string.Compare(baseTable.GetColumnAttribute(columnName, "type"), "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)) && (string.Compare(baseTable.GetColumnAttribute(columnName, "pickListType"), Autodesk.ProcessPower.ProjectManager.Project.PicklistSymbol, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    // Stops at the first match. The return unwinds one level, and the flag check
                    // at each parent ends the rest of the walk.
                    bhasSymbolList = true;
                    return;
                }
            }
            foreach (string sTableName in baseTable.DerivedTables)
            {
                checkForSymbolListsImpl(ref bhasSymbolList, sTableName, pnpDB, false);
                if (bhasSymbolList)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false when no picklist has the built name, when no item exists for strValue, or
        /// when the lookup throws. It returns true only after SymbolName has been set.
        /// </summary>
        public static bool UpdateSymbolPicklistValue(Project prj, string classname, string colname, string strValue, string strSymbolName)
        {
            string picklistName = PnPSymbolPicklistHelper.GetPicklistName(classname, colname);
            if (!prj.Picklists.Contains(picklistName))
            {
                return false;
            }
            bool updated = false;
            try
            {
                // Items are looked up by their value string, and the picklist is fetched by name
                // twice: once for the check and once for the write.
                if (((PnPSymbolPicklist)prj.Picklists[picklistName])[strValue] != null)
                {
                    ((PnPSymbolPicklist)prj.Picklists[picklistName])[strValue].SymbolName = strSymbolName;
                    updated = true;
                }
            }
            catch
            {
            }
            return updated;
        }
    }
}
