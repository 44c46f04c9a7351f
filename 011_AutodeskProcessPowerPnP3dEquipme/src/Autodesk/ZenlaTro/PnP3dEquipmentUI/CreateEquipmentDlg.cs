/*
 * Adapts the shared equipment dialog for creation by hiding the modify buttons and making the
 * create and cancel buttons the accept and cancel buttons. Beyond that, it applies and undoes
 * overwrites coming from a line list import. ApplyOverwrites writes mapped equipment and nozzle
 * values into the selected EquipmentType in place and caches what it replaced in OldProperties and
 * OldNozzles; ClearOverwrites writes those cached values back. Both type-switching paths call
 * ClearOverwrites while the old type is still selected, then select the new type and call
 * OnTypeChanged, which applies the overwrites to it. ReInitialize reconciles the combo box
 * selection with any requested part types each time the dialog is about to be shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using Autodesk.ProcessPower.PnP3dEquipment;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dEquipmentUI;
using Autodesk.ProcessPower.PnP3dPipeRoutingUI;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    public class CreateEquipmentDlg : EquBaseDlg
    {
        /// <summary>
        /// Equipment overwrite properties from the Equipment line list import
        /// </summary>
        public Dictionary<string, string> MappedProperties { get; set; }
        /// <summary>
        /// Nozzle overwrite properties from the Equipment line list import
        /// </summary>
        public Dictionary<int, Dictionary<string, string>> NozzleProperties { get; set; }
        /// <summary>
        /// Cache of unsaved equipment properties and nozzles
        /// </summary>
        private Dictionary<string, string> OldProperties { get; set; } = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Keys are zero-based positions in the type's Nozzles list, whereas NozzleProperties is
        /// keyed by one-based port number. NeedRefreshNozzle and ClearOverwrites both use these
        /// positions.
        /// </summary>
        private Dictionary<int, NozzleInfo> OldNozzles { get; set; } = new Dictionary<int, NozzleInfo>();

        #region Form / Dialog Initialization
        public CreateEquipmentDlg() 
        {
            m_BtnModOK.Hide();
            m_BtnModCancel.Hide();
            m_BtnModApply.Hide();
            AcceptButton = m_BtnCreCreate;
            CancelButton = m_BtnCreCancel;
        }

        /// <summary>
        /// Must be called once after construction, as Commands does, before ReInitialize or showing
        /// the dialog.
        /// </summary>
        public void Initialize()
        {
            base.Initialize();
            Text = UIWrapper.GetCreateDlgCaption();
            OnTypeChanged();
            m_TypeSel.SelectionChangeCommitted += m_TypeSel_SelectionChangeCommitted;
        }

        #endregion

        #region Nozzle property overwrites

        public void ReInitialize()
        {
            ReInitialize(null);
        }

        /// <summary>
        /// Returns the first combo index, in combo order, whose PartType matches any of the given
        /// names, ignoring case. For example, with items [Pump, Tank] and eqpTypes [Tank, Pump],
        /// the result is 0. Returns -1 for a null or empty collection or when nothing matches;
        /// items that are not EquipmentType are skipped.
        /// </summary>
        private int FindEqpIndex(StringCollection eqpTypes)
        {
            if (eqpTypes != null && eqpTypes.Count > 0)
            {
                for (int i = 0; i < m_TypeSel.Items.Count; i++)
                {
                    EquipmentType et = m_TypeSel.Items[i] as EquipmentType;
                    if (et != null)
                    {
                        foreach (string s in eqpTypes)
                        {
                            if (String.Compare(s, et.PartType, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        public void ReInitialize(StringCollection eqpTypes)
        {
            EquipmentType currentType = m_TypeSel.SelectedItem as EquipmentType;
            if (currentType == null)
            {
                // When nothing is selected, this picks the matching type or the first item and
                // returns early. SelectionChangeCommitted is raised only by user changes, so
                // setting SelectedIndex here does not run that handler.
                if (m_TypeSel.Items.Count > 0)
                {
                    int idx = FindEqpIndex(eqpTypes);
                    m_TypeSel.SelectedIndex = (idx >= 0) ? idx : 0;
                    return;
                }
                else
                {
                    // An empty type list is treated as an error and throws SystemException.
                    throw new SystemException("No equipment types defined");
                }
            }
            else
            {
                // If the current selection is not among the requested types but another item is,
                // the selection moves to that item and returns early. If no item matches, the
                // current type is kept.
                if (eqpTypes != null)
                {
                    bool containsType = false;
                    foreach (string s in eqpTypes)
                    {
                        if (String.Compare(s, currentType.PartType, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            containsType = true;
                            break;
                        }
                    }

                    if (!containsType)
                    {
                        int idx = FindEqpIndex(eqpTypes);
                        if (idx >= 0)
                        {
                            m_TypeSel.SelectedIndex = idx;
                            return;
                        }
                    }
                }
                // If the combo selection has drifted from SelectedType, this follows the same
                // sequence as the selection handler: restore the old type, drop it from the list
                // if it is imported, switch types, and reload.
                if (!currentType.Equals(SelectedType))
                {
                    ClearOverwrites();
                    if (SelectedType != null && SelectedType.IsImportedEquipment())
                    {
                        m_TypeSel.Items.Remove(SelectedType);
                    }
                    SetSelectedType(currentType);
                    OnTypeChanged();
                }
                else
                {
                    // With the same type still selected, the overwrites are cleared and reapplied,
                    // so the current MappedProperties and NozzleProperties replace whatever values
                    // an earlier showing wrote into the type.
                    currentType = SelectedType; // reset from updated list
                    ClearOverwrites();
                    currentType.ScaleToProject();
                    if (currentType != null)
                    {
                        ApplyOverwrites(currentType);
                        InitTagRelatedProperties(currentType);
                    }
                    RefreshViews();
                }
            }
            // Nozzles are ordered by ParentPortIndex. This is reached only on paths that did not
            // return early, and any exception from the sort is ignored.
            try
            {
                //make user positions in order
                currentType.Nozzles.Sort((x, y) => x.ParentPortIndex.CompareTo(y.ParentPortIndex));
            } catch { }

        }

        protected override void InitTagRelatedProperties(EquipmentType EquType)
        {
            // MappedProperties is passed through, which is null outside a line list import.
            UIWrapper.m_EquipmentHelper.InitTagRelatedProperties(EquType, MappedProperties);
        }

        /// <summary>
        /// Only parametric and fabricated types retrieve saved settings; other kinds go straight to
        /// overwrites. Elevation is copied from the type's Elevation value, and m_Dirty is cleared
        /// after all these programmatic updates.
        /// </summary>
        public override void OnTypeChanged()
        {
            if (SelectedType.IsParametricEquipment()) // Parametric BMO
            {
                UIWrapper.RetrieveSettings(SelectedType);
            }
            else if (SelectedType.IsFabricatedEquipment()) // Fabrication BMO
            {
                UIWrapper.RetrieveSettings(SelectedType);
            }

            ApplyOverwrites(SelectedType);
            m_TabEquipment.Tag = null; // have to let the tab reloaded
            InitTagRelatedProperties(SelectedType);
            
            PropertyInfo elevation = SelectedType.PartProperties["Elevation"];
            if (elevation != null)
            {
                elevation.Value = SelectedType.Elevation.ToString();
            }
            m_Dirty = false;
            RefreshViews();
        }
        /// <summary>
        /// Answers false for positions whose nozzle ApplyOverwrites replaced, meaning positions
        /// recorded in OldNozzles.
        /// </summary>
        protected override bool NeedRefreshNozzle(int index)
        {
            return !OldNozzles.ContainsKey(index);
        }

        /// <summary>
        /// Copies nothing if the source lacks the parameter. If the target lacks it, the source's
        /// ParameterInfo object itself is added; otherwise only its value is copied.
        /// </summary>
        private void CopyNozzleParameter(NozzleInfo source, NozzleInfo target, string paramName)
        {
            ParameterInfo p = source.Parameters[paramName] as ParameterInfo;
            if (p != null)
            {
                ParameterInfo t = target.Parameters[paramName] as ParameterInfo;
                if (t == null)
                {
                    target.Parameters.Add(p);
                }
                else
                {
                    t.Value = p.Value;
                }
            }
        }

        private void ApplyOverwrites(EquipmentType eqt)
        {
            // The original value is cached only for names present both on the type and in
            // MappedProperties, and ClearOverwrites restores exactly those names.
            OldProperties.Clear();
            if (MappedProperties != null && MappedProperties.Count > 0)
            {
                foreach (PropertyInfo pi in eqt.PartProperties)
                {
                    if (MappedProperties.ContainsKey(pi.Name))
                    {
                        OldProperties[pi.Name] = pi.Value;
                        pi.Value = MappedProperties[pi.Name];
                    }
                }
            }

            OldNozzles.Clear();
            if (NozzleProperties != null && NozzleProperties.Count > 0)
            {
                for (int i = 0; i < eqt.Nozzles.Count; i++)
                {
                    // For example, NozzleProperties key 2 applies to eqt.Nozzles[1].
                    int portNumber = i + 1; // PortIndex starts at 1
                    if (NozzleProperties.ContainsKey(portNumber))
                    {
                        NozzleInfo ni = eqt.Nozzles[i];
                        ni.RetrieveFromCatalog(UIWrapper.GetRepository(), eqt);
                        Dictionary<string, string> overwrites = NozzleProperties[portNumber];
                        bool sized = false;
                        // These five keys decide which catalog part a nozzle is. Each starts null,
                        // takes the nozzle's current value, and is replaced by a non-empty
                        // overwrite that differs from that value ignoring case. Any such change
                        // sets sized; for example, a current NominalDiameter of "4" with an
                        // overwrite of "6" sets it.
                        var required = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
                        { 
                            {"NominalDiameter", null}, 
                            {"NominalUnit", null} , 
                            {"EndType", null}, 
                            {"PressureClass", null}, 
                            {"Facing", null}
                        };

                        foreach (PropertyInfo pi in ni.PortProperties)
                        {
                            string name = pi.Name;
                            if (required.ContainsKey(name))
                            {
                                required[name] = pi.Value;
                                if (overwrites.ContainsKey(name))
                                {
                                    string val = overwrites[name];
                                    if (!String.IsNullOrEmpty(val) && String.Compare(pi.Value, val, StringComparison.OrdinalIgnoreCase) != 0)
                                    {
                                        required[name] = val;
                                        sized = true;
                                    }
                                }
                            }
                        }

                        NozzleInfo newNozzle = null;
                        if (sized)
                        {
                            // The catalog lookup runs only when all five values are known.
                            // Otherwise newNozzle stays null and the clone fallback below is used.
                            if (required.All(x => x.Value != null))
                            {
                                try
                                {
                                    // Double.Parse uses the current culture. A parse failure, like
                                    // any other exception in this block, is swallowed by the empty
                                    // catch and leads to the clone fallback.
                                    double nd = Double.Parse(required["NominalDiameter"]);
                                    NominalDiameter ndo = new NominalDiameter(required["NominalUnit"], nd);
                                    PnPRow[] partRows = NozzleInfo.SelectFromNozzleCatalog(UIWrapper.GetRepository(), ni.PartSubType, ndo, required["EndType"], required["PressureClass"], required["Facing"]);
                                    // If the exact size has no rows, the search is retried once
                                    // with the alternative nominal diameter, but only when that
                                    // alternative has a positive value.
                                    if (partRows.Length == 0)
                                    {
                                        ndo = ndo.GetAlternativeND(null);
                                        if (ndo.Value > 0)
                                        {
                                            partRows = NozzleInfo.SelectFromNozzleCatalog(UIWrapper.GetRepository(), ni.PartSubType, ndo, required["EndType"], required["PressureClass"], required["Facing"]);
                                        }
                                    }
                                    if (partRows.Length > 0)
                                    {
                                        // When several rows match, the first row's SizeRecordId is
                                        // used.
                                        string newSizeID = partRows[0]["SizeRecordId"].ToString();
                                        newNozzle = UIWrapper.m_EquipmentHelper.NewNozzle(eqt, ni.PortIndex, ni.Name);
                                        bool setSuccessful = UIWrapper.m_EquipmentHelper.SetNozzlePart(eqt, newNozzle, newSizeID);
                                        if (setSuccessful)
                                        {
                                            // The new part does not carry the old nozzle's
                                            // placement, so the placement parameters are copied by
                                            // equipment kind. Fabricated equipment gets the
                                            // location index, R for side or H for bottom, plus A
                                            // and L. Imported equipment gets LOC and both LX/LY/LZ
                                            // sets. Every other kind gets all parameters.
                                            if (eqt.IsFabricatedEquipment())
                                            {
                                                newNozzle.LocationIndex = ni.LocationIndex;
                                                switch ((NozzleLocation)newNozzle.LocationIndex)
                                                {
                                                    case NozzleLocation.Side:
                                                        CopyNozzleParameter(ni, newNozzle, "R");
                                                        break;
                                                    case NozzleLocation.Bottom:
                                                        CopyNozzleParameter(ni, newNozzle, "H");
                                                        break;
                                                }
                                                CopyNozzleParameter(ni, newNozzle, "A");
                                                CopyNozzleParameter(ni, newNozzle, "L");
                                            }
                                            else if (eqt.IsImportedEquipment())
                                            {
                                                CopyNozzleParameter(ni, newNozzle, "LOC");

                                                CopyNozzleParameter(ni, newNozzle, "LX1");
                                                CopyNozzleParameter(ni, newNozzle, "LY1");
                                                CopyNozzleParameter(ni, newNozzle, "LZ1");

                                                CopyNozzleParameter(ni, newNozzle, "LX2");
                                                CopyNozzleParameter(ni, newNozzle, "LY2");
                                                CopyNozzleParameter(ni, newNozzle, "LZ2");
                                            }
                                            else if (eqt.IsParametricEquipment())
                                            {
                                                foreach (ParameterInfo pi in ni.Parameters)
                                                {
                                                    CopyNozzleParameter(ni, newNozzle, pi.Name);
                                                }
                                            }
                                            else
                                            {
                                                foreach (ParameterInfo pi in ni.Parameters)
                                                {
                                                    CopyNozzleParameter(ni, newNozzle, pi.Name);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // When the part cannot be set, newNozzle is nulled so
                                            // the original nozzle is cloned instead.
                                            newNozzle = null; // can not set nozzle
                                        }
                                    }
                                }
                                catch { }
                            }
                        }

                        try
                        {
                            // The fallback is a clone of the original nozzle with its tag-related
                            // properties reset.
                            if (newNozzle == null)
                            {
                                newNozzle = ni.Clone() as NozzleInfo;
                                newNozzle.ResetTagRelatedProperties(UIWrapper.GetDataLinksManager());
                            }

                            // Existing port properties named in the overwrites take the overwrite
                            // value, except the five sizing keys, which only the catalog lookup
                            // can change. Those keys are still marked as moved, so a failed resize
                            // neither changes them nor appends them. Overwrite names the nozzle
                            // lacks are appended as new properties.
                            Dictionary<string, bool> moved = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
                            foreach (PropertyInfo pi in newNozzle.PortProperties)
                            {
                                string name = pi.Name;
                                if (overwrites.ContainsKey(name))
                                {
                                    moved[name] = true;
                                    if (!required.ContainsKey(name))
                                    {
                                        pi.Value = overwrites[name];
                                    }
                                }
                            }
                            foreach (KeyValuePair<string, string> kv in overwrites)
                            {
                                if (!moved.ContainsKey(kv.Key))
                                {
                                    PropertyInfo pi = new PropertyInfo();
                                    pi.Name = kv.Key;
                                    pi.Value = kv.Value;
                                    newNozzle.PortProperties.Add(pi);
                                }
                            }

                            // The replacement goes into the list, and the original is cached under
                            // the same position for ClearOverwrites to restore. An exception skips
                            // the nozzle, leaving it unchanged and unrecorded.
                            eqt.Nozzles[i] = newNozzle;
                            OldNozzles[i] = ni;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Restores onto SelectedType, so it must run while SelectedType is still the type the
        /// overwrites were applied to; that is why callers invoke it before SetSelectedType. Both
        /// caches are emptied even when SelectedType is null.
        /// </summary>
        public void ClearOverwrites()
        {
            if (SelectedType != null)
            {
                if (OldProperties.Count > 0)
                {
                    foreach (PropertyInfo pi in SelectedType.PartProperties)
                    {
                        if (OldProperties.ContainsKey(pi.Name))
                        {
                            pi.Value = OldProperties[pi.Name];
                        }
                    }
                }
                if (OldNozzles.Count > 0)
                {
                    foreach (KeyValuePair<int, NozzleInfo> kv in OldNozzles)
                    {
                        SelectedType.Nozzles[kv.Key] = kv.Value;
                    }
                }
            }
            OldProperties.Clear();
            OldNozzles.Clear();
        }

        #endregion

        #region Dialog events handler

        // Type selection handler of the Create dialog, keeps the overwrites
        private void m_TypeSel_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Acts only when the user picks a type other than SelectedType. An imported type being
            // left is removed from the list after its values are restored.
            EquipmentType et = m_TypeSel.SelectedItem as EquipmentType;
            if (!et.Equals(SelectedType))
            {
                ClearOverwrites();
                if (SelectedType != null && SelectedType.IsImportedEquipment())
                {
                    m_TypeSel.Items.Remove(SelectedType);
                }
                SetSelectedType(et);
                OnTypeChanged();
            }
        }

        #endregion

        #region Common overrides

        /// <summary>
        /// Any tab other than the equipment and data tabs, such as the nozzles tab, opens the
        /// general create-dialog topic.
        /// </summary>
        protected override void m_BtnHelp_Click(object sender, EventArgs e)
        {
            TabPage currentTab = m_Tabs.SelectedTab;
            if (currentTab == m_TabEquipment)
            {
                HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_CREATE_EQUIPMENT_ET_BTN);
            }
            else if (currentTab == m_TabData)
            {
                HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_CREATE_EQUIPMENT_DT_BTN);
            }
            else
            {
                HelpHookup.InvokeHelp(HelpHookup.PnP3D_TOPIC_ID_CREATE_EQUIPMENT_BTN);
            }
        }

        protected override void CallSettingDialog(int iType, List<string> settings)
        {
            EquipmentHelper.CallSettingDialog(iType, false, settings);
        }


        #endregion
    }

}
