/*
 * Shows a modal WPF dialog for choosing a class from the P&ID project's class tree and returns the
 * choice through SelectedClassName. The constructor sets the view model as DataContext and then
 * calls Initialize. Initialize loads the class tree items through PnPUtilClass, filters them
 * against the project's styles, sorts them, preselects one and assigns them to the view model for
 * binding. Each tree selection overwrites m_curClassName, which the caller reads after the dialog
 * closes. The title picks the help topic, and the minimize and maximize buttons are stripped once
 * the native window exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    /// <summary>
    /// Interaction logic for ClassBrowserDlg.xaml
    /// </summary>
    public partial class ClassBrowserDlg : Window
    {
        private string m_title;
        private DialogType m_dlgType;
        private bool m_bOnlyConcrete;
        /// <summary>
        /// Bound as DataContext; its ClassItems list feeds the tree.
        /// </summary>
        private ClassBrowserDlgViewModel m_data;
        private PnIdProject m_prj;
        /// <summary>
        /// Starts as the caller's class name when one is given, and is later replaced by the
        /// preselected item or by each tree selection.
        /// </summary>
        private string m_curClassName;

        private const int GWL_STYLE = -16;           //hex constant for style changing
        private const int WS_MAXIMIZEBOX = 0x10000;   //hex constant for maximize button
        private const int WS_MINIMIZEBOX = 0x20000;   //hex constant for minimize box

        // Declare the PInvokes, for easy usage
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Holds the last item selected in the tree even when the OK button was disabled for it, so
        /// callers should check the dialog result first.
        /// </summary>
        public string SelectedClassName 
        {
            get 
            {
                return m_curClassName;
            }
        }

        public ClassBrowserDlg(string title, string curClassName, string classInHierarchy, bool bOnlyConcreteClass, bool bExpandAll)
        {
            InitializeComponent();
            // The window handle needed by the Win32 style calls exists only after
            // SourceInitialized, so the style change cannot run here in the constructor.
            SourceInitialized += new EventHandler(ClassBrowserDlg_SourceInitialized);

            m_data = new ClassBrowserDlgViewModel();
            this.DataContext = m_data;
            m_title = title;
            m_bOnlyConcrete = bOnlyConcreteClass;
            if (!string.IsNullOrEmpty(curClassName))
            {
                m_curClassName = curClassName;
            }
            Initialize(title, classInHierarchy, bExpandAll);
        }

        /// <summary>
        /// Clears the maximize and minimize bits from the native window style, which removes those
        /// caption buttons.
        /// </summary>
        void ClassBrowserDlg_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                var helper = new WindowInteropHelper((Window)sender);
                var value = GetWindowLong(helper.Handle, GWL_STYLE);
                SetWindowLong(helper.Handle, GWL_STYLE, (value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns early, leaving the tree empty, when the title is empty, the P&amp;ID project is
        /// not loaded, no styles exist or filtering leaves no items.
        /// </summary>
        private void Initialize(string title, string className, bool bExpandAll)
        {
            if (string.IsNullOrEmpty(title)) return;
            m_prj = PlantInstance.PlantApplication.ProjectPart("PnId") as PnIdProject;
            if (m_prj == null || !m_prj.Isloaded()) return;
            this.Title = title;
            // The help topic is chosen by comparing the title to two resource strings, ignoring
            // case. Any other title leaves m_dlgType unchanged, and F1 then opens nothing.
            if (string.Compare(title, Properties.Resources.IDS_ACTUATOR_SELECT_DLG_TITLE, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_dlgType = DialogType.ControlValveConvert;
            }
            else if (string.Compare(title, Properties.Resources.IDS_TITLE_CONVERT, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_dlgType = DialogType.ConvertToPIDObject;
            }

            try
            {
                List<string> allStyles = PnPUtilClass.GetAllStyles(m_prj);
                if (allStyles == null || allStyles.Count <= 0) return;

                List<ClassTreeItem> comItems = null;
                // With no class name the whole class tree is used. Otherwise only the classes
                // derived from that name are used, and bExpandAll is passed along.
                if (string.IsNullOrEmpty(className))
                {
                    comItems= PnPUtilClass.GetAllClassTreeItems(true, false, false);
                }
                else
                {
                    comItems = PnPUtilClass.GetDerivedTreeItems(className, true, false, bExpandAll);
                }

                List<ClassTreeItem> comItemsSanitized = PnPUtilClass.SanitizeClassTreeItems(comItems, allStyles);
 
                if (comItemsSanitized != null && comItemsSanitized.Count > 0)
                {
                    PnPUtilClass.SortTreeItems(comItemsSanitized);
                    // Sorting happens before the search, so when no match is found the fallback is
                    // the first item in sorted order.
                    ClassTreeItem foundItem = FindItem(m_curClassName, comItemsSanitized);
                    if (foundItem == null)
                    {
                        // Picks a default so that SelectedClassName names a real tree item even if
                        // the user clicks OK straight away.
                        comItemsSanitized[0].IsSelected = true;
                        m_curClassName = comItemsSanitized[0].Name;
                    }
                    else
                    {
                        // Expands every ancestor so the preselected item is visible when the
                        // dialog opens.
                        ExpandParent(foundItem);
                        foundItem.IsSelected = true;
                    }
                    comItemsSanitized.ForEach(vi => PnPUtilClass.SetImage(vi, m_prj.PnidStandard));
                    m_data.ClassItems = comItemsSanitized;
                }
            }
            catch 
            {
            }
        }

        private void ExpandParent(ClassTreeItem item)
        {
            if (item == null) return;
            while (item.Parent != null)
            {
                item.Parent.IsExpanded = true;
                item = item.Parent;
            }
        }

        /// <summary>
        /// Searches depth-first in list order and compares names ignoring case, so the first match
        /// in pre-order wins. Returns null for an empty name or an empty list.
        /// </summary>
        private ClassTreeItem FindItem(string className, List<ClassTreeItem> items)
        {
            if (string.IsNullOrEmpty(className) || items == null || items.Count <= 0) return null;

            foreach(ClassTreeItem item in items)
            {
                if (string.Compare(item.Name, className, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return item;
                }
                else if (item.SubClassTreeItems != null && item.SubClassTreeItems.Count > 0)
                {
                    ClassTreeItem foundItem = FindItem(className, item.SubClassTreeItems);
                    if (foundItem != null) return foundItem;
                }
            }
            return null;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                InvokeHelp();
            }
        }

        private void InvokeHelp()
        {
            if (m_dlgType == DialogType.ControlValveConvert)
            {
                HelpHookup.InvokeHelp("ControlValveDialog");
            }
            else if (m_dlgType == DialogType.ConvertToPIDObject)
            {
                HelpHookup.InvokeHelp("ConvertToPIDObjectDialog");
            }
        }

        /// <summary>
        /// Updates the chosen name on every selection. When only concrete classes are allowed, OK
        /// stays disabled for any item that has subclasses. An item whose SubClassTreeItems is null
        /// gives null &gt; 0, which is false, so OK stays enabled.
        /// </summary>
        private void ClassTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ClassTreeItem item = e.NewValue as ClassTreeItem;
            if (item == null) return;
            m_curClassName = item.Name;
            OKBtn.IsEnabled = true;
            if (m_bOnlyConcrete)
            {
                if (item.SubClassTreeItems?.Count > 0)
                {
                    OKBtn.IsEnabled = false;
                }
            }
        }
    }
}
