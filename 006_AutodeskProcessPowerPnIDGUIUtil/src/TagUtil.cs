using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;

using WinForms = System.Windows.Forms;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Static helpers that read, build and check equipment and line tags. Each public entry point
    /// returns an empty string, false or -1 when the DataLinks manager is null or a lookup fails,
    /// and callers treat that as "no answer" rather than as an error.
    /// </summary>
    public class TagUtil
    {
        /// <summary>
        /// The name of the tag registry. It is passed to the manager's candidate tag, row lookup
        /// and enlisted column calls, so changing it changes which registry every uniqueness check
        /// looks at.
        /// </summary>
        public static string TAGREGISTRYNAME = "PnPTagRegistry";
        /// <summary>
        /// The column name that an enlisted registry entry must carry before a line class counts as
        /// enforcing tag uniqueness.
        /// </summary>
        public static string TAGCOLUMNNAME = "Tag";

        /// <summary>
        /// Returns the Tag string for a given object id
        /// </summary>
        /// <param name="dlm">DataLinks manager</param>
        /// <param name="objid">object id</param>
        /// <returns>Tag string for given object id</returns>
        public static string GetTagValue(DataLinksManager dlm, ObjectId objid)
        {
            // A null manager gives an empty tag rather than an exception, so callers can show the
            // result directly.
            if (null == dlm)
                return String.Empty;
            // FindAcPpRowId can return -1 for an entity with no linked row. That value is passed
            // on unchanged to the row id overload.
            int rowId = dlm.FindAcPpRowId(objid);
            return GetTagValue(dlm, rowId);
        }

        /// <summary>
        /// Returns the Tag string for a given row id
        /// </summary>
        /// <param name="dlm">DataLinks manager</param>
        /// <param name="rowid">row id</param>
        /// <returns>Tag string for given row id</returns>
        public static string GetTagValue(DataLinksManager dlm, int rowid)
        {
            if (null == dlm)
                return String.Empty;
            StringCollection propValues = new StringCollection();
            propValues.Add("Tag");
            // Only one property name is requested, so the result holds exactly one value and index
            // 0 is the tag.
            return dlm.GetProperties(rowid, propValues, true)[0];
        }

        /// <summary>
        /// Checks if the Tag string is unique
        /// </summary>
        /// <param name="TagValue">Tag string</param>
        /// <param name="matchingRowId">the row id to which the tag string already belongs to</param>
        /// <param name="uniquenessStatus">status of the uniqueness check</param>
        /// <param name="DLManager">the datalinks manager</param>
        /// <param name="entID">objectid of the drawing entity</param>
        /// <returns>true if Tag string is unique and false otherwise</returns>
        public static bool isUnique(string TagValue, out int matchingRowId, out UniqueStatus uniquenessStatus, DataLinksManager DLManager, ObjectId entID)
        {
            // Both outputs are set before any early return, so every path leaves the status as
            // Failed and the matching row as -1 unless the row id overload overwrites them.
            uniquenessStatus = UniqueStatus.Failed;
            matchingRowId = -1;

            // A null manager or a null entity cannot be checked, so the answer is "not unique"
            // with status Failed.
            if (null == DLManager || entID == ObjectId.Null)
                return false;

            try
            {
                // An entity with no linked row (-1) falls through to false with status Failed and
                // never reaches the registry lookup.
                int objRowId = DLManager.FindAcPpRowId(entID);
                if (objRowId != -1)
                    return TagUtil.isUnique(TagValue, out matchingRowId, out uniquenessStatus, DLManager, objRowId);
            }
            catch { }

            // This is also reached when the lookup throws, because the empty catch swallows the
            // exception and leaves the Failed status in place.
            return false;

        }

        /// <summary>
        /// Checks if the Tag string is unique
        /// </summary>
        /// <param name="TagValue">Tag string</param>
        /// <param name="matchingRowId">the row id to which the tag string already belongs to</param>
        /// <param name="uniquenessStatus">status of the uniqueness check</param>
        /// <param name="DLManager">the datalinks manager</param>
        /// <param name="objRowId">row id of the object</param>
        /// <returns>true if Tag string is unique and false otherwise</returns>
        public static bool isUnique(string TagValue, out int matchingRowId, out UniqueStatus uniquenessStatus, DataLinksManager DLManager, int objRowId)
        {
            // This overload decides uniqueness in a fixed order. An incomplete tag is accepted
            // first, then line classes without an enlisted tag column, then the local registry,
            // then the server. Only the local registry can report a matching row id.
            matchingRowId = -1;
            // A '?' marks a field that is still empty, because GetTagValueFromFields writes '?'
            // for each blank value. A partial tag like "P-?-01" is never compared against the
            // registry and is reported as TagIncomplete with true.
            if (TagValue.Contains("?"))
            {
                uniquenessStatus = UniqueStatus.TagIncomplete;
                return true; //this is not an error condition
            }

            string className = DLManager.GetObjectClassname(objRowId);
            PnPDatabase dbRef = DLManager.GetPnPDatabase();
            if (null == dbRef)
            {
                uniquenessStatus = UniqueStatus.Failed;
                return false;
            }
            PnPTable classDef = dbRef.Tables[className];
            if (null == classDef)
            {
                uniquenessStatus = UniqueStatus.Failed;
                return false;
            }
            // This walks up to the highest ancestor that still has a Tag column, because that
            // class is the one the registry lists in its enlisted columns. For example, a subclass
            // whose parent and grandparent both carry Tag ends on the grandparent if the
            // great-grandparent has no Tag column.
            while (classDef.BaseTable != null && classDef.BaseTable.AllColumns.Contains("Tag"))
            {
                classDef = classDef.BaseTable;
            }

            StringCollection clsHierarchy;
            GetClassHierarchy(out clsHierarchy, DLManager, className);
            // Pipe lines and signal lines are only checked when their tag-owning class is enlisted
            // in the registry with the Tag column. Other classes are always checked.
            if (clsHierarchy.Contains("PipeLines") || clsHierarchy.Contains("SignalLines"))
            {
                bool bHasTagColumn = false;
                if (classDef != null)
                {
                    List<KeyValuePair<string, string>> tagEnlistedColumns = DLManager.GetTagEnlistedColumns(TAGREGISTRYNAME);
                    if (tagEnlistedColumns != null)
                    {
                        foreach (KeyValuePair<string, string> tc in tagEnlistedColumns)
                        {
                            // Both the class name and the column name are compared with
                            // OrdinalIgnoreCase, so "tag" and "Tag" are treated as the same
                            // column.
                            if ((string.Compare(tc.Key, classDef.Name, StringComparison.OrdinalIgnoreCase) == 0) && (string.Compare(tc.Value, TAGCOLUMNNAME, StringComparison.OrdinalIgnoreCase) == 0))
                            {
                                bHasTagColumn = true;
                                break;
                            }
                        }
                    }
                }
                if (!bHasTagColumn)
                {
                    // Without an enlisted Tag column the line tag is accepted as NotEnforced, and
                    // neither the registry nor the server is consulted.
                    uniquenessStatus = UniqueStatus.NotEnforced;
                    return true;
                }
            }

            string candidateTag = TagValue;
            bool bCandidateIsAnADPversion = false;
            // The candidate tag returned by the manager replaces the typed value, so the registry
            // and server lookups below use that returned string and not TagValue itself.
            candidateTag = DLManager.GetCandidateTag(TAGREGISTRYNAME, className, TAGCOLUMNNAME, objRowId, TagValue, ref bCandidateIsAnADPversion);

            int matchingRow = DLManager.FindRowByTag(TAGREGISTRYNAME, candidateTag);
            // With no local match the server is the only remaining check. A server clash reports
            // NotUnique with matchingRowId -1, and callers read that -1 as "no local row to merge
            // with".
            if (-1 == matchingRow)
            {
                //Check this candidate tag against the server values
                if (DLManager.IsServerTagUnique(candidateTag))
                {
                    uniquenessStatus = UniqueStatus.Unique;
                    return true;
                }
                else
                {
                    matchingRowId = -1;
                    uniquenessStatus = UniqueStatus.NotUnique;
                    return false;
                }
            }
            
            PnPRow row = dbRef.GetRow(matchingRow);

            if (null != row)
            {
                // If the tag already belongs to this same row, it is a reassignment of the row's
                // own tag and not a duplicate.
                if (row.RowId == objRowId)
                {
                    uniquenessStatus = UniqueStatus.SameRow;
                    return true;
                }
                else
                {
                    // Only this path gives a real matching row id. checkUniqueness uses it to
                    // offer a merge.
                    matchingRowId = row.RowId;
                    uniquenessStatus = UniqueStatus.NotUnique;
                    return false;
                }
            }

            // The registry named a row that the database could not return. This is reported as
            // NotUnique with no row id, so no merge is offered.
            matchingRowId = -1;
            uniquenessStatus = UniqueStatus.NotUnique;
            return false;
        }

        /// <summary>
        /// Checks if the Tag string is unique
        /// </summary>
        /// <param name="TagValue">Tag string</param>
        /// <param name="uniquenessStatus">status of the uniqueness check</param>
        /// <param name="DLManager">the datalinks manager</param>
        /// <param name="currentRowId">row id of the object</param>
        /// <returns>true if Tag string is unique and false otherwise</returns>
        public static bool checkUniqueness(string TagValue, out UniqueStatus uniqueStatus, DataLinksManager DLManager, int currentRowId)
        {
            // This wraps isUnique with the user prompts. It shows an error when the tag cannot be
            // used, or it asks the user whether to merge with the row that already holds the tag.
            // It returns true only when the tag is accepted or when the merge succeeds.
            int matchingRowId = -1;
            bool bResult = TagUtil.isUnique(TagValue, out matchingRowId, out uniqueStatus, DLManager, currentRowId);

            if (bResult)
            {
                return true;
            }
            else
            {
                //Has an error, so indicate that and return false
                if (matchingRowId == -1)
                {
                    WinForms.MessageBox.Show((WinForms.IWin32Window)null,
                        Resources.IDS_TAGGING_ENTER_UNIQUE_TAG_1,
                        Resources.IDS_CHECKDWG_ERROR,
                        WinForms.MessageBoxButtons.OK,
                        WinForms.MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    // Rows of different classes are never merged. The message only changes wording
                    // when the object being edited is a nozzle.
                    if (DLManager.GetObjectClassname(matchingRowId) != DLManager.GetObjectClassname(currentRowId))
                    {
                        //Types don't match
                        string strClassMismatch = Resources.IDS_TAGGING_ENTER_UNIQUE_TAG_4;
                        // The transaction is used only to read the asset type. The empty catch
                        // keeps the default message if the lookup fails, and Commit still runs
                        // after it.
                        using (OpenCloseTransaction pOc = AcadApp.DocumentManager.MdiActiveDocument.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                PpObjectIdArray pIds = DLManager.FindAcPpObjectIds(currentRowId);
                                if ((pIds != null) && (pIds.Count > 0))
                                {
                                    // Only the first linked drawing object is inspected to decide
                                    // whether the row is a nozzle.
                                    ObjectId objId = DLManager.MakeAcDbObjectId(pIds.First.Value);
                                    Asset curAsset = pOc.GetObject(objId, OpenMode.ForRead) as Asset;
                                    if (null != curAsset && curAsset.Type == AssetType.Nozzle)
                                            strClassMismatch = Resources.IDS_TAGUNIQUENESS_NOZZLE_ERROR;
                                }
                            }
                            catch { }
                            pOc.Commit();
                        }

                        WinForms.MessageBox.Show((WinForms.IWin32Window)null,
                        strClassMismatch,
                        Resources.IDS_CHECKDWG_ERROR,
                        WinForms.MessageBoxButtons.OK,
                        WinForms.MessageBoxIcon.Error);
                        return false;
                    }
                    else if (!TagUtil.isMergeable(matchingRowId, currentRowId, DLManager))
                    {
                        string mergeErrorString = Resources.IDS_TAGGING_ENTER_UNIQUE_TAG_4; 
                        using (OpenCloseTransaction pOc = AcadApp.DocumentManager.MdiActiveDocument.TransactionManager.StartOpenCloseTransaction())
                        {
                            try
                            {
                                PpObjectIdArray pIds = DLManager.FindAcPpObjectIds(currentRowId);
                                if ((pIds != null) && (pIds.Count > 0))
                                {
                                    ObjectId objId = DLManager.MakeAcDbObjectId(pIds.First.Value);
                                    Asset curAsset = pOc.GetObject(objId, OpenMode.ForRead) as Asset;
                                    if (null != curAsset && curAsset.Type == AssetType.Nozzle)
                                        mergeErrorString = Resources.IDS_TAGUNIQUENESS_NOZZLE_ERROR;
                                }
                            }
                            catch { }
                            pOc.Commit();
                        }

                        WinForms.MessageBox.Show((WinForms.IWin32Window)null,
                        mergeErrorString,
                        Resources.IDS_CHECKDWG_ERROR,
                        WinForms.MessageBoxButtons.OK,
                        WinForms.MessageBoxIcon.Error);
                        return false;

                    }
                    else
                    {
                        //This is actually an indication that the tags match
                        bool bAllowMerge=false;
                        try
                        {
                            TagUniqueness obj = new TagUniqueness();

                            // Display the form
                            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(obj) == WinForms.DialogResult.OK)
                            {
                                // The merge choice counts only when the dialog closes with OK. Any
                                // other result leaves bAllowMerge false and the method returns
                                // false.
                                bAllowMerge = obj.m_bMergeTag;
                            }
                        }
                        catch
                        {
                            // A failure while showing the dialog is treated as "do not merge", so
                            // the new tag is rejected.
                            return false;
                        }

                        if (bAllowMerge)
                        {
                            //Merge - error if type mismatch
                            return TagUtil.mergeRows(matchingRowId, currentRowId, DLManager);
                        }

                        // This is reached only when bAllowMerge is false, so it always returns
                        // false here.
                        return bAllowMerge;
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the Tag string is unique
        /// </summary>
        /// <param name="TagValue">Tag string</param>
        /// <param name="uniqueStatus">status of the uniqueness check</param>
        /// <param name="DLManager">the datalinks manager</param>
        /// <param name="objectId">objectId of the object</param>
        /// <returns>true if Tag string is unique and false otherwise</returns>
        public static bool checkUniqueness(string TagValue, out UniqueStatus uniqueStatus, DataLinksManager DLManager, ObjectId objectId)
        {
            // The status defaults to Failed so that it is defined on the early returns and on a
            // swallowed exception.
            uniqueStatus = UniqueStatus.Failed;

            if (null == DLManager || objectId == ObjectId.Null)
                return false;

            try
            {
                int rowId = DLManager.FindAcPpRowId(objectId);
                // An entity with no linked row leaves the status as Failed and returns false
                // without showing any message.
                if (rowId != -1)
                    return TagUtil.checkUniqueness(TagValue, out uniqueStatus, DLManager, rowId);
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns the Tag format as string for a given row id
        /// </summary>
        /// <param name="dlm">DataLinks manager</param>
        /// <param name="rowId">row id</param>
        /// <returns>tag format string</returns>
        public static string GetTagFormat(DataLinksManager dlm, int rowId)
        {
            if (null == dlm)
                return string.Empty;

            // -1 is the value FindAcPpRowId returns for an unlinked entity. It is rejected here
            // before the class lookup.
            if (rowId == -1)
                return string.Empty;

            string className = dlm.GetObjectClassname(rowId);

            PnPDatabase dbRef = dlm.GetPnPDatabase();

            if (null == dbRef)
                return string.Empty;

            PnPTable classDef = dbRef.Tables[className];

            if (null == classDef)
                return string.Empty;

            // The format name is a table attribute of the object's own class. It is not looked up
            // on any base class.
            return classDef.GetTableAttributeValue("TagFormatName");
        }

        /// <summary>
        /// Returns the Tag format as string for a given object id 
        /// </summary>
        /// <param name="dlm">DataLinks manager</param>
        /// <param name="objid">object id</param>
        /// <returns>tag format string</returns>
        public static string GetTagFormat(DataLinksManager dlm, ObjectId objid)
        {
            if (null == dlm)
                return string.Empty;
            int rowId = dlm.FindAcPpRowId(objid);
            return GetTagFormat(dlm, rowId);
        }

        /// <summary>
        /// Returns the class display name for a given objectId
        /// </summary>
        /// <param name="dlm">DataLinks manager</param>
        /// <param name="objid">object id</param>
        /// <returns>class display name</returns>
        public static string GetClassDisplayName(DataLinksManager dlm, ObjectId objid)
        {
            if (null == dlm)
                return string.Empty;
            string className = dlm.GetObjectClassname(objid);
            PnPDatabase dbRef = dlm.GetPnPDatabase();
            if (null == dbRef)
                return string.Empty;
            PnPTable classDef = dbRef.Tables[className];
            if (null == classDef)
                return string.Empty;

            string dispName = string.Empty;

            string localName = string.Empty;
            // The localized alias from the project string table is used first. The table's
            // DisplayName attribute is the fallback when there is no loaded PnId project or no
            // alias.
            ProjectManager.Project project = PlantApplication.ProjectPart("PnId");
            if (project != null && project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.TableAlias, classDef.Name, ref localName))
                dispName = localName;
            else
                dispName = classDef.GetTableAttributeValue("DisplayName");

            return dispName;
        }

        /// <summary>
        /// Returns the base class display name for a given objectId
        /// </summary>
        /// <param name="dlm">DataLinks manager</param>
        /// <param name="objid">object id</param>
        /// <returns>base class display name</returns>
        public static string GetBaseClassDisplayName(DataLinksManager dlm, ObjectId objid)
        {
            if (null == dlm)
                return string.Empty;
            string className = dlm.GetObjectClassname(objid);
            PnPDatabase dbRef = dlm.GetPnPDatabase();
            if (null == dbRef)
                return string.Empty;
            PnPTable classDef = dbRef.Tables[className];
            if (null == classDef)
                return string.Empty;
            PnPTable baseClassDef = classDef.BaseTable;
            if (null == baseClassDef)
                return string.Empty;

            string dispName = string.Empty;

            string localName = string.Empty;
            ProjectManager.Project project = PlantApplication.ProjectPart("PnId");

            // When the base table is itself the root (it has no base table), the object's own
            // class name is shown instead of the root's name.
            if (baseClassDef.BaseTable == null)
            {
                if (project != null && project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.TableAlias, classDef.Name, ref localName))
                    dispName = localName;
                else
                    dispName = classDef.GetTableAttributeValue("DisplayName");
                return dispName;
            }
            else if (project != null && project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(Autodesk.ProcessPower.Common.AppStringTableReader.StringTableType.TableAlias, baseClassDef.Name, ref localName))
                dispName = localName;
            else
                dispName = baseClassDef.GetTableAttributeValue("DisplayName");

            return dispName;
        }

        /// <summary>
        /// Breaks up the format string into individual fields
        /// </summary>
        /// <param name="strFormatString">format string to be parsed</param>
        /// <param name="objid">object id of PnIDPower entity</param>
        /// <param name="dlm">data links manager object</param>
        /// <param name="propertyNameCollection">(out) string collection of property names</param>
        /// <param name="propertyFullNameCollection">(out) string collection of property full names</param>
        /// <param name="formatCharsCollection">(out) string collection of format character names</param>
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        /// <param name="delimiterCollection">(out) string collection of delimiters</param>
        /// <param name="isAutogenArray">(out) array of boolean values indicating autogen status of properties</param>
        /// <param name="autogenKeyCollection">(out) string collection of autogen keys</param>
        /// <param name="isAutogenSourceProjectArray">(out) array of boolean values indicating if autogen source is project status of properties</param>
        /// <param name="classOrCategoryCollection">(out) string collection of class or category keys</param>
        /// <param name="meSourceCollection">(out) string collection of metdata sources</param>        
        /// <param name="propertyNewValueCollection">(out) string collection of new property values</param>
        /// <param name="AutogenButtonPress">(out) array of integers tracking autogen calculations in current session</param>
        public static void ParseFormatString(string strFormatString, ObjectId objid, DataLinksManager dlm,
            ref StringCollection propertyNameCollection, ref StringCollection propertyFullNameCollection, ref StringCollection formatCharsCollection,
            ref StringCollection propertyValueCollection, ref StringCollection delimiterCollection,
            ref ArrayList isAutogenArray, ref StringCollection autogenKeyCollection, ref ArrayList isAutogenSourceProjectArray,
            ref StringCollection classOrCategoryCollection, ref StringCollection meSourceCollection,
            ref StringCollection propertyNewValueCollection, ref ArrayList AutogenButtonPress)
        {
            // A null or empty format string, or zero tokens, returns early and leaves every
            // collection exactly as the caller passed it in, including any previous contents.
            if (string.IsNullOrEmpty(strFormatString) || null == dlm)
                return;

            FormatToolsUtil util = new FormatToolsUtil();
            Array tokens = util.Tokenize(strFormatString);
            if (tokens.Length == 0)
                return;

            propertyNameCollection.Clear();
            propertyFullNameCollection.Clear();
            formatCharsCollection.Clear();
            propertyValueCollection.Clear();
            delimiterCollection.Clear();
            isAutogenArray.Clear();
            autogenKeyCollection.Clear();
            isAutogenSourceProjectArray.Clear();
            meSourceCollection.Clear();
            classOrCategoryCollection.Clear();

            // All the collections grow in step, one entry per token, so index i refers to the same
            // format field in each of them. Every counter in AutogenButtonPress starts at 0.
            AutogenButtonPress.Clear();

            foreach (FormatField field in tokens)
            {
                propertyNameCollection.Add(field.msPropertyName);
                formatCharsCollection.Add(field.msFormatCharacters);
                classOrCategoryCollection.Add(field.msClassOrCategory);

                meSourceCollection.Add(field.meSource.ToString());

                // The full name has the form "Category.Property". If the field has no class or
                // category it becomes ".Property".
                propertyFullNameCollection.Add(field.msClassOrCategory + "." + field.msPropertyName);

                delimiterCollection.Add(field.msDelimiter);
                isAutogenArray.Add(field.mbAutogen);
                autogenKeyCollection.Add(field.msAutogenKey);
                isAutogenSourceProjectArray.Add(field.mbAutogenSourceIsProject);
                AutogenButtonPress.Add(0);
            }

            // The two value collections are replaced with new instances here rather than cleared.
            // They are fetched separately so the "new value" list can be edited without changing
            // the original values.
            propertyValueCollection = dlm.GetProperties(objid, propertyNameCollection, true);
            propertyNewValueCollection = dlm.GetProperties(objid, propertyNameCollection, true);
        }

        /// <summary>
        /// Breaks up the tag format string into individual fields
        /// </summary>
        /// <param name="strFormatString">tag format string to be parsed</param>
        /// <param name="objid">object id of PnIDPower entity</param>
        /// <param name="dlm">data links manager object</param>
        /// <param name="propertyNameCollection">(out) string collection of property names</param>
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        /// <param name="delimiterCollection">(out) string collection of delimiters</param>        
        /// <param name="meSourceCollection">(out) string collection of metdata sources</param>  
        /// <param name="classOrCategoryCollection">(out) string collection of class or category keys</param>        
        public static void ParseFormatString(string strFormatString, ObjectId objid, DataLinksManager dlm,
            ref StringCollection propertyNameCollection, ref StringCollection propertyValueCollection,
            ref StringCollection delimiterCollection, ref StringCollection meSourceCollection,
            ref StringCollection classOrCategoryCollection)
        {
            if (null == dlm)
                return;

            // An unlinked entity gives -1, and that value is passed on to the row id overload
            // unchanged.
            int rowId = dlm.FindAcPpRowId(objid);
            ParseFormatString(strFormatString, rowId, dlm, ref propertyNameCollection, ref propertyValueCollection,
                ref delimiterCollection, ref meSourceCollection, ref classOrCategoryCollection);
        }

        /// <summary>
        /// Breaks up the tag format string associated with the specified object row id into individual fields
        /// </summary>
        /// <param name="strFormatString">tag format string to be parsed</param>
        /// <param name="objRowId">object row id of PnIDPower entity</param>
        /// <param name="dlm">data links manager object</param>
        /// <param name="propertyNameCollection">(out) string collection of property names</param>
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        /// <param name="delimiterCollection">(out) string collection of delimiters</param>
        /// <param name="meSourceCollection">(out) string collection of metdata sources</param>  
        /// <param name="classOrCategoryCollection">(out) string collection of class or category keys</param>             
        public static void ParseFormatString(string strFormatString, int objRowId, DataLinksManager dlm,
            ref StringCollection propertyNameCollection, ref StringCollection propertyValueCollection,
            ref StringCollection delimiterCollection, ref StringCollection meSourceCollection, 
            ref StringCollection classOrCategoryCollection)
        {
            if (string.IsNullOrEmpty(strFormatString) || null == dlm)
                return;

            FormatToolsUtil util = new FormatToolsUtil();
            Array tokens = util.Tokenize(strFormatString);
            if (tokens.Length == 0)
                return;

            // propertyValueCollection is cleared and then replaced below. Callers must not rely on
            // the instance they passed in.
            propertyNameCollection.Clear();
            propertyValueCollection.Clear();
            delimiterCollection.Clear();
            meSourceCollection.Clear();
            classOrCategoryCollection.Clear();

            foreach (FormatField field in tokens)
            {
                propertyNameCollection.Add(field.msPropertyName);
                classOrCategoryCollection.Add(field.msClassOrCategory);
                meSourceCollection.Add(field.meSource.ToString());
                delimiterCollection.Add(field.msDelimiter);
            }

            // The values are read by property name only, one per token, in token order.
            propertyValueCollection = dlm.GetProperties(objRowId, propertyNameCollection, true);
        }

        /// <summary>
        /// Breaks up the tag format string into individual fields
        /// </summary>
        /// <param name="strFormatString">tag format string to be parsed</param>
        /// <param name="propertyNameCollection">(out) string collection of property names</param>
        /// <param name="delimiterCollection">(out) string collection of delimiters</param>
        /// <param name="meSourceCollection">(out) string collection of metdata sources</param>  
        /// <param name="classOrCategoryCollection">(out) string collection of class or category keys</param>             
        public static void ParseFormatString(string strFormatString,
            ref StringCollection propertyNameCollection, ref StringCollection delimiterCollection,
            ref StringCollection meSourceCollection, ref StringCollection classOrCategoryCollection)
        {
            // This overload only splits the format string. It reads no property values, so it
            // needs no object or manager.
            if (string.IsNullOrEmpty(strFormatString))
                return;

            FormatToolsUtil util = new FormatToolsUtil();
            Array tokens = util.Tokenize(strFormatString);
            if (tokens.Length == 0)
                return;

            propertyNameCollection.Clear();
            delimiterCollection.Clear();
            meSourceCollection.Clear();
            classOrCategoryCollection.Clear();

            foreach (FormatField field in tokens)
            {
                propertyNameCollection.Add(field.msPropertyName);
                classOrCategoryCollection.Add(field.msClassOrCategory);
                meSourceCollection.Add(field.meSource.ToString());
                delimiterCollection.Add(field.msDelimiter);
            }
        }

        /// <summary>
        /// Populates the fields of the Tag Format
        /// </summary>
        /// <param name="objid">object id of the PnIDPower entity</param>
        /// <param name="propertyNameCollection">string collection of property names</param>
        /// <param name="meSourceCollection">string collection of metdata sources</param>
        /// <param name="classOrCategoryCollection">string collection of class or category keys</param> 
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        public static void PopulateTagFields(ObjectId objid, StringCollection propertyNameCollection, StringCollection meSourceCollection,
            StringCollection classOrCategoryCollection, ref StringCollection propertyValueCollection)
        {
            // A null second collection tells the overload below to skip copying the new values.
            StringCollection dummy = null;
            PopulateTagFields(objid, propertyNameCollection, meSourceCollection, classOrCategoryCollection, ref propertyValueCollection, ref dummy);
        }

        /// <summary>
        /// Populates the fields of the Tag Format
        /// </summary>
        /// <param name="objid">object id of the PnIDPower entity</param>
        /// <param name="propertyNameCollection">string collection of property names</param>
        /// <param name="meSourceCollection">string collection of metdata sources</param>
        /// <param name="classOrCategoryCollection">string collection of class or category keys</param>
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        /// <param name="propertyNewValueCollection">(out) string collection of property new values</param>
        public static void PopulateTagFields(ObjectId objid, StringCollection propertyNameCollection, StringCollection meSourceCollection,
            StringCollection classOrCategoryCollection, ref StringCollection propertyValueCollection,
            ref StringCollection propertyNewValueCollection)
        {
            // propertyValueCollection, and propertyNewValueCollection when it is not null, must
            // already hold at least as many entries as there are names, because items are assigned
            // by index and never added.
            int i = 0;
            foreach (string strval in propertyNameCollection)
            {
                propertyValueCollection[i] = PopulateTagFields(objid, propertyNameCollection[i], meSourceCollection[i],
                    classOrCategoryCollection[i]);
                if (null != propertyNewValueCollection)
                    propertyNewValueCollection[i] = propertyValueCollection[i];
                i += 1;
            }
        }

        /// <summary>
        /// Returns the value for the given property
        /// </summary>
        /// <param name="objid">object id of the PnIDPower entity</param>
        /// <param name="propertyName">property whose value needs to be retrieved</param>
        /// <param name="meSource">metdata source</param>
        /// <param name="classOrCategory">class or category keys</param> 
        /// <returns></returns>
        public static string PopulateTagFields(ObjectId objid, string propertyName, string meSource, string classOrCategory)
        {
            string propertyValue = string.Empty;
            try
            {
                string propertyFullName = string.Empty;
                FormatToolsUtil util = new FormatToolsUtil();

                // Project and Drawing sources are addressed with a three-part name such as
                // "Project.Category.Prop". Every other source uses "Category.Prop". When both
                // parts are empty the name stays empty.
                if (meSource == "Project" ||
                    meSource == "Drawing")
                {
                    propertyFullName = meSource + "." + classOrCategory + "." + propertyName;
                }
                else if (!string.IsNullOrEmpty(classOrCategory) || !string.IsNullOrEmpty(propertyName))
                {
                    propertyFullName = classOrCategory + "." + propertyName;
                }
                // Any failure in the retrieval is swallowed, and the property comes back as an
                // empty string.
                propertyValue = util.RetrieveProperty(propertyFullName, objid);

            }
            catch
            {
            }

            return propertyValue;
        }

        /// <summary>
        /// Breaks up the tag format string into individual fields
        /// </summary>
        /// <param name="strTag">tag format string to be parsed</param>
        /// <param name="strFormatName">format string name</param>
        /// <param name="delimiterCollection">delimiter collection corresponding to the format string name</param>
        /// <param name="propertyNameCollection">property name collection corresponding to the format string name</param>
        /// <param name="meSourceCollection">metadata source collection corresponding to the format string name</param>
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        public static void TokenizeTagValue(string strTag, string strFormatName, 
            StringCollection delimiterCollection, StringCollection propertyNameCollection, 
            StringCollection meSourceCollection, ref StringCollection propertyValueCollection)
        {
            // This passes true for bUseCheckCondition, so values are only overwritten under the
            // merge rules described below.
            StringCollection dummy = null;
            TokenizeTagValue(strTag, strFormatName, delimiterCollection, propertyNameCollection, meSourceCollection,
                ref propertyValueCollection, ref dummy, true);
        }

        /// <summary>
        /// Breaks up the tag format string into individual fields
        /// </summary>
        /// <param name="strTag">tag format string to be parsed</param>
        /// <param name="strFormatName">format string name</param>
        /// <param name="delimiterCollection">delimiter collection corresponding to the format string name</param>
        /// <param name="propertyNameCollection">property name collection corresponding to the format string name</param>
        /// <param name="meSourceCollection">metadata source collection corresponding to the format string name</param>
        /// <param name="propertyValueCollection">(out) string collection of property values</param>
        /// <param name="propertyNewValueCollection">(out) string collection of property new values</param>
        /// <param name="bUseCheckCondition">flag of whether to use condition checking</param>
        public static void TokenizeTagValue(string strTag, string strFormatName,
            StringCollection delimiterCollection, StringCollection propertyNameCollection,
            StringCollection meSourceCollection, ref StringCollection propertyValueCollection,
            ref StringCollection propertyNewValueCollection, bool bUseCheckCondition)
        {
            // The tag is split with the format's tag string. A tag whose token count does not
            // match the value collection is ignored completely, and nothing is written.
            bool bError = false;
            StringCollection arrTokens = new StringCollection();
            TagUtil.TokenizeTagValue(strTag, strFormatName, ref arrTokens, ref bError);

            //if the tokenization results in a different number of tokens then structure imcompatible
            if (arrTokens.Count != propertyValueCollection.Count)
            {
                bError = true;
            }

            if (!bError)
            {
                // This loop indexes arrTokens, meSourceCollection and the value collections by the
                // name index. All of them must be at least as long as propertyNameCollection.
                for (int i = 0; i < propertyNameCollection.Count; i++)
                {
                    string strMatchString = string.Empty;
                    for (int j = 0; j < arrTokens[i].Length; j++)
                    {
                        // This builds a '?' mask as long as the token. For example, a
                        // three-character token gives "???", which is what an unfilled field looks
                        // like.
                        strMatchString += "?";
                    }

                    // A Project or Drawing field takes a token only when it has real content: not
                    // empty and not all '?'.
                    bool bMerge = ((meSourceCollection[i] == "Project") ||
                         (meSourceCollection[i] == "Drawing")) &&
                        ((!string.IsNullOrEmpty(arrTokens[i])) && (arrTokens[i] != strMatchString));

                    // A field with source None takes the token only when it has no value yet, so
                    // existing values are not overwritten.
                    bMerge = bMerge || (meSourceCollection[i] == "None" && 
                        string.IsNullOrEmpty(propertyValueCollection[i]));

                    // When the condition check is off, every token overwrites its field.
                    if (!bUseCheckCondition)
                        bMerge = true;
                    if (bMerge)
                    {
                        propertyValueCollection[i] = arrTokens[i];
                        if (propertyNewValueCollection != null)
                            propertyNewValueCollection[i] = arrTokens[i];
                    }
                }
            }
        }

        /// <summary>
        /// Breaks up the tag format string into individual fields
        /// </summary>
        /// <param name="strTag">tag format string to be parsed</param>
        /// <param name="strFormatName">format string name</param>
        /// <param name="arrTokens">(out) string collection of tag value tokens</param>
        /// <param name="bError">(out) error flag</param>
        public static void TokenizeTagValue(string strTag, string strFormatName, ref StringCollection arrTokens,
            ref bool bError)
        {
            // Tokens are appended without clearing arrTokens first, so the caller should pass an
            // empty collection.
            bError = false;

            FormatToolsUtil util = new FormatToolsUtil();

            string strTagFormat = StyleUtil.getTagFormatString(strFormatName);
            string[] tokens = util.TokenizeTagString(strTag, strTagFormat);            
            
            // An empty split is flagged as an error, but there is nothing to append in that case.
            if (tokens.Length <= 0)
            {
                bError = true;
            }

            foreach (string token in tokens)
            {
                arrTokens.Add(token.ToString());
            }
        }

        /// <summary>
        /// Returns the tag value as string
        /// </summary>
        /// <param name="propertyValueCollection">property value collection</param>
        /// <param name="delimiterCollection">delimiter collection</param>
        /// <returns></returns>
        public static string GetTagValueFromFields(StringCollection propertyValueCollection, StringCollection delimiterCollection)
        {
            // Empty values become '?', which marks the tag as incomplete for the uniqueness
            // checks. A delimiter follows every field except the last. For example, values {"P",
            // "", "01"} with delimiters {"-", "-", ""} give "P-?-01".
            string tagValue = string.Empty;
            for (int i = 0; i < propertyValueCollection.Count; i++)
            {
                if (string.IsNullOrEmpty(propertyValueCollection[i]))
                {
                    tagValue += "?";
                }
                else
                {
                    tagValue += propertyValueCollection[i];
                }

                if (i < propertyValueCollection.Count - 1)
                    tagValue += delimiterCollection[i];
            }
            return tagValue;
        }

        /// <summary>
        /// Returns a collection representing the class hierarchy
        /// </summary>
        /// <param name="clsHierarchy">(out) class hierarchy collection</param>
        /// <param name="DLManager">Datalinks manager</param>
        /// <param name="className">class name</param>
        public static void GetClassHierarchy(out StringCollection clsHierarchy, DataLinksManager DLManager, string className)
        {
            // This walks from className up through its base tables and stops before PnPBase, so
            // the root is never included. An unknown class or any failure gives an empty
            // collection.
            clsHierarchy = new StringCollection();
            try
            {
                PnPTable classTable = DLManager.GetPnPDatabase().Tables[className];
                while (null != classTable)
                {
                    if (classTable.Name == "PnPBase")
                        break;
                    clsHierarchy.Add(classTable.Name);
                    classTable = classTable.BaseTable;
                }
            }catch { }
        }

        /// <summary>
        /// Checks if all the drawings are accessible in anyway (open/read/write), if available returns a 
        /// true status else returns false if the drawing cannot be opened for access (say its locked
        /// by another user)
        /// </summary>
        /// <param name="matchingRowId">row id of the object that is available for merge </param>
        /// <param name="DLManager">DataLinks manager object</param>
        public static bool isDrawingAvailableForMerge(int matchingRowId, DataLinksManager DLManager)
        {
            // The method returns false when the row has no links, when any linked drawing cannot
            // be obtained, or when that drawing is open read-only in a document other than the
            // active one.
            bool isAvailable = true;

            if (!DLManager.HasLinks(matchingRowId))
                return false;

            PnPRowIdArray pRowIdArray = new PnPRowIdArray();
            pRowIdArray.AddFirst(matchingRowId);
            PpObjectIdArray pPpObjIdArray = DLManager.SelectAcPpObjectIds(pRowIdArray);

            foreach (PpObjectId ppObjId in pPpObjIdArray)
            {
                try
                {
                    Database dbDrg = DLManager.GetDrawing(ppObjId);
                    if (null == dbDrg)
                    {
                        isAvailable = false;
                        break;
                    }

                    //Is it currently opened somewhere else
                    DocumentCollection acDocMgr = AcadApp.DocumentManager;
                    foreach (Document pDoc in acDocMgr)
                    {
                        if (pDoc.Database == dbDrg)
                        {
                            // A drawing open for writing, or open in the active document, counts
                            // as available even if it is read-only.
                            if ((!pDoc.IsReadOnly) || (pDoc == acDocMgr.MdiActiveDocument))
                            {
                                break;
                            }
                            isAvailable = false;
                            break;
                        }
                    }                
                }
                catch
                {
                    isAvailable = false;
                    break;
                }                
            }                

            return isAvailable;
        }

        /// <summary>
        /// Checks if the two row id are mergeable
        /// </summary>
        /// <param name="matchingRowId">row id of the object in the dwg</param>
        /// <param name="currentRowId">rowId of the object being renamed</param>
        /// <param name="DLManager">DataLinks manager object</param>
        public static bool isMergeable(int matchingRowId, int currentRowId, DataLinksManager DLManager)
        {            
            // Two rows are not mergeable when they have objects in any shared drawing. A row with
            // no linked objects on either side is always mergeable.
            ArrayList isUsed;
            getDBIds(currentRowId, out isUsed, DLManager);
            ArrayList isToBeUsed;
            getDBIds(matchingRowId, out isToBeUsed, DLManager);
            for (int i = 0; i < isToBeUsed.Count; i++)
            {
                if (isUsed.Contains(isToBeUsed[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Get the database id of a given row id
        /// </summary>
        /// <param name="rowId">row id</param>
        /// <param name="dbIds">(out) arraylist of database ids</param>
        /// <param name="DLManager">DataLinks manager object</param>
        public static void getDBIds(int rowId, out ArrayList dbIds, DataLinksManager DLManager)
        {
            dbIds = new ArrayList();

            PnPRowIdArray pRowIdArray = new PnPRowIdArray();
            pRowIdArray.AddFirst(rowId);
            PpObjectIdArray pPpObjIdArray = DLManager.SelectAcPpObjectIds(pRowIdArray);

            foreach (PpObjectId ppObjId in pPpObjIdArray)
            {
                // One entry is added per linked object, so the list can hold the same drawing id
                // more than once.
                dbIds.Add(ppObjId.DwgId);
            }
        }

        /// <summary>
        /// Executes the DataLinks merge command 
        /// </summary>
        /// <param name="matchingRowId">row id to be merged into</param>
        /// <param name="currentRowId">row id to merge from</param>
        /// <param name="DLManager">DataLinks manager object</param>
        /// <returns>true if the DataLinks merge command executes without errors, false otherwise</returns>
        public static bool mergeRows(int matchingRowId, int currentRowId, DataLinksManager DLManager)
        {
            //First check if they are mergeable (i.e. not part of the same dwg etc.)
            if (isMergeable(matchingRowId, currentRowId, DLManager))
            {
                // A failure inside the merge is swallowed and reported only as false.
                try
                {
                    DLManager.MergeRows(matchingRowId, currentRowId);
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if the LineGroupTag is unique
        /// </summary>
        /// <param name="LineGroupRowId">row id of the associated PipeLineGroup/SignalLineGroup</param>
        /// <param name="newPropertyNames">collection of modified properties</param>
        /// <param name="newPropertyValues">collection of modified values</param>
        /// <param name="DLManager">DataLinks manager</param>
        /// <param name="iMatchingRowId">the row id to which the tag string already belongs to</param>
        /// <param name="bLineGroupMerged">flag indicating if the line group was merged</param>
        /// <param name="bSuppressError">suppress error message flag</param>
        /// <returns>true if LineGroupTag string is unique and false otherwise</returns>
        public static bool checkLineGroupTagUniqueness(int LineGroupRowId,
            StringCollection newPropertyNames, StringCollection newPropertyValues,
            DataLinksManager DLManager, out int iMatchingRowId, out bool bLineGroupMerged, 
            bool bSuppressError)
        {
            bool bSelfAssign;
            return checkLineGroupTagUniqueness(LineGroupRowId, newPropertyNames, newPropertyValues,
                DLManager, out iMatchingRowId, out bLineGroupMerged, bSuppressError, out bSelfAssign);
        }

        /// <summary>
        /// Checks if the LineGroupTag is unique
        /// </summary>
        /// <param name="LineGroupRowId">row id of the associated PipeLineGroup/SignalLineGroup</param>
        /// <param name="newPropertyNames">collection of modified properties</param>
        /// <param name="newPropertyValues">collection of modified values</param>
        /// <param name="DLManager">DataLinks manager</param>
        /// <param name="iMatchingRowId">the row id to which the tag string already belongs to</param>
        /// <param name="bLineGroupMerged">flag indicating if the line group was merged</param>
        /// <param name="bSuppressError">suppress error message flag</param>
        /// <param name="bSelfAssign">flag indicating valid self assignment</param>
        /// <returns>true if LineGroupTag string is unique and false otherwise</returns>
        public static bool checkLineGroupTagUniqueness(int LineGroupRowId,
            StringCollection newPropertyNames, StringCollection newPropertyValues, 
            DataLinksManager DLManager, out int iMatchingRowId, out bool bLineGroupMerged,
            bool bSuppressError, out bool bSelfAssign)
        {
            iMatchingRowId = -1;
            bLineGroupMerged = false;
            bSelfAssign = false;
            string newLineGroupTag = string.Empty;
            // This builds the tag as it would read after the pending property edits. With no tag
            // format it stays empty, and the group is then accepted as unique.
            CreateLineGroupTag(ref newLineGroupTag, newPropertyNames, newPropertyValues, LineGroupRowId, DLManager);

            if (String.IsNullOrEmpty(newLineGroupTag))
                return true;

            return checkLineGroupTagUniqueness(newLineGroupTag, LineGroupRowId, out iMatchingRowId,
                DLManager, true, out bLineGroupMerged, bSuppressError, out bSelfAssign);
        }

        /// <summary>
        /// Creates the LineGroupTag as a new Tag
        /// </summary>
        /// <param name="newLineGroupTag">(out) new LineGroupTag</param>
        /// <param name="newPropertyNames">collection of new property names</param>
        /// <param name="newPropertyValues">collection of new property values</param>
        /// <param name="LineGroupRowId">row id of the associated PipeLineGroup</param>        
        /// <param name="DLManager">DataLinks manager</param>
        public static void CreateLineGroupTag(ref string newLineGroupTag, StringCollection newPropertyNames,
            StringCollection newPropertyValues, int LineGroupRowId, DataLinksManager DLManager)
        {
            string strFormatName = GetTagFormat(DLManager, LineGroupRowId);

            if (string.IsNullOrEmpty(strFormatName))
                return;

            string strTag = string.Empty;

            // The format string is read with false as its second argument, and it is the format
            // that is split into fields below.
            string strFormatString = StyleUtil.getFormatString(strFormatName, false);

            StringCollection propertyNameCollection = new StringCollection();
            StringCollection propertyValueCollection = new StringCollection();
            StringCollection propertyNewValueCollection = new StringCollection();
            StringCollection delimiterCollection = new StringCollection();
            StringCollection meSourceCollection = new StringCollection();
            StringCollection classOrCategoryCollection = new StringCollection();

            ParseFormatString(strFormatString, LineGroupRowId, DLManager,
                ref propertyNameCollection, ref propertyValueCollection,
                ref delimiterCollection, ref meSourceCollection, ref classOrCategoryCollection);

            //Now update property value collection with the tag string
            if (propertyNameCollection.Contains(string.Empty))
                TokenizeTagValue(TagUtil.GetTagValue(DLManager, LineGroupRowId), strFormatName, delimiterCollection, propertyNameCollection, meSourceCollection, ref propertyValueCollection);

            for (int i = 0; i < newPropertyNames.Count; i++)
            {
                // Edited properties that are not in the format are ignored. When a name appears
                // more than once, only its first field is updated.
                if (propertyNameCollection.Contains(newPropertyNames[i]))
                {
                    int loc = propertyNameCollection.IndexOf(newPropertyNames[i]);
                    propertyValueCollection[loc] = newPropertyValues[i];
                }
            }

            newLineGroupTag = GetTagValueFromFields(propertyValueCollection, delimiterCollection);
        }

        /// <summary>
        /// Gets the line group associated with the given line
        /// </summary>
        /// <param name="LineGroupRowId">(out) row id of the associated PipeLineGroup/SignalLineGroup</param>
        /// <param name="LineId">object id of the line</param>        
        /// <param name="DLManager">DataLinks manager</param>        
        public static void getLineGroupRowId(ref int LineGroupRowId,ObjectId LineId, DataLinksManager DLManager)
        {
            LineGroupRowId = -1;
            int LineRowId = DLManager.FindAcPpRowId(LineId);
            getLineGroupRowId(ref LineGroupRowId, LineRowId, DLManager);
        }


        /// <summary>
        /// Gets the line group associated with the given line
        /// </summary>
        /// <param name="LineGroupRowId">(out) row id of the associated PipeLineGroup/SignalLineGroup</param>
        /// <param name="LineRowId">row id of the line</param>        
        /// <param name="DLManager">DataLinks manager</param>  
        public static void getLineGroupRowId(ref int LineGroupRowId, int LineRowId, DataLinksManager DLManager)
        {
            LineGroupRowId = -1;
            // Pipe line names are the default. Any class under SignalLines switches to the signal
            // line relationship.
            string relClassName = "PipeLineGroupRelationship";
            string groupClassName = "PipeLineGroup";
            string lineClassName = "PipeLine";
            StringCollection clsHierarchy = new StringCollection();
            string className = DLManager.GetObjectClassname(LineRowId);
            GetClassHierarchy(out clsHierarchy, DLManager, className);
            if (clsHierarchy.Contains("SignalLines"))
            {
                relClassName = "SignalLineGroupRelationship";
                groupClassName = "SignalLineGroup";
                lineClassName = "SignalLine";
            }

            PnPRowIdArray pLGRowArr = DLManager.GetRelatedRowIds(relClassName,lineClassName, LineRowId, groupClassName);
            // When a line is related to several groups, only the first related group is used. With
            // none, the result stays -1.
            if (pLGRowArr.Count > 0)
                LineGroupRowId = pLGRowArr.First.Value;
        }

        /// <summary>
        /// Checks if the LineGroupTag is unique and (optionally) merge based on new tag value
        /// </summary>
        /// <param name="GroupTag">LineGroupTag</param>
        /// <param name="currentRowId">the row id of the PipeLineGroup</param>
        /// <param name="matchingRowId">the row id to which the tag string already belongs to</param>
        /// <param name="DLManager">DataLinks manager</param>
        /// <param name="bDoMerge">command to do merge</param>
        /// <param name="bGroupMerged">flag indicating if the line group was merged</param>
        /// <param name="bSuppressError">suppress error message display</param>
        /// <returns>true if LineGroupTag string is unique and false otherwise</returns>
        private static bool checkLineGroupTagUniqueness(string GroupTag, int currentRowId, out int matchingRowId,
            DataLinksManager DLManager, bool bDoMerge, out bool bGroupMerged, bool bSuppressError)
        {
            bool bSelfAssign;
            return checkLineGroupTagUniqueness(GroupTag, currentRowId, out matchingRowId, DLManager, bDoMerge,
                out bGroupMerged, bSuppressError, out bSelfAssign);
        }

        /// <summary>
        /// Checks if the LineGroupTag is unique and (optionally) merge based on new tag value
        /// </summary>
        /// <param name="GroupTag">LineGroupTag</param>
        /// <param name="currentRowId">the row id of the PipeLineGroup</param>
        /// <param name="matchingRowId">the row id the LineGroupTag already belongs to</param>
        /// <param name="DLManager">DataLinks manager</param>
        /// <param name="bDoMerge">command to do merge</param>
        /// <param name="bGroupMerged">flag indicating if the line group was merged</param>
        /// <param name="bSuppressError">suppress error message display</param>
        /// <param name="bSelfAssign">flag indicating valid self assignment</param>
        /// <returns>true if LineGroupTag string is unique and false otherwise</returns>
        private static bool checkLineGroupTagUniqueness(string GroupTag, int currentRowId, out int matchingRowId,
            DataLinksManager DLManager, bool bDoMerge, out bool bGroupMerged, bool bSuppressError, out bool bSelfAssign)
        {
            // A '?' in the group tag means it is incomplete, so it is accepted without any lookup,
            // merge or message.
            bGroupMerged = false;
            bSelfAssign = false;
            matchingRowId = -1;
            if (GroupTag.Contains("?"))
            {
                return true; //this is not an error condition
            }

            PnPDatabase dbRef = DLManager.GetPnPDatabase();
            if (null == dbRef)
                return false;

            bool bCandidateIsAnADPversion = false;
            // The candidate is first built for PipeLineGroup, then rebuilt for SignalLineGroup
            // when the row belongs to a signal class.
            string candidateTag = DLManager.GetCandidateTag("PnPTagRegistry", "PipeLineGroup",
                "Tag", currentRowId, GroupTag, ref bCandidateIsAnADPversion);

            StringCollection clsHierarchy;

            string className = DLManager.GetObjectClassname(currentRowId);
            GetClassHierarchy(out clsHierarchy, DLManager, className);
            if (clsHierarchy.Contains("SignalLineGroup") ||
                clsHierarchy.Contains("SignalLines"))
            {
                candidateTag = DLManager.GetCandidateTag("PnPTagRegistry", "SignalLineGroup",
                    "Tag", currentRowId, GroupTag, ref bCandidateIsAnADPversion);
            }

            int matchingRow = DLManager.FindRowByTag("PnPTagRegistry", candidateTag);

            // With no local match, the server decides, and no merge is attempted.
            if (-1 == matchingRow)
            {
                //Check this candidate tag against the server values
                if (DLManager.IsServerTagUnique(candidateTag))
                {
                    return true;
                }
                else
                {
                    if (!bSuppressError)
                        System.Windows.Forms.MessageBox.Show(Resources.IDS_PROGRAM_INVALID_LINE_NUMBER1,
                            Resources.IDS_PROGRAM_INVALID_LINE_NUMBER2,
                            System.Windows.Forms.MessageBoxButtons.OK);
                    return false;
                }
            }

            //If matching row and current row ids match, no need for uniqueness check
            if (matchingRow == currentRowId)
            {
                //indicate need to do self assignment
                bSelfAssign = true;
                return true;
            }

            PnPRow row = dbRef.GetRow(matchingRow);
            if (null == row)
            {
                if (!bSuppressError)
                    System.Windows.Forms.MessageBox.Show(Resources.IDS_PROGRAM_INVALID_LINE_NUMBER1,
                        Resources.IDS_PROGRAM_INVALID_LINE_NUMBER2,
                        System.Windows.Forms.MessageBoxButtons.OK);
                return false;
            }

            //Check if the matching row has any links
            try
            {
                using (LineGroupManager lineGroupManager = new LineGroupManager())
                {
                    // A matching group that still has entries cannot absorb this one. The user is
                    // told, and the tag is rejected.
                    if (lineGroupManager.Count(matchingRow) > 0)
                    {
                        if (!bSuppressError)
                            System.Windows.Forms.MessageBox.Show(Resources.IDS_PROGRAM_INVALID_LINE_NUMBER5,
                                Resources.IDS_PROGRAM_INVALID_LINE_NUMBER6,
                                System.Windows.Forms.MessageBoxButtons.OK);
                        return false;
                    }

                    // The merge is recorded against the active drawing, so without an active
                    // document or a loaded PnId project nothing is merged and false is returned.
                    if (null == AcadApp.DocumentManager.MdiActiveDocument)
                        return false;

                    Autodesk.ProcessPower.ProjectManager.Project PnIDProject = PlantApplication.ProjectPart("PnId");
                    if (PnIDProject == null || !PnIDProject.Isloaded())
                        return false;
                    DataLinksManager dlm = PnIDProject.DataLinksManager;
                    if (null == dlm)
                        return false;

                    // The drawing id comes from the PnId project's own manager, not from
                    // DLManager.
                    long dwgId = dlm.GetDrawingId(AcadApp.DocumentManager.MdiActiveDocument.Database);

                    //Merge
                    lineGroupManager.Merge(dwgId, matchingRow, currentRowId);

                    // bGroupMerged reports the successful merge to the caller.
                    bGroupMerged = true;
                    return true;

                }

            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Checks if the property is part of a LineGroupTag
        /// </summary>
        /// <param name="objId">objId of the PnIDPower entity to be checked</param>
        /// <param name="PropertyName">property that needs to be checked</param>
        /// <param name="PropertyFullName">property that needs to be checked</param>
        /// <param name="DLManager">DataLinks manager object</param>
        /// <returns>true if the property is part of LineGroupTag, false otherwise</returns>
        public static bool isPropertyPartOfLineGroupTag(ObjectId objId, string PropertyName, string PropertyFullName, DataLinksManager DLManager)
        {
            if (null == DLManager)
                return false;
            return isPropertyPartOfLineGroupTag(DLManager.FindAcPpRowId(objId), PropertyName, PropertyFullName, DLManager);
        }

        /// <summary>
        /// Checks if the property is part of a LineGroupTag
        /// </summary>
        /// <param name="RowId">RowId of the PnIDPower entity to be checked</param>        
        /// <param name="PropertyName">property that needs to be checked</param>
        /// <param name="PropertyFullName">property that needs to be checked</param>
        /// <param name="DLManager">DataLinks manager object</param>
        /// <returns>true if the property is part of LineGroupTag, false otherwise</returns>
        public static bool isPropertyPartOfLineGroupTag(int RowId, string PropertyName, string PropertyFullName, DataLinksManager DLManager)
        {
            StringCollection clsHierarchy;
            string className = DLManager.GetObjectClassname(RowId);
            GetClassHierarchy(out clsHierarchy, DLManager, className);
            // Only line groups and lines can have line group tags. Every other class returns
            // false.
            if (!clsHierarchy.Contains("PipeLineGroup") && !clsHierarchy.Contains("PipeLines") &&
                !clsHierarchy.Contains("SignalLineGroup") && !clsHierarchy.Contains("SignalLines"))
                return false;

            if (clsHierarchy.Contains("PipeLines") || clsHierarchy.Contains("SignalLines"))
            {
                // A property reached through TargetObject, or one with no full name, never counts
                // as part of the group tag.
                if (string.IsNullOrEmpty(PropertyFullName) || PropertyFullName.Contains("TargetObject"))
                    return false;

                int LGRowId = -1;
                getLineGroupRowId(ref LGRowId, RowId, DLManager);
                // From here on, RowId refers to the line's group. With no group it is -1, and
                // GetTagFormat then returns empty, which gives false.
                RowId = LGRowId;
            }
            string strFormatName = GetTagFormat(DLManager, RowId);

            if (string.IsNullOrEmpty(strFormatName))
                return false;

            string strTag = string.Empty;

            string strFormatString = StyleUtil.getFormatString(strFormatName, false);

            StringCollection propertyNameCollection = new StringCollection();
            StringCollection propertyValueCollection = new StringCollection();
            StringCollection delimiterCollection = new StringCollection();
            StringCollection meSourceCollection = new StringCollection();
            StringCollection classOrCategoryCollection = new StringCollection();

            ParseFormatString(strFormatString, RowId, DLManager,
                ref propertyNameCollection, ref propertyValueCollection,
                ref delimiterCollection, ref meSourceCollection, ref classOrCategoryCollection);

            // The match is on the bare property name only, not on its class or category.
            if (propertyNameCollection.Contains(PropertyName))
                return true;

            return false;
        }

        /// <summary>
        /// Static function to check if the given property is an acquisition property
        /// This API bypasses checking if a row returned for a class is a Type, used 
        /// in cases where the class name could be missing in the drawing and eevn 
        /// then we wish to check it
        /// </summary>
        /// <param name="PropertyName">property name</param>
        /// <param name="ClassName">property's class name</param>
        public static bool isPropertyAcquisition(string PropertyName, string ClassName)
        {
            try
            {
                if (String.IsNullOrEmpty(PropertyName) || String.IsNullOrEmpty(ClassName))
                    return false;

                Autodesk.ProcessPower.ProjectManager.Project PnIDProject = PlantApplication.ProjectPart("PnId");
                if (PnIDProject == null || !PnIDProject.Isloaded())
                    return false;
                
                // Any exception, or a project that is not loaded, is reported as "not an
                // acquisition property".
                if (PnIDProject.IsAcquisitionProperty(ClassName, PropertyName))
                    return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Return the acquisition status of the automatic property
        /// </summary>
        /// <param name="entityId">objectid of the object</param>
        /// <param name="PropertyName">property name</param>
        /// <param name="DLManager">datalinks manager object</param>
        public static AcquisitionStatus? getPropertyAcquisitionStatus(ObjectId entityId, string PropertyName, DataLinksManager DLManager)
        {
            // DLManager must not be null here, because it is used without a check.
            return getPropertyAcquisitionStatus(DLManager.FindAcPpRowId(entityId), PropertyName, DLManager);
        }

        /// <summary>
        /// Return the acquisition status of the automatic property
        /// </summary>
        /// <param name="rowId">row id of the object</param>
        /// <param name="PropertyName">property name</param>
        /// <param name="DLManager">datalinks manager object</param>
        public static AcquisitionStatus? getPropertyAcquisitionStatus(int rowId, string PropertyName, DataLinksManager DLManager)
        {
            AcquisitionStatus acqStatus = AcquisitionStatus.Error;
            try
            {
                Autodesk.ProcessPower.ProjectManager.Project PnIDProject = PlantApplication.ProjectPart("PnId");
        	    // A project that is not loaded, or any exception, is reported as Error. The result
        	    // is never null in the code shown.
        	    if (PnIDProject == null || !PnIDProject.Isloaded())
                    return AcquisitionStatus.Error;

                return PnIDProject.GetAcquisitionStatus(rowId, PropertyName);
            }
            catch
            {
            }
            return acqStatus;
        }


        /// <summary>
        /// Returns the current class RowId if the Current and Property class names
        /// match else returns the associated line group row Id for a line(used for
        /// LineGroup autogen properties)
        /// </summary>
        /// <param name="CurrentClassName">class name of current object</param>
        /// <param name="PropertyClassName">class name of property being checked</param>
        /// <param name="CurrentRowId">current row id</param>
        /// <param name="DLManager">DataLinks manager object</param>
        public static int getPropertyOwnerRowId(string CurrentClassName, string PropertyClassName, 
            int CurrentRowId, DataLinksManager DLManager)
        {
            int PropOwnerRowId = CurrentRowId;
            //Are they same?
            if (CurrentClassName != PropertyClassName)
            {
                string relClassName = "PipeLineGroupRelationship";
                string groupClassName = "PipeLineGroup";
                string lineClassName = "PipeLine";
                StringCollection clsHierarchy;
                // The relationship is chosen from the property's class hierarchy, not from the
                // current object's class.
                GetClassHierarchy(out clsHierarchy, DLManager, PropertyClassName);
                if (clsHierarchy.Contains("SignalLineGroup") 
                    || clsHierarchy.Contains("SignalLines"))
                {
                    relClassName = "SignalLineGroupRelationship";
                    groupClassName = "SignalLineGroup";
                    lineClassName = "SignalLine";

                }
                PnPRowIdArray pRowArr = 
                    DLManager.GetRelatedRowIds(relClassName,
                    lineClassName, CurrentRowId, groupClassName);
                foreach (int rowId in pRowArr)
                {
                    //Find the first one of the expected type
                    if (DLManager.GetObjectClassname(rowId) == PropertyClassName)
                    {
                        PropOwnerRowId = rowId;
                        break;
                    }
                }
            }
            return PropOwnerRowId;
        }
    }
}
