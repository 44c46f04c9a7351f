/*
 * Backs the dialog that collects the source root folder and the mapping file path. The two text
 * boxes are the only storage; the properties read and write them directly. On opening, the last
 * values are loaded from the dialog's user configuration section, and OK writes them back under
 * the same two keys before closing with DialogResult true. OK is enabled only while both boxes
 * hold text. The browse buttons and the default-mapping button fill the boxes.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using CommandFlags = Autodesk.AutoCAD.Runtime.CommandFlags;
using PnPPrjMgd = Autodesk.ProcessPower.PnPProjectManager;
using PrjMgdEx = Autodesk.ProcessPower.ProjectManager;

using Autodesk.AutoCAD.ApplicationServices;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PnID_AutoPLANT
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        
        public string InputFolderPath
        {
            get { return InputFileName_TextBox.Text;  }
            set { InputFileName_TextBox.Text = value; }
        }
        public string MappingFileName
        {
            get { return MappingFileName_TextBox.Text; }
            set { MappingFileName_TextBox.Text = value; }
        }
        
        public InputDialog()
        {
            InitializeComponent();

            ExtraInitializeComponent();
        }

        /// <summary>
        /// Any failure here is swallowed, leaving the boxes as the XAML set them; a key that is
        /// missing is simply not read.
        /// </summary>
        private void ExtraInitializeComponent()
        {

            try
            {
                Autodesk.AutoCAD.ApplicationServices.UserConfigurationManager UserConfigurationManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager;
                if (UserConfigurationManager != null)
                {
                    Autodesk.AutoCAD.ApplicationServices.IConfigurationSection dlgSection = UserConfigurationManager.OpenDialogSection(this);
                    if (dlgSection != null)
                    {
                        if (dlgSection.Contains(s_ProjectConfigName))
                            InputFolderPath = dlgSection.ReadProperty(s_ProjectConfigName, string.Empty).ToString() ;

                        if (dlgSection.Contains(s_MappingConfigName))
                            MappingFileName = dlgSection.ReadProperty(s_MappingConfigName, string.Empty).ToString();
                    }
                }
            }
            catch
            {
                // no exception
            }
        }

       
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult false makes the caller's ShowDialog return false, which the commands
            // treat as cancel.
            this.DialogResult = false;
            this.Close();
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // Failures while saving the settings are ignored, and the dialog still closes with
            // true.
            try
            {
                Autodesk.AutoCAD.ApplicationServices.UserConfigurationManager UserConfigurationManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager;
                if (UserConfigurationManager != null)
                {
                    Autodesk.AutoCAD.ApplicationServices.IConfigurationSection dlgSection = UserConfigurationManager.OpenDialogSection(this);
                    if (dlgSection != null)
                    {
                        dlgSection.WriteProperty(s_ProjectConfigName, InputFolderPath);
                        dlgSection.WriteProperty(s_MappingConfigName, MappingFileName);
                    }
                }

            }
            catch
            {
                // no exception
            }

            // The commands go on only when ShowDialog returns exactly true.
            this.DialogResult = true;
            this.Close();    
        }
        
        private void InputFilesFolderBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbDlg = new System.Windows.Forms.FolderBrowserDialog();

            // The browser starts at the current path only if that folder exists.
            if (!string.IsNullOrEmpty(InputFolderPath) && Directory.Exists(InputFolderPath))
                fbDlg.SelectedPath = InputFolderPath;

            if (System.Windows.Forms.DialogResult.OK == fbDlg.ShowDialog())
                InputFolderPath = fbDlg.SelectedPath;
        }
        
        private void MappingFileNameBrowse_Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fbDlg = new System.Windows.Forms.OpenFileDialog();
            fbDlg.Multiselect = false;
            if (System.Windows.Forms.DialogResult.OK == fbDlg.ShowDialog())
            {
                MappingFileName = fbDlg.FileName;
            }

         }

        private void DefaultMappingCreate(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.DefaultExt = "xml";

            if (System.Windows.Forms.DialogResult.OK == sfd.ShowDialog())
            {
                // Serialize returns a bool, and the box is updated only when writing succeeded.
                if (ClassPropertiesMapping.DefaultMapping().Serialize(sfd.FileName))
                    MappingFileName = sfd.FileName;                                
            }
        }

        /// <summary>
        /// Handles text changes in both boxes; for example folder "C:\Src" with an empty mapping
        /// box leaves OK disabled. Paths are not checked for existence here.
        /// </summary>
        private void EditBoxContentChanged(object sender, TextChangedEventArgs e)
        {
            // check the file and folder path empty status
            OK_Button.IsEnabled = (string.IsNullOrEmpty(MappingFileName) || string.IsNullOrEmpty(InputFolderPath)) ? false : true;
        }

        /// <summary>
        /// The same keys are used for reading in ExtraInitializeComponent and for writing in
        /// OK_Button_Click, so renaming one loses the saved values.
        /// </summary>
        private static string s_ProjectConfigName = "InputFolderPath";
        private static string s_MappingConfigName = "MappingFileName";        
    }
}
