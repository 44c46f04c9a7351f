/*
 * Supports a tagging dialog by reading an object's tag and properties through a DataLinksManager,
 * checking a candidate tag for uniqueness, and splitting tags into and rebuilding them from their
 * format fields. Methods find the target row through the dialog's rowId when it is set and
 * otherwise through the entity's ObjectId. In proactive mode the object does not exist yet, so
 * reads return empty, "?" or a fixed status instead of touching the database. ParseFormatString
 * fills parallel collections, one entry per format field; TokenizeTagValue and
 * GetTagValueFromFields later read them by index, so the collections must stay aligned. A static
 * dictionary keyed by class name and tag format keeps the last-entered field values across
 * instances, and PnPTagRunCLI edits tag fields from the command line and writes the rebuilt tag
 * back.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.P3dPartsRepository;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    /// <summary>
    /// Derived classes supply the uniqueness checks and the format lookups. The shared logic here
    /// resolves the target row by preferring m_TagDlg.rowId whenever it is not NULL_ROWID, and
    /// falls back to the entity's ObjectId otherwise.
    /// </summary>
    public abstract class PnPTagGUIUtil
    {
        // Local variables
        protected const int NULLROWID = PnPRow.NULL_ROWID;
        /// <summary>
        /// Dialog that supplies rowId, ClassName and DLManager. The methods that consult it
        /// dereference it without a null check, so it must be set for any non-proactive call.
        /// </summary>
        protected TaggingDlg m_TagDlg;
        /// <summary>
        /// When true, getQueryTableName returns P3DLINEGROUP without looking at the class
        /// hierarchy. It is exposed read-only through bIsLineNumberTag.
        /// </summary>
        protected bool m_bIsLineNumberTag;
        //To identify whether this is a proactive object being tagged or not. proactive means object which
        //has not been createed yet
        protected bool m_bProactive;
        ////////////////////////////////////////////////////////////////////
        // Abstract methods
        ////////////////////////////////////////////////////////////////////
       
        public abstract bool checkUniqueness(string TagValue, DataLinksManager DLManager, int rowId);

        /// <summary>
        /// The two overloads let a derived class check a tag either by data row id or by drawing
        /// entity.
        /// </summary>
        public abstract bool checkUniqueness(string TagValue, DataLinksManager DLManager, ObjectId entID);

        public bool bIsLineNumberTag 
        { 
            get { return m_bIsLineNumberTag; }
        }

        public bool bProactive
        {
            get { return m_bProactive; }
        }



        /// <summary>
        /// These are public instance fields, not constants. The registry name and the column name
        /// are passed to GetTagEnlistedColumns, GetCandidateTag and FindRowByTag during the
        /// uniqueness check.
        /// </summary>
        public string P3DLINEGROUP = "P3dLineGroup";
        public string TAGREGISTRYNAME = "PnPTagRegistry";
        public string TAGCOLUMNNAME = "Tag";

          /// <summary>
        /// Constructor
        /// </summary>
        public PnPTagGUIUtil(TaggingDlg TagDlg)
        {
            m_TagDlg = TagDlg;
            // With this constructor the object already exists, so every lookup goes to the
            // database.
            m_bProactive = false;
        }

        public PnPTagGUIUtil(TaggingDlg TagDlg, bool bProactive)
        {
            m_TagDlg = TagDlg;
            // Passing true marks an object that has not been created yet. Property reads then
            // return placeholders, writes are skipped, and any registry match counts as a
            // conflict.
            m_bProactive = bProactive;
        }


        public virtual string GetTagValue(DataLinksManager dlm, ObjectId objid)
        {
            // Both a null manager and proactive mode yield an empty tag rather than an exception.
            if(dlm == null)
                return string.Empty;
        
            if( bProactive == false )
            {
                // The dialog row id wins when set, so a row that has no drawing entity can still
                // be read.
                int rowID = (m_TagDlg.rowId != PnPRow.NULL_ROWID) ? m_TagDlg.rowId : dlm.FindAcPpRowId(objid);
                StringCollection names = new StringCollection();
                names.Add("Tag");
                StringCollection vals = dlm.GetProperties(rowID, names, true);
                // Only "Tag" was requested, so index 0 holds its value.
                return vals[0];
            }

            return string.Empty;
        }


        /// <summary>
        /// Returns true when the tag may be used. matchingRowId is set to a real row only when a
        /// different existing row already holds the tag; every other outcome leaves it at
        /// NULLROWID.
        /// </summary>
        public bool isUnique(string TagValue, out int matchingRowId, DataLinksManager DLManager, ObjectId entID)
        {            
            matchingRowId = NULLROWID;
            // A "?" marks a field that is not filled in yet, so an incomplete tag passes without
            // any registry lookup.
            if (TagValue.Contains("?"))
            {
                return true;
            }

            // Get className            
            string className = string.Empty;
            if( bProactive == false )
            {
                // The class name resolves the same way as the row: dialog row id first, then the
                // entity. In proactive mode only the dialog's ClassName is available.
                className = (m_TagDlg.rowId != PnPRow.NULL_ROWID) ?
                    DLManager.GetObjectClassname(m_TagDlg.rowId) : DLManager.GetObjectClassname(entID);
            }
            else
            {
                className = m_TagDlg.ClassName;
            }


            PnPDatabase dataBase = DLManager.GetPnPDatabase();
            // A missing database or class table reports the tag as not unique instead of allowing
            // it.
            if (dataBase == null)
                return false;


            PnPTable TargetTable = dataBase.Tables[className];
            if ( TargetTable == null )
                return false;

            // find base-most pnpTable which contains Tag
            while (TargetTable.BaseTable != null )
            {
                // Climbs while the parent still has a Tag column, so TargetTable ends at the
                // topmost ancestor that owns Tag. For example, with C under B under A, where B has
                // Tag and A does not, the loop stops at B.
                if(TargetTable.BaseTable.AllColumns.Contains(TAGCOLUMNNAME))
                    TargetTable = TargetTable.BaseTable;
                else
                    break;
            }

            StringCollection hierarchy;
            // The hierarchy runs from the class upward and excludes PnPBase; the pipe and signal
            // line check below tests it.
            GetClassHierarchy(out hierarchy, DLManager, className);

            // For pipe and signal lines, uniqueness is enforced only when the ancestor's Tag
            // column is enlisted in the tag registry. Otherwise the tag is accepted at once.
            if (hierarchy.Contains("PipeLines") || hierarchy.Contains("SignalLines") )
            {
                bool registered = false;
                if(TargetTable != null)
                {
                    List<KeyValuePair<string, string>> TagEnlistedColumns = DLManager.GetTagEnlistedColumns(TAGREGISTRYNAME);
                    if (TagEnlistedColumns != null)
                    {
                        foreach (KeyValuePair<string, string> entry in TagEnlistedColumns )
                        {
                            // Both the table name and the column name must match, ignoring case.
                            if (string.Compare(entry.Key, TargetTable.Name, StringComparison.OrdinalIgnoreCase) == 0 &&
                                string.Compare(entry.Value, TAGCOLUMNNAME, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                registered = true;
                                break;
                            }

                        }
                    }                  
                }

                if (!registered)
                    return true;
            }


            // get candidate tag
            string candidateTag = TagValue;
            int currentRowId = PnPRow.NULL_ROWID;
            //Get current RowId only if not in proactive mode.

            if( bProactive == false )
            {
                        // In proactive mode currentRowId stays NULL_ROWID, which skips the
                        // candidate-tag step and makes a self-match below impossible.
                        currentRowId = (m_TagDlg.rowId != PnPRow.NULL_ROWID) ? m_TagDlg.rowId :
                                DLManager.FindAcPpRowId(entID);
                }
            // Only an existing row (id above zero) asks the registry for a candidate tag. The
            // TagChanged result is not used afterwards.
            if (currentRowId > 0)
            {
                bool TagChanged = false;
                candidateTag = DLManager.GetCandidateTag(TAGREGISTRYNAME, className, TAGCOLUMNNAME, currentRowId, TagValue, ref TagChanged);
            }


            // Looks up which registry row, if any, already holds the candidate tag.
            int MatchingRowId = DLManager.FindRowByTag(TAGREGISTRYNAME, candidateTag);

            // if no matching row is found look up FLEX server to see
            // if the tag is unique
            if (MatchingRowId == PnPRow.NULL_ROWID)
            {
                // When no local row matches, the server's answer decides the result.
                if (DLManager.IsServerTagUnique(candidateTag))
                    return true;
                else
                    return false;
            }

            
            // A new object has no row of its own, so in proactive mode any matching row is a
            // conflict.
            PnPRow row = dataBase.GetRow(MatchingRowId);
            if (row != null) 
            {
                //If in proactive mode, MatchingRowId implies non unique tag. 
                if(bProactive == true)
                    return false;

                // A match on the object's own row means its tag is unchanged, which counts as
                // unique.
                if ( row.RowId == currentRowId)
                    return true;
                else
                {
                    // The conflicting row is reported so callers can offer a merge, for example
                    // through isDrawingAvailableForMerge.
                    matchingRowId = row.RowId;
                    return false;
                }
            }

            // The registry named a row that GetRow did not return; this is reported as not unique
            // with no matching row.
            matchingRowId = PnPRow.NULL_ROWID;

            return false;
        }


        public virtual string GetTagFormat(DataLinksManager dlm, int rowId)
        {
            // Default returns empty; derived classes that know a tag format override these
            // overloads.
            return string.Empty;
        }

        public virtual string GetTagFormat(DataLinksManager dlm, ObjectId objid)
        {
            return string.Empty;
        }

        public virtual string getFormatString(string strStyleName, bool bUseCurrentDoc) 
        {
            return string.Empty;
        }


        public virtual string getFormatString(DataLinksManager dlm, ObjectId entId) 
        {
            return string.Empty;
        }

        // Find the query table name which has P3dLineGroup or Tag as a column
        public string getQueryTableName(PnPDatabase pDb, string className, string strPrjType)
        {           
            // A null database yields null. Line number tags always use P3dLineGroup, whatever the
            // class.
            if (pDb == null)
                return null;
             
            if (m_bIsLineNumberTag)
                return P3DLINEGROUP;
           
            string TableName = null;
            // Starts from the parent of the class table, not from the class table itself.
            PnPTable pnpTable = pDb.Tables[className].BaseTable;
            // For Piping, when the parent sits directly under PnPBase or EngineeringItems (or has
            // no parent), the class's own name is used; otherwise the parent's name is used. For
            // example, X under Y under EngineeringItems gives X, and X under Y under Z gives Y.
            if (string.Compare(strPrjType, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (pnpTable == null || pnpTable.BaseTable == null 
                    || string.Compare(pnpTable.BaseTable.Name, "PnPBase", StringComparison.OrdinalIgnoreCase) == 0
                    || string.Compare(pnpTable.BaseTable.Name, "EngineeringItems", StringComparison.OrdinalIgnoreCase) == 0)
                    TableName = className;
                else
                    TableName = pnpTable.Name;
            }
            else
            {
                // Other project types use the parent's name only when the parent has a Tag column;
                // otherwise they use the class name.
                if (pnpTable == null || !pnpTable.AllColumns.Contains(TAGCOLUMNNAME))
                        TableName = className;
                    else
                        TableName = pnpTable.Name;               
           }
            return TableName;
        }


        /// <summary>
        /// Stores values for later defaulting and returns false when the name and value counts
        /// differ. It changes the caller's collections by removing the TargetObject.Tag entry from
        /// both.
        /// </summary>
        public static bool SaveLastEnteredFieldValues(string className, string tagFormat, 
            StringCollection fullFieldNameCol, StringCollection valueCol)
        {
            if (fullFieldNameCol.Count != valueCol.Count)
                return false;

            // Currently tagging tool doesn't supports Target object's tag property. 
            // we need to skip "TargetObject.Tag" to maintain index
            const string targetObjectTag = "TargetObject.Tag";
            // Only the first TargetObject.Tag occurrence is removed, at the same index in both
            // collections, so names and values stay paired.
            if (fullFieldNameCol.Contains(targetObjectTag))
            {
                int index = fullFieldNameCol.IndexOf(targetObjectTag);
                fullFieldNameCol.RemoveAt(index);
                valueCol.RemoveAt(index);
            }


            // The key joins class and format, so for example class "C" with format "F" gives
            // "C_F".
            string key = className + "_" + tagFormat;
            if (m_className_lastFieldValues.ContainsKey(key))
            {
                // The stored collection is cleared and refilled in place rather than replaced.
                // Only values are stored, so the field order fixes what each index means.
                StringCollection sc = m_className_lastFieldValues[key];
                sc.Clear();
                for (int i = 0; i < valueCol.Count; i++)
                {
                    sc.Add(valueCol[i]);
                }
            }
            else
            {
                StringCollection sc = new StringCollection();
                m_className_lastFieldValues.Add(key, sc);
                for (int i = 0; i < valueCol.Count; i++)
                {
                    sc.Add(valueCol[i]);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns empty when no entry exists or when the index is negative or not below the stored
        /// count.
        /// </summary>
        public static string GetLastEnteredFieldValue(string className, string tagFormat, int iFieldIndex)
        {
            string key = className + "_" + tagFormat;
            if (m_className_lastFieldValues.ContainsKey(key))
            {
                StringCollection sc = m_className_lastFieldValues[key];
                if (sc.Count > iFieldIndex && iFieldIndex >= 0)
                {
                    return sc[iFieldIndex];
                }
            }
            return string.Empty;
        }

        public virtual int AssignAllToALineGroup()
        {
            // Default reports no line group row; derived classes override this.
            return PnPRow.NULL_ROWID;
        }

        public virtual void AssignProperty(string PropertyString, string PropertyFormat, ObjectId targetId)
        {
            // In proactive mode nothing is written, because no row exists yet.
            if (bProactive == false)
            {
                FormatToolsUtil ftu = new FormatToolsUtil();
                if (m_TagDlg.rowId != PnPRow.NULL_ROWID)
                {
                    // The row id path passes the dialog's DataLinksManager explicitly, while the
                    // ObjectId path does not.
                    ftu.AssignProperty(PropertyString, PropertyFormat, m_TagDlg.rowId, m_TagDlg.DLManager);
                }
                else
                {
                    ftu.AssignProperty(PropertyString, PropertyFormat, targetId);
                }
            }
        }

        public virtual string RetrieveProperty(string PropertyFormat, ObjectId targetId)
        {
            // Resolves the row in the same order as AssignProperty and returns empty in proactive
            // mode.
            if (bProactive == false)
            {
                FormatToolsUtil ftu = new FormatToolsUtil();
                if (m_TagDlg.rowId != PnPRow.NULL_ROWID)
                    return ftu.RetrieveProperty(PropertyFormat, m_TagDlg.rowId, m_TagDlg.DLManager);
                else
                    return ftu.RetrieveProperty(PropertyFormat, targetId);
            }
            return string.Empty;
        }

        public virtual StringCollection GetProperties(DataLinksManager dlm, ObjectId objId, ref StringCollection propertyNameCollection )
        {
            // A null manager returns null, not an empty collection.
            if( dlm == null)
                return null;

            if (m_bProactive == true)
            {
                // In proactive mode, Tag is not yet generated for new entity. Hence will be named as "?"
                StringCollection sc = new StringCollection();
                // One "?" per requested name keeps the result index-aligned with
                // propertyNameCollection.
                foreach (string str in propertyNameCollection)
                {
                    sc.Add("?");
                }
                return sc;
            }

            if ( m_TagDlg.rowId != PnPRow.NULL_ROWID)
                return dlm.GetProperties(m_TagDlg.rowId, propertyNameCollection, true);

            return dlm.GetProperties(objId, propertyNameCollection, true);
        }

        public virtual void GetCurrentUISettings(ref StringCollection sizeCol, ref StringCollection specCol, ref string sizeInUse, ref string specInUse)
        {
        }

        public virtual void SaveCurrentUISettings(string size, string spec, string lineNumber)
        {
        }

        public virtual void LoadSizeListBySpec(string spec, out StringCollection sizeList)
        {
            // Default leaves sizeList null, so callers must handle a missing list.
            sizeList = null;
        }

        public virtual string GetClassDisplayName(DataLinksManager dlm, ObjectId objid)
        {
            return String.Empty;
        }

        /// <summary>
        /// Each missing piece (database, table, parent table or project) falls back to the raw
        /// class name instead of failing.
        /// </summary>
        public string GetBaseClassDisplayName(DataLinksManager dlm, ObjectId objid, string strPrjType)
        {
            if(dlm == null)
                return String.Empty;

            string className = string.Empty;
            if( bProactive == false )
            {
                className = (m_TagDlg.rowId != PnPRow.NULL_ROWID) ?
                        dlm.GetObjectClassname(m_TagDlg.rowId) : dlm.GetObjectClassname(objid);
            }
            else
            {
                className = m_TagDlg.ClassName;
            }

            PnPDatabase dataBase = dlm.GetPnPDatabase();
            if (dataBase == null)
                return className;

            PnPTable pnpTable = dataBase.Tables[className];
            if (pnpTable == null)
                return className;

            PnPTable baseTable = pnpTable.BaseTable;
            if (baseTable == null)
                return className;

            Project Project = PlantApplication.ProjectPart(strPrjType);
            if (Project == null)
                return className;

            // Piping projects read the PnPProject string table; all other types read
            // PnPBaseProject.
            AppStringTableReader.StringTableType type = AppStringTableReader.StringTableType.PnPBaseProject;
            if (string.Compare(strPrjType, "Piping", StringComparison.OrdinalIgnoreCase) == 0)
            {
                type = AppStringTableReader.StringTableType.PnPProject;
            }

            string strDisplayString = string.Empty;
            // Uses the same rule as getQueryTableName for Piping. The class's own table name is
            // localized when the parent has no parent or sits under PnPBase or EngineeringItems;
            // otherwise the parent's name is localized.
            if (baseTable.BaseTable == null || string.Compare(baseTable.BaseTable.Name, "PnPBase", StringComparison.OrdinalIgnoreCase) == 0
                || string.Compare(baseTable.BaseTable.Name, "EngineeringItems", StringComparison.OrdinalIgnoreCase) == 0)
                Project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(type, pnpTable.Name, ref strDisplayString);
            else
                Project.OwnerPlantProject.GetStringTableReader().FindLocalizedString(type, baseTable.Name, ref strDisplayString);

            // When the string table has no entry, the table's DisplayName attribute is used, which
            // may itself be empty.
            if (string.IsNullOrEmpty(strDisplayString))
                strDisplayString = pnpTable.GetTableAttributeValue("DisplayName");
            return strDisplayString;
        }

        public void ParseFormatString(string strFormatString, ObjectId objid, DataLinksManager dlm,
                                      ref StringCollection propertyNameCollection, ref StringCollection propertyFullNameCollection,
                                      ref StringCollection formatCharsCollection, ref StringCollection propertyValueCollection,
                                      ref StringCollection delimiterCollection, ref ArrayList isAutogenArray, ref StringCollection autogenKeyCollection,
                                      ref ArrayList isAutogenSourceProjectArray, ref StringCollection classOrCategoryCollection, 
                                      ref StringCollection meSourceCollection, ref StringCollection propertyNewValueCollection,
                                      ref ArrayList AutogenButtonPress
                                      )
        {
            // An empty format or a null manager leaves every collection untouched, including any
            // old contents.
            if (string.IsNullOrEmpty(strFormatString) || dlm == null)
                return;

            // Tokenize format string into its fields
            FormatField[] formatFields = new FormatToolsUtil().Tokenize(strFormatString);
            // The collections are cleared only after tokenizing produced fields, so an unparsable
            // format keeps the earlier state.
            if (formatFields.Length == 0)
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
            AutogenButtonPress.Clear();

            foreach (FormatField field in formatFields)
            {
                propertyNameCollection.Add(field.msPropertyName);
                formatCharsCollection.Add(field.msFormatCharacters);
                classOrCategoryCollection.Add(field.msClassOrCategory);
                meSourceCollection.Add(field.meSource.ToString());
                // The full name is "category.property", the form that property assignment and
                // SaveLastEnteredFieldValues work with.
                propertyFullNameCollection.Add(field.msClassOrCategory + "." + field.msPropertyName);
                delimiterCollection.Add(field.msDelimiter);

                isAutogenArray.Add(field.mbAutogen);
                autogenKeyCollection.Add(field.msAutogenKey);
                isAutogenSourceProjectArray.Add(field.mbAutogenSourceIsProject);
                // One zero per field marks that no autogen button has been pressed yet.
                AutogenButtonPress.Add(0);
            }

            // These ref assignments replace the caller's value collections rather than filling
            // them. Two separate calls give two collections that start equal, so editing new
            // values leaves the originals intact.
            propertyValueCollection = GetProperties(dlm,objid, ref propertyNameCollection);
            propertyNewValueCollection = GetProperties(dlm, objid, ref propertyNameCollection);
        }

        public void TokenizeTagValue(string strTag, string strFormatName, string strTagFormat,
                                     StringCollection delimiterCollection, StringCollection propertyNameCollection, StringCollection meSourceCollection,
                                     ref StringCollection propertyValueCollection, ref StringCollection propertyNewValueCollection, bool bUseCheckCondition)
        {
            // A failed split or a token count that differs from the value count skips all updates.
            bool Ierror = false;

            StringCollection arrTokens = new StringCollection();
            TokenizeTagValue(strTag, strFormatName, strTagFormat, ref arrTokens, ref Ierror);

            if (arrTokens.Count != propertyValueCollection.Count)
                Ierror = true;

            if (!Ierror)
            {
                // update the property value array without saving to DB
                for (int index = 0; index < propertyNameCollection.Count; index++)
                {
                    string strPropVal = String.Empty;
                    // Builds a mask of "?" as long as the token; for example the token "A1B" gives
                    // "???".
                    for (int n = 0; n < arrTokens[index].Length; n++)
                    {
                        strPropVal += "?";
                    }

                    // Use the token for project or drawing properties when it holds a value,
                    // and for no-source properties that are still empty
                    bool bSkipAssignPropertyValue = ((meSourceCollection[index] == FormatSource.Project.ToString()) ||
                                                     (meSourceCollection[index] == FormatSource.Drawing.ToString())) &&
                                                    (!string.IsNullOrEmpty(arrTokens[index]) && arrTokens[index] != strPropVal);

                    // Fields with no source take the token only when their current value is empty.
                    bSkipAssignPropertyValue = bSkipAssignPropertyValue || ((meSourceCollection[index] == FormatSource.None.ToString()) &&
                                               string.IsNullOrEmpty(propertyValueCollection[index]));

                    // With the condition check off, every token overwrites its field.
                    if (!bUseCheckCondition)
                    {
                        bSkipAssignPropertyValue = true;
                    }

                    // Assign value to the property
                    if (bSkipAssignPropertyValue)
                    {
                        propertyValueCollection[index] = arrTokens[index];
                        // The new-value collection is optional and is updated only when the caller
                        // provides it.
                        if (propertyNewValueCollection != null)
                        {
                            propertyNewValueCollection[index] = arrTokens[index];
                        }
                    }
                }
            }
        }

        public void TokenizeTagValue(string strTag, string strFormatName, string strFormatString,
                                     ref StringCollection arrTokens, ref bool bError)
        {
            // Tokens are appended to arrTokens, not replacing its contents, so callers pass an
            // empty collection.
            bError = false;

            // get StringCollection of values
            string[] tokenArray = new FormatToolsUtil().TokenizeTagString(strTag, strFormatString);

            // An empty split is flagged as an error, but any tokens still get appended.
            if (tokenArray.Length <= 0)
                bError = true;

            foreach (string str in tokenArray)
                arrTokens.Add(str.ToString());
        }

        /// <summary>
        /// Joins values with the delimiter that follows each field, omitting the delimiter after
        /// the last field. Values ["A", "", "3"] with delimiters ["-", "-", ""] give "A-?-3".
        /// delimiterCollection needs at least Count minus one entries.
        /// </summary>
        public string GetTagValueFromFields(StringCollection propertyValueCollection, StringCollection delimiterCollection)
        {
            string strActualTag = string.Empty;
            for (int index = 0; index < propertyValueCollection.Count; index++)
            {
                if (string.IsNullOrEmpty(propertyValueCollection[index]))
                    strActualTag += "?";
                else
                    strActualTag += propertyValueCollection[index];

                if (index < propertyValueCollection.Count - 1)
                    strActualTag += delimiterCollection[index];
            }
            return strActualTag;
        }

        /// <summary>
        /// Get className hierarchy.
        /// i.e for Nozzle class it will return:
        /// Nozzle, Component, WorkingPnPBase, PnPBase
        /// </summary>
        /// <param name="classHierarchy"></param>
        public void GetClassHierarchy(out StringCollection clsHierarchy, DataLinksManager DLManager, string className)
        {
            // Walks from the class up through its parents and stops before PnPBase, which is never
            // added. Any exception leaves the list as built so far.
            clsHierarchy = new StringCollection();
            try
            {
                PnPTable SelectedTable = DLManager.GetPnPDatabase().Tables[className];
                while (SelectedTable != null)
                {
                    if (SelectedTable.Name == "PnPBase")
                        break;

                    clsHierarchy.Add(SelectedTable.Name);
                    SelectedTable = SelectedTable.BaseTable;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only if the row is linked to drawings and each linked drawing can be
        /// obtained and is not open read-only, unless it is the active document.
        /// </summary>
        public bool isDrawingAvailableForMerge(int matchingRowId, DataLinksManager DLManager)
        {
            // check if drawing is available somewhere 
            if (!DLManager.HasLinks(matchingRowId))
                return false;

            // Stays true unless some linked object fails one of the checks below.
            bool bDrawingAvailable = true;

            // if drawing is there check it is open in write mode
            PnPRowIdArray rowIdArray = new PnPRowIdArray();
            rowIdArray.AddFirst(matchingRowId);
            // Collects the drawing objects linked to the matching row.
            PpObjectIdArray arrExistingIds = DLManager.SelectAcPpObjectIds(rowIdArray);
            foreach (PpObjectId ppId in arrExistingIds)
            {
                try
                {
                    Database acdbOpen = DLManager.GetDrawing(ppId);
                    // A drawing that cannot be obtained blocks the merge.
                    if (acdbOpen == null)
                    {
                        bDrawingAvailable = false;
                        break;
                    }

                    DocumentCollection AcDocMgr = Application.DocumentManager;
                    // Only the first open document whose database matches is checked; a drawing
                    // that is not open in any document passes.
                    foreach (Document doc in AcDocMgr)
                    {
                        if (doc.Database == acdbOpen)
                        {
                            // The active document is accepted even when read-only.
                            if (doc.IsReadOnly && doc != AcDocMgr.MdiActiveDocument)
                            {
                                bDrawingAvailable = false;
                                break;
                            }
                            else
                                break;
                        }
                    }
                }
                catch
                {
                    // Any failure while checking a drawing is treated as unavailable.
                    bDrawingAvailable = false;
                    break;
                }
            }
            return bDrawingAvailable;
        }


        /// <summary>
        /// Default accepts every line group tag, reporting -1 as the matching row and no merge.
        /// </summary>
        public virtual bool checkLineGroupTagUniqueness(int LineGroupRowId, StringCollection newPropertyNames,
            StringCollection newPropertyValues, DataLinksManager DLManager, out int iMatchingRowId,
            out bool bLineGroupMerged, bool bSuppressError)
        {
            // Check whether the line group tag is unique 
            iMatchingRowId = -1;
            bLineGroupMerged = false;
            return true;
        }

        public virtual void CreateLineGroupTag(ref string newLineGroupTag, StringCollection newPropertyNames,
            StringCollection newPropertyValues, int LineGroupRowId, DataLinksManager DLManager)
        {
        }

        public virtual void getLineGroupRowId(ref int LineGroupRowId, ObjectId LineId, DataLinksManager DLManager)
        {
        }

        public virtual bool isPropertyPartOfLineGroupTag(int rowId, string PropertyName, string PropertyFullName, DataLinksManager DLManager)
        {
            return false;
        }

        public virtual bool isPropertyPartOfLineGroupTag(ObjectId objId, string PropertyName, string PropertyFullName, DataLinksManager DLManager)
        {
            return false;
        }


        public static bool isPropertyReadOnly(string PropertyName, string ClassName, DataLinksManager DLManager)
        {
            // An unknown class or a column it does not have counts as writable.
            if (!DLManager.GetPnPDatabase().Tables.Contains(ClassName))
                return false;
            
            PnPTable TargetTable = DLManager.GetPnPDatabase().Tables[ClassName];
            bool isReadOnly = false;
            if (!TargetTable.AllColumns.Contains(PropertyName))
                return isReadOnly;

            PnPColumn TargetTableColumn = TargetTable.AllColumns[PropertyName];
            if (TargetTableColumn.IsReadOnly)
                isReadOnly = true;

            // A column is read-only if the schema flags it or its isReadOnly attribute equals
            // "true", ignoring case.
            if (!isReadOnly && string.Compare(TargetTable.GetColumnAttribute(TargetTableColumn.Name, "isReadOnly"), "true",
                                          StringComparison.OrdinalIgnoreCase) == 0)
                isReadOnly = true;

            return isReadOnly;
        }


        public bool isPropertyAcquisition(string PropertyName, string ClassName, string strPrjType)
        {
            try
            {
                // Empty names, a missing or unloaded project, and any exception all give false.
                if (string.IsNullOrEmpty(PropertyName) || string.IsNullOrEmpty(ClassName))
                    return false;

                Project proj = (Project)PlantApplication.ProjectPart(strPrjType);
                if (proj == null || !proj.Isloaded())
                    return false;

                if (proj.IsAcquisitionProperty(ClassName, PropertyName))
                    return true;
            }
            catch
            {
            }
            return false;
        }

        public AcquisitionStatus? getPropertyAcquisitionStatus(int rowId, string PropertyName, DataLinksManager DLManager, string strPrjType)
        {
            //No acquisition status in proactive mode, since we are tagging a new entity which doesn't have any acquired properties.
            if (bProactive == true)
            {
                // A new entity has no acquired properties, so it is reported as not included in
                // the project.
                return AcquisitionStatus.NotIncludedInProject;
            }


            // If the project call throws, the default NotAcquisition is returned.
            AcquisitionStatus retStatus = AcquisitionStatus.NotAcquisition;
            try
            {
                Project proj = (Project)PlantApplication.ProjectPart(strPrjType);
                if (proj == null || !proj.Isloaded())
                    return AcquisitionStatus.NotAcquisition;

                return proj.GetAcquisitionStatus(rowId, PropertyName);
            }
            catch
            {
            }
            return retStatus;
        }
        
        public virtual int getPropertyOwnerRowId(string CurrentClassName, string PropertyClassName, int CurrentRowId, DataLinksManager DLManager)
        {
            // Default reports no owner row; derived classes override this.
            return PnPRow.NULL_ROWID;
        }

        public virtual void ExtraInitializeForNozzle()
        {
        }

        /// <summary>
        /// Default returns an empty pipeline tag for any nozzle.
        /// </summary>
        public virtual String GetPipelineTag(ObjectId idNozzle)
        {
            return String.Empty;
        }

        public virtual void ProcessTypicals(Autodesk.AutoCAD.DatabaseServices.ObjectId extDictId, Autodesk.AutoCAD.DatabaseServices.Transaction ta, Autodesk.AutoCAD.DatabaseServices.BlockTableRecordEnumerator btrItr )
        {
        }

        public virtual void getTypicalClassNameAndTagValue(DBObject oDbObj, out string strClassName, out string strTagValue, out string strCurrentTagValue)
        {
            // Default fills all three outputs with empty strings so callers always receive
            // initialized values.
            strClassName =  String.Empty;
            strTagValue =  String.Empty;
            strCurrentTagValue = String.Empty;
        }

        public virtual string AutoGenerateTagForNozzle(ObjectId entID, ref string propName, ref string propValue)
        {
            return String.Empty;
        }



        public virtual void InitAnnotationStyles()
        { 
        }

        public virtual bool IsObjectHasAnnotationStyles()
        {
            return false;
        }

        /// <summary>
        /// Lets the user edit the entity's tag field by field at the command line, then writes each
        /// sourced field and the rebuilt Tag property to the data row.
        /// </summary>
        public static void PnPTagRunCLI(Editor editor, ObjectId entId, int index)
        {
            // A null editor falls back to the active document's editor.
            if (editor == null)
                editor = Application.DocumentManager.MdiActiveDocument.Editor;


            Project proj = (Project)PlantApplication.ProjectPart(PnPProjectUtils.GetActiveDocumentType());

            DataLinksManager DLManager = proj.DataLinksManager;
            if (DLManager == null)
                return;

            // The data row is found from the entity combined with the given index.
            int rowId = DLManager.FindAcPpRowId(DLManager.MakeAcPpObjectId(entId, index));

            #region "Pipeline"

            string TagFormat, TagFormatName;
            // The format is found through the TagFormatName attribute of the entity's class table.
            proj.GetTagFormat(DLManager.GetPnPDatabase().Tables[DLManager.GetObjectClassname(entId)].GetTableAttributeValue("TagFormatName"),
                              out TagFormat, out TagFormatName);
            StringCollection propNames = new StringCollection();
            propNames.Add("Tag");
            StringCollection propVals = DLManager.GetProperties(rowId, propNames, true);

            FormatToolsUtil ftu = new FormatToolsUtil();
            FormatField[] formatFields = ftu.Tokenize(TagFormat);
            // Tokens are split from the current tag with the same format, so tokenArray[i] matches
            // formatFields[i].
            string[] tokenArray = ftu.TokenizeTagString(propVals[0], TagFormat);
            #endregion

            int sequence = 0;
            while(true)
            {
                // The keyword list is rebuilt on every pass so that it shows the values edited so
                // far.
                PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(Properties.Resources.IDS_TAGGING_DEFINE_TAG);
                for (int i = 0; i < formatFields.Length; i++)
                {
                    // Project and drawing fields are not offered for editing here.
                    if (formatFields[i].meSource == FormatSource.Project ||
                        formatFields[i].meSource == FormatSource.Drawing)
                        continue;

                    string propertyName = formatFields[i].msPropertyName;
                    // Unnamed fields get generated keywords: three unnamed fields become "Value",
                    // "Value 2" and "Value 3". The name is stored back into the field so the
                    // matching loop below can find it.
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        propertyName = "Value";
                        sequence++;
                        if (sequence > 1)
                        {
                            propertyName += string.Format(" {0}", sequence);
                        }
                        formatFields[i].msPropertyName = propertyName;
                    }
                    // Each keyword shows its current value, as in "Name=token".
                    pKeyOpts.Keywords.Add(propertyName, propertyName + "=" + tokenArray[i]);
                }

                pKeyOpts.AllowNone = true;
                PromptResult promptPropRes = editor.GetKeywords(pKeyOpts);
                // Cancelling, pressing Enter or an empty result ends editing and proceeds to write
                // the values.
                if ( promptPropRes.Status != PromptStatus.OK || string.IsNullOrEmpty(promptPropRes.StringResult))
                    break;

                // After each edit loop back to beginning to provide updated list
                for (int i = 0; i < formatFields.Length; i++)
                {
                    if (formatFields[i].meSource == FormatSource.Project ||
                        formatFields[i].meSource == FormatSource.Drawing)
                        continue;

                    // Check if user has picked particular keyword and prompt him to enter value
                    if (promptPropRes.StringResult == formatFields[i].msPropertyName)
                    {
                        PromptStringOptions pStrOpts = new PromptStringOptions(string.Format("{0}=",
                            formatFields[i].msPropertyName));
                        // The current token is the default, so accepting without typing keeps it.
                        pStrOpts.DefaultValue = tokenArray[i];
                        PromptResult promptValueRes = editor.GetString(pStrOpts);
                        if (promptValueRes.Status != PromptStatus.OK)
                            break;

                        // Only the picked field changes. The break stops the search after the
                        // first match, and a cancelled value prompt returns to the keyword prompt.
                        tokenArray[i] = promptValueRes.StringResult;
                        break;
                    }
                }
                //reset sequence
                sequence = 0;
            }

            // Compose new value
            string lineNumberTag = string.Empty;
            // The tag is rebuilt from every field's token followed by its delimiter, including the
            // delimiter after the last field.
            for (int fieldIndex = 0; fieldIndex < formatFields.Length; fieldIndex++)
            {
                FormatField field = formatFields[fieldIndex];
                string fullName = string.Empty;
                // Source prefixes give names like "Project.Cat.Prop" or "Drawing.Cat.Prop"; fields
                // with no source give "Cat.Prop".
                if (field.meSource == FormatSource.Project)
                    fullName = "Project.";
                else if (field.meSource == FormatSource.Drawing)
                    fullName = "Drawing.";

                fullName += field.msClassOrCategory;
                fullName += ".";
                fullName += field.msPropertyName;

                // Only fields with a source are written as individual properties, and a "?" token
                // is stored as empty.
                if (field.meSource != FormatSource.None)
                {
                    string tagVal = tokenArray[fieldIndex];
                    if (tagVal == "?")
                        tagVal = string.Empty;

                    // Tag rebuilding is switched on only around the assignment and then restored
                    // to its earlier state, with assignment errors ignored.
                    bool oldFlagValue = ftu.EnableRebuildTagValue(true);
                    try
                    {
                        ftu.AssignProperty(tagVal, fullName, rowId, DLManager);
                    }
                    catch
                    {
                    }
                    ftu.EnableRebuildTagValue(oldFlagValue);
                }

                lineNumberTag += tokenArray[fieldIndex];
                lineNumberTag += field.msDelimiter;
            }
            // The assembled string replaces the single Tag value, and any failure to save it is
            // ignored.
            propVals[0] = lineNumberTag;
            try
            {
                DLManager.SetProperties(rowId, propNames, propVals);
            }
            catch
            {
            }
        }

        ///////////////////////////////////////
        // Class member which save and retrieve current field values.
        // Used for enter nw tag via wizard functionality
        //
        // Key = className + "_" + tagFormat
        // Value = StringCollection of field values.
        static Dictionary<string, StringCollection> m_className_lastFieldValues 
                    = new Dictionary<string, StringCollection>();
    }    
}
