using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// Layout and Settings of the spec editor: the spec sheet's grouping and size units, the long description
    /// styles of the spec (style files in the long description styles folder, each editable here), and the
    /// user's save prompt and print settings. The tab container fills the properties, shows the dialog and,
    /// on OK, applies what changed.
    /// </summary>
    public partial class LayoutAndSettings : Window
    {
        private readonly SpecFileObject m_SpecFile;

        public LayoutAndSettings(SpecFileObject specFile)
        {
            InitializeComponent();
            m_SpecFile = specFile;
            ShowStyles(FamilyStyleCombo, null);
            ShowStyles(SizeStyleCombo, null);
        }

        public PartGrouping SheetGrouping
        {
            get { return (PartGrouping)GroupingCombo.SelectedIndex; }
            set { GroupingCombo.SelectedIndex = (int)value; }
        }

        public Units Units
        {
            get { return (Units)UnitsCombo.SelectedIndex; }
            set { UnitsCombo.SelectedIndex = (int)value; }
        }

        public bool PromptForSave
        {
            get { return PromptForSaveCheck.IsChecked == true; }
            set { PromptForSaveCheck.IsChecked = value; }
        }

        public bool PrintFileDetails
        {
            get { return PrintFileDetailsCheck.IsChecked == true; }
            set { PrintFileDetailsCheck.IsChecked = value; }
        }

        public bool PrintColumnsHeaders
        {
            get { return PrintColumnsHeadersCheck.IsChecked == true; }
            set { PrintColumnsHeadersCheck.IsChecked = value; }
        }

        /// <summary>The part family long description style: the path of its style file, empty for none.</summary>
        public string LongDescPartFamilyStyle
        {
            get { return FamilyStyleCombo.SelectedValue as string ?? string.Empty; }
            set { ShowStyles(FamilyStyleCombo, value); }
        }

        /// <summary>The part size long description style: the path of its style file, empty for none.</summary>
        public string LongDescPartSizeStyle
        {
            get { return SizeStyleCombo.SelectedValue as string ?? string.Empty; }
            set { ShowStyles(SizeStyleCombo, value); }
        }

        /// <summary>True once a style was edited and saved here, so the descriptions are rebuilt.</summary>
        public bool LongDescStyleEdited { get; private set; }

        /// <summary>The style files of the styles folder (and the current one if it lies elsewhere), "(none)" first.</summary>
        internal static void ShowStyles(ComboBox combo, string current)
        {
            List<KeyValuePair<string, string>> styles = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("(none)", string.Empty) };
            string folder = Helper.GetLDStylesPath();
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.lds"))
                    styles.Add(new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(file), file));
            if (!string.IsNullOrEmpty(current) && !styles.Exists(style => string.Equals(style.Value, current, System.StringComparison.OrdinalIgnoreCase)))
                styles.Add(new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(current), current));
            combo.ItemsSource = styles;
            combo.SelectedIndex = string.IsNullOrEmpty(current) ? 0 : styles.FindIndex(style => string.Equals(style.Value, current, System.StringComparison.OrdinalIgnoreCase));
        }

        private void EditStyle(ComboBox combo)
        {
            string current = combo.SelectedValue as string;
            LongDescriptionEditorDialog editor = new LongDescriptionEditorDialog(m_SpecFile, current);
            editor.Owner = this;
            if (editor.ShowDialog() == true)
            {
                LongDescStyleEdited = true;
                ShowStyles(FamilyStyleCombo, LongDescPartFamilyStyle);
                ShowStyles(SizeStyleCombo, LongDescPartSizeStyle);
            }
        }

        private void EditFamilyStyle_Click(object sender, RoutedEventArgs e)
        {
            EditStyle(FamilyStyleCombo);
        }

        private void EditSizeStyle_Click(object sender, RoutedEventArgs e)
        {
            EditStyle(SizeStyleCombo);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            HelpHookup.InvokeHelp(HelpHookup.P3D_TOPIC_ID_SPEC_CATALOG_UI_SPECEDITORLAYOUTANDSETTINGSDIALOG);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
                HelpHookup.InvokeHelp(HelpHookup.P3D_TOPIC_ID_SPEC_CATALOG_UI_SPECEDITORLAYOUTANDSETTINGSDIALOG);
        }
    }
}
