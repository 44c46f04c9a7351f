/*
 * A code-built WPF dialog: a name box on top, a formula grid, and Save/Close buttons. The
 * constructor reads the styles folder, loads the named style's formulas into an observable
 * collection, then binds the grid to that same collection. Save writes one style built from the
 * grid's rows under the trimmed name. Only a successful Save sets a true dialog result. Close is
 * the cancel button and writes nothing.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    /// <summary>
    /// Edits a long description style file (&lt;name&gt;.lds in the styles folder, HKLM SpecEditor\LDStylesFolder):
    /// one formula per part type, each [PropertyName] in it standing for the part's value. An empty style name
    /// starts a new style; Save writes the file under the name typed.
    /// </summary>
    public class LongDescriptionEditorDialog : Window
    {
        private readonly TextBox m_name = new TextBox { Margin = new Thickness(4) };
        /// <summary>
        /// The grid's ItemsSource: rows typed into the grid's new-row line land here, and Save
        /// reads them back from here.
        /// </summary>
        private readonly ObservableCollection<LongDescriptionFormula> m_formulas = new ObservableCollection<LongDescriptionFormula>();

        public LongDescriptionEditorDialog(string styleName, AppStringTableReader displayNamesReader)
        {
            DisplayNamesReader = displayNamesReader;
            Title = "Long Description Styles";
            Width = 640;
            Height = 420;
            // Read before Load, because StyleFile combines it. A null folder makes StyleFile a
            // bare relative name such as "Pipe.lds".
            StylesFolder = RegUtils.GetHKLMAcadRegKeyValueString("SpecEditor", "LDStylesFolder");
            m_name.Text = styleName ?? string.Empty;
            Load(styleName);

            DataGrid grid = new DataGrid { ItemsSource = m_formulas, AutoGenerateColumns = false, CanUserAddRows = true };
            grid.Columns.Add(new DataGridTextColumn { Header = "Part type", Binding = new System.Windows.Data.Binding("PartType") });
            grid.Columns.Add(new DataGridTextColumn { Header = "Formula", Binding = new System.Windows.Data.Binding("Expression"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });

            Button save = new Button { Content = "Save", Width = 80, Margin = new Thickness(4) };
            // Setting DialogResult closes the dialog, so a failed Save leaves it open with no
            // message.
            save.Click += (s, e) => { if (Save()) DialogResult = true; };
            Button close = new Button { Content = "Close", Width = 80, Margin = new Thickness(4), IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(save);
            buttons.Children.Add(close);

            DockPanel panel = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(m_name, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(m_name);
            panel.Children.Add(buttons);
            panel.Children.Add(grid);
            Content = panel;
        }

        /// <summary>The spec editor's form: the style given by its file's path, the names read from the spec's string table.</summary>
        public LongDescriptionEditorDialog(SpecFileObject specFile, string styleFile)
            : this(string.IsNullOrEmpty(styleFile) ? styleFile : Path.GetFileNameWithoutExtension(styleFile),
                   specFile?.PartsRepository?.StringTable as AppStringTableReader)
        {
        }

        /// <summary>The part type display names the caller reads (kept for the style's part types).</summary>
        public AppStringTableReader DisplayNamesReader { get; private set; }

        public string StylesFolder { get; private set; }

        private string StyleFile(string name)
        {
            // For example, folder C:\LDS and name "Pipe" give C:\LDS\Pipe.lds.
            return Path.Combine(StylesFolder ?? string.Empty, name + ".lds");
        }

        private void Load(string styleName)
        {
            // An empty name or a missing file leaves the grid empty, which is how a new style
            // starts.
            if (string.IsNullOrEmpty(styleName) || !File.Exists(StyleFile(styleName)))
                return;
            LongDescriptionStyles styles = LongDescriptionStyles.FromXmlFile(StyleFile(styleName));
            // Only the first style in the file is loaded. Save writes a new collection holding
            // just that one style.
            if (styles.Count > 0)
                foreach (LongDescriptionFormula formula in styles[0].Formulas)
                    m_formulas.Add(formula);
        }

        private bool Save()
        {
            string name = m_name.Text.Trim();
            // A name of only spaces trims to empty and fails here, as does an unset folder.
            if (name.Length == 0 || string.IsNullOrEmpty(StylesFolder))
                return false;
            Directory.CreateDirectory(StylesFolder);
            LongDescriptionStyles styles = new LongDescriptionStyles();
            // Rows with no part type, such as a blank row added in the grid, are left out of the
            // file.
            styles.Add(new LongDescriptionStyle { Name = name, Formulas = m_formulas.Where(f => !string.IsNullOrEmpty(f.PartType)).ToList() });
            // Saving under a different name writes a new file; the file that was loaded stays as
            // it was.
            styles.ToXmlFile(StyleFile(name));
            return true;
        }
    }
}
