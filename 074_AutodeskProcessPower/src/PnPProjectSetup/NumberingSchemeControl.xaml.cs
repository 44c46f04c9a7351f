/*
 * Supplies data objects for a numbering-scheme setup control: iso style entries that may be spool
 * drawings, model property items carrying a delimiter and value, a text-validation result, and a
 * source of sample values. SampleInfo gets the Piping project part's data links manager when it is
 * constructed. It then picks a sample Pipe row and a line-group id, and passes that id with the
 * current iso style's file path to Utils.GetLineGroupProperties. Its sample properties then query
 * the project database again on each read. Lookups that find nothing give null or an empty string
 * instead of throwing.
 */
using System;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.PnP3dIsoUI;
using System.Collections.Generic;
using Autodesk.ProcessPower.ProjectManager;
using System.Collections.Specialized;
using Autodesk.ProcessPower.ISOUI;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// One iso style as offered in a list; ToString returns IsoDisplayName, so a control listing
    /// these objects shows the spool-formatted name when IsSpoolDwg is set.
    /// </summary>
    public class AvailableIsoType
    {
        public string IsoStyleName { get; set; }

        /// <summary>
        /// For spool drawings the style name is passed through the IDS_ISO_SPOOLEXT resource
        /// format; otherwise the bare style name is returned unchanged.
        /// </summary>
        public string IsoDisplayName
        {
            get
            {
                if (IsSpoolDwg)
                {
                    return String.Format(LocalResources.IDS_ISO_SPOOLEXT, IsoStyleName);
                }
                else
                {
                    return IsoStyleName;
                }
            }
        }

        /// <summary>
        /// Formats the same resource with an empty string, giving the resource text without any
        /// style name; non-spool entries give String.Empty rather than null.
        /// </summary>
        public string IsoOrSpoolDwg
        {
            get
            {
                if (IsSpoolDwg)
                {
                    return String.Format(LocalResources.IDS_ISO_SPOOLEXT, "");
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public bool IsSpoolDwg { get; set; }

        public override string ToString()
        {
            return IsoDisplayName;
        }

        public AvailableIsoType(string sIsoStyleName, bool bIsSpoolDwg
            , bool bAccessed)
        {
            IsoStyleName = sIsoStyleName;
            IsSpoolDwg = bIsSpoolDwg;
            Accessed = bAccessed;
        }

        public bool Accessed { get; set; }
    }

    /// <summary>
    /// Describes one model property that can appear in a numbering scheme; ToString returns
    /// DisplayName, which neither constructor sets, so it is null until assigned.
    /// </summary>
    public class ModelPropertyItem
    {
        private string m_globalName;
        private string m_strDisplayName;
        private string m_propertyName;
        private string m_categoryName;
        private bool m_bIsPopup;

        public string GlobalName
        {
            get
            {
                return (m_globalName);
            }
            set
            {
                m_globalName =  value;
            }
        }

        public string DisplayName
        {
            get
            {
                return (m_strDisplayName);
            }
            set
            {
                m_strDisplayName = value;
            }
        }

        public string PropertyName
        {
            get
            {
                return m_propertyName;
            }
            set
            {
                m_propertyName = value;
            }
        }

        public string CategoryName
        {
            get
            {
                return m_categoryName;
            }
            set
            {
                m_categoryName = value;
            }
        }

        public bool IsPopup
        {
            get
            {
                return m_bIsPopup;
            }
            set
            {
                m_bIsPopup = value;
            }
        }

        public ModelPropertyItem()
        {
            m_globalName = null;
            m_propertyName = null;
            m_categoryName = null;
            m_bIsPopup = false;
        }

        /// <summary>
        /// Only the global, property and category names are taken here; DisplayName, Delimeter and
        /// PropertyValue stay null and IsPopup stays false.
        /// </summary>
        public ModelPropertyItem(string globalName, string propertyName, string categoryName)
        {
            m_globalName = globalName;
            m_propertyName = propertyName;
            m_categoryName = categoryName;
            m_bIsPopup = false;
        }

        /// <summary>
        /// Delimeter and PropertyValue are plain auto-properties that no constructor sets.
        /// </summary>
        public string Delimeter { get; set; }

        public string PropertyValue { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// Reads example values for one sample pipe from the project database. Every property
    /// re-queries the database, so values reflect the database at the time of each read.
    /// </summary>
    public class SampleInfo
    {
        /// <summary>
        /// -1 marks "no row found"; the sample properties check the pipe id for -1 and return null
        /// before touching the database.
        /// </summary>
        private int m_sampleLineGroupId = -1;
        private int m_samplePipeId = -1;

       private const string PIPELINEGROUPTABLE="P3dLineGroup";
        private const string PIPELINE="Pipe";
        private const string PART_LINEGROUP_RELATIONSHIP_TABLE="P3dLineGroupPartRelationship";
        private const string ROLE_PART="Part";
        private const string ROLE_PIPELINEGROUP="LineGroup";
        private const string TABLE_PNPDRAWING="PnPDrawings";
        private const string TABLE_PNPDATALINKS="PnPDataLinks";

        /// <summary>
        /// Stays null when the Piping project part or its manager is missing;
        /// GetSamplePipeAndLinegroupRowId then returns -1, so the sample getters return null.
        /// </summary>
        private DataLinks.DataLinksManager m_dlMgr;
        private string m_curIsoStyle;
        private List<KeyValuePair<string, string>> m_lineGroupValues;

        public int SampleLineGroupId
        {
            get
            {
                return m_sampleLineGroupId;
            }
        }

        public int SamplePipeId
        {
            get
            {
                return m_samplePipeId;
            }
        }

        /// <summary>
        /// Maps the pipe to its drawing id and reads the drawing's Area column; GetDWGValue falls
        /// back to all drawing rows when no drawing id is found.
        /// </summary>
        public string SampleAreaValue
        {
            get
            {
                if (m_samplePipeId == -1)
                    return null;

                string strDrawingID = GetDrawingId(m_dlMgr, m_samplePipeId);

                return GetDWGValue(m_dlMgr, strDrawingID, "Area");
            }
        }

        /// <summary>
        /// Cuts the name at its first dot, so "Pipe01.dwg" gives "Pipe01" and "A.B.dwg" gives "A";
        /// null or dot-free names come back unchanged.
        /// </summary>
        public string SampleDwgNameValue
        {
            get
            {
                if (m_samplePipeId == -1)
                    return null;

                string strDrawingID = GetDrawingId(m_dlMgr, m_samplePipeId);

                string strIsoName = GetDWGValue(m_dlMgr, strDrawingID, "Dwg Name");
                if (!string.IsNullOrEmpty(strIsoName) && strIsoName.Contains("."))
                {
                    int nIndex = strIsoName.IndexOf(".", StringComparison.Ordinal);
                    if (nIndex != -1)
                        strIsoName = strIsoName.Remove(nIndex);
                }

                return strIsoName;
            }
        }

        /// <summary>
        /// Returns an empty string when the pipe exists but has no Spec value, unlike the null
        /// returned when there is no sample pipe.
        /// </summary>
        public string SamplePipeSpecValue
        {
            get
            {
                if (m_samplePipeId == -1)
                    return null;

                StringCollection propertyNames = new StringCollection();
                propertyNames.Add("Spec");

                StringCollection strSpecs = m_dlMgr.GetProperties(m_samplePipeId, propertyNames, true);
                string strSpecName = string.Empty;
                if (strSpecs != null && strSpecs.Count > 0)
                {
                    strSpecName = strSpecs[0];
                }

                return strSpecName;
            }
        }

        /// <summary>
        /// Same lookup as SamplePipeSpecValue, but for the Unit property.
        /// </summary>
        public string SampleDrawingUnitValue
        {
            get
            {
                if (m_samplePipeId == -1)
                    return null;

                StringCollection propertyNames = new StringCollection();
                propertyNames.Add("Unit");

                StringCollection strUnits = m_dlMgr.GetProperties(m_samplePipeId, propertyNames, true);
                string strUnit = string.Empty;
                if (strUnits != null && strUnits.Count > 0)
                {
                    strUnit = strUnits[0];
                }

                return strUnit;
            }
        }

        public List<KeyValuePair<string, string>> LineGroupValues
        {
            get
            {
                return m_lineGroupValues;
            }
        }

        /// <summary>
        /// Order matters: m_dlMgr must be set before the sample lookup, which reads it, and that
        /// lookup fills m_sampleLineGroupId through its out parameter before the line-group
        /// properties are fetched with it.
        /// </summary>
        public SampleInfo(string strCurIsoStyle)
        {
            Project instProject = PlantInstance.PlantApplication.ProjectPart("Piping");
            if (instProject != null)
            {
                DataLinks.DataLinksManager dlMgr = instProject.DataLinksManager;
                if (dlMgr != null)
                {
                    m_dlMgr = dlMgr;
                }
            }

            m_curIsoStyle = strCurIsoStyle;
            m_samplePipeId = GetSamplePipeAndLinegroupRowId(out m_sampleLineGroupId);
            string isoPath = PnPIsoFilePathsManager.GetIsoFilePath(m_curIsoStyle);
            m_lineGroupValues = Utils.GetLineGroupProperties(m_sampleLineGroupId, isoPath);
        }

        /// <summary>
        /// Walks the Pipe rows and updates nRowid for every row whose id is not -1 until a row has
        /// a related line group. For example, rows 5, 7, 9 where only 7 has line groups [12, ...]
        /// return 7 with linegroupId 12. If no row has a line group, the last valid pipe id is
        /// returned.
        /// </summary>
        private int GetSamplePipeAndLinegroupRowId(out int linegroupId)
        {
            linegroupId = -1;
            int nRowid = -1;
            if (m_dlMgr == null)
                return -1;

            Autodesk.ProcessPower.DataObjects.PnPDatabase db = m_dlMgr.GetPnPDatabase();
            if (db == null)
                return -1;

            Autodesk.ProcessPower.DataObjects.PnPTable pipelineTablePt = db.Tables[PIPELINE];
            if (pipelineTablePt == null)
                return -1;

            Autodesk.ProcessPower.DataObjects.PnPRow[] rows = pipelineTablePt.Select();
            if (rows.Length == 0)
                return -1;

            foreach (Autodesk.ProcessPower.DataObjects.PnPRow row in rows)
            {
                if (row.RowId != -1)
                {
                    nRowid = row.RowId;

                    // Follows the part–line-group relationship table from the Part role to the
                    // LineGroup role and keeps only the first related id.
                    Autodesk.ProcessPower.DataObjects.PnPRowIdArray linegroupIds = m_dlMgr.GetRelatedRowIds(PART_LINEGROUP_RELATIONSHIP_TABLE, ROLE_PART, row.RowId, ROLE_PIPELINEGROUP);
                    if (linegroupIds != null && linegroupIds.Count > 0)
                    {
                        linegroupId = linegroupIds.First.Value;
                        break;
                    }
                }
            }

            // When no related line group was found, linegroupId takes the first valid row id from
            // the Pipe table itself; in the example above with no line groups it becomes 5 while 9
            // is returned.
            if (linegroupId == -1)
            {
                pipelineTablePt = db.Tables[PIPELINE];
                if (pipelineTablePt != null && pipelineTablePt.Rows.Count > 0)
                {
                    foreach (Autodesk.ProcessPower.DataObjects.PnPRow row in pipelineTablePt.Rows)
                    {
                        if (row.RowId != -1)
                        {
                            linegroupId = row.RowId;
                            break;
                        }
                    }
                }
            }

            return nRowid;
        }

        /// <summary>
        /// Index 0 gives "1", 1 gives "A", 2 gives the sample pipe's spool number (possibly null),
        /// and any other index gives "1".
        /// </summary>
        public string GetSampleLabelValue(int nIndex)
        {
            string strValue = "1";
            switch (nIndex)
            {
                case 0:
                    strValue = "1";
                    break;

                case 1:
                    strValue = "A";
                    break;

                case 2:
                    strValue = GetSampelSpoolNumberValue();
                    break;

                default:
                    break;

            }
            return strValue;
        }

        /// <summary>
        /// Returns null when there is no sample pipe, no data links manager, or no SpoolNumber
        /// value.
        /// </summary>
        private string GetSampelSpoolNumberValue()
        {
            if (m_samplePipeId == -1)
                return null;

            if (m_dlMgr == null)
                return null;

            StringCollection propertyNames = new StringCollection();
            propertyNames.Add("SpoolNumber");

            StringCollection strSpoolNumbers = m_dlMgr.GetProperties(m_samplePipeId, propertyNames, true);
            if (strSpoolNumbers == null || strSpoolNumbers.Count <= 0)
                return null;

            return strSpoolNumbers[0];
        }

        /// <summary>
        /// Selects PnPDataLinks rows whose RowId equals the part row id and returns the first
        /// non-empty DwgId. Any exception is swallowed, and then whatever was found so far is
        /// returned, normally null.
        /// </summary>
        private string GetDrawingId(DataLinks.DataLinksManager dlMgr, int partRowId)
        {
            if (partRowId == -1 || dlMgr == null)
                return null;

            string sDwgId = null;
            try
            {
                Autodesk.ProcessPower.DataObjects.PnPDatabase db = dlMgr.GetPnPDatabase();
                if (db == null)
                    return null;

                Autodesk.ProcessPower.DataObjects.PnPTable datalinkTable = db.Tables[TABLE_PNPDATALINKS];
                if (datalinkTable == null)
                    return null;

                string strFilterExp = "RowId=" + partRowId.ToString();
                Autodesk.ProcessPower.DataObjects.PnPRow[] rows = datalinkTable.Select(strFilterExp);
                if (rows == null || rows.Length == 0)
                    return null;

                foreach (Autodesk.ProcessPower.DataObjects.PnPRow row in rows)
                {
                    if (!row.IsNull("DwgId"))
                    {
                        string strdwg = row["DwgId"].ToString();

                        if (!string.IsNullOrEmpty(strdwg))
                        {
                            sDwgId = strdwg;
                            break;
                        }
                    }
                }
            }
            catch {}
            return sDwgId;
        }

        /// <summary>
        /// Filters PnPDrawings by PnPID when a drawing id is given. With no id, or no matching
        /// rows, every drawing row is scanned instead.
        /// </summary>
        private string GetDWGValue(DataLinks.DataLinksManager dlMgr, string dwgId, string columnName)
        {
            if (dlMgr == null)
                return null;

            string strValue = null;
            try
            {
                Autodesk.ProcessPower.DataObjects.PnPDatabase db = dlMgr.GetPnPDatabase();
                if (db == null)
                    return null;

                Autodesk.ProcessPower.DataObjects.PnPTable drawingTable = db.Tables[TABLE_PNPDRAWING];
                if (drawingTable == null)
                    return null;

                Autodesk.ProcessPower.DataObjects.PnPRow[] rows = null;
                if (!string.IsNullOrEmpty(dwgId))
                {
                    string strFilterExp = "PnPID=" + dwgId;
                    rows = drawingTable.Select(strFilterExp);
                }

                if (rows == null || rows.Length == 0)
                    rows = drawingTable.Select();

                // The loop does not stop at a match, so the last non-empty value wins: rows
                // holding "A1", "" and "B2" give "B2".
                if (rows != null && rows.Length != 0)
                {
                    foreach (Autodesk.ProcessPower.DataObjects.PnPRow row in rows)
                    {
                        if (!row.IsNull(columnName))
                        {
                            string strVal = row[columnName].ToString();

                            if (!string.IsNullOrEmpty(strVal))
                            {
                                strValue = strVal;
                            }
                        }
                    }
                }
            }
            catch  {}
            return strValue;
        }
    }

    /// <summary>
    /// Result of checking a piece of text against a property; a new instance is valid and has
    /// neither item nor text until they are set.
    /// </summary>
    public class ValidatedTextInfo
    {
        public ValidatedTextInfo()
        {
            PropertyItem = null;
            ValidatedText = null;
            IsValid = true;
        }

        public ModelPropertyItem PropertyItem
        {
            get; set;
        }

        public bool IsValid
        {
            get; set;

        }

        public string ValidatedText
        {
            get; set;
        }
    }
}
