/*
 * Checks how iso style settings changed through IsoSettingsInteractor reach the iso run and hold
 * up when read back, switched, copied and saved. Each test deserializes the shipped metric
 * configuration afresh. ListedWelds feeds the PCF written by the constructor through PCFReader and
 * WeldGenerator and reads back the Welds list. One test runs PnPIso.exe under mono on a saved
 * style folder and reads the drawing it writes. The title block attribute tests work on an Iso.atr
 * file in that same folder, and Dispose removes the PCF and that folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.PnP3dIsoUI;
using Xunit;

namespace PnP3dIsoUI.Tests
{
    /// <summary>
    /// The iso style's "welds to number" setting (030) on the shipped metric configuration, as the iso run
    /// (057) lists the welds of a line with it.
    /// </summary>
    public class WeldSettingsTests : IDisposable
    {
        // A pipe, a field weld (SKEY WF), an elbow and a pipe, butt welded: the run adds the weld between elbow and pipe.
        private const string Pcf = "UNITS-BORE MM\nUNITS-CO-ORDS MM\nPIPELINE-REFERENCE CW-220\n" +
            "PIPE\n    END-POINT 0 0 0 100 BW\n    END-POINT 1200 0 0 100 BW\n    ITEM-CODE P100\n" +
            "WELD\n    END-POINT 1200 0 0 100 BW\n    END-POINT 1200 0 0 100 BW\n    SKEY WF\n" +
            "ELBOW\n    END-POINT 1200 0 0 100 BW\n    END-POINT 1350 150 0 100 BW\n    CENTRE-POINT 1350 0 0\n    SKEY ELBW\n    ITEM-CODE E100\n" +
            "PIPE\n    END-POINT 1350 150 0 100 BW\n    END-POINT 1350 900 0 100 BW\n    ITEM-CODE P100\n";

        /// <summary>
        /// Path.ChangeExtension(m_pcf, null) gives this path without ".pcf"; tests use it as a
        /// style folder, so the PCF and the folder share one name.
        /// </summary>
        private readonly string m_pcf = Path.Combine(Path.GetTempPath(), "welds-" + Guid.NewGuid().ToString("N") + ".pcf");

        public WeldSettingsTests() => File.WriteAllText(m_pcf, Pcf);

        public void Dispose()
        {
            File.Delete(m_pcf);
            // Only some tests create the folder, hence the check before deleting it.
            if (Directory.Exists(Path.ChangeExtension(m_pcf, null)))
                Directory.Delete(Path.ChangeExtension(m_pcf, null), true);
        }

        /// <summary>The welds the configuration's Welds list counts, by their SKEY ("" for a weld the run adds).</summary>
        private List<string> ListedWelds(IsoConfigDefinition config)
        {
            var controller = new Controller();
            // The config is used as given, so changes made through the interactor before the call
            // take effect in this run.
            controller.Config.Settings = config;
            var reader = new PCFReader(controller) { FilePath = m_pcf };
            reader.Init();
            // WeldGenerator adds the welds the PCF lacks (here the one between elbow and pipe) and
            // builds the aggregated lists.
            IsoModel model = new WeldGenerator(controller).ProcessIsoModel(reader.Read());
            // Single throws unless the config yields exactly one list named "Welds".
            DataTable welds = model.AggregatedLists.Single(l => l.Key.Name == "Welds").Value;
            // Each row's Id holds a sequence of component ids; SelectMany flattens them to one
            // entry per weld, and a null SymbolName becomes "".
            return welds.Rows.Cast<DataRow>().SelectMany(r => (IEnumerable<long>)r["Id"])
                .Select(id => ((Fitting)model.FindComponentById(id).Model).SymbolName ?? "").ToList();
        }

        [Fact]
        public void ShopOrFieldWelds_ListTheWeldsTheRunAddsOrTheFieldWelds()
        {
            var style = new PnPIsoTypeSettings("Quick")
            {
                IsoConfigSettings = Autodesk.ProcessPower.Iso.Util.Deserialize<IsoConfigDefinition>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IsoConfigMetric.xml"))
            };
            // The interactor edits style.IsoConfigSettings in place, so each ListedWelds call
            // below sees the setting last made.
            var settings = new IsoSettingsInteractor(style);
            // With the shipped setting both are listed: the PCF's field weld (SKEY WF) and the
            // added weld, which has no symbol name.
            Assert.Equal(new[] { "WF", "" }, ListedWelds(style.IsoConfigSettings));

            settings.WeldsToNumber = IsoSettingsInteractor.WeldsToNumberUI.ShopWelds;
            Assert.Equal(new[] { "" }, ListedWelds(style.IsoConfigSettings));

            settings.WeldsToNumber = IsoSettingsInteractor.WeldsToNumberUI.FieldWelds;
            Assert.Equal(new[] { "WF" }, ListedWelds(style.IsoConfigSettings));
        }

        [Fact]
        public void ItemAndShopWeldNumbersTurnedOn_AreDrawnByPnPIso()
        {
            // The folder named like the PCF is the style folder, so PnPIso can be given paths
            // relative to the temporary folder.
            string bin = AppDomain.CurrentDomain.BaseDirectory, style = Directory.CreateDirectory(Path.ChangeExtension(m_pcf, null)).FullName;
            var settings = new PnPIsoTypeSettings("Quick")
            {
                IsoConfigSettings = Autodesk.ProcessPower.Iso.Util.Deserialize<IsoConfigDefinition>(Path.Combine(bin, "IsoConfigMetric.xml"))
            };
            var interactor = new IsoSettingsInteractor(settings);
            // BOM annotations are off in the shipped config and are turned on here.
            Assert.False(interactor.EnableBOMAnnotations);
            interactor.EnableBOMAnnotations = true;
            interactor.WeldsToNumber = IsoSettingsInteractor.WeldsToNumberUI.ShopWelds;
            // Changing which welds are numbered leaves the BOM annotations on.
            Assert.True(interactor.EnableBOMAnnotations);
            // The style saved as 030 saves it, beside its drawing template; PnPIso.exe run with it.
            Autodesk.ProcessPower.Iso.Util.Serialize(Path.Combine(style, "IsoConfig.xml"), settings.IsoConfigSettings, true);
            // The drawing template and the property mapping sit beside IsoConfig.xml, as in a
            // saved style.
            foreach (string file in new[] { "Iso.dwt", "PropertyTranslationMapping.xml" })
                File.Copy(Path.Combine(bin, file), Path.Combine(style, file));
            string name = Path.GetFileName(style);
            // Arguments are relative to the working directory: the config in the style folder, the
            // PCF next to it, and an "out" folder inside the style folder, where the drawing is
            // named after the PCF's line, CW-220.
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(bin, "PnPIso.exe")}\" /regroot:Software/PlantIso /config:{name}/IsoConfig.xml {name}.pcf {name}/out")
            {
                WorkingDirectory = Path.GetDirectoryName(m_pcf),
                UseShellExecute = false
            };
            // WaitForExit blocks until PnPIso ends, so the drawing is complete when it is read.
            using (Process run = Process.Start(start))
                run.WaitForExit();

            // The BOM's numbers on the pipes (1) and the elbow (2), the shop weld's number; the field weld's none.
            Assert.Equal(new[] { "1", "1", "2", "W1" }, File.ReadLines(Path.Combine(style, "out", "CW-220.dwg"))
                .Where(l => l.StartsWith("MText ")).Select(l => Regex.Match(l, "contents=(\\S+)").Groups[1].Value).OrderBy(t => t));
        }

        [Fact]
        public void CoordinatesTurnedOnForAnEndTheThemeHasNoSchemeFor_AreKept()
        {
            var style = new PnPIsoTypeSettings("Quick")
            {
                IsoConfigSettings = Autodesk.ProcessPower.Iso.Util.Deserialize<IsoConfigDefinition>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IsoConfigMetric.xml"))
            };
            // The added Continuation theme has an empty annotation config, which gives it no
            // coordinate scheme for the end chosen below.
            style.IsoConfigSettings.Themes.Add(new IsoConfig { Name = IsoSettingsInteractor.Theme_Continuation, Annotations = new IsoAnnotationConfig() });
            var settings = new IsoSettingsInteractor(style);

            settings.ShowCoordinatesFor = new List<IsoSettingsInteractor.ShowCoordinatesUI> { IsoSettingsInteractor.ShowCoordinatesUI.IsoSheetFrom };

            // Assert.Single fails unless exactly one choice comes back, and that choice must be
            // IsoSheetFrom.
            Assert.Equal(IsoSettingsInteractor.ShowCoordinatesUI.IsoSheetFrom, Assert.Single(settings.ShowCoordinatesFor));
        }

        [Fact]
        public void ThreeDSkewBoxReadBackAfterTriangles_IsRestored()
        {
            var style = new PnPIsoTypeSettings("Quick")
            {
                IsoConfigSettings = Autodesk.ProcessPower.Iso.Util.Deserialize<IsoConfigDefinition>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IsoConfigMetric.xml"))
            };
            var settings = new IsoSettingsInteractor(style);
            settings.Show3DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.SkewBox3D;
            // The value read back from the interactor is stored, not the enum constant, so setting
            // it again covers the read-back path.
            IsoSettingsInteractor.ShowSkewsUI box = settings.Show3DSkewsAs;

            settings.Show3DSkewsAs = IsoSettingsInteractor.ShowSkewsUI.TwoSkewTriangles;
            settings.Show3DSkewsAs = box;

            // Checked on the underlying config rather than through the interactor, so the restored
            // box must reach the stored Skew3D value.
            Assert.Equal(Skew3D.SkewBox, style.IsoConfigSettings.Skew.Skew3D);
        }

        [Fact]
        public void OneDrawingPerLineOfTheStyle_IsKeptByACopyOfTheUserSettings()
        {
            var style = new PnPIsoTypeSettings("Quick")
            {
                IsoConfigSettings = Autodesk.ProcessPower.Iso.Util.Deserialize<IsoConfigDefinition>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IsoConfigMetric.xml"))
            };
            // Set on the style's config through the interactor before the user settings are built
            // from it.
            new IsoSettingsInteractor(style).IsoInOneDWG = true;
            var settings = new ContextDependentIsoUserSettings();
            settings.UserSettingsFromConfigDefinition(style.IsoConfigSettings);

            // The clone is compared with its source, so the one-drawing setting must survive Clone
            // as well as UserSettingsFromConfigDefinition.
            var copy = (ContextDependentIsoUserSettings)settings.Clone();

            Assert.True(settings.IsoInOneDWG);
            Assert.True(copy.IsoInOneDWG);
        }

        [Fact]
        public void DroppingUnsavedTitleBlockAttributes_LeavesTheFilesEntriesOnce()
        {
            string atr = Path.Combine(Directory.CreateDirectory(Path.ChangeExtension(m_pcf, null)).FullName, "Iso.atr");
            // Two sections, ATTRIBUTES with one attribute-property pair and BOM-ATTRIBUTES with
            // one name, separated by a blank line.
            File.WriteAllText(atr, "ATTRIBUTES\r\nAttribute1 LINENUMBER\r\n\r\nBOM-ATTRIBUTES\r\nDESCRIPTION\r\n");
            var manager = new PnPIsoATRSettingsManager(atr, "Quick");
            // The SPEC row is added only in memory and is never saved to the file.
            manager.ATRTable.Add(new ATRData(2) { Property = "SPEC" });

            manager.DropUnSavedChanges();

            // After dropping, only the file's entry remains, once, and the unsaved SPEC row is
            // gone.
            Assert.Equal(new[] { "Attribute1 LINENUMBER" }, manager.ATRTable.Cast<ATRData>().Select(a => a.Attribute + " " + a.Property));
            Assert.Equal(new[] { "DESCRIPTION" }, manager.BomAttributesTable.Cast<string>());
        }

        [Fact]
        public void SavingTitleBlockAttributesToALockedFile_Throws()
        {
            string atr = Path.Combine(Directory.CreateDirectory(Path.ChangeExtension(m_pcf, null)).FullName, "Iso.atr");
            File.WriteAllText(atr, "ATTRIBUTES\r\nAttribute1 LINENUMBER\r\n\r\nBOM-ATTRIBUTES\r\nDESCRIPTION\r\n");
            var manager = new PnPIsoATRSettingsManager(atr, "Quick");
            manager.ATRTable.Add(new ATRData(2) { Property = "SPEC" });

            // The stream opened with FileShare.None denies other access to the file until it is
            // disposed; ThrowsAny also accepts types derived from IOException.
            using (new FileStream(atr, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.ThrowsAny<IOException>(() => manager.SaveAllChanges());
        }
    }
}
