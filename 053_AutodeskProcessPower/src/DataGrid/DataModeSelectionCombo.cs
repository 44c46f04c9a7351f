/*
 * An owner-drawn, non-editable drop-down of DataModeComboItem entries, each shown as an icon plus
 * text and identified by a string mode id. Initialize fills the three default modes and records
 * their display texts; other modes can be added or removed by id, and GetModeIndex locates them by
 * linear search. Setting SelectedDataMode first lets the host's data manager fire a mode-changing
 * event that may substitute another id, then selects the matching entry. Items are measured and
 * painted with the current palette theme, the icon size is scaled from monitor DPI, and the open
 * list widens to fit the widest measured item.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.Windows;
using Autodesk.Windows.Palettes;

namespace Autodesk.ProcessPower.DataGrid
{
    /// <summary>
    /// DataModeSelectionCombo is the data mode selection combo (drawing/project/report).
    /// </summary>
    public class DataModeSelectionCombo : System.Windows.Forms.ComboBox
    {
        /// <summary>
        /// DataModeSelectionCombo constructor, default component constructor
        /// </summary>
        public DataModeSelectionCombo()
        {
            this.MaxDropDownItems = 3;
            this.IntegralHeight = false;
            this.Sorted = false;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            // With variable owner drawing, OnMeasureItem runs for each item and OnDrawItem paints
            // each item.
            this.DrawMode = DrawMode.OwnerDrawVariable;
            Height = 28;
            this.m_modeId = string.Empty;
            // IMAGESIZE is static, so this recomputes the icon size for every instance, and all
            // instances use the size from the most recent construction.
            ModifyIMAGESIZE();
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the combo and fill the default data context modes
        /// </summary>
        public void Initialize(IPnPDataGridControlsHost parentControl)
        {
            // Clears the list and the default-name set first, so calling this again resets the
            // combo to the three default modes and discards any added ones.
            m_parentControl = parentControl;
            Items.Clear();
            m_defaultItems.Clear();
            AddDefaultMode("DrawingView");
            AddDefaultMode("ProjectView");
            AddDefaultMode("ReportView");
            // m_defaultItems stores display texts, not mode ids, so IsDefaultItem must be given
            // the localized text.
            m_defaultItems.Add(PnPDataGrid.Properties.Resources.IDS_DrawingData);
            m_defaultItems.Add(PnPDataGrid.Properties.Resources.IDS_ProjectData);
            m_defaultItems.Add(PnPDataGrid.Properties.Resources.IDS_ReportData);

        }

        public IPnPDataGridControlsHost ParentControl
        {
            get
            {
                return m_parentControl;
            }
        }

        internal PnPDataManager.PnPDataManager DataManager
        {
            get
            {
                // Returns null when the host does not implement IDataManagerAPI, including before
                // Initialize has been called.
                IDataManagerAPI dataAPI = this.ParentControl as IDataManagerAPI;
                if (dataAPI != null)
                    return dataAPI.DataManager;
                else return null;
            }
        }


        /// <summary>
        /// Check if the given string is a default item
        /// </summary>
        /// <param name="itemName">the given string</param>
        /// <returns>true if it's a default item, otherwise false</returns>
        public bool IsDefaultItem(string itemName)
        {
            return m_defaultItems.Contains(itemName);
        }

        /// <summary>
        /// Add a default mode
        /// </summary>
        /// <param name="defaultModeId">Mode id to add. Must be one of the following : DrawingView, ProjectView, ReportView</param>
        /// <returns>A new DataModeComboItem instance with the default mode info, null if modeid is invalid</returns>
        public DataModeComboItem AddDefaultMode(string defaultModeId)
        {
            // Returns null both when the id is already present and when it is not one of the three
            // known ids.
            if (GetModeIndex(defaultModeId) >= 0)
                return null; //Already added

            DataModeComboItem item = null;
            if ("DrawingView" == defaultModeId)
                item = new DataModeComboItem(PnPDataGrid.Properties.Resources.IDS_DrawingData, PnPDataManagerModes.DrawingModeBitmap, "DrawingView", PnPModeType.DMModeDefault);
            else if ("ProjectView" == defaultModeId)
                item = new DataModeComboItem(PnPDataGrid.Properties.Resources.IDS_ProjectData, PnPDataManagerModes.ProjectModeBitmap, "ProjectView", PnPModeType.DMModeDefault);
            else if ("ReportView" == defaultModeId)
                item = new DataModeComboItem(PnPDataGrid.Properties.Resources.IDS_ReportData, PnPDataManagerModes.ReportModeBitmap, "ReportView", PnPModeType.DMModeDefault);

            if (item != null)
                Items.Add(item);

            return item;
        }

        /// <summary>
        /// Remove mode
        /// </summary>
        /// <param name="modeId">Mode id to remove</param>
        /// <returns>true if the operation is successful, otherwise false</returns>
        public bool RemoveMode(string modeId)
        {
            // Default modes can be removed too. m_defaultItems is not changed, so IsDefaultItem
            // still reports a removed default's text.
            int index = GetModeIndex(modeId);
            if (index >= 0)
            {
                Items.RemoveAt(index);
                return true;
            } 
            else return false;
        }

        /// <summary>
        /// Get the index of the item with the given mode id
        /// </summary>
        /// <param name="modeId">Mode id of the item</param>
        /// <returns>The index, -1 if not found</returns>
        public int GetModeIndex(string modeId)
        {
            // Entries that are not DataModeComboItem are skipped, and the first exact,
            // case-sensitive id match wins.
            for (int i = 0; i < Items.Count; i++)
            {
                DataModeComboItem item = Items[i] as DataModeComboItem;
                if (item != null && item.ModeId == modeId)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the current mode
        /// </summary>
        public override string Text
        {
            get
            {
                // Returns an empty string when nothing is selected.
                if (SelectedIndex == -1) return string.Empty;
                var item = (DataModeComboItem)Items[SelectedIndex];
                if (item == null) return string.Empty;
                return item.Text;
            }
        }

        /// <summary>
        /// Held apart from the selection; nothing shown here keeps it in step with
        /// SelectedDataMode.
        /// </summary>
        internal string DataModeId
        {
            set
            {
                m_modeId = value;
            }

            get
            {
                return m_modeId;
            }


        }
        internal PnPControlType ControlType
        {
            get
            {
                // Any id other than the three defaults, including an empty one, maps to
                // CustomView.
                if (DataModeId == "DrawingView")
                {
                    return PnPControlType.DrawingView;
                }
                else if (DataModeId == "ProjectView")
                {
                    return PnPControlType.ProjectView;
                }
                else if (DataModeId == "ReportView")
                {
                    return PnPControlType.ReportView;
                }
                else return PnPControlType.CustomView;
            }
        }

        /// <summary>
        /// Get or Set the selected data mode of the drop down. For Get, it returns a string that represents
        /// the modeId of the selected mode.
        /// For Set, it is the modeId of the mode to select.
        /// </summary>
        public string SelectedDataMode
        {
            get
            {
                int index = this.SelectedIndex;
                if (index < 0)
                {
                    return string.Empty;
                }

                DataModeComboItem item = this.Items[index] as DataModeComboItem;
                if (item == null)
                {
                    return string.Empty;
                }

                return item.ModeId;
            }

            set
            {
                // Null or empty ids are ignored, so no mode-changing event is fired for them.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // The event arguments are built even without a data manager; in that case
                // Overriden keeps whatever the constructor gives it and no handler can change the
                // id.
                PnPModeChangingEventArgs e = new PnPModeChangingEventArgs(DataManager, value);
                if (this.DataManager != null)
                {
                    this.DataManager.DMModes.FireModeChanging(this, e);  //e is changed inside this Method
                }

                // A handler may redirect the change to another mode id, which is then selected
                // instead of the requested one.
                if (e.Overriden)
                {
                    value = e.ModeId;
                }

                // If no entry matches, the selection is left unchanged and nothing reports the
                // miss.
                for (int i = 0; i < this.Items.Count; i++)
                {
                    DataModeComboItem item = this.Items[i] as DataModeComboItem;
                    if (value == item.ModeId)
                    {
                        this.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses may override.
        /// </summary>
        public virtual void SetSeperator(int index)
        {
        }

        protected override void OnMeasureItem(System.Windows.Forms.MeasureItemEventArgs e)
        {
            // Custom measuring runs before the base call, so MeasureItem subscribers see the
            // adjusted height.
            OnHandleMeasureItem(e);
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            // Custom painting runs before the base call, so DrawItem subscribers draw over it.
            OnHandleDrawItem(e);
            base.OnDrawItem(e);
        }

        /// <summary>
        /// Sets the item height from the measured text and keeps m_maxwidth as the widest text plus
        /// icon plus gap seen so far; it never shrinks. Example: 80 px of text with a 24 px icon
        /// and the 5 px gap gives 109.
        /// </summary>
        protected virtual void OnHandleMeasureItem(System.Windows.Forms.MeasureItemEventArgs e)
        {
            if (e.Index > -1)
            {
                int maxitemwidth = 0;
                String itemtext = ((DataModeComboItem)Items[e.Index]).Text;
                Image itemimage = ((DataModeComboItem)Items[e.Index]).Image;
                System.Drawing.Graphics g = this.CreateGraphics();
                // Set the height of the drop-down items.
                e.ItemHeight = (int)(g.MeasureString(itemtext, this.Font).Height);
                maxitemwidth = (int)(g.MeasureString(itemtext, this.Font).Width);
                maxitemwidth += IMAGESIZE.Width + ITEMINNERGAP;
                if (maxitemwidth > m_maxwidth)
                {
                    m_maxwidth = maxitemwidth;
                }
                // Only items taller than 20 px are scaled further, by a damped DPI factor.
                if (e.ItemHeight > 20)
                {
                    e.ItemHeight = HippiScaleControls(e.ItemHeight);
                }
            }
        }
        /// <summary>
        /// At a Y factor of 2.0, intervalY is 1.025, so a 24 px item becomes 24.6, rounded to 25.
        /// </summary>
        private int HippiScaleControls(int height)
        {
            double factorY = HiPPiUtils.GetMonitorDpiYScale(System.IntPtr.Zero);
            double intervalY = (factorY - 1.0) / 40.0 + 1.0;
            return Convert.ToInt32(height * intervalY);
        }
        /// <summary>
        /// The 16 px icon is scaled by the vertical DPI factor in both dimensions; at 1.5 it
        /// becomes 24 x 24.
        /// </summary>
        private void ModifyIMAGESIZE()
        {
            double factorY = HiPPiUtils.GetMonitorDpiYScale(System.IntPtr.Zero);
            IMAGESIZE = new Size(Convert.ToInt32(16 * factorY), Convert.ToInt32(16 * factorY));
        }
        /// <summary>
        /// Paints the icon column with the tab background and the icon on the left. The text area
        /// to its right uses theme colours normally and system highlight colours when focused, with
        /// the text offset by ITEMINNERGAP.
        /// </summary>
        protected virtual void OnHandleDrawItem(System.Windows.Forms.DrawItemEventArgs e)
        {
            if (e.Index > -1)
            {
                String itemtext = ((DataModeComboItem)Items[e.Index]).Text;
                Image itemimage = ((DataModeComboItem)Items[e.Index]).Image;
                var theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
                System.Drawing.Brush backgroundcolor_brush = new System.Drawing.SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor));
                System.Drawing.Brush textcolor_brush = new System.Drawing.SolidBrush(Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor));
                if ((e.State & DrawItemState.Focus) == DrawItemState.None)
                {
                    // Draw the background of the m_datamodeselectionCombo item.
                    e.Graphics.FillRectangle(backgroundcolor_brush, e.Bounds.X + IMAGESIZE.Width, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                    // Draw the current item text
                    e.Graphics.DrawString(itemtext, this.Font, textcolor_brush, e.Bounds.X + IMAGESIZE.Width + ITEMINNERGAP, e.Bounds.Y);
                }
                else
                {
                    e.Graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.SystemColors.Highlight), e.Bounds.X + IMAGESIZE.Width, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                    e.Graphics.DrawString(itemtext, this.Font, new System.Drawing.SolidBrush(System.Drawing.SystemColors.HighlightText),
                        e.Bounds.X + IMAGESIZE.Width + ITEMINNERGAP, e.Bounds.Y);
                }
                e.Graphics.FillRectangle(backgroundcolor_brush, e.Bounds.X, e.Bounds.Y, IMAGESIZE.Width, e.Bounds.Height);
                e.Graphics.DrawImage(itemimage, new System.Drawing.Rectangle(new System.Drawing.Point(e.Bounds.X, e.Bounds.Y), IMAGESIZE));
            }
        }
        protected override void OnDropDown(EventArgs e)
        {
            // Focus is kept while the list is open and released in OnDropDownClosed.
            AcPpDataGrid.SetPsKeepFocus(true);
            // Effectively the larger of m_maxwidth + 30 and the combo width. Example: with
            // m_maxwidth 109, a 100 px combo opens a 139 px list, while a 200 px combo keeps 200.
            DropDownWidth = (m_maxwidth + 30 > Width ? m_maxwidth + 30 : (m_maxwidth + 30) > Width ? m_maxwidth + 30 : Width);
        }
        protected override void OnDropDownClosed(EventArgs e)
        {
            AcPpDataGrid.SetPsKeepFocus(false); //For HWND parents
            base.OnDropDownClosed(e);

        }
        #region Update Theme
        /// <summary>
        /// Applies the theme colours, then reloads the icons of the three default modes; items with
        /// other ids keep their images.
        /// </summary>
        public void UpdateCurrentTheme()
        {
            var theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            this.BackColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.ForeColor = Autodesk.ProcessPower.PnPCommonUIMgdCs.PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor);
            UpdateComboItemImages();
        }
        private void UpdateComboItemImages()
        {
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    var dataModeComboItem = item as DataModeComboItem;
                    if (dataModeComboItem != null)
                    {
                        if (dataModeComboItem.ModeId == "DrawingView")
                        {
                            dataModeComboItem.Image =
                                PnPDataManagerModes.DrawingModeBitmap;
                        }
                        else if (dataModeComboItem.ModeId == "ProjectView")
                        {
                            dataModeComboItem.Image =
                                PnPDataManagerModes.ProjectModeBitmap;
                        }
                        else if (dataModeComboItem.ModeId == "ReportView")
                        {
                            dataModeComboItem.Image =
                                PnPDataManagerModes.ReportModeBitmap;
                        }
                    }
                }
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Static, so every instance shares the same icon size and gap.
        /// </summary>
        protected static Size IMAGESIZE = new Size(16, 16);
        protected static int ITEMINNERGAP = 5;
        /// <summary>
        /// Backing store for DataModeId.
        /// </summary>
        protected string m_modeId = string.Empty;
        #endregion

        #region Properties
        #region Fields
        private IPnPDataGridControlsHost m_parentControl;
        /// <summary>
        /// Display texts of the default modes, filled by Initialize and read by IsDefaultItem.
        /// </summary>
        private StringCollection m_defaultItems = new StringCollection();
        /// <summary>
        /// Running maximum written by OnHandleMeasureItem and read when the list opens.
        /// </summary>
        protected int m_maxwidth;
        private System.ComponentModel.IContainer components;
        #endregion

        #endregion
       
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }
}
