/*
 * Keeps the project's spec-driven flag in the project variables table of the PnP database, and
 * caches it in a nullable field that ClearCache resets and then re-reads before notifying
 * listeners. Checks an object against the specs by reading its class, Spec and Size through the
 * DataLinksManager and passing them to static methods reached by reflection in a separately loaded
 * UI assembly. That assembly also supplies project specs that are merged into the Spec picklist.
 * Collects the specs used by a drawing's inline assets and pipelines. Compares and merges this
 * project with another, building name-keyed style and annotation-style conflicts and then
 * resolving the selected ones by copying, updating or deleting styles in the symbol-and-style
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Xml.XPath;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows.ToolPalette;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks.QuickAccess;
using Autodesk.ProcessPower.Plant3DObjects;
using Autodesk.ProcessPower.PnID.Electrical;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.PnIDProcessUtils;
using Autodesk.ProcessPower.ToolPalette;
using Autodesk.ProcessPower.PnidUtility;
using PnPCommonUiUtils = Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PlantPartSpec;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using RegUtils = Autodesk.ProcessPower.Common.RegUtils;
using Arc = Autodesk.AutoCAD.DatabaseServices.Arc;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using RetCode = Autodesk.ProcessPower.PlantInstance.RetCode;
using DataLinksManager = Autodesk.ProcessPower.DataLinks.DataLinksManager;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// PnIdProject class
    /// </summary>
    public partial class PnIdProject : Project
    {
        #region Methods which set/get "Spec Driven Mode" keyword

        /// <summary>
        /// Stores the flag as the text Convert.ToString gives for a bool ("True" or "False") in the
        /// variables row whose name column holds the spec-driven variable name, creating that row
        /// when none exists. The cached field and listeners are updated only after AcceptChanges
        /// succeeds. Any exception is swallowed, which leaves both the cache and the notification
        /// untouched.
        /// </summary>
        public void SetIsSpecDrivenProject(bool bIsOn)
        {
            // Without a data links manager, database or variables table there is nowhere to store
            // the flag, so each of these early returns leaves the cache and listeners as they
            // were.
            if (DataLinksManager == null)
            {
                return;
            }

            PnPDatabase pnpDwpDb = DataLinksManager.GetPnPDatabase();
            if (pnpDwpDb == null)
            {
                return;
            }

            PnPTable pnpTable = pnpDwpDb.Tables[PnPProjectVariablesTableName];
            if (pnpTable == null)
            {
                return;
            }
            try
            {
                PnPRow realRow = FindCurrentProjectRow(pnpTable);
                if (realRow == null)
                {
                    // The first time the flag is set, a new row is added holding only the variable
                    // name. Its value is filled in below, on the same path as an existing row.
                    realRow = pnpTable.NewRow();
                    realRow[VariableNameColumn] = VarName_IsSpecDrivenProject;
                    pnpTable.Rows.Add(realRow);
                }
                realRow[VariableValueColumn] = Convert.ToString(bIsOn);

                // The commit is scoped to an id array that holds just this one row.
                PnPRowIdArray rowIDAry = new PnPRowIdArray();
                rowIDAry.AddLast(realRow.RowId);
                pnpDwpDb.AcceptChanges(rowIDAry);
                // The cache is written after the commit, so a commit that throws jumps to the
                // catch and never records a value that was not stored.
                this.isSpecDrivenProject = bIsOn;
                NotifySpecDrivenPnIdProjectTypeChanged(bIsOn);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pushes the ToString text of VGripsIndex to the VGrips environment setting. ClearCache
        /// calls this, so the setting is re-applied whenever cached project state is dropped.
        /// </summary>
        private void ResetVariablesFromXml()
        {
            PnPCommonUiUtils.CommonUIUtils.acedSetEnv("VGrips", VGripsIndex.ToString());
        }

        /// <summary>
        /// Order matters here. The cached flag is cleared before NotifyRibbonAfterSyncingDown,
        /// which calls IsSpecDrivenProject, so listeners get a value re-read from the database
        /// rather than the old cached one.
        /// </summary>
        public override void ClearCache()
        {
            isSpecDrivenProject = null;
            NotifyRibbonAfterSyncingDown();
            ResetVariablesFromXml();
        }
        /// <summary>
        /// Reads the flag, from the database when the cache is empty, and raises the type-changed
        /// notification with it even when the value has not changed.
        /// </summary>
        private void NotifyRibbonAfterSyncingDown()
        {
            bool bIsSpecDriveMode = IsSpecDrivenProject();
            NotifySpecDrivenPnIdProjectTypeChanged(bIsSpecDriveMode);
        }

        /// <summary>
        /// Get isSpecDrivenProject field in PnIdSpecialProject object
        /// </summary>
        /// <returns></returns>
        public override bool IsSpecDrivenProject()
        {
            // Loads the flag once and serves it from the nullable field afterwards; only
            // ClearCache sets the field back to null. The field is set to false before any lookup,
            // so a missing manager, database, table or row, or a failed conversion, leaves false
            // cached until the next ClearCache.
            if (isSpecDrivenProject.HasValue)
                return isSpecDrivenProject.Value;

            this.isSpecDrivenProject = false;
            // The null-conditional chain turns a missing manager or database into a null table
            // instead of an exception.
            PnPTable prjTable = DataLinksManager?.GetPnPDatabase()?.Tables[PnPProjectVariablesTableName];

            if (prjTable == null)
            {
                return this.isSpecDrivenProject.Value;
            }

            try
            {
                PnPRow realRow = FindCurrentProjectRow(prjTable);

                // A missing row gives a null object, and Convert.ToBoolean returns false for null.
                // Stored text "True" in any case gives true. Text that is not a boolean throws
                // FormatException, which the catch ignores, so false stays cached.
                this.isSpecDrivenProject = Convert.ToBoolean(realRow?[VariableValueColumn]);
            }
            catch
            {
            }
            // The field always holds a value at this point because it was set to false above; the
            // HasValue test only guards the Value access.
            return isSpecDrivenProject.HasValue && isSpecDrivenProject.Value;
        }

        /// <summary>
        /// Finds the row by the variable-name column alone, quoting the column name and value with
        /// the database's SQL helpers. When several rows share that name, the first one Select
        /// returns is used; no match gives null.
        /// </summary>
        private PnPRow FindCurrentProjectRow(PnPTable prjTable)
        {
            if (prjTable == null)
            {
                return null;
            }

            string strFilter = String.Format("{0}={1}",
               PnPDatabase.ToSQLIdentifier(VariableNameColumn),
               PnPDatabase.ToSQLLiteral(VarName_IsSpecDrivenProject));
            PnPRow[] rowsArray = prjTable.Select(strFilter);
           
            if (rowsArray == null || rowsArray.Length == 0)
            {
                return null;
            }
            return rowsArray[0];
        }


        #endregion
        /// <summary>
        /// The IsOnSpec method checks the object against the project specs: it returns the non-spec
        /// state if the object is not validated, the spec state if the object is compliant
        /// with project specs, and the off-spec state if it is not compliant.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="dlMgr"></param>
        /// <returns></returns>
        public override OffSpecCheckingStatus IsOnSpec(ObjectId id, DataLinksManager dlMgr)
        {
            // Returns the non-spec state whenever the object cannot be judged: a null id or
            // manager, a class that needs no validation, a helper type that cannot be loaded,
            // spec-driven mode disabled for the class, or any exception. Otherwise the result is
            // the spec state only when both IsSpecValid and IsPartSizeValid return true, and the
            // off-spec state in every other case.
            if (id.IsNull || dlMgr == null)
            {
                return OffSpecCheckingStatus.SYNTAX_STATE_NON_SPEC;
            }

            OffSpecCheckingStatus offSpecStatus = OffSpecCheckingStatus.SYNTAX_STATE_NON_SPEC;
            try
            {
                // Class name, Spec and Size are read up front through helpers that return null
                // rather than throw, so a missing property reaches the validators as null.
                string className = GetClassName(id, dlMgr);
                string strSpec = GetProperty(id, dlMgr, "Spec");
                string strPartSize = GetProperty(id, dlMgr, "Size");
                // Classes that need no validation never touch the helper and keep the non-spec
                // default.
                if (DoesClassNeedValidate(className))
                {                    
                    Type classType = null;
                    // The spec helper lives in a UI assembly loaded by path from the vertical
                    // install folder. A missing file makes LoadFrom throw, and the catch below
                    // turns that into the non-spec result.
                    string strPlantIUIDllPath = RegUtils.GetAcadVerticalPath("PnIDUIMgd.dll");
                    string typeName = "Autodesk.ProcessPower.PnIDUi.SpecUtils";
                    Assembly asm = System.Reflection.Assembly.LoadFrom(strPlantIUIDllPath);
                    if (asm != null)
                    {
                        classType = asm.GetType(typeName);
                    }
                    if (null == classType)
                    {
                        return offSpecStatus;
                    }
                    string memberName = "IsSpecDrivenEnabled";
                    // Each helper is a public static method invoked by name. Its boxed result is
                    // cast to bool, so a non-bool return throws and ends in the catch.
                    bool bIsEnabled = (bool)classType.InvokeMember(memberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, new Object[] { className });
                    if (!bIsEnabled)
                    {
                        return offSpecStatus;
                    }
                    bool bIsValid = false;
                    memberName = "IsSpecValid";
                    // Part size is checked only when the spec is valid. An invalid spec therefore
                    // leaves bIsValid false and yields the off-spec state without the size being
                    // consulted, exactly as a valid spec with an unsupported size does.
                    if((bool)classType.InvokeMember(memberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, new Object[] { strSpec }))
                    {
                        memberName = "IsPartSizeValid";
                        bIsValid = (bool)classType.InvokeMember(memberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, new Object[] { strSpec, className, strPartSize });
                    }
                    if (bIsValid)
                    {
                        offSpecStatus = OffSpecCheckingStatus.SYNTAX_STATE_SPEC;
                    }
                    else
                    {
                        offSpecStatus = OffSpecCheckingStatus.SYNTAX_STATE_OFF_SPEC;
                    }
                }
            }
            catch
            {
            }
            // Exceptions from the class or property reads or from the reflection calls are
            // swallowed, so they return the non-spec default.
            return offSpecStatus;
        }


        /// <summary>
        /// Whether the Part List needs validation on the IsSpecDriven Project
        /// </summary>
        /// <param name="strClassName"></param>
        /// <returns></returns>
        public bool DoesClassNeedValidate(string strClassName)
        {
            // Answers true (validate) by default: an empty name, no PnP database, or a name with
            // no matching table all give true. Only tables that are kinds of one of the five
            // listed base classes are exempt. For example, a class whose table derives from
            // Equipment returns false, and IsOnSpec then reports it as non-spec.
            if (String.IsNullOrEmpty(strClassName))
            {
                return true;
            }

            PnPDatabase pnpDb = this.DataLinksManager.GetPnPDatabase();
            if (pnpDb == null)
            {
                return true;
            }

            PnPTable classTable = null;
            // Contains is checked first so that an unknown class name leaves classTable null
            // instead of reaching the indexer.
            if (pnpDb.Tables.Contains(strClassName))
            {
                classTable = pnpDb.Tables[strClassName];
            }
            if (classTable == null)
            {
                return true;
            }

            if (classTable.IsKindOf("NonEngineeringItems")
                || classTable.IsKindOf("Equipment")
                || classTable.IsKindOf("Instrumentation")
                || classTable.IsKindOf("SignalLines")
                || classTable.IsKindOf("Nozzles"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps GetObjectClassname so callers get null, rather than an exception, for a null id, a
        /// missing manager or a failed lookup.
        /// </summary>
        public string GetClassName(ObjectId id, DataLinksManager dlMgr)
        {
            if (id.IsNull || dlMgr == null)
            {
                return null;
            }
            try
            {
                return dlMgr.GetObjectClassname(id);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Reads one property by building a one-item request collection and taking the first value
        /// returned. A null id or manager, an empty result, or any exception all give null, so
        /// callers cannot tell a missing property from a failed read.
        /// </summary>
        public string GetProperty(ObjectId id, DataLinksManager dlMgr, string strPropertyName)
        {
            if (id.IsNull || dlMgr == null)
            {
                return null;
            }
            try
            {
                System.Collections.Specialized.StringCollection props =
                    new System.Collections.Specialized.StringCollection();
                props.Add(strPropertyName);

                System.Collections.Specialized.StringCollection values =
                    dlMgr.GetProperties(id, props, true);
                if (values == null || values.Count <= 0)
                {
                    return null;
                }
                // A null entry makes ToString throw; the catch handles that and the method returns
                // null.
                return values[0].ToString();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Get "Spec" Picklist of project
        /// </summary>
        /// <param name="bSpecDriven"> 
        ///  whether is specdrivenProject
        /// </param>
        public List<string> GetSpecList(bool bSpecDriven)
        {
            // Returns null only when the Spec picklist itself is missing; an empty picklist gives
            // an empty list.
            PnPPicklist pick = GetPickListValue(Spec_PickListName);
            if (pick == null)
            {
                return null;
            }

            List<string> specList = new List<string>();
            // Picklist values are copied as they are, so duplicates already in the picklist are
            // kept.
            for (int i = 0; i < pick.Count; i++)
            {
                PnPPicklistItem item = pick[i];
                specList.Add(item.Value);
            }
            // In spec-driven mode, the project specs from the UI helper are appended, adding only
            // names not already present (an exact, case-sensitive match). Example: picklist ["B",
            // "A"] and project specs ["A", "C"] give ["A", "B", "C"] after the sort.
            if (bSpecDriven)
            {
                Type classType = null;
                string strPlantIUIDllPath = RegUtils.GetAcadVerticalPath("PnIDUIMgd.dll");
                string typeName = "Autodesk.ProcessPower.PnIDUi.SpecUtils";
                Assembly asm = System.Reflection.Assembly.LoadFrom(strPlantIUIDllPath);
                if (asm != null)
                {
                    classType = asm.GetType(typeName);
                }
                // This early return and the one after the helper call both skip the final Sort.
                // When the helper type or its spec list is unavailable, the caller gets the
                // picklist values in picklist order.
                if (null == classType)
                {
                    return specList;
                }
                string memberName = "GetProjectSpecs";
                // Unlike the reflection in IsOnSpec, this block has no catch, so a failing
                // assembly load or GetProjectSpecs call propagates to the caller.
                StringCollection strCol = (StringCollection)classType.InvokeMember(memberName, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, new Object[] { });
                if (strCol == null || strCol.Count <= 0)
                {
                    return specList;
                }
                //merge the spec list
                foreach (string strSpec in strCol)
                {
                    if (!specList.Contains(strSpec))
                    {
                        specList.Add(strSpec);
                    }
                }
            }
            // Sorts with the default string comparer, which is culture-sensitive.
            specList.Sort();
            return specList;
        }

/// <summary>
        /// Retrieve all the specs of parts used by project
        /// </summary>
        /// <param name="dwgDB"></param>
        /// <returns></returns>
        public StringCollection GetSpecFilesUsedInCurrentDb(Database dwgDB)
        {
            // Collects each distinct Spec value used by rows of the InLineAssets and PipeLines
            // tables. Empty values are left out, as are the four custom-part and placeholder spec
            // names, which are compared ignoring case. The result holds no duplicates across the
            // two tables and keeps first-seen order; a missing PnP database gives an empty
            // collection.
            StringCollection strCol = new StringCollection();

            PnPDatabase pnPDatabase = DataLinksManager.GetPnPDatabase();
            if (pnPDatabase == null)
            {
                return strCol;
            }

            string[] tableNames = new string[] { "InLineAssets", "PipeLines" };
            // When a drawing is given, the distinct select is limited to the row ids linked to
            // that drawing. With no drawing, null is passed and the limit is left to
            // SelectDistinct.
            PnPRowIdArray rowIds = dwgDB == null ? null : DataLinksManager.SelectAcPpRowIds(dwgDB);
            StringCollection strColProps = new StringCollection();
            // SelectDistinct is asked for distinct values of just this one column in each table.
            strColProps.Add(SpecPropName);
            // parser all those tables.
            foreach (string strTableName in tableNames)
            {
                // Tables absent from this project's database are skipped rather than treated as
                // errors.
                if (pnPDatabase.Tables.Contains(strTableName))
                {
                    // use the distinct select from PnPDB to get all the specs
                    foreach (DataRow dr in pnPDatabase.Tables[strTableName].SelectDistinct(strColProps, null, rowIds).Rows)
                    {
                        // Null Spec cells are skipped before conversion, and empty strings are
                        // dropped by the filter below.
                        if (!dr.IsNull(SpecPropName))
                        {
                            // get the spec file name, and add to the collection
                            string strSpec = Convert.ToString(dr[SpecPropName]);
                            if (!String.IsNullOrEmpty(strSpec)
                                && String.Compare(strSpec, "CustomParts Imperial", StringComparison.OrdinalIgnoreCase) != 0
                                && String.Compare(strSpec, "CustomParts Metric", StringComparison.OrdinalIgnoreCase) != 0
                                && String.Compare(strSpec, "Placeholder Imperial", StringComparison.OrdinalIgnoreCase) != 0
                                && String.Compare(strSpec, "Placeholder Metric", StringComparison.OrdinalIgnoreCase) != 0
                                )
                            {
                                // The same spec can appear in both tables, so this check keeps
                                // each name once. It is an exact match, so names that differ only
                                // in case are both kept.
                                if (!strCol.Contains(strSpec))
                                {
                                    strCol.Add(strSpec);
                                }
                            }
                        }
                    }
                }
            }

            return strCol;
        }

        /// <summary>
        /// Compare with another project
        /// </summary>
        /// <param name="tempPrj">another project we compare with</param>
        /// <param name="diffs">conflicts</param>
        public override void Compare(Project tempPrj, ProjectDiffs diffs)
        {
            // The steps run in a fixed order because each propagation pass reads conflicts filled
            // in by the compare before it. Styles are compared before their classes take them up.
            // Blocks are compared only after both style kinds, so they can be pushed into the
            // style and annotation-style conflict sets. When the other project is not a
            // PnIdProject, only the base comparison is made.
            base.Compare(tempPrj, diffs);
            PnIdProject prj = tempPrj as PnIdProject;
            if (prj == null)
            {
                return;
            }

            // compare the graphical styles and annotation styles
            this.CompareStyles(prj, diffs);
            base.PropagateStylesInClasses(tempPrj, diffs);
            this.CompareAnnoStyles(prj, diffs);
            base.PropagateAnnoStylesInClasses(tempPrj, diffs);
            base.CompareBlocks(prj, diffs);
            base.PropagateBlocksInStyles(tempPrj, diffs.StyleConflicts.Values, diffs.BlockConflicts);
            base.PropagateBlocksInStyles(tempPrj, diffs.AnnoStyleConflicts.Values, diffs.BlockConflicts);
            PropagateSpecialPicklists(tempPrj, diffs);
            VerifyTablesParents(prj, diffs);
            CompareColorSettings(prj, diffs);
            CompareReports(prj, diffs);
            CompareSupportFiles(prj, diffs);
            CompareGeneralSettings(prj, diffs);
            this.CompareDataViews(prj, diffs);
        }

        /// <summary>
        /// Merge with another project
        /// </summary>
        /// <param name="tempPrj">another project we Merge with</param>
        /// <param name="diffs">conflicts</param>
        /// <param name="bCommit">to commit the merge change, or delay the commit</param>
        public override void Merge(Project tempPrj, ProjectDiffs diffs, bool bCommit)
        {
            // The base merge always runs with commit disabled, so base and P&ID-specific changes
            // are committed together once, by CommitMerge at the end. When bCommit is false, none
            // of it is committed here.
            base.Merge(tempPrj, diffs, false);
            PnIdProject prj = tempPrj as PnIdProject;
            if (prj != null)
            {
                // Merge the symbols and styles
                this.MergeStyles(prj, diffs);
                this.MergeAnnoStyles(prj, diffs);
                base.MergeBlocks(prj, diffs);

                this.MergeColorSettings(prj, diffs);
                this.MergeReports(prj, diffs);
                this.MergeSupportFiles(prj, diffs);
                this.MergeGeneralSettings(prj, diffs);
                this.MergeDataViews(prj, diffs);
            }
            // The commit happens even when the other project is not a PnIdProject, and then covers
            // only what the base merge changed.
            if (bCommit)
            {
                base.CommitMerge(diffs);
            }
        }


        /// <summary>
        /// Compare the graphical styles
        /// </summary>
        /// <param name="tempPrj"> another project opened in the temporary database</param>
        /// <param name="diffs">The conflicts, they will be updated</param>
        public virtual void CompareStyles(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Compares graphical styles by name. For a shared name both styles are opened
            // read-only and compared only when their class names match, ignoring case, and
            // StyleType gives both the same non-zero code. A compared style that differs gets a
            // general conflict, and an equal one gets no entry. Every other shared-name case, read
            // failures included, is recorded as cfIdentical, with a FatalError attached when both
            // class names were read.
            Dictionary<string, ObjectId> sourceStyles = tempPrj.GetAllStyles(DICTIONARY_GRAPHICALSTYLES);
            Dictionary<string, ObjectId> targetStyles = GetAllStyles(DICTIONARY_GRAPHICALSTYLES);

            foreach (KeyValuePair<string, ObjectId> kvp in sourceStyles)
            {
                string name = kvp.Key;
                ObjectId sourceStyleId = kvp.Value;
                ObjectId targetStyleId;
                if (targetStyles.TryGetValue(name, out targetStyleId) == false)
                {
                    diffs.StyleConflicts.Add(name, new ObjectConflict
                    {
                        Name = name,
                        Type = ConflictType.cfMissingInTarget,
                        Category = ConflictCategory.cgTable,
                        SourceObject = sourceStyleId
                    });
                    continue;
                }
                // bIdentical starts true and is cleared only when the two styles are actually
                // compared, so it marks the cases that could not be compared. bOnlyReferenceDif is
                // true only when CompareGraphicalStyles finds the styles equal.
                bool bIdentical = true;
                bool bOnlyReferenceDif = false;
                bool bWrongType = false;
                string className1 = null, className2 = null;
                try
                {
                    // Source and target live in different databases, so each gets its own
                    // open-close transaction. The target one starts only for a source style with a
                    // non-zero type code; for code 0, className2 stays null and no error is
                    // attached below.
                    using (Transaction tSource = sourceStyleId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        Style sourceStyle = tSource.GetObject(sourceStyleId, OpenMode.ForRead) as Style;
                        className1 = sourceStyle.ClassName;
                        int sourceStyleType = StyleType(sourceStyle);
                        if (sourceStyleType > 0)
                        {
                            using (Transaction tTarget = targetStyleId.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                Style targetStyle = tTarget.GetObject(targetStyleId, OpenMode.ForRead) as Style;
                                className2 = targetStyle.ClassName;
                                int targetStyleType = StyleType(targetStyle);
                                // When class names match but the type codes differ, neither flag
                                // changes, and that combination later selects the style-types
                                // error.
                                if (String.Compare(className1, className2, StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    //Do not raise this exception, since it will raise a later 
                                    //exception and roll back every thing
                                    bWrongType = true;
                                }
                                else if (sourceStyleType == targetStyleType)
                                {
                                    bIdentical = false;
                                    bOnlyReferenceDif = CompareGraphicalStyles(tSource, sourceStyle, tTarget, targetStyle);
                                }
                                // Both transactions only open objects for read, so committing them
                                // just ends them.
                                tTarget.Commit();
                            }
                        }
                        tSource.Commit();
                    }
                }
                catch
                {
                }
                // Example: a shared name with class names "A" and "B" sets bWrongType and gives a
                // cfIdentical conflict carrying etStyleError. The same class with one AssetStyle
                // and one LineStyle gives etStyleTypesError instead.
                if (bIdentical)
                {
                    ObjectConflict conflict = new ObjectConflict
                    {
                        Name = name,
                        Type = ConflictType.cfIdentical,
                        Category = ConflictCategory.cgTable,
                        SourceObject = sourceStyleId,
                        TargetObject = targetStyleId
                    };
                    if (className1 != null && className2 != null)
                    {
                        // Each class name is turned into a table name local to its project for the
                        // message, while the raw class names are also kept on the error.
                        string sourceTableName = base.LocalTableName(diffs.PartName, tempPrj.OwnerPlantProject, className1);
                        string targetTableName = base.LocalTableName(diffs.PartName, base.OwnerPlantProject, className2);
                        conflict.Error = new FatalError
                        {
                            Type = bWrongType ? FatalError.ErrorType.etStyleError : FatalError.ErrorType.etStyleTypesError,
                            Message = bWrongType
                                ? String.Format(Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_PROJECT_MERGE_STYLE_ERROR, name, sourceTableName, targetTableName)
                                : String.Format(Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_PROJECT_MERGE_STYLE_TYPES_ERROR, name, sourceTableName, targetTableName),
                            TableName = name,
                            SourceProjectName = tempPrj.OwnerPlantProject.Name,
                            TargetProjectName = base.OwnerPlantProject.Name,
                            SourceTableName = className1,
                            TargetTableName = className2
                        };
                    }
                    diffs.StyleConflicts.Add(name, conflict);
                }
                else if (bOnlyReferenceDif == false)
                {
                    // Styles that were compared and differ become general conflicts, which
                    // MergeStyles resolves with UpdateStyle. Equal ones add nothing, so they are
                    // absent from StyleConflicts.
                    diffs.StyleConflicts.Add(name, new ObjectConflict
                    {
                        Name = name,
                        Type = ConflictType.cfGeneralConflict,
                        Category = ConflictCategory.cgTable,
                        SourceObject = sourceStyleId,
                        TargetObject = targetStyleId
                    });
                }
            }
            // the following case should never be hit since the styles are managed by Project Manager
            // Adding the styles via Pnids editor or database commands lead to inconsistent state between
            // the project and its minipack
            if (diffs.IgnoreDeleted == false)
            {
                // Only names missing from the source are added here, so these keys never collide
                // with those added in the first loop.
                foreach (KeyValuePair<string, ObjectId> kvp in targetStyles)
                {
                    string name = kvp.Key;
                    ObjectId targetStyleId = kvp.Value;
                    ObjectId sourceStyleId;
                    if (sourceStyles.TryGetValue(name, out sourceStyleId) == false)
                    {
                        diffs.StyleConflicts.Add(name, new ObjectConflict
                        {
                            Name = name,
                            Type = ConflictType.cfMissingInSource,
                            Category = ConflictCategory.cgTable,
                            TargetObject = targetStyleId
                        });
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a style to a small code that decides comparability and which properties to check: 1
        /// asset, 2 line, 3 off-page connector, 4 annotation, and 0 for anything else, including
        /// null. The tests run in this order, so a style that passes more than one gets the first
        /// matching code.
        /// </summary>
        internal int StyleType(Style style)
        {
            if (style is Autodesk.ProcessPower.Styles.AssetStyle)
            {
                return 1;
            }
            else if (style is Autodesk.ProcessPower.Styles.LineStyle)
            {
                return 2;
            }
            else if (style is Autodesk.ProcessPower.Styles.OffPageConnectorStyle)
            {
                return 3;
            }
            else if (style is Autodesk.ProcessPower.Styles.AnnotationStyle)
            {
                return 4;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Compare two graphical styles
        /// </summary>
        /// <param name="tSource">The transaction of the source project opened in the temporary drawing</param>
        /// <param name="sourceStyle">A style in the source project</param>
        /// <param name="tTarget">The transaction of the target project opened in the working drawing</param>
        /// <param name="targetStyle">A style in the target project</param>
        /// <returns>true if all the style properties except the nozzles pointing to the styles are identical</returns>
        public bool CompareGraphicalStyles(Transaction tSource, Autodesk.ProcessPower.Styles.Style sourceStyle,
                                    Transaction tTarget, Autodesk.ProcessPower.Styles.Style targetStyle)
        {

            // Returns true only when the shared properties match, as judged by the four-argument
            // CompareStyles overload, and the type-specific properties match too. Referenced
            // styles (auto nozzle, flow arrow, multiline) are compared by name rather than by
            // ObjectId, because the two styles live in different databases. Code 4, code 0 and any
            // exception return false, so such styles always count as differing.
            if (CompareStyles(tSource, sourceStyle, tTarget, targetStyle) == false)
            {
                return false;
            }
            try
            {
                int type = StyleType(sourceStyle);
                switch (type)
                {
                    case 1:
                    // Off-page connector styles go through the same asset-style checks, read
                    // through an AssetStyle cast.
                    case 3:
                        Autodesk.ProcessPower.Styles.AssetStyle assetStyle1 = sourceStyle as Autodesk.ProcessPower.Styles.AssetStyle;
                        Autodesk.ProcessPower.Styles.AssetStyle assetStyle2 = targetStyle as Autodesk.ProcessPower.Styles.AssetStyle;
                        if (assetStyle1.JoinType != assetStyle2.JoinType)
                        {
                            return false;
                        }
                        if (assetStyle1.ScaleMode != assetStyle2.ScaleMode)
                        {
                            return false;
                        }
                        if (assetStyle1.RotateOnInsert != assetStyle2.RotateOnInsert)
                        {
                            return false;
                        }
                        if (assetStyle1.ScaleOnInsert != assetStyle2.ScaleOnInsert)
                        {
                            return false;
                        }
                        if (assetStyle1.MirrorOnInsert != assetStyle2.MirrorOnInsert)
                        {
                            return false;
                        }
                        if (assetStyle1.ScaleFactor != assetStyle2.ScaleFactor)
                        {
                            return false;
                        }
                        if (assetStyle1.AutoNozzle != assetStyle2.AutoNozzle)
                        {
                            return false;
                        }
                        // Both ids must be null or both set. Only when they are set is each
                        // referenced style opened, through the transaction of its own database,
                        // and the two names compared.
                        if (assetStyle1.AutoNozzleStyleId.IsNull != assetStyle2.AutoNozzleStyleId.IsNull)
                        {
                            return false;
                        }
                        if (assetStyle1.AutoNozzleStyleId.IsNull == false)
                        {
                            //To compare nozzles
                            Style autoNozzleStyle1 = tSource.GetObject(assetStyle1.AutoNozzleStyleId, OpenMode.ForRead) as Style;
                            Style autoNozzleStyle2 = tTarget.GetObject(assetStyle2.AutoNozzleStyleId, OpenMode.ForRead) as Style;
                            if (autoNozzleStyle1.Name != autoNozzleStyle2.Name)
                            {
                                return false;
                            }
                        }
                        break;
                    case 2:
                        Autodesk.ProcessPower.Styles.LineStyle lineStyle1 = sourceStyle as Autodesk.ProcessPower.Styles.LineStyle;
                        Autodesk.ProcessPower.Styles.LineStyle lineStyle2 = targetStyle as Autodesk.ProcessPower.Styles.LineStyle;
                        if (lineStyle1.GapPriority != lineStyle2.GapPriority)
                        {
                            return false;
                        }
                        if (lineStyle1.ShowFlowDirection != lineStyle2.ShowFlowDirection)
                        {
                            return false;
                        }
                        if (lineStyle1.FlagType != lineStyle2.FlagType)
                        {
                            return false;
                        }
                        if (lineStyle1.SlineType != lineStyle2.SlineType)
                        {
                            return false;
                        }
                        // The same null-or-both rule applies to the flow arrow style and then to
                        // the multiline style, each opened in its own database.
                        if (lineStyle1.FlowArrowStyleId.IsNull != lineStyle2.FlowArrowStyleId.IsNull)
                        {
                            return false;
                        }
                        else if (lineStyle1.FlowArrowStyleId.IsNull == false)
                        {
                            //To compare flow arrow styles
                            Style flowArrowStyle1 = tSource.GetObject(lineStyle1.FlowArrowStyleId, OpenMode.ForRead) as Style;
                            Style flowArrowStyle2 = tTarget.GetObject(lineStyle2.FlowArrowStyleId, OpenMode.ForRead) as Style;
                            if (flowArrowStyle1.Name != flowArrowStyle2.Name)
                            {
                                return false;
                            }
                        }
                        if (lineStyle1.MlineStyleId.IsNull != lineStyle2.MlineStyleId.IsNull)
                        {
                            return false;
                        }
                        else if (lineStyle1.MlineStyleId.IsNull == false)
                        {
                            //To compare multiline styles
                            MlineStyle mlStyle1 = tSource.GetObject(lineStyle1.MlineStyleId, OpenMode.ForRead) as MlineStyle;
                            MlineStyle mlStyle2 = tTarget.GetObject(lineStyle2.MlineStyleId, OpenMode.ForRead) as MlineStyle;
                            if (mlStyle1.Name != mlStyle2.Name)
                            {
                                return false;
                            }
                        }
                        break;
                    default:
                        // Annotation and unknown styles are not compared here and count as
                        // different.
                        return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the selected conflicts that are not yet fixed, working in the symbol-and-style
        /// drawings of both projects. Missing-in-target styles are copied, general conflicts are
        /// updated from the source, and missing-in-source styles are deleted from the target's
        /// graphical styles dictionary. A conflict is marked fixed, and PSSChanged set, only when
        /// its operation reports success. cfIdentical conflicts match no case and stay unfixed.
        /// </summary>
        public virtual void MergeStyles(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Returns before anything is logged when no style conflict is selected.
            if (SomethingSelected(diffs.StyleConflicts.Values) == false)
            {
                return;
            }
            diffs.WriteToLog(Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_PROJECT_MERGE_CATEGORY_GRAPHICALSTYLES, LogLevel.ll2);
            Database source = tempPrj.SymbolAndStyleDwg;
            Database target = this.SymbolAndStyleDwg;
            // Without either drawing nothing can be merged, and no conflict is marked fixed.
            if (source == null || target == null)
            {
                return;
            }
            foreach (Conflict conflict in diffs.StyleConflicts.Values)
            {
                if (conflict.Fixed || conflict.Selected == false)
                {
                    continue;
                }
                // The logger scope is disposed for each conflict, so each conflict's entries are
                // grouped at the next log level even when the catch skips ahead.
                using (diffs.NewLogger(conflict, LogLevel.ll3))
                {
                    try
                    {
                        switch (conflict.Type)
                        {
                            case ConflictType.cfMissingInTarget:
                            case ConflictType.cfGeneralConflict:
                                if (conflict.Type == ConflictType.cfMissingInTarget)
                                {
                                    // CopyStyle reports success through a non-null returned
                                    // ObjectId; a null id leaves the conflict unfixed.
                                    if (ProjectSymbolStyleUtils.CopyStyle(conflict.Name, false, source, target).IsNull
                                        == false)
                                    {
                                        conflict.Fixed = true;
                                        diffs.PSSChanged = true;
                                    }
                                }
                                else if (UpdateStyle(conflict.Name, source, target, false))
                                {
                                    conflict.Fixed = true;
                                    diffs.PSSChanged = true;
                                }
                                // Children are marked fixed only after the parent style succeeded,
                                // and only symbol-category children missing in the target are
                                // touched.
                                if (conflict.Fixed == true && conflict.ChildConflicts != null)
                                {
                                    // Need to find out the nozzles. They were linked with the block nozzle style
                                    // already, only need to set to "Fixed" state.
                                    foreach (Conflict child in conflict.ChildConflicts.Values)
                                    {
                                        if (child.Fixed == false && child.Type == ConflictType.cfMissingInTarget
                                            && child.Category == ConflictCategory.cgSymbols)
                                        {
                                            child.Fixed = true;
                                        }
                                    }
                                }
                                break;
                            case ConflictType.cfMissingInSource:
                                if (DeleteStyle(target, conflict.Name, DICTIONARY_GRAPHICALSTYLES))
                                {
                                    conflict.Fixed = true;
                                    diffs.PSSChanged = true;
                                }
                                break;
                        }
                    }

                    catch
                    {
                        // A copy, update or delete that throws leaves the conflict unfixed, and
                        // merging carries on with the next conflict.
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Compare the annotation styles
        /// </summary>
        /// <param name="tempPrj"> another project opened in the temporary database</param>
        /// <param name="diffs">The conflicts, they will be updated</param>
        public virtual void CompareAnnoStyles(PnIdProject tempPrj, ProjectDiffs diffs)
        {
            // Follows the graphical-style pattern over the annotation styles dictionary, storing
            // cgAnnotation conflicts in AnnoStyleConflicts. There is no type-code step: two styles
            // are compared when both cast to AnnotationStyle and their class names match, ignoring
            // case. Any shared name that is not compared becomes a cfIdentical conflict. When both
            // class names were read, its error is always etStyleError.
            Dictionary<string, ObjectId> sourceAnnoStyles = tempPrj.GetAllStyles(DICTIONARY_ANNOTATIONSTYLES);
            Dictionary<string, ObjectId> targetAnnoStyles = GetAllStyles(DICTIONARY_ANNOTATIONSTYLES);

            foreach (KeyValuePair<string, ObjectId> kvp in sourceAnnoStyles)
            {
                string name = kvp.Key;
                ObjectId sourceStyleId = kvp.Value;
                ObjectId targetStyleId;
                if (targetAnnoStyles.TryGetValue(name, out targetStyleId) == false)
                {
                    diffs.AnnoStyleConflicts.Add(name, new ObjectConflict
                    {
                        Name = name,
                        Type = ConflictType.cfMissingInTarget,
                        Category = ConflictCategory.cgAnnotation,
                        SourceObject = sourceStyleId
                    });
                    continue;
                }
                bool bIdentical = true;
                bool bOnlyReferenceDif = false;
                string className1 = null, className2 = null;
                try
                {
                    using (Transaction tSource = sourceStyleId.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        Autodesk.ProcessPower.Styles.AnnotationStyle sourceAnnoStyle =
                            tSource.GetObject(sourceStyleId, OpenMode.ForRead) as Autodesk.ProcessPower.Styles.AnnotationStyle;
                        className1 = sourceAnnoStyle.ClassName;

                        if (sourceAnnoStyle != null)
                        {
                            using (Transaction tTarget = targetStyleId.Database.TransactionManager.StartOpenCloseTransaction())
                            {
                                Autodesk.ProcessPower.Styles.AnnotationStyle targetAnnoStyle =
                                    tTarget.GetObject(targetStyleId, OpenMode.ForRead) as Autodesk.ProcessPower.Styles.AnnotationStyle;
                                className2 = targetAnnoStyle.ClassName;

                                if (targetAnnoStyle != null && String.Compare(className1, className2, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    bIdentical = false;
                                    // The four-argument CompareAnnoStyles result decides the
                                    // outcome: true adds no entry, and false adds a general
                                    // conflict below.
                                    bOnlyReferenceDif = CompareAnnoStyles(tSource, sourceAnnoStyle, tTarget, targetAnnoStyle);
                                }
                                tTarget.Commit();
                            }
                        }
                        tSource.Commit();
                    }
                }
                catch
                {
                }
                // Reached when the styles were not compared, because of non-matching classes, a
                // null target cast or a read failure.
                if (bIdentical)
                {
                    ObjectConflict conflict = new ObjectConflict
                    {
                        Name = name,
                        Type = ConflictType.cfIdentical,
                        Category = ConflictCategory.cgAnnotation,
                        SourceObject = sourceStyleId,
                        TargetObject = targetStyleId
                    };
                    if (className1 != null && className2 != null)
                    {
                        string sourceTableName = base.LocalTableName(diffs.PartName, tempPrj.OwnerPlantProject, className1);
                        string targetTableName = base.LocalTableName(diffs.PartName, base.OwnerPlantProject, className2);
                        conflict.Error = new FatalError
                        {
                            Type = FatalError.ErrorType.etStyleError,
                            Message = String.Format(Autodesk.ProcessPower.PnIdProjectParts.LocalResources.IDS_PROJECT_MERGE_STYLE_ERROR, name, sourceTableName, targetTableName),
                            TableName = name,
                            SourceProjectName = tempPrj.OwnerPlantProject.Name,
                            TargetProjectName = base.OwnerPlantProject.Name,
                            SourceTableName = className1,
                            TargetTableName = className2
                        };
                    }
                    diffs.AnnoStyleConflicts.Add(name, conflict);
                }
                else if (bOnlyReferenceDif == false)
                {
                    diffs.AnnoStyleConflicts.Add(name, new ObjectConflict
                    {
                        Name = name,
                        Type = ConflictType.cfGeneralConflict,
                        Category = ConflictCategory.cgAnnotation,
                        SourceObject = sourceStyleId,
                        TargetObject = targetStyleId
                    });
                }
            }
            // the following case should never be hit since the styles are managed by Project Manager
            // Adding the styles via Pnids editor or database commands lead to inconsistent state between
            // the project and its minipack
            if (diffs.IgnoreDeleted == false)
            {
                // Target-only names cannot clash with keys added by the first loop, since all of
                // those exist in the source.
                foreach (KeyValuePair<string, ObjectId> kvp in targetAnnoStyles)
                {
                    string name = kvp.Key;
                    ObjectId targetStyleId = kvp.Value;
                    ObjectId sourceStyleId;
                    if (sourceAnnoStyles.TryGetValue(name, out sourceStyleId) == false)
                    {
                        // Target-only annotation styles are added to AnnoStyleConflicts with category
                        // cgAnnotation.
                        diffs.AnnoStyleConflicts.Add(name, new ObjectConflict
                        {
                            Name = name,
                            Type = ConflictType.cfMissingInSource,
                            Category = ConflictCategory.cgAnnotation,
                            TargetObject = targetStyleId
                        });
                        continue;
                    }
                }
            }
        }

    }
}
