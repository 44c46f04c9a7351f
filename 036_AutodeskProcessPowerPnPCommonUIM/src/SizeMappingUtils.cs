using System;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// This class contains utility functions for supporting size mapping.
    /// </summary>
    public class SizeMappingUtils
    {
        /// <summary>
        /// Table and column names of the project picklist database; the size picklist names must
        /// match those in the project.
        /// </summary>
        public static string PickListsTable = "PnPPicklists";
        public static string PickListValueTable = "PnPPicklistValues";
        public static string PickListValue = "PicklistValue";
        public static string PickListId = "PicklistId";
        public static string SizePickListName = "Pipe_Sizes";
        public static string SizeImperialPickListName = "Pipe_Sizes_Imperial";
        public static string SizeMetricPickListName = "Pipe_Sizes_Metric";
        public static string PipeLineTable = "PipeLines";
        public static string Size = "Size";
        public static string PickListName = "PickListName";
        public static string PickListType = "PickListType";
        public static string IsReadOnly = "IsReadOnly";
        public static string Regular = "Regular";

        /// <summary>
        /// Rewrites the P&amp;ID size picklists in the project database from the 2D sizes in the
        /// size mapping; any failure is swallowed.
        /// </summary>
        public static void UpdatePnIDSizePickList()
        {
            try
            {
                Project activeProject = PlantApplication.ProjectPart("PnId");
                if (null == activeProject)
                    return;

                PnPDatabase projectDatabase = activeProject.DataLinksManager.GetPnPDatabase();
                if (null == projectDatabase)
                    return;

                // update imperial and metric pnid size pick lists
                if (IsMetricProject())
                {
                    UpdatePnIDSizePickList(projectDatabase, SizeImperialPickListName, false);
                    UpdatePnIDSizePickList(projectDatabase, SizeMetricPickListName, true);
                }
                else
                {
                    UpdatePnIDSizePickList(projectDatabase, SizePickListName, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Brings the in-memory project picklists in line with the mapping, using the same list
        /// names as the database update.
        /// </summary>
        public static void UpdateSizesInCachedProjectPickList()
        {
            try
            {
                // 3d size picklists and 2d size picklists should always be the same
                if (IsMetricProject())
                {
                    UpdateSizesInCachedProjectPickList(SizeImperialPickListName, false);
                    UpdateSizesInCachedProjectPickList(SizeMetricPickListName, true);
                }
                else
                {
                    UpdateSizesInCachedProjectPickList(SizePickListName, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Syncs one cached picklist with the mapped 2D sizes: removes sizes not mapped, then adds
        /// mapped sizes missing from the list; order is otherwise left as it is.
        /// </summary>
        public static void UpdateSizesInCachedProjectPickList(string strPickListName, bool bIsMetric)
        {
            try
            {
                if (string.IsNullOrEmpty(strPickListName))
                    return;

                Project activeProject = PlantApplication.ProjectPart("PnId");
                if (null == activeProject)
                    return;

                if (!activeProject.Picklists.Contains(strPickListName))
                    return;

                PnPPicklist sizePipeListInProject = activeProject.Picklists[strPickListName];
                if (null == sizePipeListInProject)
                    return;

                StringCollection realSizesInProjectMapping = GetPIdSizes(bIsMetric);

                // If there is no mapped size, remove all the sizes in project mapping
                if (realSizesInProjectMapping == null || realSizesInProjectMapping.Count <= 0)
                {
                    if (sizePipeListInProject.Count > 0)
                    {
                        int sizesInPickListCount = sizePipeListInProject.Count;
                        // The count is fixed before the loop and the first item is removed each
                        // time, since removing shifts the remaining items down.
                        for (int i = 0; i< sizesInPickListCount; ++i)
                            sizePipeListInProject.Remove(sizePipeListInProject[0]);
                    }

                    return;
                }

                // Deletions are collected first so the list is not changed while it is being
                // indexed.
                StringCollection sizesToBeDeleted = new StringCollection();

                if (sizePipeListInProject.Count > 0)
                {
                    int sizesInPickListCount = sizePipeListInProject.Count;
                    for (int i = 0; i < sizesInPickListCount; ++i)
                    {
                        string strSize = sizePipeListInProject[i].Value;
                        if (!realSizesInProjectMapping.Contains(strSize))
                            sizesToBeDeleted.Add(strSize);
                    }

                    if (sizesToBeDeleted.Count> 0)
                    {
                        foreach (string strSize in sizesToBeDeleted)
                            sizePipeListInProject.Remove(strSize);
                    }
                }

                foreach (string strSize in realSizesInProjectMapping)
                {
                    if (!sizePipeListInProject.Contains(strSize))
                        sizePipeListInProject.Add(strSize, string.Empty);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the 2D sizes for the given unit system and writes them into the named picklist.
        /// </summary>
        private static void UpdatePnIDSizePickList(PnPDatabase db, string strPickListName, bool bIsMetric)
        {
            if (null == db || string.IsNullOrEmpty(strPickListName))
                return;

            StringCollection sizesFromMapping = GetPIdSizes(bIsMetric);
            UpdatePnIDPickList(db, strPickListName, sizesFromMapping);
        }

        public static void UpdatePnIDPickList(string strPickListName, StringCollection strPickListValues)
        {
            Project activeProject = PlantApplication.ProjectPart("PnId");
            if (null == activeProject)
                return;

            PnPDatabase projectDatabase = activeProject.DataLinksManager.GetPnPDatabase();
            if (null == projectDatabase)
                return;

            UpdatePnIDPickList(projectDatabase, strPickListName, strPickListValues);
        }

        /// <summary>
        /// Replaces every value of the named picklist in the database with the given values,
        /// creating the picklist row if absent. Null or empty values leave the list empty.
        /// </summary>
        private static void UpdatePnIDPickList(PnPDatabase db, string strPickListName, StringCollection strPickListValues)
        {
            try
            {
                if (null == db || string.IsNullOrEmpty(strPickListName))
                    return;

                // get the picklist table 
                PnPTable picklistTable = db.Tables[PickListsTable];
                if (null == picklistTable)
                {
                    return;
                }
                
                // Record all the picklist rows whose values need to be refreshed
                PnPRowIdArray updatedPickListParentRowIds = new PnPRowIdArray();
                
                // Record added and removed rows info. This info is passed to the database to accept the changes.
                PnPRowIdArray updatedPickListChildRowIds = new PnPRowIdArray();
                                
                // The name is quoted with ToSQLLiteral so names with quotes still form a valid
                // filter.
                string strFilter = PickListName + "=" + PnPDatabase.ToSQLLiteral(strPickListName);
                PnPRow[] rows = picklistTable.Select(strFilter);
                //If we didn't find that size pick list in the drawing, we need to add it here.
                if (null == rows || rows.Length == 0)
                {
                    PnPRow picklistRow = picklistTable.NewRow();
                    picklistRow[PickListName] = strPickListName;
                    picklistRow[PickListType] = Regular;
                    // A newly created size picklist is read-only so it is edited only through the
                    // mapping.
                    picklistRow[IsReadOnly] = true;
                    picklistTable.Rows.Add(picklistRow);
                    updatedPickListParentRowIds.AddLast(picklistRow.RowId);
                    // The new parent row also goes to the change list so the database accepts its
                    // insertion with the values.
                    updatedPickListChildRowIds.AddLast(picklistRow.RowId);
                }
                else
                {
                    // Get updated picklist parent rows info first - in case the picklist doesn't exist, this info is passed in the case statement above
                    foreach (PnPRow row in rows)
                        updatedPickListParentRowIds.AddLast(row.RowId);
                }

                PnPTable picklistValueTable = db.Tables[PickListValueTable];
                if (null == picklistValueTable)
                    return;

                // Old values are all deleted then the new ones added, so the result always equals
                // the given values in their order.
                foreach (int id in updatedPickListParentRowIds)
                {
                    // The PnPTable class provides a Select method to access rows.  The select expression consists of 
                    // a column name, for example Picklists.Name, a comparison operator, "=", and a value.  The result
                    // of this select expression is first constructed and then the Select method is called
                    strFilter = PickListId + "=" + PnPDatabase.ToSQLLiteral(id);
                    rows = picklistValueTable.Select(strFilter);
                                        
                    //In order to be consistent with the behavior of the size editor and existing projects which also support 3D,
                    //we remove all the sizes in the 2D drawings when sizes are deleted by using FormPIDSize
                    if (null != rows && rows.Length != 0)
                    {
                        foreach (PnPRow row in rows)
                        {
                            // Deleted rows are recorded so AcceptChanges commits their removal
                            // too.
                            updatedPickListChildRowIds.AddLast(row.RowId);
                            row.Delete();
                        }
                    }

                    if ((null != strPickListValues) && (strPickListValues.Count > 0))
                    {
                        foreach (string item in strPickListValues)
                        {
                            PnPRow row = picklistValueTable.NewRow();
                            row[PickListValue] = item;
                            row[PickListId] = id;
                            picklistValueTable.Rows.Add(row);
                            updatedPickListChildRowIds.AddLast(row.RowId);
                        }
                    }
                }

                // Only the recorded rows are committed; any row left out of this list would stay
                // pending.
                db.AcceptChanges(updatedPickListChildRowIds);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Get all the pid sizes from the mapping.
        /// If bIsMetric is true, metric sizes in pid will be returned.
        /// If bIsMetric is false, imperial sizes in pid will be returned.
        /// Only sizes in pid are returned. Sizes in 3d specs but not in pid are not returned.
        /// </summary>
        /// <returns>A string collection containing the pid sizes.</returns>
        private static StringCollection GetPIdSizes(bool bIsMetric)
        {
            // A null mapping means no 3D spec is set up for the project yet, so callers get null
            // and treat it as no sizes.
            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();

            // Hasn't picked up 3d spec in project, just return        
            if (null == mapping)
                return null;
            StringCollection size2DCol = new StringCollection();
            StringCollection size3DDummy = new StringCollection();
            // The 3D sizes are filled too but not used here.
            PnPInterop.GetAllMappedPIDSizes(bIsMetric, size2DCol, size3DDummy);
            return size2DCol;
        }

        /// <summary>
        /// Only the four metric standards named below count as metric, matched case-insensitively;
        /// no project counts as imperial.
        /// </summary>
        public static bool IsMetricProject()
        {
            Project activeProject = PlantApplication.ProjectPart("PnId");

            // If there is no project, assume it is not a metric project
            if (null == activeProject)
                return false;

            bool bIsMetric = false;

            string strStandard = activeProject.ProjectStandardAsString;
            if ((string.Compare(strStandard, "epip_metric", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(strStandard, "edin_metric", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(strStandard, "eiso_metric", StringComparison.OrdinalIgnoreCase) == 0) ||
                (string.Compare(strStandard, "ejis_metric", StringComparison.OrdinalIgnoreCase) == 0))
                bIsMetric = true;

            return bIsMetric;
        }

        /// <summary>
        /// Writes pending mapping changes, including those from UpdateSizeMappingIn3dCache.
        /// </summary>
        public static void Save3dMapping()
        {
            // This will only be called in a project manager command
            PnPInteropMapping.GetInteropMapping().CommitChanges();
        }

        /// <summary>
        /// Unload then Load discards uncommitted cache changes and rereads the stored mapping.
        /// </summary>
        public static void Reload3dMapping()
        {
            // This will only be called in a project manager command
            PnPInteropMapping.GetInteropMapping().Unload();
            PnPInteropMapping.GetInteropMapping().Load();
        }

        // If bAdd = true, the size will be added, else, the size will be removed.
        public static void UpdateSizeMappingIn3dCache(string strSize, bool bAdd)
        {
            if (string.IsNullOrEmpty(strSize))
                return;

            PnPInteropMapping mapping = PnPInteropMapping.GetInteropMapping();
            if (null == mapping)
                return;

            PnPMap currentMap = mapping.GetCurrentMap();
            if (null == currentMap)
                return;

            UpdateSizeMappingInCache(currentMap, strSize, bAdd);
        }

        /// <summary>
        /// A new size is added with the unassigned 3D size; removal and duplicate checks ignore
        /// letter case.
        /// </summary>
        private static void UpdateSizeMappingInCache(PnPMap map, string strSize, bool bAdd)
        {
            if ((null == map) || string.IsNullOrEmpty(strSize))
                return;

            try
            {                
                PnPClassMap sizePairs = map.FindClassPropertyMapByClassName(global::PnIDToSpecMappingUtils.PIDToSpecSizeMapKey);
                // When the class map or pair collection is missing a new one is made, but it is
                // not attached to the map, so edits to it are not kept.
                if (null == sizePairs)
                    sizePairs = new PnPClassMap();

                PnPPropertyPairCollection propertyPairs = sizePairs.PropertyPairCollection;
                if (null == propertyPairs)
                    propertyPairs = new PnPPropertyPairCollection();

                if (bAdd)
                {
                    if (DoesSizeExistInMap(propertyPairs, strSize))
                        return;

                    PnPPropertyPair propertyPair = new PnPPropertyPair();
                    propertyPair.Name = strSize;
                    propertyPair.ExternalPropertyName = Resources.IDS_3DSIZE_UNASSIGNED;
                    propertyPairs.Add(propertyPair);
                    return;
                }
                else
                {
                    if (!DoesSizeExistInMap(propertyPairs, strSize))
                        return;

                    propertyPairs.Remove(strSize);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Case-insensitive, so "DN50" and "dn50" count as the same size.
        /// </summary>
        private static bool DoesSizeExistInMap(PnPPropertyPairCollection pairs, string strSize)
        {
            if (string.IsNullOrEmpty(strSize) || (null == pairs) || (pairs.Count <= 0))
                return false;

            foreach (PnPPropertyPair pair in pairs)
            {
                if (string.Compare(pair.Name, strSize, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        public static void ReloadPickListsInProject()
        {
            Project activeProject = PlantApplication.ProjectPart("PnId");
            if (null == activeProject)
                return;

            activeProject.ReloadPicklists();
        }

        /// <summary>
        /// True for any of the three built-in size picklist names, ignoring case.
        /// </summary>
        public static bool IsDefaultSizePickList(string strPickListName)
        {
            if (string.IsNullOrEmpty(strPickListName))
                return false;

            if ((string.Compare(strPickListName, SizePickListName, StringComparison.OrdinalIgnoreCase) == 0)
                || (string.Compare(strPickListName, SizeImperialPickListName, StringComparison.OrdinalIgnoreCase) == 0)
                || (string.Compare(strPickListName, SizeMetricPickListName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return true;
            }

            return false;
        }
    }
}
