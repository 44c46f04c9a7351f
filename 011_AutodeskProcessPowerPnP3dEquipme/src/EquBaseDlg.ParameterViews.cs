/*
 * Fills the equipment dialog's grids and fields from the selected EquipmentType and tracks
 * validation errors through Tag flags on rows, categories and the equipment tab, plus the shared
 * m_HasErrors field. RefreshViews is the full rebuild. It clears the error state, refreshes the
 * part-property grid, and adds parameter rows through addParameters. For fabricated equipment it
 * lists the categories; otherwise it appends each category's rows to the same grid. It then sorts
 * the nozzles, refreshes the data-sheet grid and nozzle fields, and shows or hides the warning.
 * CheckErrors re-validates the current values without rebuilding any grid. NeedsCheckError keeps
 * accessory parameters that are hidden for the current type from counting as errors.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dUI;

using PropertyInfo = Autodesk.ProcessPower.ACPUtils.PropertyInfo;
using DrawingPoint = System.Drawing.Point;
using Autodesk.Internal.InfoCenter;
using System.Linq;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.Windows.Themes;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnPCommonMgd;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        /// <summary>
        /// Adds one row to view for each parameter of pl, owned by owner. Parameters can be skipped
        /// entirely, given defaults, or hidden by accessory rules. When m_CheckErrors is on, each
        /// row is validated and any counted error flags owner, tab and m_HasErrors. RefreshViews
        /// calls this for the equipment parameters and, for non-fabricated equipment, once per
        /// category on the same grid, so rows accumulate.
        /// </summary>
        protected void addParameters(DataGridView view, TabPage tab, ParameterList pl, BaseInfo owner, bool bEnforceReadOnly)
        {
            // The owner starts marked error-free and is set to true further down only if one of
            // its rows fails and NeedsCheckError counts it; with checking off its Tag is left
            // untouched.
            if (m_CheckErrors)
            {
                owner.Tag = false;
            }
            // Accessory-wide switches are read once from pl before the loop, so every row of the
            // same accessory is shown or hidden by the same state.
            bool bIsEquipmentAccessory = false;
            bool isTypeUpCheckStatus = false;
            bool isLadderToCheckStatus = false;
            bool isAlignToPlatformCheckStatus = false;
            string skirtType = null;
            string lugType = null;
            if (IsEquipmentAccessoryName(owner.Name))
            {
                bIsEquipmentAccessory = true;
                if (owner.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                {
                    // Platform switches are compared as the strings "0" and "1"; for example an
                    // up/down type value of "0" sets isTypeUpCheckStatus, and all three flags go
                    // to UpdateParameterRowForPlatform for each row.
                    if (((PropertyInfo)pl[PNP3D_EQ_PARAMETER_UPDOWN_T]).Value == "0")
                    {
                        isTypeUpCheckStatus = true;
                    }
                    if (((PropertyInfo)pl[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO]).Value == "0")
                    {
                        isAlignToPlatformCheckStatus = true;
                    }
                    if (((PropertyInfo)pl[PNP3D_EQ_PARAMETER_UPDOWN_LADDER]).Value == "1")
                    {
                        isLadderToCheckStatus = true;
                    }
                }
                else if (owner.Name.Equals(PNP3D_EQ_ACC_SKIRT))
                {
                    // skirtType and lugType stay null for other owners, and the visibility rules
                    // further down are applied only when they are non-null.
                    skirtType = ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T]).Value;
                }
                else if (owner.Name.Equals(PNP3D_EQ_ACC_LUG))
                {
                    lugType = ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE]).Value;
                }
            }
            setParameterTooltip(owner, pl);
            foreach (ParameterInfo p in pl)
            {
                // testInfo is non-null only when the owner is a nozzle; it is used both to drop
                // the L row of bent nozzles and to exempt an empty LOC value from errors.
                NozzleInfo testInfo = owner as NozzleInfo;
                if (testInfo != null && testInfo.PartSubType == "BentNozzle" &&  p.Name.Equals("L"))
                {
                    continue;
                }
                // Skipped parameters get no row at all, so they are neither shown nor validated
                // here and cannot raise an error for this owner.
                if (bIsEquipmentAccessory &&
                    (p.Name.Equals("D")
                    || p.Name.Equals(PNP3D_EQ_PARAMETER_EXCEED_TOP_HEAD_SF)
                    || p.Name.Equals(PNP3D_EQ_PARAMETER_HEIGHT_ON_HEAD)))
                {
                    continue;
                }
                if (bIsEquipmentAccessory && owner.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE) && p.Name.Equals("E"))
                {
                    continue;
                }
                if (bIsEquipmentAccessory && owner.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE) && p.Name.Equals("A"))
                {
                    continue;
                }
                // For non-accessory owners, diameter and width parameters whose valueMode was
                // never set default to true; an explicit false is kept.
                if (p.Name.Equals("D") || p.Name.Equals(PNP3D_EQ_PARAMETER_D1) || p.Name.Equals(PNP3D_EQ_PARAMETER_D2) || p.Name.Equals("W"))
                {
                    if (!IsEquipmentAccessoryName(owner.Name.ToString()))
                    {
                        if (!p.valueMode.HasValue)
                        {
                            p.valueMode = true;
                        }
                    }
                }
                // The skirt's D0 parameter is marked through Tag and forced to valueMode true
                // unless valueMode was explicitly false, in which case both are left as they are.
                if (p.Name.Equals(PNP3D_EQ_PARAMETER_D0) && owner.Name.Equals(PNP3D_EQ_ACC_SKIRT))
                {
                    if (!p.valueMode.HasValue || (bool)p.valueMode)
                    {
                        p.Tag = true;
                        p.valueMode = true;
                    }
                }
                // The ladder-config row writes a unit-dependent default into the ladder setting
                // when it is empty, then chooses the row's Data text from the cage setting.
                if (p.Name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_LADDERCONFIG))
                {
                    if (((PropertyInfo)pl[PNP3D_EQ_PARAMETER_LADDERSETTING]).Value == null || string.IsNullOrEmpty((((PropertyInfo)pl[PNP3D_EQ_PARAMETER_LADDERSETTING]).Value).ToString()))
                    {
                        // Only millimeters and feet-fractional-inches have defaults; under any
                        // other linear unit an empty ladder setting stays empty.
                        Units linearUnit = (Units)AcPp3dObjectsUtils.ProjectUnits.CurrentLinearUnit;

                        if (linearUnit == Units.Millimeters)
                        {
                            // Set default values
                            ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_LADDERSETTING]).Value =
                                "500;800;1000;250;1500;300;350;5;45;1;Pipe;Pipe 42.4 x 3.2;Round;Round 20;0;0;0;Ladder @1";
                        }
                        else if (linearUnit == Units.FeetFractionalInches)
                        {
                            // Set default values
                            ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_LADDERSETTING]).Value =
                                "2'-1\";2'-11\";3'-9\";10\";5';2';1';5\";3'-9\";1;Pipe;PIPE2STD;Pipe;PIPE3/4STD;0\";0\";0;Ladder @1";
                        }
                    }
                    // With no stored cage setting, the global settings are used, but only when
                    // exactly four entries come back. An empty second entry means with cage;
                    // otherwise a leading "1" means with cage and anything else means without. Any
                    // other entry count leaves Data unchanged.
                    if (((PropertyInfo)pl["CageSetting"]).Value == null || string.IsNullOrEmpty((((PropertyInfo)pl["CageSetting"]).Value).ToString()))
                    {
                        List<string> checkCollection = new List<string>();
                        EquipmentHelper.GetGlobalSettings(checkCollection);
                        if (checkCollection.Count.Equals(4))
                        {
                            if (string.IsNullOrEmpty(checkCollection[1]))
                            {
                                p.Data = Properties.Resources.IDS_LADDERWITHCAGE;
                            }
                            else
                            {
                                bool hasCage = checkCollection[1].StartsWith("1", StringComparison.Ordinal);
                                p.Data = hasCage ? Properties.Resources.IDS_LADDERWITHCAGE : Properties.Resources.IDS_LADDERWITHOUTCAGE;
                            }
                        }
                    }
                    else
                    {
                        // A stored cage setting takes precedence over the global one and uses the
                        // same leading-"1" rule, e.g. "1..." gives with cage and "0..." without.
                        bool hasCage = ((PropertyInfo)pl["CageSetting"]).Value.ToString().StartsWith("1", StringComparison.Ordinal);
                        p.Data = hasCage ? Properties.Resources.IDS_LADDERWITHCAGE : Properties.Resources.IDS_LADDERWITHOUTCAGE;
                    }
                }
                if (p.Name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_SUPPORT_SETTING) ||
                    p.Name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_LEG_TYPE))
                {
                    // An empty member setting is written back into pl with the default, so the
                    // parameter list itself keeps it. The row's Data becomes the fifth ';' field;
                    // the default splits into nine fields, so Data becomes "C4x4.5". A value with
                    // six or fewer fields leaves Data unchanged.
                    if (((PropertyInfo)pl[PNP3D_EQ_PARAMETER_MEMBERSETTING]).Value == null || string.IsNullOrEmpty((((PropertyInfo)pl[PNP3D_EQ_PARAMETER_MEMBERSETTING]).Value).ToString()))
                    {
                        ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_MEMBERSETTING]).Value = ";;AISC;C;C4x4.5;ASTM;A242;;0";
                    }
                    String[] memberSettingArray = ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_MEMBERSETTING]).Value.ToString().Split(';');
                    if (memberSettingArray.Length > 5)
                    {
                        p.Data = memberSettingArray[4];
                    }
                }
                DataGridViewRow row = DataGridViewUtils.AddRow(view, owner, p, false);
                // Each new row takes the current theme's text-input background so the grid follows
                // the application theme.
                row.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.TextInputBackgroundColor);
                if (row != null)
                {
                    // Cell 0 carries the owner and cell 1 the parameter; RefreshViews reads both
                    // back from the first row to pick the preview, and CheckErrors reads cell 1 to
                    // re-validate.
                    row.Cells[0].Tag = owner;
                    row.Cells[1].Tag = p;

                    if (m_CheckErrors)
                    {
                        // Check errors once we are done.
                        row.Tag = Converter.ConvertAndValidate(p);
                        // There are instances where Value is null for Location (with vertical nozzle)
                        // In this situation, the row must be considered to be error free!
                        if ((testInfo != null)  && p.Name.Equals("LOC") && (string.IsNullOrEmpty(((PropertyInfo)p).Value)))
                        {
                            row.Tag = null;
                        }
                        // row.Tag keeps the error message either way, but it only counts as an
                        // error when NeedsCheckError says the parameter applies, so a parameter
                        // hidden for the current skirt, lug or saddle type raises no warning.
                        if (row.Tag != null && NeedsCheckError(owner as CategoryInfo, p.Name))
                        {
                            m_HasErrors = true;
                            owner.Tag = true;
                            tab.Tag = true;
                        }
                    }
                    // Only error-free rows that have a non-empty default value become read-only;
                    // RefreshViews passes false for bEnforceReadOnly in both of its calls.
                    if (bEnforceReadOnly && row.Tag == null && !string.IsNullOrEmpty(((PropertyInfo)p).DefaultValue))
                    {
                        row.Cells[1].ReadOnly = true;
                    }
                    // Accessory rows that do not apply are hidden rather than removed, so they
                    // remain in m_EquParameters with their cell tags.
                    if (bIsEquipmentAccessory)
                    {
                        if (owner.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                        {
                            UpdateParameterRowForPlatform(row, isTypeUpCheckStatus, isLadderToCheckStatus, isAlignToPlatformCheckStatus);
                        }
                        else if (owner.Name.Equals(PNP3D_EQ_ACC_SKIRT) && skirtType != null)
                        {
                            row.Visible = IsParameterVisibleForSkirtType(skirtType, p.Name);
                        }
                        else if (owner.Name.Equals(PNP3D_EQ_ACC_LUG) && lugType != null)
                        {
                            row.Visible = IsParameterVisibleForLugType(lugType, p.Name);
                        }
                        else if (owner.Name.Equals(PNP3D_EQ_ACC_LEG) && p.Name.Equals(PNP3D_EQ_PARAMETER_MEMBERSETTING))
                        {
                            row.Visible = false;
                        }
                        else if (owner.Name.Equals(PNP3D_EQ_ACC_SADDLE))
                        {
                            // The saddle orientation is read from pl again for each row and
                            // decides that row's visibility.
                            string saddleOrientation = ((PropertyInfo)pl[PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION]).Value;
                            row.Visible = IsParameterVisibleForSaddleOrientation(saddleOrientation, p.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the part-property grid with only Tag and PartSizeLongDesc, plus Elevation for
        /// fabricated equipment. Rows follow the order of eqt.PartProperties, because the
        /// SortedList is used only as a set of allowed names.
        /// </summary>
        protected void RefreshEquPartProperties(EquipmentType eqt)
        {
            if (eqt == null) return;
            BeginRefresh();

            SortedList arrBasePro = new SortedList();
            arrBasePro["Tag"] = 1;
            arrBasePro["PartSizeLongDesc"] = 1;
            if (eqt.IsFabricatedEquipment())
            {
                arrBasePro["Elevation"] = 1;
            }
            m_EquPartProperties.Rows.Clear();
            foreach (PropertyInfo pi in eqt.PartProperties)
            {
                if (arrBasePro.Contains(pi.Name))
                {
                    DataGridViewRow row = DataGridViewUtils.AddRow(m_EquPartProperties, eqt, pi);
                    row.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.TextInputBackgroundColor);
                    // Check errors on Elevation
                    if (pi.Name.Equals("Elevation") && m_CheckErrors)
                    {
                        // Elevation is validated as a length that may be zero. A valid value is
                        // parsed with the invariant culture into eqt.Elevation, which
                        // RefreshNozzleProperties later adds to relative nozzle heights. An
                        // invalid value, or checking turned off, leaves eqt.Elevation unchanged.
                        if (Converter.ConvertAndValidate(pi, ParameterInfo.mgdTypeLengthAllowZero) != null)
                        {
                            m_HasErrors = true;
                            row.Tag = true;
                            m_TabEquipment.Tag = true;
                        }
                        else
                        {
                            eqt.Elevation = Convert.ToDouble(pi.Value, CultureInfo.InvariantCulture);
                        }
                    }
                }
            }

            EndRefresh();
        }

        /// <summary>
        /// Hook that lets a derived dialog skip reloading a nozzle from the catalog; the base class
        /// always reloads.
        /// </summary>
        protected virtual bool NeedRefreshNozzle(int index)
        {
            return true;
        }
        /// <summary>
        /// Fills the current-nozzle fields from eqt.Nozzles[index], optionally reloading the nozzle
        /// from the repository first; index must be a valid position in that list.
        /// </summary>
        protected void RefreshNozzleProperties(EquipmentType eqt,int index)
        {
            NozzleInfo ninfo = eqt.Nozzles[index];

            if (NeedRefreshNozzle(index))
            {
                ninfo.RetrieveFromCatalog(UIWrapper.GetRepository(), eqt);
            }
            Units nSizeUnit = (Units)AcPp3dObjectsUtils.ProjectUnits.CurrentNDUnit;
            UISettings ui = new UISettings();
            // The size is shown in the project's nominal-diameter unit, with the native-size
            // option taken from the UI settings.
            m_CurrentNozzleSize.Value = ninfo.NozzleSize.ToDisplayString(null, nSizeUnit, ui.DisplayNativeSize);

            PropertyInfo pi = ninfo.PortProperties["PressureClass"];
            // Without a PressureClass port property the field keeps its previous value;
            // RefreshDatProperties clears it before its first call here.
            if (pi != null)
            {
                m_CurrentNozzlePressureClass.Value = pi.Value;
            }
            m_CurrentNozzleDescription.Value = ninfo.LongDescription;
            ParameterInfo pi2 = ninfo.Parameters["LOC"];
            // The LOC value is an index into the '|'-separated LOC Data list, e.g. Data "A|B|C"
            // with value "1" shows "B". A non-numeric or out-of-range value leaves the location
            // and elevation fields unchanged.
            int loc; // Will not get values here for infinite nozzles
            if (pi2 != null && Int32.TryParse(pi2.Value, out loc))
            {
                string[] vals = pi2.Data.Split('|');
                if (loc < vals.Length)
                {
                    m_CurrentNozzleLocation.Value = vals[loc];
                    // Add the elevation to the height if its relative to top/bottom.
                    if (loc == (int)NozzleInfo.ElevationLocationType.Relative)
                    {
                        // For a relative location the shown elevation is H plus the equipment
                        // elevation, e.g. H "1200" and Elevation 3000 give "4200". H is parsed
                        // with the current culture, while the sum is formatted with the invariant
                        // culture.
                        double eqElev = eqt.Elevation;
                        pi2 = ninfo.Parameters["H"];
                        if (pi2 != null)
                        {
                            double height = 0;
                            if (Double.TryParse(pi2.Value, out height))
                            {
                                m_CurrentNozzleElevation.Value =
                                    Convert.ToString(height + eqElev, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
            m_CurrentNozzleType.Value = ninfo.PartSubType;
        }

        /// <summary>
        /// Clears the current-nozzle fields and fills the tag list with one entry per nozzle, using
        /// ToString when a nozzle has no tag. It selects the first entry and shows that nozzle's
        /// properties. It then rebuilds the data-sheet grid from every part property except
        /// Elevation and Spec.
        /// </summary>
        protected void RefreshDatProperties(EquipmentType eqt)
        {
            if (eqt == null) return;
            BeginRefresh();
            m_CurrentNozzleTag.Items.Clear();
            m_CurrentNozzleSize.Value = String.Empty;
            m_CurrentNozzlePressureClass.Value = String.Empty;
            m_CurrentNozzleDescription.Value = String.Empty;
            m_CurrentNozzleType.Value = String.Empty;
            m_CurrentNozzleLocation.Value = String.Empty;
            m_CurrentNozzleElevation.Value = String.Empty;

            foreach (NozzleInfo nozzle in eqt.Nozzles)
            {
                string sTag = nozzle.NozzleTag;
                if (string.IsNullOrEmpty(sTag))
                {
                    sTag = nozzle.ToString();
                }
                m_CurrentNozzleTag.Items.Add(sTag);
            }
            // Tag list entries are added in eqt.Nozzles order, so selecting item 0 matches nozzle
            // index 0 passed to RefreshNozzleProperties.
            m_CurrentNozzleTag.Value = m_CurrentNozzleTag.Items.Count > 0 ? m_CurrentNozzleTag.Items[0] : String.Empty;
            if (eqt.Nozzles.Count > 0)
            {
                RefreshNozzleProperties(eqt, 0);
            }

            m_DatProperties.Rows.Clear();
            foreach (PropertyInfo pi in eqt.PartProperties)
            {
                if (!pi.Name.Equals("Elevation") && !pi.Name.Equals("Spec"))
                {
                    DataGridViewRow row = DataGridViewUtils.AddRow(m_DatProperties, eqt, pi);
                    if (row != null)
                    {
                        row.DefaultCellStyle.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.TextInputBackgroundColor);
                        // CompatibleStandard is read-only. WeightUnit, matched without regard to
                        // case, is also read-only and always shows the project's current weight
                        // unit instead of the stored value.
                        if (pi.Name.Equals("CompatibleStandard"))
                        {
                            row.Cells[1].ReadOnly = true;
                        }
                        else if (0 == string.Compare(pi.Name, "WeightUnit", System.StringComparison.OrdinalIgnoreCase))
                        {
                            row.Cells[1].ReadOnly = true;
                            row.Cells[1].Value = AcPp3dObjectsUtils.CenterOfGravityUtils.CurrentWeightUnit;
                        }
                    }
                }
            }
            EndRefresh();
        }

        /// <summary>
        /// Suppresses only the combo-box invalid-value error, matched by its exact message text;
        /// every other grid data error keeps the default behavior.
        /// </summary>
        private void DataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // ignore this error
            if (e.Exception.Message.Equals("DataGridViewComboBoxCell value is not valid."))
            {
                e.ThrowException = false;
            }
        }

        /// <summary>
        /// Checks whether a parameter needs checking for errors.  Ensures proper error message are show for an accessory
        /// </summary>
        /// <param name="category">the value of the category</param>
        /// <param name="paramName">the name of the parameter to be checked</param>
        private bool NeedsCheckError(CategoryInfo category, string paramName)
        {
            if (!IsEquipmentAccessoryName(category.Name))
            {
                return true;
            }

            if (category.Name.Equals(PNP3D_EQ_ACC_SKIRT))
            {
                string skirtType = ((PropertyInfo)category.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T]).Value;
                return IsParameterVisibleForSkirtType(skirtType, paramName);
            }

            if (category.Name.Equals(PNP3D_EQ_ACC_LUG))
            {
                string lugType = ((PropertyInfo)category.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE]).Value;
                return IsParameterVisibleForLugType(lugType, paramName);
            }

            if (category.Name.Equals(PNP3D_EQ_ACC_SADDLE))
            {
                string saddleOrientation = ((PropertyInfo)category.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION]).Value;
                return IsParameterVisibleForSaddleOrientation(saddleOrientation, paramName);
            }

            return true;
        }
        /// <summary>
        /// Re-validates the current values without rebuilding: the Elevation row of the part grid,
        /// then either every category of fabricated equipment or every row of the parameter grid.
        /// Error messages and true flags are written only when m_CheckErrors is on, while clean
        /// results reset the flags regardless.
        /// </summary>
        public void CheckErrors()
        {
            EquipmentType eqt = SelectedType;
            if (eqt == null) return;
            try
            {
                bool hasErrors = false;
                bool hasNozzleErros = false;
                foreach (DataGridViewRow row in m_EquPartProperties.Rows)
                {
                    if (row != null && row.Cells.Count > 1)
                    {
                        PropertyInfo pi = row.Cells[1].Tag as PropertyInfo;
                        if (pi == null)
                        {
                            // A row whose value cell lacks the expected tag ends the scan. The
                            // empty catch below then leaves every flag as it was at that point.
                            throw new System.Exception();
                        }
                        if (pi.Name == "Elevation")
                        {
                            string error = Converter.ConvertAndValidate(pi, ParameterInfo.mgdTypeLengthAllowZero);
                            if (error != null)
                            {
                                hasNozzleErros = true;
                                if (m_CheckErrors)
                                {
                                    row.Tag = error;
                                }
                            }
                        }
                    }
                }
                if (eqt.IsFabricatedEquipment())
                {
                    foreach (CategoryInfo category in eqt.Categories)
                    {
                        // A category is marked true only with checking on, but set back to false
                        // whenever all its counted parameters pass.
                        bool bFoundError = false;
                        foreach (ParameterInfo pram in category.Parameters)
                        {
                            if (NeedsCheckError(category, pram.Name))
                            {
                                if (Converter.ConvertAndValidate(pram) != null)
                                {
                                    bFoundError = true;
                                }
                            }
                        }
                        if (bFoundError)
                        {
                            hasNozzleErros = true;
                            if (m_CheckErrors)
                            {
                                category.Tag = true;
                            }
                        }
                        else
                        {
                            category.Tag = false;
                        }
                    }
                }
                else
                {
                    foreach (DataGridViewRow row in m_EquParameters.Rows)
                    {
                        if (row != null && row.Cells.Count > 1)
                        {
                            ParameterInfo pi = row.Cells[1].Tag as ParameterInfo;
                            if (pi == null)
                            {
                                throw new System.Exception();
                            }
                            string error = Converter.ConvertAndValidate(pi);
                            if (error != null)
                            {
                                hasNozzleErros = true;
                                if (m_CheckErrors)
                                {
                                    row.Tag = error;
                                }
                            }
                        }
                    }
                }
                // hasErrors simply follows hasNozzleErros. The tab flag becomes true only with
                // checking on and is cleared to null when nothing failed.
                if (hasNozzleErros)
                {
                    hasErrors = true;
                    if (m_CheckErrors)
                    {
                        m_TabEquipment.Tag = true;
                    }
                }
                else
                {
                    m_TabEquipment.Tag = null;
                }
                if (hasErrors)
                {
                    if (m_CheckErrors)
                    {
                        m_HasErrors = true;
                    }
                }
                else
                {
                    m_HasErrors = false;
                }
            }
            catch (System.Exception) {}
            // This method only hides the warning; showing it is left to RefreshViews.
            if (!m_HasErrors)
            {
                HideWarning();
            }
        }

        /// <summary>
        /// Order matters here. The error state is reset first so that flags raised by the helpers
        /// accumulate. The part grid is refreshed before the nozzle data so eqt.Elevation is
        /// current when nozzle elevations are computed. RefreshEquPartProperties and
        /// RefreshDatProperties each call BeginRefresh and EndRefresh themselves, so they run
        /// outside this method's own pair.
        /// </summary>
        public void RefreshViews()
        {
            EquipmentType eqt = SelectedType;
            if (eqt == null) return;
            m_HasErrors = false;
            m_TabEquipment.Tag = null;
            m_Shapes_Preview.Image = null;
            m_HasImgEquipmentPreview = false;
            eqt.InitTooltips();
            RefreshEquPartProperties(eqt);

            BeginRefresh();
            m_EquParameters.Rows.Clear();


            // Equipment-level parameters are added with m_TabEquipment as the tab, so their errors
            // flag that tab.
            addParameters(m_EquParameters, m_TabEquipment, eqt.Parameters, eqt, false);
            
            m_EquPrimitiveList.Items.Clear();
            if (eqt.IsFabricatedEquipment())
            {
                // For fabricated equipment, categories go into the side list instead of the grid.
                // This validation only raises flags, with the same NeedsCheckError filter as
                // CheckErrors. The preview is keyed by the part type and "MAIN", and the layout
                // shows the first column and list panel while collapsing the third column.
                foreach (CategoryInfo category in eqt.Categories)
                {
                    m_EquPrimitiveList.Items.Add(category);
                    category.Tag = false;
                    if (m_CheckErrors)
                    {
                        foreach (ParameterInfo pram in category.Parameters)
                        {
                            if (NeedsCheckError(category, pram.Name))
                            {
                                if (Converter.ConvertAndValidate(pram) != null)
                                {
                                    category.Tag = true;
                                    m_TabEquipment.Tag = true;
                                    m_HasErrors = true;
                                }
                            }
                        }
                    }
                }
                m_Preview.Size = m_ShapeSize;
                m_Preview.Image = m_ImgEquipmentPreview = eqt.GetPreviewImage(m_Preview.Size, new string[] { eqt.PartType, "MAIN" });

                m_HasImgEquipmentPreview = m_ImgEquipmentPreview != null;
                m_EquTableLayout.ColumnStyles[0].Width = 50;
                m_EquTableLayout.ColumnStyles[2].Width = 0;
                m_EquPrimitiveListPanel.Visible = true;
            }
            else
            {
                m_EquPrimitiveListPanel.Visible = false;
                m_EquTableLayout.ColumnStyles[0].Width = 0;
                m_EquTableLayout.ColumnStyles[2].Width = 50;
                foreach (CategoryInfo category in eqt.Categories)
                {
                    addParameters(m_EquParameters, m_TabEquipment, category.Parameters, category, false);
                }
                if (m_EquParameters.Rows.Count > 0)
                {
                    // The preview follows the owner and parameter stored in the cell tags of the
                    // first grid row.
                    RefreshEquPreview((BaseInfo)m_EquParameters.Rows[0].Cells[0].Tag, (ParameterInfo)m_EquParameters.Rows[0].Cells[1].Tag);
                }
                else
                {
                    // When no parameter rows exist, imported equipment shows the bundled
                    // custom-equipment bitmap, which is also stored as the nozzle preview.
                    if (eqt.IsImportedEquipment())
                    {
                        Bitmap bitmap = Properties.Resources.custom_equipment;
                        m_Preview.Image = bitmap;
                        m_ImgNozzlePreview = m_ImgEquipmentPreview = bitmap;
                    }
                }
            }

            if (eqt.IsFabricatedEquipment())
            {
                // Sorting before RefreshDatProperties makes the nozzle tag list and its first
                // selection follow compareNozzleIndex.
                eqt.Nozzles.Sort(compareNozzleIndex);
            }
            SetButtonStatus();
            EndRefresh();
            RefreshDatProperties(eqt);
            if (m_HasErrors)
            {
                ShowWarning();
            }
            else
            {
                HideWarning();
            }
        }

        /// <summary>
        /// The preview key is the owner name, "-", and the parameter's Source if non-empty or else
        /// its Name; e.g. owner "A" and parameter "H" with no Source give "A-H", with the owner
        /// name passed as the second key.
        /// </summary>
        private void RefreshEquPreview(BaseInfo owner, ParameterInfo param)
        {
            EquipmentType eqt = SelectedType;
            m_Preview.Size = m_ShapeSize;
            string keyValue = owner.Name + "-" + (param.Source != null && param.Source.Length > 0 ? param.Source : param.Name);
            m_ImgEquipmentPreview = eqt.GetPreviewImage(m_Preview.Size, new string[] { keyValue, owner.Name });
            m_Preview.Image = m_ImgEquipmentPreview;
            m_HasImgEquipmentPreview = m_ImgEquipmentPreview != null;
        }
    }
}
