/*
 * These tests build a P&ID project whose drawing holds three line segments. They extend the
 * project's cache database with a Tag column on PipeLines, a PipeLineGroup table and a one-to-many
 * relationship type, then tag the lines and link them to groups. The first test opens the drawing,
 * resolves its drawing GUID through the data links manager and checks what PnP3dInterop returns
 * for that GUID. The second test runs the host program on the same project with the plug-in and
 * one command. Dispose closes every open document, then the current project, and only then deletes
 * the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.PlantInstance;
using PnIDGUIUtil.Tests;
using Xunit;

namespace PnP3dInteropUI.Tests
{
    public class LineListTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, named from a fresh GUID in "N" format (32 hex
        /// digits, no hyphens), so runs never share project files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "linelist-" + Guid.NewGuid().ToString("N"));

        // The plug-in by file: its palette's types name WPF (not in Mono), so the test names none of them.
        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(LineListTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public void Dispose()
        {
            // ToList copies the document collection first, so closing documents does not change
            // the sequence being walked.
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            // The recursive delete comes last, after the documents and the project that live under
            // m_folder have been closed.
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// D1.dwg: lines 20 and 21 in line group L-100, line 22 in L-200; a group with no line in the drawing is not shown.
        /// </summary>
        private string MakeProject()
        {
            string drawing = PnIdDrawing.Make(m_folder,
                "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n" +
                "AcPpLineSegment handle=21 vertex=10,0,0 vertex=10,5,0 color=7\n" +
                "AcPpLineSegment handle=22 vertex=0,9,0 vertex=10,9,0 color=7\n",
                ("20", "Water"), ("21", "Water"), ("22", "Steam"));
            // The schema edits below all go into the PnId part's cache database and are committed
            // together by AcceptSchemaChanges before any row uses them.
            PnPDatabase cache = PlantApplication.ProjectPart("PnId").CacheDatabase;
            PnPTable lines = cache.Tables["PipeLines"];
            lines.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
            PnPTable groups = new PnPTable("PipeLineGroup", cache.Tables[PnPDatabase.PnPBase], false);
            groups.Columns.Add(new PnPColumn("Tag", typeof(string), PnPDatabase.DefaultStringValueLength));
            cache.Tables.Add(groups);
            PnPRelationshipType groupLines = new PnPRelationshipType("PipeLineGroupRelationship");
            // The group role takes one PipeLineGroup row and the line role many PipeLines rows, so
            // a group holds several lines and each line belongs to one group.
            groupLines.RoleTypes.Add(new PnPRoleType("PipeLineGroup", "PipeLineGroup", RoleCardinality.One));
            groupLines.RoleTypes.Add(new PnPRoleType("PipeLine", "PipeLines", RoleCardinality.Many));
            cache.RelationshipTypes.Add(groupLines);
            cache.AcceptSchemaChanges();

            // Row ids are sorted so the tags go out in ascending row-id order: the lowest id gets
            // L-100-1, the next L-100-2 and the highest L-200-1.
            int[] lineRows = lines.Select().Select(r => r.RowId).OrderBy(id => id).ToArray();
            string[] lineTags = { "L-100-1", "L-100-2", "L-200-1" };
            for (int i = 0; i < lineRows.Length; i++)
                cache.GetRow(lineRows[i])["Tag"] = lineTags[i];
            int g100 = PnIdDrawing.AddRow(cache, "PipeLineGroup", "Tag", "L-100");
            int g200 = PnIdDrawing.AddRow(cache, "PipeLineGroup", "Tag", "L-200");
            // L-300 gets no related line, so it is the group with no line in the drawing that the
            // assertions expect to be left out.
            PnIdDrawing.AddRow(cache, "PipeLineGroup", "Tag", "L-300");
            // These pairs link the first two line rows to L-100 and the third to L-200.
            foreach (var (group, line) in new[] { (g100, lineRows[0]), (g100, lineRows[1]), (g200, lineRows[2]) })
            {
                var relationship = new PnPRelationship(groupLines);
                relationship["PipeLineGroup"] = group;
                relationship["PipeLine"] = line;
                groupLines.Relationships.Add(relationship);
            }
            cache.AcceptChanges();
            // AcceptChanges commits the tags, groups and relationships, and Save then writes the
            // part to disk before the drawing path is returned.
            PlantApplication.ProjectPart("PnId").Save();
            return drawing;
        }

        // What the line list's tree (a WPF control, not run under Mono) reads for the active drawing, through 027: the
        // drawing's line groups (RefreshTree lists those with a tag), then each group's lines in the drawing (PopulateGroup).
        [Fact]
        public void LineListShowsTheDrawingsLineGroupsAndTheirLines()
        {
            Document doc = Application.DocumentManager.Open(MakeProject());
            DataLinksManager dlm = PnP3dInterop.GetPIDLinksManager();
            // The drawing's id is turned into its GUID because the interop calls below take the
            // GUID.
            string dwgGuid = dlm.GetDrawingGuid(dlm.GetDrawingId(doc.Database));

            PnPInteropPIDDataItem[] groups = PnP3dInterop.GetPIDLineGroups(dwgGuid);

            // Sorting makes the check independent of the order in which the groups are returned.
            Assert.Equal(new[] { "L-100", "L-200" }, groups.Select(g => g.TagValue).OrderBy(t => t));
            PnPInteropPIDDataItem l100 = groups.Single(g => g.TagValue == "L-100");
            // The group's RowId together with the drawing GUID selects that group's lines in this
            // drawing.
            Assert.Equal(new[] { "L-100-1", "L-100-2" }, PnP3dInterop.GetPIDLineGroupSegments(l100.RowId, dwgGuid).Select(l => l.TagValue).OrderBy(t => t));
        }

        [Fact]
        public void PlantSetFocusToDwgRunsOnTheDrawing()
        {
            string drawing = MakeProject();
            var output = new StringWriter();

            // Arguments are the drawing, the plug-in file and the command. Standard input is empty
            // and the transcript goes to output.
            int exit = HostRunner.Program.Run(new[] { drawing, PlugIn, "PlantSetFocusToDwg" },
                new StringReader(string.Empty), output);

            // Carriage returns are stripped so the text checks hold for either line-ending style.
            string text = output.ToString().Replace("\r", "");
            Assert.Equal(0, exit);
            Assert.Contains("Command: PlantSetFocusToDwg", text);
            Assert.DoesNotContain("Unknown command", text);
        }
    }
}
