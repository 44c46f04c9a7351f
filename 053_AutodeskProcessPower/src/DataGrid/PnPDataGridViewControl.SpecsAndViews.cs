/*
 * Builds picklist and combo contents for a WinForms data-grid control and binds the grid to
 * project tables and saved report queries. Spec lists, size lists, spec parts and validity checks
 * all come from public static methods of a SpecUtils type that is found by reflection in
 * PnIDUIMgd.dll, and each wrapper returns false, null or empty when that type cannot be resolved.
 * The spec and size builders first refresh shared list fields and then read them back, so the
 * order of those calls matters. Spec-part combo cells are refilled when a row's spec or size
 * changes, and the chosen part's guid is written back through DLManager while
 * m_bDataLinkHanlderEnabled is false. The display methods dispose the current source, build a
 * query and data view, hand them to SetDataGridViewSource, and suppress scroll and spinner resets
 * until they finish.
 */
namespace Autodesk.ProcessPower.DataGrid
{
  public partial class PnPDataGridViewControl : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Returns a combo cell for colname, or null when the column has no usable picklist. With no
    /// pickListName, a free-text combo is made only if pickListType is set. With a name, the
    /// project must hold that picklist, and the cell then lists a blank first item followed by each
    /// non-empty picklist value.
    /// </summary>
    private System.Windows.Forms.DataGridViewCell MakePicklistCell(Autodesk.ProcessPower.ProjectManager.Project prj, Autodesk.ProcessPower.DataObjects.PnPTable pnptab, string colname)
    {
      System.Windows.Forms.DataGridViewCell picklistCell = (System.Windows.Forms.DataGridViewCell) null;
      string strPicklistName = pnptab.GetColumnAttribute(colname, "pickListName");
      if (string.IsNullOrEmpty(strPicklistName))
      {
        // A picklist type without a picklist name gives an editable combo whose only item is an
        // empty string; with neither attribute the method returns null.
        if (!string.IsNullOrEmpty(pnptab.GetColumnAttribute(colname, "pickListType")))
        {
          PnPDataGridViewComboBoxCell cell = new PnPDataGridViewComboBoxCell();
          cell.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
          cell.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
          cell.Items.Add(string.Empty);
          picklistCell = cell;
        }
        return picklistCell;
      }
      // An unknown picklist name and a null lookup both return null, so the column gets no
      // picklist cell instead of an empty dropdown.
      if (!prj.Picklists.Contains(strPicklistName))
        return picklistCell;
      Autodesk.ProcessPower.ProjectManager.PnPPicklist pnPpicklist = prj.Picklists[strPicklistName];
      if (pnPpicklist == null)
        return picklistCell;
      PnPDataGridViewPropertyComboBoxCell boxCell = new PnPDataGridViewPropertyComboBoxCell();
      // DropDown lets the user type text that is not in Items, while DropDownList limits the value
      // to the listed items.
      if (pnPpicklist.AllowTextEdit)
        boxCell.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
      else
        boxCell.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      // The empty item gives an empty cell value a matching entry in the list.
      boxCell.Items.Add(new PnPDataGridViewDescriptionComboBoxItem(string.Empty, string.Empty));
      foreach (Autodesk.ProcessPower.ProjectManager.PnPPicklistItem pnPpicklistItem in pnPpicklist)
      {
        string itemValue = pnPpicklistItem.Value;
        // When DisplayDescription is off, every item gets an empty description, so only the value
        // is shown.
        string description = pnPpicklist.DisplayDescription ? pnPpicklistItem.Description : string.Empty;
        // Values that are null or empty are skipped. For example, picklist values A, "", B give
        // the items blank, A, B.
        if (!string.IsNullOrEmpty(itemValue))
          boxCell.Items.Add(new PnPDataGridViewDescriptionComboBoxItem(itemValue, description));
      }
      picklistCell = boxCell;
      return picklistCell;
    }

    /// <summary>
    /// Appends each non-empty string in customItems to the cell, marking it custom with the third
    /// constructor argument. A null or empty collection leaves the cell unchanged. Only the cell's
    /// Items collection is changed, even though the cell is passed by ref.
    /// </summary>
    private void AddCustomComboItems(
      ref PnPDataGridViewPropertyComboBoxCell propBoxCell,
      System.Collections.Specialized.StringCollection customItems)
    {
      if (customItems == null || customItems.Count <= 0)
        return;
      foreach (string customItem in customItems)
      {
        string customItemValue = customItem;
        string customItemDescription = string.Empty;
        if (!string.IsNullOrEmpty(customItemValue))
        {
          // A string listed in InValidComboItems is kept as the description and its value is
          // emptied. For example, X becomes an item with value "" and description X.
          if (this.InValidComboItems.Contains(customItemValue))
          {
            customItemDescription = customItemValue;
            customItemValue = string.Empty;
          }
          propBoxCell.Items.Add(new PnPDataGridViewDescriptionComboBoxItem(customItemValue, customItemDescription, true));
        }
      }
    }

    /// <summary>
    /// Returns false unless ProjectPart is set, loaded and spec-driven and the SpecUtils type
    /// resolves. Only then does it call the static IsSpecDrivenEnabled for the class. The spec and
    /// size builders use this result to choose between spec-driven lists and plain static lists.
    /// </summary>
    private bool IsSpecDrivenEnabledForClass(string strClassName)
    {
      Autodesk.ProcessPower.ProjectManager.Project projectPart = this.ProjectPart;
      if (projectPart == null || !projectPart.Isloaded())
        return false;
      if (!projectPart.IsSpecDrivenProject())
        return false;
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return false;
      string name = "IsSpecDrivenEnabled";
      
      // InvokeMember with InvokeMethod, Public and Static and a null target calls the static
      // method by name. The argument array must match that method's parameters, and the result is
      // unboxed to bool.
      return (bool) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[1]
      {
        strClassName
      });
    }

    /// <summary>
    /// Asks SpecUtils.IsSpecValid about a single spec name and returns false when the type cannot
    /// be resolved.
    /// </summary>
    private bool IsSpecValid(string strSpecName)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return false;
      string name = "IsSpecValid";
      return (bool) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[1]
      {
        strSpecName
      });
    }

    /// <summary>
    /// Passes spec, class and size to SpecUtils.IsPartSizeValid in that order, and returns false
    /// when the type cannot be resolved.
    /// </summary>
    private bool IsPartSizeValid(string strSpecName, string strClassName, string strSize)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return false;
      string name = "IsPartSizeValid";
      return (bool) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[3]
      {
        strSpecName,
        strClassName,
        strSize
      });
    }

    /// <summary>
    /// Gets the path of PnIDUIMgd.dll from RegUtils.GetAcadVerticalPath, loads it with
    /// Assembly.LoadFrom and looks up SpecUtils by its full name. GetType returns null when the
    /// name is absent, and every wrapper in this class treats that null as "no spec support". Each
    /// wrapper calls this method anew on every call.
    /// </summary>
    private System.Type GetSpecUtilsClassType()
    {
      System.Type type = (System.Type) null;
      string fileName = Autodesk.ProcessPower.Common.RegUtils.GetAcadVerticalPath("PnIDUIMgd.dll");
      string typeName = "Autodesk.ProcessPower.PnIDUi.SpecUtils";
      System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(fileName);
      if (assembly != (System.Reflection.Assembly) null)
        type = assembly.GetType(typeName);
      return type;
    }

    /// <summary>
    /// Refreshes m_staticSpecList and m_projectSpecList, then builds the spec dropdown. For a
    /// spec-driven class the list holds the sorted project specs, the off-spec marker, the
    /// separator and GetOffSpecList. Otherwise it holds the unassigned entry followed by the static
    /// specs in their given order. Example: project {P2, P1} and static {P1, S1} give P1, P2,
    /// OffSpec, Separator, Unassigned, S1.
    /// </summary>
    private System.Collections.Specialized.StringCollection UpdateSpecComboItems(
      string strClassName)
    {
      System.Collections.Specialized.StringCollection specComboItems = new System.Collections.Specialized.StringCollection();
      try
      {
        // Both lookups share one try, so if either one throws, the catch sets both fields to null.
        this.m_staticSpecList = this.GetStaticPnIDSpecs();
        this.m_projectSpecList = this.GetProjectSpecs();
      }
      catch
      {
        this.m_staticSpecList = (System.Collections.Specialized.StringCollection) null;
        this.m_projectSpecList = (System.Collections.Specialized.StringCollection) null;
      }
      if (this.IsSpecDrivenEnabledForClass(strClassName))
      {
        // GetOffSpecList reads the two fields refreshed above, so it must run after them. Its
        // result is kept in m_offSpecList.
        this.m_offSpecList = this.GetOffSpecList();
        if (this.m_projectSpecList != null && this.m_projectSpecList.Count > 0)
        {
          // ArrayList.Adapter wraps the StringCollection itself, so Sort reorders
          // m_projectSpecList in place with the default string comparer, and the field stays
          // sorted afterwards.
          System.Collections.ArrayList.Adapter(this.m_projectSpecList).Sort();
          foreach (string current in this.m_projectSpecList)
          {
            if (!string.IsNullOrEmpty(current))
              specComboItems.Add(current);
          }
        }
        specComboItems.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_OFFSPEC);
        specComboItems.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_SEPERATOR);
        // m_offSpecList cannot be null here, because GetOffSpecList always returns a new
        // collection.
        for (int index = 0; index < this.m_offSpecList.Count; ++index)
          specComboItems.Add(this.m_offSpecList[index]);
      }
      else
      {
        // A class that is not spec-driven gets no off-spec marker or separator, only the
        // unassigned entry and the static specs.
        specComboItems.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_UNASSIGNED);
        if (this.m_staticSpecList != null && this.m_staticSpecList.Count > 0)
        {
          foreach (string current in this.m_staticSpecList)
          {
            if (!string.IsNullOrEmpty(current))
              specComboItems.Add(current);
          }
        }
      }
      return specComboItems;
    }

    private System.Collections.Specialized.StringCollection GetStaticPnIDSpecs()
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return (System.Collections.Specialized.StringCollection) null;
      string name = "GetStaticPnIDSpecs";
      return (System.Collections.Specialized.StringCollection) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[0]);
    }

    private System.Collections.Specialized.StringCollection GetProjectSpecs()
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return (System.Collections.Specialized.StringCollection) null;
      string name = "GetProjectSpecs";
      return (System.Collections.Specialized.StringCollection) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[0]);
    }

    /// <summary>
    /// Lists the static specs that are not project specs, sorted, with the unassigned entry first.
    /// A null static list is treated as empty. When there are no project specs, every non-empty
    /// static spec counts as off-spec.
    /// </summary>
    private System.Collections.Specialized.StringCollection GetOffSpecList()
    {
      System.Collections.Specialized.StringCollection offSpecList = new System.Collections.Specialized.StringCollection();
      if (this.m_projectSpecList == null || this.m_projectSpecList.Count <= 0)
      {
        foreach (string staticSpec in this.m_staticSpecList ?? new System.Collections.Specialized.StringCollection())
        {
          if (!string.IsNullOrEmpty(staticSpec))
            offSpecList.Add(staticSpec);
        }
      }
      else
      {
        foreach (string staticSpec in this.m_staticSpecList ?? new System.Collections.Specialized.StringCollection())
        {
          // StringCollection.Contains compares strings exactly, so specs that differ only in case
          // are treated as different specs.
          if (!string.IsNullOrEmpty(staticSpec) && !this.m_projectSpecList.Contains(staticSpec))
            offSpecList.Add(staticSpec);
        }
      }
      // Lists of zero or one entry are left unsorted; offSpecList is never null at this point.
      if (offSpecList != null && offSpecList.Count > 1)
        System.Collections.ArrayList.Adapter(offSpecList).Sort();
      // The unassigned entry is inserted after sorting so that it always stays first.
      offSpecList.Insert(0, PnPDataGrid.Properties.Resources.IDS_SPECSIZE_UNASSIGNED);
      return offSpecList;
    }

    /// <summary>
    /// Refreshes m_allSizesInSpec for the current spec and class and m_staticSizeList, then builds
    /// the size dropdown. A spec-driven class gets in-spec sizes, the off-spec marker, the
    /// separator and the off-spec sizes. Otherwise the list is unassigned followed by the static
    /// sizes. Both fields are set to null if either lookup throws.
    /// </summary>
    private System.Collections.Specialized.StringCollection UpdateSizeComboItems(
      string strCurSpec,
      string strClassName)
    {
      try
      {
        this.m_allSizesInSpec = this.GetPartSizesInSpec(strCurSpec, strClassName);
        this.m_staticSizeList = this.GetStaticPnIDSizes();
      }
      catch
      {
        this.m_allSizesInSpec = (System.Collections.Specialized.StringCollection) null;
        this.m_staticSizeList = (System.Collections.Specialized.StringCollection) null;
      }
      System.Collections.Specialized.StringCollection sizeComboItems = new System.Collections.Specialized.StringCollection();
      if (this.IsSpecDrivenEnabledForClass(strClassName))
      {
        System.Collections.Specialized.StringCollection strInSpecSizes;
        // getInOffSpecSizes reads the raw spec sizes in m_allSizesInSpec, so it must run before
        // the next line overwrites that field.
        this.m_allSizesOffSpec = this.getInOffSpecSizes(out strInSpecSizes);
        // From here on, m_allSizesInSpec holds the static sizes whose mapped size is in the spec,
        // not the raw sizes returned by GetPartSizesInSpec.
        this.m_allSizesInSpec = strInSpecSizes;
        if (this.m_allSizesInSpec != null && this.m_allSizesInSpec.Count > 0)
        {
          foreach (string current in this.m_allSizesInSpec)
          {
            if (!string.IsNullOrEmpty(current))
              sizeComboItems.Add(current);
          }
        }
        // The off-spec sizes added after the separator begin with the unassigned entry, because
        // getInOffSpecSizes always puts it first.
        sizeComboItems.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_OFFSPEC);
        sizeComboItems.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_SEPERATOR);
        if (this.m_allSizesOffSpec != null && this.m_allSizesOffSpec.Count > 0)
        {
          foreach (string current in this.m_allSizesOffSpec)
          {
            if (!string.IsNullOrEmpty(current))
              sizeComboItems.Add(current);
          }
        }
      }
      else
      {
        sizeComboItems.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_UNASSIGNED);
        if (this.m_staticSizeList != null && this.m_staticSizeList.Count > 0)
        {
          foreach (string current in this.m_staticSizeList)
          {
            if (!string.IsNullOrEmpty(current))
              sizeComboItems.Add(current);
          }
        }
      }
      return sizeComboItems;
    }

    /// <summary>
    /// Returns the sizes SpecUtils reports for this spec and class, or null when the type is
    /// missing.
    /// </summary>
    private System.Collections.Specialized.StringCollection GetPartSizesInSpec(
      string strCurSpec,
      string strClassName)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return (System.Collections.Specialized.StringCollection) null;
      string name = "GetPartSizesInSpec";
      return (System.Collections.Specialized.StringCollection) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[2]
      {
        strCurSpec,
        strClassName
      });
    }

    /// <summary>
    /// Returns the static size list from SpecUtils with no arguments, or null when the type is
    /// missing.
    /// </summary>
    private System.Collections.Specialized.StringCollection GetStaticPnIDSizes()
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return (System.Collections.Specialized.StringCollection) null;
      string name = "GetStaticPnIDSizes";
      return (System.Collections.Specialized.StringCollection) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[0]);
    }

    /// <summary>
    /// Maps a static size to its spec size through SpecUtils. getInOffSpecSizes treats a null or
    /// empty result as off-spec.
    /// </summary>
    private string GetMappedSpecSize(string strSize)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return (string) null;
      string name = "GetMappedSpecSize";
      return (string) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[1]
      {
        strSize
      });
    }

    /// <summary>
    /// Looks up the parts for a row, reading spec and size through GetProperty on the row id. Both
    /// outputs stay null when the row is null, its id is -1, or the SpecUtils call returns false,
    /// which includes the case where the type is missing. The two new lists are passed into the
    /// reflected call and handed back as they stand afterwards.
    /// </summary>
    private void GetSpecParts(
      System.Windows.Forms.DataGridViewRow row,
      out System.Collections.Generic.List<string> strPartGuids,
      out System.Collections.Generic.List<string> strPartDescriptions)
    {
      strPartGuids = (System.Collections.Generic.List<string>) null;
      strPartDescriptions = (System.Collections.Generic.List<string>) null;
      if (row == null)
        return;
      int rowId = this.GetRowId(row);
      if (rowId == -1)
        return;
      string className = this.GetClassName(rowId);
      string strSpecName = this.GetProperty(rowId, PnPDataGridViewControl.PNPCOLNAME_SPEC);
      string strSize = this.GetProperty(rowId, PnPDataGridViewControl.PNPCOLNAME_SIZE);
      System.Collections.Generic.List<string> partGuids = new System.Collections.Generic.List<string>();
      System.Collections.Generic.List<string> partDescriptions = new System.Collections.Generic.List<string>();
      if (!this.GetSpecParts(strSpecName, className, strSize, partGuids, partDescriptions))
        return;
      strPartGuids = partGuids;
      strPartDescriptions = partDescriptions;
    }

    /// <summary>
    /// Differs from the overload above by reading spec and size from the grid cells' current values
    /// instead of GetProperty. It also asks for the preferred part, and strCurSpecPart stays empty
    /// on any early exit.
    /// </summary>
    private void GetSpecParts(
      System.Windows.Forms.DataGridViewRow row,
      out System.Collections.Generic.List<string> strPartGuids,
      out System.Collections.Generic.List<string> strPartDescriptions,
      out string strCurSpecPart)
    {
      strPartGuids = (System.Collections.Generic.List<string>) null;
      strPartDescriptions = (System.Collections.Generic.List<string>) null;
      strCurSpecPart = string.Empty;
      if (row == null)
        return;
      int rowId = this.GetRowId(row);
      if (rowId == -1)
        return;
      string className = this.GetClassName(rowId);
      string strSpecName = row.Cells[PnPDataGridViewControl.PNPCOLNAME_SPEC].Value.ToString();
      string strSize = row.Cells[PnPDataGridViewControl.PNPCOLNAME_SIZE].Value.ToString();
      System.Collections.Generic.List<string> partGuids = new System.Collections.Generic.List<string>();
      System.Collections.Generic.List<string> partDescriptions = new System.Collections.Generic.List<string>();
      if (!this.GetSpecParts(strSpecName, className, strSize, partGuids, partDescriptions))
        return;
      strPartGuids = partGuids;
      strPartDescriptions = partDescriptions;
      strCurSpecPart = this.GetPreferredSpecPart(strSpecName, className, strSize, partDescriptions);
    }

    /// <summary>
    /// Finds the plant objects linked to rowId, takes the last id in that array, converts it to an
    /// AutoCAD ObjectId and passes it to SpecUtils.UpdateAssetSpecPartValues. It does nothing when
    /// the type is missing or no ids are linked.
    /// </summary>
    private void UpdateAssetSpecPartValues(int rowId)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return;
      Autodesk.ProcessPower.DataLinks.PpObjectIdArray acPpObjectIds = this.DLManager.FindAcPpObjectIds(rowId);
      if (acPpObjectIds == null || acPpObjectIds.Count <= 0)
        return;
      Autodesk.AutoCAD.DatabaseServices.ObjectId objectId = this.DLManager.MakeAcDbObjectId(acPpObjectIds.Last.Value);
      string name = "UpdateAssetSpecPartValues";
      specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[1]
      {
        objectId
      });
    }

    /// <summary>
    /// The caller's two lists are placed in the argument array, so the reflected method works on
    /// the same list instances. Its bool result tells the callers whether to use those lists.
    /// </summary>
    private bool GetSpecParts(
      string strSpecName,
      string strClassName,
      string strSize,
      System.Collections.Generic.List<string> strPartGuids,
      System.Collections.Generic.List<string> strPartDescriptions)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return false;
      string name = "GetSpecParts";
      return (bool) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[5]
      {
        strSpecName,
        strClassName,
        strSize,
        strPartGuids,
        strPartDescriptions
      });
    }

    /// <summary>
    /// Returns an empty string, not null, when SpecUtils cannot be resolved. The cast can still
    /// give null if the reflected method returns null.
    /// </summary>
    private string GetPreferredSpecPart(
      string strSpecName,
      string strClassName,
      string strSize,
      System.Collections.Generic.List<string> strPartDescriptions)
    {
      System.Type specUtilsClassType = this.GetSpecUtilsClassType();
      if ((System.Type) null == specUtilsClassType)
        return string.Empty;
      string name = "GetPreferredSpecPart";
      return (string) specUtilsClassType.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static, (System.Reflection.Binder) null, (object) null, new object[4]
      {
        strSpecName,
        strClassName,
        strSize,
        strPartDescriptions
      });
    }

    /// <summary>
    /// Finds the grid row whose row id matches rowIdChanged and refreshes only the first spec-part
    /// combo cell in it, in dropdown-only mode, so the cell value is not changed. The scan stops at
    /// the first matching row even when that row has no such cell.
    /// </summary>
    private void UpdateSpecPartComboCell(int rowIdChanged)
    {
      foreach (System.Windows.Forms.DataGridViewRow row in this.m_pnIDDataGridView.Rows)
      {
        if (rowIdChanged == this.GetRowId(row))
        {
          foreach (System.Windows.Forms.DataGridViewCell cell in (System.Windows.Forms.BaseCollection) row.Cells)
          {
            if (cell is PnPDataGridViewSpecPartComboBoxCell)
            {
              PnPDataGridViewSpecPartComboBoxCell cell1 = cell as PnPDataGridViewSpecPartComboBoxCell;
              this.UpdateSpecPartComboCell(ref cell1, true);
              return;
            }
          }
          return;
        }
      }
    }

    /// <summary>
    /// Rebuilds the cell's DataTable with one PartGuid/PartDesc row per part. In dropdown-only mode
    /// only the list changes. In full mode a cell value not found among the descriptions is
    /// replaced by the preferred part, and that part's guid is stored, provided the preferred part
    /// is in the list.
    /// </summary>
    private void UpdateSpecPartComboCell(
      ref PnPDataGridViewSpecPartComboBoxCell cell,
      bool bOnlyDropdownItems)
    {
      System.Collections.Generic.List<string> strPartGuids;
      System.Collections.Generic.List<string> strPartDescriptions;
      string strCurSpecPart;
      if (bOnlyDropdownItems)
      {
        this.GetSpecParts(((System.Windows.Forms.DataGridViewCell) cell).OwningRow, out strPartGuids, out strPartDescriptions);
        strCurSpecPart = string.Empty;
      }
      else
        this.GetSpecParts(((System.Windows.Forms.DataGridViewCell) cell).OwningRow, out strPartGuids, out strPartDescriptions, out strCurSpecPart);
      System.Data.DataTable dataSource = cell.DataSource as System.Data.DataTable;
      if (dataSource == null)
        return;
      // Rows are cleared before the checks below, so empty or mismatched guid and description
      // lists leave an empty dropdown rather than the previous parts.
      dataSource.Rows.Clear();
      if (strPartGuids == null || strPartGuids.Count <= 0 || (strPartDescriptions == null || strPartDescriptions.Count <= 0) || strPartGuids.Count != strPartDescriptions.Count)
        return;
      for (int index = 0; index < strPartDescriptions.Count; ++index)
      {
        string strPartGuid = strPartGuids[index];
        string strPartDescription = strPartDescriptions[index];
        System.Data.DataRow row = dataSource.NewRow();
        row["PartGuid"] = strPartGuid;
        row["PartDesc"] = strPartDescription;
        dataSource.Rows.Add(row);
      }
      string strCurValue = ((System.Windows.Forms.DataGridViewCell) cell).Value.ToString();
      // Example: descriptions {Gate, Ball}, cell value Check and preferred part Ball set the value
      // to Ball and store guid index 1. A cell value of Gate, or a preferred part not in the list,
      // leaves everything as it is.
      if (bOnlyDropdownItems || strPartDescriptions.Contains(strCurValue) || (strCurSpecPart == null || !strPartDescriptions.Contains(strCurSpecPart)))
        return;
      // m_bDataLinkHanlderEnabled is false while both the cell value and the guid are written, and
      // is set to true again afterwards.
      this.m_bDataLinkHanlderEnabled = false;
      ((System.Windows.Forms.DataGridViewCell) cell).Value = strCurSpecPart;
      // IndexOf returns the first match, so with duplicate descriptions the guid of the first one
      // is used.
      string strCurSpecPartGuid = strPartGuids[strPartDescriptions.IndexOf(strCurSpecPart)];
      int rowId = this.GetRowId(((System.Windows.Forms.DataGridViewCell) cell).OwningRow);
      this.SetSpecPartGuid(rowId, strCurSpecPartGuid);
      this.m_bDataLinkHanlderEnabled = true;
    }

    /// <summary>
    /// Handles a cell change by column DataPropertyName, compared case-insensitively. A spec or
    /// size change updates the linked asset's spec parts and then fully refreshes the first
    /// spec-part cell in that row. A spec-part change stores the guid of the selected part. Changes
    /// in any other column are ignored.
    /// </summary>
    private void UpdateSpecPartComboCell(System.Windows.Forms.DataGridViewCellEventArgs e)
    {
      string dataPropertyName = this.m_pnIDDataGridView.Columns[e.ColumnIndex].DataPropertyName;
      if (string.Compare(dataPropertyName, PnPDataGridViewControl.PNPCOLNAME_SPEC, System.StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(dataPropertyName, PnPDataGridViewControl.PNPCOLNAME_SIZE, System.StringComparison.OrdinalIgnoreCase) == 0)
      {
        System.Windows.Forms.DataGridViewRow row = this.m_pnIDDataGridView.Rows[e.RowIndex];
        int rowId = this.GetRowId(row);
        // The asset update through SpecUtils runs before the combo cell is rebuilt from the row's
        // spec and size.
        this.UpdateInlineAssetSpecParts(rowId);
        foreach (System.Windows.Forms.DataGridViewCell cell in (System.Windows.Forms.BaseCollection) row.Cells)
        {
          if (cell is PnPDataGridViewSpecPartComboBoxCell)
          {
            PnPDataGridViewSpecPartComboBoxCell cell1 = cell as PnPDataGridViewSpecPartComboBoxCell;
            this.UpdateSpecPartComboCell(ref cell1, false);
            return;
          }
        }
      }
      else
      {
        if (string.Compare(dataPropertyName, PnPDataGridViewControl.PNPCOLNAME_SPECPART, System.StringComparison.OrdinalIgnoreCase) != 0)
          return;
        this.m_bDataLinkHanlderEnabled = false;
        System.Windows.Forms.DataGridViewRow row = this.m_pnIDDataGridView.Rows[e.RowIndex];
        PnPDataGridViewSpecPartComboBoxCell specPartCell = row.Cells[e.ColumnIndex] as PnPDataGridViewSpecPartComboBoxCell;
        // m_nSpecPartSelectedIndex is used as a row index into the cell's DataTable. A value of -1
        // means no selection was recorded, and the stored guid is then left alone.
        if (specPartCell != null && specPartCell.DataSource is System.Data.DataTable dataTable && this.m_nSpecPartSelectedIndex != -1)
        {
          System.Data.DataRow dataRow = dataTable.Rows[this.m_nSpecPartSelectedIndex];
          if (dataRow != null)
          {
            // The as cast yields null when the PartGuid field is not a string, for example DBNull,
            // and that null is what gets stored.
            string partGuid = dataRow["PartGuid"] as string;
            int rowId = this.GetRowId(row);
            this.SetSpecPartGuid(rowId, partGuid);
          }
        }
        this.m_bDataLinkHanlderEnabled = true;
      }
    }

    /// <summary>
    /// Skips row id -1 and updates the asset's spec parts while m_bDataLinkHanlderEnabled is false.
    /// </summary>
    private void UpdateInlineAssetSpecParts(int lineRowId)
    {
      if (lineRowId == -1)
        return;
      this.m_bDataLinkHanlderEnabled = false;
      this.UpdateAssetSpecPartValues(lineRowId);
      this.m_bDataLinkHanlderEnabled = true;
    }

    /// <summary>
    /// Sends one property, the spec-part guid column, to DLManager.SetProperties as two parallel
    /// single-entry collections of names and values.
    /// </summary>
    private void SetSpecPartGuid(int rowId, string guid)
    {
      System.Collections.Specialized.StringCollection strNames = new System.Collections.Specialized.StringCollection();
      System.Collections.Specialized.StringCollection strValues = new System.Collections.Specialized.StringCollection();
      strNames.Add(PnPDataGridViewControl.PNPCOLNAME_SPECPARTGUID);
      strValues.Add(guid);
      this.DLManager.SetProperties(rowId, strNames, strValues);
    }

    /// <summary>
    /// Splits m_staticSizeList into in-spec and off-spec sizes. The return value is the off-spec
    /// list, always headed by the unassigned entry. With no spec sizes, every static size, even an
    /// empty one, goes off-spec and strInSpecSizes stays empty. Example: static {A, B}, A maps to
    /// a, B maps to empty, spec sizes {a} gives in-spec {A} and off-spec {Unassigned, B}.
    /// </summary>
    public System.Collections.Specialized.StringCollection getInOffSpecSizes(
      out System.Collections.Specialized.StringCollection strInSpecSizes)
    {
      strInSpecSizes = new System.Collections.Specialized.StringCollection();
      System.Collections.Specialized.StringCollection offSpecSizes = new System.Collections.Specialized.StringCollection();
      offSpecSizes.Add(PnPDataGrid.Properties.Resources.IDS_SPECSIZE_UNASSIGNED);
      if (this.m_allSizesInSpec == null || this.m_allSizesInSpec.Count <= 0)
      {
        foreach (string staticSize in this.m_staticSizeList ?? new System.Collections.Specialized.StringCollection())
          offSpecSizes.Add(staticSize);
      }
      else
      {
        foreach (string staticSize in this.m_staticSizeList ?? new System.Collections.Specialized.StringCollection())
        {
          bool isOffSpec = false;
          // Every static size costs one reflected call, and each call resolves the SpecUtils type
          // again.
          string mappedSpecSize = this.GetMappedSpecSize(staticSize);
          if (string.IsNullOrEmpty(mappedSpecSize) || !this.m_allSizesInSpec.Contains(mappedSpecSize))
            isOffSpec = true;
          if (isOffSpec)
            offSpecSizes.Add(staticSize);
          else
            strInSpecSizes.Add(staticSize);
        }
      }
      return offSpecSizes;
    }

    /// <summary>
    /// Stores the view name and forwards the query's result description along with the preview
    /// flag. Exceptions go to AcPpDataGrid.HandleException and are not passed on to the caller.
    /// </summary>
    public void SetDataGridViewSource(
      string viewname,
      Autodesk.ProcessPower.DataObjects.PnPQuery pnpquery,
      Autodesk.ProcessPower.DataObjects.PnPDataView pnpdataview,
      bool bPreview)
    {
      try
      {
        this.m_viewName = viewname;
        this.SetDataGridViewSource(pnpquery.DescribeResults(), pnpdataview, bPreview);
      }
      catch (System.Exception ex)
      {
        AcPpDataGrid.HandleException(ex);
      }
    }

    /// <summary>
    /// Pairs the table with each of its columns and forwards those pairs with preview off. A null
    /// table returns before m_viewName changes.
    /// </summary>
    public void SetDataGridViewSource(
      string viewname,
      Autodesk.ProcessPower.DataObjects.PnPTable pnptable,
      Autodesk.ProcessPower.DataObjects.PnPDataView pnpdataview)
    {
      try
      {
        if (pnptable == null)
          return;
        this.m_viewName = viewname;
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Autodesk.ProcessPower.DataObjects.PnPTable, Autodesk.ProcessPower.DataObjects.PnPColumn>> tnPcolumnPairList = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Autodesk.ProcessPower.DataObjects.PnPTable, Autodesk.ProcessPower.DataObjects.PnPColumn>>();
        foreach (Autodesk.ProcessPower.DataObjects.PnPColumn allColumn in pnptable.AllColumns)
          tnPcolumnPairList.Add(new System.Collections.Generic.KeyValuePair<Autodesk.ProcessPower.DataObjects.PnPTable, Autodesk.ProcessPower.DataObjects.PnPColumn>(pnptable, allColumn));
        this.SetDataGridViewSource(tnPcolumnPairList, pnpdataview, false);
      }
      catch (System.Exception ex)
      {
        AcPpDataGrid.HandleException(ex);
      }
    }

    /// <summary>
    /// Loads a report's query definition from XML, builds a data view, shows it and returns it, or
    /// returns null. A missing file shows a message and returns before the source is disposed.
    /// PipeLineGroup reports show only groups that have lines; other reports set the
    /// document-report flag and may drop their filter. Column-not-found and table-not-found errors
    /// get their own messages, and every caught error calls Reset.
    /// </summary>
    public Autodesk.ProcessPower.DataObjects.PnPDataView DisplayReportView(
      string nodeName,
      string strReportFileName,
      bool bIgnoreFilter,
      bool bPreview,
      Autodesk.ProcessPower.ProjectManager.Project prj)
    {
      this.ProjectPart = prj;
      this.m_bDocumentReport = false;
      if (!System.IO.File.Exists(strReportFileName))
      {
        System.Windows.Forms.MessageBox.Show(string.Format(PnPDataGrid.Properties.Resources.IDS_ReportFileNotFound_Text, strReportFileName), PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
      }
      Autodesk.ProcessPower.DataLinks.DataLinksManager datalinksManager = prj.DataLinksManager;
      if (datalinksManager == null)
        return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
      // Both flags are set just before the try, so the finally clears them on every path inside
      // it, including the early returns.
      this.m_skipHScrollReset = true;
      this.m_skipSpinnerReset = true;
      try
      {
        // The current source is disposed before the file is parsed, so a parse error leaves the
        // grid without a source until Reset runs in a catch.
        this.DisposeDataSource();
        Autodesk.ProcessPower.DataObjects.PnPQueryDefinition definition = Autodesk.ProcessPower.DataObjects.PnPQueryDefinition.FromXmlFile(strReportFileName);
        string name = definition.PrimaryTableName.Name;
        // This early return, like the ones below it, skips both ResetDataGridControls and Reset.
        if (string.IsNullOrEmpty(name))
          return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
        Autodesk.ProcessPower.DataObjects.PnPDataView pnPdataView = (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
        // Compared case-insensitively, while the PnPDrawings test below uses exact ==.
        if (string.Compare(name, "PipeLineGroup", System.StringComparison.OrdinalIgnoreCase) == 0)
        {
          Autodesk.ProcessPower.DataObjects.PnPTable table = this.pnpDatabase.Tables[name];
          if (table == null)
            return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
          Autodesk.ProcessPower.DataObjects.PnPRow[] pnProwArray = table.Select();
          if (pnProwArray == null || pnProwArray.Length == 0)
            return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
          Autodesk.ProcessPower.DataObjects.PnPRowIdArray lineGroupRowIds = new Autodesk.ProcessPower.DataObjects.PnPRowIdArray();
          foreach (Autodesk.ProcessPower.DataObjects.PnPRow pnProw in pnProwArray)
          {
            // Only groups for which Utils.GetLineIds finds at least one line are kept. For
            // example, three groups with lines in only one give a view over a single row id. If no
            // group qualifies, the empty id array is still used.
            if (Utils.GetLineIds(pnProw.RowId, datalinksManager).Count > 0)
              lineGroupRowIds.AddLast(pnProw.RowId);
          }
          Autodesk.ProcessPower.DataObjects.PnPQuery query = new Autodesk.ProcessPower.DataObjects.PnPQuery(this.pnpDatabase, definition);
          pnPdataView = new Autodesk.ProcessPower.DataObjects.PnPDataView(query, (string) null, lineGroupRowIds);
          this.SetDataGridViewSource(nodeName, query, pnPdataView, bPreview);
        }
        else
        {
          if (definition.PrimaryTableName.Name == "PnPDrawings")
            this.m_bDocumentReport = true;
          else
            this.m_bDocumentReport = false;
          if (this.ParentControl != null)
            this.ParentControl.EnableZoomShowSelectButton(false);
          // The filter is cleared on the in-memory definition only, before the query is built from
          // it.
          if (bIgnoreFilter)
            definition.Filter = string.Empty;
          Autodesk.ProcessPower.DataObjects.PnPQuery query = new Autodesk.ProcessPower.DataObjects.PnPQuery(this.pnpDatabase, definition);
          pnPdataView = new Autodesk.ProcessPower.DataObjects.PnPDataView(query);
          this.SetDataGridViewSource(nodeName, query, pnPdataView, bPreview);
        }
        this.ResetDataGridControls();
        return pnPdataView;
      }
      catch (Autodesk.ProcessPower.DataObjects.PnPException pnpException)
      {
        // A message appears only when the exception carries a non-empty column or table name.
        // Otherwise the view is reset without a message.
        if (pnpException.ErrorCode == Autodesk.ProcessPower.DataObjects.PnPCompletionStatus.ColumnNotFound)
        {
          string columnName = string.Empty;
          if (pnpException.Parameters != null && pnpException.Parameters.ContainsKey(Autodesk.ProcessPower.DataObjects.PnPException.PARAM_COLUMNNAME))
            columnName = pnpException.Parameters[Autodesk.ProcessPower.DataObjects.PnPException.PARAM_COLUMNNAME];
          if (!string.IsNullOrEmpty(columnName))
          {
            System.Windows.Forms.MessageBox.Show(string.Format(PnPDataGrid.Properties.Resources.IDS_ReportColumnRemoved_ErrorText, columnName), PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
          }
        }
        else if (pnpException.ErrorCode == Autodesk.ProcessPower.DataObjects.PnPCompletionStatus.TableNotFound)
        {
          string tableName = string.Empty;
          if (pnpException.Parameters != null && pnpException.Parameters.ContainsKey(Autodesk.ProcessPower.DataObjects.PnPException.PARAM_TABLENAME))
            tableName = pnpException.Parameters[Autodesk.ProcessPower.DataObjects.PnPException.PARAM_TABLENAME];
          if (!string.IsNullOrEmpty(tableName))
          {
            System.Windows.Forms.MessageBox.Show(string.Format(PnPDataGrid.Properties.Resources.IDS_ReportTableRemoved_ErrorText, tableName), PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
          }
        }
        this.Reset();
        return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
      }
      catch (System.Exception ex)
      {
        // Any other failure shows its exception message inside the generic report error text.
        System.Windows.Forms.MessageBox.Show(string.Format(PnPDataGrid.Properties.Resources.IDS_ReportInitialError_Text, ex.Message), PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        this.Reset();
        return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
      }
      finally
      {
        this.m_skipHScrollReset = false;
        this.m_skipSpinnerReset = false;
      }
    }

    /// <summary>
    /// Shows the project view of the table named nodeName, with preview off. A name not found in
    /// the database returns early, and the finally still clears the skip flags. Errors show a
    /// message and reset the grid.
    /// </summary>
    internal void DisplayTableProjectView(
      string nodeName,
      Autodesk.ProcessPower.ProjectManager.Project part)
    {
      this.m_skipHScrollReset = true;
      this.m_skipSpinnerReset = true;
      this.m_bDocumentReport = false;
      try
      {
        this.ProjectPart = part;
        if (!this.pnpDatabase.Tables.Contains(nodeName))
          return;
        this.DisposeDataSource();
        Autodesk.ProcessPower.DataObjects.PnPQuery qry = (Autodesk.ProcessPower.DataObjects.PnPQuery) null;
        // ConstructProjectView handles its own exceptions and returns null, with qry possibly
        // still null, and those values are passed straight on to SetDataGridViewSource.
        Autodesk.ProcessPower.DataObjects.PnPDataView dataview = this.ConstructProjectView(nodeName, ref qry);
        this.SetDataGridViewSource(nodeName, qry, dataview, false);
        this.ResetDataGridControls();
      }
      catch (System.Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(string.Format(PnPDataGrid.Properties.Resources.IDS_DataManagerInitialError_Text, ex.Message), PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        this.Reset();
      }
      finally
      {
        this.m_skipHScrollReset = false;
        this.m_skipSpinnerReset = false;
      }
    }

    /// <summary>
    /// Builds the query definition with AcPpDataGrid.MakeProjectViewQueryDefinition, assigns the
    /// query to qry so the caller can pass it on, and returns a view with no filter string and no
    /// row-id restriction. It returns null, leaving qry unchanged, when the table is missing, and
    /// returns null after HandleException on any error.
    /// </summary>
    public Autodesk.ProcessPower.DataObjects.PnPDataView ConstructProjectView(
      string nodeName,
      ref Autodesk.ProcessPower.DataObjects.PnPQuery qry)
    {
      try
      {
        if (!this.pnpDatabase.Tables.Contains(nodeName))
          return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
        Autodesk.ProcessPower.DataObjects.PnPQueryDefinition queryDefinition = AcPpDataGrid.MakeProjectViewQueryDefinition(this.pnpDatabase.Tables[nodeName]);
        qry = new Autodesk.ProcessPower.DataObjects.PnPQuery(this.pnpDatabase, queryDefinition);
        return new Autodesk.ProcessPower.DataObjects.PnPDataView(qry, (string) null, (Autodesk.ProcessPower.DataObjects.PnPRowIdArray) null);
      }
      catch (System.Exception ex)
      {
        AcPpDataGrid.HandleException(ex);
        return (Autodesk.ProcessPower.DataObjects.PnPDataView) null;
      }
    }
  }
}
