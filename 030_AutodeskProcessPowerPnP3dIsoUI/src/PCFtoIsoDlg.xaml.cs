/*
 * Runs a dialog that collects PCF files and starts isometric generation from them. Adding files
 * runs each chosen file through MatchUnitsWithPCF and lists only the files whose unit declaration
 * fits the project unit; the rejected paths are shown in a warning task dialog. Create stores the
 * file paths, the iso type and the panel's context settings in IsoUserSettings. It then takes the
 * iso lock, starts generation through Commands, records the configuration and closes. An embedded
 * IsoSettingsPanel supplies the iso type and the context settings. Hovering over the list shows
 * the full path of the item under the mouse as a tooltip.
 */
using Window = System.Windows.Window;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPIso;
using Autodesk.ProcessPower.PnPHIGControls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.ProcessPower.PnP3dIsoUI.Properties;
using System.Windows.Input;
using Autodesk.ProcessPower.ProjectManager;
using System.IO;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.PnP3dProjectParts;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;
using System.Text;

namespace Autodesk.ProcessPower.PnP3dIsoUI
{
    using Project = Autodesk.ProcessPower.ProjectManager.PlantProject;


    /// <summary>
    /// Interaction logic for PCFtoIsoDlg.xaml
    /// </summary>
    public partial class PCFtoIsoDlg : Window
    {
        IsoSettingsPanel SettingsPanel;
        /// <summary>
        /// Index of the item last used for the hover tooltip. It starts at -2 so the first mouse
        /// move, even over empty space (-1), sets a tooltip. Being static, it is shared by every
        /// instance of the dialog.
        /// </summary>
        static  int iOldIndex = -2;

        public PCFtoIsoDlg()
        {
            InitializeComponent();
            ExtraInitialize();
            Loaded += PCFtoIsoDlg_Loaded;
        }
        private void ExtraInitialize()
        {
            Project theProject = PlantApplication.CurrentProject;
            // The panel is created in code and placed in gridSettings; the setters below pass
            // through to it and do nothing if it is absent.
            SettingsPanel = new IsoSettingsPanel(this, false, false);
            gridSettings.Children.Add(SettingsPanel);
        }

        void PCFtoIsoDlg_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void setSelectedIsoType(string name)
        {
            if (SettingsPanel != null)
                SettingsPanel.setSelectedIsoType(name);
        }

        public void setAvailableIsoTypes(string[] isoTypes)
        {
            if (SettingsPanel != null)
                SettingsPanel.setAvailableIsoTypes(isoTypes);
        }
        private void InvokeHelp()
        {
            HelpHookup.InvokeHelp("CreateIsoFromPcfDialog");
        }
        /// <summary>
        /// Reads up to the first line containing "UNITS-CO-ORDS" and decides on that line alone. An
        /// inch project needs "INCH" on it; a millimetre or centimetre project needs "MM". Any
        /// other project unit, a missing file, no such line, or any exception gives false.
        /// </summary>
        private static bool MatchUnitsWithPCF(string SpecFileName)
        {
            try
            {
                if (!File.Exists(SpecFileName))
                {
                    return false;
                }

                StreamReader sr = File.OpenText(SpecFileName);
                string line = string.Empty;
                bool result = false;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line) && line.Contains("UNITS-CO-ORDS"))
                    {
                        switch (PnPIsoSettingsAccess.ProjectUnit)
                        {
                            case ProjectUnitsType.Inch:
                                if (line.Contains("INCH"))
                                {
                                    result = true;
                                }
                                break;
                            case ProjectUnitsType.Millimeter:
                                if (line.Contains("MM"))
                                {
                                    result = true;
                                }
                                break;
                            case ProjectUnitsType.Centimeter:
                                if (line.Contains("MM"))
                                {
                                    result = true;
                                }
                                break;
                            default:
                                break;
                        }
                        // Stops after the first units line, whether or not it matched.
                        break;
                    }
                }

                sr.Close();
                return result;
            }
            catch
            {
                return false;
            }
        }
        private void button_Create_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> InputFilesList = new List<string>();
                foreach (PCFFileName uelem in listBox_PCFfilenames.Items)
                {
                    InputFilesList.Add(uelem.FullFilePath);
                }
                // The file list is stored before the panel checks, so it is set even if the method
                // returns early.
                IsoUserSettings.PCFInputFiles = InputFilesList;

                if (SettingsPanel == null)
                {
                    return;
                }

                IsoUserSettings.IsoType = SettingsPanel.SelectedIsoType;

                ContextDependentIsoUserSettings contextSettings = SettingsPanel.ContextualIsoUserSettings;
                if (contextSettings == null)
                {
                    return;
                }

                IsoUserSettings.ContextDependentSettings = contextSettings;

                // Generation from PCF always runs with drawing issue off and PCF creation on,
                // whatever the panel held.
                contextSettings.IssueDWGs = false;
                contextSettings.CreatePCF = true;
                IsoUserSettings.ContextDependentSettings = contextSettings;

                ISOUIUtils.IsQuickIso = false;
                // If the lock cannot be taken, nothing starts and the dialog stays open.
                if (!Commands.LockIso())
                {
                    return;
                }

                Commands.callArx_StartPCFtoIso();

                ISOUIUtils.WriteISOConfigContentToMlt("PCFISO", SettingsPanel.SelectedIsoType, contextSettings.IsoInOneDWG);
                Close();

            }
            catch
            {
                // Any exception releases the iso lock so a later attempt is not blocked; the
                // dialog stays open.
                Commands.unLockIso();
            }
        }

        private void button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void m_buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            InvokeHelp();
        }

        private void listBox_PCFfilenames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            button_RemovePCF.IsEnabled = listBox_PCFfilenames.SelectedItems.Count > 0;
        }

        private void button_AddPCF_Click(object sender, RoutedEventArgs e)
        {
            // Several files can be picked in one pass; each is checked on its own, so one bad file
            // does not block the others.
            OpenFileDialog.OpenFileDialogFlags flags = OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles | OpenFileDialog.OpenFileDialogFlags.AllowMultiple;
            OpenFileDialog PCFFileNameDialog = new OpenFileDialog(Properties.Resources.IDS_ISO_PCFTOISO_DIALOGTITLE, string.Empty, "pcf", Properties.Resources.IDS_ISO_PCFTOISO_DIALOGTITLE, flags);
            StringCollection errorFiles = new StringCollection();
            if (PCFFileNameDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (string fileName in PCFFileNameDialog.GetFilenames())
                {
                    if (MatchUnitsWithPCF(fileName))
                    {
                        listBox_PCFfilenames.Items.Add(new PCFFileName(fileName));
                    }
                    else
                    {
                        errorFiles.Add(fileName);
                    }
                }
            }
            // Rejected paths are listed one per line in the collapsed details of a warning task
            // dialog owned by this window.
            if (errorFiles.Count > 0)
            {
                Autodesk.Windows.TaskDialog tsk = new Autodesk.Windows.TaskDialog();
                tsk.MainIcon = Autodesk.Windows.TaskDialogIcon.Warning;
                tsk.WindowTitle = Properties.Resources.IDS_IDS_PCFTOISO_ERRORTASKDIALOGTITLE;
                tsk.MainInstruction = Properties.Resources.IDS_IDS_PCFTOISO_ERRORTASKDIALOGMAIN;
                tsk.ContentText = Properties.Resources.IDS_IDS_PCFTOISO_ERRORTASKDIALOGTEXT;
                tsk.CollapsedControlText = Properties.Resources.IDS_IDS_PCFTOISO_ERRORTASKDIALOGSHOWDETAILS;
                tsk.ExpandedByDefault = false;
                tsk.Width = 300;
                StringBuilder sbDetails = new StringBuilder();
                foreach(string str in errorFiles)
                {
                    sbDetails.AppendLine(str);
                }
                tsk.ExpandedText = sbDetails.ToString();
                tsk.PositionRelativeToWindow = true;
                tsk.CanBeMinimized = false;
                tsk.Show(new WindowInteropHelper(this).Handle);
            }

            // Create is enabled only while at least one file is listed.
            button_Create.IsEnabled = listBox_PCFfilenames.Items.Count > 0;
        }

        private void button_RemovePCF_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first because removing items changes SelectedItems while it
            // would still be enumerated.
            List<object> selectedItems = new List<object>();
            foreach (object item in listBox_PCFfilenames.SelectedItems)
            {
                selectedItems.Add(item);
            }
            foreach (object selectedItem in selectedItems)
            {
                listBox_PCFfilenames.Items.Remove(selectedItem);
            }

            button_Create.IsEnabled = listBox_PCFfilenames.Items.Count > 0;
        }


        private void listBox_PCFfilenames_MouseMove(object sender, MouseEventArgs e)
        {
            // Get the mouse position relative to the listBox  
            Point point = e.GetPosition(listBox_PCFfilenames);
            // Perform the hit test to find a ListBoxItem at the specified location  
            IInputElement element = listBox_PCFfilenames.InputHitTest(point);
            // Stays -1 when the mouse is not over an item, which gives an empty tooltip.
            int iIndex = -1;
            if (element != null)
            {
                // Find the parent ListBoxItem of the hit test result  
                var listBoxItem = UIUtils.FindVisualParent<ListBoxItem>((DependencyObject)element);
                if (listBoxItem != null)
                {
                    // Retrieve the index of the hovered item  
                    iIndex = listBox_PCFfilenames.ItemContainerGenerator.IndexFromContainer(listBoxItem);
                }
            }

            // The tooltip is replaced only when the hovered index changes, not on every move.
            if (iIndex != iOldIndex)
            {
                string toolTipTitle = string.Empty;
                if (iIndex >= 0 && iIndex < listBox_PCFfilenames.Items.Count)
                {
                    PCFFileName PCFFileNameItem = listBox_PCFfilenames.Items[iIndex] as PCFFileName;
                    if (PCFFileNameItem != null)
                    {
                        toolTipTitle = PCFFileNameItem.FullFilePath;
                    }
                }

                var tooltip = new ToolTip();
                tooltip.Content = toolTipTitle;
                listBox_PCFfilenames.ToolTip = tooltip;

                iOldIndex = iIndex;
            }
        }

        /// <summary>
        /// These menu actions change only the selection; Remove must still be used to drop the
        /// files.
        /// </summary>
        private void click_menuSelectAll(object sender, RoutedEventArgs e)
        {
            listBox_PCFfilenames.SelectAll();
        }

        private void click_menuClearAll(object sender, RoutedEventArgs e)
        {
            listBox_PCFfilenames.UnselectAll();
        }
    }

    /// <summary>
    /// Holds a chosen PCF path. FileName gives only its last segment, while FullFilePath is what
    /// generation and the tooltip use.
    /// </summary>
    public class PCFFileName
    {
        public string FullFilePath { get; set; }
        public string FileName
        {
            get => Path.GetFileName(this.FullFilePath);
        }

        public PCFFileName(string PCFFilePath)
        {
            this.FullFilePath = PCFFilePath;
        }
    }
}
