/*
 * Edits the parameters of the selected equipment category in the m_EquParameters grid and keeps
 * dependent values, row visibility and the preview image in step with those edits. When a combo
 * box editor opens, a SelectedIndexChanged handler is attached for the selected accessory
 * category. That handler stores the combo index as a string in the category's PropertyInfo, shows
 * or hides rows, and refreshes the preview under a key built from the category name and option
 * values. Button cells open setting dialogs through CallSettingDialog, and the results are written
 * into hidden rows at fixed offsets from the grid's end. All handlers find the category by using
 * m_EquPrimitiveList.SelectedIndex as an index into SelectedType.Categories.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.AcPp3dObjectsUtils;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dEquipmentUI.Properties;
using Autodesk.Windows.Themes;
using System.Globalization;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonDbxMgd;
using MediaColor = System.Windows.Media.Color;
using DrawingColor = System.Drawing.Color;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg
    {
        /// <summary>
        /// Updates the saddle parameters L1 and L2.
        /// If it is initial, L1 = 0.7 * D and L2 = L1 plus an offset that depends on the linear unit.
        /// If it is not initial, the ratio L1 / D and the offset L2 - L1 are kept.
        /// D is updated from the neighbor primitive, then L1 and L2 are adjusted accordingly.
        /// </summary>
        /// <param name="curCat"></param>
        /// <param name="neighborPrimitive"></param>
        /// <param name="bInitial"></param>
        private void updateSaddleParameters(CategoryInfo curCat, CategoryInfo neighborPrimitive, bool bInitial)
        {
            // oldK1 is the L1-to-D ratio and offsetK2 is the gap from L1 to L2. In the initial
            // branch offsetK2 stays 0 when the linear unit is neither millimeter nor inch.
            double oldK1 = 0.0;
            double offsetK2 = 0.0;
            if (bInitial)
            {
                oldK1 = 0.7;
                // Example in millimeters with D = 1000: L1 = 0.7 * 1000 = 700 and L2 = 700 + 100 =
                // 800.
                Units units = (Units)ProjectUnits.CurrentLinearUnit;
                if (units == Units.Millimeter)
                {
                    offsetK2 = 100;
                }
                else if (units == Units.Inch)
                {
                    offsetK2 = 4;
                }
            }
            else
            {
                // A parameter the category lacks is read as 0.0.
                double oldD = 0.0; double oldL1 = 0.0; double oldL2 = 0.0;
                if (hasParameter(curCat, "D"))
                {
                    oldD = StringToDistance(((PropertyInfo)curCat.Parameters["D"]).Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_L1))
                {
                    oldL1 = StringToDistance(((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_L1]).Value);
                }
                if (hasParameter(curCat, PNP3D_EQ_PARAMETER_L2))
                {
                    oldL2 = StringToDistance(((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_L2]).Value);
                }
                // Example: D = 1000, L1 = 700 and L2 = 800 give a ratio of 0.7 and an offset of
                // 100. If D then becomes 1200, L1 = 840 and L2 = 940.
                oldK1 = oldL1 / oldD;
                offsetK2 = oldL2 - oldL1;
            }


            // This call must come before the next line, because that line reads the refreshed D
            // back from curCat. The direct index there assumes curCat has a "D" entry.
            updateParameterD(curCat, neighborPrimitive);
            // Despite its name, newD holds the new L1, which is the updated D scaled by the kept
            // ratio.
            double newD = StringToDistance(((PropertyInfo)curCat.Parameters["D"]).Value) * oldK1;
            double newL2 = newD + offsetK2; 

            ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_L1]).Value = DistanceToString(newD);
            ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_L2]).Value = DistanceToString(newL2);
        }

        /// <summary>
        /// EquParameters_EditingControlShowing event
        /// add/remove event handler for combobox
        /// </summary>
        private void m_EquParameters_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Reacts only to combo box cells in a real row, only while the grid is not refreshing,
            // and only when a primitive is selected. The cell is recognized by comparing its
            // runtime type name as a string.
            if (m_EquParameters.CurrentCell.GetType().Name.Equals("PnP3dDataGridViewComboBoxCell")
                && m_EquParameters.CurrentCell.RowIndex != -1
                && !isRefreshing && m_EquPrimitiveList.SelectedIndex >= 0)
            {
                EquipmentType equType = this.SelectedType;
                if (equType.IsFabricatedEquipment())
                {
                    CategoryInfo selCat = equType.Categories[m_EquPrimitiveList.SelectedIndex];
                    if (selCat.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                    {
                        (e.Control as ComboBox).SelectedIndexChanged += PlatformComboBox_SelectedIndexChanged;
                    }
                    else if (selCat.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE))
                    {
                        ComboBox bodyflangeCmb = e.Control as ComboBox;
                        EventHandler handeler = new EventHandler(BodyflangeCmb_SelectedIndexChanged);
                        // DataGridView reuses its editing control across cells. Removing the
                        // handler before adding it keeps a single subscription, and the new
                        // delegate instance matches the old one because both share the same target
                        // and method.
                        bodyflangeCmb.SelectedIndexChanged -= handeler;
                        bodyflangeCmb.SelectedIndexChanged += handeler;
                    }
                    else if (selCat.Name.Equals(PNP3D_EQ_ACC_SKIRT))
                    {
                        ComboBox skirtCmb = e.Control as ComboBox;
                        EventHandler handeler = new EventHandler(SkirtComboBox_SelectedIndexChanged);
                        skirtCmb.SelectedIndexChanged -= handeler;
                        skirtCmb.SelectedIndexChanged += handeler;
                    }
                    else if (selCat.Name.Equals(PNP3D_EQ_ACC_LUG))
                    {
                        ComboBox lugCmb = e.Control as ComboBox;
                        EventHandler handeler = new EventHandler(LugComboBox_SelectedIndexChanged);
                        lugCmb.SelectedIndexChanged -= handeler;
                        lugCmb.SelectedIndexChanged += handeler;
                    }
                    else if (selCat.Name.Equals(PNP3D_EQ_ACC_SADDLE))
                    {
                        ComboBox saddleOrientationCmb = e.Control as ComboBox;
                        EventHandler handeler = new EventHandler(SaddleOrientation_SelectedIndexChanged);
                        saddleOrientationCmb.SelectedIndexChanged -= handeler;
                        saddleOrientationCmb.SelectedIndexChanged += handeler;
                    }
                }
            }
        }

        /// <summary>
        /// Get the parent primitive of the current selected catetory
        /// </summary>
        private CategoryInfo GetParentPrimitive(CategoryInfo curCat)
        {
            // Returns null for a null category and for any category that is not an accessory,
            // since only accessories have a parent primitive.
            if (curCat == null)
            {
                return null;
            }
            if (!IsEquipmentAccessoryName(curCat.Name))
            {
                return null;
            }
            CategoryInfo neighborPrimitive = null;
            // Scans backward from the entry just above the list selection, not from curCat's own
            // position. The first non-accessory found is the parent, and the result is null if
            // none lies above.
            for (int i = m_EquPrimitiveList.SelectedIndex - 1; i >= 0; i--)
            {
                CategoryInfo precatInfo = this.SelectedType.Categories[i];
                if (!IsEquipmentAccessoryName(precatInfo.Name))
                {
                    neighborPrimitive = precatInfo;
                    break;
                }
            }
            return neighborPrimitive;
        }

        private void SaddleOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            CategoryInfo curCat = this.SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
            // The stored value is the combo index as text, for example "1" for the second entry.
            string curV = (sender as ComboBox).SelectedIndex.ToString();
            if (hasParameter(curCat, PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION))
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION]).Value = curV;
            }
            CategoryInfo neighborPrimitive = GetParentPrimitive(curCat);
            if (neighborPrimitive == null)
            {
                return;
            }

            // Every row is assumed to carry a ParameterInfo tag in its second cell. Each row is
            // shown or hidden according to the newly chosen orientation.
            foreach (DataGridViewRow item in m_EquParameters.Rows)
            {
                var tag = item.Cells[1].Tag as ParameterInfo;
                item.Visible = IsParameterVisibleForSaddleOrientation(curV, tag.Name);
            }

            // Only a parent whose name calls for a D update drives a recompute. Passing false
            // keeps the current L1/D ratio and L2-L1 offset.
            if (NeedsUpdateParameterD(neighborPrimitive.Name))
            {
                updateSaddleParameters(curCat, neighborPrimitive, false);
            }

            // The preview key is the lower-cased category name followed by the orientation index.
            // For example, a category named "Saddle" with orientation "1" gives "saddle1".
            string key = curCat.Name.ToLower() + ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SADDLE_ORIENTATION]).Value;
            updatePreview(m_ShapeSize, key);
        }

        private void BodyflangeCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            CategoryInfo curCat = this.SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
            ComboBox bodyflangeCmb = (sender as ComboBox);
            // The index is formatted with the invariant culture so that the stored text does not
            // depend on locale.
            if (hasParameter(curCat, PNP3D_EQ_PARAMETER_UPDOWN_BODYFLANGE))
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_BODYFLANGE]).Value = Convert.ToString(bodyflangeCmb.SelectedIndex, CultureInfo.InvariantCulture);
            }
            // This repeats the parent scan inline: it stops at the first preceding non-accessory
            // whether or not that category needs a D update.
            for (int i = m_EquPrimitiveList.SelectedIndex - 1; i >= 0; i--)
            {
                CategoryInfo precatInfo = this.SelectedType.Categories[i];

                if (!IsEquipmentAccessoryName(precatInfo.Name))
                {
                    if (NeedsUpdateParameterD(precatInfo.Name))
                    {
                        updateBodyFlangeParameter(curCat, precatInfo, false, false);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Callers place the current value in settings and read the list back afterward. The
        /// railing and member settings expect one entry, the ladder expects two, and iType 1, 2 and
        /// 0 select them. With this empty base body the list comes back exactly as passed.
        /// </summary>
        protected virtual void CallSettingDialog(int iType,List<string> settings)
        {
        }
        /// <summary>
        /// call platform setting dialog
        /// </summary>
        private void PlatformSettingClicked(object sender, EventArgs e)
        {
            // A row without a tag, or one whose value cell is read-only, opens no dialog.
            if ((m_EquParameters.CurrentRow.Cells[1]).Tag != null)
            {
                if (m_EquParameters.CurrentRow.Cells[1].ReadOnly)
                {
                    return;
                }
                string name = (m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo).Name;
                if (name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_RAILING_SETTING))
                {
                    List<string> settings = new List<string>();
                    // Hidden setting rows sit at fixed offsets from the end of the grid: railing
                    // is fourth from last, support member third from last, and the ladder pair
                    // occupies the last two rows. For example, with 10 rows the railing row is
                    // index 6.
                    int rowCount = m_EquParameters.Rows.Count;

                    object value = m_EquParameters.Rows[rowCount-4].Cells[1].Value;
                    if (value != null)
                    {
                        string curSetting = value.ToString();
                        if (!string.IsNullOrEmpty(curSetting))
                        {
                            settings.Add(curSetting);
                        }
                    }

                    CallSettingDialog(1, settings);
                    // Only exactly one entry is written back. If the current value was non-empty
                    // and the dialog left the list alone, that same value is rewritten.
                    if (settings.Count == 1)
                    {
                        // DataGridView cannot make a cell in an invisible row current. The hidden
                        // row is therefore shown briefly, made current so the value is committed,
                        // then the user's cell is restored and the row hidden again.
                        DataGridViewCell curCell = m_EquParameters.CurrentCell;
                        m_EquParameters.Rows[rowCount - 4].Visible = true;
                        m_EquParameters.CurrentCell = m_EquParameters.Rows[rowCount - 4].Cells[1];
                        m_EquParameters.Rows[rowCount - 4].Cells[1].Value = settings[0];
                        m_EquParameters.CurrentCell = curCell;
                        m_EquParameters.Rows[rowCount - 4].Visible = false;
                    }
                }
                // Support members use the shared member path with the setting row three places
                // from the end.
                if (name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_SUPPORT_SETTING))
                {
                    HandleMemberSetting(3);

                }
                if (name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_LADDERCONFIG))
                {
                    List<string> settings = new List<string>();
                    int rowCount = m_EquParameters.Rows.Count;
                    object value = m_EquParameters.Rows[rowCount - 2].Cells[1].Value;
                    if (value != null)
                    {
                        string curSetting = value.ToString();
                        if (!string.IsNullOrEmpty(curSetting))
                        {
                            settings.Add(curSetting);
                        }
                    }
                    // The cage flag is read from the last row and becomes the second list entry,
                    // so both values must be non-empty for the count check below to pass.
                    object valueHasCage = m_EquParameters.Rows[rowCount - 1].Cells[1].Value;
                    if (valueHasCage != null)
                    {
                        string curSettingHasCage = valueHasCage.ToString();
                        if (!string.IsNullOrEmpty(curSettingHasCage))
                        {
                            settings.Add(curSettingHasCage);
                        }
                    }
                    CallSettingDialog(0, settings);
                    if (settings.Count == 2)
                    {
                        DataGridViewCell curCell = m_EquParameters.CurrentCell;
                        m_EquParameters.Rows[rowCount - 2].Visible = true;
                        m_EquParameters.CurrentCell = m_EquParameters.Rows[rowCount - 2].Cells[1];
                        m_EquParameters.Rows[rowCount - 2].Cells[1].Value = settings[0];
                        m_EquParameters.CurrentCell = curCell;
                        m_EquParameters.Rows[rowCount - 2].Visible = false;
                        //update the next row cell value
                        m_EquParameters.Rows[rowCount - 1].Visible = true;
                        m_EquParameters.CurrentCell = m_EquParameters.Rows[rowCount - 1].Cells[1];
                        m_EquParameters.Rows[rowCount - 1].Cells[1].Value = settings[1];
                        m_EquParameters.CurrentCell = curCell;
                        // A cage value starting with "1" counts as having a cage. The clicked cell
                        // then shows the matching localized ladder text rather than the raw value.
                        bool HasPlatFormCage = settings[1].StartsWith("1", StringComparison.Ordinal);
                        curCell.Value = HasPlatFormCage ? Properties.Resources.IDS_LADDERWITHCAGE : Properties.Resources.IDS_LADDERWITHOUTCAGE;

                        m_EquParameters.Rows[rowCount - 1].Visible = false;
                    }
                }

            }
        }

        /// <summary>
        /// Platform Combox SelectedIndexChanged event
        /// hooks the leave event and updates the platform parameter
        /// </summary>
        private void PlatformComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            // Subscribes the Leave handler on each index change.
            cmb.Leave += new EventHandler(PlatformCombox_Leave);
            ParameterInfo pi = m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo;
            // The parameter name of the current row tells updatePlatformParameter which value
            // changed.
            updatePlatformParameter(pi.Name, cmb.SelectedIndex.ToString());
        }

        /// <summary>
        ///  remove selecteindexchanged event
        /// </summary>
        public void PlatformCombox_Leave(object sender, EventArgs e)
        {
            (sender as ComboBox).SelectedIndexChanged -= PlatformComboBox_SelectedIndexChanged;
        }
        /// <summary>
        /// depending on ptype, update the platform parameter and parameter value
        /// </summary>
        /// <param name="ptype">name of the changed platform parameter</param>
        /// <param name="value">the value of platform parameter</param>
        protected void updatePlatformParameter(string ptype, string value)
        {
            bool hasBeltLine = false;
            bool isEdge = false;
            bool isLadder = false;
            CategoryInfo curCat = this.SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
            // Only a real change to T, ladder or ladder alignment continues. String == compares
            // values, and each value is a combo index in text form.
            if ((ptype == PNP3D_EQ_PARAMETER_UPDOWN_T) && (value != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_T]).Value))
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_T]).Value = value;
            }
            else if (ptype == PNP3D_EQ_PARAMETER_UPDOWN_LADDER && value != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDER]).Value)
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDER]).Value = value;
            }
            else if (ptype == PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO && value != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO]).Value)
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO]).Value = value;
            }
            else
            {
                return;  //  no parameter was changed
            }
            // T of "0" means a belt line, ladder "1" turns the ladder on, and alignment "0" means
            // edge alignment. These three flags drive row visibility and values below.
            if (((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_T]).Value == "0")
            {
                hasBeltLine = true;
            }
            if (((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDER]).Value == "1")
            {
                isLadder = true;
            }
            if (((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO]).Value == "0")
            {
                isEdge = true;
            }
            // Rows whose parameter name starts with "SEPARATE_" are skipped. Every other row is
            // first made editable with the theme's input background, then
            // UpdateParameterRowForPlatform may hide it or change its value.
            foreach (DataGridViewRow item in m_EquParameters.Rows)
            {
                if (!(item.Cells[1].Tag as ParameterInfo).Name.StartsWith("SEPARATE_", StringComparison.Ordinal))
                {
                    item.Cells[1].ReadOnly = false;

                    item.Cells[1].Style.BackColor = PnPCommonUtilClass.FromMediaColor(ThemeManager.PaletteSettings.CurrentTheme.TextInputBackgroundColor);
                    //update vasiblity and paramvalue
                    UpdateParameterRowForPlatform(item, hasBeltLine, isLadder, isEdge);

                }
            }
            // Example: a category named "Platform" with T "0" and alignment "1" gives the preview
            // key "platform01".
            string key = curCat.Name.ToLower() + ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_T]).Value + ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LADDERALIGNTO]).Value;
            updatePreview(m_ShapeSize, key);
        }
        private void SkirtComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CategoryInfo curCat = this.SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
            string name = (m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo).Name;
            string curV = (sender as ComboBox).SelectedIndex.ToString();
            // A skirt type change falls through to update visibility and the preview. A bolt count
            // change is stored and then returns, and an unchanged value returns at once.
            if (name == PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T && curV != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T]).Value)
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T]).Value = curV;
            }
            else if (name == PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT && curV != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT]).Value)
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_BOLTCOUNT]).Value = curV;
                return;
            }
            else
            {
                return;
            }
            // Visibility is decided by curV, the newly selected skirt type index.
            foreach (DataGridViewRow item in m_EquParameters.Rows)
            {
                var tag = item.Cells[1].Tag as ParameterInfo;
                item.Visible = IsParameterVisibleForSkirtType(curV, tag.Name);
            }
            string key = curCat.Name.ToLower() + ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_SKIRT_T]).Value;
            updatePreview(m_ShapeSize, key);
        }
        private void LugComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CategoryInfo curCat = this.SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
            string name = (m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo).Name;
            string curV = (sender as ComboBox).SelectedIndex.ToString();
            // This mirrors the skirt handler: a lug type change refreshes rows and preview, a bolt
            // count change is only stored, and no change returns at once.
            if (name == PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE && curV != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE]).Value)
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE]).Value = curV;
            }
            else if (name == PNP3D_EQ_PARAMETER_UPDOWN_LUG_BOLTCOUNT && curV != ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_BOLTCOUNT]).Value)
            {
                ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_BOLTCOUNT]).Value = curV;
                return;
            }
            else
            {
                return;
            }
            foreach (DataGridViewRow item in m_EquParameters.Rows)
            {
                var tag = item.Cells[1].Tag as ParameterInfo;
                item.Visible = IsParameterVisibleForLugType(curV, tag.Name);
            }
            string key = curCat.Name.ToLower() + ((PropertyInfo)curCat.Parameters[PNP3D_EQ_PARAMETER_UPDOWN_LUG_TYPE]).Value;
            updatePreview(m_ShapeSize, key);

        }

        private void HandleMemberSetting(int memberSettingOffset)
        {
            if (memberSettingOffset < 0 )
            {
                return;
            }
            // rowCount is the index of the hidden member setting row, counted back from the end of
            // the grid. Offset 3 is used for the platform support and 1 for the leg. An offset
            // larger than the row count returns without action.
            int rowCount = m_EquParameters.Rows.Count - memberSettingOffset;
            if (rowCount < 0 )
            {
                return;
            }
            List<string> settings = new List<string>();
            object value = m_EquParameters.Rows[rowCount].Cells[1].Value;
            if (value != null)
            {
                string curSetting = value.ToString();
                if (!string.IsNullOrEmpty(curSetting))
                {
                    settings.Add(curSetting);
                }
            }

            // Type 2 selects the member setting dialog.
            int iType = 2;

            CallSettingDialog(iType, settings);
            if (settings.Count == 1)
            {
                DataGridViewCell curCell = m_EquParameters.CurrentCell;
                m_EquParameters.Rows[rowCount].Visible = true;

                m_EquParameters.CurrentCell = m_EquParameters.Rows[rowCount].Cells[1];
                m_EquParameters.Rows[rowCount].Cells[1].Value = settings[0];
                m_EquParameters.CurrentCell = curCell;
                // The setting is semicolon-separated. When it has more than five fields, the fifth
                // one is shown in the clicked cell; for example, "a;b;c;d;e;f" shows "e".
                string[] modelSetting = settings[0].Split(';');
                if (modelSetting.Length > 5)
                {
                    curCell.Value = modelSetting[4];
                }
                m_EquParameters.Rows[rowCount].Visible = false;
            }
         }
        /// <summary>
        /// call leg setting dialog
        /// </summary>
        private void LegSettingClicked(object sender, EventArgs e)
        {
            if ((m_EquParameters.CurrentRow.Cells[1]).Tag == null)
            {
                return;
            }

            if (m_EquParameters.CurrentRow.Cells[1].ReadOnly)
            {
                return;
            }
            string name = (m_EquParameters.CurrentRow.Cells[1].Tag as ParameterInfo).Name;
            //for adding support
            if (name.Equals(PNP3D_EQ_PARAMETER_UPDOWN_LEG_TYPE))
            {
                // For a leg, the member setting is held in the last row of the grid.
                int memberSettingOffset = 1;

                HandleMemberSetting(memberSettingOffset);
            }
        }

        /// <summary>
        /// m_EquParameters cellclick event
        /// Shows button's modal dialog based on allowed settings for platform and leg parameters
        /// otherwise updates the accessory preview image
        /// </summary>
        private void m_EquParameters_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Button cells open the platform or leg setting dialog for fabricated equipment. The
            // method then returns, so a button click never refreshes the preview image.
            if (m_EquParameters.CurrentCell.GetType().Name.Equals("DataGridViewButtonCell")
                && m_EquParameters.CurrentCell.RowIndex != -1)
            {
                //platform setting
                if (!isRefreshing && m_EquPrimitiveList.SelectedIndex >= 0)
                {
                    EquipmentType equType = this.SelectedType;
                    if (equType.IsFabricatedEquipment())
                    {
                        CategoryInfo selCat = equType.Categories[m_EquPrimitiveList.SelectedIndex];
                        if (selCat.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                        {
                            PlatformSettingClicked(sender, e);
                        }
                        else if (selCat.Name.Equals(PNP3D_EQ_ACC_LEG))
                        {
                            LegSettingClicked(sender, e);
                        }
                    }
                }
                return;
            }

            // Any other click refreshes the accessory preview for the selected category, once the
            // selection has been checked against the list's item count.
            if (m_EquPrimitiveList.SelectedIndex >= 0 && m_EquPrimitiveList.SelectedIndex < m_EquPrimitiveList.Items.Count)
            {
                CategoryInfo selCat = this.SelectedType.Categories[m_EquPrimitiveList.SelectedIndex];
                UpdateAccessoryPreviewImage(selCat);
            }
        }

    }
}
