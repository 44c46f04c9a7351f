using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Xunit;

namespace PnIDGUIUtil.Tests
{
    /// <summary>
    /// Plays the OK of the tag dialog with "place annotation" checked and the annotation style "Tag" chosen
    /// (PnPUtilClass.acppTaggingEditDlg then calls StyleUtil.placeAnnotation for the object): asks the object.
    /// </summary>
    public class AnnotationCommands
    {
        [CommandMethod("TESTPLACEANNOTATION")]
        public static void PlaceAnnotation()
        {
            ObjectId id = Application.DocumentManager.MdiActiveDocument.Editor.GetEntity("Select object").ObjectId;
            StyleUtil.placeAnnotation(id, "Tag", PlantApplication.ProjectPart("PnId").DataLinksManager);
        }
    }

    public class AnnotationTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "anno-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A drawing with the annotation style "Tag" (its block shows "{Service}" and "{Size}") and a line (20) linked to a
        /// PipeLines row (Service Water, no Size).
        /// </summary>
        private string MakeDrawing() => PnIdDrawing.Make(m_folder,
            "DBDictionary handle=40 key=Autodesk_PNP\n" +
            "DBDictionary handle=41 owner=40 key=PNP_ANNOTATIONSTYLES\n" +
            "BlockTableRecord handle=100 name=TagAnnotation\n" +
            "AttributeDefinition owner=100 tag=SERVICE prompt=Service text={Service} position=0,0,0\n" +
            "AttributeDefinition owner=100 tag=SIZE prompt=Size text={Size} position=0,-3,0\n" +
            "AcPpAnnotationStyle handle=50 owner=41 key=Tag name=Tag class=Annotation block=#100\n" +
            "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0\n",
            ("20", "Water"));

        [Fact]
        public void AnnotationIsPlacedForTheObjectAtTheAnsweredPoint()
        {
            string drawing = MakeDrawing();
            var output = new StringWriter();

            int exit = HostRunner.Program.Run(new[] { drawing, typeof(StyleUtil).Assembly.Location, typeof(AnnotationCommands).Assembly.Location,
                "TESTPLACEANNOTATION", "QSAVE" }, new StringReader("20\n5,3\n"), output);

            Assert.Equal(0, exit);
            Assert.Contains("Select annotation position:", output.ToString());
            string saved = File.ReadAllText(drawing);
            // The annotation of the style's two format strings for line 20, showing its values (Service Water, no Size).
            Assert.Matches(@"AcPpPnIDAnnotation handle=\w+ owner=10 .*target=#20 style=#50 position=5,3,0 format=\{Service\} format=\{Size\} x=1001:PnPAnnotationValues x=1000:Water x=1000:\r?\n", saved);
        }

        [Fact]
        public void CancelledPositionPlacesNoAnnotation()
        {
            string drawing = MakeDrawing();

            HostRunner.Program.Run(new[] { drawing, typeof(StyleUtil).Assembly.Location, typeof(AnnotationCommands).Assembly.Location,
                "TESTPLACEANNOTATION", "QSAVE" }, new StringReader("20\n"), new StringWriter());

            Assert.DoesNotContain("AcPpPnIDAnnotation", File.ReadAllText(drawing));
        }
    }
}
