/*
 * Offers the branch fittings that can resolve a set of branch table cells whose sizes are
 * unavailable, and applies the chosen one. On load, a symbol is listed only if it fits every
 * header and branch diameter pair taken from the cell tags, with no size inconsistency. On OK, the
 * text boxes for the same tags are looked up by row and column and passed with the chosen symbol
 * to the branch table's resolve command. OK starts disabled and becomes enabled once an item is
 * selected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using Autodesk.ProcessPower.PnPAcExeBrandRes;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// SelectBranchConnectionDlg.xaml
    /// </summary>
    public partial class SelectBranchConnectionDlg : Window
    {
        BranchTable bt = null;       
        /// <summary>
        /// Tags for the cells to resolve; they supply diameters for filtering and positions for
        /// locating text boxes.
        /// </summary>
        private List<ControlTag> m_sizeUnavailableTagList = null;

        public SelectBranchConnectionDlg(BranchTable bt,List<ControlTag> sizeUnavailableTagList)
        {
            InitializeComponent();
            this.bt = bt;
            this.m_sizeUnavailableTagList = sizeUnavailableTagList;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Icon = HelperUtils.loadIcon(Resourses.SEAppIco);
            // OK becomes enabled only in branchConnectionsList_SelectionChanged.
            okBtn.IsEnabled = false;
            initBranchConnectionsList();
        }

        /// <summary>
        /// Populate the branch connections list
        /// </summary>
        private void initBranchConnectionsList()
        {
            // With no current spec file the list stays empty and OK cannot be enabled.
            SpecFileObject specFile = bt.GetParent().CurrentSpecFile;
            if (null == specFile)
                return;

            // Symbols and descriptions are read as parallel lists, matched by index.
            StringCollection allSymbols = bt.GetParent().GetSymolNames();
            StringCollection allSymbolDescriptions = bt.GetParent().GetSymolDescriptions();
            List<SelectedBranchesDimension> selectedBranchesDimensions = new List<SelectedBranchesDimension>();
            foreach (object obj in m_sizeUnavailableTagList)
            {
                ControlTag tag = obj as ControlTag;
                if (null != tag)
                {
                    SelectedBranchesDimension sbd = new SelectedBranchesDimension(tag.Header, tag.Branch);
                    selectedBranchesDimensions.Add(sbd);
                }
            }

            for (int index = 0; index < allSymbols.Count; index++)
            {
                // isFit starts false, so if there are no usable tags no symbol is listed.
                bool isFit = false;
                bool hasSizeInconsistency = false;
                foreach (SelectedBranchesDimension sbd in selectedBranchesDimensions)
                {
                    isFit = BranchTableHelper.IsSymbolFitForBranchCell(specFile.PipePartSpecification, allSymbols[index], sbd.HeaderDiameter, sbd.BranchDiameter, false, out hasSizeInconsistency);
                    // The first failing pair rejects the symbol without checking the remaining
                    // pairs.
                    if (!isFit || hasSizeInconsistency)
                    {
                        break;
                    }
                }
                if (isFit && !hasSizeInconsistency)
                {
                    BranchFittingItem bfi = new BranchFittingItem(allSymbols[index], allSymbolDescriptions[index]);
                    branchConnectionsList.Items.Add(bfi);
                }
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            BranchFittingItem bfi = branchConnectionsList.SelectedItem as BranchFittingItem;
            List<TextBox> textBoxList = new List<TextBox>();
            foreach (object obj in m_sizeUnavailableTagList)
            {
                TextBox tb = bt.GetControlByControlIndex(((ControlTag)obj).RowIndex, ((ControlTag)obj).ColIndex);
                if (null != tb)
                {
                    textBoxList.Add(tb);
                }
            }

            // With no selection the dialog still closes, but no command is run.
            if (null != bfi)
            {
                bt.ExcuteResolveUnavailableBranchCommmand(bfi.SymbolName,textBoxList);
            }
            Close();
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void helpBtn_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // The Z key opens the dialog's help topic, the same as the Help button.
            if (e.Key == Key.Z)
            {
                InvokeHelp();
            }
        }

        /// <summary>
        /// Show the help topic of this dialog
        /// </summary>
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectBranchConnectionDialog");
        }

        private void branchConnectionsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing here disables OK again once it has been enabled.
            if (this.branchConnectionsList.SelectedItems.Count >= 1)
            {
                okBtn.IsEnabled = true;
            }
        }
    }
}
