/*
 * Handles part of the equipment dialog for fabricated equipment built from an ordered list of
 * primitives and accessories. It enables the entries of the two add menus, picks an insert
 * position, inserts a copy of the chosen primitive, and fills its parameters from the neighbour
 * its outlets connect to. It also owner-draws the tabs, grows and shrinks the form for the
 * validation warning panel, and runs the Apply and OK checks and the tag-assignment dialog in the
 * property grids. SelectedType.Categories and the items of m_EquPrimitiveList are kept parallel,
 * index for index. m_Primitives is reloaded by both add buttons before their menus open, and the
 * menu item handlers then look names up in it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;
using Autodesk.ProcessPower.PnPCommonMgd;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;

using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using PnP3dEquRes = Autodesk.ProcessPower.PnP3dEquipmentUI.Properties.Resources;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    #region EquBaseDlg class

    /// <summary>
    /// Base class for the equipment dialog classes
    /// </summary>
    public partial class EquBaseDlg : Form
    {
        #region Dialog Initialization

        /// <summary>
        /// Enables or disables each accessory menu entry according to the selected list item, then
        /// opens the menu. Menu items are matched to accessory categories by a running index, so
        /// the menu must list exactly the accessories of m_Primitives, in the same order.
        /// </summary>
        private void m_EquPrimitiveAccessory_Click(object sender, EventArgs e)
        {
            int pos = m_EquPrimitiveList.SelectedIndex;
            if (pos < 0)
            {
                // With nothing selected, the rules below are judged against the first item in the
                // list.
                pos = 0;
            }
            EquipmentType eqType = SelectedType;
            var selectedPrimitive = eqType.Categories[pos];
            // A selected item with a single outlet drives the stiffening ring, skirt and leg rules
            // below.
            int numberOfOutlets = selectedPrimitive.NumberOfOutlets;
            m_Primitives = EquipmentPrimitives.GetPrimitives();
            // Counts only accessory categories, so it stays in step with the accessory menu's
            // items.
            var index = 0;
            foreach (CategoryInfo categoryInf in m_Primitives.Values)
            {
                if (IsEquipmentAccessoryName(categoryInf.Name))
                {
                    // True only when the selected item is the first in the list and has one
                    // outlet.
                    bool bIsHeadOfList = (numberOfOutlets == 1) && (pos == 0);
                    // A stiffening ring is never offered next to a one-outlet item, wherever that
                    // item sits.
                    if (categoryInf.Name == PNP3D_EQ_ACC_STIFFENINGRING && (numberOfOutlets == 1))
                    {
                        m_EquPrimitivesAccessoryMenu.Items[index].Enabled = false;
                        index++;
                        continue;
                    }
                    // Skirt and leg are refused only when the one-outlet item is at the head of
                    // the list.
                    if (bIsHeadOfList && (categoryInf.Name == PNP3D_EQ_ACC_SKIRT || categoryInf.Name == PNP3D_EQ_ACC_LEG))
                    {
                        m_EquPrimitivesAccessoryMenu.Items[index].Enabled = false;
                        index++;
                        continue;
                    }
                    // Horizontal equipment offers only the accessories that
                    // IsAllowedForHorizontalEqupipment accepts. Other equipment offers everything
                    // except the saddle, which is handled by the next test.
                    if (eqType.IsHorizontalEquipment() &&
                        !IsAllowedForHorizontalEqupipment(categoryInf.Name))
                    {
                        m_EquPrimitivesAccessoryMenu.Items[index].Enabled = false;
                        index++;
                        continue;
                    }
                    if (!eqType.IsHorizontalEquipment() && categoryInf.Name == PNP3D_EQ_ACC_SADDLE)
                    {
                        m_EquPrimitivesAccessoryMenu.Items[index].Enabled = false;
                        index++;
                        continue;
                    }
                    // Any accessory that passes all four tests is enabled again, which undoes a
                    // state left from an earlier opening of the menu.
                    m_EquPrimitivesAccessoryMenu.Items[index].Enabled = true;
                    index++;
                } 
            }
            // The menu opens at the button's top-left corner.
            m_EquPrimitivesAccessoryMenu.Show(m_EquPrimitiveAccessory, new Point(0, 0));
            BringToFront();
        }

        /// <summary>
        /// Enables each primitive menu entry only if calcAddAt finds a valid place for it, then
        /// opens the menu. Accessories and names for which NeedsHideHead is true are skipped, so
        /// the running index must match the order of the menu items.
        /// </summary>
        private void m_EquPrimitiveAdd_Click(object sender, EventArgs e)
        {
           
            m_Primitives = EquipmentPrimitives.GetPrimitives();
            int index = 0;
            foreach (CategoryInfo categoryInf in m_Primitives.Values)
            {
                if (!IsEquipmentAccessoryName(categoryInf.Name) && !NeedsHideHead(categoryInf.Name))
                {
                    var info = calcAddAt(categoryInf.Name);
                    // calcAddAt returns -1 when there is no position left, and that disables the
                    // entry.
                    m_EquPrimitivesMenu.Items[index].Enabled = info >= 0;
                    index++;
                }
            }
            m_EquPrimitivesMenu.Show(m_EquPrimitiveAdd, new Point(0, 0));
            BringToFront();
        }

        /// <summary>
        /// Returns the index at which the named primitive would be inserted into
        /// SelectedType.Categories, or -1 if there is none. It reads m_Primitives, so that must
        /// already hold the name. If nothing is selected, it selects the first list item as a side
        /// effect.
        /// </summary>
        public int calcAddAt(string name)
        {
            var info = SelectedType;
            CategoryInfo newPrimitive = m_Primitives[name];
            
            int count = info.Categories.Count;
            // An empty list always accepts the new item at index 0.
            if (count == 0) { return 0; }

            var Add = newPrimitive.NumberOfOutlets;
            if (m_EquPrimitiveList.SelectedIndex < 0)
            {
                m_EquPrimitiveList.SelectedIndex = 0;
            }
            // The default position is just after the selected item. Accessories are always placed
            // there without further checks.
            var pos = m_EquPrimitiveList.SelectedIndex + 1;
            if (IsEquipmentAccessoryName(name))
            {
                return pos;
            }
            // Moves forward past positions flagged true in CurrentPrimitiveListMark, stopping at
            // the first unflagged one or at count.
            for (; pos < count; pos++)
            {
                if (!CurrentPrimitiveListMark[pos])
                {
                    break;
                }
            }
            // A one-outlet primitive cannot go in the middle, so it is moved to the end. For
            // example, with count 3 and pos 2, pos becomes 3.
            if (Add == 1 && pos > 0 && pos < count)
            {
                pos = count;
            }
            
            // Finds the last position not flagged in CurrentPrimitiveListMark. The result is -1 if
            // every position is flagged.
            var tmpPos = count - 1;
            for (; tmpPos >= 0; tmpPos--)
            {
                if (!CurrentPrimitiveListMark[tmpPos])
                {
                    break;
                }
            }

            // These end checks run only when that last unflagged item is past index 0.
            if (tmpPos > 0)
            {
                // If the tail already ends in a one-outlet item, the new item is tried at the
                // head. For example, with [A(1 outlet), B(2), C(1)] and pos 3, pos becomes 0.
                if (pos == count && info.Categories[tmpPos].NumberOfOutlets == 1)
                {
                    pos = 0;
                }
                // If the head also has one outlet, both ends are closed and -1 is returned. In the
                // example above, A has one outlet, so -1 is returned.
                if (pos == 0 && info.Categories[0].NumberOfOutlets == 1)
                {
                    return -1;
                }
            }

            return pos;
        }

        /// <summary>
        /// Returns true only when the "UPDOWN_" parameter reads exactly "1". If reading it throws,
        /// the exception is swallowed and the result is false.
        /// </summary>
        private bool getUpdownValue(ParameterList par)
        {
            string upDnValue = "";
            try
            {
                upDnValue = par["UPDOWN_"].Value;
            }
            catch { }
            return upDnValue == "1";
        }

        /// <summary>
        /// Finds the list item and outlet that outlet outletId of the item at curPos connects to.
        /// curPos is the position after insertion, so the new item is already in the list. With
        /// bWithAccessory false, accessories are stepped over when looking for the neighbour. Any
        /// exception is swallowed, and the outputs keep whatever was assigned, which is null and 0
        /// if nothing was.
        /// </summary>
        private void getNeighborPrimitive(CategoryInfo newPrimitive, int curPos, int outletId, bool bWithAccessory, out CategoryInfo neighborPrimitive, out int neighborOutletId)
        {
            EquipmentType eqType = this.SelectedType;
            neighborPrimitive = null;
            neighborOutletId = 0;
            try
            {
                // A one-outlet item at the head takes the item after it as its neighbour. Anywhere
                // else, it takes the item before it.
                if (newPrimitive.NumberOfOutlets == 1)
                {
                    if (curPos == 0)
                    {
                        // A lone head item gets no neighbour, so the output stays null.
                        if (eqType.Categories.Count > 1)
                        {
                            int index = curPos + 1;
                            // If no non-accessory item follows, index stays at curPos + 1 even if
                            // that is an accessory.
                            if (bWithAccessory.Equals(false))
                            {
                                for (int i = index; i < eqType.Categories.Count; i++)
                                {
                                    if (!IsEquipmentAccessoryName(eqType.Categories[i].Name))
                                    {
                                        index = i;
                                        break;
                                    }
                                }
                            }

                            neighborPrimitive = eqType.Categories[index];
                            // The neighbour's outlet 1 is chosen, or outlet 0 if its UPDOWN_ flag
                            // is set.
                            neighborOutletId = (getUpdownValue(neighborPrimitive.Parameters)) ? 0 : 1;
                        }
                    }
                    else
                    {
                        int index = curPos - 1;
                        if (bWithAccessory.Equals(false))
                        {
                            for (int i = index; i >= 0; i--)
                            {
                                if (!IsEquipmentAccessoryName(eqType.Categories[i].Name))
                                {
                                    index = i;
                                    break;
                                }
                            }
                        }
                        neighborPrimitive = eqType.Categories[index];
                        // The neighbour's outlet 0 is chosen, or outlet 1 if its UPDOWN_ flag is
                        // set.
                        neighborOutletId = (getUpdownValue(neighborPrimitive.Parameters)) ? 1 : 0;
                    }
                }
                else
                {
                    // For multi-outlet items, outlet 0 faces the next list item and outlet 1 faces
                    // the previous one.
                    int pos = (outletId == 0) ? (curPos + 1) : (curPos - 1);
                    if (outletId == 1 && bWithAccessory.Equals(false))
                    {
                        for (int i = pos; i >= 0; i--)
                        {
                            if (!IsEquipmentAccessoryName(eqType.Categories[i].Name))
                            {
                                pos = i;
                                break;
                            }
                        }
                    }

                    if (outletId == 0 && bWithAccessory.Equals(false))
                    {
                        for (int i = pos; i <= eqType.Categories.Count; i++)
                        {
                            if (!IsEquipmentAccessoryName(eqType.Categories[i].Name))
                            {
                                pos = i;
                                break;
                            }
                        }
                    }
                    // A neighbour outside the list leaves the output null. This happens, for
                    // example, for outlet 1 of the head item, where pos is -1.
                    if (pos >= 0 && pos < eqType.Categories.Count)
                    {
                        neighborPrimitive = eqType.Categories[pos];
                        // A following neighbour connects through its last outlet, and a preceding
                        // one through outlet 0. For example, a two-outlet neighbour after the new
                        // item gives outlet 1.
                        if (curPos < pos)
                        {
                            neighborOutletId = neighborPrimitive.NumberOfOutlets - 1;
                        }
                        else
                        {
                            neighborOutletId = 0;
                        }
                        // A set UPDOWN_ flag swaps the neighbour's outlet between 0 and its last
                        // outlet. In the example above, 1 becomes 0.
                        if (getUpdownValue(neighborPrimitive.Parameters))
                        {
                            neighborOutletId = (neighborOutletId == 0) ? (neighborPrimitive.NumberOfOutlets - 1) : 0;
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Inserts a copy of the named primitive at the position from calcAddAt and returns that
        /// position, or -1 with nothing changed. The primitive menu passes bWithAccessory false, so
        /// parameters are matched against the nearest non-accessory neighbour. The accessory menu
        /// keeps the default true, so an accessory may be the neighbour.
        /// </summary>
        public int addPrimitive(string name, bool bWithAccessory = true)
        {
            var info = this.SelectedType;
            CategoryInfo newPrimitive = m_Primitives[name];
            var newCatParameters = newPrimitive.Parameters;
            int pos = calcAddAt(name);
            if (pos >= 0)
            {
                // Tooltips are initialised on the m_Primitives entry before it is copied.
                newPrimitive.InitTooltips();
                CategoryInfo newPrim = new CategoryInfo(newPrimitive);

                if (IsEquipmentAccessoryName(newPrim.Name))
                {
                    // Accessories get their default values. Other primitives have their parameters
                    // scaled from millimetres to the equipment's unit.
                    setAccessoryDefaultValues(newPrim);
                }
                else
                {
                    double nomDiamScale = NominalDiameter.GetScale(Units.Mm,
                       (Units)info.EUnit);
                    newPrim.Parameters.Scale(nomDiamScale);
                }
                // Inserting at the same index in both collections keeps the list box parallel to
                // Categories.
                info.Categories.Insert(pos, newPrim);
                m_EquPrimitiveList.Items.Insert(pos, newPrim);
                // Each outlet of the new item is matched to its own neighbour in turn.
                for (int outletId = 0; outletId < newPrim.NumberOfOutlets; outletId++)
                {
                    if (pos < info.Categories.Count - 1)
                    {
                        // Looks only at the run of accessories directly after the new item and
                        // stops at the first non-accessory.
                        for (int i = pos + 1; i < info.Categories.Count; i++)
                        {
                            CategoryInfo nextPri = info.Categories[i];
                            if (!IsEquipmentAccessoryName(nextPri.Name))
                                break;
                            // A new body flange placed before an existing body flange takes clones
                            // of that flange's parameters, replacing its own.
                            if (newPrim.Name == PNP3D_EQ_ACC_BODYFLANGE && nextPri.Name == PNP3D_EQ_ACC_BODYFLANGE)
                            {
                                newPrim.Parameters.Clear();

                                foreach (ParameterInfo param in nextPri.Parameters)
                                {
                                    newPrim.Parameters.Add(param.Clone() as ParameterInfo);
                                }
                            }
                        }
                    }

                    CategoryInfo neighborPrimitive;
                    int neighborOutletId;
                    getNeighborPrimitive(newPrim, pos, outletId, bWithAccessory, out neighborPrimitive, out neighborOutletId);

                    if (neighborPrimitive != null)
                    {
                        List<string> newPrimitiveOutletInfos = new List<string>();
                        List<string> neighborOutletInfos = new List<string>();

                        // The outlet descriptions of both sides go to matchParameters. That call
                        // fills paramPairs, mapping a parameter name of the new item to the
                        // neighbour's parameter whose value it copies.
                        UIWrapper.GetOutletInfo(newPrim.Name, outletId, newPrimitiveOutletInfos);
                        UIWrapper.GetOutletInfo(neighborPrimitive.Name, neighborOutletId, neighborOutletInfos);

                        SortedList<string, string> paramPairs = new SortedList<string, string>();
                        matchParameters(newPrimitiveOutletInfos, neighborOutletInfos, ref paramPairs);

                        foreach (var pair in paramPairs)
                        {
                            newPrim.Parameters[pair.Key].Value = neighborPrimitive.Parameters[pair.Value].Value;
                        }
                        // Each accessory type then adjusts its own parameters from the neighbour.
                        // Other primitives keep just the copied values.
                        if (newPrim.Name == PNP3D_EQ_ACC_BODYFLANGE)
                        {
                            updateBodyFlangeParameter(newPrim, neighborPrimitive, true, true);
                        }
                        else if (newPrim.Name == PNP3D_EQ_ACC_STIFFENINGRING)
                        {
                            updateStiffRingParameter(newPrim, neighborPrimitive, true, true);
                        }
                        else if (newPrim.Name == PNP3D_EQ_ACC_SKIRT)
                        {
                            updateSkirtParameter(newPrim, neighborPrimitive, true);
                        }
                        else if (newPrim.Name == PNP3D_EQ_ACC_LUG)
                        {
                            updateLugParameters(newPrim, neighborPrimitive, true);
                        }
                        else if (newPrim.Name == PNP3D_EQ_ACC_PLATFORM)
                        {
                            updateParameterD(newPrim, neighborPrimitive);
                        }
                        else if (newPrim.Name == PNP3D_EQ_ACC_SADDLE)
                        {
                            updateSaddleParameters(newPrim, neighborPrimitive, true);
                        }
                        else if (newPrim.Name == PNP3D_EQ_ACC_LEG)
                        {
                            updateLegParameters(newPrim, neighborPrimitive, true);
                        }
                    }
                }
                // SetButtonStatus runs after the dirty flag is set, so the button states reflect
                // the change.
                m_Dirty = true;
                SetButtonStatus();
            }
            return pos;
        }

        private void m_EquPrimitivesMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The clicked item's Name is used as the key into m_Primitives, so menu item names
            // must equal category names. The new item is then selected.
            int pos = addPrimitive(e.ClickedItem.Name, false);
            if (pos >= 0)
            {
                m_EquPrimitiveList.SelectedIndex = pos;
            }
        }

        private void m_EquPrimitivesAccessoryMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Uses the default bWithAccessory true, so an accessory's neighbour may itself be an
            // accessory.
            int pos = addPrimitive(e.ClickedItem.Name);
            if (pos >= 0)
            {
                m_EquPrimitiveList.SelectedIndex = pos;
            }
        }
        /// <summary>
        /// Owner-draws each tab in the current palette theme's colours. Every call also repaints
        /// the strip to the right of the tabs.
        /// </summary>
        private void m_Tabs_DrawItem(object sender, DrawItemEventArgs e)
        {
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
            System.Windows.Forms.TabControl tabs = sender as System.Windows.Forms.TabControl;
            if (tabs != null)
            {
                using (Brush backBrush = new SolidBrush(theme.MenuBackgroundColor.FromMediaColor()))
                {
                    int offset = 2;
                    // Assumes every tab is as wide as the one being drawn. For example, with
                    // bounds X 2, width 80, 3 tabs and a client width of 400, the fill starts at
                    // 240 and is 162 wide.
                    Rectangle rect = new Rectangle(e.Bounds.Location.X + e.Bounds.Size.Width * tabs.TabPages.Count - offset, 0,
                        (tabs.ClientRectangle.Width - (e.Bounds.Size.Width * tabs.TabPages.Count)) + offset, e.Bounds.Size.Height);
                    e.Graphics.FillRectangle(backBrush, rect);

                }

                TabPage tab = tabs.TabPages[e.Index];

                using (Brush selectedColorBrush = new SolidBrush(theme.PaletteTabActiveTopColor.FromMediaColor()))
                using (Brush inactiveColorBrush = new SolidBrush(theme.PaletteTabInactiveColor.FromMediaColor()))
                using (Brush selectedTextBrush = new SolidBrush(theme.ControlTextColor.FromMediaColor()))
                using (Brush inactiveTextBrush = new SolidBrush(theme.ControlInactiveTextColor.FromMediaColor()))
                using (StringFormat sf = new StringFormat
                {
                    Alignment = StringAlignment.Center,
                    LineAlignment = StringAlignment.Center
                })
                {
                    // The tab's own rectangle, which is then shrunk by one pixel on each side for
                    // tabs that are not selected.
                    Rectangle rect = new Rectangle(e.Bounds.Location, e.Bounds.Size);

                    //Slightly reduce the inactive tab selection area if not selected
                    if (e.Index != tabs.SelectedIndex)
                    {
                        rect.Offset(1, 1);
                        rect.Inflate(-1, -1);
                    }

                    //Indicate if tab has restriction to save option
                    if (tab.Tag != null)
                    {
                        // The text is measured with the same centred format used to draw it, so
                        // the red frame is centred on the label.
                        SizeF textSize = e.Graphics.MeasureString(tab.Text, tab.Font, rect.Size, sf);

                        using (Pen pen = new Pen(Brushes.Red))
                        {
                            Rectangle bounds = new Rectangle(
                                (int)(rect.Left + ((rect.Width - textSize.Width) / 2f)),
                                (int)(rect.Top + ((rect.Height - textSize.Height) / 2f)),
                                (int)textSize.Width,
                                (int)textSize.Height);
                            e.Graphics.DrawRectangle(pen, bounds);
                        }
                    }

                    //Background
                    if (e.State == DrawItemState.Selected)
                    {
                        // This branch is taken only when the state equals Selected exactly. Any
                        // other state value gets the inactive colours.
                        e.Graphics.FillRectangle(selectedColorBrush, rect);
                        e.Graphics.DrawString(tab.Text, tab.Font, selectedTextBrush, rect, sf);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(inactiveColorBrush, rect);
                        e.Graphics.DrawString(tab.Text, tab.Font, inactiveTextBrush, rect, sf);
                    }

                }
            }

        }
        #endregion Dialog Initialization

        #region Validation Warning

        /// <summary>
        /// Opens the warning panel once and then rebuilds the error text on every call.
        /// m_WarningPanelShown ensures the height and minimum size grow only once, matching the
        /// single shrink in HideWarning.
        /// </summary>
        public void ShowWarning()
        {
            if (!m_WarningPanelShown)
            {
                m_MainTableLayout.RowStyles[1].Height = m_WarningPanel.Height;
                m_WarningPanelShown = true;
                m_WarningPanel.Visible = true;
                // The height is raised before the minimum size. Raising the minimum first could
                // enlarge the form and then have the panel height added a second time.
                this.Height += m_WarningPanel.Height;
                this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + m_WarningPanel.Height);
                // The warning is also written to the active document's command line, but only when
                // the panel first opens.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                    Environment.NewLine + PnP3dEquipmentUI.Properties.Resources.IDS_MSG_PARAMETERWARNING + Environment.NewLine);
            }

            m_ErrorText.Text = PnP3dEquipmentUI.Properties.Resources.IDS_MSG_PARAMETERWARNING + Environment.NewLine;
            // One line is added for each nozzle whose Tag is true, and Tag is used here as the
            // invalid-parameter flag.
            foreach (NozzleInfo nozzle in this.SelectedType.Nozzles)
            {
                if (nozzle.Tag)
                {
                    string sText = String.Format(PnP3dEquipmentUI.Properties.Resources.IDS_MSG_NZLINVALIDPARAMETER, nozzle.DisplayName);
                    m_ErrorText.Text += sText + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Always clears m_CheckErrors and m_HasErrors. Only when the panel is showing does it
        /// clear the error markers and shrink the form back.
        /// </summary>
        public void HideWarning()
        {
            m_CheckErrors = m_HasErrors = false;
            if (m_WarningPanelShown)
            {
                // Resets every error marker set for validation: the equipment tab, the parameter
                // rows, the nozzles and the primitive list items.
                m_TabEquipment.Tag = null;
                foreach (DataGridViewRow row in m_EquParameters.Rows)
                {
                    row.Tag = null;
                }
                if (this.SelectedType != null)
                {
                    foreach (var item in this.SelectedType.Nozzles)
                    {
                        item.Tag = false;
                    }
                }
                // Every list item is cast as CategoryInfo, so the list must hold only CategoryInfo
                // objects.
                foreach (var item in m_EquPrimitiveList.Items)
                {
                    (item as CategoryInfo).Tag = false;
                }
                m_WarningPanel.Visible = false;
                m_WarningPanelShown = false;
                m_MainTableLayout.RowStyles[1].Height = 0;
                // The minimum size is lowered before the height, so the old minimum does not hold
                // the smaller height back.
                this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height - m_WarningPanel.Height);
                this.Height -= m_WarningPanel.Height;
            }
        }

        #endregion Validation Warning

        #region Event Handlers

        /// <summary>
        /// Empty here. Derived dialogs override it, and help requests are routed to it as well.
        /// </summary>
        protected virtual void m_BtnHelp_Click(object sender, EventArgs e)
        {

        }

        private void EquBaseDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            m_BtnHelp_Click(m_BtnHelp, new EventArgs());
        }

        /// <summary>
        /// Validates, and if there are no errors, applies the changes while keeping the dialog
        /// open. The primitive selection is restored afterwards, and the warning panel is shown or
        /// hidden to match the result.
        /// </summary>
        private void m_BtnApply_Click(object sender, EventArgs e)
        {
            EquipmentType eqType = this.SelectedType;
            int SelectedPos = m_EquPrimitiveList.SelectedIndex;

            // m_CheckErrors is set before RefreshViews, and m_HasErrors is read right after it. It
            // stays true when errors remain.
            m_CheckErrors = true;
            RefreshViews();
            if (!m_HasErrors)
            {
                m_CheckErrors = false;
                // The tag is read before applyChanges, so checkTag compares the current equipment
                // against the tag it had before the apply.
                string equiptag = this.SelectedType.EquipmentTag;
                UIWrapper.applyChanges(true);
                if (P3dTagInvokeUtil.checkTag(UIWrapper.CurrentEquipmentId, equiptag))
                {
                    RefreshEquPartProperties(this.SelectedType);    //Call after checkTag just for get new equiptag in case there is no save or the save is false
                }
                m_EquPrimitiveList.SelectedIndex = SelectedPos;
                // A successful apply clears the dirty flag and disables the Apply button.
                m_BtnModApply.Enabled = m_Dirty = false;
            }
            // For fabricated equipment, the list selection is set again and its parameter set
            // reloaded, whether or not the apply succeeded.
            if (eqType.IsFabricatedEquipment() && (SelectedPos >= 0))
            {
                m_EquPrimitiveList.SelectedIndex = SelectedPos;
                changeParameterSet(eqType.Categories[m_EquPrimitiveList.SelectedIndex]);
            }
            if (m_HasErrors)
            {
                ShowWarning();
            }
            else
            {
                HideWarning();
            }
            this.Refresh();
        }

        /// <summary>
        /// Runs the same validation as Apply. With no errors, it sets the OK result and closes, and
        /// FormClosing then hides the warning. Otherwise the dialog stays open with the warning
        /// shown.
        /// </summary>
        private void m_BtnOK_Click(object sender, EventArgs e)
        {
            EquipmentType eqType = this.SelectedType;
            int SelectedPos = m_EquPrimitiveList.SelectedIndex;

            m_CheckErrors = true;
            RefreshViews();
            // This happens before the result is checked, so the selected primitive's parameters
            // are shown again either way.
            if (eqType.IsFabricatedEquipment() && (SelectedPos >= 0))
            {
                m_EquPrimitiveList.SelectedIndex = SelectedPos;
                changeParameterSet(eqType.Categories[m_EquPrimitiveList.SelectedIndex]);
            }
            if (!m_HasErrors)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                m_CheckErrors = false;
                m_Dirty = false;
                this.Close();
            }
            if (m_HasErrors)
            {
                ShowWarning();
                this.Refresh();
            }
        }

        /// <summary>
        /// Arms the tag dialog when the mouse goes down on a cell whose Tag is a PropertyInfo named
        /// "Tag", and disarms it for any other cell.
        /// </summary>
        private void m_Properties_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView == null)
            {
                return;
            }

            PropertyInfo pInfo = dataGridView[e.ColumnIndex, e.RowIndex].Tag as PropertyInfo;

            if (pInfo != null && 
                pInfo.Name.Equals("Tag"))
            {
                m_bEnableATD = true;
            }
            else
            {
                m_bEnableATD = false;
            }
        }

        /// <summary>
        /// Returns true for any cell whose property is "Tag", so the caller cancels the normal
        /// edit. The assignment dialog opens only if a mouse-down armed m_bEnableATD. It returns
        /// false while refreshing, on a row header or title row, and in the first column.
        /// </summary>
        private bool TryInvokeTagDialog(object sender, int RowIndex, int ColumnIndex, string partType, PropertyList partProps, StringCollection existingTags)
        {
            if (isRefreshing ||                             //If refreshing
                RowIndex < 0 ||                             //If mouse is on a property title (e.g. General)
                ColumnIndex <= 0)                           //If mouse is on the first column on the left 
            {
                return false;
            }

            DataGridView dataGridView = sender as DataGridView;
            DataGridViewCell cell = dataGridView.Rows[RowIndex].Cells[ColumnIndex];
            PropertyInfo property = cell.Tag as PropertyInfo;

            if (property != null &&
                property.Name.Equals("Tag"))
            {
                if (m_bEnableATD)
                {
                    string oldTagString = property.Value;
                    string newTagString = String.Empty;

                    // The cell and the property take the new tag only when the dialog reports
                    // success. The form is marked dirty only if the text actually changed.
                    if (P3dTagInvokeUtil.acppAssignPlantTag(partType, partProps, oldTagString, ref newTagString, existingTags))
                    {
                        if (oldTagString != newTagString)
                        {
                            SetDirty();
                        }

                        cell.Value = property.Value = newTagString;
                    }
                    dataGridView.ClearSelection();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels editing of a tag cell and clears the other grid's selection. m_bEnableATD is
        /// always reset here, so the dialog opens only for an edit that began with a mouse-down.
        /// </summary>
        private void m_EquPartProperties_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (TryInvokeTagDialog(sender, e.RowIndex, e.ColumnIndex, SelectedType.PartType, SelectedType.PartProperties, null))
            {
                m_DatProperties.ClearSelection();
                e.Cancel = true;
            }
            m_bEnableATD = false;
        }

        /// <summary>
        /// Passes the SelectedType part type and properties and null existing tags, the same as the
        /// equipment grid does.
        /// </summary>
        private void m_DatProperties_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (TryInvokeTagDialog(sender, e.RowIndex, e.ColumnIndex, SelectedType.PartType, SelectedType.PartProperties, null))
            {
                m_EquPartProperties.ClearSelection();
                e.Cancel = true;
            }
            m_bEnableATD = false;
        }

        /// <summary>
        /// Unlike the handler for the equipment grid, this one only arms the tag dialog and never
        /// disarms it. Disarming is left to the begin-edit handlers.
        /// </summary>
        private void m_DatProperties_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dataGridView = sender as DataGridView;
            if (dataGridView == null)
            {
                return;
            }

            PropertyInfo pInfo = dataGridView[e.ColumnIndex, e.RowIndex].Tag as PropertyInfo;

            if (pInfo != null &&
                pInfo.Name.Equals("Tag"))
            {
                m_bEnableATD = true;
            }
        }
        /// <summary>
        /// Derived dialogs can replace this. The base version hands the equipment type to the
        /// UIWrapper equipment helper.
        /// </summary>
        protected virtual void InitTagRelatedProperties(EquipmentType EquType)
        {
            UIWrapper.m_EquipmentHelper.InitTagRelatedProperties(EquType);
        }

        /// <summary>
        /// Hiding the warning on close shrinks the form back and clears the validation flags and
        /// markers.
        /// </summary>
        private void EquBaseDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.HideWarning();
        }

        #endregion Event Handlers
    }
    #endregion
}
