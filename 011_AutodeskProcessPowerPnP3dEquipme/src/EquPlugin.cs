/*
 * Builds the equipment UI for creating and modifying equipment: a menu button whose context menu
 * lists categories with horizontal and vertical add entries, a keyword-driven command-line
 * session, and a modify dialog. All three work from UIWrapper's shared static state: the catalogue
 * in UIWrapper.m_EquipmentHelper.EquipmentPackages, the current type in UIWrapper.m_selectedType
 * and the cached UIWrapper.m_snapshotBlock. The command-line flow nests loops (Run, then Create or
 * Modify, then CommonPart, then Shapes or Parameters), and each level returns to its caller on End
 * or a cancelled prompt. For the menu, AddCategory must create the top-level category items before
 * EndUpdate runs, because EndUpdate finds its parent items by the category name.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnP3dCommonUIMgd;
using ACA = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnP3dEquipment;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dCommonUIMgd.Converters;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using AA = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    /// <summary>
    /// Drop-down button whose menu groups equipment entries under category items; each entry's Tag
    /// carries the EquipmentType it stands for.
    /// </summary>
    public class PnP3dEquipmentMenuButton : PnP3dMenuButton
    {
        /// <summary>
        /// Templates cached across AddCategory calls: the first call that finds both keeps them,
        /// and later calls skip the package scan.
        /// </summary>
        private EquipmentType   m_HorizontalTemplate = null;
        private EquipmentType   m_VerticalTemplate = null;

        /// <summary>
        /// Creates the menu lazily; EndUpdate uses m_Menu without checking for null, so this or
        /// AddCategory must run first.
        /// </summary>
        public void BeginUpdate()
        {
            if (m_Menu == null)
            {
                m_Menu = new ContextMenuStrip();
            }
        }
        /// <summary>
        /// Places each entry of base.Items under the top-level menu item whose Name equals the
        /// entry's PartType; entries whose category was never added are skipped.
        /// </summary>
        public void EndUpdate()
        {
            foreach (var item in base.Items)
            {
                EquipmentType et = item as EquipmentType;
                string name = et.PartType;
                // Find with false searches only top-level items, so the match is the category item
                // and not its "H "/"V " children.
                ToolStripItem[] items = m_Menu.Items.Find(name, false);
                PnPThemeToolStripMenuItem parentItem = items.Length == 0 ? null : items[0] as PnPThemeToolStripMenuItem;
                if (parentItem != null)
                {
                    PnPThemeToolStripMenuItem sub = new PnPThemeToolStripMenuItem(et.ToString());
                    sub.Tag = et;
                    // Inserting at index 0 puts each entry above the add-horizontal and
                    // add-vertical items, and it reverses the order: the last entry in base.Items
                    // ends up first.
                    parentItem.DropDownItems.Insert(0, sub);
                }
            }
        }

        /// <summary>
        /// Returns a new EquipmentType built from the template and renamed for a category. The
        /// template itself is not changed here.
        /// </summary>
        public static EquipmentType InitializeTemplate(EquipmentType tmplt, string hashString, string name, string displayName)
        {
            EquipmentType nt = new EquipmentType(tmplt);
            nt.DisplayName = displayName;
            nt.PartType = name;
            // PartSubType is the display name with spaces removed, e.g. "Shell Tube" becomes
            // "ShellTube".
            nt.PartSubType = displayName.Replace(" ", string.Empty);

            // The GUID is derived from hashString rather than generated fresh; callers pass the
            // item names "H name" and "V name", so the two entries of one category get different
            // inputs.
            System.Guid    guid = Autodesk.ProcessPower.Common.Encryption.ComputeHashGuid(hashString);
            nt.GUID = guid.ToString();

            // Each property is updated only when the lookup yields non-null; both Value and
            // DefaultValue are set so the long description shows the category's display name.
            PropertyInfo    pi = nt.PartProperties["PartSizeLongDesc"];
            if (pi != null)
            {
                pi.Value = pi.DefaultValue = displayName;
            }
            pi = nt.PartProperties["Type"];
            if (pi != null)
            {
                pi.Value = pi.DefaultValue = string.Empty;
            }
            return nt;
        }
        /// <summary>
        /// Adds a category submenu holding an add-horizontal item and an add-vertical item. If no
        /// matching template was found, that item's Tag stays null.
        /// </summary>
        public void AddCategory(string name, string displayName)
        {
            foreach (EquipmentType eqt in UIWrapper.m_EquipmentHelper.EquipmentPackages)
            {
                // With both templates already cached, the scan stops at once.
                if ((m_HorizontalTemplate != null) && (m_VerticalTemplate != null))
                {
                    break;
                }
                // Only packages whose name starts with an underscore (ordinal compare) and whose
                // Type is "F" qualify. While one kind is still missing, a later match of the other
                // kind overwrites the earlier one.
                if (eqt.Name.StartsWith("_", StringComparison.Ordinal) && eqt.Type == "F")
                {
                    if (eqt.IsHorizontalEquipment())
                    {
                        m_HorizontalTemplate = eqt;
                    }
                    else if (eqt.IsVerticalEquipment())
                    {
                        m_VerticalTemplate = eqt;
                    }
                }
            }
            if (m_Menu == null)
            {
                m_Menu = new ContextMenuStrip();
            }
            // The category item's Name is the raw category name, which EndUpdate later looks up
            // through PartType.
            PnPThemeToolStripMenuItem   catMenu = new PnPThemeToolStripMenuItem(displayName);
            catMenu.Name = name;
            // The category item and both add items send drop-down clicks to the same
            // m_Menu_ItemClicked handler, so entries EndUpdate inserts under the category use it
            // too.
            catMenu.DropDownItemClicked += new ToolStripItemClickedEventHandler(m_Menu_ItemClicked);
            m_Menu.Items.Add(catMenu);
            PnPThemeToolStripMenuItem   hItem = new PnPThemeToolStripMenuItem(string.Format(Properties.Resources.IDS_MSG_ADDHORIZONTAL, displayName));
            // The prefixed name, e.g. "H Pump", keeps the item distinct from its category and also
            // seeds the template's GUID.
            hItem.Name = "H " + name;
            hItem.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_EQUIPMENT_HORIZONTAL_16");
            hItem.ImageName = "EQUIPMENT_HORIZONTAL_16";
            hItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(m_Menu_ItemClicked);
            if (m_HorizontalTemplate != null)
            {
                var nh = InitializeTemplate(m_HorizontalTemplate, hItem.Name, name, displayName);
                hItem.Tag = nh;
            }
            catMenu.DropDownItems.Add(hItem);

            PnPThemeToolStripMenuItem vItem = new PnPThemeToolStripMenuItem(string.Format(Properties.Resources.IDS_MSG_ADDVERTICAL, displayName));
            vItem.Name = "V " + name;
            vItem.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_EQUIPMENT_VERTICAL_16");
            vItem.ImageName = "EQUIPMENT_VERTICAL_16";
            vItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(m_Menu_ItemClicked);
            if (m_VerticalTemplate != null)
            {
                var nv = InitializeTemplate(m_VerticalTemplate, vItem.Name, name, displayName);
                vItem.Tag = nv;
            }
            catMenu.DropDownItems.Add(vItem);
        }

        /// <summary>
        /// Reading defers to the base class; writing stores the value, updates the caption and
        /// raises the selection-committed notification.
        /// </summary>
        public override object SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }

            set
            {
                // Written directly to the field, so the base setter's behaviour is not invoked.
                m_selectedItem = value;
                EquipmentType eqt = value as EquipmentType;
                if (eqt != null)
                {
                    // The caption combines the table name for the PartType with the display name,
                    // e.g. "<table> - Vertical Tank"; any value that is not an EquipmentType
                    // clears the text.
                    this.Text = string.Format("{0} - {1}", DisplayNames.FindTableName(eqt.PartType), eqt.DisplayName);
                }
                else
                {
                    this.Text = string.Empty;
                }
                // Raised in both branches, including when the selection was cleared.
                OnSelectionChangeCommitted();
            }
        }
    }

    /// <summary>
    /// Interactive command-line session for creating or modifying equipment through nested keyword
    /// prompts.
    /// </summary>
    public class EquipmentCLI
    {
        protected Editor    m_Editor;
        protected CategoryInfo  m_SelectedShape;
        public EquipmentCLI()
        {
            // Bound to the editor of the document that is active at construction; creating this
            // with no active document fails here.
            m_Editor = ACA.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            m_SelectedShape = null;
        }
        /// <summary>
        /// Top-level loop: Create and Modify return here to prompt again, while End or any non-OK
        /// prompt status (such as cancel) ends the session.
        /// </summary>
        public void Run()
        {
            do 
            {
                PromptKeywordOptions    opts = new PromptKeywordOptions("Equipment");
                opts.Keywords.Add("Create");
                opts.Keywords.Add("Modify");
                opts.Keywords.Add("End");
                PromptResult            pr = m_Editor.GetKeywords(opts) as PromptResult;
                if (pr.Status != PromptStatus.OK)
                {
                    break;
                }
                switch (pr.StringResult)
                {
                    case "Create":
                        Create();
                        continue;
                    case "Modify":
                        Modify();
                        continue;
                    case "End":
                        return;
                }
                // Reached only for a keyword none of the cases handle; the loop then prompts
                // again.
                m_Editor.WriteMessage("\nselected keyword was <{0}>\n", pr.StringResult);
            } while (true);
        }

        /// <summary>
        /// Repeats until CommonPart reports End or cancel; with no type selected it first asks for
        /// one and then tries again, or ends when none is chosen.
        /// </summary>
        public void Create()
        {
            do 
            {
                EquipmentType   eqt = UIWrapper.m_selectedType;
                if (eqt == null)
                {
                    SelectType();
                    if (UIWrapper.m_selectedType == null)
                    {
                        break;
                    }
                    // Restarts the loop so the type just chosen is read at the top.
                    continue;
                }
                PromptKeywordOptions    opts = new PromptKeywordOptions(string.Format("\nAdd {0}", eqt.DisplayName));
                opts.Keywords.Add("Create");
                opts.Keywords.Add("Type");
                // CommonPart returns true on End or a non-OK prompt, which ends Create.
                if (CommonPart(opts, eqt))
                {
                    break;
                }
            } while (true);
        }
        /// <summary>
        /// Runs only when selecting existing equipment succeeds, then repeats the modify prompt
        /// until CommonPart reports End or cancel.
        /// </summary>
        public void Modify()
        {
            if (UIWrapper.selectEquipmentForModify())
            {
                EquipmentType   eqt;
                PromptKeywordOptions    opts;
                // A new options object is built on every pass because CommonPart appends keywords
                // to it; reusing one would repeat keywords.
                do
                {
                    eqt = UIWrapper.m_selectedType;
                    opts = new PromptKeywordOptions(string.Format("\nModify {0}", eqt.DisplayName));
                    opts.Keywords.Add("Apply");
                } while (!CommonPart(opts, eqt));
            }
        }

        /// <summary>
        /// Completes the caller's options with the type-specific keyword and End, prompts, and
        /// performs the chosen action. It returns true to end the caller's loop (End or any non-OK
        /// status) and false after any other action.
        /// </summary>
        protected bool CommonPart(PromptKeywordOptions opts, EquipmentType eqt)
        {
            if (eqt != null)
            {
                if (eqt.IsParametricEquipment())
                {
                    opts.Keywords.Add("Parameters");
                }
                else if (eqt.IsFabricatedEquipment())
                {
                    opts.Keywords.Add("Shapes");
                }
            }
            // End is always appended last, after the type-specific keyword.
            opts.Keywords.Add("End");
            PromptResult    pr = m_Editor.GetKeywords(opts) as PromptResult;
            switch (pr.Status)
            {
                case PromptStatus.OK:
                    {
                        switch (pr.StringResult)
                        {
                            case "Create":
                                UIWrapper.insertEquipment();
                                break;
                            case "Apply":
                                UIWrapper.applyChanges(false);
                                break;
                            case "Type":
                                SelectType();
                                break;
                            case "Shapes":
                                Shapes();
                                break;
                            case "Parameters":
                                {
                                    // Flattens the parameters for editing: the equipment's own
                                    // first, then each category's in order, then each nozzle's.
                                    ParameterList   plist = new ParameterList();
                                    plist.AddRange(eqt.Parameters);
                                    foreach (CategoryInfo ts in eqt.Categories)
                                    {
                                        plist.AddRange(ts.Parameters);
                                    }
                                    foreach (NozzleInfo nzl in eqt.Nozzles)
                                    {
                                        plist.AddRange(nzl.Parameters);
                                    }
                                    Parameters(plist);
                                }
                                break;
                            case "End":
                                return true;
                            default:
                                m_Editor.WriteMessage("\nselected keyword was <{0}>\n", pr.StringResult);
                                break;
                        }
                        // Every action other than End keeps the caller's loop running.
                        return false;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Lists every package as a numbered keyword and makes the chosen one, adapted for the
        /// project, the shared current type.
        /// </summary>
        protected void SelectType()
        {
            List<string>    strs = new List<string>();
            int             start = 0;
            foreach (EquipmentType et in UIWrapper.m_EquipmentHelper.EquipmentPackages)
            {
                start++;
                // Numbering from 1 keeps keywords distinct even when names match after spaces are
                // removed, e.g. the third package "Shell Tube" becomes "3.ShellTube".
                strs.Add(start.ToString() + "." + et.DisplayName.Replace(" ", ""));
            }
            PromptResult    pr = m_Editor.GetKeywords("\nSelect equipment type", strs.ToArray()) as PromptResult;
            if (pr.Status == PromptStatus.OK)
            {
                // strs was filled in package order, so its zero-based index also indexes
                // EquipmentPackages.
                int     idx = strs.IndexOf(pr.StringResult);
                EquipmentType   eqt = UIWrapper.m_EquipmentHelper.EquipmentPackages[idx];
                eqt = UIWrapper.m_EquipmentHelper.MakeEquipmentForProject(eqt);
                UIWrapper.m_selectedType = eqt;
                // The cached snapshot is dropped so nothing built for the previous type is reused.
                UIWrapper.m_snapshotBlock = null;
            }
        }

        /// <summary>
        /// Loop for editing the current type's shape categories. It returns on End or a non-OK
        /// prompt; every other choice prompts again.
        /// </summary>
        protected void Shapes()
        {
            do 
            {
                PromptKeywordOptions    opts = null;
                // m_SelectedShape is a field, so the selection stays in place between calls; the
                // caption shows its one-based position, e.g. "Shape 2.Cylinder".
                if (m_SelectedShape != null)
                {
                    int     idx = UIWrapper.m_selectedType.Categories.IndexOf(m_SelectedShape);
                    opts = new PromptKeywordOptions(string.Format("\nShape {0}.{1}", (idx + 1).ToString(), m_SelectedShape.ToString()));
                }
                else
                {
                    opts = new PromptKeywordOptions("\nShape");
                }
                EquipmentType   eqt = UIWrapper.m_selectedType;
                // Select and Remove are offered only when the type has categories, and Parameters
                // only when a shape is selected.
                if (eqt.Categories.Count > 0)
                {
                    opts.Keywords.Add("Select");
                }
                opts.Keywords.Add("Add");
                if (eqt.Categories.Count > 0)
                {
                    opts.Keywords.Add("Remove");
                }
                if (m_SelectedShape != null)
                {
                    opts.Keywords.Add("Parameters");
                }
                opts.Keywords.Add("End");
                PromptResult    pr = m_Editor.GetKeywords(opts) as PromptResult;
                switch (pr.Status)
                {
                    case PromptStatus.OK:
                        {
                            switch (pr.StringResult)
                            {
                                case "End":
                                    return;
                                case "Select":
                                    SelectShape();
                                    break;
                                case "Add":
                                    {
                                        CategoryInfo    newCategory = SelectPrimitive();
                                        if (newCategory == null)
                                        {
                                            break;
                                        }
                                        // A clone is added rather than the object held in the
                                        // primitives collection.
                                        eqt.Categories.Add(newCategory.Clone() as CategoryInfo);
                                    }
                                    break;
                                case "Remove":
                                    // The selection is cleared together with its removal.
                                    eqt.Categories.Remove(m_SelectedShape);
                                    m_SelectedShape = null;
                                    break;
                                case "Parameters":
                                    Parameters(m_SelectedShape.Parameters);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        }
                    // Cancel or any other non-OK status leaves Shapes.
                    default:
                        return;
                }
            } while (true);
        }
        /// <summary>
        /// Offers the categories as keywords numbered from 1, e.g. "1.Cylinder", and records the
        /// chosen one in m_SelectedShape.
        /// </summary>
        protected void SelectShape()
        {
            PromptKeywordOptions        opts = new PromptKeywordOptions("\nSelect Shape");
            EquipmentType               eqt = UIWrapper.m_selectedType;
            for (int x = 0; x < eqt.Categories.Count; x++)
            {
                CategoryInfo    cat = eqt.Categories[x];
                // Spaces are removed from each keyword, and the number prefix keeps equal names
                // apart.
                opts.Keywords.Add(string.Format("{0}.{1}", (x + 1).ToString(), cat.ToString().Replace(" ", "")));
            }
            PromptResult                pr = m_Editor.GetKeywords(opts) as PromptResult;
            if (pr.Status == PromptStatus.OK)
            {
                // Only a successful prompt clears the old selection; a cancel keeps it.
                m_SelectedShape = null;
                for (int x = 0; x < opts.Keywords.Count; x++)
                {
                    // Keywords were added in category order, so the matching position x is also
                    // the category index.
                    if (pr.StringResult == opts.Keywords[x].GlobalName)
                    {
                        m_SelectedShape = eqt.Categories[x];
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Prompts for a primitive and returns the matching entry from the primitives collection,
        /// or null on cancel or when nothing matches.
        /// </summary>
        protected CategoryInfo SelectPrimitive()
        {
            PromptKeywordOptions    opts = new PromptKeywordOptions("\nSelect Primitive");
            EquipmentPrimitives     primitives = EquipmentPrimitives.GetPrimitives();
            List<string>            names = new List<string>();
            foreach (string name in primitives.Keys)
            {
                // Each keyword's global name is the collection key and its local name is the
                // primitive's text, uppercased with spaces removed. names records the keys in
                // keyword order so that a position maps back to a key.
                string  s = primitives[name].ToString().Replace(" ", "").ToUpper();
                names.Add(name);
                opts.Keywords.Add(name, s);
            }
            PromptResult    pr = m_Editor.GetKeywords(opts) as PromptResult;
            CategoryInfo    result = null;
            if (pr.Status == PromptStatus.OK)
            {
                // The result is matched by global name, and its position picks the key from names.
                for (int x = 0; x < opts.Keywords.Count; x++)
                {
                    if (pr.StringResult == opts.Keywords[x].GlobalName)
                    {
                        result = primitives[names[x]];
                        break;
                    }
                }
            }
            // Null when the prompt was cancelled or nothing matched.
            return result;
        }
        /// <summary>
        /// Lets the user pick parameters one at a time by name and type new values, until End or a
        /// non-OK prompt.
        /// </summary>
        protected void Parameters(ParameterList plist)
        {
            do 
            {
                PromptKeywordOptions    opts = new PromptKeywordOptions("\nSelect Parameter");
                foreach (ParameterInfo pi in plist)
                {
                    // Keyword order follows plist and End comes last, so a matched position below
                    // the list count indexes plist directly.
                    opts.Keywords.Add(pi.Name, pi.ToDefinitionString());
                }
                opts.Keywords.Add("End");
                PromptResult            pr = m_Editor.GetKeywords(opts) as PromptResult;
                if ((pr.Status != PromptStatus.OK) || pr.StringResult == "End")
                {
                    break;
                }
                for (int x = 0; x < opts.Keywords.Count; x++)
                {
                    if (pr.StringResult == opts.Keywords[x].GlobalName)
                    {
                        ParameterInfo   pi = plist[x];
                        PromptStringOptions pso = new PromptStringOptions(string.Format("{0}=", pi.Name));
                        PromptResult        presult = null;
                        do 
                        {
                            // The default shown is the current value, and that value is refreshed
                            // on each retry.
                            pso.DefaultValue = pi.Value;
                            presult = m_Editor.GetString(pso);
                            if (presult.Status != PromptStatus.OK)
                            {
                                break;
                            }
                            pi.Value = presult.StringResult;
                            // The entered text is stored before conversion. The inner loop ends on
                            // a non-OK prompt or when ConvertAndValidate returns null; any other
                            // result prints the message and asks again.
                            object  obj = Converter.ConvertAndValidate(pi);
                            if (obj == null)
                            {
                                break;
                            }
                            m_Editor.WriteMessage("\nInvalid input\n");
                        } while (true);
                        break;
                    }
                }
            } while (true);
        }
    }

    /// <summary>
    /// Equipment dialog set up for modifying existing equipment rather than creating it.
    /// </summary>
    public class ModifyEquipmentDlg : EquBaseDlg
    {
        /// <summary>
        /// Hides the create buttons so that Enter and Escape map to the modify OK and Cancel
        /// buttons.
        /// </summary>
        public ModifyEquipmentDlg() : base()
        {
            m_BtnCreCreate.Hide();
            m_BtnCreCancel.Hide();
            AcceptButton = m_BtnModOK;
            CancelButton = m_BtnModCancel;
        }

        /// <summary>
        /// Locks the type selector so the dialog edits the current type only; the caption comes
        /// from UIWrapper.
        /// </summary>
        public void Initialize()
        {
            base.Initialize();
            Text = UIWrapper.GetModifyDlgCaption();
            // Disabled after base.Initialize runs.
            m_TypeSel.Enabled = false;
        }

        public override bool showInteractiveNzlOpts
        {
            get{ return true; }
        }

        /// <summary>
        /// Reloads the dialog for the current type, selects the first primitive's parameters, and
        /// marks the state as unchanged.
        /// </summary>
        public override void OnTypeChanged()
        {
            m_TypeSel.BeginUpdate();
            m_TypeSel.Items.Clear();
            if (SelectedType != null)
            {
                // The selector holds only the current type.
                m_TypeSel.Items.Add(SelectedType);
                m_TypeSel.SelectedIndex = 0;
            }
            m_TypeSel.EndUpdate();
            // Copies the type's Elevation into the Elevation property as text, when that property
            // exists.
            PropertyInfo    pi = SelectedType.PartProperties["Elevation"];
            if (pi != null)
            {
                pi.Value = SelectedType.Elevation.ToString();
            }
            RefreshViews();
            if (m_EquPrimitiveList.Items.Count > 0)
            {
                m_EquPrimitiveList.SelectedIndex = 0;
                // Shows the parameters of the first category whenever the primitive list has
                // entries.
                changeParameterSet(SelectedType.Categories[0]);
            }
            // A freshly loaded type starts out not dirty, with Apply disabled.
            m_BtnModApply.Enabled = m_Dirty = false;
        }
        /// <summary>
        /// Merges only a template with the same GUID as the current type and reports whether a
        /// merge happened.
        /// </summary>
        public override bool MergeTemplate(EquipmentType tmplt)
        {
            // showInteractiveNzlOpts is always true in this dialog, so that value is what gets
            // passed on.
            if (SelectedType.GUID == tmplt.GUID)
            {
                SelectedType.MergeTemplate(tmplt, UIWrapper.GetDataLinksManager(), showInteractiveNzlOpts);
                RefreshViews();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens a help topic for the Equipment tab or the Data tab, and the general dialog topic
        /// for any other tab.
        /// </summary>
        protected override void m_BtnHelp_Click(object sender, EventArgs e)
        {
            TabPage    tp = m_Tabs.SelectedTab;
            if (tp == m_TabEquipment)
            {
                HelpHookup.InvokeHelp("ModifyEquipmentDialogEquipmentTab");
            }
            else if (tp == m_TabData)
            {
                HelpHookup.InvokeHelp("ModifyEquipmentDialogDataTab");
            }
            else
            {
                HelpHookup.InvokeHelp("ModifyEquipmentDialog");
            }
        }
        /// <summary>
        /// Forwards to the shared helper with the boolean argument fixed to true.
        /// </summary>
        protected override void CallSettingDialog(int iType, List<string> settings)
        {
            EquipmentHelper.CallSettingDialog(iType, true, settings);
        }
    }
}
