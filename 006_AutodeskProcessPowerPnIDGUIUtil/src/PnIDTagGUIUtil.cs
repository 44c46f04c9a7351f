/*
 * Supplies the P&ID tagging dialog with its tag, format, uniqueness and line-group answers, mostly
 * by forwarding to TagUtil, StyleUtil and InternalUtility, and adds nozzle, typical and annotation
 * handling of its own. Every instance method works on the dialog given to the constructor, reached
 * as m_TagDlg. It reads the dialog's entID, DLManager, ClassName and property collections, and
 * writes back the nozzle flag, nozzle list, label layout and annotation combo contents. Methods
 * that read the drawing open their own transaction, except ProcessTypicals, which runs inside the
 * caller's transaction and enumerator. IsObjectHasAnnotationStyles reports false while
 * annotationComboBox is null or empty, so its answer depends on InitAnnotationStyles having filled
 * that box.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Specialized;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnIDObjects;
using Dlm = Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.Common;

using Forms = System.Windows.Forms;
using Path = System.IO.Path;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    class PnIDTagGUIUtil : PnPTagGUIUtil
    {
        public PnIDTagGUIUtil(TaggingDlg TagDlg) : base(TagDlg) { }

        /// <summary>
        /// A tag passes only when it is non-null, non-empty and has no "?" character anywhere. For
        /// example, "P-101" passes and "P-?" fails.
        /// </summary>
        static public bool IsTagValid(string tag)
        {
            return !(string.IsNullOrEmpty(tag) || tag.Contains("?"));
        }

        public override bool checkUniqueness(string TagValue, Dlm.DataLinksManager DLManager, int rowId)
        {
            // The UniqueStatus detail from TagUtil is discarded here, so callers of either
            // overload get only the boolean.
            UniqueStatus eStatus;
            return TagUtil.checkUniqueness(TagValue, out eStatus, DLManager, rowId);
        }
        public override bool checkUniqueness(string TagValue, Dlm.DataLinksManager DLManager, ObjectId entID)
        {
            UniqueStatus eStatus;
            return TagUtil.checkUniqueness(TagValue, out eStatus, DLManager, entID);
        }
        /// <summary>
        /// There are two overloads, one keyed by data-links row id and one by drawing object id,
        /// and both forward to TagUtil.
        /// </summary>
        public override string GetTagFormat(Dlm.DataLinksManager dlm, int rowId)
        {
            return TagUtil.GetTagFormat(dlm, rowId);
        }
        public override string GetTagFormat(Dlm.DataLinksManager dlm, ObjectId objid)
        {
            return TagUtil.GetTagFormat(dlm, objid);
        }
        public override string getFormatString(string strStyleName, bool bUseCurrentDoc)
        {
            return StyleUtil.getFormatString(strStyleName, bUseCurrentDoc);
        }

        public override string GetClassDisplayName(Dlm.DataLinksManager dlm, ObjectId objid)
        {
            return TagUtil.GetClassDisplayName(dlm, objid);
        }

        /// <summary>
        /// The matching row id and the merged flag are out values passed straight through from
        /// TagUtil, along with its return value.
        /// </summary>
        public override bool checkLineGroupTagUniqueness(int LineGroupRowId, StringCollection newPropertyNames, StringCollection newPropertyValues, Dlm.DataLinksManager DLManager, out int iMatchingRowId, out bool bLineGroupMerged, bool bSuppressError )
        {
            return TagUtil.checkLineGroupTagUniqueness(LineGroupRowId, newPropertyNames, newPropertyValues, DLManager, out iMatchingRowId, out bLineGroupMerged, bSuppressError);
        }
        /// <summary>
        /// newLineGroupTag is passed by ref, so whatever TagUtil writes into it reaches the caller.
        /// </summary>
        public override void CreateLineGroupTag(ref string newLineGroupTag, StringCollection newPropertyNames,
                                        StringCollection newPropertyValues, int LineGroupRowId, Dlm.DataLinksManager DLManager)
        {
            TagUtil.CreateLineGroupTag(ref newLineGroupTag, newPropertyNames, newPropertyValues, LineGroupRowId, DLManager);
            return;
        }

        /// <summary>
        /// LineGroupRowId is passed by ref and TagUtil fills it from the line's object id.
        /// </summary>
        public override void getLineGroupRowId(ref int LineGroupRowId, ObjectId LineId, Dlm.DataLinksManager DLManager)
        {
            TagUtil.getLineGroupRowId(ref LineGroupRowId, LineId, DLManager);
        }

        public override bool isPropertyPartOfLineGroupTag(int rowId, string PropertyName, string PropertyFullName, Dlm.DataLinksManager DLManager)
        {
            return TagUtil.isPropertyPartOfLineGroupTag(rowId, PropertyName, PropertyFullName, DLManager);
        }
        public override bool isPropertyPartOfLineGroupTag(ObjectId objId, string PropertyName, string PropertyFullName, Dlm.DataLinksManager DLManager)
        {
            return TagUtil.isPropertyPartOfLineGroupTag(objId, PropertyName, PropertyFullName, DLManager);
        }
        /// <summary>
        /// Resolves which row owns a property when the property belongs to a different class than
        /// the current row.
        /// </summary>
        public override int getPropertyOwnerRowId(string CurrentClassName, string PropertyClassName, int CurrentRowId, Dlm.DataLinksManager DLManager)
        {
            return TagUtil.getPropertyOwnerRowId(CurrentClassName, PropertyClassName, CurrentRowId, DLManager);
        }

        /// <summary>
        /// Adapts the dialog when the tagged object is a nozzle. It marks the flag, shifts labels,
        /// shows the parent-equipment labels, records sibling nozzles and retitles the collapsible
        /// section and the third list column. It returns without changes when entID is null or the
        /// object is not a nozzle Asset. Any exception ends it quietly and keeps whatever was
        /// already changed.
        /// </summary>
        public override void ExtraInitializeForNozzle()
        {
            using (Transaction ta = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                try
                {
                    ObjectId idTagObject = m_TagDlg.entID;
                    if (idTagObject == ObjectId.Null)
                    {
                        // The null-id case aborts explicitly. Other early returns leave the using
                        // block to dispose the uncommitted read-only transaction.
                        ta.Abort();
                        return;
                    }
                    Asset nozzle = ta.GetObject(idTagObject, OpenMode.ForRead) as Asset;

                    if (nozzle == null || nozzle.Type != AssetType.Nozzle)
                    {
                        return;
                    }
                    // Everything from here on runs only for nozzle assets.
                    m_TagDlg.bNozzleFlag = true;

                    // The offsets are applied relative to the current positions, so calling this
                    // twice on the same dialog moves the labels twice.
                    m_TagDlg.lblClassName.Top -= 7;
                    m_TagDlg.lblClassText.Top -= 7;

                    m_TagDlg.lblTagFormatText.Top -= 13;
                    m_TagDlg.TagFormatName_Label.Top -= 13;

                    m_TagDlg.lblNozzleParentEquipment.Visible = true;
                    m_TagDlg.lblNozzleParentTag.Visible = true;
                    // Both are cleared first, so a nozzle with no owner ends with a title that is
                    // only the nozzle resource text.
                    m_TagDlg.lblNozzleParentTag.Text = "";
                    m_TagDlg.CollapsibleButton.Title = "";

                    if (!nozzle.OwnerAssetId.IsNull)
                    {
                        if (nozzle.OwnerAssetId.IsValid)
                        {
                            if (m_TagDlg.DLManager == null)
                            {
                                // Returning here skips the title and column changes below, which
                                // leaves the title empty.
                                return;
                            }

                            m_TagDlg.lblNozzleParentTag.Text =
                                GetTagValue(m_TagDlg.DLManager, nozzle.OwnerAssetId);

                            // Queries the AssetOwnership relationship from the owner's "Owner"
                            // role to its "Owned" objects, then keeps only those that open as
                            // nozzle assets.
                            Dlm. PpObjectId assetPPId = m_TagDlg.DLManager.MakeAcPpObjectId(nozzle.OwnerAssetId);
                            Dlm.PpObjectIdArray relatedAssets =
                                m_TagDlg.DLManager.GetRelatedAcPpObjectIds("AssetOwnership",
                                                                              "Owner", assetPPId, "Owned");
                            // The collection is created only when absent, so entries already in it
                            // are kept and new ones are appended.
                            if (m_TagDlg.NozzlesOnAsset == null)
                            {
                                m_TagDlg.NozzlesOnAsset = new ObjectIdCollection();
                            }
                            foreach (Dlm.PpObjectId relatedPPId in relatedAssets)
                            {
                                ObjectId relatedAsset = m_TagDlg.DLManager.MakeAcDbObjectId(relatedPPId);
                                Asset relatedObject = ta.GetObject(relatedAsset, OpenMode.ForRead) as Asset;
                                if (relatedObject != null && relatedObject.Type == AssetType.Nozzle)
                                {
                                    m_TagDlg.NozzlesOnAsset.Add(relatedAsset);
                                }
                            }  // end for
                        }
                    }
                    // The title is the nozzle resource text followed by the parent tag, or just
                    // the text when no parent tag was found.
                    m_TagDlg.CollapsibleButton.Title = Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_TAGGING_DLG_NOZZLE +
                        m_TagDlg.lblNozzleParentTag.Text;

                    // Replaces the column at index 2 with a new header and the same width. Add
                    // appends, so with more than three columns the new one ends up last.
                    int nColumnWidth = m_TagDlg.lstTagValue.Columns[2].Width;

                    m_TagDlg.lstTagValue.Columns.RemoveAt(2);
                    m_TagDlg.lstTagValue.Columns.Add(
                        Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_TAGGING_DLG_COLUMNHEADER_TITLE, nColumnWidth);
                }
                catch (System.Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the tag of the single line segment attached to the object. It returns an empty
        /// string for a null id, for an object that is not an Asset, and when the asset has zero or
        /// several line segments. Any Asset is accepted, not only nozzles.
        /// </summary>
        public override string GetPipelineTag(ObjectId idNozzle)
        {
            if (idNozzle.IsNull)
            {
                return string.Empty;
            }
            using (Transaction ta = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                Asset nozzle = ta.GetObject(idNozzle, OpenMode.ForRead) as Asset;
                if (nozzle == null)
                {
                    return string.Empty;
                }
                if (nozzle.LineSegmentIds.Count != 1)
                {
                    return string.Empty;
                }
                ObjectId idLine = nozzle.LineSegmentIds[0];
                return TagUtil.GetTagValue(m_TagDlg.DLManager, idLine);
            }
        }

        /// <summary>
        /// For each Asset or LineSegment in the enumerator, makes sure the dictionary at extDictId
        /// has an Xrecord keyed by the object's handle string. For new keys only, it links that
        /// record with a composed tag and the class name. Keys that already exist are left
        /// untouched, so repeated runs never overwrite them. Other objects are disposed and
        /// skipped.
        /// </summary>
        public override void ProcessTypicals(ObjectId extDictId, Transaction ta, BlockTableRecordEnumerator btrItr)
        {
            while (btrItr.MoveNext())
            {
                DBObject oDbObj = ta.GetObject(btrItr.Current, OpenMode.ForRead);
                if (((oDbObj is Asset) == false) && ((oDbObj is LineSegment) == false))
                {
                    oDbObj.Dispose();
                    continue;
                }

                // The id and handle are read before getTypicalClassNameAndTagValue, because that
                // method disposes the Asset or LineSegment.
                ObjectId idObj = oDbObj.ObjectId;
                Handle hnd = oDbObj.Handle;
                string strHandle = hnd.ToString();
                string strClassName = string.Empty;
                string strTagValue = string.Empty;
                string strCurrentTagValue = string.Empty;

                //get the class names and corresponding tag values
                getTypicalClassNameAndTagValue(oDbObj, out strClassName, out strTagValue, out strCurrentTagValue);

                //Process extension dictionary
                Xrecord newXrec = new Xrecord();

                // The dictionary is opened for read and upgraded only around the insert, then
                // downgraded and disposed for each object.
                DBDictionary extDict = (DBDictionary)extDictId.GetObject(OpenMode.ForRead);
                ObjectId extRecId = ObjectId.Null;
                bool bAlreadyExists = true;

                extDict.UpgradeOpen();
                if (extDict.Contains(strHandle) == false)
                {
                    bAlreadyExists = false;
                    // SetAt returns the new record's id. extRecId stays Null when the key exists,
                    // which is why the link creation below is gated by bAlreadyExists.
                    extRecId = extDict.SetAt(strHandle, newXrec);
                }
                extDict.DowngradeOpen();
                extDict.Dispose();
                newXrec.Dispose();

                if (!bAlreadyExists)
                {
                    StringCollection newName = new StringCollection();
                    StringCollection newValue = new StringCollection();

                    // TAGCOLUMNNAME receives the tag composed from the dialog's values, not the
                    // object's stored tag.
                    newName.Add(TAGCOLUMNNAME);
                    newValue.Add(strCurrentTagValue);

                    newName.Add("PnPClassName");
                    newValue.Add(strClassName);

                    // newValue[1] is the class name added just above, so the link set is created
                    // under the object's own class.
                    m_TagDlg.DLManager.CreateLinkSetProperties(extRecId, newValue[1], newName, newValue);
                }
            }
        }

        /// <summary>
        /// Reads the class name and tag from an Asset or LineSegment, disposing it, then composes
        /// strCurrentTagValue from the dialog's property list. It skips "Tag" and "TagFormatName"
        /// and uses the object's own tag for "Type". For every other name it uses the new value at
        /// the same index, followed by the delimiter at that index when one exists. For example,
        /// names [Type, Number], values [_, "101"], delimiters ["-"] and tag "P" give "P", then
        /// "P-", then "P-101".
        /// </summary>
        public override void getTypicalClassNameAndTagValue(DBObject oDbObj, out string strClassName, out string strTagValue, out string strCurrentTagValue)
        {
            strClassName = string.Empty;
            strTagValue = string.Empty;
            strCurrentTagValue = string.Empty;

            //get the class names and corresponding tag values
            if (oDbObj is Asset)
            {
                Asset asset = oDbObj as Asset;
                strClassName = asset.ClassName;
                strTagValue = asset.TagValue;
                asset.Dispose();
            }
            else if (oDbObj is LineSegment)
            {
                LineSegment line = oDbObj as LineSegment;
                strClassName = line.ClassName;
                strTagValue = line.TagValue;
                line.Dispose();
            }

            // PropertyNewValueColl must be at least as long as PropertyNameColl. Delimiters are
            // indexed by property position, so a skipped Tag entry also skips its delimiter.
            for (int i = 0; i < m_TagDlg.PropertyNameColl.Count; i++)
            {
                if (!(m_TagDlg.PropertyNameColl[i].Equals("Tag")) &&
                    !(m_TagDlg.PropertyNameColl[i].Equals("TagFormatName")))
                {
                    //The format for the tag will be the translated tag so just add it to the string
                    if (m_TagDlg.PropertyNameColl[i].Equals("Type"))
                    {
                        strCurrentTagValue += strTagValue;
                    }
                    else
                    {
                        strCurrentTagValue += m_TagDlg.PropertyNewValueColl[i];
                    }
                    if (i < m_TagDlg.DelimiterCollection.Count)
                    {
                        strCurrentTagValue += m_TagDlg.DelimiterCollection[i];
                    }
                }
            }
        }

        /// <summary>
        /// propName and propValue are passed by ref, so whatever InternalUtility sets flows back to
        /// the caller.
        /// </summary>
        public override string AutoGenerateTagForNozzle(ObjectId entID, ref string propName, ref string propValue)
        {
           return InternalUtility.autogenerateNozzleTag(entID, ref propName, ref propValue);
        }

        /// <summary>
        /// Fills the annotation controls. It restores the check state from the static
        /// AnnotationCheckStatus, collects annotation styles for the class and its ancestors, and
        /// stores the full list in AnnotationStyles. Only styles that resolve to a valid id and
        /// contain a tag are added to the combo box. It then selects either the style remembered
        /// per class in the static annotationDictionary or the table's default. Any exception is
        /// swallowed and leaves the controls partly filled.
        /// </summary>
        public override void InitAnnotationStyles()
        {
            try
            {
                m_TagDlg.annotationCheckBox.Checked = TaggingDlg.AnnotationCheckStatus;
                m_TagDlg.enableAnnotation(TaggingDlg.AnnotationCheckStatus);
                // Get all the annotation styles which can be associated with the current object
                StringCollection objClasses;
                GetClassHierarchy(out objClasses, m_TagDlg.DLManager, m_TagDlg.ClassName);

                // The reader may be null. In that case every combo entry shows the raw style name.
                AppStringTableReader strTableReader = PlantInstance.PlantApplication.CurrentProject.GetStringTableReader();

                StringCollection allAnnotationStyles;
                StyleUtil.GetStylesForClassName(out allAnnotationStyles, objClasses, StyleType.eAnnotation, false);

                // Populate the main annotation style collection used by the UI
                m_TagDlg.AnnotationStyles = allAnnotationStyles;

                // Now populate the combo box of valid annotation styles (those that have the tag formatter specified)
                // It is possible the collection will be empty
                for (int i = 0; i < m_TagDlg.AnnotationStyles.Count; ++i)
                {
                    // A style is skipped when its name does not resolve to a valid id or its
                    // definition has no tag. A missing style therefore stays in AnnotationStyles
                    // but never appears in the combo box.
                    ObjectId annotationStyleId = StyleUtil.GetStyleIdFromName(m_TagDlg.AnnotationStyles[i], StyleType.eAnnotation);

                    // Dont care about null styles or those annotation styles that dont have the tag formatter
                    if (annotationStyleId.IsNull || !annotationStyleId.IsValid || !Autodesk.ProcessPower.PnPCommonDbx.StyleUtils.StyleContainsTag(annotationStyleId))
                    {
                        continue;
                    }

                    string strLocalizedAnnotationStyleName = string.Empty;
                    // Falls back to the raw name both when there is no reader and when no
                    // localized string is found.
                    if (strTableReader == null || !strTableReader.FindLocalizedString(AppStringTableReader.StringTableType.eStyles,
                                                                                       m_TagDlg.AnnotationStyles[i], ref strLocalizedAnnotationStyleName))
                    {
                        strLocalizedAnnotationStyleName = m_TagDlg.AnnotationStyles[i];
                    }

                    m_TagDlg.annotationComboBox.Items.Add(new ListControlItem(m_TagDlg.AnnotationStyles[i], strLocalizedAnnotationStyleName));
                }

                string annotationStyleName = string.Empty;
                // A per-class choice remembered in the static dictionary takes precedence over the
                // class table's AnnotationStyleName attribute.
                if (TaggingDlg.annotationDictionary.ContainsKey(m_TagDlg.ClassName))
                {
                    annotationStyleName = TaggingDlg.annotationDictionary[m_TagDlg.ClassName];
                }
                else
                {
                    // otherwise get the default from the xml definition
                    PnPTable dataTable = m_TagDlg.DLManager.GetPnPDatabase().Tables[m_TagDlg.ClassName];
                    // A class with no table leaves the name empty.
                    if (dataTable != null)
                    {
                        annotationStyleName = dataTable.GetTableAttributeValue("AnnotationStyleName");
                    }
                }

                int cbIndex = m_TagDlg.annotationComboBox.Items.IndexOf(annotationStyleName);
                // The test is > 0, not >= 0, so a match at index 0 and no match (-1) both select
                // index 0. With an empty combo, setting index 0 throws and the empty catch absorbs
                // it.
                if (cbIndex > 0)
                {
                    m_TagDlg.annotationComboBox.SelectedIndex = cbIndex;
                }
                else
                {
                    m_TagDlg.annotationComboBox.SelectedIndex = 0; // Default to empty
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Returns true only when entID is a valid non-null id of an Asset or LineSegment entity
        /// and the annotation combo box holds at least one item.
        /// </summary>
        public override bool IsObjectHasAnnotationStyles()
        {
            if (m_TagDlg.entID.IsNull || m_TagDlg.entID.IsValid == false)
                return false;

            Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager = HostApplicationServices.WorkingDatabase.TransactionManager;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction ta = TransactionManager.StartTransaction())
            {
                // The last argument, false, opens the object without including erased objects.
                DBObject oObj = ta.GetObject(m_TagDlg.entID, OpenMode.ForRead, false);
                if (oObj is Entity == false)
                    return false;

                if (oObj is Asset == false && oObj is LineSegment == false)
                    return false;

                if ((m_TagDlg.annotationComboBox == null) || (m_TagDlg.annotationComboBox.Items.Count == 0))
                    return false;
            }
         
            return true;
        }
    }
}
