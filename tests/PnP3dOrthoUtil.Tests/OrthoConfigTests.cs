using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Ortho;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using PnP3dOrthoDrawingsUI.Tests;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PnP3dOrthoUtil.Tests
{
    public class OrthoConfigTests : IDisposable
    {
        private const string Config =
            "<?xml version=\"1.0\"?>\n<OrthoConfigDefinition Name=\"Default\">\n  <!-- kept comment -->\n  <Themes>\n    <Theme Name=\"Standard\">\n" +
            "      <Symbols><LayerSchemes>\n        <LayerScheme Name=\"Small Bore Piping\" LayerName=\"SMALLBORE\" Size=\"2\" />\n" +
            "      </LayerSchemes></Symbols>\n      <ThemeContext><DimensionStyle>Ortho</DimensionStyle></ThemeContext>\n    </Theme>\n  </Themes>\n</OrthoConfigDefinition>\n";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "orthocfg-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A plant project with its ortho part, opened as the current project, whose default ortho style holds the settings file
        /// given (else the one above: one layer scheme, an older release's), and the ortho template drawing open (a plain drawing:
        /// the host gives it the Standard styles). Gives the settings file.
        /// </summary>
        private string OpenOrthoTemplate(string settings = Config)
        {
            OrthoPlantProject.Open(m_folder);
            string config = Path.Combine(m_folder, "Plant", OrthoProject.OrthosFolderName, OrthoProject.OrthoSytlesFolderName, OrthoProject.DefaultStyleName, OrthoProject.ORTHOCONFIGXML);
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, settings);
            // The host's linetype file, which names the migrated Insulation layer's linetype.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acad.lin"), "*DASHED2,Dashed (.5x) _ _ _\nA,.25,-.125\n");
            string drawing = Path.Combine(m_folder, "orthoTemp.dwt");
            File.WriteAllText(drawing, "Line start=0,0,0 end=10,0,0\n");
            Application.DocumentManager.Open(drawing);
            return config;
        }

        private static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        // PLANTORTHOTEMPLATESETTINGS shows the ortho settings dialog (its command class holds a WPF host field, which Mono can't
        // load, so the dialog is shown as the command shows it). Opening it migrates the older settings: the new layer schemes
        // and their layers in the drawing; its lists are the drawing's styles and layers; OK writes the settings back,
        // keeping the file's comments.
        [Fact]
        public void SettingsDialogMigratesTheSettingsShowsTheDrawingsStylesAndSavesOnOk()
        {
            string config = OpenOrthoTemplate();

            OrthoGenerationSettingsDlg dialog = OrthoGenerationSettingsDlg.GetInstance();
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(dialog);

            Assert.Equal(new object[] { "Standard" }, Control<ComboBox>(dialog, "cmbDimensionStyles").Items.Cast<object>());
            Assert.Equal(new object[] { "Standard" }, Control<ComboBox>(dialog, "cmbTxtStyles").Items.Cast<object>());
            DataGridViewRow insulation = Control<DataGridView>(dialog, "dgLayerSetup").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Tag == "Insulation");
            Assert.Equal("INSULATION", insulation.Cells[1].Value);
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var insulationLayer = (LayerTableRecord)tr.GetObject(layers["INSULATION"], OpenMode.ForRead);
                Assert.Equal(112, insulationLayer.Color.ColorIndex);
                Assert.Equal("DASHED2", ((LinetypeTableRecord)tr.GetObject(insulationLayer.LinetypeObjectId, OpenMode.ForRead)).Name);
                Assert.Equal(1, ((LayerTableRecord)tr.GetObject(layers["FASTENERS"], OpenMode.ForRead)).Color.ColorIndex);
                Assert.Equal(5, ((LayerTableRecord)tr.GetObject(layers["SINGLELINE"], OpenMode.ForRead)).Color.ColorIndex);
                tr.Commit();
            }

            Control<Button>(dialog, "btnOk").PerformClick();

            var saved = Util.Deserialize<OrthoConfigDefinition>(config);
            Assert.Equal(new[] { "Small Bore Piping", "Insulation", "Fasteners", "Single Line Piping" }, saved.DefaultTheme.Symbols.LayerSchemes.Select(s => s.Name));
            Assert.Equal("Standard", saved.DefaultTheme.ThemeContext.DimensionStyle);   // "Ortho" is not in the drawing: the first listed is taken
            Assert.Contains("<!-- kept comment -->", File.ReadAllText(config));
        }

        // A theme without a ThemeContext element (its styles unset): the dialog opens on it and OK writes the chosen styles.
        [Fact]
        public void SettingsDialogSavesTheStylesOfAThemeWithoutThem()
        {
            string config = OpenOrthoTemplate(Config.Replace("      <ThemeContext><DimensionStyle>Ortho</DimensionStyle></ThemeContext>\n", ""));

            OrthoGenerationSettingsDlg dialog = OrthoGenerationSettingsDlg.GetInstance();
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(dialog);
            Control<Button>(dialog, "btnOk").PerformClick();

            Assert.Equal("Standard", Util.Deserialize<OrthoConfigDefinition>(config).DefaultTheme.ThemeContext.DimensionStyle);
        }

        [Fact]
        public void SettingsThatCannotBeWrittenAreReportedToTheCaller()
        {
            Directory.CreateDirectory(m_folder);
            string config = Path.Combine(m_folder, OrthoProject.ORTHOCONFIGXML);
            File.WriteAllText(config, Config);

            // the settings file is held open by another program
            using (new FileStream(config, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.ThrowsAny<IOException>(() => Util.Serialize(config, Util.Deserialize<OrthoConfigDefinition>(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Config))), true));
            Assert.Equal(Config, File.ReadAllText(config));
        }

        [Fact]
        public void SizesShowInTheProjectUnits()
        {
            Assert.Equal("14.50", Util.ConvertSizeFromDoubleToUserUnits(14.5, ProjectUnitsType.Metric));
            Assert.Equal("1'-2 1/2\"", Util.ConvertSizeFromDoubleToUserUnits(14.5, ProjectUnitsType.Imperial));
            Assert.Equal(string.Empty, Util.ConvertSizeFromDoubleToUserUnits(double.NaN, ProjectUnitsType.Imperial));
        }
    }
}
