/*
 * Drives a modal dialog that edits a P&ID annotation (a block reference with one attribute per
 * format line, or a single DBText) together with the data properties it shows.
 * AnnotationDlgInitialize must run after construction and before the form is shown. It parses each
 * format string into parallel per-field collections, builds one row of value and delimiter
 * controls per line, lays them out, and creates a temporary copy of the annotation in model space
 * that the preview control draws. Field edits rebuild that row's text into the preview copy. OK
 * writes control values to the target object's properties and, for block annotations, rewrites the
 * format strings and attribute texts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPCommonDbx;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Styles;
using Autodesk.ProcessPower.PnIDUIMgd;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonMgd;



namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public partial class AnnotationDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Vertical offset of the first row in the edit panel, and the preview column width when
        /// the preview is hidden.
        /// </summary>
        private const int SIDEBLANKWIDTH = 15;
        /// <summary>
        /// Height of one row of controls in the edit panel. It starts at a fixed base value and is
        /// scaled once by HippiScaleControl, so it is not a constant.
        /// </summary>
        private int ANNOUSERCTRLWIDTH = 53;
        /// <summary>
        /// Dialog width that AddControlToEditPanel uses as its base when it computes how wide the
        /// form must be. ChangeDlgSizeInfo rewrites this value together with MAXDLGWIDTH.
        /// </summary>
        private int INITDLGWIDTH = 600;
        private int MAXDLGWIDTH = 800;

        /// <summary>
        /// Checked by AnnotationDlg_Resize before the edit panel is relaid out; nothing in this
        /// class changes it from true.
        /// </summary>
        private bool m_bWidthResizeable = true;
        /// <summary>
        /// Per-user registry path holding the preview on/off choice. It is set only in
        /// AnnotationDlgInitialize, so SavePreviewShowStatus on close relies on that method having
        /// run.
        /// </summary>
        public string m_sRegistry = string.Empty;

        private const int BLANKWIDTHBETTWOCTRL = 3;
        private const int PREVIEWPANELWIDTH = 230;
        private const int INITDLGHEIGHT = 210;
        private const int MAXDLGHEIGHT = 500;

        /// <summary>
        /// Annotation being edited and the object it annotates. Both must be valid and non-null or
        /// AnnotationDlgInitialize returns false.
        /// </summary>
        private ObjectId m_annotationID = ObjectId.Null;
        private ObjectId m_targetID = ObjectId.Null;
        /// <summary>
        /// Pipes whose Size values feed the two value fields of a default reducer annotation, in
        /// display order. ResetValueForReducer sets them and UpdateFieldValueInDB writes them back.
        /// </summary>
        private ObjectId m_firstPipeId = ObjectId.Null;
        private ObjectId m_secondPipeId = ObjectId.Null;

        // annotation preview part
        private ObjectId m_tempAnnotationId = ObjectId.Null;

        /// <summary>
        /// These collections are filled by parseFormatString and PopulateTagFields and are read by
        /// field index i, so index i in each one describes the same field. FormatInfoClear empties
        /// them before each format line is parsed.
        /// </summary>
        private StringCollection m_PropertyNewValueColl = new StringCollection();
        private StringCollection m_PropertyFullNameColl = new StringCollection();
        private StringCollection m_PropertyNameColl = new StringCollection();
        private StringCollection m_PropertyValueColl = new StringCollection();
        private StringCollection m_AutogenKeyColl = new StringCollection();
        private StringCollection m_FormatCharsColl = new StringCollection();
        private StringCollection m_ClassOrCategory = new StringCollection();
        private StringCollection m_MeSource = new StringCollection();

        /// <summary>
        /// Delimiter text that follows each field, indexed like the field collections.
        /// CreateControl adds a delimiter control only for index i when i is below both this count
        /// and the last field index.
        /// </summary>
        private StringCollection m_DelimiterCollection = new StringCollection();
        private ArrayList m_AutogenButtonPress = new ArrayList();
        private ArrayList m_IsAutogenArray = new ArrayList();
        private ArrayList m_IsAutogenSourceProjectArray = new ArrayList();

        private System.Collections.Generic.List<string> m_PickListName = new System.Collections.Generic.List<string>();

        private string m_FormatStr = string.Empty;
        private string m_FormatValue = string.Empty;

        /// <summary>
        /// One ArrayList per annotation row, each holding that row's AnnotationUserControl
        /// instances in display order: value controls with delimiter controls between them. Layout,
        /// preview text and write-back all walk this structure.
        /// </summary>
        private ArrayList m_ArrayListOfRows = new ArrayList();

        /// <summary>
        /// Controls of the row currently being built. FormatInfoClear empties it before each
        /// block-annotation line, so ResetValueForReducer and the delimiter Tag assignment only see
        /// that line's controls.
        /// </summary>
        private ArrayList m_UserContrlOnSameRow = new ArrayList();

        /// <summary>
        /// Per-row result of IsLeadingDelimiter. When it is true, an empty first field is left out
        /// of both the rebuilt text and the rebuilt format string.
        /// </summary>
        private List<bool> m_leadingDelimiterFlagList = new List<bool>();

        /// <summary>
        /// Field syntax used when rebuilding format strings: a field is written as #(name) or
        /// #(name%style), and a backslash escapes any of these four characters inside literal text.
        /// </summary>
        private const char BEGINFIELD1 = '#';
        private const char BEGINFIELD2 = '(';
        private const char ENDFIELD = ')';
        private const char ESCAPE = '\\';

        /// <summary>
        /// Set from the PnPHideTrailingEmptyAnnotationValue project variable. When true, empty
        /// trailing values are dropped from a row's text instead of getting the empty-value
        /// placeholder.
        /// </summary>
        private bool m_bHideEmptyTrailingValue = false;

        /// <summary>
        /// Widest property label measured while controls are created. AddControlToEditPanel
        /// compares it with the average column width to decide whether the dialog must grow.
        /// </summary>
        private int m_largestLabelWidth;
        private int m_neededPanelWidth;
        private int m_neededPanelHeight;

        private Autodesk.ProcessPower.DataLinks.DataLinksManager m_DLManager = null;

        // Indicate whether current selected annotation is dbtext annotation
        private bool m_bDBTextAnot = false;

        /// <summary>
        /// True once any line has had its Tag field expanded, or a DBText annotation matched the
        /// tag value. Row 0 is then laid out in tag style, with narrow delimiter slots.
        /// </summary>
        private bool m_bContainTag = false;

        // Indicate if current annotation style is a default style for reducer, need do some specical processing for this
        private bool m_bDefaultStyleReducerAnnotation = false;

        // indicate if current drawing is initialized
        private bool m_bInit = true;
        /// <summary>
        /// Database captured in AnnotationDlgInitialize. All transactions for the temporary preview
        /// entity use it.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Database m_currentDb = null;

        /// <summary>
        /// Number of format lines processed. It also becomes each control's RowIndex.
        /// </summary>
        private int m_RowCount;
        /// <summary>
        /// Model-space point where temporary preview entities are placed; it is computed by
        /// ComputeMaxExtPoint.
        /// </summary>
        private Point3d m_ExtMax;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel m_tableLayoutPanel;
        private System.Windows.Forms.Panel m_panelPreview;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnOK;
        private Label m_labelStyleName;
        private Label m_previewLabel;
        private CheckBox m_checkPreview;
        private Button m_btnHelp;

        private Label m_tempLabel;

        private Panel m_EditPanel;
        #endregion

        /// <summary>
        /// Win32 call used to suppress painting of the form while the preview column is resized and
        /// the form is moved. Passing IntPtr.Zero unlocks painting again.
        /// </summary>
        [DllImport("user32.dll")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        private static extern bool LockWindowUpdate(IntPtr hWndLock);

        // GS Preview Control
        private GSPreviewCtrlA m_PreviewCtrl = null;

        /// <summary>
        /// Offsets the working database's Extmax by 100 in X and Y and keeps Z. For example, Extmax
        /// (500,300,0) gives (600,400,0). The temporary preview copy is therefore placed outside
        /// the drawing's current extents.
        /// </summary>
        private void ComputeMaxExtPoint()
        {
            // calculate a max extent for the location points
            Database db = HostApplicationServices.WorkingDatabase;
            Point3d extMax = db.Extmax;
            m_ExtMax = new Point3d(extMax.X + 100, extMax.Y + 100, extMax.Z);
        }

        /// <summary>
        /// Saves the preview checkbox state when the form closes, so GetPreviewShowStatus restores
        /// it the next time the dialog opens.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SavePreviewShowStatus(m_checkPreview.Checked);

            base.OnFormClosed(e);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup: dispose the preview control, then erase the temporary preview
            // entity from the database so it does not stay in the drawing once the dialog is gone.
            if (disposing)
            {
                if (m_PreviewCtrl != null)
                {
                    m_PreviewCtrl.Dispose();
                    m_PreviewCtrl = null;
                }

                DeleteTempAnnotation(m_tempAnnotationId);
                m_tempAnnotationId = ObjectId.Null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only stores the inputs and reads one project setting. Controls, preview and temporary
        /// entity are created later by AnnotationDlgInitialize.
        /// </summary>
        public AnnotationDlg( DataLinksManager dlManager,
                                                 ObjectId annotationID,
                                                 ObjectId targetID)
        {
            m_DLManager = dlManager;
            m_annotationID = annotationID;
            m_targetID = targetID;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();


            // Scales the row height for the monitor DPI before any layout uses it.
            HippiScaleControl();


            Project project = PlantInstance.PlantApplication.ProjectPart("PnId");
            if (project != null)
            {
                string sValue = string.Empty;
                project.GetProjectVariable("PnPHideTrailingEmptyAnnotationValue", ref sValue);
                // Only an exact, case-sensitive "true" turns hiding on. An empty, missing or any
                // other value, including "True", leaves it false.
                m_bHideEmptyTrailingValue = (string.IsNullOrEmpty(sValue))
                    || (string.Compare(sValue, "true", System.StringComparison.Ordinal) != 0)
                    ? false
                    : true;
            }
        }


        /// <summary>
        /// Multiplies the current ANNOUSERCTRLWIDTH by the Y DPI scale, so each call scales again.
        /// At scale 1.5, 53 becomes Convert.ToInt32(79.5), which is 80 under banker's rounding.
        /// </summary>
        public void HippiScaleControl()
        {
            double dScale = HiPPI.HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero);
            this.ANNOUSERCTRLWIDTH = Convert.ToInt32(this.ANNOUSERCTRLWIDTH * dScale);
        }

		/// <summary>
		/// Builds the whole dialog and returns false when it cannot be shown. The first transaction
		/// finds out whether the target's class hierarchy contains Reducers and whether the
		/// annotation is DBText. The second turns every format line into a row of controls. After
		/// that it lays out the panel, creates the preview copy and applies the saved preview
		/// setting. Failing cases: invalid or null ids, a missing annotation object, a read-only
		/// DBText property, no rows, or no columns.
		/// </summary>
		public bool AnnotationDlgInitialize()
		{
			m_currentDb = HostApplicationServices.WorkingDatabase;
			// Registry path for the preview setting, under the product's per-user root key.
			m_sRegistry = HostApplicationServices.Current.UserRegistryProductRootKey + @"\FixedProfile\General";
			// A default ObjectId is both invalid and null, so either test rejects an id that was
			// never set.
			if (!m_annotationID.IsValid || m_annotationID.IsNull || !m_targetID.IsValid || m_targetID.IsNull) {
				return false;
			}
			// The reducer check needs the target's full class hierarchy, not only its own class
			// name, so subclasses of Reducers also qualify.
			bool bReducer = false;
			using (Transaction tr = m_currentDb.TransactionManager.StartTransaction())
			{
				StringCollection strClasses;
				string strClassName = m_DLManager.GetObjectClassname(m_targetID);
				TagUtil.GetClassHierarchy(out strClasses, m_DLManager, strClassName);
				// The result is used only when the style label matches a default reducer style,
				// which triggers ResetValueForReducer.
				if (strClasses.Contains("Reducers"))
				{
					bReducer = true;
				}


				DBObject dbObject = tr.GetObject(m_annotationID, OpenMode.ForRead, false);
				if (dbObject == null)
					return false;


				// Decides which of the two paths is taken here, in the preview, and on OK. DBText
				// annotations never get their format strings or attribute texts rewritten.
				m_bDBTextAnot = dbObject is DBText;

				tr.Commit();
			}

			// Only block annotations carry an annotation style, so DBText gets an empty style
			// label. An empty label also makes isDefaultAnnotationStyleForReducer false.
			if (!m_bDBTextAnot)
			{
				ShowAnnotationStyleName();
			}
			else
			{
				m_labelStyleName.Text = "";
			}

			// Must run before CreateControl, because IsPickListName checks fields against this
			// list to decide whether a combo box is used.
			LoadPickListNames();

			// Second transaction, which reads the annotation again and builds the rows. Tag
			// formats are looked up once, before the per-line loop.
			using (Transaction tr = m_currentDb.TransactionManager.StartTransaction())
			{
				DBObject Obj = tr.GetObject(m_annotationID, OpenMode.ForRead, false);
				BlockReference br = Obj as BlockReference;
				DBText dbTxt = Obj as DBText;

				// The tag style string is used in two places: to expand Tag fields of block
				// annotations, and as the format of a DBText that shows the tag value.
				string strTagFormat = TagUtil.GetTagFormat(m_DLManager, m_targetID);
				string strTagStyle = string.Empty;
				if (!string.IsNullOrEmpty(strTagFormat))
				{
					strTagStyle = StyleUtil.getFormatString(strTagFormat, false);
				}

				// Block annotation path: one row of controls for each of the annotation's format
				// strings.
				if (br != null)
				{

					Annotation ann = new PnIDAnnotation(m_annotationID);
					// Number of format lines, which is one row each.
					int numLines = ann.NumFormatStrings;

					for (int j = 0; j < numLines; j++)
					{
						// Empties every per-field collection and the current-row list, so each
						// line is parsed from scratch.
						FormatInfoClear();
						m_FormatStr = ann.GetPreProcFormatString(j);
						// An empty pre-processed format string aborts initialization with an
						// exception rather than producing an empty row.
						if (string.IsNullOrEmpty(m_FormatStr)) {
							throw new Exception();
						}

						// Parse the format string
						parseFormatString(m_FormatStr);

						// Get the delimiter
						string strDelimiter = string.Empty;
						// The last delimiter found in the line is kept. It is stripped from the
						// evaluated value and later stored in the row's last control's Tag.
						if (m_DelimiterCollection.Count > 0)
						{
							strDelimiter = m_DelimiterCollection[m_DelimiterCollection.Count - 1];
						}

						// Get the value
						FormatToolsUtil tools = new FormatToolsUtil();
						// Evaluates the format against the target object to get the text the
						// annotation currently shows.
						m_FormatValue = tools.Evaluate(m_FormatStr, m_targetID);

						// Remove last delemiter if any.
						if (!string.IsNullOrEmpty(strDelimiter) && m_FormatValue.Contains(strDelimiter) &&
							((m_FormatValue.LastIndexOf(strDelimiter, StringComparison.Ordinal) + strDelimiter.Length) == m_FormatValue.Length))
						{
							// Strips the delimiter only when the value ends with it. With
							// delimiter "-", the value "A-B-" becomes "A-B", while "A-B" is left
							// as it is.
							m_FormatValue = m_FormatValue.Substring(0, m_FormatValue.Length - strDelimiter.Length);
						}

						// Tokenize
						FormatField[] fields = tools.Tokenize(m_FormatStr);

						// Handle Tag, convert the Tag to free text
						bool bIsTag = false;
						// A quick substring test. The per-field check below decides which fields
						// are actually expanded.
						if (m_FormatStr.Contains(".Tag"))
						{
							List<FormatField> updatedFields = new List<FormatField>();
							foreach (FormatField item in fields)
							{
								// A Tag field of the target itself, or of a class in the target's
								// hierarchy, is replaced by the tokens of the tag style. This lets
								// each tag part be edited as its own field. The last inserted
								// token takes over the replaced field's delimiter, so the text
								// after it is kept. Tag fields of other classes are kept as they
								// are.
								if (IsNeedToBreakTag(item.msClassOrCategory, item.msPropertyName))
								{
									foreach (FormatField tagField in tools.Tokenize(strTagStyle))
									{
										updatedFields.Add(tagField);
									}
									// Throws if the tag style has no tokens, because the list may
									// then be empty.
									updatedFields[updatedFields.Count - 1].msDelimiter = item.msDelimiter;
								}
								else
								{
									updatedFields.Add(item);
								}
							}

							// The rewritten format string replaces m_FormatStr, so the second
							// parse and prePopulateFields work on the expanded fields.
							m_FormatStr = tools.BuildString(updatedFields.ToArray());
							m_bContainTag = true;

							bIsTag = true;
						}

						// Parsed again against the possibly rewritten format string, which the
						// control rows are built from.
						parseFormatString(m_FormatStr);

						// Fills the current values of the parsed fields. prePopulateFields also
						// splits a tag value into parts when the format equals the tag style.
						prePopulateFields();
						// Controls record the original pre-processed format string rather than the
						// expanded one. OnAttributFieldChanged matches controls to attributes by
						// comparing against that original string.
						CreateControl(ann.GetPreProcFormatString(j), m_RowCount, bIsTag);
						// Stores the line's last delimiter on the last control created for this
						// row.
						if (m_UserContrlOnSameRow.Count > 0)
						{
							(m_UserContrlOnSameRow[m_UserContrlOnSameRow.Count - 1] as AnnotationUserControl).Tag = strDelimiter;
						}

						// The style label holds the localized style name, and
						// isDefaultAnnotationStyleForReducer compares against localized names too.
						if (bReducer && isDefaultAnnotationStyleForReducer(m_labelStyleName.Text))
						{
							m_bDefaultStyleReducerAnnotation = true;
							ResetValueForReducer();
						}


						m_RowCount++;
					}
				}
				else if (dbTxt != null)
				{
					// DBText path: a single row built from the annotation's first format string,
					// with the displayed text as the current value.
					string strOriginFormat = new Autodesk.ProcessPower.PnIDObjects.PnIDAnnotation(m_annotationID).GetFormatString(0);
					m_FormatStr = strOriginFormat;
					m_FormatValue = dbTxt.TextString;

					bool bTag = false;
					// When the displayed text equals the target's tag value, the row is edited as
					// the tag's parts, using the tag style format.
					if (TagUtil.GetTagValue(m_DLManager, m_targetID).Equals(m_FormatValue))
					{
						m_bContainTag = true;
						m_FormatStr = strTagStyle;

						bTag = true;
					}

					parseFormatString(m_FormatStr);

					prePopulateFields();

					// Only the first parsed property is checked. If it is read-only and the text
					// is not the tag, the dialog reports an error and initialization fails.
					if (!bTag &&
						IsReadOnlyDbTextAnnotation(m_PropertyNameColl[0]))
					{
						string sText = Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_ANNODLG_READONLY_TEXT;
						string sCaption = Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_ANNODLG_READONLY_CAPTION;
						MessageBox.Show(sText, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

					// DBText rows use the current format string both for the controls and for the
					// row number that the preview update uses.
					CreateControl(m_FormatStr, m_RowCount, bTag);
					m_RowCount++;
				}

				tr.Commit();
			}

			// No rows means nothing to edit, so the dialog is not shown.
			if (m_RowCount == 0) {
				return false;
			}
			// Layout must happen before the preview is created, because AddControlToEditPanel sets
			// the form size that the preview panel lives in.
			if (!AddControlToEditPanel()) {
				return false;
			}


			// Creates the preview control and the temporary copy that the field edits will modify.
			CreatPreviewCtlAndShowPreview();


			// With m_bInit true, a change of Checked resizes the form without moving it.
			// CheckedChanged only fires when the value actually changes from the designer default
			// of true, so this applies when the saved setting is false.
			m_bInit = true;
			m_checkPreview.Checked = GetPreviewShowStatus();
			m_bInit = false;


			return true;
		}

		/// <summary>
		/// True only for a Tag property whose owner is "TargetObject" (case-insensitive) or a class
		/// in the target's class hierarchy. The same test decides whether a Tag field is expanded
		/// into parts, and CreateControl disables Tag fields that fail it.
		/// </summary>
		private bool IsNeedToBreakTag(string sClassName, string sPropertyName)
		{
			if (!IsTagProperty(sPropertyName))
				return false;

			// "TargetObject" stands for the annotated object itself.
			if (string.Compare(sClassName, "TargetObject", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}

			// The hierarchy is read again on every call. A sub-part tag class name matches only if
			// it is one of the target's ancestor classes.
			StringCollection strClasses;
			string strClassName = m_DLManager.GetObjectClassname(m_targetID);
			TagUtil.GetClassHierarchy(out strClasses, m_DLManager, strClassName);
			if (strClasses != null && strClasses.Contains(sClassName))
			{
				return true;
			}


			return false;
		}


		/// <summary>
		/// Compares case-insensitively, so "tag" and "TAG" both count.
		/// </summary>
		private bool IsTagProperty(string sPropertyName)
		{
			if (!string.IsNullOrEmpty(sPropertyName) &&
				string.Compare(sPropertyName, "Tag", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A DBText field is read-only if its name is PnPID, From or To, or if the target class's
		/// column carries the ISREADONLY attribute exactly equal to "true". A missing database,
		/// table or column counts as editable.
		/// </summary>
		private bool IsReadOnlyDbTextAnnotation(string strPropName)
		{
			// These three names are matched case-sensitively and without looking at the database.
			if (strPropName.Equals("PnPID") || strPropName.Equals("From") || strPropName.Equals("To"))
				return true;

			string strObjClass = m_DLManager.GetObjectClassname(m_targetID);
			PnPDatabase pnpDb = m_DLManager.GetPnPDatabase();
			if (pnpDb == null)
				return false;

			PnPTable pnpTable = pnpDb.Tables[strObjClass];
			if (pnpTable == null)
				return false;

			PnPColumn pnpColumn = null;
			if (pnpTable.AllColumns.Contains(strPropName))
			{
				pnpColumn = pnpTable.AllColumns[strPropName];
			}
			if (pnpColumn == null)
				return false;

			// Ordinal, case-sensitive comparison, so an attribute value of "True" is not treated
			// as read-only.
			if (pnpTable.GetColumnAttribute(pnpColumn.Name, "ISREADONLY").Equals("true"))
				return true;

			return false;
		}


		/// <summary>
		/// Stores the preview state under the SHOWANNOTATIONPREVIEW value. CreateSubKey also
		/// creates the key when it is missing.
		/// </summary>
		private void SavePreviewShowStatus(bool bShow)
        {
            using (Autodesk.AutoCAD.Runtime.RegistryKey userKey =
                Autodesk.AutoCAD.Runtime.Registry.CurrentUser.CreateSubKey(m_sRegistry))
            {
                userKey.SetValue("SHOWANNOTATIONPREVIEW", bShow);
            }
        }

        /// <summary>
        /// Defaults to showing the preview. A missing value is written as true and returns true;
        /// otherwise the stored value's text is compared case-insensitively with "true".
        /// </summary>
        private bool GetPreviewShowStatus()
        {
            bool bShow = true;
            using (Autodesk.AutoCAD.Runtime.RegistryKey userKey =
                Autodesk.AutoCAD.Runtime.Registry.CurrentUser.CreateSubKey(m_sRegistry))
            {
                Object objShowPreview = userKey.GetValue("SHOWANNOTATIONPREVIEW");
                // First use writes the default, so later reads find a value.
                if (objShowPreview == null)
                    userKey.SetValue("SHOWANNOTATIONPREVIEW", true);
                else
                {
                    // ToString of the stored value is lowercased, so "True" and "true" both turn
                    // the preview on and every other value turns it off.
                    if (objShowPreview.ToString().ToLower().Equals("true"))
                    {
                        bShow = true;
                    }
                    else
                    {
                        bShow = false;
                    }

                }
            }

            return bShow;
        }

        /// <summary>
        /// Enter reaches here through AnnotationDlg_KeyDown as well as through the button. Order
        /// matters: validate line-group tags, write control values to properties, then, for block
        /// annotations only, rebuild the format strings before writing the attribute texts. A
        /// failed uniqueness check leaves the dialog open and changes nothing.
        /// </summary>
        private void m_btnOK_Click(object sender, EventArgs e)
		{
			// The uniqueness check reports its own problem, so returning without setting
			// DialogResult keeps the dialog open.
			if (!CheckLineGroupTagUniqueness())
				return;

			// Property values are written first, whatever the annotation type.
			UpdateFieldValueInDB();

			// DBText annotations keep their format string and text; only the properties change.
			if (!m_bDBTextAnot)
			{
				UpdateDelimiter();
				UpdateProperty();
			}
			// Setting DialogResult closes a modal form.
			DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Gathers the fields that belong to the target's line-group tag and their new values, and
        /// asks TagUtil whether that tag stays unique. Only the first row is examined, and the
        /// value control for field j is read at position j*2. Returns true when no such field
        /// exists, or when the target is neither a line nor a line group.
        /// </summary>
        private bool CheckLineGroupTagUniqueness()
        {
            StringCollection fieldNameColl = new StringCollection();
            StringCollection newValueColl = new StringCollection();

            for (int j = 0; j < this.m_PropertyNameColl.Count; j++)
            {
                string propName = this.m_PropertyNameColl[j];
                string propFullName = this.m_PropertyFullNameColl[j];

                // Only fields that form part of the line-group tag take part in the check.
                if (TagUtil.isPropertyPartOfLineGroupTag(m_targetID, propName, propFullName, m_DLManager))
                {
                    fieldNameColl.Add(propName);
                    // get new input tag field value                               
                    AnnotationUserControl ctl = ((ArrayList)m_ArrayListOfRows[0])[j * 2] as AnnotationUserControl;
                    // Values are trimmed, so surrounding spaces do not make a tag look different.
                    string strNewTagValue = ctl.ContentValue.Trim();
                    newValueColl.Add(strNewTagValue);
                }
            }

            // no need for checking if none tag field is changed
            if (fieldNameColl.Count < 1)
                return true;

            // A pipe or signal line points to its group's row id; a line group is checked through
            // its own row id.
            int rowId = -1;
            StringCollection strClasses;
            TagUtil.GetClassHierarchy(out strClasses, m_DLManager, m_DLManager.GetObjectClassname(m_targetID));
            // Membership is checked in the whole class hierarchy, so subclasses of these classes
            // also qualify.
            if (strClasses.Contains("PipeLines") || strClasses.Contains("SignalLines"))
            {
                TagUtil.getLineGroupRowId(ref rowId, m_targetID, m_DLManager);
            }
            else if ((strClasses.Contains("PipeLineGroup") || strClasses.Contains("SignalLineGroup")))
            {
                rowId = m_DLManager.FindAcPpRowId(m_targetID);
            }

            // Without a group row there is nothing to check against, so the edit is allowed.
            if (rowId == -1)
            {
                return true;
            }


            // do tag uniqueness checking and only show complain message but not 
            // adjust other Tag field in current annotation
            int iSameTagNumInDoc;
            bool bNeedAdjust;
            // The last argument asks TagUtil not to adjust other tag fields, so only the result
            // and any message matter here.
            return TagUtil.checkLineGroupTagUniqueness(rowId, fieldNameColl, newValueColl, m_DLManager,
                out iSameTagNumInDoc, out bNeedAdjust, false);
        }


        private void m_btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp("EditAnnotationDialog");
        }

        private void AnnotationDlg_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            this.m_btnHelp_Click(sender, hlpevent);
        }

        /// <summary>
        /// Loads the project's pick-list names for IsPickListName. If the PnId project part is
        /// missing or not loaded, it shows an error naming the project file when known and leaves
        /// the list as it was, so fields fall back to plain text boxes.
        /// </summary>
        private void LoadPickListNames()
        {
            Autodesk.ProcessPower.ProjectManager.Project plantProject = PlantInstance.PlantApplication.ProjectPart("PnId");
            // Both a null project and an unloaded one take the error path.
            if (plantProject == null || !plantProject.Isloaded())
            {
                string sError = string.Empty;
                if (plantProject != null)
                {
					sError = plantProject.ProjectXmlFile;
                }

				MessageBox.Show(this, string.Format(Resources.IDS_TAGGING_FAILED_TO_LOAD_PROJECT, sError),
					Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Replaces the whole list.
            m_PickListName = plantProject.GetCategoryNames(CategoryType.PickLists);
        }

        /// <summary>
        /// Fills every per-field collection from a format string in one call. All of them are
        /// passed by reference, so this class's fields hold the parsed results.
        /// </summary>
        private void parseFormatString(string strFormat)
        {
            TagUtil.ParseFormatString(strFormat, m_targetID, m_DLManager,
                ref m_PropertyNameColl, ref m_PropertyFullNameColl, ref m_FormatCharsColl, ref m_PropertyValueColl,
                ref m_DelimiterCollection, ref m_IsAutogenArray, ref m_AutogenKeyColl, ref m_IsAutogenSourceProjectArray,
                ref m_ClassOrCategory, ref m_MeSource, ref m_PropertyNewValueColl, ref m_AutogenButtonPress);
        }

		/// <summary>
		/// Fills current and new values for each parsed field from the target. When the format
		/// equals the tag style, the evaluated value is also split into tag parts. Errors while
		/// splitting are swallowed, and the values from PopulateTagFields are kept.
		/// </summary>
		private void prePopulateFields()
		{
            // Populate the fields
            TagUtil.PopulateTagFields(m_targetID, m_PropertyNameColl, m_MeSource, m_ClassOrCategory, ref m_PropertyValueColl, ref m_PropertyNewValueColl);

            // Parse it in structure
			string strTagFormat = TagUtil.GetTagFormat(m_DLManager, m_targetID);
			// Splitting only runs when there is an evaluated value, a tag format, and a current
			// format string that matches the tag style.
			try
			{
				// An empty value means there is nothing to split, which is the case for block
				// lines after a format rewrite.
				if (!string.IsNullOrEmpty(m_FormatValue))
                {
                    if (!string.IsNullOrEmpty(strTagFormat) &&
						StyleUtil.getFormatString(strTagFormat, false).Equals(m_FormatStr))
					{
						tokenizeTagString(m_FormatValue, strTagFormat);
					}
				}
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// Splits a full tag value into its parts using the parsed delimiters and names, updating
		/// the current and new value collections in place.
		/// </summary>
		private void tokenizeTagString(string strValue, string strFormatName)
		{
            TagUtil.TokenizeTagValue(strValue, strFormatName, m_DelimiterCollection, m_PropertyNameColl, m_MeSource, ref m_PropertyValueColl, ref m_PropertyNewValueColl, true);
        }


		/// <summary>
		/// Builds one row's controls from the parallel field collections. Each field gets a value
		/// control, followed by a delimiter control when a delimiter exists and the field is not
		/// the last one, so a trailing delimiter never gets a control. Each field's source, pick
		/// list, read-only state and acquisition state decide whether it gets a combo box, an
		/// editable box or an uneditable one. The row is recorded only if at least one control was
		/// made.
		/// </summary>
		private void CreateControl(string strTag, int rowIndex, bool bTag)
		{
			// Computed before the loop because it looks at field 0 and the current format string.
			bool bLeadingDelimiter = IsLeadingDelimiter();

            ArrayList controls = new ArrayList();
            int ctrlCount = 0;

			// Loops over the value collection, so the other collections must have at least as many
			// entries.
			for (int i = 0; i < this.m_PropertyValueColl.Count; i++) {
				AnnotationUserControl ctrl = new AnnotationUserControl();
				ctrl.TagFormt = strTag;
				ctrl.FormatStyle = m_FormatCharsColl[i];
				ctrl.RowIndex = rowIndex;
				ctrl.IsDelimiter = false;
                ctrl.IsBelongToTag = bTag;

                // Tag fields that are not expanded into parts, because they belong to an unrelated
                // class, are shown disabled.
                if (IsTagProperty(m_PropertyNameColl[i])
                    && !IsNeedToBreakTag(m_ClassOrCategory[i], m_PropertyNameColl[i]))
                {
                    // disable tag field
                    ctrl.Enabled = false;
                }

                // A full name of "." is treated as no property, so the control keeps no
                // PropertyFullName and UpdateFieldValueInDB skips it.
                if (!string.IsNullOrEmpty(this.m_PropertyFullNameColl[i]) 
                    && this.m_PropertyFullNameColl[i] != ".")
                {
                    // For Class and None sources the name is used as written. Other sources are
                    // prefixed, for example "Project.Name". UpdateFieldValueInDB later skips
                    // "project." and "drawing." names.
                    if (m_MeSource[i] == "Class" || m_MeSource[i] == "None")
                    {
                        ctrl.PropertyFullName = this.m_PropertyFullNameColl[i];
                    }
                    else
                    {
                        ctrl.PropertyFullName = this.m_MeSource[i] + "." + this.m_PropertyFullNameColl[i];
                    }                  
                }

                // if last MeSource value is "Project" or "Drawing", set control read only
                if (m_MeSource[i] == "Project" || 
                    m_MeSource[i] == "Drawing")
                {
                    // Project and Drawing values are shown read-only and flagged as delimiters.
                    // UpdateDelimiter still writes them as fields because they carry a
                    // PropertyFullName.
                    ctrl.IsBelongToTag = false;
                    ctrl.IsDelimiter = true;
                    ctrl.OnlyUneditableTextBoxWithLabel();
                }

				// Pick lists and display names are only looked up for Class-sourced fields; other
				// fields show their raw property name.
				bool usePickList = false;
				string pickListName = string.Empty;
                string propDisplayName = m_PropertyNameColl[i];
				if (m_MeSource[i] == "Class")
				{
					pickListName = GetPickListName(m_PropertyNameColl[i], m_ClassOrCategory[i]);
                    propDisplayName = GetPropertyDisplayName(m_PropertyNameColl[i], m_ClassOrCategory[i]);
				}

				// The column must name a pick list, and that name must be one of the project's
				// pick lists.
				if (!string.IsNullOrEmpty(pickListName))
				{
					if (IsPickListName(pickListName))
					{
						usePickList = true;
					}
				}

				// Without a pick list the control uses a text box.
				if (!usePickList)
				{
					ctrl.NotUseComboBox();
				}
				else
				{
                    // Items must be added before the combo box is initialized and given a value.
                    PopulatePickListValue(pickListName, ctrl.TypeControl);

					ctrl.InitializeComboBoxComponent();
					// An empty or whitespace value is shown as "?" in the combo box.
					if (m_PropertyValueColl[i].Trim().Equals(string.Empty))
						ctrl.SetComboxValue("?");
					else
						ctrl.SetComboxValue(m_PropertyValueColl[i]);
				}
                // An empty display name, such as a pure expression field, gets the resource
                // expression label instead.
                if (!string.IsNullOrEmpty(propDisplayName))
                {
                    ctrl.LabelText = propDisplayName + ":";
                }
                else
                {
					propDisplayName = Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_ANNOTATIONDLG_EXPRESSION;
                    ctrl.LabelText = propDisplayName;
                }
				// Format strings starting with "UNASSIGNED" are shown as their unescaped literal
				// text in a box that cannot be edited.
				if (strTag.StartsWith("UNASSIGNED", StringComparison.Ordinal))
				{
					ctrl.ContentValue = ParseEscapedText(strTag);
					ctrl.OnlyUneditableTextBox();
				}

                // Update the width of the label control
                m_tempLabel.Text = ctrl.LabelText;
                // Reads the width of m_tempLabel after setting its text. This gives the text width
                // only if that label sizes itself to its text.
                int nWidth = m_tempLabel.Width;
                if (nWidth > m_largestLabelWidth)
                    m_largestLabelWidth = nWidth;

                // Set the value based on the selection
                if (m_PropertyValueColl[i].Trim().Equals(string.Empty))
                {
                    // Empty values stay empty except in tag rows, where they show "?".
                    if (bTag)
                        ctrl.ContentValue = "?";
                }
                else
                {
                    ctrl.ContentValue = m_PropertyValueColl[i];
                }


                // Handle ReadOnly/Acquired/Acquiring 
                if (isPropertyReadOnly(i))
                {
                    // Read-only properties always get a plain, uneditable box, even when a pick
                    // list applied.
                    ctrl.OnlyUneditableTextBoxWithLabel();
                    ctrl.NotUseComboBox();
                }

                // Acquisition properties are locked according to isPropertyAcquiring.
                if (isPropertyAcquisition(i)
                    && isPropertyAcquiring(i))
                {
                    ctrl.OnlyUneditableTextBoxWithLabel();
                    ctrl.NotUseComboBox();
                }

				// With a leading delimiter, field 0 holds only that delimiter text and is not
				// editable. The bitwise & evaluates both sides, which gives the same result here
				// as &&.
				if ((i==0) & bLeadingDelimiter)
				{
                    ctrl.OnlyUneditableTextBoxWithLabel();
				}

                // Added both to this row's list and to the current-row list that
                // ResetValueForReducer walks.
                controls.Add(ctrl);
                m_UserContrlOnSameRow.Add(ctrl);
                ctrlCount++;

                // Both limits are needed: no delimiter control after the last field, and no read
                // past the delimiter collection.
                if (i < m_DelimiterCollection.Count && i < m_PropertyValueColl.Count - 1)
                {
                    AnnotationUserControl ctrl2 = new AnnotationUserControl();

                    ctrl2.TagFormt = strTag;
                    ctrl2.RowIndex = rowIndex;
                    ctrl2.IsDelimiter = true;
                    ctrl2.IsBelongToTag = bTag;

                    // ctrlCount was already incremented for the value control, so it is never 0
                    // here; in practice only tag rows get an uneditable delimiter box.
                    if (ctrlCount == 0 | bTag)
                    {
                        ctrl2.OnlyUneditableTextBox();
                    }
                    else
                    {
                        ctrl2.OnlyEditableTextBox();
                    }

                    // Tag delimiters are shown raw. Other delimiters are unescaped, so "\(" shows
                    // as "(", and UpdateDelimiter escapes them again on OK.
                    if (bTag)
                    {
                        ctrl2.ContentValue = m_DelimiterCollection[i];
                    }
                    else
                    {
                        ctrl2.ContentValue = ParseEscapedText(m_DelimiterCollection[i]);
                    }

                    // Only non-tag rows show a "Delimiter:" label above the delimiter box.
                    if (!bTag)
                    {
                        ctrl2.LabelText = "Delimiter:";
                        ctrl2.VisibleLabel();
                    }
                    else
                    {
                        // In tag rows an empty delimiter after a Project or Drawing field gets no
                        // control. This leaves two value controls next to each other in that row.
                        if (ctrl2.ContentValue == "" &&
                            (m_MeSource[i] == "Project" || m_MeSource[i] == "Drawing"))
                            continue;
                    }


                    controls.Add(ctrl2);
                    m_UserContrlOnSameRow.Add(ctrl2);
                    ctrlCount++;
                }
            }

            // Rows are appended in call order, while the leading-delimiter flag is inserted at the
            // row index.
            if (controls.Count > 0)
            {
                this.m_ArrayListOfRows.Add(controls);
                // GetValueFromRowControls and UpdateDelimiter read this flag by row index.
                this.m_leadingDelimiterFlagList.Insert(rowIndex, bLeadingDelimiter);
            }
        }

        /// <summary>
        /// Resolves the field's owning class (the target's own class for "TargetObject") and asks
        /// the tag utilities whether that property is read-only.
        /// </summary>
        private bool isPropertyReadOnly(int iIndex)
        {
            string strPropName = this.m_PropertyNameColl[iIndex];
            string strClassOfProptName = getPropertyClassName(iIndex);

            return PnPTagGUIUtil.isPropertyReadOnly(strPropName, strClassOfProptName, m_DLManager);
        }

        /// <summary>
        /// Whether the property is one that may be acquired from another object, judged by property
        /// name and owning class.
        /// </summary>
        private bool isPropertyAcquisition(int iIndex)
        {
            string strPropName = this.m_PropertyNameColl[iIndex];
            string strClassOfProptName = getPropertyClassName(iIndex);

            return TagUtil.isPropertyAcquisition(strPropName, strClassOfProptName);
        }

        /// <summary>
        /// Finds the object that owns the property (the target or a related object, through its row
        /// id), reads the property's acquisition status, and returns a flag from the Acquiring bit.
        /// CreateControl locks an acquisition field when this returns true.
        /// </summary>
        private bool isPropertyAcquiring(int iIndex)
        {
            string strPropName = this.m_PropertyNameColl[iIndex];
            string strContainerClass = m_DLManager.GetObjectClassname(m_targetID);
            string strClassOfProptName = getPropertyClassName(iIndex);
            int iRowId = m_DLManager.FindAcPpRowId(m_targetID);
            int ownerRowId = TagUtil.getPropertyOwnerRowId(strContainerClass, strClassOfProptName, iRowId, m_DLManager);
            AcquisitionStatus? status = TagUtil.getPropertyAcquisitionStatus(ownerRowId, strPropName, m_DLManager);

            // The status is nullable; a null status makes the comparison false, so the method
            // returns true.
            if ((status & AcquisitionStatus.Acquiring) > 0)
                return false;
            
            return true;          
        }

        /// <summary>
        /// "TargetObject" is replaced by the annotated object's class. Any other entry is already a
        /// class name and is returned unchanged.
        /// </summary>
        private string getPropertyClassName(int iIndex)
        {
            string strClassOfProptName = string.Empty;
            // get the property class name
            if (m_ClassOrCategory[iIndex] == "TargetObject")
            {
                strClassOfProptName = m_DLManager.GetObjectClassname(m_targetID);
            }
            else
                strClassOfProptName = m_ClassOrCategory[iIndex];

            return strClassOfProptName;
        }


        /// <summary>
        /// Checks whether the style name equals one of five built-in reducer style names. Each
        /// built-in name is first replaced by its localized form when the project string table has
        /// one, so a localized style label still matches.
        /// </summary>
        private bool isDefaultAnnotationStyleForReducer(string styleName)
        {
            StringCollection strColl = new StringCollection();

            strColl.Add("Flow Based Reducer Style");
            strColl.Add("Large By Small Reducer Style");
            strColl.Add("Adjacent Pipe Reducer Style");
            strColl.Add("Fixed Reducer Style");
            strColl.Add("Adjacent Pipe Reducer ISO Style");

            // Without a current project or string table, the English names are compared as they
            // are.
            PlantProject plantProj = PlantInstance.PlantApplication.CurrentProject;
            AppStringTableReader stringReader = plantProj != null ? plantProj.GetStringTableReader() : null;
            if (stringReader != null)
            {
                for (int j = 0; j < strColl.Count; j++)
                {
                    string strText = string.Empty;
                    stringReader.FindLocalizedString(AppStringTableReader.StringTableType.AnnotationStyle,
                                                     strColl[j],
                                                     ref strText);
                    if (!string.IsNullOrEmpty(strText))
                    {
                        strColl[j] = strText;
                    }
                }
            }

            // Exact, case-sensitive comparison.
            if (strColl.Contains(styleName))
                return true;
           
            return false;
        }


        /// <summary>
        /// For a default reducer style, fills the row's two value fields with the Size of the two
        /// pipes joined to the reducer and remembers which pipe feeds which field. The style picks
        /// the order. Returns false, leaving the fields unchanged, unless both pipes are found.
        /// </summary>
        private bool ResetValueForReducer()
        {
            PpObjectId ownerId = m_DLManager.MakeAcPpObjectId(m_targetID);

            // Pipes come from the two line-asset relationships. When there are several, the first
            // id of each result is used.
            PpObjectIdArray objIds1 = m_DLManager.GetRelatedAcPpObjectIds("LineEndAsset", "Asset", ownerId, "Line");
            PpObjectIdArray objIds2 = m_DLManager.GetRelatedAcPpObjectIds("LineStartAsset", "Asset", ownerId, "Line");

            ObjectId firstPipeId = ObjectId.Null;
            ObjectId secondPipeId = ObjectId.Null;
            // A missing relationship leaves the id null, and that makes the method return false
            // below.
            if (objIds1.Count > 0)
                firstPipeId = m_DLManager.MakeAcDbObjectId(objIds1.First.Value);
            if (objIds2.Count > 0)
                secondPipeId = m_DLManager.MakeAcDbObjectId(objIds2.First.Value);

            if (firstPipeId == ObjectId.Null || firstPipeId.IsNull
                || secondPipeId == ObjectId.Null || secondPipeId.IsNull)
                return false;
			
            FormatToolsUtil tool = new FormatToolsUtil();

            string strFirstPipeValue = string.Empty;
            string strSecondPipeValue = string.Empty;

            double dFirstPipeValue = -1;
            double dSecondPipeValue = -1;
            StringCollection strPropertyNames = new StringCollection();
            StringCollection strValues = new StringCollection();

            // Only the Size property is read. A size containing a double quote or a slash is
            // parsed as feet and inches, and anything else as a plain number.
            strPropertyNames.Add("Size");
            strValues = m_DLManager.GetProperties(firstPipeId, strPropertyNames, true);
            if (strValues.Count > 0)
            {
                strFirstPipeValue = strValues[0];

                // A slash without a quote gets a closing quote, so "1/2" becomes 1/2" before it is
                // converted as inches.
                int firstQuate = strFirstPipeValue.IndexOf('"');
                int firstSlash = strFirstPipeValue.IndexOf('/');

                // Values with a quote or a slash go through the feet-and-inches converter.
                bool bHasFraction = firstQuate != -1 || firstSlash != -1;
                if (bHasFraction)
                {
                    if (firstQuate == -1)
                    {
                        strFirstPipeValue += "\"";
                    }
                }

                if (bHasFraction)
                {
                    dFirstPipeValue = tool.ConvertFeetAndInchesToValue(strFirstPipeValue, true);
                }
                else
                {
                    // A non-numeric plain size yields 0 from TryParse. The initial -1 remains only
                    // when no Size value is returned.
                    double.TryParse(strFirstPipeValue, out dFirstPipeValue);
                }

            }

            // The second pipe is parsed the same way.
            strValues.Clear();
            strValues = m_DLManager.GetProperties(secondPipeId, strPropertyNames, true);

            if (strValues.Count > 0)
            {
                strSecondPipeValue = strValues[0];

                int firstQuate = strSecondPipeValue.IndexOf('"');
                int firstSlash = strSecondPipeValue.IndexOf('/');

                bool bHasFraction = firstQuate != -1 || firstSlash != -1;
                if (bHasFraction)
                {
                    if (firstQuate == -1)
                    {
                        strSecondPipeValue += "\"";
                    }
                }

                if (bHasFraction)
                {
                    dSecondPipeValue = tool.ConvertFeetAndInchesToValue(strSecondPipeValue, true);
                }
                else
                {
                    double.TryParse(strSecondPipeValue, out dSecondPipeValue);
                }
            }

            // The same five names are localized again here so the branch below can tell the styles
            // apart by index.
            string strStyleName = m_labelStyleName.Text;
            StringCollection strColl = new StringCollection();
            strColl.Add("Flow Based Reducer Style");
            strColl.Add("Large By Small Reducer Style");
            strColl.Add("Adjacent Pipe Reducer Style");
            strColl.Add("Fixed Reducer Style");
            strColl.Add("Adjacent Pipe Reducer ISO Style");

            PlantProject plantProj = PlantInstance.PlantApplication.CurrentProject;
            AppStringTableReader stringReader = plantProj != null ? plantProj.GetStringTableReader() : null;
            if (stringReader != null)
            {
                for (int j = 0; j < strColl.Count; j++)
                {
                    string strText = string.Empty;
                    stringReader.FindLocalizedString(AppStringTableReader.StringTableType.AnnotationStyle,
                                                     strColl[j],
                                                     ref strText);
                    if (!string.IsNullOrEmpty(strText))
                    {
                        strColl[j] = strText;
                    }
                }
            }


            string strValueOfField1;
            string strValueOfField2;
            // Index 0 keeps the fetched order. Index 1 puts the larger numeric size first, and a
            // tie puts the second pipe first. Indexes 2 and 4 put the pipe that lies further left
            // first. Any other style keeps the fetched order.
            if (strStyleName.Equals(strColl[0]))
            {
                m_firstPipeId = firstPipeId;
                strValueOfField1 = strFirstPipeValue;
                m_secondPipeId = secondPipeId;
                strValueOfField2 = strSecondPipeValue;
            }
            else if (strStyleName.Equals(strColl[1]))
            {
                // Compares the parsed numbers, not the strings, so 10 ranks above 8.
                if (dFirstPipeValue > dSecondPipeValue)
                {

					m_firstPipeId = firstPipeId;
                    strValueOfField1 = strFirstPipeValue;
                    m_secondPipeId = secondPipeId;
                   strValueOfField2 = strSecondPipeValue;
                }
                else
                {
					m_firstPipeId = secondPipeId;
                    strValueOfField1 = strSecondPipeValue;
                    m_secondPipeId = firstPipeId;
                 strValueOfField2 = strFirstPipeValue;
                }

            }
            else if (strStyleName.Equals(strColl[2]) || strStyleName.Equals(strColl[4]))
            {
                // Reads the two pipes' geometry to order them left to right.
                using (Transaction trans = m_currentDb.TransactionManager.StartTransaction())
                {
                    LineSegment ls1 = trans.GetObject(firstPipeId, OpenMode.ForRead) as LineSegment;
                    LineSegment ls2 = trans.GetObject(secondPipeId, OpenMode.ForRead) as LineSegment;

                    // If the first pipe ends left of where the second starts, it goes first;
                    // otherwise the order is swapped.
                    if (ls1.EndPoint.X < ls2.StartPoint.X)
                    {
						m_firstPipeId = firstPipeId;
                        strValueOfField1 = strFirstPipeValue;
                        m_secondPipeId = secondPipeId;
                        strValueOfField2 = strSecondPipeValue;
                    }
                    else
                    {
						m_firstPipeId = secondPipeId;
                        strValueOfField1 = strSecondPipeValue;
                        m_secondPipeId = firstPipeId;
                        strValueOfField2 = strFirstPipeValue;
                    }

                    trans.Commit();
                }
            }
            else
            {
				m_firstPipeId = firstPipeId;
                strValueOfField1 = strFirstPipeValue;
                m_secondPipeId = secondPipeId;
                strValueOfField2 = strSecondPipeValue;
            }


            // The first value control gets field 1; every later value control, not only the
            // second, gets field 2. Delimiter controls are skipped.
            bool bFirstEdit = true;
            for (int j = 0; j < m_UserContrlOnSameRow.Count; j++)
            {
                AnnotationUserControl edit = (AnnotationUserControl)m_UserContrlOnSameRow[j];

                // Both the text and the combo box are set, so the value appears whichever control
                // is visible.
                if (!edit.IsDelimiter)
                {
                    if (bFirstEdit)
                    {
                        edit.ContentValue = strValueOfField1;
                        edit.SetComboxValue(strValueOfField1);
                        bFirstEdit = false;
                    }
                    else
                    {
                        edit.ContentValue = strValueOfField2;
                        edit.SetComboxValue(strValueOfField2);
                    }
                }



            }

            return true;
        }

		/// <summary>
		/// Puts the preview control in the placeholder label's place and size, hides the label,
		/// creates the temporary copy at m_ExtMax and draws it. Must run after m_currentDb and
		/// m_bDBTextAnot are set.
		/// </summary>
		private void CreatPreviewCtlAndShowPreview()
        {
            // add preview control
            m_PreviewCtrl = new GSPreviewCtrlA();
            // The preview takes the label's bounds inside the preview panel.
            m_PreviewCtrl.Location = m_previewLabel.Location;
            m_PreviewCtrl.Size = m_previewLabel.Size;
            m_PreviewCtrl.TabStop = false;
            m_PreviewCtrl.Visible = true;
            m_previewLabel.Visible = false;

            // The preview draws from the active document and the captured database.
            Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            m_PreviewCtrl.Init(mdiActiveDocument, m_currentDb, true);

            this.m_panelPreview.Controls.Add(m_PreviewCtrl);



            // The extents are read once here; later preview copies reuse the same point.
            ComputeMaxExtPoint();

            if (!m_bDBTextAnot)
            {
                // The copy matches the annotation kind, so OnAttributFieldChanged can update it
                // the same way.
                m_tempAnnotationId = CreateTempBlockRefAnnotation(m_annotationID, m_ExtMax);
            }
            else
            {
                m_tempAnnotationId = CreateTempDBTextAnnotation(m_annotationID, m_ExtMax);
            }

            // draw preview
            ShowPreview(m_tempAnnotationId);
        }


        /// <summary>
        /// Sizes the form and places every control in the edit panel. Width: if the widest label
        /// exceeds the average column width, the panel is widened to fit that label in every
        /// column, and the form grows up to MAXDLGWIDTH, scrolling beyond that. Height: a row of
        /// ANNOUSERCTRLWIDTH per line plus SIDEBLANKWIDTH, capped at MAXDLGHEIGHT. Returns false
        /// when no row has any control.
        /// </summary>
        private bool AddControlToEditPanel()
        {
            // calculate out display position
            // Find the max amount of column in one row
            int iMaxColumnNum = 0;
            int iRowNumber = m_ArrayListOfRows.Count;
            for (int j = 0; j < iRowNumber; j++)
            {
                int iNum = ((ArrayList)this.m_ArrayListOfRows[j]).Count;
                if (iNum > iMaxColumnNum)
                    iMaxColumnNum = iNum;
            }
            // Every row being empty leaves nothing to lay out.
            if (iMaxColumnNum == 0)
                return false;

            int iExtendX = 0, iExtendY = 0;


            // Panel width split evenly across the widest row with 3-pixel gaps. For example, a
            // 400-pixel panel with 3 columns gives (400-6)/3 = 131.
            int avgCtlWidth = (m_EditPanel.Width - (iMaxColumnNum - 1) * BLANKWIDTHBETTWOCTRL) / iMaxColumnNum;
            m_neededPanelWidth = m_EditPanel.Width;
            m_neededPanelHeight = m_EditPanel.Height;

            // Example: 3 columns and a 150-pixel widest label need 2*(150+3)+150 = 456 pixels of
            // panel.
            if (m_largestLabelWidth > avgCtlWidth)
            {
                m_neededPanelWidth = (iMaxColumnNum - 1) * (m_largestLabelWidth + BLANKWIDTHBETTWOCTRL)
                            + m_largestLabelWidth;

                // The form grows by the panel's shortfall, measured from INITDLGWIDTH. With a
                // 340-pixel panel and 456 needed, that gives 600-340+456 = 716.
                int neededDlgWidth = INITDLGWIDTH - m_EditPanel.Width + m_neededPanelWidth;

                // Below the cap the form simply widens. At the cap the form stays at the cap, and
                // the panel scrolls horizontally over the full needed width.
                if (neededDlgWidth < MAXDLGWIDTH)
                {
                    this.Width = neededDlgWidth;
                }
                else
                {
                    this.Width = MAXDLGWIDTH;

                    iExtendX = m_neededPanelWidth;
                    this.m_EditPanel.AutoScroll = true;
                    this.m_EditPanel.AutoScrollMinSize = new Size(iExtendX, iExtendY);
                }

                // The current size becomes the minimum, so the user cannot shrink the form below
                // what the rows need.
                this.MinimumSize = this.Size;
            }

			// Height needed for all rows. For example, 3 rows at 100% DPI need 15 + 53*3 = 174
			// pixels.
			int iTemp = SIDEBLANKWIDTH + ANNOUSERCTRLWIDTH * iRowNumber;
            if (iTemp > m_EditPanel.Height)
            {
                m_neededPanelHeight = iTemp;

				// The form grows by the panel's shortfall in height.
				int neededDlgHeight = this.Height - m_EditPanel.Height + m_neededPanelHeight;
                
                // At or below the cap the form grows. Above it the form height is set to the cap,
                // and the panel scrolls vertically, keeping any horizontal scroll extent already
                // set.
                if (neededDlgHeight <= MAXDLGHEIGHT)
                {
                    this.Height = neededDlgHeight;
                }
                else
                {
                    this.Height = MAXDLGHEIGHT;
                    iExtendY = m_neededPanelHeight;
                    this.m_EditPanel.AutoScroll = true;
                    this.m_EditPanel.AutoScrollMinSize = new Size(iExtendX, iExtendY);
                }

                this.MinimumSize = this.Size;
            }
            

            // add controll
            for (int j = 0; j < iRowNumber; j++)
            {
                // In an alternating layout, with one delimiter between value controls, this count
                // is half of the controls beyond the first.
                ArrayList ctrlColl = (ArrayList)this.m_ArrayListOfRows[j];
				int iControlNum = ctrlColl.Count;
				// delimiter control's number
				int iDelimierNum = (iControlNum - 1) / 2;

                // A single control takes the full width.
                int iCtlWidth = m_neededPanelWidth;
                int iLastCtlWidth = m_neededPanelWidth;
                // Tag row 0 gives each delimiter a fixed 20-pixel slot and splits the rest among
                // the other controls. Other rows split evenly with 3-pixel gaps. In both cases the
                // last control absorbs the remainder.
                if (iControlNum > 1) {
					if (m_bContainTag && j == 0)
					{

						// Example: 5 controls, 2 delimiters and 460 pixels give (460-40)/3 = 140
						// each, and the last one also gets 460-40-280 = 140.
						iCtlWidth = (m_neededPanelWidth - iDelimierNum * 20) / (iControlNum - iDelimierNum);
						iLastCtlWidth = m_neededPanelWidth - iDelimierNum * 20 - iCtlWidth * (iControlNum - iDelimierNum - 1);
					}
					else
					{
						// Example: 400 pixels and 3 controls give 131 each, and the last gets
						// 400-134*2 = 132.
						iCtlWidth = (m_neededPanelWidth - (iControlNum - 1) * BLANKWIDTHBETTWOCTRL) / iControlNum;
						iLastCtlWidth = m_neededPanelWidth - (iCtlWidth + BLANKWIDTHBETTWOCTRL) * (iControlNum - 1);
					}
				}

				// Controls are added to the panel before they are sized and positioned, and each
				// one is subscribed to FieldChanged so edits refresh the preview.
				for (int z = 0; z < iControlNum; z++) {
					AnnotationUserControl ctl = ctrlColl[z] as AnnotationUserControl;

					m_EditPanel.Controls.Add(ctl);

					// Tag delimiters in row 0 are shrunk to 10 pixels inside their 20-pixel slot.
					if (m_bContainTag && j == 0 && ctl.IsDelimiter && ctl.IsBelongToTag)
					{
						ctl.ResizeWidth(10);
					}
					else if (iControlNum - 1 == z)
					{
						ctl.ResizeWidth(iLastCtlWidth);
					}
					else
					{
						ctl.ResizeWidth(iCtlWidth);
					}

					// Anchored top-left, so AnnotationDlg_Resize and UpDateEditPanel position the
					// controls themselves.
					ctl.Anchor = AnchorStyles.Top | AnchorStyles.Left;

					if (m_bContainTag && j == 0)
					{

						// Tag row 0 places pairs. An even z starts a pair at (z/2)*(w+20), and an
						// odd z sits w+5 to the right. With w = 140, z = 0..4 land at 0, 145, 160,
						// 305 and 320.
						ctl.Location = new Point(z / 2 * (iCtlWidth + 20) + (z % 2 * (iCtlWidth + 5)),
							 SIDEBLANKWIDTH + ANNOUSERCTRLWIDTH * j);
					}
					else
					{
						// Other rows place controls at equal steps of width plus the 3-pixel gap.
						// Each row is ANNOUSERCTRLWIDTH below the previous one.
						ctl.Location = new Point(z * (iCtlWidth + BLANKWIDTHBETTWOCTRL),
							SIDEBLANKWIDTH + ANNOUSERCTRLWIDTH * j);

					}

					((AnnotationUserControl)ctrlColl[z]).FieldChanged +=
						new AnnotationUserControl.FieldChangedEventHandler(this.OnAttributFieldChanged);
					((AnnotationUserControl)ctrlColl[z]).FieldChangedAdded = true;
				}
            }
            
            // Every row was placed.
            return true;
			}

        /// <summary>
        /// Returns the pickListName column attribute of the property's class, resolving
        /// "TargetObject" to the target's class. Missing inputs, database, table or column, and any
        /// exception, give an empty string, which means no pick list.
        /// </summary>
        private string GetPickListName(string strPropName, string strClassName)
        {
            try
            {
                if (m_DLManager == null || string.IsNullOrEmpty(strClassName) || string.IsNullOrEmpty(strPropName))
                {
                    return string.Empty;
                }

                // Compared case-insensitively, as in IsNeedToBreakTag.
                if (string.Compare(strClassName, "TargetObject", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strClassName = m_DLManager.GetObjectClassname(m_targetID);
                }

                PnPDatabase pnpDb = m_DLManager.GetPnPDatabase();
                if (pnpDb == null)
                {
                    return string.Empty;
                }

                PnPTable pnpTable = pnpDb.Tables[strClassName];
                if (pnpTable == null)
                {
                    return string.Empty;
                }

                if (!pnpTable.AllColumns.Contains(strPropName))
                {
                    return string.Empty;
                }

                // The attribute value is returned as is; IsPickListName later checks it against
                // the project's lists.
                return pnpTable.GetColumnAttribute(strPropName, "pickListName");
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Given the class name and property name, get the display name
        /// if the class name or property name is invalid, the function does not fail. 
        /// 
        /// </summary>
        /// <param name="strPropName"></param>
        /// <param name="strClassName"></param>
        /// <returns></returns>
        private string GetPropertyDisplayName(string strPropName, string strClassName)
        {
            // Falls back step by step: the project string table's localized name, then the
            // column's DISPLAYNAME attribute, then the column name. Any failure before that point
            // returns the raw property name.
            string displayName = strPropName;
            
            Autodesk.ProcessPower 
                    .ProjectManager
                    .Project plantProject 
                    = PlantInstance.PlantApplication.ProjectPart("PnId");

            // Property-name entries are looked up by table name and column name.
            AppStringTableReader.StringTableType stringType = AppStringTableReader.StringTableType.PropertyName;

            try
            {
                if (m_DLManager == null || string.IsNullOrEmpty(strClassName) || string.IsNullOrEmpty(strPropName))
                {
                    return displayName;

                }

                if (string.Compare(strClassName, "TargetObject", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strClassName = m_DLManager.GetObjectClassname(m_targetID);
                }

                PnPDatabase pnpDb = m_DLManager.GetPnPDatabase();
                if (pnpDb == null)
                {
                    return displayName;
                }

                PnPTable pnpTable = pnpDb.Tables[strClassName];
                if (pnpTable == null)
                {
                    return displayName;

                }

                PnPColumn pnpColumn = null;
                if (pnpTable.AllColumns.Contains(strPropName))
                {
                    pnpColumn = pnpTable.AllColumns[strPropName];
                }

                if (pnpColumn == null)
                {
                    return displayName;
                }

                string sLocalizedName = string.Empty;
                
                // A missing project part skips localization and goes straight to the DISPLAYNAME
                // attribute.
                if (plantProject != null
                    && plantProject.OwnerPlantProject.GetStringTableReader()
                            .FindLocalizedString(stringType,
                                                 pnpTable.Name,
                                                 pnpColumn.Name,
                                                 ref sLocalizedName))
                {
                    displayName = sLocalizedName;
                }
                else
                {
                    // Used when no localized string was found.
                    displayName = pnpTable.GetColumnAttribute(pnpColumn.Name, "DISPLAYNAME");
                }

                // An empty display attribute falls back to the column's own name.
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = pnpColumn.Name;
                }

                return displayName;
            }
            catch (Exception)
            {
            }

            return displayName;
        }
        

		/// <summary>
		/// Exact, case-sensitive match against the names loaded by LoadPickListNames. The list
		/// stays empty when the project failed to load.
		/// </summary>
		private bool IsPickListName(string tagName)
		{
            return m_PickListName.Contains(tagName);
		}

		/// <summary>
		/// Resets all per-line parse state before the next format line. It does not touch
		/// m_ArrayListOfRows or the leading-delimiter flags, which collect all rows.
		/// </summary>
		private void FormatInfoClear()
		{
			m_PropertyNewValueColl.Clear();
			m_PropertyFullNameColl.Clear();
			m_PropertyNameColl.Clear();
			m_PropertyValueColl.Clear();
			m_AutogenKeyColl.Clear();
			m_FormatCharsColl.Clear();
			m_ClassOrCategory.Clear();
			m_MeSource.Clear();

			m_DelimiterCollection.Clear();
			m_AutogenButtonPress.Clear();
			m_IsAutogenArray.Clear();
			m_IsAutogenSourceProjectArray.Clear();

			m_FormatStr = string.Empty;
			m_FormatValue = string.Empty;

			// The current-row list is reset too, so row-level helpers only see the line being
			// built.
			m_UserContrlOnSameRow.Clear();
		}

        /// <summary>
        /// Fills a combo box with the pick list's entries as key/value items. If the project is not
        /// loaded, it reports the same error as LoadPickListNames and adds nothing.
        /// </summary>
        private void PopulatePickListValue(string listName, DescriptionComboBox cbControl)
        {
            Autodesk.ProcessPower.ProjectManager.Project plantProject = PlantInstance.PlantApplication.ProjectPart("PnId");
            if (plantProject == null || !plantProject.Isloaded())
            {
                string sError = string.Empty;
                if (plantProject != null)
                {
                    sError = plantProject.ProjectXmlFile;
                }

				MessageBox.Show(this, string.Format(Resources.IDS_TAGGING_FAILED_TO_LOAD_PROJECT, sError),
					Resources.IDS_CHECKDWG_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Each catalog entry becomes one item, in catalog order.
            Catalog catalog = plantProject.GetCategoryDetails(CategoryType.PickLists, listName);
            foreach (KeyValuePair<string, string> entry in catalog)
            {
                DescriptionComboBoxItem item = new DescriptionComboBoxItem(entry.Key, entry.Value);
                cbControl.Items.Add(item);
            }
        }

        /// <summary>
        /// Reads the annotation's style name and replaces it with its localized form when one
        /// exists. Any failure, such as the style object not being an AnnotationStyle, leaves the
        /// label unchanged.
        /// </summary>
        private void ShowAnnotationStyleName()
        {
            try
            {
                string styleName = string.Empty;
                ObjectId styleId = new PnIDAnnotation(m_annotationID).StyleId;
                using (Transaction tr = m_currentDb.TransactionManager.StartTransaction())
                {
                    // The name is copied into a local before the transaction ends.
                    styleName = (tr.GetObject(styleId, OpenMode.ForRead) as AnnotationStyle).Name;
                    // Read-only access, so the transaction is aborted instead of committed.
                    tr.Abort();
                }

                PlantProject plantProj = PlantInstance.PlantApplication.CurrentProject;
                AppStringTableReader stringReader = plantProj != null ? plantProj.GetStringTableReader() : null;
                if (!string.IsNullOrEmpty(styleName) && stringReader != null)
                {
                    string strText = string.Empty;
                    // The localized text is used only when the lookup succeeds and returns a
                    // non-empty string.
                    if (stringReader.FindLocalizedString(AppStringTableReader.StringTableType.AnnotationStyle,
                                                        styleName, ref strText) && 
                                                        !string.IsNullOrEmpty(strText))
                    {
                        styleName = strText;
                    }
                }
                this.m_labelStyleName.Text = styleName;
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Appends a new DBText to model space at the given point, carrying only the source's text
        /// string; other text properties keep their defaults. Returns the new id.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.ObjectId CreateTempDBTextAnnotation(ObjectId annotationId, Point3d position)
        {
            ObjectId tempAnnotationId = ObjectId.Null;
            using (Transaction trans = m_currentDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(m_currentDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr =
                    trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                // The source must be a DBText; the dialog only calls this after deciding that the
                // annotation is DBText.
                DBText oriAnnotation = trans.GetObject(annotationId, OpenMode.ForRead, false) as DBText;

                // The preview copy is a plain DBText with no link to data.
                DBText dbText = new DBText();
                dbText.Position = new Point3d(position.X, position.Y, position.Z);
                dbText.TextString = oriAnnotation.TextString;

                tempAnnotationId = btr.AppendEntity(dbText);
                trans.AddNewlyCreatedDBObject(dbText, true);

                trans.Commit();
            }
            return tempAnnotationId;
        }

        /// <summary>
        /// Appends a new reference to the source's block definition at the given point, with one
        /// attribute per attribute definition. Attribute texts are copied from the source by
        /// position. Returns ObjectId.Null if no definition is found.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.ObjectId CreateTempBlockRefAnnotation(ObjectId annotationId, Point3d position)
        {
            ObjectId tempAnnotationId = ObjectId.Null;
            using (Transaction trans = m_currentDb.TransactionManager.StartTransaction())
            {
                using (BlockTable bt = trans.GetObject(m_currentDb.BlockTableId, OpenMode.ForRead) as BlockTable)
                {
					using (BlockReference oriAnnotation = trans.GetObject(annotationId, OpenMode.ForRead, false) as BlockReference)
                    {
                        // Attribute texts are collected in collection order, because they are
                        // matched to the definitions by index below.
                        ArrayList arrStr = new ArrayList();
                        foreach (ObjectId attId in oriAnnotation.AttributeCollection)
                        {
							using (DBObject dbObj = trans.GetObject(attId, OpenMode.ForRead, false))
							{
								if (dbObj != null && dbObj is AttributeReference)
								{
									AttributeReference attRef = dbObj as AttributeReference;
									arrStr.Add(attRef.TextString);
								}
							}
                        }

                        // For a dynamic block, the base definition is used rather than the
                        // anonymous one.
                        ObjectId blockDefId = ObjectId.Null;
                        if (oriAnnotation.IsDynamicBlock)
                        {
                            blockDefId = oriAnnotation.DynamicBlockTableRecord;
                        }
                        else
                        {
                            blockDefId = oriAnnotation.BlockTableRecord;
                        }
                        // Without a definition no entity is made, but the transaction still
                        // commits.
                        if (blockDefId != ObjectId.Null)
                        {
							using (BlockReference bref = new BlockReference(position, blockDefId))
							{
								using (BlockTableRecord btr =
									trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord)
								{
									tempAnnotationId = btr.AppendEntity(bref);
								}

								trans.AddNewlyCreatedDBObject(bref, true);

								// Walks the definition's entities in order. The n-th attribute
								// definition receives the n-th collected text; extra definitions
								// keep their default text.
								using (BlockTableRecord btrOld = trans.GetObject(blockDefId, OpenMode.ForRead, false) as BlockTableRecord)
								{
									int iIndex = 0;
									foreach (ObjectId id in btrOld)
									{
										using (DBObject dbObj = trans.GetObject(id, OpenMode.ForRead, false))
										{
											if (dbObj != null && dbObj is AttributeDefinition)
											{
												AttributeDefinition attDef = dbObj as AttributeDefinition;

												AttributeReference attRef = new AttributeReference();
												attRef.SetAttributeFromBlock(attDef, bref.BlockTransform);
												// Fewer source attributes than definitions leave the
												// later ones with the definition's text.
												if (iIndex < arrStr.Count)
													attRef.TextString = (string)arrStr[iIndex];
												bref.AttributeCollection.AppendAttribute(attRef);
												trans.AddNewlyCreatedDBObject(attRef, true);
												iIndex++;
											}
										}
									}
								}
							}
                        }
                    }
                }
                // The reference and its attributes are committed together.
                trans.Commit();
            }

            return tempAnnotationId;
        }

        /// <summary>
        /// Erases the temporary preview entity. A null id does nothing, and errors, for example
        /// when it is already erased, are swallowed.
        /// </summary>
        private void DeleteTempAnnotation(ObjectId tempAnnotationId)
        {
            // ObjectId.Null means no temporary copy was made.
            if (tempAnnotationId == ObjectId.Null) {
                return;
            }

            try
            {
                using (Transaction trans = m_currentDb.TransactionManager.StartTransaction())
                {
					DBObject tempObj = trans.GetObject(tempAnnotationId, OpenMode.ForWrite, false);
					tempObj.Erase();
					trans.Commit();
				}
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws the given entity in the preview control; the other arguments keep the default
        /// display options.
        /// </summary>
        private void ShowPreview(ObjectId objId)
        {
            m_PreviewCtrl.ShowPreview(objId, false, false, false, null, null);
        }

        /// <summary>
        /// Builds a row's display text by walking its controls from right to left. Trailing
        /// delimiters are dropped. Empty values in the middle get the resource placeholder, and
        /// when hiding is on, empty trailing values are dropped too. An empty first field on a
        /// leading-delimiter row adds nothing. Example with controls [A, "-", ""]: hiding on gives
        /// "A"; hiding off gives "A-" followed by the placeholder.
        /// </summary>
        private string GetValueFromRowControls(int rowIndex, bool bHideEmptyValue)
        {
            if (rowIndex == -1)
                return string.Empty;


            // controlGrid contains one row of annotation text, delimiter included
            ArrayList controlGrid = (this.m_ArrayListOfRows[rowIndex] as ArrayList);
            // Text is built by inserting at the front, because the loop runs backwards.
            string result = string.Empty;
            int count = controlGrid.Count;
            // index marks the current trailing position. Each skipped trailing item moves it one
            // step left, so the next item to the left can be trailing too.
            int index = count - 1;
            for (int columnIndex = controlGrid.Count - 1; columnIndex >= 0; columnIndex--)
            {
                AnnotationUserControl ctrlItem = (controlGrid[columnIndex] as AnnotationUserControl);
                if (ctrlItem == null)
                    continue;

                // A delimiter at the trailing position is dropped; any other delimiter is kept.
                if (ctrlItem.IsDelimiter)
                {
                    if (columnIndex == index)
                    {
                        index--;
                    }
                    else
                    {
                        result = result.Insert(0, ctrlItem.FormattedValue);
                    }
                }
                else if (string.IsNullOrEmpty(ctrlItem.FormattedValue))
                {
                    // An empty field 0 on a leading-delimiter row is neither shown nor replaced by
                    // the placeholder.
                    if (columnIndex > 0 || !m_leadingDelimiterFlagList[rowIndex])
                    {
                        // Only empty values that are still trailing are hidden.
                        if (bHideEmptyValue && columnIndex == index)
                        {
                            index--;
                        }
                        else
                        {
                            // An empty value before the trailing part gets the placeholder, so the
                            // delimiters around it keep their places.
                            result = result.Insert(0, Properties.Resources.IDS_ANNOTATION_EMPTY_VALUE);
                        }
                    }

                }
                else
                {
                    result = result.Insert(0, ctrlItem.FormattedValue);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs on every field edit. It rebuilds the edited row's text and writes it into the
        /// temporary copy, either into the attributes whose line matches the control's format
        /// string or into the DBText. It then makes a fresh copy from the updated one, erases the
        /// old one and previews the new one. Before the preview copy exists it does nothing.
        /// </summary>
        private void OnAttributFieldChanged(object sender, EventArgs args)
        {
            // Edits before the preview exists cannot be shown.
            if (m_tempAnnotationId == ObjectId.Null)
                return;

            AnnotationUserControl ctrl = sender as AnnotationUserControl;
            if (ctrl == null)
                return;

            int rowIndex = ctrl.RowIndex;
            // The project's hide-trailing setting applies to the preview just as it does on OK.
            string strNewValue = GetValueFromRowControls(rowIndex, m_bHideEmptyTrailingValue);

            using (Transaction trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
				DBObject O = trans.GetObject(m_tempAnnotationId, OpenMode.ForWrite, false);
                BlockReference br = O as BlockReference;
                DBText dbTxt = O as DBText;
                if (br != null)
                {
                    Annotation ann = new PnIDAnnotation(m_annotationID);
                    IEnumerator ie = br.AttributeCollection.GetEnumerator();
                    int j = 0;
                    while (ie.MoveNext())
                    {
                        try
                        {
                            if (ie.Current != null)
                            {
                                DBObject obj = trans.GetObject(
                                    (ObjectId)ie.Current, OpenMode.ForWrite, false);
                                if (obj != null && obj is AttributeReference)
                                {
                                    AttributeReference attRef = obj as AttributeReference;
                                    // Attributes are matched to lines by position. An attribute
                                    // changes when its line's pre-processed format equals the
                                    // edited control's format, so lines with identical formats
                                    // change together.
                                    if (j < ann.NumFormatStrings && ann.GetPreProcFormatString(j).Equals(ctrl.TagFormt))
                                    {
                                        attRef.TextString = strNewValue;
                                    }
                                    j++;
                                }
                            }
                        }
                        catch (Exception)
                        {
                           
                        }
                    }
                    // Marks the reference's graphics as changed so the new attribute text is
                    // drawn.
                    br.RecordGraphicsModified(true);
                }
				else if (dbTxt != null)
				{
					dbTxt.TextString = strNewValue;
				}
				trans.Commit();
            }

            // The updated copy is the source of the new copy, which takes its attribute texts by
            // position, before it is erased.
            ObjectId tempId = m_tempAnnotationId;
            if (!m_bDBTextAnot)
            {
                m_tempAnnotationId = CreateTempBlockRefAnnotation(tempId, m_ExtMax);
            }
            else
            {
                m_tempAnnotationId = CreateTempDBTextAnnotation(tempId, m_ExtMax);
            }

            // The old copy is erased only after the new one exists, and the preview then draws the
            // new id.
            DeleteTempAnnotation(tempId);
            ShowPreview(m_tempAnnotationId);
        }

		/// <summary>
		/// Writes each row's rebuilt text into the annotation's attributes in order. Attributes
		/// beyond the number of rows are cleared to "". Only block references are changed, and
		/// errors are swallowed, leaving the transaction uncommitted.
		/// </summary>
		private void UpdateProperty()
		{
			ArrayList arrNewProperty = new ArrayList();
			for (int rowIndex = 0; rowIndex < m_ArrayListOfRows.Count; rowIndex++)
			{
				string strNewValue = GetValueFromRowControls(rowIndex, m_bHideEmptyTrailingValue);
				arrNewProperty.Add(strNewValue);
			}

			try
			{
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr =
                    HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
					// A DBText annotation is not a BlockReference, so nothing is written.
					BlockReference br = tr.GetObject(m_annotationID, OpenMode.ForWrite, false) as BlockReference;
					if (br == null)
						return;

                    int j = 0;
                    IEnumerator ie = br.AttributeCollection.GetEnumerator();
                    while (ie.MoveNext())
                    {
                        if (ie.Current != null)
                        {

							DBObject obj = tr.GetObject((ObjectId)ie.Current, OpenMode.ForWrite, false);
							if (obj != null && obj is AttributeReference)
							{
								AttributeReference attRef = obj as AttributeReference;
								// Cleared first, so attributes without a matching row end up
								// empty.
								attRef.TextString = "";

								// Attribute j takes row j's text.
								if (j < arrNewProperty.Count)
								{
									attRef.TextString = arrNewProperty[j].ToString();
								}
								j++;
							}
						}
                    }

                    br.RecordGraphicsModified(true);

                    tr.Commit();
                }
            }
            catch (Exception)
            {               
            }
		}

        /// <summary>
        /// Writes edited values to data properties. For a default reducer annotation with both
        /// pipes known, row 0's first value control goes to the first pipe's Size and each later
        /// value control to the second pipe's Size, and nothing else is written. Otherwise each
        /// value control's content is assigned to its PropertyFullName on the target. Names
        /// starting with "drawing.", "project." or "." are skipped, and per-field errors are
        /// ignored.
        /// </summary>
        private void UpdateFieldValueInDB()
        {
            // Both pipe ids must have been set by ResetValueForReducer and must still be valid.
            if (this.m_bDefaultStyleReducerAnnotation &&
                this.m_firstPipeId.IsValid && !this.m_firstPipeId.IsNull &&
                this.m_secondPipeId.IsValid && !this.m_secondPipeId.IsNull)
            {
                StringCollection namesInDB = new StringCollection();
                StringCollection valuesInDB = new StringCollection();

                // add field name into work list
                namesInDB.Add("Size");

                bool bFirstControl = true;
                // Only row 0 is used for reducer sizes.
                for (int j = 0; j < ((ArrayList)this.m_ArrayListOfRows[0]).Count; j++)
                {
                    AnnotationUserControl ctrl = ((ArrayList)this.m_ArrayListOfRows[0])[j] as AnnotationUserControl;

                    if (!ctrl.IsDelimiter)
                    {
                        if (bFirstControl)
                        {
                            valuesInDB.Add(ctrl.ContentValue);
                            m_DLManager.SetProperties(this.m_firstPipeId, namesInDB, valuesInDB);
                            bFirstControl = false;
                        }
                        else
                        {
                            valuesInDB.Add(ctrl.ContentValue);
                            m_DLManager.SetProperties(this.m_secondPipeId, namesInDB, valuesInDB);
                        }

                        valuesInDB.Clear();
                    }
                }

                return;

            }

			// General path: every row and every value control.
			FormatToolsUtil tools = new FormatToolsUtil();
            for (int i = 0; i < this.m_ArrayListOfRows.Count; i++)
            {
                for (int j = 0; j < ((ArrayList)this.m_ArrayListOfRows[i]).Count; j++)
                {
                    AnnotationUserControl ctrl = ((ArrayList)this.m_ArrayListOfRows[i])[j] as AnnotationUserControl;

                    if (!ctrl.IsDelimiter)
                    {
                        string propFullname = ctrl.PropertyFullName;
                        string propValue = ctrl.ContentValue;
                        try
                        {
                            // Case-insensitive prefix test; empty names, drawing and project
                            // values, and bare "." names are not written.
                            if (!string.IsNullOrEmpty(propFullname) &&
                               (!propFullname.ToLower().StartsWith("drawing.", StringComparison.Ordinal) &&
                               !propFullname.ToLower().StartsWith("project.", StringComparison.Ordinal) &&
                               !propFullname.ToLower().StartsWith(".", StringComparison.Ordinal))
                               )
                            {
                                tools.AssignProperty(propValue, propFullname, m_targetID);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
			
        /// <summary>
        /// Rebuilds each row's format string from its controls and stores it back as the line's
        /// pre-processed format. A row containing any tag control yields "Tag" and keeps its
        /// existing format. Example: fields Size and Spec with "-" between them give
        /// "#(Size)-#(Spec)"; a style adds "%style" inside the parentheses.
        /// </summary>
        private void UpdateDelimiter()
        {
            ArrayList arrNewDelim = new ArrayList();
            for (int rowIndex = 0; rowIndex < m_ArrayListOfRows.Count; rowIndex++)
            {
                int itemsNum = ((ArrayList)m_ArrayListOfRows[rowIndex]).Count;
                string strNewDelim = string.Empty;
                for (int colIndex = 0; colIndex < itemsNum; colIndex++)
                {
                    AnnotationUserControl ctrlItem = ((ArrayList)m_ArrayListOfRows[rowIndex])[colIndex] as AnnotationUserControl;

                    // if current annotation is base on TAG XML file format
                    // we need only generate format with ".Tag"
                    if (ctrlItem.IsBelongToTag)
                    {
                        // A tag row stops at its first tag control; "Tag" marks the row to skip
                        // below.
                        strNewDelim = "Tag";
                        break;
                    }

                    // Literal UNASSIGNED lines are written back escaped, once for each control in
                    // the row.
                    if (ctrlItem.TagFormt.StartsWith("UNASSIGNED", StringComparison.Ordinal))
                    {
                        strNewDelim += EscapeFreeText(ctrlItem.TagFormt);
                        continue;
                    }

                    // Value controls, and delimiter-flagged controls that carry a property name
                    // (Project and Drawing fields), are written as field references. Other
                    // delimiters are written as escaped literal text.
                    if (!ctrlItem.IsDelimiter
                        || (ctrlItem.IsDelimiter && ctrlItem.PropertyFullName != null))
                    {
                        if (string.IsNullOrEmpty(ctrlItem.FormatStyle))
                        {
                            // An unstyled field 0 on a leading-delimiter row is left out, as it is
                            // in the row text.
                            if (colIndex > 0 || !m_leadingDelimiterFlagList[rowIndex])
                            {
                                strNewDelim += BEGINFIELD1.ToString() + BEGINFIELD2 + ctrlItem.PropertyFullName + ENDFIELD;
                            }
                        }
                        else
                        {
                            strNewDelim += BEGINFIELD1.ToString() + BEGINFIELD2 + ctrlItem.PropertyFullName + "%"
                                           + ctrlItem.FormatStyle + ENDFIELD;
                        }
                    }
                    else
                    {
                        string strDelimiter = ctrlItem.ContentValue;

                        strNewDelim += EscapeFreeText(strDelimiter);
                    }
                }
                // One entry per row, kept aligned with the annotation's line indexes.
                arrNewDelim.Add(strNewDelim);
            }

            PnIDAnnotation pnidAnn = new PnIDAnnotation(m_annotationID);
            int numLines = pnidAnn.NumFormatStrings;
            for (int j = 0; j < numLines && j < arrNewDelim.Count; j++)
            {
                // Rows with more lines than entries, or the reverse, are limited by both counts.
                // Tag rows keep their format.
                if (string.Compare(arrNewDelim[j].ToString(), "Tag", StringComparison.Ordinal) != 0)
                {
                    pnidAnn.SetPreProcFormatString(j, arrNewDelim[j].ToString());
                }
            }
        }

        private void AnnotationDlg_ResizeBegin(object sender, EventArgs e)
        {

        }

        private void AnnotationDlg_ResizeEnd(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Repositions controls horizontally after a resize, using the same width and position
        /// rules as AddControlToEditPanel and keeping each control's row height. A single-control
        /// row takes the current panel width; multi-control rows are based on m_neededPanelWidth.
        /// </summary>
        private void UpDateEditPanel()
        {
            for (int j = 0; j < m_ArrayListOfRows.Count; j++)
            {

                ArrayList ctrlColl = (ArrayList)this.m_ArrayListOfRows[j];
                int iControlNum = ctrlColl.Count;
                // delimiter control's number
                int iDelimierNum = (iControlNum - 1) / 2;

                // Unlike the initial layout, a lone control follows the panel's current width.
                int iCtlWidth = m_EditPanel.Width;
                int iLastCtlWidth = m_EditPanel.Width;
				if (iControlNum > 1) {
					if (m_bContainTag && j == 0)
					{
						iCtlWidth = (m_neededPanelWidth - iDelimierNum * 20) / (iControlNum - iDelimierNum);
						iLastCtlWidth = m_neededPanelWidth - iDelimierNum * 20 - iCtlWidth * (iControlNum - iDelimierNum - 1);
					}
					else 
					{
						iCtlWidth = (m_neededPanelWidth - (iControlNum - 1) * BLANKWIDTHBETTWOCTRL) / iControlNum;
						iLastCtlWidth = m_neededPanelWidth - (iCtlWidth + BLANKWIDTHBETTWOCTRL) * (iControlNum - 1);
					}
				}


				for (int z = 0; z < iControlNum; z++)
                {
                    AnnotationUserControl ctl = ctrlColl[z] as AnnotationUserControl;
                    
                    if (m_bContainTag && j == 0 && ctl.IsDelimiter && ctl.IsBelongToTag)
                    {
                        ctl.ResizeWidth(10);
                    }
                    else if (iControlNum - 1 == z)
                    {
                        ctl.ResizeWidth(iLastCtlWidth);
                    }
                    else
                    {
                        ctl.ResizeWidth(iCtlWidth);
                    }

                    if (m_bContainTag && j == 0)
                    {

                        // Same pair layout as the initial layout, for tag row 0.
                        ctl.Location = new Point(z / 2 * (iCtlWidth + 20) + (z % 2 * (iCtlWidth + 5)), ctl.Location.Y);
                    }
                    else
                    {
                        ctl.Location = new Point( z * (iCtlWidth + BLANKWIDTHBETTWOCTRL),ctl.Location.Y );

                    }
                    // AutoScrollPosition.X is zero or negative, so scrolled panels shift controls
                    // left to match what is on screen.
                    ctl.Location = new Point(ctl.Location.X + m_EditPanel.AutoScrollPosition.X, ctl.Location.Y);
                }
            }
        }
        /// <summary>
        /// Shows or hides the preview column and changes the form's width, minimum and maximum by
        /// the same amount. Width limits are reset first through ChangeDlgSizeInfo. During
        /// initialization the form is only resized. When the user toggles, the form is also moved
        /// by the same amount, so its right edge stays where it was, and painting is locked during
        /// the change.
        /// </summary>
        private void m_checkPreview_CheckedChanged(object sender, EventArgs e)
        {
            // Updates the width limits before the size changes.
            ChangeDlgSizeInfo(m_checkPreview.Checked);

            // The same amount is added to or removed from width, minimum and maximum, so toggling
            // twice returns to the original size.
            int delta = 215;
            // The initialization branch does not move the form.
            if (m_bInit)
            {
                if (!m_checkPreview.Checked)
                {
                    m_tableLayoutPanel.ColumnStyles[0].Width = SIDEBLANKWIDTH;
                    m_labelStyleName.Visible = false;
                    m_previewLabel.Visible = false;
                    if (m_PreviewCtrl != null)
                    {
                        m_PreviewCtrl.Visible = false;
                    }

                    int newWidth = this.Width - delta;
                    this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width - delta, this.MinimumSize.Height);
                    this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width - delta, this.MaximumSize.Height);

                    this.Width = newWidth;
                }
                else
                {
                    m_tableLayoutPanel.ColumnStyles[0].Width = PREVIEWPANELWIDTH;
                    m_labelStyleName.Visible = true;
                    if (m_PreviewCtrl != null)
                    {
                        m_PreviewCtrl.Visible = true;
                    }

                    int newWidth = this.Width + delta;
                    this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width + delta, this.MaximumSize.Height);
                    this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width + delta, this.MinimumSize.Height);

                    this.Width = newWidth;
                }
            }
            else
            {
                try
                {
                    // Painting is suppressed until the finally block unlocks it.
                    LockWindowUpdate(this.Handle);
                    if (!m_checkPreview.Checked)
                    {
                        m_tableLayoutPanel.ColumnStyles[0].Width = SIDEBLANKWIDTH;
                        m_labelStyleName.Visible = false;
                        m_previewLabel.Visible = false;
                        if (m_PreviewCtrl != null)
                        {
                            m_PreviewCtrl.Visible = false;
                        }

                        int newWidth = this.Width - delta;
                        this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width - delta, this.MinimumSize.Height);
                        this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width - delta, this.MaximumSize.Height);

                        this.Width = newWidth;

                        // set the location of dialog
                        Point point = this.Location;
                        // The width shrinks and X grows by the same amount. For example, a form at
                        // X 100 and 800 wide becomes X 315 and 585 wide, and its right edge stays
                        // at 900.
                        this.Location = new System.Drawing.Point(point.X + delta, point.Y);
                    }
                    else
                    {
                        m_tableLayoutPanel.ColumnStyles[0].Width = PREVIEWPANELWIDTH;
                        m_labelStyleName.Visible = true;
                        if (m_PreviewCtrl != null)
                        {
                            m_PreviewCtrl.Visible = true;
                        }

                        int newWidth = this.Width + delta;
                        this.MaximumSize = new System.Drawing.Size(this.MaximumSize.Width + delta, this.MaximumSize.Height);
                        this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width + delta, this.MinimumSize.Height);

                        this.Width = newWidth;

                        // set the location of dialog
                        Point point = this.Location;
                        // The reverse of hiding: widen, and move left by the same amount.
                        this.Location = new System.Drawing.Point(point.X - delta, point.Y);
                    }
                }
                finally
                {
                    // Unlock the window
                    LockWindowUpdate(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// since the width should be changed according to the size of edit pane, so we must
        /// redefine some width info and change it when we show the dialog
        /// </summary>
        /// <param name="bShowPreview"></param>
        private void ChangeDlgSizeInfo(bool bShowPreview)
        {
            // Switches INITDLGWIDTH and MAXDLGWIDTH between the with-preview values and reduced
            // values. Without the preview both become 600 minus delta. AddControlToEditPanel runs
            // before the checkbox is set, so the initial layout uses whatever values are in place
            // at that point.
            int delta = 215;
            if (bShowPreview)
            {
                this.INITDLGWIDTH = 600;
                this.MAXDLGWIDTH = 800;
            }
            else
            {


                // With the preview off, the initial and maximum widths are equal, so
                // AddControlToEditPanel caps the form at this width.
                this.INITDLGWIDTH = 600 - delta;
                this.MAXDLGWIDTH = 600 - delta;
            }
        }

        private void AnnotationDlg_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Relays out control widths and positions whenever the form is resized.
        /// </summary>
        private void AnnotationDlg_Resize(object sender, EventArgs e)
        {
            if (!m_bWidthResizeable)
                return;

            UpDateEditPanel();
        }

        /// <summary>
        /// KeyPreview is on, so Escape cancels and Enter runs the OK logic even while a child
        /// control has focus.
        /// </summary>
        private void AnnotationDlg_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                m_btnCancel_Click(sender, e);
            }
            else if (e.KeyCode == Keys.Enter)
            {
                m_btnOK_Click(sender, e);
            }
        }

        /// <summary>
        /// Escape the token chars in a free string
        /// </summary>
        /// <param name="freeText"></param>
        /// <returns></returns>
        private static string EscapeFreeText(string freeText)
        {
            // Prefixes each '#', '(', ')' and backslash with a backslash, so literal text cannot
            // start or end a field. For example, "a(b" becomes "a\(b". Null or empty input returns
            // an empty string.
            if (string.IsNullOrEmpty(freeText))
                return string.Empty;

            string escapedText = string.Empty;

            // Every character is copied; the four special ones are copied after an escape
            // character.
            for (int i = 0; i < freeText.Length; i++)
            {
                switch (freeText[i])
                {
                    case BEGINFIELD1:
                    case BEGINFIELD2:
                    case ENDFIELD:
                    case ESCAPE:
                        escapedText += ESCAPE;
                        escapedText += freeText[i];
                        continue;
                }

                escapedText += freeText[i];
                continue;
            }

            return escapedText;
        }

        /// <summary>
        /// Parse the escaped free text
        /// </summary>
        /// <param name="escapedText"></param>
        /// <returns></returns>
        private static string ParseEscapedText(string escapedText)
        {
            // Reverses EscapeFreeText: each backslash makes the next character literal, so "a\(b"
            // becomes "a(b" and "\\" becomes "\". A trailing lone backslash is dropped. Null or
            // empty input returns an empty string.
            if (string.IsNullOrEmpty(escapedText))
                return string.Empty;

            string freeText = string.Empty;

            for (int i = 0; i < escapedText.Length; i++)
            {
                // The escaped character is copied and skipped, so an escaped backslash does not
                // escape what follows it.
                if (escapedText[i] == ESCAPE)
                {
                    // A backslash at the very end has nothing to escape and ends the loop.
                    if (i >= escapedText.Length - 1)
                        break;
                    freeText += escapedText[i + 1];
                    i++;
                    continue;
                }

                freeText += escapedText[i];
            }

            return freeText;
        }

        /// <summary>
        /// The first field is no const or data field, so the first field is a delimiter field.
        /// If the first field begin with the string "#()", we donot treat it as a delimiter.
        /// </summary>
        /// <returns>Current is format string has  a leading delimiter</returns>
        private bool IsLeadingDelimiter()
        {
            // True when field 0 has source "None", an empty name and format style, and a non-empty
            // delimiter, and the format does not start with "#()". Field 0 then stands only for
            // that leading delimiter text. Reads index 0 of the source, format and delimiter
            // collections, so they must be non-empty whenever names are.
            return (m_PropertyNameColl.Count > 0 && m_MeSource[0] == "None"
                && string.IsNullOrEmpty(m_PropertyNameColl[0].Trim())
                && string.IsNullOrEmpty(m_FormatCharsColl[0].Trim()) &&
                !string.IsNullOrEmpty(m_DelimiterCollection[0].Trim()))
                && !m_FormatStr.StartsWith("#()", StringComparison.Ordinal);

        }
    }
}
