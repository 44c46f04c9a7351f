/*
 * Implements a dialog that adds a compound joint to a joint collection, or modifies the joint at a
 * given index, where the joint is two sets of end conditions linked through one adapter part. The
 * constructor builds a working adapter element (m_adapter), and the Load handler fills both
 * checked lists and restores saved choices. Each change to the checked ends or the adapter part
 * rebuilds a text summary, and FindJoints uses that rebuild to search the existing simple joints
 * and set the adapter's in and out ports as a side effect. btnOK_Click then validates the name and
 * writes the checked ends, the flag and the adapter into the collection, and Index reports where
 * the joint now lives.
 */
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    using Autodesk.AutoCAD.ApplicationServices;    
    using Autodesk.ProcessPower.P3dConnectionManager;
    using Autodesk.ProcessPower.PartsRepository;
    using Autodesk.ProcessPower.PnP3dObjects;
    using Autodesk.ProcessPower.ProjectManager;
    using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;

    public class AddModifyComplexJointDlg : Form
    {
        /// <summary>
        /// An index of -1 opens the dialog in add mode; any other value selects the joint in joints
        /// to modify, and sConnPart is the display name shown for its adapter.
        /// </summary>
        public AddModifyComplexJointDlg(P3dJointCollection joints, P3dEndConditionCollection endConditions, string sConnPart, int index)
        {
            InitializeComponent();
            m_joints = joints;
            m_endConditions = endConditions;
            m_sConnPart = sConnPart;
            m_index = index;

            bool bNewAdapter = true;

            if (m_index != -1)
            {
                P3dJoint joint = joints[m_index];

                cbIsImperialMetric.Checked = joint.IsImperialMetric;

                // A joint without fitting elements is treated like a new one, so it gets the
                // default adapter below.
                if (joint.FittingElements.Count > 0)
                {
                    // Only the first fitting element is treated as the connecting adapter.
                    // The dialog edits a copy; btnOK_Click writes it back to the joint.
                    P3dJointElement element = joint.FittingElements[0] as P3dJointElement;
                    if (element != null)
                    {
                        // Only these four fields are copied, so the dialog's edits stay off the
                        // stored element until OK is clicked.
                        m_adapter = new P3dJointElement();
                        m_adapter.PartType = element.PartType;
                        m_adapter.Filter = element.Filter;
                        m_adapter.PortIn = element.PortIn;
                        m_adapter.PortOut = element.PortOut;
                    }
                    bNewAdapter = false;
                }
            }

            if (bNewAdapter)
            {
                m_adapter = new P3dJointElement();
                m_adapter.PartType = "";
                // This default filter is what GetEndConditionsForPart and
                // SetConnectionComponentDlg receive until the user picks a part.
                m_adapter.Filter = "C1.NominalDiameter=E1.NominalDiameter AND C2.NominalDiameter=E2.NominalDiameter";
            }

            // HiPPI Changes
            HippiScaleControls();
        }

        private void HippiScaleControls()
        {
            // Only a fraction of the DPI scale above 1 is applied. For example, a DPI scale of 1.5
            // gives (1.5 - 1) / 20 + 1 = 1.025, so a 400-pixel height becomes 410. The width is
            // left unchanged.
            double scale = (Autodesk.ProcessPower.HiPPI.HiPPiUtils.GetMonitorDpiXScale(System.IntPtr.Zero) - 1) / 20 + 1;
            this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width, Convert.ToInt32(this.MaximumSize.Height * scale));

            Size = new Size(Size.Width, Convert.ToInt32(Size.Height * scale));
        }

        private void AddModifyComplexJointDlg_Load(object sender, EventArgs e)
        {
            // Without both collections the dialog cannot list ends or store a joint, so it closes
            // at once.
            if (m_joints == null || m_endConditions == null)
            {
                btnOK.Enabled = false;
                Close();
                return;
            }

            //Preview
            if (m_PreviewCtrlGraphical == null)
            {
                // The picture box is laid over the placeholder label with the same bounds.
                // CalculatePreviewSizeAndLocation later shrinks it to match the image's
                // proportions.
                m_PreviewCtrlGraphical = new PictureBox();
                m_PreviewCtrlGraphical.Location = m_PreviewStatic.Location;
                m_PreviewCtrlGraphical.Size = m_PreviewStatic.Size;
                m_PreviewCtrlGraphical.TabStop = false;
                m_PreviewCtrlGraphical.Visible = true;
                m_PreviewCtrlGraphical.SizeMode = PictureBoxSizeMode.StretchImage;
                this.panelPreview.Controls.Add(m_PreviewCtrlGraphical);
            }

            // The lists must be filled before CheckEndConditions runs, because that method checks
            // items by matching their text.
            PopulateEndConditionsList();

            if (m_index == -1)
            {
                this.Text = ProjectManagerUI.LocalResources.IDS_ADD_COMPLEX_JOINT_DLG_TITLE;
                btnOK.Text = ProjectManagerUI.LocalResources.IDS_JOINT_DIALOG_ADD;
                txtboxJointName.Select();
                txtboxJointName.Focus();
                txtboxJointDescription.Text = String.Empty;
            }
            else
            {
                this.Text = ProjectManagerUI.LocalResources.IDS_MODIFY_COMPLEX_JOINT_DLG_TITLE;
                btnOK.Text = ProjectManagerUI.LocalResources.IDS_JOINT_DIALOG_MODIFY;

                txtboxConnComp.Text = m_sConnPart;
                txtboxJointName.Text = m_joints[m_index].Name;
                txtboxJointDescription.Text = PnP3dUtils.GetJointDescription(m_joints[m_index]);

                // In modify mode the name is fixed because btnOK_Click identifies the joint by its
                // index. The empty ContextMenuStrip replaces the text box's default menu.
                txtboxJointName.ReadOnly = true;
                txtboxJointName.TabStop = false;
                txtboxJointName.ContextMenuStrip = new ContextMenuStrip();

                CheckEndConditions(true);
                CheckEndConditions(false);

                ShowImagePreview();
            }

            EnableButtonOK();
            ShowTextPreview();
        }

        /// <summary>
        /// Checks every item in the first or second list whose text matches, ignoring case, one of
        /// the joint's stored end conditions. A stored end with no matching item is skipped. Items
        /// are matched by text rather than by position because both lists are sorted.
        /// </summary>
        private void CheckEndConditions(bool endCondition1)
        {
            P3dJoint joint = m_joints[m_index];

            ArrayList endConditions = null;
            CheckedListBox listbox = null;

            if (endCondition1)
            {
                endConditions = joint.EndConditions1;                
                listbox = clstboxEnd1;
            }
            else
            {
                endConditions = joint.EndConditions2;                
                listbox = clstboxEnd2;
            }

            foreach (object endCond in endConditions)
            {
                int index = 0;

                foreach (object o in listbox.Items)
                {
                    string sEndCond = endCond.ToString();
                    string sListItem = o.ToString();

                    if (string.Compare(sEndCond, sListItem, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        listbox.SetItemChecked(index, true);
                        break;
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Adds each end condition's name to both lists. The lists have Sorted set, so their order
        /// does not follow the collection's order.
        /// </summary>
        private void PopulateEndConditionsList()
        {
            List<string> descriptionEnd1 = new List<string>();
            List<string> descriptionEnd2 = new List<string>();

            foreach (P3dEndCondition endCondition in m_endConditions)
            {
                clstboxEnd1.Items.Add(endCondition.Name);
                clstboxEnd2.Items.Add(endCondition.Name);
                descriptionEnd1.Add(endCondition.Description);
                descriptionEnd2.Add(endCondition.Description);
            }
        }

        private void EnableButtonOK()
        {
            // OK needs a non-blank name plus at least one of these: a checked end on either side,
            // or a non-blank connection component.
            btnOK.Enabled = txtboxJointName.Text.Trim() != String.Empty && (clstboxEnd1.CheckedItems.Count != 0 || clstboxEnd2.CheckedItems.Count != 0 || txtboxConnComp.Text.Trim() != String.Empty);
        }

        /// <summary>
        /// Fits the picture box inside the placeholder, keeping the image's aspect ratio and
        /// centring it. For example, with a 200x100 placeholder (ratio 2) and a 100x100 image
        /// (ratio 1), the box becomes 100x100 at X offset (200 - 100) / 2 = 50. A wider image
        /// instead fills the width and is centred vertically.
        /// </summary>
        private void CalculatePreviewSizeAndLocation(int imageWidth, int imageHeight)
        {
            double imageRatio = (double)imageWidth / (double)imageHeight;

            if (imageRatio < (double)m_PreviewStatic.Size.Width / (double)m_PreviewStatic.Size.Height)
            {
                m_PreviewCtrlGraphical.Size = new Size((int)((double)m_PreviewStatic.Size.Height * imageRatio), m_PreviewStatic.Size.Height);
                m_PreviewCtrlGraphical.Location = new Point(m_PreviewStatic.Location.X + (m_PreviewStatic.Size.Width - m_PreviewCtrlGraphical.Size.Width) / 2, m_PreviewStatic.Location.Y);
            }
            else
            {
                m_PreviewCtrlGraphical.Size = new Size(m_PreviewStatic.Size.Width, (int)((double)m_PreviewStatic.Size.Width / imageRatio));
                m_PreviewCtrlGraphical.Location = new Point(m_PreviewStatic.Location.X, m_PreviewStatic.Location.Y + (m_PreviewStatic.Size.Height - m_PreviewCtrlGraphical.Size.Height) / 2);
            }
        }

        /// <summary>
        /// Returns the first joint without fitting elements, treated here as a simple joint, whose
        /// two end sets hold one value from ends and one from partEnds, in either order. Loop order
        /// decides which joint wins: the outer end first, then the part end, then the collection
        /// order. sJoint is written only on success.
        /// </summary>
        private bool FindJoint(StringCollection ends, StringCollection partEnds, ref string sJoint)
        {
            foreach (string end in ends)
            {
                foreach (string partEnd in partEnds)
                {
                    foreach (P3dJoint joint in m_joints)
                    {
                        if (joint.FittingElements.Count == 0)
                        {
                            if ((joint.EndConditions1.Contains(end) && joint.EndConditions2.Contains(partEnd)) ||
                                (joint.EndConditions1.Contains(partEnd) && joint.EndConditions2.Contains(end)))
                            {
                                sJoint = joint.Name;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The dictionary keys are the adapter's port names, and each value lists that port's end
        /// conditions. Each pair of ports i &lt; j is tried in two orientations. First port i must
        /// link to the first side and port j to the second, then the reverse. The first pair that
        /// works sets PortIn and PortOut. With fewer than two ports no pair is tried and false is
        /// returned.
        /// </summary>
        private bool FindJoints(Dictionary<string, StringCollection> ends, StringCollection end1s, StringCollection end2s, ref string sJoint1, ref string sJoint2)
        {
            StringCollection endKeys = new StringCollection();

            foreach (KeyValuePair<string, StringCollection> item in ends)
            {
                endKeys.Add(item.Key);
            }

            for (int i = 0; i < endKeys.Count - 1; i++)
            {
                for (int j = i + 1; j < endKeys.Count; j++)
                {
                    StringCollection partEnds1 = ends[endKeys[i]];
                    StringCollection partEnds2 = ends[endKeys[j]];

                    // If the first FindJoint succeeds and the second fails, sJoint1 is still
                    // overwritten. Callers use sJoint1 and sJoint2 only when the whole search
                    // returns true.
                    if (FindJoint(partEnds1, end1s, ref sJoint1) && FindJoint(partEnds2, end2s, ref sJoint2))
                    {
                        m_adapter.PortIn = endKeys[i];
                        m_adapter.PortOut = endKeys[j];
                        return true;
                    }
                    else if (FindJoint(partEnds2, end1s, ref sJoint1) && FindJoint(partEnds1, end2s, ref sJoint2))
                    {
                        m_adapter.PortIn = endKeys[j];
                        m_adapter.PortOut = endKeys[i];
                        return true;
                    }
                }
            }

            // On failure the ports are cleared, so btnOK_Click stores empty ports unless a later
            // preview finds a match.
            m_adapter.PortIn = "";
            m_adapter.PortOut = "";

            return false;
        }        

        /// <summary>
        /// Builds the summary in this shape: first-side ends, end label, first joint, joint label,
        /// adapter part, second joint, joint label, second-side ends, end label. Segments are
        /// joined by " - ", and "?" marks a missing piece. Because it calls FindJoints, it also
        /// decides the adapter ports that OK will save, so it must run after every change to the
        /// ends or the part.
        /// </summary>
        private void ShowTextPreview()
        {
            string currentSpec = PnP3dUtils.GetCurrentSpec();
            Dictionary<string, StringCollection> ends = new Dictionary<string, StringCollection>();
            SpecManager specManager = SpecManager.GetSpecManager();
            // A missing spec manager counts as a failed lookup, so both joints show as "?".
            bool bFound = specManager != null && specManager.GetEndConditionsForPart(currentSpec, m_adapter.PartType, m_adapter.Filter, ends);

            string sJoint1 = string.Empty;
            string sJoint2 = string.Empty;
            bool bJointFound = FindJoints(ends, GetCheckedEndConditionsStrings(true), GetCheckedEndConditionsStrings(false), ref sJoint1, ref sJoint2);

            string s = "?";

            StringBuilder sb = new StringBuilder();

            if (clstboxEnd1.CheckedItems.Count == 0)
            {
                sb.Append(s);
            }
            else
            {
                int index = 0;

                foreach (object fitting in clstboxEnd1.CheckedItems)
                {
                    if (index != 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(fitting.ToString());

                    index++;
                }
            }

            sb.Append(String.Format(" {0}", ProjectManagerUI.LocalResources.IDS_END));
            sb.Append(" - ");

            // A joint name is shown only when the port lookup and the joint search both succeed.
            if (!bFound || !bJointFound)
            {
                sb.Append(s);
            }
            else
            {
                sb.Append(sJoint1);
            }

            sb.Append(String.Format(" {0}", ProjectManagerUI.LocalResources.IDS_JOINT));
            sb.Append(" - ");
            sb.Append(String.IsNullOrEmpty(txtboxConnComp.Text) ? s : txtboxConnComp.Text);
            sb.Append(" - ");

            if (!bFound || !bJointFound)
            {
                sb.Append(s);
            }
            else
            {
                sb.Append(sJoint2);
            }
            
            sb.Append(String.Format(" {0}", ProjectManagerUI.LocalResources.IDS_JOINT));
            sb.Append(" - ");

            if (clstboxEnd2.CheckedItems.Count == 0)
            {
                sb.Append(s);
            }
            else
            {
                int index = 0;

                foreach (object fitting in clstboxEnd2.CheckedItems)
                {
                    if (index != 0)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(fitting.ToString());

                    index++;
                }
            }
            sb.Append(String.Format(" {0}", ProjectManagerUI.LocalResources.IDS_END));

            lblJointSummary.Text = sb.ToString();
        }

        /// <summary>
        /// Starts by showing the placeholder label, so every early return leaves only the label
        /// visible. The picture box is shown only at the end.
        /// </summary>
        private void ShowImagePreview()
        {
            m_PreviewCtrlGraphical.Visible = false;
            m_PreviewStatic.Visible = true;

            if (m_PreviewCtrlGraphical == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(m_adapter.PartType))
            {
                return;
            }

            try
            {
                string sImageFile = Interop.PnP3dInterop.GetLarge3dPreviewImage(m_adapter.PartType);

                if (String.IsNullOrEmpty(sImageFile))
                {
                    return;
                }

                // Any exception from the interop call or the image load disables OK until
                // EnableButtonOK runs again.
                Image image = Image.FromFile(sImageFile);

                if (image == null)
                {
                    return;
                }

                CalculatePreviewSizeAndLocation(image.Width, image.Height);

                m_PreviewCtrlGraphical.Image = image;
            }
            catch
            {
                btnOK.Enabled = false;
            }

            m_PreviewStatic.Visible = false;
            m_PreviewCtrlGraphical.Visible = true;
        }        

        /// <summary>
        /// Returns the checked names as an ArrayList, the form stored in the joint's EndConditions1
        /// and EndConditions2.
        /// </summary>
        private ArrayList GetCheckedEndConditions(bool end1)
        {
            CheckedListBox listBox = end1 ? clstboxEnd1 : clstboxEnd2;

            ArrayList endConditions = new ArrayList();

            foreach (object condition in listBox.CheckedItems)
            {
                endConditions.Add(condition.ToString());
            }

            return endConditions;
        }

        /// <summary>
        /// Returns the same names as a StringCollection, the form FindJoint searches.
        /// </summary>
        private StringCollection GetCheckedEndConditionsStrings(bool end1)
        {
            CheckedListBox listBox = end1 ? clstboxEnd1 : clstboxEnd2;

            StringCollection endConditions = new StringCollection();

            foreach (object condition in listBox.CheckedItems)
            {
                endConditions.Add(condition.ToString());
            }

            return endConditions;
        }

        /// <summary>
        /// Produces the string form of a side's checked ends that is passed to
        /// SetConnectionComponentDlg.
        /// </summary>
        private string GetCheckedEndConditionsString(bool end1)
        {
            return JointUtils.GetCheckedEndConditionsString(end1 ? clstboxEnd1 : clstboxEnd2);
        }

        /// <summary>
        /// The summary is rebuilt before OK is re-evaluated, so the adapter ports follow the
        /// current checks.
        /// </summary>
        private void clstboxEnd1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowTextPreview();
            EnableButtonOK();
        }

        private void clstboxEnd2_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowTextPreview();
            EnableButtonOK();
        }

        private void txtboxJointName_TextChanged(object sender, EventArgs e)
        {
            EnableButtonOK();
        }

        private void btnConnComp_Click(object sender, EventArgs e)
        {
            // The picker receives the current name, part, filter and both sides' checked ends. The
            // adapter changes only if the picker returns OK.
            SetConnectionComponentDlg dlg = new SetConnectionComponentDlg(txtboxJointName.Text, m_adapter.PartType, m_adapter.Filter, GetCheckedEndConditionsString(true), GetCheckedEndConditionsString(false));

            if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(dlg))
            {
                txtboxConnComp.Text = dlg.ConnectionPartDisplayName;
                m_sConnPart = txtboxConnComp.Text;
                // The part class and filter both feed the next spec lookup in ShowTextPreview.
                m_adapter.PartType = dlg.ConnectionPartClass;
                m_adapter.Filter = dlg.Filter;
                ShowImagePreview();
                ShowTextPreview();
                EnableButtonOK();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Starting from None keeps the dialog open when a check fails and returns; only the
            // final line closes it with OK.
            DialogResult = DialogResult.None;

            if(m_index == -1)
            {
                string name = txtboxJointName.Text.Trim();

                // Every character of the trimmed name must be a letter, so digits, spaces and
                // punctuation are rejected.
                for (int i = 0; i < name.Length; i++)
                {
                    if (!char.IsLetter(name, i))
                    {
                        ProjectManagerUI.TaskDialogs.ShowErrorDialog(this, ProjectManagerUI.LocalResources.IDS_JOINT_INVALID_DLG,
                            ProjectManagerUI.LocalResources.IDS_JOINT_INVALID);

                        txtboxJointName.Select(0, txtboxJointName.Text.Length);
                        txtboxJointName.Focus();

                        return;
                    }
                }

                // Names are compared ignoring case, so "Weld" clashes with an existing "WELD".
                foreach (P3dJoint j in m_joints)
                {
                    string strJointName = j.Name;

                    if (string.Compare(strJointName, txtboxJointName.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ProjectManagerUI.TaskDialogs.ShowErrorDialog(this, ProjectManagerUI.LocalResources.IDS_ADD_JOINT_ERROR_TITLE,
                            ProjectManagerUI.LocalResources.IDS_ADD_JOINT_ERROR_HEADER);
                        return;
                    }
                }

                P3dJoint joint = new P3dJoint();
                joint.Name = txtboxJointName.Text.Trim();
                PnP3dUtils.SetJointDescription(joint, txtboxJointDescription.Text.Trim());
                joint.EndConditions1 = GetCheckedEndConditions(true);
                joint.EndConditions2 = GetCheckedEndConditions(false);
                // The working adapter object itself goes into the new joint, with the ports set by
                // the last ShowTextPreview.
                joint.FittingElements.Add(m_adapter);                
                joint.IsImperialMetric = cbIsImperialMetric.Checked;

                m_joints.Add(joint);
                // Index now points at the new joint. It stays -1 if the add is cancelled.
                m_index = m_joints.Count - 1;
            }
            else
            {
                P3dJoint joint = m_joints[m_index];
                PnP3dUtils.SetJointDescription(joint, txtboxJointDescription.Text.Trim());
                joint.EndConditions1 = GetCheckedEndConditions(true);
                joint.EndConditions2 = GetCheckedEndConditions(false);
                joint.IsImperialMetric = cbIsImperialMetric.Checked;

                // Only the first fitting element is updated, field by field, matching the element
                // the constructor copied from.
                P3dJointElement adapter = joint.FittingElements[0] as P3dJointElement;

                if (adapter != null)
                {
                    adapter.PartType = m_adapter.PartType;
                    adapter.Filter = m_adapter.Filter;
                    adapter.PortIn = m_adapter.PortIn;
                    adapter.PortOut = m_adapter.PortOut;
                }
            }

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns -1 after a cancelled add; otherwise it returns the position of the added or
        /// modified joint.
        /// </summary>
        public int Index
        {
            get
            {
                return m_index;
            }
        }

        /// <summary>
        /// Holds the name passed to the constructor, or the name last chosen through the
        /// connection-component picker.
        /// </summary>
        public string ConnectionPartDisplayName
        {
            get
            {
                return m_sConnPart;
            }
        }

        private void btnToHelp_Click(object sender, EventArgs e)
        {
            InvokeHelp();
        }

        /// <summary>
        /// Opens the add or modify help topic, depending on the dialog's mode.
        /// </summary>
        private void InvokeHelp()
        {
            if (m_index == -1)
            {
                ProjectManagerUI.HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsSetupCompoundJoint");
            }
            else
            {
                ProjectManagerUI.HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsModifyCompoundJoint");
            }
        }

        private void AddModifyComplexJointDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            InvokeHelp();
        }

        private void lblLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            InvokeHelp();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls from resources and wires their events. Both lists are sorted and
        /// check an item on click. OK is the accept button, and Cancel returns DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddModifyComplexJointDlg));
            this.label1 = new System.Windows.Forms.Label();
            this.txtboxJointName = new System.Windows.Forms.TextBox();
            this.btnToHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblJointSummary = new System.Windows.Forms.Label();
            this.clstboxEnd2 = new System.Windows.Forms.CheckedListBox();
            this.clstboxEnd1 = new System.Windows.Forms.CheckedListBox();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.m_PreviewStatic = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnConnComp = new System.Windows.Forms.Button();
            this.txtboxConnComp = new System.Windows.Forms.TextBox();
            this.txtboxJointDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbIsImperialMetric = new System.Windows.Forms.CheckBox();
            this.lblLearnMore = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.panelPreview.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtboxJointName
            // 
            resources.ApplyResources(this.txtboxJointName, "txtboxJointName");
            this.txtboxJointName.Name = "txtboxJointName";
            this.txtboxJointName.TextChanged += new System.EventHandler(this.txtboxJointName_TextChanged);
            // 
            // btnToHelp
            // 
            resources.ApplyResources(this.btnToHelp, "btnToHelp");
            this.btnToHelp.Name = "btnToHelp";
            this.btnToHelp.UseVisualStyleBackColor = true;
            this.btnToHelp.Click += new System.EventHandler(this.btnToHelp_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.lblJointSummary);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // lblJointSummary
            // 
            resources.ApplyResources(this.lblJointSummary, "lblJointSummary");
            this.lblJointSummary.AutoEllipsis = true;
            this.lblJointSummary.Name = "lblJointSummary";
            // 
            // clstboxEnd2
            // 
            this.clstboxEnd2.CheckOnClick = true;
            this.clstboxEnd2.FormattingEnabled = true;
            resources.ApplyResources(this.clstboxEnd2, "clstboxEnd2");
            this.clstboxEnd2.Name = "clstboxEnd2";
            this.clstboxEnd2.Sorted = true;
            this.clstboxEnd2.SelectedIndexChanged += new System.EventHandler(this.clstboxEnd2_SelectedIndexChanged);
            // 
            // clstboxEnd1
            // 
            this.clstboxEnd1.CheckOnClick = true;
            this.clstboxEnd1.FormattingEnabled = true;
            resources.ApplyResources(this.clstboxEnd1, "clstboxEnd1");
            this.clstboxEnd1.Name = "clstboxEnd1";
            this.clstboxEnd1.Sorted = true;
            this.clstboxEnd1.SelectedIndexChanged += new System.EventHandler(this.clstboxEnd1_SelectedIndexChanged);
            // 
            // panelPreview
            // 
            this.panelPreview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelPreview.Controls.Add(this.m_PreviewStatic);
            resources.ApplyResources(this.panelPreview, "panelPreview");
            this.panelPreview.Name = "panelPreview";
            // 
            // m_PreviewStatic
            // 
            resources.ApplyResources(this.m_PreviewStatic, "m_PreviewStatic");
            this.m_PreviewStatic.Name = "m_PreviewStatic";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnConnComp
            // 
            resources.ApplyResources(this.btnConnComp, "btnConnComp");
            this.btnConnComp.Name = "btnConnComp";
            this.btnConnComp.UseVisualStyleBackColor = true;
            this.btnConnComp.Click += new System.EventHandler(this.btnConnComp_Click);
            // 
            // txtboxConnComp
            // 
            resources.ApplyResources(this.txtboxConnComp, "txtboxConnComp");
            this.txtboxConnComp.Name = "txtboxConnComp";
            this.txtboxConnComp.ReadOnly = true;
            this.txtboxConnComp.TabStop = false;
            // 
            // txtboxJointDescription
            // 
            resources.ApplyResources(this.txtboxJointDescription, "txtboxJointDescription");
            this.txtboxJointDescription.Name = "txtboxJointDescription";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cbIsImperialMetric
            // 
            resources.ApplyResources(this.cbIsImperialMetric, "cbIsImperialMetric");
            this.cbIsImperialMetric.Name = "cbIsImperialMetric";
            this.cbIsImperialMetric.UseVisualStyleBackColor = true;
            // 
            // lblLearnMore
            // 
            resources.ApplyResources(this.lblLearnMore, "lblLearnMore");
            this.lblLearnMore.Name = "lblLearnMore";
            this.lblLearnMore.TabStop = true;
            this.lblLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLearnMore_LinkClicked);
            // 
            // AddModifyComplexJointDlg
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.cbIsImperialMetric);
            this.Controls.Add(this.lblLearnMore);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtboxJointDescription);
            this.Controls.Add(this.clstboxEnd2);
            this.Controls.Add(this.clstboxEnd1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panelPreview);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnToHelp);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtboxJointName);
            this.Controls.Add(this.btnConnComp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtboxConnComp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddModifyComplexJointDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AddModifyComplexJointDlg_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AddModifyComplexJointDlg_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.panelPreview.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private P3dJointCollection m_joints;
        private P3dEndConditionCollection m_endConditions;
        private string m_sConnPart;
        /// <summary>
        /// Holds -1 in add mode; otherwise the position of the joint in m_joints.
        /// </summary>
        private int m_index;
        /// <summary>
        /// Created on first load and placed over m_PreviewStatic in panelPreview.
        /// </summary>
        private PictureBox m_PreviewCtrlGraphical;
        /// <summary>
        /// Working adapter whose part type, filter and ports are edited here; btnOK_Click adds it
        /// to a new joint or copies its fields onto the existing one.
        /// </summary>
        private P3dJointElement m_adapter;
        private IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtboxJointName;
        private System.Windows.Forms.Button btnToHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblJointSummary;
        private System.Windows.Forms.CheckedListBox clstboxEnd2;
        private System.Windows.Forms.CheckedListBox clstboxEnd1;
        private System.Windows.Forms.Panel panelPreview;
        private System.Windows.Forms.Label m_PreviewStatic;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnConnComp;
        private System.Windows.Forms.TextBox txtboxConnComp;
        private System.Windows.Forms.TextBox txtboxJointDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox cbIsImperialMetric;
        private System.Windows.Forms.LinkLabel lblLearnMore;
    }
}
