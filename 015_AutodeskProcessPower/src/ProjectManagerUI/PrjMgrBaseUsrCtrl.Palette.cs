/*
 * Hosts the Project Manager palette control, tying it to AutoCAD's document, command, quit and
 * system-variable events and scaling its menus and search controls for the monitor's DPI. The
 * palette constructor subscribes to those events, builds the tree's state images, and switches the
 * project combo box and tree view to owner drawing before scaling the controls. Recently used
 * projects are kept in m_arrMRU as "path?projectName" strings: AddToMRU moves an entry to the
 * front and PopulateComboBox rebuilds the combo's DataTable, four fixed action rows followed by at
 * most seven recent projects. m_comboPrjFiles_DrawItem then reads each row's DocumentServer column
 * to pick an icon and text colour. Tree helpers search nodes by their "fileName" property, mark
 * folders for refresh and rebuild a drawing node, while several empty virtual methods are left for
 * derived classes to fill in.
 */
using System;
using System.Data;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using Autodesk.AutoCAD.Interop;
using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;

using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.ProjectManager;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadDoc = Autodesk.AutoCAD.ApplicationServices.Document;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Base user control object of the Project Manager
    /// </summary>
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        /// <summary>
        /// Read and written through ActivePanelIndex, whose setter accepts only 0 to 2 and then
        /// redraws the bottom panel for the new value.
        /// </summary>
        protected internal int m_iActivePanelIndex = 2;	// this means the bottom panel is visible

        protected internal string m_LastXMLFile = "";

        /// <summary>
        /// Base sizes in unscaled pixels. HippiScaleControls multiplies m_defaultDistance and
        /// m_offset in place by the vertical DPI scale, while m_imageScalingSize stays unscaled and
        /// is only used to work out menu image sizes.
        /// </summary>
        protected int m_defaultDistance = 234;
        protected int m_offset = 11;
        protected int m_imageScalingSize = 20;

        internal string m_idDwgWH = "";

        protected internal bool rightClickOk = true;

        /// <summary>
        /// These collections are created empty at construction, so code that adds to them needs no
        /// null check.
        /// </summary>
        protected StringCollection m_strFilesNotFound = new StringCollection();
        protected StringCollection m_strFilesReadOnly = new StringCollection();
        protected StringCollection m_strFilesInvalidExtension = new StringCollection();
        protected StringCollection m_strFilesUnknownError = new StringCollection();
        protected StringCollection m_strPartTypeMismatch = new StringCollection();
        protected StringCollection m_strUnitMismatch = new StringCollection();
        protected StringCollection m_strNonPrjFilesAlreadyExists = new StringCollection();
        protected StringCollection m_strFilesToBeAdded = new StringCollection();
        protected StringCollection m_strGUIDExists = new StringCollection();
        protected StringCollection m_strFilesWblocked = new StringCollection();
        protected StringCollection m_strFilesOtherProj = new StringCollection();        
        protected StringCollection m_strFilesTitlesExist = new StringCollection();
        protected StringCollection m_strFilesIllegalXrefs = new StringCollection();
        protected Dictionary<string, string> m_strDocGuidMapToBeDestroyed = new Dictionary<string, string>();
        /// <summary>
        /// OnCloseProject calls CheckinOnIdle when either this dictionary or m_DwgsToUncheck holds
        /// any entry.
        /// </summary>
        protected Dictionary<PnPProjectFile, bool> m_DwgsToCheckin = new Dictionary<PnPProjectFile, bool>();
        protected List<PnPProjectFile> m_DwgsToUncheck = new List<PnPProjectFile>();
        protected List<string> m_searchHistorys = new List<string>();

        #region Constructor
        /// <summary>
        /// Constructor without a palette set: no AutoCAD events are hooked and no owner drawing is
        /// set up, but the controls are still DPI-scaled.
        /// </summary>
        public PrjMgrBaseUsrCtrl()
        {
            InitializeComponent();
            // Milliseconds passed to ToolTip.Show by ShowToolTip.
            ToolTipDuration = 7000;
            m_PaletteSet = null;
            HippiScaleControls();
        }

        /// <summary>
        /// Constructor used inside a palette set: it hooks AutoCAD events, sets up icons and owner
        /// drawing, and finally scales the controls.
        /// </summary>
        public PrjMgrBaseUsrCtrl(Autodesk.AutoCAD.Windows.PaletteSet ps)
        {
            InitializeComponent();
            m_PaletteSet = ps;
            // Gives the additional-info control a back-reference to this Project Manager.
            m_AdditionalInfoUserCtrl.ProjectManager = this;
            //listen for database events 
            Autodesk.AutoCAD.ApplicationServices.DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            // Document lifecycle events from AutoCAD's document manager are routed to handlers on
            // this control.
            dm.DocumentCreated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentCreated);
            dm.DocumentBecameCurrent += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentBecameCurrent);
            dm.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(col_DocumentActivated);
            dm.DocumentToBeDestroyed += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);

            Autodesk.AutoCAD.ApplicationServices.Core.Application.QuitWillStart += new EventHandler(AcadApp_QuitWillStart);
            // Command start, end and cancel handlers are attached here only to the documents that
            // are open when the control is built.
            foreach (AcadDoc doc in dm)
            {
                doc.CommandWillStart += new Autodesk.AutoCAD.ApplicationServices.CommandEventHandler(Document_CommandWillStart);
                doc.CommandEnded += new Autodesk.AutoCAD.ApplicationServices.CommandEventHandler(Document_CommandInputEnd);
                doc.CommandCancelled += new Autodesk.AutoCAD.ApplicationServices.CommandEventHandler(Document_CommandCancelled);
            }

            // AcadApp_SystemVariableChanged ignores every variable except WSCURRENT.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(AcadApp_SystemVariableChanged);
            // Runs the overridable UpdateIcons hook before the image resources are loaded.
            UpdateIcons();
            LoadImages();

            // The state image list gets its "default" vault image only when the project is vault
            // based; otherwise the tree receives an empty list. The dark or light bitmap is chosen
            // from the current theme.
            ImageList treeViewImages = new ImageList();
            //ADDAUTIM-25380: To show vault icons if project location is a vault based project
            if (IsProjectVaultBased(out DocumentServer documentServer))
            {
                if (IsDarkTheme())
                {
                    treeViewImages.Images.Add("default", LocalResources.dark_vault_default_16x16);
                }
                else
                {
                    treeViewImages.Images.Add("default", LocalResources.vault_default);
                }
            }

            m_treeView.StateImageList = treeViewImages;
            m_treeView.ShowNodeToolTips = false;
            ToolTipDuration = 7000;

            // OwnerDrawVariable makes the combo raise DrawItem for every entry, so
            // m_comboPrjFiles_DrawItem paints both the icon and the text.
            m_comboPrjFiles.DrawMode = DrawMode.OwnerDrawVariable; 
            m_comboPrjFiles.DrawItem += m_comboPrjFiles_DrawItem;
            // With OwnerDrawAll, m_treeView_DrawNode paints every node using m_nodeFont. That font
            // is built from the control's own font and disposed in ReleaseResources.
            m_treeView.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            m_nodeFont = new Font(this.Font.FontFamily, this.Font.SizeInPoints, GraphicsUnit.Point);
            m_treeView.DrawNode += m_treeView_DrawNode;
            // Built-in node tooltips are turned off, so hovering and leaving the tree drive the
            // custom m_toolTip instead.
            m_treeView.NodeMouseHover += m_treeView_NodeMouseHover;
            m_treeView.MouseLeave += m_treeView_MouseLeave;

            // Scaling runs last, after the images and owner-draw handlers are in place.
            HippiScaleControls();
        }

        /// <summary>
        /// Swaps the Report and Publish drop-down images between the dark and light bitmap
        /// resources, going by the flag passed in.
        /// </summary>
        private void UpdateDropDownButtonImages(bool bIsDark)
        {
            if (bIsDark)
            {
                m_DropDownBtn_Report.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_REPORTS_16");
                m_DropDownBtn_Publish.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_PUBLISH_16");
            }
            else
            {
                m_DropDownBtn_Report.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_REPORTS_16");
                m_DropDownBtn_Publish.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_PUBLISH_16");
            }
        }

        /// <summary>
        /// Reads the X and Y DPI scale factors through HiPPiUtils with IntPtr.Zero. Distances are
        /// scaled in place, so each call multiplies the current field values again.
        /// </summary>
        private void HippiScaleControls()
        {
            double xScale = HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double yScale = HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            // With a Y scale of 1.5, 234 becomes 351, and m_offset 11 becomes 16.5, which
            // Convert.ToInt32 rounds to even as 16.
            m_defaultDistance = Convert.ToInt32(m_defaultDistance * yScale);
            m_offset = Convert.ToInt32(m_offset * yScale);
            // Every context menu gets the same image size: 20 × 1.5 = 30 on a 150% monitor, with
            // width and height scaled separately by X and Y.
            m_ButtonCollection.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_ContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_ProjectNodeContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_PnIDContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_pipeSpecsContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_PipingContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_MiscContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_FolderContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_MiscFolderContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_specNodeContextMenuStrip.ImageScalingSize = new Size(Convert.ToInt32(m_imageScalingSize * xScale), Convert.ToInt32(m_imageScalingSize * yScale));
            m_treeView.HippiScaleControls();
        }

        /// <summary>
        /// Widens the search box by the X scale and moves the search button to sit inside the box's
        /// right edge. For example, a box at X=10 with width 100 at scale 1.25 becomes 125 wide,
        /// and a 20-pixel button lands at X = 10 + 125 − 20 = 115, at the box's Y.
        /// </summary>
        public void HippiScaleLocation()
        {
            double xScale = HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero);
            double yScale = HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);            
            m_TextBoxSearch.Width = Convert.ToInt32(m_TextBoxSearch.Width * xScale);
            m_btnSearch.Location = new Point(Convert.ToInt32(m_TextBoxSearch.Location.X + m_TextBoxSearch.Width - m_btnSearch.Width), m_TextBoxSearch.Location.Y);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Display time in milliseconds. Both constructors set it to 7000.
        /// </summary>
        public int ToolTipDuration { get; set; }

        void m_treeView_MouseLeave(object sender, EventArgs e)
        {
            HideToolTip();
        }

        /// <summary>
        /// Hiding first makes sure a tooltip still showing for the previous node is removed before
        /// the new one appears.
        /// </summary>
        void m_treeView_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            HideToolTip();
            ShowNodeToolTip(e.Node);
        }

        /// <summary>
        /// The text "to be set" is a placeholder: updateTreeNodeTooltip fills in the real text
        /// lazily, on the first hover, before the tooltip is shown. The title comes from the node's
        /// "ToolTipTitle" extended property.
        /// </summary>
        internal virtual void ShowNodeToolTip(TreeNode node)
        {
            if (node != null)
            {
                if ("to be set".Equals(node.ToolTipText))
                {
                    updateTreeNodeTooltip(node);
                }
                ShowToolTip(node, GetTreeNodeExtendedProperty(node, "ToolTipTitle"), node.ToolTipText);
            }
        }

        internal virtual void HideToolTip()
        {
            m_toolTip.Hide(m_treeView);
        }

        /// <summary>
        /// A null title becomes an empty string. The tip is placed just right of the node's bounds
        /// and level with its top, in tree-view coordinates.
        /// </summary>
        internal void ShowToolTip(TreeNode node, string title, string text)
        {
            m_toolTip.ToolTipTitle = title == null ? string.Empty : title;
            m_toolTip.Show(text, m_treeView, node.Bounds.X + node.Bounds.Width, node.Bounds.Y, ToolTipDuration);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Disposes the plus/minus images and the node font, then nulls each field, so a second
        /// call skips what has already been released.
        /// </summary>
        private void ReleaseResources()
        {
            if (m_Plus != null)
            {
                m_Plus.Dispose();
                m_Plus = null;
            }
            if (m_Minus != null)
            {
                m_Minus.Dispose();
                m_Minus = null;
            }
            if (m_nodeFont != null)
            {
                m_nodeFont.Dispose();
                m_nodeFont = null;
            }
        }
        /// <summary>
        /// Only workspace switches (WSCURRENT, compared ordinally and ignoring case) re-activate
        /// the Vault ribbon tab and re-sync its buttons with the palette state.
        /// </summary>
        private void AcadApp_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            if (String.Compare(e.Name, "WSCURRENT", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return; //we don't care about the system variable
            }

            VaultRibbonUtils.ActivateVaultTab(); //[ADDAUTIM-9717] - Activates Vault ribbon when a known plant workspace is activated 

            //activate the vault tab if it exists.
            VaultRibbonUtils.UpdateButtonStatus();//[ADDAUTIM-9520] Keep the status of the Vault Tab in sync with the status of the palette/projectmanager
            VaultRibbonUtils.UpdateVaultExplorerButton(); // [ADDAUTIM-9521] Keep the status of the vault tabs buttons in sync with the state of project manager/project.
        }

        /// <summary>
        /// On application quit, clears SymbolAndStyleDwg on every part of the current plant
        /// project, if there is one, and then runs the same close sequence used when a project is
        /// closed.
        /// </summary>
        private void AcadApp_QuitWillStart(object sender, EventArgs e)
        {
            PlantProject plantproject = PlantInstance.PlantApplication.CurrentProject;
            if (plantproject != null)
            {
                foreach (Project prj in plantproject.ProjectParts)
                {
                    prj.SymbolAndStyleDwg = null;
                }
            }
            this.OnCloseProject();
        }

        /// <summary>
        /// Close sequence: first check in or un-check pending drawings, then check in specs if the
        /// Piping tab is the active part type, and finally clear the search state.
        /// </summary>
        public void OnCloseProject()
        {
            // ADDAUTIM-7595: For AutoCAD doesn'tasked to check save and close dialog if opened, 
            // call CheckinOnIdle to check in all related drawings(was checked out in vault)
            if (m_DwgsToCheckin.Count > 0 || m_DwgsToUncheck.Count > 0)
            {
                // Calls the idle handler directly, passing null sender and args, so pending
                // check-ins are handled right away instead of waiting for an idle event.
                CheckinOnIdle(null, null);
            }

            // If the close is in response to the project manager being
            // hidden, unlock the specifications for another project
            if (IsPartTypeFromTab("Piping"))
            {
                CheckInSpecsOnQuit();
            }
            ClearSearch();
        }
        #endregion

        #region Virtual methods
        /// <summary>
        /// Empty hook; derived classes override it to set their icons. The palette constructor
        /// calls it.
        /// </summary>
        protected internal virtual void UpdateIcons()
        {
        }

        protected internal virtual void PrjMgrPalette_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Depth-first search below root for the first node whose "fileName" property matches
        /// sFileName, ignoring case; the root itself is never compared. A null root means the
        /// tree's first top-level node is used. The method returns null for an empty name, an empty
        /// tree or no match, and a parent is checked before its children.
        /// </summary>
        public virtual TreeNode GetPrjMgrTreeNode(TreeNode root, string sFileName)
        {
            if (string.IsNullOrEmpty(sFileName))
                return null;
            if (root == null)
            {
                if (m_treeView.Nodes.Count == 0)
                    return null;
                root = m_treeView.Nodes[0];
                if (root == null)
                    return null;
            }
            foreach (TreeNode node in root.Nodes)
            {
                string sName = GetTreeNodeExtendedProperty(node, "fileName");
                if (string.Compare(sName, sFileName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return node;
                }
                TreeNode retnode = GetPrjMgrTreeNode(node, sFileName);
                if (retnode != null)
                    return retnode;
            }
            return null;
        }

        /// <summary>
        /// F1 on the control opens the "projectmanager" help topic.
        /// </summary>
        protected virtual void PrjMgrBaseUsrCtrl_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("projectmanager");
        }
        #endregion

        #region Public properties
        public DateTime LastWriteWHTime
        {
            get
            {
                return m_LastWriteWHTime;
            }
            set
            {
                m_LastWriteWHTime = value;
            }
        }

        internal MultiSelectTreeView.MultiSelectTreeview TreeView
        {
            get
            {
                return m_treeView;
            }
        }

        //property that stores active panel index
        public int ActivePanelIndex
        {
            get
            {
                return m_iActivePanelIndex;
            }
            set
            {
                // Out-of-range values are ignored without any error. For example, setting 3 leaves
                // the index unchanged and does not redraw the panel.
                if (value < 0 || value > 2)
                    return;
                m_iActivePanelIndex = value;
                UpdateBottomPanel(m_iActivePanelIndex);
            }
        }

        //property that stores most recently used projects list
        public ArrayList MRU
        {
            get
            {
                return m_arrMRU;
            }
            // Assigning a new list re-inserts the currently open project at its head through
            // AddToMRU, which repopulates the combo. With no project open, the combo is just
            // rebuilt from the list as given.
            set
            {
                m_arrMRU = value;
                if (!String.IsNullOrEmpty(m_sPlantPrjXmlFileName))
                {
                    AddToMRU(m_sPlantPrjXmlFileName, PlantInstance.PlantApplication.CurrentProject);
                }
                else
                {
                    PopulateComboBox();
                }
            }
        }
        #endregion Public properties


        /// <summary>
        /// Returns only the name of the folder that holds an existing file: for a project file at
        /// D:\Plants\Alpha\Project.xml it returns "Alpha". It returns null for an empty input or a
        /// file that does not exist.
        /// </summary>
        public string GetProjectDirectoryName(string sInputFileName)
        {
            if (string.IsNullOrEmpty(sInputFileName))
                return null;

            if (File.Exists(sInputFileName))
            {
                string fileDirName = Path.GetDirectoryName(sInputFileName);
                if (!string.IsNullOrEmpty(fileDirName))
                {
                    System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(fileDirName);
                    if (dir != null)
                        return dir.Name;
                }
            }
            return null;
        }



        #region Internal methods
        /// <summary>
        /// Entries are stored as "path?projectName", with the project name taken from the "Piping"
        /// part; the name can be empty, giving "path?". A null list is created on demand, and the
        /// combo is rebuilt even when the path is empty.
        /// </summary>
        protected void AddToMRU(string sInputFileName, PlantProject plantprj)
        {
            if (m_arrMRU == null)
                m_arrMRU = new ArrayList();

            //Get the project name from the plant project object
            string sProjectName = string.Empty;
            if (plantprj != null)
            {
                Project prj = plantprj.ProjectParts["Piping"];
                if (prj != null)
                {
                    sProjectName = prj.ProjectName;
                }
            }

            //Add the "currentfile?currentproject" string to the arraylist after checking for duplicates
            if (!string.IsNullOrEmpty(sInputFileName))
            {
                // Removes the first existing entry that starts with the same path, ignoring case,
                // so re-opening a project moves it to the front instead of listing it twice.
                foreach (string s in m_arrMRU)
                {
                    if (s.StartsWith(sInputFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        m_arrMRU.Remove(s);
                        // Leaving the loop right after Remove is required, because changing an
                        // ArrayList while enumerating it makes the next iteration throw.
                        break;
                    }
                }
                m_arrMRU.Insert(0, (sInputFileName + "?" + sProjectName));
            }
            //populate the combobox
            PopulateComboBox();
        }

        /// <summary>
        /// m_bIsComboLoading is raised for the whole rebuild and lowered at the end, and
        /// BeginUpdate/EndUpdate bracket the changes to the combo.
        /// </summary>
        protected void PopulateComboBox()
        {
            m_bIsComboLoading = true;
            m_comboPrjFiles.BeginUpdate();

            // Create a table to hold the items
            DataTable dt = new DataTable();
            // Display is the text shown and Path is the selected value. DocumentServer tells
            // DrawItem which icon to paint.
            dt.Columns.Add(new DataColumn("Display", typeof(string)));
            dt.Columns.Add(new DataColumn("Path", typeof(string)));
            //ADDAUTIM-18752: To display project storage type icon
            dt.Columns.Add(new DataColumn("DocumentServer", typeof(string)));
            m_comboPrjFiles.ClearSeparators();


            int rowIndex = 0;
            // Add "Select Project..." Item
            dt.Rows.Add(dt.NewRow());
            dt.Rows[rowIndex][0] = LocalResources.IDS_OpenProject;
            dt.Rows[rowIndex][1] = LocalResources.IDS_OpenProject;
            dt.Rows[rowIndex]["DocumentServer"] = null;
            ++rowIndex;
            // Add A360 item
            dt.Rows.Add(dt.NewRow());
            dt.Rows[rowIndex][0] = LocalResources.IDS_OPEN_FROM_A360;
            dt.Rows[rowIndex][1] = LocalResources.IDS_OPEN_FROM_A360;
            dt.Rows[rowIndex]["DocumentServer"] = Commands.CloudServiceName;
            ++rowIndex;
            dt.Rows.Add(dt.NewRow());
            dt.Rows[rowIndex][0] = LocalResources.IDS_OpenFromVault;
            dt.Rows[rowIndex][1] = LocalResources.IDS_OpenFromVault;
            dt.Rows[rowIndex]["DocumentServer"] = "Vault";
            ++rowIndex;
            dt.Rows.Add(dt.NewRow());
            dt.Rows[rowIndex][0] = LocalResources.IDS_NewProject;
            dt.Rows[rowIndex][1] = LocalResources.IDS_NewProject;
            dt.Rows[rowIndex]["DocumentServer"] = "NewProject";
            ++rowIndex;

            // After the four action rows rowIndex is 4, so the separator goes under row 3, between
            // the actions and the recent projects.
            m_comboPrjFiles.SetSeparator(rowIndex - 1);

            // Set MRU items in combobox
            Graphics g = m_comboPrjFiles.CreateGraphics();
            SizeF size = new SizeF();
            int iMaxWidth = 0;
            // Restrict mru size to 7
            if (m_arrMRU.Count > 7)
            {
                m_arrMRU.RemoveRange(7, m_arrMRU.Count - 7);
            }
            for (int i = 0; i < m_arrMRU.Count; ++i)
            {
                dt.Rows.Add(dt.NewRow());
                // Splits the stored entry into path and name. A missing or empty name falls back
                // to the containing folder's name, and then to the full path.
                string[] sSeg = m_arrMRU[i].ToString().Split("?");
                string path = sSeg[0];
                string projectName = null;
                if (sSeg.Length > 1)
                    projectName = sSeg[1];
                if (string.IsNullOrEmpty(projectName))
                {
                    projectName = GetProjectDirectoryName(path);
                    if (string.IsNullOrEmpty(projectName))
                        projectName = path;
                }

                //Use the localized name for the Default Project
                if (string.Compare(projectName, "DefaultProject", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    dt.Rows[rowIndex][0] = LocalResources.IDS_LOCALNAME_DEFAULTPROJECT;
                }
                else
                {
                    dt.Rows[rowIndex][0] = projectName;
                }


                dt.Rows[rowIndex][1] = path;
                // Reads the server type from the project XML file, giving an empty string when the
                // file is missing or cannot be read.
                dt.Rows[rowIndex]["DocumentServer"] = GetDocumentServerTypes(path);
                ++rowIndex;
                // The widest measured name, plus 5 pixels, becomes the drop-down width.
                size = g.MeasureString(projectName, m_comboPrjFiles.Font);
                if (size.Width > iMaxWidth)
                    iMaxWidth = (int)size.Width;
            }
            m_comboPrjFiles.DataSource = dt;
            m_comboPrjFiles.DisplayMember = "Display";
            m_comboPrjFiles.ValueMember = "Path";
            // With no open project nothing is selected; otherwise the row is picked by its Path
            // value.
            if (String.IsNullOrEmpty(m_sPlantPrjXmlFileName))
            {
                m_comboPrjFiles.SelectedIndex = -1;
            }
            else
            {
                m_comboPrjFiles.SelectedValue = m_sPlantPrjXmlFileName;
            }

            m_comboPrjFiles.DropDownWidth = iMaxWidth + 5;
            
            m_comboPrjFiles.EndUpdate();
            m_bIsComboLoading = false;
        }

        private void m_comboPrjFiles_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index, meaning no item, draws nothing.
            if (e.Index < 0) return;
            
            //Needed to draw the highlighting on the "тик" item when it is hovered or 'selected'
            e.DrawBackground();
            //Check that we can get the DataTable
            DataTable datasource = null;
            if ((datasource = m_comboPrjFiles.DataSource as DataTable) == null) { return; }
            try
            {
                // Add image to project name   
                string strDocService = string.Empty;
                // Rows without a string server value, such as the first Open Project row, get no
                // icon. Neither does any value other than Vault, NewProject or a recognised cloud
                // service, for example the empty string returned for a missing project file.
                if (((strDocService = datasource.Rows[e.Index]["DocumentServer"] as string) != null))

                {                    
                    if (String.Compare(strDocService, "Vault", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (IsDarkTheme())
                        {
                            e.Graphics.DrawImage(HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_VAULT_PROJECT_OPEN"), e.Bounds.X, e.Bounds.Y);
                        }
                        else
                        {
                            e.Graphics.DrawImage(HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_VAULT_PROJECT_OPEN_16"), e.Bounds.X, e.Bounds.Y);
                        }
                    }
                    else if (String.Compare(strDocService, "NewProject", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (IsDarkTheme())
                        {
                            e.Graphics.DrawImage(HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_DARK_NEW_SHEET_16"), e.Bounds.X, e.Bounds.Y);
                        }
                        else
                        {
                            e.Graphics.DrawImage(HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_NEW_SHEET_16"), e.Bounds.X, e.Bounds.Y);
                        }
                        
                    }
                    else if (Commands.IsCloudService(strDocService))
                    {
                        if (IsDarkTheme())
                        {
                            e.Graphics.DrawImage(HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_ONLINE_DARK"), e.Bounds.X, e.Bounds.Y);
                        }
                        else
                        {
                            e.Graphics.DrawImage(HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_BIM360_PROJECT_ONLINE_LIGHT"), e.Bounds.X, e.Bounds.Y);
                        }

                    }
                }

                // Text is painted in the palette theme's active text colour unless the item is
                // disabled below.
                PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;
                Brush brush = new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.PaletteTextActiveColor));
                string pContent = datasource.Rows[e.Index]["Display"].ToString();
                if (string.IsNullOrEmpty(pContent))
                {
                    return;
                }

                // if Vault is not installed or run ACET as PPA disable the item  
                if (!CheckVault.bVaultDllsExists && pContent == LocalResources.IDS_OpenFromVault ||
                    PnPSecUtils.IsCloudFeatureDisabled() && pContent == LocalResources.IDS_OPEN_FROM_A360)
                {
                    brush = new SolidBrush(PnPCommonUtilClass.FromMediaColor(theme.PaletteTextInactiveColor));
                }
               
                // the text is indented to makesure the text align with the text in edit box.
                e.Graphics.DrawString(datasource.Rows[e.Index]["Display"].ToString(), m_comboPrjFiles.Font, brush, new RectangleF(e.Bounds.X + Convert.ToInt32(16 * HiPPI.HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero)), e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
            }
            catch (Exception ex)
            {
                // Errors are reported through AssertOnException and drawing carries on to the
                // focus rectangle. An early return for empty text skips the focus rectangle
                // instead.
                Utils.AssertOnException(ex, true, false, false);
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Get the document server value (i.e. Vault, CADACCESS) from the given project xml path/directory
        /// </summary>
        private string GetDocumentServerTypes(string projectPath)
        {
            // A null or empty path gives an empty string without touching the file system.
            if (string.IsNullOrEmpty(projectPath)) { return string.Empty; }

            XmlDocument doc = new XmlDocument();
            return GetDocumentServerTypeFromXml(projectPath, doc);
        }

        /// <summary>
        /// Loads the file into the caller's XmlDocument and returns the Name attribute of
        /// /Project/DocumentServer. Because of the File.Exists check, sDirName must name a file; a
        /// directory, a missing node or a load error all give an empty string.
        /// </summary>
        protected string GetDocumentServerTypeFromXml(string sDirName, XmlDocument doc)
        {
            string type = string.Empty;
            if (File.Exists(sDirName))
            {
                try
                {
                    XmlNode node = null;
                    doc.Load(sDirName);
                    node = doc.SelectSingleNode("/Project/DocumentServer/@Name");
                    return node != null ? node.Value : string.Empty;
                }
                catch (Exception ex)
                {
                    Utils.AssertOnException(ex, true, false, false);
                }

            }
            return type;
        }

        #endregion

        #region Internal methods
        internal virtual void OnCurrentProjectModified()
        {
        }

        /// <summary>
        /// Sets "refresh" to "1" on a non-file node and then on its folder descendants, one level
        /// at a time. File nodes, and any child that is not a "$$Folder", are left unmarked.
        /// </summary>
        public void RefreshRecursive(TreeNode node)
        {
            if (node == null)
                return;

            string type = GetTypeFromNode(node);
            if (type != "$$File")
            {
                SetTreeNodeExtendedProperty(node, "refresh", "1");

                foreach (TreeNode curnode in node.Nodes)
                {
                    if (string.Compare(GetTypeFromNode(curnode), "$$Folder", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        RefreshRecursive(curnode);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree first, then redraws the bottom panel for the current panel index.
        /// </summary>
        public virtual void RefreshProjectManager(bool bForceRefresh)
        {
            RefreshTreeView(bForceRefresh);
            UpdateBottomPanel(m_iActivePanelIndex);
        }

        public virtual void RefreshTreeView(bool bForceRefresh)
        {
        }

        /// <summary>
        /// Looks up the project and file behind the node and does nothing if either cannot be
        /// found.
        /// </summary>
        public virtual void RefreshDwgNode(TreeNode dwgNode)
        {
            if (dwgNode == null)
            {
                return;
            }

            var iid = GetTreeNodeExtendedProperty(dwgNode, "id");
            Project prj = null;
            PnPProjectFile pitem = null;
            if (!TryGetProjectAndProjectFile(dwgNode, out prj, out pitem))
            {
                return;
            }

            RefreshDwgNode(dwgNode, prj, pitem);
        }

        /// <summary>
        /// Replaces a drawing node with a freshly built one under the same parent. The node is
        /// dropped from the selection and removed, the selection is cleared, and the rebuilt node
        /// is selected. Nothing happens for a missing node, parent, project or item.
        /// </summary>
        public virtual void RefreshDwgNode(TreeNode dwgNode, Project prj, PnPProjectItem pitem)
        {
            if (dwgNode == null || dwgNode.Parent == null || prj == null || pitem == null)
                return;
            var parent = dwgNode.Parent;        
            var sGuid = pitem.Guid;       
            // Taking the node out of the multi-select list and selecting its parent first means
            // the selection never refers to a node that has left the tree.
            m_treeView.SelectedNodes.Remove(dwgNode);
            m_treeView.SelectNode(parent, false);
            parent.Nodes.Remove(dwgNode);  
            m_treeView.SelectedNode = null;
            m_treeView.ClearSelectedNodes();
            // The new node is selected only if AddProjectItemTreeNode returns one; otherwise the
            // selection stays cleared.
            TreeNode newNode = AddProjectItemTreeNode(pitem, parent);
            if (newNode != null)
            {
                m_treeView.SelectNode(newNode, false);
            }              
        }

        /// <summary>
        /// Collapsed nodes are left as they are. If any child is expanded, the whole tree is
        /// rebuilt so deeper state is refreshed; otherwise the node is collapsed and expanded again
        /// to refresh only its own level.
        /// </summary>
        private void RefreshSubtreeStatus(TreeNode node)
        {
            if (!node.IsExpanded)
                return;

            bool bChildExpanded = false;
            foreach (TreeNode childNode in node.Nodes)
            {
                if (childNode.IsExpanded)
                {
                    bChildExpanded = true;
                    break;
                }
            }
            if (bChildExpanded)
            {
                RefreshTreeView(true);
            }
            else
            {
                node.Collapse();
                node.Expand();
            }
        }

        /// <summary>
        /// Resets the palette to the no-project state: an empty tree, all "has drawings" flags
        /// cleared, no combo selection, the info link shown, and the button strip and search box
        /// disabled or hidden.
        /// </summary>
        public void SetEmptyProjectState()
        {
            m_treeView.Nodes.Clear();
            m_bProjectHasDrawings = false;
            m_bProjectHasPnidDrawings = false;
            m_bProjectHasPipingDrawings = false;
            m_comboPrjFiles.SelectedIndex = -1;
            m_linkInfoIcon.Visible = true;
            m_linkInfoLabel.Visible = true;
            m_ButtonCollection.Enabled = false;            
            m_TextBoxSearch.Visible = false;
        }

        /// <summary>
        /// Empty hooks for derived classes; ActivePanelIndex and RefreshProjectManager call the
        /// one-argument form with the panel index.
        /// </summary>
        protected virtual void UpdateBottomPanel(int index)
        {
        }

        protected virtual void UpdateBottomPanel(int index, int? nfileCount)
        {
        }
        #endregion

    }

}
