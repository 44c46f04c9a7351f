// The wizard's pages other than the object, property and refine pages (BeginPanel / DefineSourcePanel /
// ChooseOutputPanel / TableStylePanel / FinishPanel): plain pages over the wizard data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Stacks controls from top to bottom with a running offset. Extraction and Data reach the
    /// shared ExtractionManager through the WizardManager passed to the constructor.
    /// </summary>
    public abstract class HostPanel : WizardPanelWithNavigation
    {
        private int m_top = 12;

        protected HostPanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish) { }

        protected ExtractionManager Extraction => wizardManager.DataExtractionManager;
        protected WizardData Data => Extraction.WizardData;

        /// <summary>
        /// Width is set after the control's own initializer, so any width given there is replaced
        /// by 560. A height of 0 keeps the control's own height. The next control goes 8 pixels
        /// below this one's bottom; for example, the 120-pixel drawings box sends the following
        /// control 128 pixels further down.
        /// </summary>
        protected T Add<T>(T control, int height = 0) where T : Control
        {
            control.Left = 12;
            control.Top = m_top;
            control.Width = 560;
            if (height > 0)
                control.Height = height;
            Controls.Add(control);
            m_top += control.Height + 8;
            return control;
        }
    }

    /// <summary>Create a new extraction, or edit one saved in a .dxe file; the settings file name.</summary>
    public class BeginPanel : HostPanel
    {
        private readonly RadioButton m_create;
        private readonly RadioButton m_edit;
        private readonly TextBox m_fileName;

        public BeginPanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            m_create = Add(new RadioButton { Text = "Create a new data extraction", Checked = true });
            m_edit = Add(new RadioButton { Text = "Edit an existing data extraction" });
            Add(new Label { Text = "Data extraction file (.dxe):" });
            m_fileName = Add(new TextBox { Name = "DxFileName" });
        }

        /// <summary>
        /// Runs each time the page is shown, so the controls always show the stored data.
        /// </summary>
        public override void InitPanel()
        {
            m_fileName.Text = Data.BeginPanelData.DxFileName;
            m_create.Checked = Data.BeginPanelData.IsCreate;
            m_edit.Checked = !Data.BeginPanelData.IsCreate;
        }

        public override bool TryNext()
        {
            string fileName = m_fileName.Text.Trim();
            if (fileName.Length == 0)
                return false;
            // An extension is added only when the name has none: "report" gets the settings
            // extension, while "report.txt" is kept as typed.
            if (Path.GetExtension(fileName).Length == 0)
                fileName += DataExtraction.DxExtractionSettings.Extension();
            // Stored before any loading, so the typed name is kept even when the edit load below
            // fails.
            Data.BeginPanelData.DxFileName = fileName;
            Data.BeginPanelData.IsCreate = m_create.Checked;
            if (m_edit.Checked)
            {
                // A null result shows a message and keeps the wizard on this page.
                DataExtraction.IDxExtractionSettings settings = Extraction.LoadDxFile(fileName);
                if (settings == null)
                {
                    MessageBox.Show(LocalResources.GetString("TemplateBad"), LocalResources.GetString("ExtractAlert"));
                    return false;
                }
                // Data.Load fills the page data, then the settings themselves are copied into the
                // manager's settings object. If that object is not a DxExtractionSettings the cast
                // throws; WizardManager.Navigate prints the error and the page stays.
                Data.Load(settings);
                ((DataExtraction.DxExtractionSettings)Extraction.ExtractionSettings).CopyFrom(settings);
            }
            // Resolved against the process's current directory when the name is relative.
            Extraction.ExtractionSettings.Filename = Path.GetFullPath(fileName);
            return true;
        }
    }

    /// <summary>Which drawings to read: the current one and/or drawing files, one per line.</summary>
    public class DefineSourcePanel : HostPanel
    {
        private readonly CheckBox m_current;
        private readonly TextBox m_drawings;

        public DefineSourcePanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            m_current = Add(new CheckBox { Text = "Include the current drawing", Checked = true });
            Add(new Label { Text = "Other drawings (one file per line):" });
            m_drawings = Add(new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical }, 120);
        }

        public override void InitPanel()
        {
            m_current.Checked = Data.SourcePanelData.UseCurrentDrawing;
            m_drawings.Text = string.Join(Environment.NewLine, Data.SourcePanelData.Drawings);
        }

        public override bool TryNext()
        {
            Data.SourcePanelData.UseCurrentDrawing = m_current.Checked;
            Data.SourcePanelData.Drawings.Clear();
            // Lines are trimmed and blank lines dropped, so an empty text box yields an empty
            // list.
            Data.SourcePanelData.Drawings.AddRange(m_drawings.Lines.Select(l => l.Trim()).Where(l => l.Length > 0));
            // Stays on the page if any drawing fails validation, or if there is nothing to read:
            // the current drawing unchecked and no files listed.
            if (Extraction.ValidateDxDrawingList().Count > 0 || (!m_current.Checked && Data.SourcePanelData.Drawings.Count == 0))
                return false;
            // Marks the object page for reload, then rebuilds its type table from the new drawing
            // list.
            Data.ObjectPanelData.Dirty = true;
            Extraction.PopulateTypeTable(false);
            return true;
        }
    }

    /// <summary>Insert the table into the drawing and/or write it to a file (.csv comma separated, else tab separated).</summary>
    public class ChooseOutputPanel : HostPanel
    {
        private readonly CheckBox m_insertTable;
        private readonly CheckBox m_toFile;
        private readonly TextBox m_fileName;

        public ChooseOutputPanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            m_insertTable = Add(new CheckBox { Text = "Insert data extraction table into drawing" });
            m_toFile = Add(new CheckBox { Text = "Output data to external file (.csv, .txt)" });
            m_fileName = Add(new TextBox { Name = "OutputFileName" });
        }

        public override void InitPanel()
        {
            m_insertTable.Checked = Data.OutputPanelData.IsInsertTable;
            m_toFile.Checked = Data.OutputPanelData.IsOutputToFile;
            m_fileName.Text = Data.OutputPanelData.OutputFileName;
        }

        public override bool TryNext()
        {
            // Needs either table insertion or file output with a non-blank name. For example, file
            // output alone with a name of spaces is refused, and nothing is stored.
            if (!m_insertTable.Checked && !(m_toFile.Checked && m_fileName.Text.Trim().Length > 0))
                return false;
            Data.OutputPanelData.IsInsertTable = m_insertTable.Checked;
            Data.OutputPanelData.IsOutputToFile = m_toFile.Checked;
            // The name is kept even when file output is off; WizardData.Save writes it only when
            // IsOutputToFile is true.
            Data.OutputPanelData.OutputFileName = m_fileName.Text.Trim();
            return true;
        }
    }

    public class TableStylePanel : HostPanel
    {
        private readonly TextBox m_title;

        public TableStylePanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            Add(new Label { Text = "Table title:" });
            m_title = Add(new TextBox());
        }

        public override void InitPanel() => m_title.Text = Data.TStylePanelData.Title;

        public override bool TryNext()
        {
            // Stored untrimmed, unlike the file names on other pages.
            Data.TStylePanelData.Title = m_title.Text;
            return true;
        }
    }

    /// <summary>The last page: Finish saves the settings to the .dxe file chosen on the first page.</summary>
    public class FinishPanel : HostPanel
    {
        public FinishPanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            Add(new Label { Text = "Click Finish to complete the extraction.", Width = 560 });
        }

        /// <summary>
        /// Always returns true, so WizardManager.Next closes the dialog with OK. When
        /// DxUtil.IsStringValid rejects the name, nothing is written. Otherwise the page data is
        /// saved into the settings, which are written through the manager's stream and the stream
        /// is then closed.
        /// </summary>
        public override bool TryNext()
        {
            string fileName = Data.BeginPanelData.DxFileName;
            if (!DxUtil.IsStringValid(fileName))
                return true;
            var settings = (DataExtraction.DxExtractionSettings)Extraction.ExtractionSettings;
            Data.Save(settings);
            Extraction.OpenStream(fileName);
            settings.Save(Extraction.Stream);
            Extraction.CloseStream();
            return true;
        }
    }
}
