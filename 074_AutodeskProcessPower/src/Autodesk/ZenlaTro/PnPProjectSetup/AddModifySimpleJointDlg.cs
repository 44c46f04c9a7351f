/*
 * Lets the user add a new joint or modify an existing one inside the joint collection passed in by
 * the caller. The constructor fills the two end condition lists and the fastener list. In modify
 * mode it also checks the joint's current end conditions and fasteners and loads its required and
 * optional match strings into the property grid. On OK, add mode checks the name; then a P3dJoint
 * is built or updated in m_joints, and its fastener elements come from m_jointElements, with
 * filters rewritten for range match conditions. The caller can then read Index, RequiredMatches
 * and OptionalMatches, which are rebuilt from the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.P3dConnectionManager;
using Autodesk.ProcessPower.P3dConnectionManagerUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Expression;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
#pragma warning disable
  public partial class AddModifySimpleJointDlg : Form
  {
    // The joints being added or modified
    private P3dJointCollection m_joints;
    /// <summary>
    /// Offered in both end lists: each name becomes a list item and each description a tooltip
    /// entry.
    /// </summary>
    private P3dEndConditionCollection m_endConditions;
    /// <summary>
    /// Order of this list fixes the indices shared by clstboxFasteners, m_jointElements and
    /// m_editedFilters.
    /// </summary>
    private List<FastenerInfo> m_fasteners;
    // The index of the joint being modified, or -1 to add a new joint
    private int m_index;
    /// <summary>
    /// Running counts of checked items in each end list, kept by the ItemCheck handlers; OK is
    /// enabled only when the name is non-empty and at least one count is nonzero.
    /// </summary>
    private int m_nEndCondition1, m_nEndCondition2;
    /// <summary>
    /// One element per fastener at the same index: an existing element of the joint is reused as
    /// the same object, otherwise a default one is created.
    /// </summary>
    private List<P3dJointElement> m_jointElements; // For modify joint
    /// <summary>
    /// Filters edited through the filter button, keyed by fastener index; they replace an element's
    /// filter only for fasteners checked when OK is pressed.
    /// </summary>
    private Dictionary<int, string> m_editedFilters = new Dictionary<int, string>();
    /// <summary>
    /// Passed to match condition parsing and to the range dialog.
    /// </summary>
    private PnPDatabase m_db;

    /// <summary>
    /// Creates the dialog for adding a new joint (index -1) or modifying an existing one.
    /// </summary>
    /// <param name="joints"></param>
    /// <param name="endConditions"></param>
    /// <param name="fasteners"></param>
    /// <param name="requiredMatches"></param>
    /// <param name="optionalMatches"></param>
    /// <param name="index"></param>
    /// <param name="db"></param>
    public AddModifySimpleJointDlg(P3dJointCollection joints, P3dEndConditionCollection endConditions, List<FastenerInfo> fasteners,
      MatchStrings requiredMatches, MatchStrings optionalMatches, int index, PnPDatabase db)
    {
      InitializeComponent();

      m_joints = joints;
      m_endConditions = endConditions;
      m_fasteners = fasteners;
      m_index = index;
      m_db = db;
      m_nEndCondition1 = 0;
      m_nEndCondition2 = 0;

      m_jointElements = new List<P3dJointElement>();

      // With any collection missing the dialog stays unusable: OK is disabled and the lists,
      // splitter locks and scaling are all skipped.
      if (m_joints == null || m_endConditions == null || m_fasteners == null)
      {
        btnOK.Enabled = false;
        return;
      }

      // m_index is already set, so in modify mode FindJointElement can find the joint's existing
      // elements before the fastener list is built.
      InitJointElements();

      PopulateEndConditionsList();
      PopulateFastenersList();

      if (index == -1)
      {
        // Add Joint
        this.Text = LocalResources.IDS_ADD_JOINT_DLG_TITLE;
        btnOK.Text = LocalResources.IDS_JOINT_DIALOG_ADD;
        txtboxJointName.Select();
        txtboxJointName.Focus();
        txtboxJointDescription.Text = string.Empty;

      }
      else
      {
        // Modify Joint
        this.Text = LocalResources.IDS_MODIFY_JOINT_DLG_TITLE;
        btnOK.Text = LocalResources.IDS_JOINT_DIALOG_MODIFY;
        // In modify mode index is used directly, so it must be a valid position in m_joints.
        txtboxJointName.Text = m_joints[index].Name;

        txtboxJointName.ReadOnly = true;
        txtboxJointName.TabStop = false;
        // An empty strip replaces the default edit menu, so the read-only name cannot be edited
        // through right click either.
        txtboxJointName.ContextMenuStrip = new ContextMenuStrip();  // Disables the right click menu

        txtboxJointDescription.Text = PnP3dUtils.GetJointDescription(m_joints[m_index]);
        cbIsImperialMetric.Checked = m_joints[index].IsImperialMetric;
        
        // SetItemChecked raises ItemCheck, so these calls also raise m_nEndCondition1 and
        // m_nEndCondition2 to match the joint's stored end conditions before EnableOKButton runs.
        CheckEndConditions(true);
        CheckEndConditions(false);
        CheckFasteners();

        // Row Entries
        dgProperty.Rows.Clear();
        // Required rows are added before optional ones; each row's cRequired value records which
        // list it came from.
        DecomposeMatchStrings(true, requiredMatches);
        DecomposeMatchStrings(false, optionalMatches);
        dgProperty.ClearSelection();
      }

      // Disable the movement of the split containers
      splitContainer1.IsSplitterFixed = true;
      splitContainer2.IsSplitterFixed = true;

      // In add mode this leaves OK disabled until a name is typed and an end condition is checked.
      EnableOKButton();
      HippiScaleControls();
    }

    private void HippiScaleControls()
    {
      double dXScale;
      double dYScale;
      int Splitterbuffer = 3;

      dXScale = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
      // Widen the y dominant, but smaller in scale than X.
      dYScale = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1.0) / 10.0 + 1.0;
      this.MinimumSize = new Size(this.Width, Convert.ToInt32(this.Height * dYScale));
      // Each text box is moved to sit directly under its label, whatever size the label has after
      // scaling.
      this.txtboxJointName.Location = new Point(this.lblJoint.Location.X, this.lblJoint.Location.Y + this.lblJoint.Height);
      this.txtboxJointDescription.Location = new Point(this.label1.Location.X, this.label1.Location.Y + this.label1.Height);
    
      // The splitter sits at half the group width less 6 pixels: a 400 pixel group gives 200 - 6 =
      // 194.
      this.splitContainer1.SplitterDistance = this.grpboxConn.Width / 2 - (Splitterbuffer * 2);
      // The second panel is placed from the group's right edge back by the splitter distance and 3
      // more pixels: with Right at 412 and distance 194, X is 412 - 194 - 3 = 215.
      this.splitContainer1.Panel2.Location = new Point(this.grpboxConn.Right - this.splitContainer1.SplitterDistance - Splitterbuffer, this.clstboxEnd1.Location.Y);

      // Column widths grow by the X scale: 100 at a scale of 1.25 becomes 125.
      this.clstboxFasteners.ColumnWidth = Convert.ToInt32(this.clstboxFasteners.ColumnWidth * dXScale);
      this.clstboxEnd1.ColumnWidth = Convert.ToInt32(this.clstboxEnd1.ColumnWidth * dXScale);
      this.clstboxEnd2.ColumnWidth = Convert.ToInt32(this.clstboxEnd2.ColumnWidth * dXScale);
    }

    private void AddModifySimpleJointDlg_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Populates the end condition check list boxes
    /// </summary>
    private void PopulateEndConditionsList()
    {
      // The ToolTips lists are taken by reference, so adding to them here fills the lists held by
      // the controls, in m_endConditions order.
      List<string> endCond1ToolTips = clstboxEnd1.ToolTips;
      List<string> endCond2ToolTips = clstboxEnd2.ToolTips;
      foreach (P3dEndCondition ender in m_endConditions)
      {
        clstboxEnd1.Items.Add(ender.Name);
        clstboxEnd2.Items.Add(ender.Name);
        endCond1ToolTips.Add(ender.Description);
        endCond2ToolTips.Add(ender.Description);
      }
    }

    /// <summary>
    /// Items are the FastenerInfo objects themselves and the list is not sorted, so item i is
    /// m_fasteners[i] and pairs with m_jointElements[i].
    /// </summary>
    private void PopulateFastenersList()
    {
      clstboxFasteners.Items.Clear();
      foreach (FastenerInfo info in m_fasteners)
      {
        clstboxFasteners.Items.Add(info);
      }
    }

    /// <summary>
    /// Checks, in the chosen list, the first item whose text matches each stored end condition
    /// case-insensitively; stored names with no match are skipped.
    /// </summary>
    private void CheckEndConditions(bool endCondition1)
    {
      P3dJoint joint = m_joints[m_index];
      ArrayList arrayList = null;
      CheckedListBox cbEnd = null;
      if (endCondition1)
      {
        arrayList = joint.EndConditions1;
        cbEnd = clstboxEnd1;
      }
      else
      {
        arrayList = joint.EndConditions2;
        cbEnd = clstboxEnd2;
      }
      foreach (object ender in arrayList)
      {
        for (int endIndex = 0; endIndex < cbEnd.Items.Count; endIndex++)
        {
          object nextItem = cbEnd.Items[endIndex];
          if (string.Compare(ender.ToString(), nextItem.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
          {
            cbEnd.SetItemChecked(endIndex, true);
            // Break the end condition loop
            break;
          }
        }
      }
    }

    /// <summary>
    /// Returns the current joint's element whose PartType equals the given name case-insensitively,
    /// or null in add mode, for an out-of-range index or when none matches.
    /// </summary>
    private P3dJointElement FindJointElement(string strPartType)
    {
      if (m_index != -1 && m_index < m_joints.Count)
      {
        P3dJoint joint = m_joints[m_index];
        foreach (P3dJointElement jointElement in joint.JointElements)
        {
          if (string.Compare(strPartType, jointElement.PartType, StringComparison.OrdinalIgnoreCase) == 0)
          {
            return jointElement;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Checks each fastener that already has an element on the joint being modified.
    /// </summary>
    private void CheckFasteners()
    {
      for (int i = 0; i < clstboxFasteners.Items.Count; i++)
      {
        FastenerInfo info = clstboxFasteners.Items[i] as FastenerInfo;
        if (info != null)
        {
          P3dJointElement jointElement = FindJointElement(info.Name);
          if (jointElement != null)
          {
            clstboxFasteners.SetItemChecked(i, true);
          }
        }
      }
    }

    /// <summary>
    /// Builds m_jointElements in m_fasteners order, so index i in the fastener list always has an
    /// element to use on OK and in the filter dialog.
    /// </summary>
    private void InitJointElements()
    {
      foreach (FastenerInfo info in m_fasteners)
      {
        P3dJointElement jointElement = FindJointElement(info.Name);
        if (jointElement == null)
        {
          // Create the new joint element
          jointElement = new P3dJointElement(
            info.Name,
            "S1",
            "S2",
            "NominalDiameter=E1.NominalDiameter");
        }
        // The reused element is the joint's own object, so later changes to its Filter change the
        // joint's element directly.
        m_jointElements.Add(jointElement);
      }
    }

    /// <summary>
    /// A condition counts as a range when any non-empty value contains a comma: Values {"2,4"}
    /// gives true, {"2"} or a null condition gives false.
    /// </summary>
    private bool HasRangeValue(MatchCondition mc)
    {
      if (mc != null)
      {
        if (mc.Values != null && mc.Values.Count > 0)
        {
          foreach (string strValue in mc.Values)
          {
            if (!string.IsNullOrEmpty(strValue))
            {
              if (strValue.Contains(","))
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Returns null for null or empty match strings; otherwise a collection, possibly empty, of the
    /// property names whose conditions hold a range value.
    /// </summary>
    private StringCollection GetRangeConditionPropNames(MatchStrings matchStrings)
    {
      if (matchStrings != null)
      {
        if (matchStrings.Count > 0)
        {
          StringCollection propNames = new StringCollection();
          foreach (MatchString ms in matchStrings)
          {
            MatchCondition mc = MatchCondition.FromMatchString(ms, m_db, false);
            // Is this a range match condition?
            if (HasRangeValue(mc))
            {
              propNames.Add(mc.PropName);
            }
          }
          return propNames;
        }
      }
      return null;
    }

    /// <summary>
    /// Rewrites only when the filter text contains the property name as a substring; it parses,
    /// replaces nodes and formats back to SQL, and any exception leaves strFilter unchanged.
    /// </summary>
    private void ReplaceJointElementMatchString(ref string strFilter, string propName)
    {
      if (!string.IsNullOrEmpty(strFilter))
      {
        if (strFilter.Contains(propName))
        {
          try
          {
            PnPQryParser parser = new PnPQryParser();
            PnPQryNode node = parser.ParseCondition(strFilter);
            node = ReplaceNode(node, propName, parser);
            PnPSQLFormatter sql = new PnPSQLFormatter();
            string filter = node.ToSQLString(sql);
            strFilter = filter;
          }
          catch
          {
          }
        }
      }
    }

    /// <summary>
    /// Walks AND nodes recursively and replaces each equality node whose SQL text contains
    /// propName; other node types are returned unchanged. Example: for NominalDiameter, an equality
    /// starting "C1" becomes "(C1.NominalDiameter=E1.NominalDiameter OR
    /// C1.NominalDiameter=E2.NominalDiameter)".
    /// </summary>
    private PnPQryNode ReplaceNode(PnPQryNode node, string propName, PnPQryParser parser)
    {
      if (node != null)
      {
        if (node.Type() == EQryNodeType.eQryAnd)
        {
          PnPQryAnd qryAnd = node as PnPQryAnd;
          PnPQryNode left = ReplaceNode(qryAnd.Left, propName, parser);
          qryAnd.Left = left;
          PnPQryNode right = ReplaceNode(qryAnd.Right, propName, parser);
          qryAnd.Right = right;
          return node;
        }
        else if (node.Type() == EQryNodeType.eQryEq)
        {
          PnPQryEq qryEq = node as PnPQryEq;
          if (qryEq != null)
          {
            string strQryEq = qryEq.ToSQLString(new PnPSQLFormatter());
            if (strQryEq.Contains(propName))
            {
              // This is a condition for the required prop name
              string conditions = string.Empty;
              // The prefix of the formatted equality decides the form of the new condition: C1,
              // C2, or no prefix.
              if (strQryEq.StartsWith("C1", StringComparison.Ordinal))
              {
                // Range value on existing component - CIII
                conditions = string.Format("(C1.{0}=E1.{0} OR C1.{0}=E2.{0})", propName);
              }
              else if (strQryEq.StartsWith("C2", StringComparison.Ordinal))
              {
                // Range value on existing component - CIV
                conditions = string.Format("(C2.{0}=E1.{0} OR C2.{0}=E2.{0})", propName);
              }
              else
              {
                // Range value on fastener - FIII
                conditions = string.Format("({0}=E1.{0} OR {0}=E2.{0})", propName);
              }
              // Create a new node with the new conditions
              return parser.ParseCondition(conditions);
            }
          }
          else
          {
            // A node typed as equality that is not a PnPQryEq is returned as null, dropping it
            // from its parent AND.
            return null;
          }
        }
      }
      return node;
    }

    /// <summary>
    /// Applies the replacement once per range property name, each pass working on the result of the
    /// one before; empty filters are left alone.
    /// </summary>
    private void ModifyJointElement(P3dJointElement je, StringCollection rangeMcPropNames)
    {
      if (je != null)
      {
        string strFilter = je.Filter;

        if (!string.IsNullOrEmpty(strFilter))
        {
          if (rangeMcPropNames != null)
          {
            if (rangeMcPropNames.Count > 0)
            {
              foreach (string propName in rangeMcPropNames)
              {
                ReplaceJointElementMatchString(ref strFilter, propName);
              }
            }
          }
          je.Filter = strFilter;
        }
      }
    }

    /// <summary>
    /// The joint's element list is cleared and rebuilt from the checked fasteners, so unchecking a
    /// fastener removes its element on OK.
    /// </summary>
    private void GetCheckedFasteners(P3dJoint joint)
    {
      joint.JointElements.Clear();

      // Get the range match conditions
      StringCollection rangeMcPropNames = GetRangeConditionPropNames(this.RequiredMatches);
      
      ArrayList jointElements = joint.JointElements;
      // Each index is both a position in clstboxFasteners and in m_jointElements; an edited filter
      // is applied first, so the range rewrite works on the edited text.
      foreach (int index in clstboxFasteners.CheckedIndices)
      {
        P3dJointElement newJointElement = m_jointElements[index];
        if (m_editedFilters.ContainsKey(index))
          newJointElement.Filter = m_editedFilters[index];
        ModifyJointElement(newJointElement, rangeMcPropNames);
        jointElements.Add(newJointElement);
      }
    }

    /// <summary>
    /// Returns the checked items' text in the list's display order, which is sorted.
    /// </summary>
    private ArrayList GetCheckedEndConditions(bool end1)
    {
      CheckedListBox cbEnd = end1 ? this.clstboxEnd1 : this.clstboxEnd2;
      ArrayList array = new ArrayList();
      foreach (object o in cbEnd.CheckedItems)
      {
        array.Add(o.ToString());
      }
      return array;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      // Resetting to None keeps the form open whenever a check below returns early; only the last
      // line closes it with OK.
      DialogResult = DialogResult.None;

      if (m_index == -1)
      {
        string strName = txtboxJointName.Text.Trim();
        // Check to make sure the name conforms with PnP3dComponent name rules.
        // Specifically, the name must be alphabetic - all characters must be alphabetic.
        for (int i = 0; i < strName.Length; i++)
        {
          // Every character must be a letter: "Flange" passes, while "Flange2" or "Weld Neck" is
          // rejected and the name is selected for correction.
          if (!Char.IsLetter(strName, i))
          {
            MessageBox.Show(LocalResources.IDS_JOINT_INVALID, LocalResources.IDS_JOINT_INVALID_DLG, MessageBoxButtons.OK, MessageBoxIcon.Error);
            txtboxJointName.Select(0, txtboxJointName.Text.Length);
            txtboxJointName.Focus();
            return;
          }
        }

        // Add Joint
        foreach (P3dJoint existingJoint in m_joints)
        {
          // Names are compared case-insensitively, so "flange" clashes with an existing "Flange".
          if (string.Compare(existingJoint.Name, txtboxJointName.Text.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
          {
            MessageBox.Show(
              LocalResources.IDS_ADD_JOINT_ERROR_HEADER,
              LocalResources.IDS_ADD_JOINT_ERROR_TITLE,
              MessageBoxButtons.OK, 
              MessageBoxIcon.Warning);
            return;
          }
        }
        P3dJoint joint = new P3dJoint();
        joint.Name = txtboxJointName.Text.Trim();
        PnP3dUtils.SetJointDescription(joint, txtboxJointDescription.Text.Trim());
        joint.EndConditions1 = this.GetCheckedEndConditions(true);
        joint.EndConditions2 = this.GetCheckedEndConditions(false);
        joint.IsImperialMetric = cbIsImperialMetric.Checked;
        GetCheckedFasteners(joint);
        m_joints.Add(joint);
        // Pointing m_index at the new joint makes Index report its position for the caller.
        m_index = m_joints.Count - 1;
      }
      else
      {
        // Modify Joint
        P3dJoint joint = m_joints[m_index];
        // In modify mode the name is read-only, so only description, end conditions, unit flag and
        // fasteners change.
        PnP3dUtils.SetJointDescription(joint, txtboxJointDescription.Text.Trim());
        joint.EndConditions1 = this.GetCheckedEndConditions(true);
        joint.EndConditions2 = this.GetCheckedEndConditions(false);
        joint.IsImperialMetric = cbIsImperialMetric.Checked;
        GetCheckedFasteners(joint);
      }
      DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Add a new property match to the property match list
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnFindAdd1_Click(object sender, EventArgs e)
    {
      AddProperty(dgProperty);
    }

    private void btnSetRange1_Click(object sender, EventArgs e)
    {
      SetPropertyMatchRange(dgProperty);
    }

    private void btnDelete1_Click(object sender, EventArgs e)
    {
      DeletePropertyMatch(dgProperty);
    }

    /// <summary>
    /// Adds a property name and display name to the match string list.
    /// </summary>
    /// <param name="dgView"></param>
    private void AddProperty(DataGridView dgView)
    {
      // Stays -1 when the selection dialog is cancelled, so no row gets selected.
      int index = -1;
      Select3dObjectDefinitionPropertyDlg selectDlg = new Select3dObjectDefinitionPropertyDlg(true);
      DialogResult dResult = Application.ShowModalDialog(this, selectDlg, false);
      if (dResult == DialogResult.OK)
      {
        bool doesExists = false;
        MatchString newMs = new MatchString();
        // The pair of property name, display name and class name identifies a row for the
        // duplicate check below.
        newMs.Names = new PnP3dPropNamePair(selectDlg.ObjectDefinitionProperty.PropertyName, selectDlg.PropertyDisplayName, selectDlg.ObjectDefinitionProperty.ClassName);

        // Check for duplicates
        for (int i = 0; i < dgView.Rows.Count; i++)
        {
          PnP3dPropNamePair names = null;
          // Rows are compared through the wrapper stored in the cProperty cell; a row holding any
          // other value is skipped.
          ImperialMetricMatchStringWrapper imMsw = dgView["cProperty", i].Value as ImperialMetricMatchStringWrapper;
          if (imMsw != null)
            names = imMsw.MatchString.Names;
          if (!(names == null))
          {
            if (names.Equals(newMs.Names))
            {
              doesExists = true;
              index = i;
              break;
            }
          }
        }

        // New rows start as required; an already listed property is only selected again, never
        // added twice.
        if (doesExists == false)
        {
          // Inserts a new property name and display name row
          dgView.Rows.Add(new DataGridViewRow());
          int index2 = dgView.Rows.Count - 1;
          ImperialMetricMatchStringWrapper imMsw = new ImperialMetricMatchStringWrapper(cbIsImperialMetric, newMs);
          dgView["cRequired", index2].Value = true;
          dgView["cProperty", index2].Value = imMsw;

          index = index2;
        }
      }
      if (index >= 0)
      {
        dgView.Rows[index].Cells[0].Selected = true;
      }
    }

    private void SetPropertyMatchRange(DataGridView dgView)
    {
      // Reads the property cell of the selection; SelectionChanged enables this button only while
      // a row is selected.
      ImperialMetricMatchStringWrapper imMsw = dgView.SelectedCells[1].Value as ImperialMetricMatchStringWrapper;
      SetJointPropertyRangeDlg rangeDlg = new SetJointPropertyRangeDlg(imMsw.MatchString, m_db);
      DialogResult dResult = Application.ShowModalDialog(this, rangeDlg, false);
      if (dResult == DialogResult.OK)
      {
        // A new wrapper replaces the cell value with the dialog's condition, while the row's
        // cRequired value stays as it was.
        imMsw = new ImperialMetricMatchStringWrapper(cbIsImperialMetric, rangeDlg.TheMatchCondition.ToMatchString());
        dgView.SelectedCells[1].Value = imMsw;
      }
    }

    private void DeletePropertyMatch(DataGridView dgView)
    {
      // The row is taken before the confirmation, and it is removed only on the OK button of the
      // task dialog.
      int selectedRow = dgView.SelectedCells[0].RowIndex;
      TaskDialogs.TaskDialogResult result = TaskDialogs.ShowJointSettingsConfirmDeletionDialog(this);
      if (result == TaskDialogs.TaskDialogResult.OkButton)
      {
        dgView.Rows.RemoveAt(selectedRow);
      }
    }

    private void EnableOKButton()
    {
      // Example: name "Weld" with one item checked in either end list enables OK; a name of spaces
      // only does not.
      bool bEnable = ((txtboxJointName.Text.Trim() != "") && (m_nEndCondition1 != 0 || m_nEndCondition2 != 0));
      btnOK.Enabled = bEnable;
    }

    public int Index
    {
      get { return m_index; }
    }

    private void clstboxEnd1_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      // ItemCheck is raised before the check state changes, so an index still in CheckedIndices is
      // being unchecked and lowers the count.
      if (clstboxEnd1.CheckedIndices.Contains(e.Index) == true)
        m_nEndCondition1--;
      else
        m_nEndCondition1++;
      EnableOKButton();
    }

    private void clstboxEnd2_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      if (clstboxEnd2.CheckedIndices.Contains(e.Index) == true)
        m_nEndCondition2--;
      else
        m_nEndCondition2++;
      EnableOKButton();
    }

    private void clstboxFasteners_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      bool bCheckFastenerInfo = false;

      // NewValue is used because the item's check state is not yet updated when ItemCheck is
      // raised.
      if (e.NewValue == CheckState.Checked) bCheckFastenerInfo = true;

      FastenerInfo info = clstboxFasteners.SelectedItem as FastenerInfo;
      if (info != null)
      {
        // The filter button follows the selected item and is enabled only when it is a spec
        // fastener and the toggled item becomes checked.
        btnFastenerFilter.Enabled = info.IsSpecFastener & bCheckFastenerInfo;
      }

      EnableOKButton();
    }

    private void clstboxFasteners_ItemSelected(object sender, EventArgs e)
    {
      FastenerInfo info = clstboxFasteners.SelectedItem as FastenerInfo;
      if (info != null)
      {
        // Enable the filter button only for a checked, spec driven fastener.
        btnFastenerFilter.Enabled = info.IsSpecFastener && clstboxFasteners.CheckedItems.Contains(info);
      }
    }

    public MatchStrings RequiredMatches
    {
      get
      {
        // Rebuilt from the grid on every read, so the result reflects the rows at that moment.
        return ComposeMatchString(true);
      }
    }

    public MatchStrings OptionalMatches
    {
      get
      {
        return ComposeMatchString(false);
      }
    }

    /// <summary>
    /// Splits the grid by the cRequired value: rows A required and B optional give {A} for required
    /// and {B} for optional. Each row's cRequired value must hold a bool for the cast.
    /// </summary>
    private MatchStrings ComposeMatchString(bool requiredMatches)
    {
      if (dgProperty.Rows.Count == 0)
      {
        // An empty grid gives null for both lists rather than an empty collection.
        return null;
      }

      MatchStrings msList = new MatchStrings();

      for (int i = 0; i < dgProperty.Rows.Count; i++)
      {
        bool required = (bool)dgProperty["cRequired", i].Value;
        if ((requiredMatches && required) || (!requiredMatches && !required))
        {
          ImperialMetricMatchStringWrapper imMsw = dgProperty["cProperty", i].Value as ImperialMetricMatchStringWrapper;
          if (imMsw != null)
          {
            msList.Add(imMsw.MatchString);
          }
        }
      }

      return msList;
    }

    private void DecomposeMatchStrings(bool requiredMatches, MatchStrings mslist)
    {
      if (mslist == null)
      {
        return;
      }

      // A single entry whose text equals the localized IDS_NONE string stands for no matches and
      // adds no row.
      if (mslist.Count == 1 && String.Compare(mslist[0].ToString(), LocalResources.IDS_NONE, StringComparison.Ordinal) == 0)
      {
        return;
      }

      foreach (MatchString matchString in mslist)
      {
        // Inserts a new property name and display name row
        dgProperty.Rows.Add(new DataGridViewRow());
        int index = dgProperty.Rows.Count - 1;
        ImperialMetricMatchStringWrapper imMsw = new ImperialMetricMatchStringWrapper(cbIsImperialMetric, matchString);
        dgProperty["cRequired", index].Value = requiredMatches;
        dgProperty["cProperty", index].Value = imMsw;
      }
    }
    
    private void txtboxJointName_TextChanged(object sender, EventArgs e)
    {
      EnableOKButton();
    }

    /// <summary>
    /// Helper button used to access this dialog's hyperlink help.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnHelp_Click(object sender, EventArgs e)
    {
      InvokeHelp();
    }

    /// <summary>
    /// The entry point for invoking help on this dialog. This method manages the state
    /// to navigate a user to either the "Add Joint" or "Modify Joint" section of
    /// the project setup help.
    /// </summary>
    private void InvokeHelp()
    {
      // If the user is adding a joint, send a context that guides the help system to the
      // add joint page
      if( -1 == this.m_index)
      {
        HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsAddJoint");
      }
      // If the user is modifying a joint, send a context that guides the help system to the
      // page that is help for joint modification
      else
      {
        HelpHookup.InvokeHelp("ProjectSetupDialogPlant3DDWGSettingsConnectionsJointSettingsModifyJoint");
      }
    }

    private void AddModifySimpleJointDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      this.InvokeHelp();
    }

    private void lblLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      this.InvokeHelp();
    }

    private void cbIsImperialMetric_CheckedChanged(object sender, EventArgs e)
    {
      // Redrawing makes each cell call ToString again, so the asterisk on NominalDiameter rows
      // follows the checkbox.
      dgProperty.Refresh();
    }

    /// <summary>
    /// Stored as the cProperty cell value; it holds the checkbox itself, so its text follows the
    /// checkbox state live.
    /// </summary>
    private class ImperialMetricMatchStringWrapper
    {
      CheckBox m_cbIsImperialMetric;
      MatchString m_ms;

      public ImperialMetricMatchStringWrapper(CheckBox cbIsImperialMetric, MatchString ms)
      {
        m_cbIsImperialMetric = cbIsImperialMetric;
        m_ms = ms;
      }

      public MatchString MatchString
      {
        get { return m_ms; }
      }

      public bool IsOverriding
      {
        get
        {
         bool isOverriding = false; 
         // Only a NominalDiameter match, compared case-insensitively, is marked while the checkbox
         // is checked.
         if (m_cbIsImperialMetric.Checked == true && String.Compare(m_ms.Names.Name, "NominalDiameter", StringComparison.OrdinalIgnoreCase) == 0)
         {
           isOverriding = true;
         }
         return isOverriding;
        }
      }

      public override string ToString()
      {
        StringBuilder sb = new StringBuilder();
        sb.Append(m_ms.ToString());

        // Example: a NominalDiameter match string is shown with "*" appended while the checkbox is
        // checked.
        if (IsOverriding)
          sb.Append("*");

        return sb.ToString();
      }
    }

    private void dgProperty_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
    {
      try
      {
        // The header row arrives as index -1 and makes the indexer throw; the empty catch swallows
        // that and any other failure.
        DataGridViewCell cell = dgProperty[e.ColumnIndex, e.RowIndex];
        if (cell != null)
        {
          // The tooltip is cleared first so a row that stops overriding loses its old tip.
          cell.ToolTipText = string.Empty;
          //Property name
          if (cell.ColumnIndex == 1)
          {
            ImperialMetricMatchStringWrapper imMsw = cell.Value as ImperialMetricMatchStringWrapper;
            if (imMsw != null)
            {
              if (imMsw.IsOverriding)
              {
                string overridingTT = LocalResources.IDS_IS_IMPERIALMETRIC_ND;
                // The localized format gets a line break as its argument.
                cell.ToolTipText = String.Format(overridingTT, System.Environment.NewLine);
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// The filter is kept in m_editedFilters. It reaches the element and the joint only if the
    /// fastener is checked when OK is pressed.
    /// </summary>
    private void btnFastenerFilter_Click(object sender, EventArgs e)
    {
      // Uses the selected fastener; an earlier edit from this session is shown in preference to
      // the element's own filter.
      int nIndex = clstboxFasteners.SelectedIndex;
      P3dJointElement newJointElement = m_jointElements[nIndex];
      string strFilter = m_editedFilters.ContainsKey(nIndex) ? m_editedFilters[nIndex] : newJointElement.Filter;
      SetConnectionComponentDlg dlg = new SetConnectionComponentDlg(txtboxJointName.Text, newJointElement.PartType, strFilter, JointUtils.GetCheckedEndConditionsString(clstboxEnd1), JointUtils.GetCheckedEndConditionsString(clstboxEnd2), true);

      // Only an OK result stores the filter, and it is held in m_editedFilters until OK of this
      // dialog.
      if (DialogResult.OK == Application.ShowModalDialog(dlg))
        m_editedFilters[nIndex] = dlg.Filter;
    }

    private void dgProperty_SelectionChanged(object sender, EventArgs e)
    {
      // Set Range and Delete read the grid's selected cells, so both stay disabled while no row is
      // selected.
      if (dgProperty.SelectedRows.Count > 0)
      {
        btnSetRange1.Enabled = true;
        btnDelete1.Enabled = true;
      }
      else
      {
        btnSetRange1.Enabled = false;
        btnDelete1.Enabled = false;
      }
    }
  }
#pragma warning restore
}
