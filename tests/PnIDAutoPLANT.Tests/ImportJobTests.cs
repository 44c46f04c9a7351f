/*
 * Runs the AutoPLANT import end to end on a fresh project, source folder and mapping from
 * AutoPlantSource, then checks the import's log, the rows in the project's cache and the text of
 * the imported drawing. The constructor starts a WinForms timer that reads and closes any message
 * box the import raises, recording caption and text in m_messages, so a test can fail on a message
 * instead of waiting for a user. Dispose stops that timer first, then closes documents and the
 * project, and deletes the per-instance temporary folder last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using PnID_AutoPLANT;
using Xunit;

namespace PnIDAutoPLANT.Tests
{
    public class ImportJobTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "autoplant-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A WinForms timer ticks on the UI message loop, so it still fires while a modal message
        /// box runs its own loop.
        /// </summary>
        private readonly Timer m_messageCloser = new Timer { Interval = 200 };
        private readonly List<string> m_messages = new List<string>();

        public ImportJobTests()
        {
            Directory.CreateDirectory(m_folder);
            // Message boxes the import shows are read and closed (they would wait for a user).
            m_messageCloser.Tick += (sender, e) =>
            {
                // OpenForms is copied with ToList because closing a form removes it from that
                // collection during the loop.
                foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        // The box's text is read from a non-public field by reflection; if that
                        // field is absent, the null-conditional leaves the entry as the caption
                        // and ": " alone.
                        m_messages.Add(form.Text + ": " + form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(form));
                        form.Close();
                    }
            };
            m_messageCloser.Start();
        }

        public void Dispose()
        {
            // Stopped before teardown so no tick runs while documents and the project are closing.
            m_messageCloser.Stop();
            AutoPlantSource.Close();
            // Deleted last, after Close, because the project and the drawings the import opened
            // live under this folder.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void ImportBringsTheDrawingsEquipmentIntoTheProjectsRows()
        {
            string drawing = AutoPlantSource.MakeProject(m_folder);
            string source = AutoPlantSource.MakeSource(m_folder);
            string mapping = AutoPlantSource.MakeMapping(m_folder);

            string output = AutoPlantSource.Import(drawing, source, mapping);

            // Checked before the log assertions, with the log appended to the failure message so a
            // failing run shows both.
            Assert.True(m_messages.Count == 0, string.Join("\n", m_messages) + "\n" + output);
            Assert.Contains("Created new class Pump", output);
            // With only the Pump class mapped, the vessel line on link 2 matches no class, and
            // T-900 has no drawing object, so one part is counted.
            Assert.Contains("Converted 1 equipments.", output);
            // The rows as the open project holds them (their values are committed when the host saves the project's
            // drawings, which the project manager's save handlers do).
            Project part = PlantApplication.ProjectPart("PnId");
            PnPDatabase cache = part.CacheDatabase;
            // Assert.Single fails unless exactly one Pump row exists, and returns that row.
            PnPRow pump = Assert.Single(cache.Tables["Pump"].Select());
            Assert.Equal("P-101", pump["Tag"]);
            Assert.Equal("Feed pump", pump["Description"]);
            Assert.Equal("ACME", pump["Manufacturer"]);
            // The pump is an asset in the copy of the drawing the project now holds, linked to that row.
            string imported = Path.Combine(Path.GetDirectoryName(drawing), "A.dwg");
            Assert.Contains(imported, Directory.GetFiles(Path.GetDirectoryName(drawing)));
            // The imported drawing's id comes from its guid, which DrawingGuid finds by name in
            // PnPDrawings.
            int drawingId = part.DataLinksManager.GetDrawingId(DrawingGuid(part, "A.dwg"));
            Assert.Contains(pump.RowId, part.DataLinksManager.SelectAcPpRowIds(drawingId).Cast<int>());
            string text = File.ReadAllText(imported);
            Assert.Contains("AcPpAsset", text);
            Assert.Contains("AP Pump", text);
            // The pump's block reference 2B is gone from the file, replaced by the asset.
            Assert.DoesNotContain("BlockReference handle=2B", text);
        }

        [Fact]
        public void ImportReadsTheDataFilesAnotherProgramHoldsOpenForReading()
        {
            string drawing = AutoPlantSource.MakeProject(m_folder);
            string source = AutoPlantSource.MakeSource(m_folder);
            string mapping = AutoPlantSource.MakeMapping(m_folder);

            // equip.xml stays open for reading, sharing reads only, for the whole import, so the
            // import succeeds only if it opens the file without asking for write access.
            using (new FileStream(Path.Combine(source, "PROJDATA\\PROJDATA", "equip.xml"), FileMode.Open, FileAccess.Read, FileShare.Read))
                AutoPlantSource.Import(drawing, source, mapping);

            PnPRow pump = Assert.Single(PlantApplication.ProjectPart("PnId").CacheDatabase.Tables["Pump"].Select());
            Assert.Equal("Feed pump", pump["Description"]);
        }

        private static string DrawingGuid(Project part, string name)
        {
            // First throws when no drawing has the name; the name comparison ignores case.
            PnPRow row = part.CacheDatabase.Tables["PnPDrawings"].Select().First(r => string.Equals(Convert.ToString(r["Dwg Name"]), name, StringComparison.OrdinalIgnoreCase));
            return Convert.ToString(row["PnPDrawingGuid"]);
        }
    }
}
