/*
 * Adds the dialog's shared helpers. They fill in default values for accessory parameters for each
 * unit system, list derived tables as type categories, and merge templates into the type selector.
 * They also classify shape names and paint list items. The selected equipment type lives in
 * UIWrapper.m_selectedType rather than on the dialog, so SetSelectedType, MergeTemplate and
 * OnTypeChanged all read and write that shared field. MergeTemplate stores the type through
 * SetSelectedType, then sets the combo selection, then calls RefreshViews. BeginRefresh and
 * EndRefresh keep a nesting counter in m_Refreshing, so each Begin needs a matching End unless the
 * forced overload resets it.
 */
using Autodesk.ProcessPower.DataObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public partial class EquBaseDlg : Form
    {
        #region Common Methods
        /// <summary>
        /// Overwrites the DefaultValue strings of pr's parameters when pr is one of the known
        /// accessory categories. The table used depends on SelectedType.EUnit. Parameters whose
        /// names are not listed keep the default they already had. Any exception inside is
        /// swallowed by the empty catch at the end, so values assigned before the failure stay in
        /// place and the caller is not told.
        /// </summary>
        private void setAccessoryDefaultValues(CategoryInfo pr)
        {
            try
            {
                // EUnit is cast to Units. Only English and Metric have cases, so any other value
                // leaves every parameter as it was.
                switch ((Units)SelectedType.EUnit)
                {
                    case Units.English:
                        {
                            // Each accessory block ends with break, which leaves the unit switch.
                            // At most one block runs per call, and the if checks after a match are
                            // never reached.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE))
                            {
                                // Values are strings in English-unit magnitudes. Most metric
                                // counterparts below are roughly 25 times these (B 2 → 50, H 25 →
                                // 625, L 3 → 75), so a change here usually needs a matching change
                                // in the Metric case.
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "B":
                                            para.DefaultValue = "2";
                                            break;
                                        case "G":
                                            para.DefaultValue = "0.125";
                                            break;
                                        case "H":
                                            para.DefaultValue = "25";
                                            break;
                                        case "L":
                                            para.DefaultValue = "3";
                                            break;
                                    }
                                }
                                // Leaves the unit switch, not just the foreach. Control goes
                                // straight to the end of the method.
                                break;
                            }
                            // Only B and H get defaults for this accessory. The Metric case sets B
                            // to 15 and H to 625.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_STIFFENINGRING))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "B":
                                            para.DefaultValue = "0.5";
                                            break;
                                        case "H":
                                            para.DefaultValue = "25";
                                            break;
                                    }
                                }
                                break;
                            }
                            // The platform gets seven defaults, with W and W1 both 40. The case
                            // labels mix string literals and constants, which C# allows only when
                            // each PNP3D_EQ_PARAMETER_ name is a compile-time constant string.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "G":
                                            para.DefaultValue = "2";
                                            break;
                                        case "H":
                                            para.DefaultValue = "48";
                                            break;
                                        case "W":
                                            para.DefaultValue = "40";
                                            break;
                                        // A case label needs a constant, so PNP3D_EQ_PARAMETER_W1
                                        // must be a const string. If two labels in one switch had
                                        // equal values, the switch would not compile.
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "40";
                                            break;
                                        case "O":
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_G1:
                                            para.DefaultValue = "7";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H1:
                                            para.DefaultValue = "84";
                                            break;
                                    }
                                }
                                break;
                            }
                            // The skirt has the largest set: heights H, H1–H3, lengths L and L1,
                            // thicknesses T and T1–T3, and widths W, W1 and W2. H2 defaults to 0
                            // in both unit systems.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_SKIRT))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "60";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H1:
                                            para.DefaultValue = "32";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H2:
                                            para.DefaultValue = "0";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H3:
                                            para.DefaultValue = "8";
                                            break;
                                        case "L":
                                            para.DefaultValue = "4";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L1:
                                            para.DefaultValue = "4";
                                            break;
                                        case "T":
                                            para.DefaultValue = "0.75";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T1:
                                            para.DefaultValue = "0.75";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T2:
                                            para.DefaultValue = "0.75";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T3:
                                            para.DefaultValue = "0.5";
                                            break;
                                        case "W":
                                            para.DefaultValue = "32";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "6";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W2:
                                            para.DefaultValue = "4";
                                            break;
                                    }
                                }
                                break;
                            }
                            // The lug shares the three-thickness pattern of the skirt (T, T1, T2
                            // all 0.75) but has three extra lengths, L1–L3, each 4.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_LUG))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "25";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H1:
                                            para.DefaultValue = "8";
                                            break;
                                        case "L":
                                            para.DefaultValue = "6";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L1:
                                            para.DefaultValue = "4";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L2:
                                            para.DefaultValue = "4";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L3:
                                            para.DefaultValue = "4";
                                            break;
                                        case "T":
                                            para.DefaultValue = "0.75";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T1:
                                            para.DefaultValue = "0.75";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T2:
                                            para.DefaultValue = "0.75";
                                            break;
                                        case "W":
                                            para.DefaultValue = "8";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "6";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W2:
                                            para.DefaultValue = "4";
                                            break;
                                    }
                                }
                                break;
                            }
                            // The saddle sets L3 but not L1 or L2. A saddle parameter named L1 or
                            // L2 keeps whatever default it already carried.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_SADDLE))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "40";
                                            break;
                                        case "L":
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L3:
                                            para.DefaultValue = "40";
                                            break;
                                        case "T":
                                            para.DefaultValue = "0.75";
                                            break;
                                        case "W":
                                            para.DefaultValue = "8";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "12";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W2:
                                            para.DefaultValue = "10";
                                            break;
                                    }
                                }
                                break;
                            }
                            // The leg gets only H, T and W defaults: 40, 0.5 and 12 here, and
                            // 1000, 15 and 300 in the Metric case.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_LEG))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "40";
                                            break;
                                        case "T":
                                            para.DefaultValue = "0.5";
                                            break;
                                        case "W":
                                            para.DefaultValue = "12";
                                            break;
                                    }
                                }
                                break;
                            }
                        }
                        // Reached when the name matches none of the English blocks. pr is left
                        // unchanged.
                        break;
                    // The Metric checks test the platform before the stiffening ring, the reverse
                    // of the English order. Because each block exits after its match, the order
                    // only matters if two accessory constants share a value.
                    case Units.Metric:
                        {
                            if (pr.Name.Equals(PNP3D_EQ_ACC_BODYFLANGE))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "B":
                                            para.DefaultValue = "50";
                                            break;
                                        case "G":
                                            para.DefaultValue = "3";
                                            break;
                                        case "H":
                                            para.DefaultValue = "625";
                                            break;
                                        case "L":
                                            para.DefaultValue = "75";
                                            break;
                                    }
                                }
                                break;
                            }
                            if (pr.Name.Equals(PNP3D_EQ_ACC_PLATFORM))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "G":
                                            para.DefaultValue = "50";
                                            break;
                                        case "H":
                                            para.DefaultValue = "1200";
                                            break;
                                        case "W":
                                            para.DefaultValue = "1000";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "1000";
                                            break;
                                        case "O":
                                            para.DefaultValue = "500";
                                            break;
                                        case PNP3D_EQ_PARAMETER_G1:
                                            para.DefaultValue = "180";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H1:
                                            para.DefaultValue = "2000";
                                            break;
                                    }
                                }
                                break;
                            }
                            // Metric stiffening ring: B is 15, not the 12.5 a straight 25-times
                            // scaling of the English 0.5 would give.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_STIFFENINGRING))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "B":
                                            para.DefaultValue = "15";
                                            break;
                                        case "H":
                                            para.DefaultValue = "625";
                                            break;
                                    }
                                }
                                break;
                            }
                            // Metric skirt thicknesses T–T2 are 20 and T3 is 15. Compare 0.75 and
                            // 0.5 in the English case.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_SKIRT))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "1500";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H1:
                                            para.DefaultValue = "800";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H2:
                                            para.DefaultValue = "0";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H3:
                                            para.DefaultValue = "200";
                                            break;
                                        case "L":
                                            para.DefaultValue = "100";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L1:
                                            para.DefaultValue = "100";
                                            break;
                                        case "T":
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T1:
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T2:
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T3:
                                            para.DefaultValue = "15";
                                            break;
                                        case "W":
                                            para.DefaultValue = "800";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "150";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W2:
                                            para.DefaultValue = "100";
                                            break;
                                    }
                                }
                                break;
                            }
                            // Metric lug height H is 625, the same as the body flange and
                            // stiffening ring heights in this unit system.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_LUG))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "625";
                                            break;
                                        case PNP3D_EQ_PARAMETER_H1:
                                            para.DefaultValue = "200";
                                            break;
                                        case "L":
                                            para.DefaultValue = "150";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L1:
                                            para.DefaultValue = "100";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L2:
                                            para.DefaultValue = "100";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L3:
                                            para.DefaultValue = "100";
                                            break;
                                        case "T":
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T1:
                                            para.DefaultValue = "20";
                                            break;
                                        case PNP3D_EQ_PARAMETER_T2:
                                            para.DefaultValue = "20";
                                            break;
                                        case "W":
                                            para.DefaultValue = "200";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "150";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W2:
                                            para.DefaultValue = "100";
                                            break;
                                    }
                                }
                                break;
                            }
                            // Metric saddle W1 is 300 and W2 is 250, against 12 and 10 in the
                            // English case.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_SADDLE))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "1000";
                                            break;
                                        case "L":
                                            para.DefaultValue = "500";
                                            break;
                                        case PNP3D_EQ_PARAMETER_L3:
                                            para.DefaultValue = "1000";
                                            break;
                                        case "T":
                                            para.DefaultValue = "20";
                                            break;
                                        case "W":
                                            para.DefaultValue = "200";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W1:
                                            para.DefaultValue = "300";
                                            break;
                                        case PNP3D_EQ_PARAMETER_W2:
                                            para.DefaultValue = "250";
                                            break;
                                    }
                                }
                                break;
                            }
                            // Last Metric check. If it fails, control falls to the break below
                            // with no change made.
                            if (pr.Name.Equals(PNP3D_EQ_ACC_LEG))
                            {
                                foreach (ParameterInfo para in pr.Parameters)
                                {
                                    switch (para.Name)
                                    {
                                        case "H":
                                            para.DefaultValue = "1000";
                                            break;
                                        case "T":
                                            para.DefaultValue = "15";
                                            break;
                                        case "W":
                                            para.DefaultValue = "300";
                                            break;
                                    }
                                }
                                break;
                            }
                        }
                        break;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Adds one type-selector category for each table name in tab.DerivedTables. Each name is
        /// resolved through tab's own database, and its display name comes from
        /// DisplayNames.FindTableName. Only the direct derived tables are added; their own derived
        /// tables are not visited.
        /// </summary>
        private void AddDerivedTables(PnPTable tab)
        {
            PnPDatabase db = tab.Database;
            foreach (string derivedTableName in tab.DerivedTables)
            {
                // Looks the derived table up by name in the same PnPDatabase as tab. The category
                // is keyed by that table's Name.
                PnPTable derivedTab = db.Tables[derivedTableName];
                m_TypeSel.AddCategory(derivedTab.Name, DisplayNames.FindTableName(derivedTab.Name));
            }
        }
        /// <summary>
        /// Reads and writes UIWrapper.m_selectedType, so any other code using that field sees the
        /// same selection as this dialog.
        /// </summary>
        public EquipmentType SelectedType
        {
            get { return UIWrapper.m_selectedType; }
            set { UIWrapper.m_selectedType = value; }
        }
        /// <summary>
        /// Base value is false. MergeTemplate passes it to EquipmentType.MergeTemplate, so an
        /// override here changes how every merge through this dialog behaves.
        /// </summary>
        public virtual bool showInteractiveNzlOpts
        {
            get { return false; }
        }
        /// <summary>
        /// Selects a tab only when the index is inside the tab collection. For example, with 3
        /// tabs, index 3 or -1 is silently ignored.
        /// </summary>
        public void ActivateTab(int tabIndex)
        {
            if ((tabIndex >= 0) && (tabIndex < m_Tabs.TabPages.Count))
            {
                m_Tabs.SelectedIndex = tabIndex;
            }
        }
        /// <summary>
        /// When eqt differs from the current selection, stores the object returned by
        /// MakeEquipmentForProject rather than eqt itself. It clears the cached snapshot block so
        /// the next preview is built for the new type, and sets the tooltip from the combo's
        /// current Text.
        /// </summary>
        public void SetSelectedType(EquipmentType eqt) 
        {
            if (eqt != SelectedType)
            {
                // After this line SelectedType refers to the project-made object, not to the eqt
                // argument.
                this.SelectedType = UIWrapper.m_EquipmentHelper.MakeEquipmentForProject(eqt);
                UIWrapper.m_snapshotBlock = null;
                this.m_TypeSelToolTip.SetToolTip(this.m_TypeSel, this.m_TypeSel.Text);
            }
        }
        /// <summary>
        /// Returns true only for the four parent shape constants listed. The comparisons call
        /// Equals on parentShape, so a null argument throws NullReferenceException.
        /// </summary>
        public bool NeedsUpdateParameterD(String parentShape)
        {
            if (parentShape.Equals(PNP3D_EQ_SHAPE_EQROUNDRECT) || parentShape.Equals(PNP3D_EQ_SHAPE_EQCONE) || parentShape.Equals(PNP3D_EQ_SHAPE_EQPYRAMID) || parentShape.Equals(PNP3D_EQ_SHAPE_EQBOX))
                return true;
            return false;
        }
        /// <summary>
        /// Returns true only for the three head shape constants named here. string.Equals compares
        /// ordinally, so case must match exactly.
        /// </summary>
        public bool IsEquHead(String shapeName)
        {
            if (shapeName.Equals(PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2TO1) || shapeName.Equals(PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2TO1) || shapeName.Equals(PNP3D_EQ_SHAPE_EQSEMIELLIPSOIDHEAD))
                return true;
            return false;
        }
        /// <summary>
        /// Returns true only for the four head constants listed. Like the methods above, it throws
        /// on a null name.
        /// </summary>
        public bool NeedsHideHead(String headName)
        {
            if (headName.Equals(PNP3D_EQ_SHAPE_EQTORISPHERICHEAD) || headName.Equals(PNP3D_EQ_SHAPE_EQTORISPHERICHEAD2) || headName.Equals(PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD) || headName.Equals(PNP3D_EQ_SHAPE_EQELLIPSOIDHEAD2))
                return true;
            return false;
        }

        /// <summary>
        /// Rebuilds m_CurrentPrimitiveListMark on every read and returns that same dictionary
        /// instance. The key is the primitive list index, and the value is true when the item's
        /// name is an accessory name. Items that are not CategoryInfo get no entry. For example,
        /// the items [shape, accessory, other object] give {0: false, 1: true}, with no key 2.
        /// </summary>
        public Dictionary<int, bool> CurrentPrimitiveListMark 
        { 
            get
            {
                // Clearing first drops indexes left over from a longer list. A caller still
                // holding the previous result will see it change here.
                m_CurrentPrimitiveListMark.Clear();
                for (int i = 0; i < this.m_EquPrimitiveList.Items.Count; i++)
                {
                    var item = this.m_EquPrimitiveList.Items[i] as CategoryInfo;
                    if (item!=null)
                    {
                        if (EquBaseDlg.IsEquipmentAccessoryName(item.Name))
                        {                 
                            m_CurrentPrimitiveListMark[i] = true;                                                      
                        }
                        else
                        {
                            m_CurrentPrimitiveListMark[i] = false;
                        }
                    }
                }
                return m_CurrentPrimitiveListMark;
            }
        }

        /// <summary>
        /// If tmplt is not already in the type selector (IndexOf uses Equals), it is appended and
        /// becomes the selection. Otherwise the existing item absorbs it through
        /// EquipmentType.MergeTemplate, using the data links manager and the interactive nozzle
        /// option. The result is always true.
        /// </summary>
        public virtual bool MergeTemplate(EquipmentType tmplt)
        {            
            int index = m_TypeSel.Items.IndexOf(tmplt);
			EquipmentType retVal = tmplt;
            if (index < 0)
            {
                // Items.Add returns the new item's position, which is later used to select it in
                // the combo.
                index = m_TypeSel.Items.Add(tmplt);
            }
            else
            {
                // The merge is applied to the item already in the list, so the combo keeps that
                // object and tmplt itself is not stored.
                retVal = (EquipmentType)m_TypeSel.Items[index];
				retVal.MergeTemplate(tmplt, UIWrapper.GetDataLinksManager(), showInteractiveNzlOpts);
            }

            // Runs before SelectedIndex is set below. The selected type is therefore already
            // stored when the combo raises its selection-changed event.
            SetSelectedType(retVal);

            try
            {
                // Orders nozzles by ParentPortIndex ascending, for example 3, 1, 2 → 1, 2, 3. Any
                // exception, such as from a missing nozzle list, is swallowed and the order left
                // as it was.
                retVal.Nozzles.Sort((x, y) => x.ParentPortIndex.CompareTo(y.ParentPortIndex));
            }
            catch
            {
            }

            // In WinForms, setting SelectedIndex raises SelectedIndexChanged when the value
            // changes. RefreshViews then redraws using the new type.
            m_TypeSel.SelectedIndex = index;
            RefreshViews();
            
            return true;
        }

        /// <summary>
        /// Owner-draw painter shared by list boxes. It fills the background, switching to the
        /// system highlight colors when the item is selected, and outlines in red any item whose
        /// BaseInfo.Tag is true. It then draws itemText at the item's top-left corner in the form
        /// font and finishes with the focus rectangle. Each item must be a BaseInfo, or the as cast
        /// yields null and reading Tag throws.
        /// </summary>
        private void ListBox_DrawItem(ListBox list, DrawItemEventArgs e, string itemText)
        {
            SolidBrush backBrush = new SolidBrush(list.BackColor);
            SolidBrush foreBrush = new SolidBrush(list.ForeColor);
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                backBrush = new SolidBrush(SystemColors.Highlight);
                foreBrush = new SolidBrush(SystemColors.HighlightText);
            }

            // The background is filled before the outline and text so both are drawn on top of it.
            e.Graphics.FillRectangle(backBrush, e.Bounds);
            if ((list.Items[e.Index] as BaseInfo).Tag==true)
            {
                Rectangle bounds = e.Bounds;
                // Shifts the outline up one pixel and narrows it by one pixel on each side. For
                // example, bounds (0, 20, 100, 16) become (1, 19, 98, 16); because DrawRectangle
                // covers width+1 by height+1 pixels, the red frame spans x 1–99 and y 19–35.
                bounds.Offset(0, -1);
                bounds.Inflate(-1, 0);
                e.Graphics.DrawRectangle((Pens.Red), bounds);                
            }
            // The text is drawn with no clipping or trimming, so long text can run past the item's
            // right edge.
            e.Graphics.DrawString(itemText, this.Font, foreBrush, e.Bounds.X, e.Bounds.Y);
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Increments the nesting count. Two BeginRefresh calls need two EndRefresh calls before
        /// isRefreshing turns false.
        /// </summary>
        public void BeginRefresh()
        {
            m_Refreshing++;
        }

        /// <summary>
        /// True while at least one BeginRefresh has not yet been matched by an EndRefresh.
        /// </summary>
        private bool isRefreshing
        {
            get
            {
                return m_Refreshing > 0;
            }
        }

        /// <summary>
        /// Decrements the count but never below zero, so an extra EndRefresh has no effect. For
        /// example, Begin, Begin, End leaves the count at 1.
        /// </summary>
        public void EndRefresh()
        {
            if (m_Refreshing > 0)
            {
                m_Refreshing--;
            }
        }

        /// <summary>
        /// With bForce, the count goes straight to zero whatever the nesting depth. Otherwise it
        /// behaves like the plain EndRefresh.
        /// </summary>
        public void EndRefresh(bool bForce)
        {
            if (bForce)
            {
                m_Refreshing = 0;
            }
            else
            {
                EndRefresh();
            }
        }

        /// <summary>
        /// Brings the dialog in line with a newly selected type. Parametric and fabricated types
        /// load their stored settings first. The method then resets the tab tag, initializes the
        /// tag-related properties and copies Elevation into the Elevation part property. Only after
        /// those writes is m_Dirty cleared, so the dialog counts as unchanged before the views are
        /// refreshed.
        /// </summary>
        public virtual void OnTypeChanged()
        {
            if (this.SelectedType.IsParametricEquipment() || this.SelectedType.IsFabricatedEquipment())
            {
				UIWrapper.RetrieveSettings(SelectedType);
            }

            m_TabEquipment.Tag = null;           
			InitTagRelatedProperties(this.SelectedType);

            // When this lookup yields null, the type has no Elevation part property and nothing is
            // copied.
            PropertyInfo property = this.SelectedType.PartProperties["Elevation"];
            if (property != null)
            {
                // The property holds the elevation as text, produced by ToString on the current
                // Elevation value.
                property.Value = this.SelectedType.Elevation.ToString();
            }

            m_Dirty = false;
            RefreshViews();
        }
        #endregion
        #region Menu click handlers
        /// <summary>
        /// Clicks on the type menu items take no action here.
        /// </summary>
        public void m_TypeMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Comparison for NozzleInfo that orders by PortIndex ascending. The sort in MergeTemplate
        /// uses ParentPortIndex instead. Passing a null nozzle throws NullReferenceException.
        /// </summary>
        private static int compareNozzleIndex(NozzleInfo n1, NozzleInfo n2)
        {
            return n1.PortIndex.CompareTo(n2.PortIndex);
        }
    }
}
