/*
 * Hosts a branch table grid for the currently selected pipe spec file and keeps the spec's branch
 * data in step with edits made in that grid. Setting CurrentSelectSpec to an existing file path
 * loads the spec, rebuilds the grid at the current zoom and reloads the editor settings. Edit
 * events from the SnC manager go to handlers that rewrite cells, save legend symbol rows and mark
 * the spec modified. Each cell rewrite goes through SetSpecifiedCellText and is followed by a
 * CheckBranchSymbolAvailabilityForCells pass that recolours cells whose symbols don't fit their
 * sizes and lists them in a dialog. Zoom is a percentage where 100 means unscaled; buttons and
 * Ctrl plus the mouse wheel change it, and the grid receives it as a ratio.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for BranchTableEditorV2.xaml
    /// </summary>
    public partial class BranchTableEditorV2 : UserControl , INotifyPropertyChanged
    {
        #region trace
        /// <summary>
        /// The spec whose branch table is shown, or null when no existing spec path is selected.
        /// Assigning it directly only stores the object; unlike CurrentSelectSpec, it does not
        /// rebuild the grid or reload settings.
        /// </summary>
        public SpecFileObject CurrentSpecFile
        {
            get { return m_CurSpecFile; }
            set { m_CurSpecFile = value; }
        }
        private SnCManager m_SnCManager;
        private BranchTable m_BranchTable;
        private SpecFileObject m_CurSpecFile;
        /// <summary>
        /// Settings taken from the current spec's settings, or fresh defaults when no spec is
        /// loaded; replaced on every LoadBranchTableEditorSetting call.
        /// </summary>
        private BranchTableEditorSettings m_settings;
        public BranchTableEditorSettings EditorSettings { get { return m_settings; } set { m_settings= value; } }
        /// <summary>
        /// Reads through m_settings, so it is valid only after LoadBranchTableEditorSetting has
        /// run, which the constructor does before anything else uses it.
        /// </summary>
        public DisplayBranchCellsStyle DisplayBranchCellsStyle { get { return m_settings.DisplayBranchCellsStyle; } }
        public event PropertyChangedEventHandler PropertyChanged;
        //magnification event
        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no argument, CallerMemberName fills propertyName with the calling member's
            // name; the Zoom setter passes its name explicitly.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // 定义一个Dependency Property
        public static readonly DependencyProperty CurrentSelectSpecProperty =
            DependencyProperty.Register("CurrentSelectSpec", typeof(string), typeof(BranchTableEditorV2),
            new PropertyMetadata(null, (obj, evg) =>
            {
                // WPF calls this only when the stored value actually changes, so SetSpec writing
                // the same path back does not re-enter it. A null path or a null control becomes
                // an empty string, which fails File.Exists, so control is non-null inside the
                // branch.
                var control = obj as BranchTableEditorV2;
                string specPath = control?.CurrentSelectSpec ?? string.Empty;
                if (File.Exists(specPath))
                {
                    // The order matters: SetSpec fills m_CurSpecFile first, then RefreshWindow
                    // rebuilds the grid at Zoom/100 from that spec.
                    control.SetSpec(specPath); //更新编辑器设置
                    control.RefreshWindow(true);
                    control!.LoadBranchTableEditorSetting();
                }
            }));

        // 封装为属性以便使用
        public string CurrentSelectSpec
        {
            get { return (string)GetValue(CurrentSelectSpecProperty); }
            set { SetValue(CurrentSelectSpecProperty, value); }
        }
        #endregion

        #region ui
        //当前的缩放值，范围为10-100-400
        private double _zoom = SliderBarParameter.Mid;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="sncManager"></param>
        public BranchTableEditorV2(ref SnCManager sncManager)
        {
            InitializeComponent();
            // Makes this control the binding source for its own XAML, and Zoom raises
            // PropertyChanged so those bindings update.
            this.DataContext = this;
            // InitializeComponent must come first because this call writes the Header and Branch
            // text blocks; no spec is set yet, so default settings are used.
            LoadBranchTableEditorSetting();
            // Register SnC event handler
            m_SnCManager = sncManager;
            // The grid shares the caller's SnC manager and receives this editor as its parent
            // before it is placed in the main grid.
            m_BranchTable = new BranchTable(ref sncManager);

            m_BranchTable.SetParent(this);
            BranchTableMainGrid.Children.Add(m_BranchTable);
            // The handler is registered last, after m_BranchTable exists, so events routed through
            // it can call into the grid.
            m_SnCManager.AddHandler(BranchTableEditor_Handler);
        }

        /// <summary>
        /// 清空显示
        /// </summary>
        public void ClearView()
        {
            // Clearing the path also clears CurrentSelectSpec; the change callback then sees an
            // empty path and does no reload.
            SetSpec(null);
            ResetSlider();
            // Rebuilds the grid at ratio 1, which matches the zoom just reset to 100, with
            // m_CurSpecFile now null.
            m_BranchTable.ExtraInitializeComponent(1);
            m_BranchTable.ResizeBranchTableGrid();
            ResetSlider();
        }
        /// <summary>
        /// 加载当前spec路径并生成branchtable editor界面
        /// </summary>
        /// <param name="specPath"></param>
        private void SetSpec(string specPath)
        {
            if (File.Exists(specPath))
            {
                // Drops the cached symbol families before the spec object is switched.
                BranchTableHelper.ReleaseCachedSymbolFamily();
                m_CurSpecFile = SpecFileCollection.GetSpecFileObject(specPath);
                // Writing the path back keeps the dependency property in step when SetSpec is
                // called from code; when the call comes from the property's own callback, the
                // value is unchanged and no second callback runs.
                CurrentSelectSpec = specPath;
            }
            else
            {
                // A null path, or one that is not an existing file, unloads the spec.
                m_CurSpecFile = null;
                CurrentSelectSpec = null;
            }
        }

        /// <summary>
        /// Routes SnC events: cell edits rewrite cells and rerun the availability check, symbol row
        /// events save, add or remove legend symbols in the spec, and AcceptChange commits the
        /// spec's branch table. Most handled changes set SpecModified; AcceptChange clears it after
        /// committing.
        /// </summary>
        private void BranchTableEditor_Handler(object sender, SpecAndCatalog_EventArgs e)
        {
            RootEventArgsData evgData = e.Data;
            SnCEventType changedEvent = e.EventType;
            switch (changedEvent)
            {
                case SnCEventType.Branch_cell_value_changed:
                    {
                        // The type of the payload's Data depends on Type: a string for Text, a
                        // ResolveUnavailableData for ResoveUnavailable, and an ArrayList of
                        // SpecifiedBranchCell items for RemoveSymbol.
                        BranchTableCellEditedData multeditChanged = (BranchTableCellEditedData)evgData;
                        BranchTableCellEditedType editType = multeditChanged.Type;
                        switch (editType)
                        {
                            case BranchTableCellEditedType.Text:
                                {
                                    //操作对象
                                    SetSelectedControlText((string)multeditChanged.Data);
                                    break;
                                }
                            case BranchTableCellEditedType.ResoveUnavailable:
                                {
                                    ResoveUnavailableCellText((ResolveUnavailableData)multeditChanged.Data);
                                    break;
                                }
                            case BranchTableCellEditedType.RemoveSymbol:
                                {
                                    ArrayList sizeUnvalilableBranchElementList = (ArrayList)multeditChanged.Data;
                                    UpdateRemovedSymbolCells(sizeUnvalilableBranchElementList);
                                }
                                break;
                            default:
                                break;
                        }
                        // Set after every edit type, including types the inner switch ignores.
                        CurrentSpecFile.SpecModified = true;
                    }
                    break;
                case SnCEventType.AcceptChange:
                    // With no spec loaded, AcceptChange does nothing.
                    if (CurrentSpecFile != null)
                    {
                        CurrentSpecFile.PipePartSpecification.BranchTable.AcceptChanges();
                        CurrentSpecFile.SpecModified = false;
                    }
                    break;
                case SnCEventType.Branch_symbol_row_changed:
                    {
                        BranchSymbolRowData rowData = (BranchSymbolRowData)evgData;
                        ArrayList changedBranchSymbolRows = rowData.BranchSymbolRows;
                        // Writes the changed rows back into the current spec's legend symbol data.
                        BranchTableSetupHelper.SaveBranchSymbolRows(CurrentSpecFile, changedBranchSymbolRows);                        
                        CurrentSpecFile.SpecModified = true;
                    }
                    break;
                case SnCEventType.Branch_symbol_row_added:
                    {
                        BranchSymbolRowData rowData = (BranchSymbolRowData)evgData;
                        ArrayList addedBranchSymbolRows = rowData.BranchSymbolRows;
                        // An empty list returns without saving anything and without setting
                        // SpecModified.
                        if (addedBranchSymbolRows.Count <= 0)
                            return;

                        BranchTableSetupHelper.SaveNewBranchSymbolRows(CurrentSpecFile, addedBranchSymbolRows);

                        //added new rows, we used fake symbolhandle when adding, so now need to update cache
                        for (int i = 0; i < addedBranchSymbolRows.Count; i++)
                        {
                            BranchSymbolRow row = addedBranchSymbolRows[i] as BranchSymbolRow;
                            // Re-caches each saved row's legend symbol under its part type and
                            // part family id.
                            BranchTableHelper.UpdateCachedSymbolFamily(row.BranchLegendSymbol, row.PartType, row.SpecPart.PartFamilyId, false);
                        }
                        CurrentSpecFile.SpecModified = true;                        
                    }
                    break;
                case SnCEventType.Branch_symbol_row_deleted:
                    {
                        StringCollectionData evgDataEx = (StringCollectionData)evgData;
                        StringCollection deletedBranchSymbols = evgDataEx.Data;
                        // No names means nothing to delete, and the spec stays unmodified.
                        if (deletedBranchSymbols.Count <= 0)
                            return;

                        //remove cached symbol
                        BranchTableHelper.DeleteCachedSymbols(deletedBranchSymbols);
                        //移出spec里保存的图签
                        bool bIsDeleted = BranchTableSetupHelper.RemoveBranchSymbols(CurrentSpecFile, deletedBranchSymbols);
                        //更新界面显示并且可以保存
                        if (bIsDeleted)
                        {
                            // Only a successful removal reloads the grid's legend list and marks
                            // the spec modified.
                            UpdateLegendList();
                            CurrentSpecFile.SpecModified = true;
                        }
                    }
                    break;
                default:
                    break;
            }
        }        

        /// <summary>
        /// Reloads the grid's legend list; the handler calls this after symbols are removed from
        /// the spec.
        /// </summary>
        public void UpdateLegendList()
        {
            m_BranchTable.LoadBranchLegendList();
        }

        /// <summary>
        /// The cut, copy and paste members below pass straight through to the grid.
        /// </summary>
        public void PerformCut()
        {
            m_BranchTable.PerformCut();
        }

        public void PerformCopy()
        {
            m_BranchTable.PerformCopy();
        }

        public bool AllowPaste()
        {
            return m_BranchTable.AllowPaste();
        }

        public void PerformPaste()
        {
            m_BranchTable.PerformPaste();
        }

        /// <summary>
        /// 按当前规格数据dat文件的排管尺寸
        /// </summary>
        /// <returns></returns>
        public StringCollection GetAvailableSizes()
        {
            // Returns an empty collection when no spec is loaded.
            StringCollection sizes = new StringCollection();
            if (m_CurSpecFile == null)
                return sizes;

            SpecSheetSettings sheetSettings = m_CurSpecFile.PipePartSpecification.SpecSettings;
            String strNDUnit = String.Empty;
            // The display unit follows the spec sheet units; if they are neither Imperial nor
            // Metric, strNDUnit keeps its initial value.
            if (sheetSettings.SpecSheetUnits == Units.Imperial)
            {
                strNDUnit = NominalDiameter.Imperial;
            }
            else if (sheetSettings.SpecSheetUnits == Units.Metric)
            {
                strNDUnit = NominalDiameter.Metric;
            }

            // Sizes come from the parts repository for part type Pipe and are formatted with that
            // unit in repository order; a null result gives an empty collection.
            NominalDiameter[] pipeSizes = m_CurSpecFile.PartsRepository.GetPartTypeNominalSizes("Pipe");
            if (pipeSizes != null)
            {
                for (int i = 0; i < pipeSizes.Length; i++)
                {
                    sizes.Add(HelperUtils.ValueToDisplayString(pipeSizes[i], strNDUnit));
                }
            }
            return sizes;
        }

        /// <summary>
        /// 当前规格数据支线图签里的所有图签部件的名称
        /// </summary>
        /// <returns></returns>
        public StringCollection GetSymolNames()
        {
            StringCollection names = new StringCollection();

            // With no spec, the empty collection is returned. Otherwise the rows are reloaded so
            // that the helper's LegendSymbols reflects this spec, and that collection is returned
            // instead of names.
            if (CurrentSpecFile == null)
                return names;

            // legend name is the same as its symbol name now
            BranchTableSetupHelper.LoadBranchSymbolRows(CurrentSpecFile);
            return BranchTableSetupHelper.LegendSymbols;
        }

        /// <summary>
        /// get branch table legend notes
        /// </summary>
        /// <returns></returns>
        public string GetLegendNotes()
        {
            // The resource prefix comes first, followed by the notes from the current settings.
            return Properties.Resources.IDS_LEGEND_NOTES + m_settings.LegendNotes;
        }

        /// <summary>
        /// Get display legend notes type from settings
        /// </summary>
        public DisplayLegendNotesType GetDisplayLegendNotesType() 
        {
            return  m_settings.DisplayLegendNotesType;
        }

        /// <summary>
        /// 当前规格数据支线图签的描述
        /// </summary>
        /// <returns></returns>
        public StringCollection GetSymolDescriptions()
        {
            StringCollection names = new StringCollection();

            if (CurrentSpecFile == null)
                return names;

            // The same reload as in GetSymolNames, after which the helper's LegendNames reflects
            // this spec.
            BranchTableSetupHelper.LoadBranchSymbolRows(CurrentSpecFile);
            return BranchTableSetupHelper.LegendNames;            
        }

        /// <summary>
        /// Picks the settings for the current spec, or defaults when there is none, and copies
        /// their two axis titles into the Header and Branch text blocks.
        /// </summary>
        private void LoadBranchTableEditorSetting()
        {
            //当前数据文件的支线编辑器设置  
            if (CurrentSpecFile != null)
            {
                m_settings = CurrentSpecFile.PipePartSpecification.SpecSettings.BranchTableEditorSettings;
            }
            else
            {
                m_settings = new BranchTableEditorSettings();//初始值设置
            }            
            Header.Text = m_settings.HorizontalAxisTitle;
            Branch.Text = m_settings.VerticalAxisTitle;
        }

        /// <summary>
        /// 得到用于打印的Control，参数是打印的实际宽度和高度，像素
        /// </summary>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <returns></returns>
        public ArrayList GetPrintElement(double Width, double Height)
        {
            // Builds one DockPanel page: the horizontal axis title docked at the bottom, the
            // vertical title rotated and docked on the left, and the grid filling the rest. The
            // panel is added only at the end, so any exception, including one from reading page
            // settings, leaves the returned list empty.
            ArrayList objs = new ArrayList();
            try
            {
                PageSetupSettings setting = null;
                XmlIO_Helper.ReadPageSetupUserSettingsXML(ref setting);
                // Margins are taken off the page size; for example, Width 800 with left and right
                // margins of 50 gives 700. The grid itself is still requested with the full Width
                // and Height.
                double printWidth = Width - (setting.LeftMargin + setting.RightMargin); // to exact size
                double printHeight = Height - (setting.TopMargin + setting.BottomMargin); // to exact size
                DockPanel dockPanel = new DockPanel();
                dockPanel.Width = printWidth;
                dockPanel.Height = printHeight;
                // The same margins are applied as the panel's Margin, so panel plus margins spans
                // the page size.
                dockPanel.Margin = new System.Windows.Thickness(setting.LeftMargin, setting.TopMargin, setting.RightMargin, setting.BottomMargin);
                dockPanel.LastChildFill = true;

                TextBlock hAxisText = new TextBlock();
                hAxisText.Text = Header.Text;
                hAxisText.VerticalAlignment = VerticalAlignment.Center;
                hAxisText.HorizontalAlignment = HorizontalAlignment.Center;
                hAxisText.FontSize = 14;

                dockPanel.Children.Add(hAxisText);
                // Docking order matters: with LastChildFill the grid, added last, takes the space
                // left after the bottom and left titles.
                DockPanel.SetDock(hAxisText, Dock.Bottom);


                TextBlock vAxisText = new TextBlock();
                vAxisText.Text = Branch.Text;
                vAxisText.VerticalAlignment = VerticalAlignment.Center;
                vAxisText.HorizontalAlignment = HorizontalAlignment.Center;
                vAxisText.FontSize = 14;
                // A -90 degree LayoutTransform turns the text to read upward, and, unlike a render
                // transform, it lets the dock panel measure the text by its rotated width.
                RotateTransform rotateTransform = new RotateTransform(-90);
                vAxisText.LayoutTransform = rotateTransform;
                dockPanel.Children.Add(vAxisText);
                DockPanel.SetDock(vAxisText, Dock.Left);

                Grid grid = m_BranchTable.GetPrintElement(Width, Height);
                dockPanel.Children.Add(grid);
                objs.Add(dockPanel);
            }
            catch
            {
            }
            return objs;
        }

        /// <summary>
        /// get the export source of branch table editor
        /// </summary>
        /// <returns></returns>
        public PnP3dBrachTableExportSource GetBranchTableExportElement()
        {
            // Export needs all three grids; if any of them is null, the method returns null.
            Grid mainGrid = m_BranchTable.ControlContainer;
            Grid rowHeadGrid = m_BranchTable.LeftGrid;
            Grid columnHeadGrid = m_BranchTable.BottomtGrid;
            if (mainGrid != null && rowHeadGrid != null && columnHeadGrid != null)
            {
                // The spec file name without its extension is passed first, followed by the three
                // grids, the legend symbol names and descriptions, the legend notes and the legend
                // heading resource.
                return new PnP3dBrachTableExportSource(Path.GetFileNameWithoutExtension(m_CurSpecFile.FileName), mainGrid, rowHeadGrid, columnHeadGrid, GetSymolNames(),
                    GetSymolDescriptions(), GetLegendNotes(), Properties.Resources.IDS_BRANCH_TABLE_LEGEND_LEGEND);
            }
            return null;
        }


        #endregion

        /// <summary>
        /// get the control object by its row index and column index
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public TextBox GetControlByControlIndex(int rowIndex, int colIndex)
        {
            // Looks a cell up in the grid by row and column; callers in this file check the result
            // for null.
            return m_BranchTable.GetControlByControlIndex(rowIndex, colIndex);
        }

        /// <param name="sizeUnavailableTagList">
        ///   <para>
        ///      ControlTag list
        ///   </para>
        /// </param>
        public void ShowBranchSizeAvailableDialog(List<ControlTag> sizeUnavailableTagList)
        {
            m_BranchTable.ShowBranchSizeAvailableDialog(sizeUnavailableTagList);
        }

        /// <summary>
        /// if isRecreate is true, we will recreate the whole branch table control , or we will only check availability
        /// </summary>
        /// <param name="isRecreate"></param>
        public void RefreshWindow(bool isRecreate)
        {
            // A rebuild passes Zoom/100 as the ratio (zoom 150 gives 1.5); without a rebuild only
            // the legend list is reloaded. In both cases, settings, cell display, legend notes and
            // size availability are then refreshed in that order.
            if (isRecreate)
            {
                m_BranchTable.ExtraInitializeComponent(Zoom/100); 
            }
            else
            {
                m_BranchTable.LoadBranchLegendList();
            }
            LoadBranchTableEditorSetting();//当文档情况发生变化的时候需要重新加载数据
            m_BranchTable.UpdateBranchCellsDisplay();
            m_BranchTable.RefreshLegendNotes();
            m_BranchTable.CheckBranchSizeAvailable();
        }

        /// <summary>
        /// Applies one text to every selected cell, then checks symbol availability for those same
        /// cells. The undo start mark is written only when at least one cell is selected.
        /// </summary>
        private void SetSelectedControlText(string text)
        {
            if (CurrentSpecFile == null)
                return;

            Autodesk.ProcessPower.PartsRepository.Specification.BranchTable specBranchTable = CurrentSpecFile.PipePartSpecification.BranchTable.Branches;
            if (specBranchTable == null)
                return;

            ICollection selectedTextBoxs = SelectedBranches.SelectedBranchesDic.Values;
            
            if (selectedTextBoxs.Count>0) {
                CurrentSpecFile.UndoRecorder.WriteStartMark("Adding Branches");
            }

            foreach (object tBox in selectedTextBoxs)
            {
                TextBox curBranchTBox = tBox as TextBox;
                SetSpecifiedCellText(specBranchTable, curBranchTBox, text);                                               
            }

            CheckBranchSymbolAvailabilityForCells checkBranchSymbolAvailability = new CheckBranchSymbolAvailabilityForCells();
            checkBranchSymbolAvailability.SetBranchTableEditor(this);
            checkBranchSymbolAvailability.Start(CurrentSpecFile, selectedTextBoxs);
        }

        /// <summary>
        /// Puts the replacement text into each listed cell that carries a ControlTag, recolours
        /// that cell using the current shading setting, then rechecks availability over the list.
        /// </summary>
        private void ResoveUnavailableCellText(ResolveUnavailableData rudData)
        {
            if (CurrentSpecFile == null || rudData == null)
                return;

            Autodesk.ProcessPower.PartsRepository.Specification.BranchTable specBranchTable = CurrentSpecFile.PipePartSpecification.BranchTable.Branches;
            if (specBranchTable == null)
                return;
            List<TextBox> tboxList = rudData.UnavailableCells;
            if (tboxList.Count > 0)
            {
                CurrentSpecFile.UndoRecorder.WriteStartMark("Adding Branches");
            }
            foreach (TextBox step in tboxList)
            {
                TextBox curBranchTBox = step as TextBox;
                if (curBranchTBox != null)
                {
                    ControlTag tag = curBranchTBox.Tag as ControlTag;
                    if (tag != null)
                    {
                        SetSpecifiedCellText(specBranchTable, curBranchTBox, rudData.NewText);
                        curBranchTBox.Background = BranchTableControls.GetCellBackgroundBrush(curBranchTBox, tag, EditorSettings.IsDisplayCellShaded);
                    }                    
                }
            }

            CheckBranchSymbolAvailabilityForCells checkBranchSymbolAvailability = new CheckBranchSymbolAvailabilityForCells();
            checkBranchSymbolAvailability.SetBranchTableEditor(this);
            checkBranchSymbolAvailability.Start(CurrentSpecFile, tboxList);
        }

        /// <summary>
        /// Each item is a SpecifiedBranchCell that gives a row, a column and new text. Items whose
        /// cell is not found in the grid are skipped and left out of the recheck.
        /// </summary>
        private void UpdateRemovedSymbolCells(ArrayList specifiedBranchCellList)
        {
            if (CurrentSpecFile == null)
                return;

            Autodesk.ProcessPower.PartsRepository.Specification.BranchTable specBranchTable = CurrentSpecFile.PipePartSpecification.BranchTable.Branches;
            if (specBranchTable == null)
                return;
            if (specifiedBranchCellList.Count > 0)
            {
                CurrentSpecFile.UndoRecorder.WriteStartMark("Adding Branches");
            }
            ArrayList modifiedCellList = new ArrayList();

            foreach (object sizeObj in specifiedBranchCellList)
            {
                SpecifiedBranchCell sbCell = sizeObj as SpecifiedBranchCell;
                TextBox curBranchTBox = GetControlByControlIndex(sbCell.RowIndex, sbCell.ColIndex);
                if (curBranchTBox != null)
                {
                    SetSpecifiedCellText(specBranchTable, curBranchTBox, sbCell.Text);
                    modifiedCellList.Add(curBranchTBox);
                }
            }

            CheckBranchSymbolAvailabilityForCells checkBranchSymbolAvailability = new CheckBranchSymbolAvailabilityForCells();
            checkBranchSymbolAvailability.SetBranchTableEditor(this);
            checkBranchSymbolAvailability.Start(CurrentSpecFile, modifiedCellList);
        }
        /// <summary>
        /// Writes one cell to both the screen and the spec table. The TextBox shows the parsed
        /// branches formatted by DisplayBranchCellsStyle, while tag.Text keeps the raw text, which
        /// the availability check parses again later.
        /// </summary>
        private void SetSpecifiedCellText(Autodesk.ProcessPower.PartsRepository.Specification.BranchTable table, TextBox tBox, string text)
        {
            if (table == null)
                return;
            StringCollection newBranches = MultiBranchDlgHelper.TryParseMultiBranches(text);
            tBox.Text = Helper.FormatBranchCellText(DisplayBranchCellsStyle, newBranches);                        
            ControlTag tag = tBox.Tag as ControlTag;

            //这里应该先是text，然后row col
            tag.Text = text;            
            // The cell's header string gives the body size and its branch string the nozzle size;
            // together they key the spec table entry.
            NominalDiameter bodySize = Helper.FromString(tag.Header);
            NominalDiameter nozzleSize = Helper.FromString(tag.Branch);
            BranchTableItem item = new BranchTableItem(bodySize, nozzleSize);
            foreach (string branch in MultiBranchDlgHelper.TryParseMultiBranches(text))
            {                
                item.Branches.Add(branch);
            }
            // A new item replaces whatever was stored for this size pair, so earlier branches not
            // present in text are dropped; text that parses to no branches stores an item with
            // none added.
            table[bodySize, nozzleSize] = item;
        }
        #region manage ui zoom

        /// <summary>
        /// 100是正常无压缩效果
        /// </summary>
        public double Zoom
        {
            get
            {
                return _zoom;
            }
            set
            {
                // Only a real change notifies bindings and rescales the grid (150 sets ratio 1.5);
                // setting the current value does nothing.
                if (Math.Abs(value - _zoom) > double.Epsilon)
                {
                    _zoom = value;
                    NotifyPropertyChanged("Zoom");
                    m_BranchTable.SetRatio(Zoom / 100);
                    m_BranchTable.ResizeBranchTableGrid();
                }
            }
        }

        private void DecreaseZoom(object sender, RoutedEventArgs e)
        {
            // Steps down to the multiple of 10 below: 95 becomes 90 because the remainder is
            // dropped, 100 becomes 90, and 10 would give 0 but is held at Min.
            Zoom = Math.Max(SliderBarParameter.Min, ((int)(Zoom / 10)) * 10 - ((Zoom % 10) == 0 ? SliderBarParameter.ButtonSnapStep : 0));
        }

        private void IncreaseZoom(object sender, RoutedEventArgs e)
        {
            // Steps up to the next multiple of 10: 95 becomes 100 and 100 becomes 110, while 400
            // would give 410 but is held at Max.
            Zoom = Math.Min(SliderBarParameter.Max, ((int)(Zoom / 10)) * 10 + SliderBarParameter.ButtonSnapStep);
        }

        public void ResetSlider()
        {
            Zoom = SliderBarParameter.Mid;
        }
        private bool IsCtrlKeyDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

        private void BranchTableMainGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Ctrl plus the wheel zooms, by one button step per event whatever the delta
            // size; without Ctrl the event passes on unhandled.
            if (IsCtrlKeyDown)
            {
                if (e.Delta > 0)
                    IncreaseZoom(null, null);
                else
                    DecreaseZoom(null, null);
                e.Handled = true; // 防止ScrollViewer滚动
            }
        }
    }
    #endregion
    ///<summary>
    ///计算支线连接器是否可用，并刷新显示
    ///</summary>
    internal class CheckBranchSymbolAvailabilityForCells
    {
        /// <summary>
        /// Parameterless delegate type, used to pass the anonymous methods to Dispatcher.Invoke.
        /// </summary>
        private delegate void DummyDelegate();

        /// <summary>
        /// Set while a check runs; a second call on the same instance during that time returns at
        /// once.
        /// </summary>
        private bool bSelfRunning;
        private SpecFileObject m_spec;
        private ICollection m_textBoxCollection;
        private BranchTableEditorV2 m_BranchTableEditor;

        public CheckBranchSymbolAvailabilityForCells()
        {
            m_BranchTableEditor = null;
            m_spec = null;
            m_textBoxCollection = null;
        }        
        public void SetBranchTableEditor(BranchTableEditorV2 branchTableEditor)
        {
            m_BranchTableEditor = branchTableEditor;
        }

        /// <summary>
        /// 检查支线单元格文本中图签和管径的匹配性并着色显示
        /// Col - LegendNPD = BulkMat等
        /// Filter by LegendNPD
        /// </summary>
        private void CheckHasAutoAdoptReducerForCell()
        {
            //检查显示的编辑器窗口是否打开，没打开的话没必要检查
            bool bBranchTableVisible = false;
            //Call the invoker's dispatcher for component thread safe access
            m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, (DummyDelegate)delegate
            {
                bBranchTableVisible = m_BranchTableEditor.IsVisible;
            });
            // When the editor is hidden, the check is skipped entirely and cell colours and the
            // unavailable record stay as they were.
            if (!bBranchTableVisible)
                return;
            lock (this)
            {
                if (bSelfRunning)
                    return;
                else
                    bSelfRunning = true;
            }
            //有不匹配值的显示文本框列表
            List<ControlTag> sizeUnavailableTagList = new List<ControlTag>();                                               
            bool bNeedShade = false;
            //Call the invoker's dispatcher for component thread safe access
            m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, (DummyDelegate)delegate
            {
                // The shading flag is read once and used for every cell.
                bNeedShade = m_BranchTableEditor.EditorSettings.IsDisplayCellShaded;
            });
            foreach (var cControl in m_textBoxCollection)
            {
                TextBox step = cControl as TextBox;
                if (step != null)
                {
                    ControlTag tag = null;
                    //Call the invoker's dispatcher for component thread safe access
                    m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, (DummyDelegate)delegate
                    {
                        tag = step.Tag as ControlTag;
                    });
                    if (tag != null)
                    {
                        bool bIsExternalEq = false; //是否用external eq. 物料规格里是新增1个此物料，界面显示还是物料.
                        bool canBeMatched = true;
                        foreach (string branch in MultiBranchDlgHelper.TryParseMultiBranches(tag.Text)) //先将文本解析成多个branch条目，然后在对每个branch的管件类型和规格进行判断，是否存在
                        {
                            bIsExternalEq = false; //是否用external eq. 物料规格里是新增1个此物料，界面显示还是物料.
                            // Each pass resets bIsExternalEq, so after the loop it reflects only
                            // the last branch tested.
                            canBeMatched = BranchTableHelper.IsSymbolFitForBranchCell(m_spec.PipePartSpecification, branch, tag.Header, tag.Branch, true, out bIsExternalEq);
                            if (!canBeMatched | bIsExternalEq) //图签不满足或者是external，都加载到sizeUnvalilableBranchElementList,数量界面要显示dialog
                            {
                                sizeUnavailableTagList.Add(tag);
                                break;//如果发现不能匹配就跳出break，因为sizeUnvalilableBranchElementList加1个即可，不能加两个。
                            }
                        }
                        // For text A,B: if A fails, canBeMatched is false and the third argument
                        // is true. If A fits and B is external, canBeMatched stays true but
                        // bIsExternalEq is true, so the argument is still true. If both fit, or
                        // the text parses to no branches, it is false.
                        if(canBeMatched)
                            BranchTableHelper.UpdateUnavailableCellDict(step, tag, bIsExternalEq, bNeedShade);
                        else                                                                                                                    
                            BranchTableHelper.UpdateUnavailableCellDict(step, tag, true, bNeedShade);                                                                   
                    }
                }
            }
            // Failing cells are recoloured and the dialog is shown only if the editor is still
            // visible when the UI thread runs this.
            if (sizeUnavailableTagList.Count > 0)
            {
                //Call the invoker's dispatcher for component thread safe access
                m_BranchTableEditor.Dispatcher.Invoke(DispatcherPriority.Normal, (DummyDelegate)delegate
                {
                    if (m_BranchTableEditor.IsVisible)
                    {
                        foreach (ControlTag step in sizeUnavailableTagList)
                        {
                            bool bIsSelected = SelectedBranches.IsAlreadySelected(step.RowIndex, step.ColIndex);
                            TextBox tBox = m_BranchTableEditor.GetControlByControlIndex(step.RowIndex, step.ColIndex);
                            if (tBox != null)
                                tBox.Background = BranchTableControls.GetCellBackgroundBrush(tBox, false, bIsSelected, bNeedShade);
                        }
                        m_BranchTableEditor.ShowBranchSizeAvailableDialog(sizeUnavailableTagList);
                    }
                });
            }
            // Clears the guard so that the next call on this instance runs a full check.
            lock (this)
            {
                bSelfRunning = false;
            }
        }
        public void Start(SpecFileObject spec, ICollection textBoxCollection)
        {
            // Start does nothing if the editor, spec or cell collection is missing, so
            // SetBranchTableEditor must be called before it.
            if (m_BranchTableEditor == null || spec == null || textBoxCollection == null)
                return;
            m_spec = spec;
            m_textBoxCollection = textBoxCollection;
            CheckHasAutoAdoptReducerForCell();
        }
    }
}
