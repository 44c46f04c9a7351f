using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections.Specialized;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.ProcessPower.ProjectManagerUI.Properties;
using Autodesk.ProcessPower.ProjectManagerUI.ProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnP3dProjectParts;

using OwnerDrawComboBoxItems;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public partial class IsometricConfigureTitleBlockUserControl : UserControl
    {

        private static int m_selectIsoTypeIndex = 0;
        private static string m_strSelectedIsoType = null;
        #region Members

        private IsoGsPreviewCtrl m_previewCtrl;
        private Autodesk.AutoCAD.DatabaseServices.Database m_db;
        private string m_strIsometricTemplatePath; //holds the path to the template dwt
        private bool m_bInitializing; //used to block calls when initializing
        /// <summary>
        /// Indexed by (int)UnitsValue, so entries must stay in the enum's order. Each entry is the
        /// number of meters in one unit.
        /// </summary>
        private static double[] sgUnitConversion = new double[] {
        0,                                    // Unitless
        0.0254,                               // Inches
        0.3048,                               // Feet
        1609.344,                             // Miles
        0.001,                                // Millimeters
        0.01,                                 // Centimeters
        1,                                    // Meters
        1000,                                 // Kilometers
        2.54E-8,                              // Microinches
        2.54E-5,                              // Mils
        0.9144,                               // Yards
        1.0E-10,                              // Angstroms
        1.0E-9,                               // Nanometers
        1.0E-6,                               // Microns
        0.1,                                  // Decimeters
        10,                                   // Decameters
        100,                                  // Hectometers
        1000000000,                           // Gigameters
        149597870000.0,					  // Astronomical units
        9460530000000000.0,				  // Light years
        30856770000000000.0				  // Parsecs
    };
        private const string STATUS_EXISTING = "Existing";
        private const string m_BACKUPSTRING = ".bak";
        #endregion
        #region Events

        /// <summary>
        /// This event is fired when the "Edit Block" button is clicked.
        /// </summary>
        public event EventHandler EditBlockClick;

        #endregion

        #region Constructor/Initialize/Dispose


        /// <summary>
        /// Constructor
        /// </summary>
        public IsometricConfigureTitleBlockUserControl()
        {
            InitializeComponent();

            //HiPPI - scale controls accordingly
            ScaleControls();

            //private data members
            m_previewCtrl = null;
            m_db = null;
            m_strIsometricTemplatePath = null;

            //relayout to avoid overlapping buttons
            m_groupBoxElbowBend.Location = new Point(   m_groupBoxElbowBend.Location.X,
                                                        m_previewGroupBox.Height + m_previewGroupBox.Location.Y + 8);

            // Keeps the insulation box level with the elbow/bend box, which sits 8 pixels below
            // the preview box.
            m_groupBoxInsulation.Location = new Point(  m_groupBoxInsulation.Location.X,
                                                        m_groupBoxElbowBend.Location.Y);

            //relayout with a dpi scaled offset so it works under all hpi resolutions
            const int OFFSET = 3;
            // Converts the fixed 3-pixel offset to the monitor's vertical DPI scale. At a 1.5
            // scale the offset is 4.5, and Convert.ToInt32 rounds half to even, so a button at
            // Y=100 puts the text box at 104.
            double pixelyRatioValue = HiPPI.HiPPiUtils.GetMonitorDpiYScale(System.IntPtr.Zero);
            txtBlockPath.Location = new Point(  txtBlockPath.Location.X,
                System.Convert.ToInt32(btnTemplateBrowse.Location.Y + OFFSET * pixelyRatioValue));

            XMLEditor_button.Image = HiPPI.HiPPiUtils.GetBitmap("RCDATA_ICO_LIGHT_XML_EDITOR");

            //use hipi icon of create new iso style button
            this.button_NewIsoStyle.Image = PnP3dUtils.GetNewIsoStyleButtonImage();

        }

        private void ScaleControls()
        {
            Autodesk.Windows.Forms.ContainerExtensions.EnableDefaultAutoScale(this, AutoScaleMode.Dpi);
            Autodesk.Windows.Forms.ContainerExtensions.GetAbsoluteScaleFactor(this);
        }

        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Forwards the scale factor to the host's scaling helper after the default scaling.
            Autodesk.Windows.Forms.ContainerExtensions.OnScaleControl(this, factor);
        }
        
        /// <summary>
        /// Call this to initialize lots of data members.  This cannot be done in the
        /// constructor due to the IPP stuff.
        /// </summary>
        public void Initialize()
        {
            //Initialize Isotype ComboBox.
            InitIsoTypeComboBox();
        }

        private string FetchCurrentTheme()
        {
            return PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoConfigSettings.DefaultTheme.Name;
        }
                
        /// <summary>
        /// Returns selected Isometric Standard
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentIsotype()
        {
            // Null until a style has been selected in some instance.
            return m_strSelectedIsoType;
        }

        private void button_Setup_Blk_Click(object sender, EventArgs e)
        {
            //Always Save Settings to Client Projects.
            if (PnPIsoSettingsAccess.IsoSettingsManager != null)
            {
                // Settings are saved before the event is raised, so handlers that open the
                // template see the saved state.
                PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings();
            }
            EditBlock();
        }

        private void EditBlock()
        {
            // With no subscriber, the click only saves the settings.
            if (EditBlockClick != null)
            {
                //Create argument
                string sPath = m_strIsometricTemplatePath;
                string sIso = Util.GetTitleBlockSymbolName("Iso");
                EditFileBlockEventArgs args = new EditFileBlockEventArgs(sPath, sIso);

                //call our delegates
                EditBlockClick(this, args);
            }
        }


        #region ComboBox Management

        //Initialize ISOTYPE ComboBox.
        private void InitIsoTypeComboBox()
        {
            comboBox_Isotype.Items.Clear();
            int lastUsedIsoTypeIndex = 0;
            // FetchIsoStyleItems supplies the index remembered from the last session through its
            // out parameter.
            List<AvailableIsoType> listIsostyles = IsometricPaths.FetchIsoStyleItems(out lastUsedIsoTypeIndex);
            if (listIsostyles == null)
            {
                return;
            }

            foreach (AvailableIsoType lItem in listIsostyles)
            {
                comboBox_Isotype.Items.Add(lItem);
            }

            ///last time we had this window open let's remember the isotype the user had selected
            if (comboBox_Isotype.Items.Count > lastUsedIsoTypeIndex && lastUsedIsoTypeIndex >= 0)
            {
                comboBox_Isotype.SelectedIndex = lastUsedIsoTypeIndex;
            }
        }

        private void comboBox_Isotype_SelectedIndexChanged(object sender, EventArgs e)
        {
            AvailableIsoType lItem = comboBox_Isotype.SelectedItem as AvailableIsoType;
            if (lItem == null)
            {
                return;
            }

            // The style is loaded before the preview is built, because GetDWTFilePath reads
            // CurrentIsoTypeSettings.
            PnPIsoSettingsAccess.Load(lItem.IsoStyleName);
            // These are static, so GetCurrentIsotype returns the last style chosen in any instance
            // of this control.
            m_selectIsoTypeIndex = comboBox_Isotype.SelectedIndex;
            m_strSelectedIsoType = lItem.IsoStyleName;

            InitializePreview();
            ShowPreview(true);

            //Initialize Display
            InitializeDisplay();
        }

        #endregion ComboBox Management

        #region Preview

        #region Database and Preview Management

        /// <summary>
        /// Dispose of the database
        /// </summary>
        private void DisposeDb()
        {
            //turn off and close these out
            if (m_db != null)
            {
                m_db.Dispose();
                m_db = null;
            }
        }

        /// <summary>
        /// Get the path to the template.
        /// </summary>
        /// <returns></returns>
        private string GetDWTFilePath()
        {
            // An absolute client path to a file that exists wins over everything else.
            if (!string.IsNullOrEmpty(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings.IsoDWTPath.DWTPath)
                && File.Exists(PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings.IsoDWTPath.DWTPath))
            {
                return PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings.IsoDWTPath.DWTPath;
            }


            /// we have a relative file name. 
            /// If we are dealing with a custom iso type, then its standard Paths.NewIsoStudioPath+IsoStyleName+"\\"+relativeFilename
            /// if  */Autodesk/ProcessPower/Standards/Iso/ then Paths.NewIsoGlobalStudioPath+IsoStyleName+"\\"+relativeFilename
            string dwtFileName = PnPIsoSettingsAccess.IsoSettingsInteractor.DWTTemplate;
            string dirName = System.IO.Path.GetDirectoryName(dwtFileName);
            string isoType = GetCurrentIsotype();

            // A name without a directory part is resolved in the selected style's folder, e.g.
            // "<style folder>\name.dwt".
            if (String.IsNullOrEmpty(dirName))
            {
                //if we got a relative path, we need to search in the config directory
                dwtFileName = PnPIsoFilePathsManager.GetIsoFilePath(isoType) + "\\" + PnPIsoSettingsAccess.IsoSettingsInteractor.DWTTemplate;
            }

            //Replace the path and file name with the one suggested in the dwt template entry read from Xml,
            //and save it in Client Project setting
            //
            // NOTE: There is a possibility that the path is invalid
            // NOTE   or the file does not exist.  InitializePreview() performs a path validity
            // NOTE   check before attempting to read the file.
            if (Path.IsPathRooted(dwtFileName))
            {
                // A rooted path is written to the client settings first, and the path returned is
                // the one the client settings then report.
                PnPIsoSettingsAccess.ClientIsoSettingsInteractor.DWTTemplate = dwtFileName;
                return PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings.IsoDWTPath.DWTPath;
            }

            // A path that is still relative comes back unchanged. InitializePreview then drops it
            // at its File.Exists check unless it resolves against the working directory.
            return dwtFileName;
        }

        /// <summary>
        /// Set Preview of one block path for iso standard.
        /// </summary>
        public void InitializePreview()
        {
            string strIsotype = GetCurrentIsotype();

            //CR#69176,70244, 69177 Isometric setup stading path is hard coded make it variable
            string templateDwtFilePath = GetDWTFilePath();
            m_strIsometricTemplatePath = templateDwtFilePath;
            // A missing template clears any earlier preview and database, then returns.
            // m_strIsometricTemplatePath still holds the missing path, which EditBlock passes on.
            if (!File.Exists(m_strIsometricTemplatePath))
            {
                ClearPreviewAndDb();
                return;
            }

            //initialize the control if we need to
            if (m_previewCtrl == null)
            {
                m_previewCtrl = new IsoGsPreviewCtrl();
                m_previewCtrl.Location = m_previewLabel.Location;
                m_previewCtrl.Size = m_previewLabel.Size;
                m_previewCtrl.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                m_previewCtrl.TabStop = false;
                m_previewCtrl.Visible = true;
                m_previewGroupBox.Controls.Add(m_previewCtrl);
            }

            //initialize the database if we need to
            //NOTE: At present, this function prepares the preview based on
            //NOTE   the isometric symbol defined in the Title Block object
            //NOTE   within the file.  The template/style combination still
            //NOTE   assumes an Isometric source, destination, and isoview/
            //NOTE   transform block name.  This may need to be changed to
            //NOTE   use the values defined in the Title Block.

            bool bMapIn = false;

            //always dispose here to avoid multiple dbs
            if (m_db != null)
            {
                // ClearPreviewAndDb disposes m_db and sets it to null. That means the next check
                // always creates a fresh database and always reads the file again.
                ClearPreviewAndDb();
            }

            if (m_db == null)
            {
                // Built without a default drawing and with no document attached, so the template
                // is read into an empty side database.
                m_db = new Database(false, true);
                bMapIn = true;
            }

            if (bMapIn)
            {
                //read in file

                string extension = Path.GetExtension(m_strIsometricTemplatePath);
                // Only a ".dxf" extension, in any case, goes through DxfIn. Every other file,
                // including .dwt, goes through ReadDwgFile.
                if (!String.IsNullOrEmpty(extension) && 0 == String.Compare(extension, ".dxf", StringComparison.OrdinalIgnoreCase))
                {

                    m_db.DxfIn(m_strIsometricTemplatePath, null);
                }
                else
                {

                    // FileShare.ReadWrite lets the template be read even while it is open
                    // elsewhere.
                    m_db.ReadDwgFile(m_strIsometricTemplatePath, System.IO.FileShare.ReadWrite, true, null);
                }

                //push and lock
                //NOTE: The Editor Object associated with the active document will
                //NOTE   be changed when the Close event returns to the caller if
                //NOTE   the 'Preferences->Settings->Display->Use MDI Window Menu'
                //NOTE   option is toggled.
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                DocumentLock docLock = null;
                try
                {
                    //create our preview...set to initialize later
                    doc.PushDbmod();
                    docLock = doc.LockDocument();
                    m_previewCtrl.Init(doc, m_db, true);
                    // If the template has no "2dWireframe" visual style, the view keeps its
                    // default style and is not refreshed here.
                    ObjectId vstyleId = GetVisualStyleId(m_db, "2dWireframe");
                    if (!vstyleId.IsNull)
                    {
                        m_previewCtrl.m_View.VisualStyleId = vstyleId;
                        RefreshPreview();
                    }
                }
                catch (Exception) { }
                finally
                {
                    if (docLock != null)
                    {
                        docLock.Dispose();
                    }
                    doc.PopDbmod();
                }
            }
        }

        /// <summary>
        /// Get the visual style for a given name
        /// </summary>
        /// <returns></returns>
        private ObjectId GetVisualStyleId(Autodesk.AutoCAD.DatabaseServices.Database db, string wsname)
        {
            // Returns ObjectId.Null when the style is absent or when any exception occurs, so
            // callers only need to test IsNull.
            ObjectId vstyleId = ObjectId.Null;
            try
            {
                using (OpenCloseTransaction tr = new OpenCloseTransaction())
                {
                    DBObject stObj = tr.GetObject(m_db.VisualStyleDictionaryId, OpenMode.ForRead);
                    if (stObj is DBDictionary)
                    {
                        DBDictionary dict = stObj as DBDictionary;
                        if (dict.Contains(wsname)) vstyleId = dict.GetAt(wsname);
                    }
                    tr.Commit();
                }
            }
            catch (Exception) { }
            return vstyleId;
        }

        /// <summary>
        /// Collect the names of all layers in the drawing except layer "0".
        /// </summary>
        /// <param name="db"></param>
        void UpdateLayersInDDF(Database db)
        {
            if (db == null)
            {
                return;
            }

            Hashtable ht = new Hashtable();

            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    LayerTable table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead, false);

                    foreach (ObjectId oid in table)
                    {
                        LayerTableRecord ltr = (LayerTableRecord)tr.GetObject(oid, OpenMode.ForRead, false);

                        // Layer "0" is excluded. A duplicate name would make Hashtable.Add throw,
                        // and the empty catch absorbs it.
                        if (ltr.Name != "0")
                        {
                            ht.Add(ltr.Name, ltr.Name);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Update the preview control.
        /// </summary>
        public void RefreshPreview()
        {
            //make sure we have a valid preview
            if (m_previewCtrl == null || m_previewCtrl.m_View == null)
            {
                return;
            }

            m_previewCtrl.m_View.Invalidate();
            m_previewCtrl.m_View.Update();
        }

        /// <summary>
        /// Clear the preview and release the database.
        /// </summary>
        public void ClearPreviewAndDb()
        {
            //clear in the preview itself.
            if (m_previewCtrl != null)
            {
                // The preview is cleared before the database is disposed, because the view may
                // still reference its objects.
                m_previewCtrl.ClearAll();
            }

            //dispose db *after* clearing in case it is still referenced in there
            DisposeDb();
        }

        /// <summary>
        /// Call when we need to update the setting in our settings object.
        /// </summary>
        public void SaveSettings()
        {
            PnPIsoSettingsAccess.IsoSettingsManager.SaveIsoSettings();
        }

        #endregion Database and Preview Management

        //preview visibility
        public void ShowPreview(bool bShow)
        {
            if (m_previewCtrl == null)
            {
                return;
            }

            if (bShow == false || m_db == null)
            {
                m_previewLabel.Visible = true;
                m_previewCtrl.Visible = false;

                return;
            }

            m_previewLabel.Visible = false;
            m_previewCtrl.Visible = true;
            m_previewCtrl.BringToFront();

            // The preview is regenerated each time it is shown, and the view is updated afterwards
            // so it paints immediately.
            GeneratePreview();
            m_previewCtrl.m_View.Update();
        }

        #region Database Viewport Management

        //handles getting the viewport info
        private bool GetActiveViewPortInfo(ref double height,
                                          ref double width,
                                          ref Point3d target,
                                          ref Vector3d viewDir,
                                          ref double viewTwist,
                                          bool getViewCenter)
        {
            //make sure viewports are updated so we can query the values from the table record
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.UpdateTiledViewportsInDatabase();
            using (Transaction tr = m_db.TransactionManager.StartTransaction())
            {
                ViewportTable viewportTable = (ViewportTable)tr.GetObject(m_db.ViewportTableId, OpenMode.ForRead);
                // "*Active" is the name of the active viewport record in the viewport table.
                ViewportTableRecord vportTableRec = (ViewportTableRecord)tr.GetObject(viewportTable["*Active"], OpenMode.ForRead);

                height = vportTableRec.Height;
                width = vportTableRec.Width;
                target = vportTableRec.Target;
                viewDir = vportTableRec.ViewDirection;
                viewTwist = vportTableRec.ViewTwist;

                tr.Commit();
            }

            return true;
        }

        #endregion

        private void GeneratePreview()
        {
            //make sure we have a valid preview to work with
            if (m_previewCtrl == null)
            {
                return;
            }

            //push
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            try
            {
                doc.PushDbmod();

                using (Transaction tr = m_db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)tr.GetObject(m_db.BlockTableId, OpenMode.ForRead, false);
                    // The BlockTable indexer throws when the title block symbol is missing. The
                    // catch then hides the preview and shows the label instead.
                    ObjectId blkId = bt[Util.GetTitleBlockSymbolName("Iso")];

                    double height = 0.0;
                    double width = 0.0;
                    double viewTwist = 0.0;
                    Point3d target = new Point3d();
                    Vector3d viewDir = new Vector3d();
                    GetActiveViewPortInfo(ref height, ref width, ref target, ref viewDir, ref viewTwist, true);

                    // Builds the screen axes. x is any normal perpendicular to the view direction,
                    // rotated by the view twist about the reversed direction. y = viewDir x x then
                    // serves as the up vector for the preview.
                    viewDir = viewDir.GetNormal();
                    Vector3d x = viewDir.GetPerpendicularVector().GetNormal();
                    x = x.RotateBy(viewTwist, -viewDir);
                    Vector3d y = viewDir.CrossProduct(x);

                    m_previewCtrl.ShowPreview(blkId, true, false, false, viewDir, y);
                }
            }
            catch
            {
                // With false, ShowPreview only swaps visibility and returns, so it never re-enters
                // GeneratePreview.
                ShowPreview(false);
            }
            finally
            {
                doc.PopDbmod();
            }
        }
        #endregion Preview

        #region UNIT CONVERSION

        public static Point3d ConvertToMM( Database db,  Point3d inPt )
        {
            UnitsValue inUnits = db.Insunits;
            UnitsValue outUnits = UnitsValue.Millimeters;

            // The Point3d overload scales all three coordinates by the same factor.
            return (GetScaleFactor( inUnits,outUnits ) * inPt);

        }

        public static double ConvertToMM( Database db, double inValue )
        {
            UnitsValue inUnits = db.Insunits;
            UnitsValue outUnits = UnitsValue.Millimeters;

            return (GetScaleFactor( inUnits, outUnits ) * inValue);
        }

        //methods to set/get things in hundredth mm

        public static Point3d ConvertToHundredthMM( Database db, Point3d inPt )
        {
            UnitsValue inUnits = db.Insunits;
            UnitsValue outUnits = UnitsValue.Millimeters;

            double fac = GetScaleFactor(inUnits, outUnits);
            // Example in an inch drawing: 2 in * 25.4 * 100 = 5080 hundredths of a millimeter.
            return 100.0*fac*inPt;
        }

        public static Point3d ConvertFromHundredthMM( Database db, Point3d inPt )
        {
            UnitsValue inUnits = db.Insunits;
            UnitsValue outUnits = UnitsValue.Millimeters;

            // Inverse of ConvertToHundredthMM. In an inch drawing, 5080 / 100 = 50.8 mm, and 50.8
            // * (0.001 / 0.0254) = 2 in.
            return ( GetScaleFactor( outUnits, inUnits ) * (1.0/100.0) * inPt );
        }

        public static double ConvertToHundredthMM( Database db, double inValue )
        {
            UnitsValue inUnits = db.Insunits;
            UnitsValue outUnits = UnitsValue.Millimeters;

            double fac = GetScaleFactor(inUnits, outUnits);
            return 100.0*fac*inValue;
        }

        public static double ConvertFromHundredthMM( Database db, double inValue )
        {
            UnitsValue inUnits = db.Insunits;
            UnitsValue outUnits = UnitsValue.Millimeters;

            return ( GetScaleFactor( outUnits, inUnits ) * (1.0/100.0) * inValue );
        }

        //methods to convert to DBUnits
        public static double ConvertFromMMToDBUnit( Database db, double inValue ) //NOTE: We do not need the value in MM
        {
            UnitsValue inUnits = UnitsValue.Millimeters; //define in mm so we do not need 25 or 12..etc.
            UnitsValue outUnits = db.Insunits;

            // Millimeters in, drawing units out. 50.8 mm in an inch drawing gives 2.0.
            return ( GetScaleFactor( inUnits, outUnits ) * inValue );
        }

        #region Static Methods

        private static double GetScaleFactor( UnitsValue inUnits, UnitsValue outUnits )
        {
            double result = 1.0;

            if (inUnits != UnitsValue.Undefined && outUnits != UnitsValue.Undefined)
            {
                // The table holds meters per unit, so dividing the input factor by the output
                // factor gives the multiplier. Inches to millimeters: 0.0254 / 0.001 = 25.4. If
                // either side is Undefined the factor is 1.0 and values pass through unchanged.
                result =    sgUnitConversion[(int)inUnits] / 
                            sgUnitConversion[(int)outUnits];
            }

            return result;
        }

        #endregion Static Methods

        #endregion UNIT CONVERSION

        #region Event Handlers and Supporting Methods

        #region Form Event Handlers

        //Initial Template
        private void textBox1_Validating( object sender, CancelEventArgs e )
        {
            //Get Path in TextBox and Validate
            string strImportPath = this.txtBlockPath.Text;

            //This list of filters only includes file extensions used with Title Blocks.
            StringCollection listFilters = new StringCollection();
            listFilters.Add( "dwt" );

            if (!Util.ValidFileName(
                    strImportPath,
                    listFilters, 
                    true ))
            {
                // Cancelling validation keeps focus on the text box until the path is valid.
                e.Cancel = true;

                //Display an error to the user
                MessageBox.Show( this, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ERR_INVALID_FOLDER_NAME, 
                    Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error );

                // Set the input focus back to the text box
                this.txtBlockPath.Focus();
                this.txtBlockPath.SelectAll();
            }
        }

        private void btnTemplateBrowse_Click( object sender, EventArgs e )
        {
            // This list of filters only includes file extensions used with Title Blocks.
            StringCollection listFilters = new StringCollection();
            listFilters.Add( "dwt" );

            String strSelectedPath;
            if (Util.SelectFile(out strSelectedPath, Autodesk.ProcessPower.ProjectManagerUI.LocalResources.IDS_PS_SELECT_TEMPLATE,
                "dwt", listFilters,
                true))
            {
                this.txtBlockPath.Text = strSelectedPath;

                //push the setting and call the change handler
                PnPIsoSettingsAccess.ClientIsoSettingsInteractor.DWTTemplate = strSelectedPath;

                //Initiate the preview to proper Title Block if exists.
                if (File.Exists(strSelectedPath))
                {
                    //refresh and enable/disable buttons
                    string strNewPath = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.DWTTemplate;
                    PnPIsoSettingsAccess.IsoSettingsInteractor.DWTTemplate = strNewPath;
                    this.txtBlockPath.Text = strNewPath; //refresh this too
                    InitializePreview();
                    ShowPreview(true);
                    button_Setup_Blk.Enabled = true;
                }
                else
                {
                    // When the selected file does not exist, it is still stored in the settings,
                    // but block editing is turned off.
                    button_Setup_Blk.Enabled = false;
                }
            }
        }

        #endregion Form Event Handlers

        #region Supporting Methods

        private StringCollection GetPickListValuesForColumn( string pickListName )
        {
            StringCollection pickListValues = new StringCollection();

            //retrieve an instance to the piping part
            Autodesk.ProcessPower.ProjectManager.Project part = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart( "Piping" );
            if (part == null)
            {
                return pickListValues;
            }

            Autodesk.ProcessPower.ProjectManager.PnPPicklistCollection pickLists = part.Picklists;

            //This case happens if we bring up the dialog ~before~ the project picklists are initialized with data.
            //One possibility is caused by opening this dialog prior to the preview being generated...
            //The preview will generate the project picklists too, but that does not necessarily guarantee data either.
            if (!pickLists.Contains( pickListName ))
            {
                return pickListValues;
            }

            //walk through our picklist
            foreach (Autodesk.ProcessPower.ProjectManager.PnPPicklistItem item in pickLists[pickListName])
            {
                pickListValues.Add( item.Value );
            }

            return pickListValues;
        }

        //Initial Display
        private void InitializeDisplay()
        {
            //block events generated by initializing items
            m_bInitializing = true;

			///Support case checkbox
            m_chkDisplaySupport.Checked = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.IsSupportDisplayed;

            bool displayInsulation = false;
            //turn on and off
			displayInsulation = PnPIsoSettingsAccess.IsoSettingsInteractor.GetIsShowInsulation(FetchCurrentTheme());
            checkBox_ShowInsulation.Checked = displayInsulation;
            // Tracing can only be on when insulation is on. With insulation off, tracing is forced
            // to unchecked and disabled.
            if (displayInsulation)
			{
				var displayTracing = PnPIsoSettingsAccess.IsoSettingsInteractor.GetIsShowTracing(FetchCurrentTheme());
				checkBox_ShowTracing.Enabled = true;
                checkBox_ShowTracing.Checked = displayTracing;
			}
			else
			{
				checkBox_ShowTracing.Enabled = false;
                checkBox_ShowTracing.Checked = false;
            }


			// Both combo boxes share one key/display dictionary. Keys are the stored setting
			// values and values are the text shown through DisplayMember "Value".
			var elbowBendStyleDic = GetElbowBendsApperance();

            cmbBends.Items.Clear();

            foreach (var style in elbowBendStyleDic)
            {
                this.cmbBends.Items.Add(style);
            }
            

            cmbElbows.Items.Clear();

            foreach (var style in elbowBendStyleDic)
            {
                this.cmbElbows.Items.Add(style);
            }

            //for set up bend dispaly
            var bend = PnPIsoSettingsAccess.IsoSettingsInteractor.BendDisplay;

            // The stored value is matched to a key ignoring case.
            var selectedBend = FindElbowBendSelectedItem(cmbBends.Items, bend);
            if (selectedBend != null)
            {
                cmbBends.SelectedItem = selectedBend;
            }
            else if (cmbBends.Items.Count > 1)
            {
                // The first item is chosen only when more than one exists. With no match and a
                // single item, nothing is selected.
                cmbBends.SelectedIndex = 0;
            }

			//for set up elbow display
			var elbow = PnPIsoSettingsAccess.IsoSettingsInteractor.ElbowDisplay;

			var selectedElbow = FindElbowBendSelectedItem(this.cmbElbows.Items, elbow);
			if (selectedElbow != null)
			{
				this.cmbElbows.SelectedItem = selectedElbow;
			}
			else if (this.cmbElbows.Items.Count > 1)
			{
				this.cmbElbows.SelectedIndex = 0;
			}


			//Check whether use template file path
			string templateFile = PnPIsoSettingsAccess.ClientIsoSettingsInteractor.DWTTemplate;
            // Without a client template path, block editing is disabled and the style's relative
            // path is shown instead.
            if (String.IsNullOrEmpty(templateFile))
            {
                button_Setup_Blk.Enabled = false;
                txtBlockPath.Text = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoClientSettings.IsoDWTPath.DWTRelativePath;
            }
            else
            {
                button_Setup_Blk.Enabled = true;
                txtBlockPath.Text = templateFile;
            }

            //unblock the events
            m_bInitializing = false;
        }

		private KeyValuePair<string, string>? FindElbowBendSelectedItem(ComboBox.ObjectCollection items, string key)
		{
			if (items == null || items.Count == 0)
			{
				return null;
			}

			// Every item is expected to be a KeyValuePair<string,string>, as added from
			// GetElbowBendsApperance.
			foreach (KeyValuePair<string, string> item in items)
			{
				if( String.Compare(item.Key, key, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return item;
				}
			}

			// A null result means no key matched, so the caller leaves or defaults the selection.
			return default(KeyValuePair<string,string>?);

		}

        /// <summary>
        /// Call this to setup the possibile pipe sizes based on the system size the user passed
        /// in the isometric wizard.  ie. if the system is less than 1" output the small bore pipe sizes
        /// </summary>
        /// <param name="valueCurrent"></param>
        /// <param name="strCurrent"></param>
        /// <returns></returns>
        private StringCollection GetAvailableSizeForSmallBorePipeing( double valueCurrent, out string strCurrent )
        {
            StringCollection result = new StringCollection();
            strCurrent = string.Empty;

            StringCollection pickListValues = GetPickListValuesForColumn( "NominalDiameters" );
            double maxNominalDiameter = 0; //used as an initial OD to calc pipe schedule
            // Imperial is the default suffix when the piping project part is missing or has
            // another unit type.
            string strSuffix = PartsRepository.NominalDiameter.Imperial; //the string suffix all nominal diameters must end with

            Autodesk.ProcessPower.P3dProjectParts.PipingProject part = PlantInstance.PlantApplication.ProjectPart( "Piping" ) as Autodesk.ProcessPower.P3dProjectParts.PipingProject;
            if (part != null)
            {
                // The projectUnitType is only set on the normal Piping projectpart
                if (part.ProjectUnitsType == ProjectUnitsType.Imperial)
                {
                    strSuffix = PartsRepository.NominalDiameter.Imperial;
                    maxNominalDiameter = 2.0; // the max result size we use for imperial projects
                }
                else if (part.ProjectUnitsType == ProjectUnitsType.Metric)
                {
                    strSuffix = PartsRepository.NominalDiameter.Metric;
                    maxNominalDiameter = 50.0; // the max result size we use for metric projects
                }
                // for  ProjectMultiUnits we use imperial and the max size of 2.0 inchs but we must make sure we find the correct alternative size in metric.
                else if (part.ProjectUnitsType == ProjectUnitsType.ImpAndMetric)
                {
                    // Mixed-unit projects parse values with the metric suffix, convert each to its
                    // imperial alternative below, and compare against the 2.0 limit.
                    strSuffix = PartsRepository.NominalDiameter.Metric;
                    maxNominalDiameter = 2.0; // the max result size we use for metric projects
                }
            }

            foreach (string nominalDiameterStr in pickListValues)
            {
                string stringValueWithSuffix = nominalDiameterStr + strSuffix;

                NominalDiameter convertedNominalDiameter = NominalDiameter.FromDisplayString( Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap, stringValueWithSuffix );

                if (part.ProjectUnitsType == ProjectUnitsType.ImpAndMetric)
                {
                    convertedNominalDiameter = convertedNominalDiameter.GetAlternativeND( Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap );
                }

                // Only sizes above zero and up to the limit are kept. Imperial uses 2.0 and metric
                // uses 50.0.
                if (convertedNominalDiameter.Value <= maxNominalDiameter && convertedNominalDiameter.Value > 0.0)
                {
                    result.Add( convertedNominalDiameter.ToDisplayString( Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap ) );

                    // This is an exact double comparison, so strCurrent stays empty unless a
                    // converted size equals valueCurrent exactly.
                    if (convertedNominalDiameter.Value.Equals(valueCurrent))
                    {
                        strCurrent = convertedNominalDiameter.ToDisplayString( Autodesk.ProcessPower.PartsRepository.NominalDiameterMap.DefaultMap );
                    }
                }
            }

            return result;
        }

		private Dictionary<string,string> GetElbowBendsApperance()
		{
			Dictionary<string, string> dicStyle = new Dictionary<string, string>();

			// The keys "Round" and "Square" are what ElbowDisplay and BendDisplay store, so they
			// must match the saved settings.
			dicStyle.Add("Round", LocalResources.IDS_ISO_TITLEBLK_BENDTYPE_ROUND);
			dicStyle.Add("Square", LocalResources.IDS_ISO_TITLEBLK_BENDTYPE_SQUARE);

			return dicStyle;
		}

        #endregion Supporting Methods

        #region Setup Event Handlers

        private void cmbElbows_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bInitializing)
            {
                return;
            }

			//Set elbow diaplay style value.
			try
			{
				//Set diaplay Elbows value, for example:"Square"
				var selectItem = (KeyValuePair<string, string>)this.cmbElbows.SelectedItem;
				// A null SelectedItem makes the unboxing cast throw. The empty catch then leaves
				// the setting unchanged.
				if (string.IsNullOrEmpty(selectItem.Key))
					return;
					
				PnPIsoSettingsAccess.IsoSettingsInteractor.ElbowDisplay = selectItem.Key;
			}
			catch
			{
			}
        }

        private void cmbBends_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_bInitializing)
            {
                return;
            }

			//Set bend diaplay style value.
			try
			{
				//Set diaplay Bend value, for example:"Square"
				var selectItem = (KeyValuePair<string, string>)this.cmbBends.SelectedItem;
				if (string.IsNullOrEmpty(selectItem.Key))
					return;

				PnPIsoSettingsAccess.IsoSettingsInteractor.BendDisplay = selectItem.Key;
            }
            catch
            {
            }

        }

        #endregion Setup Event Handlers

        #region OWNER DRAW Handlers

        private void comboBox_Isotype_DrawItem(object sender, DrawItemEventArgs e)
        {
            //pass control to handle the draw
            IsometricPaths.DrawIsoStyleItems(sender, e, comboBox_Isotype);
        }
        #endregion OWNER DRAW Handlers

        #region DWT File copy Management

        /// <summary>
        /// The following method copies the source file to the destination file
        /// </summary>
        /// <param name="sNewDWTFile">
        /// The path from where to copy the source file
        /// </param>
        /// <param name="sOldDWTFile">
        /// The file whose folder receives the copy
        /// </param>
        /// <param name="sDestFile">
        /// The resulting destination path
        /// </param>
        bool CopyDWTFile(string sNewDWTFile, string sOldDWTFile, ref string sDestFile)
        {
            string strDwtFile = Path.GetFileName(sNewDWTFile);
            string strDestDir = Path.GetDirectoryName(sOldDWTFile);
            // The copy keeps the new file's name but goes into the old file's folder.
            sDestFile = Path.Combine(strDestDir, strDwtFile);

            try
            {
                //if the destination already exists, back it up instead of trashing
                BackupFile(ref sDestFile);
                // Overwrite is allowed. Any failure in the backup or the copy returns false.
                File.Copy(sNewDWTFile, sDestFile, true);
            }

            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The following method copies the specified file to the backup
        /// </summary>
        /// <param name="strDestFileName">
        /// The path copy the source file
        /// </param>
        bool BackupFile(ref string strDestFileName)
        {
            string strOldDwtFile = strDestFileName;

            // Appends ".bak" until the name is free. If "a.dwt" and "a.dwt.bak" both exist, the
            // backup becomes "a.dwt.bak.bak".
            while (File.Exists(strDestFileName))
            {
                strDestFileName = strDestFileName + m_BACKUPSTRING;
            }

            // When the name is unchanged, no file existed at the destination, so there is nothing
            // to back up and false is returned.
            if (0 == string.Compare(strOldDwtFile, strDestFileName, StringComparison.Ordinal))
            {
                return false;
            }

            return RenameFile(strOldDwtFile, strDestFileName);
        }

        /// <summary>
        /// The following method copy and delete the file to the rename
        /// </summary>
        /// <param name="strOldFile">
        /// The path copy the source file
        /// </param>
        /// <param name="strNewFile">
        /// The path copy the rename file
        /// </param>
        bool RenameFile(string strOldFile, string strNewFile)
        {
            try
            {
                // A rename is done as copy then delete. If the delete fails, both files remain and
                // false is returned.
                File.Copy(strOldFile, strNewFile, true);
                File.Delete(strOldFile);
            }

            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The following method delete the backup file 
        /// </summary>
        /// <param name="sBackUpFile">
        /// The path delete backup file
        /// </param>
        bool DeleteBackUpFile(string sBackUpFile)
        {
            try
            {
                File.Delete(sBackUpFile);
            }

            catch
            {

                return false;
            }

            return true;

        }

        #endregion

        #endregion Event Handlers and Supporting Methods

		/// <summary>
		/// Create a new Iso Style
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_NewIsoStyle_Click( object sender, EventArgs e )
		{
            // The new-style dialog only opens once the save-changes prompt returns OK.
            if (PnP3dUtils.TaskDialogResult.OK == PnP3dUtils.SaveChangesToIsoStyleTaskDlg())
            {
                CreateNewIsoType newIsoType = new CreateNewIsoType();
                if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, newIsoType))
                {
                    string strIsoType = newIsoType.GetNewIsoType();
                    PnPIsoSettingsAccess.Load(strIsoType);
                    InitIsoTypeComboBox();
                    // Setting Text selects the matching item, which raises SelectedIndexChanged
                    // and loads the preview and display for the new style.
                    this.comboBox_Isotype.Text = PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleName;
                }
            }

		}

        private void IsometricConfigureTitleBlockUserControl_Resize( object sender, EventArgs e )
        {
            // Splits the width 45% and 52%, leaving a 2-pixel gap. At width 600 the boxes are 270
            // and 312, and insulation starts 272 pixels right of the elbow box.
            m_groupBoxElbowBend.Size = new Size((int)(this.Size.Width * 0.45), m_groupBoxElbowBend.Size.Height);
            m_groupBoxInsulation.Size = new Size((int)(this.Size.Width * 0.52), m_groupBoxInsulation.Size.Height);

            Point position_1 = m_groupBoxElbowBend.Location;
            m_groupBoxInsulation.Location = new Point(position_1.X + m_groupBoxElbowBend.Width + 2, position_1.Y);
        }

        /// <summary>
        /// Change status of m_chkDisplaySupport checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_chkDisplaySupport_CheckedChanged( object sender, EventArgs e )
        {
            // This handler has no initializing guard. It also runs when InitializeDisplay or the
            // designer sets the box, and each run marks the style as modified.
            PnPIsoSettingsAccess.ClientIsoSettingsInteractor.IsSupportDisplayed = this.m_chkDisplaySupport.Checked;
            if (PnPIsoSettingsAccess.CurrentIsoTypeSettings != null)
            {
				PnPIsoSettingsAccess.CurrentIsoTypeSettings.IsoStyleModified = true;
			}
        }

        private void checkBox_ShowInsulation_CheckedChanged( object sender, EventArgs e )
        {
            if (m_bInitializing)
            {
                return;
            }

			PnPIsoSettingsAccess.IsoSettingsInteractor.SetIsShowInsulation(FetchCurrentTheme() ,this.checkBox_ShowInsulation.Checked);

			if (this.checkBox_ShowInsulation.Checked)
			{
				checkBox_ShowTracing.Enabled = true;
			}
			else
			{
				// Unchecking tracing here also fires its own handler. Tracing is then written
				// again below, so the stored tracing flag is always false whenever insulation is
				// off.
				checkBox_ShowTracing.Checked = false;
				checkBox_ShowTracing.Enabled = false;
			}

			PnPIsoSettingsAccess.IsoSettingsInteractor.SetIsShowTracing(FetchCurrentTheme(), checkBox_ShowTracing.Checked);
		}

		private void checkBox_ShowTracing_CheckedChanged(object sender, EventArgs e)
		{
			if (m_bInitializing)
			{
				return;
			}

			PnPIsoSettingsAccess.IsoSettingsInteractor.SetIsShowTracing(FetchCurrentTheme() ,this.checkBox_ShowTracing.Checked);
		}

        /// <summary>
        /// Invoke Manage iso style XML editor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XMLEditor_button_Click( object sender, EventArgs e )
        {
            // The button stays disabled while the editor runs, so it cannot be started twice. The
            // preview and display reload only when the editor reports true.
            this.XMLEditor_button.Enabled = false;

            if (PnP3dUtils.EnableXMLEditor(this.Handle))
            {
                InitializePreview();
                ShowPreview(true);
                InitializeDisplay();
            }

            this.XMLEditor_button.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //if we are disposing of components, make sure we safely unprep our preview
                //NOTE: This wants to prevent the condition where we hold a non-null
                //NOTE   handle to the border since *it* will cast to an IAssignable*
                //NOTE   when we dispose.
                ClearPreviewAndDb();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            // ClearPreviewAndDb has already set m_db to null by now, so this second check only
            // disposes a database that is still held.
            base.Dispose(disposing);

            //unlike just GUI crap, we must turn off DB always
            if (disposing)
            {
                //turn off and close these out
                if (m_db != null)
                {
                    m_db.Dispose();
                    m_db = null;
                }
            }
        }

        #endregion
    }
}
