/*
 * Presents the regular picklists ("selection lists") of one project part, P&ID or Piping as chosen
 * by the constructor's b2d flag, and lets the user edit their value rows, share them with the
 * other part, and move them to and from Excel workbooks. The constructor resolves both parts into
 * m_prj (the part being edited) and m_otherPrj (its counterpart), and Initialize must then be
 * called to fill the list and preselect from the table column's attributes. Selecting a list runs
 * UpdateDataGrid and then UpdateButtonStatus, and the value setter keeps OK and Delete Row in step
 * with the chosen row. Edits go straight into the project picklists and are mirrored into the
 * other part for shared lists, and row additions and deletions raise the static
 * SelectionListModified event. After OK, GetSelectionList and GetSelectionListValue return the
 * chosen list's internal name and value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Windows;
using TaskDialog = Autodesk.Windows.TaskDialog;
using TaskDialogButton = Autodesk.Windows.TaskDialogButton;
using Window = System.Windows.Window;
using Autodesk.AutoCAD.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.Common;
using ClosedXML.Excel;
using System.Linq;
namespace Autodesk.ProcessPower.PnPProjectSetup
{
    using PnP3dApplication = Autodesk.ProcessPower.PlantInstance.PlantApplication;
    /// <summary>
    /// Interaction logic for PickListDlg.xaml
    /// </summary>
    public partial class PickListDlg : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Win32 index passed to GetWindowLong/SetWindowLong to read and write the window's style
        /// bits.
        /// </summary>
        internal const int GWL_STYLE = -16;
        /// <summary>
        /// Style bits for the maximize and minimize caption buttons, which
        /// PickListDlg_SourceInitialized clears from the style.
        /// </summary>
        internal const int WS_MAXIMIZEBOX = 0x00010000;
        internal const int WS_MINIMIZEBOX = 0x00020000;

        /// <summary>
        /// P/Invoke to user32 for the 32-bit style value; only the GWL_STYLE index is used here.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Raised by NotifyPropertyChanged so that XAML bindings to SSName, the list collections
        /// and the selections refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed; the
        /// setters below pass their names explicitly, so either form gives the same event.
        /// </summary>
        protected internal void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Handlers are optional; with none attached the change is simply not reported.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #region prviate data memebers and variables...
        /// <summary>
        /// True means the P&amp;ID part ("PnId") is edited and Piping is the counterpart; false
        /// reverses the roles. The constructor always overwrites this default.
        /// </summary>
        private bool m_b2d = true;
        /// <summary>
        /// Set only by Initialize; Remove List and Change List Type read it to save the
        /// file-name-format control's settings, so Initialize must run before either button is
        /// used.
        /// </summary>
        private EditProjectSettingsDlg m_form;
        /// <summary>
        /// Both parts are fetched once in the constructor; a missing part is null because of the
        /// "as Project" cast.
        /// </summary>
        private Project m_prj2d;
        private Project m_prj3d;
        /// <summary>
        /// Table whose column m_colName supplies the initial picklist name and value through its
        /// "pickListName" and "value" attributes; its Name is also placed in every modification
        /// notification.
        /// </summary>
        private DataObjects.PnPTable m_table;
        private string m_colName = string.Empty;
        private const string PickListTableName = "PnPPicklists";
        private const string IsSharedColumnName = "IsShared";
        /// <summary>
        /// Column headers used when exporting to Excel and matched, ignoring case, against the
        /// first used cell of each column when importing.
        /// </summary>
        private const string ValueColumnName = "Value";
        private const string DescriptionColumnName = "Description";

        /// <summary>
        /// The part being edited; every list and row operation starts here.
        /// </summary>
        private Project m_prj;
        /// <summary>
        /// The counterpart part that receives copies of changes to shared lists; null when that
        /// part is not available.
        /// </summary>
        private Project m_otherPrj;

        /// <summary>
        /// Value read from the column's "value" attribute in FillListBox; UpdateDataGrid tries to
        /// select it after every refill, so it keeps winning over the first row for any list that
        /// contains it.
        /// </summary>
        private string m_picklistValue = string.Empty;
        /// <summary>
        /// Operation and attribute keys for the usage waypoint logged when a list is added,
        /// carrying whether it was created as shared.
        /// </summary>
        private const string STATE_SS_OPERATION = "SSOPERATION";
        private const string Attribute_ISSHARED = "ISSHARED";

        #endregion

        /// <summary>
        /// Builds the dialog for one part and one table column. b2d picks which part is edited, and
        /// table and colName may be null or empty, in which case FillListBox selects the first
        /// list.
        /// </summary>
        public PickListDlg(bool b2d, DataObjects.PnPTable table, string colName)
        {
            InitializeComponent();
            // The native window handle only exists once SourceInitialized fires, so the
            // caption-button change has to wait for that event.
            this.SourceInitialized += new EventHandler(this.PickListDlg_SourceInitialized);
            this.m_b2d = b2d;
            this.m_table = table;
            this.m_colName = colName;
            this.m_prj2d = PnP3dApplication.ProjectPart("PnId") as Project;
            this.m_prj3d = PnP3dApplication.ProjectPart("Piping") as Project;
            // m_prj and m_otherPrj are always the two different parts, swapped by b2d, so later
            // code never needs to test m_b2d to find the counterpart.
            this.m_prj = this.m_b2d ? this.m_prj2d : this.m_prj3d;
            this.m_otherPrj = this.m_b2d ? this.m_prj3d : this.m_prj2d;
        }
        /// <summary>
        /// Removes the minimize and maximize buttons from the dialog's caption by clearing their
        /// bits in the native window style. Any failure is swallowed and the window keeps its
        /// default caption buttons.
        /// </summary>
        private void PickListDlg_SourceInitialized(object sender, EventArgs e)
        {
            // The AcadWindow.hwnd property cannot be used when auto-hosting AutoCAD
            // so we use WindowInteropHelper to retrieve the window handle instead
            try
            {
                IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper((Window)sender).Handle;

                // Retrieve the current style via GetWindowLong
                int style = GetWindowLong(hwnd, GWL_STYLE);

                // Clear the min and max button bits from the style
                SetWindowLong(hwnd, GWL_STYLE, style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Must be called after construction and before the dialog is shown. It stores the owning
        /// settings form and fills the picklist list, including the initial selection.
        /// </summary>
        public void Initialize(EditProjectSettingsDlg form)
        {
            this.m_form = form;
            this.FillListBox();
        }
        /// <summary>
        /// Fills PickListItems with the regular picklists of m_prj under a unique, localized
        /// display name, sorts them, and selects the one named by the table column's "pickListName"
        /// attribute or else the first. Returns early with no collection if m_prj is null, and with
        /// an empty collection if the project has no picklists.
        /// </summary>
        private void FillListBox()
        {
            if (m_prj == null)
                return;
            PickListItems = new System.Collections.ObjectModel.ObservableCollection<PickListUIItem>();
            var pickLists = m_prj.Picklists;
            if (pickLists == null)
                return;
            // Each picklist is turned into at most one UI item; lists of any type other than the
            // regular type are skipped.
            pickLists.ToList()?.ForEach(pl =>
            {
                if (string.Compare(pl.Type, Project.PicklistRegular, StringComparison.OrdinalIgnoreCase) != 0)
                    return;
                string internalPlName = pl.Name;
                string externalPlName = pl.DisplayName;
                // Datengine may set displayname as name if it's null. that code may not execute according to FillPickListItem
                if (string.IsNullOrEmpty(externalPlName))
                    externalPlName = internalPlName;
                // make sure that the displayname is unique
                else
                {
                    // A display name that another list (of any type) also uses, ignoring case, is
                    // replaced by the internal name. For example, lists "A" and "B" both displayed
                    // as "Size" end up shown as "A" and "B".
                    foreach(PnPPicklist plCheck in m_prj.Picklists)
                    {
                        // The list's own entry is excluded by comparing internal names, so a
                        // display name that matches only itself is kept.
                        if (plCheck.Name.ToLower() != internalPlName.ToLower() &&
                            !string.IsNullOrEmpty(plCheck.DisplayName) &&
                            plCheck.DisplayName.ToLower() == externalPlName.ToLower())
                        {
                            externalPlName = internalPlName;
                            break;
                        }
                    }
                }
                // The string table can override the chosen display name; an empty localized result
                // leaves it unchanged.
                string localizedName = string.Empty;
                if (this.m_prj.OwnerPlantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.eDisplayName, externalPlName, ref localizedName) && !string.IsNullOrEmpty(localizedName))
                    externalPlName = localizedName;
                string type = pl.Type;
                // Lists named like the end-connection list are left out by name as well as by
                // type.
                if (string.Compare(internalPlName, Project.PicklistEndConnection, StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(type, Project.PicklistEndConnection, StringComparison.OrdinalIgnoreCase) == 0)
                    return;
                // The UI item keeps the PnPPicklist itself, so later edits through PickListItem
                // change the project's data directly.
                PickListItems.Add(new PickListUIItem() { PickListItem = pl, DisplayName = externalPlName, IsShared = pl.IsShared });
            });

            // With no items the selection is left untouched and the grid stays empty.
            if (PickListItems.Count > 0)
            {
                // Sorts by display name with a case-insensitive comparer for the product's UI
                // culture, replacing the collection instance so that bindings pick up the new
                // order.
                PickListItems = new System.Collections.ObjectModel.ObservableCollection<PickListUIItem>(PickListItems.OrderBy(pl => { return pl.DisplayName; }, StringComparer.Create(System.Globalization.CultureInfo.GetCultureInfo(RegUtils.ProductUILanguage), true)));
                string sPickListName = string.Empty;
                // The column attributes are read only when the table actually has the column;
                // otherwise m_picklistValue stays empty.
                if (m_table != null && !string.IsNullOrEmpty(m_colName) && m_table.Columns.Contains(m_colName))
                {
                    sPickListName = m_table.GetColumnAttribute(m_colName, "pickListName");
                    m_picklistValue = m_table.GetColumnAttribute(m_colName, "value");
                }
                // With no stored picklist name the first list in sorted order is selected.
                if (string.IsNullOrEmpty(sPickListName))
                {
                    SelectedPickListItem = PickListItems[0];
                    return;
                }
                // Internal names are compared ignoring case. With no match the selection stays
                // unset, so the grid stays empty until the user picks a list.
                PickListUIItem findListItem = PickListItems.Where(pl => { return string.Compare(pl.PickListItem?.Name, sPickListName, System.StringComparison.OrdinalIgnoreCase) == 0; }).FirstOrDefault();
                if (findListItem != null)
                    SelectedPickListItem = findListItem;
            }
        }

        /// <summary>
        /// Rebuilds the value rows for the selected list and picks a row: the stored
        /// m_picklistValue if present, else the first row. The collection is replaced first, so a
        /// missing selection, an empty name or a failed fill always leaves an empty grid rather
        /// than the previous list's rows.
        /// </summary>
        private void UpdateDataGrid()
        {
            PickListValueItems = new System.Collections.ObjectModel.ObservableCollection<PickListValueUIItem>();
            if (this.SelectedPickListItem == null)
                return;
            string sPickListName = this.SelectedPickListItem.PickListItem?.Name;
            if (string.IsNullOrEmpty(sPickListName))
                return;
            List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
            // FillPickListData yields pairs whose Key is the row value and Value its description;
            // a false result leaves the grid empty.
            if (BaseUserControl.FillPickListData(sPickListName, m_b2d, data) == false)
                return;
            // Ordinal sort by value, so uppercase comes before lowercase: "b", "A", "B" become
            // "A", "B", "b".
            data.Sort((x, y) => string.Compare(x.Key, y.Key, StringComparison.Ordinal));
            foreach (var it in data)
            {
                // Each row keeps a reference to its owning list's UI item, which
                // TextBox_TextChanged uses to find the picklist entry.
                PickListValueItems.Add(new PickListValueUIItem() { PickListUIItem = this.SelectedPickListItem, Value = it.Key, Description = it.Value });
            }
            // Setting the selection here goes through the SelectedPickListValueItem setter, which
            // also updates the OK and Delete Row buttons.
            if (!string.IsNullOrEmpty(this.m_picklistValue))
            {
                this.SetSelectionListValue(this.m_picklistValue);
            }
            // Only applies when no row is selected yet; a non-empty collection then always ends
            // with a selection.
            if (SelectedPickListValueItem == null && PickListValueItems != null && PickListValueItems.Count > 0)
                SelectedPickListValueItem = PickListValueItems.ElementAt(0);
        }
        /// <summary>
        /// Returns true only when the selected list can be found in m_prj under its internal name
        /// and is flagged read-only; every missing piece yields false, so unknown lists are treated
        /// as editable.
        /// </summary>
        private bool CheckForReadOnlyPickList()
        {
            if (SelectedPickListItem == null)
                return false;
            string sPickListName = SelectedPickListItem.PickListItem?.Name;
            if (string.IsNullOrEmpty(sPickListName))
                return false;
            // Looks the list up again in the project rather than trusting the UI item, so the flag
            // reflects the project's current entry.
            PnPPicklist pl = m_prj?.Picklists[sPickListName];
            if (pl == null)
                return false;
            if (pl.IsReadOnly)
                return true;
            return false;
        }
        /// <summary>
        /// Sets the list and row buttons for the selected list. A read-only list disables Remove
        /// List, Add Row and Delete Row, while OK depends only on whether a row is selected.
        /// </summary>
        private void UpdateButtonStatus()
        {
            bool bReadOnly = CheckForReadOnlyPickList();
            if (bReadOnly)
            {
                RemoveListBtn.IsEnabled = false;
                AddRowBtn.IsEnabled = false;
                DeleteRowBtn.IsEnabled = false;
            }
            else
            {
                AddRowBtn.IsEnabled = true;
                RemoveListBtn.IsEnabled = SelectedPickListItem != null;
                DeleteRowBtn.IsEnabled = SelectedPickListValueItem != null;
            }
            OKBtn.IsEnabled = SelectedPickListValueItem != null;
        }
        /// <summary>
        /// Returns the selected list's internal name (not its display name), an empty string with
        /// no selected list, or null when the item has no picklist.
        /// </summary>
        public string GetSelectionList()
        {
            if (SelectedPickListItem == null)  // NOTE: don't need to verify PickListItems since it can't be null at this time unless there is a real bug...
                return string.Empty;
            return this.SelectedPickListItem.PickListItem?.Name;
        }
        /// <summary>
        /// Selects the row whose value matches sValue ignoring case, falling back to the first row;
        /// does nothing on a null or empty grid.
        /// </summary>
        private void SetSelectionListValue(string sValue)
        {
            if (PickListValueItems == null || PickListValueItems.Count <= 0)
                return;
            var findPLValue = PickListValueItems.Where(plv => { return string.Compare(plv.Value, sValue, StringComparison.OrdinalIgnoreCase) == 0; }).FirstOrDefault();
            if (findPLValue == null)
                SelectedPickListValueItem = PickListValueItems.FirstOrDefault();
            else
                SelectedPickListValueItem = findPLValue;
        }
        /// <summary>
        /// Sets the bound property label; NotifySelectionListModified later derives the property
        /// name from this text.
        /// </summary>
        public void SetPropertyNameLabel(string sLabelName)
        {
            SSName = sLabelName;
        }
        /// <summary>
        /// Returns the selected row's value, or null when no row is selected.
        /// </summary>
        public string GetSelectionListValue()
        {
            return this.SelectedPickListValueItem?.Value;
        }

        /// <summary>
        /// Builds the notification details for a row added or removed in this dialog and raises
        /// SelectionListModified. The property name is the label with one "(P&amp;ID)" or "(P3D)"
        /// tag removed, checked in that order; for example "Size(P&amp;ID)" becomes "Size". The
        /// picklist name, display name and row value come from BaseUserControl's static members,
        /// not from the current selection. m_table must be non-null here.
        /// </summary>
        public void NotifySelectionListModified(SelectionListOperation operation)
        {
            // get the pickList type from the name in DataEngine
            PickListTypePropertyInfo info = new PickListTypePropertyInfo();

            //remove the spc name from the parsed attribute name in Piping
            string sPropName = this.m_SSName;
            if (this.m_SSName.Contains("(P&ID)", StringComparison.Ordinal))
            {
                sPropName = this.m_SSName.Replace("(P&ID)", "");
            }
            else if (this.m_SSName.Contains("(P3D)", StringComparison.Ordinal))
            {
                sPropName = this.m_SSName.Replace("(P3D)", "");
            }
            info.PropertyName = sPropName;
            info.PickListName = BaseUserControl.AddedOrRemovedPickListName;
            info.PickListDisplayName = BaseUserControl.AddedOrRemovedPickListDisplayName;
            info.TableName = m_table.Name;
            this.NotifySelectionListModified(BaseUserControl.AddedOrRemovedRowValue, info, operation);
        }
        //Implementing the PickListDlg.SelectionListModifiedEventHandler 
        public delegate void SelectionListModifiedEventHandler(object sender, SelectionListEventArgs args);

        //Implementing the PickListDlg.SelectionListModified Event
        public static event SelectionListModifiedEventHandler SelectionListModified;

        /// <summary>
        /// Notification when selection list is modified - subscribers responsible for saving file if empty
        /// </summary>
        /// <param name="pickInfo"></param>
        /// <param name="operation"></param>
        public void NotifySelectionListModified(PickListTypePropertyInfo pickInfo, SelectionListOperation operation)
        {
            SelectionListEventArgs args = new SelectionListEventArgs(pickInfo, operation);
            if (PickListDlg.SelectionListModified != null)
            {
                PickListDlg.SelectionListModified(this, args);//raise the event
            }
        }
        /// <summary>
        /// Notification when selection list is modified - subscribers responsible for saving file if empty
        /// </summary>
        /// <param name="rowValue"></param>
        /// <param name="pickInfo"></param>
        /// <param name="operation"></param>
        public void NotifySelectionListModified(string rowValue, PickListTypePropertyInfo pickInfo, SelectionListOperation operation)
        {
            SelectionListEventArgs args = new SelectionListEventArgs(rowValue, pickInfo, operation);
            if (PickListDlg.SelectionListModified != null)
            {
                PickListDlg.SelectionListModified(this, args);//raise the event
            }
        }

        #region bound properties
        /// <summary>
        /// Bound label text naming the property the list is chosen for; also parsed by
        /// NotifySelectionListModified.
        /// </summary>
        public String SSName
        {
            get { return m_SSName; }
            set
            {
                m_SSName = value;
                NotifyPropertyChanged("SSName");
            }
        }

        string m_SSName = "";
        /// <summary>
        /// Bound list of picklists. The collection is replaced wholesale after sorting or adding,
        /// so the setter's notification makes bindings rebind to the new instance.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PickListUIItem> PickListItems
        {
            get { return m_pickListItems; }
            set
            {
                this.m_pickListItems = value;
                NotifyPropertyChanged("PickListItems");
            }
        }
        private System.Collections.ObjectModel.ObservableCollection<PickListUIItem> m_pickListItems;
        /// <summary>
        /// The list chosen in the list box. The setter only notifies; the grid is refilled by
        /// PickListListBox_SelectionChanged, not here.
        /// </summary>
        public PickListUIItem SelectedPickListItem
        {
            get { return m_selPickListItem; }
            set
            {
                this.m_selPickListItem = value;
                NotifyPropertyChanged("SelectedPickListItem"); // This will update the TextBox in the template
            }
        }
        private PickListUIItem m_selPickListItem;

        /// <summary>
        /// observable collection of picklist data to be rendered
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PickListValueUIItem> PickListValueItems
        {
            get 
            {
                return m_pickListValueItems; 
            }
            set
            {
                this.m_pickListValueItems = value;
                NotifyPropertyChanged("PickListValueItems");
            }
        }
        private System.Collections.ObjectModel.ObservableCollection<PickListValueUIItem> m_pickListValueItems;

        /// <summary>
        /// The row chosen in the grid, also set by code after refills, adds and deletes.
        /// </summary>
        public PickListValueUIItem SelectedPickListValueItem
        {
            get { return m_selectedPLValueItem; }
            set
            {
                this.m_selectedPLValueItem = value;
                NotifyPropertyChanged("SelectedPickListValueItem"); // This will update the TextBox in the template
                // Every change of value selection, including ones made by the grid binding,
                // re-enables OK from this setter, and Delete Row unless the list is read-only.
                DeleteRowBtn.IsEnabled = this.m_selectedPLValueItem != null && !CheckForReadOnlyPickList() ? true : false;
                OKBtn.IsEnabled = this.m_selectedPLValueItem != null ? true : false;
            }
        }
        PickListValueUIItem m_selectedPLValueItem;

        #endregion
        /// <summary>
        /// Adds a new list through HandleAddNewList; its result is not needed here.
        /// </summary>
        private void AddListBtn_Click(object sender, RoutedEventArgs e)
        {
            HandleAddNewList();
        }
        /// <summary>
        /// Asks for a new list name and sharing choice, creates the list in m_prj (and in
        /// m_otherPrj when shared), adds it to the UI sorted and selected, and logs the choice.
        /// initName prefills the name for the import path. Returns the name dialog's result, or
        /// false if anything throws.
        /// </summary>
        private bool? HandleAddNewList(string initName = null)
        {
            try
            {
                // Names from both parts are handed to AddPickListDlg so it has the existing names
                // of this part and the counterpart.
                var picklistNames = PickListItems?.Select(pl => pl.PickListItem.Name).ToList();
                List<string> otherPLNames = m_otherPrj?.Picklists?.ToList().Select(pl => pl.Name).ToList();
                AddPickListDlg dlg = new AddPickListDlg(picklistNames, otherPLNames);
                if (!string.IsNullOrEmpty(initName))
                    dlg.SetInitName(initName);
                var res = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(this, dlg);
                if (res == true)
                {
                    bool bShared = dlg.ShareCheckBox.IsChecked == true;
                    string picklistName = dlg.NameTextBox.Text.Trim();
                    // The new list starts with an empty second argument and the chosen shared
                    // flag.
                    PnPPicklist newPL = m_prj.Picklists.Add(picklistName, string.Empty, bShared);
                    // A shared list is created in both parts under the same name so later row
                    // edits can be mirrored by name.
                    if (bShared == true && m_otherPrj != null)
                        m_otherPrj.Picklists?.Add(picklistName, string.Empty, bShared);
                    PickListUIItem newPLUIItem = new PickListUIItem() { DisplayName = picklistName, PickListItem = newPL, IsShared = bShared };
                    this.m_pickListItems.Add(newPLUIItem);
                    // Re-sorts with an ordinal case-insensitive comparer, which can order some
                    // names differently from the culture comparer used in FillListBox.
                    this.PickListItems = new System.Collections.ObjectModel.ObservableCollection<PickListUIItem>(this.m_pickListItems.OrderBy(pl => { return pl.DisplayName; }, StringComparer.OrdinalIgnoreCase));
                    NotifyPropertyChanged("PickListItems");
                    // Selecting the new item makes it the target for later merges; ImportBtn_Click
                    // relies on this after a 1004 choice.
                    this.SelectedPickListItem = newPLUIItem;

                    // Usage waypoint for Project Setup recording whether the new list was shared,
                    // as the string "True" or "False".
                    PnPCIPWayPoint pnPCIPWayPoint = new PnPCIPWayPoint(PnPCIPWayPoint.s_ProjectSetup, string.Empty, false);
                    pnPCIPWayPoint.AddAttribute(PickListDlg.STATE_SS_OPERATION, PickListDlg.Attribute_ISSHARED, (object)(bShared ? "True" : "False"));
                    pnPCIPWayPoint.LogCIP(1);
                }
                return res;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the import task dialog template for the conflict or non-conflict case and gives it
        /// this file's buttons. Only the non-conflict instruction is formatted, with the list name
        /// in its first placeholder.
        /// </summary>
        private TaskDialog CreateImportDialog(string plName, bool bConflict)
        {
            TaskDialog importdlg;
            if(bConflict)
            {
                importdlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.ImportSelectionList.WithConflict") as TaskDialog;
            }
            else
            {
                importdlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.ImportSelectionList.WithoutConflict") as TaskDialog;
                string strMainInstruction = importdlg.MainInstruction;
                importdlg.MainInstruction = string.Format(strMainInstruction, plName);
            }
            // Uses the AutoCAD main window's icon for the dialog.
            importdlg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
            SetImportDlgButtons(importdlg, plName, bConflict);
            return importdlg;
        }
        /// <summary>
        /// Replaces the template's buttons with ones whose IDs ImportBtn_Click tests. Conflict:
        /// 1003 updates the existing list and 1004 imports as a new list. No conflict: 1001 imports
        /// as a new list and 1002 imports into the selected list. Does nothing for a null dialog.
        /// </summary>
        private void SetImportDlgButtons(TaskDialog importdlg, string plName, bool bConflict)
        {
            if (importdlg == null)
                return;
            importdlg.Buttons?.Clear();
            if (bConflict)
            {
                // TaskDialogButton is a value type, as the field assignments on a default value
                // show, so each Add stores a copy.
                TaskDialogButton replaceExistPLBtn = default;
                replaceExistPLBtn.ButtonId = 1003;
                replaceExistPLBtn.ButtonText = string.Format(LocalResources.IDS_UPDATE_EXSITING_SELECTION_LIST, plName, "\n");
                importdlg.Buttons.Add(replaceExistPLBtn);

                TaskDialogButton importBtn = default;
                importBtn.ButtonId = 1004;
                importBtn.ButtonText = string.Format(LocalResources.IDS_IMPORT_A_NEW_SELECTION_LIST_WITHPROMPT, "\n", plName);
                importdlg.Buttons.Add(importBtn);
            }
            else
            {
                TaskDialogButton importBtn = default;
                importBtn.ButtonId = 1001;
                importBtn.ButtonText = string.Format(LocalResources.IDS_IMPORT_A_NEW_SELECTION_LIST, "\n", plName);
                importdlg.Buttons.Add(importBtn);

                // Reusing importBtn for the second button leaves the first one unchanged because
                // Buttons already holds its own copy.
                importBtn.ButtonId = 1002;
                // The selected list's display name is filled in; with no selection the placeholder
                // is formatted with null.
                importBtn.ButtonText = string.Format(LocalResources.IDS_IMPORT_TO_SELECTED_LIST, SelectedPickListItem?.DisplayName, "\n");
                importdlg.Buttons.Add(importBtn);
            }
        }
        /// <summary>
        /// Add pl to project. it will try to merge it to prj2 if it exists. If it exists, and bMergeConflict is false, then the pl will be renamed in prj2
        /// </summary>
        /// <param name="prj1"></param>
        /// <param name="prj2"></param>
        /// <param name="pl"></param>
        private void AddPickListToPrjs(Project prj1, Project prj2, PnPPicklist pl, bool bMergeConflict = true)
        {
            // Nothing happens without a target project or list; prj2 may be null, in which case pl
            // is only added to prj1.
            if (prj1 == null || pl == null)
                return;
            // Looks for a list with exactly the same name, case-sensitive, in the counterpart.
            var plFind = prj2?.Picklists?.FirstOrDefault(c => { return c.Name == pl.Name; });
            if(plFind != null)
            {
                // For bMergeConflict false the counterpart's list is kept under a unique name and
                // its old entry removed, freeing the name for pl. For example, with "Size" and
                // "Size_1" already in prj2 the old list becomes "Size_2".
                if (!bMergeConflict)//select import a new pl, in this case, the plfind should be renamed and then add to prj2
                {
                    string plUniqueName = GenerateUniquePickListName(plFind.Name, prj2);
                    prj2.AddOrReplacePickList(plFind, plUniqueName);
                    prj2.Picklists.Remove(plFind.Name);

                }
                else//select import to selected pl, in this case, plfind should be merged into pl and then add to prj2
                    plFind.ToList()?.ForEach(pli => 
                    {
                        if(!pl.Contains(pli.Value))
                            pl.Add(pli.Value, pli.Description);
                    });
            }
            // pl is written to both parts last, so after either branch both hold pl's contents
            // under its name.
            prj1.AddOrReplacePickList(pl);
            prj2?.AddOrReplacePickList(pl);
        }
        /// <summary>
        /// Deletes the selected list after confirmation, or for a shared list offers to delete it
        /// from both parts (1001) or just unshare it (1002). A list is removed only if
        /// IsPickListInUse reports it unused in this part, and for shared lists in the other part
        /// too. The wait cursor is always cleared in finally.
        /// </summary>
        private void RemoveListBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedPickListItem == null)
                return;
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // Saves the owning form's file-name-format settings before the project picklists
                // change.
                m_form.m_fileNameFormatUserCtrl?.SaveSettings();

                // get the pickListName from the currently selected item           
                string sPickListName = this.SelectedPickListItem.PickListItem?.Name;
                string sPLDisplayName = this.SelectedPickListItem.DisplayName;
                bool bShared = this.SelectedPickListItem.IsShared;
                bool bUpdatePLItems = false;
                if(bShared == true)
                {
                    TaskDialog dlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.DeleteSharedSelectionList") as TaskDialog;
                    string strMainInstruction = dlg.MainInstruction;
                    dlg.MainInstruction = string.Format(strMainInstruction, sPLDisplayName);

                    TaskDialogButton deleteSharePLBtn = default;
                    deleteSharePLBtn.ButtonId = 1001;
                    deleteSharePLBtn.ButtonText = string.Format(LocalResources.IDS_DELETE_SHARED_LIST_BUTTON1001_TEXT, sPLDisplayName, "\n", sPLDisplayName);
                    dlg.Buttons.Add(deleteSharePLBtn);

                    TaskDialogButton changeSharedPLBtn = default;
                    changeSharedPLBtn.ButtonId = 1002;
                    changeSharedPLBtn.ButtonText = string.Format(LocalResources.IDS_DELETE_SHARED_LIST_BUTTON1002_TEXT, sPLDisplayName, "\n", sPLDisplayName);
                    dlg.Buttons.Add(changeSharedPLBtn);
                    dlg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
                    // The dialog is shown owned by this window's handle and returns the clicked
                    // button ID.
                    int btn = dlg.Show(new WindowInteropHelper(this).Handle);
                    if (btn == 1001)
                    {
                        // Both parts are checked, since deleting a shared list removes it from
                        // each.
                        if (BaseUserControl.IsPickListInUse(sPickListName, true, this.m_b2d) == false && BaseUserControl.IsPickListInUse(sPickListName, true, !this.m_b2d) == false)
                        {
                            if(m_prj?.Picklists?.Contains(sPickListName) == true)
                            {
                                // Only a successful removal from m_prj updates the UI; a removal
                                // from the other part alone does not.
                                if(m_prj.Picklists?.Remove(sPickListName) == true)
                                    bUpdatePLItems = true;
                            }
                            if(m_otherPrj?.Picklists?.Contains(sPickListName) == true)
                            {
                                m_otherPrj.Picklists?.Remove(sPickListName);
                            }
                        }
                    }
                    else if(btn == 1002)
                    {
                        // Unsharing keeps the list in both parts and only clears the shared flag
                        // through SetPickListSharedStatus.
                        SelectedPickListItem.IsShared = false;
                        SetPickListSharedStatus(sPickListName, false);
                    }
                }
                else
                {
                    string sMsg = string.Format(LocalResources.IDS_PS_DEL_SEL_LIST, sPLDisplayName);
                    string caption = LocalResources.IDS_PS_DLG_TITLE_CONFIRM_DELETE;
                    if (System.Windows.MessageBox.Show(sMsg, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        // A non-shared list is checked for use only in this part.
                        if (BaseUserControl.IsPickListInUse(sPickListName, true, this.m_b2d) == false && this.m_prj != null)
                        {
                            if (m_prj?.Picklists?.Contains(sPickListName) == true)
                            {
                                if (m_prj.Picklists?.Remove(sPickListName) == true)
                                    bUpdatePLItems = true;
                            }
                        }
                    }
                }
                // Removes the UI item and selects the one that moved into its place, or the first.
                // For example, deleting index 2 of three items leaves two, so index 2 is out of
                // range and item 0 is selected.
                if(bUpdatePLItems)
                {
                    int indx = PickListItems.IndexOf(SelectedPickListItem);
                    PickListItems.Remove(SelectedPickListItem);
                    if (indx < 0 || indx >= PickListItems.Count)
                        indx = 0;
                    SelectedPickListItem = PickListItems.ElementAt(indx);
                }                
            }
            catch
            {
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Adds a value row after the selected row, or at the top when none is selected, and writes
        /// it into the project list, and into the counterpart's list when shared. The modification
        /// notification is raised whenever the dialog returns OK.
        /// </summary>
        private void AddRowBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedPickListItem == null || this.SelectedPickListItem.PickListItem == null)
                return;

            // get the pickList
            AddItemDlg addItemDlg = new AddItemDlg(LocalResources.IDS_PS_ADD_ROW,
                                                LocalResources.IDS_PS_VALUE,
                                                LocalResources.IDS_PS_DESCRIPTION,
                                                "ProjectSetupPIDObjectDefinitionsSelectionListPropertyAddRow");
            addItemDlg.SetType(PanelType.ePickList);   // only set UI type initial to the created time if it is a pickList.
            if (this.PickListValueItems != null)
            {
                // The current values go to AddItemDlg through SetList.
                string[] pickListValues = this.PickListValueItems?.Select(plv => { return plv.Value; })?.ToArray();
                addItemDlg.SetList(pickListValues);
            }

            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(
                    new WindowInteropHelper(this).Handle, addItemDlg) == System.Windows.Forms.DialogResult.OK)
            {
                string sValue = addItemDlg.m_textBoxName.Text.Trim();
                string sDesc = addItemDlg.m_textBoxDesc.Text.Trim();
                // indx stays -1 without a selected row, so Insert(indx + 1) puts the new row
                // first; with row 2 selected the new row lands at index 3.
                int indx = -1;
                if (PickListValueItems == null)
                    PickListValueItems = new System.Collections.ObjectModel.ObservableCollection<PickListValueUIItem>();
                else if (SelectedPickListValueItem != null)
                    indx = PickListValueItems.IndexOf(SelectedPickListValueItem);
                var newPLVItem = new PickListValueUIItem() { PickListUIItem = SelectedPickListItem, Value = sValue, Description = sDesc };
                PickListValueItems.Insert(indx + 1, newPLVItem);
                if (SelectedPickListValueItem == null)//probably not necessary as there should always be an item selected for us to add one
                    SelectedPickListValueItem = newPLVItem;
                // A row now exists, so Delete Row is enabled directly; the setter is not used when
                // a row was already selected.
                DeleteRowBtn.IsEnabled = true;

                // update pickList
                try
                {
                    string sNewPLName = this.SelectedPickListItem.PickListItem.Name;
                    // Add returns null when the value is not added, and then neither the tracking
                    // update nor the mirror runs. Any exception is swallowed, leaving the UI row
                    // in place.
                    if (this.m_prj.Picklists[sNewPLName].Add(sValue, sDesc) != null)
                    {
                        // track if new value has been added for either type of object
                        string sPLDisplayName = this.SelectedPickListItem.PickListItem.DisplayName;
                        // Records the added value with its list's name and display name in
                        // BaseUserControl, which NotifySelectionListModified reads back.
                        BaseUserControl.UpdatePickListInfo(sNewPLName, sPLDisplayName, sValue, true);
                        // The counterpart list is addressed by the same name, which
                        // HandleAddNewList and AddPickListToPrjs keep identical for shared lists.
                        if (this.SelectedPickListItem.PickListItem.IsShared == true && m_otherPrj != null)
                            this.m_otherPrj.Picklists[sNewPLName].Add(sValue, sDesc);//if the pl is shared, update the other project as well
                    }
                }
                catch 
                {
                }
                this.NotifySelectionListModified(SelectionListOperation.AddRow);
            }
        }

        /// <summary>
        /// After a Yes confirmation, removes the selected row from the grid and from the project
        /// list, and from the counterpart's list when shared, then raises the modification
        /// notification.
        /// </summary>
        private void DeleteRowBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedPickListItem == null || this.SelectedPickListItem.PickListItem == null || this.SelectedPickListValueItem == null)
                return;
            string caption = LocalResources.IDS_PS_DLG_TITLE_CONFIRM_DELETE;
            string sMsg = LocalResources.IDS_PS_ARE_SURE_DELETE;
            if (System.Windows.MessageBox.Show(sMsg, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;
            // The index is taken before removal so the row that moves up into it can be selected
            // next.
            int currentIndex = PickListValueItems.IndexOf(this.SelectedPickListValueItem);
            string removeValue = this.SelectedPickListValueItem.Value;
            PickListValueItems.Remove(this.SelectedPickListValueItem);
            // Deleting index 4 of five rows leaves four, so index 4 is out of range and row 0 is
            // selected.
            if (PickListValueItems.Count < 1)
            {
                DeleteRowBtn.IsEnabled = false;
            } else if (currentIndex < PickListValueItems.Count && currentIndex >= 0)
                SelectedPickListValueItem = this.PickListValueItems.ElementAt(currentIndex);
            else
                SelectedPickListValueItem = PickListValueItems.ElementAt(0);
            // update pickList
            try
            {
                // The value's localized string is removed before the project entry; this happens
                // even if the later removal fails.
                m_prj?.OwnerPlantProject?.GetStringTableReader()?.RemoveLocalizedString(AppStringTableReader.StringTableType.eValues, removeValue);
                string sPickListName = this.SelectedPickListItem.PickListItem.Name;
                if (this.m_prj.Picklists[sPickListName].Remove(removeValue))
                {
                    string sPLDisplayName = this.SelectedPickListItem?.PickListItem.DisplayName;
                    // Records the removed value in BaseUserControl for the notification that
                    // follows.
                    BaseUserControl.UpdatePickListInfo(sPickListName, sPLDisplayName, removeValue, false);
                    if (this.SelectedPickListItem.PickListItem.IsShared == true)
                    {
                        // Picks the counterpart from m_b2d, the same part as m_otherPrj.
                        Project otherProj = this.m_b2d ? m_prj3d : m_prj2d;
                        if(otherProj != null)
                            otherProj.Picklists[sPickListName].Remove(removeValue);
                    }
                }   
            }
            catch  
            {
            }
            this.NotifySelectionListModified(SelectionListOperation.DeleteRow);
        }

        /// <summary>
        /// Setting DialogResult ends the modal dialog with true; the selection getters still read
        /// the chosen list and row afterwards.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic for this dialog by its key.
            HelpHookup.InvokeHelp("ProjectSetupPIDObjectDefinitionsSelectionListProperty");
        }

        private void PickListListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // UpdateDataGrid must run first. Its selection of a value goes through the setter,
            // which enables Delete Row unless the list is read-only. UpdateButtonStatus then sets
            // the other buttons for the list.
            UpdateDataGrid();
            UpdateButtonStatus();
        }
        /// <summary>
        /// Exports either the selected list or all listed lists to an Excel file, one sheet per
        /// list, with Value and Description columns. Sheets are named by internal list name, and
        /// names longer than ExcelUtils.MAXSHEETNAMELENGTH are normalized after the user agrees to
        /// continue. Errors are swallowed.
        /// </summary>
        private void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            string sPLName = this.SelectedPickListItem?.DisplayName;
            PnPExportDataDlg exportDlg = new PnPExportDataDlg(this.m_prj, sPLName, ExportDlgType.ePLExport, this.m_b2d);
            System.Windows.Forms.DialogResult ret = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(
                                  new WindowInteropHelper(this).Handle, exportDlg);
            if (System.Windows.Forms.DialogResult.OK == ret)
            {
                string outputPath = exportDlg.OutputFile;
                if (string.IsNullOrEmpty(outputPath))
                    return;
                try
                {
                    // bRename is set whenever any name must be normalized, and it triggers the
                    // continue prompt before anything is written.
                    bool bRename = false;
                    ArrayList srcs = new ArrayList();
                    System.Collections.Specialized.StringCollection sheets = new System.Collections.Specialized.StringCollection();
                    List<string> props = new List<string> { ValueColumnName, DescriptionColumnName };
                    if (exportDlg.SelectionSetExportType == SelectionSetExportType.ePickList)
                    {
                        if (this.SelectedPickListItem == null || this.SelectedPickListItem.PickListItem == null)
                            return;
                        string sheetName = this.SelectedPickListItem.PickListItem.Name;
                        // A single list has no other sheet to clash with, so no existing names are
                        // passed to NormalizeSheetName.
                        if(SelectedPickListItem.PickListItem.Name.Length > ExcelUtils.MAXSHEETNAMELENGTH)
                        {
                            bRename = true;
                            sheetName = ExcelUtils.NormalizeSheetName(SelectedPickListItem.PickListItem.Name, null);
                        }
                        srcs.Add(ConvertPickListToSheet(this.SelectedPickListItem.PickListItem, sheetName, props));
                        sheets.Add(sheetName);
                    }
                    else if (exportDlg.SelectionSetExportType == SelectionSetExportType.eAllPickList)
                    {
                        // retrieve all the picklists - actual PickListItems from the UIItems
                        if (this.PickListItems == null || this.PickListItems.Count <= 0)
                            return;
                        List<PnPPicklist> lst = this.PickListItems?.Select(pli => pli.PickListItem)?.ToList();
                        if (lst == null || lst.Count <= 0)
                            return;
                        // Short names go in first so that normalized long names can be checked
                        // against all of them.
                        lst.Where(pl => pl.Name.Length <= ExcelUtils.MAXSHEETNAMELENGTH)?.ToList()?.ForEach(pl =>
                        {
                            srcs.Add(ConvertPickListToSheet(pl, pl.Name, props));
                            sheets.Add(pl.Name);
                        });
                        var longgerPlList = lst.Where(pl => pl.Name.Length > ExcelUtils.MAXSHEETNAMELENGTH)?.ToList();
                        if (longgerPlList != null && longgerPlList.Count > 0)
                            bRename = true;
                        longgerPlList?.ForEach(pl =>
                        {
                            // The existing-name set is rebuilt for each long list, so it also
                            // contains names given to earlier long lists, and two long names that
                            // normalize alike get distinct sheets.
                            Dictionary<string, ISheetDescription> existingNames = new Dictionary<string, ISheetDescription>();
                            foreach (string name in sheets)
                                existingNames.Add(name, null);
                            string newName = ExcelUtils.NormalizeSheetName(pl.Name, existingNames?.Keys);
                            srcs.Add(ConvertPickListToSheet(pl, newName, props));
                            sheets.Add(newName);
                        });
                    }
                    if (bRename && !ContinueExportTaskDialog())
                        return;
                    // Sheet names and sources are appended in the same order, so the nth sheet
                    // receives the nth source.
                    PnPExportTarget exportTarget = ExcelManager.CreateExportTargets(outputPath, sheets);
                    PnPExportManager exportManager = new PnPExportManager(null, exportTarget, srcs);
                    exportManager.Export(conciseMode: false, null, false);  // Exporting default mode with no style override.
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// Wraps one list as an export source: a DataTable of its rows under the sheet name, with
        /// the column list as headers.
        /// </summary>
        private PnPExcelSheetExportSource ConvertPickListToSheet(PnPPicklist pl, string sheetName, List<string> props)
        {
            DataTable dataTable = FillData(pl, sheetName, props);
            return new PnPExcelSheetExportSource(sheetName, props, dataTable);
        }
        /// <summary>
        /// Asks whether to continue an export that renames sheets; returns true only for button
        /// 1001, so closing the dialog or 1002 cancels.
        /// </summary>
        private bool ContinueExportTaskDialog()
        {
            TaskDialog dlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.ExportSelectionList.ExceedMaxLength") as TaskDialog;

            TaskDialogButton continueBtn = default;
            continueBtn.ButtonId = 1001;
            continueBtn.ButtonText = string.Format(LocalResources.IDS_EXPORT_SELECTION_LIST_BUTTON1001_TEXT, "\n");
            dlg.Buttons.Add(continueBtn);

            TaskDialogButton cancelBtn = default;
            cancelBtn.ButtonId = 1002;
            cancelBtn.ButtonText = LocalResources.IDS_EXPORT_SELECTION_LIST_BUTTON1002_TEXT;
            dlg.Buttons.Add(cancelBtn);
            dlg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
            int btn = dlg.Show(new WindowInteropHelper(this).Handle);
            if (btn != 1001)
                return false;
            return true;

        }
        /// <summary>
        /// Builds a DataTable with one column per name in cols and one row per picklist item. Rows
        /// always write the Value and Description columns, so cols must contain those names or
        /// adding a row throws. Returns null for a null list, an empty name or no columns.
        /// </summary>
        private DataTable FillData(PnPPicklist pl, string name, List<string> cols)
        {
            if (pl == null || string.IsNullOrEmpty(name) || cols == null || cols.Count <= 0)
                return null;
            DataTable dt = new DataTable(name);
            // add the header
            cols.ForEach(p =>
            {
                dt.Columns.Add(p);
            });
            // fill data
            pl?.ToList()?.ForEach(pli => 
            {
                DataRow row = dt.NewRow();
                row[ValueColumnName] = pli.Value;
                row[DescriptionColumnName] = pli.Description;
                dt.Rows.Add(row);
            });
            return dt;
        }
        /// <summary>
        /// Reads each named worksheet as a picklist keyed by sheet name, taking values from the
        /// column headed "Value" and descriptions from the same row of the column headed
        /// "Description" (headers matched ignoring case). For example, A1 "Value", B1
        /// "Description", A2 "2in", B2 "Two inch" yields ("2in", "Two inch"). Sheets without a
        /// Value column are skipped.
        /// </summary>
        private Dictionary<string, List<Tuple<string, string>>> ParseExcelData(ClosedXML.Excel.IXLWorkbook wb)
        {
            Dictionary<string, List<Tuple<string, string>>> plDic = new Dictionary<string, List<Tuple<string, string>>>();
            var wss = wb.Worksheets;
            if (wss == null)
                return plDic;
            wss.ToList()?.ForEach(ws => 
            {
                if (ws == null || string.IsNullOrEmpty(ws.Name))
                    return;
                string plName = ws.Name;
                // try to find the Value column
                IXLColumn valueColumn = ws.ColumnsUsed()?.Where(col =>
                {
                    return string.Compare(col?.CellsUsed()?.ElementAt(0)?.Value.ToString(), ValueColumnName, StringComparison.OrdinalIgnoreCase) == 0;
                })?.FirstOrDefault();
                if (valueColumn == null || valueColumn.CellsUsed() == null)
                    return;
                IXLColumn desColumn = ws.ColumnsUsed()?.Where(col =>
                {
                    return string.Compare(col?.CellsUsed()?.ElementAt(0)?.Value.ToString(), DescriptionColumnName, StringComparison.OrdinalIgnoreCase) == 0;
                })?.FirstOrDefault();
                List<Tuple<string, string>> plis = new List<Tuple<string, string>>();
                // The list is registered before its rows are read, so a sheet with a header and no
                // values still appears with an empty list.
                if (!plDic.ContainsKey(plName))
                    plDic.Add(plName, plis);
                valueColumn.CellsUsed()?.ToList()?.ForEach(cell =>
                {
                    if (cell == null)
                        return;
                    string valueFromExcel = cell.Value.ToString();
                    // Empty cells and any cell whose text equals "Value", not only the header, are
                    // skipped.
                    if (string.IsNullOrEmpty(valueFromExcel) || string.Compare(valueFromExcel, ValueColumnName, StringComparison.OrdinalIgnoreCase) == 0)
                        return;
                    string desFroExcel = string.Empty;
                    if (desColumn != null && desColumn.CellsUsed() != null)
                    {
                        try
                        {
                            // The description is read from the row of the value cell; a failed
                            // read leaves it empty, and a missing Description column gives empty
                            // descriptions.
                            var cellInDesColumn = desColumn.Cell(cell.WorksheetRow().RowNumber());
                            desFroExcel = cellInDesColumn?.Value.ToString();
                        }
                        catch { }
                    }
                    Tuple<string, string> tuple = new Tuple<string, string>(valueFromExcel, desFroExcel);
                    plis.Add(tuple);
                });
            });
            return plDic;
        }
        /// <summary>
        /// Imports lists from an .xlsx file chosen from the Documents folder. Each sheet is matched
        /// to a listed picklist by internal name ignoring case; matches ask whether to update the
        /// existing list or import a new one, and non-matches create a new list or merge into the
        /// selected one. A sheet named by a normalized export name no longer matches its source
        /// list.
        /// </summary>
        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            string sSelectedFilePath = string.Empty;
            System.Collections.Specialized.StringCollection fileExtensions = new System.Collections.Specialized.StringCollection();
            fileExtensions.Add("xlsx");
            string sDefaultFolderPath= Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (Util.SelectFileUsingNETDialog(out sSelectedFilePath, LocalResources.IDS_EXCEL_FILE_FILTER, fileExtensions, true, LocalResources.IDS_SElECTION_LIST_IMPORT, sDefaultFolderPath))
            {
                try
                {
                    using (XLWorkbook wb = ExcelUtils.GetWorkbook(sSelectedFilePath, false))
                    {
                        if (wb == null)
                            return;
                        // Nothing happens for an unreadable workbook or one with no usable sheets.
                        Dictionary<string, List<Tuple<string, string>>> plDic = ParseExcelData(wb);
                        if (plDic == null || plDic.Count <= 0)
                            return;
                        foreach (var item in plDic)
                        {
                            // Each sheet is handled in its own try block, so a failure on one
                            // sheet does not stop the others.
                            try
                            {
                                string plName = item.Key;

                                PickListUIItem plItem = PickListItems.Where(pli => { return string.Compare(pli.PickListItem.Name, plName, StringComparison.OrdinalIgnoreCase) == 0; })?.FirstOrDefault();
                                if (plItem == null)
                                {
                                    // With several sheets no question is asked and 1001 is
                                    // assumed, so every unmatched sheet becomes a new list.
                                    int btn = 1001;
                                    if (plDic.Count == 1)
                                    {
                                        TaskDialog dlg = CreateImportDialog(plName, false);
                                        btn = dlg.Show(new WindowInteropHelper(this).Handle);
                                    }
                                    
                                    if(btn == 1001)
                                    {
                                        // Imported new lists are never shared, and the UI item is
                                        // appended without re-sorting and with the default
                                        // IsShared value.
                                        PnPPicklist newPL = this.m_prj.Picklists?.Add(plName, string.Empty, false);
                                        item.Value?.ForEach(pli =>
                                        {
                                            newPL.Add(pli.Item1, pli.Item2);
                                        });
                                        PickListUIItem newPItem = new PickListUIItem() { DisplayName = plName, PickListItem = newPL };
                                        this.PickListItems.Add(newPItem);
                                    }
                                    // 1002 merges the sheet into the currently selected list and
                                    // refreshes the grid.
                                    if(btn == 1002)
                                    {
                                        item.Value?.ForEach(plv =>
                                        {
                                            MergePickListItem(this.SelectedPickListItem.PickListItem, plv.Item1, plv.Item2);
                                        });
                                        UpdateDataGrid();
                                    }
                                }
                                else
                                {
                                    TaskDialog dlg = CreateImportDialog(plName, true);
                                    int btn = dlg.Show(new WindowInteropHelper(this).Handle);
                                    // 1003 merges into the matched list; the grid is refreshed
                                    // only when that list's display name equals the sheet name
                                    // ignoring case.
                                    if(btn == 1003)
                                    {
                                        item.Value?.ForEach(plv =>
                                        {
                                            MergePickListItem(plItem.PickListItem, plv.Item1, plv.Item2);
                                        });
                                        if (string.Compare(SelectedPickListItem.DisplayName, plName, StringComparison.OrdinalIgnoreCase) == 0)
                                            UpdateDataGrid();
                                    }
                                    if(btn == 1004)
                                    {
                                        // 1004 creates a new list with the sheet name prefilled.
                                        // HandleAddNewList selects it on OK, so the merge targets
                                        // it.
                                        bool? res = HandleAddNewList(plName);
                                        if (res == true)
                                        {
                                            item.Value?.ForEach(plv =>
                                            {
                                                MergePickListItem(this.SelectedPickListItem.PickListItem, plv.Item1, plv.Item2);
                                            });
                                            UpdateDataGrid();
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        // After the loop, the entry stored under the with-conflict import dialog's
                        // key is removed from TaskDialog's hideable-dialog settings.
                        Autodesk.Internal.Windows.HideableDialogSettingsDictionary hideableDlgSettingsDic = TaskDialog.HideableDialogSettingsDictionary;
                        if(hideableDlgSettingsDic?.ContainsKey("PnPProjectSetup.ImportSelectionList.WithConflict") == true)
                        {
                            hideableDlgSettingsDic.Remove("PnPProjectSetup.ImportSelectionList.WithConflict");
                        }
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Adds one value to a list or updates its description, mirroring the change into the
        /// counterpart's same-named list when the target is shared. An empty value is ignored.
        /// </summary>
        private void MergePickListItem(PnPPicklist targetPl, string value, string description)
        {
            if (targetPl == null || string.IsNullOrEmpty(value))
                return;
            if (targetPl.Contains(value))
            {
                // An existing value's description changes only when the new one is non-empty and
                // differs ignoring case. With "2in"/"Two inch" stored, "two INCH" or "" changes
                // nothing and "2 inch" replaces it.
                if (!string.IsNullOrEmpty(description) &&
                    string.Compare(targetPl[value].Description, description, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    targetPl[value].Description = description;
                    if(targetPl.IsShared)
                    {
                        if (m_otherPrj?.Picklists?.Contains(targetPl.Name) == true)
                        {
                            PnPPicklist plOther = m_otherPrj?.Picklists[targetPl.Name];
                            // The mirror touches only a counterpart row that exists, and never
                            // adds one.
                            if (plOther != null && plOther.Contains(value))
                                plOther[value].Description = description;
                        }
                    }
                }
            }
            else
            {
                targetPl.Add(value, description);
                if (targetPl.IsShared)
                {
                    if (m_otherPrj?.Picklists?.Contains(targetPl.Name) == true)
                    {
                        PnPPicklist plOther = m_otherPrj?.Picklists[targetPl.Name];
                        // A new value is added to the counterpart only when it is missing there,
                        // so existing counterpart rows keep their descriptions.
                        if (plOther != null && !plOther.Contains(value))
                            plOther.Add(value, description);
                    }
                }
            }
        }

        /// <summary>
        /// Returns plName if no list in prj has that name ignoring case, otherwise the first free
        /// name of the form plName_1, plName_2 and so on. For example, with "Size" and "size_1"
        /// taken the result is "Size_2". Returns null for an empty name or a null project.
        /// </summary>
        private string GenerateUniquePickListName(string plName, Project prj)
        {
            if (string.IsNullOrEmpty(plName) || prj == null)
                return null;
            if (prj.Picklists == null || prj.Picklists.Count <= 0)
                return plName;
            string res = plName;
            int i = 1;
            while (prj.Picklists.Any(pl =>
            {
                return string.Compare(pl.Name, res, System.StringComparison.OrdinalIgnoreCase) == 0;
            }))
            {
                // Each candidate is built from the original name, so suffixes never stack into
                // "Size_1_2".
                res = plName + "_" + i.ToString();
                i++;
            }
            return res;
        }
        /// <summary>
        /// Use for updating description of picklistitem in data grid in Manage Project Set dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            if (tb == null || tb.DataContext == null)
                return;
            try
            {
                PickListValueUIItem pickListValueModel = tb.DataContext as PickListValueUIItem;
                if (pickListValueModel != null)
                {
                    PnPPicklistItem plItem = pickListValueModel.PickListValueItem;
                    if (plItem == null)
                        plItem = pickListValueModel.PickListUIItem?.PickListItem?[pickListValueModel.Value];
                    if(plItem != null)
                    {
                        // The string-table type is chosen by m_b2d, and the opposite type is used
                        // for the counterpart below; the picklist key is the item's owning list
                        // name.
                        plItem.Description = tb.Text;
                        // save description in localization file
                        m_prj?.OwnerPlantProject?.GetStringTableReader()?.SetLocalizedString(m_b2d ? AppStringTableReader.StringTableType.eValues : AppStringTableReader.StringTableType.ePAndIDSelectionSetValues, plItem.Owner.Name, pickListValueModel.Value, tb.Text);
                        // to make sure the program saves the drop down picklist values as well in Description of dictionary table within PnP database
                        if (this.SelectedPickListItem.PickListItem.IsShared == true && this.m_otherPrj != null)
                        {
                            // The counterpart list is looked up by the selected list's internal
                            // name and changed only if it has the same value.
                            PnPPicklist otherPl = m_otherPrj?.Picklists[this.SelectedPickListItem.PickListItem.Name];
                            if (otherPl != null && otherPl.Contains(pickListValueModel.Value))
                            {
                                otherPl[pickListValueModel.Value].Description = tb.Text;
                                m_otherPrj?.OwnerPlantProject?.GetStringTableReader()?.SetLocalizedString(m_b2d ? AppStringTableReader.StringTableType.ePAndIDSelectionSetValues : AppStringTableReader.StringTableType.eValues, otherPl.Name, pickListValueModel.Value, tb.Text);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switches the selected list between shared and not shared after a task dialog. A shared
        /// list can be unshared (1001). A non-shared list is shared directly (1001) when the
        /// counterpart has no list of that name; otherwise the user either shares it with the
        /// counterpart's list renamed (1003) or merges the counterpart's values into it (1004). The
        /// wait cursor is cleared in finally.
        /// </summary>
        private void ChangeListTypeBtn_Click(object sender, RoutedEventArgs e)
        {
            if(SelectedPickListItem == null)
                return;
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // Saves the owning form's file-name-format settings before the shared status
                // changes.
                m_form.m_fileNameFormatUserCtrl?.SaveSettings();

                string sPickListName = SelectedPickListItem.PickListItem?.Name;
                string sPLDisplayName = SelectedPickListItem.DisplayName;
                if (SelectedPickListItem.IsShared)
                {
                    TaskDialog dlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.ChangeFromSharedSelectionList") as TaskDialog;
                    string strMainInstruction = dlg.MainInstruction;
                    dlg.MainInstruction = string.Format(strMainInstruction, sPLDisplayName);

                    TaskDialogButton deleteSharePLBtn = default;
                    deleteSharePLBtn.ButtonId = 1001;
                    deleteSharePLBtn.ButtonText = string.Format(LocalResources.IDS_CHANGE_FROM_SHARED_LIST_BUTTON1001_TEXT, "\n", sPLDisplayName);
                    dlg.Buttons.Add(deleteSharePLBtn);

                    TaskDialogButton changeSharedPLBtn = default;
                    changeSharedPLBtn.ButtonId = 1002;
                    changeSharedPLBtn.ButtonText = string.Format(LocalResources.IDS_CHANGE_SHARED_LIST_BUTTON1002_TEXT, "\n", sPLDisplayName);
                    dlg.Buttons.Add(changeSharedPLBtn);
                    dlg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
                    int btn = dlg.Show(new WindowInteropHelper(this).Handle);
                    if (btn == 1001)
                    {
                        SelectedPickListItem.IsShared = false;
                        SetPickListSharedStatus(sPickListName, false);
                    }
                }
                else
                {
                    bool bConflict = false;
                    if (m_otherPrj != null)
                        bConflict = m_otherPrj?.Picklists?.Contains(sPickListName) == true;
                    TaskDialog dlg = new TaskDialog();

                    if (bConflict)
                    {
                        dlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.ChangeToSharedSelectionList.WithConflict") as TaskDialog;
                        string strMainInstruction = dlg.MainInstruction;
                        // Names the counterpart part for the dialog text: "Plant 3D" when editing
                        // P&ID, otherwise "P&ID".
                        string sourceProjName = this.m_b2d ? "Plant 3D" : "P&ID";
                        dlg.MainInstruction = string.Format(strMainInstruction, sPLDisplayName, sourceProjName);
                        // The unique name is computed before the choice so the rename button can
                        // show it; AddPickListToPrjs computes the same name when 1003 is chosen.
                        string plUniqueName = GenerateUniquePickListName(sPickListName, m_otherPrj);

                        TaskDialogButton mergeBtn = default;
                        mergeBtn.ButtonId = 1003;
                        mergeBtn.ButtonText = string.Format(LocalResources.IDS_CHANGE_TO_SHARED_LIST_BUTTON1003_TEXT, sourceProjName, "\n", sPLDisplayName, plUniqueName);
                        dlg.Buttons.Add(mergeBtn);

                        TaskDialogButton selectedBtn = default;
                        selectedBtn.ButtonId = 1004;
                        selectedBtn.ButtonText = string.Format(LocalResources.IDS_CHANGE_TO_SHARED_LIST_BUTTON1004_TEXT, "\n", sPLDisplayName);
                        dlg.Buttons.Add(selectedBtn);
                    }else
                    {
                        dlg = TaskDialog.CreateFromFile(ProjectManagerUI.TaskDialogs.ResourceDictUri, @"PnPProjectSetup.ChangeToSharedSelectionList.WithoutConflict") as TaskDialog;
                        string strMainInstruction = dlg.MainInstruction;
                        dlg.MainInstruction = string.Format(strMainInstruction, sPLDisplayName);

                        TaskDialogButton changeBtn = default;
                        changeBtn.ButtonId = 1001;
                        changeBtn.ButtonText = string.Format(LocalResources.IDS_CHANGE_TO_SHARED_LIST_BUTTON1001_TEXT, "\n", sPLDisplayName);
                        dlg.Buttons.Add(changeBtn);

                        TaskDialogButton changeFromSharedBtn = default;
                        changeFromSharedBtn.ButtonId = 1002;
                        changeFromSharedBtn.ButtonText = string.Format(LocalResources.IDS_CHANGE_SHARED_LIST_BUTTON1002_TEXT, "\n", sPLDisplayName);
                        dlg.Buttons.Add(changeFromSharedBtn);
                    }
                    dlg.WindowIcon = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.GetIcon();
                    int btn = dlg.Show(new WindowInteropHelper(this).Handle);
                    // Without a conflict, 1001 shares the list through SetPickListSharedStatus;
                    // 1002 has no branch, so the list stays unshared.
                    if (btn == 1001)
                    {
                        SelectedPickListItem.IsShared = true;
                        SetPickListSharedStatus(sPickListName, true);
                    }
                    else if(btn == 1003 || btn == 1004)
                    {
                        SelectedPickListItem.IsShared = true;
                        // 1004 passes true and merges the counterpart's values into this list;
                        // 1003 passes false and renames the counterpart's list.
                        bool bMergeConflict = btn == 1004 ? true : false;
                        PnPPicklist pl = m_prj.Picklists[sPickListName];
                        if(pl != null)
                        {
                            pl.IsShared = true;
                            AddPickListToPrjs(m_prj, m_otherPrj, pl, bMergeConflict);
                            // Only a merge can add values to this list, so only then is the grid
                            // refilled.
                            if(bMergeConflict)
                                UpdateDataGrid();
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// Set pl as bShared, and then update prj
        /// </summary>
        /// <param name="plName"></param>
        /// <param name="bShared"></param>
        private void SetPickListSharedStatus(string plName, bool bShared)
        {
            if (string.IsNullOrEmpty(plName))
                return;
            PnPPicklist pl = m_prj.Picklists[plName];
            if (pl != null)
            {
                pl.IsShared = bShared;
                m_prj.AddOrReplacePickList(pl);
            }
            if (m_otherPrj != null)
                m_otherPrj.AddOrReplacePickList(pl);
        }
    }
}
