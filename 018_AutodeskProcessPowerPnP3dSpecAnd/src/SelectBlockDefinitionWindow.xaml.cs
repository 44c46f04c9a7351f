/*
 * Lets the user pick a block definition for each size of a part family, drawing the choices from a
 * drawing's XML block index and from the blocks already assigned. The constructor reads the index,
 * keeps only blocks whose port count matches, and then fills the combo box list and the grid rows.
 * Each grid row holds a copy of the part's entry from the caller's dictionary, and a combo box
 * choice is stored on that copy as NewBlockInfo. OK writes the copies back into the dictionary,
 * while Cancel leaves it untouched. The preview image follows the selected row and its pending
 * choice.
 */
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Interaction logic for SelectBlockDefinitionWindow.xaml
    /// </summary>
    public partial class SelectBlockDefinitionWindow : Window
    {
        /// <summary>
        /// Items source for the combo boxes; SetComboxOptions clears and refills this list in place
        /// rather than assigning a new one.
        /// </summary>
        public static readonly DependencyProperty AllAvailiableBlocksProperty = DependencyProperty.Register("AllAvailiableBlocks", typeof(List<BlockInfo>),
                typeof(SelectBlockDefinitionWindow), new PropertyMetadata(new List<BlockInfo>()));
        public List<BlockInfo> AllAvailiableBlocks
        {
            get { return (List<BlockInfo>)GetValue(AllAvailiableBlocksProperty); }
            set { SetValue(AllAvailiableBlocksProperty, value); }
        }

        private string dwgFilePath;
        /// <summary>
        /// Port count that blocks from the index file must match to be offered.
        /// </summary>
        private int portNubmer;
        /// <summary>
        /// Blocks read from the drawing's XML index, filtered by port count in ExternalInitialize.
        /// </summary>
        private List<BlockInfo> dwgBlockList = new List<BlockInfo>();
        private PartFamilyWrapper wrapper;
        /// <summary>
        /// Entries keyed by part GUID; OK_Click replaces values only for keys already present.
        /// </summary>
        private Dictionary<string, BlockInfo> currentBlockInfoDic;

        private RowCustomComparer m_Sorter = new RowCustomComparer();
        /// <summary>
        /// Grid rows, rebuilt by BindTableData and read back by OK_Click and Window_Loaded.
        /// </summary>
        private ObservableCollection<BlockTableRow> m_DataContext = new ObservableCollection<BlockTableRow>();

        public SelectBlockDefinitionWindow(string dwgFilePath, int portNubmer, PartFamilyWrapper wrapper, Dictionary<string, BlockInfo> currentBlockInfoDic)
        {
            InitializeComponent();
            this.dwgFilePath = dwgFilePath;
            this.portNubmer = portNubmer;
            this.wrapper = wrapper;
            this.currentBlockInfoDic = currentBlockInfoDic;
            // Needs the fields set above, since it reads dwgFilePath and portNubmer and
            // RefreshView reads wrapper and the dictionary.
            ExternalInitialize();
        }

        #region Private Methods..
        private void ExternalInitialize()
        {
            Icon = HelperUtils.loadIcon(Resourses.SEAppIco);
            // Image names in the index are resolved against the drawing's folder.
            string folder = Path.GetDirectoryName(dwgFilePath);
            // The index sits beside the drawing with ".xml" appended to the full name, so
            // "valves.dwg" is read from "valves.dwg.xml".
            string indexFile = dwgFilePath + ".xml";
            if (File.Exists(indexFile))
            {
                BlockInfoCollection bc = BlockInfoCollection.FromXml(indexFile);
                if (bc != null)
                {
                    for (int index = 0; index < bc.Count; index++)
                    {
                        var bd = bc[index];
                        // A block is offered only when its port count equals the requested one;
                        // with portNubmer 2, a three-port block is skipped.
                        if (bd.portCnt == portNubmer)
                        {
                            string name = bd.name;
                            string imgPath = folder + @"\" + bd.imageName;
                            BlockInfo bi = new BlockInfo()
                            {
                                BlockName = name,
                                PreviewImagePath = imgPath,
                                DWGPath = dwgFilePath,
                                IsEmpty = false
                            };
                            dwgBlockList.Add(bi);
                        }
                    }
                }

                // Both the message and the OK state are set only when the index file exists; with
                // no index file the text stays unchanged and OK stays enabled.
                if (dwgBlockList.Any())
                {
                    BlockInfoInDWG.Text = string.Format(PnP3dSpecAndCatalogEditorUI.Properties.Resources.IDS_SBDW_HAVE_BLOCKS, portNubmer);
                }
                else
                {
                    BlockInfoInDWG.Text = string.Format(Properties.Resources.IDS_SBDW_DONOT_HAVE_BLOCKS, portNubmer);
                    OKButton.IsEnabled = false;
                }
            }
            RefreshView();
        }

        private void RefreshView()
        {
            SetComboxOptions();
            BindTableData();
        }

        private void SetComboxOptions()
        {
            // Combo box options are the index blocks, then every non-empty assigned block, then
            // each pending NewBlockInfo not already in the list, all sorted by BlockName.
            AllAvailiableBlocks.Clear();
            List<BlockInfo> allBlockInfos = new List<BlockInfo>();
            if (dwgBlockList.Any())
            {
                foreach (BlockInfo block in dwgBlockList)
                {
                    allBlockInfos.Add(block);
                }
            }

            if (currentBlockInfoDic != null && currentBlockInfoDic.Any())
            {
                foreach (BlockInfo blockInfo in currentBlockInfoDic.Values)
                {
                    // Non-empty assigned blocks are added without an equality check, so two parts
                    // sharing a block add it twice.
                    if (!blockInfo.IsEmpty)
                    {
                        allBlockInfos.Add(blockInfo);
                    }
                    // newBlockInfo
                    if (blockInfo.NewBlockInfo != null && !allBlockInfos.Any(p => p.Equals(blockInfo.NewBlockInfo)))
                    {
                        allBlockInfos.Add(blockInfo.NewBlockInfo);
                    }
                }
            }

            allBlockInfos = allBlockInfos.OrderBy(p => p.BlockName).ToList();
            AllAvailiableBlocks.AddRange(allBlockInfos);
        }

        private void BindTableData()
        {
            // With no wrapper, family or parts, the grid is left without a data context.
            if (wrapper == null || wrapper.PartFamily == null || wrapper.PartFamily.Parts == null || wrapper.PartFamily.Parts.Count <= 0)
            {
                return;
            }

            List<BlockTableRow> lstBlockTableRow = new List<BlockTableRow>();
            foreach (Part part in wrapper.PartFamily.Parts)
            {
                string size = wrapper.GetCatalogPartSizeDisplayStr(part.PartGuid, false);
                BlockTableRow row = new BlockTableRow()
                {
                    Size = size,
                    Part = part
                };
                // This assumes currentBlockInfoDic is not null, although SetComboxOptions allows
                // null. A part with no entry keeps a null BlockInfo, which BindInfo then
                // dereferences; OK_Click skips such rows.
                if (currentBlockInfoDic.ContainsKey(part.PartGuid))
                {
                    // The row gets a property-by-property copy, so combo box edits change only the
                    // copy until OK_Click writes it back.
                    row.BlockInfo = TransReflection<BlockInfo, BlockInfo>(currentBlockInfoDic[part.PartGuid]);
                }
                lstBlockTableRow.Add(row);
            }
            m_DataContext = new ObservableCollection<BlockTableRow>(lstBlockTableRow);
            dataGrid.DataContext = m_DataContext;
        }

        /// <summary>
        /// Three outcomes: a missing or blank path clears the image and hides the warning; showWarn
        /// hides the image and shows the warning; otherwise the file is loaded and shown.
        /// </summary>
        private void ShowPreviewImage(string path, bool showWarn)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                PreviewImg.Source = null;
                PreviewImgWarnMsg.Visibility = Visibility.Collapsed;
            }
            else if (showWarn)
            {
                PreviewImg.Source = null;
                PreviewImg.Visibility = Visibility.Collapsed;
                PreviewImgWarnMsg.Visibility = Visibility.Visible;
            }
            else
            {
                // The Bitmap is disposed once HelperUtils.loadBitmap has converted it into the
                // image source.
                using (Bitmap bmp = new Bitmap(path))
                {
                    PreviewImg.Source = HelperUtils.loadBitmap(bmp);
                    PreviewImg.Visibility = Visibility.Visible;
                    PreviewImgWarnMsg.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Picks the image to show for a row: the pending choice's image first, then the row's own
        /// image, then the part family's image.
        /// </summary>
        private void ShowPreviewImage(BlockInfo blockInfo)
        {
            string path = string.Empty;
            bool hasDefined = false;
            if (blockInfo == null)
            {
                ShowPreviewImage(path, hasDefined);
                return;
            }

            // An empty entry with no pending choice gets the warning, but only if an image file
            // exists at the resolved path; otherwise the first branch of the path overload
            // applies.
            if (blockInfo.IsEmpty && blockInfo.NewBlockInfo == null)
            {
                hasDefined = true;
            }

            path = blockInfo.NewBlockInfo != null ? blockInfo.NewBlockInfo.PreviewImagePath : blockInfo.PreviewImagePath;
            if (string.IsNullOrWhiteSpace(path))
            {
                path = blockInfo.PartFamilyPreviewImagePath;
            }

            ShowPreviewImage(path, hasDefined);
        }
        #endregion

        #region Window Event Methods
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            //update block info to current all binding data
            foreach (var item in m_DataContext)
            {
                // Rows whose part had no dictionary entry carry no BlockInfo and are skipped.
                if (item.BlockInfo == null)
                {
                    continue;
                }
                // The key comes from the copied BlockInfo's PartGuid, not from the row's Part.
                string partId = item.BlockInfo.PartGuid;
                if (currentBlockInfoDic.Keys.Contains(partId))
                {
                    currentBlockInfoDic[partId] = item.BlockInfo;
                }
            }

            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectBlockDefinitionDialog");
        }

        /// <summary>
        /// The Z key opens the dialog's help topic, the same as the Help button.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Z)
            {
                InvokeHelp();
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before the grid has loaded are ignored.
            if (!dataGrid.IsLoaded)
            {
                return;
            }

            ComboBox cmbBox = sender as ComboBox;
            if (cmbBox == null)
            {
                return;
            }

            // The row being edited is taken to be the grid's selected row.
            BlockTableRow row = dataGrid.SelectedValue as BlockTableRow;
            if (row == null)
            {
                return;
            }

            BlockInfo bi = cmbBox.SelectedValue as BlockInfo;
            // Choosing the row's current block again clears any pending choice; any other block is
            // stored as a copy.
            if (row.BlockInfo.Equals(bi))
            {
                row.BlockInfo.NewBlockInfo = null;
            }
            else
            {
                row.BlockInfo.NewBlockInfo = TransReflection<BlockInfo, BlockInfo>(bi);
                // Clearing the copy's own NewBlockInfo keeps the chain one level deep, which
                // BindInfo and ShowPreviewImage depend on.
                row.BlockInfo.NewBlockInfo.NewBlockInfo = null;
            }
            // show preview
            ShowPreviewImage(row.BlockInfo);
        }

        /// <summary>
        /// Builds a new TOut and copies each public property whose name also exists on the input's
        /// runtime type and has a setter there. Reference-typed values are shared, not cloned, so
        /// the copy's NewBlockInfo points at the same object as the source's.
        /// </summary>
        private static TOut TransReflection<TIn, TOut>(TIn tIn)
        {
            TOut tOut = Activator.CreateInstance<TOut>();
            var tInType = tIn.GetType();
            var tOutPropertys = tOut.GetType().GetProperties();
            foreach (var p in tOutPropertys)
            {
                var propTIn = tInType.GetProperty(p.Name);
                if (propTIn != null && propTIn.CanWrite)
                {
                    p.SetValue(tOut, propTIn.GetValue(tIn));
                }
            }
            return tOut;
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BlockTableRow row = dataGrid.SelectedValue as BlockTableRow;
            if (row == null)
            {
                return;
            }

            // Refreshes the preview for the newly selected row; a null BlockInfo clears it.
            ShowPreviewImage(row.BlockInfo);
        }

        private void Sort(string SortByPropertyName, ListSortDirection Direction)
        {
            ListCollectionView myView = (ListCollectionView)CollectionViewSource.GetDefaultView(this.dataGrid.ItemsSource);
            this.m_Sorter.SortBy = SortByPropertyName;
            this.m_Sorter.SortDirection = Direction;
            // Assigning CustomSort replaces any earlier sort on the default view of the grid's
            // items.
            myView.CustomSort = this.m_Sorter;
            this.dataGrid.Items.Refresh();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorts the rows by size, smallest first, and selects the first one, which triggers
            // dataGrid_SelectionChanged and shows its preview.
            if (m_DataContext.Count > 0)
            {
                Sort(HelperUtils.Size, ListSortDirection.Ascending);
                dataGrid.SelectedIndex = 0;
            }
        }
        #endregion
    }

    class BlockTableRow
    {
        public string Size { get; set; }
        public BlockInfo BlockInfo { get; set; }
        /// <summary>
        /// The block the row's combo box shows: the pending choice if there is one, else the
        /// assigned block.
        /// </summary>
        public BlockInfo BindInfo
        {
            get
            {
                if (BlockInfo.NewBlockInfo != null)
                {
                    return BlockInfo.NewBlockInfo;
                }
                return BlockInfo;
            }
        }

        public Part Part { get; set; }
    }

    /// <summary>
    /// Orders grid rows by size only; any other SortBy value, or a null one, makes every pair
    /// compare equal.
    /// </summary>
    class RowCustomComparer : ListViewCustomComparer
    {
        public override int Compare(object x, object y)
        {
            BlockTableRow a = x as BlockTableRow;
            BlockTableRow b = y as BlockTableRow;
            if (this.SortBy == null)
            {
                return 0;
            }

            try
            {
                if (this.SortBy == HelperUtils.Size)
                {
                    // The part's Size property is preferred over the row's display string; the row
                    // string is used only when there is no Part.
                    object aobj = a.Part != null ? a.Part[HelperUtils.Size] : a.Size;
                    object bobj = b.Part != null ? b.Part[HelperUtils.Size] : b.Size;
                    int compare;
                    if (this.SortDirection == ListSortDirection.Ascending)
                    {
                        compare = HelperUtils.SizeExpressionCompare(aobj.ToString(), bobj.ToString());
                    }
                    else
                    {
                        // Descending order is produced by swapping the arguments rather than
                        // negating the result.
                        compare = HelperUtils.SizeExpressionCompare(bobj.ToString(), aobj.ToString());
                    }

                    return compare;
                }
            }
            catch
            { }
            return 0;
        }
    }
}
