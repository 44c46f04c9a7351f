/*
 * Builds the pieces of an icon-and-text ribbon drop-down for justification: the entry type, the
 * fixed entry list, a combo and an arrow button. IconTextItem carries a name, two image paths, a
 * tooltip and two flags that mark an arrow or separator entry. It raises no change notifications,
 * so later edits to an item do not reach a bound view. JustificationCollection adds three named
 * entries with images chosen for the dark or light theme, then one arrow entry. The combo and the
 * button reach the shared control through the static PnPRibbonUI.justificationControl and do
 * nothing while that field is null.
 */
using Autodesk.Windows;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.P3dUI;

namespace MisaVia.PnP3dWorkspace
{
    // Item object used in ribbon combo
    public class IconTextItem
    {
        // properties
        private string mName = null;
        /// <summary>
        /// Both flags stay false for ordinary entries. Only the two-flag constructor sets them.
        /// </summary>
        private bool mIsArrowItem = false;
        private bool mIsSeparator = false;
        private string mItemToolTip = null;
        /// <summary>
        /// Leaves the name, tooltip and both image paths null and both flags false.
        /// </summary>
        public IconTextItem()
        {
        }

        // property ItemImageSource/SelectedImageSource/Name.
        public IconTextItem(string name, string itemImageSource, string selectedImageSource)
        {
            // This creates an ordinary entry with both flags false and no tooltip.
            mName = name;
            ItemImageSource = itemImageSource;
            SelectedImageSource = selectedImageSource;
            mIsArrowItem = false;
            mIsSeparator = false;
            mItemToolTip = null;
        }

        // property ItemTooltip
        public IconTextItem(string name, string itemImageSource, string selectedImageSource, string itemToolTip)
        {
            // Same as the previous constructor, plus a tooltip.
            mName = name;
            ItemImageSource = itemImageSource;
            SelectedImageSource = selectedImageSource;
            mIsArrowItem = false;
            mIsSeparator = false;
            mItemToolTip = itemToolTip;
        }

        // property IsArrowItem/IsSeparator.
        public IconTextItem(bool isArrowItem, bool isSeparator)
        {
            // A marker entry with no name, images or tooltip. JustificationCollection passes
            // (true, false) for its trailing arrow entry.
            mIsArrowItem = isArrowItem;
            mIsSeparator = isSeparator;
            mName = null;
            ItemImageSource = null;
            SelectedImageSource = null;
            mItemToolTip = null;
        }
        
        // Item name
        public string Name
        {
            get
            {
                return mName;
            }

            set
            {
                // Assigning the current name returns early, although this setter raises no
                // notification either way.
                if (value == mName)
                {
                    return;
                }

                mName = value;
            }
        }
        
        // Item IsArrowItem
        public bool IsArrowItem
        {
            get
            {
                return mIsArrowItem;
            }
            set
            {
                mIsArrowItem = value;
            }
        }

        // Item IsSeparator
        public bool IsSeparator
        {
            get
            {
                return mIsSeparator;
            }
            set
            {
                mIsSeparator = value;
            }
        }

        // Item tootip
        public string ItemTooltip
        {
            get
            {
                return mItemToolTip;
            }
            set
            {
                mItemToolTip = value;
            }
        }

        // public members
        public string SelectedImageSource
        {
            // JustificationCollection puts the 16x16 image path here and the 32x32 path in
            // ItemImageSource.
            get;
            set;
        }

        public string ItemImageSource
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The theme is read once during construction, so a later theme switch leaves an existing
    /// collection with the old image paths.
    /// </summary>
    public class JustificationCollection : ObservableCollection<IconTextItem>
    {
        public JustificationCollection() 
        {    
            // tool tip description
            if (Utils.IsDarkTheme())
            {
                // Each entry takes its name and tooltip from resources, with the 32x32 image as
                // ItemImageSource and the 16x16 image as SelectedImageSource.
                Add(new IconTextItem(Properties.Resources.IDS_TC,
                                   "Images/dark_alignment_lines_top_center_32x32.tif",
                                   "Images/dark_alignment_lines_top_center_16x16.tif",
                                   Properties.Resources.IDS_TC_TOOLTIP));
                Add(new IconTextItem(Properties.Resources.IDS_CC,
                                   "Images/dark_alignment_lines_center_32x32.tif",
                                   "Images/dark_alignment_lines_center_16x16.tif",
                                   Properties.Resources.IDS_CC_TOOLTIP));
                Add(new IconTextItem(Properties.Resources.IDS_BC,
                                   "Images/dark_alignment_lines_bottom_center_32x32.tif",
                                   "Images/dark_alignment_lines_bottom_center_16x16.tif",
                                   Properties.Resources.IDS_BC_TOOLTIP));
            }
            else
            {
                Add(new IconTextItem(Properties.Resources.IDS_TC,
                                   "Images/alignment_lines_top_center_32x32.tif",
                                   "Images/alignment_lines_top_center_16x16.tif",
                                   Properties.Resources.IDS_TC_TOOLTIP));
                Add(new IconTextItem(Properties.Resources.IDS_CC,
                                   "Images/alignment_lines_center_32x32.tif",
                                   "Images/alignment_lines_center_16x16.tif",
                                   Properties.Resources.IDS_CC_TOOLTIP));
                Add(new IconTextItem(Properties.Resources.IDS_BC,
                                   "Images/alignment_lines_bottom_center_32x32.tif",
                                   "Images/alignment_lines_bottom_center_16x16.tif",
                                   Properties.Resources.IDS_BC_TOOLTIP));
            }
            // The arrow entry comes last after either branch. It has no name, so if it ends up as
            // the selected value, the drop-down close handler treats it like no selection.
            Add(new IconTextItem(true, false));
        }
    }

    // class RibbonComboForJustification
    public class RibbonComboForJustification : RibbonCombo
    {
        static UISettings settings = new UISettings();

        public RibbonComboForJustification()
        {
            DropDownClosed += RibbonComboForJustification_DropDownClosed;
        }

        // check curent justification value. 
        private void RibbonComboForJustification_DropDownClosed(object sender, System.EventArgs e)
        {
            // When the static field is null, closing the drop-down does nothing.
            JustificationCombo control = PnPRibbonUI.justificationControl;
            if (null == control)
                return;

            IconTextItem obj = control.JustificationValue;
            // A missing value, an unnamed entry such as the arrow item, or a name that
            // IsDefaultItem accepts makes the control reload its current item first.
            // RefreshCurrentItem runs in every case that gets this far.
            if (null == obj || string.IsNullOrEmpty(obj.Name) || control.IsDefaultItem(obj.Name))
                control.GetCurrentItem();

            control.RefreshCurrentItem();
        }
    }

    // class JustficationArrowButton
    public class JustficationArrowButton : Button
    {
        // click event handler
        public JustficationArrowButton()
        {
            Click += JustficationArrowButton_Click;
        }

        // event handler
        private void JustficationArrowButton_Click(object sender, RoutedEventArgs e)
        {
            // add dynamic menu item .
            JustificationCombo control = PnPRibbonUI.justificationControl;
            // With no shared control, the click is ignored.
            if (null == control)
                return;

            // Each click asks the shared control to add entries; which entries is decided by
            // AddMoreItems.
            control.AddMoreItems();
        }
    }

}
