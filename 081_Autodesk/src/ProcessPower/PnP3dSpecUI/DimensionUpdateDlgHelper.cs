/*
 * Builds and fills the rows of a WinForms DataGridView that lists spec check results for dimension
 * updates. GetDimensionUpdateRows turns each key/value pair of the results dictionary into a
 * DimensionUpdateRow, and looks up a long part description through the Piping project's data
 * links. ConstructGridRowFromDimensionUpdateRow creates one cell per column index, in index order.
 * AssignValueForGridRow then fills those cells by the same indices and keeps the source row in the
 * grid row's Tag. GetColumnName and MakeDataGridViewColumn give the header text and column type
 * for each index, so columns and cells line up only when both follow the same index order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;


namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class DimensionUpdateDlgHelper
    {
        /// <summary>
        /// Gets the column header for a given column index
        /// </summary>
        public static string GetColumnName(DimensionUpdateColumnIndex index)
        {
            // Any index outside the four cases, including MaxNum_DimensionUpdateColumn itself,
            // gets an empty header.
            switch (index)
            {
                case DimensionUpdateColumnIndex.eUpdateParts:
                    return LocalResources.IDS_DIMENSION_HELPER_UPDATE_PARTS;
                case DimensionUpdateColumnIndex.ePartLongDesc:
                    return LocalResources.IDS_DIMENSION_HELPER_PART_LONG_DESCRIPTION;
                case DimensionUpdateColumnIndex.eShowParts:
                    return LocalResources.IDS_DIMENSION_HELPER_SHOW_PARTS;
                case DimensionUpdateColumnIndex.eSpecName:
                    return LocalResources.IDS_DIMENSION_HELPER_SPEC;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Defines the data grid view columns for the Dimension Update grid view
        /// </summary>
        public static System.Windows.Forms.DataGridViewColumn MakeDataGridViewColumn(DimensionUpdateColumnIndex colIndex)
        {
            // Each column type matches the cell type MakeDataGridViewCell gives for the same
            // index. An index outside the four cases yields null, so it must not be added as a
            // column.
            switch (colIndex)
            {
                case DimensionUpdateColumnIndex.eUpdateParts:
                    return new DataGridViewCheckBoxColumn();
                case DimensionUpdateColumnIndex.ePartLongDesc:
                    return new DataGridViewTextBoxColumn();
                case DimensionUpdateColumnIndex.eShowParts:
                    return new DataGridViewButtonColumn();
                case DimensionUpdateColumnIndex.eSpecName:
                    return new DataGridViewTextBoxColumn();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Defines the data grid view cells for the Dimension Update grid view
        /// </summary>
        public static System.Windows.Forms.DataGridViewCell MakeDataGridViewCell(DimensionUpdateColumnIndex colIndex)
        {
            switch (colIndex)
            {
                case DimensionUpdateColumnIndex.eUpdateParts:
                    return new DataGridViewCheckBoxCell();
                case DimensionUpdateColumnIndex.ePartLongDesc:
                    return new DataGridViewTextBoxCell();
                case DimensionUpdateColumnIndex.eShowParts:
                    {
                        DataGridViewButtonCell cell = new DataGridViewButtonCell();
                        // With this off, each button shows its own cell value, which is the
                        // per-row part count set in AssignValueForGridRow, instead of one shared
                        // column text.
                        cell.UseColumnTextForButtonValue = false;
                        return cell;
                    }
                case DimensionUpdateColumnIndex.eSpecName:
                    return new DataGridViewTextBoxCell();
                default:
                    return null;
            }
        }
        /// <summary>
        /// Creates a DataGridView row for a DimensionUpdateRow
        /// </summary>
        public static DataGridViewRow ConstructGridRowFromDimensionUpdateRow()
        {
            DataGridViewRow gridRow = new DataGridViewRow();

            // Cells are added from index 0 up to but not including MaxNum_DimensionUpdateColumn,
            // so a cell's position equals its column index, which the indexing in
            // AssignValueForGridRow relies on.
            for (int i = 0; i < (int)DimensionUpdateColumnIndex.MaxNum_DimensionUpdateColumn; i++)
            {
                DataGridViewCell gridCell = MakeDataGridViewCell((DimensionUpdateColumnIndex)i);
                gridRow.Cells.Add(gridCell);
            }

            return gridRow;
        }

        public static void AssignValueForGridRow(DimensionUpdateRow dimensionUpdateRow, DataGridViewRow gridRow)
        {
            // A null row or grid row leaves the grid unchanged.
            if (dimensionUpdateRow == null || gridRow == null)
                return;

            gridRow.Cells[(int)DimensionUpdateColumnIndex.eUpdateParts].Value = dimensionUpdateRow.UpdateParts;
            gridRow.Cells[(int)DimensionUpdateColumnIndex.ePartLongDesc].Value = dimensionUpdateRow.PartLongDescription;
            // The button text is the count followed by a resource suffix, so a count of 3 shows as
            // "3" plus that suffix.
            gridRow.Cells[(int)DimensionUpdateColumnIndex.eShowParts].Value = dimensionUpdateRow.ShowPartCount.ToString() + LocalResources.IDS_DIMENSION_HELPER_ASSIGNVALUE_GRIDROW_PARTS;

            // When updating is not enabled for the entry, the spec column shows the spec
            // description; otherwise it shows the spec name.
            if (!dimensionUpdateRow.IsUpdatePartsEnabled)
            {
                gridRow.Cells[(int)DimensionUpdateColumnIndex.eSpecName].Value = dimensionUpdateRow.SpecDescription;
            }
            else
            {
                gridRow.Cells[(int)DimensionUpdateColumnIndex.eSpecName].Value = dimensionUpdateRow.SpecName;
            }

            // The Tag links the grid row back to its DimensionUpdateRow, including its part list.
            gridRow.Tag = dimensionUpdateRow;
        }
        /// <summary>
        /// Makes one DimensionUpdateRow per dictionary entry, in the dictionary's enumeration
        /// order, with the update box unchecked, and returns them in an ArrayList. An empty
        /// dictionary gives an empty list.
        /// </summary>
        public static ArrayList GetDimensionUpdateRows(Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> dataSource)
        {
            ArrayList dimensionUpdateRowList = new ArrayList();
            foreach (KeyValuePair<PnP3dSpecCheckKey, PnP3dSpecCheckValue> kvp in dataSource)
            {

                DimensionUpdateRow dimensionUpdateRow = new DimensionUpdateRow();

                dimensionUpdateRow.UpdateParts = false;
                dimensionUpdateRow.SpecName = kvp.Key.SpecName;
                dimensionUpdateRow.IsUpdatePartsEnabled = kvp.Value.IsUpdatePartsEnabled;
                dimensionUpdateRow.SpecDescription = kvp.Key.SpecDescription;

                // Every item of the entry is copied into the row's part list.
                foreach (object itemObj in kvp.Value.Items)
                {
                    dimensionUpdateRow.PartIdArray.Add(itemObj);
                }

                // The long description is read from the first item only, so each entry must hold
                // at least one PnP3dSpecCheckValueItem.
                PnP3dSpecCheckValueItem obj = dimensionUpdateRow.PartIdArray[0]as PnP3dSpecCheckValueItem;

                dimensionUpdateRow.PartLongDescription = GetLongDescriptionFromObjectId(obj.PartObjectId);

                dimensionUpdateRowList.Add(dimensionUpdateRow);

            }
            return dimensionUpdateRowList;
        }

        /// <summary>
        /// Reads the PartFamilyLongDesc property of the object through the Piping project's data
        /// links manager. Returns an empty string when there is no current project, no Piping part,
        /// or no value, or when any exception is thrown.
        /// </summary>
        private static string GetLongDescriptionFromObjectId(ObjectId objId)
        {
            string longDescription = String.Empty;
            try
            {
                PlantProject currentProject = PlantApplication.CurrentProject;
                if (currentProject == null)
                {
                    return longDescription;
                }

                Project project = currentProject.ProjectParts["Piping"];
                if (project == null)
                {
                    return longDescription;
                }

                StringCollection dataLinkNames = new StringCollection();
                dataLinkNames.Add("PartFamilyLongDesc");
                StringCollection strCollection = project.DataLinksManager.GetProperties(objId, dataLinkNames, true);

                // Only the first returned value is used.
                if (strCollection.Count > 0)
                {
                    longDescription = strCollection[0];
                }
            }
            catch (Exception)
            {
            }
            return longDescription;
        }
    }
}
