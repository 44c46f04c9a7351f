/*
 * Turns a combo box into an action menu with a grey, disabled cue item on top. At EndInit the list
 * is rebuilt from HostedIn as the cue, a separator, an Open entry and, for the spec sheet, branch
 * table and catalog editors, a New entry. The cue is removed while the drop-down is open and put
 * back at index 0 when it closes with nothing chosen. m_bInitalizing marks these programmatic
 * changes so OnSelectionChanged can flag their events as handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public partial class SCEditorComboBox : ComboBox
    {
        public enum ParentType
        {
            eNone = 0,
            eSpecSheetEditor = 1,
            eCatalogPartGroupSelection = 2,
            eBranchTableEditor = 3,
            eCatalogEditor = 4            
        }

        /// <summary>
        /// Read only by ExtraInitializeComponent at EndInit, so it must be set before then, for
        /// example as a XAML attribute; later changes do not rebuild the items.
        /// </summary>
        public ParentType HostedIn
        {
            get
            {
                return m_ParentType;
            }
            set
            {
                m_ParentType = value;
            }
         }

        public SCEditorComboBox()
        {            
            InitializeComponent();          
        }

        public override void EndInit()
        {
            base.EndInit();
            ExtraInitializeComponent();
        }
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Marking the event handled before the base raises it keeps ordinary SelectionChanged
            // handlers from seeing the cue being added, removed or selected.
            if (m_bInitalizing)
                e.Handled = true;
            base.OnSelectionChanged(e);
        }
        protected override void OnDropDownOpened(EventArgs e)
        {          
            // Removing the selected cue leaves SelectedIndex at -1 and shifts the other items up;
            // e.g. for a spec sheet editor, Open moves from index 2 to 1.
            if(Items.Contains(m_cbiComboTip))
            {
                m_bInitalizing = true;
                Items.Remove(m_cbiComboTip);
                m_bInitalizing = false;
            }
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            if (SelectedIndex == -1)
            {
                m_bInitalizing = true;
                Items.Remove(m_cbiComboTip);
                Items.Insert(0, m_cbiComboTip);
                SelectedItem = m_cbiComboTip;
                m_bInitalizing = false;
            }

            base.OnDropDownClosed(e);
        }

        /// <summary>
        /// Hides the base property, so only calls through this type get the -1 handling, where -1
        /// shows the cue instead of clearing the selection.
        /// </summary>
        new public int SelectedIndex
        {
            get
            {
                return base.SelectedIndex;
            }
            set
            {       
                if (value == -1)
                {
                    m_bInitalizing = true;
                    Items.Remove(m_cbiComboTip);
                    Items.Insert(0, m_cbiComboTip);
                    SelectedItem = m_cbiComboTip;
                    m_bInitalizing = false;
                }
                else
                {
                    base.SelectedIndex = value;
                }
                   
            }
            
        }
               

        void ExtraInitializeComponent()
        {
            m_bInitalizing = true;

            TextBlock tb = new TextBlock();
            tb.FontWeight = FontWeights.Thin;
            tb.FontStyle = FontStyles.Italic;
            tb.Foreground = Brushes.Gray;
            tb.Width = Width;
            tb.Height = Height;
                   
            m_cbiComboTip = new ComboBoxItem();
            m_cbiComboTip.Content = tb;
            m_cbiComboTip.IsEnabled = false;

            Separator sep = new Separator();
            sep.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            sep.Height = 2;
            sep.Width = Width - 10; // deduct the drawn shadow
            sep.Foreground = Brushes.DarkGray;

            ComboBoxItem cbiSeparator = new ComboBoxItem();
            cbiSeparator.Content = sep;
            cbiSeparator.IsEnabled = false;

            TextBlock tbOpen = new TextBlock();
            tbOpen.FontWeight = FontWeights.Bold;

            ComboBoxItem cbiOpen = new ComboBoxItem();
            cbiOpen.Content = tbOpen;

            TextBlock tbNew = new TextBlock();
            tbNew.FontWeight = FontWeights.Bold;

            ComboBoxItem cbiNew = new ComboBoxItem();
            cbiNew.Content = tbNew;
           
            Items.Clear();

            if (m_ParentType == ParentType.eSpecSheetEditor)
            {
                tb.Text = Properties.Resources.IDS_SCCOMBO_OPENSPEC;
                tbOpen.Text = Properties.Resources.IDS_SCCOMBO_OPENSPEC;
                tbOpen.Tag = "OpenSpec";

                tbNew.Text = Properties.Resources.IDS_SCCOMBO_NEWSPEC;
                tbNew.Tag = "NewSpec";

                Items.Add(m_cbiComboTip);
                Items.Add(cbiSeparator);
                Items.Add(cbiOpen);
                Items.Add(cbiNew);
            }
            else if (m_ParentType == ParentType.eCatalogPartGroupSelection)
            {
                tb.Text = Properties.Resources.IDS_SCCOMBO_OPENCATALOG;
                tbOpen.Text = Properties.Resources.IDS_SCCOMBO_OPENCATALOG;
                tbOpen.Tag = "OpenCatalog";

                Items.Add(m_cbiComboTip);
                Items.Add(cbiSeparator);
                Items.Add(cbiOpen);
            }
            else if (m_ParentType == ParentType.eBranchTableEditor)
            {
                tb.Text = Properties.Resources.IDS_SCCOMBO_OPENSPEC;
                tbOpen.Text = Properties.Resources.IDS_SCCOMBO_OPENSPEC;
                tbOpen.Tag = "OpenSpec";

                tbNew.Text = Properties.Resources.IDS_SCCOMBO_NEWSPEC;
                tbNew.Tag = "NewSpec";

                Items.Add(m_cbiComboTip);
                Items.Add(cbiSeparator);
                Items.Add(cbiOpen);
                Items.Add(cbiNew);
            }
            else if (m_ParentType == ParentType.eCatalogEditor)
            {
                tb.Text = Properties.Resources.IDS_SCCOMBO_OPENCATALOG;
                tbOpen.Text = Properties.Resources.IDS_SCCOMBO_OPENCATALOG;
                tbOpen.Tag = "OpenCatalog";

                tbNew.Text = Properties.Resources.IDS_SCCOMBO_NEWCATALOG;
                tbNew.Tag = "NewCatalog";

                Items.Add(m_cbiComboTip);
                Items.Add(cbiSeparator);
                Items.Add(cbiOpen);
                Items.Add(cbiNew);
            }
            SelectedItem = m_cbiComboTip;

            m_bInitalizing = false;
        }

        private ComboBoxItem m_cbiComboTip = null;
        private ParentType m_ParentType = ParentType.eNone;
        private bool m_bInitalizing = false;
    }
}
