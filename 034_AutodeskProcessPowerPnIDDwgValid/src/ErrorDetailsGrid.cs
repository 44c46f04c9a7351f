/*
 * Shows validation results in a two-column name/value grid, with an error icon beside it and a
 * read-only description box below. The Display methods fill the grid with either summary counts or
 * the details of one or more selected errors; for error details, a drop-down of allowed actions is
 * floated over the action cell. Picking an action runs it on every stored error GUID under a
 * document lock, saves the drawings' error lists, and raises events so the parent report can
 * remove, mark or refresh errors. Row tags hold the helper text that selection changes report back
 * to the parent. The combo-box skip flag and drop-list flag keep the programmatic selection done
 * while filling the grid from starting actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.HiPPI;
using System.Collections.Specialized;
using System.Windows.Media;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.Windows.Themes;
using Autodesk.Windows.Palettes;
using Autodesk.ProcessPower.Validation;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Summary description for ErrorDetailsGrid.
    /// </summary>
    internal partial class ErrorDetailsGrid : UserControl
    {
        /// <summary>
        /// Exposes the inner grid so callers can work with rows and selection directly.
        /// </summary>
        public DataGridView ErrorDetailsGridView { get { return m_errorDetailsGridView; } }
        /// <summary>
        /// Reads or replaces the text of the description box shown below the grid rows.
        /// </summary>
        public string Description { get { return m_detailDescription.Text; } set { m_detailDescription.Text = value; } }
        /* UI Constants */
        public int ROW_HEIGHT { get { return Convert.ToInt32(20 * HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero)); } }
        /// <summary>
        /// Share of the grid width given to the name column; the value column gets the rest. With a
        /// 280-pixel grid this gives 112 and 168 pixels.
        /// </summary>
        private float m_columnWidthRatio = 0.4f;
        #region Member Declarations

        private DataGridView m_errorDetailsGridView;
        private PictureBox m_errorImage1;
        private PictureBox m_errorImage2;
        private ToolTip m_descriptionToolTip;
        private ReadOnlyTextBox m_detailDescription;
        /// <summary>
        /// Single drop-down reused for every displayed error; it lives inside the grid and is moved
        /// over whichever cell is tagged with it.
        /// </summary>
        private ErrorAction m_actionItemComboBox;

        /// <summary>
        /// GUID of the first displayed error; GetActionCodeFromDisplayName reads its action flags
        /// to turn a display name back into a code.
        /// </summary>
        private string m_validationErrorGuid;
        /// <summary>
        /// All GUIDs currently displayed; a chosen action is applied to each of them, not just the
        /// first.
        /// </summary>
        private StringCollection m_validationErrorGuids;

        /// <summary>
        /// The reference to the parent control which holds this one.
        /// </summary>
        private ReportSummaryESW m_parentControl;
        /// <summary>
        /// Shared validation manager whose Errors collection is indexed by error GUID throughout
        /// this class.
        /// </summary>
        private AcPpValidationManager m_validationMgr = null;
        /// <summary>
        /// Extra pixels added below five rows when sizing the control and the grid.
        /// </summary>
        private const int EXTRAPADDING = 12;
        /// <summary>
        /// True while DisplayErrorDetails fills the grid, so the selections it makes on the combo
        /// box do not run any action.
        /// </summary>
        private bool m_comboBoxEventSkipped = false;

        #endregion // Member Declarations

        #region Event Delegate Definitions
        /// <summary>
        /// Carries the GUIDs of errors that should disappear from the parent's list, plus whether
        /// they were erased or ignored.
        /// </summary>
        public class ErrorsRemovedArgs : System.EventArgs
        {
            public enum ErrorRemoveOperation { Erase, Ignore }

            public readonly object sender;
            public readonly ErrorRemoveOperation removeOperation;
            public readonly StringCollection ErrorGuids;

            /// <summary>
            /// Each element of removedErrors is read as a BaseValidationError for its Guid, so the
            /// list must hold only such errors; an empty list gives an empty GUID collection.
            /// </summary>
            public ErrorsRemovedArgs(object sender, System.Collections.ArrayList removedErrors, ErrorRemoveOperation removeOperation)
            {
                this.sender = sender;
                this.removeOperation = removeOperation;
                this.ErrorGuids = new StringCollection();
                foreach (Object error in removedErrors)
                {
                    this.ErrorGuids.Add((error as BaseValidationError).Guid);
                }
            }
        }
        public delegate void ErrorsRemovedHandler(object Sender, ErrorsRemovedArgs args);
        /// <summary>
        /// Raised after an erase, or after an ignore while the parent hides ignored errors.
        /// </summary>
        public event ErrorsRemovedHandler ErrorsRemovedEvent;

        /// <summary>
        /// Carries the GUIDs of errors that were ignored while the parent still shows ignored
        /// errors.
        /// </summary>
        public class ErrorsIgnoredArgs : System.EventArgs
        {
            public readonly object sender;
            public readonly StringCollection ErrorGuids;

            /// <summary>
            /// Like ErrorsRemovedArgs, every element must be a BaseValidationError for its Guid to
            /// be read.
            /// </summary>
            public ErrorsIgnoredArgs(object sender, System.Collections.ArrayList ignoredErrors)
            {
                this.sender = sender;
                this.ErrorGuids = new StringCollection();
                foreach (Object error in ignoredErrors)
                {
                    this.ErrorGuids.Add((error as BaseValidationError).Guid);
                }

            }
        }
        public delegate void ErrorsIgnoredHandler(object Sender, ErrorsIgnoredArgs args);
        /// <summary>
        /// Raised after an ignore when the parent's HideIgnored is false, so the errors stay
        /// listed.
        /// </summary>
        public event ErrorsIgnoredHandler ErrorsIgnoredEvent;

        /// <summary>
        /// Carries the helper text for the grid row that was selected, or an empty string when
        /// nothing is selected.
        /// </summary>
        public class DetailItemSelectionChangedArgs : System.EventArgs
        {
            public readonly object sender;
            public readonly string description;

            public DetailItemSelectionChangedArgs(object sender, string description)
            {
                this.sender = sender;
                this.description = description;
            }
        }
        public delegate void DetailItemSelectionChangedHandler(object sender, DetailItemSelectionChangedArgs args);
        /// <summary>
        /// Raised from the grid's SelectionChanged handler with the helper text taken from the
        /// row's Tag.
        /// </summary>
        public event DetailItemSelectionChangedHandler DetailItemSelectionChangedEvent;

        public delegate void RefreshIgnoredHandler(object Sender, EventArgs args);
        /// <summary>
        /// Raised after any action other than ignore or erase, with empty arguments.
        /// </summary>
        public event RefreshIgnoredHandler RefreshIgnoredEvent;

        #endregion // Event Delegate Definitions

        #region Main
        /// <summary>
        /// Builds the designer controls, prepares the icon images and the floating action combo
        /// box, applies the current palette colours and subscribes to system variable changes to
        /// follow theme switches.
        /// </summary>
        public ErrorDetailsGrid()
        {
            this.InitializeComponent();
            m_validationMgr = ValidationSingleton.Manager;
            m_validationErrorGuid = string.Empty;
            m_validationErrorGuids = new StringCollection();
            Bitmap errorImage = LocalResources.ErrorLogo;
            // Makes the colour of the top-left pixel transparent, so the logo's background shows
            // the control colour.
            errorImage.MakeTransparent(errorImage.GetPixel(0, 0));

            m_errorImage1.Size = new Size(ROW_HEIGHT, ROW_HEIGHT);
            m_errorImage2.Size = new Size(ROW_HEIGHT, ROW_HEIGHT);

            m_errorImage1.Image = errorImage;
            m_errorImage2.Image = errorImage;

            m_errorImage1.SizeMode = PictureBoxSizeMode.AutoSize;
            m_errorImage1.SizeMode = PictureBoxSizeMode.AutoSize;

            m_actionItemComboBox = new ErrorAction();
            m_actionItemComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_actionItemComboBox.FormattingEnabled = true;
            // Adding the combo box as a child of the grid means cell rectangles from
            // GetCellDisplayRectangle can be used directly as its location.
            m_errorDetailsGridView.Controls.Add(m_actionItemComboBox);
            // Hidden until the user enters or clicks the action cell.
            m_actionItemComboBox.Visible = false;
            m_actionItemComboBox.TabIndex = 0;
            m_actionItemComboBox.MaxDropDownItems = 4;
            m_actionItemComboBox.Leave += new System.EventHandler(this.m_actionItemComboBox_Leave);
            m_actionItemComboBox.DropDown += new EventHandler(m_actionItemComboBox_DropDown);
            m_actionItemComboBox.DropDownClosed += new EventHandler(m_actionItemComboBox_DropDownClosed);
            m_actionItemComboBox.SelectedIndexChanged += new EventHandler(m_actionItemComboBox_SelectedIndexChanged);
            // Applies the palette colours once now; later changes come through the ColorTheme
            // system variable handler.
            updateColorTheme();
            // The handler stays attached to the application-wide event for the life of the process
            // unless removed elsewhere.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(acadApp_SystemVariableChanged);
        }

        /// <summary>
        /// Copies the current palette's tab background and active text colours, converted from WPF
        /// media colours to System.Drawing colours, onto the grid, its default cells and the
        /// description box.
        /// </summary>
        public void updateColorTheme()
        {
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;

            System.Drawing.Color currentThemeBackColor = (System.Drawing.Color)PnPCommonUtilClass.FromMediaColor(theme.PaletteTabBackgroundColor);
            System.Drawing.Color currentThemeTextColor = (System.Drawing.Color)PnPCommonUtilClass.FromMediaColor(theme.ControlActiveTextColor);

            this.ErrorDetailsGridView.BackgroundColor = currentThemeBackColor;
            this.ErrorDetailsGridView.ForeColor = currentThemeTextColor;
            this.ErrorDetailsGridView.DefaultCellStyle.BackColor = currentThemeBackColor;
            this.ErrorDetailsGridView.DefaultCellStyle.ForeColor = currentThemeTextColor;
            this.m_detailDescription.BackColor = currentThemeBackColor;
            this.m_detailDescription.ForeColor = currentThemeTextColor;
        }

        /// <summary>
        /// Reacts only to the ColorTheme system variable; the name is compared without regard to
        /// case.
        /// </summary>
        private void acadApp_SystemVariableChanged(System.Object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            //color theme changed
            if (string.Compare(e.Name, "ColorTheme", StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.updateColorTheme();
            }
        }

        /// <summary>
        /// The reference to the parent control which holds this one.
        /// </summary>
        public ReportSummaryESW ParentControl { get { return m_parentControl; } set { m_parentControl = value; } }
        #endregion // Main

        /// <summary>
        /// Re-lays out the icons and grid, then rescales the two columns to the new width.
        /// </summary>
        private void ErrorDetailsGrid_Resize(object sender, EventArgs e)
        {
            this.RelocateControls();
            this.ResetGridViewColumns();
        }

        #region UI Methods
        /// <summary>
        /// Lays out controls, builds the two columns, and clears the default selection so no helper
        /// text is raised until the user picks a row.
        /// </summary>
        private void ErrorDetailsGrid_Load(object sender, EventArgs e)
        {
            this.RelocateControls();
            this.ResetGridView();
            m_errorDetailsGridView.ClearSelection();
        }

        /// <summary>
        /// Repositions the UI controls on the control panel
        /// </summary>
        private void RelocateControls()
        {
            // Five rows plus padding: at a 20-pixel row height the control becomes 20 * 5 + 12 =
            // 112 pixels tall.
            this.Height = ROW_HEIGHT * 5 + EXTRAPADDING;
            // The icons sit one and three rows down, at y = 20 and y = 60 for 20-pixel rows.
            m_errorImage1.Location = new Point(0, ROW_HEIGHT);
            m_errorImage2.Location = new Point(0, ROW_HEIGHT*3);

            // The grid starts right of the icon column and fills the remaining width; a 300-pixel
            // control with a 20-pixel icon leaves a 280-pixel grid.
            m_errorDetailsGridView.Location = new Point(m_errorImage1.Width, 0);
            m_errorDetailsGridView.Size = new Size(this.Width - m_errorImage1.Width, ROW_HEIGHT * 5 + EXTRAPADDING);
        }

        /// <summary>
        /// Aligns the width of the columns as the Grid size changes.
        /// </summary>
        private void ResetGridViewColumns()
        {
            // Resize can fire before Load builds the columns; the widths are only applied once
            // both columns exist.
            if (m_errorDetailsGridView.Columns.Count != 2)
                return;

            m_errorDetailsGridView.Columns[0].Width = (int)(m_errorDetailsGridView.Width * m_columnWidthRatio);
            m_errorDetailsGridView.Columns[1].Width = (int)(m_errorDetailsGridView.Width * (1 - m_columnWidthRatio));
        }

        /// <summary>
        /// Makes the two necessary columns in the grid and fills them with proper classter names
        /// </summary>
        private void ResetGridView()
        {
            // Rebuilds both read-only text columns from scratch, sized by m_columnWidthRatio from
            // the current grid width.
            m_errorDetailsGridView.Columns.Clear();
            DataGridViewColumn column = new DataGridViewColumn();
            column.Name = "ErrorPropertyName";
            column.CellTemplate = new DataGridViewTextBoxCell();
            column.Width = (int)(m_errorDetailsGridView.Width * m_columnWidthRatio);
            column.ReadOnly = true;
            this.m_errorDetailsGridView.Columns.Add(column);

            column = new DataGridViewColumn();
            column.Name = "ErrorPropertyValue";
            column.CellTemplate = new DataGridViewTextBoxCell();
            column.Width = (int)(m_errorDetailsGridView.Width * (1 - m_columnWidthRatio));
            column.ReadOnly = true;
            this.m_errorDetailsGridView.Columns.Add(column);
            this.m_errorDetailsGridView.ColumnHeadersHeight = ROW_HEIGHT;
        }
        #endregion // UI Methods

        #region Data Display Methods
        /// <summary>
        /// Builds the grid based on a Global ErrorCollection. this method is called when the
        /// ErrorFilterGrid is created for Global level.
        /// </summary>
        /// <param name="errors">A collection of errors for the global level</param>
        public void DisplayGlobalDetails(AcPpValidationErrorCollection errors)
        {
            // First read the errors from the project manager
            // and generate the summary
            ValidationSummary oSummary = new ValidationSummary(errors, null);
            // Pulls all counts from the summary; ShowSummary puts its first argument in the total
            // row, its third in a hidden row and its fifth in the ignored row.
            int nTotal = oSummary.nErrors;
            int nFixed = oSummary.nFixed;
            int nClassified = oSummary.nClassified;
            int nErased = oSummary.nErased;
            int nIgnored = oSummary.nIgnored;


            // Display for the summary 
            ShowSummary(nTotal, nFixed, nClassified, nErased, nIgnored);
        }

        /// <summary>
        /// Add the errors to the Error gridview.
        /// </summary>
        /// <param name="totalNumber">Total number of errors in the document</param>
        /// <param name="fixedNumber">Number of fixed errors in the document</param>
        /// <param name="erasedNumber">Number of erased errors in the document</param>
        /// <param name="ignoredNumber">Number of ignored errors in the document</param>
        /// <param name="classifiedNumber">Number of classified errors in the document</param>
        private void ShowSummary(int totalNumber, int fixedNumber, int erasedNumber, int classifiedNumber, int ignoredNumber)
        {
            // Remove the current rows
            this.ResetComboBox();
            // Clearing the rows fires no RowsAdded, but each of the three Adds below repositions
            // the description box.
            m_errorDetailsGridView.Rows.Clear();

            // populate the data using data rows
            DataGridViewRow row = new DataGridViewRow();
            // Each summary row has a localized label, a count, and a helper string in Tag that
            // SelectionChanged reports to the parent.
            row.Height = ROW_HEIGHT;
            DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
            cell.Value = LocalResources.IDS_NUMBER_OF_ERRORS;
            row.Cells.Add(cell);

            cell = new DataGridViewTextBoxCell();
            cell.Value = totalNumber;
            row.Cells.Add(cell);
            row.Tag = LocalResources.IDS_NUMBER_OF_ERRORS_HELPER;
            m_errorDetailsGridView.Rows.Add(row);

            row = new DataGridViewRow();
            row.Height = ROW_HEIGHT;
            cell = new DataGridViewTextBoxCell();
            cell.Value = LocalResources.IDS_NUMBER_ERASED;
            row.Cells.Add(cell);

            cell = new DataGridViewTextBoxCell();
            cell.Value = erasedNumber;
            row.Cells.Add(cell);
            row.Tag = LocalResources.IDS_NUMBER_ERASED_HELPER;
            // This row is added but hidden, so it takes no height in RowsAdded and the description
            // box starts below the two visible rows.
            row.Visible = false;
            m_errorDetailsGridView.Rows.Add(row);

            row = new DataGridViewRow();
            row.Height = ROW_HEIGHT;
            cell = new DataGridViewTextBoxCell();
            cell.Value = LocalResources.IDS_NUMBER_IGNORED;
            row.Cells.Add(cell);

            cell = new DataGridViewTextBoxCell();
            cell.Value = ignoredNumber;
            row.Cells.Add(cell);
            row.Tag = LocalResources.IDS_NUMBER_IGNORED_HELPER;
            m_errorDetailsGridView.Rows.Add(row);
        }

        /// <summary>
        /// display statistics for the currently active drawing
        /// </summary>
        public void DisplayDwgDetails(ValidationSummary oSummary)
        {
            // Only nTotal and nIgnored reach visible rows; the third argument passed goes into the
            // hidden row.
            int nTotal = oSummary.nErrors;
            int nFixed = oSummary.nFixed;
            int nClassified = oSummary.nClassified;
            int nErased = oSummary.nErased;
            int nIgnored = oSummary.nIgnored;
            ShowSummary(nTotal, nFixed, nFixed, nClassified, nIgnored);
        }
        /// <summary>
        /// display statistics for error type
        /// </summary>
        /// <param name="oSummary"></param>
        public void DisplayTypeDetails(ValidationSummary oSummary)
        {
            int nTotal = oSummary.nErrors;
            int nFixed = oSummary.nFixed;
            int nClassified = oSummary.nClassified;
            int nErased = oSummary.nErased;
            int nIgnored = oSummary.nIgnored;
            ShowSummary(nTotal, nFixed, nFixed, nClassified, nIgnored);
        }

        /// <summary>
        /// Shows the ignored count in both visible rows: with 7 ignored errors the total row and
        /// the ignored row both read 7, and the hidden row gets 0.
        /// </summary>
        public void DisplayIgnoreTypeDetails(ValidationSummary oSummary)
        {
            int nIgnored = oSummary.nIgnored;
            ShowSummary(nIgnored, 0, 0, 0, nIgnored);
        }

        public void DisplayIgnoredDetails(ValidationSummary oSummary)
        {
            int nIgnored = oSummary.nIgnored;
            ShowSummary(nIgnored, 0, 0, 0, nIgnored);
        }

        /// <summary>
        /// Replaces the grid with one row per detail of the given error, then appends an action row
        /// whose value cell hosts the action combo box. The GUID must exist in the manager's
        /// Errors, since the looked-up error is used without a check.
        /// </summary>
        public void DisplayErrorDetails(string errorGuid)
        {
            BaseValidationError error = m_validationMgr.Errors[errorGuid] as BaseValidationError;
            // populate the data in the grid
            this.m_errorDetailsGridView.Rows.Clear();

            // The details are filled into a fresh list; each becomes a row with its
            // ValidationDetail kept in Tag for helper text.
            LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();
            error.TryGetDetails(details);
            foreach (ValidationDetail detail in details)
            {
                DataGridViewRow row = new DataGridViewRow();
                row.Height = ROW_HEIGHT;
                DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                cell.Value = detail.Field;
                row.Cells.Add(cell);

                
                cell = new DataGridViewTextBoxCell();
                cell.Value = detail.Value;
                row.Cells.Add(cell);
                ((DataGridViewRow)row).Tag = detail;
                m_errorDetailsGridView.Rows.Add(row);
            }

            //special handling of the last element of the detail with the error action combobox field
            DataGridViewRow actionRow = new DataGridViewRow();
            actionRow.Height = ROW_HEIGHT;

            DataGridViewTextBoxCell errorFieldCell = null;
            DataGridViewTextBoxCell comboBoxCell = null;

            // The combo box is refilled for this error, so items from an earlier error never
            // remain.
            m_actionItemComboBox.Items.Clear();
            int actionFlags = error.ActionFlags;
            int errorCount = 0;
            // Tests the five lowest flag bits, 1, 2, 4, 8 and 16. With actionFlags = 22 the bits
            // 2, 4 and 16 are set, so only those three codes are considered.
            for (int i = 1; i <= 16; i = i * 2)
            {
                if ((actionFlags & i) == i)
                {
                    errorCount++;
                    ValidationAction action = new ValidationAction((ValidationAction.ActionCode)i, error.GetValidationError().FixedActionDisplayString);

                    //kClassify action can only be performed at a global level.
                    if (action.Code == ValidationAction.ActionCode.kClassify || action.Code == ValidationAction.ActionCode.kFix)
                        continue;

                    // add possible actions to the combo box
                    m_actionItemComboBox.Items.Add(action.DisplayName);
                    // Select proper action. If the action was fixed manually the code says that no fix
                    // is possible, though
                    if (i == (int)ValidationErrorManager.GetCorrespondingActionCode(error.Status))
                    {
                        errorFieldCell = new DataGridViewTextBoxCell();
                        errorFieldCell.Value = LocalResources.IDS_ERROR_ACTION;
                        actionRow.Cells.Add(errorFieldCell);

                        comboBoxCell = new DataGridViewTextBoxCell();
                        comboBoxCell.Value = action.DisplayName;
                        // Tagging the cell with the combo box is how the enter, mouse and
                        // reposition handlers recognise the action cell.
                        comboBoxCell.Tag = m_actionItemComboBox;
                        m_actionItemComboBox.AssociatedCell = comboBoxCell;
                        actionRow.Cells.Add(comboBoxCell);

                        //store the validation error in row.Tag. This error will be used by the action
                        //combo box to invoke the specified action
                        actionRow.Tag = error;
                        this.m_errorDetailsGridView.Rows.Add(actionRow);
                        // The matching action is the item just added, so selecting the last item
                        // shows it; this selection triggers SelectedIndexChanged, which runs no
                        // action when called from the GUID overload.
                        m_actionItemComboBox.SelectedItem = m_actionItemComboBox.Items[m_actionItemComboBox.Items.Count - 1];
                    }
                }
            }
        }

        /// <summary>
        /// Shows the details of every given error, merging them into the first one's rows. The skip
        /// flag stays set throughout, so the combo selections made here never run an action.
        /// </summary>
        public void DisplayErrorDetails(StringCollection errorGuids)
        {
            m_comboBoxEventSkipped = true;
            // populate the data in the grid
            this.m_errorDetailsGridView.Rows.Clear();
            // Stored even when empty, so a later action applies to exactly the GUIDs shown.
            m_validationErrorGuids = errorGuids;

            // With no GUIDs the grid is left empty and the flag is cleared before returning.
            if (errorGuids.Count == 0)
            {
                m_comboBoxEventSkipped = false;
                return;
            }
            // The first GUID builds the rows; the rest are compared against them.
            m_validationErrorGuid = errorGuids[0];
            //display the first error and extract the details
            this.DisplayErrorDetails(m_validationErrorGuid);
            if (errorGuids.Count > 1)
            {
                for (int iLoop = 1; iLoop < errorGuids.Count; iLoop++)
                {
                    this.AddErrorDetails(errorGuids[iLoop]);
                }
            }
            m_comboBoxEventSkipped = false;
        }

        /// <summary>
        /// Merges the details of another error into the displayed ones.
        /// </summary>
        /// <param name="errorGuid"></param>
        private void AddErrorDetails(string errorGuid)
        {
            BaseValidationError error = m_validationMgr.Errors[errorGuid] as BaseValidationError;
            LinkedList<ValidationDetail> details = new LinkedList<ValidationDetail>();
            error.TryGetDetails(details);

            int index = 0;
            foreach (ValidationDetail detail in details)
            {
                // Once a cell holds the multiple-values label, later errors compare against that
                // label and keep it: values A, B, A end up showing the label.
                if (this.m_errorDetailsGridView.Rows[index].Cells[1].Value.ToString() != detail.Value.ToString())
                    this.m_errorDetailsGridView.Rows[index].Cells[1].Value = LocalResources.IDS_MULTIPLE_VALUES;
                index++;
            }

            // After the detail loop, index points at the action row built by DisplayErrorDetails.
            ValidationAction eachErrorAction = new ValidationAction(ValidationErrorManager.GetCorrespondingActionCode(error.Status), error.GetValidationError().FixedActionDisplayString);
            // If this error's current action differs, the value cell shows a multiple-actions
            // label and the combo moves to its first item; the skip flag keeps that change from
            // running an action.
            if (this.m_errorDetailsGridView.Rows[index].Cells[1].Value.ToString() != eachErrorAction.DisplayName)
            {
                this.m_errorDetailsGridView.Rows[index].Cells[1].Value = LocalResources.IDS_MULTIPLE_ACTIONS;
                m_actionItemComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Empties, unbinds and hides the combo box. With AssociatedCell null, SelectedIndexChanged
        /// does nothing, so summary views cannot trigger actions.
        /// </summary>
        private void ResetComboBox()
        {
            this.m_actionItemComboBox.Items.Clear();
            this.m_actionItemComboBox.AssociatedCell = null;
            this.m_actionItemComboBox.Visible = false;
        }
        #endregion // Data Display Methods

        private void m_errorDetailsGridView_Leave(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The method is called whenever a cell in teh grid gets focus.
        /// </summary>
        private void m_errorDetailsGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // check if this is the lower cell
            DataGridViewRow row = this.m_errorDetailsGridView.Rows[e.RowIndex];

            if (row != null)
            {
                // check if we are on the lower cell
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                if (cell != null && cell.Tag != null && cell.Tag == m_actionItemComboBox)
                {
                    Rectangle cellRect = m_errorDetailsGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    m_actionItemComboBox.Location = new Point(cellRect.X, cellRect.Y);
                    m_actionItemComboBox.Size = cellRect.Size;
                    m_actionItemComboBox.Visible = true;
                    m_actionItemComboBox.SelectText(cell.Value.ToString());
                    m_actionItemComboBox.Focus();
                    m_actionItemComboBox.Capture = true;
                }
            }
        }

        /// <summary>
        /// Hides the combo box once focus leaves the action cell; other cells are ignored.
        /// </summary>
        private void m_errorDetailsGridView_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            // check if this is the lower cell
            DataGridViewRow row = this.m_errorDetailsGridView.Rows[e.RowIndex];

            if (row != null)
            {
                // check if we are on the lower cell
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                if (cell != null && cell.Tag != null && cell.Tag == m_actionItemComboBox)
                {
                    m_actionItemComboBox.Visible = false;
                }
            }
        }

        // when removing the combo box from teh grid
        private void m_actionItemComboBox_Leave(object sender, EventArgs e)
        {
            // Hides the combo box when it loses focus, so it only shows while the action cell is
            // in use.
            m_actionItemComboBox.Visible = false;
        }

        /// <summary>
        /// This event is fired up when the drop down is shown
        /// </summary>
        private void m_actionItemComboBox_DropDown(object sender, EventArgs e)
        {
            // Sets the KeepFocus flag on ShowReport.ps while the action list is open;
            // DropDownClosed clears it again.
            ShowReport.ps.KeepFocus = true;
        }
        /// <summary>
        /// This event is fired up when the drop down is hidden
        /// </summary>
        private void m_actionItemComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ShowReport.ps.KeepFocus = false;
        }

        #region UI Support Methods

        /// <summary>
        /// Programmitacally select an item from the action combo box. m_actionItemComboBox_SelectedIndexChanged
        /// will be called and the action will be invoked.
        /// </summary>
        /// <param name="actionDisplayName"></param>
        public void PerformAction(string actionDisplayName)
        {
            if (m_actionItemComboBox != null)
            {
                for (int iLoop = 0; iLoop < m_actionItemComboBox.Items.Count; iLoop++)
                {
                    if (m_actionItemComboBox.Items[iLoop].ToString() == actionDisplayName)
                    {
                        m_actionItemComboBox.SelectedIndex = iLoop;
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Event handler for event trapped in the combo box. Save the data for the selected action code.
        /// </summary>
        public void m_actionItemComboBox_EnterInDropDownList()
        {
            m_actionItemComboBox.bInDropList = false;
            m_actionItemComboBox_SelectedIndexChanged(m_actionItemComboBox, EventArgs.Empty);
        }

        /// <summary>
        /// Event hanlder for selected change event. Save the data for the selected action code.
        /// </summary>
        private void m_actionItemComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips while DisplayErrorDetails is filling the grid and while the user is still
            // moving inside the open list.
            if (m_comboBoxEventSkipped)
                return;

            if (m_actionItemComboBox.bInDropList)
                return;

            ArrayList eraseFromParent = new ArrayList();
            // We save the data only if we are bound to a grid
            if (m_actionItemComboBox.AssociatedCell != null && m_actionItemComboBox.AssociatedCell.DataGridView == m_errorDetailsGridView)
            {
                m_actionItemComboBox.AssociatedCell.Value = m_actionItemComboBox.SelectedItem;
                // The code comes from the first stored error's flags; a name that matches none of
                // them gives kUnassigned.
                ValidationAction.ActionCode actionCode = this.GetActionCodeFromDisplayName(m_actionItemComboBox.SelectedItem as string);
                // The document lock is held only around executing the actions; it is released
                // before the drawings are saved.
                DocumentLock myDocLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
                if (myDocLock != null)
                {
                    AcPpValidationErrorCollection errors = m_validationMgr.Errors;
                    // The start and end calls bracket all actions with the same command name and
                    // label.
                    CommonUIUtils.startModelessOperation("PNP_VALCMD", "P&ID Validation Action");
                    List<BaseValidationError> calledValErrors = new List<BaseValidationError>();
                    foreach (string guid in m_validationErrorGuids)
                    {
                        // Each GUID must exist in Errors, since the looked-up error is used
                        // without a check.
                        BaseValidationError error = errors[guid] as BaseValidationError;
                        calledValErrors.Add(error);
                        DataLinksManager dlMgr = null;
                        //disable DWG level errors
                        DrawingError drawingError = error as DrawingError;
                        // Only drawing errors whose project drawing is found and whose project is
                        // loaded get a DataLinksManager; all other errors are skipped without
                        // running the action.
                        if (drawingError != null)
                        {
                            PnPProjectDrawing prjDrawing = ValidationUtils.GetProjectDrawingFromDrawingGuid(drawingError.DrawingGuid);
							if (prjDrawing != null)
							{
								Project prj = prjDrawing.OwnerProject;
								if (prj != null && prj.Isloaded())
								{
									dlMgr = prj.DataLinksManager;
								}
							}
                        }
                        // When the action succeeds the error's status becomes the one matching the
                        // code, and the error is kept for the removed or ignored events.
                        if (dlMgr != null && Actions.Execute(dlMgr, actionCode, error.GetValidationError()))
                        {
                            error.Status = ValidationErrorManager.GetCorrespondingErrorStatus(actionCode);
                            eraseFromParent.Add(error);
                        }
                    }
                    CommonUIUtils.endModelessOperation("PNP_VALCMD", "P&ID Validation Action");
                    myDocLock.Dispose();

                    // The drawing of every processed error is saved once, whether or not its
                    // action succeeded. The lock is already released at this point.
                    HashSet<object> savedDrawingGuids = new HashSet<object>();
                    foreach (BaseValidationError lastCalledValError in calledValErrors)
                    {
                        DrawingError drawingError = lastCalledValError as DrawingError;
                        if (drawingError != null)
                        {
                            PnPProjectDrawing prjDrawing = ValidationUtils.GetProjectDrawingFromDrawingGuid(drawingError.DrawingGuid);
                            // The set's Add returns false for a drawing GUID already seen, so
                            // several errors in one drawing cause only one save.
                            if (prjDrawing != null && savedDrawingGuids.Add(prjDrawing.Guid))
                            {
                                AcPpValidationErrorCollection validErrorsForCurrDwg = errors.GetDrawingErrors(prjDrawing.Guid);
                                // Rebuilds a manager from all the drawing's errors in the shared
                                // collection, adding each one uniquely, and saves that full list
                                // to the drawing; a drawing with no errors left is not saved.
                                if (validErrorsForCurrDwg.Count > 0)
                                {
                                    ValidationErrorManager validErrorMgrForCurrDwg = new ValidationErrorManager();
                                    foreach (IAcPpValidationError validError in validErrorsForCurrDwg)
                                    {
                                        BaseValidationError baseValidationError = validError as BaseValidationError;
                                        validErrorMgrForCurrDwg.AddUniqueError(baseValidationError.GetValidationError());
                                    }
                                    validErrorMgrForCurrDwg.Save(prjDrawing);
                                }
                            }
                        }
                    }

                    // m_parentControl is read only when the code is kIgnore, so it must be set
                    // before an ignore is chosen. Erase, or ignore with ignored errors hidden,
                    // removes the errors from the parent.
                    if (actionCode == ValidationAction.ActionCode.kErase || (actionCode == ValidationAction.ActionCode.kIgnore && m_parentControl.HideIgnored == true))
                    {
                        ErrorsRemovedArgs errorsRemovedEvent = new ErrorsRemovedArgs(this, eraseFromParent,
                                (actionCode == ValidationAction.ActionCode.kErase ? ErrorsRemovedArgs.ErrorRemoveOperation.Erase : ErrorsRemovedArgs.ErrorRemoveOperation.Ignore));
                        if (ErrorsRemovedEvent != null)
                        {
                            ErrorsRemovedEvent(this, errorsRemovedEvent);
                        }
                    }
                    else if (actionCode == ValidationAction.ActionCode.kIgnore && m_parentControl.HideIgnored == false)
                    {
                        ErrorsIgnoredArgs errorsIgnoredEvent = new ErrorsIgnoredArgs(this, eraseFromParent);
                        if (ErrorsIgnoredEvent != null)
                        {
                            ErrorsIgnoredEvent(this, errorsIgnoredEvent);
                        }
                    }
                    // Ignore and erase were already reported above; every other code asks the
                    // parent to refresh instead.
                    switch (actionCode)
                    {
                        case ValidationAction.ActionCode.kIgnore:
                        case ValidationAction.ActionCode.kErase:
                            break;
                        default:
                            if (RefreshIgnoredEvent != null)
                            {
                                RefreshIgnoredEvent(this, new EventArgs());
                            }
                            break;
                    }

                    //if we are still bound to the combo box reselect it
                    if (m_actionItemComboBox.AssociatedCell != null && m_actionItemComboBox.AssociatedCell.DataGridView == m_errorDetailsGridView)
                    {
                        m_actionItemComboBox.AssociatedCell.Selected = true;
                    }
                    m_errorDetailsGridView.Focus();
                }
            }
        }

        /// <summary>
        /// Walks the same five flag bits as DisplayErrorDetails, rebuilding each allowed action for
        /// the first stored error and returning the code whose display name matches. Classify and
        /// fix are also matched here, even though they are never offered in the list.
        /// </summary>
        private ValidationAction.ActionCode GetActionCodeFromDisplayName(string displayName)
        {
            BaseValidationError error = m_validationMgr.Errors[m_validationErrorGuid] as BaseValidationError;
            int actionFlags = error.ActionFlags;
            int errorCount = 0;
            for (int i = 1; i <= 16; i = i * 2)
            {
                if ((actionFlags & i) == i)
                {
                    errorCount++;
                    ValidationAction action = new ValidationAction((ValidationAction.ActionCode)i, error.GetValidationError().FixedActionDisplayString);

                    if (displayName == action.DisplayName)
                    {
                        return (ValidationAction.ActionCode)i;
                    }
                }
            }
            return ValidationAction.ActionCode.kUnassigned;
        }

        private void m_errorDetailsGridView_MouseDown(object sender, MouseEventArgs e)
        {

        }

        private void m_errorDetailsGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Clicks on headers report negative indices and are ignored before indexing Rows.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            // check if this is the lower cell
            DataGridViewRow row = this.m_errorDetailsGridView.Rows[e.RowIndex];
            if (row != null)
            {
                // check if we are on the lower cell
                DataGridViewCell cell = row.Cells[e.ColumnIndex];
                // Clicking the action cell places, shows and focuses the combo box in the same way
                // as entering it.
                if (cell != null && cell.Tag == (object)m_actionItemComboBox)
                {
                    //Select refers to select the action item combobox
                    Rectangle cellRect = this.m_errorDetailsGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    this.m_actionItemComboBox.Location = new Point(cellRect.X, cellRect.Y);
                    this.m_actionItemComboBox.Size = cellRect.Size;
                    this.m_actionItemComboBox.Visible = true;
                    this.m_actionItemComboBox.SelectText(cell.Value.ToString());
                    this.m_actionItemComboBox.Focus();
                    this.m_actionItemComboBox.Capture = true;
                }
            }
        }

        #region ErrorDetailsGrid Event Handling

        /// <summary>
        /// Turns the row of a single selected cell into helper text: an error in Tag gives its
        /// action helper string, a ValidationDetail its helper string, and a string Tag is passed
        /// as it is. No selection sends an empty string; more than one selected cell raises
        /// nothing.
        /// </summary>
        private void m_errorDetailsGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (this.m_errorDetailsGridView.SelectedCells.Count == 1)
            {
                if (DetailItemSelectionChangedEvent != null)
                {
                    Object rowTag = m_errorDetailsGridView.SelectedCells[0].OwningRow.Tag;
                    // The action row carries the error itself in Tag, set by DisplayErrorDetails.
                    if (rowTag != null && rowTag is BaseValidationError)
                    {
                        BaseValidationError valError = rowTag as BaseValidationError;
                        DetailItemSelectionChangedEvent(this, new DetailItemSelectionChangedArgs(this, valError.GetValidationError().ActionHelperString));
                    }
                    else if (rowTag.GetType() == typeof(ValidationDetail))
                    {
                        ValidationDetail detail = rowTag as ValidationDetail;
                        DetailItemSelectionChangedEvent(this, new DetailItemSelectionChangedArgs(this, detail.HelperString));
                    }
                    else if (rowTag.GetType() == typeof(string))
                    {
                        DetailItemSelectionChangedEvent(this, new DetailItemSelectionChangedArgs(this, (string)rowTag));
                    }
                }
            }
            else if (this.m_errorDetailsGridView.SelectedCells.Count == 0)
            {
                if (DetailItemSelectionChangedEvent != null)
                {
                    DetailItemSelectionChangedEvent(this, new DetailItemSelectionChangedArgs(this, string.Empty));
                }
            }
        }

        /// <summary>
        /// Column widths change on resize, so a visible combo box is moved back over its cell.
        /// </summary>
        private void m_errorDetailsGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (m_actionItemComboBox.Visible)
            {
                this.ResetComboxPosition();
            }
        }

        /// <summary>
        /// Scrolling shifts the cell, so a visible combo box is moved back over it.
        /// </summary>
        private void m_errorDetailsGridView_Scroll(object sender, ScrollEventArgs e)
        {
            if (m_actionItemComboBox.Visible)
            {
                this.ResetComboxPosition();
            }
        }
        /// <summary>
        /// Moves and sizes the visible combo box to its bound cell's current display rectangle; an
        /// unbound combo box stays where it is.
        /// </summary>
        private void ResetComboxPosition()
        {
            if (!this.m_actionItemComboBox.Visible)
            {
                return;
            }
            DataGridViewCell cell = this.m_actionItemComboBox.AssociatedCell;
            if (cell != null && cell.Tag == m_actionItemComboBox)
            {
                //Select refers to select the action item combobox
                Rectangle cellRect = this.m_errorDetailsGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
                this.m_actionItemComboBox.Location = new Point(cellRect.X, cellRect.Y);
                this.m_actionItemComboBox.Size = cellRect.Size;
            }
        }

        /// <summary>
        /// Places the description box right under the visible rows and lets it fill the rest of the
        /// grid's height, across the icon column too. With two visible 20-pixel rows in a 112-pixel
        /// grid it starts at y = 40 and is 72 pixels tall.
        /// </summary>
        private void m_errorDetailsGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            int height = 0;
            foreach (DataGridViewRow row in this.m_errorDetailsGridView.Rows)
            {
                if (row.Visible)
                {
                    height += row.Height;
                }
            }
            this.m_detailDescription.Location = new Point(0, height);
            this.m_detailDescription.Height = this.m_errorDetailsGridView.Height - height;
            this.m_detailDescription.Width = this.m_errorDetailsGridView.Width+ this.m_errorImage1.Width;
        }
        #endregion //End- ErrorDetailsGrid Event Handling
        /// <summary>
        /// While the action list is open, Up and Down key-down messages sent to the combo box are
        /// marked handled here, so they never reach it; every other key goes through the normal
        /// processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            //This code removes the feature of strting the cursor from the extreme tow of the combobox
            //and scrolling the item as the cursor moves down. With this code change, instead of highlighting the 
            //item, the cursor moves from selected item to next item only by pressing the Arrow(UP/DOWN)Keys
            if (msg.HWnd.Equals(m_actionItemComboBox.Handle) && m_actionItemComboBox.DroppedDown)
            {
                // Message codes are compared with the key-down and system-key-down values labelled
                // beside them.
                if ((msg.Msg == 0x100 /*WM_KEYDOWN*/) || (msg.Msg == 0x104 /*WM_SYSKEYDOWN*/))
                {
                    if (keyData == Keys.Up || keyData == Keys.Down)
                        return true; //stops processing
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);//normal processing
        }

        /// <summary>
        /// Sets the tooltip to the whole description text on hover, so text that does not fit in
        /// the box can still be read.
        /// </summary>
        private void m_detailDescription_MouseHover(object sender, EventArgs e)
        {
            m_descriptionToolTip.SetToolTip(m_detailDescription, m_detailDescription.Text);
        }
    }
}
