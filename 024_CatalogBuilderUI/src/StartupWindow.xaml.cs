/*
 * Drives the startup welcome window, which offers creating a template, editing an existing one,
 * building a catalog, or reopening a recently used template. Clickable TextBlocks all route
 * through one MouseDown handler, which dispatches on the block's Name. A template command that
 * succeeds sets DialogResult to true and closes the window. When the window closes with a false
 * result, the whole process is killed. The constructor also loads the display-name reader into a
 * static field that other code reads through DisplayNamesReader, and it fills the recent-template
 * list from saved settings.
 */
using System;
using System.IO;
using System.Windows;


using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPAcExeBrandRes;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace CatalogBuilderUI
{
    /// <summary>
    /// Interaction logic for StartupWindow.xaml
    /// </summary>
    public partial class StartupWindow : Window
    {
        #region Fields Declare
        private CatalogBuilderStartupSettings m_CBSS;

        /// <summary>
        /// Static, so every StartupWindow shares it, and the most recently constructed window
        /// overwrites it.
        /// </summary>
        private static AppStringTableReader m_dnreader;
        #endregion

        #region Properties

        static public AppStringTableReader DisplayNamesReader
        {
            get { return m_dnreader; }
        }

        #endregion

        #region Constructor

        public StartupWindow()
        {
            InitializeComponent();
            ExternalInitialize();
        }

        #endregion

        #region Callback

        private void ExternalInitialize()
        {
            Icon = HelperUtils.loadIcon(Resourses.CTBAppIcon);
            ImgWelcome.Source = HelperUtils.loadBitmap(Resourses.CBWelcome);
            this.Title = string.Format(Properties.Resources.IDS_WELCOME_TITLE, Helper.GetCatalogBuilderName());
            Label_HowTo.Content = string.Format(Properties.Resources.IDS_LABLE_HOWTO_CONTENT, Helper.GetCatalogBuilderName());

            string[] al = Environment.GetCommandLineArgs();
            if (al != null)
            {
                // Element 0 of GetCommandLineArgs is the program's own path, which is what the
                // reader is built from.
                m_dnreader = Autodesk.ProcessPower.PnP3dCustomControlLibrary.HelperUtils.GetDisplayStringReader(al[0], false);
            }

            //Init Chevron status
            Chevron.Tag = false;

            // Get recent templates info
            HelperUtils.ReadRecentTemplateSettingsXML(ref m_CBSS);
            // ReadRecentTemplateSettingsXML fills m_CBSS through ref. If it leaves m_CBSS null,
            // the recent list stays empty.
            if (m_CBSS != null)
            {
                // set recent templates info
                LoadRecentTemplateSettings();
            }
        }

        private void LoadRecentTemplateSettings()
        {
            StringCollection nameCollection = m_CBSS.RecentTemplateNames;
            StringCollection fileCollection = m_CBSS.RecentTemplateFiles;

            // The two collections are parallel, so file i belongs to name i. Counting by names
            // means the file collection needs at least as many entries, or indexing it throws.
            for (int i = 0; i < nameCollection.Count; i++)
            {
                AddRecentFile(nameCollection[i], fileCollection[i]);
            }
        }

        private void AddRecentFile(string Name, string Path)
        {
            // An entry with a null or empty name is skipped, even if it has a path.
            if (String.IsNullOrEmpty(Name))
                return;

            TextBlock tb = new TextBlock();
            // Every recent entry shares the Name "RecentFile", which is the key DoAction switches
            // on. The entry's path travels in the ToolTip instead.
            tb.Name = "RecentFile"; 
            tb.Style = FindResource("RecentTemplateTBStyle") as Style;
            tb.TextTrimming = TextTrimming.WordEllipsis;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.Text = Name;
            tb.ToolTip = Path;
            tb.MouseDown += TextBlock_MouseDown;

            RentTemplatePanel.Children.Add(tb);
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (null == tb)
                return;

            DoAction(tb);
        }

        private void DoAction(TextBlock TextBlock)
        {
            // Names that match no case do nothing.
            switch (TextBlock.Name)
            {
                case "CreateNew":
                    // 'Create New' was selected: Create a new template
                    CreateTemplate();
                    break;
                case "EditExisting":
                    // 'Edit Existing' was selected: Open an existing template
                    OpenTemplate();
                    break;
                case "BuildCatalog":
                    //Open Build Catalog Wizard
                    CatalogBuilderCommands.BuildCatalog.Execute(null);
                    break;
                case "RecentFile":
                    //Open recent template
                    OpenTemplate(TextBlock.ToolTip.ToString());
                    break;
                default:
                    break;
            }
        }

        private void CreateTemplate()
        {
            // On false, for example a cancelled dialog, the window stays open so the user can
            // choose again.
            if (CurrentCatalogTemplate.NewTemplateCmd(this))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void OpenTemplate()
        {
            if (CurrentCatalogTemplate.OpenTemplateCmd())
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void OpenTemplate(string filePath)
        {
            if (CurrentCatalogTemplate.OpenTemplateCmd(filePath))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void Chevron_Click(object sender, RoutedEventArgs e)
        {
            // Tag stores the collapsed state as a boxed bool and must be a bool for this unboxing
            // to work. When it is false, the details collapse and the chevron turns 180 degrees;
            // when it is true, both revert.
            if (!(bool)Chevron.Tag)
            {
                DetailInformationGrid.Visibility = Visibility.Collapsed;
                Chevron.Tag = true;
                RotateChevron(180);
            }
            else
            {
                DetailInformationGrid.Visibility = Visibility.Visible;
                Chevron.Tag = false ;
                RotateChevron(0);
            }
        }

        private void RotateChevron(double Angle)
        {
            // Rotates about the point (9,9) in the chevron's own coordinates, so the chevron flips
            // in place rather than swinging away.
            RotateTransform transform = new RotateTransform(Angle, 9, 9);
            Chevron.RenderTransform = transform;
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpHookup.InvokeHelp("catalogbuilder");
            }
       }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Only an explicit false result ends the process. A null or true result leaves the
            // process running, and a true result lets the caller continue with the chosen
            // template.
            if(DialogResult.HasValue && DialogResult.Value == false)
            {
                Process.GetCurrentProcess().Kill();
            }
        }
        #endregion
    }
}
