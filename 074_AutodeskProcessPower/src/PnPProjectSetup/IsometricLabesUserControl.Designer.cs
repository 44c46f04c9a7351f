using System;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.ProjectManagerUI;
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class IsometricLabesUserControl : UserControl
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void checkBox_CutPiece_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cbCutPiece = checkBox_CutPiece;
            bool bEnabled = cbCutPiece.Checked;
            this.checkBox_Cut_ShowInIsoPlane.Enabled = bEnabled;
            if (bEnabled)
            {
                CheckXEnclosureCheckBox(this.checkBox_Cut_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsEnclosureType);
            }
            else
            {
                checkBox_Cut_XEnclosure.Enabled = false;
            }
            this.label_Cut_EnclosureType.Enabled = bEnabled;
            this.comboBox_Cut_EnclosureType.Enabled = bEnabled;
            this.label_Cut_Numbering.Enabled = bEnabled;
            this.comboBox_Cut_Numbering.Enabled = bEnabled;
            this.label_Cut_LeaderLine.Enabled = bEnabled;
            this.comboBox_Cut_LeaderLineStyles.Enabled = bEnabled;
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.EnableCutPieceAnnotations = bEnabled;
        }

        private void checkBox_Spools_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cbSpools = checkBox_Spools;
            bool bEnabled = cbSpools.Checked;
            this.checkBox_Spool_ShowInIsoPlane.Enabled = bEnabled;
            if (bEnabled)
            {
                CheckXEnclosureCheckBox(this.checkBox_Spool_XEnclosure, PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsEnclosureType);
            }
            else
            {
                checkBox_Spool_XEnclosure.Enabled = false;
            }
            this.label_Spool_EnclosureType.Enabled = bEnabled;
            this.comboBox_Spool_EnclosureType.Enabled = bEnabled;
            this.label_Spool_LeaderLine.Enabled = bEnabled;
            this.comboBox_Spool_LeaderLineStyles.Enabled = bEnabled;
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.EnableSpoolAnnotations = bEnabled;
        }

        private void checkBox_BOM_ShowInIsoPlane_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneBOM = checkBox_BOM_ShowInIsoPlane.Checked;
        }

        private void checkBox_Spool_ShowInIsoPlane_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneSpool = checkBox_Spool_ShowInIsoPlane.Checked;
        }

        private void checkBox_Cut_ShowInIsoPlane_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneCutPiece = checkBox_Cut_ShowInIsoPlane.Checked;
        }

        private void checkBox_Weld_ShowInIsoPlane_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneWeld = checkBox_Weld_ShowInIsoPlane.Checked;
        }

        private void checkBox_Valve_CV_ShowIsIsoPlane_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneControlValve = checkBox_Valve_CV_ShowIsIsoPlane.Checked;
        }

        private void checkBox_Valve_NCV_ShowIsIsoPlane_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;
            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowInIsoPlaneNonControlValve = checkBox_Valve_NCV_ShowIsIsoPlane.Checked;
        }

        private void textBox_BOM_FGB_Validated(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            string fPrefix = textBox_BOM_F.Text;
            string gPrefix = textBox_BOM_G.Text;
            string bPrefix = textBox_BOM_B.Text;

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SetFlangedPrefixesOnBOMAnnotation(fPrefix, gPrefix, bPrefix);
        }

        private void button_NewIsoStyle_Click(object sender, EventArgs e)
        {
            ProjectManagerUI.ProjectSetup.PnP3dUtils.TaskDialogResult bSave = ProjectManagerUI.ProjectSetup.PnP3dUtils.SaveChangesToIsoStyleTaskDlg();
            if (bSave == ProjectManagerUI.ProjectSetup.PnP3dUtils.TaskDialogResult.OK)
            {
                //create a dialog to capture the new iso type
                CreateNewIsoType createNewIsoTypeCap = new CreateNewIsoType();
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, createNewIsoTypeCap) == DialogResult.OK)
                {
                    PnP3dIsoUI.PnPIsoSettingsAccess.Load(createNewIsoTypeCap.GetNewIsoType());
                    InitIsoTypeComboBox();
                    comboBox_IsoStyle.Text = PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
                }
            }
        }

        
        /// <summary>
        /// Change the background color if the item is selected and then use the base draw function.
        /// </summary>
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox cBox = sender as ComboBox;
            if (cBox != null)
            {
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    //convert bounds to edit field bounds
                    Rectangle rect = new Rectangle(0, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
                    Pen border = new Pen(Color.Blue);
                    e.Graphics.DrawRectangle(border, rect);

                    System.Drawing.Point pt = System.Windows.Forms.Control.MousePosition;
                    System.Drawing.Point ptClient = cBox.PointToClient(pt);

                    if (m_Tooltip.Active)
                        m_Tooltip.Show(cBox.Items[e.Index].ToString(), cBox, ptClient.X + 20, ptClient.Y);
                }
                else
                {
                    SolidBrush sb = new SolidBrush(Color.White);
                    e.Graphics.FillRectangle(sb, e.Bounds);
                }
            }
        }

        /// <summary>
        /// Method to draw the layout image next to list item in combobox.
        /// </summary>
        /// <param name="e">Draw item event.</param>
        /// <param name="img">Layout image.</param>
        private static void DrawImage(DrawItemEventArgs e, Image img)
        {
            if (img != null)
            {
                e.Graphics.DrawImage(img, new Rectangle(1, e.Bounds.Y + 1, 44, 32));
            }
        }

        /// <summary>
        /// Event handler to add images to combo box items.
        /// </summary>
        private void LeaderComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            comboBox_DrawItem(sender, e);
            Image img = null;

            switch (e.Index)
            {
                case 0:
                    img = LocalResources.line_w;
                    break;

                case 1:
                    img = LocalResources.arrow_w;
                    break;

                case 2:
                    img = LocalResources.off_w;
                    break;
            }
            DrawImage(e, img);
        }

        /// <summary>
        /// Event handler to add images to combo box items.
        /// </summary>
        private void EnclosureComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            comboBox_DrawItem(sender, e);
            Image img = null;

            ComboBox cb = sender as ComboBox;
            if (cb == null) return;

            if (cb.Tag != null && cb.Tag.ToString().Equals("Welds") && e.Index >= (cb.Items.Count - 2))
            {
                if (e.Index.Equals(cb.Items.Count - 1))
                {
                    img = LocalResources.off_w;
                }
                if (e.Index.Equals(cb.Items.Count - 2))
                {
                    img = LocalResources.ne;
                }
            }
            else
            {
                if (e.Index.Equals(cb.Items.Count - 1))
                {
                    img = LocalResources.ne;
                }
                else
                {
                    switch (e.Index)
                    {
                        case 0:
                            img = LocalResources.circle_w;
                            break;
                        case 1:
                            img = LocalResources.diamond_w;
                            break;
                        case 2:
                            img = LocalResources.hex_w;
                            break;
                        case 3:
                            img = LocalResources.rect_w;
                            break;
                        case 4:
                            img = LocalResources.oval_w;
                            break;
                        case 5:
                            img = LocalResources.bracket_w;
                            break;
                        case 6:
                            img = LocalResources.angle_w;
                            break;
                        case 7:
                            img = LocalResources.paren_w;
                            break;
                    }
                }
            }
            DrawImage(e, img);
        }

        /// <summary>
        /// Event handler to add images to combo box items.
        /// </summary>
        private void ValveComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            comboBox_DrawItem(sender, e);
            Image img = null;

            switch (e.Index)
            {
                case 0:
                    img = LocalResources.valves_circle_leader_w;
                    break;

                case 1:
                    img = LocalResources.valves_square_leader_w;
                    break;

                case 2:
                    img = LocalResources.valves_txt_leader_w;
                    break;

                case 3:
                    img = LocalResources.valves_txt_w;
                    break;

                case 4:
                    img = LocalResources.off_w;
                    break;
            }
            DrawImage(e, img);
        }

        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox cBox = sender as ComboBox;
            if (cBox != null)
            {
                m_Tooltip.Hide(cBox);
                m_Tooltip.Active = false;
            }
        }

        private void comboBox_DropDown(object sender, EventArgs e)
        {
            m_Tooltip.Active = true;
        }

        private void txtSymbolScale_Leave(object sender, EventArgs e)
        {
            double dScaleFactor = PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.ScaleFactor;
            string txt = m_tbAnnoText.Text;
            if (TryParseDoubleAndFraction(txt, out dScaleFactor) && dScaleFactor > 0)
            {
                PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.ScaleFactor = dScaleFactor;
            }
            else
            {
                ProjectManagerUI.TaskDialogs.ShowInvalidEntry(null, false);
                m_tbAnnoText.Text = PnP3dIsoUI.PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Annotations.ScaleFactor.ToString();
            }
        }

        /// <summary>
        /// Tries to parse the value as a double or as a fraction or as a decimal combined with a fraction with space seperator
        /// </summary>
        /// <param name="strValue">input string</param>
        /// <param name="value">value if success</param>
        /// <returns>true on success</returns>
        private bool TryParseDoubleAndFraction(string strValue, out double value)
        {
            value = 0.0;
            try
            {
                if (String.IsNullOrEmpty(strValue))
                    return false;
                if (double.TryParse(strValue, out value) && value > 0)
                    return true;

                string strDecimal = string.Empty;
                string strFraction = strValue;
                //get the decimal part, if any
                if (strFraction.Contains(" "))
                {
                    int iIndexSeparator = strFraction.IndexOf(' ');
                    strDecimal = strFraction.Substring(0, iIndexSeparator);
                    strFraction = strFraction.Substring(iIndexSeparator + 1, strFraction.Length - iIndexSeparator - 1);
                }
                string[] values = strFraction.Split(new string[] { "/" }, StringSplitOptions.None);
                double decimalValue = 0.0;
                if (!String.IsNullOrEmpty(strDecimal))
                {
                    if (!double.TryParse(strDecimal, out decimalValue) || decimalValue < 0)
                    {
                        return false;
                    }
                }

                if (values.GetLength(0) == 2)
                {
                    double d1, d2;
                    if (!double.TryParse(values[0], out d1) || !double.TryParse(values[1], out d2))
                    {
                        return false;
                    }
                    value = decimalValue + d1 / d2;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                value = 0.0;
                return false;
            }
        }

        #region X Enclosure handling
        private void checkBox_BOM_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 bomTypeIndex = comboBox_BOM_EnclosureType.SelectedIndex;
            IsoSettingsInteractor.EnclosureTypeUI BomEnclosureType = GetEnclosureTypeFromBOMIndex(bomTypeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.BOMAnnotationsEnclosureType = BomEnclosureType;
        }

        private void CheckXEnclosureCheckBox(CheckBox cb, IsoSettingsInteractor.EnclosureTypeUI enType)
        {
            if (cb == null) return;

            switch (enType)
            {
                case IsoSettingsInteractor.EnclosureTypeUI.Circle:
                case IsoSettingsInteractor.EnclosureTypeUI.Diamond:
                case IsoSettingsInteractor.EnclosureTypeUI.Hexagon:
                case IsoSettingsInteractor.EnclosureTypeUI.Rectangle:
                case IsoSettingsInteractor.EnclosureTypeUI.Oval:
                    cb.Enabled = true;
                    break;
                case IsoSettingsInteractor.EnclosureTypeUI.XCircle:
                case IsoSettingsInteractor.EnclosureTypeUI.XDiamond:
                case IsoSettingsInteractor.EnclosureTypeUI.XHexagon:
                case IsoSettingsInteractor.EnclosureTypeUI.XRectangle:
                case IsoSettingsInteractor.EnclosureTypeUI.XOval:
                    cb.Enabled = true;
                    cb.Checked = true;
                    break;
                default:
                    cb.Enabled = false;
                    break;
            }
        }

        private void CheckValveXEnclosureCheckBox(CheckBox cb, PnP3dIsoUI.IsoSettingsInteractor.EnclosurePlusLeaderTypeUI enType)
        {
            if (cb == null) return;

            switch (enType)
            {
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.Circle:
                    cb.Enabled = true;
                    break;
                case IsoSettingsInteractor.EnclosurePlusLeaderTypeUI.XCircle:
                    cb.Enabled = true;
                    cb.Checked = true;
                    break;
                default:
                    cb.Enabled = false;
                    break;
            }
        }

        private void checkBox_Spool_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 typeIndex = comboBox_Spool_EnclosureType.SelectedIndex;
            IsoSettingsInteractor.EnclosureTypeUI spoolEnclosureType = GetEnclosureTypeFromSpoolIndex(typeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.SpoolAnnotationsEnclosureType = spoolEnclosureType;
        }

        private void checkBox_Cut_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 typeIndex = comboBox_Cut_EnclosureType.SelectedIndex;
            IsoSettingsInteractor.EnclosureTypeUI cutPieceEnclosureType = GetEnclosureTypeFromCutPieceIndex(typeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.CutPieceAnnotationsEnclosureType = cutPieceEnclosureType;
        }

        private void checkBox_Weld_Shop_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 weldShopTypeIndex = comboBox_Weld_EnclosureTypeShop.SelectedIndex;
            IsoSettingsInteractor.EnclosureTypeUI weldShopEnclosureType = GetEnclosureTypeFromWeldShopIndex(weldShopTypeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldShopAnnotationsEnclosureType = weldShopEnclosureType;
        }

        private void checkBox_Weld_Field_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 weldFieldTypeIndex = comboBox_Weld_EnclosureTypeField.SelectedIndex;
            IsoSettingsInteractor.EnclosureTypeUI weldFieldEnclosureType = GetEnclosureTypeFromWeldFieldIndex(weldFieldTypeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.WeldFieldAnnotationsEnclosureType = weldFieldEnclosureType;
        }

        private void checkBox_Valve_CV_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 typeIndex = comboBox_ControlValvesStyle.SelectedIndex;
            IsoSettingsInteractor.EnclosurePlusLeaderTypeUI conValType = GetEnclosurePlusLeaderTypeForCV(typeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForControlValves = conValType;
        }

        private void checkBox_Valve_NCV_XEnclosure_CheckedChanged(object sender, EventArgs e)
        {
            if (m_bInitializing) return;

            Int32 typeIndex = comboBox_NonControlValvesStyle.SelectedIndex;
            IsoSettingsInteractor.EnclosurePlusLeaderTypeUI nonConValType = GetEnclosurePlusLeaderTypeForNCV(typeIndex);

            PnP3dIsoUI.PnPIsoSettingsAccess.IsoSettingsInteractor.ShowAnnotationsForNonControlValves = nonConValType;
        }
        #endregion

        #region End Connection Anno Table
        private void listBox_EndConnAnno_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (sender is ListBox)
            {
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    e = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, DrawItemState.Selected);
                e.DrawBackground();
                Brush myBrush = Brushes.Black;
                e.Graphics.DrawString(listBox_EndConnAnno.Items[e.Index].ToString(), e.Font, myBrush, e.Bounds);
            }
        }

        private void m_btnClassProperty_Click(object sender, EventArgs e)
        {
            System.Collections.Specialized.StringCollection classCollection = new System.Collections.Specialized.StringCollection();
            int iIndex = listBox_EndConnAnno.SelectedIndex;
            if (GetShowCoordinateItemFromIndex(iIndex) == IsoSettingsInteractor.ShowCoordinatesUI.Equipment)
            {
                classCollection.Add("Equipment");
            }
            else
            {
                classCollection.Add("PipeRunComponent");
            }

            SelectClassPropertyDlg dlg = new SelectClassPropertyDlg(classCollection, false);
            if (dlg != null)
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.DisableCheckBox(true);
                DialogResult propDlgResult = DialogResult.None;
                propDlgResult = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false);
                if (DialogResult.OK == propDlgResult)
                {
                    string selectedClassName = dlg.getSelectedClass();
                    string selectedPropName = dlg.getSelectedProperty();
                    string selectedDisplayName = dlg.getSelectedPropertyDisplayName();
                    if (!string.IsNullOrEmpty(selectedPropName))
                    {
                        string strAnnoReferenceValue = string.Format("<{0}.{1}>", selectedClassName, selectedPropName);
                        textBox_ConnectionText.Text += strAnnoReferenceValue;
                    }
                }
            }

            ConnectionTextUpdated();
        }
        #endregion

        private void XMLEditor_button_Click(object sender, EventArgs e)
        {
            XMLEditor_button.Enabled = false;
            if (ProjectManagerUI.ProjectSetup.PnP3dUtils.EnableXMLEditor(this.Handle))
            {
                RefreshForm();
            }
            XMLEditor_button.Enabled = true;
        }
    }
}
