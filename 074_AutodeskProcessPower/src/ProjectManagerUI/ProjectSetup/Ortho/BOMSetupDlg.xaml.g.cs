#pragma warning disable CS1591, CS1573, CS0419, CS0169, CS0649, CS8669
#pragma warning disable SYSLIB0011, SYSLIB0037, SYSLIB0044

using System;
using System.Linq;
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho {
    
    
    /// <summary>
    /// BOMSetupDlg
    /// </summary>
    public partial class BOMSetupDlg : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector {
        
        private const int GWL_STYLE = -16;
        
        private const int WS_MAXIMIZEBOX = 65536;
        
        private const int WS_MINIMIZEBOX = 131072;
        
        
        #line 37 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho.BOMSetupDlg Window_BOMSetup;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.Grid Grid_Main;
        
        #line default
        #line hidden
        
        
        #line 40 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.Grid Grid_UpperControls;
        
        #line default
        #line hidden
        
        
        #line 41 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.ListView ListView_TableTypes;
        
        #line default
        #line hidden
        
        
        #line 59 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.TabControl TabControl_Table;
        
        #line default
        #line hidden
        
        
        #line 60 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.TabItem TabItem_Settings;
        
        #line default
        #line hidden
        
        
        #line 68 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.TabItem TabItem_TableLayout;
        
        #line default
        #line hidden
        
        
        #line 121 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.TextBlock TextBlock_CurrentTable;
        
        #line default
        #line hidden
        
        
        #line 127 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.DockPanel DockPanel_Buttons;
        
        #line default
        #line hidden
        
        
        #line 132 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.Button Button_Help;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.Button Button_Cancel;
        
        #line default
        #line hidden
        
        
        #line 140 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
        internal System.Windows.Controls.Button Button_OK;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        [global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

        [global::System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);


        public BOMSetupDlg.BOMTable CurrentTable { get; set; }

        public int SelectedIndex { get; set; }

        public System.Collections.Generic.List<BOMSetupDlg.BOMTable> BOMTables { get; set; } = new System.Collections.Generic.List<BOMSetupDlg.BOMTable>();

        public int SelectedTabIndex { get; set; } = 1;

        private static int LastUsedTab { get; set; } = -1;

        private static global::System.Nullable<Autodesk.ProcessPower.Iso.Data.TableType> lastUsedTableType;

        private static global::System.Nullable<Autodesk.ProcessPower.Iso.Data.TableType> LastUsed
        {
            get { return lastUsedTableType; }
            set { lastUsedTableType = value; }
        }


        public BOMSetupDlg(Autodesk.ProcessPower.Drawings2d.PlantOrthoBOMConfig config)
        {
            this.InitializeComponent();

            this.SourceInitialized += BOMSetupDlg_SourceInitialized;

            this.DataContext = this;

            var helpCommandBinding = new System.Windows.Input.CommandBinding(System.Windows.Input.ApplicationCommands.Help);
            helpCommandBinding.CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(CanHelpExecute);
            helpCommandBinding.Executed += new System.Windows.Input.ExecutedRoutedEventHandler(HelpExecuted);
            this.CommandBindings.Add(helpCommandBinding);

            int index = 0;
            foreach (Autodesk.ProcessPower.Iso.Config.IsoTableType tableType in config.orthoConfigDefinition.Table.TableTypes)
            {
                Autodesk.ProcessPower.Iso.Config.TableScheme scheme = config.orthoConfigDefinition.Table.TableSchemes.FirstOrDefault(x => string.Compare(x.Name, tableType.SchemeName, StringComparison.OrdinalIgnoreCase) == 0);
                if (scheme != null)
                {
                    Autodesk.ProcessPower.Iso.Config.IsoTableDataLink link = config.orthoConfigDefinition.Table.DataLinks.FirstOrDefault(x => string.Compare(x.TableName, tableType.Name, StringComparison.OrdinalIgnoreCase) == 0);
                    if (link != null)
                    {
                        Autodesk.ProcessPower.Iso.Config.IsoDataListConfig tables = config.orthoConfigDefinition.Data.AggregatedLists.FirstOrDefault(x => string.Compare(x.Name, link.DataListName, StringComparison.OrdinalIgnoreCase) == 0);
                        if (tables != null)
                        {
                            Autodesk.ProcessPower.Drawings2d.PlantOrthoBOMConfig.PlantOrthoClientConfig settings = config.orthoClientDefinitions.FirstOrDefault(x => string.Compare(x.Name, tableType.Name, StringComparison.OrdinalIgnoreCase) == 0);
                            if (settings != null)
                            {
                                string displayName = null;
                                switch (scheme.TableType)
                                {
                                    case Autodesk.ProcessPower.Iso.Data.TableType.PipingMaterials:
                                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.ORTHO_Piping_BOM;
                                        break;
                                    case Autodesk.ProcessPower.Iso.Data.TableType.Equipment:
                                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.ORTHO_Equipment_BOM;
                                        break;
                                    case Autodesk.ProcessPower.Iso.Data.TableType.Nozzles:
                                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.ORTHO_Nozzle_BOM;
                                        break;
                                    case Autodesk.ProcessPower.Iso.Data.TableType.SupportingSteel:
                                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.ORTHO_Steel_BOM;
                                        break;
                                    case Autodesk.ProcessPower.Iso.Data.TableType.Spools:
                                        displayName = Autodesk.ProcessPower.ProjectManagerUI.Local_Resources.ORTHO_Spool_BOM;
                                        break;
                                }

                                if (displayName != null)
                                {
                                    var table = new BOMTable
                                    {
                                        DisplayName = displayName,
                                        Config = config.orthoConfigDefinition,
                                        Tables = tables,
                                        TableType = tableType,
                                        Link = link,
                                        Scheme = scheme,
                                        Settings = settings
                                    };
                                    this.BOMTables.Add(table);

                                    if (BOMSetupDlg.LastUsed == scheme.TableType)
                                    {
                                        this.SelectedIndex = index;
                                    }

                                    index++;
                                }
                            }
                        }
                    }
                }
            }

            if (LastUsedTab >= 0)
            {
                this.SelectedTabIndex = LastUsedTab;
            }

        }

        private void BOMSetupDlg_SourceInitialized(object sender, System.EventArgs e)
        {
            try
            {
                var helper = new System.Windows.Interop.WindowInteropHelper((Window)sender);

                // Change window style to no maximize or minimize boxes.
                const int GWL_STYLE = -16;
                const int WS_MAXIMIZEBOX = 0x10000;
                const int WS_MINIMIZEBOX = 0x20000;
                IntPtr hWnd = helper.Handle;
                int val = GetWindowLong(hWnd, GWL_STYLE);
                SetWindowLong(hWnd, GWL_STYLE, (int)(val & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
            }
            catch
            {
            }
        }


        private void CanHelpExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void HelpExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ShowHelp();
        }


        public class Column
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public string ClassName { get; set; }
        }

        public class Group
        {
            public string Name { get; set; }
            public string Label { get; set; }
            public string DisplayName { get; set; }
            public bool IsChecked { get; set; }
        }

        public class BOMTable
        {
            public string DisplayName { get; set; }
            public Autodesk.ProcessPower.Iso.Config.IsoConfigDefinition Config { get; set; }
            public Autodesk.ProcessPower.Iso.Config.IsoDataListConfig Tables { get; set; }
            public Autodesk.ProcessPower.Iso.Config.IsoTableType TableType { get; set; }
            public Autodesk.ProcessPower.Iso.Config.IsoTableDataLink Link { get; set; }
            public Autodesk.ProcessPower.Iso.Config.TableScheme Scheme { get; set; }
            public Autodesk.ProcessPower.PnP3dIsoDbx.PnPClientIsoSettings Settings { get; set; }
            public IBaseControl BOMControl { get; set; }
            public IBaseControl SettingsControl { get; set; }
            public System.Collections.Specialized.StringCollection Classes { get; set; }
            public string BaseClass { get; set; }
            public System.Collections.Generic.List<BOMSetupDlg.Column> DefaultColumns { get; set; }
            public System.Collections.Generic.List<BOMSetupDlg.Group> Groups { get; set; }
            public System.Collections.Generic.List<BOMSetupDlg.Column> DefaultGroupBy { get; set; }
            public System.Collections.Generic.List<BOMSetupDlg.Column> DefaultSortBy { get; set; }
            public System.Collections.Generic.Dictionary<string, string> GroupLabelToClassMap { get; set; }
        }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private void OnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BOMSetupDlg.LastUsed = this.BOMTables[this.SelectedIndex].Scheme.TableType;
            BOMSetupDlg.LastUsedTab = this.SelectedTabIndex;

            SaveTable(this.CurrentTable);
            foreach (BOMSetupDlg.BOMTable table in this.BOMTables)
            {
                if (table.BOMControl != null)
                {
                    table.BOMControl.OnOK();
                }

                if (table.SettingsControl != null)
                {
                    table.SettingsControl.OnOK();
                }
            }
            this.DialogResult = true;
            this.Close();
        }

        private void OnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            BOMSetupDlg.LastUsed = this.BOMTables[this.SelectedIndex].Scheme.TableType;
            BOMSetupDlg.LastUsedTab = this.SelectedTabIndex;
            this.Close();
        }

        private void OnHelp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowHelp();
        }

        private void ShowHelp()
        {
            Autodesk.ProcessPower.ProjectManagerUI.HelpHookup.InvokeHelp("OrthoTableSetupDialog");
        }

        private void ListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null && e.AddedItems.Count > 0)
            {
                BOMTable? table = e.AddedItems[0] as BOMTable;
                if (table != null && table != this.CurrentTable)
                {
                    if (this.CurrentTable != null)
                    {
                        SaveTable(this.CurrentTable);
                    }

                    this.CurrentTable = table;
                    ShowTable(this.CurrentTable);

                    this.OnPropertyChanged("CurrentTable");
                }
            }
        }

        private void SaveTable(BOMSetupDlg.BOMTable tbl)
        {
            if (tbl.BOMControl != null)
            {
                tbl.BOMControl.Save();
            }

            if (tbl.SettingsControl != null)
            {
                tbl.SettingsControl.Save();
            }
        }

        private void ShowTable(BOMSetupDlg.BOMTable tbl)
        {
            if (tbl.BOMControl == null)
            {
                tbl.BOMControl = new BOMTabControl(tbl);
            }

            if (tbl.SettingsControl == null)
            {
                tbl.SettingsControl = new SettingsTabControl(tbl);
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/PnP3dProjectManagerUI;component/projectsetup/ortho/bomsetupdlg.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Window_BOMSetup = ((Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup.Ortho.BOMSetupDlg)(target));
            return;
            case 2:
            this.Grid_Main = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.Grid_UpperControls = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.ListView_TableTypes = ((System.Windows.Controls.ListView)(target));
            
            #line 41 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
            this.ListView_TableTypes.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ListView_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 5:
            this.TabControl_Table = ((System.Windows.Controls.TabControl)(target));
            return;
            case 6:
            this.TabItem_Settings = ((System.Windows.Controls.TabItem)(target));
            return;
            case 7:
            this.TabItem_TableLayout = ((System.Windows.Controls.TabItem)(target));
            return;
            case 8:
            this.TextBlock_CurrentTable = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.DockPanel_Buttons = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 10:
            this.Button_Help = ((System.Windows.Controls.Button)(target));
            
            #line 132 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
            this.Button_Help.Click += new System.Windows.RoutedEventHandler(this.OnHelp_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.Button_Cancel = ((System.Windows.Controls.Button)(target));
            
            #line 136 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
            this.Button_Cancel.Click += new System.Windows.RoutedEventHandler(this.OnCancel_Click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.Button_OK = ((System.Windows.Controls.Button)(target));
            
            #line 140 "..\..\..\..\..\..\..\ProjectManagerUI\ProjectSetup\Ortho\BOMSetupDlg.xaml"
            this.Button_OK.Click += new System.Windows.RoutedEventHandler(this.OnOK_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591, CS1573, CS0419, CS0169, CS0649, CS8669
#pragma warning restore SYSLIB0011, SYSLIB0037, SYSLIB0044
