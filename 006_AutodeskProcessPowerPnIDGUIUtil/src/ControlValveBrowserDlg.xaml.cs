/*
 * Window that lets the user pick a control valve body and an actuator from two class trees and
 * shows a combined preview of the pair. The constructor first sets up the button panels for normal
 * or substitution mode. Initialize then opens the project's symbol and style cache drawing into a
 * side database, fills both trees, selects the requested or first items and renders the first
 * preview. Each later tree selection updates SelectedBody or SelectedActuator, rebuilds the
 * preview and, in substitution mode, refreshes the Substitute button state. Rendering briefly
 * makes the cache database the working database, builds an anonymous block from the created assets
 * and converts its rendered bitmap into a WPF image. The cache database stays open until the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPHelpHookup;
using Autodesk.ProcessPower.HiPPI;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows;
using System.Runtime.InteropServices;
using Autodesk.ProcessPower.PnIDObjects;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class ControlValveBrowserDlg:Window
    {
        /// <summary>
        /// Tree items behind the current selections; their StyleName values drive the preview,
        /// while SelectedBody and SelectedActuator carry the item names.
        /// </summary>
        private ClassTreeItem m_selectedBodyItem;
        private ClassTreeItem m_selectedActuatorItem;

        /// <summary>
        /// Side database loaded from the project's symbol and style cache file; created once in
        /// Initialize and disposed by the Closed handler.
        /// </summary>
        Database m_db;

        #region Native methods
        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        static extern int DeleteObject(IntPtr o);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        const int GWL_STYLE = -16;
        /// <summary>
        /// Style bits cleared in SourceInitialized to remove the maximize and minimize buttons.
        /// </summary>
        const int WS_MAXIMIZEBOX = 0x10000;    // maximize button
        const int WS_MINIMIZEBOX = 0x20000;    // minimize button
        #endregion

        /// <summary>
        /// Names passed in and read back by the caller; Initialize matches them case-insensitively
        /// against tree item names.
        /// </summary>
        public string SelectedBody { get; set; }
        public string SelectedActuator { get; set; }

        private ControlValveBrowserViewModel m_data;

        private PnIdProject m_prj;

        private bool m_bIsSubstitutionMode;
        /// <summary>
        /// When true, an unmatched name leaves that tree without a selection instead of picking its
        /// first item; ConfigureBaseOnMode overwrites this initial value with the substitution-mode
        /// flag.
        /// </summary>
        private bool m_useEmptyBodyActuatorByDefault = true;

        /// <summary>
        /// Order matters here: the mode flag must be set before ConfigureBaseOnMode, and the view
        /// model and requested names must exist before Initialize fills and selects tree items.
        /// </summary>
        public ControlValveBrowserDlg(string body, string actuator, bool bIsSubstitutionMode = false):base()
        {
            InitializeComponent();

            // Changing the window style needs a native handle, and the handle exists only once
            // SourceInitialized fires.
            this.SourceInitialized += new EventHandler(ControlValveBrowserDlg_SourceInitialized);

            // The cache database and its drawing file are released when the dialog closes.
            this.Closed += (s, e) => { m_db?.Dispose(); m_db = null; };

            m_bIsSubstitutionMode = bIsSubstitutionMode;

            m_data = new ControlValveBrowserViewModel();

            DataContext = m_data;

            SelectedBody = body;
            SelectedActuator = actuator;

            ConfigureBaseOnMode();

            Initialize();
        }

        void ControlValveBrowserDlg_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // Get Window Handle
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper((Window)sender).Handle;

                var value = GetWindowLong(hwnd, GWL_STYLE);
                // Clears both button bits and writes the style back; for example, a style
                // containing 0x30000 loses exactly those bits and keeps all the others.
                SetWindowLong(hwnd, GWL_STYLE, (value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
            }
            #region try-catch
            catch
            {
                // do not prevent the dialog from showing because of this
            }
            #endregion
        }

        private void ConfigureBaseOnMode()
        {
            // Substitution mode starts with no forced selection, while normal mode falls back to
            // the first body and actuator.
            m_useEmptyBodyActuatorByDefault = m_bIsSubstitutionMode;

            Title = m_bIsSubstitutionMode ? Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_CONTROLVALVEBROWSERDLG_TITLE_SUBSTITUTION : Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_CONTROLVALVEBROWSERDLG;

            if (m_bIsSubstitutionMode)
            {
                NormalButtonPanel.Visibility = System.Windows.Visibility.Collapsed;
                SubstitutionButtonPanel.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            NormalButtonPanel.Visibility = System.Windows.Visibility.Visible;
            SubstitutionButtonPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        void Initialize()
        {
            // If the P&ID project part is missing or not loaded, both trees stay empty and no
            // preview is drawn.
            m_prj = PlantApplication.ProjectPart("PnId") as PnIdProject;

            if (null == m_prj || !m_prj.Isloaded())
            {
                return;
            }

            // Saved so the finally block can restore it; the style and tree calls below run while
            // the cache database is the working database.
            Database currentWorkingDB = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

            #region try-finally
            try
            {
                if (null == m_db)
                {

                    // Arguments request no default drawing contents and no document association;
                    // ReadDwgFile then loads the cache drawing opened for shared read and write.
                    m_db = new Database(false, true);

                    m_db.ReadDwgFile(m_prj.SymbolAndStyleCacheFile,
                    FileOpenMode.OpenForReadAndWriteShare,
                    true,
                    null);
                }

                Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = m_db;

                List<string> allstyles = PnPUtilClass.GetAllStyles(m_prj);

                // Bodies come from classes derived from HandValves, filtered against the project's
                // style list and then sorted; actuators follow the same steps from Actuators.
                List<ClassTreeItem> valveBodyClassTreeItems = PnPUtilClass.SanitizeClassTreeItems(PnPUtilClass.GetDerivedTreeItems("HandValves", true, false, true), allstyles);

                if (null != valveBodyClassTreeItems && valveBodyClassTreeItems.Count > 0)
                {
                    PnPUtilClass.SortTreeItems(valveBodyClassTreeItems);
                    m_data.ValveBodies = valveBodyClassTreeItems;
                    // Case-insensitive name match; with no match, normal mode selects the first
                    // sorted item and reports its name, while substitution mode leaves
                    // SelectedBody as passed and nothing selected.
                    ClassTreeItem selectedBody = valveBodyClassTreeItems.Where(b => string.Compare(b.Name, SelectedBody, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
                    if (null == selectedBody)
                    {
                        if (!m_useEmptyBodyActuatorByDefault)
                        {
                            valveBodyClassTreeItems[0].IsSelected = true;
                            m_selectedBodyItem = valveBodyClassTreeItems[0];
                            SelectedBody = m_selectedBodyItem.Name;
                        }
                    }
                    else
                    {
                        selectedBody.IsSelected = true;
                        m_selectedBodyItem = selectedBody;
                    }
                }

                List<ClassTreeItem> valveActuatorClassTreeItems = PnPUtilClass.SanitizeClassTreeItems(PnPUtilClass.GetDerivedTreeItems("Actuators", true, false, true), allstyles);

                if (null != valveActuatorClassTreeItems && valveActuatorClassTreeItems.Count > 0)
                {
                    PnPUtilClass.SortTreeItems(valveActuatorClassTreeItems);

                    m_data.ValveActuators = valveActuatorClassTreeItems;
                    // Same selection rule as for bodies, applied to the actuator list and
                    // SelectedActuator.
                    ClassTreeItem selectedActuator = valveActuatorClassTreeItems.Where(a => string.Compare(a.Name, SelectedActuator, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
                    if (null == selectedActuator)
                    {
                        if (!m_useEmptyBodyActuatorByDefault)
                        {
                            valveActuatorClassTreeItems[0].IsSelected = true;
                            m_selectedActuatorItem = valveActuatorClassTreeItems[0];
                            SelectedActuator = m_selectedActuatorItem.Name;
                        }
                    }
                    else
                    {
                        selectedActuator.IsSelected = true;
                        m_selectedActuatorItem = selectedActuator;
                    }
                }

                // Images are assigned to every item in both lists only after selection has been
                // set.
                valveBodyClassTreeItems?.ForEach(vb => PnPUtilClass.SetImage(vb, PnidStandard.CNS));

                valveActuatorClassTreeItems?.ForEach(va => PnPUtilClass.SetImage(va, PnidStandard.CNS));

                // Show the preview image
                UpdateCombinedPreivew();
                UpdateSubstituteButtonState();
            }
            #region catch
            catch
            {

            }
            #endregion
            finally
            {
                // Runs on every path, including exceptions, so the host's working database is
                // restored after the cache database was swapped in.
                Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = currentWorkingDB;
            }
            #endregion
        }

        private void BodyTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Ignores values that are not ClassTreeItem, such as null when the selection is
            // cleared.
            if (!(e.NewValue is ClassTreeItem selectedItem))
            {
                return;
            }
            m_selectedBodyItem = selectedItem;
            SelectedBody = selectedItem.Name;
            // Update preview image
            UpdateCombinedPreivew();
            UpdateSubstituteButtonState();
        }

        private void ActuatorTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(e.NewValue is ClassTreeItem selectedItem))
            {
                return;
            }
            m_selectedActuatorItem = selectedItem;
            SelectedActuator = selectedItem.Name;
            // Update preview image
            UpdateCombinedPreivew();
            UpdateSubstituteButtonState();
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void SubstituteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Both OK and Substitute set DialogResult to true, so the result alone does not show
            // which button closed the window.
            DialogResult = true;
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F1 on key release opens the same help topic as the Help button.
            if (e.Key != Key.F1)
            {
                return;
            }
            InvokeHelp();
        }

        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("SelectValveBodyandActuatorDialog");
        }

        /// <summary>
        /// Acts only in substitution mode: Substitute is enabled when at least one of body or
        /// actuator has a name, so a named body with an empty actuator enables it.
        /// </summary>
        private void UpdateSubstituteButtonState()
        {
            if (!m_bIsSubstitutionMode || null == m_data)
                return;

            m_data.IsSubstituteEnabled = !string.IsNullOrEmpty(SelectedBody) || !string.IsNullOrEmpty(SelectedActuator);
        }

        /// <summary>
        /// Swaps in the cache database for rendering and then restores the previous one; a null
        /// image keeps the previous preview on screen, and exceptions are swallowed.
        /// </summary>
        private void UpdateCombinedPreivew()
        {
            Database currentWorkingDB = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            try
            {
                Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = m_db;
                // 200 is the square pixel size handed down to GetBlockRenderedImage.
                System.Windows.Media.Imaging.BitmapImage bitmapImage = GenerateCombinedPreview(m_selectedBodyItem?.StyleName, m_selectedActuatorItem?.StyleName, m_db, 200);
                if (null != bitmapImage)
                {
                    m_data.PreviewImage = bitmapImage;
                }
            }
            #region try-finally
            catch
            {
            }
            #endregion
            finally
            {
                Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = currentWorkingDB;
            }
        }

        /// <summary>
        /// Builds a temporary anonymous block holding the body asset, the actuator asset or both,
        /// and renders it. Returns null when both style names are empty, the database is null, no
        /// asset is created, the block id is invalid or anything throws.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage GenerateCombinedPreview(string bodyStyle, string actuatorStyle, Autodesk.AutoCAD.DatabaseServices.Database db, int nSize = 200)
        {
            // Return null if both are empty or if db is null
            if ((string.IsNullOrEmpty(bodyStyle) && string.IsNullOrEmpty(actuatorStyle)) || null == db)
                return null;

            try
            {
                ObjectId blockId = ObjectId.Null;

                using (OpenCloseTransaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    // Opened for write because a new block record is added to the table.
                    BlockTable blockTable = trans.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;

                    if (null == blockTable)
                    {
                        return null;
                    }

                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = new Autodesk.AutoCAD.DatabaseServices.BlockTableRecord();
                    // The "*U" name makes AutoCAD assign an anonymous block name, so repeated
                    // previews don't clash with each other or with named blocks.
                    btr.Name = "*U";
                    blockTable.Add(btr);

                    // An empty style name skips that asset, so the preview can show a body alone
                    // or an actuator alone.
                    Autodesk.ProcessPower.PnIDObjects.Asset bodyAsset = !string.IsNullOrEmpty(bodyStyle)
                        ? Autodesk.ProcessPower.PnIDObjects.AssetUtil.createControlValveBody(StyleUtils.GetStyleIdFromName(bodyStyle, false, false))
                        : null;

                    Autodesk.ProcessPower.PnIDObjects.Asset actuatorAsset = !string.IsNullOrEmpty(actuatorStyle)
                        ? Autodesk.ProcessPower.PnIDObjects.AssetUtil.createControlValveActuator(StyleUtils.GetStyleIdFromName(actuatorStyle, false, false))
                        : null;

                    #region try-finally
                    try
                    {
                        // Alignment happens only when both assets exist, and before appending, so
                        // the actuator is already in position when it joins the block.
                        if (null != bodyAsset && null != actuatorAsset)
                        {
                            // Align actuator on top of body
                            Autodesk.ProcessPower.PnIDObjects.AssetUtil.AlignControlValveBodyAndActuator(bodyAsset, actuatorAsset);
                        }

                        if (null != bodyAsset)
                        {
                            btr.AppendEntity(bodyAsset);
                        }

                        if (null != actuatorAsset)
                        {
                            btr.AppendEntity(actuatorAsset);
                        }

                        if (null == bodyAsset && null == actuatorAsset)
                        {
                            return null;
                        }

                        // Registers the new block with the transaction so that Commit keeps it and
                        // gives it a usable id.
                        trans.AddNewlyCreatedDBObject(btr, true);
                        blockId = btr.Id;
                    }
                    #region finally
                    finally
                    {
                        // Runs on every exit from the inner try, including the early return and
                        // exceptions, after the assets have been appended.
                        bodyAsset?.Dispose();
                        actuatorAsset?.Dispose();
                    }
                    #endregion
                    #endregion
                    trans.Commit();
                }

                // Checked after Commit, because GetBlockImage renders the committed block by its
                // id.
                if (blockId.IsNull || !blockId.IsValid)
                {
                    return null;
                }

                return GetBlockImage(blockId, nSize);
            }
            #region catch
            catch
            {
            }
            #endregion

            return null;
        }

        /// <summary>
        /// Renders the block to an nSize-by-nSize HBITMAP, copies it through an in-memory BMP into
        /// a WPF BitmapImage, and deletes the native handle in finally.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage GetBlockImage(ObjectId blockId, int nSize)
        {
            IntPtr ptrImage = IntPtr.Zero;
            #region try-catch-finally
            try
            {
                ptrImage = ImageUtils.GetBlockRenderedImage(blockId, nSize, nSize, false);

                if (IntPtr.Zero == ptrImage)
                {
                    return null;
                }

                // FromHbitmap copies the pixels, so the native handle can be deleted in finally
                // while the managed bitmap stays usable.
                System.Drawing.Bitmap bitmap = System.Drawing.Image.FromHbitmap(ptrImage);
                
                System.Windows.Media.Imaging.BitmapImage bitmapImage = null;

                if (null != bitmap)
                {
                    bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
                    {
                        bitmap.Save(memory, ImageFormat.Bmp);
                        memory.Position = 0;
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memory;
                        // OnLoad decodes the whole stream during EndInit, so the image stays valid
                        // after the using block disposes the MemoryStream.
                        bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                    }
                    bitmap.Dispose();
                }
                
                return bitmapImage;
            }
            #region catch
            catch
            {

            }
            #endregion
            finally
            {
                // Frees the HBITMAP on every path once the render call has returned a handle,
                // including when the conversion throws.
                if (IntPtr.Zero != ptrImage)
                {
                    DeleteObject(ptrImage);
                } 
            }
            #endregion
            return null;
        }
    }
}
