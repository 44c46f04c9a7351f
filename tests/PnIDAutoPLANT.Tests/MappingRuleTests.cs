/*
 * Checks how the mapping's classes and section flags, together with the source data, decide which
 * parts the import converts and where it puts them, each test running the whole import on a fresh
 * project. Import builds the standard source and a mapping changed by an edit delegate, then runs
 * the import; Rows reads a table back from the open project's cache. A class the import never
 * created has no table, so Rows gives an empty array for it, letting tests assert that nothing was
 * made. Dispose closes the documents and the project before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using PnID_AutoPLANT;
using Xunit;

namespace PnIDAutoPLANT.Tests
{
    /// <summary>The rules the import's mapping and source data bring to bear, each through the import from its start.</summary>
    public class MappingRuleTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "autoplant-" + Guid.NewGuid().ToString("N"));

        public MappingRuleTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            AutoPlantSource.Close();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// edit may be null, since MakeMapping calls it through ?., which leaves the default
        /// pump-only mapping.
        /// </summary>
        private string Import(string drawing, Action<Section> edit)
        {
            string source = AutoPlantSource.MakeSource(m_folder);
            string mapping = AutoPlantSource.MakeMapping(m_folder, edit);
            return AutoPlantSource.Import(drawing, source, mapping);
        }

        private static PnPRow[] Rows(string table)
        {
            PnPDatabase cache = PlantApplication.ProjectPart("PnId").CacheDatabase;
            // A table that was never created yields an empty array instead of a lookup.
            return cache.Tables.Contains(table) ? cache.Tables[table].Select() : new PnPRow[0];
        }

        /// <summary>
        /// Vessel has no class properties and is added after Pump, so it takes every part that
        /// Pump's TAG_TYPE rule does not match.
        /// </summary>
        private static void AddVessel(Section section) =>
            section.Classes.Add(new Section.ClassDsc("Vessel", "Equipment", "AP Vessel", false, null, null));

        [Fact]
        public void TheFirstClassWhosePropertiesMatchWinsAndOneWithoutPropertiesTakesTheRest()
        {
            string drawing = AutoPlantSource.MakeProject(m_folder);

            string output = Import(drawing, AddVessel);

            Assert.Contains("Converted 2 equipments.", output);
            Assert.Equal("P-101", Assert.Single(Rows("Pump"))["Tag"]);
            // The vessel has no key tag link: it is converted (the section does not skip such parts) without data.
            Assert.Contains("Warning: missing info for link_tab=EQP_LNK,linkId=2 in key_link.xml", output);
            // With no key tag link no data row is read, so the vessel's Tag stays null.
            Assert.True(Assert.Single(Rows("Vessel")).IsNull("Tag"));
        }

        [Fact]
        public void APartWithoutKeyTagLinkIsSkippedWhenTheSectionSaysSo()
        {
            string drawing = AutoPlantSource.MakeProject(m_folder);

            // The same vessel class, but the flag now drops the part on link 2 instead of
            // converting it without data.
            string output = Import(drawing, section => { AddVessel(section); section.SkipPartWithBrokenLink = true; });

            Assert.Contains("Warning: missing info for link_tab=EQP_LNK,linkId=2 in key_link.xml. Part is skipped", output);
            Assert.Contains("Converted 1 equipments.", output);
            Assert.Empty(Rows("Vessel"));
            Assert.Single(Rows("Pump"));
        }

        [Fact]
        public void AnImportedDrawingNeverReplacesADrawingOfTheProject()
        {
            string drawing = AutoPlantSource.MakeProject(m_folder);
            string existing = Path.Combine(Path.GetDirectoryName(drawing), "A.dwg");
            // An A.dwg already sits in the project's drawing folder before the import writes its
            // copy.
            File.WriteAllText(existing, "Line start=0,0,0 end=5,0,0\n");

            Import(drawing, null);

            // The existing file is byte-for-byte unchanged; the import's copy takes the next free
            // name, A(1).dwg, and is registered under that name.
            Assert.Equal("Line start=0,0,0 end=5,0,0\n", File.ReadAllText(existing));
            Assert.Contains("AcPpAsset", File.ReadAllText(Path.Combine(Path.GetDirectoryName(drawing), "A(1).dwg")));
            Assert.Contains(Rows("PnPDrawings"), r => Convert.ToString(r["Dwg Name"]) == "A(1).dwg");
        }

        [Fact]
        public void AClassWhoseBaseClassIsMissingIsNotMadeAndItsPartsStayAsTheyWere()
        {
            string drawing = AutoPlantSource.MakeProject(m_folder);

            // Classes[0] is Pump, the only class in the default mapping; its base class is renamed
            // to one the project lacks.
            string output = Import(drawing, section => section.Classes[0].BaseClass = "Machines");

            Assert.Contains("Error: BaseClass Machines doesn't exist. Can't create new class Pump", output);
            Assert.Contains("Error: Failed to create Pump asset", output);
            Assert.Empty(Rows("Pump"));
            string text = File.ReadAllText(Path.Combine(Path.GetDirectoryName(drawing), "A.dwg"));
            Assert.DoesNotContain("AcPpAsset ", text);
            // The drawing keeps block reference 2B, so the pump part was left unconverted.
            Assert.Contains("BlockReference handle=2B", text);
        }
    }
}
