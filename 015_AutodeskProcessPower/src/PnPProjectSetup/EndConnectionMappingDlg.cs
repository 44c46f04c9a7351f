/*
 * Shows a dialog that maps each pipe-spec end condition to a P&ID end-connection picklist value
 * and saves the result as an XML class map in the current project folder. The constructor loads
 * the map into a static field before the form's Load event fills the grid, so rows can show
 * existing choices. Column 1 holds the read-only spec entry and column 0 a combo box of P&ID
 * values. Each combo selection edits the in-memory map at once. OK writes that map to disk, and
 * Cancel discards it by nulling the shared field.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonArxUtils;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
  /// <summary>
  /// Class for the setting saved event arguments
  /// </summary>
  public class SettingsSavedEventArgs {
    /// <summary>
    /// Constructor of setting saved event arguments
    /// </summary>
    /// <param name="bCommit"></param>
    public SettingsSavedEventArgs(bool bCommit) {
      m_bCommit = bCommit;
    }

    private bool m_bCommit = true;

    /// <summary>
    /// If commit data
    /// </summary>
    public bool Commit {
      get { return m_bCommit; }
    }

  }

  /// <summary>
  /// Class to manage the end connection map
  /// </summary>
  public partial class EndConnectionMappingDlg : Form
  {
    /// <summary>
    /// Static, so every dialog instance and the EndConnetionMap getter share one map; each new
    /// dialog reloads it, and Cancel sets it to null.
    /// </summary>
    private static PnPMap m_classMapping = null;

    /// <summary>
    /// Used as both Name and ExternalObjectName of the class map that holds the end-connection
    /// pairs, and as the lookup key for finding it again.
    /// </summary>
    private static String PIDToSpecEndConnectionsMapKey = "PnP_PID_To_SPEC_EndConnections_Mappings";
    private static String EndConnectionsPickListName = "EndConnections";
    private static String UNSPECIFIED = "Unspecified";
    
    private P3dEndConditionsConfiguration m_endconditionsConfig;
    private P3dEndConditionCollection m_endConditions;

    /// <summary>
    /// Help topic id passed to HelpHookup by the Help button.
    /// </summary>
    public static string PNP_TOPICID_ENDCONNECTIONMAPPING_DLG = "EndConnectionMappingDialog";

    /// <summary>
    /// Get the map of P3dEndConnection
    /// </summary>
    public PnPMap EndConnetionMap { get { return m_classMapping; } }

    /// <summary>
    /// Constructor for the end connection map dialog
    /// </summary>
    public EndConnectionMappingDlg() {
      Initialization();
    }

    /// <summary>
    /// Initialize the dialog
    /// </summary>
    private void Initialization() {
      InitializeComponent();

      // Only the header arrow is set; the column's SortMode is Programmatic and nothing here
      // sorts, so rows keep the order of m_endConditions.
      this.m_columnSpecEndConnection.HeaderCell.SortGlyphDirection = SortOrder.Ascending;

      // Combo items are PropertyPair objects showing DisplayName, and cell values below are
      // assigned PropertyPair instances to match.
      m_columnPIDEndConnection.DisplayMember = "DisplayName";
      m_columnPIDEndConnection.ValueMember = "Self";

      // Runs before the Load event, so AddRows and the selection handlers see the map from disk.
      LoadClassMap();
    }

    /// <summary>
    /// Load the mapping file
    /// </summary>
    private void LoadClassMap() {
      string strFile = GetMappingFilePath();
      try {
        // Any failure, including a null path from GetMappingFilePath, leaves the map null; mapped
        // values then show as empty, and AddCurrentMap ignores new selections.
        m_classMapping = PnPMap.FromXmlFile(strFile);
      }
      catch {
        m_classMapping = null;
      }
    }

    /// <summary>
    /// To process for loading event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EndConnectionMappingDlg_Load(object sender, EventArgs e) {
      AddRows();
    }

    /// <summary>
    /// Add rows
    /// </summary>
    private void AddRows() {
      // Clearing first lets the method rebuild the grid from scratch.
      m_dgvEndConnection.Rows.Clear();
      List<PropertyPair> pidEndconnections = GetAllPnIDEndConnections();
      if (pidEndconnections == null) {
        pidEndconnections = new List<PropertyPair>();
      }

      GetAllPipeSpecEndConnections();
      // With no spec end conditions the grid stays empty and no mapping is read.
      if (m_endConditions == null || m_endConditions.Count <= 0) {
        return;
      }

      // Creates all rows at once; the loop then fills row i from m_endConditions[i].
      m_dgvEndConnection.Rows.Add(m_endConditions.Count);
      StringCollection arrStrMappedPnIDEndConnections = null;
      StringCollection arrStrMappedSpecEndConnections = null;
      GetAllMappedEndConnections(out arrStrMappedPnIDEndConnections, out arrStrMappedSpecEndConnections);

      for (int i = 0; i < m_endConditions.Count; i++) {
        PropertyPair pair = new PropertyPair();
        pair.PropertyName = m_endConditions[i].Key;
        pair.DisplayName = m_endConditions[i].Name;

        m_dgvEndConnection.Rows[i].Cells[1].Value = pair;
        m_dgvEndConnection.Rows[i].Cells[1].ReadOnly = true;//not editable

        DataGridViewComboBoxCell comboBoxCell = m_dgvEndConnection.Rows[i].Cells[0] as DataGridViewComboBoxCell;
        comboBoxCell.Items.Clear();
        foreach (PropertyPair pidPair in pidEndconnections) {
          comboBoxCell.Items.Add(pidPair);
        }

        // The two mapped lists are parallel, so the index of the spec key picks its P&ID value.
        // Example: specs ["A","B"], P&IDs ["X","Y"]; a row keyed "B" gets index 1 and selects the
        // pair for "Y". This Contains check is case-sensitive, while FindPropertyPair ignores
        // case.
        if (arrStrMappedSpecEndConnections != null && arrStrMappedSpecEndConnections.Contains(pair.PropertyName)) {
          int index = arrStrMappedSpecEndConnections.IndexOf(pair.PropertyName);
          if (index >= 0 && index < arrStrMappedPnIDEndConnections.Count) {
            PropertyPair pidPair = FindPropertyPair(arrStrMappedPnIDEndConnections[index], pidEndconnections);
            // If the stored P&ID value is no longer in the picklist, FindPropertyPair returns null
            // and the cell shows no selection.
            comboBoxCell.Value = pidPair;
          }
          else {
            comboBoxCell.Value = FindPropertyPair(UNSPECIFIED, pidEndconnections);
          }
        }
        else {
          // Unmapped rows default to the picklist entry named Unspecified, or to no selection if
          // the picklist has none.
          comboBoxCell.Value = FindPropertyPair(UNSPECIFIED, pidEndconnections);
        }
      }
    }

    /// <summary>
    /// Find the property pair
    /// </summary>
    /// <param name="propertyName"></param>
    /// <param name="pairs"></param>
    /// <returns></returns>
    private PropertyPair FindPropertyPair(string propertyName, List<PropertyPair> pairs) {
      // Returns the first pair whose PropertyName equals the name, ignoring case, or null if none
      // matches.
      if (pairs == null || pairs.Count <= 0) {
        return null;
      }

      foreach (PropertyPair item in pairs) {
        if (String.Compare(item.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase) == 0) {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Get all pipe end connections
    /// </summary>
    private void GetAllPipeSpecEndConnections() {
      try {
        // Reads EndCodesConfig.xml from the Support folder under the roaming root. Errors are
        // swallowed, so m_endconditionsConfig keeps its previous value, which is null on first
        // use.
        P3dEndConditionsUtils.LoadAndSetInstance(Path.Combine(Path.Combine(CommonArxUtils.GetRoamingRootFolderPath(), "Support"), "EndCodesConfig.xml"));
        m_endconditionsConfig = P3dEndConditionsUtils.Instance;
      }
      catch {
      }

      if (m_endconditionsConfig != null) {
        m_endConditions = m_endconditionsConfig.EndConditions;
      }
    }

    /// <summary>
    /// Get all P&amp;ID end connections
    /// </summary>
    /// <returns></returns>
    private List<PropertyPair> GetAllPnIDEndConnections() {
      List<PropertyPair> arrPairs = new List<PropertyPair>();

      // Without a P&ID project part, or when the EndConnections picklist is missing or its lookup
      // throws, the result is an empty list rather than null.
      Project pnIDProject = PlantInstance.PlantApplication.ProjectPart("PnID");
      if (pnIDProject == null) {
        return arrPairs;
      }

      PnPPicklist EndConnectionsPicklist = null;
      try {
        EndConnectionsPicklist = pnIDProject.Picklists[EndConnectionsPickListName];
      }
      catch {
        EndConnectionsPicklist = null;
      }
      if (EndConnectionsPicklist == null) {
        return arrPairs;
      }

      foreach (PnPPicklistItem PicklistItem in EndConnectionsPicklist) {
        PropertyPair pair = new PropertyPair();
        // PropertyName keeps the internal picklist value, which is what gets saved to the map;
        // only DisplayName is localized.
        pair.PropertyName = PicklistItem.Value;

        string strInternalValue = PicklistItem.Value;
        string strLocalizedValue = String.Empty;
        // The localized string replaces the display text only when the lookup succeeds and returns
        // a non-empty value.
        if (pnIDProject.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.MANAGER_STRING_TABLE, strInternalValue, ref strLocalizedValue) && !String.IsNullOrEmpty(strLocalizedValue)) {
          strInternalValue = strLocalizedValue;
        }
        pair.DisplayName = strInternalValue;
        arrPairs.Add(pair);
      }

      return arrPairs;
    }

    /// <summary>
    /// Get all mapped PnID end connections and pipe spec mapped end connections
    /// </summary>
    /// <param name="arrStrMappedPnIDEndConnections"></param>
    /// <param name="arrStrMappedSpecEndConnections"></param>
    private void GetAllMappedEndConnections(out StringCollection arrStrMappedPnIDEndConnections, out StringCollection arrStrMappedSpecEndConnections) {
      // Both outputs are always non-null, so callers can index them without null checks.
      arrStrMappedPnIDEndConnections = new StringCollection();
      arrStrMappedSpecEndConnections = new StringCollection();

      if (m_classMapping == null) {
        return;
      }
      // Missing collection or class map entries are created in the in-memory map, so a later save
      // writes them even if the user changes nothing.
      PnPClassMapCollection classMapCollection = m_classMapping.ClassPropertyMaps;
      if (classMapCollection == null) {
        classMapCollection = new PnPClassMapCollection();
        m_classMapping.ClassPropertyMaps = classMapCollection;
      }
      PnPClassMap classMap = m_classMapping.FindClassPropertyMapByClassName(PIDToSpecEndConnectionsMapKey);
      if (classMap == null) {
        classMap = new PnPClassMap();
        classMap.Name = PIDToSpecEndConnectionsMapKey;
        classMap.ExternalObjectName = PIDToSpecEndConnectionsMapKey;
        classMapCollection.Add(classMap);
      }

      if (classMap.PropertyPairCollection == null || classMap.PropertyPairCollection.Count <= 0) {
        return;
      }

      // Each pair adds to both lists at the same index: the P&ID value from ExternalPropertyName
      // and the spec key from Name.
      foreach (PnPPropertyPair pair in classMap.PropertyPairCollection) {
        arrStrMappedPnIDEndConnections.Add(pair.ExternalPropertyName);
        arrStrMappedSpecEndConnections.Add(pair.Name);
      }
    }

    /// <summary>
    /// Click on the help button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_btnHelp_Click(object sender, EventArgs e) {
      HelpHookup.InvokeHelpTopic(PNP_TOPICID_ENDCONNECTIONMAPPING_DLG);
    }

    /// <summary>
    /// Click on the cancel button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_btnCancel_Click(object sender, EventArgs e) {
      // Nulling the shared map makes EndConnetionMap return null after Cancel, so callers can tell
      // nothing should be applied.
      m_classMapping = null;
      this.Close();
    }

    /// <summary>
    /// Click on the ok button
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_btnOK_Click(object sender, EventArgs e) {
      // Edits were already applied to m_classMapping during selection, so saving just writes the
      // whole map; write errors are swallowed in SaveMappings.
      SaveMappings();
      this.Close();
    }

    /// <summary>
    /// Save mapping
    /// </summary>
    private void SaveMappings() {
      string strFile = GetMappingFilePath();

      try{
        m_classMapping.ToXmlFile(strFile);
      }
      catch {
      }
    }

    /// <summary>
    /// Get the mapping file path
    /// </summary>
    /// <returns></returns>
    private string GetMappingFilePath() {
      string strFile = PlantInstance.PlantApplication.CurrentProject.ProjectFolderPath;
      // Returns null when the current project folder is unset or does not exist on disk.
      if (String.IsNullOrEmpty(strFile) || !Directory.Exists(strFile)) {
        return null;
      }

      return (strFile + @"\\PIDToSpecClassMapping.xml");      
    }

    /// <summary>
    /// To process for the editing event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_dgvEndConnection_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {
      // Only the P&ID combo column hooks selection changes; the spec column is read-only.
      if (m_dgvEndConnection.CurrentCell.ColumnIndex == 0 && e.Control is ComboBox) {
        (e.Control as ComboBox).SelectedIndexChanged += new EventHandler(CmbBox_SelectedIndexChanged);
      }
    }

    /// <summary>
    /// Change the selected index for the combo box
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CmbBox_SelectedIndexChanged(object sender, EventArgs e) {
      DataGridViewComboBoxEditingControl comboBox = sender as DataGridViewComboBoxEditingControl;
      // Selection changes with no PropertyPair item selected are ignored.
      PropertyPair pidPair = comboBox.SelectedItem as PropertyPair;
      if (pidPair == null) {
        return;
      }
      int rowIndex = comboBox.EditingControlRowIndex;
      PropertyPair specPair = m_dgvEndConnection.Rows[rowIndex].Cells[1].Value as PropertyPair;
      if (specPair == null) {
        return;
      }

      // An existing pair for this spec key is updated in place; otherwise AddCurrentMap creates a
      // new one.
      PnPPropertyPair mappedPropPair = MappingUtils.GetMappedPropertyPair(m_classMapping, specPair.PropertyName, PIDToSpecEndConnectionsMapKey);
      if (mappedPropPair == null) {
        AddCurrentMap(pidPair);
      }
      else {
        mappedPropPair.ExternalPropertyName = pidPair.PropertyName;
      }
    }

    /// <summary>
    /// Add current map
    /// </summary>
    /// <param name="pidPair"></param>
    private void AddCurrentMap(PropertyPair pidPair) {
      if (pidPair == null) {
        return;
      }
      if (m_classMapping == null) {
        return;
      }

      PnPClassMapCollection classMapCollection = m_classMapping.ClassPropertyMaps;
      if (classMapCollection == null) {
        classMapCollection = new PnPClassMapCollection();
        m_classMapping.ClassPropertyMaps = classMapCollection;
      }
      PnPClassMap classMap = m_classMapping.FindClassPropertyMapByClassName(PIDToSpecEndConnectionsMapKey);
      if (classMap == null) {
        classMap = new PnPClassMap();
        classMap.Name = PIDToSpecEndConnectionsMapKey;
        classMap.ExternalObjectName = PIDToSpecEndConnectionsMapKey;
        classMapCollection.Add(classMap);
      }

      // Same lookup-or-create sequence as GetAllMappedEndConnections, so both methods work with
      // the one class map stored under the shared key.
      PnPPropertyPairCollection pairCollection = classMap.PropertyPairCollection;
      if (pairCollection == null) {
        pairCollection = new PnPPropertyPairCollection();
      }
      PnPPropertyPair pair = new PnPPropertyPair();
      pair.ExternalPropertyName = pidPair.PropertyName;
      // The editing combo belongs to the current cell, so its row gives the spec entry. pidPair is
      // reused here to hold that row's spec pair, whose key becomes the map pair's Name.
      int rowIndex = m_dgvEndConnection.CurrentCell.RowIndex;
      pidPair = m_dgvEndConnection.Rows[rowIndex].Cells[1].Value as PropertyPair;
      pair.Name = pidPair.PropertyName;
      // Checks whether the collection already holds an equal pair before adding; any exception
      // from Add is swallowed.
      if (!pairCollection.Contains(pair)) {
        try {
          pairCollection.Add(pair);
        }
        catch {
        }
      }
    }

  }
}
