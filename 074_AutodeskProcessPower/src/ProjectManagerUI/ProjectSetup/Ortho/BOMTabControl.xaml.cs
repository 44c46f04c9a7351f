/*
 * Sets up one tab of the BOM setup dialog for a single BOMTable. The constructor writes default
 * classes, columns, groups, group-by and sort lists into the table according to Scheme.TableType.
 * It then builds a LayoutComboControl and a TableControl over that same table object, so all three
 * controls work on one shared BOMTable. When the combo reports a change, the grid is saved, the
 * scheme's template name is switched and the grid is shown again. Toggling IsSingleSchClass saves
 * and replaces the grid, and Save and OnOK forward to whichever grid is current.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using static Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho.BOMSetupDlg;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho
{
  /// <summary>
  /// Interaction logic for BOMTabControl.xaml
  /// </summary>
  public partial class BOMTabControl : UserControl, IBaseControl, INotifyPropertyChanged
  {
    /// <summary>
    /// The table that every getter and both child controls read; nothing in this class checks it
    /// for null.
    /// </summary>
    public BOMTable Table { get; set; }

    /// <summary>
    /// Reads and writes straight through to Table.TableType.Enabled and holds no copy of its own;
    /// the notification is raised only when the value actually differs, so setting the same value
    /// again is silent.
    /// </summary>
    public bool Enabled
    {
      get
      {
        return this.Table.TableType.Enabled;
      }
      set
      {
        if (this.Table.TableType.Enabled != value)
        {
          this.Table.TableType.Enabled = value;

          OnPropertyChanged("Enabled");
        }
      }
    }

    /// <summary>
    /// Visible only when Scheme.TableType is Pipe; every other type gets Hidden, which in WPF keeps
    /// the element's layout space instead of collapsing it.
    /// </summary>
    public Visibility SchClassVisibility
    {
      get
      {
        if (this.Table.Scheme.TableType != Iso.Data.TableType.Pipe)
          return Visibility.Hidden;

        return Visibility.Visible;
      }
    }

    /// <summary>
    /// Backed by Settings.IsoBOMColumns.UseSingleSCHColumn; the Pipe defaults below contain both an
    /// SCH/CLASS and an SCH column, and flipping this flag rebuilds the grid.
    /// </summary>
    public bool IsSingleSchClass
    {
      get
      {
        return this.Table.Settings.IsoBOMColumns.UseSingleSCHColumn;
      }
      set
      {
        if (this.Table.Settings.IsoBOMColumns.UseSingleSCHColumn != value)
        {
          // Save runs on the old grid before the flag changes and before that grid is replaced;
          // reversing the order would call Save on the new grid instead.
          TableGrid.Save();
          this.Table.Settings.IsoBOMColumns.UseSingleSCHColumn = value;
          // A new TableControl is built from the updated Table rather than the old one being
          // adjusted; only TableGrid is announced, so bindings to TableGrid pick up the new
          // control.
          TableGrid = new TableControl(this.Table);
          OnPropertyChanged("TableGrid");
        }
      }
    }

    public LayoutComboControl LayoutCombo { get; set; }
    /// <summary>
    /// Has a plain auto setter, so each place that assigns it (the constructor and
    /// IsSingleSchClass) follows up with OnPropertyChanged("TableGrid").
    /// </summary>
    public TableControl TableGrid { get; set; }

    public BOMTabControl(BOMTable table)
    {
      // Assigned before InitializeComponent and DataContext, so Enabled, SchClassVisibility and
      // IsSingleSchClass, which all dereference Table, already have a table when bindings read
      // them.
      this.Table = table;
      InitializeComponent();
      this.DataContext = this;

      // Each case overwrites the table's defaults for its type; a TableType not listed here
      // matches no case and leaves Classes, BaseClass and the default lists as the table already
      // had them.
      switch (this.Table.Scheme.TableType)
      {
        case Iso.Data.TableType.Pipe:           
          this.Table.Classes = new System.Collections.Specialized.StringCollection() { "PipeRunComponent", "Fasteners" };
          this.Table.BaseClass = "EngineeringItems";
          // Name holds a fixed key string and DisplayName the localized header; ID opens every
          // case's default column list, and QTY follows it in all cases except Spool.
          this.Table.DefaultColumns =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "ID", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_ID },
                new BOMSetupDlg.Column() { Name = "QTY", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_QUALITY },
                new BOMSetupDlg.Column() { Name = "ND", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_ND },
                new BOMSetupDlg.Column() { Name = "SCH/CLASS", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_SCHCLASS },
                new BOMSetupDlg.Column() { Name = "SCH", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_SCH },
                new BOMSetupDlg.Column() { Name = "PRESSURE CLASS", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS },
                new BOMSetupDlg.Column() { Name = "DESCRIPTION", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION },
                new BOMSetupDlg.Column() { Name = "MATERIAL", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_MATERIAL }
              };

          // Each group has an upper-case Name, a Label and a localized DisplayName; the Label
          // values are exactly the keys of GroupLabelToClassMap below, so the two lists must be
          // edited together.
          this.Table.Groups =
            new List<BOMSetupDlg.Group>() 
              {
                new BOMSetupDlg.Group() { Name="PIPE", Label="pipe", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_PIPE },
                new BOMSetupDlg.Group() { Name="FITTINGS", Label="fittings", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_FITTINGS },
                new BOMSetupDlg.Group() { Name="FLANGES", Label="flanges", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_FLANGES },
                new BOMSetupDlg.Group() { Name="VALVES", Label="valves", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_VALVES },
                new BOMSetupDlg.Group() { Name="OLETS", Label="olets", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_OLETS },
                new BOMSetupDlg.Group() { Name="FASTENERS", Label="fasteners", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_FASTENERS },
                new BOMSetupDlg.Group() { Name="PIPE SUPPORTS", Label="pipe supports", DisplayName=LocalResources.IDS_ISO_TABLE_ROW_PIPESUPPORTS },
                new BOMSetupDlg.Group() { Name="INSTRUMENTS", Label="Instruments", DisplayName=Local_Resources.ORTHO_Instruments }
              };

          // Only the Pipe, Steel and Spool cases set DefaultGroupBy; Equipment and Nozzle leave
          // whatever list the table already holds.
          this.Table.DefaultGroupBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "SizeRecordId" , DisplayName=Local_Resources.ORTHO_Prop_Part_Size },
                new BOMSetupDlg.Column() { Name = "Description", DisplayName = LocalResources.IDS_DWG_PROP_DESC },
                new BOMSetupDlg.Column() { Name = "Manufacturer"}
              };

          // Six sort columns, stored in the order listed, with part type first; only that first
          // entry carries a DisplayName.
          this.Table.DefaultSortBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "PnPClassName", DisplayName = Local_Resources.ORTHO_Prop_Part_Type },
                new BOMSetupDlg.Column() { Name = "Size"},
                new BOMSetupDlg.Column() { Name = "Material"},
                new BOMSetupDlg.Column() { Name = "PressureClass"},
                new BOMSetupDlg.Column() { Name = "Schedule"},
                new BOMSetupDlg.Column() { Name = "Facing"}
              };

          this.Table.GroupLabelToClassMap =
            new Dictionary<string, string>()
            {
              {"pipe", "Pipe" },
              {"fittings", "PipeRunComponent" },
              {"olets", "Olet" },
              {"flanges", "Flange" },
              {"fasteners", "Fasteners" },
              {"valves", "Valve" },
              {"pipe supports", "Support" },
              {"Instruments", "Instrument" }

            };

          break;

        // Equipment uses one class as both its Classes entry and its BaseClass, lists twenty-one
        // groups, and sets no DefaultGroupBy or GroupLabelToClassMap.
        case Iso.Data.TableType.Equipment:
          this.Table.Classes = new System.Collections.Specialized.StringCollection() { "Equipment" };
          this.Table.BaseClass = "Equipment";
          this.Table.DefaultColumns =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "ID", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_ID },
                new BOMSetupDlg.Column() { Name = "QTY", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_QUALITY },
                new BOMSetupDlg.Column() { Name = "TAG", DisplayName = Local_Resources.ORTHO_Tag },
                new BOMSetupDlg.Column() { Name = "NCOORD", DisplayName = Local_Resources.ORTHO_Northing_Coord },
                new BOMSetupDlg.Column() { Name = "ECOORD", DisplayName = Local_Resources.ORTHO_Easting_Coord },
                new BOMSetupDlg.Column() { Name = "DESCRIPTION", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION }
              };

          // Labels here are single words without spaces (HeatExchanger), while Names are spaced
          // upper-case text (HEAT EXCHANGER), so the two fields are not interchangeable.
          this.Table.Groups =
            new List<BOMSetupDlg.Group>() 
              {
                new BOMSetupDlg.Group() { Name="BLOWER", Label="Blower", DisplayName=Local_Resources.ORTHO_EQP_Blower},
                new BOMSetupDlg.Group() { Name="CENTRIFUGE", Label="Centrifuge", DisplayName=Local_Resources.ORTHO_EQP_Centrifuge},
                new BOMSetupDlg.Group() { Name="COLUMNS", Label="Columns", DisplayName=Local_Resources.ORTHO_EQP_Columns},
                new BOMSetupDlg.Group() { Name="COMPRESSOR", Label="Compressor", DisplayName=Local_Resources.ORTHO_EQP_Compressor},
                new BOMSetupDlg.Group() { Name="CONVEYORS", Label="Conveyors", DisplayName=Local_Resources.ORTHO_EQP_Conveyors},
                new BOMSetupDlg.Group() { Name="CYCLONE", Label="Cyclone", DisplayName=Local_Resources.ORTHO_EQP_Cyclone},
                new BOMSetupDlg.Group() { Name="DRYER", Label="Dryer", DisplayName=Local_Resources.ORTHO_EQP_Dryer},
                new BOMSetupDlg.Group() { Name="FILTER", Label="Filter", DisplayName=Local_Resources.ORTHO_EQP_Filter},
                new BOMSetupDlg.Group() { Name="FURNACE", Label="Furnace", DisplayName=Local_Resources.ORTHO_EQP_Furnace},
                new BOMSetupDlg.Group() { Name="GLOBAL EQUIPMENT", Label="GlobalEquipment", DisplayName=Local_Resources.ORTHO_EQP_Global_Equipment},
                new BOMSetupDlg.Group() { Name="HEATER", Label="Heater", DisplayName=Local_Resources.ORTHO_EQP_Heater},
                new BOMSetupDlg.Group() { Name="HEAT EXCHANGER", Label="HeatExchanger", DisplayName=Local_Resources.ORTHO_EQP_Heat_Exchanger},
                new BOMSetupDlg.Group() { Name="MECHANICAL DRIVERS", Label="MechanicalDrivers", DisplayName=Local_Resources.ORTHO_EQP_Mechanical_Drivers},
                new BOMSetupDlg.Group() { Name="MISC EQUIPMENT", Label="MiscEquipment", DisplayName=Local_Resources.ORTHO_EQP_Misc_Equipment},
                new BOMSetupDlg.Group() { Name="MIXING EQUIPMENT", Label="MixingEquipment", DisplayName=Local_Resources.ORTHO_EQP_Mixing_Equipment},
                new BOMSetupDlg.Group() { Name="MOTOR", Label="Motor", DisplayName=Local_Resources.ORTHO_EQP_Motor},
                new BOMSetupDlg.Group() { Name="PUMP", Label="Pump", DisplayName=Local_Resources.ORTHO_EQP_Pump},
                new BOMSetupDlg.Group() { Name="SCRUBBER", Label="Scrubber", DisplayName=Local_Resources.ORTHO_EQP_Scrubber},
                new BOMSetupDlg.Group() { Name="STRAINER EQUIPMENT", Label="StrainerEquipment", DisplayName=Local_Resources.ORTHO_EQP_Strainer_Equipment},
                new BOMSetupDlg.Group() { Name="TANK", Label="Tank", DisplayName=Local_Resources.ORTHO_EQP_Tank},
                new BOMSetupDlg.Group() { Name="VESSEL", Label="Vessel", DisplayName=Local_Resources.ORTHO_EQP_Vessel}
              };

          this.Table.DefaultSortBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "Tag"},
                new BOMSetupDlg.Column() { Name = "Manufacturer"},
                new BOMSetupDlg.Column() { Name = "Weight"}
              };

          break;
        
        // Nozzle follows the Equipment pattern: one class as both Classes and BaseClass, a single
        // NOZZLE group, and no DefaultGroupBy.
        case Iso.Data.TableType.Nozzle:
          this.Table.Classes = new System.Collections.Specialized.StringCollection() { "Nozzle" };
          this.Table.BaseClass = "Nozzle";
          this.Table.DefaultColumns =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "ID", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_ID },
                new BOMSetupDlg.Column() { Name = "QTY", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_QUALITY },
                new BOMSetupDlg.Column() { Name = "TAG", DisplayName = Local_Resources.ORTHO_Tag },
                new BOMSetupDlg.Column() { Name = "PRESSURE CLASS", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_PRESSURECLS },
                new BOMSetupDlg.Column() { Name = "DIRECTION", DisplayName = Local_Resources.ORTHO_Nozzle_Direction },
                new BOMSetupDlg.Column() { Name = "DESCRIPTION", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION }
              };

          this.Table.Groups =
            new List<BOMSetupDlg.Group>() 
              {
                new BOMSetupDlg.Group() { Name="NOZZLE", Label="Nozzle", DisplayName=Local_Resources.ORTHO_Nozzle}
              };

          this.Table.DefaultSortBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "Tag"},
                new BOMSetupDlg.Column() { Name = "Size"},
                new BOMSetupDlg.Column() { Name = "PressureClass"},
                new BOMSetupDlg.Column() { Name = "Schedule"},
                new BOMSetupDlg.Column() { Name = "Facing"},
                new BOMSetupDlg.Column() { Name = "FlangeThickness"}
              };

          break;
        
        // Steel needs the project's unit system before it builds its columns, because the WEIGHT
        // header uses IDS_ISO_WEIGHT_I for imperial and IDS_ISO_WEIGHT_M otherwise.
        case Iso.Data.TableType.Steel:
            // Imperial is the fallback when there is no current project or the Piping part comes
            // back null; for example, with no project open the WEIGHT header uses
            // IDS_ISO_WEIGHT_I.
            Autodesk.ProcessPower.ProjectManager.ProjectUnitsType projectUnitsType = Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Imperial;
            Autodesk.ProcessPower.ProjectManager.PlantProject plantProject = PlantInstance.PlantApplication.CurrentProject;
            if (plantProject != null)
            {
                // The units come from the Piping project part, not from the plant project itself.
                Autodesk.ProcessPower.ProjectManager.Project projectPiping = plantProject.ProjectParts["Piping"];
                if (projectPiping != null)
                    projectUnitsType = projectPiping.ProjectUnitsType;
            }
            this.Table.Classes = new System.Collections.Specialized.StringCollection() { "SteelStructure" };
          this.Table.BaseClass = "SteelStructure";
          this.Table.DefaultColumns =
            new List<BOMSetupDlg.Column>() 
              {              
                new BOMSetupDlg.Column() { Name = "ID", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_ID },
                new BOMSetupDlg.Column() { Name = "QTY", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_QUALITY },
                new BOMSetupDlg.Column() { Name = "SIZE", DisplayName = Local_Resources.ORTHO_Steel_Size },
                new BOMSetupDlg.Column() { Name = "MATERIALCODE", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_MATERIAL },
                new BOMSetupDlg.Column() { Name = "DESCRIPTION", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_DESCRIPTION },
                new BOMSetupDlg.Column() { Name = "WEIGHT", DisplayName = projectUnitsType == Autodesk.ProcessPower.ProjectManager.ProjectUnitsType.Imperial ? LocalResources.IDS_ISO_WEIGHT_I : LocalResources.IDS_ISO_WEIGHT_M  }
              };

          this.Table.Groups =
            new List<BOMSetupDlg.Group>() 
              {
                new BOMSetupDlg.Group() { Name="MEMBER", Label="StructureMember", DisplayName=Local_Resources.ORTHO_Steel_Member},
                new BOMSetupDlg.Group() { Name="RAILING", Label="StructureRailing", DisplayName=Local_Resources.ORTHO_Steel_Railing},
                new BOMSetupDlg.Group() { Name="LADDER", Label="StructureLadder", DisplayName=Local_Resources.ORTHO_Steel_Ladder},
                new BOMSetupDlg.Group() { Name="STAIR", Label="StructureStair", DisplayName=Local_Resources.ORTHO_Steel_Stair},
                new BOMSetupDlg.Group() { Name="STEP", Label="StructureStep", DisplayName=Local_Resources.ORTHO_Steel_Step},
                new BOMSetupDlg.Group() { Name="FOOTING", Label="StructureAnchor", DisplayName=Local_Resources.ORTHO_Steel_Anchor},
                new BOMSetupDlg.Group() { Name="PLATE", Label="StructurePlate", DisplayName=Local_Resources.ORTHO_Steel_Plate},
                new BOMSetupDlg.Group() { Name="GRATING", Label="StructureGrating", DisplayName=Local_Resources.ORTHO_Steel_Grating}
              };

          // Length carries ClassName StructureMember, while Description and Materialcode do not;
          // the sort list below repeats this and adds Size with the same ClassName.
          this.Table.DefaultGroupBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "Description" , DisplayName=LocalResources.IDS_DWG_PROP_DESC},
                new BOMSetupDlg.Column() { Name = "Length", ClassName="StructureMember"},
                new BOMSetupDlg.Column() { Name = "Materialcode", DisplayName=LocalResources.IDS_PS_PROPERTYNAME_MATERIAL}
              };

          this.Table.DefaultSortBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "Description" , DisplayName=LocalResources.IDS_DWG_PROP_DESC},
                new BOMSetupDlg.Column() { Name = "Size", ClassName="StructureMember"},
                new BOMSetupDlg.Column() { Name = "Length", ClassName="StructureMember"},
                new BOMSetupDlg.Column() { Name = "Materialcode", DisplayName=LocalResources.IDS_PS_PROPERTYNAME_MATERIAL}
              };
          break;

        // Spool lists P3dLineGroup in Classes but keeps EngineeringItems as BaseClass, the same
        // base that the Pipe case uses.
        case Iso.Data.TableType.Spool:
          this.Table.Classes = new System.Collections.Specialized.StringCollection() { "P3dLineGroup" };
          this.Table.BaseClass = "EngineeringItems";
          this.Table.DefaultColumns =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "ID", DisplayName = LocalResources.IDS_ISO_TABLE_COLUMN_ID },
                new BOMSetupDlg.Column() { Name = "SPOOLS", DisplayName = Local_Resources.ORTHO_Prop_Spools },
              };

          this.Table.Groups =
            new List<BOMSetupDlg.Group>() 
              {
                new BOMSetupDlg.Group() { Name="SPOOLS", Label="SPOOLS", DisplayName=Local_Resources.ORTHO_Group_Spools}
              };

          // Grouping and sorting both use SpoolNumber tagged with ClassName PipeRunComponent, a
          // class that is not in this case's Classes.
          this.Table.DefaultGroupBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "SpoolNumber", ClassName="PipeRunComponent" }
              };

          this.Table.DefaultSortBy =
            new List<BOMSetupDlg.Column>() 
              {
                new BOMSetupDlg.Column() { Name = "SpoolNumber", ClassName="PipeRunComponent" },
                new BOMSetupDlg.Column() { Name = "LineNumberTag", ClassName="PipeRunComponent" }
              };

          break;
      }

      // The child controls are built only after the switch, so they see the defaults just written
      // into Table.
      this.LayoutCombo = new LayoutComboControl(this.Table);
      // The handler is attached only after the combo's constructor has set its initial
      // SelectedIndex, so that first selection does not trigger a save and reload; only later
      // changes do.
      this.LayoutCombo.PropertyChanged += new PropertyChangedEventHandler(LayoutCombo_PropertyChanged);

      this.TableGrid = new TableControl(this.Table);
      // Announced by name so that bindings reading LayoutCombo and TableGrid re-evaluate now that
      // both are assigned.
      OnPropertyChanged("LayoutCombo");
      OnPropertyChanged("TableGrid");
    }

    /// <summary>
    /// Runs on any PropertyChanged from the combo, whose shown code raises only SelectedIndex. The
    /// grid is saved while Scheme.TemplateName still names the previous layout. Then the name at
    /// the new index in LayoutNames is stored and the grid is shown again; for example, index 1
    /// with LayoutNames [Simple, Complex] sets TemplateName to Complex.
    /// </summary>
    void LayoutCombo_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      this.TableGrid.Save();
      this.Table.Scheme.TemplateName = this.LayoutCombo.LayoutNames[this.LayoutCombo.SelectedIndex];
      this.TableGrid.Show();
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName would fill in the caller's name if the argument were omitted, but every
    /// call here passes the name explicitly; the null test skips raising the event when nothing is
    /// subscribed.
    /// </summary>
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    /// <summary>
    /// Forwards to the current grid, which may be a replacement built by IsSingleSchClass, so the
    /// save reaches the latest grid.
    /// </summary>
    public void Save()
    {
      this.TableGrid.Save();
    }

    /// <summary>
    /// Like Save, forwards to whichever TableGrid is current at the time of the call.
    /// </summary>
    public void OnOK()
    {
      this.TableGrid.OnOK();
    }
  }
}
