using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PnIDGUIUtil.Tests
{
    public class AnnotationTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "anno-" + Guid.NewGuid().ToString("N"));
        private TaggingUser m_user;

        public void Dispose()
        {
            m_user?.Dispose();
            HostConsole.In = Console.In;
            HostConsole.Out = Console.Out;
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A drawing with the annotation style "Tag" (its block shows "{Tag}", "{Service}" and "{Size}") and a line (20)
        /// linked to a PipeLines row (Service Water, no Size). The project's style drawing gives PipeLines the tag format
        /// "Line" ("{Service}") and offers it the annotation style "Tag".
        /// </summary>
        private string MakeDrawing()
        {
            string drawing = PnIdDrawing.Make(m_folder,
                "DBDictionary handle=40 key=Autodesk_PNP\n" +
                "DBDictionary handle=41 owner=40 key=PNP_ANNOTATIONSTYLES\n" +
                "BlockTableRecord handle=100 name=TagAnnotation\n" +
                "AttributeDefinition owner=100 tag=TAG prompt=Tag text={Tag} position=0,3,0\n" +
                "AttributeDefinition owner=100 tag=SERVICE prompt=Service text={Service} position=0,0,0\n" +
                "AttributeDefinition owner=100 tag=SIZE prompt=Size text={Size} position=0,-3,0\n" +
                "AcPpAnnotationStyle handle=50 owner=41 key=Tag name=Tag class=Annotation block=#100\n" +
                "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0\n",
                ("20", "Water"));
            PnIdDrawing.AddLineTagFormat();
            return drawing;
        }

        /// <summary>
        /// The tag dialog on line 20 of the open drawing, answered by the user ("place annotation" checked, style "Tag"
        /// picked, Assign); the position prompt answered from answers.
        /// </summary>
        private void TagLine(string drawing, string answers)
        {
            m_user = new TaggingUser(dialog =>
            {
                dialog.annotationCheckBox.Checked = true;
                TaggingUser.Pick(dialog.annotationComboBox, "Tag");
            });
            Document doc = Application.DocumentManager.Open(drawing);
            HostConsole.In = new StringReader(answers);
            HostConsole.Out = new StringWriter();
            PnPUtilClass.acppTaggingEditDlg(false, doc.Database.GetObjectId(false, new Handle(0x20), 0), false);
            doc.Database.SaveAs(drawing, DwgVersion.Current);
        }

        [Fact]
        public void TagDialogPlacesTheChosenAnnotationForTheObjectAtTheAnsweredPoint()
        {
            string drawing = MakeDrawing();

            TagLine(drawing, "5,3\n");

            Assert.Contains("Select annotation position:", HostConsole.Out.ToString());
            // The annotation of the style's format strings for line 20, showing its values (Service Water, no Size).
            Assert.Matches(@"AcPpPnIDAnnotation handle=\w+ owner=10 .*target=#20 style=#50 position=5,3,0 format=\{Tag\} format=\{Service\} format=\{Size\} x=1001:PnPAnnotationValues x=1000:\w* x=1000:Water x=1000:\r?\n", File.ReadAllText(drawing));
        }

        [Fact]
        public void CancelledPositionPlacesNoAnnotation()
        {
            string drawing = MakeDrawing();

            TagLine(drawing, string.Empty);

            Assert.DoesNotContain("AcPpPnIDAnnotation", File.ReadAllText(drawing));
        }

        [Fact]
        public void TagDialogFromTheMenuUpdatesTheSpecPartOfTheSelectedLine()
        {
            // Line 20 has a spec part but no spec; the dialog is opened with no id, on the line under the cursor.
            string drawing = PnIdDrawing.Make(m_folder, "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0\n", ("20", "Water"));
            PnIdDrawing.AddLineTagFormat();
            Project part = PlantApplication.ProjectPart("PnId");
            part.CacheDatabase.Tables["PipeLines"].Columns.Add(new PnPColumn("Spec", typeof(string), 64));
            part.CacheDatabase.Tables["PipeLines"].Columns.Add(new PnPColumn("SpecPartGuid", typeof(string), 64));
            part.CacheDatabase.AcceptSchemaChanges();
            Document doc = Application.DocumentManager.Open(drawing);
            ObjectId line = doc.Database.GetObjectId(false, new Handle(0x20), 0);
            int row = part.DataLinksManager.FindAcPpRowId(line);
            part.DataLinksManager.SetProperties(row, new StringCollection { "SpecPartGuid" }, new StringCollection { "G1" });
            m_user = new TaggingUser(dialog => { });
            doc.Editor.SetImpliedSelection(new[] { line });

            PnPUtilClass.acppTaggingEditDlg(false, ObjectId.Null, false);

            Assert.Equal(1, m_user.Answered);
            // A line without a spec has no spec part.
            Assert.True(string.IsNullOrEmpty(part.CacheDatabase.GetRow(row)["SpecPartGuid"] as string));
        }
    }
}
