/*
 * Provides the project-settings page where piping layer and colour automation schemes are listed,
 * created, renamed, deleted, made current and edited. Initialize loads the piping project part,
 * fills the layer and colour-by combo boxes from the PipeRunComponent table's columns, and then
 * selects the current scheme. ShowScheme loads a scheme into the controls.
 * PopulateColorSettingsDataGrid then fills the grid from the scheme's stored colours and
 * reconciles the rows with the column's picklist. Every handler that changes the project first
 * asks Util.SetCurrentProjectExclusiveMode and stops if that fails. CurrentEditingScheme holds the
 * scheme whose settings the controls currently show and edit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.P3dProjectSetup;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
  /// <summary>
  /// User control hosted by an EditProjectSettingsDlg; the cast in Initialize assumes that parent
  /// form.
  /// </summary>
  public class LayerColorAssignmentUserCtrl : UserControl
  {

    #region Members
    /// <summary>
    /// Parent dialog, passed to Util.SetCurrentProjectExclusiveMode by every handler that writes to
    /// the project.
    /// </summary>
    private EditProjectSettingsDlg m_form;
    /// <summary>
    /// Name of the plant database table whose columns feed both combo boxes and whose picklist
    /// attributes drive the colour grid.
    /// </summary>
    private const string PIPERUNCOMPONENTTABLENAME = "PipeRunComponent";
    /// <summary>
    /// Internal name of the extra colour-by entry; choosing it disables the colour grid instead of
    /// listing values.
    /// </summary>
    private const string Colorby_property_Layer_internalName = "ByLayer";
    /// <summary>
    /// Set once the project's LayerAndColorSettingsHandler is subscribed, so repeated Initialize
    /// calls don't subscribe the same handler again.
    /// </summary>
    private bool m_bHandlerAdded;
    private PipingProject m_prj;
    /// <summary>
    /// Set by a left double-click on a scheme item and consumed by BeforeLabelEdit, so only
    /// double-click-started renames go ahead.
    /// </summary>
    private bool m_bDoubleClickItem;
    /// <summary>
    /// Pipe-support option index last applied; SelectedIndexChanged compares against it to tell a
    /// user change from a programmatic one. -1 means nothing recorded yet.
    /// </summary>
    private int m_currentPipeSupportsLayerScheme = -1;
    /// <summary>
    /// Static, so it is shared by every instance and only grows; holds column names of string or
    /// boolean type, which SortCompare orders as text instead of as numbers.
    /// </summary>
    private static List<string> STRING_BOOL_TYPE_PIPING_COLUMNS = new List<string>(); //single-valued types
    #endregion

    #region Properties
    /// <summary>
    /// Scheme whose settings are shown and edited; all project writes from the grid, combos and
    /// pipe-support boxes target this name.
    /// </summary>
    public string CurrentEditingScheme
    {
      get { 
        return m_currentEditingScheme; 
      }
      set { 
        m_currentEditingScheme = value; 
      }
    }
    string m_currentEditingScheme = string.Empty;
    #endregion

    #region Constructors
    /// <summary>
    /// Builds the designer controls only; project data is loaded later by Initialize.
    /// </summary>
    public LayerColorAssignmentUserCtrl()
    {
      InitializeComponent();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// This function is called each time the dialog is displayed.
    /// </summary>
    public void Initialize(System.Windows.Forms.TreeNode node, Autodesk.ProcessPower.ProjectManager.Project prj)
    {
      // Taken from ParentForm, so the control must already be sited in its dialog when Initialize
      // runs.
      m_form = (EditProjectSettingsDlg)ParentForm;

      //Clear the initialization
      this.m_cb_color.Items.Clear();
      // All three lists are rebuilt on every Initialize call, so nothing from an earlier showing
      // of the dialog remains.
      this.lv_schemes.Items.Clear();
      this.m_cb_layer.Items.Clear();
      if (lv_schemes.Columns.Count > 0)
      {
        // The list view has no header, so its single column is stretched to the full width to show
        // whole scheme names.
        lv_schemes.Columns[0].Width = lv_schemes.Width;
      }

      m_dataGridView.Columns[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].ReadOnly = true;
      m_dataGridView.Columns[LayerAndColorSettingsGridColumn.COLUMN_COLOR].ReadOnly = true;

      // If there is no piping project part, Initialize returns here and leaves the controls empty.
      m_prj = (PlantInstance.PlantApplication.ProjectPart("Piping") as PipingProject);
      if (m_prj == null)
      {
        return;
      }
      // Guarantees at least one scheme exists before the list is filled and the current scheme is
      // selected.
      if (m_prj.GetAllSchemes().Count == 0)
      {
        m_prj.CreateDefaultScheme();
      }
      if (m_prj != null && !m_bHandlerAdded) //Only add once.
      {
        m_bHandlerAdded = true;
        m_prj.LayerAndColorSettingsHandler += new LayerAndColorSettingsEvent(SettingsChangeEventHandler);
      }

      bool bAutomate = false;
      m_prj.GetAutomateLayerAndColor(ref bAutomate);
      // Changing Checked here raises CheckedChanged when the value differs from the designer
      // default of true, which writes the same value back through the checkbox handler.
      m_checkBoxAuto.Checked = bAutomate;
      EnableOtherControls(bAutomate);

      // Must run before selectScheme, because ShowScheme selects combo entries by matching
      // internal names among the items added here.
      PopulateLayerAndColorComboBox();

      String sCurrentScheme = String.Empty;
      m_prj.GetCurrentAutomationScheme(ref sCurrentScheme);
      // Reused to write the current scheme's name into the label; the option value makes the
      // handler read it from the project.
      SettingsChangeEventHandler(sCurrentScheme, LayerandColorSettingsEventOption.EventOptionSchemeNameUpdated);

      //Populate schemes in List View
      System.Collections.Specialized.StringCollection retcollection = m_prj.GetAllSchemes();
      foreach (string str in retcollection)
      {
        lv_schemes.Items.Add(str);
      }

      // Runs before selectScheme, while CurrentEditingScheme may still be empty, and
      // ItemSelectionChanged recomputes the buttons once a scheme is selected.
      SetDeleteAndSetCurrentButtionStatus();
      selectScheme(sCurrentScheme);
    }

    /// <summary>
    /// This method is called when the current showing scheme needs to switch to another scheme.
    /// </summary>
    private bool ShowScheme(string scheme, bool bCheckPickList)
    {
      if (m_prj.CheckSchemeExists(scheme) == false)
      {
        return false;
      }

      //Update UI
      //Updata Color By
      string sColorbyPropName = string.Empty;
      m_prj.GetColorByProp(scheme, ref sColorbyPropName);
      foreach (object obj in this.m_cb_color.Items)
      {
        listboxItem listItem = obj as listboxItem;
        if (string.Equals(sColorbyPropName, listItem.m_internalName))
        {
          this.m_cb_color.SelectedItem = obj;
          // The first grid column's header shows the colour-by property's display name, so it
          // always names the property whose values are listed.
          m_dataGridView.Columns[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].HeaderText = listItem.m_displayName;
          break;
        }
      }

      //Update the layer settings
      string sLayerbyPropName = string.Empty;
      m_prj.GetLayerByProp(scheme, ref sLayerbyPropName);
      foreach (object obj in this.m_cb_layer.Items)
      {
        listboxItem listItem = obj as listboxItem;
        if (string.Equals(sLayerbyPropName, listItem.m_internalName))
        {
          this.m_cb_layer.SelectedItem = obj;
          break;
        }
      }

      // Update PipeSupports Layer Options
      string strTemplate = string.Empty;
      m_prj.GetPipeSupportsLayerTemplateProp(scheme, ref strTemplate);
      // An empty template means plant layer settings. A template with '*' holds prefix*suffix, for
      // example "SUP*-X" splits into "SUP" and "-X". Any other text is a custom layer name kept in
      // the prefix box.
      if (string.IsNullOrEmpty(strTemplate))
      {
        // The chained assignment stores m_currentPipeSupportsLayerScheme before SelectedIndex
        // raises SelectedIndexChanged. The handler therefore sees no change, keeps the text loaded
        // here and writes nothing back.
        m_PipeSupportsLayerOptions.SelectedIndex = m_currentPipeSupportsLayerScheme = (int)Constants.PipeSupportLayerOptions.PlantLayerSettings;
      }
      else if (strTemplate.Contains("*"))
      {
        string[] formattedPrefixSuffix = strTemplate.Split('*');
        // Text boxes are filled before the index is set, so the handler's visibility changes show
        // the loaded values.
        m_PipeSupportsLayerPrefix.Text = formattedPrefixSuffix[0];
        m_PipeSupportsLayerSuffix.Text = formattedPrefixSuffix[1];
        m_PipeSupportsLayerOptions.SelectedIndex = m_currentPipeSupportsLayerScheme = (int)Constants.PipeSupportLayerOptions.PrefixAndSuffix;
      }
      else
      {
        m_PipeSupportsLayerPrefix.Text = strTemplate;
        m_PipeSupportsLayerOptions.SelectedIndex = m_currentPipeSupportsLayerScheme = (int)Constants.PipeSupportLayerOptions.Custom;
      }

      // Runs before m_currentEditingScheme is assigned; the grid code reads CurrentEditingScheme,
      // which ItemSelectionChanged normally sets before calling here.
      PopulateColorSettingsDataGrid(sColorbyPropName, bCheckPickList);
      m_currentEditingScheme = scheme;
      return true;
    }
    /// <summary>
    /// Sort the property to display based on the Color By property. 
    /// The value of Color By can be value of sColorbyDisplayName or sColorbyPropName
    /// </summary>
    private void PopulateColorSettingsDataGrid(string colorByProp, bool bCheckPickListPropUpdate)
    {
      m_dataGridView.Rows.Clear();
      // Case-insensitive, so "bylayer" also counts as the layer entry.
      if (String.Compare(colorByProp, Colorby_property_Layer_internalName, StringComparison.OrdinalIgnoreCase) == 0)
      {
        m_dataGridView.Enabled = false;
        return;
      }

      m_dataGridView.Enabled = true;

      //Populate the color settings.
      //First check if the scheme has color settings
      PnPPicklist pickList = GetPickListValue(colorByProp);

      string colorByPropInScheme = string.Empty;
      m_prj.GetColorByProp(CurrentEditingScheme, ref colorByPropInScheme);
      // A mismatch leaves the grid empty; the colour-by combo handler stores the new property
      // first so this comparison succeeds.
      if (String.Equals(colorByPropInScheme, colorByProp) == true) // Matches the current picklist based on the colorby property
      {
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        m_prj.GetColorSettings(CurrentEditingScheme, ref ht);
        // Each entry maps a property value string to its Color. The key becomes the first cell's
        // item and the Color goes into the colour cell's Tag, which CellPainting draws.
        if (ht.Count > 0) //The scheme has color settings, populate to table
        {
          System.Collections.IEnumerator myEnumerator = ht.GetEnumerator();
          while (myEnumerator.MoveNext())
          {
            System.Collections.DictionaryEntry dictEntry = (System.Collections.DictionaryEntry)myEnumerator.Current;
            Color color = dictEntry.Value as Color;
            var row = m_dataGridView.Rows.Add();
            var colorValue = dictEntry.Key.ToString();
            m_dataGridView.Rows[row].Cells[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].Value = CreateSchemeColorItem(pickList, colorValue);
            m_dataGridView.Rows[row].Cells[LayerAndColorSettingsGridColumn.COLUMN_COLOR].Tag = color;
          }
        }

        //Based on the selection of the type of the property in picklist, update the settings from the picklist
        bCheckPickListPropUpdate = true; //This is always true for now.
        if (bCheckPickListPropUpdate == true)
          this.UpdateColorSettingsByLatestSelectionListValues(pickList);

        // Records in grid view are sorted to ascending order based on the color by property 
        //name(using CompareTo method), once the data records are populated into Grid view.
        m_dataGridView.Sort(m_dataGridView.Columns[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE], System.ComponentModel.ListSortDirection.Ascending);
      }
    }
    /// <summary>
    /// Remove the properties which does not existed in the list box selection any more as option, and also add in new properties as options.
    /// </summary>
    private bool UpdateColorSettingsByLatestSelectionListValues(PnPPicklist pickList)
    {
      bool bChanged = false;
      if (pickList == null)
        return bChanged;
      System.Collections.Hashtable ht = new System.Collections.Hashtable();
      // Reads a fresh copy of the stored colours, so values already saved are never added twice.
      m_prj.GetColorSettings(CurrentEditingScheme, ref ht);

      //Remove the properties which does not existed in the list box selection any more as option.
      var colorRows = m_dataGridView.Rows;
      var colorRowsToBeRemoved = new List<DataGridViewRow>();
      foreach (DataGridViewRow row in colorRows)
      {
        PnP3dAutomationSchemeColorItem colorItem = row.Cells[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].Value as PnP3dAutomationSchemeColorItem;
        // Rows whose cell holds no colour item are kept.
        if ((pickList == null) || (colorItem != null && pickList.Contains(colorItem.Value) == false))
        {
          colorRowsToBeRemoved.Add(row);
        }

      }

      //Also add in the property existed in list box selection as options.
      var colorItems = new List<PnPPicklistItem>();
      for (int i = 0; i < pickList.Count; i++)
      {
        var pickListItem = pickList[i];
        string strItem = pickListItem.Value;
        if (!string.IsNullOrEmpty(strItem) && ht.ContainsKey(strItem) == false)
        {
          colorItems.Add(pickListItem);
        }
      }

      // now we have coloritems
      if (colorRowsToBeRemoved.Count > 0 || colorItems.Count > 0)
      {
        if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
          return true;
      }

      foreach (var row in colorRowsToBeRemoved)
      {
        // The row stays readable after removal, so its value can still be used to delete the
        // stored setting.
        m_dataGridView.Rows.Remove(row);
        PnP3dAutomationSchemeColorItem colorItem = row.Cells[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].Value as PnP3dAutomationSchemeColorItem;
        if (colorItem != null)
        {
          m_prj.RemoveColorSetting(CurrentEditingScheme, colorItem.Value);
        }
        bChanged = true;
      }

      if (pickList == null)
      {
        return bChanged;
      }

      // Grid view items should be sorted to ascending order once the Pipesize(set items in picklist as options) are populated into Grid view
      const int maxColorIndex = 8;
      for (int i = 0; i < pickList.Count; i++)
      {
        String strValue = pickList[i].Value;
        if (!string.IsNullOrEmpty(strValue) && ht.ContainsKey(strValue) == false)
        {
          var color = Color.FromColorIndex(ColorMethod.ByAci, (short)((i % maxColorIndex) + 1));
          var row = m_dataGridView.Rows.Add();
          m_dataGridView.Rows[row].Cells[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].Value = CreateSchemeColorItem(pickList, strValue);
          m_dataGridView.Rows[row].Cells[LayerAndColorSettingsGridColumn.COLUMN_COLOR].Tag = color;
          // Each new default is saved to the scheme at once, so the grid and the project stay in
          // step without a separate save.
          m_prj.AddColorSetting(CurrentEditingScheme, strValue, color);
          bChanged = true;
        }
      }
      return bChanged;
    }

    /// <summary>
    /// Wraps the matching picklist item when the value is still listed. Otherwise it builds an item
    /// from the raw value and an empty second string, so stored values missing from the picklist
    /// still show in the grid.
    /// </summary>
    private PnP3dAutomationSchemeColorItem CreateSchemeColorItem(PnPPicklist pickList, string propValue)
    {
      if (pickList != null && pickList.Contains(propValue))
      {
        var pickListItem = pickList[propValue];
        return new PnP3dAutomationSchemeColorItem(pickListItem);
      }
      else
      {
        return new PnP3dAutomationSchemeColorItem(propValue, string.Empty);
      }
    }

    /// <summary>
    /// Get the picklist variable value for the specified property
    /// </summary>
    private PnPPicklist GetPickListValue(string propertyName)
    {
      if (m_prj == null)
      {
        return null;
      }
      var plantDb = m_prj.DataLinksManager.GetPnPDatabase();
      if (plantDb == null)
      {
        return null;
      }
      var pipeRunComponentTable = plantDb.Tables[PIPERUNCOMPONENTTABLENAME];
      if (pipeRunComponentTable == null)
      {
        return null;
      }
      string strDataType = pipeRunComponentTable.GetColumnAttribute(propertyName, "Type");
      if (string.IsNullOrEmpty(strDataType) == true || String.Compare(strDataType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) != 0)
      {
        return null;
      }
      string pickListName = pipeRunComponentTable.GetColumnAttribute(propertyName, "pickListName");
      PnPPicklist picklistArray = null;
      try
      {
        // Any exception from the lookup is treated as a removed picklist and gives null.
        picklistArray = m_prj.Picklists[pickListName];
      }
      catch
      {
        //The pickList is already removed, set it to NULL
        picklistArray = null;
      }
      return picklistArray;
    }

    /// <summary>
    /// Fill in the layer and color combobox
    /// </summary>
    private void PopulateLayerAndColorComboBox()
    {
      // Fetched again as the base Project type; only DataLinksManager and the string table reader
      // are used here.
      Autodesk.ProcessPower.ProjectManager.Project prj = PlantApplication.ProjectPart("Piping");
      if (prj.DataLinksManager == null)
        return;
      PnPDatabase unitDB = prj.DataLinksManager.GetPnPDatabase();
      if (unitDB == null)
        return;
      PnPTable unitTable = unitDB.Tables[PIPERUNCOMPONENTTABLENAME];
      if (unitTable == null)
        return;
      int nCount = unitTable.AllColumns.Count;
      PnPColumn col = null;
      string columnName = string.Empty;
      string displayName = string.Empty;
      string dataType = string.Empty;
      listboxItem listItem;

      for (int i = 0; i < nCount; i++)
      {
        col = unitTable.AllColumns[i];
        if (col != null)
        {
          columnName = col.Name;
          if (string.IsNullOrEmpty(columnName) || col.IsSystem)
          {
            continue;
          }
          dataType = unitTable.GetColumnAttribute(columnName, "type");
          // Flag-type columns are left out of both combos.
          if (!string.IsNullOrEmpty(dataType) && String.Compare(dataType, "PnPFlagType", StringComparison.OrdinalIgnoreCase) == 0)
          {
            continue;
          }

          // The static list keeps each column name once, however many times the dialog is
          // initialized.
          if (!STRING_BOOL_TYPE_PIPING_COLUMNS.Contains(columnName))
          {
            if (col.ColumnType.Equals(typeof(System.String)) || col.ColumnType.Equals(typeof(System.Boolean)))
            {
              STRING_BOOL_TYPE_PIPING_COLUMNS.Add(columnName);
            }
          }

          string ddName = string.Empty;
          if (prj != null && prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.PROJECT, unitTable.Name, columnName, ref ddName))
            displayName = ddName;
          else
            displayName = unitTable.GetColumnAttribute(columnName, PnPDatabase.DisplayNameAttribute);
          if (!string.IsNullOrEmpty(displayName))
            listItem = new LayerAndColorCombobxItem(this.m_cb_layer, displayName, columnName);
          else
            listItem = new LayerAndColorCombobxItem(this.m_cb_layer, columnName, columnName);

          if (String.Compare(dataType, "PnPPickListType", StringComparison.OrdinalIgnoreCase) == 0)
          {
            if (!string.IsNullOrEmpty(unitTable.GetColumnAttribute(columnName, "pickListName")))
            {
              // The same item object goes into both combos, so both show the same display text and
              // internal name.
              this.m_cb_color.Items.Add(listItem);
              this.m_cb_layer.Items.Add(listItem);
            }
          }
          else
            this.m_cb_layer.Items.Add(listItem);
        }
      }

      // Added only to the colour-by combo, after all columns, so it appears last in that list.
      listItem = new LayerAndColorCombobxItem(this.m_cb_layer, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_LAYERCOLORDLG_COLOR_BY_PROP_LAYER, LayerColorAssignmentUserCtrl.Colorby_property_Layer_internalName);
      this.m_cb_color.Items.Add(listItem);
    }

    /// <summary>
    /// Stores the automate flag in the project and enables or disables the other controls only when
    /// the project accepts the new value; if exclusive mode is refused, the checkbox keeps its new
    /// state but nothing is saved.
    /// </summary>
    private void m_checkBoxAuto_CheckedChanged(object sender, EventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;
      if (m_prj == null)
        return;

      bool bNewValue = m_checkBoxAuto.Checked;
      if (m_prj.SetAutomateLayerAndColor(bNewValue))
        this.EnableOtherControls(m_checkBoxAuto.Checked);
    }

    /// <summary>
    /// Changing the colour-by property stores it, clears all existing colour settings of the scheme
    /// and rebuilds the grid. The reconciliation step then gives every picklist value of the new
    /// property a fresh default colour.
    /// </summary>
    private void m_cb_color_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;
      if (m_prj == null)
        return;

      listboxItem selectItem = this.m_cb_color.SelectedItem as listboxItem;
      if (selectItem == null)
        return;

      // Must come before PopulateColorSettingsDataGrid, which fills the grid only when the
      // scheme's stored property equals the one passed in.
      this.m_prj.UpdateColorByProp(this.CurrentEditingScheme, selectItem.m_internalName);
      //Clear the color settings
      this.m_prj.ClearColorSettings(this.CurrentEditingScheme);

      m_dataGridView.Columns[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].HeaderText = selectItem.m_displayName;

      this.PopulateColorSettingsDataGrid(selectItem.m_internalName, true);
    }

    /// <summary>
    /// Stores the layer-by column for the scheme being edited; nothing else in the control depends
    /// on it.
    /// </summary>
    private void m_cb_layer_SelectionChangeCommitted(object sender, EventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;
      if (m_prj == null)
        return;

      listboxItem selectItem = this.m_cb_layer.SelectedItem as listboxItem;
      if (selectItem == null)
        return;

      this.m_prj.UpdateLayerByProp(this.CurrentEditingScheme, selectItem.m_internalName);
    }

    /// <summary>
    /// Custom paint for the colour column: the default cell paint, then a black-outlined square
    /// filled with the colour from the cell's Tag, then the colour's display name. The square's
    /// size equals the height of one line of the grid font. For a 22-pixel cell and a 13-pixel
    /// square, topSpace is (22-13)/2 = 4, which centres it vertically.
    /// </summary>
    private void m_dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      if (e.ColumnIndex == LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE)
      {
        //Only handle the second column.
        return;
      }

      if (e.RowIndex == -1 || e.ColumnIndex == -1)
      {
        return;
      }
      // Paints background, border and any text first, so the square and name are drawn on top.
      e.Paint(e.CellBounds, DataGridViewPaintParts.All);

      var colorRectangleSize = e.Graphics.MeasureString(" ", m_dataGridView.Font).ToSize().Height;
      var topSpace = (e.CellBounds.Height - colorRectangleSize) / 2;

      Color cellColor = this.m_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as Color;
      if (cellColor == null)
      {
        // Cells without a Color tag keep only the default paint and leave Handled false.
        return;
      }
      SolidBrush solidBrush = new SolidBrush(cellColor.ColorValue);
      const int OFFSET_X = 5;
      Rectangle squareRect = new Rectangle(e.CellBounds.X + OFFSET_X, e.CellBounds.Y + topSpace, colorRectangleSize, colorRectangleSize);
      e.Graphics.DrawRectangle(Pens.Black, squareRect);
      e.Graphics.FillRectangle(solidBrush, squareRect);
      // The name starts one square-height to the right of the square's right edge.
      e.Graphics.DrawString(cellColor.ColorNameForDisplay, m_dataGridView.Font, Brushes.Black, new PointF(squareRect.Right + squareRect.Height, squareRect.Y));

      // Stops the grid from painting the cell again over the custom drawing.
      e.Handled = true;
    }

    /// <summary>
    /// Clicking a colour cell opens the AutoCAD colour dialog. The grid is disabled while the
    /// dialog is modal and enabled again on either outcome. On OK the chosen colour goes into the
    /// cell's Tag for painting and is stored for the row's value in the scheme being edited.
    /// </summary>
    private void m_dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;
      // Column 0 holds the values, so only clicks on later columns of real rows go on.
      if (e.ColumnIndex <= 0 || e.RowIndex == -1)
        return;

      m_dataGridView.Enabled = false;

      DataGridViewCell cell = m_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
      var colorDialog = new Autodesk.AutoCAD.Windows.ColorDialog();
      colorDialog.IncludeByBlockByLayer = true;

      if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
      {
        m_dataGridView.Enabled = true;
        return;
      }
      m_dataGridView.Enabled = true;

      cell.Tag = colorDialog.Color;
      PnP3dAutomationSchemeColorItem valueItem = m_dataGridView.Rows[e.RowIndex].Cells[LayerAndColorSettingsGridColumn.COLUMN_PIPESIZE].Value as PnP3dAutomationSchemeColorItem;
      if (valueItem == null)
      {
        return;
      }
      string strValue = valueItem.Value;
      m_prj.UpdateColorSetting(CurrentEditingScheme, strValue, colorDialog.Color);
    }

    /// <summary>
    /// Turns all scheme-editing controls on or off together. The delete button is then decided by
    /// SetDeleteAndSetCurrentButtionStatus rather than simply enabled.
    /// </summary>
    private void EnableOtherControls(bool enable)
    {
      this.m_bt_new.Enabled = enable;
      this.m_cb_color.Enabled = enable;
      this.m_cb_layer.Enabled = enable;
      this.m_dataGridView.Enabled = enable;
      this.m_lblColorBy.Enabled = enable;
      this.m_lblColorSettings.Enabled = enable;
      this.m_lblLayerBy.Enabled = enable;
      this.lv_schemes.Enabled = enable;
      this.m_bt_setCurrent.Enabled = enable;
      m_PipeSupportsLayerOptions.Enabled = enable;
      m_PipeSupportsLayerPrefix.Enabled = enable;
      m_PipeSupportsLayerSuffix.Enabled = enable;

      if (enable)
        SetDeleteAndSetCurrentButtionStatus();
      else
        this.m_bt_delete.Enabled = enable;
    }

    /// <summary>
    /// Connect to the PnP layer and color settings event.
    /// </summary>
    private void SettingsChangeEventHandler(string scheme, LayerandColorSettingsEventOption option)
    {
      if (option == LayerandColorSettingsEventOption.EventOptionSchemeNameUpdated ||
          option == LayerandColorSettingsEventOption.EventOptionAll)
      {
        string curScheme = string.Empty;
        this.m_prj.GetCurrentAutomationScheme(ref curScheme);
        this.m_curSchemeName.Text = curScheme;
      }
    }

    /// <summary>
    /// Collects the listed scheme names for NewAutomationSchemeDlg. On OK it creates the new scheme
    /// in the project as a copy of the chosen source, adds it to the list and selects it, which
    /// loads it into the editors.
    /// </summary>
    private void m_bt_new_Click(object sender, EventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;

      //Find out the current scheme names.
      System.Collections.Specialized.StringCollection schemeNameCol = new System.Collections.Specialized.StringCollection();
      foreach (object listItem in this.lv_schemes.Items)
      {
        System.Windows.Forms.ListViewItem lv_schemesListItem = listItem as System.Windows.Forms.ListViewItem;
        schemeNameCol.Add(lv_schemesListItem.Text);
      }

      NewAutomationSchemeDlg newSchemeDlg = new NewAutomationSchemeDlg(schemeNameCol, this);
      if (System.Windows.Forms.DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(newSchemeDlg))
      {
        string newScheme = newSchemeDlg.SchemeName;
        string copySourceScheme = newSchemeDlg.SourceSchemeName;
        this.m_prj.CreateLayerAndColorSchemeCopy(copySourceScheme, newScheme);
        lv_schemes.Items.Add(newScheme);

        selectScheme(newScheme);

        lv_schemes.Invalidate();
        lv_schemes.Update();
      }
      SetDeleteAndSetCurrentButtionStatus();
    }

    /// <summary>
    /// Delete stays disabled when fewer than two schemes exist or when the scheme being edited is
    /// the current one, and Set Current is disabled for the current one. For example, with one
    /// scheme listed, delete is off even if that scheme isn't current.
    /// </summary>
    private void SetDeleteAndSetCurrentButtionStatus()
    {
      string curScheme = string.Empty;
      if (m_prj != null)
        m_prj.GetCurrentAutomationScheme(ref curScheme);
      bool bCurScheme = (!string.IsNullOrEmpty(curScheme)) && (string.Equals(CurrentEditingScheme, curScheme));
      m_bt_delete.Enabled = !((lv_schemes.Items.Count < 2) || bCurScheme); //not allowed to delete the last scheme or the current scheme
      this.m_bt_setCurrent.Enabled = !bCurScheme;
    }

    /// <summary>
    /// Asks for confirmation and then removes CurrentEditingScheme from the project. When that
    /// succeeds, its list entry is removed and the first remaining scheme is selected, which makes
    /// it the new editing scheme.
    /// </summary>
    private void m_bt_delete_Click(object sender, EventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;

      if (string.IsNullOrEmpty(CurrentEditingScheme))
        return;

      var retButtonClickedOnWarningDlg = Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.ShowWarningYesNoDialog(this,
          Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_WARNING_DIALOG_TITLE,
          string.Format(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_WRN_AUTOMATION_SCHEME_DELETE, CurrentEditingScheme));
      if (retButtonClickedOnWarningDlg != Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.TaskDialogResult.Yes)
        return;

      if (m_prj.RemoveScheme(CurrentEditingScheme))
      {
        foreach (object lv_schemesListItem in lv_schemes.Items)
        {
          var lv_schemesGridItem = lv_schemesListItem as System.Windows.Forms.ListViewItem;
          if (String.Equals(CurrentEditingScheme, lv_schemesGridItem.Text))
          {
            lv_schemes.Items.Remove(lv_schemesGridItem);
            break;
          }
        }
        if (lv_schemes.Items.Count > 0)
        {
          selectScheme(lv_schemes.Items[0].Text);
        }
      }

      SetDeleteAndSetCurrentButtionStatus();
    }

    /// <summary>
    /// Uses the selected scheme, or the focused item when nothing is selected. The alert's answer
    /// decides whether existing objects get a full layer and colour update; any other answer
    /// cancels before the current scheme changes.
    /// </summary>
    private void bt_setCurrent_Click(object sender, EventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;

      string sScheme = string.Empty;
      if (lv_schemes.SelectedItems.Count == 0)
      {
        if (lv_schemes.FocusedItem == null)
          return;
        sScheme = lv_schemes.FocusedItem.Text;
      }
      else
      {
        sScheme = lv_schemes.SelectedItems[0].Text;
      }

      var retButtonClickedOnSetCurrentAutomationSchemeDlg = Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.ShowChangeCurrentAutomationSchemeAlertDialog(this);
      if (retButtonClickedOnSetCurrentAutomationSchemeDlg == Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.TaskDialogResult.HigUpdateLayerAndColorButtonID)
      {
        m_prj.SetLayerColorNeedUpdateAll(true);
      }
      else if (retButtonClickedOnSetCurrentAutomationSchemeDlg == Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.TaskDialogResult.HigKeepCurrentSettingsButtonID)
      {
        m_prj.SetLayerColorNeedUpdateAll(false);
      }
      else
        return;

      if (m_prj.CheckSchemeExists(sScheme))
      {
        m_prj.SetCurrentAutomationScheme(sScheme);
        SetDeleteAndSetCurrentButtionStatus();
      }
    }

    /// <summary>
    /// Selects and focuses the list item whose text matches exactly and shows that scheme; an
    /// unknown name leaves the selection and editors as they are.
    /// </summary>
    private void selectScheme(string scheme)
    {
      foreach (object item in lv_schemes.Items)
      {
        var schemeItem = item as System.Windows.Forms.ListViewItem;
        if (String.Equals(schemeItem != null ? schemeItem.Text : string.Empty, scheme))
        {
          schemeItem.Selected = true;
          lv_schemes.FocusedItem = schemeItem;
          ShowScheme(scheme, false);
          break;
        }
      }
    }


    /// <summary>
    /// Renames the scheme being edited. A null label means the edit ended without a change. Blank
    /// names, names with special characters, unchanged names and names of existing schemes are
    /// rejected.
    /// </summary>
    private void lv_schemes_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
      string newName = e.Label;
      if (newName == null)
      {
        return;
      }
      // Trimmed before all checks, so "  A " is validated and stored as "A".
      newName = newName.Trim();
      if (string.IsNullOrEmpty(newName))
      {
        e.CancelEdit = true;
        return;
      }

      if (HasSpecialCharacters(newName))
      {
        e.CancelEdit = true;
        var strErrMsg = string.Format(Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_WRN_AUTOMATION_SCHEME_INVALID_CHARACTER, @"\ / : * ? "" < > | ; , = '");
        Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.ShowErrorDialog(this, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_INVALID_INPUT_ERROR_TITLE, strErrMsg);
        return;
      }

      if (string.Equals(newName, CurrentEditingScheme))
      {
        e.CancelEdit = true;
        return;
      }

      if (this.m_prj.CheckSchemeExists(newName))
      {
        Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.ShowDuplicateAutomationSchemeNameAlertDialog(this);
        e.CancelEdit = true;
        return;
      }

      // The field is updated before the project call, so later edits already target the new name.
      string oldScheme = CurrentEditingScheme;
      CurrentEditingScheme = newName;
      this.m_prj.UpdateSchemeName(oldScheme, newName);

      if (lv_schemes.SelectedItems.Count != 0)
      {
        lv_schemes.SelectedItems[0].Text = newName;
        // The trimmed name is written to the item directly and the edit is cancelled, so the
        // ListView doesn't replace it with the untrimmed label text.
        e.CancelEdit = true;
      }
    }

    /// <summary>
    /// Check if the input string has special characters
    /// </summary>
    /// <returns>true contains special charcaters;false mean not contains special characters</returns>
    private bool HasSpecialCharacters(string name)
    {
      // Returns true at the first character found in the special set. For example "A;B" stops at
      // ';', and an empty name returns false.
      try
      {
        const string specialString = @"\/:*?""<>|;,='";
        string strTemp = string.Empty;
        for (int i = 0; i < name.Length; i++)
        {
          strTemp = name.Substring(i, 1);
          if (specialString.Contains(strTemp))
            return true;
        }
      }
      catch (Exception)
      {
      }
      return false;
    }

    /// <summary>
    /// Loads a newly selected, existing scheme into the editors and refreshes the buttons;
    /// selecting the scheme already being edited does nothing.
    /// </summary>
    private void lv_schemes_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      if (lv_schemes.SelectedItems == null || lv_schemes.SelectedItems.Count == 0)
      { return; }
      string scheme = lv_schemes.SelectedItems[0].Text;
      if (this.m_prj.CheckSchemeExists(scheme) == false)
      { return; }

      if (string.Equals(scheme, CurrentEditingScheme))
      {
        return;
      }
      CurrentEditingScheme = scheme;
      ShowScheme(scheme, false);
      SetDeleteAndSetCurrentButtionStatus();
    }

    /// <summary>
    /// Clearing the field when hidden makes the first selection after the dialog is shown again
    /// differ from it, so ItemSelectionChanged reloads the scheme.
    /// </summary>
    private void LayerColorAssignmentUserCtrl_VisibleChanged(object sender, EventArgs e)
    {
      if (Visible == false)
        CurrentEditingScheme = string.Empty;
    }

    /// <summary>
    /// Orders the value column. For string or boolean columns it uses an ordinal text comparison.
    /// For other columns it compares numerically when both values parse as double; for example "6"
    /// and "10" give 6-10 = -4, so 6 sorts first, while text comparison would put "10" first.
    /// </summary>
    private void m_dataGridView_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
    {
      //COLUMN_PIPESIZE sorting is allowed. Comparison done on PNPPicklistItems.Value of COLUMN_PIPESIZE.
      if (e.Column.DisplayIndex == LayerAndColorSettingsGridColumn.COLUMN_COLOR)
      { return; }
      //Why not trust the DataGrid Cell value (which is string). Due to picklist, the "sortDataGridView.SortedColumn.HeaderText" need not be picklist name
      listboxItem selectedItem = m_cb_color.SelectedItem as listboxItem;
      if (selectedItem != null)
      {
        //Use like for 6" & >= 8" pipesize
        PnP3dAutomationSchemeColorItem val1 = e.CellValue1 as PnP3dAutomationSchemeColorItem;
        PnP3dAutomationSchemeColorItem val2 = e.CellValue2 as PnP3dAutomationSchemeColorItem;
        if (val1 == null || val2 == null)
        {
          // Rows without colour items fall back to the grid's default comparison.
          e.Handled = false; //Just in case for smart behavior
          return;
        }

        if (STRING_BOOL_TYPE_PIPING_COLUMNS.Contains(selectedItem.m_internalName) == false) //Numeric data type columns
        {
          double value1 = -1;
          double value2 = -1;
          if (double.TryParse(val1.Value, out value1) && double.TryParse(val2.Value, out value2))
            e.SortResult = ((value1 - value2) >= 0) ? 1 : -1;
        }
        else //Non-numeric data type (single-valued & multi-valued) columns
        {
          e.SortResult = string.Compare(val1.Value, val2.Value, StringComparison.Ordinal);
        }

        e.Handled = true; //Custom sorting done
      }
    }

    /// <summary>
    /// A left double-click inside the selected item's bounds sets the flag and starts label
    /// editing, which BeforeLabelEdit then lets through.
    /// </summary>
    private void lv_schemes_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left && lv_schemes.SelectedItems.Count > 0)
      {
        System.Windows.Forms.ListViewItem item = lv_schemes.SelectedItems[0];
        if (item.GetBounds(ItemBoundsPortion.Entire).Contains(e.Location))
        {
          m_bDoubleClickItem = true;
          item.BeginEdit();
        }
      }
    }

    /// <summary>
    /// Cancels a rename when exclusive mode is refused or the edit wasn't started by the
    /// double-click handler. The flag is reset every time, so each rename needs its own
    /// double-click.
    /// </summary>
    private void lv_schemes_BeforeLabelEdit(object sender, LabelEditEventArgs e)
    {
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
      {
        e.CancelEdit = true;
        return;
      }

      if (!m_bDoubleClickItem)
      {
        e.CancelEdit = true;
      }

      m_bDoubleClickItem = false;
    }

    /// <summary>
    /// Shows the full scheme name as a one-second tooltip below the item, only when the measured
    /// text is at least as wide as the item and so may be cut off.
    /// </summary>
    private void lv_schemes_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
    {
      var item = e.Item;
      if (item == null)
      { return; }
      System.Drawing.Graphics graphicsObj = this.lv_schemes.CreateGraphics();
      if (graphicsObj != null)
      {
        var sizeItem = graphicsObj.MeasureString(item.Text, this.lv_schemes.Font).ToSize();
        if (sizeItem.Width >= item.Bounds.Width)
        {
          m_toolTip.Show(item.Text, this.lv_schemes, e.Item.Position.X, e.Item.Position.Y + sizeItem.Height, 1000);
        }
        graphicsObj.Dispose();
      }
    }

    /// <summary>
    /// Keeps the list column at full width and splits the row under the list between the two
    /// combos. With a list width of 223, each combo is (223-23)/2 = 100 wide and the colour combo
    /// starts 123 pixels right of the layer combo, so its right edge lines up with the list width.
    /// The colour-by label follows the colour combo, and the scheme name label stretches to the
    /// list's right edge.
    /// </summary>
    private void lv_schemes_SizeChanged(object sender, EventArgs e)
    {
      int listControlWidth = lv_schemes.Width;

      if (lv_schemes.Columns.Count > 0)
      {
        lv_schemes.Columns[0].Width = listControlWidth;
      }
      int halfWidth = (listControlWidth - 23) / 2;
      m_cb_layer.Size = new System.Drawing.Size(halfWidth, this.Size.Height);
      m_cb_color.Size = m_cb_layer.Size;
      m_cb_color.Location = new System.Drawing.Point(m_cb_layer.Location.X + listControlWidth - halfWidth, m_cb_layer.Location.Y);

      m_lblColorBy.Location = new System.Drawing.Point(m_cb_color.Location.X, m_lblLayerBy.Location.Y);
      m_curSchemeName.Width = listControlWidth - (m_curSchemeName.Location.X - lv_schemes.Location.X);
    }

    /// <summary>
    /// Shows the selected colour-by text as a tooltip below the combo when it is at least as wide
    /// as the combo.
    /// </summary>
    private void m_cb_color_MouseHover(object sender, EventArgs e)
    {
      listboxItem selectedItem = m_cb_color.SelectedItem as listboxItem;
      if (selectedItem == null || string.IsNullOrEmpty(selectedItem.ToString()))
      {
        return;
      }
      var text = selectedItem.ToString();
      System.Drawing.Graphics graphicsObj = this.m_cb_color.CreateGraphics();
      if (graphicsObj != null)
      {
        var sizeItem = graphicsObj.MeasureString(text, this.m_cb_color.Font).ToSize();
        if (sizeItem.Width >= m_cb_color.Bounds.Width)
        {
          m_toolTip.Show(text, this.m_cb_color, 0, m_cb_color.Bounds.Height, 1000);
        }
        graphicsObj.Dispose();
      }
    }

    /// <summary>
    /// Same tooltip rule for the layer-by combo; the measuring uses the colour combo's font and
    /// width, which the resize handler keeps equal to this combo's size.
    /// </summary>
    private void m_cb_layer_MouseHover(object sender, EventArgs e)
    {
      listboxItem selectedItem = m_cb_layer.SelectedItem as listboxItem;
      if (selectedItem == null || string.IsNullOrEmpty(selectedItem.ToString()))
      {
        return;
      }
      var text = selectedItem.ToString();
      System.Drawing.Graphics graphicsObj = this.m_cb_layer.CreateGraphics();
      if (graphicsObj != null)
      {
        var sizeItem = graphicsObj.MeasureString(text, this.m_cb_color.Font).ToSize();
        if (sizeItem.Width >= m_cb_color.Bounds.Width)
        {
          m_toolTip.Show(text, this.m_cb_layer, 0, m_cb_layer.Bounds.Height, 1000);
        }
        graphicsObj.Dispose();
      }
    }

    /// <summary>
    /// It is not possible to store characters such as &lt; &gt; / \ " : ; ? * | = ' in XML; they must be converted into acceptable XML entities. Hence these characters are removed as user enters.
    /// Do not use AutoCAD's Filter.String, since it allows Spaces to remain in the BlockNames/LayerNames, which is violating the naming conventions of project setup tool.
    /// </summary>
    static char[] m_charactersInvalidInLayerName = "<>/\\\":;?*|='".ToCharArray();
    /// <summary>
    /// Replaces each character from the invalid set with '_', for example "a&lt;b" becomes "a_b".
    /// Null, empty or whitespace-only text becomes empty.
    /// </summary>
    private static string filteredLayerName(string text)
    {
      if (string.IsNullOrWhiteSpace(text))
      {
        return string.Empty;
      }
      return string.Join("_", text.Split(m_charactersInvalidInLayerName));
    }

    /// <summary>
    /// Cleans the prefix and suffix boxes, builds the template for the selected pipe-support option
    /// and stores it on the scheme being edited. Prefix and suffix give "prefix*suffix", for
    /// example "SUP" and "-X" give "SUP*-X", which ShowScheme splits again on '*'. Custom uses the
    /// prefix alone, or "0" when it is blank. Plant layer settings stores an empty template.
    /// </summary>
    private void updatePipeSupportsLayerOptions()
    {
      // Prefix Processing
      string prefix = m_PipeSupportsLayerPrefix.Text;
      if (string.IsNullOrWhiteSpace(prefix))
        prefix = string.Empty;
      int indexOfPrefix = prefix.IndexOfAny(m_charactersInvalidInLayerName);
      if (indexOfPrefix >= 0)
      {
        // The cleaned text is also written back to the box, so the user sees what will be stored.
        m_PipeSupportsLayerPrefix.Text = prefix = filteredLayerName(prefix);
      }
      // Suffix Processing
      string suffix = m_PipeSupportsLayerSuffix.Text;
      if (string.IsNullOrWhiteSpace(suffix))
        suffix = string.Empty;
      int indexOfSuffix = suffix.IndexOfAny(m_charactersInvalidInLayerName);
      if (indexOfSuffix >= 0)
      {
        m_PipeSupportsLayerSuffix.Text = suffix = filteredLayerName(suffix);
      }

      bool bInvalidCharsFound = false;
      string templateString = string.Empty;
      switch (m_PipeSupportsLayerOptions.SelectedIndex)
      {
        case (int)Constants.PipeSupportLayerOptions.PrefixAndSuffix:
          templateString = string.Format("{0}*{1}", prefix.Trim(), suffix.Trim());
          bInvalidCharsFound = (indexOfPrefix >= 0 || indexOfSuffix >= 0); // Invalid Chars are found, prompt the user
          break;
        case (int)Constants.PipeSupportLayerOptions.Custom:
          templateString = string.IsNullOrWhiteSpace(prefix) ? "0" : prefix.Trim();
          bInvalidCharsFound = (indexOfPrefix >= 0);
          break;
        case (int)Constants.PipeSupportLayerOptions.PlantLayerSettings:
          templateString = string.Empty; // empty string, default value.
          break;
        // Any other index, such as -1 with nothing selected, stores nothing.
        default:
          return;
      }
      if (!Util.SetCurrentProjectExclusiveMode(true, false, m_form))
        return;
      m_prj.UpdatePipeSupportsLayerTemplateProp(this.CurrentEditingScheme, templateString);

      // Show a warning that the invalid chars are removed.
      if (bInvalidCharsFound)
        Autodesk.ProcessPower.ProjectManagerUI.TaskDialogs.ShowErrorDialog(this,
            Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_INVALID_INPUT_ERROR_TITLE,
            Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_WRN_LAYER_INVALID_CHARS);
    }

    /// <summary>
    /// Shows the boxes and labels the selected option needs. When the index differs from the last
    /// applied one, which means a user change rather than ShowScheme loading a scheme, it puts
    /// default text in the boxes and saves the new template.
    /// </summary>
    private void m_PipeSupportsLayerOptions_SelectedIndexChanged(object sender, EventArgs e)
    {
      ComboBox senderObj = sender as ComboBox;
      if (senderObj == null)
      {
        return;
      }
      // True only for a real change, because ShowScheme updates m_currentPipeSupportsLayerScheme
      // before it sets the index.
      bool bSchemeUpdation = (m_currentPipeSupportsLayerScheme != senderObj.SelectedIndex) ? true : false;
      switch (senderObj.SelectedIndex)
      {
        case (int)Constants.PipeSupportLayerOptions.PrefixAndSuffix:
          this.m_PipeSupportsLayerPrefix.Visible = true;
          this.m_PipeSupportsLayerPrefixLbl.Text = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PIPESUPPORTS_LAYERPREFIX;
          this.m_PipeSupportsLayerPrefixLbl.Visible = true;
          this.m_PipeSupportsLayerSuffix.Visible = true;
          this.m_PipeSupportsLayerSuffixLbl.Visible = true;
          if (bSchemeUpdation)
          {
            this.m_PipeSupportsLayerPrefix.Text = string.Empty;
            this.m_PipeSupportsLayerSuffix.Text = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PIPESUPPORTS_DEFAULT_LAYERSUFFIX;
          }
          break;
        case (int)Constants.PipeSupportLayerOptions.Custom:
          this.m_PipeSupportsLayerPrefix.Visible = true;
          this.m_PipeSupportsLayerPrefixLbl.Text = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PIPESUPPORTS_LAYERNAME;
          this.m_PipeSupportsLayerPrefixLbl.Visible = true;
          this.m_PipeSupportsLayerSuffix.Visible = false;
          this.m_PipeSupportsLayerSuffixLbl.Visible = false;
          if (bSchemeUpdation)
          {
            this.m_PipeSupportsLayerPrefix.Text = Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PIPESUPPORTS_DEFAULT_LAYERNAME;
          }
          break;
        case (int)Constants.PipeSupportLayerOptions.PlantLayerSettings:
          this.m_PipeSupportsLayerPrefix.Visible = false;
          this.m_PipeSupportsLayerPrefixLbl.Visible = false;
          this.m_PipeSupportsLayerSuffix.Visible = false;
          this.m_PipeSupportsLayerSuffixLbl.Visible = false;
          break;
      }
      if (bSchemeUpdation)
        updatePipeSupportsLayerOptions();

      // Recorded last, so the comparison above always uses the previous value.
      m_currentPipeSupportsLayerScheme = senderObj.SelectedIndex;
    }

    /// <summary>
    /// Shared Leave handler for both the prefix and suffix boxes, so typed text is cleaned and
    /// saved when focus moves away.
    /// </summary>
    private void m_PipeSupportsLayerPrefixOrSuffix_Leave(object sender, EventArgs e)
    {
      updatePipeSupportsLayerOptions();
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Designer-created controls; m_toolTip is registered in components and is disposed with it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox m_groupBoxLayerColor;
    private System.Windows.Forms.CheckBox m_checkBoxAuto;
    private System.Windows.Forms.Label m_lblLayerBy;
    private System.Windows.Forms.DataGridView m_dataGridView;
    private System.Windows.Forms.Label m_lblColorBy;
    private System.Windows.Forms.ComboBox m_cb_color;
    private System.Windows.Forms.ComboBox m_cb_layer;
    private System.Windows.Forms.Label m_lblColorSettings;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private System.Windows.Forms.Label m_lb_currentScheme;
    private System.Windows.Forms.Button m_bt_delete;
    private System.Windows.Forms.Button m_bt_new;
    private System.Windows.Forms.Button m_bt_setCurrent;
    private System.Windows.Forms.Label lb_schemes;
    private System.Windows.Forms.ListView lv_schemes;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.DataGridViewTextBoxColumn pipeSizeColumn;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColorColumn;
    private System.Windows.Forms.Label m_curSchemeName;
    private System.Windows.Forms.ToolTip m_toolTip;
    private System.Windows.Forms.ComboBox m_PipeSupportsLayerOptions;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label m_PipeSupportsLayerPrefixLbl;
    private System.Windows.Forms.TextBox m_PipeSupportsLayerSuffix;
    private System.Windows.Forms.TextBox m_PipeSupportsLayerPrefix;
    private System.Windows.Forms.Label m_PipeSupportsLayerSuffixLbl;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.GroupBox groupBox1;

    /// <summary>
    /// Disposes the designer component container along with the control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls, loads localized layout and text from the resource file and wires every
    /// event handler used above, so a handler not connected here never runs.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerColorAssignmentUserCtrl));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      this.m_groupBoxLayerColor = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.m_PipeSupportsLayerSuffixLbl = new System.Windows.Forms.Label();
      this.m_PipeSupportsLayerPrefixLbl = new System.Windows.Forms.Label();
      this.m_PipeSupportsLayerSuffix = new System.Windows.Forms.TextBox();
      this.m_PipeSupportsLayerPrefix = new System.Windows.Forms.TextBox();
      this.m_PipeSupportsLayerOptions = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.m_lblColorSettings = new System.Windows.Forms.Label();
      this.m_cb_color = new System.Windows.Forms.ComboBox();
      this.m_cb_layer = new System.Windows.Forms.ComboBox();
      this.m_lblColorBy = new System.Windows.Forms.Label();
      this.m_dataGridView = new System.Windows.Forms.DataGridView();
      this.pipeSizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.m_lblLayerBy = new System.Windows.Forms.Label();
      this.m_curSchemeName = new System.Windows.Forms.Label();
      this.lv_schemes = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.lb_schemes = new System.Windows.Forms.Label();
      this.m_bt_setCurrent = new System.Windows.Forms.Button();
      this.m_bt_delete = new System.Windows.Forms.Button();
      this.m_bt_new = new System.Windows.Forms.Button();
      this.m_lb_currentScheme = new System.Windows.Forms.Label();
      this.m_checkBoxAuto = new System.Windows.Forms.CheckBox();
      this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.m_groupBoxLayerColor.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // m_groupBoxLayerColor
      // 
      this.m_groupBoxLayerColor.Controls.Add(this.groupBox2);
      this.m_groupBoxLayerColor.Controls.Add(this.groupBox1);
      this.m_groupBoxLayerColor.Controls.Add(this.m_curSchemeName);
      this.m_groupBoxLayerColor.Controls.Add(this.lv_schemes);
      this.m_groupBoxLayerColor.Controls.Add(this.lb_schemes);
      this.m_groupBoxLayerColor.Controls.Add(this.m_bt_setCurrent);
      this.m_groupBoxLayerColor.Controls.Add(this.m_bt_delete);
      this.m_groupBoxLayerColor.Controls.Add(this.m_bt_new);
      this.m_groupBoxLayerColor.Controls.Add(this.m_lb_currentScheme);
      this.m_groupBoxLayerColor.Controls.Add(this.m_checkBoxAuto);
      resources.ApplyResources(this.m_groupBoxLayerColor, "m_groupBoxLayerColor");
      this.m_groupBoxLayerColor.Name = "m_groupBoxLayerColor";
      this.m_groupBoxLayerColor.TabStop = false;
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.m_PipeSupportsLayerSuffixLbl);
      this.groupBox2.Controls.Add(this.m_PipeSupportsLayerPrefixLbl);
      this.groupBox2.Controls.Add(this.m_PipeSupportsLayerSuffix);
      this.groupBox2.Controls.Add(this.m_PipeSupportsLayerPrefix);
      this.groupBox2.Controls.Add(this.m_PipeSupportsLayerOptions);
      this.groupBox2.Controls.Add(this.label1);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // m_PipeSupportsLayerSuffixLbl
      // 
      resources.ApplyResources(this.m_PipeSupportsLayerSuffixLbl, "m_PipeSupportsLayerSuffixLbl");
      this.m_PipeSupportsLayerSuffixLbl.Name = "m_PipeSupportsLayerSuffixLbl";
      // 
      // m_PipeSupportsLayerPrefixLbl
      // 
      resources.ApplyResources(this.m_PipeSupportsLayerPrefixLbl, "m_PipeSupportsLayerPrefixLbl");
      this.m_PipeSupportsLayerPrefixLbl.Name = "m_PipeSupportsLayerPrefixLbl";
      // 
      // m_PipeSupportsLayerSuffix
      // 
      resources.ApplyResources(this.m_PipeSupportsLayerSuffix, "m_PipeSupportsLayerSuffix");
      this.m_PipeSupportsLayerSuffix.Name = "m_PipeSupportsLayerSuffix";
      this.m_PipeSupportsLayerSuffix.Leave += new System.EventHandler(this.m_PipeSupportsLayerPrefixOrSuffix_Leave);
      // 
      // m_PipeSupportsLayerPrefix
      // 
      resources.ApplyResources(this.m_PipeSupportsLayerPrefix, "m_PipeSupportsLayerPrefix");
      this.m_PipeSupportsLayerPrefix.Name = "m_PipeSupportsLayerPrefix";
      this.m_PipeSupportsLayerPrefix.Leave += new System.EventHandler(this.m_PipeSupportsLayerPrefixOrSuffix_Leave);
      // 
      // m_PipeSupportsLayerOptions
      // 
      resources.ApplyResources(this.m_PipeSupportsLayerOptions, "m_PipeSupportsLayerOptions");
      this.m_PipeSupportsLayerOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_PipeSupportsLayerOptions.Items.AddRange(new object[] {
            resources.GetString("m_PipeSupportsLayerOptions.Items"),
            resources.GetString("m_PipeSupportsLayerOptions.Items1"),
            resources.GetString("m_PipeSupportsLayerOptions.Items2")});
      this.m_PipeSupportsLayerOptions.Name = "m_PipeSupportsLayerOptions";
      this.m_PipeSupportsLayerOptions.SelectedIndexChanged += new System.EventHandler(this.m_PipeSupportsLayerOptions_SelectedIndexChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.m_lblColorSettings);
      this.groupBox1.Controls.Add(this.m_cb_color);
      this.groupBox1.Controls.Add(this.m_cb_layer);
      this.groupBox1.Controls.Add(this.m_lblColorBy);
      this.groupBox1.Controls.Add(this.m_dataGridView);
      this.groupBox1.Controls.Add(this.m_lblLayerBy);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // m_lblColorSettings
      // 
      resources.ApplyResources(this.m_lblColorSettings, "m_lblColorSettings");
      this.m_lblColorSettings.Name = "m_lblColorSettings";
      // 
      // m_cb_color
      // 
      resources.ApplyResources(this.m_cb_color, "m_cb_color");
      this.m_cb_color.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cb_color.FormattingEnabled = true;
      this.m_cb_color.Name = "m_cb_color";
      this.m_cb_color.SelectionChangeCommitted += new System.EventHandler(this.m_cb_color_SelectionChangeCommitted);
      this.m_cb_color.MouseHover += new System.EventHandler(this.m_cb_color_MouseHover);
      // 
      // m_cb_layer
      // 
      this.m_cb_layer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cb_layer.FormattingEnabled = true;
      resources.ApplyResources(this.m_cb_layer, "m_cb_layer");
      this.m_cb_layer.Name = "m_cb_layer";
      this.m_cb_layer.SelectionChangeCommitted += new System.EventHandler(this.m_cb_layer_SelectionChangeCommitted);
      this.m_cb_layer.MouseHover += new System.EventHandler(this.m_cb_layer_MouseHover);
      // 
      // m_lblColorBy
      // 
      resources.ApplyResources(this.m_lblColorBy, "m_lblColorBy");
      this.m_lblColorBy.Name = "m_lblColorBy";
      // 
      // m_dataGridView
      // 
      this.m_dataGridView.AllowUserToAddRows = false;
      this.m_dataGridView.AllowUserToDeleteRows = false;
      this.m_dataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources(this.m_dataGridView, "m_dataGridView");
      this.m_dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      this.m_dataGridView.BackgroundColor = System.Drawing.SystemColors.Control;
      this.m_dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.m_dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
      this.m_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.m_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.pipeSizeColumn,
            this.ColorColumn});
      dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
      dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
      dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.m_dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
      this.m_dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
      this.m_dataGridView.MultiSelect = false;
      this.m_dataGridView.Name = "m_dataGridView";
      this.m_dataGridView.RowHeadersVisible = false;
      this.m_dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.m_dataGridView.TabStop = false;
      this.m_dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_dataGridView_CellClick);
      this.m_dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.m_dataGridView_CellPainting);
      this.m_dataGridView.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.m_dataGridView_SortCompare);
      // 
      // pipeSizeColumn
      // 
      resources.ApplyResources(this.pipeSizeColumn, "pipeSizeColumn");
      this.pipeSizeColumn.Name = "pipeSizeColumn";
      this.pipeSizeColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      // 
      // ColorColumn
      // 
      this.ColorColumn.FillWeight = 80F;
      resources.ApplyResources(this.ColorColumn, "ColorColumn");
      this.ColorColumn.Name = "ColorColumn";
      this.ColorColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.ColorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // m_lblLayerBy
      // 
      resources.ApplyResources(this.m_lblLayerBy, "m_lblLayerBy");
      this.m_lblLayerBy.Name = "m_lblLayerBy";
      // 
      // m_curSchemeName
      // 
      this.m_curSchemeName.AutoEllipsis = true;
      resources.ApplyResources(this.m_curSchemeName, "m_curSchemeName");
      this.m_curSchemeName.Name = "m_curSchemeName";
      // 
      // lv_schemes
      // 
      resources.ApplyResources(this.lv_schemes, "lv_schemes");
      this.lv_schemes.AutoArrange = false;
      this.lv_schemes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.lv_schemes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.lv_schemes.FullRowSelect = true;
      this.lv_schemes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lv_schemes.HideSelection = false;
      this.lv_schemes.LabelEdit = true;
      this.lv_schemes.MultiSelect = false;
      this.lv_schemes.Name = "lv_schemes";
      this.lv_schemes.ShowGroups = false;
      this.lv_schemes.UseCompatibleStateImageBehavior = false;
      this.lv_schemes.View = System.Windows.Forms.View.Details;
      this.lv_schemes.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_schemes_AfterLabelEdit);
      this.lv_schemes.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_schemes_BeforeLabelEdit);
      this.lv_schemes.ItemMouseHover += new System.Windows.Forms.ListViewItemMouseHoverEventHandler(this.lv_schemes_ItemMouseHover);
      this.lv_schemes.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lv_schemes_ItemSelectionChanged);
      this.lv_schemes.SizeChanged += new System.EventHandler(this.lv_schemes_SizeChanged);
      this.lv_schemes.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_schemes_MouseDoubleClick);
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // lb_schemes
      // 
      resources.ApplyResources(this.lb_schemes, "lb_schemes");
      this.lb_schemes.Name = "lb_schemes";
      // 
      // m_bt_setCurrent
      // 
      resources.ApplyResources(this.m_bt_setCurrent, "m_bt_setCurrent");
      this.m_bt_setCurrent.Name = "m_bt_setCurrent";
      this.m_bt_setCurrent.UseVisualStyleBackColor = true;
      this.m_bt_setCurrent.Click += new System.EventHandler(this.bt_setCurrent_Click);
      // 
      // m_bt_delete
      // 
      resources.ApplyResources(this.m_bt_delete, "m_bt_delete");
      this.m_bt_delete.Name = "m_bt_delete";
      this.m_bt_delete.UseVisualStyleBackColor = true;
      this.m_bt_delete.Click += new System.EventHandler(this.m_bt_delete_Click);
      // 
      // m_bt_new
      // 
      resources.ApplyResources(this.m_bt_new, "m_bt_new");
      this.m_bt_new.Name = "m_bt_new";
      this.m_bt_new.UseVisualStyleBackColor = true;
      this.m_bt_new.Click += new System.EventHandler(this.m_bt_new_Click);
      // 
      // m_lb_currentScheme
      // 
      resources.ApplyResources(this.m_lb_currentScheme, "m_lb_currentScheme");
      this.m_lb_currentScheme.Name = "m_lb_currentScheme";
      // 
      // m_checkBoxAuto
      // 
      resources.ApplyResources(this.m_checkBoxAuto, "m_checkBoxAuto");
      this.m_checkBoxAuto.Checked = true;
      this.m_checkBoxAuto.CheckState = System.Windows.Forms.CheckState.Checked;
      this.m_checkBoxAuto.Name = "m_checkBoxAuto";
      this.m_checkBoxAuto.UseVisualStyleBackColor = true;
      this.m_checkBoxAuto.CheckedChanged += new System.EventHandler(this.m_checkBoxAuto_CheckedChanged);
      // 
      // m_toolTip
      // 
      this.m_toolTip.AutomaticDelay = 100;
      this.m_toolTip.AutoPopDelay = 5000;
      this.m_toolTip.InitialDelay = 100;
      this.m_toolTip.ReshowDelay = 20;
      this.m_toolTip.ShowAlways = true;
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.FillWeight = 111.7895F;
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // dataGridViewTextBoxColumn2
      // 
      this.dataGridViewTextBoxColumn2.FillWeight = 68.21053F;
      resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
      this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
      this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // LayerColorAssignmentUserCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_groupBoxLayerColor);
      this.Name = "LayerColorAssignmentUserCtrl";
      this.VisibleChanged += new System.EventHandler(this.LayerColorAssignmentUserCtrl_VisibleChanged);
      this.m_groupBoxLayerColor.ResumeLayout(false);
      this.m_groupBoxLayerColor.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_dataGridView)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
