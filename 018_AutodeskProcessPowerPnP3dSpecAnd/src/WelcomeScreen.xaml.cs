/*
 * Shows the start page for spec and catalog editing. It has links that, when clicked, hand a typed
 * event to SnCManager, and two lists of recent spec and catalog files rebuilt from
 * Helper.GetRecentFiles at construction and each time the control becomes visible. Clicks and
 * mouse-enter on text blocks both go through DoAction, which picks the event by the block's Name,
 * and only clicks raise anything. Recent-file blocks are built at run time under the shared name
 * "RecentFile", so they take the same path and pass their tooltip text along.
 */
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
	public partial class WelcomeScreen : UserControl
	{
		/// <summary>
		/// Welcome-screen user settings, filled by XmlIO_Helper through a ref argument when the
		/// control is created.
		/// </summary>
		private WelcomeScreenSettings m_WSS = null;

		/// <summary>
		/// Must be set before any link is clicked, since DoAction calls RaiseEvent on it with no
		/// null check.
		/// </summary>
		public SnCManager SnCManager { get; set; }

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(System.IntPtr handle);

        // *****************************************************************
        public WelcomeScreen()
        {
            InitializeComponent();
            // Hooks IsVisibleChanged so the recent-file lists are rebuilt whenever the control is
            // shown, reads settings, fills the lists once now, and shows a time-limit message only
            // when TimeBomb.DayDifference() is above zero.
            ExtraInitializeComponent();
        }

        // *****************************************************************
        private void ExtraInitializeComponent()
        {
            IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e) {
                if ((bool)e.NewValue == true) {
                    LoadWelcomeScreenSettings();
                }
            };

            ReadWelcomeScreenSettings();
            LoadWelcomeScreenSettings();

            Title.Text = Properties.Resources.IDS_SPECCATALOGNAME;

            if (TimeBomb.DayDifference() > 0)
            {
                ContextText.Text = string.Format(Properties.Resources.IDS_TIMEBOMB_MESSAGE3, TimeBomb.DayDifference());
                ContextText.Visibility = Visibility.Visible;
            }
        }

        // *****************************************************************
        private void NewSpecEditor_Click(object sender, RoutedEventArgs e)
		{
            Window_SpecAndCatalogV2 window = new Window_SpecAndCatalogV2();
            // ShowDialog blocks until the new editor window closes.
            window.ShowDialog();
        }

        // *****************************************************************
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock TextBlock = sender as TextBlock;
            if (TextBlock == null)
                return;

            DoAction(TextBlock, true);
        }

        // *****************************************************************
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock TextBlock = sender as TextBlock;
            if (TextBlock == null)
                return;

            // Hover passes false, and every case in DoAction acts only on a click, so entering a
            // block raises nothing.
            DoAction(TextBlock, false);
        }

        // *****************************************************************
        private void DoAction(TextBlock TextBlock, bool bClick)
        {
            RootEventArgsData newDataType = new RootEventArgsData();

            // Chooses the event by the block's Name; names with no case are ignored. Every case
            // except RecentFile sends the same empty RootEventArgsData.
            switch (TextBlock.Name)
            {
                // Opening
                case "SpecOpen":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Spec_OpenExisting, newDataType));
                    }
                    break;

                case "SpecNew":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Spec_New, newDataType));
                    }
                    break;

                case "SpecNewFromExisting":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Spec_NewFromExisting, newDataType));
                    }
                    break;

                case "Help":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Help, newDataType));
                    }
                    break;

                case "SampleFiles":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Sample, newDataType));
                    }
                    break;

                case "ContentPacks":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Content, newDataType));
                    }
                    break;

                case "CatalogOpen":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Catalog_Open, newDataType));
                    }
                    break;

                case "CatalogNewFromExisting":
                    if (bClick)
                    {
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_Catalog_NewFromExisting, newDataType));
                    }
                    break;

                // Recent files
                case "RecentFile":
                    if (bClick)
                    {
                        // The block's tooltip text is passed on as StringData with the recent-file
                        // event.
                        StringData newData = new StringData(TextBlock.ToolTip.ToString());
                        SnCManager.RaiseEvent(this, new SpecAndCatalog_EventArgs(SnCEventType.OnRightClickInWelcomeScreenMainWindow_RecentFile, newData));                        
                    }
                    break;
            }
        }

        // *****************************************************************
        private void ReadWelcomeScreenSettings()
		{
            // read in settings once at creation
            XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref m_WSS);
        }

        // *****************************************************************
        private void WriteWelcomeScreenSettings()
		{
            // read in setting in case some others have been saved as well
            XmlIO_Helper.ReadWelcomeScreenUserSettingsXML(ref m_WSS);
            // Writes m_WSS as it stands after the reread above.
            XmlIO_Helper.WriteWelcomeScreenUserSettingsXML(m_WSS);
		}

        // *****************************************************************
        private void LoadWelcomeScreenSettings()
        {
            // Both start null and are filled by Helper.GetRecentFiles through ref; the loops below
            // index Paths by each Names position, so the two collections must have the same
            // length.
            StringCollection Names = null;
            StringCollection Paths = null;

            // Spec
            Helper.GetRecentFiles(true, ref Names, ref Paths);

            // Index 0 is kept and every later child removed, so repeated loads don't stack
            // duplicates; for example, 5 children leave 1. The panel must already hold at least
            // one child, since a Count of 0 gives a negative range.
            RecentSpecsStackPanel.Children.RemoveRange(1, RecentSpecsStackPanel.Children.Count - 1);
            for (int i = 0; i < Names.Count; i++)
                AddRecentFile(true, Names[i], Paths[i]);
            
            // Catalog
            Names = null;
            // Reset so the catalog query starts from null, as the spec query did.
            Paths = null;
            Helper.GetRecentFiles(false, ref Names, ref Paths);

            RecentCatalogsStackPanel.Children.RemoveRange(1, RecentCatalogsStackPanel.Children.Count - 1);
            for (int i = 0; i < Names.Count; i++)
                AddRecentFile(false, Names[i], Paths[i]);
        }

        // *****************************************************************
        private void AddRecentFile(bool bSpec, string Name, string Path)
        {
            // Entries with no name are skipped, leaving no empty row in the list.
            if (string.IsNullOrEmpty(Name))
                return;

            // FindResource throws if no resource with this key is found, so the RecentFile style
            // must exist in the control's resources or above them.
            Style Style = FindResource("RecentFile") as Style;
        
            TextBlock TextBlock = new TextBlock();
            {
                // Every recent-file block shares this name, which is how clicks on it reach the
                // RecentFile case in DoAction.
                TextBlock.Name = "RecentFile";
                TextBlock.Style = Style;
                // Gives the block's bindings the name and path pair.
                TextBlock.DataContext = new Tuple<string, string>(Name, Path);
            };
            if (bSpec)
            {
                RecentSpecsStackPanel.Children.Add(TextBlock);
            }
            else
            {
                RecentCatalogsStackPanel.Children.Add(TextBlock);
            }
        }
    }
}
