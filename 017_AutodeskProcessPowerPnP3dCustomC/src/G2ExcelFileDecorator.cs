/*
 * Builds the ordered column layout used to export parts to an Excel sheet. Column descriptions are
 * kept in a dictionary keyed by column name. Each new entry gets an index equal to the
 * dictionary's count when it is added, so the order of calls sets the column order. A repeated
 * name is ignored, so the first description of a name wins. AddPartProperties calls the
 * AddColumnDescription overloads in a fixed order: port columns first, then fixed part columns,
 * part-type columns, internal and query columns, and finally hidden bookkeeping columns ending
 * with the format tag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class G2ExcelFileDecorator
    {
        public delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);

        /************************************Excel Sheet related***********************************/
        #region Excel Sheet related

        /// <summary>
        /// Normalize excel spreadsheet sheet name.
        /// </summary>
        /// <param name="srcSheetName"></param>
        /// <param name="suffix">Suffix to add to ensure unique name. Use 0 if no unique sheet names are desired.</param>
        /// <returns></returns>
        public static string NormalizeSheetName(string srcSheetName, Dictionary<string, ISheetDescription>.KeyCollection keys, int suffix)
        {
            return ExcelUtils.NormalizeSheetName(srcSheetName, keys, suffix);
        }
        #endregion Excel Sheet related

        #region Column Description Functions
        /// <summary>
        /// Adds a visible column with no type and no comment text.
        /// </summary>
        public static void AddColumnDescription(Dictionary<String, ExportViewColumnDsc> ColumnDscs, string ColumnName, string DisplayName)
        {
            AddColumnDescription(ColumnDscs, ColumnName, DisplayName, string.Empty, string.Empty, false);
        }

        /// <summary>
        /// Adds an entry only when the name is absent. An existing entry is left as it is,
        /// including its IsHidden flag and index.
        /// </summary>
        public static void AddColumnDescription(Dictionary<String, ExportViewColumnDsc> ColumnDscs, string ColumnName, string DisplayName, string Type, string comments, bool IsHidden)
        {
            if (!ColumnDscs.Keys.Contains(ColumnName))
            {
                ExportViewColumnDsc c = new ExportViewColumnDsc();
                c.Name = ColumnName;
                c.DisplayName = DisplayName;
                c.IsHidden = IsHidden;
                c.Comments = comments;
                c.Type = Type;
                // The index is the count before insertion: into an empty dictionary the first
                // column gets 0, and the third distinct name gets 2.
                c.index = ColumnDscs.Count;
                ColumnDscs.Add(c.Name, c);
            }
        }

        /// <summary>
        /// When the part describes the property, the display name, type and hidden flag come from
        /// that description, and the display name is reused as the comment. Otherwise the raw
        /// column name becomes the display name and the column is visible.
        /// </summary>
        public static void AddColumnDescription(Dictionary<String, ExportViewColumnDsc> ColumnDscs, Part part, string ColumnName)
        {
            PartProperty p = part.GetPropertyDesc(ColumnName);
            if (p != null)
            {
                AddColumnDescription(ColumnDscs, ColumnName, p.DisplayName, p.Type.ToString(), p.DisplayName, p.IsHidden);
            }
            else
            {
                AddColumnDescription(ColumnDscs, ColumnName, ColumnName, string.Empty, string.Empty, false);
            }
        }

        /// <summary>
        /// Works like the previous overload, except that the caller's IsHidden replaces the
        /// property's own hidden flag.
        /// </summary>
        public static void AddColumnDescription(Dictionary<String, ExportViewColumnDsc> ColumnDscs, Part part, string ColumnName, bool IsHidden)
        {
            PartProperty p = part.GetPropertyDesc(ColumnName);
            if (p != null)
            {
                AddColumnDescription(ColumnDscs, ColumnName, p.DisplayName, p.Type.ToString(), p.DisplayName, IsHidden);
            }
            else
            {
                AddColumnDescription(ColumnDscs, ColumnName, ColumnName, string.Empty, string.Empty, IsHidden);
            }
        }

        /// <summary>
        /// Port columns depend on PortCnt and bAllSame. With ports and bAllSame set, each port
        /// property gets one column with the suffix "_S-ALL". With ports and bAllSame clear, each
        /// port gets its own set of columns, ordered port by port: for port properties A and B and
        /// PortCnt 2, the columns are A_S1, B_S1, A_S2, B_S2.
        /// </summary>
        public static void AddPartProperties(PartsRepository.PartsRepository rp, string PartType, Part part, Dictionary<string, ExportViewColumnDsc> ColumnDscs, bool bAllSame, int PortCnt)
        {
            StringCollection Scows = rp.GetPortPropertyNames(PartType, false);

            StringCollection scList = new StringCollection();
            if (PortCnt > 0)
            {
                if (bAllSame)
                {
                    foreach (string row in Scows)
                    {
                        string col = row + "_S-ALL";
                        scList.Add(col);

                        // A port property the repository cannot describe gets no column.
                        PartProperty p = rp.GetPortProperty(PartType, row);
                        if (p != null)
                        {
                            // Replace swaps every occurrence of the property name in the column
                            // name for its display name, so a property X with display name Y turns
                            // X_S-ALL into Y_S-ALL.
                            AddColumnDescription(ColumnDscs, col, col.Replace(row, p.DisplayName), p.Type.ToString(), p.DisplayName, p.IsHidden);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < PortCnt; i++)
                    {
                        foreach (string row in Scows)
                        {
                            string col = row + "_S" + (i + 1).ToString();
                            scList.Add(col);
                            PartProperty p = rp.GetPortProperty(PartType, row);
                            if (p != null)
                            {
                                AddColumnDescription(ColumnDscs, col, col.Replace(row, p.DisplayName), p.Type.ToString(), p.DisplayName, p.IsHidden);
                            }
                        }
                    }
                }

            }
            else
            {
                // With a port count of zero or less, only the port property named by
                // HelperUtils.LengthUnit is added, as a single "_S-ALL" column, and only if the
                // repository describes it.
                PartProperty p = rp.GetPortProperty(PartType, HelperUtils.LengthUnit);
                if (p != null)
                {
                    string col = p.Name + "_S-ALL";
                    AddColumnDescription(ColumnDscs, col, col.Replace(p.Name, p.DisplayName), p.Type.ToString(), p.DisplayName, p.IsHidden);
                }
            }

            //Keep order of column names in same order as part settings

            
            //Part properties
            AddColumnDescription(ColumnDscs, part, HelperUtils.ShortDescription);
            // These fixed columns take the next indexes in this order. A name that is already
            // present keeps its earlier position.
            AddColumnDescription(ColumnDscs, part, HelperUtils.IndustryStd);
            AddColumnDescription(ColumnDscs, part, HelperUtils.DesignStd);
            AddColumnDescription(ColumnDscs, part, HelperUtils.PartFamilyLongDesc);
            AddColumnDescription(ColumnDscs, part, HelperUtils.PartSizeLongDesc);
            AddColumnDescription(ColumnDscs, part, HelperUtils.Material);
            AddColumnDescription(ColumnDscs, part, HelperUtils.MaterialCode);
            AddColumnDescription(ColumnDscs, part, HelperUtils.Weight);
            AddColumnDescription(ColumnDscs, part, HelperUtils.WeightUnit);
            AddColumnDescription(ColumnDscs, part, HelperUtils.Skey);
            AddColumnDescription(ColumnDscs, part, HelperUtils.Type);

            //Get part type properties
            StringCollection partTypeCols = rp.GetPartPropertyNames(PartType, false, false); //don't include internal, query properties
            // A part-type property is skipped when the part lacks a description for it, when it is
            // a port property, when it is already present, or when its name matches
            // HelperUtils.Size regardless of case.
            foreach(string partTypeProp in partTypeCols)
            {
                PartProperty prop = part.GetPropertyDesc(partTypeProp);
                if (prop == null)
                    continue;
                if (!Scows.Contains(prop.Name) && //not a port property
                    !ColumnDscs.ContainsKey(prop.Name) && //need to skip Size for now since we need to get Size value from _S1 for factoring...
                    (string.Compare(partTypeProp, HelperUtils.Size, StringComparison.OrdinalIgnoreCase) != 0))
                {
                    AddColumnDescription(ColumnDscs, prop.Name, prop.DisplayName, prop.Type.ToString(), prop.DisplayName, prop.IsHidden);
                }
            }

            // These names go through the part overload, so a name the part does not describe still
            // gets a visible column under its raw name.
            StringCollection partCols = rp.GetPartPropertyNames(PartType, true, true); //internal, query only
            foreach(string partProp in partCols)
            {
                AddColumnDescription(ColumnDscs, part, partProp);
            }

            //Place the hidden columns at the end, to be removed for export.
            AddColumnDescription(ColumnDscs, part, HelperUtils.PartFamilyId);
            // Each of these bookkeeping columns either keeps the position it already has and is
            // marked hidden, or is appended as hidden. PartFamilyId, added just above, keeps the
            // part's own hidden flag instead.
            if (!ColumnDscs.Keys.Contains(HelperUtils.PartCategory))
            {
                AddColumnDescription(ColumnDscs, part, HelperUtils.PartCategory, true);
            }
            else
            {
                ColumnDscs[HelperUtils.PartCategory].IsHidden = true;
            }

            if (!ColumnDscs.Keys.Contains(HelperUtils.ConnectionPortCount))
            {
                AddColumnDescription(ColumnDscs, part, HelperUtils.ConnectionPortCount, true);
            }
            else
            {
                ColumnDscs[HelperUtils.ConnectionPortCount].IsHidden = true;
            }

            if (!ColumnDscs.Keys.Contains(HelperUtils.PnPClassName))
            {
                AddColumnDescription(ColumnDscs, part, HelperUtils.PnPClassName, true);
            }
            else
            {
                ColumnDscs[HelperUtils.PnPClassName].IsHidden = true;
            }

            if (!ColumnDscs.Keys.Contains(HelperUtils.ContentIsoSymbolDefinition))
            {
                AddColumnDescription(ColumnDscs, part, HelperUtils.ContentIsoSymbolDefinition, true);
            }
            else
            {
                ColumnDscs[HelperUtils.ContentIsoSymbolDefinition].IsHidden = true;
            }

            // The format tag is used as both name and display name and is always hidden. It is the
            // last column appended, unless the name already exists.
            string strFormatVersion = ExcelWrapper.CURRENT_G2_EXCEL_FORMAT_VERSION;
            AddColumnDescription(ColumnDscs, strFormatVersion, strFormatVersion, string.Empty, string.Empty, true);

        }
        #endregion
    }
}
